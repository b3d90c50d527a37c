using UnityEngine;
using System.Collections.Generic;

namespace Runner
{
	/// <summary>
	/// Holds the tutorial prompts; Clear hides them on a level start and on a crash.
	/// </summary>
	public class TutorialManager : Singleton<TutorialManager>
	{
		public List<GameObject> prompts = new List<GameObject>();

		public void Clear()
		{
			foreach(GameObject prompt in prompts)
			{
				prompt.SetActive(false);
			}
		}
	}
}
