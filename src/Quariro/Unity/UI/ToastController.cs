/*
 * Shows a toast that outlives scene loads: after Start it waits KeepTime seconds, then each frame
 * eases text and background alpha toward zero and finally destroys its GameObject.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

namespace Quariro.Unity.UI {
	public
	class ToastController : MonoBehaviour {

		public Text 		TextComponent;
		public Image 		Background;

		public float KeepTime = 3.5f;
		public float FadeOutTime = 1.0f;

		void Awake()
		{
			DontDestroyOnLoad(gameObject);
		}

		// Use this for initialization
		void Start () {
			StartCoroutine (FadeOut ());
		}


		IEnumerator FadeOut()
		{
			yield return new WaitForSeconds (KeepTime);
			float textAlphaVelocity = 0.0f;
			float backgroundAlphaVelocity = 0.0f;
			Color textColor = TextComponent.color;
			Color backgroundColor = Background.color;

			// SmoothDamp only approaches zero gradually, so the loop ends at a threshold, checked
			// on the text alpha alone.
			while(textColor.a >= 0.05f) { // epsilon difference
				// FadeOutTime is the smoothing time, roughly how long the fade takes.
				textColor.a = Mathf.SmoothDamp (textColor.a, 0.0f, ref textAlphaVelocity, FadeOutTime);
				backgroundColor.a = Mathf.SmoothDamp (backgroundColor.a, 0.0f, ref backgroundAlphaVelocity, FadeOutTime);
				TextComponent.color = textColor;
				Background.color = backgroundColor;
				yield return 0;
			}

			Destroy (gameObject);
		}

		public string text {
			set { TextComponent.text = value;}
		}
	}
}
