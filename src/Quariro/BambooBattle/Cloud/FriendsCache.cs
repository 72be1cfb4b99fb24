/*
 * Keeps a main-thread cache of the signed-in user's friends, read from the Parse "friends"
 * relation. Every Parse continuation hands its work back through the MainActionQueue before it
 * touches state. Each fetch loads the relation rows with their "user" pointer and keeps only users
 * with a non-blank display name. The users are sorted by that name and stored in mFriends, which
 * is guarded by a lock, with mHasQueried set true. AddFriend updates the local list at once, then
 * runs a chain of queued Parse calls to create a "Friends" row and link it. The image loaders
 * share a URL-keyed cache of weak texture references.
 */
using Parse;
using UnityEngine;
using Quariro.Unity;
using Quariro.Unity.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;

namespace Quariro.BambooBattle.Cloud {
    /// <summary>
    /// Orders rows by descending "numBattles". Rows that have a record come before rows without
    /// one. When neither has a record, users are ordered by display name.
    /// </summary>
    public class FriendRecord: IComparable {
        private ParseObject mRecord;
        private ParseUser mUser;

        public FriendRecord(ParseObject record, ParseUser user) {
            mRecord = record;
            mUser = user;
        }

        public ParseObject record {
            get {
                return mRecord;
            }
        }

        public ParseUser user {
            get {
                return mUser;
            }
        }

        public int CompareTo(object obj) {
            if(obj == null) return 1;

            FriendRecord other = obj as FriendRecord;
            if (other != null) {
                if(this.record != null && other.record != null) {
                    // The operands are swapped to sort descending: this with 5 battles against
                    // other with 3 returns -1, so this comes first.
                    return other.record.Get<int>("numBattles").CompareTo(this.record.Get<int>("numBattles"));
                }else if(this.record != null) {
                    return -1;
                }else if(other.record != null) {
                    return 1;
                }else {
                    return GameUser.GetDisplayName(mUser).CompareTo(GameUser.GetDisplayName(other.user));
                }
            }
            else
                throw new ArgumentException ("Object is not a FriendRecord");
        }
    }

    public class FriendsCache : GameBehaviour
    {
        public enum IconSize {
            large,
            normal
        }

        /// <summary>
        /// Number of retries after the first failure, so the default 3 allows up to four query
        /// attempts.
        /// </summary>
        public int QueryRetryCount = 3; 

        private List<ParseUser> mFriends = new List<ParseUser>();
        private bool mHasQueried;
        private MainActionQueue mActionQueue;
        /// <summary>
        /// Weak references let textures be collected; dead entries are dropped when GetCacheTexture
        /// looks them up.
        /// </summary>
        private Dictionary<string, WeakReference> mDownloadImageCache = new Dictionary<string, WeakReference>();
        private Thread mMainThread;


        protected override void Awake() {
            base.Awake();
            mActionQueue = Utils.GetActionQueue();
            // Captured in Awake so FetchIfNeeded can tell whether it is already running on the
            // Unity main thread.
            mMainThread = Thread.CurrentThread;
        }

        protected override void ReadyStart() {
            Fetch(null);
        }

        public void Fetch(Action<IEnumerable<ParseUser>> callback) {
            TriggerQueryFriendCache(QueryRetryCount, callback);
        }

        /// <summary>
        /// Passes the cached mFriends list itself to the callback when a query has finished, and
        /// fetches otherwise. Off the main thread the check is queued and runs later, outside the
        /// lock.
        /// </summary>
        public void FetchIfNeeded(Action<IEnumerable<ParseUser>> callback) {
            lock(mFriends) {
                Action act = delegate() {
                    if(mHasQueried) {
                        if(callback != null) {
                            callback(mFriends);
                        }
                    }else {
                        Fetch(callback);
                    }
                };
                if(Thread.CurrentThread != mMainThread) {
                    mActionQueue.InvokeLater(act);
                }else {
                    act();
                }
            }
        }

        /// <summary>
        /// A user counts only when the "displayName" key exists and the name from
        /// GameUser.GetDisplayName is non-empty after trimming.
        /// </summary>
        private bool IsValidUser(ParseObject user) {
            return user.ContainsKey("displayName") && !string.IsNullOrEmpty(GameUser.GetDisplayName(user).Trim());
        }

        /// <summary>
        /// Rows without a "user" field, and users failing IsValidUser, are skipped.
        /// </summary>
        private List<ParseUser> ToParseUsers(IEnumerable<ParseObject> ie) {
            List<ParseUser> users = new List<ParseUser>();
            ParseUser user;
            foreach(ParseObject p in ie) {
                if(p.ContainsKey("user")) {
                    user = p.Get<ParseUser>("user");
                    if(IsValidUser(user)) {
                        users.Add(user);
                    }
                }
            }
            return users;
        }

        private void TriggerQueryFriendCache(int retryCount, Action<IEnumerable<ParseUser>> callback) {
            ParseRelation<ParseObject> relation = Utils.GetGameUser().parseObject.GetRelation<ParseObject>("friends");
            // Include("user") loads the pointed-to users with the rows, so ToParseUsers can read
            // their display names.
            ParseQuery<ParseObject> query = relation.Query.Include("user");
            try {
                query. FindAsync().ContinueWith(t => {
                    if(t.IsCanceled || t.IsFaulted) {
                        Debug.LogWarning("Fail to query friend list: " + t.Exception);
                        mActionQueue.InvokeLater(delegate() {
                            // Post-decrement: a call with 3 retries with 2, and so on down to a
                            // call with 0. When that last one fails, 0 > 0 is false and the
                            // callback gets null.
                            if(retryCount-- > 0) {
                                TriggerQueryFriendCache(retryCount, callback);
                            }else {
                                if(callback != null) {
                                    callback(null);
                                }
                                Debug.LogWarning("Fail to query friend list");
                            }
                        });
                    }else {
                        mActionQueue.InvokeLater(delegate() {
                            try {
                                List<ParseUser> friends = ToParseUsers(t.Result);
                                // Sorted with string.Compare on display names before caching;
                                // SetFriendsListCache applies IsValidUser again as it copies.
                                friends.Sort(delegate(ParseUser u1, ParseUser u2) { 
                                    return string.Compare(GameUser.GetDisplayName(u1), GameUser.GetDisplayName(u2));
                                 });
                                SetFriendsListCache(friends);
                                if(callback != null) {
                                    callback(friends);
                                }
                            }catch(Exception e) {
                                Debug.LogError(e);
                                if(callback != null) {
                                    callback(new List<ParseUser>());
                                }
                            }
                        });
                    }
                });
            }catch(Exception e) {
                Debug.LogWarning("Fail to create query object: " + e);
            }
        }

        /// <summary>
        /// Resetting mHasQueried makes the next FetchIfNeeded run a fresh query.
        /// </summary>
        public void Clear() {
            lock(mFriends) {
                mHasQueried = false;
                mFriends.Clear();
            }
        }

        private void SetFriendsListCache(IEnumerable<ParseUser> cache) {
            lock(mFriends) {
                mHasQueried = true;
                mFriends.Clear();
                foreach(ParseUser u in cache) {
                    if(IsValidUser(u)) {
                        mFriends.Add(u);
                    }
                }
            }
        }

        /// <summary>
        /// Linear scan of the cached list by ObjectId without taking the lock; before any fetch it
        /// returns false for everyone.
        /// </summary>
        public bool IsFriend(ParseObject user) {
			foreach (ParseUser p in mFriends) {
				if (string.Compare(p.ObjectId, user.ObjectId) == 0)
					return true;
			}

			Debug.Log ("Not Friend"+user.ObjectId);
            return false;
        }
        public void ShowAddFriendToast(ParseObject user){
			GameObject add_friend_Diag_prefab = Resources.Load ("UI/Toast") as GameObject;
			GameObject add_friend_Diag = QuariroUtils.ShowDialog (add_friend_Diag_prefab);
			ToastController toastController = add_friend_Diag.GetComponent<ToastController> ();
			toastController.text = mMessageBundle.Get("addfr_success", user.Get<string>("displayName"));
		}

        /// <summary>
        /// The friend goes into mFriends right away, so a repeat call returns early. The chain then
        /// refetches the user and counts relation rows pointing at them. If there are none, it
        /// saves a new "Friends" row, adds it to the relation, saves the current user and shows the
        /// toast. Failures are logged and sent to GA; the local entry stays in place.
        /// </summary>
        public void AddFriend(ParseUser friend) {
            if(!IsFriend(friend)) {
                Debug.Log("add friends: " + GameUser.GetDisplayName(friend));
                ParseQuery<ParseUser> query = ParseUser.Query;
                MainActionQueue queue = Utils.GetActionQueue();
                mFriends.Add(friend);
                query.GetAsync(friend.ObjectId).ContinueWith(r => {
                    queue.InvokeLater(delegate() {
                        if(!r.IsFaulted && !r.IsCanceled) {
                            friend = r.Result;
                            ParseUser currentUser = ParseUser.CurrentUser;
                            ParseRelation<ParseObject> relation = currentUser.GetRelation<ParseObject>("friends");
                            relation.Query.WhereEqualTo("user", friend).CountAsync().ContinueWith(t_cnt => {
                                if(t_cnt.IsFaulted || t_cnt.IsCanceled) {
                                    mActionQueue.InvokeLater(delegate() {
                                        Debug.LogWarning("Fail to count friends relation: " + t_cnt.Exception);
                                        GA.exception(t_cnt.Exception);
                                    });
                                }else if(t_cnt.Result == 0) {
                                    mActionQueue.InvokeLater(delegate() {
                                        ParseObject friendBattleRecord = new ParseObject("Friends");
                                        friendBattleRecord["user"] = friend;
                                        friendBattleRecord.SaveAsync().ContinueWith(tr => {
                                            mActionQueue.InvokeLater(delegate() {
                                                if(tr.IsFaulted) {
                                                    Debug.Log("Fail to create friendBattleRecord: " + tr.Exception);
                                                    GA.exception(tr.Exception);
                                                }else {
                                                    // Adding to the relation changes only the local user
                                                    // object; the following currentUser.SaveAsync stores
                                                    // it.
                                                    relation.Add(friendBattleRecord);
                                                    currentUser.SaveAsync().ContinueWith(ts => {
                                                        mActionQueue.InvokeLater(delegate() {
                                                            if(ts.IsFaulted || ts.IsCanceled) {
                                                                Debug.Log("Fail to save friends relation: " + ts.Exception);
                                                                GA.exception(ts.Exception);
                                                            }else {
                                                                ShowAddFriendToast(friend);
                                                            }
                                                        });
                                                    });
                                                }
                                            });
                                        });
                                    });
                                }else {
                                    Debug.Log("ignore add because the relationship exists");
                                }
                            });
                        }else {
                            Debug.LogWarning("Fail to query user: " + r.Exception);
                            GA.exception(r.Exception);
                        }
                    });
                });
            }
        }

        /// <summary>
        /// Keeps the image width and sets height = width / aspect, e.g. a 200x100 texture in a
        /// 100-wide rect becomes 50 high; a null image is ignored.
        /// </summary>
        private void SetImage(Texture2D t, UnityEngine.UI.Image image) {
            if(image != null) {
                float ratio = ((float)t.width) / t.height;
                RectTransform rt = image.GetComponent<RectTransform>();
                Vector2 rt_sd = rt.sizeDelta;
                image.sprite = Sprite.Create(t, new Rect(0, 0, t.width, t.height), new Vector2(0.5f, 0.5f));
                rt_sd.y = rt_sd.x / ratio;
                rt.sizeDelta = rt_sd;
            }
        }

        /// <summary>
        /// Two requests: the first URL returns JSON whose data.url holds the real picture address,
        /// and that picture is downloaded next. The texture is cached under the first URL.
        /// </summary>
        IEnumerator LoadFacebookImageImpl(string url, UnityEngine.UI.Image image) {
            WWW www = new WWW(url);
            yield return www;
            if(www.error == null) {
                SimpleJSON.JSONClass data = SimpleJSON.JSONNode.Parse(www.text).AsObject;
                www = new WWW(data["data"].AsObject["url"]);
                yield return www;
                if(www.error == null) {
                    var t = www.texture;
                    SetImage(t, image);
                    if(t != null) {
                        mDownloadImageCache[url] = new WeakReference(t);
                    }
                }else {
                    Debug.LogWarning("Fail to download image: " + www.error);
                }
            }else {
                Debug.LogWarning("Fail to get picture object: " + www.error);
            }
        }
        /// <summary>
        /// Downloads the URL directly as a texture and caches it under that URL.
        /// </summary>
        IEnumerator DownloadImageImpl(string url, UnityEngine.UI.Image image) {
            WWW www = new WWW(url);
            yield return www;
            if(www.error == null) {
                var t = www.texture;
                SetImage(t, image);
                if(t != null) {
                    mDownloadImageCache[url] = new WeakReference(t);
                }
            }else {
                Debug.LogWarning("Fail to download image: " + www.error);
            }
        }

        /// <summary>
        /// Returns null when the URL was never cached or its texture was collected, removing the
        /// stale entry in the second case.
        /// </summary>
        private Texture2D GetCacheTexture(string url) {
            Texture2D t = null;
            if(mDownloadImageCache.ContainsKey(url)) {
                WeakReference wr = mDownloadImageCache[url];
                t = wr.Target as Texture2D;
                if(t == null) {
                    mDownloadImageCache.Remove(url);
                }
            }
            return t;
        }

        /// <summary>
        /// Uses the JSON two-step loader, so the URL must answer with a data.url field.
        /// </summary>
        public void LoadImage(string url, UnityEngine.UI.Image image) {
            Texture2D t = GetCacheTexture(url);
            if(t != null) {
                SetImage(t, image);
            }else {
                StartCoroutine(LoadFacebookImageImpl(url, image));
            }
        }

        public void DownloadImage(string url, UnityEngine.UI.Image image) {
            Texture2D t = GetCacheTexture(url);
            if(t != null) {
                SetImage(t, image);
            }else {
                StartCoroutine(DownloadImageImpl(url, image));
            }
        }

        public void LoadFacebookUserIcon(string userId, IconSize size, UnityEngine.UI.Image image) {
            // redirect=false makes the response the JSON that LoadFacebookImageImpl expects; the
            // enum name ("large" or "normal") becomes the type parameter.
            string url = "https://graph.facebook.com/" + userId + "/picture?redirect=false&type=" + size.ToString();
            Texture2D t = GetCacheTexture(url);
            if(t != null) {
                SetImage(t, image);
            }else {
                StartCoroutine(LoadFacebookImageImpl(url, image));
            }
        }
    }
}
