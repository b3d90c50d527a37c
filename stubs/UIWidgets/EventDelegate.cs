// Plain stand-in for the UI widget toolkit's event delegate: a method, by name, on a target behaviour.
using System.Reflection;
using UnityEngine;

[System.Serializable]
public class EventDelegate
{
	public MonoBehaviour target;
	public string methodName;

	public EventDelegate()
	{
	}

	public EventDelegate(MonoBehaviour target, string methodName)
	{
		this.target = target;
		this.methodName = methodName;
	}

	/// <summary>
	/// Calls the parameterless method on the target; nothing happens when the target is gone.
	/// </summary>
	public void Execute()
	{
		if (target == null)
			return;

		MethodInfo method = target.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, System.Type.EmptyTypes, null);
		if (method != null)
			method.Invoke(target, null);
	}
}
