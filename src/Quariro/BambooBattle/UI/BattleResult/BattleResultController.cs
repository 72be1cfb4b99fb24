/*
 * Builds the end-of-battle screen. ReadyStart compares the local user's score with the robot
 * player's for each round and counts the rounds each side won, then runs the base setup. It then
 * shows the score and coin changes, plays a win, loss or tie sound, and fills the
 * share-to-Facebook controller with a title, description and picture chosen by the outcome. The
 * round counts also back the localScore and remoteScore overrides. ReturnHome shows a preloaded
 * interstitial ad when one is ready and then switches to Home. Rematch and AddFriend both act on
 * the opponent's user object.
 */
using Quariro.BambooBattle.Cloud;
using Quariro.Unity;
using Quariro.Unity.Ads;
using Quariro.Unity.Audio;
using Parse;
using UnityEngine;
using UnityEngine.UI;

namespace Quariro.BambooBattle.UI.BattleResult {
    public class BattleResultController : GameResultsController {
        /// <summary>
        /// Per-round scores, one slot per round, so at most three rounds (turnIndex 0 to 2) can be
        /// recorded.
        /// </summary>
        private int[] mLocalScores = new int[3];
        private int[] mRemoteScores = new int[3];
        /// <summary>
        /// Rounds won by each side, not points; a round with equal scores counts for neither.
        /// </summary>
        private int mLocalScore;
        private int mRemoteScore;
        /// <summary>
        /// Point totals over all rounds, used only in the debug log below.
        /// </summary>
        private int mTotalLocalScore;
        private int mTotalRemoteScore;

        public string ShareUrl = "http://game.example";

        public AudioClip WinClip;
        public AudioClip LostClip;
        public AudioClip TieClip;

        public GameObject TextGroup;
        public GameObject NetworkCleaner;
        public GameObject AddFriendButton;
        public GameObject BorderTitle;
        public GameObject LoserItemDialog;
        private AudioEffectPlayer mAudioEffectPlayer;

        private ReturnHomeInterstitialController mAdController;

        private int GetRemoteCoins(ParseObject remoteUser)
        {
            // A missing user or a missing field gives 0 coins, so the log line still prints.
            return remoteUser != null && remoteUser.ContainsKey("coin") ? remoteUser.Get<int>("coin") : 0;
        }

        private string GetRemoteDisplayName(ParseObject remoteUser)
        {
            // With no opponent object, for example against a robot, the name shown in share texts
            // is "Robot".
            return remoteUser != null && remoteUser.ContainsKey("displayName") ? remoteUser.Get<string>("displayName") : "Robot";
        }
        
        private int GetRemoteScore(ParseObject remoteUser)
        {
            return remoteUser != null && remoteUser.ContainsKey("score") ? remoteUser.Get<int>("score") : 0;
        }

        private int GetGender(ParseObject remoteUser)
        {
            if(remoteUser != null){
                return remoteUser.Get<int>("gender");
            }
            return 0;
        }

        private string GetSign(int n)
        {
            // Zero counts as positive: 0 shows " + 0", and -30 shows " - 30" because the caller
            // passes the absolute value.
            return n >= 0 ? " + " : " - ";
        }

        private void BroadcastAddScore(int score)
        {
            var text = "PointsText+".FindComponent<Text>();
            text.text = GetSign(score) + Mathf.Abs(score);
        }

        private System.Collections.IEnumerator DelayToAddCoins(int coin)
        {
            // Waits one frame before sending AddCoins. CoinBar.AddCoins fetches the game user
            // itself if its own setup has not run yet.
            yield return 0;
            // AddCoins reaches every receiver under TextGroup; CoinBar adds the amount to the
            // user's coins and saves.
            TextGroup.BroadcastMessage("AddCoins", coin);
        }

        private void BroadcastAddCoins(int coin)
        {
            var text = "CoinsText+".FindComponent<Text>();
            StartCoroutine(DelayToAddCoins(coin));
            text.text = GetSign(coin) + Mathf.Abs(coin);
        }

        override protected void ReadyStart()
        {
            int i;
            var borderTitle = BorderTitle.GetComponent<Text>();

            var robotPlayer = Utils.GetRobotPlayer();
            var remoteUser = mGameUser.oppUserObject;
            var share2FBCtl = FindObjectOfType<ShareToFacebookController>();

            mAudioEffectPlayer = GetComponent<AudioEffectPlayer>();

            TextGroup.SetActive(true);

            // Example: local scores 50, 30, 40 against robot scores 40, 30, 60 give one round
            // each, with the middle round tied, so the battle ends as a 1-1 tie.
            for (i = 0; i <= mGameUser.turnIndex; i++)
            {
                mLocalScores[i] = mGameUser.GetScore(i);

                if (robotPlayer != null)
                {
                    mRemoteScores[i] = robotPlayer.GetScore(i);
                }
                else
                {
                    // Without a robot player the remote side scores 0, so any positive local round
                    // score wins that round.
                    mRemoteScores[i] = 0;
                }

                mTotalLocalScore += mLocalScores[i];
                mTotalRemoteScore += mRemoteScores[i];

                if (mLocalScores[i] > mRemoteScores[i])
                {
                    mLocalScore++;
                }
                else if (mLocalScores[i] < mRemoteScores[i])
                {
                    mRemoteScore++;
                }
            }

            Debug.Log("LocalUser: " + mLocalScore + ", " + mTotalLocalScore + ", " + mGameUser.coins + ", " + mGameUser.score + ", " + mGameUser.spentCoins);
            Debug.Log("RemoteUser: " + mRemoteScore + ", " + mTotalRemoteScore + ", " + GetRemoteCoins(remoteUser) + ", " + GetRemoteScore(remoteUser));

            var messageKeyPrefix = "Conclusion";

            // The round counts are filled in before the base setup, so any read of localScore or
            // remoteScore during it sees the final values.
            base.ReadyStart();

            ShowScores();

            string sharePhoto;

            if (mLocalScore > mRemoteScore)
            {
                sharePhoto = "wincupbg.png";
                // The share text keys become "Conclusion_win_title" and "Conclusion_win_desc"; the
                // opponent's name and the user's name are passed as arguments.
                messageKeyPrefix += "_win";
                borderTitle.text = mMessageBundle.Get("winner_show");
            }
            else if (mRemoteScore > mLocalScore)
            {
                sharePhoto = "lose_cup.png";
                messageKeyPrefix += "_lose";
                borderTitle.text = mMessageBundle.Get("loser_show");
                // Only a loss opens the loser dialog, which offers the item menu.
                LoserItemDialog.ShowDialog();
            }
            else
            {
                sharePhoto = "even.png";
                messageKeyPrefix = "Conclusion_tie";
                borderTitle.text = mMessageBundle.Get("tie_show");
            }

            share2FBCtl.Url = ShareUrl;
            share2FBCtl.Title = mMessageBundle.Get(messageKeyPrefix + "_title", GetRemoteDisplayName(remoteUser), mGameUser.displayName);
            share2FBCtl.Description = mMessageBundle.Get(messageKeyPrefix + "_desc", GetRemoteDisplayName(remoteUser), mGameUser.displayName);
            share2FBCtl.PhotoUrl = "http://game.example/assets/images/share/" + sharePhoto;
            share2FBCtl.CheckShareToFBState();

            // Fake robot opponents and users who are already friends get no add-friend button.
            if ((robotPlayer != null && robotPlayer.isFakePlayer) || Utils.GetFriendsCache().IsFriend(remoteUser))
            {
                AddFriendButton.SetActive(false);
            }

            Instantiate(NetworkCleaner);

            mAdController = GetComponent<ReturnHomeInterstitialController>();
            mAdController.Preload();
        }

        public void ReturnHome()
        {
            if (mAdController != null && mAdController.isReady)
            {
                // The handler is attached before Show, so the scene changes only after the ad
                // finishes. With no controller, or an ad that is not ready, the scene changes at
                // once.
                mAdController.onViewCompleted += OnAdViewCompleted;
                mAdController.Show();
            }
            else
            {
                OnAdViewCompleted();
            }
        }

        private void OnAdViewCompleted()
        {
            Utils.ChangeScene("Home");
        }

        private string GetObjectId(ParseObject ob)
        {
            return ob != null ? ob.ObjectId : string.Empty;
        }


        private void ShowScores()
        {
            // The points change comes from lastScoreChanged, not from the round counts.
            BroadcastAddScore(mGameUser.lastScoreChanged);
            
            // The coin change mirrors the bet. With a 100-coin bet a win adds 100, a loss
            // subtracts 100 and a tie adds 0.
            if (mLocalScore > mRemoteScore)
            {
                BroadcastAddCoins(mGameUser.spentCoins);
                
                mAudioEffectPlayer.clip = WinClip;
            }
            else if (mRemoteScore > mLocalScore)
            {
                BroadcastAddCoins(-mGameUser.spentCoins);
                
                mAudioEffectPlayer.clip = LostClip;
            }
            else
            {
                BroadcastAddCoins(0);
                
                mAudioEffectPlayer.clip = TieClip;
            }

            mAudioEffectPlayer.Play();
            
            // Home and rematch become usable only after the result has been shown and its sound
            // started.
            GameObject.Find("home").GetComponent<Button>().interactable = true;
            GameObject.Find("RematchButton").GetComponent<Button>().interactable = true;
        }

        protected override int localScore
        {
            get
            {
                return mLocalScore;
            }
        }

        protected override int remoteScore
        {
            get
            {
                return mRemoteScore;
            }
        }

        public void Rematch()
        {
            // Outside an invitation a rematch just reloads through the rematch button's
            // SceneLoader. In an invitation, a new invite is pushed to the opponent, which must be
            // a ParseUser.
            if (!mGameUser.isInvitation)
            {
                "RematchButton".FindComponent<SceneLoader>().LoadScene();
            }
            else
            {
                var push = Utils.GetPushService();
                var oppUser = mGameUser.oppUserObject as ParseUser;
                if (push != null && oppUser != null)
                {
                    push.InviteFight(oppUser);
                }
                else
                {
                    Debug.LogError("Fail to get Push service");
                }
            }
        }

        public void AddFriend()
        {
            // The opponent must be a ParseUser to be added. The button is hidden after adding so
            // it cannot be pressed twice.
            var remoteUser = Utils.GetGameUser().oppUserObject as ParseUser;
            if (remoteUser != null)
            {
                Utils.GetFriendsCache().AddFriend(remoteUser);
                AddFriendButton.SetActive(false);
            }
            else
            {
                Debug.LogError("No remote parse user object");
            }
        }
    }
}
