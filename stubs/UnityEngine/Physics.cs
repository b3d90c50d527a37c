// Plain stand-in for the Unity engine: box colliders, Physics.RaycastAll and trigger enter/exit from overlapping boxes.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Collider : Component
	{
		[SerializeField] bool m_Enabled = true;
		internal int id = ++nextId;
		static int nextId;

		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }

		/// <summary>The world box (min, max); rotation is ignored.</summary>
		internal virtual void GetBounds(out Vector3 min, out Vector3 max)
		{
			min = max = transform.position;
		}

		internal virtual bool isTriggerShape { get { return false; } }
	}

	public class BoxCollider : Collider
	{
		[SerializeField] Vector3 m_Center;
		[SerializeField] Vector3 m_Size = Vector3.one;
		[SerializeField] bool m_IsTrigger;

		public Vector3 center { get { return m_Center; } set { m_Center = value; } }
		public Vector3 size { get { return m_Size; } set { m_Size = value; } }
		public bool isTrigger { get { return m_IsTrigger; } set { m_IsTrigger = value; } }

		internal override bool isTriggerShape { get { return m_IsTrigger; } }

		internal override void GetBounds(out Vector3 min, out Vector3 max)
		{
			Transform t = transform;
			Vector3 s = t.lossyScale;
			Vector3 c = t.position + Vector3.Scale(m_Center, s);
			Vector3 e = Vector3.Scale(m_Size, s) * 0.5f;
			e = new Vector3(Math.Abs(e.x), Math.Abs(e.y), Math.Abs(e.z));
			min = c - e;
			max = c + e;
		}
	}

	public struct RaycastHit
	{
		public Collider collider { get; internal set; }
		public Vector3 point { get; internal set; }
		public float distance { get; internal set; }
	}

	public static class Physics
	{
		internal static readonly List<Collider> colliders = new List<Collider>();
		static Dictionary<long, Pair> touching = new Dictionary<long, Pair>();

		struct Pair
		{
			public Collider a, b;
		}

		struct Box
		{
			public Collider c;
			public Vector3 min, max;
		}

		/// <summary>Every enabled collider on an active scene object, on a layer in the mask, that the ray enters within maxDistance.</summary>
		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance, int layerMask)
		{
			List<RaycastHit> hits = new List<RaycastHit>();
			Vector3 o = ray.origin, d = ray.direction;
			foreach (Box box in LiveBoxes())
			{
				if ((layerMask & (1 << box.c.gameObject.layer)) == 0) continue;
				double tmin = double.NegativeInfinity, tmax = double.PositiveInfinity;
				if (!Slab(o.x, d.x, box.min.x, box.max.x, ref tmin, ref tmax)) continue;
				if (!Slab(o.y, d.y, box.min.y, box.max.y, ref tmin, ref tmax)) continue;
				if (!Slab(o.z, d.z, box.min.z, box.max.z, ref tmin, ref tmax)) continue;
				if (tmin < 0 || tmin > maxDistance || tmin > tmax) continue;
				hits.Add(new RaycastHit { collider = box.c, point = o + d * (float)tmin, distance = (float)tmin });
			}
			return hits.ToArray();
		}

		static bool Slab(float o, float d, float min, float max, ref double tmin, ref double tmax)
		{
			if (d == 0) return o >= min && o <= max;
			double t1 = (min - o) / (double)d, t2 = (max - o) / (double)d;
			if (t1 > t2) { double s = t1; t1 = t2; t2 = s; }
			if (t1 > tmin) tmin = t1;
			if (t2 < tmax) tmax = t2;
			return tmin <= tmax;
		}

		static List<Box> LiveBoxes()
		{
			List<Box> boxes = new List<Box>(colliders.Count);
			for (int i = 0; i < colliders.Count; i++)
			{
				Collider c = colliders[i];
				if (c.destroyed || !c.enabled || !c.gameObject.live) continue;
				Box b = new Box { c = c };
				c.GetBounds(out b.min, out b.max);
				boxes.Add(b);
			}
			return boxes;
		}

		/// <summary>Sends OnTriggerEnter/OnTriggerExit for pairs (one a trigger at least) whose boxes began or stopped overlapping.</summary>
		internal static void UpdateTriggers()
		{
			List<Box> live = LiveBoxes();
			int axis = SweepAxis(live);
			Box[] boxes = live.ToArray();
			float[] starts = new float[boxes.Length];
			for (int i = 0; i < boxes.Length; i++) starts[i] = Get(boxes[i].min, axis);
			Array.Sort(starts, boxes);
			Dictionary<long, Pair> now = new Dictionary<long, Pair>();
			List<Pair> entered = new List<Pair>();
			for (int i = 0; i < boxes.Length; i++)
			{
				Box a = boxes[i];
				float end = Get(a.max, axis);
				for (int j = i + 1; j < boxes.Length && starts[j] <= end; j++)
				{
					Box b = boxes[j];
					if (!a.c.isTriggerShape && !b.c.isTriggerShape) continue;
					if (b.min.x > a.max.x || a.min.x > b.max.x || b.min.y > a.max.y || a.min.y > b.max.y || b.min.z > a.max.z || a.min.z > b.max.z) continue;
					if (a.c.gameObject == b.c.gameObject) continue;
					Pair p = a.c.id < b.c.id ? new Pair { a = a.c, b = b.c } : new Pair { a = b.c, b = a.c };
					long key = ((long)p.a.id << 32) | (uint)p.b.id;
					now[key] = p;
					if (!touching.ContainsKey(key)) entered.Add(p);
				}
			}
			Dictionary<long, Pair> before = touching;
			touching = now;
			foreach (KeyValuePair<long, Pair> kv in before)
			{
				if (now.ContainsKey(kv.Key)) continue;
				EngineHost.SendToAll(kv.Value.a.gameObject, m => m.OnTriggerExit, kv.Value.b);
				EngineHost.SendToAll(kv.Value.b.gameObject, m => m.OnTriggerExit, kv.Value.a);
			}
			foreach (Pair p in entered)
			{
				EngineHost.SendToAll(p.a.gameObject, m => m.OnTriggerEnter, p.b);
				EngineHost.SendToAll(p.b.gameObject, m => m.OnTriggerEnter, p.a);
			}
		}

		static float Get(Vector3 v, int axis) { return axis == 0 ? v.x : axis == 1 ? v.y : v.z; }

		/// <summary>The axis along which the boxes spread the most (the sweep's axis).</summary>
		static int SweepAxis(List<Box> boxes)
		{
			if (boxes.Count == 0) return 0;
			Vector3 lo = boxes[0].min, hi = boxes[0].max;
			foreach (Box b in boxes)
			{
				lo = new Vector3(Math.Min(lo.x, b.min.x), Math.Min(lo.y, b.min.y), Math.Min(lo.z, b.min.z));
				hi = new Vector3(Math.Max(hi.x, b.max.x), Math.Max(hi.y, b.max.y), Math.Max(hi.z, b.max.z));
			}
			Vector3 span = hi - lo;
			return span.x >= span.y && span.x >= span.z ? 0 : span.y >= span.z ? 1 : 2;
		}

		internal static void Reset()
		{
			colliders.Clear();
			touching = new Dictionary<long, Pair>();
		}
	}
}
