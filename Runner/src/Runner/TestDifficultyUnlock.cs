using UnityEngine;
using System.Collections;

namespace Runner{
	public class TestDifficultyUnlock : MonoBehaviour {
		public UnlockDifficultyScreen unlockDisplay;
		public InterfaceLayer mainMenu;

		void OnEnable()
		{
			StartCoroutine(Check());
		}
		
		IEnumerator Check()
		{
			// Waits briefly, then for the main menu to finish showing, then one more frame before
			// checking.
			yield return new WaitForSeconds (0.1f);

			bool completed = false;
			// The handler is removed once the menu has shown, so enables do not pile them up.
			InterfaceLayer.VoidDelegate shown = delegate{
				completed = true;
			};
			mainMenu.onShowComplete += shown;

			while(!completed){yield return null;}
			mainMenu.onShowComplete -= shown;
			
			yield return null;

			if (unlockDisplay != null){
				unlockDisplay.CheckUnlock();
			}
		}
	}
}
