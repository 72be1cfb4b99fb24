/*
 * Drives the client side of the Detonate round by spawning falling targets from the Target prefab.
 * Server targets arrive in game-master events, which carry the id, image, horizontal fraction,
 * drop speed and score. The local player's coin item and the remote player's bomb item each start
 * a 5-second burst of locally made targets. While a burst runs, mItemState holds the item id, and
 * server targets are skipped. Each spawn gets a random z rotation and is set up through
 * TargetController.SetParameter. GameOver is created when the life counter reports that no lives
 * are left.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Quariro.BambooBattle;
using Quariro.BambooBattle.Network;

namespace Quariro.BambooBattle.Detonate
{
    public class DetonateGameClient : MultiPlayerBehaviour
    {
        public float LeftBoundary = -2.25f;
        public float RightBoundary = 2.25f;
        public GameObject Target;
        public LocalGameLife LocalGameLifeInstance;
        public GameObject GameOver;
        public GameObject OtherScoreBase;
        /// <summary>
        /// Keyed by the server's target id. A repeated id replaces the stored controller.
        /// </summary>
        Dictionary<int, TargetController> mTargetMap = new Dictionary<int, TargetController>();
        /// <summary>
        /// Any negative value means no item burst is running. During a burst it holds the item id,
        /// and OnGameMasterEvent ignores server targets.
        /// </summary>
        private int mItemState = -1;
        private GameStates mGameStates;

        /* For Coins */
        private Texture2D[] mCoinTextures = new Texture2D[6];
        /// <summary>
        /// Each value is width divided by height for one coin frame. TargetController sets scale.y
        /// to scale.x divided by the ratio. For example, the fourth frame is 334/70 ≈ 4.77, so it
        /// is drawn about 0.21 as tall as it is wide.
        /// </summary>
        private float[] mCoinsRatios = new float[] { 
            334.0f / 336, 334.0f / 290, 334.0f / 214, 334.0f / 70, 
            334.0f / 212, 334f / 290 };

        protected override void ReadyStart()
        {
            // The names are numbered 1 to 6 while the array slots are 0 to 5, hence i - 1.
            for (int i = 1; i <= mCoinTextures.Length; i++)
            {
                mCoinTextures[i - 1] = Resources.Load<Texture2D>("Detonate/Coins/coin_ani0" + i);
            }

            LocalGameLifeInstance.OnLifeEvent += OnLocalLifeEvent;

            // In local game mode or an offline host battle, the other player's score panel is
            // hidden.
            if (Config.isLocalGameMode || Utils.isOfflineHostBattle)
            {
                OtherScoreBase.SetActive(false);
            }
        }

        private void OnLocalLifeEvent(bool hasLivesLeft)
        {
            if (!hasLivesLeft)
            {
                // A new GameOver instance is made on each call that reports no lives left.
                Instantiate(GameOver);
            }
        }

        #region Events

        public void OnLocalPlayerEvent(SimpleJSON.JSONClass node)
        {
            // The "." key carries the event id, and "#" carries the item id.
            int id = node["."].AsInt;
            switch (id)
            {
                case UserPlayerEvent.EVENT_USE_ITEM:
                    int itemid = node["#"].AsInt;
                    switch (itemid)
                    {
                        case Item.TypeDetonateCoins.ID:
                            StartCoroutine(ShowAllCoins());
                            break;
                    }
                    break;
            }
        }

        public void OnRemotePlayerEvent(SimpleJSON.JSONClass node)
        {
            int id = node["."].AsInt;
            switch (id)
            {
                case UserPlayerEvent.EVENT_USE_ITEM:
                    int itemid = node["#"].AsInt;
                    switch (itemid)
                    {
                        case Item.TypeDetonateBombs.ID:
                            StartCoroutine(ShowAllBombs());
                            break;
                    }
                    break;
            }
        }

        /// <summary>
        /// Spawns one coin every 0.125 s for 5 s of fixed time, about 40 targets in all. Each uses
        /// id 0, score 3 and drop speed 1, which TargetController turns into MIN_DRAG, the fastest
        /// fall.
        /// </summary>
        IEnumerator ShowAllCoins()
        {
            int id = 0;
            float startTime = Time.fixedTime;
            mItemState = Item.TypeDetonateCoins.ID;

            while (Time.fixedTime - startTime < 5.0f)
            {
                GameObject target = Instantiate(Target);
                Vector3 pos = target.transform.position;
                // The rotation starts from this object's transform, and only its z angle is then
                // replaced at random.
                Quaternion rotation = transform.rotation;
                Vector3 eularAngles = rotation.eulerAngles;
                TargetController tc = target.GetComponent<TargetController>();
                string[] textures = new string[] { 
                    "Coins/coin_ani01.png", "Coins/coin_ani02.png", "Coins/coin_ani03.png", 
                    "Coins/coin_ani04.png", "Coins/coin_ani05.png", "Coins/coin_ani06.png" };

                // The x position is a random fraction of the span between the boundaries. With the
                // defaults it falls between -2.25 and 2.25.
                pos.x = LeftBoundary + (RightBoundary - LeftBoundary) * Random.value;
                eularAngles.z = Random.value * 360.0f;
                rotation.eulerAngles = eularAngles;
                target.transform.position = pos;
                target.transform.rotation = rotation;
                tc.SetParameter(textures, mCoinsRatios, id, 1, 3);
                
                yield return new WaitForSeconds(0.125f);
            }
            // Clearing the state lets server targets spawn again.
            mItemState = -1;
        }

        /// <summary>
        /// Works the same way as ShowAllCoins, but uses the single bomb frame and a score of -2.
        /// </summary>
        IEnumerator ShowAllBombs()
        {
            int id = 0;
            float startTime = Time.fixedTime;
            mItemState = Item.TypeDetonateBombs.ID;

            while (Time.fixedTime - startTime < 5.0f)
            {
                GameObject target = Instantiate(Target);
                Vector3 pos = target.transform.position;
                Quaternion rotation = transform.rotation;
                Vector3 eularAngles = rotation.eulerAngles;
                TargetController tc = target.GetComponent<TargetController>();
                string[] textures = new string[] { "Bomb.png" };
                float[] ratios = new float[] { 82f / 129 };

                pos.x = LeftBoundary + (RightBoundary - LeftBoundary) * Random.value;
                eularAngles.z = Random.value * 360.0f;
                rotation.eulerAngles = eularAngles;
                target.transform.position = pos;
                target.transform.rotation = rotation;
                tc.SetParameter(textures, ratios, id, 1, -2);

                yield return new WaitForSeconds(0.125f);
            }
            mItemState = -1;
        }
        public void OnGameMasterEvent(SimpleJSON.JSONClass node)
        {
            int eventId = node["."].AsInt;
            switch (eventId)
            {
                // The target is dropped when the local game is paused or an item burst is running,
                // so it is never stored in mTargetMap.
                case GameMasterEvent.EVENT_TARGET_SHOW:
                    if (!LocalGameLifeInstance.isPaused && mItemState < 0)
                    {

                        string[] textures;
                        Debug.Log("Target show: " + JSONShortKeys.GetId(node));
                        GameObject target = Instantiate(Target);
                        Vector3 pos = target.transform.position;
                        Quaternion rotation = transform.rotation;
                        Vector3 eularAngles = rotation.eulerAngles;
                        TargetController tc = target.GetComponent<TargetController>();
                        float[] ratios;

                        // The image name "coin" gets the six-frame coin animation. Any other name
                        // gets the bomb.
                        if ("coin".Equals((string)node["+"]))
                        {
                            textures = new string[] { 
                                        "Coins/coin_ani01.png", "Coins/coin_ani02.png", "Coins/coin_ani03.png", 
                                        "Coins/coin_ani04.png", "Coins/coin_ani05.png", "Coins/coin_ani06.png" };
                            ratios = mCoinsRatios;

                        }
                        else
                        {
                            textures = new string[] { "Bomb.png" };
                            ratios = new float[] { 82f / 129 };
                        }

                        // The server sends "/" as a 0–1 fraction. For example, 0.5 gives x = -2.25
                        // + 4.5 × 0.5 = 0.
                        pos.x = LeftBoundary + (RightBoundary - LeftBoundary) * node["/"].AsFloat;
                        eularAngles.z = Random.value * 360.0f;
                        rotation.eulerAngles = eularAngles;
                        target.transform.position = pos;
                        target.transform.rotation = rotation;
                        // The "<" value is the drop speed TargetController maps onto drag, and ">"
                        // is the score added on a frog hit.
                        tc.SetParameter(textures, ratios, node["#"].AsInt, node["<"].AsFloat, node[">"].AsInt);

                        mTargetMap[node["#"].AsInt] = tc;
                    }

                    break;
            }
        }
        #endregion
    }
}
