/*
 * Shows the end-of-round results screen. It rebuilds a grid of score cards from the round's
 * scoring map and fills in the totals, then styles the ad, the rating analytics and the background
 * from the previous deck. Show then either puts the first-time tutorial overlay on top and returns
 * early, or shows the pending loot popup and schedules the congrats screen. OnRegainActive shows
 * the popup later if the flag is still set when this screen becomes active again. The button
 * handlers replay the same deck, go to deck selection after a delay, or start the viral share
 * flow.
 */
using M8;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class GameOverScreen : UIScreenManager.UIScreen
{
    public RectTransform viewport;
    public GridLayoutGroup gridLayoutRoot;
    public Transform cardPrefab;
    public Text scoreText;
    public Text numCorrectText;
    public Text numWrongText;
    public GameObject adObject;
    public Image adImage;
    public GameObject backgroundOverrideRoot;
    public Image backgroundOverride;
    public Image backgroundOverrideColor;

    /// <summary>
    /// Seconds GotoNewDeck waits before showing the category select screen.
    /// </summary>
    public float newDeckDelay = 0.75f;

    public override void Show()
    {
        base.Show();

        // Cards are rebuilt before the deck lookup, so the results show even when no deck is
        // found.
        SetupScoreCards();

        // When this returns null, the ad, rating and background steps are skipped, but the
        // tutorial, popup and congrats steps below still run.
        CharadesSetData deck = DeckManager.instance.GetDeckByName(GameCore.instance.previousCategoryAsset);

        if (null != deck)
        {
            if (null != adObject)
            {
                adObject.SetActive(deck.doesHaveAd);
            }

            // The analytics below read deck.adImage.name, so a deck with doesHaveAd set is
            // expected to have an ad sprite.
            if (deck.doesHaveAd && null != adImage)
            {
                adImage.sprite = deck.adImage;

                var adAttrDic = new Dictionary<string, string>();
                adAttrDic.Add("NewsItemShown", deck.categoryId);
                adAttrDic.Add("NewsItemImageName", deck.adImage.name);
                AnalyticsManager.instance.TrackEvent("NewsItem", false, adAttrDic);
            }

            // This event is sent for every deck that is found, with or without an ad, under the
            // same "NewsItemShown" key.
            var ratingAttrDic = new Dictionary<string, string>();
            ratingAttrDic.Add("NewsItemShown", deck.categoryId);
            AnalyticsManager.instance.TrackEvent("DeckRatingShown", false, ratingAttrDic);

            if (null != backgroundOverrideColor)
            {
                backgroundOverrideColor.color = deck.matchReviewOverrideColor;
            }

            if (null != backgroundOverride)
            {
                // The background root is on only while the deck has this override.
                Sprite overrideSprite = deck.GetSpriteOverride("MatchReviewBackground_");

                if (null != overrideSprite)
                {
                    backgroundOverride.sprite = overrideSprite;

                    if (null != backgroundOverrideRoot)
                    {
                        backgroundOverrideRoot.gameObject.SetActive(true);
                    }
                }
                else if (null != backgroundOverrideRoot)
                {
                    backgroundOverrideRoot.gameObject.SetActive(false);
                }
            }
        }

        // While the first-time flow is unfinished, Show returns here. The loot popup flag is left
        // set, and no congrats screen is scheduled on this pass.
        if (!GameCore.instance.isFTEFinished)
        {
            UIScreenManager.Instance.Show("FTEDookie");

            // This reads the component from whichever screen is active right after the Show call,
            // so it expects FTEDookie to have become the active screen.
            FTEDookie dookie = UIScreenManager.Instance.GetActiveScreenComponent<FTEDookie>();
            dookie.SetQuotes(new string[] { "Keep playing to win more decks" });
            dookie.allowButtonAdvance = true;
            dookie.doAutoAdvance = true;
            dookie.autoAdvanceTime = 3f;
            dookie.StartAutoAdvance();
            dookie.analyticsEventString = "FTEGameOverDookie";

            var fteAttrDic = new Dictionary<string, string>();
            fteAttrDic.Add("Ended", "true");
            AnalyticsManager.instance.TrackEvent("FTEGameOver", false, fteAttrDic);
            AnalyticsManager.instance.TrackUserFlow("FTEGameOver");
            return;
        }

        // The popup appears only if this screen is still the active one. Otherwise the flag stays
        // set for OnRegainActive, and clearing it here stops a second popup.
        if (GameCore.instance.doShowNotificationPopup && UIScreenManager.Instance.GetActiveScreenName() == "GameOverScreen")
        {
            UIScreenManager.Instance.Show("LootNotificationPopup");
            GameCore.instance.doShowNotificationPopup = false;
        }

        if (null != GameCore.instance.viralShareTarget)
        {
            // Invoke looks the method up by its string name, so renaming ShowCongratsScreen stops
            // this call without a compile error.
            Invoke("ShowCongratsScreen", 0.6f);
        }
    }

    public override void OnRegainActive()
    {
        base.OnRegainActive();

        // The flag is cleared right away, so regaining focus again before the coroutine runs does
        // not queue a second popup.
        if (GameCore.instance.doShowNotificationPopup)
        {
            StartCoroutine(DelayShowNotif());
            GameCore.instance.doShowNotificationPopup = false;
        }
    }

    IEnumerator DelayShowNotif()
    {
        // Waiting until the end of the frame moves the Show out of the screen manager's
        // regain-active call.
        yield return new WaitForEndOfFrame();

        UIScreenManager.Instance.Show("LootNotificationPopup");
    }

    void OnDestroy()
    {
        scoreText = null;
        numCorrectText = null;
        numWrongText = null;
        cardPrefab = null;
        gridLayoutRoot = null;
        viewport = null;
    }

    public void ShowCongratsScreen()
    {
        UIScreenManager.Instance.Show("CongratsScreen");
    }

    public void OnPlayAgainButton()
    {
        // Copying the previous deck back into the current category makes the next round use the
        // same deck.
        GameCore.instance.categoryAsset = GameCore.instance.previousCategoryAsset;
    }

    public void GotoNewDeck()
    {
        // Wait for some more time for the user to stay on this screen
        Invoke("DoGotoNewDeck", newDeckDelay);
    }

    void DoGotoNewDeck()
    {
        UIScreenManager.Instance.Show("CategorySelectScreen");
    }

    public void GoToViralShareCamera()
    {
        GameCore.instance.SelectViralDeck();
    }

    void SetupScoreCards()
    {
        // Destroy the currently visible cards
        for (int i = 0, iMax = gridLayoutRoot.transform.childCount; i < iMax; ++i )
        {
            // Index 0 is removed each time because every removal shifts the rest down.
            // DestroyImmediate detaches the child at once, and iMax is captured once at the start,
            // so a four-child grid takes exactly four passes.
            DestroyImmediate( gridLayoutRoot.transform.GetChild(0).gameObject );
        }

        int numCorrect = 0;
        // This 1-based position equals Count only on the last key; with 4 keys, the 4th card is
        // grayed.
        int numKeysCurr = 1;
        if( null != GameCore.instance.currRoundScoring )
        {
            // Iterate through the scoring map and create cards
            foreach( string key in GameCore.instance.currRoundScoring.Keys )
            {
                GameObject scoreCardGo = GameObject.Instantiate<GameObject>( cardPrefab.gameObject );
                scoreCardGo.transform.SetParent( gridLayoutRoot.transform );
                scoreCardGo.SetActive(true);
                // SetParent keeps the world scale by default, so the local scale is reset to let
                // the grid lay the card out at its prefab size.
                scoreCardGo.transform.localScale = Vector3.one;

                ScoreLayoutCard scoreCard = scoreCardGo.GetComponent<ScoreLayoutCard>();
                scoreCard.Setup( key, GameCore.instance.currRoundScoring[key] );

                // Last card is the "bonus" card
                if( numKeysCurr == GameCore.instance.currRoundScoring.Count )
                {
                    scoreCard.UseGray();
                }

                // Check to see if the card was scored correctly or not
                if( GameCore.instance.currRoundScoring[key] )
                {
                    // The bonus card also counts here when its value is true.
                    numCorrect++;
                }

                numKeysCurr++;
            }

            // We are deducting the bonus card from the scoring since that is not incorrect
            numWrongText.text = ( GameCore.instance.currRoundScoring.Keys.Count - numCorrect - 1 ).ToString();
        }
        
        // When the scoring map is null, numWrongText keeps its earlier text while the correct
        // count shows 0.
        scoreText.text = GameCore.instance.score.ToString();
        numCorrectText.text = numCorrect.ToString();
    }

    public void OnAdClicked()
    {
        // This repeats Show's lookup by the previous category asset, so it acts on the deck whose
        // results are on screen.
        CharadesSetData deck = DeckManager.instance.GetDeckByName(GameCore.instance.previousCategoryAsset);

        // An empty or missing adURL falls back to a built-in default address.
        string url = string.IsNullOrEmpty(deck.adURL) ? "www.deckpartner.example" : deck.adURL;
        Application.OpenURL(url);

        var attrDic = new Dictionary<string, string>();
        attrDic.Add("NewsItemClicked", deck.categoryId);
        attrDic.Add("NewsItemImageNameClicked", deck.adImage.name);
        AnalyticsManager.instance.TrackEvent("NewsItem", false, attrDic);
    }
}
