using System;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The free-deck clock: LootSystemTimer's waits, kept in player prefs against the real clock (time
/// passing is simulated by moving the stored last unlock back), and LootUnlockTimer's countdown.
/// </summary>
public class LootTimingTests
{
    private const string LAST = "LOOT_LAST_UNLOCK";
    private const string COUNT = "LOOT_NUMLOOTED";
    private static readonly long s_slack = TimeSpan.FromSeconds(5).Ticks;

    public LootTimingTests()
    {
        TestStart.FreshData("loot-");
    }

    private static long Now
    {
        get { return DateTime.Now.Ticks; }
    }

    private static void SetLast(long p_ticks)
    {
        PlayerPrefsUtil.SetString(LAST, p_ticks.ToString());
    }

    [Fact]
    public void FirstLootIsAvailableAtOnce()
    {
        Assert.True(LootSystemTimer.CheckLootAvailable());
        Assert.InRange(LootSystemTimer.GetTicksUntilNextUnlock(), -s_slack, 0);
        // Even when the stored clock says the last unlock is still ahead.
        SetLast(Now + TimeSpan.FromHours(1).Ticks);
        Assert.True(LootSystemTimer.CheckLootAvailable());
    }

    [Fact]
    public void EachUnlockWaitsItsCountsTimingFromTheLastUnlock()
    {
        long before = Now;
        LootSystemTimer.OnItemUnlocked();
        Assert.Equal(1, PlayerPrefsUtil.GetInt(COUNT, 0));
        long last = LootSystemTimer.GetLastUnlock();
        Assert.InRange(last, before, Now);
        Assert.Equal(last + Constants.LOOT_REWARD_TIMING[1], LootSystemTimer.GetNextUnlock());
        Assert.Equal(Constants.LOOT_REWARD_TIMING[1], LootSystemTimer.GetNextUnlockDurationTicks());
        Assert.False(LootSystemTimer.CheckLootAvailable());
        Assert.InRange(LootSystemTimer.GetTicksUntilNextUnlock(), Constants.LOOT_REWARD_TIMING[1] - s_slack, Constants.LOOT_REWARD_TIMING[1]);

        // A minute and a second later the next one is ready.
        SetLast(last - Constants.LOOT_REWARD_TIMING[1] - TimeSpan.TicksPerSecond);
        Assert.True(LootSystemTimer.CheckLootAvailable());
        Assert.True(LootSystemTimer.GetTicksUntilNextUnlock() <= 0);

        // The second unlock waits three minutes: two minutes on, one is left.
        LootSystemTimer.OnItemUnlocked();
        SetLast(LootSystemTimer.GetLastUnlock() - TimeSpan.FromMinutes(2).Ticks);
        Assert.False(LootSystemTimer.CheckLootAvailable());
        Assert.InRange(LootSystemTimer.GetTicksUntilNextUnlock(), TimeSpan.FromMinutes(1).Ticks - s_slack, TimeSpan.FromMinutes(1).Ticks);
    }

    [Fact]
    public void CountClampsAtTheLastTiming()
    {
        int last = Constants.LOOT_REWARD_TIMING.Length - 1;
        PlayerPrefsUtil.SetInt(COUNT, last);
        LootSystemTimer.OnItemUnlocked();
        Assert.Equal(last, PlayerPrefsUtil.GetInt(COUNT, 0));
        Assert.Equal(TimeSpan.FromHours(120).Ticks, LootSystemTimer.GetNextUnlockDurationTicks());

        // A count stored beyond the table also waits the last entry.
        PlayerPrefsUtil.SetInt(COUNT, last + 5);
        Assert.Equal(LootSystemTimer.GetLastUnlock() + TimeSpan.FromHours(120).Ticks, LootSystemTimer.GetNextUnlock());
        Assert.False(LootSystemTimer.CheckLootAvailable());
    }

    [Fact]
    public void MissingLastUnlockStartsTheClockNow()
    {
        PlayerPrefsUtil.SetInt(COUNT, 1);
        long before = Now;
        Assert.False(LootSystemTimer.CheckLootAvailable());
        long stored = long.Parse(PlayerPrefsUtil.GetString(LAST, ""));
        Assert.InRange(stored, before, Now);
        Assert.Equal(stored, LootSystemTimer.GetLastUnlock());
        Assert.InRange(LootSystemTimer.GetTicksUntilNextUnlock(), Constants.LOOT_REWARD_TIMING[1] - s_slack, Constants.LOOT_REWARD_TIMING[1]);
    }

    /// <summary>
    /// A LootUnlockTimer on the stored clock, after its first frame.
    /// </summary>
    private static LootUnlockTimer Timer()
    {
        GameObject go = new GameObject("NextLoot");
        LootUnlockTimer timer = go.AddComponent<LootUnlockTimer>();
        timer.targetText = go.AddComponent<Text>();
        timer.timerOnObject = new GameObject("TimerOn");
        timer.timerOffObject = new GameObject("TimerOff");
        EngineHost.Step();
        return timer;
    }

    [Fact]
    public void UnlockTimerCountsDownThenSaysReady()
    {
        PlayerPrefsUtil.SetInt(COUNT, 2);
        SetLast(Now - TimeSpan.FromMinutes(1).Ticks);
        LootUnlockTimer counting = Timer();
        // Three minutes from a minute ago: two left, shown as hours:minutes:seconds.
        Assert.Matches("^00:01:5[5-9]$", counting.targetText.text);
        Assert.True(counting.timerOnObject.activeSelf);
        Assert.False(counting.timerOffObject.activeSelf);

        SetLast(Now - TimeSpan.FromMinutes(4).Ticks);
        LootUnlockTimer ready = Timer();
        Assert.Equal(ready.readyCopyText, ready.targetText.text);
        Assert.True(ready.timerOffObject.activeSelf);
        Assert.False(ready.timerOnObject.activeSelf);
    }

    [Fact]
    public void UnlockTimerHidesBeyondTheCutoff()
    {
        PlayerPrefsUtil.SetInt(COUNT, 5);
        SetLast(Now - TimeSpan.FromHours(71).Ticks);
        Assert.False(Timer().gameObject.activeSelf);
        // Under 48 hours left it shows, counting the hours past a day.
        SetLast(Now - TimeSpan.FromHours(73).Ticks);
        LootUnlockTimer timer = Timer();
        Assert.True(timer.gameObject.activeSelf);
        Assert.Matches("^46:59:5[5-9]$", timer.targetText.text);
    }
}
