/*
 * Plays the opponent's side in a standalone match. For each target the server shows, it decides
 * whether its own score should move, then broadcasts the new score. The decision compares its
 * score with the local player's, checks whether 20 s have passed, and uses the mWin flag that
 * StartGame receives. The local player's score and bomb-item use come from local events. The
 * robot's own score is set only from remote score updates. It acts only when the network manager
 * is standalone and neither local game mode nor offline battle is on.
 */
using UnityEngine;
using Quariro.Unity.Robot;
using Quariro.BambooBattle.Network;
using SimpleJSON;

namespace Quariro.BambooBattle.Detonate
{
    public class DetonateGameRobot : GameRobot
    {
        private const int MAX_SCORE = 200;
        private const int MIN_SCORE = 20;
        private int mLocalPlayerScore;
        private int mScore;
        private int mTurnIndex;
        private GameNetworkManager mNetworkManager;
        private float mStartTime;
        private UserPlayer mLocalPlayer;

        #region Implements GameRobot

        /// <summary>
        /// Clears both scores and records the start time for PassTime. mBombStartTime is not reset
        /// here.
        /// </summary>
        public override void StartGame(int turnIndex, bool win)
        {
            mWin = win;
            mLocalPlayerScore = 0;
            mScore = 0;
            mTurnIndex = turnIndex;
            mStartTime = Time.realtimeSinceStartup;
            mNetworkManager = Utils.GetNetworkManager();
            mLocalPlayer = Utils.GetLocalGamePlayer();
        }

        public override void StopGame()
        {

        }
        public override void OnMasterEventEx(SimpleJSON.JSONClass node)
        {
            // Outside standalone play, or in local or offline battle mode, target events are
            // ignored.
            if (mNetworkManager.isStandalone && !Config.isLocalGameMode && !Config.isOfflineBattle)
            {
                int eventId = JSONShortKeys.GetEventId(node);
                switch (eventId)
                {
                    case GameMasterEvent.EVENT_TARGET_SHOW:
                        {
                            int dscore = node[">"].AsInt;
                            int score = mScore;
                            // Under the rule below, hitRatio 0 lets coins add their score and
                            // ignores bombs. Any positive value lets only bombs subtract. The
                            // default of 3 therefore holds the score still on coins.
                            float hitRatio = 3.0f;

                            // In the first 20 s of a winning game, the robot scores coins while it
                            // is at or behind the player. In a losing game, it scores coins only
                            // when it is more than 3 behind. For example, with win set, mScore 10
                            // and the player on 12, hitRatio becomes 0 and a coin takes it to 13.
                            if (PassTime(mStartTime) < 20.0f)
                            {
                                if (mWin)
                                {
                                    if (mScore <= mLocalPlayerScore)
                                    {
                                        hitRatio = 0.0f;
                                    }
                                }
                                else
                                {
                                    if (mScore < mLocalPlayerScore - 3)
                                    {
                                        hitRatio = 0.0f;
                                    }
                                    else if (mScore >= mLocalPlayerScore)
                                    {
                                        hitRatio = 3.0f;
                                    }
                                }
                            }
                            else
                            {
                                // After 20 s of a winning game, it scores coins while at or behind
                                // the player. If it is more than 3 ahead, bombs pull it down. In a
                                // losing game, it takes bombs once level or ahead and scores coins
                                // only when more than 3 behind.
                                if (mWin)
                                {
                                    if (mScore <= mLocalPlayerScore)
                                    {
                                        hitRatio = 0.0f;
                                    }
                                    else if (mScore > mLocalPlayerScore + 3)
                                    {
                                        hitRatio = 3.0f;
                                    }
                                }
                                else
                                {
                                    if (mScore >= mLocalPlayerScore)
                                    {
                                        hitRatio = 3.0f;
                                    }
                                    else if (mScore < mLocalPlayerScore - 3)
                                    {
                                        hitRatio = 0.0f;
                                    }
                                }
                            }

                            // For 5 s of fixed time after the local player uses a bomb item, every
                            // target costs the robot 2, coin or not.
                            if (mBombStartTime >= 0 && Time.fixedTime - mBombStartTime < 5.0f)
                            {
                                score -= 2;
                            }
                            else
                            {
                                if (hitRatio <= 0.0f && dscore > 0)
                                {
                                    score += dscore;
                                }
                                else if (hitRatio > 0.0f && dscore < 0)
                                {
                                    score += dscore;
                                }
                            }

                            // The result is clamped to 0–200, so a -2 at score 1 gives 0.
                            if (score < 0)
                            {
                                score = 0;
                            }

                            if (score > MAX_SCORE)
                            {
                                score = MAX_SCORE;
                            }

                            // Only a change is broadcast. mScore itself is updated when the score
                            // comes back in OnRemotePlayerEventEx.
                            if (score != mScore)
                            {
                                JSONClass pEvent = new JSONClass();
                                JSONShortKeys.SetEventId(pEvent, UserPlayerEvent.EVENT_UPDATE_SCORE);
                                pEvent["turnIndex"].AsInt = mTurnIndex;
                                pEvent["score"].AsInt = score;
                                mLocalPlayer.BroadcastRemoteEvent(pEvent);
                            }
                            break;
                        }
                }
            }
        }

        public override void OnRemotePlayerEventEx(JSONClass node)
        {
            int eventId = JSONShortKeys.GetEventId(node);
            switch (eventId)
            {
                case UserPlayerEvent.EVENT_UPDATE_SCORE:
                    mScore = node["score"].AsInt;
                    break;
            }
        }

        /// <summary>
        /// -1 means no bomb has been used. The 5-second window check requires a value of zero or
        /// more.
        /// </summary>
        private float mBombStartTime = -1;
        public override void OnLocalPlayerEventEx(JSONClass node)
        {
            int eventId = JSONShortKeys.GetEventId(node);
            switch (eventId)
            {
                case UserPlayerEvent.EVENT_UPDATE_SCORE:
                    mLocalPlayerScore = node["score"].AsInt;
                    break;
                case UserPlayerEvent.EVENT_USE_ITEM:
                    int type = node["#"].AsInt;
                    switch (type)
                    {
                        case Item.TypeDetonateBombs.ID:
                            {
                                mBombStartTime = Time.fixedTime;
                                break;
                            }
                    }
                    break;
            }
        }
        #endregion Implements GameRobot

        #region Properties

        public override string sceneName
        {
            get
            {
                return "Detonate";
            }
        }
        #endregion Properties

        #region Util

        /// <summary>
        /// Uses real time since startup, while the bomb window uses Time.fixedTime.
        /// </summary>
        private float PassTime(float startTime)
        {
            return Time.realtimeSinceStartup - startTime;
        }
        #endregion Util
    }
}
