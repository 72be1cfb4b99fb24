/*
 * Shows a player's avatar from a Parse user object: a crown for rank 1 or 2, then an image from a
 * photo URL, a Facebook icon taken from a "facebook-" username, or a built-in frog image chosen by
 * icon index. UpdateNumber does this work and runs when the user property is set, or on ReadyStart
 * if PreLoad is on. With no user set, it falls back to the current game user and keeps that
 * object. When unloading is on, Update loads the remote image as the icon comes on screen and
 * swaps in DefaultImage as it leaves.
 */
using UnityEngine;
using UnityEngine.UI;
using Parse;

using Quariro.BambooBattle;
using Quariro.BambooBattle.Cloud;

namespace Quariro.BambooBattle.UI
{
	public class UserIcon : GameBehaviour {
		private ParseObject mUser;
		public GameObject AvatarBase;
		public GameObject FacebookBase;
		public Image CrownImage;
		public Image AvatarImage;
		public Image FacebookImage;
		public Sprite DefaultImage;
		public Sprite KingGold;
		public Sprite KingSilver;
		public bool PreLoad = true;

		public bool LargeIcon = true;

		/// <summary>
		/// Visibility from the last Update; it starts false, so with unloading on nothing remote
		/// loads until the icon is seen.
		/// </summary>
		private bool mIsLastVisible = false;
		private bool mIsUnloadImageWhenInvisible = false;

		protected override void ReadyStart ()
		{

			if (PreLoad) {
				UpdateNumber ();
			}
		}

		public ParseObject user {
			set {
				mUser = value;
				UpdateNumber ();
			}
		}
		
		public void UpdateNumber ()
		{
			string username;
			int icon = 0;
			string photo = null;
			int rank = 0;
		
			if (mUser != null) {
				username = mUser ["username"].ToString ();
				mUser.TryGetValue<int> ("icon", out icon);
				if (mUser.ContainsKey ("photo")) {
					photo = mUser.Get<string> ("photo");
				}
			} else {
				GameUser user = Utils.GetGameUser ();
				user.parseObject.TryGetValue<string> ("username", out username);
				// Keeping the game user's object lets Update and later calls reuse it.
				mUser = user.parseObject;
				icon = user.iconIndex;
				if (user.parseObject.ContainsKey ("photo")) {
					photo = mUser.Get<string> ("photo");
				}
			}
			
			mUser.TryGetValue<int> ("rank", out rank);
			CrownImage.gameObject.SetActive (true);

			// Rank 1 shows the gold crown, rank 2 the silver one, and any other rank hides the
			// crown.
			switch (rank) {
			case 1:
				CrownImage.sprite = KingGold;
				break;
			case 2:
				CrownImage.sprite = KingSilver;
				break;
			default:
				CrownImage.gameObject.SetActive (false);
				break;
			}

			// A photo URL takes precedence over a Facebook username.
			if (!string.IsNullOrEmpty (photo)) {
				FriendsCache friendsCache = Utils.GetFriendsCache ();
				AvatarBase.SetActive (false);
				FacebookBase.SetActive (true);
				// With unloading on, an icon off screen loads no image here; Update loads it once the
				// icon is on screen.
				if (!mIsUnloadImageWhenInvisible || mIsLastVisible) {
					friendsCache.DownloadImage (photo, FacebookImage);
				}
			} else if (!string.IsNullOrEmpty (username) && username.StartsWith ("facebook-")) {
				FriendsCache friendsCache = Utils.GetFriendsCache ();
				// For example, "facebook-12345" yields "12345".
				string facebookId = username.Substring ("facebook-".Length);

				AvatarBase.SetActive (false);
				FacebookBase.SetActive (true);
				FriendsCache.IconSize iconSize;
				if (LargeIcon) {
					iconSize = FriendsCache.IconSize.large;
				} else {
					iconSize = FriendsCache.IconSize.normal;
				}

				if (!mIsUnloadImageWhenInvisible || mIsLastVisible) {
					friendsCache.LoadFacebookUserIcon (facebookId, iconSize, FacebookImage);
				}
			} else {
				AvatarBase.SetActive (true);
				FacebookBase.SetActive (false);
				Utils.SetImage (AvatarImage.gameObject, Utils.frogImageDescs [icon]);
				// A built-in image is never unloaded, so the visibility tracking is switched off.
				mIsUnloadImageWhenInvisible = false;
			}
		}

		protected void Update()
		{
			if (mIsUnloadImageWhenInvisible) {
				RectTransform rectTransform = GetComponent<RectTransform> ();
				bool isVisible;
				Vector3 rectTransformPos = rectTransform.position;
				
				// Treats the position's y as screen pixels; x is not checked.
				if (rectTransformPos.y >= 0 && rectTransformPos.y <= Screen.height) {
					isVisible = true;
				} else {
					isVisible = false;
				}
				
				// Acts only when visibility changes, so each entry or exit loads or unloads once.
				if (isVisible != mIsLastVisible) {
					if (isVisible) {
						FriendsCache friendsCache = Utils.GetFriendsCache ();
						string photo = null;
						string username = mUser ["username"].ToString ();

						if (mUser.ContainsKey ("photo")) {
							photo = mUser.Get<string> ("photo");
						}

						if (!string.IsNullOrEmpty (photo)) {
							friendsCache.DownloadImage (photo, FacebookImage);
						} else if (!string.IsNullOrEmpty (username) && username.StartsWith ("facebook-")) {
							string facebookId = username.Substring ("facebook-".Length);

							FriendsCache.IconSize iconSize;
							if (LargeIcon) {
								iconSize = FriendsCache.IconSize.large;
							} else {
								iconSize = FriendsCache.IconSize.normal;
							}

							friendsCache.LoadFacebookUserIcon (facebookId, iconSize, FacebookImage);
						}
						
						Debug.Log ("Load image: " + GameUser.GetDisplayName (mUser));
					} else {
						FacebookImage.sprite = DefaultImage;
						
						Debug.Log ("Unload image: " + GameUser.GetDisplayName (mUser));
						
					}
				}
				
				mIsLastVisible = isVisible;
				
			}
		}

		/// <summary>
		/// Changing this does not reload; it takes effect at the next UpdateNumber or Update.
		/// </summary>
		public bool isUnloadImageWhenInvisible {
			get {
				return mIsUnloadImageWhenInvisible;
			}
			set {
				mIsUnloadImageWhenInvisible = value;
			}
		}
	}
}
