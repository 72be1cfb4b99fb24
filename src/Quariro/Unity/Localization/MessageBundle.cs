using System;
using System.Collections.Generic;
using UnityEngine;

namespace Quariro.Unity.Localization
{
	/// <summary>
	/// One localized row: message key and text.
	/// </summary>
	public interface Entry
	{
		string Key { get; }
		string Data { get; }
	}

	/// <summary>
	/// Marks a property to show in the inspector; no run-time effect.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property)]
	public class ExposePropertyAttribute : Attribute
	{
	}

	/// <summary>
	/// One language sheet, loaded from Resources/Localization/&lt;language&gt;.
	/// </summary>
	public class MessageMap : ScriptableObject
	{
		public List<DefaultData> dataList = new List<DefaultData>();
	}

	/// <summary>
	/// Localized texts: a default sheet plus per-language sheets. A subclass fills it in Awake.
	/// </summary>
	public class MessageBundle : MonoBehaviour
	{
		private readonly Dictionary<string, string> mDefault = new Dictionary<string, string>();
		private readonly Dictionary<SystemLanguage, Dictionary<string, string>> mLanguages = new Dictionary<SystemLanguage, Dictionary<string, string>>();
		private Dictionary<string, string> mCurrent;
		private SystemLanguage mCurrentLanguage = SystemLanguage.English;

		public SystemLanguage currentLanguage
		{
			get { return mCurrentLanguage; }
		}

		/// <summary>
		/// The text of key in the current language, else the default one, else the key itself; {0}, {1}… are
		/// replaced by args (no args: the text as it is).
		/// </summary>
		public string Get(string key, params string[] args)
		{
			string text;
			if ((mCurrent == null || !mCurrent.TryGetValue(key, out text)) && !mDefault.TryGetValue(key, out text))
			{
				text = key;
			}
			return args == null || args.Length == 0 ? text : string.Format(text, args);
		}

		protected void SetDefaultLanguage(IEnumerable<Entry> entries)
		{
			Fill(mDefault, entries);
		}

		protected void AddLanguage(SystemLanguage language, IEnumerable<Entry> entries)
		{
			Dictionary<string, string> map = new Dictionary<string, string>();
			Fill(map, entries);
			mLanguages[language] = map;
		}

		/// <summary>
		/// Called once every sheet is in: the system language is used when its sheet was added (a plain Chinese
		/// system reads the Traditional sheet), otherwise the first added one, otherwise only the default (English).
		/// </summary>
		protected void AllLanguagesReady()
		{
			SystemLanguage wanted = Application.systemLanguage == SystemLanguage.Chinese ? SystemLanguage.ChineseTraditional : Application.systemLanguage;
			foreach (SystemLanguage language in mLanguages.Keys)
			{
				if (mCurrent == null || language == wanted)
				{
					mCurrentLanguage = language;
					mCurrent = mLanguages[language];
				}
			}
		}

		private static void Fill(Dictionary<string, string> map, IEnumerable<Entry> entries)
		{
			foreach (Entry entry in entries)
			{
				map[entry.Key] = entry.Data;
			}
		}
	}
}
