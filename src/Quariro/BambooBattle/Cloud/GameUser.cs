/*
 * Keeps the player's account record, either a Parse user or, when the cloud cannot be reached, a
 * plain offline object, and exposes its fields as typed properties. Start calls DoLogIn, which
 * reuses a cached ParseUser, logs in an existing device account, or signs up a new one. Every
 * successful route ends in OnLogin, which stores the record, counts the login, runs the registered
 * login callbacks and loads the player's items. Parse task continuations post their work through
 * the action queue before touching fields. The component also holds per-match data (turn scores,
 * game names, opponent, invitation flag), a one-shot advertisement, and item picking for a game.
 */
using UnityEngine;
using Parse;
using System.Collections;
using System.Collections.Generic;

using System;

namespace Quariro.BambooBattle.Cloud
{
	public class GameUser : MonoBehaviour
	{
		/// <summary>
		/// Values written to the record's "state" field; ResetUser puts every record back to
		/// STATE_MENU.
		/// </summary>
		public const int STATE_OFFLINE = 0;
		public const int STATE_MENU = 1;
		public const int STATE_WAIT_MATCH = 2;
		public const int STATE_MATCH_SERVER = 3;
		public const int STATE_MATCH_CLIENT = 4;
		public const int STATE_INVITING = 5;

		/// <summary>
		/// Sent together with the device id for both login and sign-up, so every device account
		/// shares this password.
		/// </summary>
		public const string DEFAULT_PASSWORD = "1234";

		/// <summary>
		/// Taken from the same GameObject in Start; Parse continuations run their follow-up work
		/// through InvokeLater on this queue.
		/// </summary>
		private Quariro.Unity.MainActionQueue mActionQueue;
		/// <summary>
		/// Guarded by lock(this) in OnLogin, AddOnLoginCallback and RemoveOnLoginCallback.
		/// </summary>
		private List<Action<GameUser>> mOnLoginCallbacks = new List<Action<GameUser>>();
		/// <summary>
		/// Stays null until a login route finishes; isLogin and isOffline test it.
		/// </summary>
		private ParseObject mCurrentUser;
		private int mSpentCoins = 0;
		private ParseObject mOppUserObject;
		private SimpleJSON.JSONClass mPreMatchInfo;
		private string mInviteSceneName;
		private bool mIsInvitation;
		/// <summary>
		/// PrevTime and PlayingRound time each foreground session for analytics.
		/// </summary>
		private DateTime PrevTime = DateTime.Now;
		private int PlayingRound;
		/// <summary>
		/// Per-turn totals with indices 0 to 2, cleared by ResetGameData and updated by AddScore.
		/// </summary>
		private int[] mScores = new int[3];
		private int mTurnIndex;
		private string[] mGames = new string[3];
		/// <summary>
		/// Null means no advertisement is waiting, and it also allows QueryAdvertisement to ask
		/// again.
		/// </summary>
		private string mAdvertisementHtml = null;

		private List<Quariro.BambooBattle.Item.ItemObject> mItemList = new List<Quariro.BambooBattle.Item.ItemObject>();
		
		/// <summary>
		/// On resume it restarts the timer and counts a new round. On pause it reports the time
		/// since the last resume, using the round number as the label. For example, resumed at
		/// 10:00:00 and paused at 10:02:30 reports 150000 ms.
		/// </summary>
		void OnApplicationPause(bool pauseStatus)
		{
			if (!pauseStatus) {
				PrevTime = DateTime.Now;
				PlayingRound++;
			} else {
				TimeSpan time = (DateTime.Now - PrevTime);
				GA.reportTiming("GameTime", (long)time.TotalMilliseconds, PlayingRound.ToString(), string.Empty);
			}
		}
		
		/// <summary>
		/// Only a ParseUser is saved to the cloud; an offline object just gets its action run right
		/// away. If a save fails while a user is held, the record is dropped, the user is logged
		/// out and DoLogIn starts again; in that case the action is not run. A successful save
		/// queues the action.
		/// </summary>
		void SaveUser(ParseObject user, Action<GameUser> action) {
            if (user is ParseUser) {
                user.SaveAsync().ContinueWith(t => {
					if (t.IsFaulted || t.IsCanceled) {
						mActionQueue.InvokeLater(() => {
							Debug.LogException(t.Exception);
							if (mCurrentUser != null) 
							{
								Debug.Log("LogOut");
								mCurrentUser = null;
								ParseUser.LogOutAsync().ContinueWith(u => {
									Debug.Log("Login again");
									mActionQueue.InvokeLater(()=>DoLogIn());
								});
							} else if (action != null) {
								action(this);
							}
						});
						// This log runs on the task's thread, before the queued failure handling.
						Debug.Log("Fail to save user: " + t.Exception);
					} else if (action != null){
						Debug.Log("Success to save user: " + user);
                    	mActionQueue.InvokeLater(() => action(this));
					}
				});
			} else {
				Debug.LogError("To do...");
				if (action != null)
					action(this);
			}
	   }
	   
	   public void Save(Action<GameUser> action = null)
	   {
	   		SaveUser(mCurrentUser, action);
	   }
	   
		public void QueryAdvertisement() {
			if (mAdvertisementHtml == null) {
				// Compares local calendar dates. A stored time of 23:50 yesterday with the clock
				// at 00:10 gives true. With no user, lastLoginTime returns now, so the result is
				// false.
				bool isNewDay = lastLoginTime.ToLocalTime().Date != DateTime.Now.ToLocalTime().Date;
				lastLoginTime = DateTime.Now.ToUniversalTime();
				Quariro.Unity.MainActionQueue queue = Utils.GetActionQueue();
				IDictionary<string, object> call_params = new Dictionary<string, object>() {
					{"lang", Quariro.Unity.QuariroUtils.GetMessageBundle().currentLanguage.ToString()},
					{"os", SystemInfo.operatingSystem},
					{"width", Screen.width},
					{"height", Screen.height},
	                {"version", TrackedBundleVersion.Current.version},
	                {"np", Config.networkProtocolVersion},
	                {"isNewDay", isNewDay},
                };
                // Only a non-empty result is kept. A failure leaves the field null, so the next
                // call queries again.
                ParseCloud.CallFunctionAsync<string>("Advertisement", call_params).ContinueWith(t => {
                    queue.InvokeLater(() => {
                       if (t.IsFaulted || t.IsCanceled) {
							Debug.LogWarning("Fail to query advertisement: " + t.Exception);
						} else if (!String.IsNullOrEmpty(t.Result)) {
							mAdvertisementHtml = t.Result;
						}
                    });
                });
                // Persists the new lastLoginTime, but only on the first query of a new day.
                if (isNewDay)
                	Save();
			}            
		}
		
		/// <summary>
		/// Hands out the advertisement once; clearing it lets the next QueryAdvertisement fetch a
		/// fresh one.
		/// </summary>
		public string PopAdvertisement() {
			string html = mAdvertisementHtml;
			mAdvertisementHtml = null;
			return html;
		}
		
		void OnLogin(ParseObject user) {
			if (Quariro.Unity.QuariroUtils.IsFBLoggedIn) {
				var friendsCache = Utils.GetFriendsCache();
				Quariro.BambooBattle.UI.FacebookLoginController.UpdateDisplayName(Quariro.Unity.QuariroUtils.GetMessageBundle(), this);
				if (user.ContainsKey("username")) {
					// Drops the "facebook-" prefix from the username to get the id, so
					// "facebook-123" becomes "123".
					string fbId = user["username"].ToString().Substring("facebook-".Length);
					friendsCache.LoadFacebookUserIcon(fbId, FriendsCache.IconSize.large, null);
				}
	        }
			// The record is set under the same lock that AddOnLoginCallback takes. A callback
			// added during this block therefore either runs in the loop or sees isLogin true and
			// runs itself.
			lock(this) 
			{
				mCurrentUser = user;
				// The login count only changes locally here and is written on the next save.
				if (mCurrentUser.ContainsKey("loginCount")) {
					mCurrentUser.Increment("loginCount");
				} else {
					mCurrentUser["loginCount"] = 1;
				}
				foreach (Action<GameUser> callback in mOnLoginCallbacks) {
					// A throwing callback is logged, and the remaining callbacks still run.
					try {
						callback(this);
				    } catch (Exception e) {
				    	Debug.LogWarning("Has exception to invoke callback: " + e);
				    }
				}
			}
			// The query needs mCurrentUser set, because it filters on the owner being this record.
			LoadItems();
		}
		
		/// <summary>
		/// Keeps the last four characters, so "abc12345" gives "2345".
		/// </summary>
		static string TrimToLastFourDigits(string id)
		{
			return id.Substring(id.Length - 4);
		}
		
		/// <summary>
		/// Uses the stored display name, otherwise "User " followed by the object id.
		/// </summary>
		public static string GetDisplayName(ParseObject user)
		{
			string displayName;
			string userId = user.ObjectId;
            if (user.TryGetValue("displayName", out displayName)) {
            	return String.Format("{0}", displayName);
            } else {
            	return String.Format("User {0}", userId);
            }
		}
		
		public static string GetDisplayNameWithId(ParseObject user)
		{
			return GetDisplayName(user);
		}
		
		/// <summary>
		/// This is the fallback for every failed cloud step. The replacement record is a plain
		/// ParseObject rather than a ParseUser, so isOffline becomes true and SaveUser never
		/// contacts the cloud for it.
		/// </summary>
		void LoginFail()
		{
			mActionQueue.InvokeLater(() => {
	        	ParseObject user = new ParseObject("User");
	        	Debug.LogWarning("Fail to connect to Parse cloud");
	        	Debug.Log("Create offline user");
	            ResetUser(user);
	            OnLogin(user);
	    	});
		}
		
        /// <summary>
        /// After a successful login the current user is saved first. Its fields are reset and
        /// OnLogin runs inside the save callback.
        /// </summary>
        void LogIn() {
        	string deviceId = Quariro.Unity.QuariroUtils.userId;
            ParseUser.LogInAsync(deviceId, DEFAULT_PASSWORD).ContinueWith(u=> {
                if (u.IsFaulted || u.IsCanceled) {
                    LoginFail();
                } else {
                    Debug.Log("Success to login user");
                    mActionQueue.InvokeLater(() => 
                    	SaveUser(ParseUser.CurrentUser, user => {
					        ResetUser(ParseUser.CurrentUser);
					        OnLogin(ParseUser.CurrentUser);
						})
                   	); 
                }
            });
        }
		
        /// <summary>
        /// On success, OnLogin is queued with the user that Parse now holds as current; any failure
        /// falls back to an offline user.
        /// </summary>
        void SignUp(ParseUser user, string deviceId) {
            user.SignUpAsync().ContinueWith(t => {
                if (t.IsFaulted || t.IsCanceled) {
                    LoginFail();
                } else {
                    mActionQueue.InvokeLater(() => OnLogin(ParseUser.CurrentUser));
                }
            });
        }
		
        /// <summary>
        /// The fields taken from Config, the language and the bundle version are overwritten on
        /// every call. The counters go through Utils.ResetProperty with their default values.
        /// </summary>
        void ResetUser(ParseObject user)
        {
            user["state"] = STATE_MENU;
            user["displayName"] = Config.playerDisplayName;
            user["gender"] = Config.gender;
            user["networkProtocolVersion"] = Config.networkProtocolVersion;
            user["lang"] = Quariro.Unity.QuariroUtils.GetMessageBundle().currentLanguage.ToString();
            user["bundleVersion"] = TrackedBundleVersion.Current.ToString();
            Utils.ResetProperty(user, "coin", Config.DefaultCoin);
            Utils.ResetProperty(user, "score", 0);
            Utils.ResetProperty(user, "numBattles", 0);
            Utils.ResetProperty(user, "numLocalBattles", 0);
            Utils.ResetProperty(user, "winBattles", 0);
            Utils.ResetProperty(user, "winingStreak", 0);
			Utils.ResetProperty(user, "lastScoreChanged", 0);
            Utils.ResetProperty(user, "rank", 0);
            // The default icon is a random index into Utils.frogImageDescs.
            Utils.ResetProperty(user, "icon", Quariro.Unity.QuariroUtils.RandomIndex(Utils.frogImageDescs.Length));
            Utils.ResetProperty(user, "numItemStars", 0);
        }
        
        /// <summary>
        /// The cached ParseUser is used directly only when it belongs to this device and has an
        /// object id. Otherwise the cloud is queried for the device's username, which leads to
        /// LogIn, SignUp or LoginFail.
        /// </summary>
        public void DoLogIn() {
        	ParseUser cachedUser = null;
        	// If reading the cached user throws, the method treats it as having no cached user.
        	try {
        		cachedUser = ParseUser.CurrentUser;
        	} catch (Exception e) {
        		Debug.LogError("Fail to get current user: " + e);
        	}
        	if (cachedUser == null || !cachedUser.Username.Equals(Quariro.Unity.QuariroUtils.userId) || string.IsNullOrEmpty(cachedUser.ObjectId)) {
        		string deviceId = Quariro.Unity.QuariroUtils.userId;
        		var query = ParseUser.Query.WhereEqualTo("username", deviceId);
        		query.FindAsync().ContinueWith(t => {
                     if (!t.IsFaulted && !t.IsCanceled) {
                      	IEnumerable<ParseUser> users = t.Result;
                        // Any match means the account exists, so it logs in. No match creates a
                        // new user with the device id and the shared password, resets its fields
                        // and signs it up.
                        if (users.GetEnumerator().MoveNext()) {
                    		Debug.Log("Find user from cloud: " + deviceId);
                    		mActionQueue.InvokeLater(() => LogIn());
                        } else {
                         	ParseUser user = new ParseUser ();
                        	user.Username = deviceId;
                         	user.Password = DEFAULT_PASSWORD;
                         	mActionQueue.InvokeLater(() => {
                                ResetUser(user);
                                SignUp(user, deviceId);
                          	});
                        }
                     } else {
						LoginFail();
	                 }
                });
        	} else {
        		// The cached path finishes synchronously: the reset and OnLogin happen at once,
        		// and the save runs in the background without a callback.
        		Debug.Log("Find cached user: " + cachedUser.Username);
        		ResetUser(cachedUser);
  				OnLogin(cachedUser);
  				SaveUser(cachedUser, null);
        	}
        }
		
		/// <summary>
		/// Waits one frame before setting the analytics user id.
		/// </summary>
		IEnumerator ReportUserId()
		{
			yield return 0;
			GA.userId = Quariro.Unity.QuariroUtils.userId;
		}
        
        /// <summary>
        /// The object survives scene loads, and the action queue is fetched before DoLogIn because
        /// the login continuations use it.
        /// </summary>
        void Start() {
        	GameObject.DontDestroyOnLoad(gameObject);
        	mActionQueue = GetComponent<Quariro.Unity.MainActionQueue>();
        	DoLogIn();
			StartCoroutine(ReportUserId());
        }
        
        public bool isLogin
        {
        	get {
        		return mCurrentUser != null;
        	}
        }
        
        /// <summary>
        /// The callback also runs at once if a login has already happened. Adding the same callback
        /// twice makes it run twice on each login.
        /// </summary>
        public void AddOnLoginCallback(Action<GameUser> action)
        {
        	lock(this) {
        		mOnLoginCallbacks.Add(action);
        		if (isLogin) {
					try {
 						action(this);
				    } catch (Exception e) {
				    	Debug.LogWarning("Has exception to invoke callback: " + e);
				    }
				}
			}
		}
		
		public void RemoveOnLoginCallback(Action<GameUser> action)
		{
			lock(this) {
				mOnLoginCallbacks.Remove(action);
			}
		}

		/// <summary>
		/// ResetUser runs before the fetch, overwriting the local fields first. The action receives
		/// null on success or a wrapped exception on failure, always through the queue.
		/// </summary>
		public void Fetch(Action<Exception,GameUser> action) {
			ResetUser(mCurrentUser);
			mCurrentUser.FetchAsync().ContinueWith((t)=> {
				mActionQueue.InvokeLater(()=> {
					if (t.IsFaulted || t.IsCanceled) {
						action(new InvalidOperationException("Fail to update ParseUser object", t.Exception), this);
					} else {
						action(null, this);
					}
				});
			});
		}

		/// <summary>
		/// Same as Fetch, except Parse fetches only if the object has no data yet.
		/// </summary>
		public void FetchIfNeeded(Action<Exception,GameUser> action) {
			ResetUser(mCurrentUser);
			mCurrentUser.FetchIfNeededAsync().ContinueWith((t)=> {
				mActionQueue.InvokeLater(()=> {
					if (t.IsFaulted || t.IsCanceled) {
						action(new InvalidOperationException("Fail to update ParseUser object", t.Exception), this);
					} else {
						action(null, this);
					}
				});
			});
		}
		
		/// <summary>
		/// Reads and writes the record's "state" field, where ResetUser stores one of the STATE_
		/// values.
		/// </summary>
		public long state
		{
			get {
				return mCurrentUser.Get<long>("state");
			}
			set  {
				mCurrentUser["state"] = value;
			}
		}
		
		public string username
		{
			get {
				// A ParseUser exposes Username directly; an offline object falls back to a
				// "username" key.
				if (mCurrentUser is ParseUser) {
					return (mCurrentUser as ParseUser).Username;
				}
				return mCurrentUser.Get<string>("username");
			}
		}
		
		public int coins
		{
			get {
				return mCurrentUser.Get<int>("coin");
			}
			set {
				// Negative values are stored as 0, so setting -5 stores 0.
				if (value < 0)
					value = 0;
				mCurrentUser["coin"] = value;
			}
		}

		public string inviteSceneName
		{
			get {
				return mInviteSceneName;
			}

			set  {
				mInviteSceneName = value;
			}
		}
		
		/// <summary>
		/// Reads are capped at 99 while the stored value is not. With 99 stored, an increment
		/// writes 100 and still reads 99.
		/// </summary>
		int winingStreak
		{
			get {
				int ws = mCurrentUser.Get<int>("winingStreak");
				return ws > 99 ? 99 : ws;
			}
			set {
				mCurrentUser["winingStreak"] = value;
			}
		}
		
		public int lastScoreChanged
		{
			get {
				return mCurrentUser.Get<int>("lastScoreChanged");
			}
			set {
				mCurrentUser["lastScoreChanged"] = value;
			}
		}
		
		public int score
		{
			get {
				return mCurrentUser.Get<int>("score");
			}
			set {
				// The change is measured from the old score before clamping. A rise extends the
				// streak, a drop resets it, and no change leaves it alone. Example: from 10,
				// setting -5 gives change -15, streak 0 and lastScoreChanged -15, and stores 0.
				int change = value - score;
				if (change > 0) {
					winingStreak ++;
				} else if (change < 0) {
					winingStreak = 0;
				}
				lastScoreChanged = change;
				if (value < 0) {
					value = 0;
				}
				mCurrentUser["score"] = value;
			}
		}
		
		public int numItemStars
		{
			get {
				return mCurrentUser.Get<int>("numItemStars");
			}
			set {
				mCurrentUser["numItemStars"] = value;
			}
		}
		
		
		public int numLocalBattles
		{
			get {
				return mCurrentUser.Get<int>("numLocalBattles");
			}
			set {
				// Each added local battle also adds a star, so going from 4 to 5 adds 1 to
				// numItemStars.
				int battles = value - numLocalBattles;
				numItemStars += battles;
				mCurrentUser["numLocalBattles"] = value;
			}
		}
		
		public int numBattles
		{
			get {
				return mCurrentUser.Get<int>("numBattles");
			}
			set {
				// Works like numLocalBattles: the difference in battles is added to numItemStars.
				int battles = value - numBattles;
				numItemStars += battles;
				mCurrentUser["numBattles"] = value;
			}
		}
		
		public int winBattles
		{
			get {
				return mCurrentUser.Get<int>("winBattles");
			}
			set {
				mCurrentUser["winBattles"] = value;
			}
		}
		
		public DateTime lastShareToFBTime
		{
			get {
				DateTime time;
				// A missing value reads as DateTime.MinValue, which is earlier than any real share
				// time.
				if (mCurrentUser.ContainsKey("lastShareToFBTime")) {
					time = mCurrentUser.Get<DateTime>("lastShareToFBTime");
				} else {
					time = DateTime.MinValue;
				}
				return time;
			}
			set {
				mCurrentUser["lastShareToFBTime"] = value;
			}
		}

		public DateTime lastLoginTime
		{
			get {
				DateTime time;
				// With no user or no stored value it returns the current time, and the setter does
				// nothing without a user.
				if (mCurrentUser != null && mCurrentUser.ContainsKey("lastLoginTime")) {
					time = mCurrentUser.Get<DateTime>("lastLoginTime");
				} else {
					time = DateTime.Now;
				}
				return time;
			}
			set {
				if (mCurrentUser != null)
					mCurrentUser["lastLoginTime"] = value;
			}
		}

		public string objectId
		{
			get {
				return mCurrentUser.ObjectId;
			}
		}

		/// <summary>
		/// Falls back to "none", which already has four characters and comes back unchanged.
		/// </summary>
		public string minObjectId
		{
			get {
				string uid = mCurrentUser != null && objectId != null ? objectId : "none";
				return TrimToLastFourDigits(uid);
			}
		}
		
		/// <summary>
		/// The setter replaces the record without running OnLogin or the login callbacks.
		/// </summary>
		public ParseObject parseObject
		{
			get {
				return mCurrentUser;
			}
			
			set {
				mCurrentUser = value;
			}
		}
		
		public int spentCoins
		{
			get {
				return mSpentCoins;
			}
			set {
				mSpentCoins = value;
			}
		}
		
		public int iconIndex
		{
			get {
				int index;
				// When the key is missing, index keeps its default of 0.
				mCurrentUser.TryGetValue("icon", out index);
				return index;
			}
		}
		
		public int rank
		{
			get {
				return mCurrentUser.Get<int>("rank");
			}
		}

		public int     gender
		{
			get{
				return mCurrentUser.Get<int>("gender");
			}
		}

		public string  networkProtocolVersion
		{
			get{
				return mCurrentUser.Get<string>("networkProtocolVersion");
			}
		}

		/// <summary>
		/// A missing value becomes an empty string, so callers can compare versions of any user
		/// object.
		/// </summary>
		public static string GetNetworkProtocolVersion(ParseObject ob)
		{
			string result;
			ob.TryGetValue("networkProtocolVersion", out result);
			if (result == null) {
				result = string.Empty;
			}
			return result;
		}

		
		public bool isOffline
		{
			get {
				// True for the LoginFail object, and also while no user is held.
				return !(mCurrentUser is ParseUser);
			}
		}
		
		public ParseObject oppUserObject
		{
			get {
				return mOppUserObject;
			}
			set {
				mOppUserObject = value;
			}
		}
		
		public SimpleJSON.JSONClass preMatchInfo
		{
			get {
				return mPreMatchInfo;
			}
			set {
				mPreMatchInfo = value;
			}
		}
		
		public string displayName
		{
			get {
				string displayName;
				// Without a stored name this returns a fixed placeholder.
				if (mCurrentUser.ContainsKey("displayName")) {
					displayName = mCurrentUser.Get<string>("displayName");
				} else {
					displayName = "Anoymous";
				}
				return displayName;
			}
			set {
				mCurrentUser["displayName"] = value;
			}
		}
		
		public bool isInvitation
		{
			get {
				return mIsInvitation;
			}
			set {
				mIsInvitation = value;
			}
		}
		
		/// <summary>
		/// Sets turnIndex to -1; GetScore and GetGameName treat a negative turn as turn 0.
		/// </summary>
		public void ResetGameData()
		{
			for (int i = 0; i < mScores.Length; i ++){
				mScores[i] = 0;
			}
			mTurnIndex = -1;
		}
		
		public void AddScore(int localScore, int turnIndex)
		{
			// A turn's total never goes below zero, so 3 plus -5 leaves 0.
			mScores[turnIndex] += localScore;
			if (mScores[turnIndex] < 0)
				mScores[turnIndex] = 0;
		}
		
		public int GetScore(int turn)
		{
			if (turn < 0)
				turn = 0;
			return mScores[turn];
		}
		
		public int turnIndex
		{
			get {
				return mTurnIndex;
			}
			
			set {
				mTurnIndex = value;
			}
		}

		public bool isSendItemGift
		{
			get {
				bool isSend;
				if (mCurrentUser.ContainsKey("isSendItemGift")) {
					isSend = mCurrentUser.Get<bool>("isSendItemGift");
				} else {
					isSend = false;
				}
				return isSend;
			}
			set {
				mCurrentUser["isSendItemGift"] = value;
			}
		}
				
		public bool isMaxTurns
		{
			get {
				// True once turnIndex reaches the last turn allowed by Config.maxTurns; -1 after
				// ResetGameData is below it.
				return turnIndex >= Config.maxTurns - 1;
			}
		}
		
		public void SetGameName(string gameName, int turnIndex)
		{
			mGames[turnIndex] = gameName;
		}
		
		public string GetGameName(int turn)
		{
			if (turn < 0)
				turn = 0;
			return mGames[turn];
		}
		
		/// <summary>
		/// Uses the first item with a matching id. When its count reaches zero the cloud object is
		/// deleted and the item is removed from the list; otherwise the new count is saved.
		/// </summary>
		public void UseItem(Quariro.BambooBattle.Item.IType type)
		{
			Quariro.BambooBattle.Item.ItemObject foundObj = null;
			foreach (Quariro.BambooBattle.Item.ItemObject obj in mItemList) {
				if (obj.id == type.id) {
					obj.count--;
					if (obj.count <= 0) {
						obj.Delete();
						foundObj = obj;
					} else {
						obj.Save();
					}
					break;
				}
			}
			mItemList.Remove(foundObj);
		}
		
		public void LoadItems()
		{
			// Fetches this user's items with a count of at least 1. On success the list is rebuilt
			// through the queue, skipping types not in TypeMap; on failure the old list stays.
			var query = new ParseQuery<ParseObject>("Item").WhereEqualTo("owner", parseObject).WhereGreaterThanOrEqualTo("count", 1);
			query.FindAsync().ContinueWith(t => {
				if (!t.IsFaulted && !t.IsCanceled) {
					mActionQueue.InvokeLater(() => {
						IEnumerable<ParseObject> objs = t.Result;
						mItemList.Clear();
						foreach (ParseObject obj in objs) {
							if (Quariro.BambooBattle.Item.ItemObject.TypeMap.ContainsKey(obj.Get<int>("type"))) {
								mItemList.Add(new Quariro.BambooBattle.Item.ItemObject(Quariro.BambooBattle.Item.ItemObject.TypeMap[obj.Get<int>("type")], obj));
							}
						}
					});
				} else {
					Debug.LogWarning("Fail to load item list: " + t.Exception);
				}
			});
		}
		
		/// <summary>
		/// Gathers the types of items still in stock and calls ChangePriority on each before
		/// sorting. It returns the first type that fits the game and the current mode, or null if
		/// none fits. Local mode takes only local-only items, and online mode takes only the
		/// others.
		/// </summary>
		public Quariro.BambooBattle.Item.IType RandomPick(string name)
		{
			List<Quariro.BambooBattle.Item.IType> items = new List<Quariro.BambooBattle.Item.IType>();
			Quariro.BambooBattle.Item.IType item = null;
			foreach (Quariro.BambooBattle.Item.ItemObject obj in mItemList) {
				if (obj.count > 0) {
					items.Add(obj.type);
				}
			}

			foreach (Quariro.BambooBattle.Item.IType it in items)
			{
				it.ChangePriority();
			}

			items.Sort();

			foreach (Quariro.BambooBattle.Item.IType it in items) {
				if ((!Config.isLocalGameMode && it.IsGameCompatible(name) && !it.isForLocalGameOnly) ||
				    (Config.isLocalGameMode && it.isForLocalGameOnly && it.IsGameCompatible(name))) {
					item = it;
					break;
				}
			}
			return item;
		}
	}
}
