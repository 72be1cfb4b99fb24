/*
 * Static helpers shared by the game's scenes. Most getters find a scene object by tag or name and
 * return one of its components: the NetworkManager-tagged object supplies the network manager and
 * the robot player, and the Cloud-tagged one supplies GameUser, FriendsCache, MainActionQueue and
 * Cloud.Push. Scene changes go through the network manager when one exists, JSON nodes round-trip
 * through a binary form, and scores feed the rating change and the difficulty level. QueryUser and
 * PurchaseItems start Parse tasks and hand their result handling to MainActionQueue.InvokeLater,
 * looked up before each task starts.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Quariro.BambooBattle;
using Quariro.BambooBattle.Cloud;
using Quariro.BambooBattle.Item;
using Quariro.BambooBattle.Network;
using Quariro.BambooBattle.Robot;
using Quariro.BambooBattle.UI;
using Quariro.BambooBattle.UI.Item;
using Quariro.Unity;
using Quariro.Unity.Localization;
using Nitro;
using Parse;
using SimpleJSON;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Quariro.Unity.UI;

using Image = UnityEngine.UI.Image;

namespace Quariro.BambooBattle
{
	// Contains all global variables/methods
	public class Utils : QuariroUtils
	{
		public const float AUDIO_EPSILON = 0.01f;
		
		/// <summary>
		/// Fifteen frog sprite descriptors, frog0 to frog14, each passing a resource path and two
		/// pixel dimensions to ImageDesc.
		/// </summary>
		private static ImageDesc<Sprite>[] mFrogImages = new ImageDesc<Sprite>[] {
			new ImageDesc<Sprite>("Frogs/frog0", 500, 431),
			new ImageDesc<Sprite>("Frogs/frog1", 500, 431),
			new ImageDesc<Sprite>("Frogs/frog2", 500, 410),
			new ImageDesc<Sprite>("Frogs/frog3", 500, 435),
			new ImageDesc<Sprite>("Frogs/frog4", 500, 435),
			new ImageDesc<Sprite>("Frogs/frog5", 500, 435),
			new ImageDesc<Sprite>("Frogs/frog6", 500, 445),
			new ImageDesc<Sprite>("Frogs/frog7", 500, 445),
			new ImageDesc<Sprite>("Frogs/frog8", 500, 445),
			new ImageDesc<Sprite>("Frogs/frog9", 500, 430),
			new ImageDesc<Sprite>("Frogs/frog10", 500, 445),
			new ImageDesc<Sprite>("Frogs/frog11", 500, 435),
			new ImageDesc<Sprite>("Frogs/frog12", 500, 410),
			new ImageDesc<Sprite>("Frogs/frog13", 500, 420),
			new ImageDesc<Sprite>("Frogs/frog14", 500, 580)
		};
		
		/// <summary>
		/// Returns the array itself, not a copy, so writing an element changes it for every caller.
		/// </summary>
		public static ImageDesc<Sprite>[] frogImageDescs {
			get {
				return mFrogImages;
			}
		}
		
		/// <summary>
		/// Gets the network manager.
		/// </summary>
		/// <returns>The network manager.</returns>
		public static GameNetworkManager GetNetworkManager()
		{
			// Uses the first object tagged NetworkManager; returns null when there is no such
			// object or it has no GameNetworkManager component.
			GameObject managerObject = GameObject.FindGameObjectWithTag("NetworkManager");
			
			if (managerObject != null)
				return managerObject.GetComponent<GameNetworkManager>();
			else
				return null;
		}
		
		public static RobotPlayer GetRobotPlayer()
		{
			return FindComponentWithTag<RobotPlayer>("NetworkManager");
		}
		
		public static void ChangeScene(String name, bool forceLocal = false)
		{
			GameNetworkManager manager = GetNetworkManager();
			
			// TPackManager.clear runs on every call, before any branch, including the client case
			// that then declines to switch.
			TPackManager.clear();
			
			// With a network manager and no forceLocal, only a standalone or server instance
			// switches, through ServerChangeScene, and any other instance just logs. Without a
			// manager, or with forceLocal, SceneManager loads the scene on this instance.
			if (manager != null && !forceLocal)
			{
				if (manager.isStandalone || manager.isServer)
				{
					manager.ServerChangeScene(name);
					Debug.Log("ServerChangeScene: " + name);
				}
				else
				{
					Debug.Log("Only server can change scene");
				}
			}
			else
			{
				SceneManager.LoadScene(name);
			}
		}
		
		public static GameUser GetGameUser()
		{
			GameObject go = GameObject.FindGameObjectWithTag("Cloud");
			
			if (go != null)
				return go.GetComponent<GameUser>();
			else
				return null;
		}
		
		public static FriendsCache GetFriendsCache()
		{
			return FindComponentWithTag<FriendsCache>("Cloud");
		}
		
		/// <summary>
		/// Gets the game states. GameStates is the GameObject under current running scene.
		/// </summary>
		/// <returns>The game states.</returns>
		public static GameStates GetGameStates()
		{
			GameObject go = GameObject.Find("GameStates");
			
			if (go != null)
				return go.GetComponent<GameStates>();
			else
				return null;
		}
		
		/// <summary>
		/// Gets the local game player.
		/// </summary>
		/// <returns>The local game player.</returns>
		public static UserPlayer GetLocalGamePlayer()
		{
			// Stops at the first Player-tagged object whose UserPlayer reports isLocalPlayer;
			// objects without a UserPlayer are passed over, and the result is null when none
			// match.
			GameObject[] gos = GameObject.FindGameObjectsWithTag("Player");
			UserPlayer result = null; 
			
			foreach (GameObject go in gos)
			{
				UserPlayer player = go.GetComponent<UserPlayer>();
				
				if (player != null && player.isLocalPlayer)
				{
					result = player;
					break;
				}
			}
			
			return result;
		}
		
		/// <summary>
		/// Gets the remote game player.
		/// </summary>
		/// <returns>The remote game player.</returns>
		public static UserPlayer GetRemoteGamePlayer()
		{
			GameObject[] gos = GameObject.FindGameObjectsWithTag("Player");
			UserPlayer result = null; 
			
			foreach (GameObject go in gos)
			{
				UserPlayer player = go.GetComponent<UserPlayer>();
				
				// Takes the first Player-tagged object whose UserPlayer is not the local player;
				// the result is null when all are local or none are tagged.
				if (!player.isLocalPlayer)
				{
					result = player;
					break;
				}
			}
			
			return result;
		}
		
		/// <summary>
		/// Starts the game scene.
		/// </summary>
		public static void StartGameScene()
		{
			UserPlayer player = GetLocalGamePlayer();
			player.LoadNextScene();
		}
		
		/// <summary>
		/// Broadcasts the match done.
		/// </summary>
		public static void BroadcastMatchDone()
		{
			GameObject root = GameObject.Find("Root");
			GameObject matchTimeout = GameObject.FindGameObjectWithTag("MatchTimeout");
			
			// The MatchTimeout object is destroyed before the broadcast, whether or not Root
			// exists.
			if (matchTimeout != null)
			{
				UnityEngine.Object.Destroy(matchTimeout);
			}
			
			if (root != null)
			{
				Debug.Log ("Match done");
				// Sends MatchDone to Root and all its descendants; DontRequireReceiver means
				// nothing is reported when no component defines that method.
				root.BroadcastMessage("MatchDone", null, SendMessageOptions.DontRequireReceiver);
			}
			else
			{
				Debug.Log ("No Root object");
			}
		}
		
		/// <summary>
		/// Gets the action queue defined in scene cache manager.
		/// </summary>
		/// <returns>The action queue.</returns>
		public static MainActionQueue GetActionQueue()
		{
			// Requires the Cloud-tagged object to be present, because the lookup result is
			// dereferenced directly.
			return GameObject.FindGameObjectWithTag("Cloud").GetComponent<MainActionQueue>();
		}

		public static bool IsBroadcastEvent(JSONClass node)
		{
			// True unless noBroadcast is present and true. SimpleJSON's indexer gives a node that
			// equals null for an absent key, so {} gives true, {"noBroadcast":false} gives true
			// and {"noBroadcast":true} gives false.
			return (node["noBroadcast"] == null || node["noBroadcast"].AsBool == false);
		}
		
		public static byte[] SerializeToBinary(JSONClass node)
		{
			byte[] data;
			
			using (MemoryStream stream = new MemoryStream())
			{
				using (BinaryWriter writer = new BinaryWriter(stream))
				{
					// Writes the node in SimpleJSON's binary layout, which DeserializeToJSONClass
					// reads back.
					node.Serialize(writer);
					
					data = stream.ToArray();
				}
			}
			
			return data;
		}
		
		public static JSONClass DeserializeToJSONClass(byte[] data)
		{
			JSONClass node;
			
			using (MemoryStream stream = new MemoryStream())
			{
				// Copying the bytes leaves the stream positioned at its end, so the Seek back to
				// the start is what lets the reader see them.
				stream.Write(data, 0, data.Length);
				stream.Seek(0, SeekOrigin.Begin);
				
				using (BinaryReader reader = new BinaryReader(stream))
				{
					// AsObject casts the root to JSONClass, so data whose root is an array or a
					// plain value yields null.
					node = JSONNode.Deserialize(reader).AsObject;
				}
			}
			
			return node;
		}
		
		public static void SetImage(GameObject go, ImageDesc<Sprite> desc)
		{
			RectTransform rect = go.GetComponent<RectTransform>();
			// sizeDelta is a struct copied into size, so the change takes effect only when it is
			// assigned back at the end.
			Vector2 size = rect.sizeDelta;
			
			// Image is in UnityEngine.UI Namespace
			go.GetComponent<Image>().sprite = desc.image;
			
			// Width stays and height follows the descriptor's ratio: width 200 with ratio 2.5
			// gives height 80.
			size.y = size.x/desc.ratio;
			
			rect.sizeDelta = size;
		}
		
		public static int GetScoreChange(int localTotalScore, int remoteTotalScore, int localScore, int remoteScore)
		{
			// Rating change for the local player after one match, from both players' totals before
			// the match and both match scores; integer division truncates toward zero.
			int diff;
			
			// Local player rated equal or higher. A win earns less the weaker the opponent: a
			// 20-point lead gives 15 - 20/5 = 11, equal totals give 15, and a lead of 50 or more
			// gives 3. A loss costs more: a 20-point lead gives -15 - 20/4 = -20, and 50 or more
			// gives -30. A drawn match gives 3.
			if (localTotalScore >= remoteTotalScore)
			{
				if (localScore > remoteScore)
				{
					if (localTotalScore - remoteTotalScore >= 50)
						diff = 3;
					else
						diff = 15 - (localTotalScore - remoteTotalScore)/5;
				}
				else if (localScore < remoteScore)
				{
					if (localTotalScore - remoteTotalScore >= 50)
						diff = -30;
					else
						diff = -15 - (localTotalScore - remoteTotalScore)/4;
				}
				else
				{
					diff = 3;
				}
			}
			else if (remoteTotalScore > localTotalScore)
			{
				// Remote player rated higher, so local minus remote is negative and the
				// subtractions add. A loss costs less: a 20-point gap gives -15 - (-20)/5 = -11,
				// and 50 or more gives -3. A win earns more: 15 - (-20)/4 = 20, and 50 or more
				// gives 30. A draw gives 3.
				if (remoteScore > localScore)
				{
					if (remoteTotalScore - localTotalScore >= 50)
						diff = -3;
					else
						diff = -15 - (localTotalScore - remoteTotalScore)/5;
				}
				else if (remoteScore < localScore)
				{
					if (remoteTotalScore - localTotalScore >= 50)
						diff = 30;
					else
						diff = 15 - (localTotalScore - remoteTotalScore)/4;
				}
				else
				{
					diff = 3;
				}
			}
			else
				throw new System.SystemException("Impossible");
			
			return diff;
		}

		public static Cloud.Push GetPushService()
		{
			GameObject go = GameObject.FindGameObjectWithTag("Cloud");

			if (go != null)
				return go.GetComponent<Cloud.Push>();
			else
				return null;
		}

		public static void ResetProperty<T>(ParseObject user, string name, T value) {
			// Fills only a key that is missing or holds null; an existing value such as 0 or false
			// is kept, and nothing is saved here.
			if (!user.ContainsKey(name) || user[name] == null) {
				user[name] = value;
			}
		}

		public static bool IsRobotPlayer(ParseObject user) {
			// ContainsKey guards Get<bool> against an absent key, and an absent flag means the
			// user is not a robot.
			return user.ContainsKey("isRobot") && user.Get<bool>("isRobot") == true;
		}

		public static bool IsQualifyForFight(ParseObject user) {
			// A fight needs a protocol version equal to Config.networkProtocolVersion; robot users
			// qualify regardless of version.
			return (GameUser.GetNetworkProtocolVersion(user).Equals(Config.networkProtocolVersion))
				|| IsRobotPlayer(user);
		}

		public static int GetGameHardnessLevel() {
			if (Config.isLocalGameMode)
				return 3;

			int hostScore = GetGameUser ().score;
			int remoteScore = GetRobotPlayer().score;
			// The weaker of the two scores sets the level in bands of 100: scores of 250 and 480
			// give min 250 and level 2, anything below 100 (negatives included) gives 0, and 500
			// or more gives 5. Both GetGameUser and GetRobotPlayer must return objects.
			int score = Math.Min (hostScore, remoteScore);

			if (score < 100) {
				return 0;
			} else if (score < 200) {
				return 1;
			} else if (score < 300) {
				return 2;
			} else if (score < 400) {
				return 3;
			} else if (score < 500) {
				return 4;
			} else {
				return 5;
			}
		}

		public static void QueryUser(string id, Action<ParseUser> callback)
		{
			// Query user
			ParseQuery<ParseUser> query = ParseUser.Query;
			// Looked up before the query starts, because the continuation below may run off
			// Unity's main thread, where scene lookups are not allowed.
			MainActionQueue queue = GetActionQueue ();

			query.GetAsync(id).ContinueWith(t => {
				queue.InvokeLater(delegate {
					// A faulted or cancelled query still calls back, with null, so callers must
					// treat null as failure; the warning is logged after the callback.
					if (t.IsFaulted || t.IsCanceled)
					{
						if (callback != null)
							callback(null);

						Debug.LogWarning("Fail to query user");
						
						return;
					}
					
					// Result is read only after the fault check, because reading it on a faulted
					// task throws.
					ParseUser result = t.Result;
					
					if (callback != null)
						callback(result);
				});
			});
		}

		public static bool IsFacebookUser(ParseObject user) {
			// The indexer and ToString are used directly, so username must exist; photo is
			// optional and stays null when absent.
			string username = user ["username"].ToString ();
			string photo = null;

			user.TryGetValue<string> ("photo", out photo);

			// Either signal is enough: a username starting with FacebookPrefix, or any non-empty
			// photo value.
			return username.StartsWith(FacebookPrefix) || !String.IsNullOrEmpty(photo);
		}

		public static bool HasHigherNetworkProtocol(ParseUser friend) {
			string friendVersionText = "0";
			float friendVersion = 0;
			// A missing field or unparsable text leaves friendVersion at 0, so such a friend
			// counts as older whenever our own version is above 0.
			friend.TryGetValue("networkProtocolVersion", out friendVersionText);
			float.TryParse(friendVersionText, out friendVersion);
			// The comparison is strictly greater: ours 2 against theirs "1" gives true, and equal
			// versions give false. Config.networkProtocolVersion must parse as a float.
			return (float.Parse(Config.networkProtocolVersion) > friendVersion);
		}

		public static bool isOfflineHostBattle {
			get {
				// Starts from the current user's id so that, with no match info or no hostUser in
				// it, the id test passes and the result is just Config.isOfflineBattle; with a
				// hostUser, that host must be the current user.
				string hostUserId = GetGameUser().objectId;
				ParseUser user = null;
				if (Config.offlineMatchInfo != null
				   && Config.offlineMatchInfo.TryGetValue<ParseUser> ("hostUser", out user)) {
					hostUserId = user.ObjectId;
				}
				return Config.isOfflineBattle && String.Compare(hostUserId, GetGameUser().objectId) == 0;
			}
		}


		/// <summary>
		/// Builds one list row per user. A user already in users is skipped and null is returned.
		/// An index below 0 shows the not-in-rank text.
		/// </summary>
		public static GameObject AddUserItem(ParseUser user, int state, 
		                                      GameUser gameUser, GameObject itemTemplate,
		                                      RectTransform root, Dictionary<string, ParseObject> users,
		                                      Sprite graySprite, Sprite redSprite, int index = 0)
		{
			GameObject go = null;
			// If user is not already in the list
			if (!users.ContainsKey(user.ObjectId)) {
				go = UnityEngine.Object.Instantiate(itemTemplate);
				Image background = go.GetComponent<Image>();
				Transform rank = go.transform.FindChild("Rank");
				UserIcon portrait = go.FindDescendant("UserIcon").GetComponent<UserIcon>();
				
				// The user is recorded before the row is filled in, in the caller's dictionary,
				// which grows with every built row.
				users[user.ObjectId] = user;
				portrait.isUnloadImageWhenInvisible = true;
				portrait.user = user;
				
				if (rank != null)
				{
					// index is written unchanged, so the default 0 shows "0"; a template without a
					// Rank child skips this step.
					if (index < 0)
						rank.GetComponent<Text>().text = QuariroUtils.GetMessageBundle().Get("not_in_rank");
					else
						rank.GetComponent<Text>().text = System.Convert.ToString(index);
				}
				
				go.transform.FindChild("username").GetComponent<Text>().text = GameUser.GetDisplayNameWithId(user);
				// If in the local game mode
				if (Config.isLocalGameMode && user.ContainsKey ("localScore")) {
					// Local mode prefers localScore when the user has one; otherwise score is read
					// and must be present.
					go.transform.FindChild ("grade").GetComponent<Text> ().text = 
						System.Convert.ToString (user.Get<int> ("localScore"));
				} else {
					go.transform.FindChild ("grade").GetComponent<Text> ().text = 
						System.Convert.ToString(user.Get<int>("score"));
				}
				// worldPositionStays false keeps the template's local position, scale and rotation
				// under root.
				go.transform.SetParent(root, false);

				Button actionButton = go.transform.FindChild("actionButton").GetComponent<Button>();
				Button addFriendButton = go.transform.FindChild("addFriendButton").GetComponent<Button>();
				Button battleButton = go.transform.FindChild("battleButton").GetComponent<Button>();
				Button upgradeButton = go.transform.FindChild("upgradeButton").GetComponent<Button>();

				// Friendship is read once, when the row is built; afterwards the row changes only
				// through its own button handlers.
				bool isFriend = Utils.GetFriendsCache().IsFriend(user);

				// Disable all buttons
				actionButton.gameObject.SetActive(false);
				addFriendButton.gameObject.SetActive(false);
				battleButton.gameObject.SetActive(false);
				upgradeButton.gameObject.SetActive(false);

				// The row of gameUser itself gets the red background; the same sprite also marks
				// friends who logged in during the last day.
				if (String.Compare(user.ObjectId, gameUser.objectId) == 0) {
					background.sprite = redSprite;
				}

				// Shared by the add-friend click and by friends that the recent-login test does
				// not hold back. In network mode, a user who qualifies for a fight gets the invite
				// button; otherwise, if our protocol is newer, the row turns gray and shows a
				// reminder button. A user who meets neither gets no button, and the add-friend
				// button is hidden in every case.
				Action AfterAddedFriendAction = delegate {
					// Only enable action button for network requests
					if (!Config.isLocalGameMode)
					{
						if (Utils.IsQualifyForFight(user))
						{
							actionButton.gameObject.SetActive(true);
							actionButton.gameObject.GetComponent<PointerClickController>().action = () => {
								GetPushService().InviteFight(user);
							};
						}
						else if (Utils.HasHigherNetworkProtocol(user)) 
						{
							UnityEngine.Object.Destroy(addFriendButton.gameObject.GetComponentInChildren<LocalizedTextHelper>());
							background.sprite = graySprite;
							upgradeButton.gameObject.SetActive(true);
							upgradeButton.gameObject.GetComponent<PointerClickController>().action = () => {
								GetPushService().SendRemindUpgrade(user);
								// The reminder button hides itself after one send, so each built
								// row sends at most one reminder.
								upgradeButton.gameObject.SetActive(false);
							};
							
						}
					}

					// Disable add friend button
					addFriendButton.gameObject.SetActive(false);
				};

				// If user is current user. Do nothing
				if (user.ObjectId == ParseUser.CurrentUser.ObjectId) {
				}
				// If user is not a friend
				else if (!isFriend) {
					// Enable add friend button
					addFriendButton.gameObject.SetActive(true);

					// One click adds the friend through FriendsCache and then applies
					// AfterAddedFriendAction to the same row right away.
					addFriendButton.gameObject.GetComponent<PointerClickController>().action = () => {
						// Add as friend
						GetFriendsCache().AddFriend(user);

						AfterAddedFriendAction();
					};
				}
				// If user is a friend
				else {
					bool isPlayed24Hours = true;

					// Can not be Play with last user
					if (state == 0 || state == 1) {
						// State 0 or 1 skips the recent-login test, so such friends go straight to
						// AfterAddedFriendAction.
						isPlayed24Hours = false;
					}

					// Check if it's played in last 24 hours.
                    DateTime now = DateTime.UtcNow;

					// A friend whose lastLoginTime is under 86,400 seconds old gets the red
					// background and a visible but non-clickable battle button, for example one
					// who logged in 3 hours ago. One who logged in 30 hours ago, or has no
					// lastLoginTime, falls through to AfterAddedFriendAction.
					if (isPlayed24Hours && user.ContainsKey("lastLoginTime")
						&& Facebook.Unity.Utilities.TotalSeconds(now) - Facebook.Unity.Utilities.TotalSeconds(user.Get<DateTime>("lastLoginTime")) < 60 * 60 * 24)
                    {
                        background.sprite = redSprite;
                        battleButton.gameObject.SetActive(true);
                        battleButton.GetComponent<Button>().interactable = false;
                    }
                    else
                    {
						AfterAddedFriendAction();
                    }
				}	
			}

			return go;
		}

		public static bool IsValidOfflineMatch(ParseObject matchInfo) {
			bool result = true;
			IList<object> games = null;

			// False when hostUser or the games list is missing, or the list has fewer than three games.
			if (matchInfo.ContainsKey("hostUser")) {
				if (matchInfo.TryGetValue<IList<object>> ("games", out games)) {
					if (games.Count >= 3) {
						// Each entry, read through ToString, must be a name that
						// UserPlayer.IsValidGameName accepts; one bad name makes the whole match
						// invalid, so three valid names pass but an invalid fourth fails the
						// match.
						foreach (object game in games) {
							if (!UserPlayer.IsValidGameName (game.ToString ())) {
								result = false;
								break;
							}
						}
					} else {
						result = false;
					}
				} else {
					result = false;
				}
			} else {
				result = false;
			}
			
			return result;
		}
		
		public static void PurchaseItems(List<ItemObject> items, int price, 
		                                 bool isGift, ItemIconController itemIconController,
		                                 Action action = null) {
			// One id per list entry, in order, so an item listed twice sends its id twice.
			List<int> itemIds = new List<int>();
			
			// Resolved before the cloud call so the continuation can use these captured
			// references.
			GameUser gameUser = GetGameUser();
			MainActionQueue actionQueue = GetActionQueue();
			MessageBundle messageBundle = QuariroUtils.GetMessageBundle();
			Dictionary<string, object> param = new Dictionary<string, object>();
			
			for (int i = 0; i < items.Count; i++)
				itemIds.Add(items[i].id);
			
			param.Add("ids", itemIds);
			ParseCloud.CallFunctionAsync<string>("BuyItems",param).ContinueWith(t => {
				actionQueue.InvokeLater(delegate {
					if (!t.IsCanceled && !t.IsFaulted)
					{
						GameObject root = GameObject.Find("Root");
						
						// Coins are reduced locally by the price the caller passed; the server's
						// string reply is not read.
						gameUser.coins -= price;
						
						if (root != null)
						{
							root.BroadcastMessage("UpdateNumber", null, SendMessageOptions.DontRequireReceiver);
						}
						foreach (ItemObject item in items)
						{
							// One GA.report call per purchased item, labelled Send for a gift and
							// Buy otherwise.
							if (isGift)
							{
                                GA.report("ItemMenu", "Send", item.id.ToString());
							}
							else
							{
								GA.report("ItemMenu", "Buy", item.id.ToString());
							}
						}
						
						// Reload items
						gameUser.LoadItems();
						
						// Items are reloaded and the user saved before action runs, and action
						// runs only on success.
						gameUser.Save();
						
						if(action != null)
							action();
					} 
					else
					{
						// On failure the coins are left unchanged: a gift adds 4 to numItemStars,
						// a supplied itemIconController's count drops by 1, a no-network toast is
						// shown and action is not run.
						if (isGift)
						{
							GetGameUser().numItemStars += 4;
						}

						if (itemIconController != null)
						{
							itemIconController.count--;
						}

                        Debug.LogWarning(t.Exception);
                        QuariroUtils.ShowToast(messageBundle.Get("no_network_desc"));
					}
				});
			});
		}
	}
}
