// Plain stand-in for the tk2d sprite: holds the tint it would draw with.
using UnityEngine;

public class tk2dSprite : MonoBehaviour
{
	public Color color = Color.white;
}
