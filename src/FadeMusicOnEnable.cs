/*
 * Starts a SoundManager music fade on enable and, if doResumeMusic is set, plays resumeClip on
 * disable.
 */
using UnityEngine;

public class FadeMusicOnEnable : MonoBehaviour
{
	public bool doResumeMusic;

	public bool usePreviousClip;
	public AudioClip resumeClip;
	
    void OnEnable()
    {
		// Overwrites any inspector-assigned resumeClip with the clip currently on the music
		// source.
		if(usePreviousClip) {
			resumeClip = SoundManager.instance.musicSource.clip;
		}

        SoundManager.instance.fadeMusic(-1, -0.1f);
    }

	void OnDisable() {
		if(doResumeMusic) {
			SoundManager.instance.PlayMusic(resumeClip, -1);
		}
	}
}
