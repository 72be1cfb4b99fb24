/*
 * Sways a frog back and forth above the stack until it is dropped. Start places it on top of the
 * last landed frog, or just under the ceiling if there is none, at a random edge. Update then
 * bounces it between the edges. The generator calls SetMoveSpeedFactor right after spawning,
 * before any Update uses the speeds.
 */
using UnityEngine;

namespace Quariro.BambooBattle.Tower {
	public class FrogSway : MonoBehaviour {
		private float currentMoveSpeed;
		public float leftBoundary = -2.0f;
		public float rightBoundary = 2.0f;
		public float moveSpeed = 4;
		float direction = 1.0f;

		private float mTripleMoveSpeed;
		private float[] moveSpeeds;

		FrogGenerator mFrogGenerator;
		
		// Use this for initialization
		void Start () {
			Transform deadBamboo = GameObject.Find("Ceil").GetComponent<CeilMove>().GetDeadBambooTransform();
			Camera mainCamera = GameObject.Find("MainCamera").GetComponent<Camera>();
			GameObject ceil = GameObject.Find("Ceil");
			Rigidbody bambooRigidbody = GetComponent<Rigidbody>();
			Vector3 temporaryVector = transform.position;
			
			if (deadBamboo != null) {
				// Puts the centre one half-height above the top of the last landed frog.
				temporaryVector.y = deadBamboo.position.y + deadBamboo.localScale.y * 0.5f + transform.localScale.y * 0.5f;
			} else {
				temporaryVector.y = ceil.transform.position.y - transform.localScale.y * 0.5f;
			}
			// Kinematic, so gravity does not act while the frog sways.
			bambooRigidbody.isKinematic = true;
			leftBoundary = -mainCamera.orthographicSize * 0.5f;
			rightBoundary = mainCamera.orthographicSize * 0.5f;
			if (Random.value >= 0.5) {
				direction *= -1.0f;
				// Starting at the right edge means moving left first.
				temporaryVector.x = rightBoundary;
			} else {
				temporaryVector.x = leftBoundary;
			}
			// This height is what FrogController compares against to trigger the falling sound.
			GetComponent<FrogController>().SetInitialY(temporaryVector.y);
			transform.position = temporaryVector;

			mFrogGenerator = FindObjectOfType<FrogGenerator>();
		}
		
		// Update is called once per frame
		void Update () {
			Vector3 position = transform.position;
			float cacheMoveSpeed;

			if (mFrogGenerator.isHasMoveFast) {
				cacheMoveSpeed = mTripleMoveSpeed;
			} else {
				cacheMoveSpeed = currentMoveSpeed;
			}
			
			position.x += direction * Time.deltaTime * cacheMoveSpeed;
			// Overshoot is clamped to the edge and the direction is reversed.
			if (position.x >= rightBoundary) {
				position.x = rightBoundary;
				direction = -1.0f;
			} else if (position.x <= leftBoundary) {
				position.x = leftBoundary;
				direction = 1.0f;
			}
			transform.position = position;
		}

		public void SetMoveSpeedFactor(float factor) {
			currentMoveSpeed = moveSpeed / factor;
			// Three times the normal speed: moveSpeed 4 with factor 0.64 gives 6.25 normally and
			// 18.75 under move-fast.
			mTripleMoveSpeed = moveSpeed / (factor / 3.0f);
		}
	}
}
