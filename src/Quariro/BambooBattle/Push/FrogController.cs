/*
 * Watches one frog each frame and destroys it once it drops below DEAD_Y, has touched a Wall child
 * for a second, or has slowed down after starting to move. It then passes the frog to the
 * FrogGenerator on the BambooGenerator object, which scores where it stopped. Dropping below y 0
 * plays DropClip once.
 */
namespace Quariro.BambooBattle.Push {
	using UnityEngine;

	using Quariro.Unity.Audio;

	public class FrogController : MonoBehaviour {
		public float DRIFT = 0.1f;
		public float DEAD_VELOCITY = 0.1f;
		public float DEAD_LOCATION = -10f;

		public const float DEAD_Y = -5;

		private GameObject ground;
		private Transform bottom;
		private Transform end;

		private FrogGenerator bambooGeneratorScript;

		private bool inMoving = false;
		private float startMoveTime = 0;

		private Rigidbody mRigidbody;

		private AudioEffectPlayer audioEffectPlayer;

		private bool mHitWall = false;
		private float mHitWallStartTime;

		public AudioClip DropClip;

		// Use this for initialization
		void Start () {
			ground = GameObject.Find("Ground");
			bottom = transform.FindChild ("Bottom");
			end = ground.transform.FindChild ("End");

			bambooGeneratorScript = GameObject.Find ("BambooGenerator").GetComponent<FrogGenerator> ();

			mRigidbody = GetComponent<Rigidbody> ();

			audioEffectPlayer = GetComponent<AudioEffectPlayer> ();
		}

		void StartMove () {
			Vector3 pos = transform.position;
			inMoving = true;
			startMoveTime = Time.fixedTime;

			// Example: ground at y 0 and Bottom at local y -1 give y 0.5.
			pos.y = ground.transform.position.y + -bottom.localPosition.y * 0.5f;
			transform.position = pos;
		}
	
		// Update is called once per frame
		void LateUpdate () {

			bool dead = false;

			// Swapping in DropClip makes this check fail on later frames, so the sound and
			// vibration happen once.
			if (transform.position.y < 0 && audioEffectPlayer.clip != DropClip) {
				audioEffectPlayer.clip = DropClip;
				audioEffectPlayer.Play ();

				if (Config.isVibrateEnabled) {
					Handheld.Vibrate ();
				}
			}

			// Checked in order: falling below DEAD_Y comes first, then a wall hit 1 s old, then
			// speed below DEAD_VELOCITY once 0.06 s have passed since StartMove.
			if (transform.position.y < DEAD_Y) {
				dead = true;
			} else if (mHitWall) {
				if ((Time.fixedTime - mHitWallStartTime) >= 1) {
					dead = true;
				}
			} else if (inMoving) {
				if ((Time.fixedTime - startMoveTime) >= 0.06f) {
					if (mRigidbody.velocity.magnitude < DEAD_VELOCITY) {
						dead = true;
					}
				}
			}

			if (dead) {

				Debug.Log ("Destroy bamboo: " + this.gameObject);

				// Destroy bamboo
				Destroy (this.gameObject);
				// Destroy takes effect at the end of the frame, so Reset can still read this
				// frog's position.
				bambooGeneratorScript.Reset (this);
			}
		}

		void OnCollisionEnter(Collision collision) {
			if (collision.transform.parent != null && string.Compare ("Wall", collision.transform.parent.name) == 0) {

				// Each new wall contact restarts the 1 s timer.
				mHitWall = true;
				mHitWallStartTime = Time.fixedTime;
			}
		}
	}
}
