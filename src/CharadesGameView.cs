/*
 * Drives the screen and sound feedback for one charades round by subscribing to the referenced
 * CharadesGame's events in Awake and removing those handlers in OnDestroy. Awake also reads the
 * current category's deck for sprite, sound and color overrides, and in versus mode picks team
 * visuals from the round number. Countdown events show the pre-round count and apply deck
 * countdown sprites. Timer events update the clock, play warnings at 30 and 15 seconds and an idle
 * voiceover. Streak changes play accept or pass sounds and restart the idle clock that the timer
 * handler checks. Pause and unpause switch the Animation and Animator components gathered in
 * Start.
 */
using UnityEngine;
using UnityEngine.UI;

public class CharadesGameView : MonoBehaviour
{
    public int yellowTime = 15;
    public int redTime = 5;
    /// <summary>
    /// Pitch added per streak step to accept and pass sounds; onStreakChange shows the formula.
    /// </summary>
    public float dingPitchIncrease = 0.05f;
    public float muffleMusicRatio = 0.5f;
    public float pitchIncrease = 1.1f;
    public float criticalPitchIncrease = 1.2f;
    public float voiceoverChance = 0.25f;
    /// <summary>
    /// Seconds without a card result before the idle voiceover plays, compared against whole-second
    /// timer values.
    /// </summary>
    public float idleVoiceoverTime = 10;
    public CharadesGame charadesGame;
    public Text countdownText;
    public Text cardText;
    public Text gameTimerText;
    public Image cardBox;
    public GameObject uprightWarningBox;

    public Text teamNameText;
    public Outline teamNameTextOutline;
    public UIPlaySound endGameSoundPlayer;
    public Image backgroundOverride;
    public GameObject backgroundOverrideRoot;
    public AudioClip thirtySecondMusic;
    public AudioClip tenSecondMusic;
    public AudioClip fifteenSecondCountdown;

    public GameObject versusPlaceOnForheadObject;
    public GameObject placeOnForeheadText;
    public GameObject[] turnPlaceOnForheadOffIfOverride;
    public Sprite versusTeam1Sprite;
    public Sprite versusTeam2Sprite;
    public Image placeOnForeheadImage;
    public Animator placeOnForeheadAnimator;
    public RuntimeAnimatorController quickPlayAnimator;
    public RuntimeAnimatorController teamPlayAnimator;
    public GameObject phoneTextTeam1;
    public GameObject phoneTextTeam2;
    public Color team1BaseColor;
    public Color team1OutlineColor;
    public Color team2BaseColor;
    public Color team2OutlineColor;
    public Image overrideSolidBackground;
    
    /// <summary>
    /// Last whole-second timer value, starting at 0; it detects second changes and is the reference
    /// point for m_lastCardTime.
    /// </summary>
    private int m_lastTimer;
    /// <summary>
    /// Moves from 0 to 1 to 2 over the first two countdown events, so the voiceover and the sprite
    /// overrides each run once; nothing in this class resets it.
    /// </summary>
    private int m_countdownIndex;

    /// <summary>
    /// Keeps the forehead prompt sound to one play per view instance.
    /// </summary>
    private bool m_firstForehead = false;

    /// <summary>
    /// Timer value at the last streak change; OnEnable seeds it with the full round time, so idle
    /// time counts from the round start.
    /// </summary>
    private int m_lastCardTime;
    
    public GameObject countdownRoot;
    public Image countdown3;
    public Image countdown2;
    public Image countdown1;

    public GameObject gameRoot;

    private void Awake()
    {
        charadesGame.onCardChange += OnCardChange;
        charadesGame.onCountdownChange += OnCountdownChange;
        charadesGame.onGameTimerChange += OnTimerChange;
        charadesGame.onCardAction += OnCardAction;
        charadesGame.onOutOfPosition += OnOutOfPosition;
        charadesGame.onStreakChange += onStreakChange;
        charadesGame.onPlaceOnForeheadChange += CharadesGame_onPlaceOnForeheadChange;
        charadesGame.onPause += CharadesGame_onPause;
        charadesGame.onUnpause += CharadesGame_onUnpause;
        charadesGame.onGameEndCallback += CharadesGame_onGameEndCallback;
        
        // The same deck lookup by category asset is repeated in several handlers.
        var setData = DeckManager.instance.GetDeckByName(GameCore.instance.GetCategoryAsset());

        // Keeps the clip set on the player unless the deck supplies a game-over override.
        endGameSoundPlayer.clip = setData.GetAudioOverride("GameOverSFX_") == null ? endGameSoundPlayer.clip : setData.GetAudioOverride("GameOverSFX_");

        if (null != backgroundOverride)
        {
            var background = setData.GetSpriteOverride("GameBackground_");
            if (null != background)
            {
                backgroundOverride.sprite = background;
                if (null != backgroundOverrideRoot)
                {
                    backgroundOverrideRoot.gameObject.SetActive(true);
                }
            }
        }
        if (null != overrideSolidBackground)
        {
            overrideSolidBackground.color = setData.backgroundOverrideColor;
        }
        var foreheadOverride = setData.GetSpriteOverride("PlaceOnForeheadSprite_");

        placeOnForeheadImage.sprite = foreheadOverride == null ? placeOnForeheadImage.sprite : foreheadOverride;

        // A deck forehead sprite replaces the default art, so every non-null object listed in
        // turnPlaceOnForheadOffIfOverride is hidden.
        if(null != foreheadOverride)
        {
            for(int i = 0;i < turnPlaceOnForheadOffIfOverride.Length;i++)
            {
                if(null != turnPlaceOnForheadOffIfOverride[i])
                {
                    turnPlaceOnForheadOffIfOverride[i].gameObject.SetActive(false);
                }
            }
        }


        if(GameCore.instance.isVersusMode)
        {
            versusPlaceOnForheadObject.SetActive(true);
            placeOnForeheadText.SetActive(false);
            // Even rounds are team one and odd rounds team two; for example, round 3 picks team
            // two.
            bool isTeamOne = GameCore.instance.versusRound % 2 == 0;
            placeOnForeheadImage.sprite = isTeamOne ? versusTeam1Sprite : versusTeam2Sprite;
            placeOnForeheadAnimator.runtimeAnimatorController = teamPlayAnimator;
            // The deck override is applied after the team sprite, so it wins over
            // versusTeam1Sprite and versusTeam2Sprite.
            placeOnForeheadImage.sprite = setData.GetSpriteOverride("PlaceOnForeheadSprite_") == null ? placeOnForeheadImage.sprite : setData.GetSpriteOverride("PlaceOnForeheadSprite_");
            phoneTextTeam1.SetActive(isTeamOne);
            phoneTextTeam2.SetActive(!isTeamOne);
            teamNameText.color = isTeamOne ? team1BaseColor : team2BaseColor;
            teamNameTextOutline.effectColor = isTeamOne ? team1OutlineColor : team2OutlineColor;
        }
        else
        {
            versusPlaceOnForheadObject.SetActive(false);
            placeOnForeheadAnimator.runtimeAnimatorController = quickPlayAnimator;
            // Quick play hides only the team-two phone text; team-one text and placeOnForeheadText
            // keep their scene state.
            phoneTextTeam2.SetActive(false);
        }
    }
    void CharadesGame_onGameEndCallback()
    {
        var setData = DeckManager.instance.GetDeckByName(GameCore.instance.GetCategoryAsset());
        // Falls back to the sound manager's default stinger when the deck has none.
        SoundManager.instance.PlaySound(setData.stingerOverride == null ? SoundManager.instance.defaultStinger : setData.stingerOverride);
    }
    void Start()
    {
        // countdownRoot is switched on briefly because GetComponentsInChildren skips inactive
        // objects by default, so this lets its animations be collected. The pause handlers loop
        // over these arrays.
        countdownRoot.SetActive(true);
        m_animChilds = GetComponentsInChildren<Animation>();
        m_animatorChilds = GetComponentsInChildren<Animator>();
        countdownRoot.SetActive(false);
    }
    void CharadesGame_onUnpause()
    {
        for (int i = 0; i < m_animChilds.Length; i++)
        { m_animChilds[i].enabled = true; }
        for (int i = 0; i < m_animatorChilds.Length; i++)
        { m_animatorChilds[i].enabled = true; }
    }
    void CharadesGame_onPause()
    {
        for (int i = 0; i < m_animChilds.Length; i++)
        { m_animChilds[i].enabled = false; }
        for (int i = 0; i < m_animatorChilds.Length; i++)
        { m_animatorChilds[i].enabled = false; }
    }
    private Animation[] m_animChilds;
    private Animator[] m_animatorChilds;
    private void OnDestroy()
    {
        charadesGame.onCardChange -= OnCardChange;
        charadesGame.onCountdownChange -= OnCountdownChange;
        charadesGame.onGameTimerChange -= OnTimerChange;
        charadesGame.onCardAction -= OnCardAction;
        charadesGame.onOutOfPosition -= OnOutOfPosition;
        charadesGame.onStreakChange -= onStreakChange;
        charadesGame.onPlaceOnForeheadChange -= CharadesGame_onPlaceOnForeheadChange;
        charadesGame.onPause -= CharadesGame_onPause;
        charadesGame.onUnpause -= CharadesGame_onUnpause;
        charadesGame.onGameEndCallback -= CharadesGame_onGameEndCallback;
        // References are cleared only after every handler is removed, because removing handlers
        // needs charadesGame.
        charadesGame = null;
        countdownRoot = null;
        countdownText = null;
        uprightWarningBox = null;
        cardBox = null;
        gameRoot = null;
        cardText = null;
    }

    /// <summary>
    /// The value is ignored; only the first event plays a sound, using the deck override or the
    /// announcer's forehead line.
    /// </summary>
    void CharadesGame_onPlaceOnForeheadChange(float value)
    {
        if (!m_firstForehead)
        {
            m_firstForehead = true;
            var setData = DeckManager.instance.GetDeckByName(GameCore.instance.GetCategoryAsset());
            var clip = setData.GetAudioOverride("PlaceOnForeheadSFX_") == null ? GameCore.instance.GetAnnouncerData().GetForehead() : setData.GetAudioOverride("PlaceOnForeheadSFX_");
            SoundManager.instance.PlayCutoffClip(clip, -1);
        }
    }

    void onStreakChange(int value)
    {

        AudioClip voiceOver = null;
        var setData = DeckManager.instance.GetDeckByName(GameCore.instance.GetCategoryAsset());
        if (value > 0)
        {
            voiceOver = setData.GetAudioOverride("AcceptSFX_") == null ? GameCore.instance.GetAnnouncerData().GetAcceptSound() : setData.GetAudioOverride("AcceptSFX_");
        }
        else
        {
            voiceOver = setData.GetAudioOverride("PassSFX_") == null ? GameCore.instance.GetAnnouncerData().GetPassSound() : setData.GetAudioOverride("PassSFX_");
        }

        AudioSource source = SoundManager.instance.PlaySound(voiceOver);
        // A positive streak n gives 1 + (n - 1) * 0.05, so the first accept plays at 1.0 and a
        // streak of 3 at 1.1. Any value of 0 or below gives a fixed 1.05.
        float pitch = 1f + (value > 0 ? value - 1 : 1) * dingPitchIncrease;
        source.pitch = pitch;

        // Any card result restarts the idle voiceover clock at the current second.
        m_lastCardTime = m_lastTimer;
    }

    void OnEnable()
    {
        countdownText.text = string.Empty;
        cardText.text = string.Empty;
        gameTimerText.text = charadesGame.setData.timePerRound.ToString();

        // Music stays muffled for the round; OnTimerChange unmuffles it once the clock reaches
        // zero.
        SoundManager.instance.muffleMusic(muffleMusicRatio);
            
        m_lastCardTime = RoundSetting.instance.timePerRound;

        if(GameCore.instance.isVersusMode)
        {
            // Even rounds read team one's name and odd rounds team two's, as the team choice in Awake.
            teamNameText.text = PlayerPrefsUtil.GetString(GameCore.instance.versusRound % 2 == 0 ? "TEAM_ONE_NAME" : "TEAM_TWO_NAME", string.Empty);
        }
        else
        {
            teamNameText.text = string.Empty;
        }
    }

    void OnCountdownChange(float value)
    {
        // Rounding up shows 3, 2, 1 for values such as 2.3, 1.6 and 0.2, and shows a blank at 0 or
        // below.
        int t = Mathf.CeilToInt(value);
        countdownText.text = value <= 0 ? string.Empty : t.ToString();

        // The first event plays the countdown voiceover at the voiceover volume, when a source is
        // returned.
        if (m_countdownIndex == 0)
        {
            var setData = DeckManager.instance.GetDeckByName(GameCore.instance.GetCategoryAsset());

            AudioClip voiceOver = setData.GetAudioOverride("CountdownSFX_") == null ? GameCore.instance.GetAnnouncerData().GetCountdown() : setData.GetAudioOverride("CountdownSFX_");

            AudioSource source = SoundManager.instance.PlaySound(voiceOver);
            if (null != source)
            {
                source.volume = SoundManager.instance.voVolume;
            }
            m_countdownIndex++;
        }
        else if (m_countdownIndex == 1)
        {
            // The second event swaps in deck countdown sprites; a slot keeps its sprite if its
            // image or its override is missing.
            var setData = DeckManager.instance.GetDeckByName(GameCore.instance.GetCategoryAsset());

            var countdown3Sprite = setData.GetSpriteOverride("Countdown3_");
            var countdown2Sprite = setData.GetSpriteOverride("Countdown2_");
            var countdown1Sprite = setData.GetSpriteOverride("Countdown1_");

            if (null != countdown1 && null != countdown1Sprite)
            {
                countdown1.sprite = countdown1Sprite;
            }
            if(null != countdown2 && null != countdown2Sprite)
            {
                countdown2.sprite = countdown2Sprite;
            }
            if(null != countdown3 && null != countdown3Sprite)
            {
                countdown3.sprite = countdown3Sprite;
            }
            
            m_countdownIndex++;
        }

        // The countdown stays visible through 0 and hides once the value goes negative.
        countdownRoot.gameObject.SetActive(value >= 0);

        // Exact comparison, so the game-start call plays only for an event that carries exactly 0.
        if (value == 0)
        {
            SoundManager.instance.PlayCutoffClip(GameCore.instance.GetAnnouncerData().GetGameStart(), 1);
        }
    }

    void OnOutOfPosition(bool value)
    {
        // While paused, warnings are ignored, so the box keeps its current state.
        if(charadesGame.m_paused)
        {
            return;
        }
        uprightWarningBox.SetActive(value);
    }

    void OnCardAction(bool value)
    {
        // Green marks an accepted card and red a passed one; OnCardChange resets the box to black.
        cardBox.color = value ? Color.green : Color.red;
    }

    void OnTimerChange(float value)
    {
        int t = Mathf.CeilToInt(value);
        // Text and warnings update only when the whole second changes, so each warning fires once.
        // For example, t is 30 for any value above 29 up to 30.
        if(m_lastTimer != t)
        {
            gameTimerText.text = value <= 0 ? string.Empty : t.ToString();
            if (t == 30)
            {
                PlayTimeWarning(thirtySecondMusic, GameCore.instance.GetAnnouncerData().GetThirtySecond(), pitchIncrease);
            }
            else if (t == 15)
            {
                // The 15-second warning uses the stronger critical pitch on the music.
                PlayTimeWarning(tenSecondMusic, fifteenSecondCountdown, criticalPitchIncrease);
            }
        }

        // Uses m_lastTimer from the previous call, before the update below. With a 60-second round
        // and no result, 60 - 49 = 11 > 10 triggers at 49, and the next trigger is at 38. The
        // m_lastTimer > 0 check stops it after time runs out.
        if (m_lastCardTime - m_lastTimer > idleVoiceoverTime && m_lastTimer > 0)
        {
            SoundManager.instance.PlayCutoffClip(GameCore.instance.GetAnnouncerData().GetIdleSound(), 0);
            m_lastCardTime = m_lastTimer;
        }

        // Red is tested first: with 15 and 5, t = 4 gives red, t = 10 gives yellow and t = 20
        // stays green.
        Color endTimerColor = Color.green;

        if (t < redTime)
        {
            endTimerColor = Color.red;
        }
        else if (t < yellowTime)
        {
            endTimerColor = Color.yellow;
        }
        // gameRoot hides only once the value goes negative.
        gameRoot.SetActive(value >= 0);
        m_lastTimer = t;

        // This repeats on every call at or below zero: music pitch goes back to 1, volume goes to
        // 0 and the muffle is removed.
        if (value <= 0)
        {
            SoundManager.instance.musicSource.pitch = 1;
            SoundManager.instance.musicSource.volume = 0;
            SoundManager.instance.unmuffleMusic();
        }
    }

    /// <summary>
    /// Music pitch changes only when there is a clip to play; with a null clip, nothing happens.
    /// </summary>
    private void PlayTimeWarning(AudioClip p_nextMusicClip, AudioClip p_clip, float p_pitch = 1f)
    {
        if (null != p_clip)
        {
            SoundManager.instance.musicSource.pitch = p_pitch;
            SoundManager.instance.PlayCutoffClip(p_clip, 1);
        }
    }

    private void ResumeMusic()
    {
        // Applies the same muffle ratio as OnEnable.
        SoundManager.instance.muffleMusic(muffleMusicRatio);
    }

    void OnCardChange(string value)
    {
        // Opaque black clears the green or red left by OnCardAction.
        cardBox.color = new Color(0, 0, 0, 1);
        cardText.text = value;
    }
}
