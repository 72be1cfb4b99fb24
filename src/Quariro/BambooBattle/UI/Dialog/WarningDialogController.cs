/*
 * Warning dialog whose title and body text are written into the descendants named Title and Text.
 * Destroy requests the delayed close and then raises OnDialogDestroyed.
 */
namespace Quariro.BambooBattle.UI.Dialog
{
	using Quariro.Unity;
	using UnityEngine.UI;
	using Quariro.Unity.UI.Dialog;

	public class WarningDialogController : DialogController
	{
		public event DialogEventHandler OnDialogDestroyed;

		public void SetTitle(string title){
			QuariroUtils.FindDescendant (gameObject, "Title").GetComponent<Text> ().text = title;
		}

		public void SetText(string text){
			QuariroUtils.FindDescendant (gameObject, "Text").GetComponent<Text> ().text = text;
		}

		public void Destroy(){
			DelayDestroy ();

			if (OnDialogDestroyed != null) {
				OnDialogDestroyed.Invoke ();
			}
		}
	}
}
