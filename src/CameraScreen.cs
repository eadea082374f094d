/*
 * Photo camera screen that also grants the viral share reward. Show moves the pending viral deck
 * out of GameCore into a private field. OnViralShare logs analytics and, unless the viral cooldown
 * is active, unlocks that deck and writes it back to GameCore.viralShareTarget. DoCongrat waits
 * congratsDelay seconds and shows the congratulations screen only if that target is set again.
 * Hiding or backing out closes the camera controller.
 */
using UnityEngine;
using System.Collections;
using MelveRiaMobile.Photobooth;
using System.Collections.Generic;

public class CameraScreen : UIScreenManager.UIScreen
{
    public CameraController2 cameraController;
    public Screenshot screenshot;
    public float congratsDelay = 0.25f;
    public string congratsScreen = "CongratulationsScreen";

    CharadesSetData m_viralSetData;

    public override void Show()
    {
        base.Show();
        screenshot.Close();
        cameraController.Init();
        m_viralSetData = GameCore.instance.viralShareTarget;
        // Clearing the shared slot means the congratulations check passes only after a share has
        // written the deck back.
        GameCore.instance.viralShareTarget = null;
    }

    public override void OnBack()
    {
        base.OnBack();
        cameraController.ClosePressed();
    }

    public override void Hide()
    {
        base.Hide();
        cameraController.ClosePressed();
    }

    public void OnViralShare()
    {
        Dictionary<string, string> parms = new Dictionary<string, string>();
        parms.Add("IsMysteryDeck", m_viralSetData != null ? "true" : "false");
        parms.Add("CanReceiveRewards", (!CharadesSetData.IsViralCooldown()).ToString());
        parms.Add("CameraIsFrontFacing", cameraController.CheckCameraFrontFacing().ToString());
        AnalyticsManager.instance.TrackEvent("PhotoViralShare", false, parms);

        // Analytics is sent before this check, so shares during the cooldown are still counted.
        if (CharadesSetData.IsViralCooldown())
            return;

        if (m_viralSetData != null)
        {
            m_viralSetData.DoViralUnlock();
            DeckManager.instance.UnlockDeck(m_viralSetData.categoryId);
            // Store decks also get their store id unlocked, so both the category id and the store
            // id read as unlocked.
            if (!string.IsNullOrEmpty(m_viralSetData.storeId))
                DeckManager.instance.UnlockDeck(m_viralSetData.storeId);
        }

        // This runs even when no mystery deck is held, and then stores null, so no congratulations
        // screen appears.
        GameCore.instance.viralShareTarget = m_viralSetData;
    }

    private IEnumerator DoCongrat()
    {
        yield return new WaitForSeconds(congratsDelay);
        if (GameCore.instance.viralShareTarget != null)
        {
            UIScreenManager.Instance.Show(congratsScreen);
        }
    }
}
