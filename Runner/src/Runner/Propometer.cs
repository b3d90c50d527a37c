using UnityEngine;

namespace Runner
{
	/// <summary>
	/// The prop meter: props fill it toward GameplayController.propValueToCompletion, and a full
	/// meter tells GameplayController once that the level is complete.
	/// </summary>
	public class Propometer : MonoBehaviour
	{
		public static Propometer Instance;

		/// <summary>
		/// A debug switch: props are not counted while it is on.
		/// </summary>
		public static bool disableProps = false;

		/// <summary>
		/// Optional; shows the meter.
		/// </summary>
		public UISlider slider;

		/// <summary>
		/// The meter's fill, 0..1.
		/// </summary>
		public float currentPercent = 0f;

		float propValue = 0f;
		bool completed = false;

		void OnEnable()
		{
			Instance = this;
		}

		void OnDisable()
		{
			if(Instance == this)
				Instance = null;
		}

		public void AddPropValue(float value)
		{
			if(disableProps)
				return;

			propValue += value;
			SetPercent(Mathf.Clamp01(propValue / GameplayController.Instance.propValueToCompletion));

			if(currentPercent >= 1f && !completed)
			{
				completed = true;
				GameplayController.Instance.LevelComplete();
			}
		}

		/// <summary>
		/// Empties the meter for a new level or a retry.
		/// </summary>
		public void ResetMeter()
		{
			propValue = 0f;
			completed = false;
			SetPercent(0f);
		}

		void SetPercent(float percent)
		{
			currentPercent = percent;
			if(slider != null)
				slider.value = percent;
		}
	}
}
