using UnityEngine;

namespace Quariro.Unity.Animations
{
	/// <summary>
	/// Inspector anchor for an Animator's animation events; nothing in the game calls it.
	/// </summary>
	public class AnimatorEvent : MonoBehaviour
	{
	}
}
