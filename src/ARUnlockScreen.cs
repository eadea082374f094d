/*
 * Grants the selected category deck when the screen appears. It logs an analytics event, shows the
 * deck on the button and unlocks it in the deck manager. It then marks the AR unlock as done and
 * transitions in. Backing out clears the selected category.
 */
using UnityEngine;
using System.Collections.Generic;

public class ARUnlockScreen : UITransitionScreen
{
    public PickCategoryButton buttonSetup;

    public override void Show()
    {
        base.Show();

        var parms = new Dictionary<string, string>();
        string unlockTarget = GameCore.instance.categoryAsset;
        if (!DeckManager.instance.GetDeckUnlocked(unlockTarget))
        {
            // Analytics can tell a first unlock from a repeat: a deck not yet unlocked reports as,
            // for example, "AnimalsFirstUnlock" rather than "Animals".
            unlockTarget = unlockTarget + "FirstUnlock";
        }

        parms.Add("unlockTarget", unlockTarget);
        AnalyticsManager.instance.TrackEvent("ARUnlock", false, parms);

        CharadesSetData set = DeckManager.instance.GetDeckByName(GameCore.instance.GetCategoryAsset());
        buttonSetup.file = GameCore.instance.GetCategoryAsset();
        buttonSetup.Init();
        // set is used without a null check, so the selected category must exist in the deck
        // manager.
        DeckManager.instance.UnlockDeck(set.categoryId);

        GameCore.instance.didARUnlock = true;
        TransitionIn();
    }

    public override void OnBack()
    {
        TransitionOut();
        GameCore.instance.categoryAsset = null;
    }
}
