/*
 * Base class for a Text counter that shows a subclass's property minus a spent amount. The shown
 * number rolls toward that target over mRollingTime seconds. UpdateNumber parses the current text
 * as the start value and records the start time. ReadyUpdate interpolates linearly from there,
 * clamps at the target, and sets mStartUpdateTime back to -1 to stop.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Quariro.BambooBattle.UI {
	public abstract class NumberBar : GameBehaviour {

		protected abstract int property { get;}

		Text mNumberText;
		int mSpendNumber;

		float mStartUpdateTime = -1f;
		public float mRollingTime = 1f;

		int mStartNumber;
		int mEndNumber;

		protected override void ReadyStart () {
			this.mNumberText = this.GetComponent<Text>();
			this.mNumberText.text = this.property.ToString();
		}

		protected void SpendNumber(int coin){
			this.mSpendNumber = coin;
			UpdateNumber();
		}

		protected void UpdateNumber(){
			mStartNumber = int.Parse(mNumberText.text);
			mEndNumber = this.property - mSpendNumber;

			if(mEndNumber != mStartNumber){
				this.mStartUpdateTime = Time.fixedTime;
			}
		}

		protected override void ReadyUpdate () {
			//Roll the displayed number towards the target number.
			if(mStartUpdateTime >= 0f){

				// For example, with start 100, end 40 and mRollingTime 1, after 0.5 s this gives
				// round(0.5 × -60) = -30, so 70 is shown.
				int newNumber = Mathf.RoundToInt((Time.fixedTime - mStartUpdateTime) / this.mRollingTime * (mEndNumber - mStartNumber));

				int final = mStartNumber + newNumber;

				if(mEndNumber >= mStartNumber){
					if(final >= mEndNumber){
						final = mEndNumber;
						mStartUpdateTime = -1f;
					}	
				}else{
					if(final <= mEndNumber){
						final = mEndNumber;
						mStartUpdateTime = -1f;
					}	
				}

				mNumberText.text = final.ToString();
			}
		}
	}
}
