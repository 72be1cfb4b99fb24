/*
 * JSON object that stores its integer event id under the "." key. QosType lists the delivery modes
 * used when sending.
 */
using SimpleJSON;
using Quariro.BambooBattle.Network;
namespace Quariro.BambooBattle.Network {


	public abstract class NetworkEvent : JSONClass {

		public enum QosType : int {
			Reliable,
			Unreliable,
			AllCost
		}

		public NetworkEvent(int eventId)
		{
			this ["."].AsInt = eventId;
		}
		public int id {
			get{ return this["."].AsInt;}
		}


		
	}
}
