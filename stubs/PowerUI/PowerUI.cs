// Stand-in for the PowerUI HTML renderer (PowerUI, Wrench, Nitro): the tag-handler base, element attributes and the UI statics; nothing is drawn.
using System.Collections.Generic;

namespace Wrench
{
	// Base of the handlers of custom markup tags: the tag names it handles and a fresh handler per element.
	public abstract class TagHandler
	{
		public abstract string[] GetTags();

		public abstract TagHandler GetInstance();

		// Called after an attribute of the element changed; true when the handler used it.
		public virtual bool OnAttributeChange(string property)
		{
			return false;
		}
	}
}

namespace PowerUI
{
	// A markup element: its attributes, and the handler told about each change.
	public class Element
	{
		readonly Dictionary<string, string> attributes = new Dictionary<string, string>();

		public Element(HtmlTagHandler handler)
		{
			Handler = handler;
		}

		public HtmlTagHandler Handler { get; private set; }

		public string this[string name]
		{
			get
			{
				string value;
				return attributes.TryGetValue(name, out value) ? value : null;
			}
			set
			{
				attributes[name] = value;
				if (Handler != null)
				{
					Handler.OnAttributeChange(name);
				}
			}
		}
	}

	public abstract class HtmlTagHandler : Wrench.TagHandler
	{
		protected HtmlTagHandler()
		{
			Element = new Element(this);
		}

		public Element Element { get; private set; }

		// Called when the element is clicked; true when the click was handled.
		public virtual bool OnClick(UIEvent clickEvent)
		{
			return false;
		}
	}

	public class UIEvent
	{
		public bool heldDown;
	}

	public class DesignSize
	{
		public DesignSize(int width, int height)
		{
			Width = width;
			Height = height;
		}

		public int Width { get; private set; }
		public int Height { get; private set; }
	}

	public static class UI
	{
		public static UnityEngine.FilterMode FilterMode;
		public static UnityEngine.FilterMode TextFilterMode;
		public static GetSecurityDomain OnGetSecurityDomain;

		// The markup on screen; null when nothing is shown.
		public static string Html { get; set; }

		public static void Destroy()
		{
			Html = null;
		}
	}
}

namespace Nitro
{
	// Decides what scripts in loaded markup may reach; the game derives its own from it.
	public class NitroDomainManager
	{
	}
}
