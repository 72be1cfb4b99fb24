/*
 * Plays the opponent in the tower game by sending a score update at most once a second. The target
 * comes from the user's win rate, lowered by 1 or 2 when the robot should lose. After 20 seconds,
 * a robot meant to win keeps edging past the local score. mScore is the robot's score as heard
 * back through remote events; the local score and the move-fast item arrive through local events.
 */
using UnityEngine;
using System.Collections;
using SimpleJSON;
using Quariro.Unity.Robot;
using Quariro.BambooBattle.Network;
using Quariro.BambooBattle.Cloud;

namespace Quariro.BambooBattle.Tower {
	public class TowerGameRobot : GameRobot {
		private int mLocalPlayerScore;
		private int mScore;
		private bool mStarted;
		private int mTurnIndex; 
		private GameNetworkManager mNetworkManager;
		private bool mUseMoveFastItem;

		private const int MAX_SCORE = 30;
		private const int MIN_SCORE = 5;

		public override void StartGame(int turnIndex, bool win) {
			mWin = win;
			mStarted = true;
			mLocalPlayerScore = 0;
			mScore = 0;
			mTurnIndex = turnIndex;
			// Process reads mNetworkManager only after its first one-second wait, so assigning it
			// after starting the coroutine still works.
			StartCoroutine(Process());
			mNetworkManager = Utils.GetNetworkManager();
		}

		public override void StopGame() {
			mStarted = false;
		}

		public override void OnMasterEventEx(JSONClass node) {
		}

		public override void OnRemotePlayerEventEx(JSONClass node) {
			int eventId;
			
			eventId = JSONShortKeys.GetEventId(node);
			switch (eventId) {
			case UserPlayerEvent.EVENT_UPDATE_SCORE:
				mScore = node["score"].AsInt;
				break;
			}
		}

		public override void OnLocalPlayerEventEx(JSONClass node) {
			switch (JSONShortKeys.GetEventId(node)) {
			case UserPlayerEvent.EVENT_UPDATE_SCORE:
				mLocalPlayerScore = node["score"].AsInt;
				break;
			case UserPlayerEvent.EVENT_USE_ITEM:
				int itemId;
				
				itemId = node["#"].AsInt;
				switch (itemId) {
				case Item.TypeTowerMoveFast.ID:
					// Once the local player uses move-fast, the robot stops aiming to win.
					mWin = false;
					mUseMoveFastItem = true;
					break;
				}
				break;
			}
		}

		public override string sceneName {
			get {
				return "Tower";
			}
		}

		private float PassTime(float startTime) {
			return Time.realtimeSinceStartup - startTime;
		}

		IEnumerator Process() {
			float time = Time.realtimeSinceStartup;
			int score = 0;
			UserPlayer localPlayer = Utils.GetLocalGamePlayer();
			JSONClass node = new JSONClass();
			GameUser gameUser = Utils.GetGameUser();
			float winRate;
			int targetScore;
			// Integer Random.Range excludes the upper bound, so this is 1 or 2.
			int diffScore = Random.Range(1, 3);

			if (gameUser.numBattles <= 0) {
				winRate = 0;
			} else {
				winRate = (float) gameUser.winBattles / gameUser.numBattles;
			}
			// For example, 6 wins in 12 battles gives 15, or 13 or 14 when the robot should lose.
			targetScore = Mathf.RoundToInt(winRate * MAX_SCORE);
			if (!mWin) {
				targetScore -= diffScore;
			}
			while (mStarted) {
				yield return new WaitForSeconds(1);

				if (mUseMoveFastItem) {
					// Freezes the target at the score already reached.
					targetScore = mScore;
				}
				if (mNetworkManager.isStandalone && !Config.isLocalGameMode && !Config.isOfflineBattle) {
					if (PassTime(time) < 20) {
						if (mScore < targetScore) {
							score++;
						}
					} else {
						if (mWin && mScore < mLocalPlayerScore + diffScore) {
							score++;
						}				
					}
					// If the last heard score matches and is under 5, the robot steps up anyway.
					if (score == mScore && score < MIN_SCORE) {
						score++;
					}
					if (score > MAX_SCORE) {
						score = MAX_SCORE;
					}
					// Broadcasts only when the score differs from the last one heard.
					if (score != mScore) {
						JSONShortKeys.SetEventId(node, UserPlayerEvent.EVENT_UPDATE_SCORE);
						node["turnIndex"].AsInt = mTurnIndex;
						node["score"].AsInt = score;
						localPlayer.BroadcastRemoteEvent(node);
					}
				}
			}
		}
	}
}
