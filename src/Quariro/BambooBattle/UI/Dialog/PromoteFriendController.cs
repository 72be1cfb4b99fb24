/*
 * Dialog offering to add a shown user as a friend. Setting user fills the name label and icon.
 * AddFriend adds the user to the friends cache, calls GA.report, raises OnFriendAdded and then
 * closes. Ignore calls GA.report and closes. Close stores the toggle in
 * Config.isPromoteFriendIgnored and raises OnDialogClosed for either choice.
 */
namespace Quariro.BambooBattle.UI.Dialog
{
	using Quariro.BambooBattle.Cloud;
	using UnityEngine.UI;
	using Quariro.Unity.UI.Dialog;
	using Parse;
	using UnityEngine;

	public class PromoteFriendController : DialogController
	{
		public Toggle ToggleInstance;
		public Text Name;
		public UserIcon UserIconInstance;
		ParseUser mUser;
		/// <summary>
		/// Must be set before AddFriend or Ignore runs, since both read mUser.ObjectId.
		/// </summary>
		public ParseUser user{		set{
				mUser = value;
				Name.text = GameUser.GetDisplayName (mUser);
				UserIconInstance.user = mUser;
			}
		}

		public delegate void OnCloseHandler();
		public event OnCloseHandler OnDialogClosed; // Yes or No
		public event OnCloseHandler OnFriendAdded; //Yes

		public void Close()
		{
			DelayDestroy ();
			Config.isPromoteFriendIgnored = ToggleInstance.isOn;

			if (OnDialogClosed != null) {
				OnDialogClosed.Invoke ();
			}
		}

		public void AddFriend(){
			Utils.GetFriendsCache ().AddFriend (mUser);
			GA.report ("FriendList", "Add", mUser.ObjectId, 0);

			if (OnFriendAdded != null) {
				OnFriendAdded.Invoke ();
			}

			Close ();
		}

		public void Ignore(){
			GA.report ("FriendList", "Ignore", mUser.ObjectId, 0);
			Close ();
		}
	}
}
