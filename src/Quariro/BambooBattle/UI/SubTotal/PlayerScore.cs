/*
 * At start, writes the current-turn score of either the local player or the robot player into a
 * Text component. If the player is missing, the remote label shows 0 and the local label keeps its
 * text.
 */
using UnityEngine;
using UnityEngine.UI;
using Quariro.BambooBattle.Network;

namespace Quariro.BambooBattle.UI.SubTotal
{
	public class PlayerScore : MultiPlayerBehaviour 
	{
		public bool LocalPlayer = true;

		void UpdateScore()
		{
			IPlayer player;
			if(LocalPlayer)
			{
				player = Utils.GetLocalGamePlayer();
			}
			else
			{
				player = Utils.GetRobotPlayer();
			}

			if(player != null)
			{
                UnityEngine.Debug.Log("turnIndex: " + player.turnIndex + ", " + player.GetScore(player.turnIndex));
                GetComponent<Text>().text = player.GetScore(player.turnIndex).ToString();
			}
			else
			{
                if(!LocalPlayer)
                {
                    GetComponent<Text>().text = "0";
                }
                UnityEngine.Debug.LogWarning("Player is not available");
			}
		}

		protected override void ReadyStart()
		{
			UpdateScore ();
		}
	}
}
