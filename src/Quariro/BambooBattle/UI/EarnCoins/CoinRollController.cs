/*
 * Animates one reel of four coins. While rolling, Update advances the first coin along the
 * Start-to-End direction and lays the others behind it COIN_GAP apart. When the last coin reaches
 * End, it moves to the front, which makes the reel loop. After RollStop, the head eases back to
 * Start with SmoothDamp while the sound's pitch follows the remaining offset. RollStart and
 * RollStop broadcast the new state with RollIndex so the matching buttons toggle.
 */
namespace Quariro.BambooBattle.UI.EarnCoins
{
	using Quariro.Unity;
	using UnityEngine;
	using System.Collections.Generic;

	public class CoinRollController : MonoBehaviour
	{
		public int RollIndex;
		const int NUM_COINS = 4;
		/// <summary>
		/// Start picks the cycle time uniformly between MinCycleTime and MaxCycleTime; with the
		/// equal defaults it is always 0.5 seconds for one full Start-to-End length.
		/// </summary>
		public float MinCycleTime = 0.5f;
		public float MaxCycleTime = 0.5f;
		public float RollStopTime = 2.5f;
		List<Coin> mCoins = new List<Coin> ();
		RectTransform mEndTransform;
		RectTransform mStartTransform;
		float mRollLength;
		bool mRolling = false;
		float mCycleTime;
		float mRollVelocity;
		Quariro.Unity.Audio.AudioEffectPlayer mAudioEffectPlayer;

		// Use this for initialization
		void Start () {
			mEndTransform = QuariroUtils.FindDescendant (gameObject, "End").GetComponent<RectTransform> ();
			mStartTransform = QuariroUtils.FindDescendant (gameObject, "Start").GetComponent<RectTransform> ();

			for(int i = 0 ; i < NUM_COINS ; i++) {
				mCoins.Add (new Coin (QuariroUtils.FindDescendant (gameObject, "Image" + (i + 1))));
			}

			// Signed length, so its sign sets the roll direction; for example, Start y 0 and End y
			// -867 with a 0.02-second frame and 0.5-second cycle move the head -34.68 that frame.
			mRollLength = mEndTransform.anchoredPosition.y - mStartTransform.anchoredPosition.y;
			mCycleTime = (MaxCycleTime - MinCycleTime) * Random.value + MinCycleTime;
			mAudioEffectPlayer = GetComponent<Quariro.Unity.Audio.AudioEffectPlayer> ();
		}

		void SyncRoll(){
			for (int i = 1; i < mCoins.Count; i++) {
				mCoins [i].y = mCoins [i - 1].nextY;
			}
		}

		void Update(){
			if (mRolling) {
				mCoins [0].y += mRollLength * (Time.deltaTime / mCycleTime);

				SyncRoll ();

				Coin cycleCoin;
				Coin head = mCoins [0];

				cycleCoin = mCoins [mCoins.Count - 1];

				// The last coin is the furthest along; once it passes End it is moved to the
				// front.
				if (cycleCoin.y <= mEndTransform.anchoredPosition.y) {
					mCoins.RemoveAt (mCoins.Count - 1);
					mCoins.Insert (0, cycleCoin);

					// Placed one gap ahead of the former head so the spacing stays even.
					cycleCoin.y = head.previousY;
				}
			} else {
				mCoins [0].y = Mathf.SmoothDamp (mCoins [0].y, mStartTransform.anchoredPosition.y, ref mRollVelocity, RollStopTime);
				SyncRoll ();

				if (mAudioEffectPlayer.isPlaying) {
					// Pitch is the head's offset from Start in coin gaps; for example, an offset
					// of 144.5 gives 0.5, and the sound stops once the offset is under 0.1.
					mAudioEffectPlayer.pitch = (mCoins [0].y - mStartTransform.anchoredPosition.y) / Coin.COIN_GAP;

					if (Mathf.Abs (mStartTransform.anchoredPosition.y - mCoins [0].y) < 0.1f) {
						mAudioEffectPlayer.Stop ();
					}
				}
			}
		}

		public void RollStart() {
			int i = 0;

			List<Coin> orderedCoins = new List<Coin> ();

			orderedCoins.AddRange (mCoins);
			// Coins get types 0 to 3 by their fixed random priority. Sorting a copy leaves the
			// reel order unchanged.
			orderedCoins.Sort ((Coin x, Coin y) => {
				return x.priority.CompareTo(y.priority);
			});

			foreach(Coin coin in orderedCoins) {
				coin.type = i++;
			}

			mRolling = true;
			BroadcastRollUpdated ();

			mAudioEffectPlayer.pitch = 1;
			mAudioEffectPlayer.Play ();
		}

		public void RollStop() {
			mRolling = false;
			BroadcastRollUpdated ();
		}

		void BroadcastRollUpdated(){
			string message;

			if (mRolling) {
				message = "RollEnabled";
			} else {
				message = "RollDisabled";
			}

			transform.root.gameObject.BroadcastMessage (message, RollIndex);
		}

		public bool isRolling{
			get{
				return mRolling;
			}
		}

		/// <summary>
		/// The result is the coin at index 1, the second in reel order.
		/// </summary>
		public int type{
			get{
				return mCoins [1].type;
			}
		}
	}
}
