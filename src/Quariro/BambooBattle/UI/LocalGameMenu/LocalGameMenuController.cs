/*
 * Menu that starts a local game or opens its ranking. Both actions set Config's local-game mode
 * and name, report the choice, and load a scene through SceneLoaderController.
 */
using UnityEngine;
using Quariro.Unity.Utils;
using Quariro.Unity.UI;
using Parse;
using Quariro.Unity.Audio;
using UnityEngine.UI;

namespace Quariro.BambooBattle.UI.LocalGameMenu
{
	public class LocalGameMenuController : PageController {
		
		public SceneLoader SceneLoaderController;
		
		public GameObject TemporaryAudioEffectPlayerObject;

		public AudioClip ButtonClip;
		
		public AudioClip RankClip;

		
		protected override void ReadyStart(){
		
		}
	
		
		/// <summary>
		/// name serves both as the scene to load and as the localGameName that LocalGameController
		/// uses for its title key and ranking query.
		/// </summary>
		public void LoadGame(string name){
			
			Instantiate(TemporaryAudioEffectPlayerObject).GetComponent<TemporalAudioEffectPlayer>().Play(ButtonClip);
			
			Config.isLocalGameMode = true;
			BambooBattle.Cloud.GA.report("LocalGameMenu", "Game", name);
			mGameUser.numLocalBattles++;
			mGameUser.state = 3;
			Config.localGameName = name;
			SceneLoaderController.mSceneName = name;
			SceneLoaderController.LoadScene();
		}
	
		/// <summary>
		/// Unlike LoadGame, this neither counts a battle nor changes the game user's state.
		/// </summary>
		public void LoadRank(string name){
			Instantiate(TemporaryAudioEffectPlayerObject).GetComponent<TemporalAudioEffectPlayer>().Play(RankClip);
			
			Config.isLocalGameMode = true;
			BambooBattle.Cloud.GA.report("LocalGameMenu", "Rank", name);
			Config.localGameName = name;
			SceneLoaderController.mSceneName = "LocalGameRank";
			SceneLoaderController.LoadScene();
		}
	}
}
