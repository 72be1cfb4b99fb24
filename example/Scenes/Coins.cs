// Scenes ItemMenu (item store, gifts) and EarnCoins (slot machine, video, share), and the ads manager object.
using Quariro.BambooBattle.UI;
using Quariro.BambooBattle.UI.Dialog;
using Quariro.BambooBattle.UI.Dloag;
using Quariro.BambooBattle.UI.EarnCoins;
using Quariro.BambooBattle.UI.Home;
using Quariro.BambooBattle.UI.Item;
using Quariro.Unity.Ads;
using Quariro.Unity.Ads.AdsProvider.Banner;
using Quariro.Unity.Ads.AdsProvider.Intertitial;
using Quariro.Unity.Ads.AdsProvider.Reward;
using Quariro.Unity.Audio;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
	public static partial class Scenes
	{
		// The ads manager with every provider; per type the first one listed is the default.
		public static GameObject AdsManager()
		{
			// Each provider component is added before AdsManagerV2, so all eight providers are
			// already on the object when the manager component is added; the object is built in
			// the scene itself, not as a prefab.
			GameObject ads = Obj("AdsManager");
			ads.AddComponent<FacebookBannerAdsProvider>();
			ads.AddComponent<AdmobBannerAdsProvider>();
			ads.AddComponent<FacebookAdsProvider>();
			ads.AddComponent<AdmobAdsProvider>();
			ads.AddComponent<UnityInterstitialAdsProvider>();
			ads.AddComponent<FacebookRewardAdsProvider>();
			ads.AddComponent<AdmobRewardAdsProvider>();
			ads.AddComponent<UnityRewardAdsProvider>();
			ads.AddComponent<AdsManagerV2>();
			return ads;
		}

		/// <summary>
		/// Adds a RectTransform to a new object and places it at (0, y) in anchored coordinates; y
		/// defaults to 0.
		/// </summary>
		static RectTransform CoinRect(string name, GameObject parent, float y = 0)
		{
			RectTransform rect = Obj(name, parent).AddComponent<RectTransform>();
			rect.anchoredPosition = new Vector2(0, y);
			return rect;
		}

		/// <summary>
		/// Builds a Button with the click handler attached and returns its child "Text" label, not
		/// the button. Callers that need the button object take the label's parent, as the buy
		/// dialog does.
		/// </summary>
		static Text CoinButton(string name, GameObject parent, UnityEngine.Events.UnityAction click)
		{
			Button button = Ui<Button>(name, parent);
			button.onClick.AddListener(click);
			return Ui<Text>("Text", button.gameObject);
		}

		static void BuildItemMenu()
		{
			// Builds a fresh Cloud prefab for the CloudDeployer, as the other pages do.
			Obj<CloudDeployer>("CloudDeployer").Cloud = CloudPrefab();
			GameObject canvas = Obj("Canvas");
			Ui<CoinBar>("Coins", Obj("Root", canvas)).gameObject.AddComponent<Text>();
			ItemStoreListController store = Obj<ItemStoreListController>("ItemStore", canvas);
			store.Loading = Ui<Text>("Loading", canvas).gameObject;
			store.ItemList = Obj("ItemList", canvas);
			// The list starts hidden while "Loading" shows.
			store.ItemList.SetActive(false);
			store.BuyItemDialog = BuyItemDialogPrefab();
			store.SendItemDialog = SendItemDialogPrefab();
			BackKey(canvas);
			// One icon per entry in ItemObject.TypeMap, so the store grows or shrinks with that
			// map.
			store.ItemIcons = new ItemIconController[Quariro.BambooBattle.Item.ItemObject.TypeMap.Count];
			for (int i = 0; i < store.ItemIcons.Length; i++)
			{
				// IDs and names are one-based while the array is zero-based: ItemIcons[0] is
				// "Item1" with ID 1.
				ItemIconController icon = Ui<ItemIconController>("Item" + (i + 1), store.ItemList);
				icon.ID = i + 1;
				store.ItemIcons[i] = icon;
				icon.Icon = Ui<Image>("Icon", icon.gameObject);
				icon.Number = Ui<Text>("Number", icon.gameObject);
				icon.StarIcon = Ui<Image>("StarIcon", icon.gameObject);
				// Both star sprites are loaded again for every icon from the Resources paths
				// "Item/like_star" and "Item/unlike_star".
				icon.LikeStar = Resources.Load<Sprite>("Item/like_star");
				icon.UnlikeStar = Resources.Load<Sprite>("Item/unlike_star");
				// All icons share the store's single BuyItemDialog prefab.
				icon.BuyItemDialog = store.BuyItemDialog;
				icon.gameObject.AddComponent<Button>().onClick.AddListener(icon.Buy);
			}
		}

		static GameObject BuyItemDialogPrefab()
		{
			GameObject prefab = Host.CreatePrefab("BuyItemDialog");
			BuyItemDialogController dialog = prefab.AddComponent<BuyItemDialogController>();
			dialog.Icon = Ui<Image>("Icon", prefab);
			dialog.Title = Ui<Text>("Title", prefab);
			dialog.Description = Ui<Text>("Description", prefab);
			dialog.Price = Ui<Text>("Price", prefab, false);
			dialog.PriceTag = Ui<Text>("PriceTag", prefab);
			// BuyButton and CancelButton hold the button objects, reached through the parent of
			// the label that CoinButton returns.
			dialog.BuyButton = CoinButton("BuyButton", prefab, dialog.Buy).transform.parent.gameObject;
			dialog.CancelButton = CoinButton("CancelButton", prefab, dialog.Cancel).transform.parent.gameObject;
			return prefab;
		}

		static GameObject SendItemDialogPrefab()
		{
			GameObject prefab = Host.CreatePrefab("SendItemDialog");
			SendItemController dialog = prefab.AddComponent<SendItemController>();
			// Images has exactly five slots, named "Image1" to "Image5"; the loop bound must match
			// the array length.
			dialog.Images = new Image[5];
			for (int i = 0; i < 5; i++)
			{
				dialog.Images[i] = Ui<Image>("Image" + (i + 1), prefab);
			}
			// Accept is the dialog's only button, and its label is not kept.
			CoinButton("AcceptButton", prefab, dialog.Accept);
			return prefab;
		}

		static void BuildEarnCoins()
		{
			Obj<CloudDeployer>("CloudDeployer").Cloud = CloudPrefab();
			// The ads manager is built in this scene because the banner and the video reward read
			// from it.
			AdsManager();
			GameObject canvas = Obj("Canvas");
			BackKey(canvas);
			SlotMachineController slot = Obj<SlotMachineController>("SlotMachine", canvas);
			slot.gameObject.AddComponent<AudioEffectPlayer>();
			slot.gameObject.AddComponent<BannerViewController>();
			// The lever runs down from y 0 to -300 over a bar of the same length.
			CoinRect("Bg", canvas);
			CoinRect("Gobg", canvas);
			CoinRect("BgBarStart", canvas);
			// BarEnd and BgBarEnd sit 300 below the bar's start at y 0, which gives the lever's
			// travel.
			CoinRect("BarEnd", canvas, -300);
			CoinRect("BgBarEnd", canvas, -300);
			Obj("arrow", canvas);
			Obj<CanvasRenderer>("arrow_light", canvas);
			foreach (string name in new[] { "GoBar", "SlotLine", "GetCoins" })
			{
				Obj<AudioEffectPlayer>(name, canvas);
			}
			for (int i = 0; i < 3; i++)
			{
				// Four symbols a coin gap apart, from Start down to End one gap below the last.
				CoinRollController roll = Ui<CoinRollController>("CoinRoll" + (i + 1), canvas);
				// RollIndex and the stop button's ButtonIndex both use the zero-based i, so roll
				// "CoinRoll1" pairs with "Stop1" under index 0.
				roll.RollIndex = i;
				roll.gameObject.AddComponent<AudioEffectPlayer>();
				CoinRect("Start", roll.gameObject);
				CoinRect("End", roll.gameObject, -4 * Coin.COIN_GAP);
				for (int j = 0; j < 4; j++)
				{
					CoinRect("Image" + (j + 1), roll.gameObject, -j * Coin.COIN_GAP).gameObject.AddComponent<Image>();
				}
				// A for loop's variable is shared across iterations, so without this copy every
				// stop lambda would read i after the loop (3) and call MacheinStop(3).
				int index = i;
				Button stop = Ui<Button>("Stop" + (i + 1), canvas);
				stop.gameObject.AddComponent<ButtonController>().ButtonIndex = i;
				stop.onClick.AddListener(() => slot.MacheinStop(index));
			}
			GameObject panel = Obj("Panel", canvas);
			Ui<CoinBar>("Coins", panel).gameObject.AddComponent<Text>();
			Ui<AddNumberEffect>("AddNumber", panel).gameObject.AddComponent<Text>();
			WatchVideo watch = Ui<WatchVideo>("WatchVideo", panel);
			// Each tap calls StartWatchVideo with the fixed argument "Button".
			watch.gameObject.AddComponent<Button>().onClick.AddListener(() => watch.StartWatchVideo("Button"));
			ShareToFacebookController share = Obj<ShareToFacebookController>("ShareToFacebook", canvas);
			share.ShareFBWithCoins = CoinShareButton("ShareFBWithCoins", canvas);
			share.ShareFBWithoutCoins = CoinShareButton("ShareFBWithoutCoins", canvas);
		}

		/// <summary>
		/// Makes a ShareToFacebook object whose Button calls Share, and returns its GameObject so
		/// the share controller can hold it.
		/// </summary>
		static GameObject CoinShareButton(string name, GameObject parent)
		{
			ShareToFacebook share = Ui<ShareToFacebook>(name, parent);
			share.gameObject.AddComponent<Button>().onClick.AddListener(share.Share);
			return share.gameObject;
		}
	}
}
