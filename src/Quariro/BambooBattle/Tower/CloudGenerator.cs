/*
 * Spawns clouds in an endless timed loop. Each cloud starts one unit beyond a randomly chosen
 * side, at a random height relative to the camera, and is sent back across the view with a random
 * image.
 */
using UnityEngine;
using System.Collections;

namespace Quariro.BambooBattle.Tower {
	public class CloudGenerator : MonoBehaviour {
		public float maxGenerateCloudGap = 5.0f;
		public float minGenerateCloudGap = 1.0f;
		public float leftBoundary = -2.0f;
		public float rightBoundary = 2.0f;
		public float topBoundary = 12.0f;
		public float lowBoundary;
		public float defaultZ;
		public GameObject Cloud;

		private ImageDesc<Texture2D>[] mTextureDescs = {
			new ImageDesc<Texture2D> ("Frogs/cloud.png", 942, 312),
			new ImageDesc<Texture2D> ("Frogs/cloud2.png", 916, 314),
			new ImageDesc<Texture2D> ("Frogs/cloud3.png", 926, 343),
		};
	
		// Use this for initialization
		void Start () {
			StartCoroutine(GenerateCloud());
		}

		void CreateCloud() {
			Vector3 position = Vector3.zero;

			if (Random.value >= 0.5f) {
				position.x = rightBoundary + 1.0f;
			} else {
				position.x = leftBoundary - 1.0f;
			}
			// The height lies between lowBoundary and topBoundary above the main camera's y, so
			// clouds keep appearing around the view as the camera rises.
			position.y = (topBoundary - lowBoundary) * Random.value + lowBoundary + Camera.main.transform.position.y;
			position.z = defaultZ;

			GameObject cloud = Instantiate(Cloud, position, Quaternion.identity);
			CloudAnimator cloudAnimator = cloud.GetComponent<CloudAnimator>();

			// Clouds spawned on the right travel left, and clouds spawned on the left travel
			// right.
			if (position.x >= 0) {
				cloudAnimator.direction = -1;
			} else {
				cloudAnimator.direction = 1;
			}
			// Rounding Random.value × 2 picks index 1 for about half of draws, and index 0 or 2
			// for about a quarter each.
			cloudAnimator.texture = mTextureDescs[Mathf.RoundToInt(Random.value * (mTextureDescs.Length - 1))];
		}

		IEnumerator GenerateCloud() {
			// The loop ends the first time the component is found inactive. Start runs only once,
			// so re-enabling the component does not restart spawning.
			while (isActiveAndEnabled) {
				CreateCloud();
				yield return new WaitForSeconds(Random.value * (maxGenerateCloudGap - minGenerateCloudGap) + minGenerateCloudGap);
			}		
		}
	}
}
