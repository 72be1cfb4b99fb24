using System.Collections.Generic;
using System.Linq;
using Example;
using Facebook.Unity;
using Parse;
using Quariro.BambooBattle;
using Quariro.BambooBattle.Cloud;
using Quariro.BambooBattle.UI;
using Quariro.Unity;
using Quariro.Unity.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static Game.Tests.World;

namespace Game.Tests
{
	[Collection("World")]
	public class SocialTests
	{
		// A fresh world where "Me" (Facebook logged out) signs in on Home; users() stores other users first.
		static GameUser SignIn(System.Action users = null)
		{
			FB.LogOut();
			Program.Start("Home");
			PlayerPrefs.SetString(Config.KEY_PLAYER_DISPLAY_NAME, "Me");
			users?.Invoke();
			SignedIn();
			Host.RunFrames(5);
			return Utils.GetGameUser();
		}

		static GameUser SignIn(string scene, System.Action users = null)
		{
			GameUser me = SignIn(users);
			Host.LoadScene(scene);
			Host.RunFrames(5);
			return me;
		}

		static ParseObject User(string name, int score, string protocol = "1.13", bool robot = false)
		{
			ParseObject user = new ParseObject("_User") { ["username"] = "u-" + name, ["displayName"] = name, ["score"] = score, ["coin"] = 1000, ["numBattles"] = 0, ["state"] = 1, ["networkProtocolVersion"] = protocol };
			if (robot)
			{
				user["isRobot"] = true;
				user["photo"] = "https://photos.example/" + name + ".png";
			}
			user.SaveAsync().Wait();
			return user;
		}

		static void Click(string name)
		{
			Host.Invoke(() => GameObject.Find(name).GetComponent<Button>().onClick.Invoke());
			Host.RunFrames(5);
		}

		static IEnumerable<Transform> Rows => GameObject.Find("listview").transform.Cast<Transform>();

		static Transform Row(string name) => Rows.First(r => r.Find("username").GetComponent<Text>().text == name);

		static string[] Names => Rows.Select(r => (r.Find("Rank") == null ? "" : r.Find("Rank").GetComponent<Text>().text + " ") + r.Find("username").GetComponent<Text>().text).ToArray();

		// A user's tap on a row button.
		static void Tap(Transform row, string button)
		{
			Assert.True(row.Find(button).gameObject.activeSelf);
			Host.Invoke(() => row.Find(button).GetComponent<PointerClickController>().OnPointerUp(new PointerEventData()));
			Host.RunFrames(5);
		}

		static string[] StoredFriends(GameUser me) => ParseUser.Query.GetAsync(me.objectId).Result.GetRelation<ParseObject>("friends").Query.Include("user").FindAsync().Result
			.Select(f => f.Get<ParseUser>("user").Get<string>("displayName")).OrderBy(n => n).ToArray();

		static void Search(string text)
		{
			Host.Invoke(() => GameObject.Find("searchField").GetComponent<InputField>().text = text);
			Click("searchButton");
		}

		static string[] Toasts => Object.FindObjectsOfType<ToastController>().Select(t => t.TextComponent.text).ToArray();

		static string Scene => SceneManager.GetActiveScene().name;

		static void ClickTag(PowerUI.HtmlTagHandler tag, string attribute = null, string value = null)
		{
			Host.Invoke(() =>
			{
				if (attribute != null)
				{
					tag.Element[attribute] = value;
				}
				tag.OnClick(new PowerUI.UIEvent());
			});
			Host.RunFrames(5);
		}

		// J33: search by name (an empty field keeps the list), add a friend (Friends row + relation), the friend list
		// shows the friend ready to fight, and a user with an older protocol gets the upgrade reminder push.
		[Fact]
		public void FriendListSearchesAddsFriendsAndRemindsUpgrade()
		{
			ParseObject old = null;
			GameUser me = SignIn("FriendList", () =>
			{
				User("Anna", 10);
				User("Dan", 20);
				old = User("Olaf", 5, "1.0");
			});
			Click("CloseButton");
			Assert.Empty(Rows);
			Search("an");
			Assert.Equal(new[] { "Anna", "Dan" }, Names.OrderBy(n => n));
			Search("");
			Assert.Equal(new[] { "Anna", "Dan" }, Names.OrderBy(n => n));
			Tap(Row("Anna"), "addFriendButton");
			Assert.Equal(new[] { "Anna" }, StoredFriends(me));
			Assert.True(Row("Anna").Find("actionButton").gameObject.activeSelf);
			Search("olaf");
			Tap(Row("Olaf"), "addFriendButton");
			Tap(Row("Olaf"), "upgradeButton");
			ParsePush push = ParsePush.Sent.Last();
			Assert.Equal(new[] { "user_" + old.ObjectId }, push.Channels);
			Assert.Equal(4, push.Data["event"]);
			Click("clearButton");
			Assert.Equal(new[] { "Anna", "Olaf" }, StoredFriends(me));
			Assert.Equal(new[] { "Anna", "Olaf" }, Names);
		}

		// J33: with no friends and no Facebook the login prompt comes first; closing it offers robot users with a photo
		// one at a time (oldest first, three on the first call); one is added, "don't ask again" stops the rest.
		[Fact]
		public void FriendListSuggestsRobotsAfterTheFacebookPrompt()
		{
			Config.isPromotedFriendShowed = false;
			GameUser me = SignIn("FriendList", () =>
			{
				User("Human", 1);
				foreach (string name in new[] { "Rob1", "Rob2", "Rob3", "Rob4" })
				{
					User(name, 1, robot: true);
				}
			});
			Click("CloseButton");
			Assert.Equal("Rob1", GameObject.Find("Name").GetComponent<Text>().text);
			Click("AddButton");
			Assert.Equal("Rob2", GameObject.Find("Name").GetComponent<Text>().text);
			Host.Invoke(() => GameObject.Find("IgnoreToggle").GetComponent<Toggle>().isOn = true);
			Click("IgnoreButton");
			Assert.Null(GameObject.Find("PromoteFriendDialog(Clone)"));
			Assert.Equal(new[] { "Rob1" }, StoredFriends(me));
			Assert.Equal(new[] { "Rob1" }, Names);
			Assert.Equal(3, Config.promoteFriendSkipped);
			Assert.True(Config.isPromoteFriendIgnored);
		}

		// J32: the friends tab (default) ranks the player with its friends, top ten the best ten, the world tab the
		// page around the player with its rank; the player's own row is marked and its numbers shown.
		[Fact]
		public void RankingTabsListUsersByScoreWithTheOwnRank()
		{
			List<ParseObject> others = new List<ParseObject>();
			GameUser me = SignIn("Ranking", () =>
			{
				for (int i = 1; i <= 11; i++)
				{
					others.Add(User("P" + i, 120 - 10 * i));
				}
			});
			ParseObject friend = new ParseObject("Friends") { ["user"] = others[4] };
			friend.SaveAsync().Wait();
			me.parseObject.GetRelation<ParseObject>("friends").Add(friend);
			me.parseObject.SaveAsync().Wait();
			Host.LoadScene("Ranking");
			Host.RunFrames(5);
			Assert.Equal(new[] { "1 P5", "2 Me" }, Names);
			Assert.Equal(new[] { "Me", "0", "1000" }, new[] { "UserName", "UserScore", "UserCoin" }.Select(n => GameObject.Find(n).GetComponent<Text>().text));
			Host.Invoke(() => GameObject.Find("Top10Toggle").GetComponent<Toggle>().isOn = true);
			Host.RunFrames(5);
			Assert.Equal(Enumerable.Range(1, 10).Select(i => i + " P" + i), Names);
			Assert.False(GameObject.Find("FriendsToggle").GetComponent<Toggle>().isOn);
			Host.Invoke(() => GameObject.Find("WorldToggle").GetComponent<Toggle>().isOn = true);
			Host.RunFrames(5);
			Assert.Equal(12, Names.Length);
			Assert.Equal("12 Me", Names.Last());
			Assert.Same(GameObject.Find("Root").GetComponent<Quariro.BambooBattle.UI.Ranking.RankingController>().RedSprite, Row("Me").GetComponent<Image>().sprite);
		}

		// J35: each of the other six advertisement tags does its action when clicked.
		[Fact]
		public void AdvertisementTagsDoTheirActionsWhenClicked()
		{
			ParseObject anna = null, bob = null;
			GameUser me = SignIn(() =>
			{
				anna = User("Anna", 1);
				bob = User("Bob", 1);
			});
			ClickTag(new Quariro.Unity.Advertisement.AddFriendTag(), "objectid", bob.ObjectId);
			Assert.Equal(new[] { "Bob" }, StoredFriends(me));
			ClickTag(new Quariro.BambooBattle.Advertisement.InviteTag(), "objectid", anna.ObjectId);
			Assert.Equal(5, me.state);
			Assert.Equal(anna.ObjectId, me.oppUserObject.ObjectId);
			Assert.NotNull(Object.FindObjectOfType<Quariro.BambooBattle.UI.Dialog.InviteFightDialogController>());
			ClickTag(new Quariro.BambooBattle.Advertisement.AppRequestTag());
			Assert.Contains(QuariroUtils.GetMessageBundle().Get("frinvitation"), Toasts);
			ClickTag(new Quariro.BambooBattle.Advertisement.LoginFacebookTag());
			Assert.True(QuariroUtils.IsFBLoggedIn);
			ClickTag(new Quariro.BambooBattle.Advertisement.ChangeSceneTag(), "scenename", "Ranking");
			Assert.Equal("Ranking", Scene);
			ClickTag(new Quariro.BambooBattle.Advertisement.AcceptItemsTag());
			Assert.Equal("ItemMenu", Scene);
			Host.RunFrames(10);
			Assert.True(ParseUser.Query.GetAsync(me.objectId).Result.Get<bool>("isSendItemGift"));
		}

		// J37: quoted fields keep their commas, doubled quotes inside a quoted field are dropped (every quote flips
		// the quoted state), and an empty field between commas is read as "".
		[Fact]
		public void CsvParserReadsQuotedEscapedAndEmptyFields()
		{
			Assert.Equal(new[] { "id", "Smith, John", "say hi", "", "x" }, new CsvParser("id,\"Smith, John\",\"say \"\"hi\"\"\",,x").ToArray());
		}

		// J4: Facebook log-in on Home turns the device account into the Facebook account named by /me, and Home shows
		// that name; logged in, the friends page's button invites friends; log-out (Settings) leaves Facebook and goes
		// Home under the device id.
		[Fact]
		public void FacebookLoginUpgradesTheAccountInvitesAndLogsOut()
		{
			GameUser me = SignIn();
			string device = QuariroUtils.userId;
			Click("FacebookButton");
			string fbId = AccessToken.CurrentAccessToken.UserId;
			ParseObject stored = ParseUser.Query.GetAsync(me.objectId).Result;
			Assert.Equal(QuariroUtils.FacebookPrefix + fbId, stored["username"]);
			Assert.Equal("User " + fbId.Substring(fbId.Length - 4), stored["displayName"]);
			Assert.Equal(stored["displayName"], GameObject.Find("UserName").GetComponent<Text>().text);
			Assert.Equal(AccessToken.CurrentAccessToken.TokenString, stored["fbAccessToken"]);
			Host.LoadScene("FriendList");
			Host.RunFrames(5);
			Click("FacebookButton");
			Assert.Contains(QuariroUtils.GetMessageBundle().Get("frinvitation"), Toasts);
			Host.LoadScene("Settings");
			Host.RunFrames(5);
			Click("FacebookButton");
			Host.RunFrames(5);
			Assert.Equal("Home", Scene);
			Assert.False(QuariroUtils.IsFBLoggedIn);
			Assert.Equal(device, QuariroUtils.userId);
		}

		// J1, J4: a start while the SDK keeps its Facebook session signs in to that Facebook account and shows its coins;
		// log-out logs the device account in again, and a log-in then takes the Facebook account (not upgraded).
		[Fact]
		public void AKeptFacebookSessionSignsInAndLogOutAndInSwitchAccounts()
		{
			ParseUser fb = null, device = null;
			GameUser me = SignIn(() =>
			{
				device = new ParseUser { Username = QuariroUtils.userId, Password = "1234" };
				device.SignUpAsync().Wait();
				FB.LogInWithReadPermissions();
				fb = new ParseUser { Username = QuariroUtils.FacebookPrefix + AccessToken.CurrentAccessToken.UserId, Password = "1234", ["coin"] = 2500 };
				fb.SignUpAsync().Wait();
			});
			Assert.Equal(fb.ObjectId, me.objectId);
			Assert.Equal("2500", GameObject.Find("CoinsLabel").GetComponent<Text>().text);
			Host.LoadScene("Settings");
			Host.RunFrames(5);
			Click("FacebookButton");
			Host.RunFrames(5);
			Assert.Equal(device.ObjectId, me.objectId);
			Assert.Equal("Home", Scene);
			Host.LoadScene("Settings");
			Host.RunFrames(5);
			Click("FacebookButton");
			Assert.Equal(fb.ObjectId, me.objectId);
		}

		// J35: Home shows the stored advertisement markup on its mask every third visit; <close addcoins> closes it and
		// adds the coins.
		[Fact]
		public void HomeShowsTheAdvertisementEveryThirdVisitAndCloseAddsCoins()
		{
			const string html = "<close addcoins=\"500\">Free coins</close>";
			GameUser me = SignIn(() => new ParseObject("Advertisement") { ["lang"] = "English", ["html"] = html }.SaveAsync().Wait());
			Host.RunSeconds(6);
			List<int> shown = new List<int>();
			for (int visit = 0; visit < 6 && shown.Count < 2; visit++)
			{
				if (visit > 0)
				{
					Host.LoadScene("Home");
					Host.RunFrames(5);
				}
				if (PowerUI.UI.Html == html && GameObject.FindGameObjectWithTag("AdvertisementMask") != null)
				{
					shown.Add(visit);
				}
			}
			Assert.Equal(new[] { shown[0], shown[0] + 3 }, shown);
			ClickTag(new Quariro.BambooBattle.Advertisement.CloseTag(), "addcoins", "500");
			Assert.Null(PowerUI.UI.Html);
			Assert.Null(GameObject.FindGameObjectWithTag("AdvertisementMask"));
			Assert.Equal(1500, ParseUser.Query.GetAsync(me.objectId).Result.Get<int>("coin"));
		}
	}
}
