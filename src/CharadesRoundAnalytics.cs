/*
 * Gathers per-round statistics from a CharadesGame's events and reports them through
 * AnalyticsManager. Game start begins an event named after the category. Card actions count wins,
 * losses and totals and copy the game's score, and streak changes keep the extremes. OnDestroy
 * ends the same event with all these values and whether the game reached its end.
 */
using UnityEngine;

public class CharadesRoundAnalytics : MonoBehaviour
{
    public CharadesGame game;
    public int numWin;
    public int numLoss;
    public int numTotal;
    public int maxWinStreak;
    /// <summary>
    /// Loss streaks arrive as negative values, so Min keeps the most negative; -1 then -3 leaves
    /// -3.
    /// </summary>
    public int maxLossStreak;
    public int score;
    public bool didEndGame;

    // Use this for initialization
    void Awake()
    {
        if(null == game)
        {
            // Falls back to a CharadesGame on the same object when none is assigned.
            game = GetComponent<CharadesGame>();
        }

        game.onCardAction += OnCardAction;
        game.onStreakChange += Game_onStreakChange;
        game.onGameStartCallback += Game_onGameStartCallback;
        game.onGameEndCallback += Game_onGameEndCallback;
    }

    void Game_onGameEndCallback()
    {
        didEndGame = true;
    }

    void Game_onGameStartCallback()
    {
        if(null != AnalyticsManager.instance)
        {
            AnalyticsManager.instance.TrackEvent("Category_" + game.setData.titleName, true, null);
        }
    }

    void Game_onStreakChange(int value)
    {
        if(value < 0)
        {
            // A value of 0 takes the win branch, and Max leaves maxWinStreak unchanged.
            maxLossStreak = Mathf.Min(value,maxLossStreak);
        }
        else
        {
            maxWinStreak = Mathf.Max(value, maxWinStreak);
        }
    }

    void OnDestroy()
    {

        System.Collections.Generic.Dictionary<string, string> properties = new System.Collections.Generic.Dictionary<string, string>();
        properties.Add("Category", game.setData.titleName);
        properties.Add("wins", numWin.ToString());
        properties.Add("losses", numLoss.ToString());
        properties.Add("numTotal", numTotal.ToString());
        properties.Add("MaxWinStreak", maxWinStreak.ToString());
        properties.Add("MaxLossStreak", maxLossStreak.ToString());
        properties.Add("Score", score.ToString());
        // Sends the strings "True" or "False".
        properties.Add("Finished", didEndGame ? true.ToString() : false.ToString());
        if (null != AnalyticsManager.instance)
        {
            AnalyticsManager.instance.EndEvent("Category_" + game.setData.titleName, properties);
        }
    }

    void OnCardAction(bool value)
    {
        if(value)
        {
            numWin++;
        }
        else
        {
            numLoss++;
        }
        numTotal++;

        // Reports the game's score as of the last card action.
        score = game.score;
    }
}
