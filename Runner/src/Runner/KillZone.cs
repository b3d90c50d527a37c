using UnityEngine;

namespace Runner
{
	/// <summary>
	/// Marks a deadly object. The character's collision area and ObjectRays call KilledCharacter
	/// once a kill caused by it has taken effect.
	/// </summary>
	public class KillZone : MonoBehaviour
	{
		public void KilledCharacter()
		{
			Debug.Log("Character killed by " + name);
		}
	}
}
