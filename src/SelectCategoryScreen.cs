using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using System.Collections.Generic;
using M8;

/// <summary>
/// Select category screen.
/// </summary>
public class SelectCategoryScreen : UITransitionScreen
{
    public GameObject buttonPrefab;
    public Transform whatsHot;
    public Transform gridParent;
    public Transform divider;
    public Transform whatsHotContent;
    public string[] ignoreDecks;
    public Vector2 whatsHotSingleSize;
    public Vector2 whatsHotMultipleSize;
    public GameObject[] turnOffForFTE;
    public ScrollRect scrollRect;
    public GameObject dookieGO;
    public GameObject[] turnOffOnRegainActive;
    private string[] m_spotlightDecks = new string[] { };
    private bool m_decksShown;
    /// <summary>
    /// Keep track of all the spawned decks on this screen.
    /// </summary>
    private Dictionary<string, GameObject> m_spawnedDecks = new Dictionary<string, GameObject>();
    private string m_queuedScreen;
    private UITransitionScreen m_transitionOutScreen;

    private void Start()
    {
        GameCore.instance.codeUnlockEvent += HandleOnCodeUnlock;
        Purchaser.instance.OnPurchaseEvent += HandleOnCodeUnlock;
        CDSManager.instance.OnAssetBundleDownloaded += HandleOnCodeUnlock;
        CDSManager.instance.OnDeckUpdated += HandleOnCodeUnlock;
        UM_NotificationController.Instance.CancelAllLocalNotifications(); // clears badge also
    }

    private void OnDestroy()
    {
        if (null != GameCore.instance)
        {
            GameCore.instance.codeUnlockEvent -= HandleOnCodeUnlock;
        }
        if (null != Purchaser.instance)
        {
            Purchaser.instance.OnPurchaseEvent -= HandleOnCodeUnlock;
        }
        if (null != CDSManager.instance)
        {
            CDSManager.instance.OnAssetBundleDownloaded -= HandleOnCodeUnlock;
            CDSManager.instance.OnDeckUpdated -= HandleOnCodeUnlock;
        }
        if (null != DeckManager.instance)
        {
            DeckManager.instance.OnAssetBundleReady -= OnDeckManagerResourceLoaded;
        }
    }

    /// <summary>
    /// Handles the on code unlock event
    /// </summary>
    /// <param name="code">Code.</param>
    private void HandleOnCodeUnlock(string code)
    {
        StartCoroutine(DelayAddCodeUnlock(code));
    }

    private IEnumerator DelayAddCodeUnlock(string code)
    {
        Transform oldParent = null;
        if (m_spawnedDecks.ContainsKey(code))
        {
            // The parent from before the update is kept so the button only animates when it moves
            // to a different section.
            oldParent = m_spawnedDecks[code].transform.parent;
        }
		// Waiting a frame lets the unlock or download finish updating deck state before the button
		// is placed.
		yield return null;
        m_spotlightDecks = DeckSpotlightManager.instance.GetSpotlightDecks();
		GameObject go = AddDeckButton(code);
		//We need to toggle stuff to get it back to parenting state
        ToggleDeckWindows();
        if (null != go)
        {

			// An unlock that leaves the button in the same section plays no transition; the button
			// stays where it was.
			if (oldParent != go.transform.parent)
			{
                
				StartCoroutine(DelayButtonTransIn(go, code));
			}
        }
    }

    private IEnumerator DelayButtonTransIn(GameObject go, string code)
    {
        // End of frame gives the layout groups time to resize before the button animates in.
        yield return new WaitForEndOfFrame();
        //We need to wait for the UL to recalculate its size before we try to show it again
        if (null != go)
        {
            if (!go.activeSelf)
            {
                go.SetActive(true);
            }

            UITransitionHelper helper = go.GetComponentInChildren<UITransitionHelper>();
            if (null != helper)
            {
				if(!helper.gameObject.activeSelf)
				{
                	helper.gameObject.SetActive(true);
				}
				helper.DoTransitionIn();
            }
        }
    }

    public override void Show()
    {
        base.Show();
        // The device is kept awake and capped at 60 fps whenever this screen opens.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        Application.targetFrameRate = 60;
        if (!GameCore.instance.isFTEFinished && (false == GameCore.instance.fteIntroShown))
        {
            UIScreenManager.Instance.Show("FTEIntro");
        }
        else
        {
            //Show decks each time else you won't
            //see the new decks
            if (GameCore.instance.isFTEFinished)
            {
                // Removed first, so repeated shows keep one copy of the handler.
                DeckManager.instance.OnAssetBundleReady -= OnDeckManagerResourceLoaded;
                DeckManager.instance.OnAssetBundleReady += OnDeckManagerResourceLoaded;
                // One new-deck polling loop starts on each such Show, and any earlier loop keeps
                // running.
                StartCoroutine(DoCheckForNewDecks());
            }
            PushBehaviour push = FindObjectOfType<PushBehaviour>();
            if (null != push)
            {
                push.ClearBadgeCount();
            }
            //Show whats hot popup after everything is added in
            if (GameCore.instance.isFTEFinished && DeckSpotlightManager.instance.isEventPopupShownForThisEvent())
            {
                UIScreenManager.Instance.Show("WhatsHotPopup");
            }
            PopulateDecks();
            //Turn off UL for FTE, until we turn it back on after
            if (!GameCore.instance.isFTEFinished)
            {
                for (int d = 0; d < turnOffForFTE.Length; d++)
                {
                    if (null != turnOffForFTE[d])
                        turnOffForFTE[d].SetActive(false);
                }
            }
            //Show the FTE arrow in addition to the deck transition
            if (!GameCore.instance.isFTEFinished)
            {
                //It's disabled by default in the editor
                ShowFTE();
            }
            else
            {
                if (GameCore.instance.viralShareTarget != null)
                {
                    // The congrats screen is opened a frame later, over this screen, and
                    // m_decksShown stays false so OnRegainActive plays the deck transition.
                    StartCoroutine(DelayShowCongrats());
                }
                else
                {
                    TransitionIn();
                    m_decksShown = true;
                }
            }
        }
    }

    private IEnumerator DelayShowCongrats()
    {
        yield return new WaitForEndOfFrame();
        UIScreenManager.Instance.Show("CongratsScreen");
        m_decksShown = false;
    }


    /// <summary>
    /// Hides all decks from the category screen
    /// </summary>
    public override void Hide()
    {
        base.Hide();

        PoolController pool = PoolController.GetPool("UI");
        if (null != pool)
        {
            // Releasing the whole UI pool returns every deck button, so the map of spawned decks
            // must be cleared with it.
            pool.ReleaseAll();
        }
        m_spawnedDecks.Clear();
    }

    private void ShowFTE()
    {
        dookieGO.SetActive(true);
        AnalyticsManager.instance.TrackEvent("FTEDeckSelect", false, null);
    }

    public override void OnRegainActive()
    {
        base.OnRegainActive();
        PopulateDecks();
        // The deck transition plays again if decks were never shown or a transition is still in
        // progress.
        if (!m_decksShown || m_transitionState != TransitionState.Idle)
        {
            TransitionIn();
            m_decksShown = true;
        }

        for (int i = 0; i < turnOffOnRegainActive.Length; i++)
        {
            if (null != turnOffOnRegainActive[i])
            {
                turnOffOnRegainActive[i].SetActive(false);
            }
        }
    }
    private void PopulateDecks()
    {
        PoolController pool = PoolController.CreatePool("UI");
        // The pool is sized to the number of deck rows so every deck can get a button without
        // growing it.
        pool.AddType(buttonPrefab.transform, Google2u.SetData.Instance.rowNames.Length, Google2u.SetData.Instance.rowNames.Length);
        string[] deckIds = DeckManager.instance.GetDeckIds().ToArray();
        m_spotlightDecks = DeckSpotlightManager.instance.GetSpotlightDecks();
        for (int a = 0; a < deckIds.Length; a++)
        {
            string id = deckIds[a];
            if (System.Array.IndexOf(ignoreDecks, id) != -1)
            {
                continue;
            }
            AddDeckButton(id);
        }
        ToggleDeckWindows();
    }

    private void ToggleDeckWindows()
    {

        bool hasWhatsHot = (m_spotlightDecks.Length > 0) && GameCore.instance.isFTEFinished; //Hide this window if we have no spotlight decks, or FTE isn't completed
        // With two or more spotlight decks the grid uses the smaller cell size in the top-left
        // layout; with exactly one, the larger centered cell is used.
        bool hasMultipleSpotlights = m_spotlightDecks.Length > 1;
        whatsHotContent.gameObject.SetActive(hasWhatsHot);
        GridLayoutGroup whatsHotGrid = whatsHot.GetComponent<GridLayoutGroup>();
        if (null != whatsHotGrid)
        {
            whatsHotGrid.enabled = hasWhatsHot;
            whatsHotGrid.cellSize = (hasMultipleSpotlights) ? (whatsHotMultipleSize) : (whatsHotSingleSize);
            whatsHotGrid.childAlignment = (hasMultipleSpotlights) ? (TextAnchor.UpperLeft) : (TextAnchor.MiddleCenter);
        }
        divider.SetAsLastSibling();
        // The divider is set active for FTE here but then switched by whether it has buttons, so
        // that second call decides.
        divider.gameObject.SetActive(GameCore.instance.isFTEFinished); //Don't show the divider during FTE
        bool dividerHasButtons = divider.GetComponentsInChildren<PickCategoryButton>().Length > 0;
        divider.gameObject.SetActive(dividerHasButtons);
        //Force to redraw all the UI's in this screen
        GridLayoutGroup[] uis = gameObject.GetComponentsInChildren<GridLayoutGroup>();
        //resetting each enabled state to make sure the last monstrosity will draw properly.
        foreach (GridLayoutGroup ui in uis)
        {
            // Flipping enabled twice forces each grid to lay out its children again after buttons
            // were moved.
            ui.enabled = !ui.enabled;
            ui.enabled = !ui.enabled;
        }
        //alter the deck size differently based on the cell size, if cell size is bigger, this scale should be bigger too.
        for (int i = 0; i < whatsHot.childCount; i++)
        {
            Transform tHotDeck = whatsHot.GetChild(i);
            if (tHotDeck.name == "DeckButton")
            {
                // A single spotlight deck is drawn at 1.5 times scale to fill the larger cell.
                tHotDeck.localScale = (m_spotlightDecks.Length > 1) ? (Vector3.one) : (Vector3.one * 1.5f);
            }
        }
    }

    /// <summary>
    /// Spawns a deck button for the specified deck. 
    /// </summary>
    /// <param name="rowName">Deck name.</param>
    private GameObject AddDeckButton(string rowName)
    {
        CharadesSetData data = DeckManager.instance.GetDeckByName(rowName);
        if (data == null)
        {
            return null;
        }
        //Check to see if this deck is flagged for OTA update
        if (!DeckManager.instance.isDeckReleaseFlagValid(rowName))
        {
            return null;
        }
        Transform parent = null;
        string deckType = data.deckType;
        // Locked AR, Loot, Free and Viral decks get no parent and no button; IAP decks show only
        // after FTE, with locked ones placed under the divider.
        switch (deckType)
        {
            case "AR":
            case "Loot":
                parent = (DeckManager.instance.GetDeckUnlocked(rowName)) ? (gridParent) : (null);
                break;
            case "Free":
                parent = (DeckManager.instance.GetDeckUnlocked(rowName)) ? (gridParent) : (null);
                break;
            case "IAP":
                if (GameCore.instance.isFTEFinished)
                {
                    parent = (DeckManager.instance.GetDeckUnlocked(rowName)) ? (gridParent) : (divider);
                }
                break;
            case "Viral":
                parent = CharadesSetData.CheckViralUnlocked(rowName) ? (gridParent) : (null);
                //Mystery deck is a dummy deck shown under the divider once FTE is finished
                if (rowName == "MysteryDeckDummy" && GameCore.instance.isFTEFinished)
                {
                    parent = divider;
                }
                break;
        }
        //What's hot is over everything else, if the character is spotlighted, and FTE is finished, spotlight it
        bool isSpotlighted = System.Array.IndexOf(m_spotlightDecks, rowName) > -1;
        // Spotlight overrides every other section, even for locked decks, once FTE is done.
        if ((isSpotlighted) && GameCore.instance.isFTEFinished)
        {
            parent = whatsHot;
        }
        if (parent != null)
        {
            // A pooled button is spawned only when no button for this deck exists to be reused below.
            Transform button = m_spawnedDecks.ContainsKey(rowName) ? null : PoolController.Spawn("UI", buttonPrefab.name, buttonPrefab.name, null);
            if (m_spawnedDecks.ContainsKey(rowName))
            {
                button = m_spawnedDecks[rowName].transform;
            }
            PickCategoryButton pickButton = button.gameObject.GetComponent<PickCategoryButton>();
            //If it's already been added then we need to search in the children for it
            if (null == pickButton)
            {
                pickButton = button.gameObject.GetComponentInChildren<PickCategoryButton>();
            }
            // The file name links the button to its deck, and Init must run after it is set.
            pickButton.file = rowName; //Important. This string is used to create ever pack in this game. Do not remove it.
            pickButton.Init();
            button.SetParent(parent);
            button.localScale = Vector3.one;
            //alter the deck size differently based on the cell size, if cell size is bigger, this scale should be bigger too.
            if (m_spotlightDecks.Length == 1 && isSpotlighted)
            {
                button.localScale = Vector3.one * 1.5f;
            }
            // The divider stays last so the locked decks below it follow every unlocked button.
            divider.SetAsLastSibling();

            //Animate in this button

            UITransitionHelper helper = button.gameObject.GetComponentInChildren<UITransitionHelper>();
            int siblingId = button.GetSiblingIndex();
            // The index is shifted by one so neighbouring buttons slide in from opposite sides;
            // e.g. sibling 3 gives 2: even, so from the top, and 2/2 = 1 is odd, so no extra 0.1s
            // delay.
            siblingId -= 1;
            bool isEven = siblingId % 2 == 0;
            string animIn = isEven ? "SlideInTop" : "SlideInBottom";
            string animOut = isEven ? "SlideOutTop" : "SlideOutBottom";
            helper.animIn = animIn;
            helper.animOut = animOut;
            helper.delayIn = (siblingId / 2 % 2 == 0 ? .1f : 0) + Random.Range(0, .4f);
            helper.delayOut = (siblingId / 2 % 2 == 0 ? .1f : 0) + Random.Range(0, .4f);

            Button but = button.gameObject.GetComponentInChildren<Button>();
            but.onClick.RemoveListener(ShowDescription);
            but.onClick.AddListener(ShowDescription);

            if (!m_spawnedDecks.ContainsKey(rowName))
            {
                m_spawnedDecks.Add(rowName, button.gameObject);
            }

            return button.gameObject;
        }

        return null;
    }

    /// <summary>
    /// Event handler for clicking on a deck. Handles transition to the category. 
    /// </summary>
    public void ShowDescription()
    {
        m_decksShown = false;
        // The state is forced to Idle before TransitionOut so the transition is never skipped as
        // already in progress.
        m_transitionState = TransitionState.Idle;
        TransitionOut();
        string screen = GameCore.instance.isFTEFinished ? "CategoryDescriptionScreen" : "FTEPopup";
        UIScreenManager.Instance.Show(screen);
        //transition out category on click
        string pickCategory = GameCore.instance.GetCategoryAsset();
        Debug.Log("picked: " + GameCore.instance.GetCategoryAsset());
        DeckManager.instance.LoadDeckOverrides(GameCore.instance.GetCategoryAsset());
        //Track deck spotlight
        if (System.Array.IndexOf(m_spotlightDecks, pickCategory) != -1)
        {
            Dictionary<string, string> param = new Dictionary<string, string>();
            param.Add("deckId", pickCategory);
            AnalyticsManager.instance.TrackEvent("SpotlightDeckSelected", false, param);
        }
        if (!GameCore.instance.isFTEFinished)
        {
            FTEPopup popup = UIScreenManager.Instance.GetActiveScreenComponent<FTEPopup>();
            // The FTE popup is set up after Show, so it must already be the active screen.
            popup.isFTE = true;
            popup.Init();
        }
    }

    public void ToggleVersusMode()
    {
        GameCore.instance.isVersusMode = !GameCore.instance.isVersusMode;
    }

    /// <summary>
    /// Disables back button from category screen if GameOver screen is up,
    /// else you could tap on a category 
    /// </summary>
    public override void OnBack()
    {
        //Disable if gave screen is up. Else you'll
        //get stuck in a loop
        if (UIScreenManager.Instance.ScreenExistsInStack("GameOverScreen")
            || UIScreenManager.Instance.ScreenExistsInStack("VersusGameOver"))
        {
            return;
        }
        base.OnBack();
    }

    public void ShowPopupScreen(string p_screenName)
    {
        if (UIScreenManager.Instance.GetActiveScreenName() != "CategorySelectScreen")
        {
            //if were not on the main screen, we need to get out of this screen, and then go to the popup screen.
            UITransitionScreen screen = UIScreenManager.Instance.GetScreenComponent<UITransitionScreen>();
            if (null != screen)
            {
                screen.TransitionOut();
                // The popup opens only after the current screen's exit transition ends; the
                // listener is removed when it runs so it fires once.
                screen.OnTransOutFinish.AddListener(DelayShowScreen);
                m_transitionOutScreen = screen;
                m_queuedScreen = p_screenName;
            }
        }
        else
        {
            UIScreenManager.Instance.Show(p_screenName);
        }
    }

    private void DelayShowScreen(BaseEventData p_data)
    {
        m_transitionOutScreen.OnTransOutFinish.RemoveListener(DelayShowScreen);
        UIScreenManager.Instance.Show(m_queuedScreen);
    }

    private IEnumerator DoCheckForNewDecks()
    {
        // The first server check waits 5 seconds, then repeats every 600 seconds, skipping checks
        // while offline.
        yield return new WaitForSeconds(5.0f);
        while (true)
        {
            //Only check if there is an internet connection
            if (Application.internetReachability != NetworkReachability.NotReachable)
            {
                // The check runs as its own coroutine so a slow server reply never delays the next
                // wait.
                StartCoroutine(CDSManager.instance.CheckServerForDecks()); // will update asynchronously
            }
            yield return new WaitForSeconds(600.0f);
        }
    }

    private void OnDeckManagerResourceLoaded(string deckId)
    {
        bool deckExists = m_spawnedDecks.ContainsKey(deckId);
        bool released = DeckManager.instance.isDeckReleaseFlagValid(deckId);
		//Don't bother adding it change, if it already exists
        if (!deckExists && released)
        {
            GameObject go = AddDeckButton(deckId);

            if (null != go)
            {
                UITransitionHelper helper = go.GetComponentInChildren<UITransitionHelper>();
                if (null != helper)
                {
                    helper.TransitionIn();
                }
            }
        }
    }

    public void GoToViralShareCamera()
    {
        GameCore.instance.SelectViralDeck();
    }

    /// <summary>
    /// Unlocks the deck of a typed unlock code, under its store id too where it has one.
    /// </summary>
    public void UnlockByCode(string p_code)
    {
        string deck = DeckManager.instance.GetDeckByCode(p_code.Trim().ToLowerInvariant());
        if (!string.IsNullOrEmpty(deck))
        {
            string storeId = DeckManager.instance.GetDeckByName(deck).storeId;
            if (!string.IsNullOrEmpty(storeId))
                DeckManager.instance.UnlockDeck(storeId);
            DeckManager.instance.UnlockDeck(deck);
            GameCore.instance.CodeUnlock(deck);
        }
    }
}
