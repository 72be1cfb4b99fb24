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
			// Kept across scene loads, so the Destroy at the end of FadeOut is what removes it.
			DontDestroyOnLoad(gameObject);
		}

		// Use this for initialization
		void Start () {
			StartCoroutine (FadeOut ());
		}


		IEnumerator FadeOut()
		{
			yield return new WaitForSeconds (KeepTime);
			float acc1 = 0.0f;
			float acc2 = 0.0f;
			Color c1 = TextComponent.color;
			Color c2 = Background.color;

			// Only the text alpha ends the loop; once it drops below 0.05 the toast is destroyed,
			// whatever alpha the background still has.
			while(c1.a >= 0.05f) { // epsilon difference
				c1.a = Mathf.SmoothDamp (c1.a, 0.0f, ref acc1, FadeOutTime);
				c2.a = Mathf.SmoothDamp (c2.a, 0.0f, ref acc2, FadeOutTime);
				TextComponent.color = c1;
				Background.color = c2;
				yield return 0;
			}

			Destroy (gameObject);
		}

		public string text {
			set { TextComponent.text = value;}
		}
	}
}
