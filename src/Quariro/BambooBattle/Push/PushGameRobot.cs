/*
 * Simulates an opponent in the push game when the match runs standalone online. StartGame records
 * the win target and turn, caches the field bounds, and starts a loop. Every SCORE_UPDATE_TIME
 * seconds the loop moves a score toward, or just below, the local player's score and broadcasts it
 * as a remote score event. Score events that come back set mScore. A second coroutine feeds fake
 * frog positions straight to the RemotePlayerScoreController. A push-wall item used by the local
 * player freezes the score for five seconds, and StopGame halts both coroutines.
 */
using UnityEngine;
using System.Collections;
using System;
using HutongGames.PlayMaker;
using Quariro.BambooBattle.Network;
using Quariro.Unity;
using Quariro.Unity.Robot;
using Parse;
using SimpleJSON;

namespace Quariro.BambooBattle.Push
{
    public class PushGameRobot : GameRobot
    {
        /// <summary>
        /// The broadcast score never exceeds MAX_SCORE, and while it is below MIN_SCORE a stalled
        /// score is nudged upward.
        /// </summary>
        const int MAX_SCORE = 200;
        const int MIN_SCORE = 10;

        public float SCORE_UPDATE_TIME = 0.25f;
        
        bool mStarted;
        int mLocalPlayerScore;
        /// <summary>
        /// Last score for this robot as echoed back through remote events; the loop broadcasts only
        /// when its own value differs from it.
        /// </summary>
        int mScore;
        int mTurnIndex;
        /// <summary>
        /// -1 means the local player has not used a wall yet.
        /// </summary>
        float mWallStartTime = -1;
        GameNetworkManager mNetworkManager;
        RemotePlayerScoreController mRemotePlayerScoreController;
        /// <summary>
        /// Prevents overlapping frog runs; StopGame clears it because StopAllCoroutines can end a
        /// run before the run clears the flag itself.
        /// </summary>
        bool mSendingFrog;

        float mEndZ;
        float mLeftX;
        float mRightX;
        
        public override void StartGame(int turnIndex, bool win)
        {
            mWin = win;
            mStarted = true;
            mLocalPlayerScore = 0;
            mScore = 0;
            mTurnIndex = turnIndex;
            // The coroutine runs at once up to its first wait and reads mNetworkManager only after
            // that wait, so assigning it on the next line is still in time.
            StartCoroutine(Process());
            mNetworkManager = Utils.GetNetworkManager();

            mEndZ = GameObject.Find("End").transform.position.z;
            mLeftX = GameObject.Find("Left").transform.position.x;
            mRightX = GameObject.Find("Right").transform.position.x;

            mRemotePlayerScoreController = FindObjectOfType<RemotePlayerScoreController>();
        }

        public override void StopGame()
        {
            mStarted = false;
            StopAllCoroutines();
            mSendingFrog = false;
        }

        public override void OnMasterEventEx(JSONClass node)
        {
           
        }

        public override void OnRemotePlayerEventEx(JSONClass node)
        {
            switch (JSONShortKeys.GetEventId(node))
            {
                case UserPlayerEvent.EVENT_UPDATE_SCORE:
                    mScore = node["score"].AsInt;
                    break;
            }
        }

        private float PassTime(float startTime)
        {
            return Time.realtimeSinceStartup - startTime;
        }
        
        public override void OnLocalPlayerEventEx(JSONClass node)
        {
            switch (JSONShortKeys.GetEventId(node))
            {
                case UserPlayerEvent.EVENT_UPDATE_SCORE:
                    mLocalPlayerScore = node["score"].AsInt;
                    break;
                case UserPlayerEvent.EVENT_USE_ITEM:
                    int userEventId = node["#"].AsInt;
                    switch (userEventId)
                    {
                        case Item.TypePushWall.ID:
                            // Recorded in fixed time, the same clock used for the five-second
                            // check in Process.
                            mWallStartTime = Time.fixedTime;
                            break;
                    }

                    break;
            }
        }

        int randomScore()
        {
            // Returns 0 to 3; rounding makes 1 and 2 about twice as likely as 0 or 3.
            return Mathf.RoundToInt(UnityEngine.Random.value * 3);
        }
        
        private IEnumerator SendFrogMoveEvent(UserPlayer player)
        {
            // The target lies between the Left and Right markers and between z 0 and the End
            // marker.
            float z = UnityEngine.Random.value * mEndZ;
            float x = UnityEngine.Random.value * (mRightX - mLeftX) + mLeftX;
            var me = new UserPlayerEvent(UserPlayerEvent.EVENT_UPDATE_POSITION);
            var startTime = Time.fixedTime;

            mSendingFrog = true;
            // Interpolates from the origin to the target over one second of fixed time, sending a
            // position every event interval; e.g. halfway through, x is half of the target x.
            while (Time.fixedTime - startTime < 1)
            {
                var passTime = Time.fixedTime - startTime;
                
                me["x"].AsFloat = Mathf.Lerp(0, x, passTime);
                me["y"].AsFloat = 0;
                me["z"].AsFloat = Mathf.Lerp(0, z, passTime);
                mRemotePlayerScoreController.OnRemotePositionUpdated(me);

                yield return new WaitForSeconds(Config.REAL_TIME_EVENT_INTERVAL);
            }

            yield return new WaitForSeconds(0.125f);
            
            // The reset flag makes the controller snap its marker back to the start.
            me["reset"].AsBool = true;
            mRemotePlayerScoreController.OnRemotePositionUpdated(me);
            mSendingFrog = false;
        }

        IEnumerator Process()
        {
            float time = Time.realtimeSinceStartup;
            int score = 0;
            var lastScore = 0;
            var localPlayer = Utils.GetLocalGamePlayer();
            var node = new JSONClass();

            while (mStarted)
            {
                yield return new WaitForSeconds(SCORE_UPDATE_TIME);
                //Due to EvenFactor, master won't send RemotePlayerScoreEvent to client
                //The robot simply set up its own score here
                if (mNetworkManager.isStandalone && !Config.isLocalGameMode && !Config.isOfflineBattle)
                {
                    lastScore = score;
                    
                    // For the first 20 seconds the check compares the echoed mScore with the local
                    // score, and afterwards it compares the loop's own score. A winning robot adds
                    // points whenever it is not ahead. A losing robot adds only while at least 2
                    // points behind in the first phase, or 4 behind later; e.g. later, with the
                    // local score at 10, a score of 6 grows but 7 stops.
                    if (PassTime(time) < 20)
                    {
                        if (mWin)
                        {
                            if (mScore <= mLocalPlayerScore)
                            {
                                score += randomScore();
                            }
                        }
                        else if (mScore < mLocalPlayerScore - 1)
                        {
                            score += randomScore();
                        }
                        
                    }
                    else
                    {
                        if (mWin)
                        {
                            if (score <= mLocalPlayerScore)
                            {
                                score += randomScore();
                            }
                        }
                        else if (score < mLocalPlayerScore - 3)
                        {
                            score += randomScore();
                        }
                    }

                    //When webplayer hits wall, the robot stops scoring for 5 seconds
                    if (mWallStartTime >= 0 && Time.fixedTime - mWallStartTime < 5)
                    {
                        // Undoes any increase made in this tick while the wall is in effect.
                        score = lastScore;
                    }
                    else if (score == mScore && score < MIN_SCORE)
                    {
                        // Keeps a low score from stalling when it equals the echoed score, so the
                        // robot is seen scoring early on.
                        score += randomScore();
                    }
                    
                    if (score > MAX_SCORE)
                    {
                        score = MAX_SCORE;
                    }


                    // Only changes are broadcast, and the same node object is refilled for each
                    // broadcast.
                    if (score != mScore)
                    {
                        JSONShortKeys.SetEventId(node, UserPlayerEvent.EVENT_UPDATE_SCORE);
                        node["turnIndex"].AsInt = mTurnIndex;
                        node["score"].AsInt = score;
                        localPlayer.BroadcastRemoteEvent(node);
                    }

                    if(!mSendingFrog)
                    {
                        StartCoroutine(SendFrogMoveEvent(localPlayer));
                    }
                }
              
            }
        }

        #region implemented abstract members of GameRobot

        public override string sceneName
        {
            get
            {
                return "Push";
            }
        }
        #endregion
    }
}
