/*
 * Sends a DeckRating event keyed by GameCore's previous category asset, with the value "true" or
 * "false".
 */
using UnityEngine;
using System.Collections.Generic;


public class AnalyticsTrackScreen : MonoBehaviour
{
	public string screenName;
	public bool endOnDisable;

	bool hasVotedThisPlaythough = false;

    public void RateDeck(bool vote)
    {
		// Only the first vote from each component instance is sent.
		if (!hasVotedThisPlaythough)
		{
			Dictionary<string, string> p = new Dictionary<string, string>();
			p.Add(GameCore.instance.previousCategoryAsset, vote ? "true" : "false");
			AnalyticsManager.instance.TrackEvent("DeckRating", false, p);
			hasVotedThisPlaythough = true;
		}
    }
}
