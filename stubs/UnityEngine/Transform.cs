// Plain stand-in for the Unity engine: Transform, position/rotation/scale in a parent-child hierarchy.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component
	{
		internal Vector3 m_LocalPosition;
		internal Quaternion m_LocalRotation = Quaternion.identity;
		internal Vector3 m_LocalScale = Vector3.one;
		internal Transform m_Parent;
		internal readonly List<Transform> children = new List<Transform>();

		public Vector3 localPosition { get { return m_LocalPosition; } set { m_LocalPosition = value; } }
		public Quaternion localRotation { get { return m_LocalRotation; } set { m_LocalRotation = value; } }
		public Vector3 localScale { get { return m_LocalScale; } set { m_LocalScale = value; } }

		public Vector3 localEulerAngles
		{
			get { return m_LocalRotation.eulerAngles; }
			set { m_LocalRotation = Quaternion.Euler(value); }
		}

		public Vector3 position
		{
			get { return (object)m_Parent == null ? m_LocalPosition : m_Parent.TransformPoint(m_LocalPosition); }
			set { m_LocalPosition = (object)m_Parent == null ? value : m_Parent.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return (object)m_Parent == null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation; }
			set { m_LocalRotation = (object)m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value; }
		}

		/// <summary>The world scale, rotation ignored.</summary>
		public Vector3 lossyScale
		{
			get
			{
				Vector3 s = m_LocalScale;
				for (Transform t = m_Parent; (object)t != null; t = t.m_Parent)
				{
					s.x *= t.m_LocalScale.x;
					s.y *= t.m_LocalScale.y;
					s.z *= t.m_LocalScale.z;
				}
				return s;
			}
		}

		public Vector3 up
		{
			get { return rotation * Vector3.up; }
			set { rotation = Quaternion.FromToRotation(Vector3.up, value); }
		}

		/// <summary>Setting the parent keeps the world position, rotation and (roughly) scale.</summary>
		public Transform parent
		{
			get { return m_Parent; }
			set
			{
				if (ReferenceEquals(value, m_Parent)) return;
				Vector3 p = position;
				Quaternion r = rotation;
				Vector3 s = lossyScale;
				SetParentRaw(value);
				position = p;
				rotation = r;
				Vector3 ps = (object)m_Parent == null ? Vector3.one : m_Parent.lossyScale;
				m_LocalScale = new Vector3(Div(s.x, ps.x), Div(s.y, ps.y), Div(s.z, ps.z));
				EngineHost.Refresh(this);
			}
		}

		static float Div(float a, float b) { return b == 0 ? a : a / b; }

		internal void SetParentRaw(Transform value)
		{
			if ((object)m_Parent != null) m_Parent.children.Remove(this);
			m_Parent = value;
			if ((object)value != null) value.children.Add(this);
		}

		public int childCount { get { return children.Count; } }

		public Transform GetChild(int index) { return children[index]; }

		public void Translate(Vector3 translation, Space relativeTo = Space.Self)
		{
			position += relativeTo == Space.Self ? rotation * translation : translation;
		}

		public void RotateAround(Vector3 point, Vector3 axis, float angle)
		{
			Quaternion q = Quaternion.AngleAxis(angle, axis);
			position = point + q * (position - point);
			rotation = q * rotation;
		}

		internal Vector3 TransformPoint(Vector3 p)
		{
			for (Transform t = this; (object)t != null; t = t.m_Parent)
			{
				Vector3 s = t.m_LocalScale;
				Quaternion r = t.m_LocalRotation;
				if (s.x != 1 || s.y != 1 || s.z != 1)
				{
					p.x *= s.x;
					p.y *= s.y;
					p.z *= s.z;
				}
				if (r.x != 0 || r.y != 0 || r.z != 0) p = r * p;
				p.x += t.m_LocalPosition.x;
				p.y += t.m_LocalPosition.y;
				p.z += t.m_LocalPosition.z;
			}
			return p;
		}

		internal Vector3 InverseTransformPoint(Vector3 p)
		{
			if ((object)m_Parent != null) p = m_Parent.InverseTransformPoint(p);
			p.x -= m_LocalPosition.x;
			p.y -= m_LocalPosition.y;
			p.z -= m_LocalPosition.z;
			Quaternion r = m_LocalRotation;
			if (r.x != 0 || r.y != 0 || r.z != 0) p = Quaternion.Inverse(r) * p;
			Vector3 s = m_LocalScale;
			if (s.x != 1 || s.y != 1 || s.z != 1) p = new Vector3(Div(p.x, s.x), Div(p.y, s.y), Div(p.z, s.z));
			return p;
		}
	}
}

namespace UnityEngine
{
	public enum Space
	{
		World = 0,
		Self = 1
	}
}
