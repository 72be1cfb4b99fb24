// Stand-in for UnityEngine.UI: UI components as plain state (texts, images, buttons, toggles, input fields, scroll rects, outlines).
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public abstract class Graphic : UIBehaviour
	{
		public virtual Color color { get; set; } = Color.white;

		public CanvasRenderer canvasRenderer => GetComponent<CanvasRenderer>() ?? gameObject.AddComponent<CanvasRenderer>();
	}

	public abstract class MaskableGraphic : Graphic
	{
	}

	public class Text : MaskableGraphic
	{
		public virtual string text { get; set; } = "";
		public int fontSize { get; set; } = 14;
		public TextAnchor alignment { get; set; }
	}

	public class Image : MaskableGraphic
	{
		public Sprite sprite { get; set; }
	}

	public class Selectable : UIBehaviour
	{
		public bool interactable { get; set; } = true;
	}

	public class Button : Selectable
	{
		public class ButtonClickedEvent : UnityEvent
		{
		}

		/// <summary>
		/// Nothing here raises onClick. Unity's Button invokes it on a pointer click or submit, so
		/// callers must call Invoke themselves.
		/// </summary>
		public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
	}

	public class Toggle : Selectable
	{
		public class ToggleEvent : UnityEvent<bool>
		{
		}

		public ToggleEvent onValueChanged = new ToggleEvent();
		bool mIsOn;

		public bool isOn
		{
			get => mIsOn;
			set
			{
				if (mIsOn != value)
				{
					mIsOn = value;
					onValueChanged.Invoke(value);
				}
			}
		}
	}

	public class InputField : Selectable
	{
		public string text { get; set; } = "";
	}

	public class ScrollRect : UIBehaviour
	{
		public RectTransform content { get; set; }
		public float horizontalNormalizedPosition { get; set; }
		public float verticalNormalizedPosition { get; set; } = 1f;

		/// <summary>
		/// Positions are only stored. Unity's ScrollRect moves content to match them.
		/// </summary>
		public Vector2 normalizedPosition
		{
			get => new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition);
			set
			{
				horizontalNormalizedPosition = value.x;
				verticalNormalizedPosition = value.y;
			}
		}
	}

	public class Shadow : UIBehaviour
	{
		public Color effectColor { get; set; } = new Color(0f, 0f, 0f, 0.5f);
	}

	public class Outline : Shadow
	{
	}
}
