using UnityEngine;

/// <summary>
/// local instance. same as Time.deltaTime.
/// Use this if you want to scale it
/// </summary>
public class GameTime : Singleton<GameTime>
{
	protected bool _pause = false;
	protected float _delta;
	protected float _timeScale = 1.0f;
	
	/// <value>true if this instance is paused; otherwise, false.</value>
	public bool isPaused
	{
		get{ return _pause; }
	}
	
	public void Pause()
	{
		_pause = true;
	}
	
	public void Resume()
	{
		_pause = false;
	}

	private void OnApplicationPause(bool stopped)
	{
		// Going to the background is forwarded to the scene's pause button, if one exists, so play
		// halts through the same path as a tap. This runs on resume as well, because the flag is
		// not checked.
		Runner.PauseButton pauseButton = GameObject.FindObjectOfType<Runner.PauseButton>();
		if (pauseButton)
			pauseButton.Pause();
	}
	
	public float deltaTime
	{
		get{ return _delta; }
	}
	
	/// <summary>
	/// time scale.
	/// </summary>
	/// <value>The time scale.</value>
	public float timeScale
	{
		set{
            // Negative scales clamp to 0, which freezes scaled time rather than running it
            // backwards.
            _timeScale = Mathf.Clamp(value, 0f, float.MaxValue);
		}
		get{ return _timeScale; }
	}
	
	private void Update () 
	{
		// Delta is recomputed in every update phase so reads in any phase use the current
		// timeScale; with timeScale 0.5 and a 0.02 s frame, deltaTime is 0.01. Pausing does not
		// zero it.
		_delta = Time.deltaTime * _timeScale;
	}
	
	private void LateUpdate () 
	{
		_delta = Time.deltaTime * _timeScale;
	}
	
	private void FixedUpdate()
	{
		_delta = Time.deltaTime * _timeScale;
	}
}
