/*
 * After a start delay, casts a short ray down on every frame to test for ground on the chosen
 * layers. It fires OnEnter on each frame that the ray hits and OnExit on each frame that it
 * misses, not only when the state changes. Each call passes event data whose selected object is
 * this GameObject.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.EventSystems;

public class OnGroundedCallback : MonoBehaviour {
    public LayerMask layerMask;
    public EventTrigger.TriggerEvent OnEnter;
    public EventTrigger.TriggerEvent OnExit;
    public float distanceCheck = 0.05f;
    public float waitTime = 0.5f;

    void Start()
    {
        StartCoroutine(checkOnMesh());
    }

    IEnumerator checkOnMesh()
    {
        // Ground checks begin only after waitTime seconds.
        yield return new WaitForSeconds(waitTime);

        while (true)
        {
            Debug.DrawRay(transform.position, (Vector3.down * distanceCheck), Color.red, 0.5f);
            if (Physics.Raycast(transform.position, Vector3.down, distanceCheck, layerMask))
            {
                BaseEventData eventData = new BaseEventData(EventSystem.current);
                eventData.selectedObject = gameObject;
                OnEnter.Invoke(eventData);
            }
            else
            {
                BaseEventData eventData = new BaseEventData(EventSystem.current);
                eventData.selectedObject = gameObject;
                OnExit.Invoke(eventData);
            }
            
            // Waits one frame; the loop runs until the coroutine is stopped.
            yield return null;
        }
    }
}
