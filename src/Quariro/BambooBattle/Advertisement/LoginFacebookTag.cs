/*
 * Handles the loginfacebook tag: a released click activates the first FacebookLoginController
 * found in the scene, if there is one, and closes the window.
 */
namespace Quariro.BambooBattle.Advertisement
{
	using UnityEngine;

	using PowerUI;
	using Wrench;

	using Quariro.BambooBattle.UI;
	/**
	 *  <loginfacebook>
	 */
	public class LoginFacebookTag : HtmlTagHandler 
	{
		public override string[] GetTags()
		{
			return new string[]{"loginfacebook"};
		}

		public override TagHandler GetInstance()
		{
			return new LoginFacebookTag ();
		}

		public override bool OnClick(UIEvent clickEvent)
		{
			base.OnClick(clickEvent);

			if (!clickEvent.heldDown) {

				// With no controller present, only the window closes.
				FacebookLoginController fbc = GameObject.FindObjectOfType<FacebookLoginController>();

				if(fbc != null) {
					fbc.Active();
				}

				FrogUNitroUtils.CloseWindow ();
			}

			return true;
		}
	}
}
