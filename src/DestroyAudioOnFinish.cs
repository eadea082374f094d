using UnityEngine;
using System.Collections;

// Attach this script to a temporary audio source, when the audio is finished, the audi osource will be destroyed
public class DestroyAudioOnFinish : MonoBehaviour 
{
    public AudioSource audioSource;
	
	void Start () 
    {
        CheckForAudioSource();
        StartCoroutine(CheckForEnd());
	}
	
	/// <summary>
	/// Polls once per frame. If no AudioSource is ever found, the loop never ends and the object is
	/// never destroyed.
	/// </summary>
	IEnumerator CheckForEnd()
    {
        //For non-looping sounds isPlaying returns True when the audio is playing, and False when it is finished.
        bool isPlaying = true;
        while (isPlaying)
        {
            // Re-checked every frame, so an AudioSource added after Start is still picked up.
            CheckForAudioSource();
            if (null != audioSource)
            {
                if (!audioSource.isPlaying)
                {
                    isPlaying = false;
                }
            }
            yield return null;
        }

        Destroy(gameObject);
    }

    void CheckForAudioSource()
    {
        if (null == audioSource)
        {
            audioSource = GetComponent<AudioSource>();
        }
    }
}
