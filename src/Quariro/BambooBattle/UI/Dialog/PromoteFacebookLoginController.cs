/*
 * Dialog that closes itself when the linked Facebook login controller reports either success or
 * failure, and then raises OnDialogClosed for its listeners.
 */
namespace Quariro.BambooBattle.UI.Dialog
{
	using Quariro.Unity.UI.Dialog;
	using UnityEngine;

	public class PromoteFacebookLoginController : DialogController
	{
		public FacebookLoginController FacebookLoginControllerInstance;
		public delegate void OnCloseHandler();
		public event OnCloseHandler OnDialogClosed;
	

		void Start(){
			FacebookLoginControllerInstance.OnLoginSuccess += Close;
			FacebookLoginControllerInstance.OnLoginFail += Close;
		}

		/// <summary>
		/// Requests the delayed close first and then notifies the listeners.
		/// </summary>
		public void Close(){
			DelayDestroy ();

			if (OnDialogClosed != null) {
				OnDialogClosed.Invoke ();
			}
		}
	}
}
