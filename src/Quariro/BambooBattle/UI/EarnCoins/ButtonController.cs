/*
 * Button that starts disabled and reacts to RollEnabled and RollDisabled messages. Only the button
 * whose ButtonIndex equals the index in the message changes state.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Quariro.BambooBattle.UI.EarnCoins
{
	public class ButtonController : MonoBehaviour
	{
		/// <summary>
		/// Must equal the RollIndex of the reel whose broadcasts should toggle this button.
		/// </summary>
		public int ButtonIndex;
		Button mButton;

		void Start () {
			mButton = GetComponent<Button> ();
			mButton.interactable = false;
		}

		public void RollEnabled(int index){
			if (ButtonIndex == index) { 
				mButton.interactable = true;
			}
		}

		public void RollDisabled(int index){
			if (ButtonIndex == index) {
				mButton.interactable = false;
			}
		}
	}
}
