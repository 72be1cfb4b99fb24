/*
 * Ends a match attempt that takes too long. After mTimeout seconds, if this object is still active
 * and the Match scene is showing, it reports the timeout to analytics by match kind and role,
 * deletes the match room if one was set, and sends OnMatch with an exception through the network
 * manager's object. The object destroys itself after the wait either way.
 */
using System;
using System.Collections;
using UnityEngine;
using Parse;
using Quariro.BambooBattle.Network;
using Quariro.Unity;

namespace Quariro.BambooBattle.Cloud
{
    public class MatchTimeout : MonoBehaviour
    {
		/// <summary>
		/// Seconds to wait, editable in the inspector.
		/// </summary>
		public float mTimeout = 15;
		public GameObject StandaloneMode;
		ParseObject mMatchRoom;
		MainActionQueue mActionQueue;
		bool        mIsInvitation = false;
		bool        mIsClient = false;
        // Use this for initialization
        void Start()
        {
			// Starting the coroutine before the queue is set is harmless, because the queue is
			// first used only after the wait.
			StartCoroutine(WaitClientTimeout());
			mActionQueue = Utils.GetActionQueue();
        }

		void OnMatchTimeout() {
			Debug.LogWarning("Wait network timeout, exit match");
			Utils.GetNetworkManager().gameObject.BroadcastMessage("OnMatch", new UnityException("Match timeout"));
		}
		
		IEnumerator WaitClientTimeout()
		{
			yield return new WaitForSeconds(mTimeout);
			if (gameObject.activeSelf && QuariroUtils.activeSceneName.Equals("Match")) {

				if (isInvitation)
				{
					GA.report("Invitation", mIsClient ? "Client" : "Server", "MatchTimeout", 0);
				}
				else
				{
					GA.report("QuickMatch", mIsClient ? "Client" : "Server", "MatchTimeout", 0);
				}

				if (mMatchRoom != null) {
					mMatchRoom.DeleteAsync().ContinueWith(t => mActionQueue.InvokeLater(
						() => {
							if (t.IsFaulted || t.IsCanceled) {
								Debug.LogWarning("Fail to delete MatchRoom " + mMatchRoom.ObjectId + ": " + t.Exception);
							} else {
								Debug.Log("MatchRoom " + mMatchRoom.ObjectId + " was deleted");
							}
							// The scene is checked again because it may have changed while the
							// room was being deleted.
							if (QuariroUtils.activeSceneName.Equals("Match")) {
								OnMatchTimeout();
							}
						}
					));
				} else {
					OnMatchTimeout();
				}
			}
			// Runs right after the wait; the room deletion's callback arrives later through the
			// action queue.
			Destroy(gameObject);
		}
		
		public bool isInvitation
		{
			get {
				return mIsInvitation;
			}
			set {
				mIsInvitation = value;
			}
		}
		
		public ParseObject matchRoom
		{
			set {
				mMatchRoom = value;
			}
		}

		public bool isClient
		{
			get {
				return mIsClient;
			}
			set {
				mIsClient = value;
			}
		}
    }
}
