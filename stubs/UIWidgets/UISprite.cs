// Plain stand-in for the UI widget toolkit's sprite: holds the sprite name and tint it would draw.
using UnityEngine;

public class UISprite : MonoBehaviour
{
	public string spriteName = string.Empty;
	public Color color = Color.white;
}
