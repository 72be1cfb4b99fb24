/*
 * Runs matchmaking for the Match scene: it gets match info either from the Parse cloud function or
 * from an invitation's stored info, then either creates a UNet match and publishes its network id
 * on the MatchRoom record, or polls that record until the host's network id appears and joins it.
 * Both paths end in OnMatch, with a null exception on success or an exception on failure; a failed
 * quick match falls back to a standalone host game against a robot opponent, and a failed
 * invitation goes back to Home. Two one-shot hooks are shared state: mServerStartedHook runs from
 * OnServerStarted once the local server is up, and mLocalUserDeployedHook runs when the local
 * player reports ready. Most Parse task continuations pass their Unity-side work to
 * mActionQueue.InvokeLater, and mClient holds the current role, which also labels every analytics
 * report.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using UnityEngine.Networking.Match;
using UnityEngine.Networking.Types;
using Quariro.Unity;
using Quariro.Unity.Localization;
using Quariro.Unity.Animation;
using Quariro.BambooBattle.Network;
using Quariro.BambooBattle.UI;
using Quariro.BambooBattle.UI.Dialog;
using Quariro.BambooBattle.UI.Match;
using SimpleJSON;
using Parse;
using Quariro.BambooBattle.Robot;

namespace Quariro.BambooBattle.Cloud
{
	public class Matcher : GameBehaviour
	{
		/// <summary>
		/// Sent as the X-Parse-Application-Id header by GetMatchRequest; restApiKey below is sent
		/// as the REST API key header.
		/// </summary>
		private readonly static string applicationKey = "YOUR_PARSE_APPLICATION_ID";
		private readonly static string restApiKey = "YOUR_PARSE_REST_API_KEY";

		private MainActionQueue mActionQueue;
		private GameNetworkManager mNetworkManager;
		/// <summary>
		/// Starts as client; it is set to false when hosting, in offline battle, or on the fallback
		/// to standalone, and OnMatch copies it into mNetworkManager.isServer.
		/// </summary>
		private bool mClient = true;
		private float mStartMatchTime;
		/// <summary>
		/// One-shot: set in OnMatchCreate, then run and cleared by OnServerStarted.
		/// </summary>
		private System.Action mServerStartedHook;
		/// <summary>
		/// One-shot: set on OnMatch's failure path and nulled on its success path, so a later ready
		/// event finds nothing to run.
		/// </summary>
		private System.Action mLocalUserDeployedHook;
		/// <summary>
		/// Seconds a client keeps polling for the host's networkId (measured with
		/// realtimeSinceStartup); WaitClientTime is how long a host waits for a clientUser
		/// (measured with fixedTime).
		/// </summary>
		public float WaitHostTime = 15f;
		public float WaitClientTime = 5f;
		public GameObject MatchTimeout;
		public GameObject StandaloneMode;

		private Text mCountdownText;
		private GameObject mOppState;
		private GameObject mRadar;
		private GameObject mScanImage;
		private GameObject mFight;
		/// <summary>
		/// Kept apart from the label so UpdateMatchText can write the current status again after it
		/// looks the label up.
		/// </summary>
		private string mMatchStatus = "Preparing...";
		private List<Image> mShineList = new List<Image>();
		private List<QuariroAnimation> mRadarAnimationList = new List<QuariroAnimation>();
		/// <summary>
		/// Baseline in fixedTime seconds for ReportMilliSeconds; each report moves it forward.
		/// </summary>
		private float mLastReportTime;
		/// <summary>
		/// True when the match came from mGameUser.preMatchInfo rather than from the cloud request;
		/// on failure OnMatch goes back to Home instead of falling back to a robot.
		/// </summary>
		private bool mIsInvitation;
		public GameObject WarningDialog;

		/// <summary>
		/// Acts only in the Match scene and finds its UI by object name. UpdateMatchText assigns
		/// mCountdownText, so it has to run before StartMatch, whose callbacks write to that label.
		/// </summary>
		protected override void ReadyStart()
		{
			if (QuariroUtils.activeSceneName.Equals("Match"))
			{
				mScanImage = GameObject.Find("ScanImage");
				mActionQueue = GameObject.FindGameObjectWithTag("Cloud").GetComponent<MainActionQueue>();

				mFight = GameObject.Find("Countdown").GetComponent<UI.Match.Countdown>().Fight;
				mMatchStatus = mMessageBundle.Get("prepare");
				QuariroUtils.FindDescendant(GameObject.Find("UserStateBase"), "UserState").GetComponent<PlayerStateController>().SetUserObject(mGameUser.parseObject);
				mOppState = QuariroUtils.FindDescendant(GameObject.Find("OppStateBase"), "UserState");
				// The opponent panel stays hidden until SetOppUser shows it.
				mOppState.SetActive(false);
				mRadar = GameObject.Find("Radar");
				// Expects objects named Shine1 to Shine4; they start fully transparent, and
				// OnPrepared then fades them in and out.
				for (int i = 1; i <= 4; i++)
				{
					mShineList.Add(GameObject.Find("Shine" + i).GetComponent<Image>());
				}
				foreach (var shine in mShineList)
				{
					shine.SetAlpha (0);
				}
				UpdateMatchText ();
				StartMatch(OnMatch);
				Config.isLocalGameMode = false;
			} else
			{
				Debug.LogWarning("Not in match page...");
			}
		}

		/// <summary>
		/// Stops the fades that OnPrepared started. The list is never cleared, so calling this
		/// again stops the same objects again.
		/// </summary>
		void StopRadarAnimations ()
		{
			foreach (var animation in mRadarAnimationList)
			{
				animation.Stop ();
			}
		}

		IEnumerator DelayToBroadcastMatchDone ()
		{
			yield return new WaitForSeconds (3f);
			Utils.BroadcastMatchDone();
		}

		/// <summary>
		/// Started through mActionQueue once the change to Home has been requested; it waits one
		/// second and then shows the invitation-failure dialog.
		/// </summary>
		IEnumerator ShowWarningDialog ()
		{
			var messageBundle = QuariroUtils.GetMessageBundle();
			yield return new WaitForSeconds (1);
			var warningDialog = QuariroUtils.ShowDialog(WarningDialog).GetComponent<WarningDialogController>();
			warningDialog.SetTitle(messageBundle.Get("invite_match_fail_title"));
			warningDialog.SetText(messageBundle.Get("invite_match_fail_desc"));
		}

		/// <summary>
		/// Completion callback for StartMatch, given to it from ReadyStart and used directly in
		/// offline battle.
		/// </summary>
		void OnMatch(Exception e)
		{
			// When this device is not the offline host, the host's scores are copied to the robot
			// by position. An entry that does not parse is skipped but still uses up its index, so
			// ["10","x","30"] sets slots 0 and 2.
			if (Config.isOfflineBattle && !Utils.isOfflineHostBattle)
			{
				var scores = Config.offlineMatchInfo.Get<IEnumerable<object>>("hostScores");
				int scoreIdx = 0;
				int score;
				var robotPlayer = Utils.GetRobotPlayer();
				foreach (var scoreObject in scores)
				{
					if (int.TryParse(scoreObject.ToString(), out score)) {
						robotPlayer.SetScore(scoreIdx, score);
					}
					scoreIdx++;
				}
			}

			StopRadarAnimations();

			if(e == null)
			{
				mFight.SetActive(true);
				mCountdownText.text = mMatchStatus = string.Empty;
				Debug.Log("Spend " + (Time.fixedTime - mStartMatchTime) + " to complete a match");
				GA.reportTiming("Match", ReportMilliSeconds(), mClient?"Client":"Server", "Matched");
				// A host whose opponent is the robot, or any offline battle, sets up the
				// standalone game at once: it removes the match timeout, spawns StandaloneMode,
				// drops any pending ready hook and broadcasts match done after three seconds.
				if((!mClient && Utils.IsRobotPlayer(mGameUser.oppUserObject))||
					(Config.isOfflineBattle))
				{
					var timeoutObj = GameObject.FindGameObjectWithTag("MatchTimeout");
					if(timeoutObj != null)
					{
						Destroy(timeoutObj);
					}
					Instantiate(StandaloneMode);
					mLocalUserDeployedHook = null;
					StartCoroutine (DelayToBroadcastMatchDone());
				}
				GA.report("Match", "NormalStart");
			} else 
			{
				// A failed quick match falls back to a robot opponent. It is captured now so that
				// the deferred hook uses this same robot.
				if (!mIsInvitation)
				{
					var commitRobotObject = Utils.GetRobotPlayer();
					GA.reportTiming("Match", ReportMilliSeconds(), mClient?"Client":"Server", "MatcheFail");
					Debug.Log(e.ToString());
					// This hook is only for server. Client should not affect by this
					mLocalUserDeployedHook =
						() =>
					{
						var timeoutObj = GameObject.FindGameObjectWithTag("MatchTimeout");
						Action commitPlayer = () =>
						{
							SetOppUser(commitRobotObject.parseUser, false, null);
							StartCoroutine(DelayToBroadcastMatchDone());
						};
						if(timeoutObj != null)
						{
							Destroy(timeoutObj);
						}
						mLocalUserDeployedHook = null;
						Instantiate(StandaloneMode);
						mFight.SetActive(true);
						mCountdownText.text = string.Empty;
						// If an opponent object is already set, the robot's parseUser is committed
						// at once. Otherwise the robot first queries a player using
						// mGameUser.score, and commitPlayer runs whether that query finds a cloud
						// player or not.
						if (mGameUser.oppUserObject != null)
						{
							GA.report("Match", mClient?"Client":"Server", "RobotRealUser");
							commitPlayer();
						} else
						{
							// Get from parse
							commitRobotObject.QueryPlayer(mGameUser.score, (player) => 
								{
									if (player == null)
									{
										GA.report("Match", mClient?"Client":"Server", "RobotLocal");
										Debug.LogWarning("Fail to query robot player from cloud, using local fake players");
									} else
									{
										GA.report("Match", mClient?"Client":"Server", "RobotCloud");
									}
									commitPlayer();
								});
						}
					};
					// A client has no server yet, so it tears down its client and matchmaker,
					// restarts as a standalone host and leaves the hook for OnLocalPlayerEvent. A
					// server runs the hook right away.
					if(mClient)
					{
						Debug.Log("Run client fail routine");
						var manager = mNetworkManager = Utils.GetNetworkManager();
						manager.StopClient();
						manager.StopMatchMaker();
						manager.StartHost();
						manager.isStandalone = true;
						mClient = false;
					} else
					{
						mLocalUserDeployedHook.Invoke();
					}
					GA.report("Match", "FailStart");
				} else
				{
					Utils.ChangeScene("Home", true);
					mActionQueue.StartCoroutine(ShowWarningDialog());
				}
			}
			mNetworkManager.isServer = !mClient;
		}

		void InitNetworkManager()
		{
			mNetworkManager = GetComponent<GameNetworkManager>();
		}

		/// <summary>
		/// Creates an unadvertised two-player match whose name is userId_frameCount and whose
		/// password argument is this user's id. Clients pass the same value as hostUserId when they
		/// join. The result goes to OnMatchCreate together with the cloud match info.
		/// </summary>
		void Host(Action<Exception> callback, JSONNode cloudMatchInfo, bool isInvitation)
		{
			InitNetworkManager ();
			mNetworkManager.StartMatchMaker();
			mNetworkManager.matchMaker.CreateMatch(
				QuariroUtils.userId + "_" + Time.frameCount,
				2u,
				false,
				QuariroUtils.userId,
				string.Empty,
				string.Empty,
				0,
				0,
				(success, extendedInfo, matchInfo) => OnMatchCreate(success, extendedInfo, matchInfo, callback, cloudMatchInfo, isInvitation)
			);
		}

		/// <summary>
		/// Runs the pending server hook once and clears it, so a second server start only logs a
		/// warning.
		/// </summary>
		public void OnServerStarted ()
		{
			if (mServerStartedHook != null)
			{
				mServerStartedHook();
				mServerStartedHook = null;
			} else
			{
				Debug.LogWarning("No ServerStartedHook");
			}
		}

		/// <summary>
		/// Shows the opponent's panel in place of the radar and stores the opponent on mGameUser.
		/// Only the host or offline path completes the callback here; a client's success comes from
		/// OnMatchJoined.
		/// </summary>
		void SetOppUser (ParseObject user, bool isHost, Action<Exception> callback)
		{
			StopRadarAnimations ();
			mRadar.SetActive(false);
			mOppState.SetActive(true);
			mOppState.GetComponent<PlayerStateController>().SetUserObject (user);
			mGameUser.oppUserObject = user;
			if (isHost)
			{
				if (callback != null)
				{
					callback(null);
				}
			}
		}

		/// <summary>
		/// Spawns the MatchTimeout object for this room. A host uses clientUser as the opponent,
		/// unless the room is flagged isRobot, in which case it uses hostUser; a client always uses
		/// hostUser. In offline battle, matchRoom is Config.offlineMatchInfo.
		/// </summary>
		void OnOpponentFound (ParseObject matchRoom, bool isHost, Action<Exception> callback, bool isInvitation, bool isOffline = false)
		{
			var matchTimeout = Instantiate(MatchTimeout);
			mCountdownText.text = mMatchStatus = mMessageBundle.Get("matched");
			matchTimeout.GetComponent<MatchTimeout>().matchRoom = matchRoom;
			matchTimeout.GetComponent<MatchTimeout>().isInvitation = isInvitation;
			matchTimeout.GetComponent<MatchTimeout>().isClient = !isHost;
			ParseUser user;
			if(isHost)
			{
				if(matchRoom.ContainsKey("isRobot")&&matchRoom.Get<bool>("isRobot"))
				{
					user = matchRoom.Get<ParseUser>("hostUser");
				} else
				{
					user = matchRoom.Get<ParseUser>("clientUser");
				}
			} else
			{
				user = matchRoom.Get<ParseUser>("hostUser");
			}
			// The user is fetched before it is shown. A failed or cancelled fetch reaches the
			// callback as an exception.
			user.FetchIfNeededAsync().ContinueWith(t =>
				{
					if(!t.IsFaulted && !t.IsCanceled)
					{
						Debug.Log("Update opponent's state: " + user.Get<string>("displayName"));
						mActionQueue.InvokeLater(() =>
							{
								SetOppUser(user, isOffline||isHost, callback);
							});
					} else
					{
						Debug.LogWarning("Fail to get user object: " + t.Exception);
						mActionQueue.InvokeLater(() =>
							{
								callback(new UnityException("Fail to get user object: " + t.Exception));
							});
					}
				});
			if (isInvitation)
			{
				GA.report("Invitation", mClient?"Client":"Server", "OnOpponentFound");
			} else
			{
				GA.report("QuickMatch", mClient?"Client":"Server", "OnOpponentFound");
			}
		}

		void OnConnected ()
		{
			GA.reportTiming("Match", ReportMilliSeconds(), mClient?"Client":"Server", "OnConnected");
		}

		/// <summary>
		/// Returns the milliseconds since the last report and resets the baseline. With a baseline
		/// of 10.0 and a current time of 12.5, it returns 2500 and the baseline becomes 12.5, so
		/// each report measures only its own step.
		/// </summary>
		long ReportMilliSeconds()
		{
			var durationMilliseconds = (long)((Time.fixedTime - mLastReportTime) * 1000f);
			mLastReportTime = Time.fixedTime;
			return durationMilliseconds;
		}

		/// <summary>
		/// Sets the status text, then starts each shine's endless fade after a random delay of 0 to
		/// 1 second, timed from half of the scan image's rotation speed. Every fade goes into
		/// mRadarAnimationList so that StopRadarAnimations can stop it.
		/// </summary>
		IEnumerator OnPrepared (bool isInvitation)
		{
			if (isInvitation)
			{
				mCountdownText.text = mMatchStatus = mMessageBundle.Get("connection");
			} else
			{
				mCountdownText.text = mMatchStatus = mMessageBundle.Get("match");
			}
			foreach (var shine in mShineList)
			{
				yield return new WaitForSeconds(UnityEngine.Random.value);
				var fadeInOut = new FadeInOut(new GraphicColorUpdater(shine), int.MaxValue, mScanImage.GetComponent<ImageRotation>().RotationSpeed * 0.5f, 0.05f);
				fadeInOut.Start(this);
				mRadarAnimationList.Add(fadeInOut);
			}
			GA.reportTiming("Match", ReportMilliSeconds(), mClient?"Client":"Server", "OnPrepared");
		}

		/// <summary>
		/// Looks up the Countdown label again each time it is called, so it also works on a freshly
		/// loaded scene object.
		/// </summary>
		public void UpdateMatchText()
		{
			mCountdownText = GameObject.Find ("Countdown").GetComponent<Text> ();
			mCountdownText.text = mMatchStatus;
		}

		/// <summary>
		/// Host-side polling. After one second it refetches the room: if clientUser is present, the
		/// opponent is found; if not, it starts again while the time since startTime is within
		/// WaitClientTime, and otherwise fails. startTime carries over between retries, so the
		/// limit covers the whole wait: with a limit of 5 and a start at 100, a fetch at 104
		/// retries and one at 106 fails. A failed fetch is treated like a missing client.
		/// </summary>
		IEnumerator WaitClient (ParseObject matchRoom, float startTime, Action<Exception> callback, bool isInvitation)
		{
			Action performAction = null;
			Action successAction = () =>
			{
				OnOpponentFound(matchRoom, true, callback, isInvitation);
				Debug.Log("Client reister its id to MatchRoom, start to wait client connection");
			};
			Action failAction = () =>
			{
				Debug.Log("Wait client timeout");
				// On timeout, the room is deleted. The callback runs only if the Match scene is
				// still active.
				mActionQueue.InvokeLater(() =>
					{
						matchRoom.DeleteAsync();
						if ("Match".Equals (QuariroUtils.activeSceneName))
						{
							callback(new UnityException("Wait client timeout"));
						}
					});
			};
			Action retryAction = () =>
			{
				Debug.Log("Retry fetch data again");
				StartCoroutine(WaitClient(matchRoom, startTime, callback, isInvitation));
			};
			yield return new WaitForSeconds(1);
			matchRoom.FetchAsync().ContinueWith(t =>
				{
					mActionQueue.InvokeLater(() =>
						{
							if(!t.IsFaulted && !t.IsCanceled)
							{
								if (matchRoom.ContainsKey("clientUser"))
								{
									performAction = successAction;
								} else if (Time.fixedTime - startTime <= WaitClientTime)
								{
									performAction = retryAction;
								} else
								{
									performAction = failAction;
								}
							} else
							{
								Debug.LogWarning("Fail to fetch MatchRoom" + t.Exception);
								if (Time.fixedTime - startTime <= WaitClientTime)
								{
									performAction = retryAction;
								} else
								{
									performAction = failAction;
								}
							}
							if (performAction != null)
							{
								performAction();
							} else
							{
								Debug.LogError("performAction is null");
							}
						});
				});
		}

		/// <summary>
		/// On success, this loads the MatchRoom named by the cloud id, switches the role to server
		/// and installs the server hook. Only after that does it pass the match to the network
		/// manager, so the hook is already in place when OnServerStarted fires.
		/// </summary>
		void OnMatchCreate(bool success, string extendedInfo, MatchInfo matchInfo, Action<Exception> callback, JSONNode cloudMatchInfo, bool isInvitation)
		{
			mActionQueue.InvokeLater (
				()=>
				{
					if (success)
					{
						var query = ParseObject.GetQuery("MatchRoom");
						Debug.Log("Create match succeeded: " + matchInfo.networkId);
						query.GetAsync(cloudMatchInfo["id"]).ContinueWith(t =>
							{
								if(!t.IsFaulted && !t.IsCanceled)
								{
									var matchRoom = t.Result;
									mClient = false;
									mServerStartedHook = () =>
									{
										NetworkManager.networkSceneName = string.Empty;
										matchRoom["networkId"] = (long)matchInfo.networkId;
										IDictionary<string, object> parameters = new Dictionary<string, object> {
											{ "id", matchRoom.ObjectId },
											{ "networkId", (long)matchInfo.networkId }
										};
										// Saves the networkId through the SaveNetworkId cloud
										// function. On success it either goes straight to the
										// opponent, if a client has already registered, or starts
										// polling with WaitClient.
										ParseCloud.CallFunctionAsync<string> ("SaveNetworkId", parameters).ContinueWith (r => 
											{
												mActionQueue.InvokeLater (() =>
													{
														if (!r.IsFaulted && !r.IsCanceled)
														{
															Debug.Log ("Register networkId to MatchRoom: " + matchInfo.networkId);
															if (isInvitation)
															{
																GA.report ("Invitation", mClient ? "Client" : "Server", "RegisterNetworkIdSuccess");
															} else
															{
																GA.report ("QuickMatch", mClient ? "Client" : "Server", "RegisterNetworkIdSuccess");
															}
															if (matchRoom.ContainsKey ("clientUser")) {
																OnOpponentFound (matchRoom, true, callback, isInvitation);
															} else {
																StartCoroutine (WaitClient (matchRoom, Time.fixedTime, callback, isInvitation));
															}
														} else
														{
															Debug.LogException (r.Exception);
															callback (new UnityException ("Fail to register network id"));
															if (isInvitation)
															{
																GA.report ("Invitation", mClient ? "Client" : "Server", "RegisterNetworkIdFail");
															} else
															{
																GA.report ("QuickMatch", mClient ? "Client" : "Server", "RegisterNetworkIdFail");
															}
														}
													}
												);
											}
										);
									};

									mActionQueue.InvokeLater (() => 
										{
											mNetworkManager.OnMatchCreate (success, extendedInfo, matchInfo);
											if (isInvitation)
											{
												GA.report ("Invitation", mClient ? "Client" : "Server", "CreateMatchSuccess");
											} else
											{
												GA.report ("QuickMatch", mClient ? "Client" : "Server", "CreateMatchSuccess");
											}
										});
								} else
								{
									mActionQueue.InvokeLater (() => 
										{
											callback(t.Exception);
											if (isInvitation)
											{
												GA.report ("Invitation", mClient ? "Client" : "Server", "CreateMatchFail");
											} else
											{
												GA.report ("QuickMatch", mClient ? "Client" : "Server", "CreateMatchFail");
											}
										});
								}
							});
					} else
					{
						Debug.LogError("Create match failed: " + extendedInfo);
						callback(new UnityException("Create match failed"));
					}
				}
			);
		}

		/// <summary>
		/// On success, passes the join info to the network manager, reports success through the
		/// callback and logs the connect timing.
		/// </summary>
		void OnMatchJoined (bool success, string extendedInfo, MatchInfo matchJoin, Action<Exception> callback, bool isInvitation)
		{
			if(success)
			{
				Debug.Log("Join match succeeded");
				mNetworkManager.OnMatchJoined (success, extendedInfo, matchJoin);
				callback(null);
				OnConnected ();
				if (isInvitation)
				{
					GA.report ("Invitation", mClient ? "Client" : "Server", "JoinMatchSuccess");
				} else
				{
					GA.report ("QuickMatch", mClient ? "Client" : "Server", "JoinMatchSuccess");
				}
			} else
			{
				Debug.LogError("Join match failed");
				if (isInvitation)
				{
					GA.report ("Invitation", mClient ? "Client" : "Server", "JoinMatchFail");
				} else
				{
					GA.report ("QuickMatch", mClient ? "Client" : "Server", "JoinMatchFail");
				}
			}
		}

		/// <summary>
		/// Client-side polling for the host's networkId. After one second it reads the room: if
		/// networkId is present, it shows the opponent and joins; if not, it retries until
		/// WaitHostTime has passed since startTime. With 15 seconds and a start at 200, it keeps
		/// retrying until 215. A failed query goes straight to the callback with no retry.
		/// </summary>
		IEnumerator WaitHost (float startTime, Action<Exception> callback, JSONNode matchInfo, bool isInvitation)
		{
			var query = ParseObject.GetQuery("MatchRoom");
			Debug.Log("Start to wait host!");
			yield return new WaitForSeconds(1);
			Debug.Log("End wait host!");
			query.GetAsync(matchInfo["id"]).ContinueWith(t =>
				{
					if(!t.IsFaulted && !t.IsCanceled)
					{
						mActionQueue.InvokeLater(() =>
							{
								var matchRoom = t.Result;
								Debug.Log("Query return: " + matchRoom);
								if (matchRoom.ContainsKey("networkId"))
								{
									Debug.Log("networkId is available: " + matchRoom["networkId"]);
									// Reading networkId as a long or joining can throw; that error
									// goes to the callback instead of escaping the queued action.
									try {
										Debug.Log("Join: " + matchRoom.Get<long>("networkId") + ", " + matchInfo["hostUserId"]);
										OnOpponentFound(matchRoom, false, callback, isInvitation);
										mNetworkManager.matchMaker.JoinMatch((NetworkID)matchRoom.Get<long>("networkId"), matchInfo["hostUserId"], "", "", 0, 0, (success, extendedInfo, matchJoinInfo)
											=>
											{
												OnMatchJoined (success, extendedInfo, matchJoinInfo, callback, isInvitation);
											});
									} catch (System.Exception ex)
									{
										callback(ex);
										if (isInvitation)
										{
											GA.report ("Invitation", mClient ? "Client" : "Server", "JoinMatchFail");
										} else
										{
											GA.report ("QuickMatch", mClient ? "Client" : "Server", "JoinMatchFail");
										}
									}
								} else
								{
									Debug.Log("No networkId try again");
									if (Time.realtimeSinceStartup - startTime <= WaitHostTime)
									{
										StartCoroutine(WaitHost(startTime, callback, matchInfo, isInvitation));
									} else
									{
										callback(new UnityException("Fail to wait host's networkId"));
										if (isInvitation)
										{
											GA.report ("Invitation", mClient ? "Client" : "Server", "WaitServerFail");
										} else
										{
											GA.report ("QuickMatch", mClient ? "Client" : "Server", "WaitServerFail");
										}
									}
								}
							});
					} else
					{
						Debug.LogException(t.Exception);
						mActionQueue.InvokeLater(() =>
							{
								if (isInvitation)
								{
									GA.report ("Invitation", mClient ? "Client" : "Server", "HostCancel");
								} else
								{
									GA.report ("QuickMatch", mClient ? "Client" : "Server", "QueryParseFail");
								}
								callback(t.Exception);
							});
					}
				});
		}

		void Client (Action<Exception> callback, JSONNode matchInfo, bool isInvitation)
		{
			InitNetworkManager();
			mNetworkManager.StartMatchMaker();
			mClient = true;

			// Offline host
			//   host info will return networkId and hostUserId, not need to wait
			// Standalone offline, will return by host, not need to wait
			// Offline client, not need to wait
			// Online client
			//   depend on whether host has created the room or not, if not wait for networkId
			if(matchInfo["networkId"] != null)
			{
				try {
					Debug.Log("Join: " + matchInfo["networkId"] + ", hostId" + matchInfo["hostUserId"]);
					mNetworkManager.matchMaker.JoinMatch((NetworkID)long.Parse(matchInfo["networkId"]),
						matchInfo["hostUserId"], "", "", 0, 0, (success, extendedInfo, matchJoinInfo) => 
							OnMatchJoined (success, extendedInfo, matchJoinInfo, callback, isInvitation));
					var matchTimeout = Instantiate(MatchTimeout);
					matchTimeout.GetComponent<MatchTimeout>().isInvitation = isInvitation;
					matchTimeout.GetComponent<MatchTimeout>().isClient = mClient;
				} catch(System.Exception ex)
				{
					callback(ex);
					if (isInvitation)
					{
						GA.report ("Invitation", mClient ? "Client" : "Server", "JoinMatchFail");
					} else
					{
						GA.report ("QuickMatch", mClient ? "Client" : "Server", "JoinMatchFail");
					}
				}
			} else
			{
				// This start time uses realtimeSinceStartup, the same clock that WaitHost compares
				// against.
				StartCoroutine(WaitHost(Time.realtimeSinceStartup, callback, matchInfo, isInvitation));
			}
		}
		
		/// <summary>
		/// Builds a POST to the match cloud function whose JSON body carries the username and the
		/// network protocol version. The WWWForm only supplies a header dictionary; its field is
		/// not sent, because the JSON bytes are passed as the body.
		/// </summary>
		WWW GetMatchRequest()
		{
			var form = new WWWForm();
			form.AddField("garbage", "garbage");
			var headers = form.headers;
			headers.Add("X-Parse-Application-Id", applicationKey);
			headers.Add("X-Parse-REST-API-Key", restApiKey);
			headers["Content-Type"] = "application/json";
			string body = "{\"id\":\"" + mGameUser.username + "\", \"bundleVersion\":\"" + Config.networkProtocolVersion + "\"}";
			System.Text.UTF8Encoding encoding = new System.Text.UTF8Encoding();
			// Content-Length is the byte count of the UTF-8 body.
			headers["Content-Length"] = encoding.GetByteCount(body).ToString();
			return new WWW("https://api.parse.com/1/functions/match", encoding.GetBytes(body), headers);
		}

		/// <summary>
		/// In offline battle this hosts locally and treats the stored offline info as the match
		/// room, reporting to OnMatch directly. Otherwise it picks the role from the match info's
		/// isHost flag.
		/// </summary>
		IEnumerator RequestMatch(System.Action<Exception> callback)
		{
			if(Config.isOfflineBattle)
			{
				mClient = false;
				InitNetworkManager ();
				mNetworkManager.StartHost ();
				OnOpponentFound (Config.offlineMatchInfo, Utils.isOfflineHostBattle, OnMatch, false, true);
			} else
			{

			// The invitation info is taken once and cleared, so a later match goes back to the
			// cloud request.
			var matchInfo = mGameUser.preMatchInfo;
				string error = null;
			mGameUser.preMatchInfo = null;
			mLastReportTime = Time.fixedTime;
			mStartMatchTime = Time.fixedTime;
			GA.reportTiming("Match", ReportMilliSeconds(), mClient?"Client":"Server", "Start");
			if(matchInfo == null)
			{
				var request = GetMatchRequest();
				Debug.Log("Schedule cloud's match job");
				yield return request;
				Debug.Log("Result: " + request.error + ", " + request.text );
				error = request.error;
			
				if(error == null)
				{
					// The cloud reply's result field is itself a JSON string, so it is parsed a
					// second time to get the match object.
					matchInfo = JSON.Parse(JSON.Parse(request.text)["result"].Value).AsObject;

				}
				mIsInvitation = false;
			} else
			{
				Debug.Log("Has pre MatchInfo: " + matchInfo);
				matchInfo = matchInfo["result"].AsObject;
				mIsInvitation = true;
			}
			if(error != null)
			{
				callback(new UnityException(error));
			} else
			{
				try {
					if(matchInfo["isHost"].AsBool)
					{ 
						Debug.Log("Host server...");
						GA.report("Match", "Server", "Invitation");
						if (mIsInvitation)
						{
							GA.report ("Invitation", "Server", "MatchStart");
						} else
						{
							GA.report ("QuickMatch", "Server", "MatchStart");
						}
						Host(callback, matchInfo, mIsInvitation);
					} else 
					{
						if (mIsInvitation)
						{
							GA.report ("Invitation", "Client", "MatchStart");
						} else
						{
							GA.report ("QuickMatch", "Client", "MatchStart");
						}
						Debug.Log("Client...");
						GA.report("Match", "Client", "QuickMatch");
						Client(callback, matchInfo, mIsInvitation);
					}
					// The radar animation starts after either path has begun, whatever its
					// outcome.
					StartCoroutine (OnPrepared (mIsInvitation));
				} catch (Exception ex) {
					Debug.LogException(ex);
					callback(ex);
				}
			}
			}
		}

		/// <summary>
		/// The event code is in the node's "." field. Only the ready event runs the pending hook,
		/// and it runs once.
		/// </summary>
		public void OnLocalPlayerEvent(JSONClass node)
		{
			if (node["."].AsInt == UserPlayerEvent.EVENT_LOCAL_USER_PLAYER_READY)
			{
				if (mLocalUserDeployedHook != null)
				{
					mLocalUserDeployedHook();
					mLocalUserDeployedHook = null;
				} else
				{
					Debug.Log("No mLocalUserDeployedHook");
				}
			}
		}

		/// <summary>
		/// A logged-in offline user fails at once with mClient set to true, so OnMatch takes the
		/// client fallback to a standalone host. Online users are marked as waiting for a match and
		/// saved while RequestMatch runs.
		/// </summary>
		public void StartMatch(System.Action<Exception> callback)
		{
			if(mGameUser.isLogin)
			{
				if (mGameUser.isOffline)
				{
					mClient = true;
					if (callback != null)
					{
						callback(new UnityException("Offline access"));
					}
				} else
				{
					mGameUser.state = GameUser.STATE_WAIT_MATCH;
					StartCoroutine(RequestMatch(callback));
					mGameUser.Save();
				}
			} else
			{
				callback(new InvalidOperationException("User not login"));
			}
		}
	}
}
