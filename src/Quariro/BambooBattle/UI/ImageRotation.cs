using UnityEngine;

namespace Quariro.BambooBattle.UI {
	public class ImageRotation : MonoBehaviour {
		public float RotationSpeed = 5;

		// Use this for initialization
		void Start() {
		}
		
		// Update is called once per frame
		void Update() {
			Quaternion quat = transform.rotation;
			Vector3 euler = transform.rotation.eulerAngles;
			// Turns clockwise, one full turn every RotationSpeed seconds: 72°/s at the default 5.
			euler.z -= (360 / RotationSpeed) * Time.deltaTime;
			quat.eulerAngles = euler;
			transform.rotation = quat;
		}
	}
}
