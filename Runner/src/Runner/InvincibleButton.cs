/*
 * Clicking toggles the invincibility cheat flag on CharacterManager, and every frame the indicator
 * object is shown only while that flag is on.
 */
using UnityEngine;

namespace Runner{
public class InvincibleButton : MonoBehaviour
{
	public GameObject enableWhileInvincible;

	void OnClick()
	{
		CharacterManager.Instance.isInvincibleCheatActive = !CharacterManager.Instance.isInvincibleCheatActive;
	}

	// Update is called once per frame
	void Update()
	{
		if (enableWhileInvincible == null)
			return;
		
		if (CharacterManager.Instance.isInvincibleCheatActive)
			enableWhileInvincible.SetActive(true);
		else
			enableWhileInvincible.SetActive(false);
	}
}
}
