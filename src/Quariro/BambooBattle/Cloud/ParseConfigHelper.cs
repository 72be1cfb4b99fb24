/*
 * Fetches the remote Parse config on Start and later through FetchConfigIfNeeded at most once per
 * six hours. It reads typed values from the current config under keys built as target__key, such
 * as Unity_Video__Weight.
 */
using UnityEngine;
using Parse;
using System;

namespace Quariro.BambooBattle.Cloud
{
    public class ParseConfigHelper : MonoBehaviour
    {
        public const string TARGET_UNITY = "Unity_Video";
        public const string TARGET_FB = "FB_InterstitialAd";
        public const string TARGET_ADMOB = "Admob_Interstitial";

        public const string KEY_ENABLE = "IsEnable";
        public const string KEY_WEIGHT = "Weight";

        //ParseConfig
        static DateTime? lastFetchedDate = null;
        static TimeSpan configRefreshInterval = TimeSpan.FromHours(6);
        public static void FetchConfigIfNeeded()
        {
            // Returns early when a fetch was stamped six hours ago or less. A null date always
            // goes on to fetch.
            if (lastFetchedDate.HasValue && !(lastFetchedDate != null && DateTime.Now - lastFetchedDate > configRefreshInterval))
            {
                return;
            }
            // The stamp is set before the fetch, so a failed fetch still waits six hours.
            lastFetchedDate = DateTime.Now;
            ParseConfig.GetAsync();
            
        }

        public static bool getBool(string target, string key)
        {
            bool value = false;
            string name = target + "__" + key;
            // The success flag is not checked, so a missing entry cannot be told from a stored
            // false.
            ParseConfig.CurrentConfig.TryGetValue<bool>(name, out value);
            return value;
        }

        public static int getInt(string target, string key)
        {
            int value = 0;
            string name = target + "__" + key;
            ParseConfig.CurrentConfig.TryGetValue<int>(name, out value);
            return value;
        }

        void Start()
        {
            Debug.Log("Fetch ParseConfig");
            // This fetch leaves lastFetchedDate null, so the first FetchConfigIfNeeded call still
            // fetches.
            ParseConfig.GetAsync().ContinueWith(t =>
            {
                if (t.IsFaulted)
                    Debug.LogWarning("ParseConfig Fetch Failed");
                else
                    Debug.Log("ParseConfig Fetch Successfully");
            });

        }
    }
}
