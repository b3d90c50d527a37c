// Plain stand-in for the Unity engine: the player loop, run one frame at a time by the host (not a Unity type).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>What a GUI.Box or GUI.Label call drew.</summary>
	public sealed class GUIRecord
	{
		public string kind;
		public Rect rect;
		public string text;
	}

	/// <summary>The host's handle on the engine: frames, prefabs, input, app pause, GUI records and the log.</summary>
	public static class EngineHost
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Component> components = new List<Component>();
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static readonly List<Component> tickers = new List<Component>();
		internal static readonly List<Object> destroyQueue = new List<Object>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<Invocation> invokes = new List<Invocation>();
		static readonly List<GUIRecord> gui = new List<GUIRecord>();
		static bool anyDestroyed;
		static readonly object logLock = new object();

		internal sealed class Invocation
		{
			internal MonoBehaviour owner;
			internal string methodName;
			internal double due;
			internal int frame;
		}

		public static List<GUIRecord> guiDrawn { get { return gui; } }

		public static event Action<LogType, string> logged;

		/// <summary>Runs one frame: Starts, FixedUpdate, triggers, Update, coroutines, Invokes, animation, LateUpdate, OnGUI, destroys.</summary>
		public static void Step(float deltaTime)
		{
			Time.Advance(deltaTime);
			RunStarts();
			// FixedUpdate runs exactly once per step whatever deltaTime is, whereas Unity runs it
			// on a fixed timestep, zero or several times in a frame.
			ForEach(m => m.FixedUpdate, false);
			Physics.UpdateTriggers();
			ForEach(m => m.Update, true);
			ResumeCoroutines();
			RunInvokes();
			for (int i = 0, n = tickers.Count; i < n; i++)
				if (!tickers[i].destroyed) ((ITicking)tickers[i]).Tick(deltaTime);
			ForEach(m => m.LateUpdate, false);
			gui.Clear();
			// OnGUI runs once per step here, while Unity calls it once for each GUI event, which
			// can be several times in a frame.
			ForEach(m => m.OnGUI, false);
			ProcessDestroys();
			Input.EndFrame();
		}

		/// <summary>Forgets every object and resets time, input, GUI records, screen, prefs and paths.</summary>
		public static void Reset()
		{
			// The old scene is unloaded first (OnDisable, OnDestroy), so nothing keeps handing out its objects.
			destroyQueue.Clear();
			UnloadScene(true);
			objects.Clear();
			components.Clear();
			behaviours.Clear();
			tickers.Clear();
			destroyQueue.Clear();
			coroutines.Clear();
			invokes.Clear();
			gui.Clear();
			Physics.Reset();
			Camera.cameras.Clear();
			Time.Reset();
			Input.EndFrame();
			Screen.width = 1280;
			Screen.height = 720;
			PlayerPrefs.Reset();
			Application.persistentDataPath = null;
		}

		/// <summary>
		/// A scene load's unloading, done at once (OnDisable, OnDestroy): every root object but those
		/// kept by DontDestroyOnLoad, unless all go.
		/// </summary>
		public static void UnloadScene(bool all)
		{
			foreach (GameObject go in objects)
				if ((object)go.transform.parent == null && (all || !go.keptOnLoad)) destroyQueue.Add(go);
			ProcessDestroys();
		}

		/// <summary>A GameObject kept out of the scene: no messages, not found; Instantiate copies it into the scene.</summary>
		public static GameObject CreatePrefab(string name)
		{
			return new GameObject(name, true);
		}

		public static void PressKey(KeyCode key) { Input.keys.Add(key); }

		public static void SetTouches(params Touch[] touches) { Input.current = touches ?? new Touch[0]; }

		/// <summary>Sends OnApplicationPause(paused) to every enabled behaviour on an active scene object.</summary>
		public static void ApplicationPause(bool paused)
		{
			object[] arg = { paused };
			for (int i = 0, n = behaviours.Count; i < n; i++)
			{
				MonoBehaviour b = behaviours[i];
				if (b.onEnabled && b.messages.OnApplicationPause != null) Call(b, b.messages.OnApplicationPause, arg);
			}
		}

		internal static void Register(Component c)
		{
			components.Add(c);
			MonoBehaviour b = c as MonoBehaviour;
			if ((object)b != null)
			{
				b.messages = Messages.For(b.GetType());
				behaviours.Add(b);
			}
			if (c is ITicking) tickers.Add(c);
			if (c is Collider) Physics.colliders.Add((Collider)c);
			if (c is Camera) Camera.cameras.Add((Camera)c);
		}

		internal static void Log(LogType type, string message)
		{
			string prefix = type == LogType.Log ? "" : type == LogType.Warning ? "Warning: " : type == LogType.Exception ? "Exception: " : "Error: ";
			lock (logLock)
			{
				Console.WriteLine(prefix + message);
				Action<LogType, string> handler = logged;
				if (handler != null) handler(type, message);
			}
		}

		internal static void LogException(Exception ex)
		{
			while (ex is TargetInvocationException && ex.InnerException != null) ex = ex.InnerException;
			Log(LogType.Exception, ex.GetType().Name + ": " + ex.Message + "\n" + ex.StackTrace);
		}

		/// <summary>Calls a message method (args go only to a method that takes them); an exception is logged and the frame goes on, as in the engine.</summary>
		internal static object Call(MonoBehaviour b, MethodInfo m, object[] args)
		{
			try
			{
				return m.Invoke(b, args != null && m.GetParameters().Length == 0 ? null : args);
			}
			catch (Exception ex)
			{
				LogException(ex);
				return null;
			}
		}

		static void RunStarts()
		{
			for (int i = 0, n = behaviours.Count; i < n; i++)
			{
				MonoBehaviour b = behaviours[i];
				if (!b.started && b.onEnabled) RunStart(b);
			}
		}

		static void RunStart(MonoBehaviour b)
		{
			b.started = true;
			if (b.messages.Start == null) return;
			IEnumerator routine = Call(b, b.messages.Start, null) as IEnumerator;
			if (routine != null && b.onEnabled) b.StartCoroutine(routine);
		}

		static void ForEach(Func<Messages, MethodInfo> pick, bool startFirst)
		{
			for (int i = 0, n = behaviours.Count; i < n; i++)
			{
				MonoBehaviour b = behaviours[i];
				if (!b.onEnabled) continue;
				MethodInfo m = pick(b.messages);
				if (!b.started)
				{
					if (!startFirst) continue;
					RunStart(b);
					if (!b.onEnabled) continue;
				}
				if (m != null) Call(b, m, null);
			}
		}

		static void ResumeCoroutines()
		{
			for (int i = 0, n = coroutines.Count; i < n; i++)
				if (coroutines[i].Ready) coroutines[i].Run();
			coroutines.RemoveAll(c => c.done);
		}

		static void RunInvokes()
		{
			List<Invocation> due = invokes.FindAll(i => Time.timeD + 1E-05 >= i.due && Time.frame > i.frame);
			foreach (Invocation inv in due)
			{
				if (!invokes.Remove(inv) || inv.owner.destroyed) continue;
				MethodInfo m = Messages.Find(inv.owner.GetType(), inv.methodName, 0);
				if (m != null) Call(inv.owner, m, null);
				else Debug.LogError("Trying to Invoke method: " + inv.owner.GetType().Name + "." + inv.methodName + " couldn't be called.");
			}
		}

		/// <summary>Runs Awake/OnEnable or OnDisable down the hierarchy after an object's activity changed.</summary>
		internal static void Refresh(Transform t)
		{
			List<Component> cs = t.gameObject.components;
			for (int i = 0; i < cs.Count; i++)
			{
				MonoBehaviour b = cs[i] as MonoBehaviour;
				if ((object)b != null) RefreshBehaviour(b);
			}
			Transform[] kids = t.children.ToArray();
			foreach (Transform k in kids)
				if (k.m_Parent == t) Refresh(k);
		}

		internal static void RefreshBehaviour(MonoBehaviour b)
		{
			if (b.destroyed) return;
			bool live = b.gameObject.live;
			if (live && !b.awoken)
			{
				b.awoken = true;
				if (b.messages.Awake != null) Call(b, b.messages.Awake, null);
				if (b.destroyed) return;
				live = b.gameObject.live;
			}
			if (live && b.enabled && !b.onEnabled)
			{
				b.onEnabled = true;
				if (b.messages.OnEnable != null) Call(b, b.messages.OnEnable, null);
			}
			else if ((!live || !b.enabled) && b.onEnabled)
			{
				b.onEnabled = false;
				if (b.messages.OnDisable != null) Call(b, b.messages.OnDisable, null);
			}
			if (!b.gameObject.live) StopRunning(b);
		}

		static void StopRunning(MonoBehaviour b)
		{
			for (int i = 0; i < coroutines.Count; i++)
				if (coroutines[i].owner == b) coroutines[i].done = true;
			for (int i = invokes.Count - 1; i >= 0; i--)
				if (invokes[i].owner == b) invokes.RemoveAt(i);
		}

		/// <summary>Calls the method on every enabled behaviour of the object, if it is active in the scene.</summary>
		internal static void SendMessage(GameObject go, string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			if (go.live)
			{
				object[] args = { value };
				Component[] cs = go.components.ToArray();
				foreach (Component c in cs)
				{
					MonoBehaviour b = c as MonoBehaviour;
					// Disabled behaviours are skipped here, whereas Unity's SendMessage also
					// reaches disabled components on an active object.
					if ((object)b == null || !b.onEnabled) continue;
					MethodInfo m = Messages.Find(b.GetType(), methodName, 1);
					if (m == null) continue;
					received = true;
					Call(b, m, args);
				}
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		/// <summary>Sends a message with one argument to every behaviour of an active scene object, enabled or not (physics events).</summary>
		internal static void SendToAll(GameObject go, Func<Messages, MethodInfo> pick, object arg)
		{
			if (!go.live) return;
			object[] args = { arg };
			Component[] cs = go.components.ToArray();
			foreach (Component c in cs)
			{
				MonoBehaviour b = c as MonoBehaviour;
				if ((object)b == null || b.destroyed) continue;
				MethodInfo m = pick(b.messages);
				if (m != null) Call(b, m, args);
			}
		}

		static void ProcessDestroys()
		{
			while (destroyQueue.Count > 0)
			{
				Object[] batch = destroyQueue.ToArray();
				destroyQueue.Clear();
				foreach (Object o in batch)
				{
					if (o.destroyed) continue;
					GameObject go = o as GameObject;
					if ((object)go != null) DestroyGameObject(go);
					else if (o is Transform) Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
					else if (o is Component) DestroyComponent((Component)o);
					else o.destroyed = true;
				}
			}
			if (!anyDestroyed) return;
			anyDestroyed = false;
			objects.RemoveAll(o => o.destroyed);
			components.RemoveAll(c => c.destroyed);
			behaviours.RemoveAll(c => c.destroyed);
			tickers.RemoveAll(c => c.destroyed);
			Physics.colliders.RemoveAll(c => c.destroyed);
			Camera.cameras.RemoveAll(c => c.destroyed);
		}

		static void DestroyGameObject(GameObject go)
		{
			List<GameObject> tree = new List<GameObject>();
			Gather(go.transform, tree);
			foreach (GameObject g in tree)
				foreach (Component c in g.components.ToArray())
				{
					MonoBehaviour b = c as MonoBehaviour;
					if ((object)b != null && b.onEnabled)
					{
						b.onEnabled = false;
						if (b.messages.OnDisable != null) Call(b, b.messages.OnDisable, null);
					}
				}
			foreach (GameObject g in tree)
				foreach (Component c in g.components.ToArray())
				{
					MonoBehaviour b = c as MonoBehaviour;
					if ((object)b != null && b.awoken && !b.destroyed && b.messages.OnDestroy != null) Call(b, b.messages.OnDestroy, null);
				}
			foreach (GameObject g in tree)
			{
				foreach (Component c in g.components)
				{
					c.destroyed = true;
					MonoBehaviour b = c as MonoBehaviour;
					if ((object)b != null) StopRunning(b);
				}
				g.destroyed = true;
			}
			go.transform.SetParentRaw(null);
			anyDestroyed = true;
		}

		static void Gather(Transform t, List<GameObject> tree)
		{
			tree.Add(t.gameObject);
			foreach (Transform k in t.children) Gather(k, tree);
		}

		static void DestroyComponent(Component c)
		{
			MonoBehaviour b = c as MonoBehaviour;
			if ((object)b != null)
			{
				if (b.onEnabled)
				{
					b.onEnabled = false;
					if (b.messages.OnDisable != null) Call(b, b.messages.OnDisable, null);
				}
				if (b.awoken && b.messages.OnDestroy != null) Call(b, b.messages.OnDestroy, null);
				StopRunning(b);
			}
			c.destroyed = true;
			c.gameObject.components.Remove(c);
			anyDestroyed = true;
		}
	}

	/// <summary>An engine component that advances with each frame (animation, audio).</summary>
	internal interface ITicking
	{
		void Tick(float deltaTime);
	}
}
