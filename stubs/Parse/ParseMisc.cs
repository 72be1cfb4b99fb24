// Stand-in for the Parse SDK: client set-up, config, installation, push (delivered in process) and exceptions.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;

namespace Parse
{
	public class ParseException : Exception
	{
		public enum ErrorCode
		{
			OtherCause = -1,
			InternalServerError = 1,
			ConnectionFailed = 100,
			ObjectNotFound = 101,
			InvalidQuery = 102,
			MissingObjectId = 104,
			ScriptFailed = 141,
			UsernameMissing = 200,
			PasswordMissing = 201,
			UsernameTaken = 202,
			SessionMissing = 206
		}

		public ParseException(ErrorCode code, string message, Exception cause = null) : base(message, cause)
		{
			Code = code;
		}

		public ErrorCode Code { get; private set; }
	}

	public static class ParseClient
	{
		// Set by src/ParseInitializer.cs through reflection (non-public static); nothing connects to it.
		static Uri HostName { get; set; }

		// Forgets every stored row, password, the current user, config values, the installation and recorded pushes.
		public static void Reset()
		{
			ParseStore.Clear();
			ParseUser.CurrentUser = null;
			ParseConfig.Clear();
			ParseInstallation.current = null;
			ParsePush.Sent.Clear();
			ParsePush.ClearReceivers();
			HostName = null;
		}
	}

	public class ParseInitializeBehaviour : UnityEngine.MonoBehaviour
	{
		// The data service is in process; there is no connection to open.
		public virtual void Awake()
		{
		}
	}

	public class ParseConfig
	{
		static readonly Dictionary<string, object> server = new Dictionary<string, object>();
		static ParseConfig current = new ParseConfig();
		readonly Dictionary<string, object> values = new Dictionary<string, object>();

		public static ParseConfig CurrentConfig
		{
			get { return current; }
		}

		// Sets a value on the server side and in the current config (what a run or test configures).
		public static void Set(string key, object value)
		{
			server[key] = value;
			current.values[key] = value;
		}

		internal static void Clear()
		{
			server.Clear();
			current = new ParseConfig();
		}

		public static Task<ParseConfig> GetAsync()
		{
			current = new ParseConfig();
			foreach (var e in server)
			{
				current.values[e.Key] = e.Value;
			}
			return Task.FromResult(current);
		}

		public bool TryGetValue<T>(string key, out T result)
		{
			return Conv.TryGet(values, key, out result);
		}
	}

	public class ParseInstallation : ParseObject
	{
		internal static ParseInstallation current;

		internal ParseInstallation() : base("_Installation")
		{
		}

		// Never null; a fresh installation already has a device token, as on a device that registered for push.
		public static ParseInstallation CurrentInstallation
		{
			get
			{
				if (current == null)
				{
					current = new ParseInstallation();
					current.DeviceToken = "device-token-" + Guid.NewGuid().ToString("N");
				}
				return current;
			}
		}

		public string DeviceToken
		{
			get
			{
				string token;
				return TryGetValue("deviceToken", out token) ? token : null;
			}
			set { this["deviceToken"] = value; }
		}

		public IList<string> Channels
		{
			get
			{
				IList<string> channels;
				return TryGetValue("channels", out channels) ? channels : new List<string>();
			}
			set { this["channels"] = value == null ? null : new List<object>(value); }
		}

		public void SetDeviceTokenFromData(byte[] data)
		{
			DeviceToken = BitConverter.ToString(data).Replace("-", "").ToLowerInvariant();
		}
	}

	public class ParsePushNotificationEventArgs : EventArgs
	{
		internal ParsePushNotificationEventArgs(IDictionary<string, object> payload)
		{
			Payload = payload;
			StringPayload = JsonSerializer.Serialize(payload);
		}

		public IDictionary<string, object> Payload { get; private set; }

		public string StringPayload { get; private set; }
	}

	public class ParsePush
	{
		// Every push sent, in order.
		public static readonly List<ParsePush> Sent = new List<ParsePush>();

		public static event EventHandler<ParsePushNotificationEventArgs> ParsePushNotificationReceived;

		public IEnumerable<string> Channels { get; set; }

		public IDictionary<string, object> Data { get; set; }

		internal static void ClearReceivers()
		{
			ParsePushNotificationReceived = null;
		}

		// Records the push and delivers its data here when this installation is subscribed to one of its channels.
		public Task SendAsync()
		{
			Sent.Add(this);
			var subscribed = ParseInstallation.CurrentInstallation.Channels;
			var handler = ParsePushNotificationReceived;
			if (handler != null && Channels != null && Channels.Any(subscribed.Contains))
			{
				handler(this, new ParsePushNotificationEventArgs(new Dictionary<string, object>(Data ?? new Dictionary<string, object>())));
			}
			return Task.CompletedTask;
		}

		public static Task SubscribeAsync(string channel)
		{
			var installation = ParseInstallation.CurrentInstallation;
			installation.Channels = installation.Channels.Where(c => c != channel).Concat(new[] { channel }).ToList();
			return installation.SaveAsync();
		}
	}
}
