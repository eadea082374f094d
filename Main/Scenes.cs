// The game's two scenes, Main and AR, built in code as the engine loads them from the scene files:
// their objects, components, serialized fields and event wiring.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using MelveRiaMobile.Photobooth;
using Call = (UnityEngine.Object target, string method, object arg);

/// <summary>
/// Builds a scene by name between EngineHost.BeginScene and EndScene; SceneManager.LoadScene hands
/// its scene names here through EngineHost.sceneLoader. Events are wired as persistent calls (a
/// target object's method by name), as a scene file holds them.
/// </summary>
public static class Scenes
{
    public const string MAIN = "Main";
    public const string AR = "AR";

    /// <summary>
    /// The Canvas manager of the scene being built. NewScreen, Show and the Back calls read it when
    /// they run, so it must be assigned before any screen is built. Each Build replaces it.
    /// </summary>
    private static UIScreenManager s_manager;
    /// <summary>
    /// The inactive holder that the prefab builders (deck button, score card, foods, credit lines)
    /// place their objects under. Build sets it before any of them runs.
    /// </summary>
    private static Transform s_prefabs;

    /// <summary>
    /// Builds in a fixed order: the managers, the prefab holder, the Canvas, the screens, then
    /// EndScene and the loot styles. The Canvas must exist before any screen builder runs, because
    /// NewScreen parents screens under s_manager and Show targets it. For AR, firstScreen is named
    /// ARBaseScreen. For Main, firstScreen keeps whatever Add's blank fill gave it.
    /// </summary>
    public static void Build(string p_name)
    {
        // The name is checked before BeginScene, so an unknown name throws without opening a
        // scene.
        if (p_name != MAIN && p_name != AR)
        {
            throw new ArgumentException("No scene named " + p_name);
        }
        EngineHost.BeginScene(p_name);
        BuildManagers();
        // Prefabs are assets, not scene objects: kept under an inactive holder so they never run.
        s_prefabs = Ui("Prefabs", null).transform;
        s_prefabs.gameObject.SetActive(false);
        // The UIScreenManager sits on a RectTransform object named Canvas. GameHost later reaches
        // it through UIScreenManager.Instance to show screens and read the active one.
        s_manager = Ui<UIScreenManager>("Canvas", null);
        if (p_name == MAIN)
        {
            BuildMain();
        }
        else
        {
            // Set before BuildAR creates the screen, so it names the screen only by string. The
            // match to the NewScreen name in BuildAR is by that string alone.
            s_manager.firstScreen = "ARBaseScreen";
            BuildAR();
        }
        // The scene is closed before styles are applied, so ApplyStyle runs on objects that are
        // already part of the finished scene.
        EngineHost.EndScene();
        // The editor applies each loot style to its target, and the scene file keeps the result.
        foreach (LootUIStyleTarget target in s_manager.GetComponentsInChildren<LootUIStyleTarget>(true))
        {
            // The true argument includes inactive objects. Every screen is created inactive by
            // NewScreen, so without it a target such as the LootSystem title would be skipped.
            target.ApplyStyle();
        }
    }

    /// <summary>
    /// The managers prefab both scenes hold: the first one loaded stays for the whole run, and the
    /// copy in each later scene destroys itself as it wakes.
    /// </summary>
    private static void BuildManagers()
    {
        // A root object with no parent, holding every manager component as a sibling, plus a few
        // child objects for audio, analytics, the screen flash and the debug log.
        GameObject go = Ui("Managers", null);
        Add<DontDestroyOnLoadHelper>(go).exclusive = true;

        GameCore core = Add<GameCore>(go);
        // The default deck is the first entry of the free deck list.
        core.defaultCategoryAsset = Constants.POST_V3_FREE_DECKS[0];
        core.defaultAnnouncerData = Announcer();

        Add<CDSManager>(go);
        DeckManager decks = Add<DeckManager>(go);
        // This is the fallback icon. In the deckAssetData built next, an empty _DeckIcon column
        // becomes "DeckIcon_" plus the row id (a row "X" gives DeckIcon_X). Empty music and
        // stinger columns stay null; filled ones get 90 s and 3 s clips.
        decks.defaultDeckIcon = Art("DeckIcon_Default");
        // The sheet's decks that ship no asset bundle carry their icon and music in the build.
        decks.deckAssetData = SheetRows().Where(r => string.IsNullOrEmpty(Row(r)._AssetBundleUrl)).Select(r => new DeckManager.DeckAssetData
        {
            deckId = r,
            deckIcon = Art(string.IsNullOrEmpty(Row(r)._DeckIcon) ? "DeckIcon_" + r : Row(r)._DeckIcon),
            musicOverride = string.IsNullOrEmpty(Row(r)._MusicOverride) ? null : Clip(Row(r)._MusicOverride, 90f),
            stingerOverride = string.IsNullOrEmpty(Row(r)._StingerOverride) ? null : Clip(Row(r)._StingerOverride, 3f),
        }).ToArray();

        Add<DeckSpotlightManager>(go);
        Add<GoogleAnalyticsV4>(Ui("GoogleAnalytics", go.transform));
        AnalyticsManager analytics = Add<AnalyticsManager>(go);
        analytics.flurryAndroidId_DEV = "FLURRY_ANDROID_DEV_KEY";
        analytics.flurryAndroidId_PRODUCTION = "FLURRY_ANDROID_KEY";
        analytics.flurryIosId_DEV = "FLURRY_IOS_DEV_KEY";
        analytics.flurryIosId_PRODUCTION = "FLURRY_IOS_KEY";

        SoundManager sound = Add<SoundManager>(go);
        // The music source is tagged Music through ManagedAudioSource and is also handed to
        // SoundManager directly.
        sound.musicSource = Source("MusicSource", go.transform, ManagedAudioSource.SoundType.Music);
        // Default music runs 120 s and the default stinger 3 s, against the 90 s and 3 s per-deck
        // overrides built above.
        sound.defaultMusic = Clip("Music_Main", 120f);
        sound.defaultStinger = Clip("Stinger_Default", 3f);
        // No SoundManager field holds this source. Its only link is the ManagedAudioSource tag
        // marking it as SFX.
        Source("SFXSource", go.transform, ManagedAudioSource.SoundType.SFX);

        Image flash = Img("ScreenTransition", go.transform);
        // The transition component drives the Image on its own object, a full child of the
        // managers, so it outlives scene loads along with them.
        Add<UIScreenTransition>(flash.gameObject).image = flash;

        StreakPopupData popups = Add<StreakPopupData>(go);
        // The default group, keyed "default", holds three happy and three sad characters from
        // Popups.
        popups.defaultGroup = new StreakPopupData.PopupGroup { deckId = "default", happyPopups = Popups("Happy"), sadPopups = Popups("Sad") };

        // Styles are found by key. Gold's addon points at Brown by key with a 2, -2 offset.
        // LootUIStyleTarget components pick a style by the same key, as the LootSystem title does
        // with Gold.
        Add<LootUIStyleManager>(go).styles = new[]
        {
            Style("Gold", new Color(1f, 0.8f, 0.2f), new LootUIStyleManager.LootUIStyleAddon { lootUIStyleKey = "Brown", offset = new Vector2(2f, -2f) }),
            Style("Brown", new Color(0.4f, 0.25f, 0.1f)),
        };

        Add<Purchaser>(go);
        Add<PushBehaviour>(go);
        Text log = Label("DebugLog", go.transform);
        // GameHost's screen command prints ScrollingTextArea.instance's text when the active
        // screen holds a DebugGameAngles, the GameScreen's debug panel.
        Add<ScrollingTextArea>(log.gameObject).text = log;
    }

    /// <summary>
    /// The names passed to NewScreen here are the strings that Show calls, firstScreen and
    /// GameHost's show command use. The call order is the screens' child order under the Canvas.
    /// </summary>
    private static void BuildMain()
    {
        MainMenuScreen();
        FTEIntro();
        FTEDookieScreen();
        FTEPopupScreen();
        CategorySelect();
        CategoryDescription();
        GameScreen();
        PausePopup();
        Score();
        GameOver();
        LootSystem();
        SlotUnlock();
        LootNotification();
        VersusTeamNames();
        VersusGameOver();
        WhatsHot();
        Congrats();
        Photobooth();
        Settings();
        RoundSettings();
        Credits();
        // PrepareScreen is told by name which screen follows it.
        NewScreen<PrepareScreen>("PrepareScreen").nextScreen = "GameScreen";
        NewScreen<DownloadDataScreen>("DownloadDataScreen");
        DebugScreen();
        // Each notice is a popup with one text and an OK button that goes back.
        Notice("NetworkErrorPopup", "No connection. Please try again when you are online.");
        Notice("VSFTEPopup", "Take turns! Each team plays one round, and the best score wins.");
        Notice("MelveRiaMobile.Review.FeedbackController", "Tell us what you think of the game!");
    }

    // ---- Main scene screens ----

    private static void MainMenuScreen()
    {
        // Play and Versus set the mode first, then show the deck list. A button's persistent calls
        // are added in the order Wire receives them.
        MainMenu menu = NewScreen<MainMenu>("MainMenu");
        Transform t = menu.transform;
        Btn("Play", t, Do(menu, "DoSingleMode"), Show("CategorySelectScreen"));
        Btn("Versus", t, Do(menu, "DoVersusMode"), Show("CategorySelectScreen"));
        Btn("Settings", t, Show("Settings"));
        // The AR entry loads the AR scene.
        Btn("AR", t).onClick.AddListener(() => SceneManager.LoadScene(AR));
    }

    private static void FTEIntro()
    {
        FTEIntroScreen fte = NewScreen<FTEIntroScreen>("FTEIntro");
        Transform t = fte.transform;
        // Every public field of type AudioClip or Sprite gets an asset named after the field. A
        // clip whose field name ends in "Music" runs 60 s, any other 1 s. The explicit assignments
        // that follow then overwrite what they name.
        foreach (FieldInfo f in typeof(FTEIntroScreen).GetFields())
        {
            if (f.FieldType == typeof(AudioClip))
            {
                f.SetValue(fte, Clip(f.Name, f.Name.EndsWith("Music") ? 60f : 1f));
            }
            else if (f.FieldType == typeof(Sprite))
            {
                f.SetValue(fte, Art(f.Name));
            }
        }
        fte.backgroundImage = Img("Background", t);
        // The gradient material blends backgroundColor1 into backgroundColor2, both set below.
        fte.backgroundImage.material = new Material(Shader.Find("UI/Gradient"));
        fte.cyboImage = Img("Cybo", t, "normalSprite");
        // Four large and four small sunrays, named Sunray0 to Sunray3 and LittleSunray0 to
        // LittleSunray3.
        fte.sunrays = Enumerable.Range(0, 4).Select(i => Img("Sunray" + i, t)).ToArray();
        fte.littleSunrays = Enumerable.Range(0, 4).Select(i => Img("LittleSunray" + i, t)).ToArray();
        fte.backgroundColor1 = new Color(1f, 0.55f, 0.1f);
        fte.backgroundColor2 = new Color(1f, 0.85f, 0.2f);
        fte.sunrayColor = new Color(1f, 1f, 0.6f, 0.6f);
        fte.miniSunrayColor = new Color(1f, 1f, 0.8f, 0.4f);
        fte.cyboChar = Character("Cybo", t);
        fte.kawaiiChar = Character("Kawaii", t);
        fte.shyloChar = Character("Shylo", t);
        // Anim with Pop gives two clips; the first, PopInLegacy, becomes the Animation's default
        // clip.
        fte.logoAnim = Anim(Img("Logo", t).gameObject, Pop);
        fte.letsPlayAnim = Anim(Label("LetsPlay", t, "Let's play!").gameObject, Pop);
    }

    /// <summary>
    /// Builds an intro character: an inactive animated body, and a speech bubble with its text, pop
    /// animation and word sound.
    /// </summary>
    private static FTECharacter Character(string p_name, Transform p_parent)
    {
        FTECharacter c = Ui<FTECharacter>(p_name, p_parent);
        c.animator = Ui<Animator>("Body", c.transform);
        // The body starts inactive.
        c.animator.gameObject.SetActive(false);
        GameObject bubble = Img("Bubble", c.transform).gameObject;
        c.textBubbleTransform = bubble.GetComponent<RectTransform>();
        c.textAnim = Anim(bubble, Pop);
        c.text = Label("Text", bubble.transform);
        c.wordBubbleSFX = Clip("WordBubble", 0.4f);
        return c;
    }

    private static void FTEDookieScreen()
    {
        FTEDookie d = Transition<FTEDookie>("FTEDookie");
        Transform t = d.transform;
        d.targetText = Label("Quote", t);
        // The clip and textBubbleAnimString share the name BubblePop, so FTEDookie can play the
        // bubble clip by that string.
        d.textAnim = Anim(d.targetText.gameObject, ("BubblePop", 0.4f));
        d.textBubbleAnimString = "BubblePop";
        d.autoAdvanceTime = 3f;
        d.wordBubbleSFX = Clip("WordBubble", 0.4f);
        d.dookieSFX = Clip("Dookie", 0.6f);
        Button advance = Btn("Advance", t, Do(d, "OnButtonPress"));
        d.advanceButton = advance.gameObject;
        // Finds the "Label" child that Btn creates, which shows the button's name until FTEDookie
        // rewrites it.
        d.advanceButtonText = advance.GetComponentInChildren<Text>(true);
        // The advance button starts hidden; autoAdvanceTime of 3 s is set above.
        d.advanceButton.SetActive(false);
    }

    private static void FTEPopupScreen()
    {
        FTEPopup popup = Transition<FTEPopup>("FTEPopup", true);
        Transform t = popup.transform;
        popup.tileSetter = Tile("Deck", t);
        Label("HowTo", t, "Hold the phone on your forehead. Your friends act out the word on it.");
        // The two tilt tips, accept by tipping down and pass by tipping up, matching the poses
        // GameHost's tilt command simulates.
        popup.fteObjects = new[]
        {
            Label("TipAccept", t, "Got it? Tip the phone down!").gameObject,
            Label("TipPass", t, "Stuck? Tip the phone up to pass.").gameObject,
        };
        Btn("Play", t, Show("GameScreen"));
        // TransitionOut slides the popup out. Transition wired OnTransOutFinish to ScreenBack, so
        // the screen goes back only once the slide ends.
        Btn("Back", t, Do(popup, "TransitionOut"));
    }

    private static void CategorySelect()
    {
        SelectCategoryScreen s = Transition<SelectCategoryScreen>("CategorySelectScreen");
        Transform t = s.transform;
        // The prefab lives under the inactive holder, so only copies made from it are ever active.
        s.buttonPrefab = DeckButtonPrefab();
        ScrollRect scroll = Ui<ScrollRect>("Scroll", t);
        RectTransform content = Ui<RectTransform>("Content", scroll.transform);
        scroll.content = content;
        GameObject hotContent = Ui("WhatsHotContent", content);
        Label("WhatsHotTitle", hotContent.transform, "What's hot");
        // What's hot tiles are 200 square and grid tiles 160, from Grid's square cellSize.
        GridLayoutGroup hot = Grid("WhatsHot", hotContent.transform, 200f);
        GridLayoutGroup grid = Grid("Grid", content, 160f);
        // The locked decks sit in the divider, kept the grid's last child.
        GridLayoutGroup divider = Grid("Divider", grid.transform, 160f);
        s.whatsHotContent = hotContent.transform;
        s.whatsHot = hot.transform;
        s.gridParent = grid.transform;
        s.divider = divider.transform;
        // 300 square when one deck is hot and 200 when there are several, chosen by
        // SelectCategoryScreen.
        s.whatsHotSingleSize = new Vector2(300f, 300f);
        s.whatsHotMultipleSize = new Vector2(200f, 200f);
        // The FTE arrow starts hidden and is listed again in turnOffOnRegainActive, so it is
        // switched off when the list regains focus.
        s.dookieGO = Label("FTEArrow", t, "Pick a deck to play!").gameObject;
        s.dookieGO.SetActive(false);
        s.turnOffOnRegainActive = new[] { s.dookieGO };
        // Three buttons are hidden for first-time play. Settings opens through ShowPopupScreen
        // with "Settings" as its argument, not through Show.
        s.turnOffForFTE = new[]
        {
            Btn("Back", t, Do(s, "OnBack")).gameObject,
            Btn("VersusToggle", t, Do(s, "ToggleVersusMode")).gameObject,
            Btn("Settings", t, Do(s, "ShowPopupScreen", "Settings")).gameObject,
        };
        InputField unlockCode = Field("UnlockCode", t, Do(s, "UnlockByCode"));
        ((Text)unlockCode.placeholder).text = "Have a code? Type it here";

        CategorySelectScrollFitter fitter = Add<CategorySelectScrollFitter>(scroll.gameObject);
        // The grid counts one extra child, the divider, which is its last child. The What's hot
        // grid has none.
        fitter.fitData = new[]
        {
            new CategorySelectScrollFitter.GridFitData { parent = hot },
            new CategorySelectScrollFitter.GridFitData { parent = grid, numExtraChildren = 1 },
        };
        fitter.parent = grid;
        fitter.divider = divider.GetComponent<RectTransform>();
        fitter.target = content;
        fitter.extraPadding = 40f;

        // The store deck's banner sits among the locked decks until the deck is owned (bought, or
        // won now that it is a loot deck); it is the deck's only button, the list spawns none.
        string storeDeck = SheetRows().First(r => !string.IsNullOrEmpty(Row(r)._StoreId));
        // First throws when no sheet row has a store id. The store deck is kept out of the spawned
        // list so that the banner is its only button.
        s.ignoreDecks = new[] { storeDeck };
        PickCategoryButton banner = Tile("StoreBanner", divider.transform);
        banner.file = storeDeck;
        // A click first sets the banner's deck, then opens the description for it.
        Wire(Add<Button>(banner.gameObject).onClick, Do(banner, "setFile"), Do(s, "ShowDescription"));
        // Gets the deck's sheet id plus both parents: the divider the banner starts in and the
        // grid it is moved to.
        CheckStoreUnlocked check = Add<CheckStoreUnlocked>(banner.gameObject);
        check.storeKey = storeDeck;
        check.targetParent = divider.transform;
        check.unlockedParent = grid.transform;

        DownloadDataAnimBar bar = Ui<DownloadDataAnimBar>("DownloadBar", t);
        // The bar fades in and out with the two canvas clips; FadeCanvasIn is its default.
        bar.rootAnim = Anim(bar.gameObject, ("FadeCanvasIn", 0.3f), ("FadeCanvasOut", 0.3f));
        bar.sliderBar = Ui<Slider>("Progress", bar.transform);
        bar.statusText = Label("Status", bar.transform);
        bar.percentChangePerSecond = 0.5f;
        bar.percentAnim = Anim(bar.sliderBar.gameObject, ("DownloadProgress", 1f));
        // Three messages by progress bound. The last bound, 1.01, sits above 1, the slider's full
        // value.
        bar.textValues = new[]
        {
            new DownloadDataAnimBar.PercentTextValue { text = "Checking for new decks...", maxPercent = 0.34f },
            new DownloadDataAnimBar.PercentTextValue { text = "Downloading new decks...", maxPercent = 0.67f },
            new DownloadDataAnimBar.PercentTextValue { text = "Almost there...", maxPercent = 1.01f },
        };
    }

    /// <summary>
    /// Builds the deck list's button prefab: a tile with a Button and four slide clips.
    /// </summary>
    private static GameObject DeckButtonPrefab()
    {
        PickCategoryButton pick = Tile("DeckButton", s_prefabs);
        Add<Button>(pick.gameObject);
        UITransitionHelper helper = Add<UITransitionHelper>(pick.gameObject);
        // Four slide clips are added, though the helper and tile use only the Top pair. SlideInTop
        // becomes the default.
        Anim(pick.gameObject, ("SlideInTop", 0.3f), ("SlideInBottom", 0.3f), ("SlideOutTop", 0.3f), ("SlideOutBottom", 0.3f));
        // The chained assignment gives the helper and the tile the same in and out clip names.
        helper.animIn = pick.inAnim = "SlideInTop";
        helper.animOut = pick.outAnim = "SlideOutTop";
        return pick.gameObject;
    }

    /// <summary>
    /// A deck tile: the deck's name, icon and leet tab, filled in by PickCategoryButton.
    /// </summary>
    private static PickCategoryButton Tile(string p_name, Transform p_parent)
    {
        PickCategoryButton pick = Ui<PickCategoryButton>(p_name, p_parent);
        Add<Image>(pick.gameObject);
        // The tile names its own object as its parent object.
        pick.parent = pick.gameObject;
        pick.image = Img("Icon", pick.transform);
        pick.text = Label("Name", pick.transform);
        // The leet tab carries the LeetTab sprite and stays hidden until PickCategoryButton shows
        // it.
        pick.tab = Img("LeetTab", pick.transform, "LeetTab");
        pick.tab.gameObject.SetActive(false);
        return pick;
    }

    /// <summary>
    /// A deck tile that is a button: it picks its deck, then shows p_screen.
    /// </summary>
    private static PickCategoryButton TileButton(string p_name, Transform p_parent, string p_screen)
    {
        PickCategoryButton pick = Tile(p_name, p_parent);
        // The click sets the tile's deck before showing p_screen, so the next screen finds the
        // deck already chosen.
        Wire(Add<Button>(pick.gameObject).onClick, Do(pick, "setFile"), Show(p_screen));
        return pick;
    }

    private static void CategoryDescription()
    {
        // A popup over the deck list: the list stays active below it, so a purchase here re-places
        // the list's buttons (ReorgSelectScreen, the purchase event) while it is shown.
        CategoryDescriptionScreen s = Transition<CategoryDescriptionScreen>("CategoryDescriptionScreen", true);
        Transform t = s.transform;
        // The description shows the chosen deck in its own tile, filled by tileSetter.
        s.tileSetter = Tile("Deck", t);
        s.description = Label("Description", t);
        // Four state groups (locked with price and Buy, unlocked with Play, viral locked with
        // Share, viral unlocked with a timer), switched by CategoryDescriptionScreen.
        s.lockedObject = Ui("Locked", t);
        s.priceText = Label("Price", s.lockedObject.transform);
        Btn("Buy", s.lockedObject.transform, Do(s, "BuyCategory"));
        s.unlockedObject = Ui("Unlocked", t);
        Btn("Play", s.unlockedObject.transform, Do(s, "OnPlayButton"));
        s.viralLockObject = Ui("ViralLocked", t);
        Btn("Share", s.viralLockObject.transform, Do(s, "GoToViralShareCamera"), Show("CameraScreen"));
        s.viralUnlockObject = Ui("ViralUnlocked", t);
        s.viralTime = Label("ViralTime", s.viralUnlockObject.transform);
        // A plain deck shows its tile; a mystery deck shows the MysteryDeck image instead.
        s.normalDeckObjects = new[] { s.tileSetter.gameObject };
        s.mysteryDeckObjects = new[] { Img("MysteryDeck", t, "MysteryDeck").gameObject };
        s.viralCooldownString = "You just unlocked a mystery deck! Share again tomorrow for another one.";
        Btn("Back", t, Do(s, "OnBack"));
        // Which screen follows Play depends on which event the description raises: solo goes to
        // the round, versus to team naming.
        Wire(s.onSoloEvent, Show("GameScreen"));
        Wire(s.onVersusEvent, Show("VersusTeamNameScreen"));
    }

    private static void GameScreen()
    {
        // A fresh-on-show screen holding the game and its view on one object, which GameHost's tap
        // command searches for methods.
        UIScreenStub screen = NewScreen<UIScreenStub>("GameScreen", false, true);
        GameObject go = screen.gameObject;
        Transform t = go.transform;
        CharadesGame game = Add<CharadesGame>(go);
        CharadesGameView view = Add<CharadesGameView>(go);
        // The round analytics read the same game instance as the view.
        Add<CharadesRoundAnalytics>(go).game = game;
        view.charadesGame = game;

        view.overrideSolidBackground = Img("SolidBackground", t);
        view.backgroundOverrideRoot = Ui("BackgroundOverride", t);
        view.backgroundOverride = Img("Image", view.backgroundOverrideRoot.transform);
        // The background override starts hidden, while the solid background stays.
        view.backgroundOverrideRoot.SetActive(false);

        view.gameRoot = Ui("Game", t);
        view.cardBox = Img("Card", view.gameRoot.transform);
        view.cardText = Label("CardText", view.cardBox.transform);
        view.gameTimerText = Label("Timer", view.gameRoot.transform);
        view.teamNameText = Label("TeamName", t);
        // An outline is added to the team name text so the view can tint it with the team outline
        // colors below.
        view.teamNameTextOutline = Add<Outline>(view.teamNameText.gameObject);
        // Shown by the view when the phone is not held upright; it starts hidden.
        view.uprightWarningBox = Label("UprightWarning", t, "Hold the phone upright on your forehead!").gameObject;
        view.uprightWarningBox.SetActive(false);

        view.countdownRoot = Ui("Countdown", t);
        Transform c = view.countdownRoot.transform;
        view.countdownText = Label("CountdownText", c);
        view.countdown3 = Img("Countdown3", c, "Countdown3");
        view.countdown2 = Img("Countdown2", c, "Countdown2");
        view.countdown1 = Img("Countdown1", c, "Countdown1");

        GameObject forehead = Ui("PlaceOnForehead", t);
        view.placeOnForeheadImage = Img("Image", forehead.transform, "PlaceOnForehead");
        // The Animator sits on the forehead image, separate from the two controllers assigned
        // below.
        view.placeOnForeheadAnimator = Add<Animator>(view.placeOnForeheadImage.gameObject);
        view.placeOnForeheadText = Label("Text", forehead.transform, "Place on forehead").gameObject;
        // The forehead text is the one object hidden when a background override is in use.
        view.turnPlaceOnForheadOffIfOverride = new[] { view.placeOnForeheadText };
        view.quickPlayAnimator = Controller("QuickPlay");
        view.teamPlayAnimator = Controller("TeamPlay");
        // The chained assignment makes the versus intro both the view's field and the local used
        // for the Ready button.
        GameObject intro = view.versusPlaceOnForheadObject = Ui("VersusIntro", forehead.transform);
        view.phoneTextTeam1 = Label("Team1Phone", intro.transform, "Team 1, take the phone!").gameObject;
        view.phoneTextTeam2 = Label("Team2Phone", intro.transform, "Team 2, take the phone!").gameObject;
        // The team intro ends when the team is ready: the forehead countdown starts then.
        Btn("Ready", intro.transform, Do(intro, "SetActive", false), Do(game, "StartForeHeadTimer"));
        // The intro starts hidden.
        intro.SetActive(false);
        view.versusTeam1Sprite = Art("VersusTeam1");
        view.versusTeam2Sprite = Art("VersusTeam2");
        // Team 1 gets blue with a dark blue outline, team 2 red with a dark red outline.
        view.team1BaseColor = new Color(0.2f, 0.6f, 1f);
        view.team1OutlineColor = new Color(0f, 0.2f, 0.5f);
        view.team2BaseColor = new Color(1f, 0.35f, 0.3f);
        view.team2OutlineColor = new Color(0.5f, 0f, 0f);

        view.endGameSoundPlayer = Ui<UIPlaySound>("EndGameSound", t);
        view.endGameSoundPlayer.clip = Clip("GameOverSFX", 2f);
        // The trigger listens for GameEnd and plays the end-of-game sound player's clip.
        Wire(Widget<CharadesCustomEvent>("EndGameSoundTrigger", t, game, GameViewBase.GameEventType.GameEnd).onTrigger, Do(view.endGameSoundPlayer, "PlayRandomSound"));
        // Music clips of 30 s and 10 s and a 15 s countdown, matching the times the names give.
        view.thirtySecondMusic = Clip("Music_30Seconds", 30f);
        view.tenSecondMusic = Clip("Music_10Seconds", 10f);
        view.fifteenSecondCountdown = Clip("Countdown15Seconds", 15f);

        // The round is paused before the pause popup shows; PausePopup's Resume undoes this.
        Btn("Pause", t, Do(game, "Pause"), Show("PausePopup"));
        GameWidgets(game, t, forehead, view.gameTimerText);
        DebugPanel(game, t);
    }

    /// <summary>
    /// The round's widgets, each listening to one of the game's events.
    /// </summary>
    private static void GameWidgets(CharadesGame p_game, Transform p_parent, GameObject p_forehead, Text p_timer)
    {
        // Each widget is bound to the game and one event type through Widget.
        CharadesFillRect fill = Widget<CharadesFillRect>("TimerBar", p_parent, p_game, GameViewBase.GameEventType.GameTimer);
        fill.image = Add<Image>(fill.gameObject);
        // The card's time left, under the Word and Combo timer types.
        CharadesFillRect cardFill = Widget<CharadesFillRect>("CardTimerBar", p_parent, p_game, GameViewBase.GameEventType.CardTimer);
        cardFill.image = Add<Image>(cardFill.gameObject);

        // reverse runs the one-second dial clip backward against the game timer.
        CharadesAnimation dial = Widget<CharadesAnimation>("TimerDial", p_parent, p_game, GameViewBase.GameEventType.GameTimer);
        dial.anim = Anim(dial.gameObject, ("TimerDial", 1f));
        dial.stateName = "TimerDial";
        dial.reverse = true;

        // The forehead prompt shows until the phone has been held in place.
        CharadesSetActive prompt = Widget<CharadesSetActive>("ForeheadPrompt", p_parent, p_game, GameViewBase.GameEventType.PlaceOnForeheadTime);
        prompt.target = p_forehead;
        // With reverse set and a 0.01 cutoff, the prompt is tied to the place-on-forehead time
        // passing that small value.
        prompt.cutoffValue = 0.01f;
        prompt.reverse = true;

        CharadesSetActive hurry = Widget<CharadesSetActive>("HurrySwitch", p_parent, p_game, GameViewBase.GameEventType.GameTimer);
        hurry.target = Label("HurryUp", hurry.transform, "Hurry up!").gameObject;
        hurry.target.SetActive(false);
        // The hurry label starts hidden; its switch compares the game timer against 10.
        hurry.cutoffValue = 10f;

        CharadesSetActiveList bulbs = Widget<CharadesSetActiveList>("Bulbs", p_parent, p_game, GameViewBase.GameEventType.GameTimer);
        // Five bulbs, Bulb0 to Bulb4, each with off, on, orange and red sprites, and each linked
        // to the game directly as well as through the list.
        bulbs.images = Enumerable.Range(0, 5).Select(i =>
        {
            CharadesLightbulbController bulb = Ui<CharadesLightbulbController>("Bulb" + i, bulbs.transform);
            bulb.targetImage = Add<Image>(bulb.gameObject);
            bulb.game = p_game;
            bulb.offSprite = Art("BulbOff");
            bulb.onSprite = Art("BulbOn");
            bulb.orangeSprite = Art("BulbOrange");
            bulb.redSprite = Art("BulbRed");
            return bulb;
        }).ToArray();

        // The timer text is the Graphic whose color follows the game timer.
        Widget<CharadesSetColor>("TimerColor", p_parent, p_game, GameViewBase.GameEventType.GameTimer).targetImage = p_timer;

        CharadesFlashOnCountdown flash = Widget<CharadesFlashOnCountdown>("CountdownFlash", p_parent, p_game, GameViewBase.GameEventType.Countdown);
        flash.targetImage = Add<Image>(flash.gameObject);
        flash.onSprite = Art("FlashOn");
        flash.offSprite = Art("FlashOff");

        CharadesPlayPitchSound ding = Widget<CharadesPlayPitchSound>("StreakDing", p_parent, p_game, GameViewBase.GameEventType.StreakChange);
        ding.playSound = Add<UIPlaySound>(ding.gameObject);
        ding.playSound.clip = Clip("StreakDing", 0.5f);
        // Each accept of a run dings, at the pitch the streak has reached.
        CharadesCustomEvent dingTrigger = Widget<CharadesCustomEvent>("StreakDingTrigger", p_parent, p_game, GameViewBase.GameEventType.StreakChange);
        // GreaterThan is left at the intValue Add's blank fill gave, unlike the streak popups
        // below, which set 2 and -2.
        dingTrigger.triggerType = CharadesCustomEvent.TriggerType.GreaterThan;
        Wire(dingTrigger.onTrigger, Do(ding.playSound, "PlayRandomSound"));

        // A streak of three or more either way brings on a character.
        StreakPopup("HotStreak", p_parent, p_game, true, CharadesCustomEvent.TriggerType.GreaterThan, 2);
        StreakPopup("ColdStreak", p_parent, p_game, false, CharadesCustomEvent.TriggerType.LessThan, -2);

        CharadesFadeCanvas fade = Widget<CharadesFadeCanvas>("EndFade", p_parent, p_game, GameViewBase.GameEventType.GameEnd);
        fade.fade = Add<FadeCanvasGroup>(fade.gameObject);
        // The fade drives a CanvasGroup on its own object when the game ends.
        fade.fade.canvasGroup = Add<CanvasGroup>(fade.gameObject);

        CharadesSplineWalker walker = Widget<CharadesSplineWalker>("TimerWalker", p_parent, p_game, GameViewBase.GameEventType.GameTimer);
        walker.splineWalker = Add<SplineWalker>(walker.gameObject);
        // Four points run from x -400 to 400 across the screen; reverse walks them against the
        // timer.
        walker.splineWalker.points = new[] { new Vector3(-400f, 0f, 0f), new Vector3(-150f, 60f, 0f), new Vector3(150f, -60f, 0f), new Vector3(400f, 0f, 0f) };
        walker.reverse = true;

        CharadesComboSlider combo = Ui<CharadesComboSlider>("ComboSlider", p_parent);
        combo.game = p_game;
        // Four sliders share the bar in quarters: slider i spans i×0.25 to (i+1)×0.25, so Slider2
        // covers 0.5 to 0.75. The last slider, Slider3 at 0.75 to 1, is the corner and uses the
        // corner sprites.
        combo.sliders = Enumerable.Range(0, 4).Select(i => new CharadesComboSlider.ComboSliderData
        {
            slider = Img("Slider" + i, combo.transform),
            startPercent = i * 0.25f,
            endPercent = (i + 1) * 0.25f,
            isCorner = i == 3,
        }).ToArray();
        combo.greenSprite = Art("SliderGreen");
        combo.yellowSprite = Art("SliderYellow");
        combo.redSprite = Art("SliderRed");
        combo.greenCornerSprite = Art("SliderCornerGreen");
        combo.yellowCornerSprite = Art("SliderCornerYellow");
        combo.redCornerSprite = Art("SliderCornerRed");
    }

    /// <summary>
    /// Game and event are assigned after Ui's Add has run the blank fill, so that fill cannot clear
    /// them.
    /// </summary>
    private static T Widget<T>(string p_name, Transform p_parent, CharadesGame p_game, GameViewBase.GameEventType p_event) where T : GameViewBase
    {
        T widget = Ui<T>(p_name, p_parent);
        widget.charadesGame = p_game;
        widget.eventType = p_event;
        return widget;
    }

    private static void StreakPopup(string p_name, Transform p_parent, CharadesGame p_game, bool p_happy, CharadesCustomEvent.TriggerType p_type, int p_value)
    {
        // Two objects per streak: the character, named p_name plus "Popup", and its trigger, named
        // p_name. "HotStreak" gives HotStreakPopup and HotStreak.
        CharadesPopupChar popup = Ui<CharadesPopupChar>(p_name + "Popup", p_parent);
        popup.isHappy = p_happy;
        popup.targetImage = Add<Image>(popup.gameObject);
        popup.targetAnim = Anim(popup.gameObject, ("PopupBounce", 1f), ("PopupSlide", 1.2f));
        popup.playSound = Add<UIPlaySound>(popup.gameObject);
        CharadesCustomEvent trigger = Widget<CharadesCustomEvent>(p_name, p_parent, p_game, GameViewBase.GameEventType.StreakChange);
        trigger.triggerType = p_type;
        trigger.intValue = p_value;
        // When triggered, the character plays its popup and then a random sound.
        Wire(trigger.onTrigger, Do(popup, "PlayPopup"), Do(popup.playSound, "PlayRandomSound"));
    }

    /// <summary>
    /// The tilt readouts and the angle editor of development builds, opened over the round.
    /// </summary>
    private static void DebugPanel(CharadesGame p_game, Transform p_parent)
    {
        // The panel starts inactive. Its open button sits on the round screen outside the panel,
        // so it can still be reached while the panel is hidden.
        GameObject panel = Ui("DebugPanel", p_parent);
        Transform t = panel.transform;
        DebugGameAngles angles = Add<DebugGameAngles>(panel);
        angles.game = p_game;
        // Each angle field's end-edit runs its change handler; GameHost's set command raises
        // onEndEdit the same way.
        angles.acceptField = Field("AcceptAngle", t, Do(angles, "OnAcceptChange"));
        angles.passField = Field("PassAngle", t, Do(angles, "OnPassChange"));
        Btn("RestoreDefaultAngles", t, Do(angles, "RestoreDefaultAngles"));
        Btn("RestoreSavedAngles", t, Do(angles, "RestoreSavedAngles"));
        // Closing hides the panel object itself through a SetActive(false) argument call.
        Btn("CloseDebug", t, Do(panel, "SetActive", false));
        DebugAccelerometer accel = Ui<DebugAccelerometer>("Accelerometer", t);
        accel.text = Add<Text>(accel.gameObject);
        accel.game = p_game;
        Text gyro = Label("Gyroscope", t);
        Add<DebugGyroscope>(gyro.gameObject).target = gyro;
        panel.SetActive(false);
        Btn("OpenDebug", p_parent, Do(panel, "SetActive", true));
    }

    private static void PausePopup()
    {
        // A popup over the round, not fresh on show.
        GamePausePopup p = NewScreen<GamePausePopup>("PausePopup", true);
        Transform t = p.transform;
        Label("Title", t, "Paused");
        // Resume runs the popup's own back handler, then the manager's Back.
        Btn("Resume", t, Do(p, "OnBackButton"), Do(s_manager, "Back"));
        // Home and Pick a deck both restore music speed and clear versus state before leaving for
        // their screen.
        Btn("Home", t, Do(p, "OnHome"), Do(p, "NormalMusicSpeed"), Do(p, "ResetVersusVars"), Show("MainMenu"));
        Btn("PickADeck", t, Do(p, "OnPickADeck"), Do(p, "NormalMusicSpeed"), Do(p, "ResetVersusVars"), Show("CategorySelectScreen"));
    }

    private static void Score()
    {
        ScoreScreen s = NewScreen<ScoreScreen>("ScoreScreen", false, true);
        Transform t = s.transform;
        // The score counts up on the one label that flashes as each word is added.
        s.scoreText = Label("Score", t);
        // The counting component writes into the same Text as scoreText.
        s.countingText = Add<CountingNumberText>(s.scoreText.gameObject);
        s.countingText.text = s.scoreText;
        s.wordText = Label("Word", t);
        s.wordOutline = Add<Outline>(s.wordText.gameObject);
        s.scorePopAnim = Anim(Ui("ScorePop", t), ("ScorePop", 0.4f));
        s.popupScoreText = Label("PopupScore", s.scorePopAnim.transform);
        s.scoreModText = Label("ScoreMod", s.scorePopAnim.transform);
        // The clip names come from the screen's own scoreFlashAcceptAnim and scoreFlashRejectAnim
        // fields. They hold whatever Add's blank fill left, an empty string if unset, so the clips
        // carry the names ScoreScreen will ask for.
        s.scoreFlashAnim = Anim(s.scoreText.gameObject, (s.scoreFlashAcceptAnim, 0.6f), (s.scoreFlashRejectAnim, 0.6f));
        // The out arguments write straight into the screen's three background fields.
        BackgroundOverride(t, out s.backgroundOverrideRoot, out s.backgroundOverride, out s.backgroundOverrideColor);
        s.correctWordColor = Color.green;
        s.correctWordOutlineColor = new Color(0f, 0.4f, 0f);
        s.incorrectWordColor = Color.red;
        s.incorrectWordOutlineColor = new Color(0.4f, 0f, 0f);
        s.lastWordColor = Color.yellow;
        s.lastWordOutlineColor = new Color(0.5f, 0.4f, 0f);
        s.chewbaccaParent = Ui("Catcher", t).transform;
        // Happy and sad throwables are prefabs under the inactive holder, caught under Catcher.
        s.happyPrefabs = new[] { Food("Cake"), Food("Pizza") };
        s.sadPrefabs = new[] { Food("Broccoli"), Food("Sock") };
        Btn("Skip", t, Do(s, "OnSkipButton"));
    }

    /// <summary>
    /// Builds a throwable prefab: an Image with the sprite of its name, plus a throw sound named
    /// with Throw appended.
    /// </summary>
    private static GameObject Food(string p_name)
    {
        Image food = Img(p_name, s_prefabs, p_name);
        Add<UIPlaySound>(food.gameObject).randomSounds = new[] { Clip(p_name + "Throw", 0.5f) };
        return food.gameObject;
    }

    private static void BackgroundOverride(Transform p_parent, out GameObject p_root, out Image p_image, out Image p_color)
    {
        // The color image is a sibling of the override root, so it stays visible while the root
        // and its image are hidden.
        p_color = Img("BackgroundColor", p_parent);
        p_root = Ui("BackgroundOverride", p_parent);
        p_image = Img("Image", p_root.transform);
        p_root.SetActive(false);
    }

    private static void GameOver()
    {
        GameOverScreen s = NewScreen<GameOverScreen>("GameOverScreen", false, true);
        Transform t = s.transform;
        // The word card is a prefab under the inactive holder. GameOverScreen lays out copies of
        // cardPrefab under the Cards grid.
        ScoreLayoutCard card = Ui<ScoreLayoutCard>("ScoreCard", s_prefabs);
        card.image = Add<Image>(card.gameObject);
        card.text = Label("Word", card.transform);
        card.greenSprite = Art("CardGreen");
        card.redsprite = Art("CardRed");
        card.graySprite = Art("CardGray");
        card.greenColor = Color.green;
        card.redColor = Color.red;
        card.grayColor = Color.gray;
        s.cardPrefab = card.transform;
        s.viewport = Ui<RectTransform>("Viewport", t);
        s.gridLayoutRoot = Grid("Cards", s.viewport, 120f);
        s.scoreText = Label("Score", t);
        s.numCorrectText = Label("Correct", t);
        s.numWrongText = Label("Wrong", t);
        s.adObject = Ui("NewsItem", t);
        s.adImage = Img("Image", s.adObject.transform);
        Btn("OpenNewsItem", s.adObject.transform, Do(s, "OnAdClicked"));
        // The news item starts hidden.
        s.adObject.SetActive(false);
        BackgroundOverride(t, out s.backgroundOverrideRoot, out s.backgroundOverride, out s.backgroundOverrideColor);
        AnalyticsTrackScreen rating = Add<AnalyticsTrackScreen>(s.gameObject);
        rating.screenName = "GameOverScreen";
        // Both rating buttons call RateDeck, passing true or false as its argument.
        Btn("RateUp", t, Do(rating, "RateDeck", true));
        Btn("RateDown", t, Do(rating, "RateDeck", false));
        AnalyticsTrackEvent track = Add<AnalyticsTrackEvent>(s.gameObject);
        track.eventName = "GameOverShown";
        // isAuto marks this event as sent without a button.
        track.isAuto = true;
        Btn("PlayAgain", t, Do(s, "OnPlayAgainButton"), Show("GameScreen"));
        Btn("NewDeck", t, Do(s, "GotoNewDeck"));
        Btn("Share", t, Do(s, "GoToViralShareCamera"), Show("CameraScreen"));
        Btn("Home", t, Show("MainMenu"));
    }

    private static void LootSystem()
    {
        UIScreenStub s = NewScreen<UIScreenStub>("LootSystem", false, true);
        Transform t = s.transform;
        SlotMachineBehaviour slots = Add<SlotMachineBehaviour>(s.gameObject);
        slots.audioSource = Add<AudioSource>(s.gameObject);
        slots.fteSFX = Clip("SlotFTE", 1.5f);
        slots.anim = Anim(Ui("Machine", t), ("SlotSpin", 2f));
        Text title = Label("Title", t, "Free deck!");
        slots.scoreText = Label("Message", t);
        SlotMachineColumn column = Ui<SlotMachineColumn>("Column", t);
        // Three slot tiles, each a TileButton that sets its deck and opens SlotUnlockPopup.
        slots.buttons = Enumerable.Range(0, 3).Select(i => TileButton("Slot" + i, column.transform, "SlotUnlockPopup")).ToArray();
        column.cells = slots.buttons.Select(b => b.GetComponent<RectTransform>()).ToArray();
        // The middle cell, Slot1, is the winning one.
        column.winningCell = slots.buttons[1].GetComponent<Button>();
        // A first game wins one of the sheet's loot decks.
        slots.fteUnlockableDecks = SheetRows().Where(r => Row(r)._DeckType == "Loot").ToArray();

        LootUIStyleTarget style = Add<LootUIStyleTarget>(title.gameObject);
        // Gold is one of the styles BuildManagers registered. Build applies it after EndScene.
        style.key = "Gold";
        Btn("Spin", t, Do(slots, "StartAnim"));

        LootUnlockTimer timer = Ui<LootUnlockTimer>("NextLoot", t);
        timer.targetText = Add<Text>(timer.gameObject);
        // Two labels, one for while a timer is running and one for when a deck is ready.
        timer.timerOnObject = Label("TimerOn", t, "Next free deck in:").gameObject;
        timer.timerOffObject = Label("TimerOff", t, "Your next free deck is ready:").gameObject;
    }

    private static void SlotUnlock()
    {
        SlotUnlockPopup p = Transition<SlotUnlockPopup>("SlotUnlockPopup", true);
        p.buttonSetup = Tile("Deck", p.transform);
        Label("Title", p.transform, "Unlocked!");
        // OnScreenEnd is the only exit wired here.
        Btn("Continue", p.transform, Do(p, "OnScreenEnd"));
    }

    private static void LootNotification()
    {
        LootNotificationPopup p = Transition<LootNotificationPopup>("LootNotificationPopup", true);
        Transform t = p.transform;
        Label("Text", t, "Want a reminder when your next free deck is ready?");
        // Each answer records its choice before the popup slides out.
        Btn("Yes", t, Do(p, "Yes"), Do(p, "TransitionOut"));
        Btn("Maybe", t, Do(p, "MaybeLater"), Do(p, "TransitionOut"));
        Btn("No", t, Do(p, "No"), Do(p, "TransitionOut"));
    }

    private static void VersusTeamNames()
    {
        VersusTeamNameScreen s = Transition<VersusTeamNameScreen>("VersusTeamNameScreen");
        Transform t = s.transform;
        // The screen keeps the typed text's Text components, not the input fields.
        s.team1Name = Field("Team1", t).textComponent;
        s.team2Name = Field("Team2", t).textComponent;
        Btn("Play", t, Show("GameScreen"));
    }

    private static void VersusGameOver()
    {
        VersusGameOverScreen s = NewScreen<VersusGameOverScreen>("VersusGameOver");
        Transform t = s.transform;
        s.team1WinnerOn = new[] { Label("Team1Wins", t, "Team 1 wins!").gameObject };
        // team1WinnerOff holds the Team 2 label.
        s.team1WinnerOff = new[] { Label("Team2Wins", t, "Team 2 wins!").gameObject };
        Button again = Btn("PlayAgain", t);
        VersusModeCallback callback = Add<VersusModeCallback>(again.gameObject);
        // TriggerEvent raises one of the two callbacks below: a new versus round through team
        // naming, or a quick round.
        Wire(again.onClick, Do(callback, "TriggerEvent"));
        Wire(callback.versusCallback, Show("VersusTeamNameScreen"));
        Wire(callback.quickplayCallback, Show("GameScreen"));
        Btn("NewDeck", t, Show("CategorySelectScreen"));
        Btn("Share", t, Do(s, "GoToViralShareCamera"), Show("CameraScreen"));
    }

    private static void WhatsHot()
    {
        WhatsHotPopup p = Transition<WhatsHotPopup>("WhatsHotPopup", true);
        p.text = Label("Message", p.transform);
        Btn("Close", p.transform, Do(p, "TransitionOut"));
    }

    private static void Congrats()
    {
        ViralUnlockScreen s = NewScreen<ViralUnlockScreen>("CongratsScreen", true);
        s.buttonSetup = Tile("Deck", s.transform);
        // The tile gets its own slide helper, apart from the screen.
        TransitionHelper(s.buttonSetup.gameObject);
        Label("Title", s.transform, "Mystery deck unlocked!");
        Btn("OK", s.transform, Do(s_manager, "Back"));
    }

    private static void Photobooth()
    {
        CameraScreen s = NewScreen<CameraScreen>("CameraScreen");
        Transform t = s.transform;
        // Names the screen to show after sharing.
        s.congratsScreen = "CongratsScreen";
        CameraCanvas canvas = Ui<CameraCanvas>("CameraCanvas", t);
        canvas.cameraFeed = Ui<RawImage>("Feed", canvas.transform);
        s.cameraController = Ui<CameraController2>("CameraController", t);
        // The controller draws into the canvas's RawImage feed.
        s.cameraController.camImage = canvas.cameraFeed;
        s.screenshot = Ui<Screenshot>("Screenshot", t);
        s.screenshot.previewRoot = Img("Preview", s.screenshot.transform).gameObject;
        FadeMusicOnEnable fade = Add<FadeMusicOnEnable>(s.gameObject);
        fade.doResumeMusic = true;
        fade.usePreviousClip = true;
        // StartCoroutine gets the string "DoCongrat" as its persistent argument, so the coroutine
        // is started by name after OnViralShare.
        Btn("Share", t, Do(s, "OnViralShare"), Do(s, "StartCoroutine", "DoCongrat"));
        Btn("Close", t, Do(s, "OnBack"));
        // The flip tool holds the same camera controller as the screen.
        DebugFlipScale flip = Ui<DebugFlipScale>("DebugFlip", t);
        flip.targetText = Add<Text>(flip.gameObject);
        flip.cameraController = s.cameraController;
        Btn("FlipHoriz", flip.transform, Do(flip, "FlipHoriz"));
        Btn("FlipVert", flip.transform, Do(flip, "FlipVert"));
    }

    private static void Settings()
    {
        SettingsScreen s = Transition<SettingsScreen>("Settings");
        Transform t = s.transform;
        // Each slider runs 0 to 1, set by Slide, and reports moves to its handler.
        s.sfxSlider = Slide("SFX", t, Do(s, "OnSFXMove"));
        s.musicSlider = Slide("Music", t, Do(s, "OnMusicMove"));
        s.voSlider = Slide("VO", t, Do(s, "OnVOMove"));
        Btn("Privacy", t, Do(s, "OnPrivacy"));
        Btn("Terms", t, Do(s, "OnTOS"));
        Btn("Feedback", t, Do(s, "OnFeedback"));
        Btn("Credits", t, Do(s, "OnCredits"), Show("Credits"));
        Btn("RoundSettings", t, Show("RoundSettingScreen"));
        Btn("Vibrate", t, Do(s, "OnVibrateButton"));
        Btn("Quit", t, Do(s, "OnQuit"));
        Btn("Close", t, Do(s, "Close"));
    }

    private static void RoundSettings()
    {
        RoundSettingScreen s = NewScreen<RoundSettingScreen>("RoundSettingScreen");
        Transform t = s.transform;
        // Each field sits in a row that the timer type shows or hides.
        Func<string, InputField> row = name => Field(name, Ui(name + "Row", t).transform);
        // Six fields, each alone in a row named after it, such as RoundTimeRow.
        s.roundTimer = row("RoundTime");
        s.cardTimer = row("CardTime");
        s.scoreAccept = row("AcceptScore");
        s.scorePass = row("PassScore");
        s.timeAccept = row("AcceptTime");
        s.timePass = row("PassTime");
        s.timerTypeDropdown = Ui<Dropdown>("TimerType", t);
        // Options follow the enum's declared name order, so dropdown value i is the i-th name.
        // GameHost's "set TimerType 1" picks the second.
        s.timerTypeDropdown.options.AddRange(Enum.GetNames(typeof(RoundSetting.TimerType)).Select(n => new Dropdown.OptionData(n)));
        Wire(s.timerTypeDropdown.onValueChanged, Do(s, "OnTimerTypeChange"));
        Btn("Accept", t, Do(s, "OnAccept"));
        Btn("Cancel", t, Do(s, "OnCancel"));
    }

    private static void Credits()
    {
        CreditScreen s = NewScreen<CreditScreen>("Credits");
        Transform t = s.transform;
        s.background = Img("Background", t);
        s.grid = Ui<VerticalLayoutGroup>("Lines", t);
        // Forty units of padding above and below the credit lines.
        s.grid.padding = new RectOffset(0, 0, 40, 40);
        s.titlePrefab = CreditPrefab("CreditTitle", 60f);
        s.linePrefab = CreditPrefab("CreditLine", 40f);
        s.endPrefab = CreditPrefab("CreditEnd", 200f);
        // The end line's text is fixed here; title and line texts come from creditItems.
        s.endPrefab.text.text = "Thanks for playing!";
        s.moveRate = 120f;
        s.extraMoveDist = 100f;
        string[] lines =
        {
            "#A MelveRia Mobile game", "Game design", "Programming", "Art and animation", "Music and sound",
            "#Special thanks", "Our playtesters", "Everyone who played a round",
        };
        // A leading # marks a title and is trimmed off: "#Special thanks" becomes a title reading
        // "Special thanks".
        s.creditItems = lines.Select(l => new CreditScreen.CreditItem { isTitle = l.StartsWith("#"), text = l.TrimStart('#') }).ToArray();
        Btn("SpeedUp", t, Do(s, "SpeedUp"));
    }

    private static CreditLine CreditPrefab(string p_name, float p_height)
    {
        // Credit prefabs are 600 wide, with the height given by their kind.
        CreditLine line = Ui<CreditLine>(p_name, s_prefabs);
        line.GetComponent<RectTransform>().sizeDelta = new Vector2(600f, p_height);
        line.text = Label("Text", line.transform);
        return line;
    }

    private static void DebugScreen()
    {
        DebugCDSScreen s = NewScreen<DebugCDSScreen>("Debug");
        Transform t = s.transform;
        s.targetImage = Img("BundleSprite", t);
        s.urlInput = Field("BundleUrl", t, Do(s, "SetupURL"));
        // This listener is a closure, not a persistent call, and stores the typed asset name on
        // the screen.
        Field("BundleAsset", t).onEndEdit.AddListener(v => s.assetToPull = v);
        Btn("Download", t, Do(s, "DownloadAsssetBundle"));
        DebugDeckManagerReleaseFlag flag = Add<DebugDeckManagerReleaseFlag>(s.gameObject);
        flag.text = Label("ReleaseFlag", t);
        Btn("ToggleReleaseFlag", t, Do(flag, "ChangeDeckManagerDebug"));
        DebugFTEVars fte = Add<DebugFTEVars>(s.gameObject);
        Btn("PreV3User", t, Do(fte, "SetAsPreVersion3User"));
        Btn("NewUser", t, Do(fte, "SetAsNewPostVersion3User"));
        DebugCheckImageSprites check = Add<DebugCheckImageSprites>(s.gameObject);
        check.checkType = DebugCheckImageSprites.DebugCheckType.CheckForNull;
        // The null check looks through the "UI" resource path.
        check.uiResourcePath = "UI";
        Btn("CheckSprites", t, Do(check, "CheckImageSprites"));
        Btn("CheckResourceSprites", t, Do(check, "CheckResourcePathSprites"));
    }

    private static void Notice(string p_name, string p_text)
    {
        // A popup with a line of text and an OK button that calls the manager's Back.
        UIScreenStub s = NewScreen<UIScreenStub>(p_name, true);
        Label("Text", s.transform, p_text);
        Btn("OK", s.transform, Do(s_manager, "Back"));
    }

    // ---- AR scene ----

    private static void BuildAR()
    {
        ARBaseScreen ar = NewScreen<ARBaseScreen>("ARBaseScreen");
        Transform t = ar.transform;
        Btn("Back", t, Do(ar, "OnBack"));
        // The floor hint starts hidden; the chest's grounded events toggle it below.
        GameObject hint = Label("FindFloor", t, "Point your phone at the floor").gameObject;
        hint.SetActive(false);

        ARUnlockScreen unlock = Transition<ARUnlockScreen>("ARUnlockScreen");
        unlock.buttonSetup = Tile("Deck", unlock.transform);
        Btn("Continue", unlock.transform, Do(unlock, "OnBack"));
        Notice("ARFTEPopup", "Find the treasure chest hidden around you and tap it!");

        GameObject cam = new GameObject("ARCamera");
        Add<UnityEngine.Camera>(cam);
        // The camera moves forward at 0.5, starting at the origin.
        Add<MoveForwardOverTime>(cam).speed = 0.5f;

        GameObject chest = new GameObject("Chest");
        // The chest starts 10 units ahead on z, equal to the top of the fade's distance range
        // below.
        chest.transform.position = new Vector3(0f, 0f, 10f);
        Add<RotateOverTime>(chest).rotatePerSecond = new Vector3(0f, 45f, 0f);
        OnGroundedCallback grounded = Add<OnGroundedCallback>(chest);
        Wire(grounded.OnEnter, Do(hint, "SetActive", false));
        Wire(grounded.OnExit, Do(hint, "SetActive", true));
        FadeOnCameraProximity fade = Add<FadeOnCameraProximity>(chest);
        // Alpha runs between 0.2 and 1 over distances between 1 and 10.
        fade.alphaLimits = new MinMaxRange { rangeStart = 0.2f, rangeEnd = 1f };
        fade.distanceLimits = new MinMaxRange { rangeStart = 1f, rangeEnd = 10f };
        Add<Renderer>(Child("Lid", chest.transform));
        Add<Renderer>(Child("Box", chest.transform));
        // Lid and Box take part in the color fade; Glow is listed to be left out of it.
        fade.ignoreRendererForColorChange = new[] { Add<Renderer>(Child("Glow", chest.transform)) };

        GameObject marker = new GameObject("ChestMarker");
        FollowTargetPosition follow = Add<FollowTargetPosition>(marker);
        follow.targetTransform = chest.transform;
        // The marker's Pin child is moved to follow the chest.
        follow.transformToMove = Child("Pin", marker.transform).transform;

        FireworksShow fireworks = Add<FireworksShow>(new GameObject("Fireworks"));
        fireworks.particles = Add<ParticleSystem>(fireworks.gameObject);
        fireworks.randomSounds = new[] { Clip("Firework1", 1.5f), Clip("Firework2", 1.5f) };

        // Tapping the chest finds the scene's deck: the sheet's AR deck.
        Button open = Btn("OpenChest", t);
        PickCategoryButton pick = Add<PickCategoryButton>(open.gameObject);
        // First throws when no sheet row has the AR type.
        pick.file = SheetRows().First(r => Row(r)._DeckType == "AR");
        Wire(open.onClick, Do(pick, "setFile"), Show("ARUnlockScreen"));
        // A runtime listener that starts the fireworks and spawns a one-shot sparkle and chime.
        // Each removes itself when done through its Destroy component.
        open.onClick.AddListener(() =>
        {
            fireworks.Play();
            ParticleSystem sparkles = new GameObject("Sparkles").AddComponent<ParticleSystem>();
            // A non-looping burst lasting 1 s.
            sparkles.loop = false;
            sparkles.duration = 1f;
            sparkles.startLifetime = 1f;
            sparkles.Play();
            sparkles.gameObject.AddComponent<DestroyParticleOnFinish>();
            AudioSource chime = new GameObject("ChestOpenSound").AddComponent<AudioSource>();
            chime.clip = Clip("ChestOpen", 1.2f);
            chime.Play();
            chime.gameObject.AddComponent<DestroyAudioOnFinish>();
        });
    }

    // ---- shared helpers ----

    private static Call Do(UnityEngine.Object p_target, string p_method, object p_arg = null)
    {
        // Packs a persistent call as a tuple; a null argument means a call without an argument.
        return (p_target, p_method, p_arg);
    }

    private static Call Show(string p_screen)
    {
        // Reads s_manager when called, so Show is only valid once Build has set the Canvas.
        return Do(s_manager, "Show", p_screen);
    }

    /// <summary>
    /// Adds each call in the given order. A null arg adds a no-argument call. Any other value, even
    /// false, adds a call with that argument, as in Do(panel, "SetActive", false).
    /// </summary>
    private static void Wire(UnityEventBase p_event, params Call[] p_calls)
    {
        foreach (Call call in p_calls)
        {
            if (null == call.arg)
            {
                p_event.AddPersistentListener(call.target, call.method);
            }
            else
            {
                p_event.AddPersistentListener(call.target, call.method, call.arg);
            }
        }
    }

    /// <summary>
    /// Every screen goes under the Canvas and starts inactive, so only the screen the manager shows
    /// is active. p_popup and p_fresh set isPopup and freshOnShow.
    /// </summary>
    private static T NewScreen<T>(string p_name, bool p_popup = false, bool p_fresh = false) where T : UIScreenManager.UIScreen
    {
        T screen = Ui<T>(p_name, s_manager.transform);
        screen.isPopup = p_popup;
        screen.freshOnShow = p_fresh;
        screen.gameObject.SetActive(false);
        return screen;
    }

    /// <summary>
    /// A screen that slides its content in and out, and goes back once it has slid out.
    /// </summary>
    private static T Transition<T>(string p_name, bool p_popup = false) where T : UITransitionScreen
    {
        // A Slide child carries the in and out animation. OnTransOutFinish calls ScreenBack, so
        // the screen goes back only after it has slid out.
        T screen = NewScreen<T>(p_name, p_popup);
        TransitionHelper(Ui("Slide", screen.transform));
        Wire(screen.OnTransOutFinish, Do(screen, "ScreenBack"));
        return screen;
    }

    private static void TransitionHelper(GameObject p_go)
    {
        UITransitionHelper helper = Add<UITransitionHelper>(p_go);
        // Two 0.3 s clips; SlideIn becomes the default.
        Anim(p_go, ("SlideIn", 0.3f), ("SlideOut", 0.3f));
        helper.animIn = "SlideIn";
        helper.animOut = "SlideOut";
    }

    private static GameObject Ui(string p_name, Transform p_parent)
    {
        // UI objects get a RectTransform. Passing false to SetParent keeps local values rather
        // than world position.
        GameObject go = new GameObject(p_name, typeof(RectTransform));
        go.transform.SetParent(p_parent, false);
        return go;
    }

    private static T Ui<T>(string p_name, Transform p_parent) where T : Component
    {
        GameObject go = Ui(p_name, p_parent);
        // Reuses a component the object already has. Ui<RectTransform> returns the RectTransform
        // Ui created instead of adding a second one.
        return go.GetComponent<T>() ?? Add<T>(go);
    }

    private static GameObject Child(string p_name, Transform p_parent)
    {
        // Unlike Ui, Child gives a plain Transform, for audio and 3D objects.
        GameObject go = new GameObject(p_name);
        go.transform.SetParent(p_parent, false);
        return go;
    }

    private static T Add<T>(GameObject p_go) where T : Component
    {
        T component = p_go.AddComponent<T>();
        // The blank fill runs right after AddComponent and before the caller sets fields, so
        // builders overwrite the blanks and never the other way round.
        Deserialize(component, 0);
        return component;
    }

    private static Text Label(string p_name, Transform p_parent, string p_text = "")
    {
        Text text = Ui<Text>(p_name, p_parent);
        // The empty default gives a blank label.
        text.text = p_text;
        return text;
    }

    private static Image Img(string p_name, Transform p_parent, string p_sprite = null)
    {
        Image image = Ui<Image>(p_name, p_parent);
        // With no sprite name the image keeps no sprite.
        image.sprite = null == p_sprite ? null : Art(p_sprite);
        return image;
    }

    private static Button Btn(string p_name, Transform p_parent, params Call[] p_onClick)
    {
        Button button = Ui<Button>(p_name, p_parent);
        Add<Image>(button.gameObject);
        // The label is named "Label" and reads the button's name. GameHost's screen command lists
        // such labels under the button name that its click command takes.
        Label("Label", button.transform, p_name);
        Wire(button.onClick, p_onClick);
        // Every button clicks with the next of the shared button sounds.
        button.onClick.AddListener(() => SoundManager.instance.PlaySound(ButtonSounds.instance.GetClip()));
        return button;
    }

    private static InputField Field(string p_name, Transform p_parent, params Call[] p_onEndEdit)
    {
        InputField field = Ui<InputField>(p_name, p_parent);
        // The text and placeholder are child Labels; Field's placeholder is the Text that
        // CategorySelect casts back.
        field.textComponent = Label("Text", field.transform);
        field.placeholder = Label("Placeholder", field.transform);
        Wire(field.onEndEdit, p_onEndEdit);
        return field;
    }

    private static Slider Slide(string p_name, Transform p_parent, Call p_onChange)
    {
        Slider slider = Ui<Slider>(p_name, p_parent);
        // Every slider built here spans 0 to 1.
        slider.minValue = 0f;
        slider.maxValue = 1f;
        Wire(slider.onValueChanged, p_onChange);
        return slider;
    }

    private static GridLayoutGroup Grid(string p_name, Transform p_parent, float p_cell)
    {
        GridLayoutGroup grid = Ui<GridLayoutGroup>(p_name, p_parent);
        // Square cells of p_cell, with 10 spacing and padding of 20 on the sides and 10 top and
        // bottom.
        grid.cellSize = new Vector2(p_cell, p_cell);
        grid.spacing = new Vector2(10f, 10f);
        grid.padding = new RectOffset(20, 20, 10, 10);
        return grid;
    }

    /// <summary>
    /// The pop-in and pop-out pair shared by the intro logo, the Let's play label and the speech
    /// bubbles.
    /// </summary>
    private static readonly (string, float)[] Pop = { ("PopInLegacy", 0.5f), ("PopOutLegacy", 0.4f) };

    private static Animation Anim(GameObject p_go, params (string name, float length)[] p_clips)
    {
        // Reuses an existing Animation, so calling Anim twice on one object adds clips to the same
        // component.
        Animation anim = p_go.GetComponent<Animation>() ?? Add<Animation>(p_go);
        foreach ((string name, float length) in p_clips)
        {
            AnimationClip clip = new AnimationClip();
            clip.name = name;
            clip.length = length;
            anim.AddClip(clip, name);
            // Only the first clip added to an Animation becomes its default. Anim(go, Pop) gives
            // PopInLegacy as the default.
            if (null == anim.clip)
            {
                anim.clip = clip;
            }
        }
        return anim;
    }

    private static AudioSource Source(string p_name, Transform p_parent, ManagedAudioSource.SoundType p_type)
    {
        // Builds an audio channel: a plain child with an AudioSource and a ManagedAudioSource of
        // the given type.
        GameObject go = Child(p_name, p_parent);
        AudioSource source = Add<AudioSource>(go);
        Add<ManagedAudioSource>(go).type = p_type;
        return source;
    }

    private static RuntimeAnimatorController Controller(string p_name)
    {
        // An empty controller carrying only its name.
        RuntimeAnimatorController controller = new RuntimeAnimatorController();
        controller.name = p_name;
        return controller;
    }

    /// <summary>
    /// A blank placeholder for the sprite of that name.
    /// </summary>
    private static Sprite Art(string p_name)
    {
        Sprite sprite = new Sprite();
        sprite.name = p_name;
        return sprite;
    }

    /// <summary>
    /// A blank placeholder for the sound of that name, p_length seconds long.
    /// </summary>
    private static AudioClip Clip(string p_name, float p_length)
    {
        AudioClip clip = new AudioClip();
        clip.name = p_name;
        clip.length = p_length;
        return clip;
    }

    private static LootUIStyleManager.LootUIStyle Style(string p_key, Color p_color, params LootUIStyleManager.LootUIStyleAddon[] p_addons)
    {
        // Gathers the key, color and any addons into one style entry.
        return new LootUIStyleManager.LootUIStyle { key = p_key, color = p_color, addons = p_addons };
    }

    private static CharadesPopupChar.PopupCharInfo[] Popups(string p_mood)
    {
        // Three characters per mood, numbered 1 to 3. Odd numbers bounce and even slide, so 1 and
        // 3 use PopupBounce and 2 uses PopupSlide. Sprite and sound share a name such as
        // HappyPopup2.
        return Enumerable.Range(1, 3).Select(i => new CharadesPopupChar.PopupCharInfo
        {
            anim = i % 2 == 0 ? "PopupSlide" : "PopupBounce",
            spriteImage = Art(p_mood + "Popup" + i),
            sounds = new[] { Clip(p_mood + "Popup" + i, 1f) },
        }).ToArray();
    }

    /// <summary>
    /// The announcer's lines, a few takes of each so that no line repeats right away.
    /// </summary>
    private static AnnouncerData Announcer()
    {
        // Built as a ScriptableObject instance, since AnnouncerData is created rather than added
        // to an object.
        AnnouncerData data = ScriptableObject.CreateInstance<AnnouncerData>();
        data.name = "Announcer";
        // Makes count clips of 1.5 s, numbered from 1. ("Streak1_", 2) gives VO_Streak1_1 and
        // VO_Streak1_2; ("TenSeconds", 1) gives only VO_TenSeconds1.
        Func<string, int, AnnouncerData.StreakAudioClips> takes = (name, count) => new AnnouncerData.StreakAudioClips
        {
            clips = Enumerable.Range(1, count).Select(i => Clip("VO_" + name + i, 1.5f)).ToArray(),
        };
        data.positiveClips = new[] { takes("Streak1_", 2), takes("Streak2_", 2), takes("Streak3_", 2) };
        data.negativeClips = new[] { takes("Miss1_", 2), takes("Miss2_", 2), takes("Miss3_", 2) };
        data.tenSecond = takes("TenSeconds", 1);
        data.thirtySecond = takes("ThirtySeconds", 2);
        data.countdown = takes("Countdown", 2);
        data.forehead = takes("PlaceOnForehead", 2);
        data.gameStart = takes("Go", 3);
        data.acceptSound = takes("Correct", 4);
        data.passSound = takes("Pass", 4);
        data.idleSound = takes("Idle", 3);
        return data;
    }

    private static IEnumerable<string> SheetRows()
    {
        // The sheet's row ids, which the builders use as deck ids.
        return Google2u.SetData.Instance.rowNames;
    }

    private static Google2u.SetDataRow Row(string p_name)
    {
        // Looks up one row by its id to read its columns, such as _DeckType or _StoreId.
        return Google2u.SetData.Instance.GetRow(p_name);
    }

    /// <summary>
    /// Gives the fields that the scene leaves unset what the engine's loader gives them: empty
    /// strings, arrays and lists, new events and new serializable objects, all the way down.
    /// </summary>
    private static void Deserialize(object p_target, int p_depth)
    {
        // Walks the object's type and its base types, stopping at the first type from the engine's
        // own assembly, such as MonoBehaviour. The depth limit of 7 stops the walk into nested
        // serializable objects.
        for (Type type = p_target.GetType(); p_depth < 7 && null != type && type.Assembly != typeof(MonoBehaviour).Assembly; type = type.BaseType)
        {
            foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                // Only public fields or fields marked SerializeField are filled; readonly fields
                // are skipped.
                if ((!field.IsPublic && !field.IsDefined(typeof(SerializeField))) || field.IsInitOnly)
                {
                    continue;
                }
                // Values already set are kept and written back unchanged; only nulls get a blank.
                // Value-type fields are never null, so they keep their defaults.
                object value = field.GetValue(p_target) ?? Blank(field.FieldType);
                field.SetValue(p_target, value);
                // Nested serializable values are filled too, whether they were already set or just
                // created.
                if (null != value && Serializable(field.FieldType))
                {
                    Deserialize(value, p_depth + 1);
                }
            }
        }
    }

    private static object Blank(Type p_type)
    {
        // Gives the blank for a field type: an empty string, a zero-length array of the element
        // type, a new List, or a new serializable object. Any other type, such as an asset or
        // component reference, stays null.
        if (p_type == typeof(string))
        {
            return string.Empty;
        }
        if (p_type.IsArray)
        {
            return Array.CreateInstance(p_type.GetElementType(), 0);
        }
        // Lists are built here, since Serializable rejects them: their namespace starts with
        // System.
        bool list = p_type.IsGenericType && p_type.GetGenericTypeDefinition() == typeof(List<>);
        return list || Serializable(p_type) ? Activator.CreateInstance(p_type) : null;
    }

    private static bool Serializable(Type p_type)
    {
        // A type counts as a serializable object if it derives from UnityEventBase, or is marked
        // Serializable outside the System namespaces.
        bool serialized = typeof(UnityEventBase).IsAssignableFrom(p_type)
            || (p_type.IsDefined(typeof(SerializableAttribute), false) && !(p_type.Namespace ?? "").StartsWith("System"));
        // It must also be a concrete class, not an engine object, with a parameterless
        // constructor. Arrays have no such constructor, so they are never filled one level down.
        return serialized && p_type.IsClass && !p_type.IsAbstract && !typeof(UnityEngine.Object).IsAssignableFrom(p_type)
            && null != p_type.GetConstructor(Type.EmptyTypes);
    }
}
