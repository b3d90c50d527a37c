using UnityEngine;

/// <summary>
/// Base of the scene's one-of-a-kind behaviours. Instance finds the object of type T when first
/// asked, and again once the cached one has been destroyed, so a destroyed object is never handed
/// out. The base declares no engine messages: a subclass may claim singletonInstance itself.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
	protected static T singletonInstance;

	public static T Instance
	{
		get
		{
			if(singletonInstance == null)
			{
				singletonInstance = FindObjectOfType<T>();
			}
			return singletonInstance;
		}
	}
}
