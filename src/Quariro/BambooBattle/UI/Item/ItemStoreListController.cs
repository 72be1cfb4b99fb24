/*
 * Store page that loads the player's owned item counts from the Parse Item class and writes them
 * onto the icons, which are mapped by ID. Results arrive off the main thread and are applied
 * through MainActionQueue. A query id guards each reply, so a stale reply, or one arriving after
 * the page is destroyed, is dropped. After a successful load the page may show a pending gift
 * dialog or offer a random gift.
 */
using UnityEngine;
using Quariro.Unity.UI;
using UnityEngine.UI;
using Parse;
using System.Collections.Generic;
using System;
using Quariro.Unity;
using Quariro.BambooBattle.UI.Dialog;
using Quariro.BambooBattle.UI.Dloag;

namespace Quariro.BambooBattle.UI.Item
{
	public class ItemStoreListController : PageController {
		
		public delegate void OnStartGameHandle();
		
		private MainActionQueue mActionQueue;

		public GameObject TemporalAudioPlayerObject;

		public GameObject Loading;

		public GameObject YesOrNoDialog;

		public GameObject ItemList;

		public GameObject BuyItemDialog;

		public GameObject SendItemDialog;
		
		public ItemIconController[] ItemIcons;
		
		private Dictionary<int, ItemIconController> mItemIconMap = new Dictionary<int, ItemIconController>();
	
		private Guid mQueryId = Guid.Empty;

		/// <summary>
		/// Picks one icon at random from the ID map, for example index 2 of 5, and opens the buy
		/// dialog in gift mode for that item.
		/// </summary>
		private void SendGift(){
			var values = new List<ItemIconController>(mItemIconMap.Values);
			var randomIndex = QuariroUtils.RandomIndex(values.Count);
			var buyItemDialogController = QuariroUtils.ShowDialog(BuyItemDialog).GetComponent<BuyItemDialogController>();
			buyItemDialogController.isGift = true;
			buyItemDialogController.itemIconController = values[randomIndex];
		}

		public void DoQuery() {
			Loading.GetComponent<Text>().text = mMessageBundle.Get("loading");
			Loading.SetActive(true);

			// Items with count 0 are not fetched, so every icon is set to 0 before the results are applied.
			var query = new ParseQuery<ParseObject>("Item")
				.WhereEqualTo("owner", mGameUser.parseObject)
				.WhereGreaterThanOrEqualTo("count", 1);

			// Each query gets a new id, captured in qid. A later DoQuery or OnDestroy replaces
			// mQueryId, so this reply is then ignored.
			mQueryId = Guid.NewGuid();
			var qid = mQueryId;
			query.FindAsync().ContinueWith(t => {
				if(!t.IsCanceled && !t.IsFaulted){
					mActionQueue.InvokeLater(()=>{
						if(qid == mQueryId){
						    var items = t.Result;

							
						    ItemList.SetActive(true);

						    int type;
						    int count;
						    foreach (var icon in mItemIconMap.Values)
						    {
							    icon.count = 0;
						    }
						    foreach (var item in items)
						    {
							    type = item.Get<int>("type");
							    count = item.Get<int>("count");

							    if (mItemIconMap.ContainsKey(type))
							    {
								    mItemIconMap[type].count = count;
							    }
						    }
						    Loading.SetActive(false);
							

							// A pending gift flag from Config takes priority and is cleared once
							// shown. Otherwise a random gift is offered when no send dialog exists
							// and the player has at least 4 item stars.
							if(Config.isSendItemGift){
								
								QuariroUtils.ShowDialog(SendItemDialog).GetComponent<SendItemController>().reloadAction = Reload;
								Config.isSendItemGift = false;
								mGameUser.isSendItemGift = true;

							}else if(FindObjectOfType<SendItemController>() == null && mGameUser.numItemStars >= 4){
								SendGift();
							}
							
						}else{
							Debug.LogWarning("Invalid queryid: "+qid);
						}
					});
				}else{
					mActionQueue.InvokeLater(()=>{
						if(qid == mQueryId){
							Loading.GetComponent<Text>().text = mMessageBundle.Get("no_network_title");
						}
					});
				}
			});
		}
		
		protected override void ReadyStart ()
		{
			mActionQueue = GameObject.FindGameObjectWithTag("Cloud").GetComponent<MainActionQueue>();
			foreach(var itemIconController in ItemIcons){
				// Dictionary.Add throws on a duplicate key, so every icon in ItemIcons needs a
				// distinct ID.
				mItemIconMap.Add(itemIconController.ID, itemIconController);
			}
		
			Reload();
		}
	
		public void Reload(){
			DoQuery();
		}
		
		
    	protected override void OnDestroy ()
		{
			base.OnDestroy ();
			mQueryId = Guid.NewGuid();
		}
    }		
}
