using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using M8;

/*
 * Calculates and displays the score screen at the end of a round.
 */
public class ScoreScreen : UIScreenManager.UIScreen
{
    public CountingNumberText countingText;             // Text to display the current number after every score calculation e.g. 1... 2... 3...
    public Text scoreText;                              // Text to show the culm score seperately from the CountingNumberText
    public Text wordText;                               // Text to display the current word we are counting
    public Outline wordOutline;                         // The outline of the word to match the colors
    public Text popupScoreText;                         // Text to display the popup with the approriate increase in score
    public Text scoreModText;                           // Text to display the + or - of the popup
    public GameObject backgroundOverrideRoot;           // If we are using a custom deck background we need to turn on the root
    public Image backgroundOverride;                    // If we are using a custom deck background we need to turn it on
    public Image backgroundOverrideColor;               //the color of the override background
    public string scoreFlashAcceptAnim = "ScoreFlashAnim";  // Name of the animation when a word is accepted
    public string scoreFlashRejectAnim = "ScoreFlashAnimPass";  // Name of the animation when a word is rejected
    public Color correctWordColor;                      // Color of the text for the accepted word
    public Color correctWordOutlineColor;               // Color of the outline for the accepted word
    public Color incorrectWordColor;                    // Color of the text for the rejected word
    public Color incorrectWordOutlineColor;             // Color of the outline for the rejected word
    public Color lastWordColor;                         // Color of the text for the last word which is a STREAK COMPLETE
    public Color lastWordOutlineColor;                  // Color of the outline for the last word which is a STREAK COMPLETE
    public Transform chewbaccaParent;                   // Parent of hand placement for the food that chewbacca is throwing.
    public GameObject[] happyPrefabs;                   // Array of good food to throw
    public GameObject[] sadPrefabs;                     // Array of bad food to throw
    public Animation scorePopAnim;                      // Animation that brings the word and score into existance before counting
    public Animation scoreFlashAnim;                    // This is the animation that controls the flashing when the score is being tallied
    public float delayBetweenWords = 0.25f;             // Delay in between score eneration per word
    public float changeScreenDelay = 0.5f;              // Delay between the last word score and when we change the screen to the end.
    public float startDelay = 1.5f;                     // Delay at the beginning before the tally process starts per round
    public float pitchIncrease = 0.05f;                 // For every streak of a matching success increase in pitch
    public int culmScore = 0;                           // Culmulative score of all the rounds
    public int currStreak = 0;                          // Current streak we are on scoring a matching works increase streak.
    public int countingScore = 0;                       // Score for current round
    private string[] m_cards;                           // List of all the words we are going to do score calculations for
    private Dictionary<string, bool> m_scoreDict;       // Word along with a bool to determine if that word is correct or not (which results in a +/- from total score)
    private int m_index = 0;                            // Current word we are on based on the index
    private int m_endIndex;                             // The last cards we are going to process per round
    public bool doDebug;                                // Use to test this script without needing to play a game and transition to the screen
    void OnEnable()
    {
        if (doDebug)
        {
            Reset();
        }
    }
    void OnDestroy()
    {
        /*removing all external references*/
        scoreText = null;
        scorePopAnim = null;
        scoreFlashAnim = null;
        m_scoreDict = null;
        chewbaccaParent = null;
        happyPrefabs = null;
        sadPrefabs = null;
        scoreModText = null;
        countingText = null;
        wordText = null;
        wordOutline = null;
        popupScoreText = null;
        m_cards = null;
    }
    public override void Show()
    {
        base.Show();
        /* Use to reset 
         * the score screen
         * for a new round
         */
        Reset();
    }
    /// <summary>
    /// Resets and kicks off the score screen coroutine
    /// </summary>
    public void Reset()
    {
        if (doDebug)
            DebugStuff();
        /*Setting up Poolcontroller with slots size based on the number of the food*/
        PoolController scorePool = PoolController.CreatePool("ScorePrefabs");
        // Each food prefab gets its own pool slot with 3 preloaded and a limit of 10, since one is
        // spawned per scored word.
        for (int i = 0; i < happyPrefabs.Length; ++i)
        {
            scorePool.AddType(happyPrefabs[i].transform, 3, 10);
        }
        for (int i = 0; i < sadPrefabs.Length; ++i)
        {
            scorePool.AddType(sadPrefabs[i].transform, 3, 10);
        }
        scoreText.text = "0";
        wordText.text = string.Empty;
        culmScore = 0;
        m_index = 0;
        // Cards and scoring come from GameCore, so the debug data set just above is overwritten
        // unless DebugStuff stored it there too, which it does.
        m_cards = GameCore.instance.cardList;
        m_endIndex = GameCore.instance.currRoundScoring.Count;
        m_scoreDict = GameCore.instance.currRoundScoring;
        //see if we have an overriden background sprite.
        CharadesSetData dataDeck = DeckManager.instance.GetDeckByName(GameCore.instance.GetCategoryAsset());
        if (null != backgroundOverride)
        {
            Sprite backgroundSprite = dataDeck.GetSpriteOverride("MatchReviewBackground_");
            if (null != backgroundSprite)
            {
                backgroundOverride.sprite = backgroundSprite;
                // The root is on only while the deck has an override sprite.
                if (null != backgroundOverrideRoot) backgroundOverrideRoot.gameObject.SetActive(true);
            }
            else if (null != backgroundOverrideRoot) backgroundOverrideRoot.gameObject.SetActive(false);
        }
        if (null != backgroundOverrideColor)
            backgroundOverrideColor.color = dataDeck.matchReviewOverrideColor;
        StartCoroutine(DoScoring());
    }
    /// <summary>
    /// Creates mocked up datum to test this screen without needing to go through a full playthrough
    /// of a category.
    /// </summary>
    private void DebugStuff()
    {
        m_cards = new string[] { "1", "2", "3", "Star Wars", "test", "test1", "test2", "Kylo ren", "Rey", "Solo", "Yolo", "420 blaze it" };
        Dictionary<string, bool> newDict = new Dictionary<string, bool>();
        for (int i = 0; i < m_cards.Length; ++i)
        {
            // Random accept or pass for each test word; the keys must be unique or Add throws.
            newDict.Add(m_cards[i], Random.value > 0.5f);
        }
        m_scoreDict = newDict;
        GameCore.instance.cardList = m_cards;
        GameCore.instance.currRoundScoring = newDict;
    }
    /// <summary>
    /// Core loop of scoring each words. Iterates through pre-process dict of words with +/- score.
    /// </summary>
    /// <returns></returns>
    private IEnumerator DoScoring()
    {
        // The tally always begins after startDelay, even when the round has no scored words; with
        // m_endIndex at zero the loop body never runs.
        yield return new WaitForSeconds(startDelay);
        /*display first word*/
        wordText.text = m_cards[m_index];
        // m_endIndex is the count of the scoring dictionary, not of m_cards, so m_cards must hold
        // at least that many words or the index reads past its end.
        while (m_index < m_endIndex)
        {
            string newWord = m_cards[m_index];
            bool wordWasAccepted = false;
            /* check to see if the word exists and grab the bool value in the dict*/
            if (m_scoreDict.ContainsKey(newWord))
                wordWasAccepted = m_scoreDict[newWord];
            // Always true on entry, since the while condition already checks the same bound.
            if (m_index < m_endIndex)
            {
                if (m_index < m_cards.Length)
                {
                    /* update word on screen*/
                    wordText.text = m_cards[m_index];
                }
                /* check for bool value again after word is on screen*/
                wordWasAccepted = false;
                if (m_scoreDict.ContainsKey(m_cards[m_index]))
                    wordWasAccepted = m_scoreDict[m_cards[m_index]];
                /* reset color/outline colors if this is NOT the last word */
                wordText.color = wordWasAccepted ? (correctWordColor) : (incorrectWordColor);
                wordOutline.effectColor = wordWasAccepted ? (correctWordOutlineColor) : (incorrectWordOutlineColor);
                // The last word gets its own colors and is never scored: m_index is advanced here,
                // so the scoring block below is skipped and the index ends one past m_endIndex.
                if (m_index == m_endIndex - 1)
                {
                    /* change color and outline colors since this IS the last word in the dict */
                    wordText.color = lastWordColor;
                    wordOutline.effectColor = lastWordOutlineColor;
                    m_index++;
                    // Hold the final word on screen for a second before the closing delays.
                    yield return new WaitForSeconds(1.0f);
                }
                yield return null;
            }
            // Only words before the last one are scored, so with 4 scored words only the first 3
            // change the total.
            if (m_index < m_endIndex - 1)
            {
                // A change from a losing run to a win restarts the streak at 1, and a change from
                // a winning run to a pass restarts it at -1; runs in the same direction grow away
                // from zero.
                if (wordWasAccepted && currStreak < 0)
                {
                    currStreak = 1;
                }
                else if (!wordWasAccepted && currStreak > 0)
                {
                    currStreak = -1;
                }
                else if (wordWasAccepted)
                {
                    currStreak++;
                }
                else if (!wordWasAccepted)
                {
                    currStreak--;
                }
                //get score calculation by creating a rounded diff of the current absolute streak - 1 times the default streak modifer.
                int clampStreak = Mathf.Clamp(currStreak, -RoundSetting.instance.maxStreak, RoundSetting.instance.maxStreak);
                int baseScore = wordWasAccepted ? RoundSetting.instance.acceptScore : RoundSetting.instance.passScore;
                // The first word of a run gets no bonus, since abs(streak) - 1 is zero; with
                // streakModifier 0.5 and a streak of 3 the modifier is RoundToInt(1.0) = 1.
                int modifier = Mathf.RoundToInt((Mathf.Abs(clampStreak) - 1) * RoundSetting.instance.streakModifier);
                // The bonus scales the base score, so passScore's sign carries through: base 10
                // with modifier 1 adds 20, base -5 with modifier 1 adds -10.
                int addedScore = baseScore + (modifier * baseScore);

                /* boy announcer sound*/
                AudioClip audioClip = wordWasAccepted ? GameCore.instance.GetAnnouncerData().acceptSound.GetRandomClip() : GameCore.instance.GetAnnouncerData().passSound.GetRandomClip();
                AudioSource source = SoundManager.instance.PlaySound(audioClip);
                source.volume = SoundManager.instance.voVolume;
                // Pitch rises with each win in a run, e.g. streak 4 with pitchIncrease 0.05 gives
                // 1.15; any pass or zero streak gives the fixed 1.05.
                float pitch = 1.0f + (currStreak > 0 ? currStreak - 1 : 1) * pitchIncrease;
                source.pitch = pitch;
                scorePopAnim.Play();//startedPopAnimation
                //assign the word and flip sign of score if need to.
                popupScoreText.text = Mathf.Abs(addedScore).ToString();
                popupScoreText.color = wordWasAccepted ? Color.green : Color.red;
                scoreModText.text = (addedScore > 0) ? "+" : "-";
                scoreModText.color = wordWasAccepted ? Color.green : Color.red;
                // The thrown food gets the same pitch as the announcer so both rise together over
                // a streak.
                SpawnChewbacca(wordWasAccepted, pitch);
                /* I want to wait until this anim is fully done before going with the score flash. */
                while (scorePopAnim.isPlaying)
                {
                    yield return null;
                }
                string scoreAnimName = wordWasAccepted ? scoreFlashAcceptAnim : scoreFlashRejectAnim;
                /*play score popup animation momentarily, and blink it..to update the scores it's blinking*/
                scoreFlashAnim.Play(scoreAnimName);
                bool scoreChanged = false;
                // The total is added once, at the midpoint of the flash animation, so the counter
                // changes while the text is blinking; scoreChanged stops it being added again on
                // later frames.
                while (scoreFlashAnim.isPlaying)
                {
                    // If the flash ends before passing the midpoint, this word's score is never
                    // added.
                    if (scoreFlashAnim[scoreAnimName].normalizedTime > 0.5f && !scoreChanged)
                    {
                        culmScore += addedScore;
                        countingText.SetTargetNumber(culmScore);
                        scoreChanged = true;
                    }
                    yield return null;
                }
            }
            // After the last word this is a second increment, which is harmless because the loop
            // only tests m_index < m_endIndex.
            m_index++;
            yield return new WaitForSeconds(delayBetweenWords);
        }
        yield return new WaitForSeconds(changeScreenDelay);
        /*We need to do some cleanup when this view ends*/
        Dictionary<string, string> param = new Dictionary<string, string>();
        param.Add("EndMethod", "TimeOut");
        // Reached only when the tally runs to the end; OnSkipButton sends the same event with
        // EndMethod "SkipButton".
        AnalyticsManager.instance.TrackEvent("ScoreTallyScreen", false, param);
        EndScreen();
    }
    /// <summary>
    /// Button to go to the next screen.
    /// </summary>
    public void OnSkipButton()
    {
        /*We need to do some cleanup when this view ends*/
        Dictionary<string, string> param = new Dictionary<string, string>();
        param.Add("EndMethod", "SkipButton");
        AnalyticsManager.instance.TrackEvent("ScoreTallyScreen", false, param);
        if (!GameCore.instance.isFTEFinished)
        {
            AnalyticsManager.instance.TrackUserFlow("ScoreScreenSkip");
        }
        // The DoScoring coroutine is not stopped here, so it can still call EndScreen a second
        // time when it finishes.
        EndScreen();
    }
    /// <summary>
    /// Where this screen sends off to the next. This determine whether we start a new round, or advance forwards to other screens.
    /// </summary>
    public void EndScreen()
    {
        //Did we unlock a Loot? Check if any loot decks are unlocked, after adding those that we just unlocked in GameCore
        List<string> lootDecks = DeckManager.instance.GetDecksByType("Loot");
        // Passing false keeps only loot decks still locked; any left means there is loot to
        // reveal once the loot timer says the next one is due.
        DeckManager.instance.FilterDecksByUnlocked(lootDecks, false);
        //do we have more loot that we can reveal? Did we just finish a deck?
        if (!GameCore.instance.isVersusMode || GameCore.instance.versusRound == Constants.VERSUS_NUM_ROUNDS)
        {
            if (lootDecks.Count > 0 && LootSystemTimer.CheckLootAvailable())
            {
                //show loot screen
                UIScreenManager.Instance.Show("LootSystem");
                return;
            }
        }
        if (GameCore.instance.isVersusMode)
        {
            if (GameCore.instance.versusRound == Constants.VERSUS_NUM_ROUNDS)
            {
                UIScreenManager.Instance.Show("VersusGameOver");
                // Clearing versusRound here means the next versus match starts from round 0.
                GameCore.instance.versusRound = 0;
            }
            else
            {
                UIScreenManager.Instance.Show("GameScreen");
            }
        }
        else
        {
            UIScreenManager.Instance.Show("GameOverScreen");
        }
    }
    /// <summary>
    /// get random score food
    /// </summary>
    /// <param name="p_accepted"></param>
    /// <returns></returns>
    private GameObject GetRandomScorePrefab(bool p_accepted)
    {
        GameObject[] scorePrefabs = p_accepted ? happyPrefabs : sadPrefabs;
        // Random.Range with ints excludes the upper bound, so any index of the array can be
        // picked; an empty array throws here.
        return scorePrefabs[Random.Range(0, scorePrefabs.Length)];
    }
    /// <summary>
    /// Gets the Score food and throws it at chewbacca.
    /// </summary>
    /// <param name="p_accepted"></param>
    /// <param name="p_pitch"></param>
    private void SpawnChewbacca(bool p_accepted, float p_pitch)
    {
        GameObject prefab = GetRandomScorePrefab(p_accepted);
        // The pool must already hold this prefab type, which Reset adds for every happy and sad
        // prefab.
        Transform scoreFood = PoolController.Spawn("ScorePrefabs", prefab.name, prefab.name, chewbaccaParent);
        GameObject scoreFoodGo = scoreFood.gameObject;
        RectTransform rectTransform = scoreFood.transform as RectTransform;
        // Pooled objects can come back with a changed scale, so it is set back to one on every
        // spawn.
        rectTransform.localScale = Vector3.one;
        //Get and set image from popup group if one exist.
        UIPlaySound scoreSound = scoreFoodGo.GetComponent<UIPlaySound>();
        Image scoreImg = scoreFoodGo.GetComponent<Image>();
        StreakPopupData.PopupGroup groupData = StreakPopupData.instance.GetEntryByKey(GameCore.instance.GetCategoryAsset() + "_score");
        // The default group is skipped so the prefab's own sprite and sounds stay unless the deck
        // defines its own "_score" popups.
        if (groupData != null && groupData != StreakPopupData.instance.defaultGroup)
        {
            CharadesPopupChar.PopupCharInfo[] charArray = p_accepted ? groupData.happyPopups : groupData.sadPopups;
            CharadesPopupChar.PopupCharInfo charInfo = charArray[Random.Range(0, charArray.Length)];
            scoreImg.sprite = charInfo.spriteImage;
            if (null != scoreSound) scoreSound.randomSounds = charInfo.sounds;
        }
        if (null != scoreSound)
        {
            scoreSound.pitch = p_pitch;
            scoreSound.PlayRandomSound();
        }
    }
}
