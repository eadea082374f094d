/*
 * Fills the slot machine's deck buttons when it starts. After the first-time experience it draws
 * from all Loot decks that are not yet available; before it, from the fixed fteUnlockableDecks
 * list. Each button gets a distinct random deck from that pool, logged to analytics. Buttons left
 * over when the pool runs out are hidden.
 */
using UnityEngine;
using System;
using MelveRiaMobile.Framework;
using System.Collections.Generic;
using DateTime = System.DateTime;
using XmlSerializer = System.Xml.Serialization.XmlSerializer;

public class SlotMachineBehaviour : MonoBehaviour
{
    public AudioSource audioSource;
    public AudioClip playClip;
    public AudioClip allFinishedClip;
    public Animation anim;

    public UnityEngine.UI.Text scoreText;
    public AudioClip fteSFX;

    public PickCategoryButton[] buttons;
    public string[] fteUnlockableDecks;

    void Start()
    {
        if(GameCore.instance.isFTEFinished)
        {
            // A non-negative score gets the reward line, a negative one the consolation line.
            scoreText.text = GameCore.instance.score >= 0 ? "Here’s your free deck for being awesome!" : "That was fun!\nHere’s a new deck you can play next!";
        }
        else
        {
            scoreText.text = GameCore.instance.score >= 0 ? "Here’s your free deck for being awesome!" : "That was fun!\nHere’s a new deck you can play next!";
            // Only the first-time path plays the extra sound.
            SoundManager.instance.PlaySound(fteSFX);
        }

        string[] unlockableDecks = GameCore.instance.isFTEFinished ? DeckManager.instance.GetDecksByType("Loot").ToArray() : fteUnlockableDecks; //All decks of loot type
        List<string> usedDecks = new List<string>();

        for (int i = 0; i < unlockableDecks.Length; i++)
        {
            // Before the first-time experience finishes, every listed deck is kept, whether or not
            // it is already available.
            if (!DeckManager.instance.IsDeckAvailable(unlockableDecks[i]) || !GameCore.instance.isFTEFinished)
            {
                usedDecks.Add(unlockableDecks[i]);
            }
        }

        for (int i = 0; i < buttons.Length; ++i)
        {
            if (usedDecks.Count > 0)
            {
                // Removing each pick keeps decks unique across buttons; for example, three decks
                // for four buttons fill three and hide the fourth.
                string deck = usedDecks[UnityEngine.Random.Range(0, usedDecks.Count)];

                usedDecks.Remove(deck);
                buttons[i].file = deck;
                buttons[i].Init();

                var parms = new Dictionary<string, string>();
                parms.Add("Shown", deck);
                AnalyticsManager.instance.TrackEvent("SlotMachine", false, parms);
            }
            else
            {
                buttons[i].gameObject.SetActive(false);
            }
        }

        var enterParms = new Dictionary<string, string>();
        enterParms.Add("EnterExit", "Enter");
        AnalyticsManager.instance.TrackEvent("SlotMachine", false, enterParms);
    }

    public void StartAnim()
    {
        anim.Play();
    }
}
