/*
 * Runs one frog from spawn to rest. The generator gives it its images, scale and sway speed. Each
 * physics step it plays a falling sound once the frog drops more than a unit below its start, and
 * decides whether it has landed, fallen past deadY, or is still in play. A landing is reported
 * through OnFrogDead and freezes the frog. A fall either ends the game or, with an extra try or in
 * local mode, reports a drop and destroys the frog.
 */
using UnityEngine;
using Quariro.Unity;
using Quariro.Unity.Audio;

namespace Quariro.BambooBattle.Tower {
	public class FrogController : MonoBehaviour {
		public GameObject GameOver;
		public float eyeMouthScale = 1.0f;
		private Rigidbody rigidbodyInstance;
		/// <summary>
		/// SetScale overwrites this with half the scaled height.
		/// </summary>
		private float deadY = 0.39f; 
		private bool dead;
		private GameObject collidedBamboo;
		private FrogGenerator bambooGeneratorScript;
		private FrogSway bambooSway;
		public AudioClip FallingClip;
		float initialY;
		AudioEffectPlayer audioEffectPlayer;

		public GameObject AngelCircle;
		
		// Use this for initialization
		void Start () {
			GameObject bambooGenerator = GameObject.Find("BambooGenerator");
			bambooGeneratorScript = bambooGenerator.GetComponent<FrogGenerator>();
			rigidbodyInstance = GetComponent<Rigidbody>();
			bambooSway = GetComponent<FrogSway>();
			rigidbodyInstance.angularVelocity = Vector3.zero;
			transform.rotation = Quaternion.identity;
			audioEffectPlayer = GetComponent<AudioEffectPlayer>();
		}
		
		public void SetInitialY(float y) {
			initialY = y;
		}

		public void SetEyeImage(ImageDesc<Texture> referenceImage, ImageDesc<Texture> image) {
			GameObject eye = QuariroUtils.FindDescendant(gameObject, "Eye");
			Vector3 scale = new Vector3(0, 0, 1);

			// The width ratio to the reference image sets x, and y follows the image's own aspect
			// so it is not distorted.
			scale.x = (float) image.width /  referenceImage.width;
			scale.y = scale.x * ((float)image.height / image.width);
			scale *= eyeMouthScale;
			
			eye.transform.localScale = scale;
			eye.GetComponent<TPHelper>().SwitchTexture(image.path);
		}

		public void SetMouthImage(ImageDesc<Texture> referenceImage, ImageDesc<Texture> image) {
			GameObject mouth = QuariroUtils.FindDescendant(gameObject, "Mouth");
			Vector3 scale = new Vector3(0, 0, 1);
		
			// Mouth3 (60×115) against Mouth4 (228×114) gives x ≈ 0.263 and y ≈ 0.504, before
			// eyeMouthScale is applied.
			scale.x = (float)image.width / referenceImage.width;
			scale.y = scale.x * ((float) image.height / image.width);
			scale *= eyeMouthScale;
			
			mouth.transform.localScale = scale;
			mouth.GetComponent<TPHelper>().SwitchTexture(image.path);	
		}

		public void SetBodyImage(ImageDesc<Texture> image) {
			GameObject body = QuariroUtils.FindDescendant(gameObject, "Body");

			body.GetComponent<TPHelper>().SwitchTexture(image.path);
		}

		void FixedUpdate() {
			// A total of one means this is the base frog, which may rest at deadY instead of
			// counting as a fall.
			bool haveNoOtherFrogs = (bambooGeneratorScript.GetTotalBamboosCount() == 1);

			// The clip stays FallingClip once set, so checking it keeps the sound and vibration
			// from repeating on every step.
			if (initialY - transform.position.y > 1.0f && audioEffectPlayer.clip != FallingClip) {
				audioEffectPlayer.clip = FallingClip;
				audioEffectPlayer.Play();

				if (Config.isVibrateEnabled) {
					Handheld.Vibrate();
				}
			}

			if (transform.position.y <= deadY) {
				if (haveNoOtherFrogs) {
					Vector3 position = transform.position;

					position.y = deadY;
					transform.position = position;
					dead = true;
				} else {
					if (!Config.isLocalGameMode && !bambooGeneratorScript.isHasMoreOneTry) {
						// Destroy takes effect at the end of the frame, so the rest of this step
						// still runs with dead false.
						Destroy(this);

						bambooGeneratorScript.OnGameOver();
					} else {
						// The whole frog is destroyed, and the return keeps the code below from
						// touching it.
						bambooGeneratorScript.OnLocalFrogDroped(gameObject);
						dead = true;
						Destroy(this.gameObject);
						return;
					}
				}
			}

			// The drop removes FrogSway, so a sleeping rigidbody after that means the frog has
			// settled on the stack.
			if (GetComponent<FrogSway>() == null) {
				if (GetComponent<Rigidbody>().IsSleeping()) {
					dead = true;
				}
			}

			if (dead) {
				// Kinematic keeps the landed frog fixed; removing this controller stops any
				// further checks on it.
				rigidbodyInstance.isKinematic = true;
				bambooGeneratorScript.OnFrogDead(gameObject);
				Destroy(this);
				Destroy(AngelCircle);
			} else {
				
				// Keeps the circle's visibility in step with the generator's extra-try flag while
				// the frog is in play.
				if (bambooGeneratorScript.isHasMoreOneTry && AngelCircle.activeSelf == false) {
					AngelCircle.SetActive(true);
				
				} else if (bambooGeneratorScript.isHasMoreOneTry == false && AngelCircle.activeSelf) {
					AngelCircle.SetActive(false);
				}
			}
		}

		public void SetMoveSpeedFactor(float factor) {
			GetComponent<FrogSway>().SetMoveSpeedFactor(factor);
		}

		public void SetScale(float scale) {
			Vector3 tempVector = transform.localScale;

			tempVector.x *= scale;
			tempVector.y *= scale;
			transform.localScale = tempVector;

			// The death line tracks the frog's size: it sits at half the scaled height.
			deadY = transform.localScale.y * 0.5f;
		}

		public void Drop() {
			ObjectFall objectFallSystem = GetComponent<ObjectFall>();
			// ObjectFall removes itself on its first drop, so later calls do nothing.
			if (objectFallSystem != null) {
				objectFallSystem.Drop();
			}
		}

		public void OnCollisionEnter(Collision other){
			if (!dead) {
				collidedBamboo = other.gameObject;
			}
		}
	}
}
