/*
 * Detects a pull-down gesture on a scroll view. If the pointer is released more than ReloadY local
 * units below where it was pressed while the view is at its top, a Reload message is broadcast to
 * Root and its children.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Quariro.BambooBattle.UI
{
	public class ReloadDrag : MonoBehaviour, IPointerUpHandler, IPointerDownHandler 
	{
		public GameObject Root;
		public float ReloadY = 140;

		private RectTransform mTransform;
		private Vector2 mPosition;
		private ScrollRect mScrollRect;

		protected void Start()
		{
			mTransform = GetComponent<RectTransform>();
			mScrollRect = GetComponent<ScrollRect>();
		}

		public void OnPointerDown(PointerEventData eventData) 
		{
			mPosition = eventData.position;
			RectTransformUtility.ScreenPointToLocalPointInRectangle(mTransform, eventData.position, null, out mPosition);
		}
		
		public void OnPointerUp(PointerEventData eventData) 
		{
			Vector2 position;
			RectTransformUtility.ScreenPointToLocalPointInRectangle(mTransform, eventData.position, null, out position);
			float diff = mPosition.y - position.y;

			// Pressed at y 300 and released at y 100 gives diff 200, which is above the default
			// 140.
			if(diff > ReloadY && mScrollRect.verticalNormalizedPosition >= 1)
			{
				Root.BroadcastMessage("Reload");
			}
		}
	}
}
