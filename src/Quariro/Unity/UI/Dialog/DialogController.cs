using System;
using System.Collections;
using UnityEngine;

namespace Quariro.Unity.UI.Dialog
{
	public delegate void DialogEventHandler();

	/// <summary>
	/// Base of the dialogs that QuariroUtils.ShowDialog opens.
	/// </summary>
	public class DialogController : MonoBehaviour
	{
		/// <summary>
		/// Closes the dialog on the next frame, so the caller and its listeners can still reach it this frame; the
		/// callback runs once the dialog is destroyed.
		/// </summary>
		protected void DelayDestroy(Action callback = null)
		{
			StartCoroutine(CloseNextFrame(callback));
		}

		private IEnumerator CloseNextFrame(Action callback)
		{
			yield return 0;
			Destroy(gameObject);
			if (callback != null)
			{
				callback();
			}
		}
	}
}
