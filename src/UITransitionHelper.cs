using UnityEngine;
using System.Collections;

/// <summary>
/// Plays the animIn or animOut clip of this object's Animation after its delay; transitionOver is
/// set once the clip has finished. A helper on an inactive object does no transition.
/// </summary>
public class UITransitionHelper : MonoBehaviour
{
    public string animIn;
    public string animOut;
    public float delayIn;
    public float delayOut;

    private bool m_transitionOver = true;

    public bool transitionOver
    {
        get { return m_transitionOver; }
    }

    void OnDisable()
    {
        m_transitionOver = true;
    }

    public void TransitionIn()
    {
        Begin(animIn, delayIn);
    }

    /// <summary>
    /// The in transition at once, without delayIn.
    /// </summary>
    public void DoTransitionIn()
    {
        Begin(animIn, 0f);
    }

    public void TransitionOut()
    {
        Begin(animOut, delayOut);
    }

    void Begin(string clip, float delay)
    {
        StopAllCoroutines();
        m_transitionOver = !gameObject.activeInHierarchy;
        if (!m_transitionOver)
        {
            StartCoroutine(DoTransition(clip, delay));
        }
    }

    IEnumerator DoTransition(string clip, float delay)
    {
        if (delay > 0f)
        {
            yield return new WaitForSeconds(delay);
        }

        Animation anim = GetComponent<Animation>();
        if (null != anim && !string.IsNullOrEmpty(clip) && null != anim.GetClip(clip))
        {
            anim.Play(clip);
            while (anim.IsPlaying(clip))
            {
                yield return null;
            }
        }
        m_transitionOver = true;
    }
}
