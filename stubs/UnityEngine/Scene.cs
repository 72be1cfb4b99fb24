// Stand-in for UnityEngine: scene components without simulation (camera, physics state, colliders, renderer, animator, rect transform, canvas renderer).
using System;

namespace UnityEngine
{
	public sealed class Camera : Behaviour
	{
		public float orthographicSize { get; set; } = 5f;

		// The camera on the object tagged "MainCamera".
		public static Camera main
		{
			get
			{
				GameObject go = GameObject.FindGameObjectWithTag("MainCamera");
				return go == null ? null : go.GetComponent<Camera>();
			}
		}

		// No projection here: world and screen coordinates are the same.
		public Vector3 WorldToScreenPoint(Vector3 position) => position;

		public Ray ScreenPointToRay(Vector3 position) => new Ray(new Vector3(position.x, position.y, 0f), Vector3.forward);
	}

	public struct Ray
	{
		public Ray(Vector3 origin, Vector3 direction)
		{
			this.origin = origin;
			this.direction = direction;
		}

		public Vector3 origin { get; set; }
		public Vector3 direction { get; set; }
	}

	public struct RaycastHit
	{
		public Collider collider { get; set; }
		public Transform transform => collider == null ? null : collider.transform;
	}

	public static class Physics
	{
		public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

		// Set by the host or a test: the collider a ray from the pointer hits.
		public static Collider pointerTarget;

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
		{
			bool hit = pointerTarget != null;
			hitInfo = new RaycastHit { collider = hit ? pointerTarget : null };
			return hit;
		}
	}

	public sealed class Rigidbody : Component
	{
		public bool isKinematic { get; set; }
		public Vector3 velocity { get; set; }
		public Vector3 angularVelocity { get; set; }
		public float drag { get; set; }
		public float mass { get; set; } = 1f;
		// Forces are stored, not simulated.
		public Vector3 addedForce;

		public void AddForce(Vector3 force, ForceMode mode)
		{
			addedForce += force;
		}

		public void AddForce(Vector3 force)
		{
			AddForce(force, ForceMode.Force);
		}

		public bool IsSleeping() => velocity == Vector3.zero && angularVelocity == Vector3.zero;
	}

	public class Collider : Component
	{
		public bool isTrigger { get; set; }
	}

	public sealed class BoxCollider : Collider
	{
		public Vector3 size { get; set; } = Vector3.one;
	}

	public sealed class CapsuleCollider : Collider
	{
		public float radius { get; set; } = 0.5f;
	}

	// Handed to OnCollisionEnter by the host or a test; collisions never happen by themselves.
	public class Collision
	{
		public Collision(GameObject other)
		{
			gameObject = other;
		}

		public GameObject gameObject { get; set; }
		public Transform transform => gameObject == null ? null : gameObject.transform;
	}

	public class Renderer : Component
	{
		Material mMaterial;

		public Material material
		{
			get => mMaterial ?? (mMaterial = new Material());
			set => mMaterial = value;
		}
	}

	public sealed class Animator : Behaviour
	{
		public RuntimeAnimatorController runtimeAnimatorController { get; set; }
		// The state last played (the host may seed the entry state).
		public string stateName;

		public void Play(string stateName)
		{
			this.stateName = stateName;
		}

		public void PlayInFixedTime(string stateName)
		{
			this.stateName = stateName;
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo(stateName);
	}

	public struct AnimatorStateInfo
	{
		readonly string mName;

		public AnimatorStateInfo(string name)
		{
			mName = name;
		}

		public bool IsName(string name) => mName == name;
	}

	// Anchored position is the local position's x and y; rect is centred on the pivot and sized by sizeDelta.
	public sealed class RectTransform : Transform
	{
		public RectTransform()
		{
		}

		public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);

		public Vector2 anchoredPosition
		{
			get => localPosition;
			set => localPosition = new Vector3(value.x, value.y, localPosition.z);
		}

		public Rect rect => new Rect(-sizeDelta.x / 2f, -sizeDelta.y / 2f, sizeDelta.x, sizeDelta.y);
	}

	public static class RectTransformUtility
	{
		public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
		{
			localPoint = screenPoint - (Vector2)rect.position;
			return true;
		}
	}

	public sealed class CanvasRenderer : Component
	{
		float mAlpha = 1f;

		public void SetAlpha(float alpha)
		{
			mAlpha = alpha;
		}

		public float GetAlpha() => mAlpha;
	}
}
