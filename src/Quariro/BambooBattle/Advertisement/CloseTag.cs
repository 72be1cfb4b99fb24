/*
 * Handles the close tag: a released click closes the window. When the addcoins attribute parsed to
 * a positive number, it also broadcasts AddCoins with that amount to the object named Root and its
 * children.
 */
namespace Quariro.BambooBattle.Advertisement
{
	using UnityEngine;

	using PowerUI;
	using Wrench;

	/**
	 * <close addcoins="10">
	 */
	public class CloseTag : HtmlTagHandler 
	{
		private int mAddCoins;

		public override string[] GetTags()
		{
			return new string[]{"close"};
		}

		public override TagHandler GetInstance()
		{
			return new CloseTag ();
		}

		public override bool OnClick(UIEvent clickEvent)
		{
			base.OnClick(clickEvent);

			if (!clickEvent.heldDown) {

				FrogUNitroUtils.CloseWindow ();

				if (mAddCoins > 0) {

					GameObject goRoot = GameObject.Find ("Root");

					if (goRoot != null) {
						goRoot.BroadcastMessage ("AddCoins", mAddCoins);
					}
				}
			}

			return true;
		}

		public override bool OnAttributeChange (string property)
		{
			if (base.OnAttributeChange(property))
			{
				return true;
			}

			if (string.Compare (property, "addcoins") == 0) {
				// TryParse leaves 0 for text such as "abc", so a bad value grants no coins; "10"
				// gives 10.
				int.TryParse (Element ["addcoins"], out mAddCoins);
				return true;
			}

			return false;
		}
	}
}
