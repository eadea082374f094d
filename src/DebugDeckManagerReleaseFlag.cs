/*
 * Debug button and label that toggle DeckManager's debugBuild flag and show whether it is set to
 * debug or prod.
 */
using UnityEngine;
using UnityEngine.UI;

public class DebugDeckManagerReleaseFlag : MonoBehaviour 
{
	public Text text;

	void OnEnable()
	{
		UpdateText();
	}

	public void ChangeDeckManagerDebug()
	{
		DeckManager.instance.debugBuild = !DeckManager.instance.debugBuild;
		UpdateText();
	}

	public void UpdateText()
	{
		text.text = DeckManager.instance.debugBuild ? "Release Flag: debug" : "Release Flag: prod";
	}
}
