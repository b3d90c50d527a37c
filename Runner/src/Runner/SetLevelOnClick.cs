/*
 * Queues a level for the next LevelManager.Create to build once.
 */
using UnityEngine;

namespace Runner
{
	public class SetLevelOnClick : MonoBehaviour
	{
		public LevelManager.ELevel toLevel;

		void OnClick()
		{
			LevelManager.overrideLevel = toLevel;
		}
	}
}
