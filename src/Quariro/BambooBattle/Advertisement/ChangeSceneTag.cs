/*
 * Handles the changescene tag: the scenename attribute is stored whenever it changes, and a
 * released click switches to the stored scene.
 */
using UnityEngine;

using PowerUI;
using Wrench;

namespace Quariro.BambooBattle.Advertisement
{
	/**
	 * <changescene scenename="sceneName">
	 */
	public class ChangeSceneTag : HtmlTagHandler 
	{
		private string mSceneName;

		public override string[] GetTags()
		{
			return new string[]{"changescene"};
		}

		public override TagHandler GetInstance()
		{
			return new ChangeSceneTag ();
		}

		public override bool OnClick(UIEvent clickEvent)
		{
			base.OnClick(clickEvent);

			if (!clickEvent.heldDown) {

				Utils.ChangeScene (mSceneName, true);

			}

			return true;
		}

		public override bool OnAttributeChange (string property)
		{
			if (base.OnAttributeChange(property))
			{
				return true;
			}

			// The attribute name must match exactly and with the same case. Any other name returns
			// false, so this handler does not claim it.
			if (string.Compare (property, "scenename") == 0) {
				mSceneName = Element ["scenename"];
				return true;
			}

			return false;
			
		}
	}
}
