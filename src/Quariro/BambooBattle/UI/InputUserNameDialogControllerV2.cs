/*
 * User-name dialog built on GameBehaviour that also offers a Facebook login. It fills the name
 * field from PlayerPrefs on ReadyStart and on Show. Confirm saves a non-blank name, notifies
 * listeners under Root through PlayerPrefsUpdated and re-saves the fetched cloud game user.
 * LoginFacebook disables the confirm button and starts the login; success closes the dialog, and
 * failure only re-enables the button.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

using Quariro.Unity;
using Quariro.Unity.UI.Dialog;
using Quariro.Unity.Audio;

namespace Quariro.BambooBattle.UI
{
    public class InputUserNameDialogControllerV2 : GameBehaviour
    {
        public string Key = "username";

        public GameObject WarningAudioPlayer;
        public AudioClip WarningClip;
        public AudioClip ConfirmClip;
        public GameObject AvatarDialog;
        public Text WarningText;
        public Button ConfirmButton;
        public GameObject Root;
        public FacebookLoginController mFacebookLoginCOntroller;

        /// <summary>
        /// The login events are subscribed each time ReadyStart runs, and this class never
        /// unsubscribes them.
        /// </summary>
        protected override void ReadyStart()
        {
            Reset();
            mFacebookLoginCOntroller.OnLoginSuccess += OnLoginSuccess;
            mFacebookLoginCOntroller.OnLoginFail += OnLoginFail;
        }

        public void Reset()
        {
            var go = GameObject.Find(Key);
            var inputField = go.GetComponent<InputField>();
            inputField.text = PlayerPrefs.GetString(Key);

            // mMessageBundle is not declared in this class, so it comes from GameBehaviour. It is
            // refreshed on each Reset, before Confirm can use it for the warning.
            mMessageBundle = QuariroUtils.GetMessageBundle();
        }

        public void Show()
        {
            gameObject.SetActive(true);
            Reset();
        }

        public void Cancel()
        {
            Close();
        }

        public void Confirm()
        {
            var root = GameObject.Find("Root");
            var go = GameObject.Find(Key);
            if (go != null)
            {
                var inputField = go.GetComponent<InputField>();
                if (inputField != null)
                {
                    if (inputField.text != null && inputField.text.Trim().Length > 0)
                    {
                        var gameUser = Utils.GetGameUser();

                        WritePrefs(inputField.text);
                        Close();


                        if (root != null)
                        {
                            root.BroadcastMessage("PlayerPrefsUpdated", null, SendMessageOptions.DontRequireReceiver);
                        }

                        if (gameUser != null)
                        {
                            gameUser.Fetch(delegate(Exception error, Cloud.GameUser fetchedUser)
                            {
                                fetchedUser.Save();
                            });
                        }
                        BambooBattle.Cloud.GA.report("Home", "Device", "Login");
                    }
                    else
                    {
                        // A blank or whitespace-only name, for example "   ", which trims to
                        // length 0, shows the warning text and sound, and nothing is saved.
                        WarningText.text = mMessageBundle.Get("no_name_warning");


                        Instantiate(WarningAudioPlayer).GetComponent<Quariro.Unity.Audio.TemporalAudioEffectPlayer>().Play(WarningClip);
                    }
                }
            }
        }

        /// <summary>
        /// Reached from Confirm, from Cancel and from a successful Facebook login. Outside the
        /// Settings scene it shows the push-promotion dialog, and shows the avatar dialog only
        /// while no Facebook login is active.
        /// </summary>
        private void Close()
        {
            Instantiate(WarningAudioPlayer).GetComponent<Quariro.Unity.Audio.TemporalAudioEffectPlayer>().Play(ConfirmClip);

            gameObject.SetActive(false);
            if (String.Compare("Settings", QuariroUtils.activeSceneName) != 0)
            {
                Utils.GetPushService().ShowPromoteDialog();
                if (!QuariroUtils.IsFBLoggedIn)
                {
                    QuariroUtils.ShowDialog(AvatarDialog);
                }
            }
        }

        public void WritePrefs(string value)
        {
            PlayerPrefs.SetString(Key, value);
        }

        private void OnLoginSuccess()
        {
            Close();
        }

        private void OnLoginFail()
        {
            ConfirmButton.interactable = true;
        }

        /// <summary>
        /// The confirm button stays disabled until OnLoginFail re-enables it. On success, Close
        /// hides the whole dialog instead.
        /// </summary>
        public void LoginFacebook()
        {
            Instantiate(WarningAudioPlayer).GetComponent<Quariro.Unity.Audio.TemporalAudioEffectPlayer>().Play(ConfirmClip);
            ConfirmButton.interactable = false;
            mFacebookLoginCOntroller.Active();
        }
    }
}
