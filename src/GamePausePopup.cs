/*
 * Pause popup that opens a timed analytics event on Show and closes it with an "EndPauseCause" of
 * Resume, Home or PickADeck, depending on which exit is taken. Back goes through the resume path,
 * which unpauses the game. Helpers reset the music pitch and the versus round counter.
 */
using M8;
using UnityEngine;
using System.Collections.Generic;

public class GamePausePopup : UIScreenManager.UIScreen
{
    const string PAUSE_ANALYTICS = "GamePause";

    public override void Show()
    {
        base.Show();

        // The true argument opens the event that each exit handler closes with EndEvent under the
        // same name.
        AnalyticsManager.instance.TrackEvent(PAUSE_ANALYTICS, true);
    }

    public override void OnBack()
    {
        // The game is unpaused and the event closed before the base back handling runs.
        OnBackButton();
        base.OnBack();
    }

	public void OnBackButton()
    {
		// This searches the scene for the running CharadesGame to unpause it.
		FindObjectOfType<CharadesGame>().Unpause();

        var attrDic = new Dictionary<string, string>();
        attrDic.Add("EndPauseCause", "Resume");
        AnalyticsManager.instance.EndEvent(PAUSE_ANALYTICS, attrDic);
	}

    public void NormalMusicSpeed()
    {
        SoundManager.instance.musicSource.pitch = 1.0f;
    }

    public void ResetVersusVars()
    {
        GameCore.instance.versusRound = 0;
    }
    
    public void OnHome()
    {
        var attrDic = new Dictionary<string, string>();
        attrDic.Add("EndPauseCause", "Home");
        AnalyticsManager.instance.EndEvent(PAUSE_ANALYTICS, attrDic);
    }

    public void OnPickADeck()
    {
        var attrDic = new Dictionary<string, string>();
        attrDic.Add("EndPauseCause", "PickADeck");
        AnalyticsManager.instance.EndEvent(PAUSE_ANALYTICS, attrDic);
    }
}
