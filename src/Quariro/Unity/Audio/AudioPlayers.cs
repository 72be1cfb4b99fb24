using System.Collections;
using UnityEngine;

namespace Quariro.Unity.Audio
{
	/// <summary>
	/// The player's sound and music switches (PlayerPrefs 1/0, the keys the game's settings write).
	/// </summary>
	public static class AudioSwitches
	{
		public const string EffectsKey = "isAudioEffectEnabled";
		public const string MusicKey = "isMusicEnabled";
		// Clips carry no length here; each plays for this long.
		public const float ClipSeconds = 1f;

		public static bool effectsOn
		{
			get { return PlayerPrefs.GetInt(EffectsKey) != 0; }
		}

		public static bool musicOn
		{
			get { return PlayerPrefs.GetInt(MusicKey) != 0; }
		}
	}

	/// <summary>
	/// Plays its clip once per Play, only while sound effects are switched on.
	/// </summary>
	public class AudioEffectPlayer : MonoBehaviour
	{
		private float mEndTime = -1f;

		public AudioClip clip { get; set; }
		public float pitch { get; set; } = 1f;

		public bool isPlaying
		{
			get { return Time.fixedTime < mEndTime; }
		}

		public void Play()
		{
			if (clip != null && AudioSwitches.effectsOn)
			{
				mEndTime = Time.fixedTime + AudioSwitches.ClipSeconds;
			}
		}

		public void Stop()
		{
			mEndTime = -1f;
		}
	}

	/// <summary>
	/// A throw-away object that plays one clip, outlives its caller and the scene, and removes itself when the clip ends.
	/// </summary>
	public class TemporalAudioEffectPlayer : MonoBehaviour
	{
		public AudioClip clip { get; private set; }

		public void Play(AudioClip clip)
		{
			this.clip = clip;
			DontDestroyOnLoad(gameObject);
			StartCoroutine(DestroyWhenDone(AudioSwitches.effectsOn ? AudioSwitches.ClipSeconds : 0f));
		}

		private IEnumerator DestroyWhenDone(float seconds)
		{
			yield return new WaitForSeconds(seconds);
			Destroy(gameObject);
		}
	}

	/// <summary>
	/// Background music: plays its clip in a loop at `volume` while music is switched on.
	/// </summary>
	public class MusicPlayer : MonoBehaviour
	{
		public float FadeOutTime = 1f;

		public AudioClip clip { get; private set; }
		public float volume { get; private set; } = 1f;
		public bool isPlaying { get; private set; }

		public void Play(AudioClip music)
		{
			clip = music;
			volume = 1f;
			ApplySwitch();
		}

		public void ApplySwitch()
		{
			isPlaying = clip != null && AudioSwitches.musicOn;
		}

		public void FadeOut(bool destroyWhenDone)
		{
			StartCoroutine(Fade(destroyWhenDone));
		}

		private IEnumerator Fade(bool destroyWhenDone)
		{
			float start = Time.fixedTime;
			while (volume > 0f)
			{
				yield return 0;
				volume = Mathf.Clamp01(1f - (Time.fixedTime - start) / FadeOutTime);
			}
			isPlaying = false;
			if (destroyWhenDone)
			{
				Destroy(gameObject);
			}
		}
	}

	/// <summary>
	/// Dropped into a scene to start its music: this object becomes the BackgroundMusic-tagged player.
	/// </summary>
	public class BackgroundMusicDeployer : MonoBehaviour
	{
		public AudioClip Music;

		void Start()
		{
			MusicPlayer player = GetComponent<MusicPlayer>();
			if (player == null)
			{
				player = gameObject.AddComponent<MusicPlayer>();
			}
			gameObject.tag = "BackgroundMusic";
			player.Play(Music);
		}
	}
}
