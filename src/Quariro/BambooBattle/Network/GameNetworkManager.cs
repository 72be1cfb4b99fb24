/*
 * Extends Unity's NetworkManager to handle losing a connection. Client disconnect, server
 * disconnect and application pause all lead to HandleDisconnectWarning. Unless the active scene is
 * a safe page, it switches to Home and runs ShowWarningDialog on the action queue.
 * mIsStandaloneMode is the shared flag: the server-disconnect and host-pause paths set it, and
 * isStandalone also sets it when it finds a Standalone-tagged object. For a pause, the dialog
 * coroutine first applies the score change and coin deduction, saves the user, and may report the
 * match break to a cloud function.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Parse;
using Quariro.Unity;
using Quariro.Unity.Localization;
using Quariro.BambooBattle.Cloud;
using Quariro.BambooBattle.Network;
using Quariro.BambooBattle.UI.Dialog;

namespace Quariro.BambooBattle.Network {

public class GameNetworkManager : NetworkManager
{
	/// <summary>
	/// Read and written only through isServer below. OnApplicationPause uses it to choose between
	/// dropping every server connection and disconnecting the client.
	/// </summary>
	private bool mIsServr = true;
	private bool mIsStandaloneMode = false; 

	public GameObject WarningDialog;

	public override void OnStartServer()
	{
		Debug.Log("OnStartServer");
		base.OnStartServer ();

		this.BroadcastMessage("OnServerStarted");
	}

	public override void OnServerAddPlayer(NetworkConnection conn, short playerControllerId, NetworkReader extraMessageReader)
	{
		Debug.Log("Cleint player was added: " + playerControllerId);
		base.OnServerAddPlayer (conn, playerControllerId, extraMessageReader);
	}

	/// <summary>
	/// Once a Standalone-tagged object has been seen, this stays true even after that object is
	/// destroyed, until the setter clears it.
	/// </summary>
	public bool isStandalone 
	{
		get 
		{
			if (mIsStandaloneMode)
				return true;
			if (GameObject.FindGameObjectWithTag("Standalone") != null) 
			{
				mIsStandaloneMode = true;
				return true;
			}
			else
				return false;

		}
		set{ mIsStandaloneMode = value;}
	}
	public override void OnClientSceneChanged(NetworkConnection conn)
	{
		// Outside the Match scene, Start is run again on every Player-tagged object's UserPlayer
		// before the base scene-change handling.
		if (!"Match".Equals (SceneManager.GetActiveScene ().name)) {
			GameObject[] ps = GameObject.FindGameObjectsWithTag ("Player");
			foreach (GameObject p in ps) {
				p.GetComponent<UserPlayer>().Start();
			}
		}


		base.OnClientSceneChanged (conn);
	}

	private IEnumerator ShowWarningDialog(bool triggerByUser)
	{
		MessageBundle messages = Quariro.Unity.QuariroUtils.GetMessageBundle ();

		GameUser user = Utils.GetGameUser ();
		MainActionQueue queue = Utils.GetActionQueue ();
		ParseObject oppUser = user.oppUserObject;
		// The score change is computed before branching, so the quit message can show its absolute
		// value even though only the user-triggered path applies it.
		int score = Utils.GetScoreChange (user.score, Utils.GetRobotPlayer ().score, 0, 1);

		if (triggerByUser)
		{
			// Only the pause path, where the player caused the loss, applies the score change and
			// deducts spentCoins before saving.
			user.score += score;
			user.coins -= user.spentCoins;
			user.Save (null);
		}

		//update offline match as break if the disconnected user is guest
		if (Config.isOfflineBattle && !Utils.isOfflineHostBattle)
		{
			List<int> clientScores = new List<int>();
			// The list always has Config.maxTurns entries: turns before user.turnIndex hold
			// recorded scores and the rest hold -1. For example, maxTurns 5 and turnIndex 2 give
			// [s0, s1, -1, -1, -1].
			for(int i = 0 ; i < Config.maxTurns ; i++)
			{
				if(i <= user.turnIndex - 1)
				{
					clientScores.Add(user.GetScore(i));
				}
				else
				{
					clientScores.Add(-1);
				}

			}
			Dictionary<string, object> dict = new Dictionary<string, object>{
				{"state", 3},//break
				{"id",Config.offlineMatchInfo.ObjectId},
				{"clientScores",clientScores}

			};
			ParseCloud.CallFunctionAsync<string> ("UpdateOfflineMatch", dict)
				.ContinueWith(r => {
					if (r.IsFaulted) {
						Debug.LogWarning ("Fail to update OfflineMatch: " + r.Exception);
					} else {
						queue.InvokeLater(()=>{

							Utils.GetPushService().SendOfflineMatchBreak(oppUser);		
							
						});
						Debug.Log ("Success to update OfflineMatch: " + r.Result);
					}
				});		
	
	
		}

		// This one-second wait runs after HandleDisconnectWarning has already started the change
		// to Home, so the dialog is created after that change has begun.
		yield return new WaitForSeconds(1f); 
		//ui 
		WarningDialogController dialog = 
			QuariroUtils.ShowDialog (WarningDialog).GetComponent<WarningDialogController> ();
		dialog.SetTitle (messages.Get("dissconnect_warning_title", null));
		if (triggerByUser) {
			dialog.SetText (messages.Get ("quitgame", new string[] { Mathf.Abs(score).ToString (), user.spentCoins.ToString() }));
		}else{
			dialog.SetText (messages.Get("dissconnect_warning_text", null));
		}
	}


	/// <summary>
	/// True when there is no game user. SubTotal and Rank count as safe only once max turns has
	/// been reached.
	/// </summary>
	private bool isInSafePages
	{
		get{
			GameUser user = Utils.GetGameUser ();
			if (user != null) {
				bool isMaxTurns = Utils.GetGameUser ().isMaxTurns;
				return (
				    "Home".Equals (QuariroUtils.activeSceneName) 
				    || "BattleResult".Equals (QuariroUtils.activeSceneName) 
				    || "SelectBet".Equals (QuariroUtils.activeSceneName) 
				    || (("SubTotal".Equals (QuariroUtils.activeSceneName)) && isMaxTurns)
				    || (("Rank".Equals (QuariroUtils.activeSceneName)) && isMaxTurns)
				    || "LocalGameMenu".Equals (QuariroUtils.activeSceneName)
				);
			}
			return true;
		}
	}

	/// <summary>
	/// Does nothing on safe pages, so a disconnect there shows no dialog and changes no score.
	/// </summary>
	private void HandleDisconnectWarning(bool triggerByUser)
	{
		if (!isInSafePages) 
		{
			Utils.ChangeScene ("Home", true);
			Utils.GetActionQueue().StartCoroutine(ShowWarningDialog (triggerByUser));
			GA.report("NetworkManager", "OnClientDisconnect", string.Empty, 1);
		}
	}

	public override void OnClientDisconnect(NetworkConnection conn)
	{
		base.OnClientDisconnect (conn);
		Debug.LogWarning ("OnClientDisconnect");

		HandleDisconnectWarning (false);

	}

	public override void OnServerDisconnect(NetworkConnection conn)
	{

		base.OnServerDisconnect (conn);

		Debug.LogWarning ("OnServerDisconnect");

		// Home and BattleResult are skipped here. Other scenes set standalone mode even where
		// HandleDisconnectWarning then finds a safe page and shows nothing.
		if (!"Home".Equals (QuariroUtils.activeSceneName) && !"BattleResult".Equals (QuariroUtils.activeSceneName))
		{
			mIsStandaloneMode = true;
			GA.report("NetworkManager", "OnServerDisconnect", string.Empty, 1);
			HandleDisconnectWarning(false);
		}

	}




	void OnApplicationPause(bool pauseStatus) {

		// Only reacts when pausing, not when resuming, and never in local game mode.
		if (!Config.isLocalGameMode && pauseStatus) {

			//because router's reaction
			if (this.isServer) {
				// As host, every client is dropped and standalone mode is set. Both branches pass
				// true, so the pause penalty path runs.
				NetworkServer.DisconnectAll();
				mIsStandaloneMode = true;

				HandleDisconnectWarning(true);

				GA.report("NetworkManager", "OnApplicationPause", "Server", 1);
			}
			else{
				client.Disconnect();
				HandleDisconnectWarning(true);
				GA.report("NetworkManager", "OnApplicationPause", "Client", 1);
			}
			
		}
	}

	public bool isServer
	{
		get{ return mIsServr ;}

		set{ mIsServr = value;}
	}

}

} //namespace
