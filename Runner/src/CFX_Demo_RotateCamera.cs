using UnityEngine;

//For demo
public class CFX_Demo_RotateCamera : MonoBehaviour
{
	public Transform rotationCenter;
	public float speed = 30f;
	
	/// <summary>
	/// Static, so it pauses or resumes every demo camera at once.
	/// </summary>
	public static bool rotating = true;

	// Update is called once per frame
	void Update ()
	{
		if (rotating)
			transform.RotateAround(this.rotationCenter.position, Vector3.up, this.speed * Time.deltaTime);
	}
}
