// Start-up, home and settings: the Home and Settings scenes and the prefabs every start shares.
// Shared builders (each call builds a fresh prefab):
//   Scenes.CloudPrefab()          tag "Cloud": FrogUMessageBundle, MainActionQueue, GameUser, FriendsCache, Push (its
//                                 dialogs from PushDialogs), GoogleAnalyticsV3 + GA, ParseConfigHelper; registers the
//                                 "UI/Toast" prefab. A scene gets it through its CloudDeployer or NetworkDebugger.
//   Scenes.WarningDialogPrefab()  WarningDialogController with "Title" and "Text"
//   Scenes.AudioPlayerPrefab()    a TemporalAudioEffectPlayer to instantiate for a one-shot sound
//   Scenes.AvatarDialogPrefab()   AvatarDialog spinning "MainIcon" (FrogImageChange), then showing "ConfirmButton"
//   Scenes.NameDialog(parent)     the inactive name dialog (InputUserNameDialogController): "username" field, "Title",
//                                 "CancelButton", FirstGroup/"ConfirmButton" and GenderToggles, SettingsGroup
// Buttons call the scripts' own handlers, as their onClick would in Unity.
using Quariro.BambooBattle;
using Quariro.BambooBattle.Cloud;
using Quariro.BambooBattle.Localization;
using Quariro.BambooBattle.Network;
using Quariro.BambooBattle.UI;
using Quariro.BambooBattle.UI.Dialog;
using Quariro.BambooBattle.UI.Home;
using Quariro.BambooBattle.UI.Settings;
using Quariro.Unity;
using Quariro.Unity.Audio;
using Quariro.Unity.UI;
using QuariroBambooBattle.UI.Home;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Example
{
	public static partial class Scenes
	{
		public static GameObject CloudPrefab()
		{
			GameObject cloud = Host.CreatePrefab("Cloud");
			cloud.tag = "Cloud";
			cloud.AddComponent<FrogUMessageBundle>();
			cloud.AddComponent<MainActionQueue>();
			cloud.AddComponent<GameUser>();
			cloud.AddComponent<FriendsCache>();
			PushDialogs(cloud.AddComponent<Push>());
			cloud.AddComponent<GoogleAnalyticsV3>();
			cloud.AddComponent<GA>();
			cloud.AddComponent<ParseConfigHelper>();
			GameObject toast = Host.CreatePrefab("Toast");
			ToastController controller = toast.AddComponent<ToastController>();
			controller.Background = toast.AddComponent<Image>();
			controller.TextComponent = Obj<Text>("Text", toast);
			toast.AddComponent<ShownInLog>();
			Resources.Add("UI/Toast", toast);
			return cloud;
		}

		public static GameObject WarningDialogPrefab()
		{
			GameObject go = Host.CreatePrefab("WarningDialog");
			WarningDialogController dialog = go.AddComponent<WarningDialogController>();
			Obj<Text>("Title", go);
			Obj<Text>("Text", go);
			UiButton("CloseButton", go, dialog.Destroy);
			go.AddComponent<ShownInLog>();
			return go;
		}

		public static GameObject AvatarDialogPrefab()
		{
			GameObject go = Host.CreatePrefab("AvatarDialog");
			AvatarDialog dialog = go.AddComponent<AvatarDialog>();
			dialog.TemporaryAudioPlayer = AudioPlayerPrefab();
			dialog.ConfirmClip = new AudioClip();
			dialog.ConfirmButton = UiButton("ConfirmButton", go, dialog.Confirm).gameObject;
			dialog.ConfirmButton.SetActive(false);
			GameObject icon = Obj<RectTransform>("MainIcon", go).gameObject;
			icon.AddComponent<Image>();
			icon.AddComponent<FrogImageChange>();
			go.AddComponent<ShownInLog>();
			return go;
		}

		public static InputUserNameDialogController NameDialog(GameObject parent)
		{
			InputUserNameDialogController dialog = Obj<InputUserNameDialogController>("InputNameDialog", parent);
			Obj<InputField>("username", dialog.gameObject);
			Obj<Text>("Title", dialog.gameObject);
			UiButton("CancelButton", dialog.gameObject, dialog.Cancel);
			dialog.FirstGroup = Obj("FirstGroup", dialog.gameObject);
			UiButton("ConfirmButton", dialog.FirstGroup, dialog.Confirm);
			dialog.SettingsGroup = Obj("SettingsGroup", dialog.gameObject);
			dialog.GenderToggles = Obj("GenderToggles", dialog.FirstGroup);
			dialog.MaleToggle = Obj<Toggle>("MaleToggle", dialog.GenderToggles).gameObject;
			dialog.MaleToggle.GetComponent<Toggle>().onValueChanged.AddListener(on => dialog.OnSexToggle(Config.GENDER_MALE));
			dialog.FemaleToggle = Obj<Toggle>("FemaleToggle", dialog.GenderToggles).gameObject;
			dialog.FemaleToggle.GetComponent<Toggle>().onValueChanged.AddListener(on => dialog.OnSexToggle(Config.GENDER_FEMALE));
			dialog.WarningAudioPlayer = AudioPlayerPrefab();
			dialog.WaningClip = new AudioClip();
			dialog.ConfirmClip = new AudioClip();
			dialog.AvatarDialog = AvatarDialogPrefab();
			dialog.FirstGroup.SetActive(false);
			dialog.SettingsGroup.SetActive(false);
			dialog.gameObject.AddComponent<ShownInLog>();
			dialog.gameObject.SetActive(false);
			return dialog;
		}

		// Stands in for the screen: logs a dialog or toast when it comes up, with its first text.
		class ShownInLog : MonoBehaviour
		{
			void Start()
			{
				Text text = GetComponentInChildren<Text>();
				Debug.Log("On screen: " + name + (text != null && text.text != "" ? " \"" + text.text + "\"" : ""));
			}
		}

		public static GameObject AudioPlayerPrefab()
		{
			GameObject go = Host.CreatePrefab("TemporalAudioEffectPlayer");
			go.AddComponent<TemporalAudioEffectPlayer>();
			return go;
		}

		// Home: the Cloud comes from CloudDeployer after FB.Init; "Root" gets Ready, UpdateNumber and PlayerPrefsUpdated;
		// a button leads to each page (the pages' back key leads Home);
		// the NetworkCleaner tears down what a battle left (network manager, players, standalone mode).
		static void BuildHome()
		{
			Obj<ParseInitializer>("ParseInitializer").hostURL = "https://parse.example/parse";
			Obj<CloudDeployer>("CloudDeployer").Cloud = CloudPrefab();
			Obj<Quariro.BambooBattle.SleepTimeout>("SleepTimeout");
			Obj<BackToExitGame>("BackToExitGame");
			Obj<PlayerStateUpdater>("PlayerStateUpdater");
			Obj<NetworkCleaner>("NetworkCleaner");
			GameObject root = Obj("Root");
			GameObject canvas = Obj("Canvas", root);
			HomeController home = root.AddComponent<HomeController>();
			root.AddComponent<SceneLoader>().mSceneName = "SelectBet";
			home.OptionsBackground = Obj<RectTransform>("OptionsBackground", canvas);
			home.WarningDialog = WarningDialogPrefab();
			home.Stars = new GameObject[3];
			for (int i = 0; i < home.Stars.Length; i++)
			{
				home.Stars[i] = Obj("Star" + (i + 1), canvas);
				Obj<Animator>("Star", home.Stars[i]).gameObject.SetActive(false);
			}
			home.RedDot = Obj("RedDot", canvas);
			Obj<Text>("Text", home.RedDot);
			for (int i = 1; i <= 3; i++)
			{
				Obj<RectTransform>("cloud" + i, canvas);
			}
			UiButton("fightButton", canvas, home.Fight);
			Obj<Text>("CoinsLabel", canvas).gameObject.AddComponent<CoinsLabel>();
			Obj<Text>("ScoreLabel", canvas).gameObject.AddComponent<ScoreLabel>();
			Obj<Text>("UserName", canvas).gameObject.AddComponent<TextFromPlayerPrefs>();
			Obj<Text>("VersionText", canvas).gameObject.AddComponent<VersionText>();
			EarnCoinsController earn = Obj<Animator>("EarnCoinsButton", canvas).gameObject.AddComponent<EarnCoinsController>();
			earn.AnimatorInstance = earn.GetComponent<Animator>();
			earn.HighlightedAnimatorController = new RuntimeAnimatorController();
			PageButton(earn.gameObject, "EarnCoins");
			PageButton(Ui<RectTransform>("LocalGameButton", canvas).gameObject, "LocalGameMenu");
			PageButton(Ui<RectTransform>("FriendsButton", canvas).gameObject, "FriendList");
			PageButton(Ui<RectTransform>("RankingButton", canvas).gameObject, "Ranking");
			PageButton(Ui<RectTransform>("ItemsButton", canvas).gameObject, "ItemMenu");
			PageButton(Ui<RectTransform>("SettingsButton", canvas).gameObject, "Settings");
			PopupInputNameDialog popup = Obj<PopupInputNameDialog>("PopupInputNameDialog", canvas);
			popup.InputNameDialog = NameDialog(canvas).gameObject;
			FadeInMask mask = Obj<Image>("FadeInMask", canvas).gameObject.AddComponent<FadeInMask>();
			mask.Root = root;
			mask.LogoImage = Obj<Image>("Logo", mask.gameObject).gameObject;
			SocialHome(root, canvas, home);
		}

		// Settings: the sound, music and vibrate switches, the name dialog in settings mode, feedback mail, back to Home.
		static void BuildSettings()
		{
			Obj<CloudDeployer>("CloudDeployer").Cloud = CloudPrefab();
			GameObject root = Obj("Root");
			GameObject canvas = Obj("Canvas", root);
			SettingsSwitch(canvas, "SoundToggle", Config.KEY_IS_AUDIO_EFFECT_ENABLED, "sound");
			SettingsSwitch(canvas, "MusicToggle", Config.KEY_IS_MUSIC_ENABLED, "music");
			VibrateToggleController vibrate = SettingsSwitch(canvas, "VibrateToggle", Config.Key_IS_VIBRATE_ENABLED, "vibrate").gameObject.AddComponent<VibrateToggleController>();
			vibrate.GetComponent<Toggle>().onValueChanged.AddListener(vibrate.OnValueChanged);
			InputUserNameDialogController dialog = NameDialog(canvas);
			UiButton("NameButton", canvas, dialog.Show);
			PlayerPrefsWritter writer = Obj<PlayerPrefsWritter>("SaveButton", dialog.SettingsGroup);
			UserDisplayNameUpdater updater = writer.gameObject.AddComponent<UserDisplayNameUpdater>();
			writer.gameObject.AddComponent<Button>().onClick.AddListener(() =>
			{
				writer.WritePrefsFromInputField(dialog.Key);
				updater.NameUpdated();
				dialog.Cancel();
			});
			Email email = Obj<Email>("Email", canvas);
			UiButton("FeedbackButton", canvas, email.SendEmail);
			BackKey(canvas);
			FacebookLoginButton(canvas, root, false, false);
		}

		static PlayerPrefsToggle SettingsSwitch(GameObject parent, string name, string key, string toastKey)
		{
			PlayerPrefsToggle toggle = Obj<Toggle>(name, parent).gameObject.AddComponent<PlayerPrefsToggle>();
			toggle.TargetPlayerPrefs = key;
			toggle.ToastKey = toastKey;
			return toggle;
		}
	}
}
