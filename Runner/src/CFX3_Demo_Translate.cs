/*
 * Gives the object one random orientation at start, then moves it along its local axis at speed
 * units per second.
 */
using UnityEngine;

public class CFX3_Demo_Translate : MonoBehaviour
{
	[SerializeField] public bool gravity = false;
	[SerializeField] public float speed = 30f;
	[SerializeField] public Vector3 rotation = Vector3.forward;
	[SerializeField] public Vector3 axis = Vector3.forward;
	
	Vector3 dir;
	
	void	Start ()
	{
		dir = new Vector3(Random.Range(0f, 360f), Random.Range(0f, 360f), Random.Range(0f, 360f));
		// Scale multiplies per component, so the default rotation (0,0,1) zeroes pitch and yaw and
		// leaves a random roll between 0 and 360 degrees.
		dir.Scale(rotation);
		transform.localEulerAngles = dir;
	}

	void	Update ()
	{
			transform.Translate(axis * speed * Time.deltaTime, Space.Self);
	}
}
