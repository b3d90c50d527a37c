/*
 * Spends one stored special per click. The owned count is cached and shown on enable. The saved
 * and shown counts drop only when the SpecialsManager reports that activation succeeded.
 */
using UnityEngine;

namespace Runner
{
	public class ActivateSpecialOnClick:MonoBehaviour
	{
		public SpecialsManager.ESpecial special;
		public UILabel countLabel;
		SpecialsManager manager;
		int count;

		void OnEnable()
		{
			// The count is read only here, so changes made elsewhere show up only on the next
			// enable.
			count = PlayerData.SpecialCount(special);
			if(countLabel != null)
			{
				countLabel.text = count.ToString();
			}
		}

		void OnClick()
		{
			if(count <= 0)
				return;

			if(manager == null)
			{
				manager = FindObjectOfType<SpecialsManager>();
			}
			if(manager == null)
				return;
			
			if( manager.ActivateSpecial(special) )
			{
				PlayerData.AddSpecialCount(special, -1);
				count--;
				if(countLabel != null)
					countLabel.text = count.ToString();
			}
		}

	}
}
