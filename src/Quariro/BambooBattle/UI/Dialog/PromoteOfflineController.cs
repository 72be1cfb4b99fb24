/*
 * Dialog asking whether to send an offline battle invitation to a user. Setting user stores that
 * user and writes a localized message naming them into the Description child. Accept hands
 * DelayDestroy a callback that sends the invite through the push service if a user was set. Cancel
 * only reports and closes.
 */
namespace Quariro.BambooBattle.UI.Dialog
{
	using UnityEngine.UI;
	using Parse;
	using Quariro.BambooBattle.Cloud;
	using Quariro.Unity;
	using Quariro.Unity.UI.Dialog;

	public class PromoteOfflineController : DialogController
	{
		ParseObject mUser;

		public void Accept(){
			GA.report ("Invitation", "Dialog", "OfflineBattle", 0);

			// The invite is not sent here; it is sent from the callback given to DelayDestroy.
			DelayDestroy (()=>{
				if(mUser!=null){
					Utils.GetPushService().OfflineInvite(mUser);
				}
			});
		}

		public void Cancel(){
			GA.report ("Invitation", "Dialog", "CancelOfflineBattle", 0);

			DelayDestroy ();
		}

		public ParseObject user{
			set{
				mUser = value;
				QuariroUtils.FindDescendant (gameObject, "Description").GetComponent<Text> ().text = QuariroUtils.GetMessageBundle ().Get ("promote_offline_dialog_description",new string[]{GameUser.GetDisplayName(mUser)});
			}
		}
	}
}
