/*
 * Writes the current game user's display name into the attached Text once, when ReadyStart runs.
 */
using UnityEngine;
using Quariro.Unity;
using UnityEngine.UI;

namespace Quariro.BambooBattle.UI{
	public class LocalPlayerName : GameBehaviour {
		
		protected override void ReadyStart ()
		{
			GetComponent<Text>().text = Utils.GetGameUser().displayName;
		}
		
	}
}
