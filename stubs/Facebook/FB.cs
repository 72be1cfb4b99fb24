// Stand-in for the Facebook Unity SDK (Facebook.Unity): a local sign-in service that answers each call through its callback on a later frame.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Facebook.Unity
{
	public delegate void InitDelegate();

	public interface IResult
	{
		string Error { get; }
		bool Cancelled { get; }
		string RawResult { get; }
		IDictionary<string, object> ResultDictionary { get; }
	}

	public interface ILoginResult : IResult
	{
		AccessToken AccessToken { get; }
	}

	public interface IGraphResult : IResult
	{
	}

	public interface IShareResult : IResult
	{
		string PostId { get; }
	}

	// One result type answers every kind of call; RawResult is the JSON text of ResultDictionary.
	internal class Result : ILoginResult, IGraphResult, IShareResult, IAppRequestResult
	{
		public string Error { get; set; }
		public bool Cancelled { get; set; }
		public IDictionary<string, object> ResultDictionary { get; } = new Dictionary<string, object>();
		public AccessToken AccessToken { get; set; }
		public string PostId { get; set; }
		public string RequestID { get; set; }
		public IEnumerable<string> To { get; set; }

		public string RawResult
		{
			get
			{
				if (Error != null)
				{
					return null;
				}
				return "{" + string.Join(",", ResultDictionary.Select(e => Quote(e.Key) + ":" + Quote(Convert.ToString(e.Value)))) + "}";
			}
		}

		static string Quote(string s)
		{
			return "\"" + s.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
		}
	}

	public class AccessToken
	{
		public AccessToken(string tokenString, string userId, DateTime expirationTime, IEnumerable<string> permissions)
		{
			TokenString = tokenString;
			UserId = userId;
			ExpirationTime = expirationTime;
			Permissions = permissions;
		}

		public static AccessToken CurrentAccessToken { get; internal set; }
		public string TokenString { get; private set; }
		public string UserId { get; private set; }
		public DateTime ExpirationTime { get; private set; }
		public IEnumerable<string> Permissions { get; private set; }
	}

	public static class FB
	{
		// The signed-in user of this run: a numeric id made once per process.
		static readonly string userId = (100000000000000L + new Random().Next()).ToString();
		static int requestCount;

		// As in Unity, the SDK keeps its own object in the scene: Init and every later call answer on a later frame,
		// and a reset world (a fresh start) has no initialized SDK.
		static SdkObject sSdk;

		public static bool IsInitialized
		{
			get { return sSdk != null && sSdk.ready; }
		}

		class SdkObject : UnityEngine.MonoBehaviour
		{
			internal bool ready;
			internal InitDelegate onInitComplete;
			internal readonly Queue<Action> answers = new Queue<Action>();

			void Start()
			{
				ready = true;
				onInitComplete?.Invoke();
			}

			void Update()
			{
				for (int n = answers.Count; n > 0; n--)
				{
					answers.Dequeue()();
				}
			}
		}

		public static bool IsLoggedIn
		{
			get { return AccessToken.CurrentAccessToken != null; }
		}

		/// <summary>
		/// This stub ignores its arguments and has no app id or settings to check. Only its scene
		/// object's Start marks the SDK ready and runs onInitComplete, one frame later.
		/// </summary>
		public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
		{
			sSdk = new UnityEngine.GameObject("UnityFacebookSDKPlugin").AddComponent<SdkObject>();
			UnityEngine.Object.DontDestroyOnLoad(sSdk);
			sSdk.onInitComplete = onInitComplete;
		}

		/// <summary>
		/// The Facebook SDK reports app activation to Facebook; this stub only writes to the Unity
		/// log.
		/// </summary>
		public static void ActivateApp()
		{
			UnityEngine.Debug.Log("FB: app activated");
		}

		/// <summary>
		/// No login dialog appears, so the player can never cancel: each call succeeds with a fresh
		/// token for this run's made-up user.
		/// </summary>
		public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
		{
			AccessToken token = new AccessToken(Guid.NewGuid().ToString("N"), userId, DateTime.Now.AddDays(60), (permissions ?? new string[0]).ToList());
			AccessToken.CurrentAccessToken = token;
			Result result = new Result { AccessToken = token };
			result.ResultDictionary["user_id"] = token.UserId;
			result.ResultDictionary["access_token"] = token.TokenString;
			result.ResultDictionary["permissions"] = string.Join(",", token.Permissions);
			Answer(callback, result);
		}

		public static void LogOut()
		{
			AccessToken.CurrentAccessToken = null;
		}

		// Answers "/me?fields=..." with the requested fields of the signed-in user.
		public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
		{
			Result result = new Result();
			string[] parts = query.Split('?');
			if (AccessToken.CurrentAccessToken == null)
			{
				result.Error = "Not logged in";
			}
			else if (parts[0] != "/me" && parts[0] != "me")
			{
				result.Error = "Unsupported query: " + query;
			}
			else
			{
				string id = AccessToken.CurrentAccessToken.UserId;
				result.ResultDictionary["id"] = id;
				string fields = parts.Length > 1 ? parts[1].Split('&').Where(p => p.StartsWith("fields=")).Select(p => p.Substring(7)).FirstOrDefault() : null;
				if (fields == null || fields.Split(',').Contains("name"))
				{
					result.ResultDictionary["name"] = "User " + id.Substring(id.Length - 4);
				}
			}
			Answer(callback, result);
		}

		public static void AppRequest(string message, IEnumerable<string> to = null, IEnumerable<object> filters = null, IEnumerable<string> excludeIds = null, int? maxRecipients = null, string data = "", string title = "", FacebookDelegate<IAppRequestResult> callback = null)
		{
			Result result = new Result { RequestID = (++requestCount).ToString(), To = (to ?? new string[0]).ToList() };
			result.ResultDictionary["request"] = result.RequestID;
			result.ResultDictionary["to"] = string.Join(",", result.To);
			Answer(callback, result);
		}

		public static void ShareLink(Uri contentURL = null, string contentTitle = "", string contentDescription = "", Uri photoURL = null, FacebookDelegate<IShareResult> callback = null)
		{
			Result result = new Result { PostId = userId + "_" + (++requestCount) };
			result.ResultDictionary["postId"] = result.PostId;
			Answer(callback, result);
		}

		/// <summary>
		/// This requires Init first, since answers ride on the SDK object's Update.
		/// </summary>
		static void Answer<T>(FacebookDelegate<T> callback, T result) where T : IResult
		{
			if (callback != null)
			{
				sSdk.answers.Enqueue(() => callback(result));
			}
		}
	}

	public static class Utilities
	{
		public static long TotalSeconds(this DateTime dateTime)
		{
			return (long)(dateTime - new DateTime(1970, 1, 1)).TotalSeconds;
		}
	}
}
