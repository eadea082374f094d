/*
 * Plays a randomly chosen reaction character. Awake picks the happy or sad popup list for the
 * current deck from the streak popup table. PlayPopup then plays the character's animation,
 * records its sprite and passes its sounds to the sound player. While the animation plays, a
 * coroutine runs, and its handle stops PlayPopup from starting another popup until the animation
 * ends or the object is disabled.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class CharadesPopupChar : MonoBehaviour
{
    [System.Serializable]
    public class PopupCharInfo
    {
        public string anim;
        public Sprite spriteImage;
        public AudioClip[] sounds;
    }

    public bool isHappy = true;
    public Image targetImage;
    public Animation targetAnim;
    public UIPlaySound playSound;
    private Coroutine m_checkAnimRoutine;

    public PopupCharInfo[] charInfos;

    private Sprite m_oldSprite;
    private Sprite m_currSprite;

    private void Awake()
    {
        CharadesSetData data = DeckManager.instance.GetDeckByName(GameCore.instance.GetCategoryAsset());
        // The deck's streak set names the popup group. When the streak set is empty, the deck's
        // category id is used instead, but only if the popup table has that key.
        string streakSetLookup = data.streakSet;
        if (string.IsNullOrEmpty(streakSetLookup))
        {
            if (StreakPopupData.instance.ContainsEntryKey(data.categoryId))
            {
                streakSetLookup = data.categoryId;
            }
        }
        StreakPopupData.PopupGroup popupGroup = StreakPopupData.instance.GetEntryByKey(streakSetLookup);
        // isHappy chooses between the two lists of the same group.
        charInfos = isHappy ? popupGroup.happyPopups : popupGroup.sadPopups;

        if (null == targetImage)
        {
            targetImage = GetComponent<Image>();
        }

        if (null == targetAnim)
        {
            targetAnim = GetComponent<Animation>();
        }

        if (null == playSound)
        {
            playSound = GetComponent<UIPlaySound>();
        }
    }

    /// <summary>
    /// Deactivation stops the check routine, so its handle is cleared for the next popup.
    /// </summary>
    private void OnDisable()
    {
        m_checkAnimRoutine = null;
    }

    private void OnDestroy()
    {
        playSound = null;
        charInfos = null;
        targetImage = null;
        targetAnim = null;
        m_oldSprite = null;
        m_currSprite = null;
    }

    public void PlayPopup()
    {
        // A running check routine means a popup is still playing, so the call does nothing.
        if (m_checkAnimRoutine == null)
        {
            PopupCharInfo pChar = GetRandomPopupChar();
            if (null == pChar)
                return;
            Sprite oldSprite = targetImage.sprite;
            // When no clip is named, the Animation's default clip plays.
            if (string.IsNullOrEmpty(pChar.anim))
            {
                targetAnim.Play();
            }
            else
            {
                targetAnim.Play(pChar.anim);
            }
            // The image's current sprite and the character's sprite are kept for the check
            // routine, which applies them while the animation runs.
            m_oldSprite = oldSprite;
            m_currSprite = pChar.spriteImage;
            // randomSounds is replaced with this character's clips, and UIPlaySound handles
            // playing them.
            playSound.randomSounds = pChar.sounds;
            m_checkAnimRoutine = StartCoroutine(CheckAnimRunning());
        }
    }

    PopupCharInfo GetRandomPopupChar()
    {
        if (charInfos.Length == 0)
        {
            return null;
        }
        // Random.Range with int arguments excludes the upper bound, so every index from 0 to
        // Length - 1 can be picked.
        return charInfos[Random.Range(0, charInfos.Length)];
    }

    private IEnumerator CheckAnimRunning()
    {
        // In each frame while the animation plays, the sprite and the colour are set to one value
        // and then another. Each ends on the character's sprite and white.
        while (targetAnim.isPlaying)
        {
            targetImage.sprite = m_oldSprite;
            targetImage.sprite = m_currSprite;
            targetImage.color = Color.red;
            targetImage.color = Color.white;
            yield return null;
        }

        // The handle is cleared once the animation stops, which lets the next PlayPopup start.
        m_checkAnimRoutine = null;
    }
}
