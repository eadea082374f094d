using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The game's parts, one test each, played from the Main scene the start builds and driven with
/// the start's own commands. Each start gets its own data folder.
/// </summary>
public partial class GameTests
{
    private static string s_veteran;
    private GameHost m_host;
    private string m_dir;

    /// <summary>
    /// A start of the program on this test's data folder: the engine and the game's statics begin
    /// afresh as in a new process, and no request leaves the machine.
    /// </summary>
    private GameHost Start(bool p_gyro = false, bool p_offline = true)
    {
        m_dir = m_dir ?? Directory.CreateTempSubdirectory("game-").FullName;
        TestStart.Reset(m_dir);
        return m_host = new GameHost(p_gyro, p_offline);
    }

    /// <summary>
    /// A start on the data of a player who has played the first game and said "maybe later" to
    /// the loot notifications.
    /// </summary>
    private GameHost StartVeteran(bool p_gyro = false, bool p_offline = true)
    {
        if (null == s_veteran)
        {
            m_dir = null;
            Start();
            PlayFirstGame();
            s_veteran = m_dir;
        }
        m_dir = Directory.CreateTempSubdirectory("game-").FullName;
        foreach (string file in Directory.GetFiles(s_veteran))
        {
            File.Copy(file, Path.Combine(m_dir, Path.GetFileName(file)));
        }
        GameHost host = Start(p_gyro, p_offline);
        // The first game's free deck was won an hour ago: the next one is due.
        LootClockBack(TimeSpan.FromHours(1));
        return host;
    }

    /// <summary>
    /// Moves the saved last free-deck unlock back, as the player's clock would have moved on.
    /// </summary>
    private static void LootClockBack(TimeSpan p_by)
    {
        PlayerPrefsUtil.SetString("LOOT_LAST_UNLOCK", (LootSystemTimer.GetLastUnlock() - p_by.Ticks).ToString());
    }

    private void PlayFirstGame()
    {
        Do("wait 15", "click Advance", "wait 1", "click category_charades", "wait 1", "click Play", "wait 1");
        PlayRound(2, 1);
        Do("click Slot1", "wait 1", "click Continue", "wait 1", "click Maybe", "wait 1");
    }

    private string Do(params string[] p_lines)
    {
        return string.Concat(p_lines.Select(m_host.Execute));
    }

    /// <summary>
    /// From the main menu to a solo round of the deck.
    /// </summary>
    private string Pick(string p_deck, string p_mode = "Play")
    {
        return Do("click " + p_mode, "wait 1", "click " + p_deck, "wait 1", "click Play", "wait 1");
    }

    /// <summary>
    /// Holds the phone to the forehead through the countdown, answers cards, then runs out the
    /// round and its tally.
    /// </summary>
    private string PlayRound(int p_accepts, int p_passes, int p_after = 70)
    {
        string log = Do("tilt level", "wait 8");
        for (int i = 0; i < p_accepts + p_passes; i++)
        {
            log += Do(i < p_accepts ? "tilt accept" : "tilt pass", "wait 1", "tilt level", "wait 1");
        }
        return log + Do("wait " + p_after);
    }

    /// <summary>
    /// Runs the game until the screen shows, for at most p_seconds.
    /// </summary>
    private void WaitFor(string p_screen, int p_seconds = 30)
    {
        for (int i = 0; i < p_seconds * 10 && Active != p_screen; i++)
        {
            Do("wait 0.1");
        }
        Assert.Equal(p_screen, Active);
    }

    private static string Active
    {
        get { return UIScreenManager.Instance.GetActiveScreenName(); }
    }

    private static T Screen<T>() where T : Component
    {
        return UIScreenManager.Instance.GetActiveScreenComponent<T>();
    }

    /// <summary>
    /// The active object of that name.
    /// </summary>
    private static GameObject Find(string p_name)
    {
        return UnityEngine.Object.FindObjectsOfType<Transform>().Select(t => t.gameObject).FirstOrDefault(g => g.name == p_name);
    }

    private static string Text(string p_name)
    {
        return Find(p_name).GetComponent<Text>().text;
    }

    private static string[] Section(Transform p_section)
    {
        return p_section.GetComponentsInChildren<PickCategoryButton>().Where(b => b.transform.parent == p_section).Select(b => b.file).ToArray();
    }

    /// <summary>
    /// A deck sold in the store, as the content server delivers one; its product id is its id.
    /// </summary>
    private static void AddStoreDeck()
    {
        DeckManager.instance.AddDeckData("deck_space", "Space", "Space", "Stars and planets.", "IAP", 1f, 60, "deck_space", "", "", false, "", "", "",
            new System.Collections.Generic.List<string> { "Moon", "Mars" });
    }

    [Fact]
    public void StartAndMainMenu()
    {
        Start();
        Assert.Equal("FTEIntro", Active);
        StartVeteran();
        Do("wait 2");
        Assert.Equal("MainMenu", Active);
        Do("click Versus", "wait 1");
        Assert.True(GameCore.instance.isVersusMode);
        Do("back", "wait 1", "click Play", "wait 1");
        Assert.False(GameCore.instance.isVersusMode);
        Assert.Equal("CategorySelectScreen", Active);
    }

    [Fact]
    public void FirstTimeIntro()
    {
        Start();
        string log = Do("wait 15");
        Assert.Equal("FTEDookie", Active);
        Assert.Equal("Time for you and your friends to play!", Text("Quote"));
        Assert.Single(log.Split('\n'), l => l.Trim() == "Screen: FTEDookie");
        Do("click Advance", "wait 1");
        Assert.Equal("CategorySelectScreen", Active);
        SelectCategoryScreen decks = Screen<SelectCategoryScreen>();
        string[] free = Constants.POST_V3_FREE_DECKS.Where(Google2u.SetData.Instance.rowNames.Contains).OrderBy(d => d).ToArray();
        Assert.Equal(free, Section(decks.gridParent).OrderBy(d => d));
        Assert.True(decks.dookieGO.activeSelf);
        Do("click category_movies", "wait 1");
        Assert.Equal("FTEPopup", Active);
        Assert.Equal("category_movies", Screen<FTEPopup>().tileSetter.file);
        Do("click Play", "tilt level", "wait 8");
        Assert.Equal("GameScreen", Active);
        Assert.Contains(Screen<CharadesGame>().currentCard, DeckManager.instance.GetDeckByName("category_movies").words);
    }

    [Fact]
    public void DeckList()
    {
        // The list opens a second time in the first game's run, after the intro hid its What's hot
        // section and its divider.
        Start();
        PlayFirstGame();
        DeckManager decks = DeckManager.instance;
        AddStoreDeck();
        string[] locked = decks.GetDecksByType("Loot").Where(d => !decks.GetDeckUnlocked(d)).OrderBy(d => d).ToArray();
        DeckSpotlightManager.instance.AddSpotlight(locked[0], DateTime.Now.AddDays(-1), DateTime.Now.AddDays(6));
        Assert.DoesNotContain("Exception", Do("click NewDeck", "wait 1"));
        Assert.Equal("WhatsHotPopup", Active);
        Do("click Close", "wait 1");
        SelectCategoryScreen list = Screen<SelectCategoryScreen>();
        Assert.Equal(new[] { "MysteryDeckDummy", locked[0] }, Section(list.whatsHot).OrderBy(d => d, StringComparer.Ordinal));
        Assert.Contains("deck_space", Section(list.divider));
        string[] grid = Section(list.gridParent);
        Assert.Contains("category_charades", grid);
        Assert.DoesNotContain(locked[1], grid);
        // The next start shows the event's popup no more.
        Start();
        Do("wait 3", "click Play", "wait 1");
        Assert.Equal("CategorySelectScreen", Active);

        // Unlocked by code, and bought on its description over the list, without a restart.
        list = Screen<SelectCategoryScreen>();
        decks = DeckManager.instance;
        decks.UnlockDeck(locked[1]);
        GameCore.instance.CodeUnlock(locked[1]);
        AppStore.ApproveNextPurchase("deck_space");
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        string log = Do("click deck_space", "wait 1", "click Buy", "wait 1");
        Assert.DoesNotContain("error:", log, StringComparison.OrdinalIgnoreCase);
        Assert.True(Screen<CategoryDescriptionScreen>().unlockedObject.activeSelf);
        Assert.Contains(locked[1], Section(list.gridParent));
        Assert.Contains("deck_space", Section(list.gridParent));
        Assert.DoesNotContain("deck_space", Section(list.divider));
        // Setting the list up again reuses each deck's button: no spare pooled button is left out.
        Assert.DoesNotContain(UnityEngine.Object.FindObjectsOfType<PickCategoryButton>(), b => b.transform.parent == null);
    }

    [Fact]
    public void DeckDescriptionAndPurchase()
    {
        StartVeteran();
        AddStoreDeck();
        AppStore.SetPrice("deck_space", "$1.99");
        // A purchase within 3 seconds of the last one, or of the start, is dropped.
        Do("wait 3", "click Play", "wait 1", "click deck_space", "wait 1");
        CategoryDescriptionScreen description = Screen<CategoryDescriptionScreen>();
        Assert.Equal("Stars and planets.", description.description.text);
        Assert.True(description.lockedObject.activeSelf);
        Assert.Equal("$1.99", description.priceText.text);
        Do("click Buy", "wait 1");
        Assert.Equal("NetworkErrorPopup", Active);
        Do("click OK", "wait 4");
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        Assert.Contains("Store purchase deck_space: declined", Do("click Buy", "wait 1"));
        Assert.True(description.lockedObject.activeSelf);
        Assert.False(DeckManager.instance.IsDeckAvailable("deck_space"));

        Do("back", "wait 1", "click MysteryDeckDummy", "wait 1");
        Assert.True(description.viralLockObject.activeSelf);
        // After a share, the mystery deck counts down its cooldown.
        CharadesSetData.DoViralUnlock("MysteryDeckDummy");
        Do("back", "wait 1", "click MysteryDeckDummy", "wait 1");
        Assert.Equal(description.viralCooldownString, description.description.text);
        Assert.Matches("^23:59:5[0-9]$", description.viralTime.text);
        // Each visit to the list sets its buttons up again: a tap still opens the description once.
        string log = Do("back", "wait 1", "click category_movies", "wait 1");
        Assert.Single(log.Split('\n'), l => l.Trim() == "Screen: CategoryDescriptionScreen");
        Assert.True(description.unlockedObject.activeSelf);
        Do("click Play", "wait 1");
        Assert.Equal("GameScreen", Active);
        Do("click Pause", "wait 1", "click PickADeck", "wait 1", "click VersusToggle", "click category_movies", "wait 1", "click Play", "wait 1");
        Assert.Equal("VSFTEPopup", Active);
        Do("click OK", "wait 1");
        Assert.Equal("VersusTeamNameScreen", Active);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void PlayARound(bool p_gyro)
    {
        StartVeteran(p_gyro);
        Pick("category_movies");
        CharadesGame game = Screen<CharadesGame>();
        Do("tilt pass", "wait 5");
        Assert.Equal("", game.currentCard);
        Do("tilt level", "wait 2");
        Assert.Equal("2", Text("CountdownText"));
        Do("wait 2");
        string first = game.currentCard;
        Assert.Equal(first, Text("CardText"));
        Assert.Contains(first, DeckManager.instance.GetDeckByName("category_movies").words);
        Do("tilt accept", "wait 1", "tilt level", "wait 1", "tilt accept", "wait 1", "tilt level", "wait 1", "tilt accept", "wait 1", "tilt level", "wait 1");
        Assert.Equal(100 + 200 + 300, game.score);
        Assert.NotEqual(first, game.currentCard);
        Assert.Contains("Vibrate", Do("tilt pass", "wait 7"));
        Assert.Equal(600 - 75, game.score);
        Assert.NotNull(Find("UprightWarning"));
        Do("tilt level", "wait 1");
        Assert.Null(Find("UprightWarning"));

        Do("click Pause", "wait 1");
        Assert.Equal("PausePopup", Active);
        string timer = Text("Timer");
        Do("wait 3");
        Assert.Equal(timer, Text("Timer"));
        Do("click Resume", "wait 2");
        Assert.Equal("GameScreen", Active);
        Assert.InRange(int.Parse(Text("Timer")), int.Parse(timer) - 3, int.Parse(timer) - 1);
        // The back key on the pause popup resumes too.
        timer = Text("Timer");
        Do("click Pause", "wait 1", "back", "wait 2");
        Assert.InRange(int.Parse(Text("Timer")), int.Parse(timer) - 3, int.Parse(timer) - 1);
        Do("wait " + (int.Parse(timer) - 10));
        Assert.NotNull(Find("HurryUp"));
        Do("wait 10");
        Assert.Equal("ScoreScreen", Active);
    }

    [Fact]
    public void ScoreTally()
    {
        StartVeteran();
        Pick("category_movies");
        PlayRound(2, 1, 0);
        WaitFor("ScoreScreen", 60);
        ScoreScreen tally = Screen<ScoreScreen>();
        Do("wait 3");
        Assert.Contains(SoundManager.instance.GetComponents<AudioSource>(), s => s.isPlaying && s.clip.name.StartsWith("VO_Correct"));
        WaitFor("LootSystem");
        // The two accepts score 100 and 200, the pass -75; the unplayed last card counts nothing.
        Assert.Equal("225", tally.scoreText.text);

        Do("click Slot0", "wait 1", "click Continue", "wait 1", "click No", "wait 1", "click PlayAgain", "wait 1");
        PlayRound(1, 0, 0);
        WaitFor("ScoreScreen", 60);
        // Within a minute of the free deck the next is not due: no slot machine.
        Do("click Skip", "wait 1");
        Assert.Equal("GameOverScreen", Active);
    }

    [Fact]
    public void GameOver()
    {
        // A first game with every loot deck already won goes straight to the game over screen.
        Start();
        foreach (string deck in DeckManager.instance.GetDeckIds().Where(d => DeckManager.instance.GetDeckByName(d).isLootItem))
        {
            DeckManager.instance.UnlockDeck(deck);
        }
        CharadesSetData movies = DeckManager.instance.GetDeckByName("category_movies");
        movies.adImage = new Sprite { name = "NewsImage_movies" };
        movies.adStartTime = DateTime.Now.AddDays(-1);
        movies.adEndTime = DateTime.Now.AddDays(1);
        movies.adURL = "https://example.com/movies";
        Do("wait 15", "click Advance", "wait 1", "click category_movies", "wait 1", "click Play", "wait 1");
        PlayRound(1, 2, 0);
        WaitFor("FTEDookie", 70);
        Assert.Equal("Keep playing to win more decks", Text("Quote"));
        WaitFor("GameOverScreen");

        GameOverScreen over = Screen<GameOverScreen>();
        ScoreLayoutCard[] cards = over.gridLayoutRoot.GetComponentsInChildren<ScoreLayoutCard>();
        Assert.Equal(4, cards.Length);
        Assert.Equal("CardGray", cards[3].image.sprite.name);
        Assert.Equal(new[] { "CardGreen", "CardRed", "CardRed" }, cards.Take(3).Select(c => c.image.sprite.name));
        Assert.Equal(("1", "2", (100 - 75 - 150).ToString()), (over.numCorrectText.text, over.numWrongText.text, over.scoreText.text));
        Assert.Contains("OpenURL: https://example.com/movies", Do("click OpenNewsItem"));
        Assert.Contains("DeckRating {category_movies=true}", Do("click RateUp"));
        Assert.DoesNotContain("DeckRating", Do("click RateUp"));
        Do("click NewDeck", "wait 1");
        Assert.Equal("CategorySelectScreen", Active);
        Do("show GameOverScreen", "wait 5", "click PlayAgain", "wait 1");
        Assert.Equal("GameScreen", Active);
        Assert.Equal("category_movies", GameCore.instance.GetCategoryAsset());
    }
}
