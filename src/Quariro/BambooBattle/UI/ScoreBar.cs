/*
 * Displays the game user's score through NumberBar and can add to it, refresh and save.
 * ScoreUpdateDesc carries a score change and whether it came from the local player.
 */
using UnityEngine;

namespace Quariro.BambooBattle.UI
{
	public class ScoreBar : NumberBar
	{
		protected override int property
		{
			get{
				return mGameUser.score;
			}
		}

		void AddScore (int score)
		{
			mGameUser.score += score;
			UpdateNumber ();
			Debug.Log("Add coins: " + score);
			mGameUser.Save (null);
		}
	}

	public class ScoreUpdateDesc
	{
		bool mIsLocal;
		int mAddedScore;

		public ScoreUpdateDesc(bool isLocal, int addedScore)
		{
			mIsLocal = isLocal;
			mAddedScore = addedScore;
		}

		public bool isLocal
		{
			get{return mIsLocal;}
		}

		public int addedScore
		{
			get{return mAddedScore;}
		}
	}
}
