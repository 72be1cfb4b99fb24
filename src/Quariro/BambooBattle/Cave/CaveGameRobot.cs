/*
 * A computer opponent that, in standalone play, answers each select-type master event with a
 * select of its own for the same target id and keeps its own score. It picks a response time of 0
 * or 3 to stay level with or behind the local player depending on mWin, turns that time into
 * points with CaveGameServer.GetScore and broadcasts the new total. The local player's score
 * updates feed that comparison, and the local lizard item makes it miss everything for 5 seconds.
 */
using Quariro.BambooBattle.Network;
using Quariro.Unity.Robot;
using UnityEngine;

namespace Quariro.BambooBattle.Cave
{
    public class CaveGameRobot : GameRobot
    {
        /// <summary>
        /// Above this score the robot always takes the slow 3-second answer.
        /// </summary>
        private const int MAX_SCORE = 200;
        private const int MIN_SCORE = 20;

        private int mLocalPlayerScore;
        private int mScore;
        private int mTurnIndex;
        private GameNetworkManager mNetworkManager;
        private float mStartTime;
        /// <summary>
        /// fixedTime of the local player's last lizard item; -1 until one is used.
        /// </summary>
        private float mLizardStartTime = -1;
        private UserPlayer mLocalPlayer;
        private GameMaster mGameMaster;

        public override void StartGame(int turnIndex, bool win)
        {
            mWin = win;
            mLocalPlayerScore = 0;
            mScore = 0;

            mTurnIndex = turnIndex;
            mNetworkManager = Utils.GetNetworkManager();
            // Real time, read through PassTime to tell the first 20 seconds apart.
            mStartTime = Time.realtimeSinceStartup;
            mLocalPlayer = Utils.GetLocalGamePlayer();
            mGameMaster = FindObjectOfType<GameMaster>();
        }

        public override void StopGame()
        {

        }



        public override void OnMasterEventEx(SimpleJSON.JSONClass node)
        {
            if(mNetworkManager.isStandalone)
            {
                int msgId = JSONShortKeys.GetEventId(node);

                switch(msgId)
                {
                    case UserPlayerEvent.EVENT_USER_SELECT:
                        {
                            var me = new SimpleJSON.JSONClass();
                            me["#"].AsInt = JSONShortKeys.GetId(node);
                            JSONShortKeys.SetEventId(me, UserPlayerEvent.EVENT_USER_SELECT);

                            // Targets scoring 0 or less, such as lizards, and every target in an
                            // offline battle are answered as missed, with an infinite time and no
                            // points.
                            if(node[">"].AsInt > 0 && !Config.isOfflineBattle)
                            {
                                // Within 5 seconds of the local lizard item, every target is
                                // missed as well.
                                if(mLizardStartTime < 0 || (Time.fixedTime - mLizardStartTime) > 5f)
                                {
                                    // The response time is sent, and GetScore turns it into
                                    // points: 0 gives 3, 3 gives 1.
                                    float responseTime = 3.0f;

                                    // The first 20 seconds use the opening rules.
                                    if(PassTime(mStartTime) < 20)
                                    {
                                        // In either phase the result is the same: with mWin the
                                        // robot answers at once whenever it is not ahead, else it
                                        // takes 3 seconds; without mWin it answers at once only
                                        // when more than 3 points behind. Example: robot 10,
                                        // player 15, no mWin: 10 < 12, so time 0 and 3 points.
                                        if(mWin)
                                        {
                                            if(mScore <= mLocalPlayerScore)
                                            {
                                                responseTime = 0f;
                                            }
                                        }
                                        else
                                        {
                                            if(mScore < mLocalPlayerScore - 3)
                                            {
                                                responseTime = 0f;
                                            }
                                            else if(mScore >= mLocalPlayerScore)
                                            {
                                                responseTime = 3f;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        if(mWin)
                                        {
                                            if(mScore <= mLocalPlayerScore)
                                            {
                                                responseTime = 0f;
                                            }
                                            else if(mScore > mLocalPlayerScore + 3)
                                            {
                                                responseTime = 3f;
                                            }
                                        }
                                        else
                                        {
                                            if(mScore >= mLocalPlayerScore)
                                            {
                                                responseTime = 3f;
                                            }
                                            else if(mScore < mLocalPlayerScore - 3)
                                            {
                                                responseTime = 0f;
                                            }
                                        }
                                    }

                                    // Past MAX_SCORE the slow answer overrides every rule above,
                                    // giving 1 point.
                                    if(mScore > MAX_SCORE)
                                    {
                                        responseTime = 3f;
                                    }

                                    int points = CaveGameServer.GetScore(responseTime);

                                    me["time"].AsFloat = responseTime;

                                    SendSelectEvent(me);

                                    // GetScore never returns less than 1, so every timed answer
                                    // adds points and broadcasts the new total under this robot's
                                    // turn index.
                                    if(points > 0)
                                    {
                                        var evt = new SimpleJSON.JSONClass();
                                        mScore += points;

                                        JSONShortKeys.SetEventId(evt, UserPlayerEvent.EVENT_UPDATE_SCORE);
                                        evt["turnIndex"].AsInt = mTurnIndex;
                                        evt["score"].AsInt = mScore;

                                        mLocalPlayer.BroadcastRemoteEvent(evt);
                                    }
                                }
                                else
                                {
                                    me["time"].AsFloat = float.PositiveInfinity;
                                    SendSelectEvent(me);
                                }
                            }
                            else
                            {
                                me["time"].AsFloat = float.PositiveInfinity;
                                SendSelectEvent(me);
                            }
                        }
                        break;
                }
            }
        }

        public override void OnRemotePlayerEventEx(SimpleJSON.JSONClass node)
        {
            var msgId = JSONShortKeys.GetEventId(node);

            switch(msgId)
            {
                case UserPlayerEvent.EVENT_UPDATE_SCORE:
                    // A remote score update replaces the robot's own tally.
                    mScore = node["score"].AsInt;
                    break;
            }
        }

        private void SendSelectEvent(SimpleJSON.JSONClass me)
        {
            mGameMaster.Notify(me, false);
        }

        public override void OnLocalPlayerEventEx(SimpleJSON.JSONClass node)
        {
            int msgId = JSONShortKeys.GetEventId(node);

            switch(msgId)
            {
                case UserPlayerEvent.EVENT_UPDATE_SCORE:
                    // Keeps the local player's score for the comparisons above.
                    mLocalPlayerScore = node["score"].AsInt;
                    break;

                case UserPlayerEvent.EVENT_USE_ITEM:
                    {
                        var code = node["#"].AsInt;

                        switch(code)
                        {
                            case Item.TypeCaveLizard.ID:
                                // Starts the 5-second window in which the robot misses every
                                // target.
                                mLizardStartTime = Time.fixedTime;
                                break;
                        }
                    }
                    break;
            }
        }

        public override string sceneName
        {
            get
            {
                return "Cave";
            }
        }

        /// <summary>
        /// Seconds of real time since startTime; Time.timeScale does not affect it.
        /// </summary>
        private float PassTime(float startTime)
        {
            return Time.realtimeSinceStartup - startTime;
        }
    }
}
