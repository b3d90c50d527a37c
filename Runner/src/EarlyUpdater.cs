using UnityEngine;

/// <summary>
/// Raises onEarlyUpdate from its Update. The engine runs Updates in the order the components were
/// created, so the scene creates this component before every other script; onEarlyUpdate then runs
/// before the other scripts' Update each frame.
/// </summary>
public class EarlyUpdater : MonoBehaviour
{
	public delegate void VoidDelegate();
	public static event VoidDelegate onEarlyUpdate;

	void Update()
	{
		if(onEarlyUpdate != null)
			onEarlyUpdate();
	}
}
