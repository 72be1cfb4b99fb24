/*
 * Networked player component that carries game events between peers, orders the game scenes and
 * tracks the turn count. SendEvent first broadcasts a local event to the "Root" object and the
 * network manager. It then sends the serialized JSON as a command from a client or as an RPC from
 * the server. The other peers' copies pass it through OnPlayerEvent to registered callbacks or a
 * UI broadcast. SendEventToMaster routes events to the GameMaster, which the server-side instance
 * finds or deploys. Start runs once per scene: it fills the host's scene queue, advances turnIndex
 * and announces readiness. The static constructor registers the handlers that decode incoming
 * messages.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Networking;
using Quariro.BambooBattle.UI;
using Quariro.BambooBattle.Robot;
using Quariro.BambooBattle.Cloud;
using Quariro.Unity;
using SimpleJSON;
using UnityEngine.SceneManagement;

namespace Quariro.BambooBattle.Network
{
    public class UserPlayer : NetworkBehaviour, IPlayer {

        /// <summary>
        /// Score label that Start looks up by the name "PlayerScore", for the local player only.
        /// AddScore writes to it, so it must be set before any score is added.
        /// </summary>
        Text playerScore;

        GameStates mGameStates;
        /// <summary>
        /// Name of the scene Start last ran in. Start compares it with the active scene so that its
        /// work happens once per scene, and the scene-ready event sends it under "@".
        /// </summary>
        string mLastGameScene;
        /// <summary>
        /// One Scene per entry of GameNames, built in Awake except on an offline battle not hosted
        /// here. Start copies these into the queue.
        /// </summary>
        Scene[] mGameScenes;
        /// <summary>
        /// Scenes still to be played, taken from the front by LoadNextScene. Awake fills it from
        /// the offline match info, or Start fills it from mGameScenes.
        /// </summary>
        List<Scene> mSceneQueue = new List<Scene>();

        /// <summary>
        /// Fixed list of game scene names. IsValidGameName checks against it, and Awake builds one
        /// Scene per entry.
        /// </summary>
        static string[] GameNames = {
            "Tower", "Push", "Poker", "Cave", "Detonate"
        };

        RobotPlayer mRobotPlayer;
        GameNetworkManager mNetworkManager;
        /// <summary>
        /// Remote-event handlers keyed by event id. When an id has an entry, BroadcastRemoteEvent
        /// calls these handlers instead of broadcasting to the UI. Start clears the dictionary on
        /// each new scene.
        /// </summary>
        Dictionary<int, List<System.Action<JSONClass>>> mRemoteEventCallbacks
            = new Dictionary<int, List<System.Action<JSONClass>>>();
        string mTestGameScene;
        /// <summary>
        /// JSON gathered on the server before the scene-ready event. SendSceneReadyEvent attaches
        /// it under "data" once and then clears it.
        /// </summary>
        JSONNode mSceneReadyData;
        /// <summary>
        /// Set only on the server by CheckAndDeployMaster. Clients leave it null, so their
        /// master-bound events go out as commands instead.
        /// </summary>
        GameMaster mGameMaster;

        /// <summary>
        /// Prefab that the host's local player instantiates when it has no GameMaster yet.
        /// </summary>
        public GameObject GameMaster;

        /// <summary>
        /// Reads and writes the turn counter kept on mGameUser rather than in a field of this
        /// component.
        /// </summary>
        public int turnIndex
        {
            get
            {
                return mGameUser.turnIndex;
            }
            set
            {
                mGameUser.turnIndex = value;
            }
        }

        public string lastGameScene
        {
            get
            {
                return mLastGameScene;
            }
        }

        //---------------------------------------
        // GameUser
        //---------------------------------------
        string mUserId;
        GameUser mGameUser;

        #region Unity Methods

        /// <summary>
        /// Builds the scene lists, keeps this object across scene loads and resets the game data.
        /// On an offline battle not hosted here, the queue comes from the "games" entry of the
        /// offline match info, in the order given. Otherwise only mGameScenes is built, and Start
        /// fills the queue later.
        /// </summary>
        private void Awake()
        {

            // Add game scene to queue
            if ( Config.isOfflineBattle && !Utils.isOfflineHostBattle)
            {
                IEnumerable<object> gameNames = Config.offlineMatchInfo.Get<IEnumerable<object>>("games");

                foreach (object name in gameNames)
                {
                    mSceneQueue.Add(new Scene(name.ToString()));
                }

            }
            else
            {

                mGameScenes = new Scene[GameNames.Length];

                for (var i = 0; i < GameNames.Length; i++)
                {
                    mGameScenes[i] = new Scene(GameNames[i]);
                }
            }

            // Surviving Utils.ChangeScene is what lets the queue, the callbacks and mLastGameScene
            // carry over from one scene to the next.
            DontDestroyOnLoad(gameObject);
            mGameUser = Utils.GetGameUser();
            // Runs once per object. After this, Start resets the data again only in local game
            // mode.
            mGameUser.ResetGameData();

            // Force set config
            if (mTestGameScene != null)
            {
                Debug.LogWarning("Force test game scene: " + mTestGameScene);
                mGameScenes = new Scene[] { new Scene(mTestGameScene),
                    new Scene(mTestGameScene),
                    new Scene(mTestGameScene) };
            }

            mRobotPlayer = Utils.GetRobotPlayer();
            mNetworkManager = Utils.GetNetworkManager();
        }

        #endregion

        //---------------------------------------
        // Game Code
        //---------------------------------------
        public static bool IsValidGameName(string name)
        {
            bool result = false;

            foreach (string gameName in GameNames)
            {
                // string.Compare with two arguments is case-sensitive, so "tower" is rejected. A
                // null name sorts before every entry and yields false.
                if (string.Compare(name, gameName) == 0)
                {
                    result = true;
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Only the server changes scenes; clients get false and nothing happens. When the queue is
        /// empty or turnIndex has reached the last turn, Config.maxTurns - 1, the server goes to
        /// "Home" instead.
        /// </summary>
        public bool LoadNextScene()
        {
            bool result;

            if (isServer)
            {
                // Example with Config.maxTurns 3: turnIndex 0 or 1 takes the next queued scene,
                // while turnIndex 2 goes to "Home" even if scenes remain.
                if(mSceneQueue.Count > 0 && this.turnIndex < Config.maxTurns - 1)
                {
                    // Taking from the front makes the queue order the play order: the offline list
                    // as given, or the priority sort from Start.
                    Scene nextScene = mSceneQueue[0];
                    mSceneQueue.RemoveAt(0);
                Utils.ChangeScene(nextScene.name, false);
                }
                else
                {
                    Utils.ChangeScene("Home", false);
                }

                result = true;
            }
            else
            {
                result = false;
                Debug.LogWarning("Only server can change scene");
            }

            return result;
        }

        /// <summary>
        /// A call made during the "PrepareServerSceneReadyData" broadcast in SendSceneReadyEvent
        /// lands in that event, because the field is read and cleared right after. A value set at
        /// another time waits for the next scene-ready event.
        /// </summary>
        public void SetServerSceneReadyData(JSONNode data)
        {
            mSceneReadyData = data;
        }

        //---------------------------------------
        // Event
        //---------------------------------------
        IEnumerator SendEventToMasterServer(JSONClass me)
        {
            // Waits one frame, then notifies the GameMaster with true as the second argument. The
            // client path in CmdClientPlayerNotifyGameMaster passes false instead.
            yield return 0;
            mGameMaster.Notify(me, true);
        }

        /// <summary>
        /// Works only on the local player; other copies just log an error. On the server it goes
        /// through a one-frame coroutine. On a client it becomes a channel-2 command that runs on
        /// the server's copy of this player.
        /// </summary>
        public void SendEventToMaster(JSONClass me)
        {
            if (isLocalPlayer)
            {

                // Server's UserPlayer perform as GameMaster
                if (isServer)
                {
                    StartCoroutine(SendEventToMasterServer(me));
                }
                else
                {
                    CallCmdClientPlayerNotifyGameMaster(Utils.SerializeToBinary(me));
                }
            }
            else
            {
                Debug.LogError("Only local olayer can send event ot GameMaster");
            }
        }

        //---------------------------------------
        // Private Method
        //---------------------------------------
        IEnumerator SendSceneReadyEvent()
        {
            // Skip event for game match
            if ("Match".Equals(SceneManager.GetActiveScene().name))
            {
                yield break;
            }

            // Tells the GameMaster that this player has loaded the scene. The event carries the
            // scene name and, on the server, any data gathered from Root.
            UserPlayerEvent me = new UserPlayerEvent(UserPlayerEvent.EVENT_LOCAL_USER_PLAYER_READY);

            var root = GameObject.Find("Root");

            // The forced collection and the one-frame wait both come before anything is sent, so
            // the event goes out no earlier than the next frame.
            System.GC.Collect();

            // Start sets mLastGameScene before starting this coroutine, so "@" names the current
            // scene.
            yield return 0;
            // For replay
            me["@"] = mLastGameScene;

            // Gather server status if needed
            if (root != null && isServer)
            {
                // BroadcastMessage calls receivers synchronously, so anything they pass to
                // SetServerSceneReadyData is already in mSceneReadyData for the check below.
                root.BroadcastMessage("PrepareServerSceneReadyData", 
                    null, SendMessageOptions.DontRequireReceiver);
            }
            if (mSceneReadyData != null)
            {
                me["data"] = mSceneReadyData;
                // Cleared so the same data is not attached to a later scene's event.
                mSceneReadyData = null;
            }

            Debug.Log("Send scene ready event: " + me.ToString() );

            this.SendEventToMaster(me);

            yield break;
        }

        /// <summary>
        /// Finds or creates the GameMaster once, on the server only. The host's local player
        /// instantiates the prefab. Server copies of remote players look it up by the "Master" tag
        /// and use the result unchecked, so the host's master must already exist.
        /// </summary>
        private void CheckAndDeployMaster()
        {
            if (mGameMaster == null)
            {
                if(isServer)
                {
                    GameObject gameMasterObject;
                    if (isLocalPlayer)
                    {
                        gameMasterObject = Instantiate(this.GameMaster);
                        Debug.Log("Deploy GameMaster: " + gameMasterObject);
                    }
                    else
                    {   
                        gameMasterObject = GameObject.FindGameObjectWithTag("Master");
                    }

                    mGameMaster = gameMasterObject.GetComponent<GameMaster>();

                    Debug.Log("Find GameMaster: " + gameMasterObject);
                }
            }
        }

        /// <summary>
        /// Per-scene setup. It is skipped when mLastGameScene already equals the active scene, so a
        /// repeat call in the same scene does nothing.
        /// </summary>
        public void Start()
        {
            // Last game not equals to current game
            if (mLastGameScene != QuariroUtils.activeSceneName)
            {
                Debug.Log("Start user, isLocal: " + isLocalPlayer +", " + SceneManager.GetActiveScene ().name);
                // Handlers registered for the previous scene are dropped here, so each scene must
                // register its own.
                mRemoteEventCallbacks.Clear();

                CheckAndDeployMaster();

                // Server's UserPLayer hold logic of scene dispatching
                if (isLocalPlayer && isServer && turnIndex < 0
                    && mSceneQueue.Count <= 0)
                {
                    // Add all scene
                    foreach (var gameScene in mGameScenes)
                    {
                        // Not add current scene into queue
                        if (!gameScene.name.Equals(SceneManager.GetActiveScene().name))
                        {
                            // Reached only on the host's local player, while turnIndex is below
                            // zero and the queue is empty. A queue filled in Awake or earlier is
                            // left alone, and the current scene is never queued.
                            mSceneQueue.Add(gameScene);
                        }
                    }

                    // Ascending order, so the lowest priority value is played first. List.Sort is
                    // not stable, so scenes with equal priority may come out in any order.
                    mSceneQueue.Sort((Scene o1, Scene o2) => {

                        return o1.priority.CompareTo(o2.priority);

                    });
                }

                mGameStates = Utils.GetGameStates();

                // Local game started event
                if (mGameStates != null && isLocalPlayer)
                {
                    // Each scene with game states needs an active object named "PlayerScore" that
                    // carries a Text, or this lookup fails.
                    playerScore = GameObject.Find("PlayerScore").GetComponent<Text>();


                    // Init if it's local game mode
                    if (Config.isLocalGameMode && !Config.isOfflineBattle)
                    {
                        // In local game mode outside an offline battle, every scene is turn 0 with
                        // fresh data. In all other modes, each new scene advances the turn by one.
                        mGameUser.ResetGameData();
                        turnIndex = 0;
                    }
                    else
                    {   
                        turnIndex++;
                    }

                    // Example with Config.maxTurns 3: turns 0 to 2 record the scene name, while a
                    // fourth scene would be turn 3 and record nothing.
                    if (turnIndex >= 0 && turnIndex < Config.maxTurns)
                    {
                        mGameUser.SetGameName(
                            QuariroUtils.activeSceneName, turnIndex);
                    }

                    if (Config.isOfflineBattle && !Utils.isOfflineHostBattle)
                    {
                        // On an offline battle not hosted here, the robot player's score text
                        // follows the new turn.
                        Utils.GetRobotPlayer().UpdateScoreText(this.turnIndex);
                    }
                }

                // Set before the ready coroutine starts, because the coroutine sends this value
                // under "@".
                mLastGameScene = QuariroUtils.activeSceneName;

                // The local player sends the ready event to the GameMaster after a frame. It also
                // broadcasts a local event with the same id and sends it to the peers at once.
                if (isLocalPlayer)
                {
                    // Scene ready event
                    this.StartCoroutine(SendSceneReadyEvent());

                    // Local event
                    SendEvent(new UserPlayerEvent(UserPlayerEvent.EVENT_LOCAL_USER_PLAYER_READY));
                }
                else
                {
                    // Copies of other players only report through Utils.BroadcastMatchDone.
                    Utils.BroadcastMatchDone();
                }
            }
        }

        /// <summary>
        /// Score for the given turn, read from mGameUser.
        /// </summary>
        public int GetScore(int turn)
        {
            return mGameUser.GetScore(turn);
        }

        /// <summary>
        /// Adds to the current turn's score and shows the new total. It then tells the scene root
        /// with a ScoreUpdateDesc marked true that carries the added amount. The local player also
        /// sends the turn's total to the peers. Example: total 10, AddScore(5) shows 15, the desc
        /// carries 5 and the event's "score" is 15.
        /// </summary>
        public void AddScore(int localScore)
        {
            mGameUser.AddScore(localScore, this.turnIndex);
            
            playerScore.text = mGameUser.GetScore(this.turnIndex).ToString();

            // Broadcast to self
            playerScore
                .transform.root.BroadcastMessage("OnScoreUpdate",
                new ScoreUpdateDesc(true, localScore)
                );

            // Broadcast to others
            if (isLocalPlayer)
            {
                JSONClass me = new JSONClass();
                me["."].AsInt = UserPlayerEvent.EVENT_UPDATE_SCORE;
                me["turnIndex"].AsInt = this.turnIndex;
                me["score"].AsInt = mGameUser.GetScore(this.turnIndex);

                SendEvent(me);
            }
        }

        private void BroadcastLocalEvent(JSONClass node)
        {
            // Only events accepted by Utils.IsBroadcastEvent reach "OnLocalPlayerEvent" on Root
            // and on the network manager's object. Receivers are optional, so a missing handler is
            // not an error.
            if (Utils.IsBroadcastEvent(node))
            {
                // Broadcast to UI component
                var root = GameObject.Find("Root");
                if (root != null)
                {
                    root.BroadcastMessage("OnLocalPlayerEvent",
                        node, SendMessageOptions.DontRequireReceiver);
                }

                if (mNetworkManager != null)
                {
                    mNetworkManager.gameObject.
                        BroadcastMessage("OnLocalPlayerEvent",
                            node, SendMessageOptions.DontRequireReceiver);
                }
            }
        }

        public void BroadcastRemoteEvent(JSONClass node)
        {
            int eventId = node["."].AsInt;

            // Registered handlers take the event instead of the UI. Example: with a handler for
            // EVENT_UPDATE_SCORE, a score event reaches only that handler, not Root or the network
            // manager.
            if (mRemoteEventCallbacks.ContainsKey(eventId))
            {
                // Look up event callback 
                List<System.Action<JSONClass>> callbackStack = mRemoteEventCallbacks[eventId];
                // If a handler registers another handler for the same id during this loop, it
                // changes the list being enumerated, and List's enumerator throws.
                foreach (var callback in callbackStack)
                {
                    callback(node);
                }
            }
            else if (Utils.IsBroadcastEvent(node))
            {
                // Sent to UI component to handle
                GameObject root = GameObject.Find("Root");
                if (root != null)
                {
                    root.BroadcastMessage("OnRemotePlayerEvent",
                        node, SendMessageOptions.DontRequireReceiver);
                }

                // This will send to Battle class for score update
                mNetworkManager.gameObject.
                    BroadcastMessage("OnRemotePlayerEvent",
                        node, SendMessageOptions.DontRequireReceiver);
            }
        }

        private void OnPlayerEvent(byte[] jsonBinary)
        {
            // Shared receiver for all four event commands and RPCs. The local player's own copy
            // ignores it, because SendEvent already broadcast the event locally before sending it.
            if (!isLocalPlayer)
            {
                JSONClass me = Utils.DeserializeToJSONClass(jsonBinary);
                int eventId = me["."].AsInt;

                // Avoid logging too many position events
                if (eventId != UserPlayerEvent.EVENT_UPDATE_POSITION)
                {
                    Debug.Log("Receive event: " + me.ToString());
                }

                BroadcastRemoteEvent(me);
            }
        }

        private void EventFilter(JSONClass me)
        {
            int eventId = me["."].AsInt;

            if (eventId == UserPlayerEvent.EVENT_USER_SELECT)
            {
                if (me["#"] != null)
                {
                    SendEventToMaster(me);
                }
            }
        }

        //---------------------------------------
        // Public Method
        //---------------------------------------
        public void SendEvent(JSONClass mevent, NetworkEvent.QosType type = NetworkEvent.QosType.Reliable)
        {
            // Non-local copies do nothing. The local broadcast comes first, then the network send.
            // A QosType other than Reliable or Unreliable is broadcast locally but never sent.
            if (isLocalPlayer)
            {
                BroadcastLocalEvent(mevent);

                switch (type)
                {
                    case NetworkEvent.QosType.Reliable:
                        SendReliableEventImpl(Utils.SerializeToBinary(mevent));
                        break;
                    case NetworkEvent.QosType.Unreliable:
                        SendUnreliableEventImpl(Utils.SerializeToBinary(mevent));
                        break;
                }
            }
        }

        private void SendReliableEventImpl(byte[] jsonBinary)
        {
            // Reliable events use channel 0. From the server the event goes out as an RPC, and
            // from a client as a command to the server's copy of this player.
            if (isServer)
            {
                CallRpcOnReliableServerEvent(jsonBinary);
            }
            else
            {
                CallCmdOnReliableClientEvent(jsonBinary);
            }
        }

        private void SendUnreliableEventImpl(byte[] jsonBinary)
        {
            // Same routing as the reliable path, on channel 1.
            if (isServer)
            {
                CallRpcOnUnreliableServerEvent(jsonBinary);
            }
            else
            {
                CallCmdOnUnreliableClientEvent(jsonBinary);
            }
        }

        /// <summary>
        /// Runs on the server's copy of the sending player, which is never the local one there, so
        /// OnPlayerEvent passes the event on.
        /// </summary>
        [Command(channel = 0)]
        public void CmdOnReliableClientEvent(byte[] jsonBinary)
        {
            OnPlayerEvent(jsonBinary);
        }

        [ClientRpc(channel = 0)]
        public void RpcOnReliableServerEvent(byte[] jsonBinary)
        {
            OnPlayerEvent(jsonBinary);
        }

        [Command(channel = 1)]
        public void CmdOnUnreliableClientEvent(byte[] jsonBinary)
        {
            OnPlayerEvent(jsonBinary);
        }

        [ClientRpc(channel = 1)]
        public void RpcOnUnreliableServerEvent(byte[] jsonBinary)
        {
            OnPlayerEvent(jsonBinary);
        }

        /// <summary>
        /// Runs on the server with a client's event, passing false where the server's own path
        /// passes true.
        /// </summary>
        [Command(channel = 2)]
        public void CmdClientPlayerNotifyGameMaster(byte[] jsonBinary)
        {
            mGameMaster.Notify(Utils.DeserializeToJSONClass (jsonBinary), false);
        }

        /// <summary>
        /// Handled the same way as RpcOnAllCostGameMasterEvent; the two differ only in channel, 0
        /// here and 2 there.
        /// </summary>
        [ClientRpc(channel = 0)]
        public void RpcOnGameMasterEvent(byte[] jsonBinary)
        {
            // Playe who call cmd will also receive the event
            if (!isLocalPlayer)
            {
                Quariro.BambooBattle.Network.GameMaster.BroadcastServerEvent(Utils.DeserializeToJSONClass(jsonBinary), mRobotPlayer);
            }
        }

        [ClientRpc(channel = 2)]
        public void RpcOnAllCostGameMasterEvent(byte[] jsonBinary)
        {
            // Playe who call cmd will also receive the event
            if (!isLocalPlayer)
            {
                Quariro.BambooBattle.Network.GameMaster.BroadcastServerEvent(Utils.DeserializeToJSONClass(jsonBinary), mRobotPlayer);
            }
        }

        /// <summary>
        /// Answers EVENT_USER_READY with EVENT_CLIENT_SCENE_DATA_READY one frame later, copying the
        /// same "@" scene name.
        /// </summary>
        IEnumerator SendClientSceneDataReady(JSONClass me)
        {
            UserPlayerEvent returnEvent = new UserPlayerEvent(UserPlayerEvent.EVENT_CLIENT_SCENE_DATA_READY);
            returnEvent["@"] = me["@"];
            yield return 0;

            Debug.Log("Send client data ready event");
            SendEventToMaster(returnEvent);

        }
        #region GameMasterCallback
        public void OnGameMasterEvent(JSONClass me)
        {
            // Only clients answer EVENT_USER_READY. A copy receiving EVENT_LOCAL_USER_PLAYER_READY
            // replies with EVENT_PONG, which SendEventToMaster sends only from the local player.
            if (me["."].AsInt == UserPlayerEvent.EVENT_USER_READY)
            {
                Debug.Log("Receive scene ready event"+ me["@"].Value);
                if (!isServer)
                {
                    this.StartCoroutine(SendClientSceneDataReady(me));
                }
            }

            if (me["."].AsInt == UserPlayerEvent.EVENT_LOCAL_USER_PLAYER_READY)
            {
                // Send Pong response
                SendEventToMaster(new UserPlayerEvent(UserPlayerEvent.EVENT_PONG));
            }
        }
        #endregion

        #region RemoteEventCallbacks
        /// <summary>
        /// Appends, so registering the same action twice calls it twice. Handlers last until
        /// CleanRemoteEventCallback or the next scene's Start.
        /// </summary>
        public void RegisterRemoteEventCallback(int id, System.Action<JSONClass> action)
        {
            if (!mRemoteEventCallbacks.ContainsKey(id))
            {
                mRemoteEventCallbacks[id] = new List<System.Action<JSONClass>>();
            }

            mRemoteEventCallbacks[id].Add(action);
        }

        public void CleanRemoteEventCallback(int id)
        {
            // Drops every handler for the id. An id with no handlers is simply ignored.
            mRemoteEventCallbacks.Remove(id);
        }
        #endregion

        #region Override
        void UNetVersion() {}
        /// <summary>
        /// No synchronized state: nothing is written, and false reports no change. OnDeserialize
        /// reads nothing to match.
        /// </summary>
        public override bool OnSerialize (NetworkWriter writer, bool forceAll)
        {
            return false;
        }        public override void OnDeserialize (NetworkReader reader, bool initialState)
        {
        }

        /// <summary>
        /// Entry point for an incoming command. It checks that the server is active, casts obj to
        /// UserPlayer and reads the byte array written by WriteBytesFull in the matching Call
        /// method.
        /// </summary>
        protected static void InvokeCmdCmdOnReliableClientEvent(NetworkBehaviour obj, NetworkReader reader)
        {
            if (!NetworkServer.active)
            {
                Debug.LogError("Command CmdOnReliableClientEvent called on client.");
                return;
            }
            ((UserPlayer)obj).CmdOnReliableClientEvent(reader.ReadBytesAndSize());
        }

        protected static void InvokeCmdCmdOnUnreliableClientEvent(NetworkBehaviour obj, NetworkReader reader)
        {
            if (!NetworkServer.active)
            {
                Debug.LogError("Command CmdOnUnreliableClientEvent called on client.");
                return;
            }
            ((UserPlayer)obj).CmdOnUnreliableClientEvent(reader.ReadBytesAndSize());
        }

        protected static void InvokeCmdCmdClientPlayerNotifyGameMaster(NetworkBehaviour obj, NetworkReader reader)
        {
            if (!NetworkServer.active)
            {
                Debug.LogError("Command CmdClientPlayerNotifyGameMaster called on client.");
                return;
            }
            ((UserPlayer)obj).CmdClientPlayerNotifyGameMaster(reader.ReadBytesAndSize());
        }



        /// <summary>
        /// Logs and stops when no client is active. When this object is also the server, it calls
        /// the command body directly. Otherwise it writes two fixed shorts, the command key, this
        /// object's netId and the bytes, then sends them on channel 0.
        /// </summary>
        public void CallCmdOnReliableClientEvent(byte[] jsonBinary)
        {
            if (!NetworkClient.active)
            {
                Debug.LogError("Command function CmdOnReliableClientEvent called on server.");
                return;
            }

            if (base.isServer)
            {
                this.CmdOnReliableClientEvent(jsonBinary);
                return;
            }

            NetworkWriter networkWriter = new NetworkWriter();
            networkWriter.Write((short)0);
            networkWriter.Write((short)5);
            networkWriter.WritePackedUInt32((uint)kCmdCmdOnReliableClientEvent);
            networkWriter.Write(base.GetComponent<NetworkIdentity>().netId);
            networkWriter.WriteBytesFull(jsonBinary);
            base.SendCommandInternal(networkWriter, 0, "CmdOnReliableClientEvent");
        }

        /// <summary>
        /// Same framing as CallCmdOnReliableClientEvent, with its own key and channel 1.
        /// </summary>
        public void CallCmdOnUnreliableClientEvent(byte[] jsonBinary)
        {
            if (!NetworkClient.active)
            {
                Debug.LogError("Command function CmdOnUnreliableClientEvent called on server.");
                return;
            }

            if (base.isServer)
            {
                this.CmdOnUnreliableClientEvent(jsonBinary);
                return;
            }

            NetworkWriter networkWriter = new NetworkWriter();
            networkWriter.Write((short)0);
            networkWriter.Write((short)5);
            networkWriter.WritePackedUInt32((uint)kCmdCmdOnUnreliableClientEvent);
            networkWriter.Write(base.GetComponent<NetworkIdentity>().netId);
            networkWriter.WriteBytesFull(jsonBinary);
            base.SendCommandInternal(networkWriter, 1, "CmdOnUnreliableClientEvent");
        }
        
        /// <summary>
        /// Same framing as the other command senders, with its own key and channel 2.
        /// </summary>
        public void CallCmdClientPlayerNotifyGameMaster(byte[] jsonBinary)
        {
            if (!NetworkClient.active)
            {
                Debug.LogError("Command function CmdClientPlayerNotifyGameMaster called on server.");
                return;
            }

            if (base.isServer)
            {
                this.CmdClientPlayerNotifyGameMaster(jsonBinary);
                return;
            }

            NetworkWriter networkWriter = new NetworkWriter();
            networkWriter.Write((short)0);
            networkWriter.Write((short)5);
            networkWriter.WritePackedUInt32((uint)kCmdCmdClientPlayerNotifyGameMaster);
            networkWriter.Write(base.GetComponent<NetworkIdentity>().netId);
            networkWriter.WriteBytesFull(jsonBinary);
            base.SendCommandInternal(networkWriter, 2, "CmdClientPlayerNotifyGameMaster");
        }

        /// <summary>
        /// Entry point for an incoming RPC. It runs only while a client is active, then casts and
        /// reads the byte array like the command entry points.
        /// </summary>
        static protected void InvokeRpcRpcOnReliableServerEvent(NetworkBehaviour obj, NetworkReader reader)
        {
            if (!NetworkClient.active)
            {
                Debug.LogError("RPC RpcOnReliableServerEvent called on server.");
                return;
            }
            ((UserPlayer)obj).RpcOnReliableServerEvent(reader.ReadBytesAndSize());
        }

        static protected void InvokeRpcRpcOnUnreliableServerEvent(NetworkBehaviour obj, NetworkReader reader)
        {
            if (!NetworkClient.active)
            {
                Debug.LogError("RPC RpcOnUnreliableServerEvent called on server.");
                return;
            }
            ((UserPlayer)obj).RpcOnUnreliableServerEvent(reader.ReadBytesAndSize());
        }
        
        static protected void InvokeRpcRpcOnGameMasterEvent(NetworkBehaviour obj, NetworkReader reader)
        {
            if (!NetworkClient.active)
            {
                Debug.LogError("RPC RpcOnGameMasterEvent called on server.");
                return;
            }
            ((UserPlayer)obj).RpcOnGameMasterEvent(reader.ReadBytesAndSize());
        }

        static protected void InvokeRpcRpcOnAllCostGameMasterEvent(NetworkBehaviour obj, NetworkReader reader)
        {
            if (!NetworkClient.active)
            {
                Debug.LogError("RPC RpcOnAllCostGameMasterEvent called on server.");
                return;
            }
            ((UserPlayer)obj).RpcOnAllCostGameMasterEvent(reader.ReadBytesAndSize());
        }

        /// <summary>
        /// Logs and stops when no server is active. Otherwise it writes the same framing as the
        /// command senders, with a different second short and the RPC key, and sends it on channel
        /// 0.
        /// </summary>
        public void CallRpcOnReliableServerEvent(byte[] jsonBinary)
        {
            if (!NetworkServer.active)
            {
                Debug.LogError("RPC Function RpcOnReliableServerEvent called on client.");
                return;
            }
            var networkWriter = new NetworkWriter();

            networkWriter.Write((short)0);
            networkWriter.Write((short)2);
            networkWriter.WritePackedUInt32((uint)kRpcRpcOnReliableServerEvent);
            networkWriter.Write(base.GetComponent<NetworkIdentity>().netId);
            networkWriter.WriteBytesFull(jsonBinary);
            this.SendRPCInternal(networkWriter, 0, "RpcOnReliableServerEvent");
        }

        /// <summary>
        /// Same framing as CallRpcOnReliableServerEvent, with its own key and channel 1.
        /// </summary>
        public void CallRpcOnUnreliableServerEvent(byte[] jsonBinary)
        {
            if (!NetworkServer.active)
            {
                Debug.LogError("RPC Function RpcOnUnreliableServerEvent called on client.");
                return;
            }

            NetworkWriter networkWriter = new NetworkWriter();
            networkWriter.Write((short)0);
            networkWriter.Write((short)2);
            networkWriter.WritePackedUInt32((uint)kRpcRpcOnUnreliableServerEvent);
            networkWriter.Write(base.GetComponent<NetworkIdentity>().netId);
            networkWriter.WriteBytesFull(jsonBinary);
            this.SendRPCInternal(networkWriter, 1, "RpcOnUnreliableServerEvent");
        }

        /// <summary>
        /// Same framing with its own key, on channel 0.
        /// </summary>
        public void CallRpcOnGameMasterEvent(byte[] jsonBinary)
        {
            if (!NetworkServer.active)
            {
                Debug.LogError("RPC Function RpcOnGameMasterEvent called on client.");
                return;
            }

            NetworkWriter networkWriter = new NetworkWriter();
            networkWriter.Write((short)0);
            networkWriter.Write((short)2);
            networkWriter.WritePackedUInt32((uint)kRpcRpcOnGameMasterEvent);
            networkWriter.Write(base.GetComponent<NetworkIdentity>().netId);
            networkWriter.WriteBytesFull(jsonBinary);
            this.SendRPCInternal(networkWriter, 0, "RpcOnGameMasterEvent");
        }

        /// <summary>
        /// Same framing with its own key, on channel 2.
        /// </summary>
        public void CallRpcOnAllCostGameMasterEvent(byte[] jsonBinary)
        {
            if (!NetworkServer.active)
            {
                Debug.LogError("RPC Function RpcOnAllCostGameMasterEvent called on client.");
                return;
            }

            NetworkWriter networkWriter = new NetworkWriter();
            networkWriter.Write((short)0);
            networkWriter.Write((short)2);
            networkWriter.WritePackedUInt32((uint)kRpcRpcOnAllCostGameMasterEvent);
            networkWriter.Write(base.GetComponent<NetworkIdentity>().netId);
            networkWriter.WriteBytesFull(jsonBinary);
            this.SendRPCInternal(networkWriter, 2, "RpcOnAllCostGameMasterEvent");
        }

        /// <summary>
        /// Each key is written into its outgoing message and registered in the static constructor.
        /// Sender and receiver must use the same value for a message to reach its Invoke method.
        /// </summary>
        static int kCmdCmdOnReliableClientEvent = -125228550;
        static int kRpcRpcOnReliableServerEvent = -1205069972;
        static int kCmdCmdOnUnreliableClientEvent = 783944065;
        static int kRpcRpcOnUnreliableServerEvent = 1298474099;
        static int kCmdCmdClientPlayerNotifyGameMaster = -1202189867;
        static int kRpcRpcOnGameMasterEvent = 1748165253;
        static int kRpcRpcOnAllCostGameMasterEvent = -859446855;
        /// <summary>
        /// Runs before UserPlayer is first used and maps each key to its Invoke method, so incoming
        /// commands and RPCs find their handler.
        /// </summary>
        static UserPlayer()
        {
            NetworkBehaviour.RegisterCommandDelegate(
                typeof(UserPlayer), kCmdCmdOnReliableClientEvent,
                new NetworkBehaviour.CmdDelegate(UserPlayer.InvokeCmdCmdOnReliableClientEvent));
            NetworkBehaviour.RegisterCommandDelegate(
                typeof(UserPlayer), kCmdCmdOnUnreliableClientEvent,
                new NetworkBehaviour.CmdDelegate(UserPlayer.InvokeCmdCmdOnUnreliableClientEvent));
            NetworkBehaviour.RegisterCommandDelegate(
                typeof(UserPlayer), kCmdCmdClientPlayerNotifyGameMaster,
                new NetworkBehaviour.CmdDelegate(UserPlayer.InvokeCmdCmdClientPlayerNotifyGameMaster));

            NetworkBehaviour.RegisterRpcDelegate(typeof(UserPlayer), kRpcRpcOnReliableServerEvent, new NetworkBehaviour.CmdDelegate(UserPlayer.InvokeRpcRpcOnReliableServerEvent));
            NetworkBehaviour.RegisterRpcDelegate(typeof(UserPlayer), kRpcRpcOnUnreliableServerEvent, new NetworkBehaviour.CmdDelegate(UserPlayer.InvokeRpcRpcOnUnreliableServerEvent));

            NetworkBehaviour.RegisterRpcDelegate(typeof(UserPlayer), kRpcRpcOnGameMasterEvent, new NetworkBehaviour.CmdDelegate(UserPlayer.InvokeRpcRpcOnGameMasterEvent));

            NetworkBehaviour.RegisterRpcDelegate(typeof(UserPlayer), kRpcRpcOnAllCostGameMasterEvent, new NetworkBehaviour.CmdDelegate(UserPlayer.InvokeRpcRpcOnAllCostGameMasterEvent));

            NetworkCRC.RegisterBehaviour("UserPlayer", 0);
        }
        #endregion // Nerwork code
    }
}
