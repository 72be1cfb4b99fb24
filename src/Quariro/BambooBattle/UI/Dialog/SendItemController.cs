/*
 * Gift dialog that, in Start, puts the icons of five item types onto Images in order and starts a
 * gift purchase of those items through Utils.PurchaseItems, passing the stored reload action.
 */
namespace Quariro.BambooBattle.UI.Dialog
{
	using Quariro.Unity.UI.Dialog;
	using UnityEngine.UI;
	using Quariro.BambooBattle.Item;
	using System.Collections.Generic;
	using Quariro.BambooBattle.Cloud;
	using System;

	public class SendItemController : DialogController
	{
		public Image[] Images;

		List<ItemObject> mItemTypes = new List<ItemObject> ();

		System.Action mReloadAction;

		public void Start(){
			var itemTypes = new List<IType> ();

			itemTypes.Add (new TypeTowerMoveFast ());
			itemTypes.Add (new TypeDetonateBombs ());
			itemTypes.Add (new TypeCaveLizard ());
			itemTypes.Add (new TypePushWall ());
			itemTypes.Add (new TypePokerJoker ());

			IType type;

			int index = 0;

			// Images may hold at most five entries, because index walks itemTypes once per image.
			foreach (Image image in Images) {
				type = itemTypes [index];
				image.sprite = type.icon;
				mItemTypes.Add (new ItemObject (type));
				index++;
			}

			// mReloadAction is read only here, so reloadAction must be set before Start runs.
			Utils.PurchaseItems (mItemTypes,0,isGift: true,itemIconController:null,action: mReloadAction);
		}

		public void Accept(){
			DelayDestroy ();
		}

		public Action reloadAction {
			set {
				mReloadAction = value;
			}
		}
	}
}
