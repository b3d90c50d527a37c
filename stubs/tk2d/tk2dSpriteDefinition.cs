// Plain stand-in for the tk2d sprite definition: a sprite's name and the UVs of its quad in the atlas.
using UnityEngine;

[System.Serializable]
public class tk2dSpriteDefinition
{
	public string name;
	/// <summary>
	/// The four corners of the quad.
	/// </summary>
	public Vector2[] uvs;
}
