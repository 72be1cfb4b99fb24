/*
 * Abstract MonoBehaviour contract for a game-specific server: takes an event broadcaster, handles
 * JSON player events, resets, stops and names the game.
 */
using UnityEngine;

namespace Quariro.BambooBattle.Network
{
public abstract class GameServer : MonoBehaviour 
{
	
	public abstract void SetEventBroadcaster(EventBroadcaster eb);
	
	public abstract void OnPlayerEvent(SimpleJSON.JSONClass me , bool isServer);


	public abstract void Reset();

	public abstract void Stop();
	
	public abstract string gameName {get;}
	

}
} //namespace
