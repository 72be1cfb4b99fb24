/*
 * Runs the authoritative side of Detonate. After a server-side game-started event, RunGame
 * broadcasts a target-show event at an interval that shrinks over 30 s. Each event is kept in
 * mTargetMap by its id. EventSyncer, built in Start, calls GetTargetScore to price a hit, miss or
 * draw, then calls OnTargetResponsed, which drops the id. Reset clears pending targets and picks
 * the spawn pace and coin odds from the hardness level. The broadcaster may arrive before or after
 * Start, and both paths hand it to the syncer.
 */
using UnityEngine;
using System.Collections;
using Quariro.BambooBattle.Network;
using System.Collections.Generic;
using SimpleJSON;

namespace Quariro.BambooBattle.Detonate
{
    class TargetDesc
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

        /// <summary>
        /// A coin (score 3) gives 3 and a bomb (score -2) gives 1.
        /// </summary>
        public int hitCount
        {
            get 
            {
                if (mScore >= 3) return 3;
                else return 1;
            }
        }
    }

    public class DetonateGameServer : GameServer
    {
        /// <summary>
        /// The event code uses these same keys as string literals, and the client reads the same
        /// literals, so all of them must stay in step.
        /// </summary>
        public const string NAME_IMAGE = "+";
        public const string NAME_TYPE = "-";
        public const string NAME_POSITION = "/";
        public const string NAME_DROP_SPEED = "<";
        public const string NAME_SCORE = ">";

        public float MaxDeployTime = 1.5f;
        public float MinDeployTime = 0.5f;


        private EventSyncer mEventSyncer;
        private bool mGameStarted;
        private EventBroadcaster mBroadcaster;
        private float CoinsProb = 0.75f;

        Dictionary<int, JSONClass> mTargetMap = new Dictionary<int, JSONClass>();
        // Target ids go on from run to run, so a new run never reuses the id of a pending target.
        int mNextTargetId;
        /// <summary>
        /// A target's "-" value is its index here: 0 for coin and 1 for bomb. GetTargetScore and
        /// ShowNextTarget rely on that order.
        /// </summary>
        TargetDesc[] mTargets = new TargetDesc[] { 
            (new TargetDesc ("coin", 3, 1 )),
            (new TargetDesc ("Bomb", -2, 82f / 129)) };

        // Use this for initialization
        void Start()
        {
            mEventSyncer = new EventSyncer("Detonate", GameMasterEvent.EVENT_TARGET_SHOW, GetTargetScore, OnTargetResponsed);

            // A broadcaster set before Start found no syncer to pass to, so it is passed on here.
            if (mBroadcaster != null)
            {
                mEventSyncer.eventBroadcaster = mBroadcaster;
            }
        }

        #region GameServer

        /// <summary>
        /// Needs Start to have run, since it calls into mEventSyncer. Level 2 or lower, 3, 4 and 5
        /// each set their own pace. Any level above 5 keeps the previous values, which start as 1.5
        /// s, 0.5 s and 0.75.
        /// </summary>
        public override void Reset()
        {
            mTargetMap.Clear();
            mEventSyncer.Reset();
            int cur_game_hardness = Utils.GetGameHardnessLevel();
            Debug.Log("Game Level Hardness = " + cur_game_hardness);
            if (cur_game_hardness <= 2)
            {
                MaxDeployTime = 0.8f;
                MinDeployTime = 0.4f;
                CoinsProb = 0.75f;
            }
            else if (cur_game_hardness == 3)
            {
                MaxDeployTime = 0.8f;
                MinDeployTime = 0.3f;
                CoinsProb = 0.65f;
            }
            else if (cur_game_hardness == 4)
            {
                MaxDeployTime = 0.5f;
                MinDeployTime = 0.3f;
                CoinsProb = 0.5f;
            }
            else if (cur_game_hardness == 5)
            {
                MaxDeployTime = 0.3f;
                MinDeployTime = 0.3f;
                CoinsProb = 0.3f;
            }
        }
        #endregion GameServer

        private void OnTargetResponsed(int id)
        {
            if (mTargetMap.ContainsKey(id))
            {
                mTargetMap.Remove(id);
            }
            else
            {
                Debug.LogError("Unknow target id: " + id);
            }
        }

        /// <summary>
        /// A hit is priced by the stored type index: 3 for a coin and -2 for a bomb. An unknown id
        /// scores 0 and is logged. A miss is 0 and a draw is 3. Any other state throws.
        /// </summary>
        private int GetTargetScore(int id, EventSyncer.HitState state)
        {
            int score;
            switch (state)
            {
                case EventSyncer.HitState.Hit:
                    if (mTargetMap.ContainsKey(id))
                    {
                        JSONClass jInfo = mTargetMap[id];
                        score = mTargets[jInfo["-"].AsInt].score;
                    }
                    else
                    {
                        score = 0;
                        Debug.LogError("Unknown target id: " + id);
                    }
                    break;
                case EventSyncer.HitState.Miss:
                    score = 0;
                    break;
                case EventSyncer.HitState.Draw:
                    score = 3;
                    break;
                default:
                    throw new UnityException("Unknown state: " + state);
            }
            return score;
        }

        /// <summary>
        /// Loops until mGameStarted is cleared, and it can only stop after its current wait ends.
        /// </summary>
        IEnumerator RunGame()
        {
            float startTime = Time.realtimeSinceStartup;

            while (mGameStarted)
            {
                ShowNextTarget(mNextTargetId++, startTime);
                Debug.Log("MaxDeployTime" + MaxDeployTime);

                // Mathf.Lerp clamps its fraction, so after 30 s the wait stays at MinDeployTime.
                // For example, at level 3 and 15 s, the wait is Lerp(0.8, 0.3, 0.5) = 0.55 s.
                yield return new WaitForSeconds(Mathf.Lerp(MaxDeployTime, MinDeployTime, (Time.realtimeSinceStartup - startTime) / 30));
            }
        }

        private void ShowNextTarget(int id, float startTime)
        {
            GameMasterEvent me = new GameMasterEvent(GameMasterEvent.EVENT_TARGET_SHOW);
            // With CoinsProb 0.65, about 65 of 100 targets are coins.
            int targetIndex = Random.value < CoinsProb ? 0 : 1;

            me["#"].AsInt = id;
            me["-"].AsInt = targetIndex;
            me["+"] = mTargets[targetIndex].imageName;
            me["/"].AsFloat = Random.value;
            // Drop speed is elapsed time over 30 s, doubled for bombs. At 15 s a coin gets 0.5 and
            // a bomb 1.0. Values go past 1 later, and the client's drag Lerp clamps them to
            // MIN_DRAG.
            me["<"].AsFloat = (Time.realtimeSinceStartup - startTime) / 30 * (mTargets[targetIndex].score > 0 ? 1 : 2);
            me[">"].AsFloat = mTargets[targetIndex].score;
            mTargetMap[id] = me;
            mBroadcaster.BroadcastEvent(me, NetworkEvent.QosType.AllCost);
        }

        #region IMultiEventListener 实现
        public override void SetEventBroadcaster(EventBroadcaster eb)
        {
            if (mEventSyncer != null)
            {
                mEventSyncer.eventBroadcaster = eb;
            }
            mBroadcaster = eb;
        }

        public override void OnPlayerEvent(SimpleJSON.JSONClass me, bool isServer)
        {
            // Only the server-side copy starts or stops the run. Every event, server or not, still
            // reaches EventSyncer.
            if (isServer)
            {
                int eventId = me["."].AsInt;
                switch (eventId)
                {
                    case UserPlayerEvent.EVENT_GAME_STARTED:
                        mGameStarted = true;
                        // A new run takes the place of any earlier one still in its wait.
                        StopAllCoroutines();
                        StartCoroutine(RunGame());
                        break;
                    case UserPlayerEvent.EVENT_GAME_STOPPED:
                        mGameStarted = false;
                        break;
                }
            }
            mEventSyncer.OnPlayerEvent(me, isServer);
        }
        #endregion

        #region Properties
        public override string gameName
        {
            get
            {
                return "Detonate";
            }
        }
        #endregion Properties

        /// <summary>
        /// Only clears the flag, so the RunGame loop ends after its current wait.
        /// </summary>
        public override void Stop()
        {
            mGameStarted = false;
        }
    }
}
