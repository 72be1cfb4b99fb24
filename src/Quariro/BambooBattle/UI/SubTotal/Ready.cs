/*
 * Runs the pre-game ready countdown. LocalReady marks and announces the local player, and remote
 * ready events mark the opponent. The next scene loads once both are ready or the countdown runs
 * out.
 */
using UnityEngine;
using System.Collections;
using Quariro.BambooBattle.Network;
using Quariro.BambooBattle.Cloud;
using SimpleJSON;
using UnityEngine.UI;

namespace Quariro.BambooBattle.UI.SubTotal
{
	public class Ready : MonoBehaviour
	{
		public float CountdownTime = 5;
		private bool mRemoteReady;
		private bool mLocalReady;

		private Text mSecond;

        // Use this for initialization
        void Start ()
        {
			mSecond = GameObject.Find("second").GetComponent<Text>();
			StartCoroutine(Go());
        }
        
        IEnumerator Go()
        {
			float time = CountdownTime;
			// With CountdownTime 5 the label reads 4, 3, 2, 1, 0 over five seconds. When both
			// players are ready, the loop stops at its next one-second check.
			while((!mRemoteReady || !mLocalReady) && time >= 1)
			{
				yield return new WaitForSeconds(1);
				time--;
				mSecond.text = time.ToString();
			}

			Utils.GetLocalGamePlayer().LoadNextScene ();
        }

		public void LocalReady()
		{
			if(!mLocalReady)
			{
				JSONClass evt = new JSONClass();
				mLocalReady = true;
				transform.FindChild("Text").GetComponent<Text> ().text = "GO";
				evt[JSONShortKeys.NAME_EVENT_ID].AsInt = UserPlayerEvent.EVENT_USER_READY;
				Utils.GetLocalGamePlayer().SendEvent(evt, NetworkEvent.QosType.Reliable);
			}
		}

		public void OnRemotePlayerEvent(JSONNode node)
		{
			int evt = node[JSONShortKeys.NAME_EVENT_ID].AsInt;
			switch(evt)
			{
				case UserPlayerEvent.EVENT_USER_READY:
					mRemoteReady = true;
				break;
			}
		}
	}
}
