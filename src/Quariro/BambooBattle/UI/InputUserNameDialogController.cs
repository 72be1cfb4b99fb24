/*
 * Dialog that asks the player for a user name, stored in PlayerPrefs under Key and shown in the
 * InputField on the GameObject named after Key. Reset fills that field. Outside the Settings
 * scene, Reset also shows the first-run group, where the gender toggles are either preset from
 * Config or hidden. Confirm stores a non-blank name, closes the dialog, re-saves the fetched cloud
 * game user and broadcasts PlayerPrefsUpdated under Root. A blank name instead shows a warning and
 * plays a sound.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

using Quariro.Unity;
using Quariro.Unity.UI.Dialog;

namespace Quariro.BambooBattle.UI
{
	public class InputUserNameDialogController : DialogController {

		public string Key = "username";

		private Quariro.Unity.Localization.MessageBundle mMessageBundle;

		public GameObject SettingsGroup;
		public GameObject FirstGroup;
		public GameObject MaleToggle;
		public GameObject FemaleToggle;
		public GameObject WarningAudioPlayer;
		public AudioClip WaningClip;
		public AudioClip ConfirmClip;
		public GameObject AvatarDialog;
        public GameObject GenderToggles;

		public void Start(){
			Reset ();
		}

    	/// <summary>
    	/// The field is found by GameObject name, so an object named exactly as Key must exist in
    	/// the scene when this runs.
    	/// </summary>
    	public void Reset() {
            var go = GameObject.Find(Key);
            var inputField = go.GetComponent<InputField> ();
            inputField.text = PlayerPrefs.GetString(Key);

            mMessageBundle = QuariroUtils.GetMessageBundle();
		
			if("Settings".Equals(QuariroUtils.activeSceneName)){
				SettingsGroup.SetActive (true);
			}else{
				FirstGroup.SetActive (true);
				if (Config.isGenderPromotionEnabled) {
					switch (Config.gender) {
					case Config.GENDER_MALE :
						MaleToggle.GetComponent<Toggle> ().isOn=true;
						break;
					case Config.GENDER_FEMALE :
						FemaleToggle.GetComponent<Toggle> ().isOn=true;
						break;
					}	
				} else {
					GenderToggles.SetActive (false);
					Config.gender = 0;
				}
			}
        }

		public void Show(){
			gameObject.SetActive (true);
			Reset();
		}

		public void Cancel(){
			Close ();
		}

		public void Confirm(){
			var root = GameObject.Find("Root");
			var go = GameObject.Find(Key);
			if(go != null){
				var inputField = go.GetComponent<InputField>();
				if(inputField != null){
					if(inputField.text != null && inputField.text.Trim().Length > 0){
						var gameUser = Utils.GetGameUser();

						// The name is written before Close, so the dialogs that Close opens and
						// the PlayerPrefsUpdated receivers below already see the new value.
						WritePrefs(inputField.text);
						Close ();


						if(gameUser != null){
							gameUser.Fetch(delegate(Exception error, Cloud.GameUser fetchedUser) {
								fetchedUser.Save();
							});
						}

						if(root != null){
							root.BroadcastMessage("PlayerPrefsUpdated", null, SendMessageOptions.DontRequireReceiver);
						}
						BambooBattle.Cloud.GA.report ("Home", "Device", "Login");
					}else{
						// A whitespace-only entry such as "   " trims to length 0 and lands here,
						// and nothing is saved.
						QuariroUtils.FindDescendant(gameObject, "Title").GetComponent<Text>().text = mMessageBundle.Get("no_name_warning");	


						Instantiate(WarningAudioPlayer).GetComponent<Quariro.Unity.Audio.TemporalAudioEffectPlayer>().Play(WaningClip);
					}
				}
			}
		}

		/// <summary>
		/// Plays the confirm sound through a new player instance and hides the dialog. Outside the
		/// Settings scene it then shows the push-promotion dialog and the avatar dialog.
		/// </summary>
		private void Close(){
			Instantiate(WarningAudioPlayer).GetComponent<Quariro.Unity.Audio.TemporalAudioEffectPlayer>().Play(ConfirmClip);

			gameObject.SetActive (false);
			if (String.Compare ("Settings", QuariroUtils.activeSceneName) != 0) {
				Utils.GetPushService ().ShowPromoteDialog ();
				QuariroUtils.ShowDialog (AvatarDialog);
			} 
		}

		public void WritePrefs(string value){
			PlayerPrefs.SetString(Key, value);
		}

		public void OnSexToggle(int sex){
			Config.gender = sex;
		}
    }
}
