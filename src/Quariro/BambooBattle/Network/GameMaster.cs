/*
 * Runs the server-side game rules. On Start it registers each GameServer component by game name
 * and sets itself as their broadcaster. Player notifications arrive through Notify. Scene-ready
 * reports from server and client are collected per scene in a SceneState. When both are in, or the
 * game is standalone, a ready event is broadcast after a two-second delay. A missing client is
 * waited for WaitRemoteTimeoutTime seconds before the scene goes ahead without it. A
 * scene-data-ready event switches the active GameServer to the one named after the scene, and
 * every notification is then also forwarded to that server.
 */
using UnityEngine;
using System;
using System.Collections;
using Quariro.BambooBattle.Robot;
using Quariro.BambooBattle.Cloud;
using System.Collections.Generic;
using SimpleJSON;

namespace Quariro.BambooBattle.Network
{
  /// <summary>
  /// Readiness of server and client for one scene, plus the data carried by the server's ready
  /// report.
  /// </summary>
  class SceneState
  {
    private bool mServerReady;
    private bool mClientReady;

    private JSONNode mServerData;

    public bool isServerReady { get { return mServerReady; } set { mServerReady = value; } }
    public bool isClientReady { get { return mClientReady; } set { mClientReady = value; } }
    public JSONNode serverData { get { return mServerData; } set { mServerData = value; } }
  }
  
  /// <summary>
  /// This is the game server, which contain a rule logic that 
  /// runs only on server side, and syncronize
  /// the game state in all clients.
  /// The game server uses GameMasterEvent for communiation.
  /// </summary>
  public class GameMaster : MonoBehaviour, EventBroadcaster
  {
    private UserPlayer mServerPlayer;

    private Dictionary<string, GameServer> mGameServers = new Dictionary<string, GameServer>();

    private Dictionary<string, SceneState> mSceneReadyMap = new Dictionary<string, SceneState>();

    private GameServer mActiveGameServer;

    private GameNetworkManager mNetworkManager;

    private RobotPlayer mRobotPlayer;

    /// <summary>
    /// The wait remote timeout time.
    /// </summary>
    public float WaitRemoteTimeoutTime = 5;
    /// <summary>
    /// The time of send next ping.
    /// </summary>
    public float PingIntervalTime = 30;

    void Awake()
    {
      // Kept across scene loads so the registered servers and pending scene states survive scene
      // changes.
      DontDestroyOnLoad(gameObject);
    }

    void Start()
    {
      Debug.Log("Start GameMaster");
      mRobotPlayer = Utils.GetRobotPlayer();
      mServerPlayer = Utils.GetLocalGamePlayer();
      mNetworkManager = Utils.GetNetworkManager();
      // Servers are keyed by gameName, and ActiveGameServer looks them up by scene name, so the
      // two names must match. If two components share a name, the later one replaces the earlier.
      GameServer[] servers = GetComponents<GameServer>();
      foreach(GameServer server in servers){
        server.SetEventBroadcaster(this);
        mGameServers[server.gameName] = server;
      }
    }

    public void Notify(JSONClass me, bool isServer){
      OnPlayerNotify(me, isServer);
    }

    private IEnumerator Ping(){
      GameMasterEvent me = new GameMasterEvent(GameMasterEvent.EVENT_PING);
      while(true){
        yield return new WaitForSeconds(PingIntervalTime);
        // The same event object is resent every PingIntervalTime seconds for as long as the
        // coroutine runs.
        mServerPlayer.CallRpcOnGameMasterEvent(Utils.SerializeToBinary(me));
      }
    }

    /// <summary>
    /// Reliable and AllCost go to different RPCs through the server player. Any other type throws
    /// before local delivery. After the RPC, the same node is also delivered in-process through
    /// BroadcastServerEvent.
    /// </summary>
    public void BroadcastEvent(JSONClass me, NetworkEvent.QosType type = NetworkEvent.QosType.AllCost){
      switch(type){
      case NetworkEvent.QosType.Reliable:
        mServerPlayer.CallRpcOnGameMasterEvent(Utils.SerializeToBinary(me));
        break;
      case NetworkEvent.QosType.AllCost:
        mServerPlayer.CallRpcOnAllCostGameMasterEvent(Utils.SerializeToBinary(me));
        break;
      default:
        throw new UnityException("Not support Qos type: " + type);
      }
      BroadcastServerEvent(me, mRobotPlayer);
    }

    /// <summary>
    /// The current server is stopped first, even when the name is unknown. A newly chosen server is
    /// Reset before it receives events.
    /// </summary>
    private void ActiveGameServer(string name){
      if(mActiveGameServer != null){
        mActiveGameServer.Stop();
      }
      if(mGameServers.ContainsKey(name)){
        mActiveGameServer = mGameServers[name];
        mActiveGameServer.Reset();
        Debug.Log("Active game server: " + name);
      }else{
        Debug.Log("GameServer is not exist: " + name);
      }
    }

    private IEnumerator WaitClientReadyTimeout(string sceneName, SceneState flags){
      yield return new WaitForSeconds(WaitRemoteTimeoutTime);
      // The flags object is the one held by the scene entry. If the client reported in the
      // meantime, the flag is set and nothing happens. Otherwise the scene entry is dropped, the
      // server is activated and client-scene-data-ready is sent as if the client had answered.
      if(!flags.isClientReady){
        GameMasterEvent node = new GameMasterEvent(GameMasterEvent.EVENT_CLIENT_SCENE_DATA_READY);
        node[JSONShortKeys.NAME_SCENE] = sceneName;
        Debug.LogWarning("Wait client timeout, send scene ready event immediately: " + sceneName);
        mSceneReadyMap.Remove(sceneName);
        ActiveGameServer(sceneName);
        BroadcastEvent(node);
      }
    }

    private IEnumerator BroadcastEventLaterImpl(JSONClass me, NetworkEvent.QosType type){
      // A fixed two-second delay before the event is actually broadcast.
      yield return new WaitForSeconds(2);
      BroadcastEvent(me, type);
    }

    private void BroadcastEventLater(JSONClass me, NetworkEvent.QosType type = NetworkEvent.QosType.AllCost){
      StartCoroutine(BroadcastEventLaterImpl(me, type));
    }

    private void CheckSceneReady(string sceneName, SceneState flags){
      // Standalone has no client. It sends client-scene-data-ready directly and activates the
      // server itself. A networked game sends scene-ready and waits for the client's
      // scene-data-ready notification. The entry is removed so that a later report for the same
      // scene starts a fresh SceneState.
      if(flags.isServerReady && (flags.isClientReady || mNetworkManager.isStandalone)){
        GameMasterEvent node;
        if(mNetworkManager.isStandalone){
          node = new GameMasterEvent(GameMasterEvent.EVENT_CLIENT_SCENE_DATA_READY);
          ActiveGameServer(sceneName);
        }else{
          node = new GameMasterEvent(GameMasterEvent.EVENT_SCENE_READY);
        }
        if(flags.serverData != null){
          node["serverData"] = flags.serverData;
        }
        node[JSONShortKeys.NAME_SCENE] = sceneName;

        Debug.Log("Broadcast scene ready event");
        mSceneReadyMap.Remove(sceneName);
        BroadcastEventLater(node, NetworkEvent.QosType.Reliable);
      }else if(flags.isServerReady){
        StartCoroutine(WaitClientReadyTimeout(sceneName, flags));
      }
    }

    private void NotifySceneReady(string sceneName, bool isServer, JSONNode data){
      SceneState flags;
      if(!mSceneReadyMap.ContainsKey(sceneName)){
        flags = new SceneState();
        mSceneReadyMap[sceneName] = flags;
      }else{
        flags = mSceneReadyMap[sceneName];
      }
      if(isServer){
        flags.isServerReady = true;
        // Only the server's report stores scene data. It is attached later as "serverData" in the
        // ready event.
        flags.serverData = data;

        Debug.Log("Receive server scene ready");
      }else{
        flags.isClientReady = true;

        Debug.Log("Receive client scene ready");
      }
      CheckSceneReady(sceneName, flags);
    }

    private void OnPlayerNotify(JSONClass me, bool isServer){
      int eventId = me[JSONShortKeys.NAME_EVENT_ID].AsInt;
      switch(eventId){
      case UserPlayerEvent.EVENT_LOCAL_USER_PLAYER_READY:
        NotifySceneReady((string)me[JSONShortKeys.NAME_SCENE], isServer, me[JSONShortKeys.SceneData]);
        break;
      case UserPlayerEvent.EVENT_CLIENT_SCENE_DATA_READY:
        // The incoming node is reused: its event id is rewritten to the master event and then
        // broadcast as is.
        me[JSONShortKeys.NAME_EVENT_ID].AsInt = GameMasterEvent.EVENT_CLIENT_SCENE_DATA_READY;
        ActiveGameServer((string)me[JSONShortKeys.NAME_SCENE]);
        BroadcastEvent(me);
        break;
      case UserPlayerEvent.EVENT_GAME_STARTED:
        // Start and stop notifications become new nodes that carry only the master event id and
        // the scene.
        JSONClass tnode = new JSONClass();
        JSONShortKeys.SetEventId(tnode, GameMasterEvent.EVENT_SERVER_PLAYER_GAME_STARTED);
        JSONShortKeys.SetScene(tnode, JSONShortKeys.GetScene(me));
        BroadcastEvent(tnode);
        break;
      case UserPlayerEvent.EVENT_GAME_STOPPED:
        tnode = new JSONClass();
        JSONShortKeys.SetEventId(tnode, GameMasterEvent.EVENT_SERVER_PLAYER_GAME_STOPPED);
        JSONShortKeys.SetScene(tnode, JSONShortKeys.GetScene(me));
        BroadcastEvent(tnode);
        break;
      case UserPlayerEvent.EVENT_PONG:
        Debug.Log("Receive pong: " + me.ToString());
        break;
      }

      // Every notification, including those handled above, also reaches the active server. Before
      // any activation the notification is not forwarded.
      if(mActiveGameServer != null)
      {
        mActiveGameServer.OnPlayerEvent(me, isServer);
      }
    }

    /// <summary>
    /// Broadcast node to local player and all instance of 'GameClient'.
    /// </summary>
    /// <param name="me">Node.</param>
    public static void BroadcastServerEvent(JSONClass me, RobotPlayer player){
      // Delivery order is the local player first, then every object tagged GameClient, with no
      // receiver required, then the robot player.
      GameObject[] clients = GameObject.FindGameObjectsWithTag("GameClient");

      Utils.GetLocalGamePlayer().OnGameMasterEvent(me);
      foreach(GameObject go in clients){
        go.BroadcastMessage("OnGameMasterEvent", me, SendMessageOptions.DontRequireReceiver);
      }

      // Exceptions from the robot player are logged and passed to GA.exception instead of reaching
      // the caller.
      try{
        player.OnGameMasterEvent(me);
      }catch(Exception e){
        Debug.LogError(e);
        GA.exception(e);
      }
    }
  }
}
