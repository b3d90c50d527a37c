using UnityEngine;

namespace Runner.Lanes
{
	/// <summary>
	/// One tile of a ground pattern: the material its mesh is drawn with, the sprite whose uvs it uses
	/// (opaqueName in opaqueData, optionally mirrored), and an optional overlay sprite (overlayName in
	/// overlayData) for the second uv set.
	/// </summary>
	[System.Serializable]
	public class GroundTile
	{
		public Material material;
		public string opaqueName = string.Empty;
		public bool flipOpaque;
		public tk2dSpriteCollectionData opaqueData;
		public string overlayName = string.Empty;
		public tk2dSpriteCollectionData overlayData;

		/// <summary>
		/// Gives the tile's overlay sprite name and collection. Fails, with an empty name, when the tile
		/// has no overlay name or no overlay collection.
		/// </summary>
		public bool TryGetOverlay(out string name, out tk2dSpriteCollectionData data)
		{
			if (string.IsNullOrEmpty(overlayName) || overlayData == null)
			{
				name = string.Empty;
				data = null;
				return false;
			}
			name = overlayName;
			data = overlayData;
			return true;
		}
	}
}
