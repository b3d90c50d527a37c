using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class InterfaceLayer : MonoBehaviour {

    public delegate void VoidDelegate();
	public string layerName = string.Empty;
	public int layer;				// lower displays first
	
	
	/// <summary>
	/// Events that called when show/hide animation is complete
	/// </summary>
	public event VoidDelegate onShowComplete;
	public event VoidDelegate onHideComplete;
	
	bool _isDisplayed = false;
	
	private enum ETransitionState
    {
		notTransitioning,
		tranIn,
		tranOut
    }
	
	public bool isDisplayed { get { return _isDisplayed; } }
	
	ETransitionState tranState;
	
	void Awake()
    {
		// Layers that are already active in the scene count as displayed, so a later Show is
		// ignored and a Hide runs.
		if (gameObject.activeInHierarchy)
			_isDisplayed = true;
	}
	
	public void Show()
    {
		if (_isDisplayed)
			return;
		
        // The message goes out after activation, so receivers on a layer that was hidden get it.
		gameObject.SetActive(true);
        gameObject.SendMessage("OnLayerEnter", SendMessageOptions.DontRequireReceiver);
		StartCoroutine(Showing());
		
		_isDisplayed = true;
	}

	public struct ColliderTracker
	{
		public Collider c;
		/// <summary>
		/// Stores if the collider was enabled before we started to transition
		/// </summary>
		public bool wasEnabled;
		/// <summary>
		/// Initializes a new instance of the <see cref="InterfaceLayer+ColliderTracker"/> struct.
		/// </summary>
		/// <param name="col">Col.</param>
		/// <param name="enabled">If set to <c>true</c> enabled.</param>
		public ColliderTracker(Collider col, bool enabled)
		{
			c = col;
			wasEnabled = enabled;
		}

		/// <summary>
		/// Resets the enabled state of the collider to the cached state
		/// </summary>
		public void Reset()
		{
			if (c != null)
				c.enabled = wasEnabled;
		}
	}
	
	/// <summary>
	/// A non-null value means input is disabled; it holds each collider's prior enabled state so
	/// that re-enabling restores it rather than forcing it on.
	/// </summary>
	ColliderTracker[] colliderTrackers = null;
	
	public void DisableInput()
	{
		// A second call would cache the already-disabled states and lose the originals, so it is
		// skipped.
		if (colliderTrackers != null)
			return;

		Collider[] cols = gameObject.GetComponentsInChildren<Collider>(true);
		// With no colliders the tracker stays null, so the later "== null" checks call this again
		// with no effect.
		if (cols.Length == 0)
			return;

		colliderTrackers = new ColliderTracker[cols.Length];
		for (int i = 0; i < cols.Length; i++)
		{
			colliderTrackers[i] = new ColliderTracker(cols[i], cols[i].enabled);
			cols[i].enabled = false;
		}
	}
	
	public void EnableInput()
	{
		if (colliderTrackers != null)
		{
			foreach (ColliderTracker c in colliderTrackers)
				c.Reset();
		}
		
		colliderTrackers = null;
	}
	
	public class TransitionRoutine
    {
		public IEnumerator e;
		public uiElementTransition tran;
		public TransitionRoutine(IEnumerator ie, uiElementTransition uiTran)
        {
			e = ie;
			tran = uiTran;
		}
	};

	/// <summary>
	/// All child transitions are stepped by hand in one loop, so a layer's show lasts as long as
	/// its slowest element.
	/// </summary>
	IEnumerator Showing()
    {
		tranState = ETransitionState.tranIn;
		
		uiElementTransition[] elements = gameObject.GetComponentsInChildren<uiElementTransition>(true);
		List<TransitionRoutine> enums = new List<TransitionRoutine>();
		foreach (uiElementTransition t in elements)
			enums.Add(new TransitionRoutine(t.TransitionIn(), t));
		
		//start the first transition immediately
		for (int i = enums.Count-1; i >= 0; i--)
        {
			// Elements that are destroyed, inactive or have no enumerator are dropped, so they
			// never stall the loop.
			if (enums[i].tran == null || !enums[i].tran.gameObject.activeInHierarchy || enums[i].e == null)
				enums.RemoveAt(i);
			else if (!enums[i].e.MoveNext())
				enums.RemoveAt(i);
		}
		
		
		yield return null;
		
		int counter = 0;
		//finish out the transitions
		while (enums.Count > 0)
        {
			//we're trying to hide or show, abort this coroutine
			if (tranState != ETransitionState.tranIn)
            {
				EnableInput();
				yield break;
			}
			
			for (int i = enums.Count-1; i >= 0; i--)
            {
				if (enums[i].tran == null || !enums[i].tran.gameObject.activeInHierarchy || enums[i].e == null)
					enums.RemoveAt(i);
				else if (!enums[i].e.MoveNext())
					enums.RemoveAt(i);
			}
			yield return null;
			
			counter++;
			// Input is only disabled after one full step has run, not before the show begins.
			if (counter == 1)
            {
				//this seems pretty hacky, I think we accomplish what we're going for here, though
				if (colliderTrackers == null)
					DisableInput();
			}
		}
		
		// The extra frame lets the last tween values apply before input returns and listeners run.
		yield return null;
		
		EnableInput();
		
		tranState = ETransitionState.notTransitioning;
		//only invoke the delegate once our transitions are complete
		if (onShowComplete != null) 
			onShowComplete();
	}
	
	/// <summary>
	/// SendMessage fires on an active object; the object is deactivated only after the transitions
	/// finish.
	/// </summary>
	public void Hide()
    {
		if (!_isDisplayed)
			return;
		
		gameObject.SendMessage("OnLayerExit", SendMessageOptions.DontRequireReceiver);
		StartCoroutine(Hiding());
		
		_isDisplayed = false;
	}

	IEnumerator Hiding()
    {
		tranState = ETransitionState.tranOut;
		
		uiElementTransition[] elements = gameObject.GetComponentsInChildren<uiElementTransition>(true);
		//turn off the entire branch since our transitions shouldn't require inout, even if they are moving the ui element out of view
		DisableInput();
		yield return null;
		
		// Enumerators are created after a one-frame delay, so the first step of each
		// out-transition runs a frame late.
		List<TransitionRoutine> enums = new List<TransitionRoutine>();
		foreach (uiElementTransition t in elements)
			enums.Add(new TransitionRoutine(t.TransitionOut(), t));

		//go until no more enums left
		int counter = 0;
		while (enums.Count > 0)
        {
			if (tranState != ETransitionState.tranOut)
            {
				//we were interrupted while trying to hide, stop the routine
				EnableInput();
				yield break;
			}
			
			for (int i = enums.Count-1; i >= 0; i--)
            {
				if (enums[i].tran == null || !enums[i].tran.gameObject.activeInHierarchy || enums[i].e == null)
					enums.RemoveAt(i);
				else if (!enums[i].e.MoveNext())
					enums.RemoveAt(i);
			}
			yield return null;
			
			//another hacky thing to fix, basically due to timing we sometimes disable the transition objects before their transitions would finish
			//we should only be doing this after the transition has really started, so delay the DisableInput() call for this reason
			//kinda fucked up, realize I shouldn't disable inout on out, but to keep the callee of hide semi sane, keeping it the way it is
			counter++;
			// This is a second disable attempt in case EnableInput ran in between; it has no
			// effect if input is still off.
			if (counter == 2)
            {
				if (colliderTrackers == null)
					DisableInput();
			}
		}
		
		yield return null;
		
		EnableInput();
		
		// If Show ran during the final frames, the layer must stay active, so deactivation and the
		// callback are skipped.
		if (tranState != ETransitionState.tranOut)
        {
			yield break;
		}
		
		gameObject.SetActive(false);
		
		tranState = ETransitionState.notTransitioning;
		
		if (onHideComplete != null) 
			onHideComplete();
	}
}
