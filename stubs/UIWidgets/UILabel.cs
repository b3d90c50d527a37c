// Plain stand-in for the UI widget toolkit's text label: holds the text and colour it would draw.
using UnityEngine;

public class UILabel : MonoBehaviour
{
	public string text = string.Empty;
	public Color color = Color.white;
}
