using UnityEngine;
using UnityEngine.UI;

using Quariro.BambooBattle.Cloud;
using Quariro.Unity;

namespace Quariro.BambooBattle.UI.Home
{
	public class PopupInputNameDialog : GameBehaviour
	{
		public GameObject InputNameDialog;
		public GameObject NoFacebookInputNameDialog;

		override protected void ReadyStart() {
			string playerDisplayName = Config.playerDisplayName;
			// Only when there is no name and no Facebook login: settings are reset and the name
			// dialog can't be cancelled. The cancel button is looked up on the dialog shown.
			if ((playerDisplayName == null || playerDisplayName.Trim().Length <= 0) && !QuariroUtils.IsFBLoggedIn) {
				Config.Reset();
				QuariroUtils.CheckAudioOnOff ();
				if (Config.isFacebookEnabled) {
					InputNameDialog.SetActive(true);
				} else {
					NoFacebookInputNameDialog.SetActive(true);
				}
				QuariroUtils.FindDescendant(Config.isFacebookEnabled ? InputNameDialog : NoFacebookInputNameDialog, "CancelButton").GetComponent<Button>().interactable = false;
			} else {
				Utils.GetGameUser().QueryAdvertisement();
			}
		}
	}
}
