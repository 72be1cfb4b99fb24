using Quariro.BambooBattle.Network;

namespace Quariro.BambooBattle
{
	// Other names the game reads for ids and states; each points at the value its sender writes.

	/// <summary>Master events that start and stop the robot's round (GameMaster rebroadcasts 10/11).</summary>
	public static class MasterEvent
	{
		public const int START_GAME = GameMasterEvent.EVENT_SERVER_PLAYER_GAME_STARTED;
		public const int QUIT_GAME = GameMasterEvent.EVENT_SERVER_PLAYER_GAME_STOPPED;
	}

	/// <summary>The local player is deployed and ready (UserPlayer sends it after each scene load).</summary>
	public enum PlayerEvents
	{
		Deployed = UserPlayerEvent.EVENT_LOCAL_USER_PLAYER_READY
	}

	public class GameMasterNotification
	{
		/// <summary>TipsUpdate: the master's go-ahead for a round; the tips stay through the countdown, then fade.</summary>
		public enum NoticeType
		{
			TipsUpdate = GameMasterEvent.EVENT_CLIENT_SCENE_DATA_READY
		}

		/// <summary>OfflineMatch "state" once the invitee has played.</summary>
		public enum MatchState
		{
			OfflineBattleDone = Config.OFFLINE_MATCH_STATE_COMPLETE
		}
	}

	public class OfflineMatchInformation
	{
		/// <summary>OfflineMatch "state" written when the invitee quits (GameNetworkManager sends 3).</summary>
		public enum State
		{
			clientHostSurrender = Config.OFFLINE_MATCH_STATE_BREAK
		}
	}
}
