/*
 * Runs the master side of the cave game: while started, a coroutine shows a new target in a random
 * free hole at intervals that shorten over 30 seconds and broadcasts each as a show event. A hole
 * stays occupied until select responses for that target's id have come from both the server side
 * and the client side, tracked per id in mSyncMap. Reset clears both maps and sets timings and
 * lizard share from the hardness level; GetScore turns a response time into points for callers
 * such as the robot.
 */
using System.Collections.Generic;
using Quariro.BambooBattle.Network;
using Quariro.Unity;
using UnityEngine;

namespace Quariro.BambooBattle.Cave
{
    /// <summary>
    /// Fixed description of one kind of target; every kind takes one hit.
    /// </summary>
    internal class TargetDesc
    {
        private string mImage;
        private int mScore;
        private float mRatio;

        public TargetDesc(string image, int score, float ratio)
        {
            mImage = image;
            mScore = score;
            mRatio = ratio;
        }


        public int score
        {
            get
            {
                return mScore;
            }
        }

        public string imageName
        {
            get
            {
                return mImage;
            }
        }

        public float ratio
        {
            get
            {
                return mRatio;
            }
        }

        public int hitCount
        {
            get
            {
                return 1;
            }
        }
    }

    public class CaveGameServer : GameServer
    {
        private const int HoleCount = 9;
        private bool mGameStarted;
        private EventBroadcaster mBroadcaster;
        /// <summary>
        /// Built in Start: every frog image first, then MaxLizardCount copies of one lizard entry
        /// at the end.
        /// </summary>
        private TargetDesc[] mTargets;

        private bool[] mHoleOccupies = new bool[HoleCount];
        /// <summary>
        /// Show events by id for targets still waiting for their responses.
        /// </summary>
        private Dictionary<int, SimpleJSON.JSONClass> mTargetMap = new Dictionary<int, SimpleJSON.JSONClass>();

        public float MaxDeployTime = 1.5f;
        public float MinDeployTime = 0.5f;
        public float MaxAliveTime = 3;
        public float MinAliveTime = 1;
        public int LizardCount = 2;
        public int MaxLizardCount = 6;

        private const int POSITIVE_SCORE = 3;

        public const string NAME_IMAGE = "+";
        public const string NAME_HOLD_ID = "-";
        public const string NAME_TYPE = "*";
        public const string NAME_RATIO = "/";
        public const string NAME_HITS = "<";
        public const string NAME_SCORE = ">";
        public const string NAME_TIMEOUT = "~";
        /// <summary>
        /// Per target id, the server and client response times and whether the target has
        /// completed.
        /// </summary>
        private Dictionary<int, TargetState> mSyncMap = new Dictionary<int, TargetState>();
        // Target ids go on from run to run, so a resumed loop never reuses the id of a target still
        // waiting for its responses.
        private int mNextTargetId;

        /// <summary>
        /// Counts the frogs plus only LizardCount lizards, so random picks below it skip the extra
        /// lizards at the end. Example: 10 frogs, MaxLizardCount 6, LizardCount 2 gives 16 entries
        /// with 12 eligible.
        /// </summary>
        private int getTargetLength()
        {
            return mTargets.Length - MaxLizardCount + LizardCount;
        }

        private void Start()
        {
            mTargets = new TargetDesc[Utils.frogImageDescs.Length + MaxLizardCount];
            TargetDesc lizard = new TargetDesc("lizard", -2, 0.9135338f);

            for(int i = 0; i < Utils.frogImageDescs.Length; i ++)
            {
                var image = Utils.frogImageDescs[i];
                // Frogs score POSITIVE_SCORE and take their ratio from the image's width over
                // height.
                mTargets[i] = new TargetDesc(image.name, POSITIVE_SCORE, (float)image.width / image.height);
            }

            for(int i = 1; i <= MaxLizardCount; i ++)
            {
                mTargets[mTargets.Length - i] = lizard;
            }
        }

        public override void Reset()
        {
            // empty holes
            for(int i = 0; i < mHoleOccupies.Length; i ++)
            {
                mHoleOccupies[i] = false;
            }

            // empty targets
            mTargetMap.Clear();
            mSyncMap.Clear();

            // Levels 0 to 5 set the timings and lizard count; any other level keeps the values
            // already set.
            var level = Utils.GetGameHardnessLevel();

            Debug.Log("Game Level Hardness = " + level);

            // update hardness
            if(level == 0)
            {
                MaxDeployTime = 1.5f;
                MinDeployTime = 0.5f;
                MaxAliveTime = 3;
                MinAliveTime = 1;
                LizardCount = 1;
            }
            else if(level == 1)
            {
                MaxDeployTime = 1f;
                MinDeployTime = 0.5f;
                MaxAliveTime = 3;
                MinAliveTime = 1;
                LizardCount = 2;
            }
            else if(level == 2)
            {
                MaxDeployTime = 0.8f;
                MinDeployTime = 0.4f;
                MaxAliveTime = 2.5f;
                MinAliveTime = 1;
                LizardCount = 3;
            }
            else if(level == 3)
            {
                MaxDeployTime = 0.8f;
                MinDeployTime = 0.3f;
                MaxAliveTime = 2;
                MinAliveTime = 1;
                LizardCount = 4;
            }
            else if(level == 4)
            {
                MaxDeployTime = 0.5f;
                MinDeployTime = 0.3f;
                MaxAliveTime = 1;
                MinAliveTime = 1;
                LizardCount = 5;
            }
            else if(level == 5)
            {
                MaxDeployTime = 0.3f;
                MinDeployTime = 0.3f;
                MaxAliveTime = 1;
                MinAliveTime = 1;
                LizardCount = 6;
            }
        }


        /// <summary>
        /// Frees the target's hole and forgets it; an id no longer listed is only logged.
        /// </summary>
        private void OnTargetResponsed(int id)
        {
            if(mTargetMap.ContainsKey(id))
            {
                var node = mTargetMap[id];

                mHoleOccupies[node[NAME_HOLD_ID].AsInt] = false;

                mTargetMap.Remove(id);
                mSyncMap.Remove(id);
            }
            else
            {
                Debug.Log("Target is destroyed: " + id);
            }
        }


        private System.Collections.IEnumerator RunGame()
        {
            float startTime = Time.realtimeSinceStartup;

            // The flag stops the loop after its current wait; a new RESUME stops it at once.
            while(mGameStarted)
            {
                // Lerp clamps its fraction, so once 30 seconds have passed since this coroutine
                // began, alive time and delay stay at their minimums; a new coroutine starts the
                // ramp over. Example at level 1 after 15 seconds: alive time Lerp(3, 1, 0.5) = 2,
                // wait Lerp(1, 0.5, 0.5) = 0.75.
                ShowNextTarget(mNextTargetId ++, Mathf.Lerp(MaxAliveTime, MinAliveTime, (Time.realtimeSinceStartup - startTime) / 30f));
                yield return new WaitForSeconds(Mathf.Lerp(MaxDeployTime, MinDeployTime, (Time.realtimeSinceStartup - startTime) / 30));
            }

        }

        /// <summary>
        /// With no free hole the id is used up and nothing is shown.
        /// </summary>
        private void ShowNextTarget(int id, float aliveTime)
        {
            var list = new List<int>();

            for(int i = 0; i < mHoleOccupies.Length; i ++)
            {
                if(!mHoleOccupies[i])
                {
                    list.Add(i);
                }
            }

            if(list.Count > 0)
            {
                var node = new GameMasterEvent(GameMasterEvent.EVENT_TARGET_SHOW);

                // Only the first getTargetLength entries of mTargets are candidates.
                int targetIndex = QuariroUtils.RandomIndex(getTargetLength());

                node["#"].AsInt = id;
                node["-"].AsInt = list[QuariroUtils.RandomIndex(list.Count)];
                node["*"].AsInt = targetIndex;

                node["+"] = mTargets[targetIndex].imageName;
                node["/"].AsFloat = mTargets[targetIndex].ratio;
                node["<"].AsInt = mTargets[targetIndex].hitCount;
                node[">"].AsInt = mTargets[targetIndex].score;
                node["~"].AsFloat = aliveTime;

                // The hole stays occupied from here until OnTargetResponsed frees it.
                mHoleOccupies[node["-"].AsInt] = true;
                mTargetMap[id] = node;

                mBroadcaster.BroadcastEvent(node, NetworkEvent.QosType.AllCost);
            }
            else
            {
                Debug.Log("No empty holes");
            }
        }

        public override void SetEventBroadcaster(EventBroadcaster eb)
        {
            mBroadcaster = eb;
        }

        private void CheckPlayerSelectTargetReady(int id)
        {
            var times = mSyncMap[id];

            // A target completes once neither time is NaN; isTrigger stops a second completion of
            // the same state.
            if(!times.isTrigger)
            {
                if(!float.IsNaN(times.serverTime) && !float.IsNaN(times.clientTime))
                {
                    times.isTrigger = true;
                    OnTargetResponsed(id);
                }
            }
            else
            {
                Debug.LogWarning("Current target " + id + " is triggered");
            }
        }

        private void OnPlayerResponseTarget(SimpleJSON.JSONClass me, bool isServer)
        {
            var id = me["#"].AsInt;
            TargetState times;

            // The state is created on the first response; completion removes it, so a later
            // response for the same id starts a new one.
            if(!mSyncMap.ContainsKey(id))
            {
                times = new TargetState();
                mSyncMap[id] = times;
            }
            else
            {
                times = mSyncMap[id];
            }

            if(isServer)
            {
                times.serverTime = me["time"].AsFloat;
            }
            else
            {
                times.clientTime = me["time"].AsFloat;
            }

            CheckPlayerSelectTargetReady(id);
        }

        /// <summary>
        /// Example: 0.3 gives 3, 0.8 gives 2, and 3 or infinity gives 1.
        /// </summary>
        public static int GetScore(float time)
        {
            int score;

            if(time <= 0.5f)
            {
                score = 3;
            }
            else if(time <= 1f)
            {
                score = 2;
            }
            else
            {
                score = 1;
            }

            return score;
        }

        public override void OnPlayerEvent(SimpleJSON.JSONClass me, bool isServer)
        {
            var msgId = me["."].AsInt;

            // Only the server side can start or stop the schedule; select responses from both
            // sides go to the same tracking, told apart by isServer.
            if(isServer)
            {
                switch(msgId)
                {
                    // Every RESUME starts a new RunGame coroutine in place of any earlier one.
                    case UserPlayerEvent.EVENT_GAME_STARTED:
                        mGameStarted = true;
                        StopAllCoroutines();
                        StartCoroutine(RunGame());
                        break;

                    case UserPlayerEvent.EVENT_GAME_STOPPED:
                        // Clears the flag only; the running loop ends after its current wait.
                        mGameStarted = false;
                        break;

                    case UserPlayerEvent.EVENT_USER_SELECT:
                        if(me["#"] != null)
                        {
                            OnPlayerResponseTarget(me, isServer);
                        }
                        else
                        {
                            Debug.Log("No target id: " + me);
                        }
                        break;
                }
            }
            else
            {
                switch(msgId)
                {
                    case UserPlayerEvent.EVENT_USER_SELECT:
                        if(me["#"] != null)
                        {
                            OnPlayerResponseTarget(me, isServer);
                        }
                        else
                        {
                            Debug.Log("No target id: " + me);
                        }
                        break;
                }
            }
        }

        public override string gameName
        {
            get
            {
                return "Cave";
            }
        }

        public override void Stop()
        {
            // Has the same effect as a stop event: the loop ends after its current wait.
            mGameStarted = false;
        }
    }
}
