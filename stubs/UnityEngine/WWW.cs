// Stand-in for UnityEngine: WWW and WWWForm without a network (requests finish on a later frame and fail: offline).
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
	public class WWW : IDisposable
	{
		readonly int mFrame;

		public WWW(string url) : this(url, null, null)
		{
		}

		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			this.url = url;
			this.postData = postData;
			requestHeaders = headers;
			mFrame = Time.frameCount;
		}

		public string url { get; }
		public byte[] postData { get; }
		public Dictionary<string, string> requestHeaders { get; }
		/// <summary>
		/// A request finishes on the frame after it was made and then reports "offline", with empty
		/// text and bytes, unlike Unity, which actually downloads from the url.
		/// </summary>
		public bool isDone => Time.frameCount > mFrame;
		public string error => isDone ? "offline" : null;
		public string text => "";
		public byte[] bytes => new byte[0];
		public Texture2D texture => null;

		public static string EscapeURL(string s)
		{
			StringBuilder sb = new StringBuilder();
			foreach (byte b in Encoding.UTF8.GetBytes(s))
			{
				char c = (char)b;
				if (char.IsAsciiLetterOrDigit(c) || c == '-' || c == '_' || c == '.' || c == '*')
				{
					sb.Append(c);
				}
				else
				{
					sb.Append(c == ' ' ? "+" : "%" + b.ToString("X2"));
				}
			}
			return sb.ToString();
		}

		public void Dispose()
		{
		}
	}

	public class WWWForm
	{
		readonly List<KeyValuePair<string, string>> mFields = new List<KeyValuePair<string, string>>();

		public Dictionary<string, string> headers { get; } = new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } };

		public void AddField(string fieldName, string value)
		{
			mFields.Add(new KeyValuePair<string, string>(fieldName, value));
		}

		public byte[] data
		{
			get
			{
				List<string> parts = mFields.ConvertAll(f => WWW.EscapeURL(f.Key) + "=" + WWW.EscapeURL(f.Value));
				return Encoding.UTF8.GetBytes(string.Join("&", parts));
			}
		}
	}
}
