/*
 * Drives friend invitations and offline matches through push messages and stored server records.
 * ReadyStart grabs the shared user, message bundle and action queue, registers a push handler, and
 * starts a coroutine that waits for a device token, subscribes the user's channels and looks for
 * pending invitations. Push handlers and most task continuations hand their work to the action
 * queue before touching dialogs, scenes or user state. An inviter creates a match room through a
 * cloud function and pushes to the invitee, or fakes a reply for a robot. The invitee finds the
 * room by query, answers by push, and the inviter's handler starts the match. When no invitation
 * is found, the lookup moves on to offline matches: waiting ones, then results, then rejections.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;
using Parse;
using Quariro;
using Quariro.BambooBattle;
using Quariro.Unity;
using Quariro.BambooBattle.UI.Invitation;
using UnityEngine.Advertisements;
using UnityEngine.SocialPlatforms;
using Quariro.BambooBattle.UI.Dialog;

namespace Quariro.BambooBattle.Cloud {
	public class Push : GameBehaviour {
		/// <summary>
		/// Codes carried in the "event" key of push payloads and switched on in
		/// OnReceiveNotification. The robot path builds a reply payload locally with code 2.
		/// </summary>
		private const int EVENT_INVITE = 1; // Parse 邀請事件
		private const int EVENT_REPLY_INVITE = 2; // Parse 邀請回應
		private const int EVENT_FIND_FRIENDS = 3; // Parse GCM 事件
		private const int EVENT_REMIND_UPGRADE = 4; // Parse GCM 事件
		private const int EVENT_OFFLINE_MATCH = 5; // Parse GCM 事件
		private const int EVENT_OFFLINE_MATCH_REPLY = 6; // Parse GCM 事件
		/// <summary>
		/// Per-user channel prefix. An objectId "abc" becomes channel "user_abc". WaitDeviceToken
		/// subscribes this player's own channel, and every send targets the recipient's channel.
		/// </summary>
		private const string CHANNEL_PREFIX = "user_";

		private MainActionQueue mActionQueue;

		/// <summary>
		/// Set in AfterSelectBet and nulled whenever the dialog is closed on cancel, accept, reject
		/// or error. Later callbacks test it for null to learn whether the invitation is still
		/// open.
		/// </summary>
		private InviterDialogController mInviterDialog;
		private InviteeDialogController mInviteeDialog;
		/// <summary>
		/// Time.fixedTime at which the last outgoing invitation started. Reply handlers subtract it
		/// to report elapsed milliseconds.
		/// </summary>
		private float mStartInvitationTime = 0;

		public GameObject InviterDialog;
		public GameObject InviteeDialog;
		public GameObject WarningDialog;
		public GameObject InviteFightDialog;
		public GameObject OfflineMatchInviteeDialog;
		public GameObject OfflineMatchResultDialog;
		public GameObject OfflineMatchRejectDialog;

		/// <summary>
		/// Keys are invitee objectIds with an open invitation from this player. An entry is added
		/// once the room exists and removed on cancel or on an accepted reply. Accepted replies
		/// from ids not in the map are ignored. A present key also marks two players inviting each
		/// other at once.
		/// </summary>
		private Dictionary<string, bool> mWaitReplyMap = new Dictionary<string, bool>();
		/// <summary>
		/// Seconds to wait before a simulated robot reply.
		/// </summary>
		public float ROBOT_REPLY_WAIT_TIME = 3;
		/// <summary>
		/// Compared against Random.value in [0,1], so 0.75 accepts about three invitations in four.
		/// </summary>
		public float RobotAcceptInvitationRatio = 0.75f;

		/// <summary>
		/// 手機暫停時觸發
		/// </summary>
		/// <param name="pauseStatus">true:進入暫停狀態 false:離開暫停狀態</param>
		private void OnApplicationPause(bool pauseStatus){
			// On resume, pending invitations are looked up again on the server, so a waiting match
			// room is found without depending on the push. mGameUser must exist because the query
			// filters on its parseObject.
			if (!pauseStatus && mGameUser != null) {
				QueryInvitationFromCloud();
			}
			if (!pauseStatus) {
				ClearBadgeNumber();
			}
		}

		// 清除右上角的推播數量
		private void ClearBadgeNumber() {

		}

		/// <summary>
		/// Pushes to the target's user channel with badge 1, event 4 and a localized alert naming
		/// the sender. The receiving side only shows the alert as a toast.
		/// </summary>
		public void SendRemindUpgrade(ParseUser user) {
			var payload = new Dictionary<string, object>();

			ParsePush push = new ParsePush();
			push.Channels = new[] { GetChannelName(user.ObjectId) };
			payload.Add("badge", 1);
			payload.Add("event", EVENT_REMIND_UPGRADE);
			payload.Add("alert", mMessageBundle.Get("remind_upgrade_msg", mGameUser.displayName));
			push.Data = payload;
			push
				.SendAsync()
				.ContinueWith(t => {
					if (t.IsFaulted) {
						Debug.LogError("Send push fail: "+t.Exception);
						GA.exception(t.Exception);
					} else {
						// 訊息已送出
						mActionQueue.InvokeLater(
							delegate() {
								QuariroUtils.ShowToast(mMessageBundle.Get("remind_upgrade_sended_msg", null));
							}
						);
					}
				});
		}

		/// <summary>
		/// The alert carries the coin amount only for display. The receiver reads nothing else from
		/// the payload and instead queries the OfflineMatch records in QueryOfflineMatchFromCloud.
		/// </summary>
		public void SendOfflineMatch(ParseObject user, int coin) {
			var payload = new Dictionary<string, object>();

			ParsePush push = new ParsePush();
			push.Channels = new[] { GetChannelName(user.ObjectId) };
			payload.Add("badge", 1);
			payload.Add("event", EVENT_OFFLINE_MATCH);
			payload.Add("alert", mMessageBundle.Get("offline_match_notification", GameUser.GetDisplayName(user), coin.ToString(), mGameUser.displayName));
			push.Data = payload;
			push
				.SendAsync()
				.ContinueWith(t => {
					if (t.IsFaulted) {
						Debug.LogError("Send push fail: "+t.Exception);
						GA.exception(t.Exception);
					}
				});
		}

		public void SendOfflineMatchReply(ParseObject user, int compare) {
			var payload = new Dictionary<string, object>();

			string message_key;
			// The sign of compare picks the message. For example, -2 gives the lose text, 3 the
			// win text and 0 the tie text.
			if(compare < 0) {
				message_key = "offline_match_reply_lose_dialog_description";
			} else if(compare > 0) {
				message_key = "offline_match_reply_win_dialog_description";
			} else {
				message_key = "offline_match_reply_tie_dialog_description";
			}

			ParsePush push = new ParsePush();
			push.Channels = new[] { GetChannelName(user.ObjectId) };
			payload.Add("badge", 1);
			payload.Add("event", EVENT_OFFLINE_MATCH_REPLY);
			payload.Add("alert", mMessageBundle.Get(message_key, mGameUser.displayName));
			push.Data = payload;
			push
				.SendAsync()
				.ContinueWith(t => {
					if (t.IsFaulted) {
						Debug.LogError("Send push fail: "+t.Exception);
						GA.exception(t.Exception);
					}
				});
		}

		public void SendOfflineMatchBreak(ParseObject user) {
			var payload = new Dictionary<string, object>();

			ParsePush push = new ParsePush();
			push.Channels = new[] { GetChannelName(user.ObjectId) };
			payload.Add("badge", 1);
			// Uses the same event code as a result reply, so the receiver runs the same result
			// query (QueryOfflineMatchReplyFromCloud).
			payload.Add("event", EVENT_OFFLINE_MATCH_REPLY);
			payload.Add("alert", mMessageBundle.Get("offline_match_reply_break", mGameUser.displayName));
			push.Data = payload;
			push
				.SendAsync()
				.ContinueWith(t => {
					if (t.IsFaulted) {
						Debug.LogError("Send push fail: "+t.Exception);
						GA.exception(t.Exception);
					}
				});
		}

		/// <summary>
		/// Looks for one OfflineMatch where this player is the client and the state is still
		/// waiting. A faulted or cancelled FirstAsync is treated as "none found" and passes on to
		/// the result query. A found record ends the chain here.
		/// </summary>
		private void QueryOfflineMatchFromCloud() {
			var matchQuery = new ParseQuery<ParseObject>("OfflineMatch");
			matchQuery = matchQuery
				.WhereEqualTo("clientUser", Utils.GetGameUser().parseObject)
				.WhereEqualTo("state", Config.OFFLINE_MATCH_STATE_WAIT);

			var actionQueue = Utils.GetActionQueue();

			matchQuery
				.FirstAsync()
				.ContinueWith(t => {
					if(t.IsFaulted || t.IsCanceled) {
						Debug.Log("No Offline Match is available" + t.Exception);
						mActionQueue.InvokeLater(delegate() {
							QueryOfflineMatchReplyFromCloud();
						});

					} else if (t.Result != null) {
						actionQueue.InvokeLater(delegate {
							var info = t.Result;

							if(Utils.IsValidOfflineMatch(info)) {
								// The dialog only opens from the menu. In other states the record
								// stays on the server for a later lookup. The host user is fetched
								// first so the dialog can show its data.
								if (mGameUser.state == GameUser.STATE_MENU) {
									(info.Get<ParseUser>("hostUser")).FetchIfNeededAsync().ContinueWith(r => {
										actionQueue.InvokeLater(delegate {
											QuariroUtils.ShowDialog(OfflineMatchInviteeDialog).GetComponent<OfflineMatchDialogController>().SetMatchInfo(info);
										});
									});
								}
							} else {
								Debug.LogError("Invalid offline match: "+info);
								// Invalid records are deleted, so later queries don't find them
								// again.
								info.DeleteAsync();
							}
						});
					}
				});
		}

		/// <summary>
		/// Looks for one match hosted by this player whose state is at or above the reject state.
		/// It is only reached from the result query when no result dialog is shown.
		/// </summary>
		private void QueryOfflineMatchRejectFromCloud() {
			var matchQuery = new ParseQuery<ParseObject>("OfflineMatch");
			matchQuery = matchQuery
				.WhereEqualTo("hostUser", Utils.GetGameUser().parseObject)
				.WhereGreaterThanOrEqualTo("state", Config.OFFLINE_MATCH_STATE_REJECT);

			var actionQueue = Utils.GetActionQueue();

			matchQuery
				.FirstAsync()
				.ContinueWith(t => {
				if (t.IsFaulted || t.IsCanceled) {
					Debug.Log("No Offline Match is available" + t.Exception);
				} else if (t.Result != null) {
					actionQueue.InvokeLater(delegate {
						var info = t.Result;

						if(Utils.IsValidOfflineMatch(info)) {
							if (mGameUser.state == GameUser.STATE_MENU) {
								// The record's "coins" value is added back to the player. The
								// record is only deleted after the client user is fetched and the
								// dialog is shown. Outside the menu, nothing is credited or
								// deleted.
								mGameUser.coins += info.Get<int>("coins");
								(info.Get<ParseUser>("clientUser")).FetchIfNeededAsync().ContinueWith(r => {
									actionQueue.InvokeLater(delegate {
										QuariroUtils.FindDescendant(QuariroUtils.ShowDialog(OfflineMatchRejectDialog),
											"Text").GetComponent<Text>().text = mMessageBundle.Get("offline_match_reply_reject", GameUser.GetDisplayName (info.Get<ParseUser>("clientUser")));
										info.DeleteAsync();
									});
								});
							}
						} else {
							Debug.LogError("Invalid offline match: "+info);
							info.DeleteAsync();
						}
					});
				}
			});
		}

		/// <summary>
		/// Collects every match hosted by this player whose state is at or above the complete
		/// state, minus the reject state. Invalid records are deleted as they are filtered. Valid
		/// ones are shown together in one result dialog after all their client users are fetched.
		/// </summary>
		private void QueryOfflineMatchReplyFromCloud(){
			var matchQuery = new ParseQuery<ParseObject>("OfflineMatch")
				.WhereEqualTo("hostUser", Utils.GetGameUser().parseObject)
				.WhereGreaterThanOrEqualTo("state", Config.OFFLINE_MATCH_STATE_COMPLETE)
				.WhereNotEqualTo("state", Config.OFFLINE_MATCH_STATE_REJECT);

			Quariro.Unity.MainActionQueue actionQueue = Utils.GetActionQueue();

			matchQuery.FindAsync().ContinueWith(t => {
				if (t.IsFaulted || t.IsCanceled) {
					Debug.Log("No Offline Match is available" + t.Exception);
				} else if(t.Result != null){
					actionQueue.InvokeLater(delegate {
						var infos = t.Result;
						var validInfos = new List<ParseObject>();
						var clientUsers = new List<ParseUser>();
						foreach(var info in infos) {
							if(Utils.IsValidOfflineMatch(info)) {
								validInfos.Add(info);
								clientUsers.Add(info.Get<ParseUser>("clientUser"));
							} else {
								info.DeleteAsync();
							}
						}

						// Skips a second result dialog if one already exists. In that case, or
						// when the list is empty, the chain moves on to the reject query.
						if (validInfos.Count > 0 && FindObjectOfType<OfflineMatchReplyDialogController>() == null) {
							ParseObject.FetchAllAsync(clientUsers).ContinueWith(r => {
								actionQueue.InvokeLater(delegate {
									QuariroUtils.ShowDialog(OfflineMatchResultDialog).GetComponent<OfflineMatchReplyDialogController>().matchInfos = validInfos;
								});
							});
						} else {
							QueryOfflineMatchRejectFromCloud();
						}
					});
				}
			});
		}

		private void QueryInvitationFromCloud() {
			string name = Config.playerDisplayName;
			// && binds tighter than ||. The lookup runs when the name has non-blank text, or when
			// QuariroUtils.IsFBLoggedIn is true. A name of "  " with no login skips it entirely.
			if (!string.IsNullOrEmpty(name) && name.Trim().Length > 0 || QuariroUtils.IsFBLoggedIn) {

		        float startTime = Time.fixedTime;
				GA.reportTiming ("QueryInvitationFromCloud", 0, "Start", String.Empty);
		        // Finds the first room naming this player as client that is still flagged as an
		        // invitation.
		        ParseQuery<ParseObject> matchRoomQuery = ParseObject.GetQuery("MatchRoom")
		                                                .WhereEqualTo("clientUser", mGameUser.parseObject)
		                                                .WhereEqualTo("isInvitation", true);
		        try {
		            matchRoomQuery.FirstAsync().ContinueWith(t => {
		                if (!t.IsCanceled && !t.IsFaulted) {
		                    ParseObject matchRoom = t.Result;
		                    ParseUser user = matchRoom.Get<ParseUser>("hostUser");

		                    mActionQueue.InvokeLater(delegate() {
		                        user.FetchIfNeededAsync().ContinueWith(r => {
		                            if (!r.IsCanceled && !r.IsFaulted) {
		                                mActionQueue.InvokeLater(delegate() {
		                                    // Builds the same keys an invitation payload carries,
		                                    // so ShowInviteeDialog, AsClient and the reply pushes
		                                    // consume them alike. "inviter" is the host's
		                                    // objectId, which ReplyToInviter turns into the reply
		                                    // channel.
		                                    var dic = new Dictionary<string, object>();

		                                    dic.Add("event", EVENT_INVITE);
		                                    dic.Add("inviter", user.ObjectId);
		                                    dic.Add("name", user.Get<string>("displayName"));
		                                    dic.Add("matchRoomId", matchRoom.ObjectId);
		                                    // Holds the host's username, not its objectId. It ends
		                                    // up as hostUserId in the match info.
		                                    dic.Add("hostUserId", user.Username);
		                                    dic.Add("bet", matchRoom.Get<int>("bet"));

											bool isRobot = false;
											if(matchRoom.ContainsKey ("isRobot") && matchRoom.Get<bool>("isRobot")){
												isRobot = true;
											}

		                                    // In the menu, with no Invitation-tagged object
		                                    // present, the invitee dialog is shown. If this player
		                                    // is instead waiting on a reply from the same inviter,
		                                    // the two invited each other. The larger objectId side
		                                    // becomes client and the other waits. For inviter "b"
		                                    // and self "a", Compare gives a positive value and
		                                    // this side joins as client. In any other state the
		                                    // invitation is dropped.
		                                    if (mGameUser.state == GameUser.STATE_MENU && !isWaitInvitation) {
												ShowInviteeDialog(dic, isRobot);

		                                    } else if(mWaitReplyMap.ContainsKey(user.ObjectId) && mWaitReplyMap[user.ObjectId]) {
		                                    	Debug.Log("Invitee invite me at the same time: "+user.ObjectId);

												if(String.Compare(user.ObjectId, mGameUser.objectId) >= 0) {
		                                    		AsClient(dic);
		                                    	} else {
		                                    		Debug.Log("Wait invitee's reply");
		                                    	}
		                                    }
											
											GA.reportTiming ("QueryInvitationFromCloud", QuariroUtils.ToMilliSeconds(Time.fixedTime - startTime), "Yes", String.Empty);
		                                });
		                            } else {
		                                Debug.LogWarning("Fail to query user: "+r.Exception);
		                                mActionQueue.InvokeLater(delegate() {
		                                    GA.reportTiming ("QueryInvitationFromCloud", QuariroUtils.ToMilliSeconds(Time.fixedTime - startTime), "Fail", String.Empty);
		                                });
		                            }
		                        });
		                    });

		                    // The flag is cleared as soon as the room is read, outside the fetch
		                    // callback, so the same room is never offered twice even if the user
		                    // never answers.
		                    matchRoom["isInvitation"] = false;
		                    matchRoom.SaveAsync();
		                } else {
		                    // No invitation found, so the lookup continues with offline matches on
		                    // the main thread.
		                    mActionQueue.InvokeLater(delegate() {
								QueryOfflineMatchFromCloud();

		                        Debug.Log("No available invitation: "+t.Exception);
		                        GA.reportTiming ("QueryInvitationFromCloud", QuariroUtils.ToMilliSeconds(Time.fixedTime - startTime), "No", String.Empty);
		                    });
		                }
		            });
		        } catch (Exception e) {
		            Debug.LogWarning("Fail to create query object: "+e);
		        }
		    }
		}

		/// <summary>
		/// Asks the "CreateMatchRoom" cloud function for a two-player room with this player as host
		/// and the current spentCoins as bet. The callback runs on the action queue, with either an
		/// exception or the room, never both.
		/// </summary>
		private void CreateMatchRoom(ParseObject oppPlayer, Action<Exception, ParseObject> action) {
			var param = new Dictionary<string, object> ();
			param ["count"] = 2;
			param ["hostUser"] = mGameUser.parseObject.ObjectId;
			param ["clientUser"] = oppPlayer.ObjectId;
			param ["bundleVersion"] = Config.networkProtocolVersion;
			param ["isInvitation"] = true;
			param ["bet"] = mGameUser.spentCoins;

			ParseCloud.CallFunctionAsync<ParseObject>("CreateMatchRoom", param)
				.ContinueWith( t=> {
				mActionQueue.InvokeLater(delegate() {
					if (!t.IsCanceled && !t.IsFaulted) {
						action.Invoke(null, t.Result);
					} else {
						action.Invoke(new UnityException("Fail to create room: "+t.Exception), null);
					}
				});
			});
		}

		/// <summary>
		/// True while any active GameObject tagged "Invitation" exists. Used to keep an incoming
		/// invitation dialog from opening over it.
		/// </summary>
		private bool isWaitInvitation {
			get {
				return GameObject.FindGameObjectWithTag ("Invitation") != null;
			}
		}

		public void BetSelected(ParseObject target) {
			StartCoroutine (AfterSelectBet (target));
		}

		/// <summary>
		/// An accepted robot invitation goes through OnReceiveNotification after the delay, the
		/// same path as a real reply. On rejection nothing is sent, so the inviter dialog stays
		/// open until it is closed by other means.
		/// </summary>
		private IEnumerator RobotAcceptInvitation(Dictionary<string, object> dict){
			if (UnityEngine.Random.value <= RobotAcceptInvitationRatio) { //Robot random accept invitation.
				yield return new WaitForSeconds (ROBOT_REPLY_WAIT_TIME);
				OnReceiveNotification (dict);
			} else {
				Debug.Log ("Robot reject invitation");
			}
		}

		/// <summary>
		/// Waits one second, starts the timer and opens the inviter dialog. Its cancel callback
		/// forgets the invitee and clears mInviterDialog. Room creation is then requested.
		/// </summary>
		private IEnumerator AfterSelectBet(ParseObject target) {
			yield return new WaitForSeconds (1);
			GA.reportTiming ("Invitation", 0, "Invite", "Start");
			mStartInvitationTime = Time.fixedTime;
			GameObject dialog = QuariroUtils.ShowDialog(InviterDialog);
			mInviterDialog = dialog.GetComponent<InviterDialogController>();
			mInviterDialog.SetTargetUser(target, delegate() {
				mWaitReplyMap.Remove (target.ObjectId);
				mInviterDialog = null;
				Debug.Log("User cancel invitation: "+target.ObjectId);
			});

			CreateMatchRoom(target, delegate(Exception exception, ParseObject matchRoom) {
				try {
					if(exception == null) {
						// Must be set before any reply can be handled, because accepted replies
						// are matched against this map.
						mWaitReplyMap [target.ObjectId] = true;

						if (Utils.IsRobotPlayer(target)) {
							ParseUser robot = target as ParseUser;
							// Fills exactly the keys the reply branch of OnReceiveNotification
							// reads: isOk, invitee, matchRoomId, clientUserId and name.
							Dictionary<string, object> dict = new Dictionary<string, object>();
							dict ["event"] = EVENT_REPLY_INVITE;
							dict ["matchRoomId"] = matchRoom.ObjectId;
							dict ["hostUserId"] = mGameUser.username;
							dict ["clientUserId"] = robot.Username;
							dict ["isOk"] = true;
							dict ["invitee"] = robot.ObjectId;
							dict ["name"] = robot.Get<string>("displayName");

							StartCoroutine(RobotAcceptInvitation(dict));

						} else {
							String inviteeChannel = target.ObjectId;
							var payload = new Dictionary<string, object>();

							ParsePush push = new ParsePush();
							push.Channels = new[] { GetChannelName(inviteeChannel) };
							payload.Add("badge", 1);
							payload.Add("event", EVENT_INVITE);
							// Only the alert text and event code go out. The invitee's handler for
							// event 1 ignores the rest and queries the server, where the room's
							// isInvitation flag carries the invitation.
							payload.Add("alert", mMessageBundle.Get("invite_popup_paragraph", GameUser.GetDisplayName(target), mGameUser.spentCoins.ToString(), mGameUser.displayName));
							push.Data = payload;
							push
							.SendAsync()
							.ContinueWith(t => {
								if (t.IsFaulted) {
									Debug.LogError("Send push fail: "+t.Exception);
									// On a send failure the error is shown and the room deleted,
									// but only if the dialog is still open.
									mActionQueue.InvokeLater(delegate() {
										GA.exception(t.Exception);
										if(mInviterDialog != null) {
											mInviterDialog.ShowMessageAndDestroy("Error: "+t.Exception);
											mInviterDialog = null;
											matchRoom.DeleteAsync();
										}
									});

								}
							});

							// If the dialog was closed while the room was being created, the room
							// is deleted. This check runs right after the push is started, not
							// after it completes.
							if (mInviterDialog != null) {
								mInviterDialog.SetMatchRoom(matchRoom);
							} else {
								matchRoom.DeleteAsync();
							}

							Debug.Log("Push JSON to Channel - "+inviteeChannel);
						}
					} else {
						// Rethrown so that the catch below handles the error display for every
						// failure.
						throw new UnityException("Fail to create match dialog: "+exception);
					}
				} catch (Exception e) {
					// Unity objects convert to false when null or destroyed, so an already closed
					// dialog is skipped.
					if(mInviterDialog) {
						mInviterDialog.ShowMessageAndDestroy("Error: "+e);
						mInviterDialog = null;
					}
					Debug.LogWarning("Fail to invite user: "+e);
				}
			});
		}

		/// <summary>
		/// Builds an OfflineMatch record with host, client, stake and waiting state. A clientRobot
		/// flag is copied only if the target has "isRobot". The record is not saved here. It is
		/// handed to the Match scene through Config.offlineMatchInfo.
		/// </summary>
		public void OfflineInvite(ParseObject target) {
			Config.isOfflineBattle = true;

			ParseObject obj = new ParseObject("OfflineMatch");
			obj["hostUser"] = mGameUser.parseObject;
			obj["clientUser"] = target;
			obj["coins"] = mGameUser.spentCoins;
			obj["state"] = Config.OFFLINE_MATCH_STATE_WAIT;
			if(target.ContainsKey("isRobot")) {
				obj["clientRobot"] = target.Get<bool>("isRobot");
			}

			Config.offlineMatchInfo = obj;

			Config.isOfflineBattle = true;
			mGameUser.spentCoins = obj.Get<int>("coins");
			Utils.ChangeScene("Match", true);
		}

		/// <summary>
		/// STATE_INVITING is one of the two states in which OnReceiveNotification accepts replies.
		/// The scene name and opponent are stored on the shared user.
		/// </summary>
		public void InviteFight(ParseUser target) {
			mGameUser.state = GameUser.STATE_INVITING;
			mGameUser.inviteSceneName = QuariroUtils.activeSceneName;
			mGameUser.oppUserObject = target;
			QuariroUtils.ShowDialog(InviteFightDialog).GetComponent<InviteFightDialogController>().SetUser(target);
		}

		private string GetChannelName(string id) {
			return string.Format("{0}{1}", CHANNEL_PREFIX, id);
		}

		private bool mInstallationUpdated = false;
		private bool mUpdateInstallationRunning = false;
		/// <summary>
		/// In the editor the invitation lookup runs at once, before any token is awaited. The loop
		/// polls once per frame until the installation has a device token. It then sets the
		/// channels "News", "News_&lt;language&gt;" and the user channel, saves, subscribes, and
		/// looks for invitations. mInstallationUpdated is never reset, so later runs finish
		/// immediately.
		/// </summary>
		private IEnumerator WaitDeviceToken() {
			mUpdateInstallationRunning = true;

			if(Application.isEditor) {
				QueryInvitationFromCloud();
			}

			while (!mInstallationUpdated) {
				ParseInstallation installation = ParseInstallation.CurrentInstallation;
				if (!string.IsNullOrEmpty(installation.DeviceToken)) {
					installation = ParseInstallation.CurrentInstallation;
					string uid_channel = GetChannelName(mGameUser.objectId);

					if (installation != null) {
						installation.Channels = new List<string> {
							"News",
							"News_" + mMessageBundle.currentLanguage,
							uid_channel
						};

						byte[] deviceToken = null;
						if (deviceToken != null) {
							installation.SetDeviceTokenFromData(deviceToken);
						}

						installation.SaveAsync().ContinueWith(t => {
							if(t.IsFaulted) {
								Debug.LogError("Save installation fail: "+t.Exception);
								mActionQueue.InvokeLater(delegate() {
									GA.exception(t.Exception);
								});
							}
						});

						Debug.Log("Subscribe Push Channel - News ");
						ParsePush.SubscribeAsync("News");

						Debug.Log("Subscribe Push Channel - "+uid_channel);
						ParsePush.SubscribeAsync(uid_channel);

						QueryInvitationFromCloud();
						Debug.Log("Installation id: "+installation.ObjectId);
					} else {
						GA.exception(new UnityException("CurrentInstallation is null"));
					}

					mInstallationUpdated = true;
				} else {
					yield return 0;
				}
			}
			mUpdateInstallationRunning = false;
		}

		public void UpdateInstallation() {
			// Keeps a second polling coroutine from starting while one is already waiting.
			if(!mUpdateInstallationRunning) {
				StartCoroutine(WaitDeviceToken());
			}
		}

		/// <summary>
		/// These fields must be set before RegisterReceiver and UpdateInstallation, whose handlers
		/// use mActionQueue, mGameUser and mMessageBundle.
		/// </summary>
		protected override void ReadyStart() {
			mGameUser = Utils.GetGameUser();

			mMessageBundle = QuariroUtils.GetMessageBundle();
			mActionQueue = Utils.GetActionQueue();

			RegisterReceiver();
			UpdateInstallation();
			ClearBadgeNumber();
		}

		/// <summary>
		/// Copies every incoming key, so matchRoomId and the others pass through, then overwrites
		/// the reply fields with isOk true. It throws if "inviter" is missing. A missing bet is
		/// logged and treated as 0 coins for spentCoins.
		/// </summary>
		private void ReplyToInviter(IDictionary<string, object> payload) {
			var dic = new Dictionary<string, object>();

			ParsePush push = new ParsePush();
			push.Channels = new[] { GetChannelName(payload["inviter"].ToString()) };
			foreach (string key in payload.Keys) {
				dic[key] = payload[key];
			}
			dic["event"] = EVENT_REPLY_INVITE;
			dic["clientUserId"] = mGameUser.username;
			dic["isOk"] = true;
			dic["invitee"] = mGameUser.objectId;
			dic["name"] = mGameUser.displayName;

			object betObj = null;
			payload.TryGetValue ("bet", out betObj);
			if (betObj == null) {
				betObj = "0";
				Debug.LogError ("Fail to get bet coins");
			}
			mGameUser.spentCoins = int.Parse(betObj.ToString());

			push.Data = dic;
			push
			.SendAsync()
			.ContinueWith(t => {
				if (t.IsFaulted) {
					Debug.LogError("Send push fail: "+t.Exception);
					mActionQueue.InvokeLater(delegate() {
						GA.exception(t.Exception);
					});
				}
			});
		}

		/// <summary>
		/// Same copy and overwrite as ReplyToInviter, but with isOk false, and spentCoins is left
		/// unchanged.
		/// </summary>
		private void RejectInviter(IDictionary<string, object> payload) {
			var dic = new Dictionary<string, object>();

			ParsePush push = new ParsePush();
			push.Channels = new[] { GetChannelName(payload["inviter"].ToString()) };
			foreach (string key in payload.Keys) {
				dic[key] = payload[key];
			}
			dic["event"] = EVENT_REPLY_INVITE;
			dic["isOk"] = false;
			dic["invitee"] = mGameUser.objectId;
			dic["name"] = mGameUser.displayName;
			dic["clientUserId"] = mGameUser.username;

			push.Data = dic;
			push
			.SendAsync()
			.ContinueWith(t => {
				if (t.IsFaulted) {
					Debug.LogError("Send push fail: "+t.Exception);
					mActionQueue.InvokeLater(delegate() {
						GA.exception(t.Exception);
					});
				}
			});
		}

		/// <summary>
		/// Builds preMatchInfo as {"result":{id, hostUserId, clientUserId, isHost:false}} with this
		/// player as client. It sends the acceptance push before switching to the Match scene.
		/// </summary>
		private void AsClient(IDictionary<string, object> dic) {
			JSONClass obj = new JSONClass();
			JSONClass objResult = new JSONClass();
			obj["result"] = objResult;
			objResult["id"] = dic["matchRoomId"].ToString();
			objResult["hostUserId"] = dic["hostUserId"].ToString();
			objResult["clientUserId"] = mGameUser.username;
			objResult["isHost"].AsBool = false;

			mGameUser.preMatchInfo = obj;
			mGameUser.isInvitation = true;
			Debug.Log("MatchInfo: "+obj.ToString());

			ReplyToInviter (dic);

			GA.report ("FriendInvitation", "Match");
			Utils.ChangeScene ("Match", false);
		}

		private void ShowInviteeDialog(IDictionary<string, object> dic, bool isRobot) {
			GameObject dialog = QuariroUtils.ShowDialog(InviteeDialog);
			object bet = "0";
			object name = string.Empty;
			if(isRobot) {
				GA.report ("RobotInvitation", "Dialog", "Show");
			}

			mInviteeDialog = dialog.GetComponent<InviteeDialogController>();
			dic.TryGetValue("bet", out bet);
			dic.TryGetValue("name", out name);
			// A true argument means accepted. For a robot inviter no reply is pushed. This player
			// becomes host with the robot as client, which reverses the roles of the human case,
			// and takes the bet as its stake.
			mInviteeDialog.SetTargetUser(mGameUser.displayName, int.Parse(bet.ToString()), name.ToString(), delegate(bool b){
				if (b) {
					if(isRobot) {
						JSONClass obj = new JSONClass();
						JSONClass objResult = new JSONClass();
						obj["result"] = objResult;
						objResult["id"] = dic["matchRoomId"].ToString();
						objResult["hostUserId"] = mGameUser.username;
						objResult["clientUserId"] = dic["hostUserId"].ToString();
						objResult["isHost"].AsBool = true;

						mGameUser.preMatchInfo = obj;
						mGameUser.isInvitation = true;
						mGameUser.spentCoins = int.Parse(bet.ToString());
						Debug.Log("Robot invite MatchInfo: "+obj.ToString());

						GA.reportTiming ("Invitation", QuariroUtils.ToMilliSeconds(Time.fixedTime - mStartInvitationTime), "Robot Invite", "Accept");

						Utils.ChangeScene ("Match", false);

						GA.report ("RobotInvitation", "Dialog", "Accept");
						GA.report ("RobotInvitation", "Match");
					} else {
						AsClient(dic);
					}

				} else {
					Debug.Log("User reject invitation: "+dic["hostUserId"]);
					RejectInviter (dic);

					if(isRobot) {
						GA.report ("RobotInvitation", "Dialog", "Reject");
					}
				}
			});
		}

		/// <summary>
		/// Payloads without "event" are only logged. The code is converted through ToString and
		/// int.Parse, so both numeric and string values work. Codes not listed fall through the
		/// switch unhandled.
		/// </summary>
		private void OnReceiveNotification(IDictionary<string, object> dic) {
			if (dic.ContainsKey("event")) {
				JSONClass obj = new JSONClass ();
				JSONClass objResult = new JSONClass();
				obj["result"] = objResult;
				Debug.Log("Event: "+dic["event"]);
				switch (int.Parse(dic["event"].ToString())) {
				case EVENT_INVITE:
					QueryInvitationFromCloud();
				break;
				case EVENT_REPLY_INVITE:
					// Replies count only in the menu or while inviting. An accepted reply from a
					// known invitee makes this player host, closes the dialog with a message and
					// loads the Match scene. A rejection closes the dialog with the invitee's
					// name.
					if(mGameUser.state == GameUser.STATE_MENU || mGameUser.state == GameUser.STATE_INVITING) {
						if (bool.Parse(dic ["isOk"].ToString())) {
							if(mWaitReplyMap.ContainsKey(dic ["invitee"].ToString())) {
								objResult ["id"] = dic ["matchRoomId"].ToString();
								objResult ["hostUserId"] = mGameUser.username;
								objResult ["clientUserId"] = dic ["clientUserId"].ToString();
								objResult ["isHost"].AsBool = true;

								mGameUser.preMatchInfo = obj;
								mGameUser.isInvitation = true;
								Debug.Log ("MatchInfo: " + obj.ToString ());

								mWaitReplyMap.Remove (dic ["invitee"].ToString());

								if (mInviterDialog != null) {
									mInviterDialog.ShowMessageAndDestroy (mMessageBundle.Get ("invite_accept", dic ["name"].ToString ()));
									mInviterDialog = null;
								}

								GA.reportTiming ("Invitation", QuariroUtils.ToMilliSeconds(Time.fixedTime - mStartInvitationTime), "Invite", "Accept");

								Utils.ChangeScene ("Match", false);
								break;
							} else {
								Debug.LogWarning ("Unknown invitee: " + dic ["invitee"]);
							}
						} else {
							GA.reportTiming ("Invitation", QuariroUtils.ToMilliSeconds(Time.fixedTime - mStartInvitationTime), "Reject", "Accept");

							if(mInviterDialog != null) {
								mInviterDialog.ShowMessageAndDestroy (mMessageBundle.Get ("invite_reject", dic ["name"].ToString ()));
								mInviterDialog = null;
							}
							Debug.LogWarning ("Reject invitation: " + dic ["clientUserId"]);
						}
					} else {
						Debug.Log("Invalid game state: "+mGameUser.state);
					}
					break;
				case EVENT_FIND_FRIENDS:
					if (dic.ContainsKey ("newFriends")) {
						QuariroUtils.ShowToast (mMessageBundle.Get ("fb_findfriends", dic ["newFriends"].ToString ()));
					} else {
						Debug.LogError ("Message did not contain key: newFriends");
					}
					break;
				case EVENT_REMIND_UPGRADE:
					if (dic.ContainsKey ("alert")) {
						QuariroUtils.ShowToast (dic ["alert"].ToString ());
					} else {
						Debug.LogError ("Message did not contain key: newFriends");
					}
					break;
				case EVENT_OFFLINE_MATCH:
					QueryOfflineMatchFromCloud();
					break;
				case EVENT_OFFLINE_MATCH_REPLY:
					QueryOfflineMatchReplyFromCloud();
					break;
				}
			} else {
				Debug.Log("Unknown payload: "+dic);
			}
		}

		public void ShowPromoteDialog() {
		}

		/// <summary>
		/// 註冊 Push 訊息的事件處理程序，
		/// 這段程式要最先執行取得 Push 訊息，
		/// 此時在 iOS 裝置會出現詢問是否允許推送通知的對話窗
		/// </summary>
		public void RegisterReceiver() {
			GA.report ("Push", "listen ParsePushNotificationReceived", String.Empty);
			// Each call adds one more handler. The handler queues OnReceiveNotification on the
			// main thread, then, on Android only, passes the raw payload and the current activity
			// to a Java helper. The return ends the handler, not the registration.
			ParsePush.ParsePushNotificationReceived+= delegate(object sender, ParsePushNotificationEventArgs args) {
				GA.report ("Push", "ParsePushNotificationReceived", args.StringPayload);

				mActionQueue.InvokeLater(delegate() {
					OnReceiveNotification(args.Payload);
				});

				if (Application.platform != RuntimePlatform.Android) {
					return;
				}
				GA.report("Push", "RegisterReceiver:Android", "RegisterForNotifications");
				AndroidJavaClass helper = new AndroidJavaClass("com.parse.ParseUnityHelper");
				AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
				AndroidJavaObject currentActivity = jc.GetStatic<AndroidJavaObject>("currentActivity");

				helper.CallStatic("handleParsePushNotificationReceived", new object[] {currentActivity, args.StringPayload});
			};
		}
	}
}
