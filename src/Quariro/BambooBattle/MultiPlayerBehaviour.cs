using UnityEngine;
using SimpleJSON;

namespace Quariro.BambooBattle
{
  /// <summary>
  /// Doing something at the moment when local player ready (invoke Start() function). 
  /// Static Start function is calling when server & client all ready.
  /// At this moment we don't allow the functions running parallel.
  /// </summary>
  public abstract class MultiPlayerBehaviour : MonoBehaviour
  {
    private bool mStarted = false;

    /// <summary>
    /// Ready start game.
    /// </summary>
    protected abstract void ReadyStart();

    /// <summary>
    /// Starts right away when a local player exists or the network manager is standalone; otherwise
    /// waits for event 5.
    /// </summary>
    private void Start()
    {
      if(Utils.GetLocalGamePlayer() != null){
        OnLocalPlayerStarted();
      }else{
        Network.GameNetworkManager mng = Utils.GetNetworkManager();
        if(mng != null && mng.isStandalone){
          OnLocalPlayerStarted();
        }else{
          Debug.Log("No local player & ");
        }
      }
    }

    public virtual void OnLocalPlayerEvent(JSONClass node){
      if(node[JSONShortKeys.NAME_EVENT_ID].AsInt == Network.UserPlayerEvent.EVENT_LOCAL_USER_PLAYER_READY){
        OnLocalPlayerStarted();
      }
    }

    private void OnLocalPlayerStarted()
    {
      // Guards ReadyStart so it runs at most once, whether it is reached from Start or from event
      // 5.
      if(!mStarted){
        mStarted = true;
        
        ReadyStart();
      }
    }

    /// <summary>
    /// ReadyUpdate runs only after ReadyStart has run.
    /// </summary>
    private void Update()
    {
      if(mStarted){
        ReadyUpdate();
      }
    }

    protected virtual void ReadyUpdate() {}
  }
}
