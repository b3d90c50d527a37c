using UnityEngine;
using System.Collections.Generic;

namespace Runner
{
	/// <summary>
	/// Registers its object's camera under id, so code can find it by name (the crash uses
	/// "cutscene"). The camera component may be disabled: the registration lasts from Awake to
	/// OnDestroy.
	/// </summary>
	public class CamReference : MonoBehaviour
	{
		static Dictionary<string, Camera> cameras = new Dictionary<string, Camera>();

		public string id = string.Empty;

		void Awake()
		{
			cameras[id] = GetComponent<Camera>();
		}

		void OnDestroy()
		{
			cameras.Remove(id);
		}

		/// <summary>
		/// The camera registered under id, or null.
		/// </summary>
		public static Camera GetCamera(string id)
		{
			Camera camera = null;
			cameras.TryGetValue(id, out camera);
			return camera;
		}
	}
}
