/*
 * Plays the game's features end to end through the GameTests helpers. Each test starts on saved
 * player data and drives the screens with text commands through Do. It then checks the active
 * screen, PlayerPrefs, the manager singletons and the host log. Do returns the host's output for
 * its commands, so many assertions search that text for logged sounds, analytics events, URLs and
 * notifications. Tests that call Start again rebuild the game on the same folder to check what was
 * saved.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public partial class GameTests
{
    /// <summary>
    /// Returns the locked loot deck at p_index in the list sorted by id. While the unlocks stay the
    /// same, the same index always names the same deck. ElementAt throws if there are not more than
    /// p_index locked loot decks.
    /// </summary>
    private static string LockedLootDeck(int p_index = 0)
    {
        DeckManager decks = DeckManager.instance;
        return decks.GetDeckIds().Where(d => decks.GetDeckByName(d).isLootItem && !decks.GetDeckUnlocked(d)).OrderBy(d => d).ElementAt(p_index);
    }

    [Fact]
    public void LootReward()
    {
        StartVeteran();
        Pick("category_movies");
        PlayRound(1, 0, 0);
        WaitFor("LootSystem", 70);
        Do("wait 1");
        PickCategoryButton[] slots = Screen<SlotMachineBehaviour>().buttons;
        Assert.All(slots, b => Assert.False(DeckManager.instance.IsDeckAvailable(b.file)));
        Assert.Equal(3, slots.Select(b => b.file).Distinct().Count());
        // The title wears the "Gold" loot style, with an outline in the "Brown" one.
        Assert.Equal(new Color(1f, 0.8f, 0.2f), Find("Title").GetComponent<Text>().color);
        Assert.Equal(new Color(0.4f, 0.25f, 0.1f), Find("Title").GetComponent<Outline>().effectColor);
        Do("click Spin", "wait 0.5");
        Assert.True(Find("Machine").GetComponent<Animation>().isPlaying);

        // The wait is read from LOOT_REWARD_TIMING at the loot count this unlock will reach; when
        // looted is 1, it is LOOT_REWARD_TIMING[2]. The timer and the on-screen countdown must
        // both lie between one tick and that wait.
        int looted = PlayerPrefsUtil.GetInt("LOOT_NUMLOOTED", 0);
        long wait = Constants.LOOT_REWARD_TIMING[looted + 1];
        Do("click " + slots[0].file, "wait 1");
        Assert.Equal("SlotUnlockPopup", Active);
        Assert.True(DeckManager.instance.GetDeckUnlocked(slots[0].file));
        Assert.Equal(looted + 1, PlayerPrefsUtil.GetInt("LOOT_NUMLOOTED", 0));
        Assert.InRange(LootSystemTimer.GetTicksUntilNextUnlock(), 1, wait);
        // The loot screen under it counts down, by the clock, the wait this unlock started.
        TimeSpan left = TimeSpan.Parse(Text("NextLoot"));
        Assert.InRange(left.Ticks, 1, wait);
        // Moving the saved last unlock two seconds into the past must make the countdown read
        // lower after the next short wait.
        LootClockBack(TimeSpan.FromSeconds(2));
        Do("wait 0.1");
        Assert.True(TimeSpan.Parse(Text("NextLoot")) < left);
        // Choosing Maybe on the notification popup raises the saved maybe count by exactly one.
        int maybes = PlayerPrefsUtil.GetInt("_LOOT_NOTIF_MAYBE_COUNT", 0);
        Do("click Continue", "wait 1", "click Maybe", "wait 1");
        Assert.Equal(maybes + 1, PlayerPrefsUtil.GetInt("_LOOT_NOTIF_MAYBE_COUNT", 0));

        // After the wait the next round is followed by the slot machine again.
        LootClockBack(TimeSpan.FromTicks(wait));
        Do("click PlayAgain", "wait 1");
        PlayRound(1, 0, 0);
        WaitFor("LootSystem", 70);
        // After Continue, the notification popup appears again, as it did after the first unlock.
        Do("click " + Screen<SlotMachineBehaviour>().buttons[0].file, "wait 1", "click Continue", "wait 1");
        Assert.Equal("LootNotificationPopup", Active);
        // A coming event of a deck that stays locked, for the notifications.
        DeckSpotlightManager.instance.AddSpotlight(LockedLootDeck(), DateTime.Now.AddDays(3), DateTime.Now.AddDays(10));
        // Yes registers for push and schedules a notification, then the flow reaches the game over
        // screen.
        string log = Do("click Yes", "wait 2");
        Assert.Contains("Push registered for notifications", log);
        Assert.Contains("Notification scheduled", log);
        Assert.Equal("GameOverScreen", Active);
    }

    /// <summary>
    /// Red plays two accepts and Blue one pass. The saved scores, 300 and -75, are the first two
    /// accepts at 100 and 200 and one pass penalty. After the game over screen, versusRound is back
    /// to 0.
    /// </summary>
    [Fact]
    public void Versus()
    {
        StartVeteran();
        Pick("category_movies", "Versus");
        Do("click OK", "wait 1", "set Team1 Red", "set Team2 Blue", "click Play", "wait 1");
        Assert.Equal("Red", Text("TeamName"));
        Do("click Ready");
        PlayRound(2, 0, 0);
        WaitFor("ScoreScreen", 60);
        WaitFor("GameScreen");
        Assert.Equal("Blue", Text("TeamName"));
        Do("click Ready");
        PlayRound(0, 1, 0);
        WaitFor("LootSystem", 70);
        Do("click Slot0", "wait 1", "click Continue", "wait 1", "click No", "wait 1");
        Assert.Equal("VersusGameOver", Active);
        Assert.Equal((300, -75), (PlayerPrefsUtil.GetInt("TEAM1_SCORE", 0), PlayerPrefsUtil.GetInt("TEAM2_SCORE", 0)));
        Assert.Equal((2, 0), (PlayerPrefsUtil.GetInt("TEAM1_CORRECT", 0), PlayerPrefsUtil.GetInt("TEAM2_CORRECT", 0)));
        Assert.NotNull(Find("Team1Wins"));
        Assert.Null(Find("Team2Wins"));
        Assert.Equal(("Red", "Blue"), (PlayerPrefsUtil.GetString("TEAM_ONE_NAME", ""), PlayerPrefsUtil.GetString("TEAM_TWO_NAME", "")));
        Assert.Equal(0, GameCore.instance.versusRound);
    }

    [Fact]
    public void Settings()
    {
        StartVeteran();
        Do("click Settings", "wait 1", "set Music 0.3", "set SFX 0.5", "set VO 0.7", "wait 1");
        // The third argument of these Assert.Equal calls is the number of decimal places compared.
        Assert.Equal(0.3f, SoundManager.instance.musicSource.volume, 2);
        Assert.Equal(0.5f, Find("SFXSource").GetComponent<AudioSource>().volume, 2);
        // The Privacy and Terms links appear in the log as OpenURL lines, and Feedback opens the
        // review controller. The Vibrate click leaves vibration off, as the reload below shows.
        string log = Do("click Vibrate", "click Privacy", "click Terms", "click Feedback", "wait 1");
        Assert.Contains("OpenURL: http://studio.example/privacy-policy/", log);
        Assert.Contains("OpenURL: http://studio.example/terms-of-service/", log);
        Assert.Equal("MelveRiaMobile.Review.FeedbackController", Active);
        // Quit ends the scene: the screen reports its changes as it closes, and the session its rounds.
        string quit = Do("click OK", "wait 1", "click Quit");
        Assert.True(m_host.quit);
        Assert.Contains("DidChangeMusic=True, DidChangeSFX=True, DidChangeVO=True, SFX=0.5, Music=0.3, VO=0.7, Vibrate=False", quit);
        Assert.Contains("Flurry logEvent GameStatistics {numRoundsThisSession=0}", quit);

        // A new Start on the same folder must restore all three volumes and the vibration setting,
        // and the Music slider must show the saved value.
        Start();
        Assert.Equal((0.3f, 0.5f, 0.7f), (SoundManager.instance.musicVolume, SoundManager.instance.sfxVolume, SoundManager.instance.voVolume));
        Assert.False(GameCore.instance.doVibrate);
        Do("click Settings", "wait 1");
        Assert.Equal(0.3f, Find("Music").GetComponent<Slider>().value);
    }

    [Fact]
    public void RoundSettings()
    {
        StartVeteran();
        // Under TimerType 1 the RoundTime field is hidden.
        Do("click Settings", "wait 1", "click RoundSettings", "wait 1", "set TimerType 1");
        Assert.Null(Find("RoundTime"));
        // Every set must find its field, so RoundTime is shown again under TimerType 2. The
        // non-numeric PassScore and the blank RoundTime come back after the restart as -75 and 60,
        // and TimerType 2 comes back as Combo.
        Assert.DoesNotContain("no field", Do("set CardTime 15", "set AcceptScore 50", "set PassScore abc", "set TimerType 2", "set RoundTime ", "set AcceptTime 3", "set PassTime 2", "click Accept", "wait 1"));
        Assert.Equal("Settings", Active);

        Start();
        RoundSetting setting = RoundSetting.instance;
        Assert.Equal((15, 50, -75, 60, RoundSetting.TimerType.Combo), (setting.timePerCard, setting.acceptScore, setting.passScore, setting.timePerRound, setting.timerType));
        Assert.Equal((3, 2), (setting.timeIncreasePerAccept, setting.timeLossPerPass));
        Do("show RoundSettingScreen", "wait 1");
        Assert.Equal("50", Find("AcceptScore").GetComponent<InputField>().text);

        // Under Word the round ends when a card's time runs out.
        Do("set TimerType 1", "set CardTime 5", "click Accept", "wait 1");
        Pick("category_movies");
        CharadesGame game = Screen<CharadesGame>();
        // shown and ended take Time.time from the screen's card-change and game-end events.
        float shown = 0f, ended = 0f;
        game.onCardChange += c => shown = Time.time;
        game.onGameEndCallback += () => ended = Time.time;
        // After the 8-second countdown comes one accept, then three seconds level. The round must
        // still be running after that.
        Do("tilt level", "wait 8", "tilt accept", "wait 1", "tilt level", "wait 3");
        Assert.Equal(0f, ended);
        Do("wait 2");
        // The round ends about five seconds after the last card appeared, within 0.1 of the
        // CardTime of 5. The single accept scores 50, the AcceptScore set above.
        Assert.InRange(ended - shown, 4.9f, 5.1f);
        WaitFor("ScoreScreen", 5);
        Assert.Equal(50, GameCore.instance.score);
    }

    [Fact]
    public void Credits()
    {
        StartVeteran();
        Do("click Settings", "wait 1", "click Credits", "wait 1");
        RectTransform lines = Find("Lines").GetComponent<RectTransform>();
        Assert.Contains("Thanks for playing!", lines.GetComponentsInChildren<Text>().Select(t => t.text));
        float y = lines.anchoredPosition.y;
        Do("wait 1");
        // The lines scroll 120 units per second. After SpeedUp they scroll 360, three times as
        // fast. At the end the credits return to Settings on their own.
        Assert.Equal(120f, lines.anchoredPosition.y - y, 0);
        Do("click SpeedUp");
        y = lines.anchoredPosition.y;
        Do("wait 1");
        Assert.Equal(360f, lines.anchoredPosition.y - y, 0);
        WaitFor("Settings");
        // Leaving during the wait after the end takes no second step back later.
        Do("click Credits", "wait 1", "click SpeedUp");
        // Waits in 0.1-second steps until the position stops changing. NaN compares unequal to
        // every position, so the loop body runs at least once.
        for (float last = float.NaN; last != lines.anchoredPosition.y; )
        {
            last = lines.anchoredPosition.y;
            Do("wait 0.1");
        }
        Do("back", "wait 4");
        Assert.Equal("Settings", Active);
    }

    [Fact]
    public void ViralShare()
    {
        StartVeteran();
        // Every loot deck but the one with a store id is won, so the share wins that one.
        DeckManager decks = DeckManager.instance;
        // Single throws unless exactly one loot deck has a store id.
        string store = decks.GetDecksByType("Loot").Single(d => !string.IsNullOrEmpty(decks.GetDeckByName(d).storeId));
        decks.GetDecksByType("Loot").Where(d => d != store).ToList().ForEach(decks.UnlockDeck);
        Do("click Play", "wait 1", "click MysteryDeckDummy", "wait 1", "click Share", "wait 1");
        Assert.Equal("CameraScreen", Active);
        // CanReceiveRewards=True in the share output marks the reward as granted. The congrats
        // screen's button then names a loot deck that is now unlocked, and the viral cooldown
        // starts at about 24 hours.
        Assert.Contains("CanReceiveRewards=True", Do("click Share", "wait 1"));
        Assert.Equal("CongratsScreen", Active);
        string deck = Screen<ViralUnlockScreen>().buttonSetup.file;
        Assert.True(DeckManager.instance.GetDeckByName(deck).isLootItem);
        Assert.True(DeckManager.instance.GetDeckUnlocked(deck));
        Assert.True(CharadesSetData.IsViralCooldown());
        Assert.InRange(CharadesSetData.GetViralCooldownEnd() - DateTime.Now, TimeSpan.FromHours(23.9), TimeSpan.FromHours(24));

        Do("click OK", "wait 1");
        // A second share during the cooldown reports CanReceiveRewards=False and leaves the camera
        // screen open.
        Assert.Contains("CanReceiveRewards=False", Do("click Share", "wait 1"));
        Assert.Equal("CameraScreen", Active);
        Do("back", "wait 1", "back", "wait 1");
        // Once every loot deck is won, the mystery deck leaves the What's hot section. The won
        // deck appears in the grid and opens as unlocked.
        Assert.DoesNotContain("MysteryDeckDummy", Section(Screen<SelectCategoryScreen>().whatsHot));
        Assert.Contains(deck, Section(Screen<SelectCategoryScreen>().gridParent));
        Do("click " + deck, "wait 1");
        Assert.True(Screen<CategoryDescriptionScreen>().unlockedObject.activeSelf);
    }

    [Fact]
    public void ARUnlock()
    {
        StartVeteran();
        // First throws if no sheet row has the AR deck type.
        string deck = Google2u.SetData.Instance.rowNames.First(r => Google2u.SetData.Instance.GetRow(r)._DeckType == "AR");
        Do("click AR", "wait 1");
        Assert.Equal("ARFTEPopup", Active);
        Do("click OK", "wait 1", "click OpenChest", "wait 1");
        Assert.Equal("ARUnlockScreen", Active);
        Assert.True(DeckManager.instance.GetDeckUnlocked(deck));
        Do("click Continue", "wait 1", "back", "wait 1");
        // Going back from the AR flow returns to the Main scene's deck list with the AR deck in
        // the grid, and didARUnlock is cleared.
        Assert.Equal("Main", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        Assert.Equal("CategorySelectScreen", Active);
        Assert.Contains(deck, Section(Screen<SelectCategoryScreen>().gridParent));
        Assert.False(GameCore.instance.didARUnlock);
    }

    [Fact]
    public void DeckDatabase()
    {
        StartVeteran();
        DeckManager decks = DeckManager.instance;
        Assert.All(Google2u.SetData.Instance.rowNames, r => Assert.True(decks.doesDeckExist(r)));
        string iap = Google2u.SetData.Instance.rowNames.First(r => Google2u.SetData.Instance.GetRow(r)._DeckType == "IAP");
        // The sheet's first IAP deck, found by its store id, comes out as a Loot deck after the
        // start.
        Assert.Equal("Loot", decks.GetDeckByStoreId(Google2u.SetData.Instance.GetRow(iap)._StoreId).deckType);

        // deck_whisk has the unlock code WHISK; typing Whisk into UnlockCode must unlock it and
        // add it to the grid.
        decks.AddDeckData("deck_whisk", "Whisk", "Kitchen", "Gadgets.", "Loot", 1f, 60, "whisk_store", "", "", false, "", "", "",
            new System.Collections.Generic.List<string> { "Whisk", "Ladle" }, "", false, "WHISK");
        // The qa flag keeps deck_qa out of the release build's grid even after UnlockDeck.
        decks.AddDeckData("deck_qa", "QA", "QA", "Testing.", "Free", 1f, 60, "", "", "", false, "", "", "",
            new System.Collections.Generic.List<string> { "Bug" }, "qa");
        decks.UnlockDeck("deck_qa");
        Do("click Play", "wait 1");
        Assert.DoesNotContain("deck_qa", Section(Screen<SelectCategoryScreen>().gridParent));
        Do("set UnlockCode Whisk", "wait 1");
        Assert.True(decks.GetDeckUnlocked("deck_whisk"));
        Assert.Contains("deck_whisk", Section(Screen<SelectCategoryScreen>().gridParent));
        Do("click deck_whisk", "wait 1");
        Assert.True(Screen<CategoryDescriptionScreen>().unlockedObject.activeSelf);

        // ResetDatabase removes the added decks and keeps the sheet's own.
        decks.ResetDatabase();
        Assert.False(decks.doesDeckExist("deck_whisk"));
        Assert.True(decks.doesDeckExist(iap));
    }

    [Fact]
    public void SpotlightEvents()
    {
        StartVeteran();
        DeckSpotlightManager spotlight = DeckSpotlightManager.instance;
        // Gives the first locked loot deck two overlapping running events and the second a future
        // one. Only the running deck is listed, once, followed by the mystery deck.
        string now = LockedLootDeck(0), next = LockedLootDeck(1);
        spotlight.AddSpotlight(now, DateTime.Now.AddDays(-3), DateTime.Now.AddDays(1));
        spotlight.AddSpotlight(now, DateTime.Now.AddDays(-1), DateTime.Now.AddDays(6));
        spotlight.AddSpotlight(next, DateTime.Now.AddDays(2), DateTime.Now.AddDays(9));
        Assert.Equal(new[] { now, "MysteryDeckDummy" }, spotlight.GetSpotlightDecks());

        Do("click Play", "wait 1");
        Assert.Equal("WhatsHotPopup", Active);
        Assert.StartsWith("WHAT'S HOT!", Text("Message"));
        // Closing the popup and opening the list again shows no popup for the event already seen.
        Do("click Close", "wait 1", "back", "wait 1", "click Play", "wait 1");
        Assert.Equal("CategorySelectScreen", Active);
        // A new event begun while the first one runs shows its popup.
        spotlight.AddSpotlight(LockedLootDeck(2), DateTime.Now.AddHours(-1), DateTime.Now.AddDays(1));
        Do("back", "wait 1", "click Play", "wait 1");
        Assert.Equal("WhatsHotPopup", Active);
        Do("click Close", "wait 1");

        // Accepting notifications schedules exactly one What's hot notification. id is that
        // notification's id, and last is the id of the last one scheduled.
        string log = Do("show LootNotificationPopup", "wait 1", "click Yes", "wait 1");
        Assert.Single(UM_NotificationController.instance.scheduled, n => n.Message.StartsWith("WHAT'S HOT!"));
        int id = UM_NotificationController.instance.scheduled.Single(n => n.Message.StartsWith("WHAT'S HOT!")).Id;
        int last = UM_NotificationController.instance.scheduled.Last().Id;
        // On the next start, that notification is cancelled by its id and a new one is scheduled
        // with the id following last.
        Start();
        Do("wait 1");
        Assert.Contains("Notification cancelled: #" + id, m_host.log);
        Assert.Contains("Notification scheduled: #" + (last + 1), m_host.log);
    }

    [Fact]
    public void Analytics()
    {
        // Start, not StartVeteran, so that the first-time screens are logged. The pause and resume
        // give the GamePause event its end cause.
        Start();
        Do("wait 15", "click Advance", "wait 1", "click category_movies", "wait 1", "click Play", "wait 1", "tilt level", "wait 8",
            "click Pause", "wait 1", "click Resume", "wait 1");
        PlayRound(1, 1, 0);
        WaitFor("LootSystem", 70);
        Do("click Slot0", "wait 1", "click Continue", "wait 1", "click No", "wait 1", "click PlayAgain", "wait 1");
        string log = m_host.log;
        Assert.Contains("Flurry startSession FLURRY_ANDROID_DEV_KEY", log);
        Assert.Contains("GoogleAnalytics LogScreen FTEIntroDookie", log);
        Assert.Contains("GoogleAnalytics LogScreen category_movies", log);
        Assert.Contains("Flurry logEvent Category_Movies timed", log);
        Assert.Contains("Flurry endTimedEvent GamePause {EndPauseCause=Resume}", log);
        Assert.Contains("Flurry logEvent GameOverShown", log);
        // One accept and one pass give wins=1, losses=1 and Score=25, which is 100 less the
        // 75-point pass penalty. MaxLossStreak is logged as -1.
        Assert.Contains("Flurry endTimedEvent Category_Movies {Category=Movies, wins=1, losses=1, numTotal=2, MaxWinStreak=1, MaxLossStreak=-1, Score=25, Finished=True}", log);
    }

    [Fact]
    public void Sound()
    {
        StartVeteran();
        SoundManager sound = SoundManager.instance;
        Assert.Matches("Sound: ButtonSound[0-9], volume 1, pitch 1", Do("click Play", "wait 0.1"));
        // Twenty clicks never play one button sound twice in a row.
        string[] clicks = Enumerable.Range(0, 20).Select(i => Regex.Match(Do("click VersusToggle", "wait 0.1"), "Sound: (ButtonSound[0-9]+)").Groups[1].Value).ToArray();
        // With the index overload, i is the position in the skipped sequence, so clicks[i] is the
        // element just before c.
        Assert.All(clicks.Skip(1), (c, i) => Assert.NotEqual(clicks[i], c));
        // The deck's own music, at its share of the volume, muffled under the round.
        Assert.Contains("Sound: Music_VideoGames", Do("wait 1", "click category_videogames", "wait 1", "click Play", "wait 2"));
        Assert.True(sound.musicSource.isPlaying);
        Assert.Equal(0.8f * 0.5f, sound.musicSource.volume, 2);
        Do("tilt level", "wait 8");
        string[] lines = new string[4];
        for (int i = 0; i < lines.Length; i++)
        {
            // The announcer's line rises in pitch with the streak.
            Match line = Regex.Match(Do("tilt accept"), "Sound: (VO_Correct[0-9]+), volume 1, pitch ([0-9.]+)\\s+Sound: StreakDing");
            lines[i] = line.Groups[1].Value;
            // The announcer's pitch rises 0.05 per accept: 1, 1.05, 1.1 and 1.15 over the four
            // accepts. It is parsed with the invariant culture because the log prints a dot.
            Assert.Equal(1f + i * 0.05f, float.Parse(line.Groups[2].Value, CultureInfo.InvariantCulture), 3);
            Do("wait 1", "tilt level", "wait 1");
        }
        Assert.All(lines.Skip(1), (l, i) => Assert.NotEqual(lines[i], l));
        string warnings = string.Empty;
        // Waits in 0.1-second steps and keeps the output. When the timer reads 29, the music pitch
        // is 1.1 and the thirty-second line has played. At 14, the pitch is 1.2 and the
        // fifteen-second countdown has played.
        while (Text("Timer") != "29")
        {
            warnings += Do("wait 0.1");
        }
        Assert.Equal(1.1f, sound.musicSource.pitch, 3);
        Assert.Contains("Sound: VO_ThirtySeconds", warnings);
        while (Text("Timer") != "14")
        {
            warnings += Do("wait 0.1");
        }
        Assert.Equal(1.2f, sound.musicSource.pitch, 3);
        Assert.Contains("Sound: Countdown15Seconds", warnings);
        // end marks the log length here, so only sounds logged after this point are searched.
        int end = m_host.log.Length;
        WaitFor("ScoreScreen");
        Assert.Contains("Sound: Stinger_VideoGames", m_host.log.Substring(end));
        Assert.Contains("Sound: GameOverSFX", m_host.log.Substring(end));
        // The music pitch is back to 1 on the score screen.
        Assert.Equal(1f, sound.musicSource.pitch);
        // The camera fades the music out, and it comes back after.
        Do("show CameraScreen", "wait 1");
        Assert.False(sound.musicSource.isPlaying);
        Do("back", "wait 1");
        Assert.True(sound.musicSource.isPlaying);
    }

    [Fact]
    public void DebugTools()
    {
        StartVeteran();
        Pick("category_movies");
        Do("click OpenDebug", "wait 1", "set AcceptAngle 0.6", "set PassAngle 0.9", "click RestoreDefaultAngles");
        CharadesGame game = Screen<CharadesGame>();
        // Restoring the defaults gives 0.5 to accept and -1 to pass. The saved angles come back
        // with the pass angle negated, so 0.9 is stored as -0.9.
        Assert.Equal((0.5f, -1f), (game.acceptAngles, game.passAngles));
        Do("click RestoreSavedAngles");
        Assert.Equal((0.6f, -0.9f), (game.acceptAngles, game.passAngles));
        Assert.StartsWith("Pitch: 0", Text("Accelerometer"));
        Do("tilt level", "wait 8");
        Assert.Contains("DebugLog: Last pass/accept angle: (0.0, 0.0, 0.0) / Pitch: 0", Do("screen"));

        // A local server serves the ContentfulData folder, and WWW_HOSTS maps the bundle host to
        // it. Reachability is set to LAN because the test start runs offline.
        ContentfulServer server = new ContentfulServer(Path.Combine(AppContext.BaseDirectory, "ContentfulData"));
        server.Start();
        Environment.SetEnvironmentVariable("WWW_HOSTS", "bundles.example.com=127.0.0.1:" + server.port);
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        Do("show Debug", "wait 1", "set BundleUrl https://bundles.example.com/bundles/outer_space", "set BundleAsset DeckIcon_outer_space", "click Download", "wait 2");
        server.Stop();
        Assert.Equal("DeckIcon_outer_space", Find("BundleSprite").GetComponent<Image>().sprite.name);
        // CheckSprites reports the Download button's path as having no sprite.
        Assert.Contains("/Canvas/Debug/Download has null sprite", Do("click CheckSprites"));
        // The toggle switches DeckManager into its debug build.
        Do("click ToggleReleaseFlag");
        Assert.Equal("Release Flag: debug", Text("ReleaseFlag"));
        Assert.True(DeckManager.instance.debugBuild);
        // NewUser puts the player back before the first-time intro and unlocks the first entry of
        // POST_V3_FREE_DECKS.
        Do("click NewUser");
        Assert.False(GameCore.instance.isFTEFinished);
        Assert.True(DeckManager.instance.GetDeckUnlocked(Constants.POST_V3_FREE_DECKS[0]));
        // FlipHoriz mirrors the camera view, with a scale of -1 on x.
        Do("show CameraScreen", "wait 1", "click FlipHoriz", "wait 0.1");
        Assert.Contains("scale: (-1.0, 1.0, 1.0)", Text("DebugFlip"));
    }

    [Fact]
    public void SceneHelpers()
    {
        StartVeteran();
        GameCore core = GameCore.instance;
        Do("click AR", "wait 1");
        // Loading the AR scene keeps the one GameCore instance rather than creating a second.
        Assert.Same(core, GameCore.instance);
        Assert.Single(UnityEngine.Object.FindObjectsOfType<GameCore>());
        Transform camera = Find("ARCamera").transform, chest = Find("Chest").transform;
        Material lid = Find("Lid").GetComponent<Renderer>().material, glow = Find("Glow").GetComponent<Renderer>().material;
        (float z, float alpha, float turn) = (camera.position.z, lid.color.a, chest.rotation.eulerAngles.y);
        Assert.NotNull(Find("FindFloor"));
        Do("wait 2");
        // After two seconds, the camera has moved 1 unit in z and the lid alpha follows 0.2 + 0.8
        // * ((10 - z) - 1) / 9. For example, z at 5 gives 0.2 + 0.8 * 4 / 9, about 0.556. The
        // chest has turned 90 degrees.
        Assert.Equal(z + 1f, camera.position.z, 2);
        Assert.Equal(0.2f + 0.8f * ((10f - camera.position.z) - 1f) / 9f, lid.color.a, 2);
        Assert.True(lid.color.a < alpha);
        Assert.Equal(1f, glow.color.a);
        Assert.Equal((turn + 90f) % 360f, chest.rotation.eulerAngles.y, 0);
        // The pin sits 0.15 above the chest, and the chest marker is at the origin.
        Assert.Equal(chest.position + new Vector3(0f, 0.15f, 0f), Find("Pin").transform.position);
        Assert.Equal(Vector3.zero, Find("ChestMarker").transform.position);

        Assert.Contains("Sound: Firework", Do("click OK", "wait 1", "click OpenChest", "wait 1"));
        Assert.NotNull(Find("Sparkles"));
        Assert.NotNull(Find("ChestOpenSound"));
        // The sparkles and the chest-open sound are gone two seconds after they appear.
        Do("wait 2");
        Assert.Null(Find("Sparkles"));
        Assert.Null(Find("ChestOpenSound"));
        Do("click Continue", "wait 1", "back", "wait 1");
        Assert.Same(core, GameCore.instance);
    }
}
