/*
 * Sets the special button's alpha each frame from the stock and the manager state. Alpha is 1 when
 * specials are owned and none is active, 0.4 whenever the manager is active, and 0.7 when none are
 * owned and the manager is idle.
 */
using UnityEngine;

namespace Runner
{
	public class SpecialsButtonFader:MonoBehaviour
	{
		SpecialsManager manager;
		public UISprite sprite;
		public SpecialsManager.ESpecial special;

		void Update()
		{
			if(manager == null)
			{
				// The search repeats every frame until a SpecialsManager exists.
				manager = FindObjectOfType<SpecialsManager>();
			}
			if(manager == null)
				return;

			if(PlayerData.SpecialCount(special) > 0)
			{
				if(!manager.isActive)
				{
					// Only alpha changes; the existing RGB is kept.
					sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, 1);
				}
				else
				{
					sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, 0.4f);
				}
			}
			else
			{
				if(manager.isActive)
				{
					sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, 0.4f);
				}
				else
				{
					sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, 0.7f);
				}
			}
		}
	}
}
