/*
 * Handles the addfriend tag: the objectid attribute is stored as a string. A released click looks
 * that user up and, if one is found, adds them to the friends cache.
 */
namespace Quariro.Unity.Advertisement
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
	public class AddFriendTag : HtmlTagHandler 
	{

		private string mObjectId = null;

		public override string[] GetTags()
		{
			return new string[]{"addfriend"};
		}

		public override TagHandler GetInstance()
		{
			return new AddFriendTag ();
		}

		public override bool OnClick(UIEvent clickEvent)
		{
			base.OnClick (clickEvent);

			if (!clickEvent.heldDown) {

				if (mObjectId != null) {

					// The lookup answers later, in this callback. The window is closed below right
					// away, even when no objectid was set.
					Utils.QueryUser (mObjectId, delegate(ParseUser user) {

						if (user != null) {

							FriendsCache fc = Utils.GetFriendsCache ();

							fc.AddFriend (user);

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

			// The attribute name must match exactly; any other name returns false.
			if (string.Compare (property, "objectid") == 0) {
				mObjectId = Element ["objectid"];
				return true;
			}
				
			return false;
		}

	}
}
