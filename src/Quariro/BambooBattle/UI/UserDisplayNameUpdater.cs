/*
 * Copies the stored display name to the game user, saves it, and then broadcasts
 * "PlayerPrefsUpdated" under Root without requiring a receiver.
 */
using UnityEngine;

using Quariro.BambooBattle.Cloud;

namespace Quariro.BambooBattle.UI
{
	public class UserDisplayNameUpdater : MonoBehaviour
	{
		public void NameUpdated() {
			GameUser gameUser = Utils.GetGameUser();
			GameObject root = GameObject.Find("Root");
			if (gameUser != null) {
				gameUser.displayName = Config.playerDisplayName;
				gameUser.Save();
			}
			if (root != null) {
				root.BroadcastMessage("PlayerPrefsUpdated", null, SendMessageOptions.DontRequireReceiver);
			}
		}
	}
}
