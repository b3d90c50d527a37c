// Plain stand-in for the UI widget toolkit's tween base: a factor running 0..1 (or back) over a duration as frames pass.
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public delegate void OnCompleted();

	/// <summary>
	/// Seconds a full play takes.
	/// </summary>
	public float duration = 1f;

	/// <summary>
	/// Called once when a play reaches its end.
	/// </summary>
	public OnCompleted onCompleted;

	[SerializeField]
	private float mFactor;
	[SerializeField]
	private float mDirection = 1f;

	/// <summary>
	/// Position of the tween, 0 at its start and 1 at its end.
	/// </summary>
	public float factor
	{
		get
		{
			return mFactor;
		}
	}

	/// <summary>
	/// How far the current play has gone: the factor forward, 1 - factor in reverse.
	/// </summary>
	public float completionValue
	{
		get
		{
			return mDirection < 0f ? 1f - mFactor : mFactor;
		}
	}

	/// <summary>
	/// An enabled tween plays in its direction; it disables itself at the end.
	/// </summary>
	void Update()
	{
		mFactor = duration > 0f ? mFactor + mDirection * Time.deltaTime / duration : (mDirection < 0f ? 0f : 1f);
		bool finished = mDirection < 0f ? mFactor <= 0f : mFactor >= 1f;
		mFactor = Mathf.Clamp01(mFactor);
		OnUpdate(mFactor);

		if (finished)
		{
			enabled = false;
			if (onCompleted != null)
				onCompleted();
		}
	}

	public void PlayForward()
	{
		mDirection = 1f;
		enabled = true;
	}

	public void PlayReverse()
	{
		mDirection = -1f;
		enabled = true;
	}

	/// <summary>
	/// Puts the tween back at the start of its current direction.
	/// </summary>
	public void ResetToBeginning()
	{
		mFactor = mDirection < 0f ? 1f : 0f;
		OnUpdate(mFactor);
	}

	/// <summary>
	/// Applies the tween at the given factor.
	/// </summary>
	protected abstract void OnUpdate(float factor);
}
