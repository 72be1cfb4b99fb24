/*
 * Drifts a cloud sideways at a speed picked once at start, and destroys it once it has fully
 * passed the boundary on the side it is heading to. The texture setter sizes the cloud to match
 * its image before swapping the texture.
 */
using UnityEngine;

namespace Quariro.BambooBattle.Tower {
	public class CloudAnimator : MonoBehaviour {
		private float mMoveSpeed;
		public float maxMoveSpeed = 1.0f;
		public float minMoveSpeed = 0.25f;
		public float leftBoundary = -2.0f;
		public float rightBoundary = 2.0f;
		private float mMoveDirection = 1.0f;



		// Use this for initialization
		void Start () {
			// The speed is uniform between minMoveSpeed and maxMoveSpeed. With the defaults, a
			// draw of 0.5 gives 0.5 × 0.75 + 0.25 = 0.625 units per second.
			mMoveSpeed = Random.value * (maxMoveSpeed - minMoveSpeed) + minMoveSpeed;
		}

		public ImageDesc<Texture2D> texture {
			set {
				Vector3 tempVector = transform.localScale;

				// Y becomes the image's height/width, e.g. 312/942 ≈ 0.331 for cloud.png; then x,
				// y and z are all multiplied by the same fixed factor.
				tempVector.y = (float) value.height / (float) value.width;
				tempVector *= 2.544444444f;

				transform.localScale = tempVector;
				GetComponent<TPHelper>().SwitchTexture(value.path);
			}
		}
		
		// Update is called once per frame
		void Update () {
			bool shouldDestory = false;
			Vector3 position = transform.position;
			
			// Any direction below 1, such as the -1 set by CloudGenerator, counts as leftward.
			if (mMoveDirection >= 1.0f) {
				// The half width is added so the cloud is removed only once it is entirely past
				// the boundary.
				if (transform.position.x >= transform.localScale.x * 0.5f + rightBoundary) {
					Destroy(gameObject);	
					shouldDestory = true;
				}				
			} else {
				if (transform.position.x <= -transform.localScale.x * 0.5f + leftBoundary) {
					Destroy(gameObject);
					shouldDestory = true;
				}
			}
			if (! shouldDestory) {
				position.x += mMoveSpeed * Time.deltaTime * mMoveDirection;
				transform.position = position;
			}
		}

		public float direction {
			set {
				mMoveDirection = value;
			}
		}
	}

}
