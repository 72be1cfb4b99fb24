/*
 * Exercises the coin and item screens end to end. Each test signs in at Home and loads a scene. It
 * presses buttons by calling their onClick through Host, then reads the user's row and the Item
 * rows back from the Parse store to check what was saved. Spin plays the slot machine by faking a
 * lever drag through the static Input state and stopping each reel on a chosen symbol. Ad tests
 * pick a provider with ParseConfig weights set before sign-in and steer the ad stubs through
 * static flags, which finally blocks put back.
 */
using System;
using System.Linq;
using Example;
using Parse;
using Quariro.BambooBattle;
using Quariro.BambooBattle.Cloud;
using Quariro.BambooBattle.UI;
using Quariro.BambooBattle.UI.Dloag;
using Quariro.BambooBattle.UI.EarnCoins;
using Quariro.BambooBattle.UI.Item;
using Quariro.Unity;
using Quariro.Unity.Ads.AdsProvider.Intertitial;
using GoogleMobileAds.Api;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using Xunit;
using static Game.Tests.World;

namespace Game.Tests
{
	/// <summary>
	/// xUnit runs the classes of one collection one at a time, so these tests never run in parallel
	/// with the other World classes that share the same static state.
	/// </summary>
	[Collection("World")]
	public class CoinsTests
	{
		// Signs in at Home (setup runs before the first frame, e.g. to configure the cloud).
		static GameUser SignIn(Action setup = null)
		{
			Program.Start("Home");
			setup?.Invoke();
			SignedIn();
			return Utils.GetGameUser();
		}

		static void Open(string scene)
		{
			Host.LoadScene(scene);
			// Five frames give the newly loaded scene time to create and start its objects before
			// a test looks them up by name.
			Host.RunFrames(5);
		}

		static T Find<T>(string name) => GameObject.Find(name).GetComponent<T>();

		static void Click(string name)
		{
			// Five frames follow the click so that work it starts can advance before the caller
			// asserts.
			Host.Invoke(() => Find<Button>(name).onClick.Invoke());
			Host.RunFrames(5);
		}

		/// <summary>
		/// Reads the saved row rather than the in-memory GameUser, so asserts check what actually
		/// reached the store.
		/// </summary>
		static ParseObject Stored(GameUser user) => ParseUser.Query.GetAsync(user.objectId).Result;

		/// <summary>
		/// Each Item row becomes type * 100 + count, sorted by type; one row of type 3 with count 1
		/// gives 301, so { 301 } means exactly that single row exists.
		/// </summary>
		static int[] StoredItems() => new ParseQuery<ParseObject>("Item").FindAsync().Result.OrderBy(i => i.Get<int>("type")).Select(i => i.Get<int>("type") * 100 + i.Get<int>("count")).ToArray();

		/// <summary>
		/// First throws when no icon has the id, which fails the test instead of returning null.
		/// </summary>
		static ItemIconController Icon(int id) => UnityEngine.Object.FindObjectsOfType<ItemIconController>().First(i => i.ID == id);

		// Pulls the lever down the whole bar and lets go, then stops each reel when it shows the wanted symbol.
		static void Spin(params int[] symbols)
		{
			Host.Invoke(() =>
			{
				// The press starts at y = 0 and the mouse then moves to y = -300, which drags the
				// lever down the bar before the release.
				Input.mousePosition = Vector3.zero;
				Find<SlotMachineController>("SlotMachine").OnGoPointerDown();
			});
			Input.mousePosition = new Vector3(0, -300, 0);
			Host.RunFrame();
			// Button 0 counts as released for one frame only; clearing it keeps later frames from
			// seeing a second release.
			Input.mouseButtonsUp.Add(0);
			Host.RunFrame();
			Input.mouseButtonsUp.Clear();
			for (int i = 0; i < 3; i++)
			{
				CoinRollController roll = Find<CoinRollController>("CoinRoll" + (i + 1));
				// symbols needs at least three entries, one per reel; each reel gets up to 3
				// seconds to show its symbol before its Stop button is pressed.
				Assert.True(Host.RunUntil(() => roll.type == symbols[i], 3));
				Click("Stop" + (i + 1));
			}
			Host.RunSeconds(3);
		}

		[Fact]
		public void ItemMenuBuysAnItemForItsPriceAndListsIt()
		{
			GameUser user = SignIn();
			Open("ItemMenu");
			Click("Item3");
			Click("BuyButton");
			Assert.Equal(0, Stored(user).Get<int>("coin"));
			Assert.Equal(new[] { 301 }, StoredItems());
			Assert.Equal(1, Icon(3).count);
			Click("Item3");
			// A second tap on the owned item opens the dialog showing the price but without a
			// BuyButton.
			Assert.True(Find<BuyItemDialogController>("BuyItemDialog(Clone)").Price.gameObject.activeSelf);
			Assert.Null(GameObject.Find("BuyButton"));
			// Reopening the menu shows that the count of 1 is loaded again, not only kept from the
			// purchase.
			Open("ItemMenu");
			Assert.Equal(1, Icon(3).count);
			Assert.Equal(0, Icon(4).count);
			// The item is used up on another device (its row goes), then the list reloads.
			new ParseQuery<ParseObject>("Item").FirstAsync().Result.DeleteAsync().Wait();
			Host.Invoke(() => Find<ItemStoreListController>("ItemStore").Reload());
			Host.RunFrames(5);
			Assert.Equal(0, Icon(3).count);
		}

		[Fact]
		public void FourItemStarsGiveAFreeGift()
		{
			GameUser user = SignIn();
			// With numBattles set to 4 before the menu opens, the dialog opens as a gift, and
			// buying it leaves the stored coins at 1000.
			Host.Invoke(() => user.numBattles = 4);
			Open("ItemMenu");
			Assert.True(UnityEngine.Object.FindObjectOfType<BuyItemDialogController>().isGift);
			Click("BuyButton");
			Assert.Equal(1000, Stored(user).Get<int>("coin"));
			Assert.Equal(0, Stored(user).Get<int>("numItemStars"));
			Assert.Single(StoredItems());
		}

		[Fact]
		public void SendItemGiftGivesFiveItems()
		{
			GameUser user = SignIn();
			Config.isSendItemGift = true;
			Open("ItemMenu");
			// Five rows, one each of types 1, 4, 6, 8 and 11; the coins stay at 1000.
			Assert.Equal(new[] { 101, 401, 601, 801, 1101 }, StoredItems());
			Assert.Equal(1, Icon(11).count);
			Assert.True(Stored(user).Get<bool>("isSendItemGift"));
			Assert.Equal(1000, user.coins);
		}

		[Fact]
		public void SlotMachinePaysThreeAlikeByTheTable()
		{
			GameUser user = SignIn();
			Open("EarnCoins");
			Spin(0, 0, 0);
			// Three of symbol 0 show +1500, and the stored coins reach 2500 only after the extra
			// Stop3 press and the wait.
			Assert.Equal("+1500", Find<Text>("AddNumber").text);
			Click("Stop3");
			Host.RunSeconds(3);
			Assert.Equal(2500, Stored(user).Get<int>("coin"));
		}

		[Fact]
		public void SlotMachineWithoutAMatchShowsNothingWon()
		{
			GameUser user = SignIn();
			Open("EarnCoins");
			Spin(2, 1, 0);
			Assert.Equal("+0", Find<Text>("AddNumber").text);
			Assert.Equal(1000, user.coins);
		}

		[Fact]
		public void WatchVideoAddsFiveThousandCoins()
		{
			GameUser user = SignIn(() => ParseConfig.Set("AdWeight_Reward_Unity", 1));
			Open("EarnCoins");
			int shown = Advertisement.showCount;
			Click("WatchVideo");
			Assert.Equal(shown + 1, Advertisement.showCount);
			Assert.Equal("+5000", Find<Text>("AddNumber").text);
			Assert.Equal(6000, Stored(user).Get<int>("coin"));
		}

		[Fact]
		public void VideoSymbolWithNoAdReadyShowsTheWarning()
		{
			GameUser user = SignIn(() => ParseConfig.Set("AdWeight_Reward_AdMob", 1));
			Open("EarnCoins");
			// With only AdMob weighted and no ad ready, the button starts disabled, and symbol 3
			// on the first reel shows the failure message.
			Assert.False(Find<Button>("WatchVideo").interactable);
			Spin(3, 0, 0);
			Assert.Equal(QuariroUtils.GetMessageBundle().Get("watch_video_fail"), Find<Text>("AddNumber").text);
			Assert.Equal(1000, user.coins);
		}

		// AdMob on an iPhone asks for its iOS units; a video closed before its reward pays nothing.
		[Fact]
		public void AdMobOnIPhoneLoadsTheIOSUnitsAndPaysOnlyAWatchedVideo()
		{
			try
			{
				// Both statics outlive this test, so the finally block restores them even when an
				// assert fails.
				Application.platform = RuntimePlatform.IPhonePlayer;
				RewardBasedVideoAd.watchedToEnd = false;
				GameUser user = SignIn(() =>
				{
					ParseConfig.Set("AdWeight_Reward_AdMob", 1);
					ParseConfig.Set("Admob_Interstitial__IsEnable", true);
				});
				Open("EarnCoins");
				Assert.Equal("YOUR_ADMOB_IOS_AD_UNIT_ID", RewardBasedVideoAd.Instance.AdUnitId);
				AdmobAdsProvider interstitial = Find<AdmobAdsProvider>("AdsManager");
				Host.Invoke(interstitial.init);
				Assert.Equal("YOUR_ADMOB_IOS_AD_UNIT_ID", ((InterstitialAd)typeof(AdmobAdsProvider).GetField("interstitial", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(interstitial)).AdUnitId);
				Assert.True(Find<Button>("WatchVideo").interactable);
				// With watchedToEnd false the video closes unrewarded, so the stored coins stay at
				// 1000.
				Click("WatchVideo");
				Assert.Equal(1000, Stored(user).Get<int>("coin"));
			}
			finally
			{
				Application.platform = RuntimePlatform.Android;
				RewardBasedVideoAd.watchedToEnd = true;
			}
		}

		[Fact]
		public void AdsManagerMovesToTheNextProviderWhenOneFailsToLoad()
		{
			try
			{
				GameUser user = SignIn(() =>
				{
					ParseConfig.Set("AdWeight_Reward_Unity", 1);
					// The Unity provider fails to load, yet the button stays usable and showCount
					// does not change, while the coins still rise to 6000, so another provider
					// played and paid.
					Advertisement.filled = false;
				});
				Open("EarnCoins");
				Assert.True(Find<Button>("WatchVideo").interactable);
				int shown = Advertisement.showCount;
				Click("WatchVideo");
				Assert.Equal(shown, Advertisement.showCount);
				Assert.Equal(6000, Stored(user).Get<int>("coin"));
			}
			finally
			{
				Advertisement.filled = true;
			}
		}

		// J31: a share a month after the last one pays; a second share the same day does not.
		[Fact]
		public void ShareToFacebookPaysOnceADay()
		{
			GameUser user = SignIn();
			user.lastShareToFBTime = DateTime.Now.AddMonths(-1);
			Open("EarnCoins");
			ShareToFacebookController share = UnityEngine.Object.FindObjectOfType<ShareToFacebookController>();
			Click("ShareFBWithCoins");
			// The share stamps today's date and hides the paying button; after the second share
			// the coins are still 6000, so only the first share paid.
			Assert.Equal(DateTime.Now.Date, Stored(user).Get<DateTime>("lastShareToFBTime").Date);
			Assert.False(share.ShareFBWithCoins.activeSelf);
			Click("ShareFBWithoutCoins");
			Assert.Equal(6000, Stored(user).Get<int>("coin"));
		}
	}
}
