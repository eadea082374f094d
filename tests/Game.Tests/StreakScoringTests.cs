using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The streak scoring of CharadesGame, played by tilts in a round of the Main scene the start builds,
/// with round settings set for the test: each card scores its accept or pass score plus
/// RoundToInt((|streak| - 1) * streakModifier) times that score, the streak capped at maxStreak.
/// </summary>
public class StreakScoringTests
{
    private readonly GameHost m_host;
    private readonly CharadesGame m_game;

    public StreakScoringTests()
    {
        TestStart.FreshData("streak-");
        m_host = new GameHost(false, true);
        RoundSetting setting = RoundSetting.instance;
        setting.acceptScore = 10;
        setting.passScore = -5;
        setting.streakModifier = 1.4f;
        setting.maxStreak = 4;

        // The first game's round, reached through the intro.
        Do("wait 15", "click Advance", "wait 1", "click category_movies", "wait 1", "click Play", "tilt level", "wait 8");
        m_game = UIScreenManager.Instance.GetActiveScreenComponent<CharadesGame>();
        Assert.Equal(0, m_game.score);
    }

    private void Do(params string[] p_lines)
    {
        foreach (string line in p_lines)
        {
            m_host.Execute(line);
        }
    }

    /// <summary>
    /// Answers the cards in turn ('A' accept, 'P' pass) and gives what each one added to the score.
    /// </summary>
    private int[] Play(string p_answers)
    {
        return p_answers.Select(a =>
        {
            int before = m_game.score;
            Do(a == 'A' ? "tilt accept" : "tilt pass", "wait 1", "tilt level", "wait 1");
            return m_game.score - before;
        }).ToArray();
    }

    [Fact]
    public void AcceptRunGrowsUntilTheCap()
    {
        // Bonus multiples RoundToInt(0 * 1.4) = 0, RoundToInt(1.4) = 1, RoundToInt(2.8) = 3,
        // RoundToInt(4.2) = 4, then the streak stays capped at 4.
        Assert.Equal(new[] { 10, 10 + 1 * 10, 10 + 3 * 10, 10 + 4 * 10, 10 + 4 * 10, 10 + 4 * 10 }, Play("AAAAAA"));
        Assert.Equal(10 + 20 + 40 + 50 + 50 + 50, m_game.score);
    }

    [Fact]
    public void ChangeOfDirectionRestartsTheRun()
    {
        // Passes run on their own streak with the pass score, capped alike; each turn starts at 1.
        Assert.Equal(new[] { 10, 20, -5, -5 + 1 * -5, -5 + 3 * -5, -5 + 4 * -5, -5 + 4 * -5, 10, 20, 40, -5 },
            Play("AAPPPPPAAAP"));
        Assert.Equal(30 - 5 - 10 - 20 - 25 - 25 + 70 - 5, m_game.score);
    }
}
