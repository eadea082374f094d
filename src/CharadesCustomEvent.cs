/*
 * Invokes a configurable event when an integer update from the base view passes the chosen
 * comparison against intValue, and also when the game ends. Listeners receive this object as the
 * selected object.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class CharadesCustomEvent : GameViewBase
{
    public enum TriggerType
    {
        GreaterThan,
        Equal,
        NotEqual,
        LessThan
    }

    public TriggerType triggerType;

    public EventTrigger.TriggerEvent onTrigger;

    public int intValue;

    public float floatValue;

    public bool boolValue;

    void Awake()
    {
        Init();
    }

    protected override void OnGameEnd()
    {
        base.OnGameEnd();
        DoTriggerEvent();
    }

    protected override void OnFloatChange(float value)
    {
        base.OnFloatChange(value);
    }

    protected override void OnIntChange(int value)
    {
        base.OnIntChange(value);
        // Each comparison reads as value against intValue. For example, GreaterThan with an
        // intValue of 3 fires for 4 but not for 3.
        if (
                (triggerType == TriggerType.GreaterThan && value > intValue)
                || 
                (triggerType == TriggerType.LessThan && value < intValue)
                ||
                (triggerType == TriggerType.Equal && intValue == value)
                ||
                (triggerType == TriggerType.NotEqual && intValue != value)
                )
        {
            DoTriggerEvent();
        }
    }

    private void DoTriggerEvent()
    {
        // The event data is built on the current EventSystem, with this GameObject set as the
        // selected object, for listeners that take BaseEventData.
        BaseEventData eventData = new BaseEventData(EventSystem.current);
        eventData.selectedObject = gameObject;
        onTrigger.Invoke(eventData);
    }
}
