/*
 * Acts as a splash mask. With no game user yet, the mask becomes opaque and topmost while the logo
 * fades in. ReadyStart, called by the base class, waits ShowTime, hides the logo, fades the mask
 * out, broadcasts "Ready" under Root and destroys itself. When a game user already exists, "Ready"
 * is broadcast at once and the mask is removed.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

using Quariro.Unity;

namespace Quariro.BambooBattle.UI.Home
{
	public class FadeInMask : GameBehaviour
	{
		public GameObject LogoImage;
		public GameObject Root;
		public float ShowTime = 3;
		public float FadeInTime = 1;

		private Image mImage;
		/// <summary>
		/// Velocity state for Mathf.SmoothDamp, shared by both fades.
		/// </summary>
		private float mVelocity;

		override protected void Start() {
			base.Start();
			if (Utils.GetGameUser() == null) {
				GetComponent<Image>().SetAlpha(1);
				transform.SetAsLastSibling();
				StartCoroutine(FadeInLogo());
			} else {
				Root.BroadcastMessage("Ready");
				Destroy(gameObject);
			}
		}

		override protected void ReadyStart() {
			mImage = GetComponent<Image>();
			StartCoroutine(FadeOut());
		}

		private IEnumerator FadeInLogo() {
			Image logoImage = LogoImage.GetComponent<Image>();
			float alpha = logoImage.color.a;
			while (true) {
				yield return 0;
				alpha = Mathf.SmoothDamp(alpha, 1, ref mVelocity, FadeInTime);
				logoImage.SetAlpha(alpha);
				// SmoothDamp only approaches its target, so the fade stops at 0.95 and does not
				// wait for exactly 1.
				if (alpha >= 0.95f) {
					break;
				}
			}
		}

		private IEnumerator FadeOut() {
			yield return new WaitForSeconds(ShowTime);
			LogoImage.SetActive(false);
			float alpha = mImage.color.a;
			while (true) {
				yield return 0;
				alpha = Mathf.SmoothDamp(alpha, 0, ref mVelocity, FadeInTime);
				mImage.SetAlpha(alpha);
				// Likewise, the fade-out stops below 0.05, and the page gets "Ready" only after
				// that.
				if (alpha < 0.05f) {
					break;
				}
			}
			Root.BroadcastMessage("Ready");
			Destroy(gameObject);
		}

		override protected void ReadyUpdate() {
		}
	}
}
