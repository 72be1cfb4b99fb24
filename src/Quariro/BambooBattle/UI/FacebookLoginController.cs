/*
 * A button that handles Facebook login, logout or friend invites and ties the outcome to the Parse
 * cloud user. UpdateNumber sets its label and visibility from the login state. Active has three
 * branches: an invite request; a logout that waits up to five seconds in WaitLogout and then logs
 * in to Parse again; and a login with read permissions that looks up a Parse user by userId and
 * then calls either Login or UpgradeToFBAccount. Parse continuations run through the action
 * queue's InvokeLater, and most outcomes re-enable the button through BroadcastLoginSuccess or
 * BroadcastLoginFail.
 */
using UnityEngine;
using UnityEngine.UI;

using Facebook.Unity;
using Parse;

using Quariro.Unity;
using Quariro.BambooBattle.Cloud;
using Quariro.BambooBattle.UI;
using System.Collections;
using System.Collections.Generic;
using Quariro.Unity.Audio;

namespace Quariro.BambooBattle.UI
{
    public class FacebookLoginController : GameBehaviour
    {
        private MainActionQueue mActionQueue;

        private Button mButton;

        public GameObject Root;

		public bool InviteFriendsInLogin;

		public Text ButtonText;

        public GameObject WarningAudioPlayer;
        public AudioClip ConfirmClip;

        public delegate void OnLoginHandler();

        public event OnLoginHandler OnLoginSuccess;
        public event OnLoginHandler OnLoginFail;

		public GameObject Toast;

        public bool HideInLogin = true;

		protected override void Awake ()
		{
			base.Awake ();
			// Hides the whole object when the config turns Facebook off.
			gameObject.SetActive(Config.isFacebookEnabled);
		}

        protected override void ReadyStart()
        {
            mActionQueue = Utils.GetActionQueue();
            mButton = GetComponent<Button>();


            UpdateNumber();
        }

		public void UpdateNumber ()
		{
			if (QuariroUtils.IsFBLoggedIn) {
				if (InviteFriendsInLogin) {
					ButtonText.text = mMessageBundle.Get("fbinvite_bn");
				} else {
					ButtonText.text = mMessageBundle.Get("logout_fbbn");
				}
			} else if (transform.parent.gameObject.name.CompareTo("LoginPanel") == 0) {
				ButtonText.text = mMessageBundle.Get("login_fbbn");
			} else {
				ButtonText.text = mMessageBundle.Get("fbconnect_bn");
			}

            // With HideInLogin set, the button disappears once the user is logged in.
            if (HideInLogin)
                gameObject.SetActive(!QuariroUtils.IsFBLoggedIn);
            else
                gameObject.SetActive(true);
		}

		public static void UpdateDisplayName (Quariro.Unity.Localization.MessageBundle messageBundle, GameUser gameUser)
		{
			// Uses zh_TW only for Traditional Chinese and en_US for every other language.
			string locale = "en_US";
			if (messageBundle.currentLanguage.Equals(SystemLanguage.ChineseTraditional)) {
				locale = "zh_TW";
			}
			FB.API ("/me?fields=name&locale=" + locale, HttpMethod.GET, result => {
				if (string.IsNullOrEmpty (result.Error)) {
					IDictionary<string,object> dict = result.ResultDictionary;
					// On success, the token expiry, token string and name are all set on the user
					// before a single Save call.
					gameUser.parseObject ["accessTokenExpireTime"] = AccessToken.CurrentAccessToken.ExpirationTime;
					gameUser.parseObject ["fbAccessToken"] = AccessToken.CurrentAccessToken.TokenString;

					gameUser.displayName = dict ["name"].ToString ();
					gameUser.Save ();
					GameObject root = GameObject.Find ("Root");
					if (root != null)
						root.BroadcastMessage ("PlayerPrefsUpdated", null, SendMessageOptions.DontRequireReceiver);
				} else {
					Debug.LogWarning ("Fail to get user name: " + result.Error);
				}
			});
		}

        private void BroadcastLoginSuccess()
        {
            if (Root != null)
                Root.BroadcastMessage("UpdateNumber", SendMessageOptions.DontRequireReceiver);

            if (OnLoginSuccess != null)
                OnLoginSuccess();
            
            mButton.interactable = true;

            // A success reached while logged out, as on the logout path, reloads the Home scene.
            if (!QuariroUtils.IsFBLoggedIn)
                Utils.ChangeScene("Home");
        }

        private void BroadcastLoginFail()
        {
            if (OnLoginFail != null)
                OnLoginFail();

            mButton.interactable = true;
			QuariroUtils.ShowToast (mMessageBundle.Get ("fblogin_fail"));
        }

        /// <summary>
        /// Sets the username to userId on the existing Parse object, so later lookups in Active
        /// find this account. Success is broadcast at once, without waiting for the display-name
        /// request.
        /// </summary>
        private void UpgradeToFBAccount(GameUser gameUser)
        {
			Debug.Log ("Upgrade current account to FB: " + gameUser.displayName);

			// FB login but can't connect to Cloud, user visit for the first time
			gameUser.parseObject ["username"] = QuariroUtils.userId;

			UpdateDisplayName (mMessageBundle, gameUser);

            BroadcastLoginSuccess();
        }

        private void Login(GameUser gameUser)
        {
			GA.report (QuariroUtils.activeSceneName, "Facebook", "Login");
            // Logs in to Parse using userId as the username.
            Parse.ParseUser.LogInAsync(QuariroUtils.userId, "1234").ContinueWith(u => {
                // Moves the handling onto the action queue instead of running it inside the task
                // continuation.
                mActionQueue.InvokeLater(() => {
                    FriendsCache friendsCache = Utils.GetFriendsCache();
                    Cloud.Push pushService = Utils.GetPushService();


                    // Clean up friend cache
                    if (friendsCache != null) {
                        // The friends cache is cleared whether the login succeeds or fails.
                        friendsCache.Clear();
                    }

                    if (u.IsFaulted || u.IsCanceled) {
                        Debug.LogWarning("Fail to connect to Parse cloud: " + u.Exception);
						// A failure while still logged in to Facebook reports a login failure;
						// otherwise, as after a logout, it returns to Home.
						if (QuariroUtils.IsFBLoggedIn) {
							BroadcastLoginFail ();
						} else {
							Utils.ChangeScene ("Home");
						}
                    } else {
                        Debug.Log("Success to login user");

                        // Attach parse cloud user into our object
                        gameUser.parseObject = u.Result;

                        // Load user items
                        gameUser.LoadItems();


						// The name refresh and success toast apply only to a Facebook-backed
						// login.
						if (QuariroUtils.IsFBLoggedIn) {
							UpdateDisplayName (mMessageBundle, gameUser);
							QuariroUtils.ShowToast (mMessageBundle.Get ("fblogin_success"));
						}

						BroadcastLoginSuccess ();
                    }

                    // Update parse cloud user's subscription or not
                    if (pushService != null) {
                        // Updated regardless of the login result.
                        pushService.UpdateInstallation();
                    }
                });
            });		
        }


        private IEnumerator WaitLogout(System.Action action)
        {
            // The only way to check FB get logout successfully: check IsFBLogIn property
            float startTime = Time.fixedTime;
            // Polls once per frame for at most five seconds of Time.fixedTime. The action runs
            // whether or not the logout took effect, with a toast if it did not.
            while ((Time.fixedTime - startTime) < 5) {
				if (!QuariroUtils.IsFBLoggedIn) {
                    break;
                }

                yield return 0;
            }

			if (QuariroUtils.IsFBLoggedIn) {
				QuariroUtils.ShowToast (mMessageBundle.Get ("fblogout_fail"));
            }

            if (action != null)
                action();
        }

        public void Active()
        {
            Instantiate(WarningAudioPlayer).GetComponent<TemporalAudioEffectPlayer>().Play(ConfirmClip);

            mButton.interactable = false;

			if (QuariroUtils.IsFBLoggedIn) {
				if (InviteFriendsInLogin) {
					GA.report (QuariroUtils.activeSceneName, "Facebook", "AppRequest");
					FB.AppRequest (
						mMessageBundle.Get ("login_fb_invite_friends_message"),
						null,
						null,
						null,
						null,
						null,
						null,
						delegate(IAppRequestResult result) {
							if (!result.Cancelled && string.IsNullOrEmpty (result.Error)) {
								QuariroUtils.ShowToast (mMessageBundle.Get ("frinvitation"));
							}
						}
					);
					// Re-enabled immediately, without waiting for the request's callback.
					mButton.interactable = true;
				} else {
					// Set before the logout and cleared again before a new login.
					QuariroUtils.IsForceFBLogOut = true;

					GA.report (QuariroUtils.activeSceneName, "Facebook", "LogOut");
					FB.LogOut ();
					StartCoroutine (WaitLogout (() => {
						Debug.Log ("Logout FB: " + QuariroUtils.IsFBLoggedIn);
						Login (Utils.GetGameUser ());
					}));
				}
            } else {
                IList<string> permissions;
                permissions = new List<string> {
					"public_profile",
					"user_friends"
                };

				// Login mean connect with FB now
				QuariroUtils.IsForceFBLogOut = false;

                FB.LogInWithReadPermissions(permissions, (result) => {
					if (QuariroUtils.IsFBLoggedIn) {
						GameUser gameUser = Utils.GetGameUser();
						AccessToken aToken = AccessToken.CurrentAccessToken;
						Debug.Log ("Login FB: " + aToken.UserId);

						// Check this FB account was registered or not.
						ParseQuery<ParseUser> query = ParseUser.Query
                            .WhereEqualTo("username", QuariroUtils.userId);
                        query.FindAsync().ContinueWith(t => {
                            mActionQueue.InvokeLater(() => {
                                // A failed or cancelled query is treated like "not found", so the
                                // current account is upgraded.
                                if (!(t.IsFaulted || t.IsCanceled)) {
									IEnumerable<ParseUser> matchUserList = t.Result;

                                    // Found device id and FB id in cloud
									if (matchUserList.GetEnumerator ().MoveNext ()) {
										// Login FB (device) account
										Debug.Log ("Find FB user from cloud: " + QuariroUtils.userId);
										Login (gameUser);
									} else {
										// This user can't login FB account, try to connect FB account to current user
										UpgradeToFBAccount (gameUser);
									}
                                } else {
									UpgradeToFBAccount (gameUser);
								}
                            });
                        });
                    } else {
						BroadcastLoginFail ();
                    }
                });

            }
        }
    }
}
