// Social pages: FriendList and the ranking page (scene "Ranking": the code never names that scene), the user rows and
// dialogs they use, the Facebook button, and what Home needs for its advertisement (SocialHome).
// Shared builders:
//   Scenes.FacebookLoginButton(parent, root, invite, hideInLogin)  FacebookLoginController on a Button ("FacebookButton")
//   Scenes.SocialHome(root, canvas, home)  Home's advertisement mask, Facebook login button and coin bar
// Buttons call the scripts' own handlers, as their onClick would in Unity; row buttons are PointerClickControllers.
using System;
using Quariro.BambooBattle.UI;
using Quariro.BambooBattle.UI.Dialog;
using Quariro.BambooBattle.UI.Home;
using Quariro.BambooBattle.UI.Ranking;
using Quariro.Unity;
using Quariro.Unity.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
	public static partial class Scenes
	{
		// Logs in to Facebook; once logged in it invites friends (invite) or logs out, and hides itself if hideInLogin.
		public static FacebookLoginController FacebookLoginButton(GameObject parent, GameObject root, bool invite, bool hideInLogin)
		{
			Button button = Ui<Button>("FacebookButton", parent);
			FacebookLoginController fb = button.gameObject.AddComponent<FacebookLoginController>();
			fb.Root = root;
			fb.InviteFriendsInLogin = invite;
			fb.HideInLogin = hideInLogin;
			fb.ButtonText = Ui<Text>("Label", button.gameObject);
			fb.WarningAudioPlayer = AudioPlayerPrefab();
			fb.ConfirmClip = new AudioClip();
			button.onClick.AddListener(fb.Active);
			return fb;
		}

		// What Home's scripts need for the advertisement (J35): the mask prefab the HTML shows on, the Facebook login
		// that <loginfacebook> presses, and a CoinBar under Root for <close addcoins>.
		public static void SocialHome(GameObject root, GameObject canvas, HomeController home)
		{
			GameObject mask = Host.CreatePrefab("AdvertisementMask");
			mask.tag = "AdvertisementMask";
			home.AdvertismentMask = mask;
			FacebookLoginButton(Obj("LoginPanel", canvas), root, false, true);
			Ui<Text>("CoinBar", canvas).gameObject.AddComponent<CoinBar>();
		}

		// A user's avatar: photo or Facebook picture, else a frog; a crown for ranks 1 and 2.
		static UserIcon SocUserIcon(GameObject parent)
		{
			UserIcon icon = Ui<UserIcon>("UserIcon", parent);
			icon.AvatarBase = Ui<RectTransform>("AvatarBase", icon.gameObject).gameObject;
			icon.AvatarImage = Ui<Image>("Avatar", icon.AvatarBase);
			icon.FacebookBase = Ui<RectTransform>("FacebookBase", icon.gameObject).gameObject;
			icon.FacebookImage = Ui<Image>("Photo", icon.FacebookBase);
			icon.CrownImage = Ui<Image>("Crown", icon.gameObject);
			return icon;
		}

		// A list row (Utils.AddUserItem): background Image, optional "Rank", "UserIcon", "username", "grade" and the four buttons.
		static GameObject UserRowPrefab(string name, bool rank)
		{
			GameObject row = Host.CreatePrefab(name);
			row.AddComponent<RectTransform>();
			row.AddComponent<Image>();
			if (rank)
			{
				Ui<Text>("Rank", row);
			}
			SocUserIcon(row);
			Ui<Text>("username", row);
			Ui<Text>("grade", row);
			foreach (string button in new[] { "actionButton", "addFriendButton", "battleButton", "upgradeButton" })
			{
				PointerClickController click = Ui<Button>(button, row).gameObject.AddComponent<PointerClickController>();
				click.TemporaryAudioPlayer = AudioPlayerPrefab();
				click.ClickClip = new AudioClip();
			}
			Ui<Text>("Text", row.FindDescendant("addFriendButton")).gameObject.AddComponent<LocalizedTextHelper>().Key = "addfriend_bn";
			return row;
		}

		// The scrolling list: ScrollView (pull down to reload Root) > Mask > "listview", and "Loading".
		static ScrollRect SocList(GameObject canvas, GameObject root)
		{
			ScrollRect scroll = Ui<ScrollRect>("ScrollView", canvas);
			scroll.gameObject.AddComponent<ReloadDrag>().Root = root;
			scroll.content = Ui<RectTransform>("listview", Ui<RectTransform>("Mask", scroll.gameObject).gameObject);
			Ui<Text>("Loading", canvas);
			return scroll;
		}

		static void BuildFriendList()
		{
			Obj<CloudDeployer>("CloudDeployer").Cloud = CloudPrefab();
			GameObject root = Obj("Root");
			GameObject canvas = Obj("Canvas", root);
			FriendListController list = root.AddComponent<FriendListController>();
			list.FriendItemTemplate = UserRowPrefab("FriendItem", false);
			list.GraySprite = Resources.Load<Sprite>("Friends/gray_bg");
			list.RedSprite = Resources.Load<Sprite>("Friends/red_bg");
			SocList(canvas, root);
			Ui<InputField>("searchField", canvas);
			UiButton("searchButton", canvas, list.DoSearch);
			Ui<Button>("clearButton", canvas);
			FacebookLoginButton(canvas, root, true, false);
			BackKey(canvas);

			GameObject promoteFb = Host.CreatePrefab("PromoteFacebookLoginDialog");
			PromoteFacebookLoginController fbDialog = promoteFb.AddComponent<PromoteFacebookLoginController>();
			fbDialog.FacebookLoginControllerInstance = FacebookLoginButton(promoteFb, root, false, true);
			UiButton("CloseButton", promoteFb, fbDialog.Close);
			list.PromoteFacebookLoginController = promoteFb;

			GameObject promoteFriend = Host.CreatePrefab("PromoteFriendDialog");
			PromoteFriendController friendDialog = promoteFriend.AddComponent<PromoteFriendController>();
			friendDialog.Name = Ui<Text>("Name", promoteFriend);
			friendDialog.UserIconInstance = SocUserIcon(promoteFriend);
			friendDialog.ToggleInstance = Ui<Toggle>("IgnoreToggle", promoteFriend);
			UiButton("AddButton", promoteFriend, friendDialog.AddFriend);
			UiButton("IgnoreButton", promoteFriend, friendDialog.Ignore);
			list.PromoteFriendController = promoteFriend;
		}

		// The ranking page: three tabs that switch each other off as a Unity ToggleGroup does, the player's own numbers.
		static void BuildRanking()
		{
			Obj<CloudDeployer>("CloudDeployer").Cloud = CloudPrefab();
			GameObject root = Obj("Root");
			GameObject canvas = Obj("Canvas", root);
			RankingController rank = root.AddComponent<RankingController>();
			BackKey(canvas);
			rank.RankItemTemplate = UserRowPrefab("RankItem", true);
			rank.GraySprite = Resources.Load<Sprite>("Friends/gray_bg");
			rank.RedSprite = Resources.Load<Sprite>("Friends/red_bg");
			rank.UserName = Ui<Text>("UserName", canvas);
			rank.UserCoin = Ui<Text>("UserCoin", canvas);
			rank.UserScore = Ui<Text>("UserScore", canvas);
			rank.ScrollRectInstance = SocList(canvas, root);
			rank.ScrollView = rank.ScrollRectInstance.gameObject;
			rank.MaskTransform = rank.ScrollRectInstance.content.parent as RectTransform;
			Toggle[] tabs = new Toggle[3];
			string[] names = { "FriendsToggle", "Top10Toggle", "WorldToggle" };
			Action[] shows = { rank.showFriendsRanking, rank.showTop10Ranking, rank.showMyWorldRanking };
			for (int i = 0; i < 3; i++)
			{
				Toggle tab = tabs[i] = Ui<Toggle>(names[i], canvas);
				tab.isOn = i == 0;
				Ui<Text>("Text", tab.gameObject);
				Ui<Text>("TextUp", tab.gameObject, false).gameObject.AddComponent<LocalizedTextHelper>().Key = names[i];
				Action show = shows[i];
				tab.onValueChanged.AddListener(on =>
				{
					if (on)
					{
						Array.ForEach(tabs, t => t.isOn = t == tab);
						show();
					}
				});
			}
			rank.FriendsToggle = tabs[0].gameObject;
			rank.Top10Toggle = tabs[1].gameObject;
			rank.WorldToggle = tabs[2].gameObject;
		}
	}
}
