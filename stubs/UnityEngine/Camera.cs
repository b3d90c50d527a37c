// Plain stand-in for the Unity engine: Camera, screen/world conversion from its transform (no rendering).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		internal static readonly List<Camera> cameras = new List<Camera>();

		[SerializeField] bool m_Orthographic;
		[SerializeField] float m_OrthographicSize = 5;
		[SerializeField] float m_FieldOfView = 60;
		[SerializeField] float m_NearClipPlane = 0.3f;
		[SerializeField] Rect m_Rect = new Rect(0, 0, 1, 1);

		/// <summary>The enabled camera on an active scene object tagged "MainCamera".</summary>
		public static Camera main
		{
			get
			{
				foreach (Camera c in cameras)
					if (!c.destroyed && c.enabled && c.gameObject.tag == "MainCamera" && c.gameObject.live) return c;
				return null;
			}
		}

		public bool orthographic { get { return m_Orthographic; } set { m_Orthographic = value; } }
		public float orthographicSize { get { return m_OrthographicSize; } set { m_OrthographicSize = value; } }
		public float fieldOfView { get { return m_FieldOfView; } set { m_FieldOfView = value; } }
		public float nearClipPlane { get { return m_NearClipPlane; } set { m_NearClipPlane = value; } }

		/// <summary>The viewport, normalized to the screen (0..1).</summary>
		public Rect rect { get { return m_Rect; } set { m_Rect = value; } }

		float aspect { get { return m_Rect.width * Screen.width / (m_Rect.height * Screen.height); } }
		float tanHalf { get { return (float)Math.Tan(m_FieldOfView * Math.PI / 360.0); } }

		/// <summary>A ray from the near plane through a screen pixel (from the bottom-left), along the camera's view.</summary>
		public Ray ScreenPointToRay(Vector3 position)
		{
			float vx = ((position.x - m_Rect.x * Screen.width) / (m_Rect.width * Screen.width)) * 2 - 1;
			float vy = ((position.y - m_Rect.y * Screen.height) / (m_Rect.height * Screen.height)) * 2 - 1;
			Transform t = transform;
			Quaternion r = t.rotation;
			if (m_Orthographic)
			{
				Vector3 local = new Vector3(vx * m_OrthographicSize * aspect, vy * m_OrthographicSize, m_NearClipPlane);
				return new Ray(t.position + r * local, r * Vector3.forward);
			}
			Vector3 dir = new Vector3(vx * tanHalf * aspect, vy * tanHalf, 1);
			return new Ray(t.position + r * (dir * m_NearClipPlane), r * dir);
		}

		/// <summary>Screen pixels from the bottom-left; z is the distance along the camera's view.</summary>
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Transform t = transform;
			Vector3 local = Quaternion.Inverse(t.rotation) * (position - t.position);
			float vx, vy;
			if (m_Orthographic)
			{
				vx = local.x / (m_OrthographicSize * aspect);
				vy = local.y / m_OrthographicSize;
			}
			else
			{
				vx = local.x / (local.z * tanHalf * aspect);
				vy = local.y / (local.z * tanHalf);
			}
			return new Vector3(
				(m_Rect.x + (vx + 1) * 0.5f * m_Rect.width) * Screen.width,
				(m_Rect.y + (vy + 1) * 0.5f * m_Rect.height) * Screen.height,
				local.z);
		}
	}
}
