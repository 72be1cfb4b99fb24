/*
 * Shows the opponent's score as a growing column of frog icons. Each point adds an icon below the
 * last one, and Update eases the panel upward one icon step per point while fading in the newest
 * icon. Outside online or offline non-host battles, Start disables the panel, so Update never runs
 * there.
 */
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;
using Quariro.Unity;
using Quariro.BambooBattle.Network;

namespace Quariro.BambooBattle.Tower {
	public class RemotePlayerScoreController : MonoBehaviour {	
		public GameObject RemoteFrog;
		public float MoveTime = 0.25f;
		public float SizeOffset = 20;
		private RectTransform mTransform;
		private RectTransform mFrogTransform;
		private float mInitalY;
		private float mAcce;
		private int mScore;
		private int numFrogs;
		private RectTransform mLastFrogTransform;
		private Image mLastFrogImage;
		
		// Use this for initialization
		void Start () {
			if (! Config.isLocalGameMode && !Utils.isOfflineHostBattle) {
				mTransform = GetComponent<RectTransform>();
				mLastFrogTransform = mFrogTransform = QuariroUtils.FindDescendant(gameObject, "RemoteFrog").GetComponent<RectTransform>();
				mInitalY = mTransform.anchoredPosition.y;
			} else {
				gameObject.SetActive(false);
			}
		}
		
		// Update is called once per frame
		void Update () {
			Vector2 position = mTransform.anchoredPosition;
			// With an initial y of 100, icon height 80, SizeOffset 20 and score 3, the target is
			// 100 + 3 × 60 = 280.
			float aimY = mInitalY + mScore * (mFrogTransform.sizeDelta.y - SizeOffset);

			position.y = Mathf.SmoothDamp(position.y, aimY, ref mAcce, MoveTime);
			mTransform.anchoredPosition = position;
			if (mLastFrogImage != null) {
				Color color = mLastFrogImage.color;

				// The newest icon's alpha follows how close the panel is to its target, reaching 1
				// on arrival.
				color.a = position.y / aimY;
				mLastFrogImage.color = color;
			}
		}

		void CreateFrog() {
			GameObject frog = Instantiate(RemoteFrog);
			RectTransform frogRectTransform = frog.GetComponent<RectTransform>();
			Vector2 position = mFrogTransform.anchoredPosition;

			frog.transform.SetParent(gameObject.transform);
			// Each icon overlaps the one above it by SizeOffset.
			position.y = mLastFrogTransform.anchoredPosition.y - (frogRectTransform.sizeDelta.y - SizeOffset);
			frogRectTransform.anchoredPosition = position;
			frogRectTransform.localScale = new Vector3(1, 1, 1);
			mLastFrogTransform = frogRectTransform;
			
			// The previous newest icon is forced fully opaque before the new one starts at alpha
			// 0.
			if (mLastFrogImage != null) {
				Color color = mLastFrogImage.color;

				color.a = 1f;
				mLastFrogImage.color = color;
			}
			mLastFrogImage = frog.GetComponent<Image>();
			QuariroUtils.SetAlpha(mLastFrogImage, 0);
		}

		public void OnRemotePlayerEvent(JSONClass node) {
			int eventId;

			eventId = node["."].AsInt;
			switch (eventId) {
			case UserPlayerEvent.EVENT_UPDATE_SCORE:
				mScore = node["score"].AsInt;
				// Icons are only ever added, never removed, so a lower score leaves the column as
				// it is.
				if (mScore > 0) {
					while (numFrogs < mScore) {
						numFrogs++;
						CreateFrog();
					}
				}
				break;
			}
		}
	}
}
