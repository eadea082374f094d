/*
 * Popup that shows the spotlight manager's current event message, refreshed on each Show.
 */
using UnityEngine;
using UnityEngine.UI;

public class WhatsHotPopup : UITransitionScreen
{
	public Text text;
	public override void Show()
	{
		base.Show();
		text.text = DeckSpotlightManager.instance.currentEventMessage;
	}
}
