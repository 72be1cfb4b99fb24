/*
 * Colours the player's score text green, red or white by comparing it with the opponent's
 * displayed score, and flashes the Outline when the local side scores. OnScoreUpdate sets the
 * colour and, for a local nonzero gain, jumps outline alpha to MaxAlpha with the velocity reset.
 * Update then eases alpha toward mTargetAlpha with SmoothDamp, capped at MaxAlpha, so the flash
 * fades over roughly EffectTime. In local game mode, Start enlarges and recentres the score
 * instead, and updates only force a white outline.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Quariro.BambooBattle.UI {
	public class LocalScoreController : MonoBehaviour {

		[HideInInspector]
		public RectTransform Transform;

		public float MaxAlpha = 0.2509804f;
		public float EffectTime = 0.5f;

		Text mUserScore;
		Text mOppScore;
		Outline mOutline;


		// Use this for initialization
		void Start () {
			this.mUserScore = GameObject.Find("PlayerScore").GetComponent<Text>();

			GameObject oppScore = GameObject.Find("OtherScore");
			if(oppScore != null){
				this.mOppScore = oppScore.GetComponent<Text>();
			}

			this.mOutline = GetComponent<Outline>();

			if(Config.isLocalGameMode) {
				this.Transform.anchoredPosition = new Vector2(0f, 754f);
				this.mUserScore.fontSize = 260;
				this.mUserScore.alignment = TextAnchor.MiddleCenter;
			}

		}

		public void OnScoreUpdate(ScoreUpdateDesc desc){
			
			if(!Config.isLocalGameMode && !Utils.isOfflineHostBattle){
				
				int userScore = int.Parse(this.mUserScore.text);
				// Without an OtherScore object, the player's own text is compared with itself, so
				// the colour ends up white.
				int oppScore = int.Parse(this.mOppScore != null? this.mOppScore.text: this.mUserScore.text);

				Color effectColor = this.mOutline.effectColor;
				float previousAlpha = effectColor.a;

				Color newColor;
				if(userScore > oppScore){

					newColor = Color.green;
					this.mUserScore.color = newColor;
					effectColor = newColor;

				} else if(userScore < oppScore) {

					newColor = Color.red;
					this.mUserScore.color = newColor;
					effectColor = newColor;

				}else{

					newColor = Color.white;
					this.mUserScore.color = newColor;
					effectColor = newColor;

				}

				if(desc.isLocal && desc.addedScore != 0){

					mVelocity = 0f;
					effectColor.a = this.MaxAlpha;

				}else{

					// Score changes that are not local gains keep whatever alpha the fade has
					// reached.
					effectColor.a = previousAlpha;

				}

				this.mOutline.effectColor = effectColor;
			}else{
				this.mOutline.effectColor = Color.white;
			}
		}

		float mVelocity = 0f;
		float mTargetAlpha = 0f;


		public void Update(){

			Color newOutlineColor = this.mOutline.effectColor;
			newOutlineColor.a = Mathf.SmoothDamp(newOutlineColor.a, this.mTargetAlpha, ref mVelocity, this.EffectTime);

			if(newOutlineColor.a > this.MaxAlpha){
				newOutlineColor.a = this.MaxAlpha;
			}

			this.mOutline.effectColor = newOutlineColor;

			// Once alpha is within 0.01 of MaxAlpha, the target is set to 0, so the peak set by
			// OnScoreUpdate decays instead of holding.
			if(newOutlineColor.a >= this.MaxAlpha -0.01f){
				this.mTargetAlpha = 0f;
			}
		}
	}
}
