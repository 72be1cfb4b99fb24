/*
 * On start, hands the current game user's opponent object to the linked UserIcon, if a user
 * exists.
 */
using UnityEngine;
using Quariro.BambooBattle;
using Quariro.BambooBattle.Cloud;

namespace Quariro.BambooBattle.UI
{
	public class UseItemNotificationController : MonoBehaviour {
		public UserIcon UserIcon;

		private void Start()
		{
			GameUser user = Utils.GetGameUser ();
			if (user != null) {
				UserIcon.user = user.oppUserObject;
			}
		}
		
	}	
}
