/*
 * Handles the apprequest tag: a released click sends a Facebook app request with a localized
 * invite message and closes the window.
 */
namespace Quariro.BambooBattle.Advertisement
{
	using UnityEngine;

	using PowerUI;
	using Wrench;

	using Facebook.Unity;

	using Quariro.Unity;
	using Quariro.Unity.Localization;

	public class AppRequestTag : HtmlTagHandler 
	{
		public override string[] GetTags()
		{
			return new string[]{"apprequest"};
		}

		public override TagHandler GetInstance()
		{
			return new AppRequestTag ();
		}

		public override bool OnClick(UIEvent clickEvent)
		{
			base.OnClick(clickEvent);

			if (!clickEvent.heldDown) {

				MessageBundle mb = QuariroUtils.GetMessageBundle ();

				// Only the message argument is filled in. The callback shows the localized toast
				// whatever the result holds, and the window closes right after the call without
				// waiting for that callback.
				FB.AppRequest(
					mb.Get ("login_fb_invite_friends_message"),
					null,
					null,
					null,
					null,
					null,
					null,
					delegate (IAppRequestResult result) {
						QuariroUtils.ShowToast (mb.Get ("frinvitation"));
					}
				);

				FrogUNitroUtils.CloseWindow ();
			}

			return true;
		}
	}
}
