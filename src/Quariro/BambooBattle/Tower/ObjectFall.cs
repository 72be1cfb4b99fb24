/*
 * Drops the frog when Drop is called, or on a press anywhere except the top-left area of the
 * screen.
 */
using UnityEngine;
using Quariro.Unity.Audio;

namespace Quariro.BambooBattle.Tower {
	public class ObjectFall : MonoBehaviour {
		void Update() {
			if (Input.GetMouseButtonDown(0)){
				// Mouse y counts up from the bottom, so only the left half of the top third is
				// excluded.
				if (Input.mousePosition.x >= Screen.width * 0.5f ||
				    Input.mousePosition.y < Screen.height / 3.0f * 2.0f) {
					Debug.Log(Input.mousePosition.y + ", " + Screen.height / 3.0f * 2.0f);
					Drop();
				}
            }
		}

		public void Drop() {
			Rigidbody rigidbodyInstance = GetComponent<Rigidbody>();
			
			rigidbodyInstance.isKinematic = false;
			rigidbodyInstance.velocity = Vector3.zero;
			GetComponent<AudioEffectPlayer>().Play();
			Destroy(GetComponent<FrogSway>());
			// Removing itself makes the drop happen only once.
			Destroy(this);
		}
	}
}
