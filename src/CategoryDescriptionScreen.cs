/*
 * Detail screen for the selected category deck. It fills the description and tile, then chooses
 * among four state widgets: store locked, unlocked, viral locked and viral countdown.
 * HandleStoreLock sets the base store state from a PlayerPrefs flag stored under the deck's store
 * id, and the viral branches in Show then override it. Buying goes through Purchaser. A one-shot
 * purchase handler refreshes this screen and the lock markers on the category select screen. The
 * play button forwards to the versus or solo trigger event.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;
using System.Collections.Generic;

public class CategoryDescriptionScreen : UITransitionScreen
{
    public Text description;
    public PickCategoryButton tileSetter;
    public float tileShowDelay = 0.6f;
    public bool isUnlocked;
    public GameObject lockedObject;
    public GameObject unlockedObject;
    public GameObject viralLockObject;
    public GameObject viralUnlockObject;
    public Text viralTime;

    public Text priceText;
    public GameObject[] normalDeckObjects;
    public GameObject[] mysteryDeckObjects;
    public string viralCooldownString;

    public EventTrigger.TriggerEvent onVersusEvent;
    public EventTrigger.TriggerEvent onSoloEvent;

    /// <summary>
    /// When true, BuyCategory skips the store and the network check and writes the bought flag for
    /// the deck's store id directly.
    /// </summary>
    public bool freePurchases = false;

    /// <summary>
    /// Time.time of the last store request, used to drop buy taps that come within 3 seconds of it.
    /// </summary>
    private float lastPurchaseTime = 0;

    public override void Show()
    {
        base.Show();

        CharadesSetData set = DeckManager.instance.GetDeckByName(GameCore.instance.GetCategoryAsset());
        if (null != set)
        {
            description.text = set.description;
            viralTime.text = string.Empty;

            tileSetter.file = GameCore.instance.GetCategoryAsset();
            tileSetter.Init();
        }

        // Called even when set is null; it repeats the lookup and leaves every widget untouched in
        // that case.
        HandleStoreLock();

        // A deck that is no longer in the deck manager shows no deck details.
        if (null == set)
        {
            TransitionIn();
            return;
        }

        // "MysteryDeckDummy" swaps the normal deck widgets for the mystery ones.
        bool mysteryDeckObjectsActive = (set.categoryId == "MysteryDeckDummy");
		for (int i = 0; i < mysteryDeckObjects.Length; ++i)
		{
            mysteryDeckObjects[i].SetActive(mysteryDeckObjectsActive);
		}

		for (int i = 0; i < normalDeckObjects.Length; ++i)
		{
            normalDeckObjects[i].SetActive(!mysteryDeckObjectsActive);
		}

        // spotlight code
        string[] spotlightDecks = DeckSpotlightManager.instance.GetSpotlightDecks();
        // Array.IndexOf gives -1 when the id is absent, so an empty spotlight list marks no deck
        // as spotlighted.
        bool isSpotlightDeck = (Array.IndexOf(spotlightDecks, set.categoryId) > -1);

        // A mystery deck on cooldown shows the cooldown text and counts down to the cooldown end.
        // Viral states are otherwise considered only for viral-locked decks or during free
        // rotation.
        if (set.displayName == "Mystery Deck" && CharadesSetData.IsViralCooldown())
        {
            SetViralCooldown();
            StartCoroutine(UpdateViralTime(CharadesSetData.GetViralCooldownEnd()));
        }
        else if(set.viralLocked || GameCore.instance.isFreeRotation)
        {
            // Spotlight decks keep the plain store widgets, except the mystery dummy, which always
            // goes through the viral check.
            if(!isSpotlightDeck || set.categoryId == "MysteryDeckDummy")
            {
                // An active viral unlock keeps the store widgets and adds a countdown to
                // ViralLockEndTime. During free rotation a CheckViralUnlocked hit on the category
                // id also counts. Otherwise the viral-locked prompt replaces everything.
                if (set.IsViralUnlocked || (GameCore.instance.isFreeRotation && CharadesSetData.CheckViralUnlocked(set.categoryId)))
                {
                    // This turns viralUnlockObject off again, but UpdateViralTime turns it back on
                    // as its first step, so the timer shows next to the store widgets.
                    HandleStoreLock();
                    StartCoroutine(UpdateViralTime(set.ViralLockEndTime));
                }
                else
                    SetViralLocked();
            }
        }

        TransitionIn();
    }

    public void OnPlayButton()
    {
        BaseEventData data = new BaseEventData(EventSystem.current);
        // The screen itself is passed as the selected object to whichever trigger event runs.
        data.selectedObject = gameObject;

        string[] spotlightDecks = DeckSpotlightManager.instance.GetSpotlightDecks();
        CharadesSetData deckData = DeckManager.instance.GetDeckByName(GameCore.instance.GetCategoryAsset());
        // Only spotlight decks are logged; a deck missing from the manager is not logged but still
        // plays.
        if (deckData != null && Array.IndexOf(spotlightDecks, deckData.categoryId) != -1)
        {
            Dictionary<string, string> parms = new Dictionary<string, string>();
            parms.Add("deckId", deckData.categoryId);
            AnalyticsManager.instance.TrackEvent("SpotlightDeckPlayed", false, parms);
        }

        if (GameCore.instance.isVersusMode)
        {
            onVersusEvent.Invoke(data);
        }
        else
        {
            onSoloEvent.Invoke(data);
        }
    }

    public void GoToViralShareCamera()
    {
        GameCore.instance.SelectViralDeck();
    }

    /// <summary>
    /// Updates the remaining time each frame by UnbiasedTime until the end time passes, then
    /// switches to the viral-locked prompt. If the end time is already past, the loop never runs
    /// and the locked prompt shows at once.
    /// </summary>
    IEnumerator UpdateViralTime(DateTime unlockEndTime)
    {
        viralUnlockObject.SetActive(true);
        while(UnbiasedTime.Instance.Now().Ticks < unlockEndTime.Ticks)
        {
            TimeSpan span = (unlockEndTime - UnbiasedTime.Instance.Now());
            viralTime.text = TimeFormatter.GetFormattedTimeSpan(span);
            yield return null;
        }

        SetViralLocked();
    }

    /// <summary>
    /// Hides all lock widgets except the timer, and swaps the description for the cooldown text.
    /// </summary>
    void SetViralCooldown()
    {
        lockedObject.SetActive(false);
        unlockedObject.SetActive(false);
        viralLockObject.SetActive(false);
        viralUnlockObject.SetActive(true);
        description.text = viralCooldownString;
    }

    void SetViralLocked()
    {
        lockedObject.SetActive(false);
        unlockedObject.SetActive(false);
        viralLockObject.SetActive(true);
        viralUnlockObject.SetActive(false);
        description.text = "Unlock a bonus mystery deck for a limited time just for sharing a pic!";
    }

    void HandleStoreLock()
    {
        CharadesSetData set = DeckManager.instance.GetDeckByName(GameCore.instance.GetCategoryAsset());
        if (null != set)
        {
            string unlockString = set.storeId;
            isUnlocked = PlayerPrefsUtil.GetBool(unlockString, false);
            Debug.Log("UnlockString: " + unlockString + " is unlocked: " + isUnlocked);
            // An empty store id means the deck is not sold, so it counts as unlocked whatever the
            // flag says.
            if (unlockString == String.Empty) //Default to unlocked
            {
                isUnlocked = true;
            }

            // Free rotation inverts the result: an unbought deck (false) shows as unlocked, and a
            // bought one as locked.
            if (GameCore.instance.isFreeRotation)
            {
                isUnlocked = !isUnlocked;
            }

            lockedObject.SetActive(!isUnlocked);
            unlockedObject.SetActive(isUnlocked);
            viralLockObject.SetActive(false);
            viralUnlockObject.SetActive(false);
            // Entering the store state drops any pending viral share target.
            GameCore.instance.viralShareTarget = null;

            // Only IAP decks get a price string, looked up by the same store id.
            if (set.deckType == "IAP")
            {
                priceText.text = Purchaser.instance.GetPriceStringForId(unlockString);
            }
        }
    }

    public override void OnBack()
    {
        TransitionOut();
    }

    public void BuyCategory()
    {
        // Buy taps are ignored while the screen is transitioning in or out.
        if (m_transitionState != TransitionState.Idle)
            return;

        if (!freePurchases)
        {
            // Example: after a purchase at 8, a tap at 10 is dropped (10 > 11 fails) and one at
            // 11.5 goes through. Since lastPurchaseTime starts at 0, taps in the first 3 seconds
            // of play are also dropped.
            if (Time.time > lastPurchaseTime + 3)
            {
                DoPurchase();
                lastPurchaseTime = Time.time;
            }
        }
        else
        {
            // Writes the flag that HandleStoreLock reads and saves it at once, then refreshes both
            // screens as a real purchase does.
            PlayerPrefsUtil.SetBool(DeckManager.instance.GetDeckByName(GameCore.instance.GetCategoryAsset()).storeId, true);
            PlayerPrefs.Save();
            HandleStoreLock();
            ReorgSelectScreen();
        }
    }

    void DoPurchase()
    {
        // Only the two reachable states start a purchase; with no network a popup shows and
        // nothing is bought.
        switch (Application.internetReachability)
        {
            case NetworkReachability.NotReachable:
                //display error popup
                UIScreenManager.Instance.Show("NetworkErrorPopup");
                break;
            case NetworkReachability.ReachableViaCarrierDataNetwork:
            case NetworkReachability.ReachableViaLocalAreaNetwork:
                // The handler subscribes before the request and removes itself when the purchase
                // event fires.
                Purchaser.instance.OnPurchaseEvent += Purchaser_instance_OnPurchaseEvent;
                Purchaser.instance.BuyProductID(DeckManager.instance.GetDeckByName(GameCore.instance.GetCategoryAsset()).storeId);
                break;
        }
    }

    /// <summary>
    /// Runs for a purchase event with any id. It unsubscribes so later purchases do not re-run it,
    /// and logs the selected category asset rather than the received id.
    /// </summary>
    void Purchaser_instance_OnPurchaseEvent(string id)
    {
        HandleStoreLock();
        ReorgSelectScreen();
        Purchaser.instance.OnPurchaseEvent -= Purchaser_instance_OnPurchaseEvent;

        Dictionary<string, string> parms = new Dictionary<string, string>();
        parms.Add("id", GameCore.instance.GetCategoryAsset());
        AnalyticsManager.instance.TrackEvent("IAP", false, parms);
    }

    void ReorgSelectScreen()
    {
        // The category select screen must be the active screen component; CheckUnlocked is called
        // on each CheckStoreUnlocked under it.
        SelectCategoryScreen screen = UIScreenManager.Instance.GetActiveScreenComponent<SelectCategoryScreen>();
        CheckStoreUnlocked[] checkStores = screen.GetComponentsInChildren<CheckStoreUnlocked>();
        foreach (var store in checkStores)
        {
            store.CheckUnlocked();
        }
    }

    public void ShowFTE()
    {
        UIScreenManager.Instance.Show("FTEPopup");
        // The popup is fetched after Show, so isFTE is set on the shown instance before Init runs.
        FTEPopup popup = UIScreenManager.Instance.GetActiveScreenComponent<FTEPopup>();
        popup.isFTE = true;
        popup.Init();
    }
}
