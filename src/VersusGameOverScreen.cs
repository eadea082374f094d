/*
 * Versus game-over screen: on show it turns team 1's winner or loser objects on from the saved
 * scores, then may open a notification popup and a congrats screen.
 */
using UnityEngine;

public class VersusGameOverScreen : UIScreenManager.UIScreen {

	public GameObject[] team1WinnerOn;
	public GameObject[] team1WinnerOff;

	public override void Show()
	{
		base.Show();

		int team1Score = PlayerPrefsUtil.GetInt("TEAM1_SCORE",0);
		int team2Score = PlayerPrefsUtil.GetInt("TEAM2_SCORE",0);
		// A tie counts as a team 1 loss, so a 3 to 3 score shows the team1WinnerOff objects.
		bool didTeam1Win = team1Score > team2Score;

		for(int i=0; i<team1WinnerOn.Length; ++i)
		{
			team1WinnerOn[i].SetActive(didTeam1Win);
		}

		for(int i=0; i<team1WinnerOff.Length; ++i)
		{
			team1WinnerOff[i].SetActive(!didTeam1Win);
		}

		if(GameCore.instance.doShowNotificationPopup) 
		{
			UIScreenManager.Instance.Show("LootNotificationPopup");
			// Cleared after showing, so the popup opens once each time the flag is set.
			GameCore.instance.doShowNotificationPopup = false;
		}

		if(GameCore.instance.viralShareTarget != null) 
		{
			UIScreenManager.Instance.Show("CongratsScreen");
		}
	}

	public void GoToViralShareCamera()
	{
		GameCore.instance.SelectViralDeck();
	}
}
