/*
 * Fills a list view with the player's friends, or with the results of the "search" cloud function,
 * and then may offer a chain of dialogs that suggest robot users as new friends. ReadyStart finds
 * the scene objects, wires the clear button and waits one frame before the first ShowFriends. Each
 * rebuild goes through clearListView, which destroys the old items, empties mUsers and shows the
 * loading indicator; DelayToHideLoading hides it one frame after the items are added. Only the
 * first ShowFriends callback starts the promotion flow, and that flow needs ShowPromoteFriends to
 * fill mPromotedFriends before ShowNextDialog can pop them one at a time.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using Parse;
using Quariro.BambooBattle;
using Quariro.BambooBattle.UI.Dialog;
using Quariro.BambooBattle.Cloud;
using Quariro.Unity;

public class FriendListController : PageController
{
	/// <summary>
	/// Parent of the list items; clearListView destroys every child of it, so nothing else should
	/// be placed under it.
	/// </summary>
	private GameObject mListViewRoot;
	private MainActionQueue mActionQueue;
	private GameObject mLoading;
	private GameObject mSearchField;
	/// <summary>
	/// Handed to Utils.AddUserItem with every item and emptied on each rebuild, so it only reflects
	/// the list currently shown.
	/// </summary>
	private Dictionary<string, ParseObject> mUsers = new Dictionary<string, ParseObject>();

	public GameObject FriendItemTemplate;
	public Sprite GraySprite;
	public Sprite RedSprite;
	public GameObject PromoteFacebookLoginController;
	public GameObject PromoteFriendController;

	/// <summary>
	/// Cleared at the end of the first ShowFriends callback, so the Facebook prompt and the friend
	/// promotions start at most once per controller.
	/// </summary>
	private bool mFirstRequest = true;
	/// <summary>
	/// Queue of robot users who are not yet friends; ShowNextDialog takes them from the front.
	/// </summary>
	private List<ParseUser> mPromotedFriends = new List<ParseUser>();

	/// <summary>
	/// The loading indicator is turned on here, and every caller later hides it through
	/// DelayToHideLoading.
	/// </summary>
	public void clearListView() {
		mUsers.Clear();
		mLoading.SetActive(true);
		foreach (Transform transform in mListViewRoot.transform) {
			Destroy(transform.gameObject);
		}
	}

	override protected void ReadyStart() {
		Debug.Log("ReadyStart");
		Quariro.BambooBattle.Config.isOfflineBattle = false;

		mListViewRoot = GameObject.Find("listview");
		mLoading = GameObject.Find("Loading");
		mLoading.SetActive(false);
		mSearchField = GameObject.Find("searchField");

		GameObject clearButton = GameObject.Find("clearButton");
		Button button = clearButton.GetComponent<Button>();
		if (button != null) {
			// Emptying the search text before ShowFriends makes a later Reload rebuild the friends
			// list instead of repeating the search.
			button.onClick.AddListener(delegate() {
				mSearchField.GetComponent<InputField>().text = string.Empty;
				ShowFriends();
			});
		}

		mActionQueue = GameObject.FindGameObjectWithTag ("Cloud").GetComponent<MainActionQueue>();
		StartCoroutine(DelayToShowFriends());
	}

	private IEnumerator DelayToShowFriends() {
		// Waiting one frame means the first list build starts only after ReadyStart has returned.
		yield return 0;
		ShowFriends();
	}

	public void DoSearch() {
		string queryValue = mSearchField.GetComponent<InputField>().text;

		// With empty search text nothing happens and the list shown stays as it is.
		if (!string.IsNullOrEmpty(queryValue)) {
			FriendsCache cache = Utils.GetFriendsCache();
			clearListView();

			IDictionary<string, object> param = new Dictionary<string, object> {
				{ "q", queryValue }
			};

			ParseCloud.CallFunctionAsync<IEnumerable>("search", param).ContinueWith(t => {
				if (t.IsFaulted) {
					Debug.Log("Failed");
					// On failure no items are added; only the loading indicator is hidden, through
					// the action queue, and the error messages are logged.
					mActionQueue.InvokeLater(() => mLoading.SetActive(false));
					foreach (var e in t.Exception.InnerExceptions) {
						ParseException pe = (ParseException)e;
						Debug.Log(pe.Message);
					}
				} else {
					IEnumerable list = t.Result;
					// Search results are added only after the friends cache has been fetched.
					cache.FetchIfNeeded(delegate(IEnumerable<ParseUser> friends) {
						foreach(ParseUser user in list) {
							// Null entries and the current user are skipped, and every search
							// result is added with state 1, whatever state it has on the server.
							if (user != null && string.Compare(mGameUser.objectId, user.ObjectId) != 0) {
								Utils.AddUserItem(user, 1, mGameUser, FriendItemTemplate, mListViewRoot.GetComponent<RectTransform>(), mUsers, GraySprite, RedSprite);
							}
						}
						StartCoroutine(DelayToHideLoading());
					});
				}
			});
		}
	}

	public void Reload() {
		if (string.IsNullOrEmpty(mSearchField.GetComponent<InputField>().text)) {
			// With no search text the friends cache is cleared before rebuilding; with search text
			// the search runs again and the cache is kept.
			Utils.GetFriendsCache().Clear();
			ShowFriends();
		} else {
			DoSearch();
		}
	}

	private IEnumerator DelayToHideLoading() {
		yield return 0;
		mLoading.SetActive(false);
	}

	private void ShowFriends() {
		clearListView();

		Utils.GetFriendsCache().FetchIfNeeded(delegate(IEnumerable<ParseUser> friends) {
			bool hasFriends = false;

			// A null friends collection is treated as an empty one, so the list stays empty and
			// hasFriends stays false.
			foreach(var user in friends ?? new List<ParseUser>()) {
				if (string.Compare(mGameUser.objectId, user.ObjectId) != 0) {
					Utils.AddUserItem(user, user.Get<int>("state"), mGameUser, FriendItemTemplate, mListViewRoot.GetComponent<RectTransform>(), mUsers, GraySprite, RedSprite);
					// This is set only when some entry other than the current user was added.
					hasFriends = true;
				}
			}

			if (mFirstRequest) {
				// The Facebook login prompt appears only when the player is not logged in,
				// Facebook is enabled and no friend was listed. Promotions then start when that
				// dialog closes; in every other case they start at once.
				if (!QuariroUtils.IsFBLoggedIn && Quariro.BambooBattle.Config.isFacebookEnabled && !hasFriends) {
					(QuariroUtils.ShowDialog(PromoteFacebookLoginController).GetComponent<PromoteFacebookLoginController>()).OnDialogClosed += ShowPromoteFriends;
				} else {
					ShowPromoteFriends();
				}
			}

			mFirstRequest = false;
			StartCoroutine(DelayToHideLoading());
		});
	}

	private void ShowNextDialog() {
		// The chain stops and the remaining users stay queued when any check fails: the queue is
		// empty, promotions are ignored, another scene is active, or the user is not in the menu
		// state.
		if (mPromotedFriends.Count > 0 && !Quariro.BambooBattle.Config.isPromoteFriendIgnored && string.Compare("FriendList", QuariroUtils.activeSceneName) == 0 && mGameUser.state == Quariro.BambooBattle.Cloud.GameUser.STATE_MENU) {
			ParseUser user = mPromotedFriends[0];
			// The user is removed before the dialog opens, so each queued user is offered only
			// once.
			mPromotedFriends.RemoveAt(0);
			PromoteFriendController promoteFriendController = QuariroUtils.ShowDialog(PromoteFriendController).GetComponent<PromoteFriendController>();
			promoteFriendController.user = user;
			promoteFriendController.OnDialogClosed += ShowNextDialog;
			// Adding a friend rebuilds the list. mFirstRequest is already false by then, so this
			// rebuild does not restart the promotions.
			promoteFriendController.OnFriendAdded += ShowFriends;

			// Once set, this flag makes the guard in ShowPromoteFriends skip any further queries.
			Quariro.BambooBattle.Config.isPromotedFriendShowed = true;
		}
	}

	private void ShowPromoteFriends() {
		if (!Quariro.BambooBattle.Config.isPromoteFriendIgnored && !Quariro.BambooBattle.Config.isPromotedFriendShowed) {
			ParseQuery<ParseUser> query = ParseUser.Query;
			FriendsCache cache = Utils.GetFriendsCache();

			// Robot users with a non-empty photo, oldest first, are read past the saved offset:
			// three the first time and one after that. For example, the first run skips 0 and
			// takes 3, which moves the offset to 3; the next run skips 3 and takes 1.
			query = query.WhereEqualTo("isRobot", true).WhereExists("photo").WhereNotEqualTo("photo", string.Empty).OrderBy("createdAt").Skip(
				Quariro.BambooBattle.Config.promoteFriendSkipped).Limit(Quariro.BambooBattle.Config.isPromoteFriendFirst ? 3 : 1);
			query.FindAsync().ContinueWith(t => {
				mActionQueue.InvokeLater(() => {
					if(!t.IsFaulted && !t.IsCanceled) {
						IEnumerable<ParseUser> list = t.Result;
						int skipped = 0;
						foreach(ParseUser user in list) {
							if (!cache.IsFriend(user)) {
								mPromotedFriends.Add(user);
							}
							// Every fetched user is counted, including existing friends, so the
							// offset also moves past users who were never queued.
							skipped++;
						}
						Quariro.BambooBattle.Config.isPromoteFriendFirst = false;
						Quariro.BambooBattle.Config.promoteFriendSkipped += skipped;
						Debug.Log("Find " + mPromotedFriends.Count + " promoted friends");
						ShowNextDialog();
					} else {
						Debug.LogError(t.Exception);
					}
				});
			});
		}
	}
}
