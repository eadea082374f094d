/*
 * Plays the scripted first-time intro: a logo pop-in, three characters trading speech bubbles with
 * sounds, and a color change of the background and sunrays. It ends with the FTEDookie quote
 * screen and a Play button. Show records an analytics event, starts the intro music and runs
 * DoAdvanceNewFTE, whose waits set the pacing. OnRegainActive then marks the intro as shown on
 * GameCore and opens CategorySelectScreen.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class FTEIntroScreen : UIScreenManager.UIScreen {

    public AudioClip correctSFX;
    public AudioClip incorrectSFX;

    public Sprite acceptSprite;
    public Sprite normalSprite;
    public Sprite melveRiaNormal;
    public Sprite melveRiaGlow;
    public Sprite wordGushNormal;

    public Image backgroundImage;
    public Image cyboImage;
    public Image[] sunrays;
    public Image[] littleSunrays;

    public Color backgroundColor1;
    public Color backgroundColor2;
    public Color sunrayColor;
    public Color miniSunrayColor;
    public AudioClip fteMusic;
    public AudioClip mainGameMusic;
    public AudioClip swooshSound;
    public AudioClip kawaiiQuoteSFX;
    public AudioClip cyboGuessSFX;
    public AudioClip vikingGuessSFX;
    public AudioClip cyboGotItSFX;
    public AudioClip cyboMelveRiaSFX;
    public AudioClip vikingMelveRiaSFX;
    public AudioClip kawaiiMelveRiaSFX;
    public AudioClip cheerSFX;

    public FTECharacter cyboChar;
    public FTECharacter kawaiiChar;
    public FTECharacter shyloChar;
    public Animation logoAnim;
    public Animation letsPlayAnim;

    public override void Show()
    {
        base.Show();

        // Analytics gets the FTEIntro event with a single FTEIntro=true parameter each time the
        // screen is shown.
        System.Collections.Generic.Dictionary<string, string> fteParams = new System.Collections.Generic.Dictionary<string, string>();
        fteParams.Add("FTEIntro", "true");
        AnalyticsManager.instance.TrackEvent("FTEIntro", false, fteParams);

        SoundManager.instance.PlayMusic(fteMusic, -1);
     
        StartCoroutine(DoAdvanceNewFTE());
    }

    IEnumerator DoAdvanceNewFTE()
    {
        yield return null;

        logoAnim.Play("PopInLegacy");
        SoundManager.instance.PlaySound(swooshSound);
        yield return new WaitForSeconds(0.2f);
        letsPlayAnim.Play("PopInLegacy");

        yield return new WaitForSeconds(2f);
        logoAnim.Play("PopOutLegacy");
        letsPlayAnim.Play("PopOutLegacy");

        // Waits the length of the pop-out clip, so the characters appear only after the logo has
        // left.
        yield return new WaitForSeconds(logoAnim["PopOutLegacy"].length);

        // Activating the animators' objects here reveals the characters only after the logo
        // sequence.
        cyboChar.animator.gameObject.SetActive(true);
        kawaiiChar.animator.gameObject.SetActive(true);
        shyloChar.animator.gameObject.SetActive(true);
        cyboChar.animator.SetInteger("state", 0);

        yield return new WaitForSeconds(1.25f);

        // Passing 1.5 minus textAnimDuration makes the pop-out start 1.5 s after the bubble
        // appears: with 0.5 s of bubble clips, CharacterTalk waits 1.0 s and then 0.5 s.
        kawaiiChar.CharacterTalk("It's treasure for Geeks", 1.5f - kawaiiChar.textAnimDuration, 1f, true);
        SoundManager.instance.PlaySound(kawaiiQuoteSFX);

        yield return new WaitForSeconds(1.6f);

        // With snap-back off, this character's animator stays in state 1 after the bubble closes,
        // until the snap-back of the following LOOT! line returns it to 0. This bubble is half
        // size.
        cyboChar.CharacterTalk("Let me guess...", 1f - cyboChar.textAnimDuration, 0.5f, false);
        SoundManager.instance.PlaySound(cyboGotItSFX);

        yield return new WaitForSeconds(1f);
        yield return new WaitForSeconds(0.8f);
        cyboChar.CharacterTalk("LOOT!", 1.5f - cyboChar.textAnimDuration, 1f, true);

        yield return new WaitForSeconds(1f);
         SoundManager.instance.PlaySound(cheerSFX);
        yield return new WaitForSeconds(1f);

        // A zero duration closes the bubble right after its clips' combined length.
        shyloChar.CharacterTalk("You got it!", 0, 1f, true);
        // State 2 is held for the length of the bubble's clips before returning to 0.
        kawaiiChar.animator.SetInteger("state", 2); // pass over
        SoundManager.instance.PlaySound(cyboMelveRiaSFX);
        SoundManager.instance.PlaySound(vikingMelveRiaSFX);
        SoundManager.instance.PlaySound(kawaiiMelveRiaSFX);

        yield return new WaitForSeconds(shyloChar.textAnimDuration);

        kawaiiChar.animator.SetInteger("state", 0); // pass over

        // Together with the previous wait, this makes 2.5 s from the bubble to the accept sprite.
        yield return new WaitForSeconds(2.5f - shyloChar.textAnimDuration);

        // The accept sprite shows for half a second with the correct sound before the word-gush
        // sprite replaces it.
        cyboImage.sprite = acceptSprite;
        SoundManager.instance.PlaySound(correctSFX);

        yield return new WaitForSeconds(0.5f);

        cyboImage.sprite = wordGushNormal;

        // The material is copied so the gradient colors change only this image, not every graphic
        // that shares the original material.
        Material mat = Instantiate(backgroundImage.material);
        mat.SetColor("_GradColor", backgroundColor1);
        mat.SetColor("_GradColor2", backgroundColor2);
        backgroundImage.material = mat;

        // Every sunray image, big and small, takes the new colors.
        for(int i = 0; i < sunrays.Length; i++)
        {
            sunrays[i].color = sunrayColor;
        }

        for(int i = 0; i < littleSunrays.Length; i++)
        {
            littleSunrays[i].color = miniSunrayColor;
        }

        yield return new WaitForSeconds(2f);

        // GetActiveScreenComponent is read right after Show, so this relies on Show making
        // FTEDookie the active screen at once. The settings that follow configure that screen,
        // including the analytics event it reports when it closes.
        UIScreenManager.Instance.Show("FTEDookie");
        FTEDookie fteScreen = UIScreenManager.Instance.GetActiveScreenComponent<FTEDookie>();
        fteScreen.useDookieSFXOnAdvance = true;
        fteScreen.SetQuotes(new string[] { "Time for you and your friends to play!" });
        fteScreen.ShowAdvanceButton("Play");
        fteScreen.analyticsEventString = "FTEIntroDookie";
        // The main music starts while the quote screen is still open.
        SoundManager.instance.PlayMusic(mainGameMusic, -1);
    }

    IEnumerator DoAdvanceFTE()
    {
        yield return new WaitForEndOfFrame();

        logoAnim.Play("PopInLegacy");
        SoundManager.instance.PlaySound(swooshSound);
        yield return new WaitForSeconds(2f);
        logoAnim.Play("PopOutLegacy");

        yield return new WaitForSeconds(logoAnim["PopOutLegacy"].length);

        cyboChar.animator.gameObject.SetActive(true);
        kawaiiChar.animator.gameObject.SetActive(true);
        shyloChar.animator.gameObject.SetActive(true);
        SoundManager.instance.PlaySound(swooshSound);

        yield return new WaitForSeconds(1.2f);

        kawaiiChar.CharacterTalk("Awesome things in a box!", 0.2f, 1f, true);
        SoundManager.instance.PlaySound(kawaiiQuoteSFX);

        yield return new WaitForSeconds(0.5f);

        yield return new WaitForSeconds(kawaiiChar.textAnimDuration); 
        yield return new WaitForSeconds(0.2f); 

        cyboChar.CharacterTalk("Birthday Present?", 0.6f, 1f, true);
        SoundManager.instance.PlaySound(cyboGuessSFX);

        yield return new WaitForSeconds(cyboChar.textAnimDuration);
        yield return new WaitForSeconds(1.5f);
        shyloChar.CharacterTalk("NO! It’s a monthly box of geeky goodness!", 2f, 1f, true);
        SoundManager.instance.PlaySound(vikingGuessSFX);

        yield return new WaitForSeconds(1.9f);

        yield return new WaitForSeconds(shyloChar.textAnimDuration);
        
        cyboChar.CharacterTalk("I GOT IT!", 1f, 0.5f, true);
        SoundManager.instance.PlaySound(cyboGotItSFX);

        yield return new WaitForSeconds(1f);

        yield return new WaitForSeconds(cyboChar.textAnimDuration);

        cyboChar.CharacterTalk("MELVERIA!", 2f, 1f, true);
        SoundManager.instance.PlaySound(cyboMelveRiaSFX);
        SoundManager.instance.PlaySound(vikingMelveRiaSFX);
        SoundManager.instance.PlaySound(kawaiiMelveRiaSFX);

        yield return new WaitForSeconds(1f);

        cyboImage.sprite = acceptSprite;
        SoundManager.instance.PlaySound(correctSFX);

        yield return new WaitForSeconds(0.5f);

        cyboImage.sprite = normalSprite;
        SoundManager.instance.PlaySound(cheerSFX);

        yield return new WaitForSeconds(3f);

        UIScreenManager.Instance.Show("FTEDookie");
        FTEDookie fteScreen = UIScreenManager.Instance.GetActiveScreenComponent<FTEDookie>();
        fteScreen.useDookieSFXOnAdvance = true;
        fteScreen.SetQuotes(new string[] { "Time for you and your friends to play!" });
        fteScreen.ShowAdvanceButton("Play");
        SoundManager.instance.PlayMusic(mainGameMusic, -1);
    }

    public override void OnRegainActive()
    {
        base.OnRegainActive();

        // Showing CategorySelectScreen is deferred to the end of the frame through
        // DelayShowNextScreen.
        StartCoroutine(DelayShowNextScreen());
    }

    IEnumerator DelayShowNextScreen()
    {
        yield return new WaitForEndOfFrame();

        GameCore.instance.fteIntroShown = true;
        UIScreenManager.Instance.Show("CategorySelectScreen");
    }
}
