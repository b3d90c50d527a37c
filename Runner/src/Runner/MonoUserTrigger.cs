using UnityEngine;
using System.Collections.Generic;

namespace Runner
{
	/// <summary>
	/// Activates target when an animation trigger tagged onTag reaches it (CheckTrigger), or when
	/// its id is broadcast (TriggerEvent). Only enabled triggers hear broadcasts.
	/// </summary>
	public class MonoUserTrigger : MonoBehaviour
	{
		static List<MonoUserTrigger> activeTriggers = new List<MonoUserTrigger>();

		public string onTag = string.Empty;
		public string id = string.Empty;
		public GameObject target;

		void OnEnable()
		{
			activeTriggers.Add(this);
		}

		void OnDisable()
		{
			activeTriggers.Remove(this);
		}

		public void CheckTrigger(SmoothMoves.UserTriggerEvent e)
		{
			if(e.tag == onTag)
				Trigger();
		}

		public static void TriggerEvent(string id)
		{
			for(int i = 0; i < activeTriggers.Count; i++)
			{
				if(activeTriggers[i].id == id)
					activeTriggers[i].Trigger();
			}
		}

		void Trigger()
		{
			target.SetActive(true);
		}
	}
}
