using UnityEngine;
using SimpleJSON;

namespace Quariro.BambooBattle.Network {
  /// <summary>
  /// A network event help class for game logic.
  /// </summary>
  public class GameMasterEvent : Network.NetworkEvent
  {
    /// <summary>
    /// Reserved eventId.
    /// </summary>
    public const int EVENT_RESERVED = 0;

    /// <summary>
    /// Indicate scene load finihsed.
    /// </summary>
    public const int EVENT_SCENE_READY = 1;

    /// <summary>
    /// Server or client select event.
    /// </summary>
    public const int EVENT_SELECT_SCORE_RESPONE = 2;

    /// <summary>
    /// Server load UI configurations from file.
    /// </summary>
    public const int EVENT_SCENE_SERVER_DATA = 3;

    /// <summary>
    /// Client update UI with configurations.
    /// This event is master server ready event.
    /// </summary>
    public const int EVENT_CLIENT_SCENE_DATA_READY = 4;

    /// <summary>
    /// Periodic ping.
    /// </summary>
    public const int EVENT_PING = 5;

    /// <summary>
    /// Show a target on client.
    /// </summary>
    public const int EVENT_TARGET_SHOW = 6;

    /// <summary>
    /// Fire to destroy a target.
    /// </summary>
    public const int EVENT_DESTROY_TARGET = 7;

    /// <summary>
    /// Callback to client when server game started.
    /// </summary>
    public const int EVENT_SERVER_PLAYER_GAME_STARTED = 8;

    /// <summary>
    /// Callback to client when server game had stopped.
    /// </summary>
    public const int EVENT_SERVER_PLAYER_GAME_STOPPED = 9;

    /// <summary>
    /// Echo to client when compare game result.
    /// </summary>
    public const int EVENT_ECHO = int.MaxValue;

    public GameMasterEvent(int eventId) : base(eventId){
    }
  }
}
