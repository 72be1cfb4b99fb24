// Stand-in for UnityEngine: Component, Behaviour, MonoBehaviour (coroutines), Transform (hierarchy and stored placement), yield instructions.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject engineOwner;

		public GameObject gameObject => engineOwner;
		public Transform transform => (object)engineOwner == null ? this as Transform : engineOwner.transform;

		public string tag
		{
			get => gameObject.tag;
			set => gameObject.tag = value;
		}

		public T GetComponent<T>() => gameObject.GetComponent<T>();

		public T[] GetComponents<T>() => gameObject.GetComponents<T>();

		public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();

		public void BroadcastMessage(string methodName) => gameObject.BroadcastMessage(methodName);

		public void BroadcastMessage(string methodName, object parameter) => gameObject.BroadcastMessage(methodName, parameter);

		public void BroadcastMessage(string methodName, SendMessageOptions options) => gameObject.BroadcastMessage(methodName, options);

		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options) => gameObject.BroadcastMessage(methodName, parameter, options);
	}

	public class Behaviour : Component
	{
		internal bool engineEnabled = true;

		public bool enabled
		{
			get => engineEnabled;
			set
			{
				engineEnabled = value;
				if (this is MonoBehaviour mb)
				{
					if (value)
					{
						Host.WakeComponent(mb);
					}
					else
					{
						mb.engineOnEnabled = false;
					}
				}
			}
		}

		public bool isActiveAndEnabled => !engineDead && engineEnabled && (object)engineOwner != null && !engineOwner.engineDead && engineOwner.activeInHierarchy;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool engineAwoken;
		internal bool engineStarted;
		internal bool engineOnEnabled;

		public Coroutine StartCoroutine(IEnumerator routine) => Host.StartCoroutine(this, routine);

		public void StopAllCoroutines() => Host.StopCoroutines(this);

		public static void print(object message) => Debug.Log(message);
	}

	// Placement is stored; world position = parent's world position + local position, world rotation likewise in Euler angles.
	public class Transform : Component, IEnumerable
	{
		internal Transform engineParent;
		internal List<Transform> engineChildren = new List<Transform>();
		Vector3 mLocalPosition;
		Quaternion mLocalRotation = Quaternion.identity;
		Vector3 mLocalScale = new Vector3(1f, 1f, 1f);

		internal void CopyFrom(Transform old)
		{
			engineParent = old.engineParent;
			engineChildren = old.engineChildren;
			mLocalPosition = old.mLocalPosition;
			mLocalRotation = old.mLocalRotation;
			mLocalScale = old.mLocalScale;
			foreach (Transform child in engineChildren)
			{
				child.engineParent = this;
			}
			if ((object)engineParent != null)
			{
				engineParent.engineChildren[engineParent.engineChildren.IndexOf(old)] = this;
			}
		}

		public Transform parent
		{
			get => engineParent;
			set => SetParent(value);
		}

		public Transform root => (object)engineParent == null ? this : engineParent.root;
		public int childCount => engineChildren.Count;

		public Transform GetChild(int index) => engineChildren[index];

		// Direct child by name (a "a/b" path walks down).
		public Transform Find(string name)
		{
			Transform t = this;
			foreach (string part in name.Split('/'))
			{
				t = t?.engineChildren.FirstOrDefault(c => c.name == part);
			}
			return t;
		}

		public Transform FindChild(string name) => Find(name);

		public Vector3 localPosition
		{
			get => mLocalPosition;
			set => mLocalPosition = value;
		}

		public Vector3 position
		{
			// The parent's rotation and scale are not applied, unlike Unity, where a child's
			// offset is rotated and scaled by its parents.
			get => (object)engineParent == null ? mLocalPosition : engineParent.position + mLocalPosition;
			set => mLocalPosition = (object)engineParent == null ? value : value - engineParent.position;
		}

		public Quaternion localRotation
		{
			get => mLocalRotation;
			set => mLocalRotation = value;
		}

		public Quaternion rotation
		{
			// Unity combines a parent's rotation with a child's by multiplying the quaternions,
			// not by adding their Euler angles.
			get => (object)engineParent == null ? mLocalRotation : Quaternion.Euler(engineParent.rotation.eulerAngles + mLocalRotation.eulerAngles);
			set => mLocalRotation = (object)engineParent == null ? value : Quaternion.Euler(value.eulerAngles - engineParent.rotation.eulerAngles);
		}

		public Vector3 eulerAngles
		{
			get => rotation.eulerAngles;
			set => rotation = Quaternion.Euler(value);
		}

		public Vector3 localScale
		{
			get => mLocalScale;
			set => mLocalScale = value;
		}

		/// <summary>
		/// Only the position is subtracted; Unity also undoes the transform's rotation and scale.
		/// </summary>
		public Vector3 InverseTransformPoint(Vector3 position) => position - this.position;

		public void SetParent(Transform parent) => SetParent(parent, true);

		public void SetParent(Transform parent, bool worldPositionStays)
		{
			Vector3 p = position;
			Quaternion r = rotation;
			engineParent?.engineChildren.Remove(this);
			engineParent = parent;
			parent?.engineChildren.Add(this);
			// Only position and rotation are kept; Unity with worldPositionStays also adjusts the
			// local scale to keep the world scale.
			if (worldPositionStays)
			{
				position = p;
				rotation = r;
			}
			if ((object)parent != null && parent.engineOwner.enginePrefab && !engineOwner.enginePrefab)
			{
				Host.MakePrefab(engineOwner);
			}
		}

		public void SetAsLastSibling()
		{
			if ((object)engineParent != null)
			{
				engineParent.engineChildren.Remove(this);
				engineParent.engineChildren.Add(this);
			}
		}

		public IEnumerator GetEnumerator() => engineChildren.ToArray().GetEnumerator();
	}

	public class YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float engineSeconds;

		public WaitForSeconds(float seconds)
		{
			engineSeconds = seconds;
		}
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour engineOwner;
		internal IEnumerator engineRoutine;
		internal double engineResumeAt;
		internal int engineResumeFrame;
		internal object engineWaitFor;
		internal bool engineDone;
	}
}
