/*
 * Uses up GameCore's viral share target on show: it sets up the category button from that target,
 * plays the first child transition, then clears the target.
 */
using UnityEngine;
using UnityEngine.UI;

public class ViralUnlockScreen : UIScreenManager.UIScreen
{
	public PickCategoryButton buttonSetup;

	public override void Show()
	{
		base.Show();

		buttonSetup.file = GameCore.instance.viralShareTarget.categoryId;
		buttonSetup.Init();

		UITransitionHelper transHelper = GetComponentInChildren<UITransitionHelper>();
		transHelper.TransitionIn();

		GameCore.instance.viralShareTarget = null;


	}

}
