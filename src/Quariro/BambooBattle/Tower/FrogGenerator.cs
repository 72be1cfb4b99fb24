/*
 * Spawns frogs one at a time and keeps two counts, active and dead (landed); their sum sets each
 * new frog's size. During a started game, a new frog is created whenever none is active. Frogs
 * report back through OnFrogDead, OnLocalFrogDroped and the life event, which update the counts,
 * score, camera and ceiling. It also holds two five-second flags that frogs read: the local extra
 * try and the remote move-fast effect. Game over waits one second, removes all tagged frogs,
 * zeroes the counts and drops a new base frog.
 */
using UnityEngine;
using System.Collections;
using Quariro.Unity;
using Quariro.BambooBattle.Network;
using SimpleJSON;

namespace Quariro.BambooBattle.Tower {
	public class FrogGenerator : MonoBehaviour {
		public GameObject bambooObject;
		public LocalGameLife LocalGameLifeInstance;
		public GameObject GameOver;
		public RemotePlayerScoreController RemotePlayerScoreControllerInstance;

		public float APPERANCE_OFFSET = -0.01f;
		private int numActivedBamboos;
		private int numDeadBamboos;
		private CameraMove cameraMove;
		private CeilMove ceilMove;
		private GameStates gameStates;
		
		private ImageDesc<Texture>[] eyeImages = {
			new ImageDesc<Texture>("Frogs/Eye3.png", 300, 130),
			new ImageDesc<Texture>("Frogs/Eye2.png", 300, 130),
			new ImageDesc<Texture>("Frogs/Eye1.png", 300, 130),
			new ImageDesc<Texture>("Frogs/Eye4.png", 300, 130),
			new ImageDesc<Texture>("Frogs/Eye5.png", 300, 130),
		};

		private ImageDesc<Texture>[] mouthImages = {
			new ImageDesc<Texture>("Frogs/Mouth4.png", 228, 114),
			new ImageDesc<Texture>("Frogs/Mouth5.png", 230, 124),
			new ImageDesc<Texture>("Frogs/Mouth1.png", 254, 125),
			new ImageDesc<Texture>("Frogs/Mouth2.png", 229, 112),
			new ImageDesc<Texture>("Frogs/Mouth3.png", 60, 115),
			new ImageDesc<Texture>("Frogs/Mouth6.png", 229, 101),
			new ImageDesc<Texture>("Frogs/Mouth7.png", 229, 103),
			new ImageDesc<Texture>("Frogs/Mouth8.png", 230, 118),
			new ImageDesc<Texture>("Frogs/Mouth9.png", 62, 108),
		};

		private ImageDesc<Texture>[] bodyImages = {
			new ImageDesc<Texture>("Frogs/body1.png", 128, 53),
			new ImageDesc<Texture>("Frogs/body2.png", 114, 53),
			new ImageDesc<Texture>("Frogs/body3.png", 38, 53),
			new ImageDesc<Texture>("Frogs/body4.png", 106, 53),
		};

		/// <summary>
		/// Each size is 0.8 times the one before.
		/// </summary>
		private float[] sizes = {
			1, 0.80f, 0.64f, 0.512f, 0.4096f, 0.32768f,
		};

		private UserPlayer localPlayer;
		private int highestScore;
		
		// Use this for initialization
		void Start () {
			GameObject cameraRef = GameObject.Find("MainCamera");
			GameObject ceilRef = GameObject.Find("Ceil");

			if (Config.isLocalGameMode) {
				float[] newSizes = new float[10];

				for (int i = 0;i < newSizes.Length;i++) {
					// Local mode uses ten sizes interpolated at i/10, so i = 1 gives about 0.933
					// and i = 9 gives 1 − 0.67232 × 0.9 ≈ 0.395. The last default value, 0.32768,
					// is not reached.
					newSizes[i] = Mathf.Lerp(sizes[0], sizes[sizes.Length - 1], (float) i / newSizes.Length);
				}

				sizes = newSizes;
			}

			cameraMove = cameraRef.GetComponent<CameraMove>();
			ceilMove = ceilRef.GetComponent<CeilMove>();
			gameStates = Utils.GetGameStates();
			gameStates.SetGameStateChangedCallback(OnGameStateChanged);
			// The size table must be final before this call, because the base frog takes its size
			// from it.
			CreateBaseFrog();
			LocalGameLifeInstance.OnLifeEvent += OnLifeEvent;
		}

		private void OnLifeEvent(bool hasLivesLeft) {
			if (hasLivesLeft) {
				// Lowering the active count lets FixedUpdate spawn a replacement on its next step.
				numActivedBamboos--;
			} else {
				Instantiate(GameOver);
			}
		}

		bool mHasMoreOneTry;

		void CreateBaseFrog() {
			Vector3 position;
			
			position.x = 0.19f;
			position.y = 0.736111f;
			position.z = 0.0f;
			GameObject baseFrog = Instantiate(bambooObject, position, Quaternion.identity);
			Debug.Log("Drop first bamboo: " + baseFrog);
			
			OnBambooCreated(baseFrog);
			// Dropped at once, so the base frog falls under physics instead of swaying.
			baseFrog.GetComponent<FrogController>().Drop();
		}

		void OnGameStateChanged(int state) {
			if (state == GameStates.STATE_STARTED) {
				localPlayer = Utils.GetLocalGamePlayer();

				// In an offline battle where this side is not the host, the robot's score for this
				// turn is pushed into the remote score display through a built event.
				if (Config.isOfflineBattle && !Utils.isOfflineHostBattle) {
					UserPlayerEvent node = new UserPlayerEvent(UserPlayerEvent.EVENT_UPDATE_SCORE);
					
					node["score"].AsInt = Utils.GetRobotPlayer().GetScore(Utils.GetGameUser().turnIndex);
					RemotePlayerScoreControllerInstance.OnRemotePlayerEvent(node);
				}
			}
		}

		void OnBambooCreated(GameObject bamboo) {
			FrogController bambooController = bamboo.GetComponent<FrogController>();
			GameObject apperance = QuariroUtils.FindDescendant(bamboo, "Apperance");
			// The count is taken before this frog is added, so the base frog (total 0) gets size
			// 1. With the default table, a total of 12 gives phase 2 and size 0.64, and every
			// total of 30 or more uses the last size.
			int phase = GetTotalBamboosCount() / 5;
			float size = sizes[GetTotalBamboosCount() % sizes.Length];
			Vector3 tempVector3 = apperance.transform.localPosition;
			
			if (phase >= sizes.Length) {
				phase = sizes.Length - 1;
			}
			size = sizes[phase];
			bambooController.SetScale(size);
			// Eye and mouth sizes are relative to the first entry of their tables.
			bambooController.SetEyeImage(eyeImages[0], eyeImages[QuariroUtils.RandomIndex(eyeImages.Length)]);
			bambooController.SetMouthImage(mouthImages[0], mouthImages[QuariroUtils.RandomIndex(mouthImages.Length)]);
			bambooController.SetBodyImage(bodyImages[QuariroUtils.RandomIndex(bodyImages.Length)]);
			// Smaller frogs sway faster, because FrogSway divides its speed by this factor.
			bambooController.SetMoveSpeedFactor(size);
			// Each landed frog moves new frogs' appearance another 0.01 along negative z, giving
			// stacked frogs distinct depths.
			tempVector3.z = numDeadBamboos * APPERANCE_OFFSET;
			apperance.transform.localPosition = tempVector3;
			numActivedBamboos++;
		}

		public void OnLocalFrogDroped(GameObject bamboo) {
			// With an extra try a fall costs no life: the frog simply stops being counted, so a
			// new one spawns.
			if (mHasMoreOneTry) {
				numActivedBamboos--;
			} else {
				LocalGameLifeInstance.LoseOneLife();
			}
		}
		
		public void OnFrogDead(GameObject bamboo) {
			numActivedBamboos--;
			numDeadBamboos++;
			// highestScore is not cleared by GameOverImpl while the counts are, so after a reset
			// points come only once the stack passes the best height so far.
			if (gameStates.GetState() == GameStates.STATE_STARTED && numDeadBamboos > highestScore) {
				highestScore = numDeadBamboos;
				localPlayer.AddScore(1);
			}
			cameraMove.OnBambooDead(bamboo);
			ceilMove.OnBambooDead(bamboo);
		}
	
		public int GetTotalBamboosCount() {
			return numActivedBamboos + numDeadBamboos;
		}

		void FixedUpdate() {
			// Spawned at the origin; FrogSway.Start then moves it to its sway height and edge.
			if (numActivedBamboos <= 0 && gameStates.GetState() == GameStates.STATE_STARTED) {
				Vector3 position;
				
				position.x = 0.0f;
				position.y = 0.0f;
				position.z = 0.0f;

				OnBambooCreated(Instantiate(bambooObject, position, Quaternion.identity));
			}
		}

		IEnumerator GameOverImpl() {
			// The tagged objects are gathered before the one-second wait.
			GameObject[] objects = GameObject.FindGameObjectsWithTag("Bamboo");

			cameraMove.Reset();
			ceilMove.Reset();
			yield return new WaitForSeconds(1);
			for (int i = 0;i < objects.Length;i++) {
				Destroy(objects[i]);
			}
			numActivedBamboos = numDeadBamboos = 0;
			CreateBaseFrog();
			OnGameStateChanged(1);
		}

		IEnumerator ResetMoreOneTry() {
			// Each use starts its own timer, and whichever finishes first clears the flag.
			yield return new WaitForSeconds(5.0f);
			mHasMoreOneTry = false;
		}

		bool mHasFastMove;

		IEnumerator ResetMoveFast() {
			yield return new WaitForSeconds(5.0f);
			mHasFastMove = false;
		}

		public void OnLocalPlayerEvent(JSONClass node) {
			int eventId;

			// The event id is read from the "." key, and the item id from "#".
			eventId = node["."].AsInt;
			switch (eventId) {
			case UserPlayerEvent.EVENT_USE_ITEM:
				int itemId;

				itemId = node["#"].AsInt;
				switch (itemId) {
				case Item.TypeTowerMoreOneTry.ID:
					mHasMoreOneTry = true;
					StartCoroutine(ResetMoreOneTry());
					return;
				}
				break;
			}
		}

		public void OnRemotePlayerEvent(JSONClass node) {
			int eventId;

			eventId = node["."].AsInt;
			switch (eventId) {
			case UserPlayerEvent.EVENT_USE_ITEM:
				int itemId;

				itemId = node["#"].AsInt;
				switch (itemId) {
				// An opponent's move-fast item makes local frogs sway three times faster for five
				// seconds, through isHasMoveFast.
				case Item.TypeTowerMoveFast.ID:
					mHasFastMove = true;
					StartCoroutine(ResetMoveFast());
					return;
				}
				break;
			}
		}

		public bool isHasMoreOneTry {
			get {
				return mHasMoreOneTry;
			}
		}
		
		public bool isHasMoveFast {
			get {
				return mHasFastMove;
			}
		}

		public void OnGameOver() {
			if (gameStates.GetState() == GameStates.STATE_STARTED)
				StartCoroutine(GameOverImpl());
		}
	}
}
