/*
 * Runs a three-reel coin slot machine page. The player drags a lever handle down a bar, and
 * letting go after pulling it at least halfway starts every reel. ReadyUpdate moves the handle
 * with the pointer while the button is held; otherwise it eases the handle back to rest and blinks
 * the arrow hint. Each reel is stopped through MacheinStop, and once none is rolling, CountCoins
 * counts the reel types and broadcasts a coin award or a video request to the "Panel" object.
 * ReadyStart must run first, because it caches every transform, audio player and reel the other
 * methods use.
 */
using Quariro.Unity;
using Quariro.Unity.Audio;
using System.Collections;
using UnityEngine;
using Quariro.BambooBattle.Cloud;

namespace Quariro.BambooBattle.UI.EarnCoins
{
    public class SlotMachineController : PageController
    {
        /// <summary>
        /// Seconds between toggles of the arrow light, which blinks only while the handle sits
        /// within one unit of its rest height.
        /// </summary>
        public float blikGap = 0.5f;
        /// <summary>
        /// Return time for a full-length pull. The real return time scales with pull depth, and a
        /// release starts the machine only when that scaled time is at least half of this value.
        /// </summary>
        public float goUpTime = 0.25f;

        private RectTransform mGoBgTransform;
        private RectTransform mBarEndTransform;
        private RectTransform mBgBarStartTransform;
        private RectTransform mBgBarEndTransform;

        private GameObject mArrow;
        private CanvasRenderer mArrowLightRenderer;

        /// <summary>
        /// Set by a press on the handle while no reel is rolling, and cleared by the next
        /// left-button release in ReadyUpdate.
        /// </summary>
        private bool mGoDown;
        private RectTransform mBgTransform;
        private float mGoInitialY;
        private float mMouseDownY;
        private float mLastArrowBlinkTime;
        private float mGoDownStartY;
        private float mGoUpVelocity;
        /// <summary>
        /// Smooth time used by SmoothDamp for the handle's return. It is 0 until the first release,
        /// so the handle snaps to rest at once.
        /// </summary>
        private float mPartialGoUpTime;

        public GameObject CoinRoll;
        private CoinRollController[] mCoinRolls;

        private AudioEffectPlayer mPullAudio;
        private AudioEffectPlayer mAudioEffectPlayer;
        private AudioEffectPlayer mSlotLineAudio;
        private AudioEffectPlayer mGetCoins;

        public string ShareUrl = "http://game.example";

        [System.NonSerialized]
        public string SharePhotoUrl = "http://game.example/assets/images/logo.png";


        protected override void ReadyStart()
        {
            ShareToFacebookController shareToFacebookController = FindObjectOfType<ShareToFacebookController>();
            mGoBgTransform = GameObject.Find("Gobg").GetComponent<RectTransform>();
            mBgTransform = GameObject.Find("Bg").GetComponent<RectTransform>();
            mBarEndTransform = GameObject.Find("BarEnd").GetComponent<RectTransform>();
            mBgBarStartTransform = GameObject.Find("BgBarStart").GetComponent<RectTransform>();
            mBgBarEndTransform = GameObject.Find("BgBarEnd").GetComponent<RectTransform>();


            mPullAudio = QuariroUtils.FindComponent<AudioEffectPlayer>("GoBar");
            mSlotLineAudio = QuariroUtils.FindComponent<AudioEffectPlayer>("SlotLine");
            mAudioEffectPlayer = GetComponent<AudioEffectPlayer>();
            mGetCoins = QuariroUtils.FindComponent<AudioEffectPlayer>("GetCoins");

            mArrow = GameObject.Find("arrow");
            mArrowLightRenderer = GameObject.Find("arrow_light").GetComponent<CanvasRenderer>();
            // Records the rest height before any drag moves the handle; every clamp and ratio
            // below is measured from it.
            mGoInitialY = mGoBgTransform.anchoredPosition.y;
            mLastArrowBlinkTime = Time.fixedTime;
            mCoinRolls = new CoinRollController[3];
            // Reels are found by the names CoinRoll1 to CoinRoll3. CountCoins and isRolling
            // iterate over exactly this array.
            for (int i = 0; i < 3; ++i) {
                mCoinRolls[i] = GameObject.Find("CoinRoll" + (i + 1)).GetComponent<CoinRollController>();
            }
            shareToFacebookController.Url = ShareUrl;
            shareToFacebookController.Title = mMessageBundle.Get("earncoins_share_title");
            shareToFacebookController.Description = mMessageBundle.Get("earncoins_share_desc");
            shareToFacebookController.PhotoUrl = SharePhotoUrl;
            // Called only after all four share fields have been assigned.
            shareToFacebookController.CheckShareToFBState(); 

            GetComponent<Quariro.Unity.Ads.BannerViewController>().ShowADs();
        }

        public void MachineStart()
        {
            Debug.Log("MachineStart");
            mPullAudio.Play();
            mAudioEffectPlayer.Play();

			GA.report("Page_EarnCoins", "CoinMachineStart", string.Empty);

            foreach (CoinRollController coinRoll in mCoinRolls)
                coinRoll.RollStart();
        }

        /// <summary>
        /// Scans reel types in index order, and the first type shown by at least count reels wins.
        /// A positive coin value is paid once for a pair and three times for a triple; a zero value
        /// asks for a video instead. For example, scores {3,0,0,0} with count 3 pay 500*3 = 1500.
        /// It returns false, with no broadcast, when no type reaches count.
        /// </summary>
        private bool CheckCount(int[] scores, int[] coins, int count)
        {
            bool check = false;
            for (int i = 0; i < scores.Length; ++i) {
                if (scores[i] >= count) {
                    int coin = coins[i];
                    check = true;
                    if (coin > 0)
                        GameObject.Find("Panel").BroadcastMessage("AddCoins", coin * (count >= 3 ? 3 : 1));
                    else
                        GameObject.Find("Panel").BroadcastMessage("StartWatchVideo", "Bar");

                    mSlotLineAudio.Play();
                    StartCoroutine(PlayGetCoinsAudio());
                    // Only one payout per call. With three reels and count 2, no second type could
                    // reach the count anyway.
                    break;
                }
            }
            return check;
        }

        /// <summary>
        /// Delays the coin sound by one second so it follows the line sound.
        /// </summary>
        IEnumerator PlayGetCoinsAudio()
        {
            yield return new WaitForSeconds(1f);
            mGetCoins.Play();
        }

        /// <summary>
        /// coins is indexed by reel type, so each reel's type must lie in 0..3.
        /// </summary>
        IEnumerator CountCoins()
        {
            bool matched = false;
            int[] coins = new int[] { 500, 300, 100, 0 };
            yield return new WaitForSeconds(mCoinRolls[0].RollStopTime);
            int[] scores = new int[4];
            foreach (CoinRollController coinRoll in mCoinRolls) {
                scores[coinRoll.type]++;
            }

            // A single reel of type 3 triggers a video right away, even if the other two reels
            // match.
            if (scores[3] > 0) {
                GameObject.Find("Panel").BroadcastMessage("StartWatchVideo", "Bar");
                matched = true;
                mGetCoins.Play();
            } else {
                // Triples are tried before pairs, so three of a kind is never paid at the pair
                // rate.
                for (int i = 3; i >= 2; --i) {
                    if (CheckCount(scores, coins, i)) {
                        matched = true;
                        break;
                    }
                }
            }

            if (!matched) {
                // The cast matters. A bare literal 0 converts implicitly to an enum, which would
                // select the SendMessageOptions overload instead of sending 0 as the argument.
                GameObject.Find("Panel").BroadcastMessage("AddCoins", (object)0);
            }
        }

        /// <summary>
        /// Ignores a reel that has already stopped. isRolling is read after RollStop, so the call
        /// that stops the last rolling reel is the one that starts CountCoins. The machine sound
        /// stops on every call.
        /// </summary>
        public void MacheinStop(int index)
        {
            CoinRollController coinRoll = mCoinRolls[index];
            if (coinRoll.isRolling) {
                coinRoll.RollStop();

                if (!this.isRolling) {
                    StartCoroutine(CountCoins());
                }
            }
            mAudioEffectPlayer.Stop();

        }

        private bool GetLocalPosition(out Vector2 localPosition)
        {
            Vector2 mousePosition = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
            // A null camera is what this conversion expects for a screen-space overlay canvas. The
            // method returns false when the point cannot be mapped.
            if (RectTransformUtility.ScreenPointToLocalPointInRectangle(mBgTransform, mousePosition, null, out localPosition))
                return true;
            else
                return false;
        }

        public void OnGoPointerDown()
        {
            Vector2 localPosition;
            if (!isRolling && GetLocalPosition(out localPosition)) {
                mGoDown = true;
                mMouseDownY = localPosition.y;
                // Maps the press height on the background bar to a 0..1 ratio, then maps that
                // ratio onto the handle's track. With bar 0 to -200, a press at -50 gives 0.25;
                // with rest 100 and BarEnd -100, the handle starts at 100 + 0.25*(-200) = 50.
                float pullRatio = (mMouseDownY - mBgBarStartTransform.anchoredPosition.y) / (mBgBarEndTransform.anchoredPosition.y - mBgBarStartTransform.anchoredPosition.y);
                mGoDownStartY = pullRatio * (mBarEndTransform.anchoredPosition.y - mGoInitialY) + mGoInitialY;
                // Hidden while dragging; ReadyUpdate shows it again after the handle returns and
                // the reels stop.
                mArrow.SetActive(false);
            }
            Debug.Log("OnGoPointerDown()");
        }

        protected override void ReadyUpdate()
        {
            if (mGoDown) {
                if (Input.GetMouseButtonUp(0)) {
                    // Resets velocity so the return starts from a standstill.
                    mGoUpVelocity = 0;
                    mGoDown = false;

                    // Pull depth as a fraction of goUpTime. With rest 100, BarEnd -100 and the
                    // handle at 0, this gives 0.5*0.25 = 0.125, which is exactly the threshold, so
                    // the machine starts.
                    mPartialGoUpTime = (mGoBgTransform.anchoredPosition.y - mGoInitialY) / (mBarEndTransform.anchoredPosition.y - mGoInitialY) * goUpTime;
                    Debug.Log("Go up time: " + mPartialGoUpTime);
                    if (mPartialGoUpTime >= goUpTime * 0.5f) {
                        MachineStart();
                    }
                } else {
                    Vector2 localPosition;
                    if (GetLocalPosition(out localPosition)) {
                        Vector2 pos = mGoBgTransform.anchoredPosition;
                        // The handle follows the pointer's movement since the press, clamped
                        // between BarEnd (lowest) and the rest height (highest).
                        pos.y = mGoDownStartY + (localPosition.y - mMouseDownY);
                        if (pos.y > mGoInitialY)
                            pos.y = mGoInitialY;
                        else if (pos.y < mBarEndTransform.anchoredPosition.y)
                            pos.y = mBarEndTransform.anchoredPosition.y;
                        mGoBgTransform.anchoredPosition = pos;
                    }
                }
            } else {
                Vector2 pos = mGoBgTransform.anchoredPosition;
                pos.y = Mathf.SmoothDamp(pos.y, mGoInitialY, ref mGoUpVelocity, mPartialGoUpTime);
                mGoBgTransform.anchoredPosition = pos;

                if (Mathf.Abs(mGoInitialY - pos.y) <= 1 && (Time.fixedTime - mLastArrowBlinkTime) >= blikGap) {
                    mLastArrowBlinkTime = Time.fixedTime;
                    // Toggles the light's alpha between 0 and 1.
                    mArrowLightRenderer.SetAlpha(mArrowLightRenderer.GetAlpha() >= 1 ? 0 : 1);
                    if (!mArrow.activeSelf && !isRolling) {
                        mArrow.SetActive(true);
                    }
                }
            }
        }

        /// <summary>
        /// True if any reel is rolling. This blocks a new drag and keeps the arrow hidden.
        /// </summary>
        public bool isRolling
        {
            get
            {
                bool isRolling = false;
                foreach (CoinRollController c in this.mCoinRolls) {
                    if (c.isRolling) {
                        isRolling = true;
                        break;
                    }
                }
                return isRolling;
            }
        }
    }
}
