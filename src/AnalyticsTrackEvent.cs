/*
 * Sends one analytics event set up in the inspector, with its key/value pairs, through
 * AnalyticsManager, either on Start when isAuto is set or when TrackEvent is called.
 */
using UnityEngine;
using System.Collections.Generic;

public class AnalyticsTrackEvent : MonoBehaviour
{
	[System.Serializable]
	public struct AnalyticsEventParam
	{
		public string key;
		public string value;
	}

	public string eventName;
	public bool isTimed;

	public bool isAuto;

	public AnalyticsEventParam[] eventParams;

	void Start()
	{
		if (isAuto)
		{
			TrackEvent();
		}
	}

	public void TrackEvent(string inEventName = "")
	{
		// An empty argument falls back to eventName; if both are empty, nothing is sent.
		if (inEventName == string.Empty)
		{
			inEventName = eventName;
		}
		if ( inEventName != string.Empty )
		{
			Dictionary<string, string> inParams = null;
			// With no params, null is passed on; a repeated key makes Dictionary.Add throw.
			if (eventParams.Length > 0)
			{
				inParams = new Dictionary<string, string>();
				for (int i = 0; i < eventParams.Length; i++)
				{
					inParams.Add(eventParams[i].key, eventParams[i].value);
				}
			}
			AnalyticsManager.instance.TrackEvent(inEventName, isTimed, inParams);
		}
	}

}
