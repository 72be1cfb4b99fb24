/*
 * Handles the invite tag: the objectid attribute is kept as a string. A released click looks that
 * user up and, if one is found, sends a fight invitation through the push service.
 */
namespace Quariro.BambooBattle.Advertisement
{
	using UnityEngine;

	using Quariro.BambooBattle;
	using Quariro.BambooBattle.Cloud;

	using PowerUI;
	using Wrench;

	using Parse;

	/**
	 *  objectid 必須是字串類型
	 */
	public class InviteTag : HtmlTagHandler 
	{

		private string mObjectId = null;

		public override string[] GetTags()
		{
			return new string[]{"invite"};
		}

		public override TagHandler GetInstance()
		{
			return new InviteTag ();
		}

		public override bool OnClick(UIEvent clickEvent)
		{
			base.OnClick (clickEvent);

			if (!clickEvent.heldDown) {

				if (mObjectId != null) {

					// The user lookup answers later, in this callback. The window is closed below
					// right away, whether or not an id was set and whether or not a user turns up.
					Utils.QueryUser (mObjectId, delegate(ParseUser user) {

						if (user != null) {

							Push push = Utils.GetPushService ();

							push.InviteFight (user);
						}
					});


				} else {
					Debug.LogError ("No objectId");
				}

				FrogUNitroUtils.CloseWindow ();
			}

			return true;
		}

		public override bool OnAttributeChange (string property)
		{
			if (base.OnAttributeChange(property))
			{
				return true;
			}

			if (string.Compare (property, "objectid") == 0) {
				mObjectId = Element ["objectid"];
				return true;
			}

			return false;
		}

	}
}
