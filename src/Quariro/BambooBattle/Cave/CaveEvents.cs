using Quariro.BambooBattle.Network;

namespace Quariro.BambooBattle.Cave
{
	// Names the Cave code uses for event and item ids; each is the id its sender or receiver uses.

	/// <summary>Master events: a target shows in a hole.</summary>
	public enum msStates
	{
		SELECT = GameMasterEvent.EVENT_TARGET_SHOW
	}

	/// <summary>A player's answer to a target, "#" id and "time". The robot answers the master's
	/// SELECT under this name, so both share one id.</summary>
	public enum usTargetStates
	{
		RESPONSE = UserPlayerEvent.EVENT_USER_SELECT
	}

	/// <summary>Player events that start and stop the server's target loop.</summary>
	public enum csUserZoneMessages
	{
		RESUME = UserPlayerEvent.EVENT_GAME_STARTED,
		PAUSE = UserPlayerEvent.EVENT_GAME_STOPPED
	}

	public enum usUserPlayerEvents
	{
		NTFY_SCORE = UserPlayerEvent.EVENT_UPDATE_SCORE,
		ITEM = UserPlayerEvent.EVENT_USE_ITEM
	}

	/// <summary>Item ids carried in "#" of an ITEM event.</summary>
	public enum usUserPlayerItems
	{
		LIZARD = Item.TypeCaveLizard.ID,
		CAMOUFLAGE = Item.TypeCaveFrog.ID
	}

	public static class UserEventTypes
	{
		public const int EventHit = (int)usTargetStates.RESPONSE;
	}
}
