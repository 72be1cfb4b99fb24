/*
 * Shows queued offline-match results one at a time and applies each result to the local user's
 * coins and score. Setting matchInfos replaces the queue and calls Confirm at once. Each Confirm
 * removes the front record and passes it to SetMatchInfo, and an empty queue closes the dialog.
 * SetMatchInfo fills the game rows, picks a banner and a sound from the count of won versus lost
 * games, saves the user and deletes the record. mSessionId is shared with the DelayToDestroy
 * coroutine, so a timer left over from an earlier entry cannot hide a banner shown for a later
 * one.
 */
using Quariro.BambooBattle.Cloud;
using Quariro.Unity;
using Quariro.Unity.Localization;
using Parse;
using System.Collections.Generic;
using System.Collections;
using UnityEngine.UI;
using UnityEngine;

namespace Quariro.BambooBattle.UI.Dialog
{

	public class OfflineMatchReplyDialogController : Quariro.Unity.UI.Dialog.DialogController
	{
		/// <summary>
		/// Seconds a result banner stays visible before DelayToDestroy hides it; ShowInformation
		/// waits the same time.
		/// </summary>
		const float DelayToShowInformationSeconds = 1f;

		public GameObject Game1;
		public GameObject Game2;
		public GameObject Game3;

		public Text CoinsText;
		public Text ScoreText;

		public GameObject Win;
		public GameObject Lose;
		public GameObject Even;

		public Text Description;
		public Text ButtonText;

		public AudioClip WinClip;
		public AudioClip LoseClip;
		public AudioClip TieClip;
		public GameObject TemporalAudioPlayer;

		public RectTransform InformationTransform;

		/// <summary>
		/// Banner activated for the previous entry; it is hidden at the start of the next
		/// SetMatchInfo so only one banner shows at a time.
		/// </summary>
		GameObject mLastActive;

		/// <summary>
		/// Pending match records, taken from index 0 by Confirm, so entries show in the order they
		/// were supplied.
		/// </summary>
		List<ParseObject> mMatchInfos = new List<ParseObject>();

		/// <summary>
		/// Raised once per shown entry; DelayToDestroy compares it with the value it captured when
		/// started.
		/// </summary>
		int mSessionId;

		public IEnumerable<ParseObject> matchInfos {
			set {
				// Pending entries are dropped before the new ones are added; an empty sequence
				// makes Confirm close the dialog.
				mMatchInfos.Clear ();
				mMatchInfos.AddRange (value);

				Confirm ();
			}
		}


		/// <summary>
		/// Row i takes the i-th item of "games", "hostScores" and "clientScores", so these lists
		/// must run in parallel and hold at most three items, one per row object.
		/// </summary>
		void SetMatchInfo(ParseObject info){
			GameObject[] games = new GameObject[]{ Game1, Game2, Game3 };
			int scoreChange;

			GameUser localUser = Utils.GetGameUser ();

			int coin = info.Get<int> ("coins");
			int coinChange;

			GameObject root = GameObject.Find ("Root"); //update number




			GameObject resultBanner;
			int winGames = 0;
			int loseGames = 0;

			MessageBundle messageBundle = QuariroUtils.GetMessageBundle ();

			IEnumerable<object> gameIds= info.Get<IEnumerable<object>> ("games");
			IEnumerator<object> hostScores = info.Get<IEnumerable<object>> ("hostScores").GetEnumerator ();
			IEnumerator<object> clientScores = info.Get<IEnumerable<object>> ("clientScores").GetEnumerator ();
			int i = 0;

			// Bumped before anything else so any banner timer still running for an earlier entry
			// turns into a no-op.
			mSessionId++;

			if (mLastActive!=null) {
				mLastActive.SetActive (false);
			}

			if (info.ContainsKey("hostGetScore")) {
				scoreChange = info.Get<int> ("hostGetScore");
			} else {
				scoreChange = 0;
			}

			Text hostScoreText;
			Text clientScoreText;
			Image image;
			int hostScore;
			int clientScore;

			// In the break state, a negative client score marks a game the client has no score
			// for: it shows the win icon and "-" but is not counted in winGames.
			if (info.Get<int>("state") == Config.OFFLINE_MATCH_STATE_BREAK) {
				foreach (object game in gameIds) {
					image = games [i].GetComponentInChildren<Image> ();
					hostScores.MoveNext ();
					clientScores.MoveNext ();

					// Scores are read as boxed objects and converted through their string form to
					// int.
					hostScore = int.Parse (hostScores.Current.ToString ());
					clientScore = int.Parse (clientScores.Current.ToString ());

					if (clientScore < 0) {
						image.sprite = Resources.Load<Sprite> ("SubTotal/win");
					} else if (hostScore > clientScore) {
						winGames++;
						image.sprite = Resources.Load<Sprite> ("SubTotal/win");
					} else if (hostScore < clientScore) {
						loseGames++;
						image.sprite = Resources.Load<Sprite> ("SubTotal/lose");
					} else {
						image.sprite = Resources.Load<Sprite> ("SubTotal/even_icon");
					}

					// The game name comes from the message key "<lowercased id>_game"; for
					// example, an id "Tower" looks up "tower_game".
					QuariroUtils.FindDescendant (games [i], "GameName").GetComponent<Text> ().text = messageBundle.Get (game.ToString ().ToLower () + "_game");
					hostScoreText = QuariroUtils.FindDescendant (games [i], "HostScore").GetComponent<Text> ();
					clientScoreText = QuariroUtils.FindDescendant (games [i], "ClientScore").GetComponent<Text> ();
					hostScoreText.text = hostScore.ToString ();
					if (clientScore < 0) {
						clientScoreText.text = "-";
					} else {
						clientScoreText.text = clientScore.ToString ();
					}

					i++;
				}

				Description.text = QuariroUtils.GetMessageBundle().Get ("offline_match_reply_break",new string[]{GameUser.GetDisplayName(info.Get<ParseUser> ("clientUser"))});
				// The break branch replaces any stored hostGetScore with Utils.GetScoreChange,
				// computed from the local and client scores, and shows no banner or sound.
				scoreChange = Utils.GetScoreChange (  localUser.score, info.Get<ParseUser> ("clientUser").Get<int> ("score"),1,0);
				coinChange = coin;
				localUser.coins += 2 * coin;// It's explict I got two times.
			} else {
				foreach (object game in gameIds) {
					image = games [i].GetComponentInChildren<Image> ();
					hostScores.MoveNext ();
					clientScores.MoveNext ();

					hostScore = int.Parse (hostScores.Current.ToString ());
					clientScore = int.Parse (clientScores.Current.ToString ());

					if (hostScore > clientScore) {
						winGames++;
						image.sprite = Resources.Load<Sprite> ("SubTotal/win");
					} else if (hostScore < clientScore) {
						loseGames++;
						image.sprite = Resources.Load<Sprite> ("SubTotal/lose");
					} else {
						image.sprite = Resources.Load<Sprite> ("SubTotal/even_icon");
					}

					QuariroUtils.FindDescendant (games [i], "GameName").GetComponent<Text> ().text = messageBundle.Get (game.ToString ().ToLower () + "_game");
					hostScoreText = QuariroUtils.FindDescendant (games [i], "HostScore").GetComponent<Text> ();
					clientScoreText = QuariroUtils.FindDescendant (games [i], "ClientScore").GetComponent<Text> ();
					hostScoreText.text = hostScore.ToString ();
					clientScoreText.text = clientScore.ToString ();

					i++;
				}

				string descriptionKey;

				// Outcome by counted games: with 1 win and 2 losses the user gets the lose banner,
				// coins stay unchanged and -coin is shown; on a tie coin is added once and +0 is
				// shown; on a win 2*coin is added and +coin is shown.
				if (winGames < loseGames) {
					descriptionKey = "offline_match_reply_lose_dialog_description";
					coinChange = -coin;
					resultBanner = Lose;
				} else if (winGames == loseGames) {
					descriptionKey = "offline_match_reply_tie_dialog_description";
					localUser.coins += coin;
					coinChange = 0;
					resultBanner = Even;
				} else {
					localUser.coins += 2 * coin;
					descriptionKey = "offline_match_reply_win_dialog_description";
					coinChange = coin;
					resultBanner = Win;
				}

				mLastActive = resultBanner;

				Description.text = QuariroUtils.GetMessageBundle().Get (descriptionKey,new string[]{GameUser.GetDisplayName(info.Get<ParseUser> ("clientUser"))});
				resultBanner.SetActive (true);
				// Each result spawns its own audio player instance from the TemporalAudioPlayer
				// template.
				var temporalAudioPlayer = Instantiate (TemporalAudioPlayer).GetComponent<Quariro.Unity.Audio.TemporalAudioEffectPlayer> ();
				temporalAudioPlayer.Play (winGames == loseGames ? TieClip : (winGames < loseGames ? LoseClip : WinClip));

				StartCoroutine (DelayToDestroy (resultBanner,mSessionId));
			}

			// The score change from either branch is applied and saved before the labels read the
			// new totals.
			localUser.score += scoreChange;
			localUser.Save ();

			CoinsText.text = localUser.coins.ToString ();
			ScoreText.text = localUser.score.ToString ();

			// Each label shows the total followed by the signed change in larger text; for
			// example, 120 coins with a change of -30 reads "120 - <size=100>30</size>", and zero
			// is shown with "+".
			if (coinChange < 0) {
				CoinsText.text += " - <size=100>" + Mathf.Abs (coinChange) + "</size>";
			} else {
				CoinsText.text += " + <size=100>" + Mathf.Abs (coinChange) + "</size>";
			}

			if (scoreChange < 0) {
				ScoreText.text += " - <size=100>" + Mathf.Abs (scoreChange) + "</size>";
			} else {
				ScoreText.text += " + <size=100>" + Mathf.Abs (scoreChange) + "</size>";
			}



			// Asks every component under the "Root" object to refresh through UpdateNumber;
			// objects without that method are ignored.
			if (root != null) {
				root.BroadcastMessage ("UpdateNumber", SendMessageOptions.DontRequireReceiver);
			}

			if(info!=null){
				info.DeleteAsync ();
			}

			// Confirm has already removed the current record, so Count is the number of entries
			// still waiting, and the button shows next or close to match.
			if (mMatchInfos.Count > 0) {
				ButtonText.text = QuariroUtils.GetMessageBundle ().Get ("offline_match_reply_dialog_next_bn");
			} else {
				ButtonText.text = QuariroUtils.GetMessageBundle ().Get ("close_bn");
			}
		}

		/// <summary>
		/// After the delay, moves InformationTransform to its anchored origin.
		/// </summary>
		IEnumerator ShowInformation(){
			yield return new WaitForSeconds (DelayToShowInformationSeconds);
			InformationTransform.anchoredPosition = Vector2.zero;
		}

		IEnumerator DelayToDestroy(GameObject banner,int sessionId){
			yield return new WaitForSeconds (DelayToShowInformationSeconds);
			if (banner != null && sessionId == mSessionId) {
				banner.SetActive (false);
			}
		}

		/// <summary>
		/// Button handler: shows the next queued result, or closes the dialog when none are left.
		/// </summary>
		public void Confirm(){
			if (mMatchInfos.Count > 0) {
				var nextInfo = mMatchInfos [0];

				mMatchInfos.RemoveAt (0);
				SetMatchInfo (nextInfo);
			} else {
				DelayDestroy ();
			}
		}
	}

}
