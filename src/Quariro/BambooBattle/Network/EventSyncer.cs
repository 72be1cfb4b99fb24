/*
 * Decides which of two players, server or client, answered a target first, and broadcasts the
 * scores for both. Each target id has a TargetState holding both reported times, where NaN means
 * not reported yet. OnPlayerEvent passes select events and this syncer's echo events to
 * OnPlayerResponseTarget, which records the time and then calls CheckPlayerSelectTargetReady. Once
 * both times are known the result is sent at once. Otherwise an echo is broadcast to prompt the
 * other side, and a coroutine settles the target after WaitPlayerTimeoutTime seconds. Scores come
 * from the injected function, and Reset settles and drops all pending targets.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System;
using SimpleJSON;

namespace Quariro.BambooBattle.Network
{
  /// <summary>
  /// Per-target record: NaN means no report yet, PositiveInfinity means the side reported no hit
  /// (echo) or never answered, and isTrigger turns true once the result has been sent.
  /// </summary>
  public class TargetState
  {
    private bool mTrigger;

    private float mServerTime = float.NaN, mClientTime = float.NaN;

    public float serverTime { get { return mServerTime; } set { mServerTime = value; } }
    public float clientTime { get { return mClientTime; } set { mClientTime = value; } }
    public bool isTrigger { get { return mTrigger; } set { mTrigger = value; } }

  }

  /// <summary>
  /// This helper class synchronize local event time with reference time.
  /// </summary>
  public class EventSyncer
  {
    /// <summary>
    /// Seconds to wait for the second player before the target is settled with whatever times are
    /// known.
    /// </summary>
    public const float WaitPlayerTimeoutTime = 3;

    public enum HitState
    {
      Hit,
      Miss,
      Draw,
      Lose
    }

    private int mTargetEventId;

#region NetworkEvent

    private string mName;

    private EventBroadcaster mBroadcaster;

    private GameNetworkManager mNetworkManager;

    private Func<int, HitState, int> mGetScoreFunc;

    private Action<int> mTargetResponsed;

#endregion

#region State Save Data

    /// <summary>
    /// target id -> (server time, client time)
    /// </summary>
    private Dictionary<int, TargetState> mSyncMap = new Dictionary<int, TargetState>();

#endregion

    /// <summary>
    /// mBroadcaster is not set here, so eventBroadcaster must be assigned before any event arrives.
    /// Sending a result or an echo goes through it.
    /// </summary>
    public EventSyncer(string name, int targetEventId, Func<int, HitState, int> getScoreFunc, Action<int> targetResponsed){
      mName = name;
      mTargetEventId = targetEventId;
      mNetworkManager = Quariro.BambooBattle.Utils.GetNetworkManager();
      mGetScoreFunc = getScoreFunc;
      mTargetResponsed = targetResponsed;
    }

    public EventBroadcaster eventBroadcaster{
      set{
        mBroadcaster = value;
      }
    }

    /// <summary>
    /// The earlier time wins, and a missing time counts as infinitely late. Example: server 1.2 and
    /// client 1.5 gives server Hit and client Lose. Server 1.2 and client NaN makes the client time
    /// infinite, so the client gets Miss. Equal finite times give both sides Draw.
    /// </summary>
    private void SendResponseTargetEvent(int id){
      TargetState times = mSyncMap[id];

      GameMasterEvent node = new GameMasterEvent(GameMasterEvent.EVENT_SELECT_SCORE_RESPONE);
      node[JSONShortKeys.NAME_ID].AsInt = id;

      Debug.Log("Server time: " + times.serverTime + ", client time: " + times.clientTime);
      if(float.IsNaN(times.serverTime)) times.serverTime = float.PositiveInfinity;
      if(float.IsNaN(times.clientTime)) times.clientTime = float.PositiveInfinity;
      if(times.serverTime < times.clientTime)
      {
        node[JSONShortKeys.NAME_SERVER_SCORE].AsInt = mGetScoreFunc(id, HitState.Hit);
        if(float.IsNaN(times.clientTime) || times.clientTime >= float.PositiveInfinity){
          node[JSONShortKeys.NAME_CLIENT_SCORE].AsInt = mGetScoreFunc(id, HitState.Miss);
        }else{
          node[JSONShortKeys.NAME_CLIENT_SCORE].AsInt = mGetScoreFunc(id, HitState.Lose);
        }
        
        Debug.Log("Server win");
      }else if(times.clientTime < times.serverTime)
      {
        if(float.IsNaN(times.serverTime) || times.serverTime >= float.PositiveInfinity){
          node[JSONShortKeys.NAME_SERVER_SCORE].AsInt = mGetScoreFunc(id, HitState.Miss);
        }else{
          node[JSONShortKeys.NAME_SERVER_SCORE].AsInt = mGetScoreFunc(id, HitState.Lose);
        }
        node[JSONShortKeys.NAME_CLIENT_SCORE].AsInt = mGetScoreFunc(id, HitState.Hit);
        Debug.Log("Client win");
      }else{
        // Both times equal; when both are infinite neither side hit, so both score 0.
        int score = !float.IsPositiveInfinity(times.serverTime) ? mGetScoreFunc(id, HitState.Draw) : 0 ;
        node[JSONShortKeys.NAME_SERVER_SCORE].AsInt = node[JSONShortKeys.NAME_CLIENT_SCORE].AsInt = score;
      }
      // Marking the target settled before broadcasting lets later echoes and the pending timeout
      // see it as done, so the result is sent only once.
      times.isTrigger = true;

      mBroadcaster.BroadcastEvent(node);
      if(mTargetResponsed != null){
        mTargetResponsed(id);
      }
    }

    private void SendEchoEvent(int id, float time){
      GameMasterEvent node = new GameMasterEvent(GameMasterEvent.EVENT_ECHO);
      node[JSONShortKeys.NAME_ID].AsInt = id;
      node[JSONShortKeys.TimeKey].AsFloat = time;
      // The "@" + name flag lets OnPlayerEvent accept only echoes meant for a syncer with this
      // same name.
      node["@" + mName].AsBool = true;
      mBroadcaster.BroadcastEvent(node);
    }

    /// <summary>
    /// The state object is captured before the wait. After Reset clears the map, this object still
    /// exists, is already marked triggered, and so stops a late send.
    /// </summary>
    private IEnumerator WaitPlayerTimeout(int id){
      TargetState times = mSyncMap[id];
      
      yield return new WaitForSeconds(WaitPlayerTimeoutTime);
      if(!times.isTrigger){
        Debug.LogWarning("Wait player timeout: " + id);
        SendResponseTargetEvent(id);
      }
    }

    /// <summary>
    /// When only one time is known, a timeout is started. An echo goes out only if this report was
    /// itself a real select, so echoes never trigger further echoes.
    /// </summary>
    private void CheckPlayerSelectTargetReady(int id, bool isEcho){
      TargetState times = mSyncMap[id];
      if(!times.isTrigger){
        bool isTriggered = false;
        if(!float.IsNaN(times.serverTime)){
          if(!float.IsNaN(times.clientTime)){
            isTriggered = true;
          }else{
            mNetworkManager.StartCoroutine(WaitPlayerTimeout(id));
          }
        }else{
          mNetworkManager.StartCoroutine(WaitPlayerTimeout(id));
        }

        if(isTriggered){
          SendResponseTargetEvent(id);
        }else if(!isEcho){
          // The echo carries the time of whichever side did report.
          SendEchoEvent(id, float.IsNaN(times.serverTime) ? times.clientTime : times.serverTime);
        }
      }else{
        Debug.LogWarning("Current target " + id + " is triggered");
      }
    }

    /// <summary>
    /// An echo sets infinity only when no real time is stored yet, so a real select is never
    /// overwritten by an echo that arrives later.
    /// </summary>
    private void OnPlayerResponseTarget(JSONClass me, bool isServer){
      int id = me[JSONShortKeys.NAME_ID].AsInt;
      TargetState times;
      bool isEcho = me[JSONShortKeys.NAME_EVENT_ID].AsInt == GameMasterEvent.EVENT_ECHO;
      if(!mSyncMap.ContainsKey(id)){
        times = new TargetState();
        mSyncMap[id] = times;
      }else{
        times = mSyncMap[id];
      }

      if(isServer){
        if(isEcho){
          if(float.IsNaN(times.serverTime)){
            times.serverTime = float.PositiveInfinity;
          }
          Debug.Log("Receive server echo event");
        }else{
          Debug.Log("Receive server select event: " + JSONShortKeys.GetId(me));
          times.serverTime = me[JSONShortKeys.TimeKey].AsFloat;
        }
      }else{
        if(isEcho){
          if(float.IsNaN(times.clientTime)){
            times.clientTime = float.PositiveInfinity;
          }
          Debug.Log("Receive client echo event");
        }else{
          Debug.Log("Receive client select event: " + JSONShortKeys.GetId(me));
          times.clientTime = me[JSONShortKeys.TimeKey].AsFloat;
        }
      }

      CheckPlayerSelectTargetReady(id, isEcho);
    }

    /// <summary>
    /// Accepts the configured target event only if it carries an id, and an echo only if it is
    /// tagged with this syncer's name. Every other event type is ignored.
    /// </summary>
    public void OnPlayerEvent(JSONClass me, bool isServer){
      int eventType = me[JSONShortKeys.NAME_EVENT_ID].AsInt;
      if(eventType == mTargetEventId){
          if(me[JSONShortKeys.NAME_ID] != null){
            OnPlayerResponseTarget(me, isServer);
          }else{
            Debug.Log("No target id: " + me);
          }
      }else if(eventType == GameMasterEvent.EVENT_ECHO){
        if(me["@" + mName].AsBool){
          OnPlayerResponseTarget(me, isServer);
        }else{
          Debug.Log("No target id: " + me);
        }
      }
    }

    public void Reset(){
      // Settles what is left, so a timeout still pending finds its target settled.
      foreach(TargetState state in mSyncMap.Values){
        state.isTrigger = true;
      }
      mSyncMap.Clear();
    }
  }
}
