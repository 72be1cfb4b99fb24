using SimpleJSON;

namespace Quariro.BambooBattle.Network
{
	/// <summary>
	/// Sends a master event to both players, the local game clients and the robot (GameMaster).
	/// </summary>
	public interface EventBroadcaster
	{
		void BroadcastEvent(JSONClass me, NetworkEvent.QosType type = NetworkEvent.QosType.AllCost);
	}
}
