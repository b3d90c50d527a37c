using UnityEngine;
using System.Collections;

/// <summary>
/// Provides support for NGUI Tween animations to rotate in and out depending on the
/// 
/// it can be modified for other ui elements
/// </summary>
public class uiTweenTransition : uiElementTransition
{
	public UITweener target;
	public UITweener overrideOutTarget;
	public bool playOutOverrideInReverse = false;
	
	bool inited = false;
	
	//not hooked into ngui, but should support anything uiTweenTransition derives from.
	void Reset()
    {
		if (target == null)
			target = GetComponent<UITweener>();
	}
	
	public override IEnumerator TransitionIn()
    {
		if (target == null)
			yield break;
		
		bool done = false;
		
		target.enabled = true;
		
		// With a separate out tween, the in tween must restart from its start each time; otherwise
		// it only resets on first use and then plays forward from wherever the reverse left it.
		if (overrideOutTarget != null || !inited)
        {
			target.ResetToBeginning();
			inited = true;
		}
		
		target.PlayForward();
		// The handler is set after PlayForward, so a tween that completes within that call never
		// sets done; the 0.95 and 3 s exits cover this.
		target.onCompleted = delegate { done = true; };
		
		float time = Time.time;
		int counter = 0;
		while (!done)
        {
			counter++;
			// After about ten frames, an inactive object ends the wait, since its tween stops
			// updating and would otherwise hold the layer until the 3 s timeout.
			if (counter >= 10 && !gameObject.activeInHierarchy)
				break;
			
			//almost done, lets just stop fighting with coroutines
			if (target.completionValue > 0.95f)
				break;
			
			// This is a hard cap on real time: a show or hide never waits more than about 3 s on
			// one tween.
			if (Time.time - time > 3.0f)
				break;
			
			yield return null;
		}
		
		// The short pause lets the tween reach its end before the handler is cleared.
		yield return new WaitForSeconds(0.05f);
		target.onCompleted = null;
	}
	
	public override IEnumerator TransitionOut()
    {
		// The out tween is chosen first; this exits only when the chosen tween is missing.
		if ((overrideOutTarget == null ? target : overrideOutTarget) == null)
			yield break;
		
		bool done = false;
		
		if (overrideOutTarget != null)
        {
			overrideOutTarget.enabled = true;
			
			//this is our lazy workaround for turning off the animation with a spring in the calee gameobject
			//all the ui scale objects are scaled up, but for some reason if you turn off the spring they freeze
			//so we just scale down to 0 basically (the scale animation is fired off by our UIManager's spring)
			if (playOutOverrideInReverse)
				overrideOutTarget.PlayReverse();
			else
            {
				overrideOutTarget.ResetToBeginning();
				overrideOutTarget.PlayForward();
			}

			overrideOutTarget.onCompleted = delegate { done = true; };
			
			int counter = 0;
			float time = Time.time;
			while (!done)
            {
				counter++;
				if (counter >= 10 && !gameObject.activeInHierarchy)
					break;
				
				//almost done, lets just stop fighting with coroutines, will have some popping occur on caller's side though
				if (overrideOutTarget.completionValue > 0.95f)
					break;
				
				if (Time.time - time > 3.0f)
					break;
				
				yield return null;
			}
			
			yield return new WaitForSeconds(0.05f);
			overrideOutTarget.onCompleted = null;
		}
        else
        {
			target.enabled = true;
			target.PlayReverse();
			
			target.onCompleted = delegate { done = true; };
			
			int counter = 0;
			float time = Time.time;
			while (!done)
            {
				counter++;
				if (counter >= 10 && !gameObject.activeInHierarchy)
					break;
				
				if (target.completionValue > 0.95f)
					break;
				
				if (Time.time - time > 3.0f)
					break;
				
				yield return null;
			}
			yield return new WaitForSeconds(0.05f);
			target.onCompleted = null;
		}
	}
}
