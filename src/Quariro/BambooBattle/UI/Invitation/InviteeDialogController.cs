/*
 * Invitation prompt shown to the invited player. It shows the inviter's name, the coin stake and
 * the opponent, counts down once per second, and reports accept or cancel through the callback
 * given to SetTargetUser. A timeout removes the dialog without calling that callback.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

using Quariro.Unity;
using Quariro.Unity.UI.Dialog;

using System;

namespace Quariro.BambooBattle.UI.Invitation
{
	public class InviteeDialogController : DialogController {	
		public float Timeout = 10;

		public float ReadyTime = 3;

		public GameObject Title;

		public GameObject Countdown;

		private float mRemainTime;

		private Action<bool> mAction;

		void Start() {
			mRemainTime = Timeout;
			StartCoroutine (WaitTimeout());
		}

		/// <summary>
		/// With Timeout 10 the label shows 10, 9, down to 0, and the loop ends once the count
		/// reaches -1, about 11 seconds. ShowMessageAndDestroy shortens this by resetting the count
		/// to ReadyTime while the loop is running.
		/// </summary>
		public IEnumerator WaitTimeout(){
			do{
				Countdown.GetComponent<Text>().text = mRemainTime.ToString();
				yield return new WaitForSeconds(1);
				mRemainTime--;
			}while(mRemainTime>=0);
			
			DelayDestroy();
		}

		public void SetTargetUser(string name, int spentCoins, string oppName, Action<bool> action){
            mAction = action;

			Title.GetComponent<Text>().text = QuariroUtils.GetMessageBundle().Get("invite_popup_paragraph", new []{name, spentCoins.ToString(), oppName});
		}

		public void ShowMessageAndDestroy(string text){
			Title.GetComponent<Text>().text = text;
			mRemainTime = ReadyTime;
		}

		public void Accept(){
            if (mAction != null)
            {
                mAction(true); 
            }
			DelayDestroy ();
		}

		public void Cancel(){
            if (mAction != null)
            {
                mAction(false); 
            }
            DelayDestroy();
		}
    }
}
