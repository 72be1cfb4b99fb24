/*
 * Scripts the robot side of the Poker scene. StartGame resets both scores and starts Process. When
 * the local player is shown a target card, the robot picks a reply time from its score, the
 * player's score, the elapsed time, whether it is set to win, and any recent joker item. That
 * reply is then sent after a delay. Server score responses add to the robot's total, which is
 * reported to the remote side. Most of this runs only when the network manager is standalone and
 * neither local game mode nor offline battle mode is on.
 */
namespace Quariro.BambooBattle.Poker
{
	using UnityEngine;
	using System.Collections;

	using Quariro.Unity.Robot;
	using Quariro.Unity;
	using Quariro.BambooBattle;
	using Quariro.BambooBattle.Network;

	using SimpleJSON;

	public class PokerGameRobot : GameRobot {

		private const int MAX_SCORE = 30;
		private const int MIN_SCORE = 5;

		private bool mStarted = false;
		private int mLocalPlayerScore = 0;
		private int mScore = 0;
		private int mTurnIndex;

		private GameNetworkManager mNetworkManager;

		private float mJokerStartTime = -1;
		private float mStartTime;
		private UserPlayer mLocalPlayer;
		private GameMaster mGameMaster;

		public override void StartGame(int turnIndex, bool win)
		{
			mWin = win;
			mStarted = true;
			mLocalPlayerScore = 0;
			mScore = 0;
			mTurnIndex = turnIndex;

			// Process starts before mNetworkManager and mLocalPlayer are assigned. This works
			// because the coroutine first reads them only after its 3 s wait.
			StartCoroutine(Process());

			mNetworkManager = Utils.GetNetworkManager ();
			mStartTime = Time.realtimeSinceStartup;

			mLocalPlayer = Utils.GetLocalGamePlayer ();

			mGameMaster = FindObjectOfType<GameMaster> ();
		}

		public override void StopGame()
		{
			mStarted = false;
		}

		public override void OnMasterEventEx(JSONClass node) {

			if (mNetworkManager.isStandalone && !Config.isLocalGameMode && !Config.isOfflineBattle) {

				int eventId = JSONShortKeys.GetEventId (node);

				switch (eventId) {
				// Select card result
				case GameMasterEvent.EVENT_SELECT_SCORE_RESPONE:
					JSONClass me = new JSONClass();
					// The ")" value of the response is added to the running score, and the new
					// total is broadcast with this robot's turn index.
					mScore += node[")"].AsInt;
					JSONShortKeys.SetEventId(me, UserPlayerEvent.EVENT_UPDATE_SCORE);
					me["turnIndex"].AsInt = mTurnIndex;
					me["score"].AsInt = mScore;
					mLocalPlayer.BroadcastRemoteEvent (me);
					break;
					// Echo
				case GameMasterEvent.EVENT_ECHO:
					mGameMaster.Notify(node, false);
					break;
				}
			}
		}

		public override void OnRemotePlayerEventEx(JSONClass node) {

			int eventId = JSONShortKeys.GetEventId (node);

			switch (eventId) {
			case UserPlayerEvent.EVENT_UPDATE_SCORE:
				// The remote side's reported total replaces the robot's own score.
				mScore = node["score"].AsInt;
				break;
			}
		}

		private IEnumerator SendSelectEvent(JSONClass me) {

			// The delay is 0 in local or offline mode. Otherwise it is 0.5 s when the chosen time
			// is 0 or less, and 2 s when it is above 0.
			yield return new WaitForSeconds (Config.isLocalGameMode || Config.isOfflineBattle ? 0.0f : me ["time"].AsFloat <= 0 ? 0.5f : 2);
			mLocalPlayer.BroadcastRemoteEvent (me);
			mGameMaster.Notify(me, false);
		}

		public override void OnLocalPlayerEventEx(JSONClass node) {

			int eventId = JSONShortKeys.GetEventId (node);

			switch (eventId) {
			case UserPlayerEvent.EVENT_UPDATE_SCORE:
				mLocalPlayerScore = node["score"].AsInt;
				break;
			case UserPlayerEvent.EVENT_POKER_TARGET_SHOW:
				if (mNetworkManager.isStandalone && !Config.isLocalGameMode && !Config.isOfflineBattle) {
					JSONClass me;
					// The time defaults to 3, and 0 leads to the short delay. Example in the first
					// 20 s: with a winning goal, robot 10 against player 12 gives 0. With a losing
					// goal, robot 4 against player 12 gives 0, because 4 is below 12 - 5.
					float time = 3;

					me = new JSONClass();
					JSONShortKeys.SetEventId(me, UserPlayerEvent.EVENT_USER_SELECT);
					me ["#"].AsInt = JSONShortKeys.GetId (node);

					if (PassTime (mStartTime) < 20) {
						if (mWin) {
							// Goal is bigger
							if (mScore <= mLocalPlayerScore) {
								time = 0;
							}
						} else {
							// Goal is smaller
							if (mScore < mLocalPlayerScore - MIN_SCORE) { 
								time = 0;
							} else if (mScore >= mLocalPlayerScore) {
								time = 3;
							}
						}
					} else if (mWin) {

						// Goal is bigger

						if (mScore <= mLocalPlayerScore) {
							time = 0;
						} else if (mScore > mLocalPlayerScore + MIN_SCORE) {
							time = 3;
						}
					} else {
						// Goal is smaller
						if (mScore >= mLocalPlayerScore) {
							time = 3;
						} else if (mScore < mLocalPlayerScore - MIN_SCORE) { 
							time = 0;
						}
					}

					// These override the score cases: within 5 s of a joker item, or with the
					// robot's score above MAX_SCORE (30), the time is always 3.
					if (mJokerStartTime >= 0 && ( Time.fixedTime - mJokerStartTime) < 5.0f) {
						time = 3;
					} else if (mScore > MAX_SCORE) {
						time = 3;
					}

					me ["time"].AsFloat = time;

					StartCoroutine(SendSelectEvent(me));
				}
				break;
			case UserPlayerEvent.EVENT_USE_ITEM:
				{
					int itemId = node["#"].AsInt;

					switch (itemId) {
					case Item.TypePokerJoker.ID:
						// Uses fixedTime, the same clock as the check against mJokerStartTime.
						mJokerStartTime = Time.fixedTime;
						break;
					}
				}
				break;
			}
		}

		public override string sceneName {
			get {
				return "Poker";
			}
		}

		/// <summary>
		/// Measured in real time since startup, so it keeps counting while Time.timeScale is 0.
		/// </summary>
		private float PassTime(float startTime) {

			return Time.realtimeSinceStartup - startTime;
		}

		private IEnumerator Process () {

			// StopGame ends this loop by clearing mStarted, also during the wait. Each 3 s there is
			// a one-in-two chance of sending event 7.
			while (mStarted && !Config.isLocalGameMode && !Config.isOfflineBattle) {

				yield return new WaitForSeconds (3);

				if (mStarted && mNetworkManager.isStandalone && Random.value >= 0.5f) {
					mLocalPlayer.BroadcastRemoteEvent(new UserPlayerEvent(UserPlayerEvent.EVENT_POKER_USER_FAKE));

				}
			}
		}
	}
}
