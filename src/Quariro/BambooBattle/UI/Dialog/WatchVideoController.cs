/*
 * Dialog asking whether to watch a video. Accept and Cancel raise OnDialogEvent with true or false
 * before requesting the delayed close, so listeners run before the close begins.
 */
namespace Quariro.BambooBattle.UI.Dialog
{
	using Quariro.Unity.UI.Dialog;
	using UnityEngine;

	public class WatchVideoController : DialogController
	{
		public delegate void OnDialogEventHandler(bool accepted);
		public event OnDialogEventHandler OnDialogEvent;

		// Use this for initialization
		void Start () {
			
		}

		public void Accept(){
			if (OnDialogEvent != null) {
				OnDialogEvent.Invoke (true);
			}
			DelayDestroy ();
		}

		public void Cancel(){
			if (OnDialogEvent != null) {
				OnDialogEvent.Invoke (false);
			}
			DelayDestroy ();
		}
	}
}
