/*
 * Shares a link through the Facebook SDK and rewards the player on success. SetParameters replaces
 * the link, title, description, photo and reward used by the next Share. HandleResult counts a
 * non-empty raw result with no error and no cancel as success. It then records the share time when
 * the reward is positive and broadcasts AddCoins and CheckShareToFBState from the root object.
 */
namespace Quariro.BambooBattle.UI.EarnCoins
{
	using System;
	using UnityEngine;
	using Facebook.Unity;
	using Quariro.BambooBattle.Cloud;

	public class ShareToFacebook : MonoBehaviour
	{
		string mPhotoUrl;
		/// <summary>
		/// Reward used until SetParameters replaces it.
		/// </summary>
		int mCoins = 5000;
		string mUrl = "http://game.example";
		string mTitle = string.Empty;
		string mDescription = string.Empty;

		public void Share ()
		{
			FB.ShareLink (
				contentURL: new Uri (mUrl),
				contentTitle: mTitle,
				contentDescription: mDescription,
				photoURL: string.IsNullOrEmpty(mPhotoUrl)?null:new Uri (mPhotoUrl),
				callback: HandleResult);
		}

		public void SetParameters(int coins,string url,string title,string description,string photoUrl){
			mUrl = url;
			mTitle = title;
			mDescription = description;
			mPhotoUrl = photoUrl;
			mCoins = coins;
		}

		protected void HandleResult(IResult result)
		{
			if (result == null)
			{
				Debug.Log("No result");
				return;
			}

			// Some platforms return the empty string instead of null.
			if (!String.IsNullOrEmpty (result.Error)) {
				Debug.LogError ("Error Response:\n" + result.Error);
			} else if (result.Cancelled) {
				Debug.Log ("Cancelled Response:\n" + result.RawResult);
			} else if (!String.IsNullOrEmpty (result.RawResult)) {
				var user = Utils.GetGameUser ();

				// A reward of 0 or less leaves lastShareToFBTime unchanged but still broadcasts
				// AddCoins with that amount.
				if (user != null && mCoins > 0) {
					user.lastShareToFBTime = DateTime.Now;
					user.Save ();
				}

				Debug.Log ("Success Response:\n" + result.RawResult);
				transform.root.BroadcastMessage ("AddCoins", mCoins,SendMessageOptions.DontRequireReceiver);
				transform.root.BroadcastMessage ("CheckShareToFBState", null,SendMessageOptions.DontRequireReceiver);
			} else {
				Debug.Log ("Empty Response\n");
			}
		}
	}
}
