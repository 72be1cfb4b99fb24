/*
 * Confirmation dialog. The description setter fills the message label. Accept and Cancel request
 * the delayed close and then raise OnUserAccepted or OnUserCanceled.
 */
namespace Quariro.BambooBattle.UI.Dialog
{
	using Quariro.Unity;
	using Quariro.Unity.UI.Dialog;
	using UnityEngine;
	using UnityEngine.UI;
	

	public class YesOrNoDialogController : DialogController 
	{
		public delegate void OnUserResponsedHandler();

		public event OnUserResponsedHandler OnUserAccepted;
		public event OnUserResponsedHandler OnUserCanceled;

		public Text Description;

		public void Accept(){
			DelayDestroy ();

			if (OnUserAccepted != null) {
				OnUserAccepted.Invoke ();
			}
		}

		public void Cancel(){
			DelayDestroy ();

			if (OnUserCanceled != null) {
				OnUserCanceled.Invoke ();
			}
		}

		public string description{
			set{
				Description.text = value;
			}
		}
	}
}
