/*
 * Shows the opponent's name in a Text component. In the Match scene it starts with a placeholder;
 * elsewhere it uses the robot player's Parse user name. The name refreshes when a remote
 * property-update event arrives.
 */
using UnityEngine;
using UnityEngine.UI;
using Parse;
using SimpleJSON;
using Quariro.BambooBattle.Network;
using Quariro.BambooBattle.Cloud;
using Quariro.Unity;

namespace Quariro.BambooBattle.UI
{
    public class RemotePlayerName : MultiPlayerBehaviour
    {
        /// <summary>
        /// Set once UpdateName has run, so a later ReadyStart does not overwrite the real name with
        /// the placeholder.
        /// </summary>
        private bool mNameUpdated;

        protected override void ReadyStart()
        {
            if(!mNameUpdated)
            {
				if("Match".Equals (QuariroUtils.activeSceneName))
				{
					GetComponent<Text> ().text = "???";
				}
				else
				{
					UpdateName ();
				}
            }
        }

        public void UpdateName()
        {
            ParseObject user = Utils.GetRobotPlayer().parseUser;
            if(user != null)
            {
                GetComponent<Text>().text = GameUser.GetDisplayName(user);
            }
            else
            {
                Debug.LogWarning("No RemotePlayer");
                // Falls back to a fixed label when the robot player has no Parse user.
                GetComponent<Text>().text = "Robot";
            }
            mNameUpdated = true;
        }

        public void OnRemotePlayerEvent(JSONNode node)
        {
            int evt = node[JSONShortKeys.NAME_EVENT_ID].AsInt;
            if(evt == UserPlayerEvent.EVENT_UPDATE_USER_PROPERTY)
            {
                Debug.Log("Update remote player name: " + node.ToString());
                if(evt == UserPlayerEvent.EVENT_UPDATE_USER_PROPERTY)
                {
                    UpdateName();
                }
            }
        }
    }
}
