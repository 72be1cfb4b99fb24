/*
 * Fills a player panel from a Parse user object: score, battle count, winning streak, a trend
 * arrow from lastScoreChanged, and world rank, plus name and avatar in the Match scene. Fields are
 * read with TryGetValue, so missing keys leave default values. Any exception is logged and
 * reported rather than thrown. A panel under UserStateBase also refetches the user and redraws its
 * rank through the action queue. ShowTips later overwrites the score with a signed change and its
 * arrow.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using Quariro.Unity;
using Parse;
using Quariro.BambooBattle.Network;
using Quariro.BambooBattle.Cloud;

namespace Quariro.BambooBattle.UI {
	public class PlayerStateController : MonoBehaviour {
		public GameObject PlayerAvatar;
		public GameObject Tips;
		[HideInInspector]
		public GameObject Score;
		public GameObject WorldRankScore;


		public UserIcon UserIconController;

		public void SetUserObject(ParseObject user) {
			try
			{
				int change = 0;
				int winingStreakScore = 0;
				int score = 0;
				int battlesCount = 0;
				string userName = string.Empty;

				MainActionQueue actionQueue = Utils.GetActionQueue();
				GameObject trendUp = QuariroUtils.FindDescendant(this.gameObject, "Up");
				GameObject trendDown =QuariroUtils.FindDescendant(this.gameObject, "Down");

				user.TryGetValue<int>("lastScoreChanged", out change);
				user.TryGetValue<int>("winingStreak", out winingStreakScore);
				user.TryGetValue<int>("score", out score);
				user.TryGetValue<int>("numBattles", out battlesCount);	
				user.TryGetValue<string>("displayName", out userName);	

				Score.GetComponent<Text>().text = score.ToString();
				QuariroUtils.FindDescendant(this.gameObject, "BattlesScore").GetComponent<Text>().text = battlesCount.ToString();

				// A streak of zero or less hides the whole group. Otherwise only the number is
				// set, so a group hidden earlier stays hidden.
				if(winingStreakScore <= 0) {

					QuariroUtils.FindDescendant(this.gameObject, "WiningStreakGroup").SetActive(false);

				}else{

					QuariroUtils.FindDescendant(this.gameObject, "WiningStreakScore").GetComponent<Text>().text = winingStreakScore.ToString();

				}

				if("Match".Equals(QuariroUtils.activeSceneName)) {
					QuariroUtils.FindDescendant(this.gameObject, "UserName").GetComponent<Text>().text =  userName;
					QuariroUtils.FindDescendant(this.gameObject, "Tips").SetActive(false);
					this.PlayerAvatar.SetActive(true);
					this.UserIconController.user = user;
				}

				// Both arrows are cleared first, so at most one shows and a zero change shows
				// none.
				trendUp.SetActive(false);
				trendDown.SetActive(false);

				if(change > 0)  {
					trendUp.SetActive(true);
				}else  if(change < 0) {
					trendDown.SetActive(true);
				}		

				UpdateRank(user);

				//refresh the user rank from the cloud
				if ("UserStateBase".Equals(this.gameObject.transform.parent.name)) {				
					// The refetch finishes asynchronously, and the rank redraw is queued on the
					// action queue instead of running in the task callback.
					user.FetchAsync().ContinueWith((t) =>{
						actionQueue.InvokeLater(()=>{
							UpdateRank(user);
						});
					});				
				}

			}catch(Exception ex) {
				Debug.LogError(ex.ToString());
				GA.exception(ex);
			}
		}

		private void UpdateRank(ParseObject user) {
			// Nothing is drawn in the BattleResult scene or while this panel is inactive. A
			// missing or zero rank shows "???".
			if(string.Compare("BattleResult", QuariroUtils.activeSceneName) != 0 && this.gameObject.activeSelf) {
				int rankScore = 0;
				user.TryGetValue<int>("rank", out rankScore);

				Text rankScoreText = this.WorldRankScore.GetComponent<Text>();

				if(rankScore > 0) {
					rankScoreText.text = rankScore.ToString();
				}else{
					rankScoreText.text = "???";
				}
			}
		}

		public void ShowTips(int num, int score) {
			this.Tips.SetActive(true);

			GameObject up = QuariroUtils.FindDescendant(this.gameObject, "Up");
			GameObject down = QuariroUtils.FindDescendant(this.gameObject, "Down");
			Text tip = this.Tips.GetComponentInChildren<Text>();
			up.SetActive(false);
			down.SetActive(false);

			Score.GetComponent<Text>().text = score.ToString();

			// For example, 5 shows "+5" with the up arrow, 0 shows "+0" with no arrow, and -3
			// shows "-3" with the down arrow.
			if(num >= 0) {
				tip.text = "+" + num.ToString();
			}else {
				tip.text = num.ToString();
			}

			if(num > 0) {
				up.SetActive(true);
			}else if(num < 0) {
				down.SetActive(true);
			}
		}
	}
}
