/*
 * Wraps a physics-driven playing card: it caches its CardNumber, CardTurn and Rigidbody, assigns a
 * random sort priority, and forwards number and type queries. Turn starts a flip and records a
 * resting height. Once CardTurn reports the flip ended, LateUpdate eases the yaw toward a small
 * random angle from Reset, then freezes the body at that height. Init must run, directly or via
 * Start, before other calls.
 */
using UnityEngine;

namespace Quariro.BambooBattle.Poker {
public class CardController : MonoBehaviour {

	public const int GHOST_TYPE = 4;
	public const int JACK_CARD = 11, QUEEN_CARD = 12, KING_CARD = 13;

	public float yRotationTime = 0.125f;

	private CardNumber cardNumberScript;

	private CardTurn cardTurn;
	
	private float priority;

	private Rigidbody rigidbodyInstance;

	private Vector3 turnPosition;

	private float yRotation;

	private float velocity;

	public CardController() {

	}

	public float rotationTime {
		set {
			cardTurn.ROTATION_TIME = value;
		}
	}

	public void Init() {
		cardNumberScript = GetComponent<CardNumber>();
		cardTurn = GetComponent<CardTurn>();
		rigidbodyInstance = GetComponent<Rigidbody>();

		RandomPriority();
	}

	public void RandomPriority() {
		priority = Random.value;
	} 
	
	public void Reset() {
		RandomPriority();

		transform.rotation = Quaternion.identity;

		if(GetComponent<CardTurn>() != null) {
			Destroy(cardTurn);
		}
		cardTurn = gameObject.AddComponent<CardTurn>();

		// Yaw offset of 0 to 8 degrees, mirrored half the time to just under 360 (3 becomes 357),
		// so the card lands slightly askew either way.
		yRotation = Random.value * 8;
		if(Random.value > 0.5f) {
			yRotation = 360 - yRotation;
		}

		velocity = 0;

		transform.rotation = Quaternion.identity;
	}

	public void Start() {
		if(cardNumberScript == null) {
			Init();
		}
	}

	public void LateUpdate() {
		if(cardTurn.IsEndTurn() && !rigidbodyInstance.isKinematic) {
			// Snapping y to the target and going kinematic also stops the yaw easing below from
			// the next frame on.
			if(rigidbodyInstance.IsSleeping() || transform.position.y <= turnPosition.y) {
				Vector3 position = transform.position;
				rigidbodyInstance.isKinematic = true;
				position.y = turnPosition.y;
				transform.position = position;
				Debug.Log("End turn: type = " + cardNumberScript.GetCardType() + ", number = " + cardNumberScript.GetNumber() + " position: " + transform.position);
			} 
		}
		if(cardTurn.IsEndTurn() && !rigidbodyInstance.isKinematic) {
			Quaternion rotation = transform.rotation;
			Vector3 eulerAngles = rotation.eulerAngles;
			// velocity carries SmoothDampAngle's state between frames and is zeroed in Reset.
			eulerAngles.y = Mathf.SmoothDampAngle(transform.rotation.eulerAngles.y, yRotation, 
			                                      ref velocity, yRotationTime);
			rotation.eulerAngles = eulerAngles;
			transform.rotation = rotation;
		}	
	}
	
	public void SetCardNumber(int number, int type) {
		cardNumberScript.SetNumber(number, type);
	}
	
	public int GetCardNumber() {
		return cardNumberScript.GetNumber();
	}
	
	public int GetCardType() {
		return cardNumberScript.GetCardType();
	}
	
	public float GetPriority() {
		return priority;
	}
	
	public void SetPosition(Vector3 position) {
		transform.position = position;
	}
	
	public void Turn(Vector3 position) {
		Debug.Log("Start to turn: type = " + cardNumberScript.GetCardType() + ", number = " + cardNumberScript.GetNumber());
		cardTurn.Turn();
		// Only the y of this position is used, as the floor LateUpdate settles the card on.
		turnPosition = position;
	}
	
	public void Kill() {
		Destroy(gameObject);
	}

}
}
