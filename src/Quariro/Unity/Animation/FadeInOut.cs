using System.Collections;
using UnityEngine;

namespace Quariro.Unity.Animation
{
	/// <summary>
	/// Reads and writes the colour an animation drives.
	/// </summary>
	public interface IColorUpdater
	{
		Color color { get; set; }
	}

	public class GraphicColorUpdater : IColorUpdater
	{
		private readonly UnityEngine.UI.Graphic mGraphic;

		public GraphicColorUpdater(UnityEngine.UI.Graphic graphic)
		{
			mGraphic = graphic;
		}

		public Color color
		{
			get { return mGraphic.color; }
			set { mGraphic.color = value; }
		}
	}

	public class MaterialColorUpdater : IColorUpdater
	{
		private readonly Material mMaterial;

		public MaterialColorUpdater(Material material)
		{
			mMaterial = material;
		}

		public Color color
		{
			get { return mMaterial.color; }
			set { mMaterial.color = value; }
		}
	}

	/// <summary>
	/// A timed animation run as a coroutine on a host behaviour; Stop ends it where it is.
	/// </summary>
	public abstract class QuariroAnimation
	{
		private bool mStopped;

		public void Start(MonoBehaviour host)
		{
			mStopped = false;
			host.StartCoroutine(Run());
		}

		public void Stop()
		{
			mStopped = true;
		}

		protected bool stopped
		{
			get { return mStopped; }
		}

		protected abstract IEnumerator Run();
	}

	public static class QuariroAnimator
	{
		public static void Start(QuariroAnimation animation, MonoBehaviour host)
		{
			animation.Start(host);
		}
	}

	/// <summary>
	/// Fades the alpha to the far end (1 when it starts below one half, else 0) and back, `times` times (int.MaxValue:
	/// until stopped). The live alpha moves by elapsed/`duration` every `step` seconds of game time, so a full swing
	/// takes `duration`, and a value the caller sets meanwhile is carried on from.
	/// </summary>
	public class FadeInOut : QuariroAnimation
	{
		private readonly IColorUpdater mUpdater;
		private readonly int mTimes;
		private readonly float mDuration;
		private readonly float mStep;

		public FadeInOut(IColorUpdater updater, int times, float duration, double step)
		{
			mUpdater = updater;
			mTimes = times;
			mDuration = duration;
			mStep = (float)step;
		}

		protected override IEnumerator Run()
		{
			bool up = mUpdater.color.a < 0.5f;
			float last = Time.fixedTime;
			for (int i = 0; i < mTimes; i++)
			{
				for (int half = 0; half < 2; half++, up = !up)
				{
					float target = up ? 1f : 0f;
					while (mUpdater.color.a != target)
					{
						yield return new WaitForSeconds(mStep);
						if (stopped)
						{
							yield break;
						}
						float delta = (Time.fixedTime - last) / mDuration;
						last = Time.fixedTime;
						Color c = mUpdater.color;
						c.a = up ? Mathf.Min(1f, c.a + delta) : Mathf.Max(0f, c.a - delta);
						mUpdater.color = c;
					}
				}
			}
		}
	}
}
