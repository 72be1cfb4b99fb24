/*
 * Runs the end-of-battle result page. It compares local and remote per-turn scores to count rounds
 * won, shows win, lose or draw panels for both sides, updates battle counters and fills both
 * player panels. QueryScoreChanged gets rating changes from the ComputeGameScore cloud function,
 * falling back to Utils.GetScoreChange if the call fails. Through the action queue it then applies
 * and saves the local score, updates a cloud robot, shows change tips and opens BattleResult after
 * ShowTime. The same continuation also records friend battles and completes offline matches
 * through further cloud calls.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using Parse;
using Quariro.Unity;
using System.Collections.Generic;
using Quariro.BambooBattle.Robot;
using Quariro.BambooBattle.Network;
using Quariro.BambooBattle.Cloud;

namespace Quariro.BambooBattle.UI.Rank {
    public class RankController : PageController {
        /// <summary>
        /// These count rounds won by each side; the mTotal fields sum the raw per-turn scores.
        /// </summary>
        int mLocalScore = 0;
        int mRemoteScore = 0;
        int mTotalLocalScore = 0;
        int mTotalRemoteScore = 0;

        /// <summary>
        /// There are three slots per side, so turnIndex must be at most 2 for the inclusive loop
        /// below.
        /// </summary>
        int[] mLocalScores = new int[3];
        int[] mRemoteScores = new int[3];

        public float ShowTime = 3f;

        public GameObject LocalPlayerWinLoseGroup;

        public GameObject RemotePlayerWinLoseGroup;


        protected override void ReadyStart() {
            this.LocalPlayerWinLoseGroup.SetActive(true);
            this.RemotePlayerWinLoseGroup.SetActive(true);

            RobotPlayer remoteUser = Utils.GetRobotPlayer();

            ParseObject remoteParseUser = remoteUser.parseUser;

            //Local User(upper)
            PlayerStateController localPlayerState = QuariroUtils.FindDescendant(GameObject.Find("UserStateBase"), "UserState").GetComponent<PlayerStateController>();
            //Remote User(down)
            PlayerStateController remotePlayerState = QuariroUtils.FindDescendant(GameObject.Find("OppStateBase"), "UserState").GetComponent<PlayerStateController>();

            // For example, local scores 10, 5, 7 against 8, 5, 9 give turn 0 to local and turn 2
            // to remote, with turn 1 a draw that counts for nobody. The result is 1 to 1.
            for (int i = 0; i <= this.mGameUser.turnIndex; i++) {
                mLocalScores[i] = this.mGameUser.GetScore(i);
                
                if(remoteUser != null){
                    mRemoteScores[i] = remoteUser.GetScore(i);
                } else {
                    mRemoteScores[i] = 0;
                }
                
                mTotalLocalScore += this.mLocalScores[i];
                mTotalRemoteScore += this.mRemoteScores[i];

                if(this.mLocalScores[i] > this.mRemoteScores[i]) {
                    this.mLocalScore++;
                }else if(this.mLocalScores[i] < this.mRemoteScores[i]) {
                    this.mRemoteScore++;
                } 
            }

            Debug.Log("LocalUser: " + mLocalScore + ", " + mTotalLocalScore);
            Debug.Log("RemoteUser: " +  mRemoteScore + ", " + mTotalRemoteScore);


            // Each side gets its own round difference, so one panel shows win exactly when the
            // other shows lose, and both show draw on a tie.
            this.ShowWinLoseImage(GameObject.Find("UserStateBase"), mGameUser.parseObject, this.mLocalScore-this.mRemoteScore);
            this.ShowWinLoseImage(GameObject.Find("OppStateBase"), mGameUser.oppUserObject, this.mRemoteScore-this.mLocalScore);

            if(this.mGameUser != null) {
                // numBattles grows on every result page, but winBattles grows only when the local
                // side took more rounds; a draw adds no win.
                this.mGameUser.numBattles++;

                if(this.mLocalScore > this.mRemoteScore) {
                    this.mGameUser.winBattles ++;
                }

            }else{
                Debug.LogWarning("Fail to find gameUser object");
            }
                    
            remoteUser.numBattles++;


            // Panels are filled after the counters change. The remote panel is filled only when
            // the remote player has a Parse user.
            localPlayerState.SetUserObject(this.mGameUser.parseObject); 

            if(remoteParseUser != null) {
                remotePlayerState.SetUserObject(remoteParseUser); 
            }

            this.QueryScoreChanged(remoteUser, this.mLocalScore, this.mRemoteScore, localPlayerState, remotePlayerState);
        }

        void QueryScoreChanged(RobotPlayer remoteUser, int gameScore, int oppGameScore, PlayerStateController localPlayerState, PlayerStateController remotePlayerState) {
            MainActionQueue actionQueue = Utils.GetActionQueue();
            Dictionary<string, object> dictJson = new Dictionary<string, object>();
            dictJson.Add("gameScore", gameScore);
            dictJson.Add("oppGameScore", oppGameScore);
            // If the remote player has no objectId, the local user's own id is sent as oppId.
            dictJson.Add("oppId", remoteUser.objectId == null? mGameUser.objectId:remoteUser.objectId);            

            // The cloud result is read as a float map with keys score and oppScore, and each value
            // is rounded to an int.
            ParseCloud.CallFunctionAsync<IDictionary<string, float>>("ComputeGameScore", dictJson)
                .ContinueWith((t) => {
                    int localScoreChanged = 0;
                    int remoteScoreChanged = 0;

                    if(t.IsCanceled || t.IsFaulted) {
                        // On cancel or fault, both deltas are computed locally, with the arguments
                        // mirrored for the remote side.
                        localScoreChanged = Utils.GetScoreChange(mGameUser.score, remoteUser.score, gameScore, oppGameScore);
                        remoteScoreChanged = Utils.GetScoreChange(remoteUser.score, mGameUser.score, oppGameScore, gameScore);	

                        Debug.LogWarning("Fail to ComputeGameScore: " + t.Exception);
                    }else{
                        // A missing key is logged and leaves its delta, and any read after it, at
                        // 0.
                        try{
                            localScoreChanged = Mathf.RoundToInt(t.Result["score"]);
                            remoteScoreChanged = Mathf.RoundToInt(t.Result["oppScore"]);
                        }catch(System.Exception ex){
                            Debug.LogError(ex);
                        }
                    }

                    // Only the work inside this queued action is deferred. The friend-battle and
                    // offline-match calls below are sent straight from the task continuation.
                    actionQueue.InvokeLater(()=>{
                    
                        this.mGameUser.score += localScoreChanged;
                        this.mGameUser.Save(null);

                        // For a cloud robot, the coin delta mirrors the local player's spentCoins.
                        // The robot loses them when local wins more rounds, gains them when it
                        // wins more, and gets 0 on a tie. For example, spentCoins 30 with local
                        // winning 2 to 1 gives -30.
                        if(remoteUser.isRobotFromCloud) {

                            int robotScoreDelta;
                            if(this.mLocalScore > this.mRemoteScore) {
                                robotScoreDelta = -mGameUser.spentCoins;
                            }else if(this.mRemoteScore > this.mLocalScore){
                                robotScoreDelta = mGameUser.spentCoins;
                            }else{
                                robotScoreDelta = 0;
                            }

                            Dictionary<string, object> dictJson = new Dictionary<string, object>();
                            dictJson.Add("objectId", remoteUser.objectId);
                            dictJson.Add("numBattles", 1);
                            dictJson.Add("score", remoteScoreChanged);
                            // The streak and win fields are 1 only when the robot's rating delta
                            // is positive, not when it won more rounds.
                            dictJson.Add("winingStreak", remoteScoreChanged > 0 ? 1:0);
                            dictJson.Add("coin", robotScoreDelta);

                            dictJson.Add("winBattles", remoteScoreChanged > 0 ? 1:0);
                            dictJson.Add("lastScoreChanged", remoteScoreChanged);

                            ParseCloud.CallFunctionAsync<string>("UpdateRobot", dictJson)
                                .ContinueWith(r =>{
                                if(r.IsFaulted){
                                    Debug.LogWarning("Fail to update robot: " + r.Exception);

                                }else{
                                    Debug.Log("Success to update robot score: " + r.Result);

                                }
                            });
                        }

                        // The local copy of the remote score is updated after the robot request is
                        // sent, so ShowTips below shows the new total.
                        remoteUser.score += remoteScoreChanged;

                        localPlayerState.ShowTips(localScoreChanged, mGameUser.score);
                        remotePlayerState.ShowTips(remoteScoreChanged, remoteUser.score);
					

                        // The scene change is scheduled only once both deltas are known.
                        StartCoroutine(ShowNextScene());

                    });

                    // Fake players skip both the friend-battle and the offline-match updates.
                    if(!remoteUser.isFakePlayer){

                        ParseObject matchInfo = Config.offlineMatchInfo;

                        // Only one side of a pair reports the friend battle: the one whose
                        // objectId sorts lower by string.Compare. In offline battles or against a
                        // cloud robot, the local side always reports.
                        bool isLocalUserFirst = string.Compare(mGameUser.objectId, remoteUser.objectId) < 0 || Config.isOfflineBattle || remoteUser.isRobotFromCloud;

                        if(isLocalUserFirst){

                            dictJson = new Dictionary<string, object>();
                            dictJson.Add("oppId", remoteUser.parseUser.ObjectId);
                            // isWin compares the two rating deltas, not the round counts.
                            dictJson.Add("isWin", localScoreChanged > remoteScoreChanged);
                            dictJson.Add("localScoreChanged", localScoreChanged);
                            dictJson.Add("remoteScoreChanged", remoteScoreChanged);

                            ParseCloud.CallFunctionAsync<string>("UpdateFriendBattle", dictJson)
                                .ContinueWith(r => {
                                if(r.IsFaulted) {
                                    Debug.LogWarning("Fail to update friend battle: " + r.Exception);
                                }else{
                                    Debug.Log("Success to update friend battle: " + r.Result);
                                }
                            });
                        }

                        // Completing an offline match sends this user's per-turn scores and the
                        // remote delta as hostGetScore. On success, it queues a reply push to the
                        // stored hostUser carrying remoteScoreChanged compared with
                        // localScoreChanged.
                        if(matchInfo != null && Config.isOfflineBattle){

                            List<int> userGetScores = new List<int>();
                            for(int i = 0; i <= this.mGameUser.turnIndex;  i++) {
                                userGetScores.Add(this.mGameUser.GetScore(i));
                            }

                            //update the offline battle match
                            dictJson = new Dictionary<string, object>();
                            dictJson.Add("state", Config.OFFLINE_MATCH_STATE_COMPLETE);
                            dictJson.Add("clientScores", userGetScores);
                            dictJson.Add("id", matchInfo.ObjectId);
                            dictJson.Add("hostGetScore", remoteScoreChanged);

                            ParseCloud.CallFunctionAsync<string>("UpdateOfflineMatch", dictJson)
                                .ContinueWith(r => {
                                if(r.IsFaulted) {
                                    Debug.LogWarning("Fail to update OfflineMatch: " + r.Exception);
                                }else{                                                                
                                    Debug.Log("Success to update OfflineMatch: " + r.Result);

                                    actionQueue.InvokeLater(() => {                                        
                                        Utils.GetPushService().SendOfflineMatchReply(matchInfo.Get<ParseUser>("hostUser"), remoteScoreChanged.CompareTo(localScoreChanged));
                                    });
                                }
                            });

                        }
                    }
                });
        }

        private IEnumerator ShowNextScene() {
            yield return new WaitForSeconds(ShowTime);

            // No scene change is made when BattleResult is already active.
            if(string.Compare("BattleResult", QuariroUtils.activeSceneName) != 0){
                Utils.ChangeScene("BattleResult", true);
            }
        }


        /// <summary>
        /// Hides the unused style holder: Facebook users get the Facebook style, and everyone else,
        /// including a null user, gets the normal style. It clears all three backgrounds, then
        /// activates one by the sign of result: positive for win, negative for lose, zero for draw.
        /// </summary>
        private void ShowWinLoseImage(GameObject parentObject, ParseObject user, int result) {

            GameObject styleHolder;

            GameObject normalUserStateHolder = QuariroUtils.FindDescendant(parentObject, "NormalStyle");
            GameObject facebookUserStateHolder = QuariroUtils.FindDescendant(parentObject, "FacebookStyle");

            if(user != null && Utils.IsFacebookUser(user)){
                normalUserStateHolder.SetActive(false);
                styleHolder = facebookUserStateHolder;
            }else{
                facebookUserStateHolder.SetActive(false);
                styleHolder = normalUserStateHolder;
            }

            GameObject winBg = QuariroUtils.FindDescendant(styleHolder, "winbg");
            GameObject loseBg = QuariroUtils.FindDescendant(styleHolder, "losebg");
            GameObject drawBg = QuariroUtils.FindDescendant(styleHolder, "DrawBg");

            winBg.SetActive(false);
            loseBg.SetActive(false);
            drawBg.SetActive(false);

            GameObject userHolder;

            if(result > 0) {
                winBg.SetActive(true);
                userHolder = winBg;
            }else if(result < 0) {
                loseBg.SetActive(true);
                userHolder = loseBg;
            }else {
                drawBg.SetActive(true);
                userHolder = drawBg;
            }

            if(user != null) {
                QuariroUtils.FindDescendant(userHolder, "UserName").GetComponent<Text>().text = user.Get<string>("displayName");
                

                // Only Facebook users get their avatar icon assigned. A null user is labelled
                // "Robot" instead.
                if(Utils.IsFacebookUser(user)){
                    UserIcon icon = userHolder.GetComponentInChildren<UserIcon>();
                    icon.user = user;
                }
            }else{
                QuariroUtils.FindDescendant(userHolder, "UserName").GetComponent<Text>().text = "Robot";
            }
        }
	}
}
