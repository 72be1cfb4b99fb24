using UnityEngine;
using System.Collections;
using Quariro.BambooBattle.Network;
using Quariro.BambooBattle;


namespace Quariro.BambooBattle{
public class PositionSync : MultiPlayerBehaviour {
	
	private UserPlayer mPlayer;

	protected override void ReadyStart()
	{
		mPlayer = Utils.GetLocalGamePlayer ();
	}	private IEnumerator RunUpdate()
	{

		Vector3 lastUpdatedPos = Vector3.zero;
		// Event 4 carries position; noBroadcast is set once, and the event object is reused on
		// every tick.
		UserPlayerEvent positionEvent = new UserPlayerEvent (UserPlayerEvent.EVENT_UPDATE_POSITION);
		positionEvent ["noBroadcast"].AsBool = true;
		while (this.isActiveAndEnabled) 
		{
			yield return new WaitForSeconds(Config.REAL_TIME_EVENT_INTERVAL);
			// Sends only after the unit has moved since the last send, at most once per
			// REAL_TIME_EVENT_INTERVAL.
			if(!lastUpdatedPos.Equals(this.transform.position))
			{
				positionEvent["x"].AsFloat = this.transform.position.x;
				positionEvent["y"].AsFloat = this.transform.position.y;
				positionEvent["z"].AsFloat = this.transform.position.z;
				lastUpdatedPos = this.transform.position;
				// Sent unreliably because each update replaces the previous one, so a lost packet
				// is covered by the next.
				mPlayer.SendEvent(positionEvent , Network.NetworkEvent.QosType.Unreliable);
			}

		}


	}

	public void StartPositionSync()
	{
		if (mPlayer == null)
		{
			mPlayer = Utils.GetLocalGamePlayer();
		}

		StartCoroutine (RunUpdate ());
	}


	public void StopPositionSync()
	{
		
		// The reset is sent before the component is destroyed, because mPlayer is needed to send
		// it.
		ResetPosition ();
		GameObject.Destroy (this);
	}






	/**
	 * Scenario: when the game is going on, the guest disconeects(without normal existence), the host can at 
	 * most receive POS_MAX(10) pozition syn events. Howerver those events cause the starUnit doesn't stay to correct position.
	 * 
	 * Solution: when stop the processes, send an POST event to reset the unit's position to normal position
	 */
	void ResetPosition()
	{
		UserPlayerEvent e = new UserPlayerEvent (UserPlayerEvent.EVENT_UPDATE_POSITION);
		e ["reset"].AsBool = true;
		// Sent reliably, unlike the position updates, so the reset is not lost.
		mPlayer.SendEvent (e , NetworkEvent.QosType.Reliable);
	}
}
}
