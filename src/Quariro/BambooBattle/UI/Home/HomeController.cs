/*
 * Runs the home page. ReadyStart finds the clouds and fight button, enables Fight only when coins
 * reach DefaultCoin, places the options panel, clears the local and offline modes and counts this
 * visit. It also lights earned stars and shows how many full star rows exceed the slots. Ready
 * either animates newly earned stars or, on every third visit, shows an advertisement. ReadyUpdate
 * scrolls the clouds, and Fight checks the connection first when the user is offline.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

using PowerUI;
using Parse;

using Quariro.Unity;
using Quariro.Unity.Nitron;
using Quariro.Unity.UI.Dialog;
using Quariro.BambooBattle.Cloud;
using Quariro.BambooBattle.UI.Dialog;

namespace Quariro.BambooBattle.UI.Home
{
	public class HomeController : PageController
	{
		public RectTransform OptionsBackground;
		public GameObject WarningDialog;
		public GameObject AdvertismentMask;
		public GameObject[] Stars;
		public GameObject RedDot;

		private GameObject[] clouds;
		private GameObject cloud1;
		private GameObject cloud2;
		private GameObject cloud3;
		private GameObject fightButton;
		/// <summary>
		/// Pixels per frame for each cloud, in the same order as the clouds array.
		/// </summary>
		private int[] speeds = {3, 4, 5};

		/// <summary>
		/// Static, so the count lasts across scene loads; visits 1, 4, 7 and so on pass the
		/// advertisement check in Ready.
		/// </summary>
		private static int mHomeShowCount = 0;

		override protected void ReadyStart() {
			cloud1 = GameObject.Find("cloud1");
			cloud2 = GameObject.Find("cloud2");
			cloud3 = GameObject.Find("cloud3");

			// Integer division; for example, with 5 star slots, 12 stars give 2.
			int numItemStarsNotShow = Mathf.FloorToInt(mGameUser.numItemStars / Stars.Length);

			clouds = new GameObject[]{cloud1, cloud2, cloud3};
			fightButton = GameObject.Find("fightButton");
			updateButtonStates();
			UpdateNumber();

			Quariro.BambooBattle.Config.isLocalGameMode = false;
			Quariro.BambooBattle.Config.isOfflineBattle = false;

			mHomeShowCount++;

			for (int i = 0; i < Stars.Length; i++) {
				// Only the first numItemStars slots are lit; any extra stars show up only in the
				// red-dot count.
				if (i < mGameUser.numItemStars) {
					QuariroUtils.FindDescendant(Stars[i], "Star").SetActive(true);
				}
			}
			if (numItemStarsNotShow <= 0) {
				RedDot.SetActive(false);
			} else {
				RedDot.GetComponentInChildren<Text>().text = numItemStarsNotShow.ToString();
			}
		}

		public void UpdateNumber() {
			if (QuariroUtils.IsFBLoggedIn || !Quariro.BambooBattle.Config.isFacebookEnabled) {
				OptionsBackground.anchoredPosition = new Vector2(-117, OptionsBackground.anchoredPosition.y);
			} else {
				OptionsBackground.anchoredPosition = new Vector2(0, OptionsBackground.anchoredPosition.y);
			}
		}

		public void Ready() {
			if (Quariro.BambooBattle.Config.lastShowStars != mGameUser.numItemStars) {
				for (int i = 0; i < Stars.Length; i++) {
					// Only the slots between the last shown count and the current count slide in;
					// for example, going from 2 to 4 animates slots 2 and 3. An advertisement is
					// not considered on this call.
					if (i >= Quariro.BambooBattle.Config.lastShowStars && i < mGameUser.numItemStars) {
						QuariroUtils.FindDescendant(Stars[i], "Star").GetComponent<Animator>().PlayInFixedTime("SlideIn");
					}
				}
				Quariro.BambooBattle.Config.lastShowStars = mGameUser.numItemStars;
			} else if (mGameUser != null && mHomeShowCount % 3 == 1) {
				string advertisementHtml = mGameUser.PopAdvertisement();
				if (!string.IsNullOrEmpty(advertisementHtml)
					&& FindObjectOfType<DialogController>() == null) {
					QuariroUtils.ShowDialog(AdvertismentMask);
					StartCoroutine(ShowAdvertisement(advertisementHtml));
				}
			}
		}

		private IEnumerator ShowAdvertisement(string html) {
			// The mask dialog is given one frame before PowerUI renders the HTML.
			yield return 0;
			PowerUI.UI.FilterMode = FilterMode.Trilinear;
			PowerUI.UI.TextFilterMode = FilterMode.Trilinear;
			PowerUI.UI.OnGetSecurityDomain = delegate() {
				return new QuariroSecurityDomain();
			};
			PowerUI.UI.Html = html;
		}

		private void updateButtonStates() {
			bool enabled = mGameUser.coins >= Quariro.BambooBattle.Config.DefaultCoin;
			if (fightButton != null) {
				Button button = fightButton.GetComponent<Button>();
				button.interactable = enabled;
			}
		}

		override protected void ReadyUpdate() {
			if (clouds != null) {
				RectTransform rectTransform;
				int index = 0;
				foreach (GameObject cloud in clouds) {
					rectTransform = cloud.GetComponent<RectTransform>();
					// A cloud at or past 2048, or below -2048, jumps back to -2048; for example,
					// at speed 3, x = 2047 moves to 2050 and is reset on the next frame.
					if (rectTransform.anchoredPosition.x >= 2048f || rectTransform.anchoredPosition.x < -2048f) {
						rectTransform.anchoredPosition = new Vector2(-2048, rectTransform.anchoredPosition.y);
					} else {
						rectTransform.anchoredPosition = new Vector2(
							rectTransform.anchoredPosition.x + speeds[index], rectTransform.anchoredPosition.y);
					}
					index++;
				}
			}
		}

		public void Fight() {
			MainActionQueue queue = Utils.GetActionQueue();
			System.Action passAction = delegate() {
				// Any opponent and invitation are cleared before the scene loads.
				mGameUser.oppUserObject = null;
				mGameUser.isInvitation = false;
				GetComponent<SceneLoader>().LoadScene();
			};
			System.Action rejectAction = delegate() {
				WarningDialogController wdc = QuariroUtils.ShowDialog(WarningDialog).GetComponent<WarningDialogController>();
				wdc.SetTitle(mMessageBundle.Get("no_network_title"));
				wdc.SetText(mMessageBundle.Get("no_network_desc"));
			};
			// An offline user must first pass the "TestConnection" cloud call. The result is
			// handled on the action queue, and a failure or cancellation shows the no-network
			// warning instead of loading.
			if (mGameUser.isOffline) {
				ParseCloud.CallFunctionAsync<System.Collections.Generic.IDictionary<string, bool>>("TestConnection", null).ContinueWith(t => {
					queue.InvokeLater(() => {
						if (t.IsCanceled || t.IsFaulted) {
							rejectAction();
						} else {
							passAction();
						}
					} );
				});
			} else {
				passAction();
			}
		}
	}
}
