/*
 * Drives the countdown bar in online games. Start reads the duration from the TextEnd label and
 * measures the bar; once TimeStart sets a start time, Update passes the elapsed real time to
 * UpdateImpl every frame. UpdateImpl fades the bar from white to red over the second half, blinks
 * it in the last StartTwinkleRemainTime seconds, shows whole seconds left, and moves and resizes
 * the bar parts. At time out it spawns GameOver and destroys this component; with under ten
 * seconds left it may send one item event for a cloud robot or fake player. In local game mode the
 * object is deactivated.
 */
using UnityEngine;
using UnityEngine.UI;

using Quariro.BambooBattle;
using Quariro.BambooBattle.Item;
using Quariro.BambooBattle.Network;
using Quariro.BambooBattle.Robot;
using Quariro.Unity;

namespace Quariro.BambooBattle.UI
{
	public class TimeController : MonoBehaviour {
		private const int ITEM_EVENT = 14;

		private RectTransform numberBase;
		private Text numberText;
		private float baseWidth = 0f;
		private float timeRightInitialX;
		/// <summary>
		/// -1 means not started; Update does nothing until TimeStart sets a time.
		/// </summary>
		private float startTime = -1f;
		
		private float duration;
		private RectTransform timeRight;
		private RectTransform time;
		private Image timeLeftImage;
		private Image timeImage;
		private Image timeRightImage;
		private static Color FROM_COLOR = new Color (1, 1, 1, 1);
		private static Color TO_COLOR = new Color (1, 0, 0, 1);
		/// <summary>
		/// Makes the item check below fire at most once for this controller.
		/// </summary>
		private bool mItemUsed = false;

		public GameObject GameOver;
		public float StartTwinkleRemainTime = 5f; //unit: sec
		public float TwinkleTime = 1f/8f; //unit: sec
		private Color twinkleColorTo = FROM_COLOR;
		private Color twinkleColor = FROM_COLOR;
		
		private float mRemainingTime;

		private void Start()
		{
			if (!Config.isLocalGameMode) {
				numberBase = QuariroUtils.FindDescendant (gameObject, "NumberBase").GetComponent<RectTransform> ();
				numberText = QuariroUtils.FindDescendant (gameObject, "TextCurrent").GetComponent<Text> ();
			
				timeRight = QuariroUtils.FindDescendant (gameObject, "TimeRight").GetComponent<RectTransform> ();
				time = QuariroUtils.FindDescendant (gameObject, "Time").GetComponent<RectTransform> ();
				timeLeftImage = QuariroUtils.FindDescendant (gameObject, "TimeLeft").GetComponent<Image> ();
				timeImage = QuariroUtils.FindDescendant (gameObject, "Time").GetComponent<Image> ();
				timeRightImage = QuariroUtils.FindDescendant (gameObject, "TimeRight").GetComponent<Image> ();
			
				baseWidth = QuariroUtils.FindDescendant (gameObject, "Base").GetComponent<RectTransform> ().rect.width;
			
				// float.Parse throws if the label text is not a number.
				duration = float.Parse (QuariroUtils.FindDescendant (gameObject, "TextEnd").GetComponent<Text> ().text);
				timeRightInitialX = timeRight.anchoredPosition.x;
			
				// Subtracts the right cap's width so the bar's travel fits inside Base.
				baseWidth -= timeRight.rect.width;
			
				// Draws the full bar before the timer starts.
				UpdateImpl (0.0f);
				Debug.Log ("Time base width: " + baseWidth);
			} else {
				gameObject.SetActive (false);
			}
		}
		
		/// <summary>
		/// passTime is the elapsed time; from the assignment to mRemainingTime onward the value held
		/// is the remaining time.
		/// </summary>
		private void UpdateImpl (float passTime)
		{	
			float x;
			Color timeColor = FROM_COLOR;
			float midPoint = duration * 0.5f;
			
			if (passTime >= duration) {
				passTime = duration;
				
				// Time out
				Instantiate (GameOver);
				Destroy (this);
				
				Debug.Log ("Time out");
			}
			
			// While blinking, the target colour flips once green is within 0.05 of it. Otherwise,
			// with duration 60 and 40 s passed, the midpoint is 30, so the bar is a third of the
			// way to red.
			if (duration - passTime <= StartTwinkleRemainTime) {
				if (twinkleColorTo.g == 1 && twinkleColor.g >= 0.95f) {
					twinkleColorTo = TO_COLOR;
				} else if (twinkleColorTo.g == 0 && twinkleColor.g <= 0.05f) {
					twinkleColorTo = FROM_COLOR;
				}
				
				twinkleColor = timeColor = Color.Lerp (twinkleColor, twinkleColorTo, Time.deltaTime / TwinkleTime);
			}
			else if (passTime >= midPoint) {
				twinkleColor = timeColor = Color.Lerp (FROM_COLOR, TO_COLOR, (passTime - midPoint) / midPoint);
			}

			// From here on, passTime holds the remaining time.
			mRemainingTime = passTime = duration - passTime;

			/* if item not used and remaining 10 sec then send a Item 
			 * if remote is a robot or fake player and target is win
			 * randomly send a item
			 */
			if (!mItemUsed && mRemainingTime < 10 && !Config.isOfflineBattle && !Config.isLocalGameMode) {

				RobotPlayer remotePlayer = Utils.GetRobotPlayer ();
				UserPlayer localPlayer = Utils.GetLocalGamePlayer ();

				// Set before the player checks, so missing players still use up the one chance.
				mItemUsed = true;

				if (localPlayer != null && remotePlayer != null) {
					if (remotePlayer.isRobotFromCloud || remotePlayer.isFakePlayer) {
						if (remotePlayer.isTargetToWin) {
							UserPlayerEvent evt = new UserPlayerEvent (ITEM_EVENT);
							IType itemObject = ItemObject.RandomPick (QuariroUtils.activeSceneName, false);

							evt ["#"].AsInt = itemObject.id;

							localPlayer.BroadcastRemoteEvent (evt);
						}

					}
				}
			}
			// Rounds up, so 9.2 s remaining shows as 10.
			numberText.text = Mathf.CeilToInt (passTime).ToString ();
			
			// Animation time bar
			x = (passTime / duration) * baseWidth;
			// The number and the main bar move only while x exceeds half the right cap's starting
			// x.
			if (x - timeRightInitialX * 0.5f > 0) {
				Vector2 pos = numberBase.anchoredPosition;
				Vector2 size = time.sizeDelta;
				
				pos.x = x;
				numberBase.anchoredPosition = pos;
				
				size.x = x + timeRight.sizeDelta.x * 0.5f;
				time.sizeDelta = size;
			}
			
			Vector2 posRight = timeRight.anchoredPosition;
			posRight.x = x;
			timeRight.anchoredPosition = posRight;
			
			// Both caps are hidden once x drops below the right cap's starting position.
			if (x < timeRightInitialX) {
				timeRightImage.enabled = timeLeftImage.enabled = false;
			}
			
			timeRightImage.color = timeImage.color = timeLeftImage.color = timeColor;

		}

		private void TimeStart() 
		{
			// Real time since startup is unaffected by Time.timeScale.
			startTime = Time.realtimeSinceStartup;
		}

		private void Update () 
		{
			if (startTime >= 0) {
				float passTime = Time.realtimeSinceStartup - startTime;
				UpdateImpl (passTime);
			}
		}

		/// <summary>
		/// Returns the elapsed time, built back from the remaining time.
		/// </summary>
		public float passTime {
			get {
				// Derived from the remaining time stored by UpdateImpl.
				return duration - mRemainingTime;
			}
		}
	}
}
