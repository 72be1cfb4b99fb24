using System;
using Facebook.Unity;
using Quariro.Unity.Audio;
using Quariro.Unity.Localization;
using Quariro.Unity.UI;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Quariro.Unity
{
	/// <summary>
	/// Shared helpers of every game; a game derives its own Utils from it, so it is an open class of statics.
	/// </summary>
	public class QuariroUtils
	{
		public const string FacebookPrefix = "facebook-";
		private const string ForceFBLogOutKey = "isForceFBLogOut";
		// Screen.dpi is unknown on some devices (and here); 160 is the baseline density.
		private const float DefaultDpi = 160f;

		private static MessageBundle sMessageBundle;

		public static string activeSceneName
		{
			get { return SceneManager.GetActiveScene().name; }
		}

		/// <summary>
		/// The account name used in the cloud: the Facebook id with its prefix while logged in to Facebook, else the device id.
		/// </summary>
		public static string userId
		{
			get { return IsFBLoggedIn ? FacebookPrefix + AccessToken.CurrentAccessToken.UserId : SystemInfo.deviceUniqueIdentifier; }
		}

		public static bool IsFBLoggedIn
		{
			get { return FB.IsInitialized && FB.IsLoggedIn && !IsForceFBLogOut; }
		}

		/// <summary>
		/// Kept in PlayerPrefs so a log-out chosen by the player survives a restart while the SDK still holds a token.
		/// </summary>
		public static bool IsForceFBLogOut
		{
			get { return PlayerPrefs.GetInt(ForceFBLogOutKey) != 0; }
			set { PlayerPrefs.SetInt(ForceFBLogOutKey, value ? 1 : 0); }
		}

		public static MessageBundle GetMessageBundle()
		{
			if (sMessageBundle == null)
			{
				sMessageBundle = UnityEngine.Object.FindObjectOfType<MessageBundle>();
			}
			return sMessageBundle;
		}

		/// <summary>
		/// Instantiates a dialog prefab in front of the scene's UI (the object named "Canvas" when there is one).
		/// </summary>
		public static GameObject ShowDialog(GameObject prefab)
		{
			GameObject dialog = UnityEngine.Object.Instantiate(prefab);
			GameObject canvas = GameObject.Find("Canvas");
			if (canvas != null)
			{
				dialog.transform.SetParent(canvas.transform, false);
				dialog.transform.SetAsLastSibling();
			}
			return dialog;
		}

		public static void ShowToast(string text)
		{
			ShowDialog(Resources.Load<GameObject>("UI/Toast")).GetComponent<ToastController>().text = text;
		}

		/// <summary>
		/// Depth-first search below root for an object of that name; null when there is none.
		/// </summary>
		public static GameObject FindDescendant(GameObject root, string name)
		{
			foreach (Transform child in root.transform)
			{
				if (child.name == name)
				{
					return child.gameObject;
				}
				GameObject found = FindDescendant(child.gameObject, name);
				if (found != null)
				{
					return found;
				}
			}
			return null;
		}

		public static T FindComponent<T>(string gameObjectName)
		{
			GameObject go = GameObject.Find(gameObjectName);
			return go == null ? default(T) : go.GetComponent<T>();
		}

		protected static T FindComponentWithTag<T>(string tag)
		{
			GameObject go = GameObject.FindGameObjectWithTag(tag);
			return go == null ? default(T) : go.GetComponent<T>();
		}

		public static int RandomIndex(int length)
		{
			return UnityEngine.Random.Range(0, length);
		}

		public static long ToMilliSeconds(float seconds)
		{
			return (long)(seconds * 1000);
		}

		public static float PixelToCenterMeter(float pixels)
		{
			return pixels / DefaultDpi * 2.54f;
		}

		public static void SetAlpha(UnityEngine.UI.Graphic graphic, float alpha)
		{
			Color c = graphic.color;
			c.a = alpha;
			graphic.color = c;
		}

		/// <summary>
		/// Points the helper at one of the atlases that may hold the texture (its current one when listed, there being
		/// no atlas contents to search here; else the first) and switches to the texture.
		/// </summary>
		public static void SetTexture(TPHelper helper, string textureName, params string[] atlasPaths)
		{
			if (Array.IndexOf(atlasPaths, helper.atlasPath) < 0)
			{
				helper.atlasPath = atlasPaths[0];
			}
			helper.SwitchTexture(textureName);
		}

		/// <summary>
		/// Atlases named prefix0 … prefix(count-1).
		/// </summary>
		public static void SetTexture(TPHelper helper, string textureName, string atlasPathPrefix, int atlasCount)
		{
			string[] paths = new string[atlasCount];
			for (int i = 0; i < atlasCount; i++)
			{
				paths[i] = atlasPathPrefix + i;
			}
			SetTexture(helper, textureName, paths);
		}

		/// <summary>
		/// Applies the stored sound and music switches to the players that are running.
		/// </summary>
		public static void CheckAudioOnOff()
		{
			foreach (MusicPlayer player in UnityEngine.Object.FindObjectsOfType<MusicPlayer>())
			{
				player.ApplySwitch();
			}
			if (!AudioSwitches.effectsOn)
			{
				foreach (AudioEffectPlayer player in UnityEngine.Object.FindObjectsOfType<AudioEffectPlayer>())
				{
					player.Stop();
				}
			}
		}
	}

	public static class QuariroExtensions
	{
		public static GameObject FindDescendant(this GameObject root, string name)
		{
			return QuariroUtils.FindDescendant(root, name);
		}

		public static GameObject ShowDialog(this GameObject prefab)
		{
			return QuariroUtils.ShowDialog(prefab);
		}

		public static T FindComponent<T>(this string gameObjectName)
		{
			return QuariroUtils.FindComponent<T>(gameObjectName);
		}

		public static void SetAlpha(this UnityEngine.UI.Graphic graphic, float alpha)
		{
			QuariroUtils.SetAlpha(graphic, alpha);
		}
	}
}
