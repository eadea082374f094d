/*
 * Runs one character's speech bubble. CharacterTalk sets the animator state to 1 and shows the
 * text with the pop-in clip, a sound and an optional bubble scale. A coroutine then waits the
 * given duration plus textAnimDuration before playing the pop-out clip and, when asked, returning
 * the state to 0.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class FTECharacter : MonoBehaviour {
    public Animator animator;
    public Text text;
    public Animation textAnim;
    public RectTransform textBubbleTransform;
    public AudioClip wordBubbleSFX;

    public string textAnimIn = "PopInLegacy";
    public string textAnimOut = "PopOutLegacy";

    public float textAnimDuration { get; private set; }

    void Start() {
        // Read in Start, so it is zero for any call made before then.
        textAnimDuration = textAnim[textAnimIn].length + textAnim[textAnimOut].length;
    }

    public void CharacterTalk(string p_text, float p_duration = 2, float p_scale = 1.0f, bool p_doSnapBack = true) {
        animator.SetInteger("state", 1);
        text.text = p_text;
        textAnim.Play(textAnimIn);
        SoundManager.instance.PlaySound(wordBubbleSFX);
        if (null != textBubbleTransform) {
            textBubbleTransform.localScale = new Vector3(p_scale, p_scale, p_scale);
        }

        // Each call starts its own delay; earlier delays are not cancelled.
        StartCoroutine(DelayCharacterStopTalk(p_duration, p_doSnapBack));
    }

    IEnumerator DelayCharacterStopTalk(float p_duration, bool p_doSnapCharacterBack=true) {
        yield return new WaitForSeconds(p_duration);

        yield return new WaitForSeconds(textAnimDuration);

        CharacterStopTalk(p_doSnapCharacterBack);
    }

    void CharacterStopTalk(bool p_doSnapCharacterBack) {
        if (p_doSnapCharacterBack) {
            animator.SetInteger("state", 0);
        }
        textAnim.Play(textAnimOut);
    }
}
