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
			// The chained assignment gives WarningDialog and OfflineMatchRejectDialog the same
			// prefab object, so a change to one dialog's prefab shows in both.
			push.WarningDialog = push.OfflineMatchRejectDialog = WarningDialogPrefab();
			push.InviteFightDialog = InviteFightDialogPrefab();
			push.OfflineMatchInviteeDialog = OfflineMatchDialogPrefab();
			push.OfflineMatchResultDialog = OfflineMatchReplyDialogPrefab();
		}

		// A game slot of the offline dialogs: an "Image" child and the named Text children.
		static GameObject InvGame(string name, GameObject parent, bool active, params string[] texts)
		{
			// Ui sets the slot's active flag; the "Image" and Text children are created active, so
			// an inactive slot hides all of them until the slot itself is activated.
			GameObject game = Ui<RectTransform>(name, parent, active).gameObject;
			Ui<Image>("Image", game);
			// With no names, the slot gets only its "Image" child. The Text children are named
			// exactly as passed, and controllers look them up by those names.
			foreach (string text in texts)
			{
				Ui<Text>(text, game);
			}
			return game;
		}

		static GameObject InviterDialogPrefab()
		{
			GameObject go = Host.CreatePrefab("InviterDialog");
			// The "Invitation" tag is set here and on InviteFightDialog, so a tag lookup can find
			// either dialog.
			go.tag = "Invitation";
			InviterDialogController dialog = go.AddComponent<InviterDialogController>();
			// Title and Countdown take the child's GameObject, not its Text component, unlike the
			// Text-typed fields of InviteFightDialog.
			dialog.Title = Ui<Text>("Title", go).gameObject;
			dialog.Countdown = Ui<Text>("Countdown", go).gameObject;
			// The promote dialog is built by its own builder and only referenced here, not
			// parented under this dialog.
			dialog.PromoteOfflineDialog = PromoteOfflineDialogPrefab();
			// OfflineButton is created inactive, so it is hidden until the controller shows it.
			dialog.OfflineButton = UiButton("OfflineButton", go, dialog.OfflineBattle, false);
			UiButton("Close", go, dialog.Close);
			return go;
		}

		static GameObject PromoteOfflineDialogPrefab()
		{
			GameObject go = Host.CreatePrefab("PromoteOfflineDialog");
			PromoteOfflineController dialog = go.AddComponent<PromoteOfflineController>();
			// Description is not assigned to any field; only its name makes it findable.
			Ui<Text>("Description", go);
			UiButton("Accept", go, dialog.Accept);
			UiButton("Cancel", go, dialog.Cancel);
			return go;
		}

		static GameObject InviteeDialogPrefab()
		{
			GameObject go = Host.CreatePrefab("InviteeDialog");
			InviteeDialogController dialog = go.AddComponent<InviteeDialogController>();
			dialog.Title = Ui<Text>("Title", go).gameObject;
			dialog.Countdown = Ui<Text>("Countdown", go).gameObject;
			UiButton("Accept", go, dialog.Accept);
			UiButton("Cancel", go, dialog.Cancel);
			return go;
		}

		// The bet chips send SelectBet(coins) to the dialog (tag "Invitation"), which enables FightButton.
		static GameObject InviteFightDialogPrefab()
		{
			GameObject go = Host.CreatePrefab("InviteFightDialog");
			go.tag = "Invitation";
			InviteFightDialogController dialog = go.AddComponent<InviteFightDialogController>();
			dialog.UserIconInstance = SocUserIcon(go);
			dialog.Name = Ui<Text>("Name", go);
			dialog.CoinsText = Ui<Text>("Coins", go);
			dialog.ScoreText = Ui<Text>("Score", go);
			dialog.NumBattles = Ui<Text>("NumBattles", go);
			dialog.WinRate = Ui<Text>("WinRate", go);
			dialog.FriendNumnBattles = Ui<Text>("FriendNumBattles", go);
			dialog.WinFriendBattles = Ui<Text>("WinFriendBattles", go);
			// Ui adds the Button and it starts interactable, so the next line has to switch it off
			// after creation.
			dialog.FightButton = UiButton("FightButton", go, dialog.Confirm);
			// Until a bet is chosen, the disabled FightButton keeps Confirm from being clicked.
			dialog.FightButton.interactable = false;
			BetChips(go);
			UiButton("Close", go, dialog.Close);
			return go;
		}

		static GameObject OfflineMatchDialogPrefab()
		{
			GameObject go = Host.CreatePrefab("OfflineMatchDialog");
			OfflineMatchDialogController dialog = go.AddComponent<OfflineMatchDialogController>();
			dialog.Coins = Ui<Text>("Coins", go);
			// Each of the three slots starts active and carries "GameName" and "Score" texts.
			dialog.Game1 = InvGame("Game1", go, true, "GameName", "Score");
			dialog.Game2 = InvGame("Game2", go, true, "GameName", "Score");
			dialog.Game3 = InvGame("Game3", go, true, "GameName", "Score");
			dialog.Description = Ui<Text>("Description", go);
			UiButton("Confirm", go, dialog.Confirm);
			UiButton("Reject", go, dialog.Reject);
			return go;
		}

		static GameObject OfflineMatchReplyDialogPrefab()
		{
			GameObject go = Host.CreatePrefab("OfflineMatchReplyDialog");
			OfflineMatchReplyDialogController dialog = go.AddComponent<OfflineMatchReplyDialogController>();
			// Reply slots carry both players' scores, "HostScore" and "ClientScore", next to
			// "GameName".
			dialog.Game1 = InvGame("Game1", go, true, "GameName", "HostScore", "ClientScore");
			dialog.Game2 = InvGame("Game2", go, true, "GameName", "HostScore", "ClientScore");
			dialog.Game3 = InvGame("Game3", go, true, "GameName", "HostScore", "ClientScore");
			dialog.CoinsText = Ui<Text>("CoinsText", go);
			dialog.ScoreText = Ui<Text>("ScoreText", go);
			// Win, Lose and Even all start inactive, and no result object shows until code
			// activates one.
			dialog.Win = Ui<RectTransform>("Win", go, false).gameObject;
			dialog.Lose = Ui<RectTransform>("Lose", go, false).gameObject;
			dialog.Even = Ui<RectTransform>("Even", go, false).gameObject;
			dialog.Description = Ui<Text>("Description", go);
			// UiButton runs first, and its button's GameObject becomes the parent of the "Text"
			// label that ButtonText refers to.
			dialog.ButtonText = Ui<Text>("Text", UiButton("Button", go, dialog.Confirm).gameObject);
			dialog.TemporalAudioPlayer = AudioPlayerPrefab();
			dialog.InformationTransform = Ui<RectTransform>("Information", go);
			return go;
		}

		// OfflineSubTotal: the host's scores so far; after the last round the result is sent and "Button" leads on.
		static void BuildOfflineSubTotal()
		{
			// Obj("Canvas") creates a new root object, and the page sits under it.
			OfflineSubTotalController page = Obj<OfflineSubTotalController>("OfflineSubTotal", Obj("Canvas"));
			// Unlike the dialog slots, the three grade slots start inactive, so no score shows
			// before a round is recorded.
			page.Grade0 = InvGame("Grade0", page.gameObject, false, "GameName", "Score");
			page.Grade1 = InvGame("Grade1", page.gameObject, false, "GameName", "Score");
			page.Grade2 = InvGame("Grade2", page.gameObject, false, "GameName", "Score");
			page.SendText = Ui<Text>("SendText", page.gameObject, false);
			page.Button = UiButton("Button", page.gameObject, page.Confirm, false).gameObject;
			// The page keeps the Countdown child's GameObject rather than its CountdownController
			// component.
			page.Countdown = Obj<CountdownController>("Countdown", page.gameObject).gameObject;
			page.TemporalAudioEffectPlayer = AudioPlayerPrefab();
		}
	}
}
