/*
 * Screen that drives its child UITransitionHelper animations in or out and raises begin and finish
 * events around each pass. A transition starts every helper, stores them, and launches a coroutine
 * that polls until all are done, then fires the finish event and returns to Idle. TransitionOut is
 * ignored unless the screen is Idle, but TransitionIn always starts.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class UITransitionScreen : UIScreenManager.UIScreen {

	public EventTrigger.TriggerEvent OnTransInBegin;
	public EventTrigger.TriggerEvent OnTransInFinish;
	public EventTrigger.TriggerEvent OnTransOutBegin;
	public EventTrigger.TriggerEvent OnTransOutFinish;

	public bool transitionOnShow;

	/// <summary>
	/// Helpers of the latest transition. The polling coroutine reads this field on each pass, so a
	/// later transition replaces the list an earlier check watches.
	/// </summary>
	private UITransitionHelper[] m_anims;

	void OnDestroy() {
		m_anims = null;

		OnTransInBegin.RemoveAllListeners();
		OnTransInFinish.RemoveAllListeners();
		OnTransOutBegin.RemoveAllListeners();
		OnTransOutFinish.RemoveAllListeners();
	}

	public override void Show() {
		base.Show();
		if(transitionOnShow) {
			TransitionIn();
		}
	}

	public void TransitionIn() {
		UITransitionHelper[] anims = GetComponentsInChildren<UITransitionHelper>();
		for(int i=0;i<anims.Length;++i) {
			anims[i].TransitionIn();
		}
		

		m_transitionState = TransitionState.TransitionIn;

		m_anims = anims;
		StartCoroutine(CheckForAnimFinished(TransitionState.TransitionIn));

		BaseEventData eventData = new BaseEventData(EventSystem.current);
		eventData.selectedObject = gameObject;
		OnTransInBegin.Invoke(eventData);

	}

	public void TransitionOut() {
		if(m_transitionState == TransitionState.Idle) {
			UITransitionHelper[] anims = GetComponentsInChildren<UITransitionHelper>();
			for(int i=0;i<anims.Length;++i) {
				anims[i].TransitionOut();
			}
			

			m_transitionState = TransitionState.TransitionOut;

			m_anims = anims;
			StartCoroutine(CheckForAnimFinished(TransitionState.TransitionOut));

			BaseEventData eventData = new BaseEventData(EventSystem.current);
			eventData.selectedObject = gameObject;
			OnTransOutBegin.Invoke(eventData);
		}
	}

	IEnumerator CheckForAnimFinished(TransitionState state)
	{
		// Starts true so the loop body runs at least once; even when every helper is already
		// finished, the finish event waits a frame.
		bool stillAnim = true;
		while(stillAnim)
		{
			stillAnim = false;
			for(int i=0; i<m_anims.Length; ++i)
			{
				// Inactive helpers count as finished, so a disabled child cannot block the finish
				// event.
				if(!m_anims[i].transitionOver && m_anims[i].gameObject.activeInHierarchy)
				{
					stillAnim = true;
					break;
				}
			}
			yield return null;
			yield return new WaitForEndOfFrame();
		}


		BaseEventData eventData = new BaseEventData(EventSystem.current);
		eventData.selectedObject = gameObject;

		switch(state)
		{
			case TransitionState.TransitionIn:
				OnTransInFinish.Invoke(eventData);
				break;

			case TransitionState.TransitionOut:
				OnTransOutFinish.Invoke(eventData);
				break;
		}

		m_transitionState = TransitionState.Idle;
	}

	/// <summary>
	/// Calls UIScreen's OnBack directly, skipping any OnBack override in a subclass.
	/// </summary>
	public virtual void ScreenBack() {
		base.OnBack();
	}
}
