using System;
using UnityEngine;
using Xunit;

public class RoundSettingTests
{
    // A fresh object reads the stored settings as the shared instance does when first read.
    private static RoundSetting Load()
    {
        return (RoundSetting)Activator.CreateInstance(typeof(RoundSetting), true);
    }

    [Fact]
    public void SavedSettingsAreLoadedOnTheNextStart()
    {
        TestStart.FreshData("roundsetting-");

        RoundSetting fresh = Load();
        Assert.Equal(RoundSetting.TimerType.Round, fresh.timerType);
        Assert.Equal(60, fresh.timePerRound);
        Assert.Equal(100, fresh.acceptScore);
        Assert.Equal(-75, fresh.passScore);

        fresh.timerType = RoundSetting.TimerType.Combo;
        fresh.timePerRound = 45;
        fresh.timePerCard = 7;
        fresh.timeIncreasePerAccept = 3;
        fresh.timeLossPerPass = 2;
        fresh.acceptScore = 250;
        fresh.passScore = -10;
        fresh.SaveSettings();

        EngineHost.Reset();
        RoundSetting loaded = Load();
        Assert.Equal(RoundSetting.TimerType.Combo, loaded.timerType);
        Assert.Equal(45, loaded.timePerRound);
        Assert.Equal(7, loaded.timePerCard);
        Assert.Equal(3, loaded.timeIncreasePerAccept);
        Assert.Equal(2, loaded.timeLossPerPass);
        Assert.Equal(250, loaded.acceptScore);
        Assert.Equal(-10, loaded.passScore);

        // A key never saved keeps its default.
        TestStart.FreshData("roundsetting-");
        PlayerPrefs.SetInt("SETTINGS_Time_Round", 90);
        RoundSetting partial = Load();
        Assert.Equal(90, partial.timePerRound);
        Assert.Equal(10, partial.timePerCard);
        Assert.Equal(RoundSetting.TimerType.Round, partial.timerType);
        Assert.Equal(100, partial.acceptScore);
    }
}
