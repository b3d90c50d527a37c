using UnityEngine;

namespace Runner
{
	/// <summary>
	/// A click pauses the game, or resumes it when paused. GameTime also calls Pause when the app
	/// goes to the background and again when it comes back, so Pause does nothing when already
	/// paused. The saved state is static, so any pause button can resume what another paused.
	/// </summary>
	public class PauseButton : MonoBehaviour
	{
		public static bool isPaused = false;

		static float pausedTimeScale = 1f;
		static float pausedLevelTimeSpeed = 0f;

		void OnClick()
		{
			if(isPaused)
				Resume();
			else
				Pause();
		}

		/// <summary>
		/// Freezes game time, the character's animation and the level timer, and shows the
		/// "PauseMenu" layer.
		/// </summary>
		public void Pause()
		{
			if(isPaused)
				return;
			isPaused = true;

			pausedTimeScale = GameTime.Instance.timeScale;
			GameTime.Instance.timeScale = 0f;
			CharacterManager.Instance.Pause();
			pausedLevelTimeSpeed = LevelManager.Instance.levelTimeSpeed;
			LevelManager.Instance.PauseTime();
			UIManager.Instance.Display("PauseMenu");
		}

		/// <summary>
		/// Undoes Pause: restores the time scale, the animation and the level timer as they were,
		/// and hides the "PauseMenu" layer.
		/// </summary>
		public void Resume()
		{
			if(!isPaused)
				return;
			isPaused = false;

			GameTime.Instance.timeScale = pausedTimeScale;
			CharacterManager.Instance.Resume();
			LevelManager.Instance.levelTimeSpeed = pausedLevelTimeSpeed;
			UIManager.Instance.Hide("PauseMenu");
		}
	}
}
