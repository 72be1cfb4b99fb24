/*
 * Shows the offline match subtotal, with one panel per played turn giving the game's image,
 * localized name and score. After the last turn the countdown is removed and ShowFinish sends the
 * results to the CreateOfflineMatch cloud function and reports the outcome in SendText. After
 * three seconds it clears the offline battle flag and shows the button whose Confirm leads to the
 * friend list.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Quariro.BambooBattle.Cloud;
using Quariro.BambooBattle.Network;
using Quariro.Unity;
using System;
using Parse;
using SimpleJSON;
using Quariro.Unity.Audio;

namespace Quariro.BambooBattle.UI.SubTotal
{
    public class OfflineSubTotalController : PageController
    {
        public GameObject Grade0;
        public GameObject Grade1;
        public GameObject Grade2;
        public UnityEngine.UI.Text SendText;
        public GameObject Button;
        public GameObject Countdown;

        public AudioClip ConfirmClip;
        public GameObject TemporalAudioEffectPlayer;
        
        protected override void ReadyStart()
        {
            // Panels exist for three turns, so turnIndex must stay at or below 2.
            GameObject[] gradeArray = { Grade0, Grade1, Grade2 };

            GameUser user = Utils.GetGameUser ();
            GA.report("OfflineSubTotal", "Score", null, mGameUser.GetScore(mGameUser.turnIndex));
            
            for (int i = 0; i <= mGameUser.turnIndex; i++)
            {
                string gameName = user.GetGameName (i);
                gradeArray [i].SetActive (true);
                // A game named Dice loads the sprite Games/Dice and uses the name key dice_game.
                gradeArray [i].GetComponentInChildren<UnityEngine.UI.Image> ().sprite = Resources.Load<Sprite> ("Games/" + gameName);

                gradeArray [i].FindDescendant ("GameName").GetComponent<UnityEngine.UI.Text> ().text = 
                    mMessageBundle.Get(gameName.ToLower() + "_game");
                
                gradeArray [i].FindDescendant ("Score").GetComponent<UnityEngine.UI.Text> ().text = mGameUser.GetScore(i).ToString();
            }

            // Destroying the countdown keeps it from changing scenes while the results are sent.
            if (user.isMaxTurns)
            {
                Destroy (Countdown);
                StartCoroutine(ShowFinish());
            }
        }
        
        IEnumerator ShowFinish()
        {
            ParseObject player = Utils.GetRobotPlayer().parseUser;
            string name = mGameUser.displayName;

            MainActionQueue actionQueue = Utils.GetActionQueue();

            ParseObject matchInfo = Config.offlineMatchInfo;
            // Without offline match info nothing is sent, but the flag reset and button still
            // follow.
            if(matchInfo != null)
            {
                List<int> scores = new List<int> ();
                List<string> games = new List<string> ();
                
                // Sends one score and game name per played turn in the same order; turnIndex 2
                // sends three of each.
                for (int i = 0; i <= mGameUser.turnIndex; i++)
                {
                    scores.Add (mGameUser.GetScore(i));
                    games.Add (mGameUser.GetGameName(i));
                }

                var dictJson = new Dictionary<string, object>
                {
                    {"clientId", matchInfo.Get<ParseObject>("clientUser").ObjectId},
                    {"hostScores", scores},
                    {"games", games},
                    {"coins", matchInfo.Get<int>("coins")}
                };
                
                // The poker parameter is forwarded only when the match info has one.
                if (matchInfo.ContainsKey("pokerGameParam"))
                {
                    dictJson["pokerGameParam"] = matchInfo.Get<string>("pokerGameParam");
                }

                // offlineMatch
                ParseCloud.CallFunctionAsync<string>("CreateOfflineMatch", dictJson)
                    .ContinueWith((r) =>
                    {
                        // The continuation posts its UI and coin changes to the action queue
                        // rather than making them inside the task callback.
                        actionQueue.InvokeLater(() =>
                        {
                            SendText.gameObject.SetActive(true);
                            if (!r.IsFaulted && !r.IsCanceled)
                            {
                                int betCoins = matchInfo.Get<int>("coins");
                                // On success the bet is subtracted from the local coins and the
                                // opponent gets a push. The message names the opponent, or the
                                // player's own display name when there is no robot Parse user.
                                mGameUser.coins -= betCoins;

                                Utils.GetPushService().SendOfflineMatch (player, matchInfo.Get<int>("coins"));

                                if (player != null)
                                {
                                    name = GameUser.GetDisplayName(player);
                                }
                                
                                SendText.text = mMessageBundle.Get("offline_results_sent", name);
                            }
                            else
                            {
                                Debug.LogWarning ("Fail to save OfflineMatch: " + r.Exception);
                                SendText.text = QuariroUtils.GetMessageBundle().Get("no_network_desc");
                            }
                        });

                    });
            }
            
            // Runs as soon as the cloud call starts, not after it completes.
            NetworkCleaner.Clean();

			// 當使用者離開這個畫面的時後，將這配關閉。
			yield return new WaitForSeconds(3.0f);
			Config.isOfflineBattle = false;
            
            Button.SetActive(true);
        }
        
        public void Confirm ()
        {
            Instantiate(TemporalAudioEffectPlayer).GetComponent<TemporalAudioEffectPlayer>().Play(ConfirmClip);
            Utils.ChangeScene ("FriendList");
        }
    }
}
