/*
 * Drives a single-use item button during a match. ReadyStart picks a random item type for the
 * active scene unless one is already set. It destroys the button when no item is picked, the
 * battle is offline, or the opponent's build fails the item-support check. Trigger works once, and
 * only after the game has started: it sends a use-item event to the opponent, records the use on
 * the user, then plays the animation and sound and reports the elapsed match time.
 */
using UnityEngine;
using UnityEngine.UI;

using Quariro.Unity;
using Quariro.Unity.Audio;
using Quariro.BambooBattle.Item;
using Quariro.BambooBattle.Robot;
using Quariro.BambooBattle.Network;

namespace Quariro.BambooBattle.UI
{
	public class GameItemController : GameBehaviour
	{
		public GameObject TemporalAudioEffectPlayer;
		public AudioClip ButtonClip;

		public Animator AnimatorController;
		public Image Icon;

		private IType mItemType;
		private GameStates mGameStates;
		private bool mIsTriggered;

		override protected void ReadyStart() {
			mGameStates = Utils.GetGameStates();
			if (mItemType == null) {
				mItemType = mGameUser.RandomPick(QuariroUtils.activeSceneName);
			}
			if (mItemType == null || Config.isOfflineBattle || !IsOppSupportItem()) {
				Destroy(gameObject);
			} else {
				Icon.sprite = mItemType.icon;
			}
		}

		/// <summary>
		/// The version text before the first "-" is read as a version (major.minor) and compared
		/// with 1.37. Any parse failure, including a version with no "-", counts as supported.
		/// </summary>
		private bool IsOppSupportItem() {
			RobotPlayer robotPlayer = Utils.GetRobotPlayer();
			bool support = false;
			try {
				// Fake players and robots from the cloud always count as supported; a real player
				// with no bundleVersion does not. For example, "1.37.2-x" gives 1.37.2, which is
				// at least 1.37, while "1.36-x" gives 1.36 and is rejected.
				if (robotPlayer.isFakePlayer || robotPlayer.isRobotFromCloud) {
					support = true;
				} else {
					string version = null;
					if (robotPlayer.parseUser.TryGetValue("bundleVersion", out version)) {
						if (new System.Version(version.Substring(0, version.IndexOf("-"))) >= new System.Version(1, 37)) {
							support = true;
						} else {
							support = false;
						}
					} else {
						support = false;
					}
				}
			} catch (System.Exception e) {
				Debug.LogError("Unknown exception: " + e);
				Quariro.BambooBattle.Cloud.GA.exception(e);
				// Whatever fails here is logged and reported, and the item is kept.
				support = true;
			}
			return support;
		}

		public void Trigger() {
			// mIsTriggered makes this run once; a press before the game starts does nothing and
			// can be repeated later.
			if (!mIsTriggered && mItemType != null && mGameStates.IsGameStarted()) {
				UserPlayer gamePlayer = Utils.GetLocalGamePlayer();
				float passTime = 0f;
				TimeController timeController = FindObjectOfType<TimeController>();
				if (timeController != null) {
					// With no TimeController the reported time is 0; otherwise it is rounded to
					// whole units for the report.
					passTime = timeController.passTime;
				}
				mIsTriggered = true;
				if (gamePlayer != null) {
					UserPlayerEvent e = new UserPlayerEvent(UserPlayerEvent.EVENT_USE_ITEM);
					// The item id goes under the "#" key of the event.
					e["#"].AsInt = mItemType.id;
					gamePlayer.SendEvent(e, Quariro.BambooBattle.Network.NetworkEvent.QosType.Reliable);
				}
				mGameUser.UseItem(mItemType);

				AnimatorController.PlayInFixedTime("Use");
				Instantiate(TemporalAudioEffectPlayer).GetComponent<TemporalAudioEffectPlayer>().Play(ButtonClip);
				Quariro.BambooBattle.Cloud.GA.report("Item", "Use", mItemType.id.ToString(), Mathf.RoundToInt(passTime));
			}
		}
	}
}
