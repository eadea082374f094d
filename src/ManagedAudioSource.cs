/*
 * Keeps an AudioSource's volume in step with the SoundManager music or SFX volume, scaled by
 * muffleFactor. It subscribes to the matching change event while enabled and unsubscribes when
 * disabled. Type None gets neither a volume nor a subscription.
 */
using UnityEngine;

public class ManagedAudioSource : MonoBehaviour {
    public enum SoundType
    {
        None,
        Music,
        SFX
    }

    public SoundType type;

    private AudioSource m_audioSource;
    public float muffleFactor = 1f;

    void Awake()
    {
        // Awake runs before OnEnable, so the source is ready when the volume is first set.
        m_audioSource = GetComponent<AudioSource>();
    }

    void OnEnable()
    {
        // SoundManager.instance is used without a check, so it must exist when a Music or SFX
        // source is enabled.
        switch (type)
        {
            case SoundType.Music:
                SoundManager.instance.onMusicVolumeChange += onVolumeChange;
                m_audioSource.volume = SoundManager.instance.musicVolume * muffleFactor;
                break;
            case SoundType.SFX:
                SoundManager.instance.onSFXVolumeChange += onVolumeChange;
                m_audioSource.volume = SoundManager.instance.sfxVolume * muffleFactor;
                break;
        }
    }

    void OnDisable()
    {
        // With no manager left there is nothing to unsubscribe from.
        if (null == SoundManager.instance)
        {
            return;
        }

        switch (type)
        {
            case SoundType.Music:
                SoundManager.instance.onMusicVolumeChange -= onVolumeChange;
                break;
            case SoundType.SFX:
                SoundManager.instance.onSFXVolumeChange -= onVolumeChange;
                break;
        }
    }

    void onVolumeChange(float value)
    {
        m_audioSource.volume = value * muffleFactor;
    }
}
