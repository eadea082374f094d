using UnityEngine;
using M8;
using System.Collections.Generic;

/// <summary>
/// Plays the music and the sound effects. The music, effects and voice-over volumes are kept in
/// PlayerPrefs. The music's volume follows the music volume times the deck ratio, the muffle and
/// the fade, and moves toward that level over fadeTime.
/// </summary>
public class SoundManager : SingletonBehaviour<SoundManager>
{
    const string KEY_MUSIC_VOLUME = "_MUSIC_VOLUME";
    const string KEY_SFX_VOLUME = "_SFX_VOLUME";
    const string KEY_VO_VOLUME = "_VO_VOLUME";

    public AudioSource musicSource;
    public AudioClip defaultMusic;
    public AudioClip defaultStinger;

    /// <summary>
    /// Seconds a fade or a muffle takes when the caller gives none.
    /// </summary>
    public float fadeTime = 0.25f;

    /// <summary>
    /// The deck's share of the music volume.
    /// </summary>
    [HideInInspector]
    public float categoryMusicVolume = 1f;

    public event System.Action<float> onMusicVolumeChange;
    public event System.Action<float> onSFXVolumeChange;

    private float m_musicVolume;
    private float m_sfxVolume;
    private float m_voVolume;

    private float m_muffle = 1f;
    private float m_fade = 1f;
    private float m_moveTime;

    private List<AudioSource> m_sources = new List<AudioSource>();
    private AudioSource m_cutoffSource;
    private int m_cutoffPriority;

    public float musicVolume
    {
        get { return m_musicVolume; }
        set
        {
            m_musicVolume = value;
            PlayerPrefsUtil.SetFloat(KEY_MUSIC_VOLUME, value);
            if (null != onMusicVolumeChange)
            {
                onMusicVolumeChange(value);
            }
        }
    }

    public float sfxVolume
    {
        get { return m_sfxVolume; }
        set
        {
            m_sfxVolume = value;
            PlayerPrefsUtil.SetFloat(KEY_SFX_VOLUME, value);
            if (null != onSFXVolumeChange)
            {
                onSFXVolumeChange(value);
            }
        }
    }

    public float voVolume
    {
        get { return m_voVolume; }
        set
        {
            m_voVolume = value;
            PlayerPrefsUtil.SetFloat(KEY_VO_VOLUME, value);
        }
    }

    protected override void OnInstanceInit()
    {
        m_musicVolume = PlayerPrefsUtil.GetFloat(KEY_MUSIC_VOLUME, 1f);
        m_sfxVolume = PlayerPrefsUtil.GetFloat(KEY_SFX_VOLUME, 1f);
        m_voVolume = PlayerPrefsUtil.GetFloat(KEY_VO_VOLUME, 1f);
        m_moveTime = fadeTime;
    }

    void Update()
    {
        if (null == musicSource)
        {
            return;
        }

        float target = m_musicVolume * categoryMusicVolume * m_muffle * Mathf.Max(m_fade, 0f);
        float step = m_moveTime > 0f ? Time.deltaTime / m_moveTime : 1f;
        musicSource.volume = Mathf.MoveTowards(musicSource.volume, target, step);

        // A fade to silence ends with the music stopped.
        if (m_fade <= 0f && musicSource.volume <= 0f && musicSource.isPlaying)
        {
            musicSource.Stop();
        }
    }

    /// <summary>
    /// Plays the clip as looping music, fading in over fadeInTime (below zero: fadeTime). The clip
    /// already playing goes on and only fades back in.
    /// </summary>
    public void PlayMusic(AudioClip clip, float fadeInTime)
    {
        m_fade = 1f;
        m_moveTime = fadeInTime < 0f ? fadeTime : fadeInTime;
        if (null == clip || (musicSource.clip == clip && musicSource.isPlaying))
        {
            return;
        }

        musicSource.clip = clip;
        musicSource.loop = true;
        musicSource.volume = 0f;
        musicSource.Play();
    }

    /// <summary>
    /// Fades the music to target (a share of its volume) over duration (below zero: fadeTime); at
    /// zero or below the music stops once silent.
    /// </summary>
    public void fadeMusic(float duration, float target)
    {
        m_fade = target;
        m_moveTime = duration < 0f ? fadeTime : duration;
    }

    /// <summary>
    /// Lowers the music to ratio of its volume over fadeTime.
    /// </summary>
    public void muffleMusic(float ratio)
    {
        m_muffle = ratio;
        m_moveTime = fadeTime;
    }

    public void unmuffleMusic()
    {
        muffleMusic(1f);
    }

    /// <summary>
    /// Plays the clip once at the effects volume on a free source of the pool, and returns that
    /// source so the caller can change its pitch or volume.
    /// </summary>
    public AudioSource PlaySound(AudioClip clip)
    {
        AudioSource source = null;
        for (int i = 0; i < m_sources.Count; i++)
        {
            if (!m_sources[i].isPlaying)
            {
                source = m_sources[i];
                break;
            }
        }

        if (null == source)
        {
            source = gameObject.AddComponent<AudioSource>();
            source.playOnAwake = false;
            m_sources.Add(source);
        }

        source.clip = clip;
        source.loop = false;
        source.pitch = 1f;
        source.volume = m_sfxVolume;
        if (null != clip)
        {
            source.Play();
        }
        return source;
    }

    /// <summary>
    /// Plays a voice line on its own source at the voice-over volume. It cuts off the line playing
    /// unless that one has a higher priority, in which case this one is dropped.
    /// </summary>
    public void PlayCutoffClip(AudioClip clip, int priority)
    {
        if (null == clip)
        {
            return;
        }

        if (null == m_cutoffSource)
        {
            m_cutoffSource = gameObject.AddComponent<AudioSource>();
            m_cutoffSource.playOnAwake = false;
        }
        else if (m_cutoffSource.isPlaying && priority < m_cutoffPriority)
        {
            return;
        }

        m_cutoffPriority = priority;
        m_cutoffSource.Stop();
        m_cutoffSource.clip = clip;
        m_cutoffSource.volume = m_voVolume;
        m_cutoffSource.Play();
    }
}
