/*
 * Waiting dialog for the player who sent an invitation. It keeps the screen awake, counts down
 * from Timeout, and reveals an offline-battle button after 10 seconds. Every exit goes through the
 * private Destroy, which restores the system sleep setting, returns the game user to the menu
 * state, deletes the match room and runs the cancel action before the dialog's delayed
 * destruction.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

using Quariro.Unity;
using Quariro.Unity.UI.Dialog;
using Parse;

using System;

using Quariro.BambooBattle.Cloud;

namespace Quariro.BambooBattle.UI.Invitation
{
	public class InviterDialogController : DialogController {
		public float Timeout = 30;

		public float ReadyTime = 3;

		public GameObject Title;

		public GameObject Countdown;

		public GameObject PromoteOfflineDialog;

		public Button OfflineButton;

		private float mRemainTime;

		private Action mCancelAction;

		private ParseObject mMatchRoom;

		private ParseObject mTarget;

		private bool mIsCancel;

		void Start() {
			mRemainTime = Timeout;
			Screen.sleepTimeout = UnityEngine.SleepTimeout.NeverSleep;
			StartCoroutine (WaitTimeout());
			StartCoroutine (ActiveOfflineButton());
		}

		private IEnumerator ActiveOfflineButton(){
			yield return new WaitForSeconds(10);
			OfflineButton.gameObject.SetActive(true);
		}

		public IEnumerator WaitTimeout(){
			do{
				Countdown.GetComponent<Text>().text = mRemainTime.ToString();
				yield return new WaitForSeconds(1);
				mRemainTime--;

				// With Timeout 30 this fires just after the label has shown 4, so the title
				// switches to the timeout notice for the last stretch. It only fires when
				// SetTargetUser supplied a target.
				if(mRemainTime==3 && mTarget != null){
					Title.GetComponent<Text>().text = QuariroUtils.GetMessageBundle().Get("inviter_timeout_desc", new []{GameUser.GetDisplayName(mTarget)});
				}
			}while(mRemainTime>=0);
			// A timeout offers an offline battle, but not after ShowMessageAndDestroy, which marks
			// the run as cancelled.
			if(mIsCancel){
				Destroy();
			}else{
				Destroy(() => {
                    QuariroUtils.ShowDialog(PromoteOfflineDialog).GetComponent<Dialog.PromoteOfflineController>().user = mTarget;
                });
			}
		}

		public void SetTargetUser(ParseObject target, Action cancelAction){
            mCancelAction = cancelAction;
			if(target != null){
				mTarget = target;
				Title.GetComponent<Text>().text = QuariroUtils.GetMessageBundle().Get("inviter_desc", new []{GameUser.GetDisplayName(target)});
			}
		}

		/// <summary>
		/// Resets the countdown to ReadyTime, so the message stays up for that many seconds before
		/// WaitTimeout ends the dialog.
		/// </summary>
		public void ShowMessageAndDestroy(string text){
			Title.GetComponent<Text>().text = text;
			mRemainTime = ReadyTime;
			mIsCancel = true;
		}

		public void SetMatchRoom(ParseObject matchRoom){
			mMatchRoom = matchRoom;
		}
		
		public void OfflineBattle(){
			BambooBattle.Cloud.GA.report("Invitation", "Dialog", "OfflineBattle");

			Destroy(() => {
				Utils.GetPushService().OfflineInvite(mTarget);
			});
		}

		/// <summary>
		/// Shared teardown for timeout, Close and OfflineBattle. The match-room deletion is started
		/// without waiting for it to finish, and a missing room only logs a warning.
		/// </summary>
		private void Destroy(Action callback = null){
			var gameUser = Utils.GetGameUser();

			Screen.sleepTimeout = UnityEngine.SleepTimeout.SystemSetting;

			if(gameUser != null){
				gameUser.state = GameUser.STATE_MENU;
			}

			if(mMatchRoom != null){
				mMatchRoom.DeleteAsync();
			}else{
				Debug.LogWarning("No match room");
			}

            if (mCancelAction != null)
            {
                mCancelAction();
            }

            DelayDestroy(callback);
		}

		public void Close(){
			BambooBattle.Cloud.GA.report("Invitation", "Dialog", "Cancel");
			Destroy (); 
		}
	}
}
