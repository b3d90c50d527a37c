// Plain stand-in for the Unity engine: MonoBehaviour (scripts), coroutines, WaitForSeconds and Invoke.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal Messages messages;
		internal bool awoken;
		internal bool onEnabled;
		internal bool started;

		/// <summary>Runs the routine at once up to its first yield, then resumes it frame by frame.</summary>
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return StartCoroutine(routine, null);
		}

		public Coroutine StartCoroutine(string methodName)
		{
			MethodInfo m = Messages.Find(GetType(), methodName, 0);
			if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			return StartCoroutine((IEnumerator)m.Invoke(this, null), methodName);
		}

		Coroutine StartCoroutine(IEnumerator routine, string methodName)
		{
			if (!gameObject.live)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine(this, routine, methodName);
			EngineHost.coroutines.Add(c);
			c.Run();
			return c;
		}

		/// <summary>Stops the coroutines of this behaviour that were started by that name.</summary>
		public void StopCoroutine(string methodName)
		{
			foreach (Coroutine c in EngineHost.coroutines)
				if (c.owner == this && c.methodName == methodName) c.done = true;
		}

		/// <summary>Calls the method of that name after delay seconds of engine time.</summary>
		public void Invoke(string methodName, float time)
		{
			EngineHost.invokes.Add(new EngineHost.Invocation { owner = this, methodName = methodName, due = Time.timeD + time, frame = Time.frame });
		}
	}

	public sealed class WaitForSeconds
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	/// <summary>A running routine; yielding it waits until it has finished.</summary>
	public sealed class Coroutine
	{
		internal readonly MonoBehaviour owner;
		internal readonly string methodName;
		internal bool done;
		readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		readonly List<Coroutine> waiters = new List<Coroutine>();
		int yieldFrame;
		double resumeAt = double.NegativeInfinity;
		Coroutine waitingFor;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			this.owner = owner;
			this.methodName = methodName;
			stack.Push(routine);
		}

		internal bool Ready
		{
			get { return !done && waitingFor == null && Time.frame > yieldFrame && Time.timeD + 1E-05 >= resumeAt; }
		}

		internal void Run()
		{
			while (!done && stack.Count > 0)
			{
				IEnumerator e = stack.Peek();
				bool more;
				try
				{
					more = e.MoveNext();
				}
				catch (Exception ex)
				{
					EngineHost.LogException(ex);
					break;
				}
				if (!more)
				{
					stack.Pop();
					continue;
				}
				object y = e.Current;
				IEnumerator sub = y as IEnumerator;
				if (sub != null)
				{
					stack.Push(sub);
					continue;
				}
				yieldFrame = Time.frame;
				resumeAt = double.NegativeInfinity;
				WaitForSeconds w = y as WaitForSeconds;
				if (w != null) resumeAt = Time.timeD + w.seconds;
				Coroutine c = y as Coroutine;
				if (c != null && !c.done)
				{
					waitingFor = c;
					c.waiters.Add(this);
				}
				return;
			}
			Finish();
		}

		void Finish()
		{
			if (done && stack.Count == 0) return;
			done = true;
			stack.Clear();
			foreach (Coroutine w in waiters)
			{
				w.waitingFor = null;
				if (!w.done) w.Run();
			}
			waiters.Clear();
		}
	}

	/// <summary>The message methods a script type declares, found by name (private and inherited ones too).</summary>
	internal sealed class Messages
	{
		static readonly Dictionary<Type, Messages> byType = new Dictionary<Type, Messages>();
		static readonly Dictionary<(Type, string, int), MethodInfo> byName = new Dictionary<(Type, string, int), MethodInfo>();

		internal MethodInfo Awake, OnEnable, Start, FixedUpdate, Update, LateUpdate, OnGUI, OnDisable, OnDestroy,
			OnTriggerEnter, OnTriggerExit, OnApplicationPause;

		internal static Messages For(Type t)
		{
			Messages m;
			if (byType.TryGetValue(t, out m)) return m;
			m = new Messages();
			m.Awake = Find(t, "Awake", 0);
			m.OnEnable = Find(t, "OnEnable", 0);
			m.Start = Find(t, "Start", 0);
			m.FixedUpdate = Find(t, "FixedUpdate", 0);
			m.Update = Find(t, "Update", 0);
			m.LateUpdate = Find(t, "LateUpdate", 0);
			m.OnGUI = Find(t, "OnGUI", 0);
			m.OnDisable = Find(t, "OnDisable", 0);
			m.OnDestroy = Find(t, "OnDestroy", 0);
			m.OnTriggerEnter = Find(t, "OnTriggerEnter", 1);
			m.OnTriggerExit = Find(t, "OnTriggerExit", 1);
			m.OnApplicationPause = Find(t, "OnApplicationPause", 1);
			byType[t] = m;
			return m;
		}

		/// <summary>The most derived instance method of that name taking argCount parameters (a 1-parameter lookup falls back to none).</summary>
		internal static MethodInfo Find(Type type, string name, int argCount)
		{
			MethodInfo found;
			if (byName.TryGetValue((type, name, argCount), out found)) return found;
			for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && m.GetParameters().Length == argCount && !m.IsGenericMethodDefinition) { found = m; break; }
			}
			if (found == null && argCount == 1) found = Find(type, name, 0);
			byName[(type, name, argCount)] = found;
			return found;
		}
	}
}
