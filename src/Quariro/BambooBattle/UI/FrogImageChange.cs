/*
 * Shows a fast random slideshow of frog images on this Image, slowing it down over time, until
 * MatchDone fixes one image and fades it. The delay starts at ChangeImageTime and grows by the
 * same amount after each SlowChangeTime seconds; with the defaults it is 0.125 s, then 0.25 s
 * after 3 s, then 0.375 s.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

using Quariro.Unity;
using Quariro.Unity.Animation;

namespace Quariro.BambooBattle.UI
{
	public class FrogImageChange : MonoBehaviour
	{
		public float ChangeImageTime = 0.125f;
		public float SlowChangeTime = 3;

		private Image mImage;
		private float mChangeSpeedTime;
		private float mChangeImageTime;
		/// <summary>
		/// The coroutine reads this flag after its current wait, so it sets no random image over
		/// the one chosen by MatchDone.
		/// </summary>
		private bool mMatcheDone;

		private void Start() {
			mImage = GetComponent<Image>();
			foreach (var desc in Utils.frogImageDescs) {
				desc.PreLoad();
			}
			mChangeImageTime = ChangeImageTime;
			mChangeSpeedTime = Time.fixedTime;
			StartCoroutine(ChangeImage());
		}

		private IEnumerator ChangeImage() {
			while (!mMatcheDone) {
				Utils.SetImage(gameObject, Utils.frogImageDescs[QuariroUtils.RandomIndex(Utils.frogImageDescs.Length)]);
				yield return new WaitForSeconds(mChangeImageTime);
				// The elapsed time is checked only after each wait, so a step can come a little
				// later than SlowChangeTime.
				if (Time.fixedTime - mChangeSpeedTime >= SlowChangeTime) {
					mChangeSpeedTime = Time.fixedTime;
					mChangeImageTime += ChangeImageTime;
				}
			}
		}

		public void MatchDone(int imageIndex) {
			FadeInOut fadeInOut = new FadeInOut(new GraphicColorUpdater(mImage), 2, 1, 0.05);
			Utils.SetImage(gameObject, Utils.frogImageDescs[imageIndex]);
			fadeInOut.Start(this);
			mMatcheDone = true;
		}
	}
}
