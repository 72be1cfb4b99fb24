/*
 * Handles the acceptitems tag: a released click sets Config.isSendItemGift and then asks for the
 * ItemMenu scene.
 */
namespace Quariro.BambooBattle.Advertisement
{
	using UnityEngine;

	using PowerUI;
	using Wrench;

	public class AcceptItemsTag : HtmlTagHandler 
	{
		private string mSceneName;

		public override string[] GetTags()
		{
			return new string[]{"acceptitems"};
		}

		public override TagHandler GetInstance()
		{
			return new AcceptItemsTag ();
		}

		public override bool OnClick(UIEvent clickEvent)
		{
			base.OnClick(clickEvent);

			// Held-down events are skipped, so only the release acts.
			if (!clickEvent.heldDown) {
				Config.isSendItemGift = true;
				Utils.ChangeScene ("ItemMenu", true);
			}

			return true;
		}
	}
}
