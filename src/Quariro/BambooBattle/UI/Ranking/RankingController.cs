/*
 * Shows ranking lists from Parse cloud functions in a scroll view, one per toggle: friends, top
 * ten and the player's world rank. Each toggle handler calls DoQuery with a function name and then
 * refreshes the toggle labels. DoQuery clears the list, calls the function, waits for the friends
 * cache and builds one row per returned user. For the world ranking the view then scrolls so the
 * player's own row sits near the middle of the mask. ReadyStart must find the list root and
 * loading indicator before any query runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Parse;
using SimpleJSON;
using Quariro.BambooBattle.Cloud;
using Network = Quariro.BambooBattle.Network;
using Quariro.Unity;
using Quariro.Common.I18N;
using Quariro.Unity.UI;
using SimpleJson;

namespace Quariro.BambooBattle.UI.Ranking
{
    public class RankingController : PageController
    {
        GameObject mListViewRoot;
        /// <summary>
        /// Identifies the latest DoQuery call; each response compares its captured copy against
        /// this to detect that a newer query has replaced it.
        /// </summary>
        Guid mQueryId = Guid.Empty;
        MainActionQueue mActionQueue;
        Dictionary<string, ParseObject> mUsers = new Dictionary<string, ParseObject>();
        GameObject mLoading;
        /// <summary>
        /// Remembered so Reload can repeat whichever ranking was shown last.
        /// </summary>
        string mLastAction;

        public GameObject FriendsToggle;
        public GameObject Top10Toggle;
        public GameObject WorldToggle;
        public GameObject ScrollView;
        public GameObject RankItemTemplate;
        public Text UserName;
        public Text UserCoin;
        public Text UserScore;
        public Sprite GraySprite;
        public Sprite RedSprite;

        /// <summary>
        /// 供程式中心捲動上使用
        /// </summary>
        public ScrollRect ScrollRectInstance;

        /// <summary>
        /// ScrollRect 的遮罩 Transform
        /// </summary>
        public RectTransform MaskTransform;

        /// <summary>
        /// Shows the loading indicator, which stays visible until a current query succeeds, and
        /// destroys every existing row.
        /// </summary>
        public void clearListView()
        {
            mUsers.Clear();
            mLoading.SetActive(true);
            //Clear old items.
            foreach (Transform item in mListViewRoot.transform)
            {
                UnityEngine.Object.Destroy(item.gameObject);
            }
        }

        GameObject addItem(ParseUser user, int state, int index)
        {
            return Utils.AddUserItem(user, state, mGameUser, RankItemTemplate, mListViewRoot.GetComponent<RectTransform>(), mUsers, GraySprite, RedSprite, index);
        }

        public void DoQuery(string action)
        {
            FriendsCache friends = Utils.GetFriendsCache ();
            mLastAction = action;
            clearListView();
            IDictionary<string, object> param = new Dictionary<string, object>()
            {
                {"version", TrackedBundleVersion.Current.version.ToString()}
            };
            mQueryId = Guid.NewGuid();
            var qid = mQueryId;
            ParseCloud.CallFunctionAsync<IEnumerable>(action, param).ContinueWith(
                t => {
                    // Row building waits until the friends cache has been fetched if needed.
                    friends.FetchIfNeeded(delegate(IEnumerable<ParseUser> friendList) {
                        // Checked before the failure test, so a superseded query is dropped
                        // silently even if it failed, leaving the indicator to the newer query.
                        if (qid != mQueryId)
                        {
                            return;
                        }
                        if (t.IsCanceled || t.IsFaulted)
                        {
                            Debug.Log("Failed: " + t.Exception);
                            return;
                        }
                        GameObject myUser = null;
                        IDictionary<string, object> rawResult = t.Result as IDictionary<string, object>;
                        IEnumerable users = rawResult["results"] as IEnumerable;
                        int firstRank = 1;
                        int state;
                        if (rawResult.ContainsKey("rankIndex"))
                        {
                            // The boxed number is unboxed as long before narrowing, because a
                            // direct int unbox of a boxed long would throw. A rankIndex of 37
                            // numbers the rows 37, 38, 39 and on; without it numbering starts at
                            // 1.
                            firstRank = (int) (long) rawResult["rankIndex"];
                        }

                        mLoading.SetActive(false);

                        int index = firstRank;
                        foreach(ParseUser u in users)
                        {
                            // Null entries are skipped without using up a rank number.
                            if(u == null) continue;
                            
                            state = u.Get<int>("state");
                            
                            GameObject item = addItem(u, state, index++);
                            // Keeps the signed-in player's row so the world ranking can center on
                            // it.
                            if(String.Compare(u.ObjectId, mGameUser.objectId) == 0)
                            {
                                myUser = item;
                            }
                        }

                    //If showing world top100, scroll to self.
                        if(String.Compare("rankWorld", action) == 0 && myUser != null)
                        {   
                            StartCoroutine(CenterOnItem(myUser.GetComponent<RectTransform>()));
                        }
                    });
                }
            );
        }

        /// <summary>
        /// Turns the row's position inside the content into a ScrollRect normalizedPosition that
        /// puts it near the middle of the mask. Example: mask half size (200, 300), content (400,
        /// 2000), row size (400, 100) at (0, -1000) shifts to (100, -975); raw x is 0.5 and y 1 -
        /// 975/1700 ≈ 0.43; offsets (0.5, 0.15) give x 0.25 and y ≈ 0.49.
        /// </summary>
        private IEnumerator CenterOnItem(RectTransform target)
        {
            RectTransform content = this.ScrollRectInstance.content;
            // Gives the rows just added a frame to be laid out before their rects are read.
            yield return 0;
            Vector2 maskHalfSize = this.MaskTransform.rect.size * 0.5f;
            Vector2 contentSize = content.rect.size;
            Vector3 targetRelativePosition = content.InverseTransformPoint(target.position);
            targetRelativePosition += new Vector3(target.rect.size.x, target.rect.size.y, 0) * 0.25f;

            Vector2 normalizedPosition =
                new Vector2(
                    Mathf.Clamp01(targetRelativePosition.x / (contentSize.x - maskHalfSize.x)),
                    1 - Mathf.Clamp01(targetRelativePosition.y / -(contentSize.y - maskHalfSize.y)));

            Vector2 normalizedOffsetPosition = new Vector2(maskHalfSize.x / contentSize.x, maskHalfSize.y / contentSize.y);
            normalizedPosition.x -= (1 - normalizedPosition.x) * normalizedOffsetPosition.x;
            normalizedPosition.y += normalizedPosition.y * normalizedOffsetPosition.y;
            normalizedPosition.x = Mathf.Clamp01(normalizedPosition.x);
            normalizedPosition.y = Mathf.Clamp01(normalizedPosition.y);
            

            Debug.Log(string.Format(
                    "Target normalized position [{3}]\nMask half size [{0}]\nContent size: [{1}]\nTarget relative position [{2}]",
                    maskHalfSize, contentSize, targetRelativePosition, normalizedPosition));

            this.ScrollRectInstance.normalizedPosition = normalizedPosition;
        }

        void UpdateToggleText(GameObject toggle)
        {
            Toggle t = toggle.GetComponent<Toggle>();

            // Only one label shows: TextUp while the toggle is on, Text while it is off. The
            // visible on-label is re-localized.
            Quariro.Unity.QuariroUtils.FindDescendant(toggle, "Text").SetActive(!t.isOn);
            Quariro.Unity.QuariroUtils.FindDescendant(toggle, "TextUp").SetActive(t.isOn);

            if (t.isOn)
            {
                Quariro.Unity.QuariroUtils.FindDescendant(toggle, "TextUp").GetComponent<Quariro.Unity.UI.LocalizedTextHelper>().UpdateText();
            }
        }

        void UpdateAllToggleText()
        {
            UpdateToggleText(FriendsToggle);
            UpdateToggleText(Top10Toggle);
            UpdateToggleText(WorldToggle);
        }

        public void showTop10Ranking()
        {
            DoQuery("rank10");
            UpdateAllToggleText();
        }
        public void showFriendsRanking()
        {
            DoQuery("rankFriends");
            UpdateAllToggleText();
        }
        public void showMyWorldRanking()
        {
            DoQuery("rankWorld");
            UpdateAllToggleText();
        }

        public void UpdateNumber()
        {
            this.UserName.text = Utils.GetGameUser().displayName;
            this.UserScore.text = System.Convert.ToString(Utils.GetGameUser ().score);
            this.UserCoin.text = System.Convert.ToString(Utils.GetGameUser ().coins);
        }

        protected override void ReadyStart()
        {
            this.mListViewRoot = GameObject.Find("listview");
            this.mLoading = GameObject.Find("Loading");
            UpdateNumber ();
            this.mActionQueue = GameObject.FindGameObjectWithTag("Cloud").GetComponent<MainActionQueue>();
            // Opens on the friends ranking once the list root, loading indicator and user numbers
            // are in place.
            showFriendsRanking();
        }

        public void Reload()
        {
            // Repeats the last ranking query; this is the message name ReloadDrag broadcasts.
            DoQuery(mLastAction);
        }
    }
}
