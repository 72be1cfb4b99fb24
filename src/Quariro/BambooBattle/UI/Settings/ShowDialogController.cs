/*
 * Opens the assigned dialog only when the user is not logged into Facebook; otherwise Show does
 * nothing.
 */
using UnityEngine;
using Facebook;

namespace Quariro.BambooBattle.UI.Settings
{
	public class ShowDialogController : MonoBehaviour
	{
		public GameObject Dialog;
		public void Show()
		{
		    if (!Quariro.Unity.QuariroUtils.IsFBLoggedIn && Dialog != null)
			{
				Dialog.SetActive (true);
			}
		}
	}
}
