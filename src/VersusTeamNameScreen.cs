/*
 * Team-naming screen that plays its transition on show, opens a first-time popup once, and saves
 * both team names to preferences when hidden.
 */
using UnityEngine;
using UnityEngine.UI;

public class VersusTeamNameScreen : UITransitionScreen
{
	public Text team1Name;
	public Text team2Name;

	public override void Show()
	{
		base.Show();
		TransitionIn();

		bool hasBeenShown = PlayerPrefsUtil.GetBool("_VSFTE", false);
		if(!hasBeenShown)
		{
			// The "_VSFTE" flag is set before the popup opens, so the popup never shows again.
			PlayerPrefsUtil.SetBool("_VSFTE", true);
			UIScreenManager.Instance.Show("VSFTEPopup");
		}

	}


	public override void OnBack()
	{
		base.OnBack();
	}

	public override void Hide()
	{
		base.Hide();
		PlayerPrefsUtil.SetString("TEAM_ONE_NAME",team1Name.text);
		PlayerPrefsUtil.SetString("TEAM_TWO_NAME",team2Name.text);
	}


}
