using UnityEngine;

/// <summary>
/// Raises sender from its Update. The engine runs Updates in the order the components were
/// created, so the scene creates this component before every other script; sender then runs
/// before the other scripts' Update each frame.
/// </summary>
public class EarlyUpdater : MonoBehaviour
{
	public delegate void VoidDelegate();
	public static event VoidDelegate sender;

	void Update()
	{
		if(sender != null)
			sender();
	}
}
