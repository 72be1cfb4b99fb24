/*
 * Supplies frogs for the push game and scores them. ReadyStart collects the Flag objects by rising
 * score, lines up standby frogs, and registers for game-state and life events. When the game
 * starts, Reset(null) calls SpawnFrog, which slides the front standby frog to x 0 and makes it
 * pushable. A dying FrogController calls Reset with itself, which scores the flag zone it reached
 * or, in local game mode, takes a life on a miss. Local item events enable a 5 s score bonus;
 * remote ones show the Wall.
 */
namespace Quariro.BambooBattle.Push {
	using UnityEngine;

	using System.Collections;
	using System.Collections.Generic;

	using Quariro.Unity;
	using Quariro.Unity.Audio;

	using Quariro.BambooBattle.Network;

	using SimpleJSON;

	/// <summary>
	/// Only the drag argument is kept.
	/// </summary>
	class Road {
		private float drag;

		public Road(string texturePath, float localDrag) {
			drag = localDrag;
		}

		private float GetDrag() {
			return drag;
		}
	}

	public class FrogGenerator : GameBehaviour {

		public GameObject Bamboo;

		public float MoveStandbyFrogsTime = 0.0625f;

		Road[] roads = new Road[1];

		UserPlayer playerScript;
		GameStates gameStates;

		List<GameObject> standbyFrogs = new List<GameObject>();

		List<GameObject> flags;

		private GameObject end;

		public LocalGameLife LocalGameLifeInstance;

		public GameObject GameOver;
		public AudioEffectPlayer AudioEffectPlayerInstance;

		public GameObject OtherScoreBase;

		public GameObject MissWarn;

		/// <summary>
		/// -1 means no item; it holds Item.TypePushMaxScore.ID while the bonus lasts.
		/// </summary>
		private int mItemState = -1;

		public GameObject Wall;
		public GameObject Star;

		protected override void ReadyStart () {

			gameStates = Utils.GetGameStates ();

			flags = new List<GameObject> ( GameObject.FindGameObjectsWithTag ("Flag"));

			end = GameObject.Find ("End");

			// Ascending score order matters because Reset takes the last matching flag in list
			// order as the hit.
			flags.Sort (FlagComparator);

			roads [0] = new Road ("Push/texture-02", 1.5f);

			SpawnStandbyFrogs ();

			gameStates.SetGameStateChangedCallback (OnGameStateChanged);

			LocalGameLifeInstance.OnLifeEvent += OnLocalLifeEvent;

			if (Config.isLocalGameMode || Utils.isOfflineHostBattle) {
				OtherScoreBase.SetActive (false);
			}
		}

		private void OnLocalLifeEvent(bool hasLivesLeft) {

			if (!hasLivesLeft) {
				Instantiate (GameOver);
			}
		}

		int FlagComparator(GameObject o1, GameObject o2) {

			int result = 0;

			// Any failure, such as a flag without FlagScore, is logged and the pair compares as
			// equal.
			try {
				if (o1.GetComponent<FlagScore> ().score > o2.GetComponent<FlagScore> ().score) {
					result = 1;
				} else if (o1.GetComponent<FlagScore> ().score < o2.GetComponent<FlagScore> ().score) {
					result = -1;
				} else {
					result = 0;
				}
			} catch(System.Exception ex) {
				Debug.LogError ("Exception: " + ex);
			}

			return result;
		}

		void OnGameStateChanged(int state) {
			if (state == GameStates.STATE_STARTED) {
				playerScript = Utils.GetLocalGamePlayer ();
				Reset(null);
			}
		}

		float GetFrogWidth(GameObject frog) {
			return frog.GetComponent<CapsuleCollider>().radius * 2f;
		}

		/// <summary>
		/// Fills the queue up to 3 frogs, each one frog width (collider radius times 2) right of
		/// the last. With radius 0.5 and an empty queue, they sit at x 0, 1 and 2.
		/// </summary>
		void SpawnStandbyFrogs() {

			GameObject go;
			float x = 0;

			if (standbyFrogs.Count > 0) {
				go = standbyFrogs [standbyFrogs.Count - 1];
				x = go.transform.position.x + GetFrogWidth (go);
			}

			while (standbyFrogs.Count < 3) {
				go = Instantiate (Bamboo);
				Vector3 pos = go.transform.position;
				pos.x = x;
				go.transform.position = pos;
				standbyFrogs.Add (go);

				x += GetFrogWidth (go);
			}
		}

		void SyncStandbyFrogs() {
			// Keeps each standby frog butted against the one before it while the front frog moves.
			for (int i = 1; i < standbyFrogs.Count; ++i) {
				GameObject last = standbyFrogs [i - 1];
				GameObject now = standbyFrogs [i];

				Vector3 pos = now.transform.position;
				pos.x = last.transform.position.x + GetFrogWidth (last);
				now.transform.position = pos;
			}
		}

		IEnumerator SpawnImpl () {

			float velocity = 0;

			SpawnStandbyFrogs ();

			GameObject newBamboo = standbyFrogs [0];

			// SmoothDamp moves the front frog toward x 0, one step per frame over about
			// MoveStandbyFrogsTime, until it is within 0.05.
			while (newBamboo.transform.position.x >= 0.05f) {
				Vector3 pos = newBamboo.transform.position;
				pos.x = Mathf.SmoothDamp (newBamboo.transform.position.x, 0, ref velocity, MoveStandbyFrogsTime);
				newBamboo.transform.position = pos;
				SyncStandbyFrogs ();
				yield return 0;
			}

			newBamboo = standbyFrogs [0];

			// Taking it out of the queue lets the next SpawnStandbyFrogs call add one frog to fill
			// the row again.
			standbyFrogs.RemoveAt (0);

			PushFrog pushFrog = newBamboo.AddComponent<PushFrog> ();
			pushFrog.localGameLife = LocalGameLifeInstance;
			// The PushFrog component and a solid collider turn the standby frog into the active
			// one.
			newBamboo.GetComponent<CapsuleCollider>().isTrigger = false;
		}

		public void SpawnFrog() {
			StartCoroutine (SpawnImpl ());
		}

		public void Reset(FrogController bamboo) {
			
			// Nothing happens once the game is over. Only a non-null call scores, and only a null
			// call spawns a new frog.
			if (!gameStates.IsGameOver ()) {

				if (bamboo != null) {

					GameObject hit = null;

					if (bamboo.transform.position.y > FrogController.DEAD_Y) {
						// The frog must be above DEAD_Y and more than 1 unit short of End. The
						// loop keeps the last listed flag at or behind the frog's z: with flags at
						// z 2, 4 and 6, a frog at z 4.5 hits the one at 4.
						if (bamboo.transform.position.z + 1 < end.transform.position.z) {

							// Find position
							foreach (GameObject flag in flags) {
								if (bamboo.transform.position.z >= flag.transform.position.z) {
									hit = flag;
								}
							}
						}
					}

					if (hit != null) {

						// Get score
						FlagScore flagScript = hit.GetComponent<FlagScore> ();
						int score = flagScript.score;

						if (mItemState == Item.TypePushMaxScore.ID) {
							GameObject star;

							star = Instantiate (Star);
							// While the max-score item is active, a score of 5 becomes 15, and a
							// Star appears at the flag's z.
							score *= 3;

							star.transform.position = new Vector3 (star.transform.position.x, star.transform.position.y, 
								hit.transform.position.z);
						}

						flagScript.PlayAudio ();

						// Raise score
						playerScript.AddScore (score);

						Debug.Log ("Got score: " + score);
					} else {

						// Outside local game mode, a miss is only logged.
						if (Config.isLocalGameMode) {
							// 只要代表沒有進到任何分數地區正常
							if (Config.isVibrateEnabled) {
								Handheld.Vibrate ();
							}

							AudioEffectPlayerInstance.Play ();

							LocalGameLifeInstance.LoseOneLife ();

							QuariroUtils.ShowDialog (MissWarn).GetComponent<UnityEngine.UI.Text> ().text = mMessageBundle.Get ("push_miss_warn");
						}

						Debug.Log ("No score");
					}
				}

				if (bamboo == null) {
					SpawnFrog ();
				}
			}
		}

		private IEnumerator ResetItemState () {
			// Each item use starts its own 5 s timer, which sets the state back to -1.
			yield return new WaitForSeconds (5);
			mItemState = -1;
		}

		public void OnLocalPlayerEvent(JSONClass node) {
			int eventId = node["."].AsInt;

			switch(eventId) {
			case UserPlayerEvent.EVENT_USE_ITEM:

				int itemId = node ["#"].AsInt;

				switch (itemId) {
				case Item.TypePushMaxScore.ID:
					mItemState = Item.TypePushMaxScore.ID;
					StartCoroutine (ResetItemState ());
					break;
				}

				break;
			}
		}

		public void OnRemotePlayerEvent(JSONClass node) {
			int eventId = node["."].AsInt;

			switch(eventId) {
			case UserPlayerEvent.EVENT_USE_ITEM:

				int itemId = node ["#"].AsInt;

				switch (itemId) {
				case Item.TypePushWall.ID:
					Wall.SetActive (true);
					break;
				}
				break;
			}
		}
	}
}
