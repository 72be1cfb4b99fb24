/*
 * Runs an assignable callback on pointer release and plays ClickClip on a freshly instantiated
 * copy of TemporaryAudioPlayer.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Quariro.Unity;
using Quariro.Unity.Audio;

namespace Quariro.BambooBattle.UI {
	public class PointerClickController : MonoBehaviour, IPointerUpHandler {
		Vector2 mStartPos;

		System.Action mAction;

		public GameObject TemporaryAudioPlayer;
		public AudioClip ClickClip;

		public System.Action action{
			set{
				this.mAction = value;
			}
		}

		public void OnPointerUp(PointerEventData data){

			if(mAction != null)
				mAction();

			// A new player object is made on every release, and the sound plays whether or not a
			// callback was set.
			GameObject holder = GameObject.Instantiate(TemporaryAudioPlayer);
			TemporalAudioEffectPlayer tempPlayer = holder.GetComponent<TemporalAudioEffectPlayer>();

			tempPlayer.Play(ClickClip);
		}
	}
}
