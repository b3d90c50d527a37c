/*
 * Turns one MeshData into a mesh on this object, adding the filter, renderer and mesh on first
 * use. The material is set only at that first use, and every call replaces all mesh data.
 */
using UnityEngine;
using Runner.Lanes;

namespace Runner 
{
	public class MeshFromData : MonoBehaviour 
	{
		private MeshFilter meshFilter;
		private Mesh mesh;
		private MeshRenderer meshRenderer;

		public void Generate(MeshData data)
		{
			if (meshFilter == null)
				meshFilter = this.gameObject.AddComponent<MeshFilter>();
			if (mesh == null) 
			{
				mesh = new Mesh();
				mesh.MarkDynamic();
				meshFilter.mesh = mesh;
			}
			
			if (meshRenderer == null)
			{
				meshRenderer = this.gameObject.AddComponent<MeshRenderer>();
				meshRenderer.material = data.forMaterial;
			}

			mesh.Clear();
			mesh.vertices = data.vertices.ToArray();
			mesh.normals = data.normals.ToArray();
			mesh.uv = data.uvs.ToArray();
			mesh.triangles = data.tris.ToArray();
		}
	}
}
