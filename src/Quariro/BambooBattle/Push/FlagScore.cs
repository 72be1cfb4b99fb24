/*
 * Holds a flag's score in the public Score field, read through score. PlayAudio plays the
 * AudioEffectPlayer taken from the same object in Start.
 */
namespace Quariro.BambooBattle.Push {
	using UnityEngine;

	using Quariro.Unity.Audio;

	public class FlagScore : MonoBehaviour {

		private AudioEffectPlayer audioEffectPlayer;

		public int Score = 1;

		// Use this for initialization
		void Start () {
			audioEffectPlayer = GetComponent<AudioEffectPlayer> ();
		}

		public int score {
			get {
				return Score;
			}
		}

		public void PlayAudio () {
			audioEffectPlayer.Play ();
		}
	}
}
