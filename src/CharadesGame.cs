/*
 * Runs one charades round. Reset, called from OnEnable, locks the current landscape side, loads
 * the chosen deck, starts its music and clears the score state. Outside versus mode it then starts
 * the countdown; in versus mode StartForeHeadTimer starts it. The countdown waits for the device
 * to be held level, shows the first card and starts the game timer, which reads gyroscope pitch or
 * accelerometer tilt each frame and calls AcceptCard or RejectCard. HandleCard scores the answer,
 * raises UI events and schedules the next card. EndGame, reached when a timer runs out or called
 * directly, hands the results to GameCore and shows the score screen; m_paused freezes every timer
 * meanwhile.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class CharadesGame : MonoBehaviour
{   
    public int score;
    public string[] cards;
    public string currentCard;
    private float m_countdownTimer;
    private float m_gameTimer;
    private int m_roundIndex;
    private bool m_ended;
    private bool m_isUpright = true;
    /// <summary>
    /// Maps each answered card to true for accepted and false for passed. An existing entry is
    /// never overwritten, so a card that comes round again keeps its first result. EndGame passes
    /// this dictionary to GameCore.
    /// </summary>
    private Dictionary<string, bool> m_scoreDict;
    /// <summary>
    /// Running per-card timer, kept so MoveNextCard can stop it once the card is answered.
    /// </summary>
    private Coroutine m_cardTimerRoutine;
    /// <summary>
    /// Non-null while a delayed card change is pending, so further answers in that window do not
    /// start a second change.
    /// </summary>
    private Coroutine m_waitNextCardRoutine;
    /// <summary>
    /// Positive values count accepts in a row and negative values count passes in a row; a change
    /// of direction restarts the count at 1 or -1.
    /// </summary>
    private int m_currStreak;
    private Dictionary<string, string> m_analyticsDict = new Dictionary<string, string>();

    // Events
    public delegate void OnFloatChangedCallback(float value);
    public delegate void OnIntChangedCallback(int value);
    public delegate void OnStringChanedCallback(string value);
    public delegate void OnBoolChangedCallback(bool value);

    public delegate void OnGameEnd();

    public event OnFloatChangedCallback onCountdownChange;
    public event OnFloatChangedCallback onGameTimerChange;
    public event OnFloatChangedCallback onCardTimerChange;
    public event OnFloatChangedCallback onPlaceOnForeheadChange;
    public event OnStringChanedCallback onCardChange;
    public event OnBoolChangedCallback onCardAction;
    public event OnBoolChangedCallback onOutOfPosition;
    public event OnIntChangedCallback onStreakChange;
    public event OnGameEnd onGameEndCallback;
    public event OnGameEnd onGameStartCallback;
    public event OnGameEnd onPause;
    public event OnGameEnd onUnpause;

    private CharadesSetData m_setData;
    public bool m_paused = false;
    private bool m_isReadyForNextCard = true;
    private float m_cardStartTime;

    /// <summary>
    /// Pitch in degrees, either side of level, that gyroscope devices must pass to answer a card;
    /// Reset restores it from defaultCardPitchThreshold.
    /// </summary>
    public float cardPitchThreshold = 51f;
    public float defaultCardPitchThreshold = 51f;
    public float neutralDeadzoneAngles = 0.3f;

    public float iosPassAngles = -.4f;
    public float iosAcceptAngles = 0.3f;
    public float androidPassAngles = -1f;
    public float androidAcceptAngles = .5f;
    /// <summary>
    /// Accelerometer z thresholds for pass and accept; Reset overwrites them with the android
    /// values.
    /// </summary>
    public float passAngles = -0.7f;
    public float acceptAngles = 0.7f;
    public float nextCardDelay = 1.0f;
    public float outOfPositionDuration = 3.0f;
    public float gameStartDelay = 1.0f;
    public float gameEndDelay = 1.0f;

    public CharadesSetData setData
    {
        get { return m_setData; }
    }

    // Use this for initialization
    void Start()
    {
        if (!GameCore.instance.isFTEFinished)
        {
            AnalyticsManager.instance.TrackUserFlow(GameCore.instance.GetCategoryAsset());
        }
    }

    void OnDestroy()
    {
        m_analyticsDict = null;
        m_scoreDict = null;
        m_cardTimerRoutine = null;
        m_waitNextCardRoutine = null;
        cards = null;
    }

    void OnEnable()
    {
        // The gyroscope stays on while the component is enabled; OnDisable switches it off again.
        Input.gyro.enabled = true;
        Reset();
    }

    void OnDisable()
    {
        // Undoes the autorotation lock that Reset may have set on one landscape side.
        Screen.autorotateToLandscapeLeft = true;
        Screen.autorotateToLandscapeRight = true;

        Input.gyro.enabled = false;
        SoundManager.instance.categoryMusicVolume = 1.0f;
    }

    public void Pause()
    {
        // m_paused is set at once, so the timers freeze right away, while the music change and
        // onPause follow 0.25 s later. WaitForSeconds does not check m_paused.
        StartCoroutine(_Pause());
        m_paused = true;
    }

    public void Unpause()
    {
        StartCoroutine(_Unpause());
        m_paused = false;
    }

    IEnumerator _Pause()
    {
        SoundManager.instance.muffleMusic(.2f);
        yield return new WaitForSeconds(.25f);
        if (onPause != null) onPause();
    }

    IEnumerator _Unpause()
    {
        SoundManager.instance.muffleMusic(1f);
        yield return new WaitForSeconds(.25f);
        if (onUnpause != null) onUnpause();
    }

    public void TogglePause()
    {
        if (m_paused)
        {
            Unpause();
        }
        else
        {
            Pause();
        }
    }

    // Actions
    public void Reset()
    {
        // Returns when the component is disabled, so calling Reset on an inactive game does
        // nothing.
        if (!enabled)
        {
            return;
        }
            

        // The android thresholds are applied on every platform.
        passAngles = androidPassAngles;
        acceptAngles = androidAcceptAngles;
        cardPitchThreshold = defaultCardPitchThreshold;

        // Disables rotation to the opposite landscape side, so tilting the device to answer cannot
        // flip the screen.
        if (Screen.orientation == ScreenOrientation.LandscapeLeft)
        {
            Screen.autorotateToLandscapeRight = false;
        }
        else if (Screen.orientation == ScreenOrientation.LandscapeRight)
        {
            Screen.autorotateToLandscapeLeft = false;
        }

        // The deck is looked up here for music and round time; SetupCards looks it up again to
        // fill m_setData.
        CharadesSetData deckData = DeckManager.instance.GetDeckByName(GameCore.instance.GetCategoryAsset());
        SoundManager.instance.categoryMusicVolume = deckData.categoryMusicRatio;

        SoundManager.instance.PlayMusic(deckData.musicOverride == null ? SoundManager.instance.defaultMusic : deckData.musicOverride, -1f);

        m_countdownTimer = Constants.GAME_START_COUNTDOWN_MAX;
        m_gameTimer = deckData.timePerRound;
        m_isUpright = true;
        // No tilt is read until the first card is shown. A card change that the last game's end
        // or a deactivation stopped leaves no handle behind, so the next answer changes cards.
        m_isReadyForNextCard = false;
        m_waitNextCardRoutine = null;
        m_ended = false;
        // -1 because ChangeCard pre-increments, so the first card shown is cards[0].
        m_roundIndex = -1;
        m_currStreak = 0;
        score = 0;
        m_scoreDict = new Dictionary<string, bool>();

        // We're doing countdown timer coroutine in versus mode after intro animation is finished
        if (GameCore.instance.isVersusMode)
        {
        }
        else
        {
            // In versus mode nothing starts here; StartForeHeadTimer must be called to begin the
            // countdown.
            StartCoroutine(DoCountdownTimer());
        }

        SetupCards();
    }

    public void StartForeHeadTimer()
    {
        StartCoroutine(DoCountdownTimer());
    }

    public void AcceptCard()
    {
        HandleCard(true);
    }

    public void RejectCard()
    {
        HandleCard(false);
    }

    void HandleCard(bool p_accepted)
    {
        // The debug log runs before the pause and end check, so it also records answers that are
        // then ignored.
        if (null != ScrollingTextArea.instance)
        {
            ScrollingTextArea.instance.Append("Last pass/accept angle: " + DeviceRotation.Get().eulerAngles.ToString(), true);
            ScrollingTextArea.instance.Append("Pitch: " + GetPitch(), true);
        }

        // Answers are ignored while paused and after EndGame.
        if (m_paused || m_ended)
        {
            return;
        }

        if(!m_scoreDict.ContainsKey(currentCard))
        {
            m_scoreDict.Add(currentCard, p_accepted);
        }

        m_setData.AddWord(currentCard);

        // Example: after two passes the streak is -2; an accept resets it to 1, a second accept
        // makes it 2, and a pass then makes it -1.
        if(p_accepted && m_currStreak < 0)
        {
            m_currStreak = 1;
        }
        else if(!p_accepted && m_currStreak > 0)
        {
            m_currStreak = -1;
        }
        else if(p_accepted)
        {
            ++m_currStreak;
        }
        else if(!p_accepted)
        {
            --m_currStreak;
        }
        // Worked example with acceptScore 1, maxStreak 5 and streakModifier 0.5: a third accept in
        // a row gives a streak of 3, a modifier of round((3-1)*0.5) = 1 and a score of 1 + 1*1 =
        // 2. A streak of 9 is clamped to 5, which gives round(4*0.5) = 2 and a score of 3. The
        // first answer of a streak has modifier 0 and scores the base value. Passes are multiplied
        // the same way using passScore.
        int l_currStreak = Mathf.Clamp(m_currStreak, -RoundSetting.instance.maxStreak, RoundSetting.instance.maxStreak);
        int l_currentRoundScore = p_accepted ? RoundSetting.instance.acceptScore : RoundSetting.instance.passScore;
        int l_streakModifierAmount = Mathf.RoundToInt((Mathf.Abs(l_currStreak) - 1) * RoundSetting.instance.streakModifier);
        int l_currScore = l_currentRoundScore + l_streakModifierAmount * l_currentRoundScore;

        // Listeners receive the unclamped streak, not the clamped one used for scoring.
        if (onStreakChange != null) onStreakChange(m_currStreak);
        
        score += l_currScore;

        if (GameCore.instance.doVibrate && !p_accepted)
        {
            Handheld.Vibrate();
        }

        if (onCardAction != null) onCardAction(p_accepted);

        if (GameCore.instance.isFTEFinished)
        {
            Dictionary<string, string> l_dict = new Dictionary<string, string>();
            if (p_accepted)
            {
                l_dict.Add("WordWin", currentCard);
            }
            else
            {
                l_dict.Add("WordLoss", currentCard);
            }
            AnalyticsManager.instance.TrackEvent("Category_" + m_setData.titleName, false, l_dict);
        }

        // Sends the flow to the delayed card change; the game timer reads no further tilt until
        // ChangeCard runs.
        MoveNextCard();
    }

    public void EndGame()
    {
        // The game timer, the card timer and outside callers can all reach EndGame, and m_ended
        // keeps the results from being written twice.
        if (!m_ended)
        {
            // An unanswered current card is recorded as a pass. If it was already answered, the
            // next card is still pending its delay, so the index moves on and that card is
            // recorded as a pass.
            if (!m_scoreDict.ContainsKey(currentCard))
            {
                m_scoreDict.Add(currentCard, false);
            } 
            else
            {
                currentCard = cards[++m_roundIndex % cards.Length];
                if (!m_scoreDict.ContainsKey(currentCard))
                {
                    m_scoreDict.Add(currentCard, false);
                }   
            }

            GameCore.instance.currRoundScoring = m_scoreDict;
            GameCore.instance.score = score;
            GameCore.instance.cardList = cards;
            GameCore.instance.previousCategoryAsset = GameCore.instance.GetCategoryAsset();

            // Calculations for versus mode
            if (GameCore.instance.isVersusMode)
            {
                // Increment round, because there is no play again button
                GameCore.instance.versusRound++;

                // Counts accepted and passed cards for the team totals stored below.
                int l_correct = 0;
                int l_incorrect = 0;

                foreach (string l_key in m_scoreDict.Keys)
                {
                    if (m_scoreDict[l_key])
                    {
                        ++l_correct;
                    }
                    else
                    {
                        ++l_incorrect;
                    }
                }

                // If it's an even round, then Team2
                if (GameCore.instance.versusRound % 2 == 0)
                {
                    PlayerPrefsUtil.SetInt("TEAM2_SCORE", score);
                    PlayerPrefsUtil.SetInt("TEAM2_CORRECT", l_correct);
                    PlayerPrefsUtil.SetInt("TEAM2_INCORRECT", l_incorrect);
                }
                else
                {
                    PlayerPrefsUtil.SetInt("TEAM1_SCORE", score);
                    PlayerPrefsUtil.SetInt("TEAM1_CORRECT", l_correct);
                    PlayerPrefsUtil.SetInt("TEAM1_INCORRECT", l_incorrect);
                }
            }
            
            if (onGameEndCallback != null) onGameEndCallback();

            UIScreenTransition.instance.Play(default(Color));
            SoundManager.instance.musicSource.pitch = 1.0f;
            
            // Stops the game timer, the card timer, any pending card change and the countdown. For
            // this reason Reset clears m_waitNextCardRoutine. The delay to the score screen is
            // started afterwards, so it keeps running.
            StopAllCoroutines();
            StartCoroutine(DelayMoveNextScrren());

            if (GameCore.instance.isFTEFinished)
            {
                int l_numGames = PlayerPrefsUtil.GetInt("_NUM_GAMES_ENDED", 0);
                PlayerPrefsUtil.SetInt("_NUM_GAMES_ENDED", l_numGames + 1);
            }

            GameCore.instance.numRoundsThisSession++;

            m_ended = true;
        }
    }

    IEnumerator DelayMoveNextScrren()
    {
        // WaitTime respects pause, so a paused game holds on this screen.
        yield return StartCoroutine(WaitTime(Constants.GAME_END_DELAY));
        MoveNextScreen();
    }

    void MoveNextScreen()
    {
        UIScreenManager.Instance.Show("ScoreScreen");
    }

    void MoveNextCard()
    {
        // m_isUpright false makes the game timer wait for the device to come back to level before
        // reading another tilt. m_isReadyForNextCard false blocks tilt reading until ChangeCard.
        m_isUpright = false;
        m_isReadyForNextCard = false;

        if(m_waitNextCardRoutine == null) m_waitNextCardRoutine = StartCoroutine(DoWaitChangeCard());

        // The per-card timer stops once the card is answered, so it cannot end the game during the
        // delay to the next card.
        if (m_cardTimerRoutine != null)
        {
            StopCoroutine(m_cardTimerRoutine);
            m_cardTimerRoutine = null;
        }
    }

    IEnumerator DoWaitChangeCard()
    {
        yield return StartCoroutine(WaitTime(Constants.GAME_SHOW_NEXT_CARD_DELAY));
        ChangeCard();
        // Cleared only after the new card is shown, so MoveNextCard can schedule the next change.
        m_waitNextCardRoutine = null;
    }

    void ChangeCard()
    {
        m_isReadyForNextCard = true;
        
        // The modulo wraps the index, so a round longer than the deck repeats cards in the same
        // shuffled order.
        currentCard = cards[++m_roundIndex % cards.Length];
        if (onCardChange != null) onCardChange(currentCard);
        m_cardStartTime = Time.time;
        m_analyticsDict.Clear();
        // Under Word and Combo each card has its own time; MoveNextCard stops it on an answer.
        if (RoundSetting.instance.timerType != RoundSetting.TimerType.Round) m_cardTimerRoutine = StartCoroutine(DoCardTimer());
    }

    IEnumerator DoCountdownTimer()
    {
        float lastTime = Time.time;
        // The forehead time counts down even while the device is out of position. If the player
        // takes 5 s to get level, the time is already below zero and the loop ends on the first
        // level frame.
        float l_placeOnForeheadTime = Constants.GAME_PLACE_ON_FOREHEAD_TIME;
        // Keeps looping while any of the 3 s forehead time is left, and after it runs out keeps
        // waiting until the device is held in the neutral position.
        while (CheckElapsedTime(ref l_placeOnForeheadTime, ref lastTime) || !IsInPosition())
        {
            // CheckElapsedTime has just set lastTime to Time.time, so this delta is 0 within the
            // frame. While level, the event reports the remaining forehead time; otherwise it
            // reports 1.
            float deltaTime = Time.time - lastTime;

            if (onPlaceOnForeheadChange != null) onPlaceOnForeheadChange(IsInPosition() ? l_placeOnForeheadTime - deltaTime : 1.0f);
            yield return null;
        }
        if (onPlaceOnForeheadChange != null) onPlaceOnForeheadChange(0.0f);

        yield return StartCoroutine(WaitTime(.5f));

        // lastTime is reset after the wait, so the half second is not taken off the countdown.
        lastTime = Time.time;
        while (CheckElapsedTime(ref m_countdownTimer, ref lastTime))
        {
            m_countdownTimer = Mathf.Clamp(m_countdownTimer, 0.0f, Constants.GAME_START_COUNTDOWN_MAX);
            if (onCountdownChange != null) onCountdownChange(m_countdownTimer);
            lastTime = Time.time;
            yield return new WaitForEndOfFrame();
        }
        // The countdown finishes by reporting -1.
        onCountdownChange(-1.0f);

        yield return StartCoroutine(WaitTime(.2f));
        if (onGameStartCallback != null) onGameStartCallback();
        ChangeCard();

        // The game timer reads the tilts under every timer type; under Word its clock stands still,
        // so only the card timer ends the round.
        StartCoroutine(DoGameTimer());
    }

    public float GetPitch()
    {
        Vector3 l_angles = DeviceRotation.Get().eulerAngles;
        // Maps the 0–360 Euler angle to -180..180; for example, 350 becomes -10 and 20 stays 20.
        return l_angles.x > 180.0f ? l_angles.x - 360.0f : l_angles.x;
    }

    IEnumerator DoGameTimer()
    {
        float lastTime = Time.time;
        float lastCardMoved = Time.time;
        float lastReadyTime = Time.time;

        // Under Word the first operand short-circuits, so CheckElapsedTime is not called and
        // m_gameTimer keeps its value.
        while (RoundSetting.instance.timerType == RoundSetting.TimerType.Word || CheckElapsedTime(ref m_gameTimer, ref lastTime))
        {
            m_gameTimer = Mathf.Clamp(m_gameTimer, -0.5f, m_setData.timePerRound);

            if (onGameTimerChange != null) onGameTimerChange(m_gameTimer);

            bool isUpright = IsInPosition();
            if (isUpright)
            {
                lastReadyTime = Time.time;
            }

            // The warning is raised only after the device has been out of position for longer than
            // GAME_OUT_OF_POSITION_WARNING_TIME in a row.
            if (onOutOfPosition != null) onOutOfPosition(!isUpright && (Time.time - lastReadyTime) > Constants.GAME_OUT_OF_POSITION_WARNING_TIME);

            // Check if moved back to center
            if (Time.time - lastCardMoved > Constants.GAME_CARD_COOLDOWN && m_isReadyForNextCard)
            {
                if (!m_isUpright)
                {
                    m_isUpright = isUpright;
                }
                else // check if changed cards
                {
                    if (IsGyro())
                    {
                        float l_offset = GetPitch();
                        // On the gyroscope, tilting up answers pass and tilting down answers
                        // accept. With a threshold of 51, a pitch of 60 rejects, -55 accepts and
                        // 30 does nothing.
                        if (l_offset >= 0 && l_offset >= cardPitchThreshold)
                        {
                            RejectCard();
                            lastCardMoved = Time.time;
                        }
                        else if (l_offset <= 0 && l_offset <= -cardPitchThreshold)
                        {
                            AcceptCard();
                            lastCardMoved = Time.time;
                        }
                    }
                    else
                    {
                        Vector3 accel = GetAccel();
                        // On the accelerometer, positive z accepts, which is the opposite sign
                        // from pitch. With the android values 0.5 and -1, z = 0.6 accepts, z =
                        // -0.8 does nothing, and only a z between -1.1 and -1 passes, since |z|
                        // must stay below 1.1.
                        if (Mathf.Abs(accel.y) < 0.7f && Mathf.Abs(accel.z) < 1.1f)
                        {
                            if (accel.z >= 0 && accel.z >= acceptAngles)
                            {
                                AcceptCard();
                                lastCardMoved = Time.time;
                            }
                            else if (accel.z <= 0 && accel.z <= passAngles)
                            {
                                RejectCard();
                                lastCardMoved = Time.time;
                            }
                        }
                    }
                }
            }
                
            lastTime = Time.time;
            yield return null;
        }

        // Reached when the round clock drops below zero.
        EndGame();
    }

    IEnumerator DoCardTimer()
    {
        float lastTime = Time.time;
        // Each card gets timePerCard seconds; when they run out, the whole game ends, not just the
        // card.
        float l_cardTimer = RoundSetting.instance.timePerCard;

        while (CheckElapsedTime(ref l_cardTimer, ref lastTime))
        {
            if (onCardTimerChange != null) onCardTimerChange(l_cardTimer);
            yield return null;
        }

        EndGame();
    }

    public bool IsGyro()
    {
        return DeviceRotation.HasGyroscope;
    }

    bool IsInPosition()
    {
        bool l_isReady;
        if (IsGyro())
        {
            float l_offset = GetPitch();
            // Level means within 17 degrees of pitch either way on the gyroscope. On the
            // accelerometer, |z| must be within the deadzone and y must be below -0.7.
            l_isReady = (Mathf.Abs(l_offset) <= 17);
        }
        else
        {
            Vector3 accel = GetAccel();
            l_isReady = (Mathf.Abs(accel.z) <= neutralDeadzoneAngles && accel.y < -0.7);
        }
        
        return l_isReady;
    }

    public Vector3 GetAccel()
    {
        Vector3 l_accel = Vector3.zero;
        l_accel = Input.acceleration;
        return l_accel;
    }

    IEnumerator WaitTime(float p_time)
    {
        // Waits p_time seconds of unpaused time. Time is added only in frames where the game is
        // unpaused now and was unpaused last frame. On unpausing, lastTime jumps forward so the
        // paused stretch is not counted.
        float lastTime = Time.time;
        float elaspedTime = 0.0f;
        bool wasPaused = m_paused;

        while (elaspedTime < p_time)
        {
            if (!m_paused && !wasPaused)
            {
                elaspedTime += Time.time - lastTime;
                lastTime = Time.time;
            }

            // Unpausing
            if (!m_paused && wasPaused)
            {
                lastTime = Time.time;
            }

            wasPaused = m_paused;
            yield return null;
        }
    }

    /// <summary>
    /// Subtracts the time since p_lastTime from p_duration unless paused; while paused it only
    /// moves p_lastTime forward. Example: a duration of 1.0 with 0.4 s elapsed becomes 0.6 and
    /// returns true. It returns false once the duration is below zero.
    /// </summary>
    bool CheckElapsedTime(ref float p_duration, ref float p_lastTime)
    {
        if (m_paused)
        {
            p_lastTime = Time.time;
        }
        else
        {
            float delta = Time.time - p_lastTime;
            p_duration -= delta;
            p_lastTime = Time.time;
        }
        return p_duration >= 0.0f;
    }

    void SetupCards()
    {
        m_setData = DeckManager.instance.GetDeckByName(GameCore.instance.GetCategoryAsset());
        // Shuffled once per round; ChangeCard and EndGame step through this order.
        cards = m_setData.GetShuffledStringArray();
    }
}
