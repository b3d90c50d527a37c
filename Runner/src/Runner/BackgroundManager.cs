using UnityEngine;

namespace Runner
{
	/// <summary>
	/// Shows the scenery of the level being played and hides the others.
	/// </summary>
	public class BackgroundManager : MonoBehaviour
	{
		/// <summary>
		/// One scenery object per level, indexed by LevelManager.ELevel; a level may have none (null).
		/// </summary>
		public GameObject[] backgrounds = new GameObject[0];

		public void Set(LevelManager.ELevel level)
		{
			for(int i = 0; i < backgrounds.Length; i++)
			{
				if(backgrounds[i] != null)
					backgrounds[i].SetActive(i == (int)level);
			}
		}
	}
}
