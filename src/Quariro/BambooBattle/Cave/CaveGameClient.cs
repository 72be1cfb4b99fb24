/*
 * Shows and removes cave targets on this client as the game master sends show events, and reports
 * every target it does not hit back to the master as a select event with an infinite time. Live
 * targets sit in mTargetMap by id; a TargetTimeout coroutine ends each master target, and
 * DestroyTarget both removes a target and sends that report. Update raycasts left clicks and calls
 * Hit on any target struck. Items change mItemState: the local frog item fills the holes with
 * client-only frogs for five seconds, and an opponent's lizard item turns shown targets into
 * lizards for five seconds.
 */
using UnityEngine;
using System.Collections;
using Quariro.Unity.Localization;
using Quariro.BambooBattle.Network;
using Quariro.Unity;
using System.Collections.Generic;

namespace Quariro.BambooBattle.Cave
{
    public class CaveGameClient : MultiPlayerBehaviour
    {
        /// <summary>
        /// Hole0 to Hole8, found by name in ReadyStart; a show event's hole number and
        /// ShowAllFrogs' loop index both index this array.
        /// </summary>
        private GameObject[] mHoles = new GameObject[9];
        /// <summary>
        /// Master targets are keyed by the master's id, frog-item targets by their hole index.
        /// </summary>
        private Dictionary<int, TargetController> mTargetMap = new Dictionary<int, TargetController>();
        private Dictionary<int, float> mTargetShowTime = new Dictionary<int, float>();
        private GameStates mGameStates;

        public GameObject OtherScoreBase;
        public GameObject Target;
        private UserPlayer mLocalPlayer;
        private GameStates mGameState;

        public LocalGameLife LocalGameLifeInstance;
        public GameObject GameOver;
        private MessageBundle mMessageBundle;
        public GameObject MissWarn;

        protected override void ReadyStart()
        {
            for(int i = 0; i < 9; i ++)
            {
                mHoles[i] = GameObject.Find("Hole" + i);
            }

            mLocalPlayer = Utils.GetLocalGamePlayer();

            mGameState = Utils.GetGameStates();

            if(Config.isLocalGameMode || Utils.isOfflineHostBattle)
            {
                OtherScoreBase.SetActive(false);
            }

            LocalGameLifeInstance.OnLifeEvent += OnLocalLifeEvent;

            mMessageBundle = QuariroUtils.GetMessageBundle();
        }

        /// <summary>
        /// Set to the current fixedTime whenever a master event arrives while paused; show events
        /// within 2 seconds of it are declined. With the initial -1, that gap exceeds 2 only once
        /// fixedTime passes 1.
        /// </summary>
        float mLastGamePausedTime = -1;
        /// <summary>
        /// -1 when no item is active, otherwise the ID of the frog or lizard item in effect.
        /// </summary>
        private int mItemState = -1;

        void Update()
        {
            // Clicks are ignored once the game is over; the ray has no length limit, and only an
            // object carrying a TargetController is hit.
            if(Input.GetMouseButtonDown(0) && !mGameState.IsGameOver())
            {
                RaycastHit hitInfo;

                var ray = Camera.main.ScreenPointToRay(Input.mousePosition);

                if(Physics.Raycast(ray.origin, ray.direction, out hitInfo, float.PositiveInfinity))
                {
                    var target = hitInfo.transform;

                    if(target != null)
                    {
                        var tc = hitInfo.transform.GetComponent<TargetController>();

                        if(tc != null)
                        {
                            tc.Hit();
                        }
                    }
                }
            }
        }

        private void OnLocalLifeEvent(bool hasLivesLeft)
        {
            if(!hasLivesLeft)
            {
                Object.Instantiate(GameOver);
            }
        }

        /// <summary>
        /// Waits for aliveTime seconds of fixed time, or stops as soon as the game is paused;
        /// either way a target still listed and not down is then destroyed and reported. Example:
        /// aliveTime 2 shown at 10.0 ends on the first frame after 12.0.
        /// </summary>
        private System.Collections.IEnumerator TargetTimeout(int id, float aliveTime)
        {
            float startTime = Time.fixedTime;

            while(Time.fixedTime - startTime <= aliveTime && !LocalGameLifeInstance.isPaused)
            {
                yield return 0;
            }

            if(mTargetMap.ContainsKey(id))
            {
                TargetController tc = mTargetMap[id];

                if(!tc.isDown)
                {
                    DestroyTarget(tc);
                }
            }
        }

        /// <summary>
        /// A target already down is left alone. Otherwise it is unlisted and destroyed before
        /// reporting, so later timeouts and cleanups skip it.
        /// </summary>
        private void DestroyTarget(TargetController tc)
        {
            int id = tc.id;

            if(!tc.isDown)
            {
                var node = new UserPlayerEvent(UserPlayerEvent.EVENT_USER_SELECT);

                mTargetMap.Remove(id);

                tc.Destroy();

                // The camouflage item's own frogs were never sent by the master, so taking them
                // down is no miss.
                if(mItemState == Item.TypeCaveFrog.ID)
                {
                    return;
                }

                // Only positive-score targets cost a life, so an unhit lizard (score -2) loses
                // nothing; no life is lost while paused or outside local mode.
                if(Config.isLocalGameMode && tc.score > 0 && !LocalGameLifeInstance.isPaused)
                {
                    tc.PlayNegativeAudio();
                    LocalGameLifeInstance.LoseOneLife();
                    QuariroUtils.ShowDialog(MissWarn).GetComponent<UnityEngine.UI.Text>().text = mMessageBundle.Get("cave_miss_warn", null);
                }

                // An infinite time is what this client sends for any target it did not hit,
                // whether it timed out, was cleared or was declined.
                node["#"].AsInt = id;
                node["time"].AsFloat = float.PositiveInfinity;

                Utils.GetLocalGamePlayer().SendEventToMaster(node);

                Debug.Log(id + " is timeout, send timeout event");
            }

        }

        public void OnGameMasterEvent(SimpleJSON.JSONClass node)
        {
            int msgId = node["."].AsInt;

            if(mLocalPlayer == null)
            {
                mLocalPlayer = Utils.GetLocalGamePlayer();
            }

            if(LocalGameLifeInstance.isPaused)
            {
                mLastGamePausedTime = Time.fixedTime;
            }

            switch(msgId)
            {
                case GameMasterEvent.EVENT_TARGET_SHOW:
                    {
                        int id = node["#"].AsInt;

                        // Declined shows are answered at once as missed and never appear: within 2
                        // seconds of a recorded pause, or while the frog item holds the holes.
                        // Example: pause recorded at 40.0, show at 41.5, gap 1.5, declined.
                        if(((Time.fixedTime - mLastGamePausedTime) <= 2f) || (mItemState == Item.TypeCaveFrog.ID))
                        {
                            var me = new UserPlayerEvent(UserPlayerEvent.EVENT_USER_SELECT);

                            me["#"].AsInt = id;
                            me["time"].AsFloat = float.PositiveInfinity;

                            mLocalPlayer.SendEventToMaster(me);
                        }
                        else
                        {
                            GameObject go = Object.Instantiate(Target);

                            TargetController tc = go.GetComponent<TargetController>();

                            go.transform.position = mHoles[node["-"].AsInt].transform.position;

                            // While an opponent's lizard item is active, every shown target
                            // becomes a lizard scoring -2, whatever the master sent; its timeout
                            // still uses the master's alive time.
                            if(mItemState == Item.TypeCaveLizard.ID)
                            {
                                tc.SetParameter(LocalGameLifeInstance, "lizard", 0.9135338f, 1, node["#"].AsInt, -2);
                            }
                            else
                            {
                                tc.SetParameter(LocalGameLifeInstance, 
                                    node["+"], node["/"].AsFloat, node["<"].AsInt, node["#"].AsInt, node[">"].AsInt);
                            }

                            mTargetMap[id] = tc;
                            mTargetShowTime[id] = Time.fixedTime;

                            StartCoroutine(TargetTimeout(id, node["~"].AsFloat));
                        }
                    }
                    break;
            }
        }


        private System.Collections.IEnumerator ResetItemState(float seconds)
        {
            yield return new WaitForSeconds(seconds);
            mItemState = -1;
        }

        public override void OnLocalPlayerEvent(SimpleJSON.JSONClass node)
        {
            base.OnLocalPlayerEvent(node);

            var msgId = node["."].AsInt;

            if(UserPlayerEvent.EVENT_USE_ITEM == msgId)
            {
                var code = node["#"].AsInt;

                switch(code)
                {
                    // Order matters: current targets are cleared while mItemState is not yet the
                    // frog ID, so DestroyTarget still reports them as missed.
                    case Item.TypeCaveFrog.ID:
                        {
                            CleanAllFrogs();
                            mItemState = Item.TypeCaveFrog.ID;
                            StartCoroutine(ShowAllFrogs());
                        }
                        break;
                }
            }
        }

        public void OnRemotePlayerEvent(SimpleJSON.JSONClass node)
        {
            var msgId = node["."].AsInt;

            if(UserPlayerEvent.EVENT_USE_ITEM == msgId)
            {
                var code = node["#"].AsInt;

                switch(code)
                {
                    case Item.TypeCaveLizard.ID:
                        {
                            // The state is set before clearing, so the cleared targets are still
                            // reported, and targets shown in the next 5 seconds become lizards.
                            mItemState = Item.TypeCaveLizard.ID;
                            StartCoroutine(ResetItemState(5));
                            CleanAllFrogs();
                        }
                        break;
                }
            }
        }


        /// <summary>
        /// Clamps the delay into 0 to 3 seconds before sending the node to the master; 4.2 waits 3,
        /// and a negative delay waits 0.
        /// </summary>
        private IEnumerator ReturnEchoEvent(SimpleJSON.JSONClass node, float delay)
        {
            if(delay > 3f)
            {
                delay = 3f;
            }
            else if(delay < 0)
            {
                delay = 0;
            }

            yield return new WaitForSeconds(delay);

            mLocalPlayer.SendEventToMaster(node);
        }

        /// <summary>
        /// Frees the hole 0.5 seconds after its frog went down, so ShowAllFrogs refills it on a
        /// later frame.
        /// </summary>
        private System.Collections.IEnumerator ResetHole(int[] holes, int id)
        {
            yield return new WaitForSeconds(0.5f);
            holes[id] = -1;
        }


        /// <summary>
        /// For 5 seconds of fixed time, fills every free hole each frame with a randomly pictured
        /// frog scoring 3 with one hit. These frogs get no timeout; the final CleanAllFrogs runs
        /// while mItemState is still the frog ID, so none of them is reported, and only then is the
        /// state reset.
        /// </summary>
        private System.Collections.IEnumerator ShowAllFrogs()
        {
            // s[i] = -1, has empty; s[i] = 1 occpuied
            int[] holes = new int[9];
            float startTime = Time.fixedTime;
            int i = 0;

            for(i = 0; i < holes.Length; i ++)
            {
                holes[i] = -1;
            }

            while(Time.fixedTime - startTime < 5f)
            {
                for(i = 0; i < holes.Length; i ++)
                {
                    if(holes[i] < 0)
                    {
                        GameObject go = Object.Instantiate(Target);
                        TargetController tc = go.GetComponent<TargetController>();

                        ImageDesc<Sprite> image = Utils.frogImageDescs[Random.Range(0, Utils.frogImageDescs.Length)];

                        go.transform.position = mHoles[i].transform.position;

                        tc.SetParameter(LocalGameLifeInstance, image.name, image.ratio, 1, i, 3);

                        // The int the handler receives goes to ResetHole as the hole to free; each
                        // of these targets was given its hole index as its id, and the holes array
                        // is shared with the loop.
                        tc.CustomizedOnTargetDown += 
                            delegate(int id) {
                                StartCoroutine(ResetHole(holes, id));
                            };

                        mTargetMap[i] = tc;
                        mTargetShowTime[i] = Time.fixedTime;

                        holes[i] = 1;
                    }
                }
                yield return 0;
            }

            CleanAllFrogs();
            mItemState = -1;
        }

        /// <summary>
        /// Copies the values first because DestroyTarget removes entries while the loop runs; Clear
        /// then also drops targets already down, which DestroyTarget leaves listed.
        /// </summary>
        private void CleanAllFrogs()
        {
            var targets = new List<TargetController>(mTargetMap.Values);

            foreach(var value in targets)
            {
                DestroyTarget(value);
            }

            mTargetMap.Clear();
        }
    }
}
