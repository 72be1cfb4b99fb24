/*
 * Fills this object's Text with the current game user's display name on ReadyStart and whenever
 * UpdateNumber or PlayerPrefsUpdated is called. It changes nothing if there is no game user or no
 * Text component.
 */
using UnityEngine;
using UnityEngine.UI;

using Quariro.BambooBattle;
using Quariro.BambooBattle.Cloud;

public class TextFromPlayerPrefs : GameBehaviour {
	public string PlayerPrefsKey = string.Empty;

	public void UpdateNumber()
	{
		PlayerPrefsUpdated ();
	}
	
	public void PlayerPrefsUpdated()
	{
		GameUser userObject = Utils.GetGameUser ();

		if (userObject != null) {
			Text text = GetComponent<Text> ();

			if (text != null) {
				text.text = userObject.displayName;
			}
		
		}

	}
	
	protected override void ReadyStart()
	{
		UpdateNumber ();
	}
}
