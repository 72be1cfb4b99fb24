/*
 * Shows a floating coin change. StartAnimation moves the text one height below its rest position
 * at full opacity; Update eases it back up and, once within one unit, fades it out. Start must run
 * before AddCoins or AddCoinsWarning, since both use the Text it fetches.
 */
using UnityEngine;
using UnityEngine.UI;
using Quariro.Unity;

namespace Quariro.BambooBattle.UI.EarnCoins {
	public class AddNumberEffect : MonoBehaviour {
		public float UpTime = 0.125f;
		public float TwinkleTime = 0.25f;
		public Color PositiveNumberColor = Color.white;
		public Color NegativeNumberColor = Color.red;
		private RectTransform mTransform;
		private float mUpAcce;
		private float mAlphaAcce;
		private Text mText;
		private float mInitalY;
	
		// Use this for initialization
		void Start () {
			mTransform = GetComponent<RectTransform>();
			mText = GetComponent<Text>();
			mInitalY = mTransform.anchoredPosition.y;
		}
		
		// Update is called once per frame
		void Update () {
			if (Mathf.Abs(mTransform.anchoredPosition.y - mInitalY) > 1) {
				Vector2 position = mTransform.anchoredPosition;

				position.y = Mathf.SmoothDamp(position.y, mInitalY, ref mUpAcce, UpTime);
				mTransform.anchoredPosition = position;
			} else {
				Color color = mText.color;

				color.a = Mathf.SmoothDamp(color.a, 0, ref mAlphaAcce, TwinkleTime);
				mText.color = color;
			}
		}

		void StartAnimation() {
			Vector2 position = mTransform.anchoredPosition;
			
			position.y = mInitalY - mTransform.sizeDelta.y;
			mTransform.anchoredPosition = position;
			QuariroUtils.SetAlpha(mText, 1);
			// Zeroing the SmoothDamp velocities lets each new animation start fresh.
			mAlphaAcce = mUpAcce = 0;
		}

		public void AddCoinsWarning(string message) {
			mText.text = message;
			mText.color = NegativeNumberColor;
			StartAnimation();
		}

		public void AddCoins(int coins) {
			// A zero change is shown only in the EarnCoins scene.
			if (coins != 0 ||
			    "EarnCoins".Equals(QuariroUtils.activeSceneName)) {
				if (coins >= 0) {
					mText.text = "+" + coins;
					// In the Cave scene, gains of 3 or more are shown in yellow.
					if (string.Compare("Cave", QuariroUtils.activeSceneName) == 0 &&
					    coins >= 3) {
						mText.color = Color.yellow;
					} else {
						mText.color = PositiveNumberColor;
					}
				} else {
					// Integer formatting supplies the minus sign.
					mText.text = "" + coins;
					mText.color = NegativeNumberColor;
				}
				StartAnimation();
			}
		}
	}
}
