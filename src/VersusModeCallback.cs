/*
 * Raises one of two inspector events when triggered, picking the versus or quickplay callback by
 * GameCore's versus flag at call time.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class VersusModeCallback : MonoBehaviour
{

	public EventTrigger.TriggerEvent versusCallback;
	public EventTrigger.TriggerEvent quickplayCallback;

	public void TriggerEvent()
	{
		BaseEventData eventData = new BaseEventData(EventSystem.current);
		eventData.selectedObject = gameObject;
		if(GameCore.instance.isVersusMode)
		{
			versusCallback.Invoke(eventData);
		}
		else
		{
			quickplayCallback.Invoke(eventData);
		}
	}
}
