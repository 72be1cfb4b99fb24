/*
 * Shows the end-of-round result screen. It compares the local and robot scores to pick a win, draw
 * or lose background and message, enlarges the current round's image, and shrinks that image back
 * each frame. In online battles it also points a finger at a sticker and lets a cloud robot send
 * stickers for about four seconds. ReadyStart must run first, because it fills the sticker map and
 * finds the backgrounds that UpdateWinLostImage relies on. Physics gravity points upward while
 * this screen exists, and OnDestroy restores the saved value.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using SimpleJSON;

using Quariro;
using Quariro.BambooBattle;
using Quariro.BambooBattle.UI;
using Quariro.BambooBattle.Cloud;
using Quariro.BambooBattle.Robot;
using Quariro.BambooBattle.Network;
using Quariro.Unity;

namespace Quariro.BambooBattle.UI.SubTotal
{
	public class SubTotalController : GameResultsController
	{
		/// <summary>
		/// Key read from incoming event nodes to get the event type; both handlers act only on
		/// STICKER_EVENT.
		/// </summary>
		private const string EVENT_TYPE_KEY = ".";
		private const int STICKER_EVENT = 13;

		private GameObject mWin;
		private GameObject mLose;
		private GameObject mDraw;
		private Text mTitle;
		private Text mGameName;

		public float ShowZoomInTime = 1f;
		/// <summary>
		/// Stickers keyed by their id, filled in ReadyStart; ShowFinger and the remote handler look
		/// stickers up here.
		/// </summary>
		private IDictionary<int, StickerController> mStickerControllers = new Dictionary<int, StickerController>();

		/// <summary>
		/// Saved before gravity is overwritten so OnDestroy can put it back.
		/// </summary>
		private Vector3 OldGravity;
		public FingerController Finger;
		public GameObject StickerGroup;

		private GameObject mScaleObject;
		/// <summary>
		/// Velocity state that SmoothDamp carries from frame to frame; it must persist between
		/// calls.
		/// </summary>
		private float mAcce;

		public SubTotalController ()
		{
		}

		protected override void ReadyStart ()
		{
			base.ReadyStart ();

			GameUser user = Utils.GetGameUser ();
			UserPlayer localPlayer = Utils.GetLocalGamePlayer ();

			StickerController[] stickerControllers = FindObjectsOfType<StickerController> ();

			OldGravity = Physics.gravity;
			Physics.gravity = new Vector3 (0, 1f, 0);

			StickerController.StickerCount = 0;
			foreach (StickerController sc in stickerControllers) {
				// Dictionary.Add throws if two stickers share an id.
				mStickerControllers.Add (sc.id, sc);
			}
			
			mWin = GameObject.Find ("winbg");
			mLose = GameObject.Find ("losebg");
			mDraw = GameObject.Find ("DrawBg");
			
			mTitle = QuariroUtils.FindComponent<Text> ("YouWin");
			mGameName = QuariroUtils.FindComponent<Text> ("TowerGame");
			
			// Depends on the backgrounds found just above and on the sticker map, since it may
			// call ShowFinger.
			UpdateWinLostImage ();

			// A turnIndex of -1 or past the end leaves mScaleObject null, so ReadyUpdate skips the
			// zoom.
			if (user.turnIndex >= 0 && user.turnIndex < mRoundImages.Length) {
				mScaleObject = mRoundImages [user.turnIndex];

				Vector3 scale = mScaleObject.transform.localScale;
				// Starts at 4x, and ReadyUpdate damps it back to 1; SetAsLastSibling draws it
				// above its siblings.
				scale.x = scale.y = 4;
				mScaleObject.transform.localScale = scale;
				
				mScaleObject.transform.SetAsLastSibling ();
			}

			if (user.isMaxTurns) {
				GameNetworkManager networkManager = Utils.GetNetworkManager ();
				if (networkManager != null) {
					networkManager.isStandalone = true;
				}
			}

			Cloud.GA.report ("SubTotal", "Score", localPlayer.lastGameScene, localPlayer.GetScore (localPlayer.turnIndex));
		}

		private void ShowFinger (bool userWin)
		{ 
			int stickerId;
			float ran = Random.value;
			RectTransform fingerRectTransform = Finger.GetComponent<RectTransform> ();
			// The finger's offset from sticker 0 is kept so it sits at the same relative spot over
			// whichever sticker is chosen; this needs a sticker with id 0.
			Vector2 offset = fingerRectTransform.anchoredPosition - mStickerControllers [0].GetComponent<RectTransform> ().anchoredPosition;

			// Example: a win picks 0; otherwise ran 0.7 picks 1 and ran 0.3 picks 2.
			if (userWin) {
				stickerId = 0;
			} else if (ran > 0.5f) {
				stickerId = 1;
			} else {
				stickerId = 2;
			}

			StickerController sticker = mStickerControllers [stickerId];

			Vector2 anchorPosition = sticker.GetComponent<RectTransform> ().anchoredPosition;
			fingerRectTransform.anchoredPosition = anchorPosition + offset;
			Finger.StartAnimation (anchorPosition);
		}

		private IEnumerator SendStickers (bool userWin)
		{
			RobotPlayer robotPlayer = Utils.GetRobotPlayer ();

			yield return new WaitForSeconds (1);

			if (robotPlayer.isRobotFromCloud) {
				int stickerIndex;
				float ran = Random.value;
				UserPlayerEvent evt = new UserPlayerEvent (STICKER_EVENT);
				float startTime = Time.fixedTime;

				// True gives sticker 0 or 3 and false gives 1 or 2, each with roughly even odds.
				if (userWin) {
					if (ran > 0.5f) {
						stickerIndex = 0;
					} else {
						stickerIndex = 3;
					}
				} else {
					if (ran > 0.5f) {
						stickerIndex = 1;
					} else {
						stickerIndex = 2;
					}
				}

				evt ["#"].AsInt = stickerIndex;

				// Replays the same event through OnRemotePlayerEvent at random gaps of 0 to 0.5 s
				// until 4 s of fixed time pass; at an average gap of 0.25 s that is about 16
				// flights.
				while (Time.fixedTime - startTime < 4f) {
					OnRemotePlayerEvent (evt);
					yield return new WaitForSeconds (0.5f * Random.value);
				}
			}
		}

		protected override void ReadyUpdate ()
		{
			base.ReadyUpdate ();
			if (mScaleObject != null) {
				Vector3 scale = mScaleObject.transform.localScale;

				// With a 0.25 s smooth time, a scale of 4 settles near 1 in about a second; y
				// copies x to keep the scale uniform.
				scale.x = Mathf.SmoothDamp (scale.x, 1f, ref mAcce, 0.25f);
				scale.y = scale.x;
				mScaleObject.transform.localScale = scale;
			}
		}

		protected override int localScore {
			get {
				UserPlayer localUserPlayer = Utils.GetLocalGamePlayer ();
				// The score at the player's own turn index, or 0 when there is no local player.
				return localUserPlayer != null ? localUserPlayer.GetScore(localUserPlayer.turnIndex) : 0;
			}
		}

		protected override int remoteScore {
			get {
				UserPlayer localUserPlayer = Utils.GetLocalGamePlayer ();
				RobotPlayer robotPlayer = Utils.GetRobotPlayer ();
				// The robot's score at the local player's turn index, falling back to index 0 when
				// there is no local player.
				return robotPlayer != null ? robotPlayer.GetScore (localUserPlayer != null ? localUserPlayer.turnIndex : 0) : 0;
			}
		}

		private void UpdateWinLostImage ()
		{
			UserPlayer user = Utils.GetLocalGamePlayer ();

			// All backgrounds are hidden first so just one ends up shown; on a tie without a draw
			// object, the win background is used.
			mLose.SetActive (false);
			mWin.SetActive (false);
			if (mDraw != null) {
				mDraw.SetActive (false);
			}

			string message;
			if (localScore > remoteScore) {
				mWin.SetActive (true);
				message = mMessageBundle.Get (@"win_show");
			} else if (localScore == remoteScore) {
				if (mDraw != null) {
					mDraw.SetActive (true);
				} else {
					mWin.SetActive (true);
				}
				message = mMessageBundle.Get (@"tie_show");
			} else {
				mLose.SetActive (true);
				message = mMessageBundle.Get (@"loser_show");
			}

			if (Config.isOfflineBattle) {
				StickerGroup.SetActive (false);
			} else {
				// SendStickers gets true when the local score does not beat the remote one, while
				// ShowFinger gets true when it does.
				StartCoroutine (SendStickers (localScore <= remoteScore));
				ShowFinger (localScore > remoteScore);
			}
			
			if (mTitle != null) {
				mTitle.text = message;
			}

			if (mGameName != null) {
				// Message key built from the lowercased scene name plus "_game".
				mGameName.text = mMessageBundle.Get (user.lastGameScene.ToLower () + "_game");
			}
		}

		public void OnLocalPlayerEvent (JSONClass node)
		{
			int evt = node [EVENT_TYPE_KEY].AsInt;
			switch (evt) {
			case STICKER_EVENT:
				if (Finger != null) {
					// Finger is set to null so later sticker events skip the destroy.
					Destroy (Finger.gameObject);
					Finger = null;
				}
				break;
			}
		}

		public void OnRemotePlayerEvent (JSONClass node)
		{
			int evt = node [EVENT_TYPE_KEY].AsInt;
			switch (evt) {
			case STICKER_EVENT:
				{
					int id = node ["#"].AsInt;
					// Ids with no matching sticker are ignored.
					if (mStickerControllers.ContainsKey (id)) {
						StickerController sc = mStickerControllers [id];
						sc.RemoteUserFly (sc.gameObject);
					}
				}
				break;
			}
		}

		protected override void OnDestroy ()
		{
			base.OnDestroy ();
			Physics.gravity = OldGravity;
		}
		
	}
}
