/*
 * Blinks the match text by easing its alpha between 0 and 1 until MatchDone is called. MatchDone
 * clears the text, pins alpha at 1 and stops the blinking. On the server side it also starts the
 * game scene. It then sends match reports tagged Server or Client, with 0 for a standalone network
 * manager and 1 otherwise.
 */
using UnityEngine;
using UnityEngine.UI;
using Quariro.BambooBattle.Network;
using Quariro.BambooBattle.Cloud;

namespace Quariro.BambooBattle.UI.Match
{
	public class Countdown : MonoBehaviour {

		Text mText;
		[HideInInspector]
		public GameObject Fight; 
		public float TwinkleCycleTime = 0.25f;

		// Use this for initialization
		void Start () {

			GameNetworkManager nm = Utils.GetNetworkManager();
			this.mText = GetComponent<Text>();

			if(nm != null){
				nm.gameObject.GetComponent<Cloud.Matcher>().UpdateMatchText();
			}
		}

		float mAcce = 0f;
		float mTargetAlpha = 0f;
		bool mMatchDone = false;

		public void MatchDone(){

			GameNetworkManager nm = Utils.GetNetworkManager();

			Color newColor = this.mText.color;

			this.mText.text = string.Empty;
			newColor.a = 1f;
			this.mText.color = newColor;
			this.mMatchDone = true;

			string typeString;
			// Only the server starts the game scene here; a client just records its role for the
			// reports.
			if (Utils.GetLocalGamePlayer().isServer) {
				Utils.StartGameScene ();
				typeString = "Server";
			}else{
				typeString = "Client";
			}


			if (nm.isStandalone) {
				GA.report ("Match", typeString, "OppType", 0);//standalone
				GA.report ("Match", typeString, string.Empty, 0);//standalone
			}else{
				GA.report ("Match", typeString, "OppType", 1);//net game
				GA.report ("Match", typeString, string.Empty, 1);//net game
			}





			GA.report("Match", "Done", null, 0);
		}
		
		void Update () {

			if(this.mMatchDone)
				return;

			Color newColor = mText.color;

			newColor.a = Mathf.SmoothDamp(newColor.a, mTargetAlpha, ref mAcce, this.TwinkleCycleTime);

			// The target flips to 1 once alpha falls below 0.05 and back to 0 once it rises above
			// 0.95, with the velocity cleared each time. Each half of the blink therefore takes
			// about TwinkleCycleTime.
			if(this.mTargetAlpha <= 0){
				if(this.mText.color.a < 0.05f){
					this.mTargetAlpha = 1f;
					this.mAcce = 0f;
				}
			}else if(this.mTargetAlpha >= 1f){
				if(this.mText.color.a > 0.95f){
					this.mTargetAlpha = 0f;
					this.mAcce = 0f;
				}
			}

			mText.color = newColor;
		}
	}
}
