// Scenes LocalGameMenu and LocalGameRank (local play, ranking per game), and what LocalGameLife needs in a
// mini-game scene: call `Scenes.LocalGameLifeObject()` in a game scene builder and give its LocalGameLife
// component to the game's LocalGameLifeInstance field.
using Quariro.BambooBattle;
using Quariro.BambooBattle.UI;
using Quariro.BambooBattle.UI.Dialog;
using Quariro.BambooBattle.UI.Home;
using Quariro.BambooBattle.UI.LocalGame;
using Quariro.BambooBattle.UI.LocalGameMenu;
using Quariro.Unity.Ads;
using Quariro.Unity.Animations;
using Quariro.Unity.Audio;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
	public static partial class Scenes
	{
		public static readonly string[] LocalGames = { "Tower", "Push", "Poker", "Cave", "Detonate" };

		// The lives (base and five hearts, hidden until local play starts: the last three are the lives a game starts
		// with, the first two show the extra lives of Extend and DoubleExtend), the Ready-Go countdown,
		// the WatchVideo dialog prefab and the ads manager; returns the object with LocalGameLife.
		public static GameObject LocalGameLifeObject()
		{
			LocalGameLife life = Obj<LocalGameLife>("LocalGameLife");
			life.LifeBase = Obj("LifeBase", life.gameObject);
			life.LifeBaseAnimator = NormalAnimator(life.LifeBase);
			life.LifeBaseAnimatiorEvent = life.LifeBase.AddComponent<AnimatorEvent>();
			life.Lifes = new Animator[5];
			for (int i = 0; i < life.Lifes.Length; i++)
			{
				life.Lifes[i] = NormalAnimator(Obj("Life" + (i + 1), life.LifeBase));
			}
			life.LifeBase.SetActive(false);
			GameObject readyGo = Obj("ReadyGo", life.gameObject);
			readyGo.AddComponent<Text>();
			life.CountdownInstance = readyGo.AddComponent<Countdown>();
			GameObject dialog = Host.CreatePrefab("WatchVideoDialog");
			WatchVideoController watch = dialog.AddComponent<WatchVideoController>();
			Obj<Button>("AcceptButton", dialog).onClick.AddListener(watch.Accept);
			Obj<Button>("CancelButton", dialog).onClick.AddListener(watch.Cancel);
			life.WatchVideoDialog = dialog;
			life.mAdsManager = AdsManager().GetComponent<AdsManagerV2>();
			return life.gameObject;
		}

		static Animator NormalAnimator(GameObject go)
		{
			Animator animator = go.AddComponent<Animator>();
			animator.stateName = "Normal";
			return animator;
		}

		// A button per game (<Game>Button) and per ranking (<Game>RankButton).
		static void BuildLocalGameMenu()
		{
			Obj<CloudDeployer>("CloudDeployer").Cloud = CloudPrefab();
			GameObject canvas = Obj("Canvas");
			LocalGameMenuController menu = Obj<LocalGameMenuController>("LocalGameMenu", canvas);
			menu.SceneLoaderController = menu.gameObject.AddComponent<SceneLoader>();
			menu.TemporaryAudioEffectPlayerObject = AudioPlayerPrefab();
			BackKey(canvas);
			foreach (string game in LocalGames)
			{
				string name = game;
				Obj<Button>(game + "Button", canvas).onClick.AddListener(() => menu.LoadGame(name));
				Obj<Button>(game + "RankButton", canvas).onClick.AddListener(() => menu.LoadRank(name));
			}
		}

		// The ranking of Config.localGameName: own row, a gap, the stored rows by score; PlayButton starts the game.
		static void BuildLocalGameRank()
		{
			Obj<CloudDeployer>("CloudDeployer").Cloud = CloudPrefab();
			GameObject canvas = Obj("Canvas");
			LocalGameController page = Obj<LocalGameController>("LocalGame", canvas);
			page.Loading = Obj<Text>("Loading", canvas).gameObject;
			page.TitleText = Obj<Text>("Title", canvas);
			page.ListViewTransform = Obj<RectTransform>("ListView", canvas);
			page.GapPanel = Host.CreatePrefab("GapPanel");
			page.RankItemTemplate = LocalRankItemPrefab();
			page.TemporalAudioPlayerObject = AudioPlayerPrefab();
			Obj<Button>("PlayButton", canvas).onClick.AddListener(page.StartGame);
		}

		// A ranking row as Utils.AddUserItem fills it.
		static GameObject LocalRankItemPrefab()
		{
			GameObject row = Host.CreatePrefab("RankItem");
			row.AddComponent<Image>();
			foreach (string text in new[] { "Rank", "username", "grade" })
			{
				Obj<Text>(text, row);
			}
			foreach (string button in new[] { "actionButton", "addFriendButton", "battleButton", "upgradeButton" })
			{
				Obj<Button>(button, row).gameObject.AddComponent<PointerClickController>();
			}
			UserIcon icon = Obj<UserIcon>("UserIcon", row);
			icon.AvatarBase = Obj("AvatarBase", icon.gameObject);
			icon.FacebookBase = Obj("FacebookBase", icon.gameObject);
			icon.CrownImage = Obj<Image>("Crown", icon.gameObject);
			icon.AvatarImage = Obj<Image>("Avatar", icon.AvatarBase);
			icon.AvatarImage.gameObject.AddComponent<RectTransform>();
			icon.FacebookImage = Obj<Image>("Facebook", icon.FacebookBase);
			return row;
		}
	}
}
