/*
 * Decides which side picked each poker card first. Select and echo events from both sides arrive
 * in OnPlayerEvent and are recorded per card id in mSyncMap. Each side's time stays NaN until that
 * side reports. When both times are known, or when the wait after the server's time runs out,
 * SendSelectCardEvent compares them and broadcasts a score response. Until then, an echo carrying
 * the known time goes out. isTrigger lets each card resolve once, and Reset empties the map.
 */
namespace Quariro.BambooBattle.Poker {
    
    using System.Collections;
    using System.Collections.Generic;
    
    using UnityEngine;
    using UnityEngine.Networking;

    using Quariro.BambooBattle.Network;

    using SimpleJSON;

    /// <summary>
    /// Per-card record. NaN means no report yet, PositiveInfinity means only an echo arrived, and
    /// isTrigger marks a card that has already been resolved.
    /// </summary>
    class CardState {
        float mServerTime = float.NaN, mClientTime = float.NaN;
        bool mTrigger = false;

        public float serverTime {
            get {
                return mServerTime;
            }
            set {
                mServerTime = value;
            }
        }

        public float clientTime {
            get {
                return mClientTime;
            }
            set {
                mClientTime = value;
            }
        }

        public bool isTrigger {
            get {
                return mTrigger;
            }
            set {
                mTrigger = value;
            }
        }

    }

    public class PokerGameServer : GameServer {

        EventBroadcaster mBroadcaster;

        GameNetworkManager mNetworkManager;

        Dictionary<int, CardState> mSyncMap = new Dictionary<int, CardState>();

        /// <summary>
        /// Seconds to wait for the client's time once the server's time is known.
        /// </summary>
        public float WaitPlayerTimeoutTime = 3f;
    
        void Start()
        {
            mNetworkManager = Utils.GetNetworkManager ();
        }

        public override void SetEventBroadcaster(EventBroadcaster eb)
        {
            mBroadcaster = eb;
        }

        void SendSelectCardEvent(int id) {

            // The id must already be in mSyncMap; OnPlayerSelectCard adds it before any path
            // reaches here.
            CardState state = mSyncMap [id];

            GameMasterEvent me = new GameMasterEvent (GameMasterEvent.EVENT_SELECT_SCORE_RESPONE);
            me["#"].AsInt = id;

            Debug.Log ("Server time: " + state.serverTime + ", client time: " + state.clientTime);

            // Missing times count as infinity, so a side that never reported loses unless both are
            // missing.
            if (float.IsNaN (state.serverTime)) {
                state.serverTime = float.PositiveInfinity;
            }

            if (float.IsNaN (state.clientTime)) {
                state.clientTime = float.PositiveInfinity;
            }

            // The earlier time gets 3; the other side gets 1, or 0 if it never picked. Example:
            // server 0.5 and client 2 give "(" 3 and ")" 1. Server 1 with the client missing gives
            // 3 and 0. Equal times, including both missing, give 3 each.
            if (state.serverTime < state.clientTime) {
                me ["("].AsInt = 3;

                me [")"].AsInt = (state.clientTime == float.PositiveInfinity) ? 0 : 1;

                Debug.Log ("Server win");
                // Server win
            } else if (state.clientTime < state.serverTime) {
                me ["("].AsInt = (state.serverTime == float.PositiveInfinity) ? 0 : 1;
                me [")"].AsInt = 3;
                Debug.Log ("Client win");
                // Client win
            } else {
                me ["("].AsInt = 3;
                me [")"].AsInt = 3;
            }

            // Set before the broadcast, so a later timeout or event for this id does not resolve
            // the card again.
            state.isTrigger = true;

            mBroadcaster.BroadcastEvent (me, NetworkEvent.QosType.AllCost);
        }

        void SendEchoEvent(int id, float time) {

            GameMasterEvent me = new GameMasterEvent (GameMasterEvent.EVENT_ECHO);
            me ["#"].AsInt = id;
            me ["time"].AsFloat = time;
            me ["fromPoker"].AsBool = true;

            mBroadcaster.BroadcastEvent (me, NetworkEvent.QosType.AllCost);

        }

        /// <summary>
        /// After the wait, the card is resolved with whatever times exist, unless something
        /// resolved it meanwhile. Each call starts its own timer, and isTrigger lets only the first
        /// one send.
        /// </summary>
        IEnumerator WaitPlayerTimeout(int id) {
            CardState state = mSyncMap [id];

            yield return new WaitForSeconds (WaitPlayerTimeoutTime);
            if (!state.isTrigger) {
                Debug.LogWarning ("Wait player timeout: " + id);
                SendSelectCardEvent (id);
            }
        }

        void CheckPlayerSelectCardReady(int id, bool isEcho) {
            CardState state = mSyncMap [id];

            if (!state.isTrigger) {
            bool result = false;

            // Only a known server time can lead to resolution; an echo's infinity counts as known.
            // With both times known it resolves now. With the client time still NaN it starts the
            // timeout, and with the server time NaN nothing is started.
            if (!float.IsNaN (state.serverTime)) {
                if (!float.IsNaN (state.clientTime)) {
                    result = true;
                } else {
                    StartCoroutine (WaitPlayerTimeout (id));
                }
            }
            if(result) {
                SendSelectCardEvent (id);
            } else {
                if(!isEcho) {
                        // An unresolved event that is not an echo is echoed with the known time:
                        // the server's if set, otherwise the client's. Echoes are not echoed
                        // again.
                        SendEchoEvent(id, float.IsNaN( state.serverTime) ? state.clientTime : state.serverTime);
                }
            }
            } else {
                Debug.LogWarning ("Current card id: " + id + ", is triggered");
            }
        }

        void OnPlayerSelectCard(JSONClass me, bool isServer) {

            int id = me ["#"].AsInt;

            CardState state;

            // An event counts as an echo when its "." field equals GameMasterEvent.EVENT_ECHO.
            bool isEcho = me["."].AsInt == GameMasterEvent.EVENT_ECHO;

            if (!mSyncMap.ContainsKey (id)) {
                state = new CardState ();
                mSyncMap [id] = state;
            } else {
                state = mSyncMap [id];
            }

            if (isServer) {
                if (isEcho) {
                    // An echo fills a side only if it is still NaN, and never overwrites a
                    // reported time. A select event always writes its time.
                    if (float.IsNaN (state.serverTime)) {
                        state.serverTime = float.PositiveInfinity;
                    }
                    Debug.Log ("Receive server echo event");
                } else {

                    Debug.Log ("Receive server select event: " + me.ToString ());
                    state.serverTime = me ["time"].AsFloat;
                }
            } else {
                if (isEcho) {
                    if (float.IsNaN (state.clientTime)) {
                        state.clientTime = float.PositiveInfinity;
                    }
                    Debug.Log ("Receive client echo event");
                } else {
                    Debug.Log ("Receive client select event: " + me.ToString ());
                    state.clientTime = me ["time"].AsFloat;
                }
            }

            // Local and offline modes resolve at once; any missing side becomes infinity. A card
            // already resolved goes to the check below, which only logs it.
            if ((Config.isLocalGameMode || Config.isOfflineBattle) && !state.isTrigger) {
                SendSelectCardEvent (id);
            } else {
                CheckPlayerSelectCardReady (id, isEcho);
            }
        }

        public override void OnPlayerEvent (JSONClass me, bool isServer) {

            switch (me["."].AsInt) {
            case UserPlayerEvent.EVENT_USER_SELECT:

                // Select events without a "#" card id are logged and dropped.
                if (me ["#"] != null) {
                    OnPlayerSelectCard (me, isServer);
                } else {
                    Debug.Log ("No card id: " + me);
                }
                break;
            case UserPlayerEvent.EVENT_ECHO:

                // Only echoes with fromPoker set, as SendEchoEvent sends them, are handled.
                if (me ["fromPoker"].AsBool) {
                    OnPlayerSelectCard (me, isServer);
                } else {
                    Debug.Log ("No card id: " + me);
                }
                break;
            }
        }

        public override string gameName {
            get {
                return "Poker";
            }
        }

        public override void Stop() {
        }

        public override void Reset () {

            // Dropping all records lets every card id be resolved again.
            mSyncMap.Clear ();
        }
    }
}
