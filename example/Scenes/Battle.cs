// Battle flow scenes: SelectBet, Match, SubTotal, Rank, BattleResult, and the prefabs a battle shares.
// Shared builders (each call builds a fresh prefab, so nothing leaks from an earlier world):
//   Scenes.NetworkManagerPrefab()  tag "NetworkManager": GameNetworkManager (playerPrefab, WarningDialog), Matcher,
//                                  RobotPlayer and the five GameRobots
//   Scenes.UserPlayerPrefab()      tag "Player": NetworkIdentity + UserPlayer (GameMaster = GameMasterPrefab())
//   Scenes.GameMasterPrefab()      tag "Master": GameMaster + Poker/Cave/DetonateGameServer
//   Scenes.StandaloneModePrefab(), MatchTimeoutPrefab(), GameOverPrefab()
//   Scenes.BetChips(parent)        the bet chips of SelectBet and the invitation dialog
//   Scenes.RoundObjects(seconds)   the objects every mini-game scene shares; returns "Root". Under Root:
//       "PlayerScore" (Text "0", Outline, LocalScoreController), "OtherScoreBase" (ShowOtherScoreAddedEffect; children
//       "OtherScore" Text "0" and "AddNumber" AddNumberEffect); outside Root: "GameStates" (tag GameClient),
//       "Countdown" (UI.Countdown + Text), "GameName" (Text), "TimeBar" (TimeController, GameOver prefab; children
//       NumberBase, TextCurrent, TimeRight, Time, TimeLeft, Base, TextEnd = seconds).
//   A game scene puts its own client objects under Root (they receive OnLocal/RemotePlayerEvent and
//   PrepareServerSceneReadyData from there) and passes GameObject.Find("OtherScoreBase") where a client asks for it.
using Quariro.BambooBattle;
using Quariro.BambooBattle.Cave;
using Quariro.BambooBattle.Cloud;
using Quariro.BambooBattle.Detonate;
using Quariro.BambooBattle.Network;
using Quariro.BambooBattle.Poker;
using Quariro.BambooBattle.Push;
using Quariro.BambooBattle.Robot;
using Quariro.BambooBattle.Tower;
using Quariro.BambooBattle.UI;
using Quariro.BambooBattle.UI.Dialog;
using Quariro.BambooBattle.UI.EarnCoins;
using Quariro.BambooBattle.UI.Bet;
using Quariro.BambooBattle.UI.BattleResult;
using Quariro.BambooBattle.UI.Home;
using Quariro.BambooBattle.UI.Rank;
using Quariro.BambooBattle.UI.SubTotal;
using Quariro.Unity.Ads;
using Quariro.Unity.Audio;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace Example
{
	public static partial class Scenes
	{
		public static GameObject NetworkManagerPrefab()
		{
			GameObject go = Host.CreatePrefab("NetworkManager");
			go.tag = "NetworkManager";
			GameObject warning = WarningDialogPrefab();
			GameNetworkManager manager = go.AddComponent<GameNetworkManager>();
			manager.playerPrefab = UserPlayerPrefab();
			manager.WarningDialog = warning;
			Matcher matcher = go.AddComponent<Matcher>();
			matcher.MatchTimeout = MatchTimeoutPrefab();
			matcher.StandaloneMode = matcher.MatchTimeout.GetComponent<MatchTimeout>().StandaloneMode;
			matcher.WarningDialog = warning;
			go.AddComponent<RobotPlayer>();
			go.AddComponent<TowerGameRobot>();
			go.AddComponent<PushGameRobot>();
			go.AddComponent<PokerGameRobot>();
			go.AddComponent<CaveGameRobot>();
			go.AddComponent<DetonateGameRobot>();
			return go;
		}

		public static GameObject UserPlayerPrefab()
		{
			GameObject go = Host.CreatePrefab("UserPlayer");
			go.tag = "Player";
			go.AddComponent<NetworkIdentity>();
			go.AddComponent<UserPlayer>().GameMaster = GameMasterPrefab();
			return go;
		}

		public static GameObject GameMasterPrefab()
		{
			GameObject go = Host.CreatePrefab("GameMaster");
			go.tag = "Master";
			go.AddComponent<GameMaster>();
			go.AddComponent<PokerGameServer>();
			go.AddComponent<CaveGameServer>();
			go.AddComponent<DetonateGameServer>();
			return go;
		}

		public static GameObject StandaloneModePrefab()
		{
			GameObject go = Host.CreatePrefab("StandaloneMode");
			go.tag = "Standalone";
			go.AddComponent<StandaloneMode>();
			return go;
		}

		public static GameObject MatchTimeoutPrefab()
		{
			GameObject go = Host.CreatePrefab("MatchTimeout");
			go.tag = "MatchTimeout";
			go.AddComponent<MatchTimeout>().StandaloneMode = StandaloneModePrefab();
			return go;
		}

		public static GameObject GameOverPrefab()
		{
			GameObject go = Host.CreatePrefab("GameOver");
			go.AddComponent<GameOverController>();
			return go;
		}

		static T BUi<T>(string name, GameObject parent, string text = null) where T : Component
		{
			T c = Ui<T>(name, parent);
			if (text != null)
			{
				((Text)(object)c).text = text;
			}
			return c;
		}

		// The objects every mini-game scene shares (see the list at the top); returns "Root".
		public static GameObject RoundObjects(float seconds = 60)
		{
			GameObject root = Obj("Root");
			Text playerScore = BUi<Text>("PlayerScore", root, "0");
			playerScore.gameObject.AddComponent<Outline>();
			playerScore.gameObject.AddComponent<LocalScoreController>().Transform = (RectTransform)playerScore.transform;
			GameObject other = BUi<ShowOtherScoreAddedEffect>("OtherScoreBase", root).gameObject;
			BUi<Text>("OtherScore", other, "0");
			BUi<Text>("AddNumber", other).gameObject.AddComponent<AddNumberEffect>();

			GameObject music = Host.CreatePrefab("BackgroundMusicDeployer");
			music.AddComponent<BackgroundMusicDeployer>();
			Obj<GameStates>("GameStates", null, "GameClient").BackgroundMusicDeployer = music;
			BUi<Text>("Countdown", null).gameObject.AddComponent<Quariro.BambooBattle.UI.Countdown>();
			BUi<Text>("GameName", null);
			TimeController time = BUi<TimeController>("TimeBar", null);
			time.GameOver = GameOverPrefab();
			BUi<RectTransform>("NumberBase", time.gameObject);
			BUi<Text>("TextCurrent", time.gameObject);
			BUi<Image>("TimeRight", time.gameObject).GetComponent<RectTransform>().sizeDelta = new Vector2(20, 20);
			BUi<Image>("Time", time.gameObject);
			BUi<Image>("TimeLeft", time.gameObject);
			BUi<RectTransform>("Base", time.gameObject).sizeDelta = new Vector2(600, 20);
			BUi<Text>("TextEnd", time.gameObject, seconds.ToString(System.Globalization.CultureInfo.InvariantCulture));
			return root;
		}

		// A chip per bet (CoinButton): a tap sends SelectBet to "Panel" and to the object tagged "Invitation".
		public static void BetChips(GameObject parent)
		{
			foreach (int cost in new[] { 100, 500, 1000, 5000 })
			{
				CoinButton chip = BUi<CoinButton>("Coin" + cost, parent);
				chip.gameObject.AddComponent<AudioEffectPlayer>().clip = new AudioClip();
				chip.gameObject.AddComponent<Button>().onClick.AddListener(chip.Toggle);
				BUi<Text>("Text", chip.gameObject, cost.ToString());
				BUi<Image>("cover_coin", chip.gameObject);
				BUi<Image>("AcceptCover", chip.gameObject);
				BUi<Image>("Lock", chip.gameObject);
			}
		}

		// The "Panel" gets SelectBet from the chips and passes it to them, the coin bar and the Fight button.
		static void BuildSelectBet()
		{
			Obj<CloudDeployer>("CloudDeployer").Cloud = CloudPrefab();
			GameObject panel = Obj("Panel");
			BUi<Text>("Coins", panel).gameObject.AddComponent<CoinBar>();
			BetChips(panel);
			FightButton fight = BUi<FightButton>("FightButton", panel);
			Button button = fight.gameObject.AddComponent<Button>();
			button.interactable = false;
			button.onClick.AddListener(fight.OnClick);
			fight.gameObject.AddComponent<SceneLoader>().mSceneName = "Match";
			if (System.Reflection.Assembly.GetEntryAssembly() == typeof(Scenes).Assembly)
			{
				panel.AddComponent<BattleUserTaps>();
			}
		}

		// Only when the example runs by itself: the user taps the first chip and Fight a second after the scene shows.
		class BattleUserTaps : MonoBehaviour
		{
			System.Collections.IEnumerator Start()
			{
				yield return new WaitForSeconds(1);
				GetComponentInChildren<CoinButton>().GetComponent<Button>().onClick.Invoke();
				yield return new WaitForSeconds(1);
				GetComponentInChildren<FightButton>().GetComponent<Button>().onClick.Invoke();
			}
		}

		// Logs what the named texts show once the scene has settled (the round's scores, the result).
		class BattleScreenLog : MonoBehaviour
		{
			public string[] Names;

			System.Collections.IEnumerator Start()
			{
				yield return new WaitForSeconds(2);
				Debug.Log("On screen: " + string.Join(", ", System.Array.ConvertAll(Names, n => n + " " + GameObject.Find(n).GetComponent<Text>().text)));
			}
		}

		// NetworkDebugger deploys the Cloud and the NetworkManager when missing; Matcher finds the rest.
		static void BuildMatch()
		{
			NetworkDebugger debugger = Obj<NetworkDebugger>("NetworkDebugger");
			debugger.Cloud = CloudPrefab();
			debugger.NetworkManager = NetworkManagerPrefab();
			GameObject root = Obj("Root");
			BUi<ImageRotation>("ScanImage", root);
			Quariro.BambooBattle.UI.Match.Countdown countdown = BUi<Text>("Countdown", root).gameObject.AddComponent<Quariro.BambooBattle.UI.Match.Countdown>();
			countdown.Fight = Obj("Fight", root);
			countdown.Fight.SetActive(false);
			BattlePlayerState(Obj("UserStateBase", root));
			BattlePlayerState(Obj("OppStateBase", root));
			Obj("Radar", root);
			for (int i = 1; i <= 4; i++)
			{
				BUi<Image>("Shine" + i, root);
			}
			BUi<Text>("RemotePlayerName", root).gameObject.AddComponent<RemotePlayerName>();
		}

		// "UserState" as PlayerStateController reads it (Match and Rank).
		static PlayerStateController BattlePlayerState(GameObject parent)
		{
			PlayerStateController state = BUi<PlayerStateController>("UserState", parent);
			GameObject go = state.gameObject;
			state.Score = BUi<Text>("Score", go, "0").gameObject;
			state.WorldRankScore = BUi<Text>("WorldRankScore", go).gameObject;
			state.Tips = BUi<Text>("Tips", go).gameObject;
			state.PlayerAvatar = Obj("PlayerAvatar", go);
			state.UserIconController = BattleUserIcon(state.PlayerAvatar);
			foreach (string name in new[] { "Up", "Down" })
			{
				Obj(name, go);
			}
			BUi<Text>("BattlesScore", go);
			BUi<Text>("WiningStreakScore", Obj("WiningStreakGroup", go));
			BUi<Text>("UserName", go);
			return state;
		}

		static UserIcon BattleUserIcon(GameObject parent)
		{
			UserIcon icon = BUi<UserIcon>("UserIcon", parent);
			icon.AvatarBase = Obj("AvatarBase", icon.gameObject);
			icon.FacebookBase = Obj("FacebookBase", icon.gameObject);
			icon.CrownImage = BUi<Image>("Crown", icon.gameObject);
			icon.AvatarImage = BUi<Image>("Avatar", icon.AvatarBase);
			icon.FacebookImage = BUi<Image>("Facebook", icon.FacebookBase);
			return icon;
		}

		static void BattleRoundImages(GameObject parent)
		{
			for (int i = 1; i <= 3; i++)
			{
				BUi<Image>("RoundImage" + i, parent);
			}
		}

		// Round icons, win/lose/draw art, four stickers, the countdown to the next round and both scores.
		static void BuildSubTotal()
		{
			GameObject root = Obj("Root");
			BattleRoundImages(root);
			foreach (string name in new[] { "winbg", "losebg", "DrawBg" })
			{
				BUi<Image>(name, root);
			}
			BUi<Text>("YouWin", root);
			BUi<Text>("TowerGame", root);
			SubTotalController page = BUi<SubTotalController>("SubTotal", root);
			page.Finger = BUi<FingerController>("Finger", root);
			page.StickerGroup = Obj("StickerGroup", root);
			GameObject sticker = Host.CreatePrefab("Sticker");
			StickerObject flying = sticker.AddComponent<StickerObject>();
			flying.RigidBody = sticker.AddComponent<Rigidbody>();
			flying.BackgroundTextureHelper = Obj<TPHelper>("Background", sticker);
			flying.FaceTextureHelper = Obj<TPHelper>("Face", sticker);
			for (int i = 0; i < 4; i++)
			{
				StickerController sc = BUi<StickerController>("Sticker" + i, page.StickerGroup);
				sc.ID = i;
				sc.Sticker = sticker;
				sc.TextureName = "sticker" + i + ".png";
				sc.AudioEffectPlayer = sc.gameObject.AddComponent<AudioEffectPlayer>();
				sc.gameObject.AddComponent<Button>().onClick.AddListener(sc.OnClick);
			}
			Obj<CountdownController>("Countdown", root);
			BUi<Text>("LocalScore", root, "0").gameObject.AddComponent<Quariro.BambooBattle.UI.SubTotal.PlayerScore>();
			BUi<Text>("RemoteScore", root, "0").gameObject.AddComponent<Quariro.BambooBattle.UI.SubTotal.PlayerScore>().LocalPlayer = false;
			root.AddComponent<BattleScreenLog>().Names = new[] { "TowerGame", "YouWin", "LocalScore", "RemoteScore" };
		}

		// Both players' states with their win/lose/draw holders (normal and Facebook style).
		static void BuildRank()
		{
			GameObject root = Obj("Root");
			RankController page = Obj<RankController>("Rank", root);
			page.LocalPlayerWinLoseGroup = Obj("LocalWinLose", root);
			page.RemotePlayerWinLoseGroup = Obj("RemoteWinLose", root);
			foreach (string side in new[] { "UserStateBase", "OppStateBase" })
			{
				GameObject holder = Obj(side, root);
				BattlePlayerState(holder);
				foreach (string style in new[] { "NormalStyle", "FacebookStyle" })
				{
					GameObject styleHolder = Obj(style, holder);
					foreach (string result in new[] { "winbg", "losebg", "DrawBg" })
					{
						GameObject bg = Obj(result, styleHolder);
						BUi<Text>("UserName", bg);
						BattleUserIcon(bg);
					}
				}
			}
		}

		// Result page: coins and score bars, share buttons, home (the ads manager gives its interstitial) and rematch,
		// and the clean-up of the network objects.
		static void BuildBattleResult()
		{
			GameObject root = Obj("Root");
			BattleRoundImages(root);
			BattleResultController page = BUi<BattleResultController>("BattleResult", root);
			page.gameObject.AddComponent<AudioEffectPlayer>();
			page.gameObject.AddComponent<ReturnHomeInterstitialController>();
			AdsManager();
			page.TextGroup = Obj("TextGroup", root);
			BUi<Text>("Coins", page.TextGroup).gameObject.AddComponent<CoinBar>();
			BUi<Text>("Score", page.TextGroup).gameObject.AddComponent<ScoreBar>();
			BUi<Text>("PointsText+", page.TextGroup);
			BUi<Text>("CoinsText+", page.TextGroup);
			page.NetworkCleaner = Host.CreatePrefab("NetworkCleaner");
			page.NetworkCleaner.AddComponent<NetworkCleaner>();
			page.AddFriendButton = BUi<Button>("AddFriendButton", root).gameObject;
			page.AddFriendButton.GetComponent<Button>().onClick.AddListener(page.AddFriend);
			page.BorderTitle = BUi<Text>("BorderTitle", root).gameObject;
			page.LoserItemDialog = Host.CreatePrefab("LoserItemDialog");
			LoserDialogController loser = page.LoserItemDialog.AddComponent<LoserDialogController>();
			Obj<Button>("AcceptButton", page.LoserItemDialog).onClick.AddListener(loser.Accept);
			Obj<Button>("CancelButton", page.LoserItemDialog).onClick.AddListener(loser.Cancel);
			Button home = BUi<Button>("home", root);
			home.interactable = false;
			home.onClick.AddListener(page.ReturnHome);
			Button rematch = BUi<Button>("RematchButton", root);
			rematch.interactable = false;
			rematch.gameObject.AddComponent<SceneLoader>().mSceneName = "SelectBet";
			rematch.onClick.AddListener(page.Rematch);
			ShareToFacebookController share = Obj<ShareToFacebookController>("Share", root);
			share.ShareFBWithCoins = Obj<ShareToFacebook>("ShareFBWithCoins", root).gameObject;
			share.ShareFBWithoutCoins = Obj<ShareToFacebook>("ShareFBWithoutCoins", root).gameObject;
			root.AddComponent<BattleScreenLog>().Names = new[] { "BorderTitle", "Coins", "CoinsText+", "Score", "PointsText+" };
		}
	}
}
