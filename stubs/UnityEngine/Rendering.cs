// Plain stand-in for the Unity engine: meshes, materials, textures and renderers as data (nothing is drawn).
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Mesh : Object
	{
		public Vector3[] vertices { get; set; } = new Vector3[0];
		public Vector3[] normals { get; set; } = new Vector3[0];
		public Vector2[] uv { get; set; } = new Vector2[0];
		public Vector2[] uv2 { get; set; } = new Vector2[0];
		public int[] triangles { get; set; } = new int[0];

		public void Clear()
		{
			vertices = new Vector3[0];
			normals = new Vector3[0];
			uv = new Vector2[0];
			uv2 = new Vector2[0];
			triangles = new int[0];
		}

		public void MarkDynamic() { }
	}

	public sealed class Material : Object
	{
		public Material(string name) { this.name = name; }

		public Color color { get; set; } = Color.white;
	}

	public class Texture : Object
	{
		public virtual int width { get { return 0; } }
		public virtual int height { get { return 0; } }
	}

	/// <summary>A texture holding real pixels.</summary>
	public sealed class Texture2D : Texture
	{
		readonly int w, h;
		Color32[] pixels;

		public Texture2D(int width, int height)
		{
			w = width;
			h = height;
			pixels = new Color32[width * height];
		}

		public override int width { get { return w; } }
		public override int height { get { return h; } }

		/// <summary>Coordinates outside the texture wrap around (the engine's repeat mode).</summary>
		public Color GetPixel(int x, int y) { return pixels[Index(x, y)]; }

		public void SetPixel(int x, int y, Color color) { pixels[Index(x, y)] = color; }

		public Color32[] GetPixels32() { return (Color32[])pixels.Clone(); }

		public void SetPixels32(Color32[] colors) { pixels = (Color32[])colors.Clone(); }

		int Index(int x, int y)
		{
			x = ((x % w) + w) % w;
			y = ((y % h) + h) % h;
			return y * w + x;
		}
	}

	public class Renderer : Component
	{
		[SerializeField] bool m_Enabled = true;
		[SerializeField] Material m_Material;

		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
		public Material material { get { return m_Material; } set { m_Material = value; } }
	}

	public class MeshRenderer : Renderer { }

	public sealed class MeshFilter : Component
	{
		[SerializeField] Mesh m_Mesh;

		public Mesh mesh { get { return m_Mesh; } set { m_Mesh = value; } }
	}

	/// <summary>Play/stop state only (there is no particle renderer).</summary>
	public sealed class ParticleSystem : Component
	{
		bool playing;
		[SerializeField] bool m_EnableEmission = true;

		public bool isPlaying { get { return playing; } }
		public bool enableEmission { get { return m_EnableEmission; } set { m_EnableEmission = value; } }

		public void Play(bool withChildren = true)
		{
			foreach (ParticleSystem p in Systems(withChildren)) p.playing = true;
		}

		public void Stop(bool withChildren = true)
		{
			foreach (ParticleSystem p in Systems(withChildren)) p.playing = false;
		}

		IEnumerable<ParticleSystem> Systems(bool withChildren)
		{
			return withChildren ? gameObject.GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
		}
	}

	public static class Resources
	{
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }
	}

	public class AsyncOperation
	{
		public bool isDone { get { return true; } }
	}
}
