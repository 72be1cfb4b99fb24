// Invitations, offline battles and push: the dialogs Cloud/Push instantiates (PushDialogs fills its fields)
// and the OfflineSubTotal scene. Buttons call the dialog's own handlers, as their onClick would in Unity.
using Quariro.BambooBattle.Cloud;
using Quariro.BambooBattle.UI.Dialog;
using Quariro.BambooBattle.UI.Invitation;
using Quariro.BambooBattle.UI.SubTotal;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Example
{
	public static partial class Scenes
	{
		// Fills the dialog prefabs of the Push component on the Cloud prefab.
		public static void PushDialogs(Push push)
		{
			push.InviterDialog = InviterDialogPrefab();
			push.InviteeDialog = InviteeDialogPrefab();
			push.WarningDialog = push.OfflineMatchRejectDialog = WarningDialogPrefab();
			push.InviteFightDialog = InviteFightDialogPrefab();
			push.OfflineMatchInviteeDialog = OfflineMatchDialogPrefab();
			push.OfflineMatchResultDialog = OfflineMatchReplyDialogPrefab();
		}

		static T InvUi<T>(string name, GameObject parent, bool active = true) where T : Component
		{
			GameObject go = Obj(name, parent);
			go.AddComponent<RectTransform>();
			go.SetActive(active);
			return go.GetComponent<T>() ?? go.AddComponent<T>();
		}

		static Button InvButton(string name, GameObject parent, UnityAction click, bool active = true)
		{
			Button button = InvUi<Button>(name, parent, active);
			button.onClick.AddListener(click);
			return button;
		}

		// A game slot of the offline dialogs: an "Image" child and the named Text children.
		static GameObject InvGame(string name, GameObject parent, bool active, params string[] texts)
		{
			GameObject game = InvUi<RectTransform>(name, parent, active).gameObject;
			InvUi<Image>("Image", game);
			foreach (string text in texts)
			{
				InvUi<Text>(text, game);
			}
			return game;
		}

		static GameObject InviterDialogPrefab()
		{
			GameObject go = Host.CreatePrefab("InviterDialog");
			go.tag = "Invitation";
			InviterDialogController dialog = go.AddComponent<InviterDialogController>();
			dialog.Title = InvUi<Text>("Title", go).gameObject;
			dialog.Countdown = InvUi<Text>("Countdown", go).gameObject;
			dialog.PromoteOfflineDialog = PromoteOfflineDialogPrefab();
			dialog.OfflineButton = InvButton("OfflineButton", go, dialog.OfflineBattle, false);
			InvButton("Close", go, dialog.Close);
			return go;
		}

		static GameObject PromoteOfflineDialogPrefab()
		{
			GameObject go = Host.CreatePrefab("PromoteOfflineDialog");
			PromoteOfflineController dialog = go.AddComponent<PromoteOfflineController>();
			InvUi<Text>("Description", go);
			InvButton("Accept", go, dialog.Accept);
			InvButton("Cancel", go, dialog.Cancel);
			return go;
		}

		static GameObject InviteeDialogPrefab()
		{
			GameObject go = Host.CreatePrefab("InviteeDialog");
			InviteeDialogController dialog = go.AddComponent<InviteeDialogController>();
			dialog.Title = InvUi<Text>("Title", go).gameObject;
			dialog.Countdown = InvUi<Text>("Countdown", go).gameObject;
			InvButton("Accept", go, dialog.Accept);
			InvButton("Cancel", go, dialog.Cancel);
			return go;
		}

		// The bet chips call SelectBet(coins), which enables FightButton.
		static GameObject InviteFightDialogPrefab()
		{
			GameObject go = Host.CreatePrefab("InviteFightDialog");
			InviteFightDialogController dialog = go.AddComponent<InviteFightDialogController>();
			dialog.UserIconInstance = SocUserIcon(go);
			dialog.Name = InvUi<Text>("Name", go);
			dialog.CoinsText = InvUi<Text>("Coins", go);
			dialog.ScoreText = InvUi<Text>("Score", go);
			dialog.NumBattles = InvUi<Text>("NumBattles", go);
			dialog.WinRate = InvUi<Text>("WinRate", go);
			dialog.FriendNumnBattles = InvUi<Text>("FriendNumBattles", go);
			dialog.WinFriendBattles = InvUi<Text>("WinFriendBattles", go);
			dialog.FightButton = InvButton("FightButton", go, dialog.Confirm);
			dialog.FightButton.interactable = false;
			InvButton("Close", go, dialog.Close);
			return go;
		}

		static GameObject OfflineMatchDialogPrefab()
		{
			GameObject go = Host.CreatePrefab("OfflineMatchDialog");
			OfflineMatchDialogController dialog = go.AddComponent<OfflineMatchDialogController>();
			dialog.Coins = InvUi<Text>("Coins", go);
			dialog.Game1 = InvGame("Game1", go, true, "GameName", "Score");
			dialog.Game2 = InvGame("Game2", go, true, "GameName", "Score");
			dialog.Game3 = InvGame("Game3", go, true, "GameName", "Score");
			dialog.Description = InvUi<Text>("Description", go);
			InvButton("Confirm", go, dialog.Confirm);
			InvButton("Reject", go, dialog.Reject);
			return go;
		}

		static GameObject OfflineMatchReplyDialogPrefab()
		{
			GameObject go = Host.CreatePrefab("OfflineMatchReplyDialog");
			OfflineMatchReplyDialogController dialog = go.AddComponent<OfflineMatchReplyDialogController>();
			dialog.Game1 = InvGame("Game1", go, true, "GameName", "HostScore", "ClientScore");
			dialog.Game2 = InvGame("Game2", go, true, "GameName", "HostScore", "ClientScore");
			dialog.Game3 = InvGame("Game3", go, true, "GameName", "HostScore", "ClientScore");
			dialog.CoinsText = InvUi<Text>("CoinsText", go);
			dialog.ScoreText = InvUi<Text>("ScoreText", go);
			dialog.Win = InvUi<RectTransform>("Win", go, false).gameObject;
			dialog.Lose = InvUi<RectTransform>("Lose", go, false).gameObject;
			dialog.Even = InvUi<RectTransform>("Even", go, false).gameObject;
			dialog.Description = InvUi<Text>("Description", go);
			dialog.ButtonText = InvUi<Text>("Text", InvButton("Button", go, dialog.Confirm).gameObject);
			dialog.TemporalAudioPlayer = AudioPlayerPrefab();
			dialog.InformationTransform = InvUi<RectTransform>("Information", go);
			return go;
		}

		// OfflineSubTotal: the host's scores so far; after the last round the result is sent and "Button" leads on.
		static void BuildOfflineSubTotal()
		{
			OfflineSubTotalController page = Obj<OfflineSubTotalController>("OfflineSubTotal", Obj("Canvas"));
			page.Grade0 = InvGame("Grade0", page.gameObject, false, "GameName", "Score");
			page.Grade1 = InvGame("Grade1", page.gameObject, false, "GameName", "Score");
			page.Grade2 = InvGame("Grade2", page.gameObject, false, "GameName", "Score");
			page.SendText = InvUi<Text>("SendText", page.gameObject, false);
			page.Button = InvButton("Button", page.gameObject, page.Confirm, false).gameObject;
			page.Countdown = Obj<CountdownController>("Countdown", page.gameObject).gameObject;
			page.TemporalAudioEffectPlayer = AudioPlayerPrefab();
		}
	}
}
