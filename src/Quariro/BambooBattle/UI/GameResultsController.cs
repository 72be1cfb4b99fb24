/*
 * Shows a win, draw or loss icon for each of the three rounds from the game user's and robot
 * player's per-round scores. ReadyStart finds RoundImage1 to RoundImage3, preloads the four
 * sprites and then fills the images once. Rounds after the current turn index get the shadow
 * sprite.
 */
using UnityEngine;
using UnityEngine.UI;

using Quariro.Unity;
using Quariro.BambooBattle.Robot;
using Quariro.BambooBattle.Cloud;

namespace Quariro.BambooBattle.UI
{
	public abstract class GameResultsController : PageController
	{
		public float HideDynamicGroupTime = 3;

		protected GameObject[] mRoundImages = new GameObject[3];
		private ImageDesc<Sprite> mWinImage = new ImageDesc<Sprite>("SubTotal/win", 0, 0);
		private ImageDesc<Sprite> mLoseImage = new ImageDesc<Sprite>("SubTotal/lose", 0, 0);
		private ImageDesc<Sprite> mShadowImage = new ImageDesc<Sprite>("SubTotal/Shadow", 0, 0);
		private ImageDesc<Sprite> mEvenImage = new ImageDesc<Sprite>("SubTotal/even_icon", 0, 0);

		protected abstract int localScore { get; }
		protected abstract int remoteScore { get; }

		override protected void ReadyStart() {
			mRoundImages[0] = GameObject.Find("RoundImage1");
			mRoundImages[1] = GameObject.Find("RoundImage2");
			mRoundImages[2] = GameObject.Find("RoundImage3");
			mWinImage.PreLoad();
			mLoseImage.PreLoad();
			mShadowImage.PreLoad();
			mEvenImage.PreLoad();
			UpdateScreen();
		}

		private void UpdateScreen ()
		{
			RobotPlayer robotPlayer = Utils.GetRobotPlayer();
			GameUser gameUser = Utils.GetGameUser();
			for (int i = 0; i < mRoundImages.Length; i++) {
				// For example, with turnIndex 1, rounds 0 and 1 are scored and round 2 stays
				// shadowed.
				if (i <= gameUser.turnIndex) {
					int localScore = gameUser.GetScore(i);
					// Without a robot player the remote score is 0, so any positive local score
					// shows a win and 0 shows a draw.
					int remoteScore = robotPlayer != null ? robotPlayer.GetScore(i) : 0;
					if (localScore > remoteScore) {
						mRoundImages [i].GetComponent<Image>().sprite = mWinImage.image;
					} else if (localScore == remoteScore) {
						mRoundImages [i].GetComponent<Image>().sprite = mEvenImage.image;
					} else {
						mRoundImages [i].GetComponent<Image>().sprite = mLoseImage.image;
					}
				} else {
					mRoundImages [i].GetComponent<Image>().sprite = mShadowImage.image;
				}
			}
		}
	}
}
