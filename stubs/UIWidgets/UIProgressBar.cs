// Plain stand-in for the UI widget toolkit's progress bar: a value 0..1 whose change callbacks see it as `current`.
using System.Collections.Generic;
using UnityEngine;

public class UIProgressBar : MonoBehaviour
{
	/// <summary>
	/// The bar whose change callbacks are running; null otherwise.
	/// </summary>
	public static UIProgressBar current;

	/// <summary>
	/// Called, in order, whenever the value is set.
	/// </summary>
	public List<EventDelegate> onChange = new List<EventDelegate>();

	[SerializeField]
	private float mValue = 1f;

	/// <summary>
	/// Clamped to 0..1; setting it runs the change callbacks.
	/// </summary>
	public float value
	{
		get
		{
			return mValue;
		}
		set
		{
			mValue = Mathf.Clamp01(value);

			UIProgressBar previous = current;
			current = this;
			try
			{
				for (int i = 0; i < onChange.Count; i++)
					onChange[i].Execute();
			}
			finally
			{
				current = previous;
			}
		}
	}
}
