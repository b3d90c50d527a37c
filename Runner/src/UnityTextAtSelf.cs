using UnityEngine;

/// <summary>
/// A debug label drawn at this object's place on the screen while enabled: the text, then the lane,
/// the tile and the extra note.
/// </summary>
public class UnityTextAtSelf : MonoBehaviour
{
	public string text = string.Empty;
	public int laneNum;
	public int tilenum;
	public string extra = string.Empty;

	void OnGUI()
	{
		Vector3 point = Camera.main.WorldToScreenPoint(transform.position);
		// Screen points count up from the bottom, GUI rects down from the top.
		GUI.Label(new Rect(point.x, Screen.height - point.y, 200f, 40f), text + " lane:" + laneNum + " tile:" + tilenum + " " + extra);
	}
}
