/*
 * Keeps the game's shared settings: key and value constants, fixed tuning numbers, and static
 * properties. Player choices such as gender, name, sound, vibration and the friend-promotion flags
 * are read from and written to PlayerPrefs under the key constants. The booleans are stored as 1
 * or 0 ints. The local-game, offline-battle and gift flags live only in static fields, so they
 * hold for the running process and are not saved. Clearing isOfflineBattle also drops
 * offlineMatchInfo, so match info must be set after offline battle is turned on. Gender promotion
 * is read from the current remote ParseConfig.
 */
using System.Text;
using UnityEngine;
using PowerUI;
using Parse;

namespace Quariro.BambooBattle
{
    public class Config
    {
        /// <summary>
        /// These are PlayerPrefs keys for the properties below. A renamed key finds no saved value,
        /// and PlayerPrefs then returns 0 or an empty string.
        /// </summary>
        public const string KEY_PLAYER_DISPLAY_NAME = "username";
        public const string KEY_IS_AUDIO_EFFECT_ENABLED = "isAudioEffectEnabled";
        public const string KEY_IS_MUSIC_ENABLED = "isMusicEnabled";
        public const string Key_IS_VIBRATE_ENABLED = "isVibrateEnabled";
        public const string KEY_PLAYER_GENDER = "gender";
        //是否允许推广好友
        public const string KEY_PROMOTE_FRIEND_IGNORE = "promote_friend_ignore";
        public const string KEY_PROMOTE_FRIEND_SKIPPED = "promote_friend_skipped";
        //推广好友是否首次弹出
        public const string KEY_PROMOTE_FRIEND_NOT_FIRST = "promote_friend_not_first";
        ///last show stars
        public const string KEY_LAST_SHOW_STARS = "last_show_stars";
        //网络协议号
        private const string NETWORK_PROTOCOL_VERSION = "1.13";
        //性别枚举
        public const int GENDER_MALE = 1;
		public const int GENDER_FEMALE = 2;

        /// <summary>
        /// These are four distinct state codes and are compared by value, so each must stay unique.
        /// </summary>
        public const int OFFLINE_MATCH_STATE_WAIT = 0;
        public const int OFFLINE_MATCH_STATE_COMPLETE = 1;
        public const int OFFLINE_MATCH_STATE_REJECT = 2;
        public const int OFFLINE_MATCH_STATE_BREAK = 3;

        public const bool FACEBOOK_ENABLED = true;

        // Parse _User field names as GameUser writes them (read by RobotPlayer); the robot keeps one score per turn.
        public const string PLAYER_STATE = "state", COIN = "coin", SCORE = "score", NUM_BATTLES = "numBattles", WIN_BATTLES = "winBattles", WINING_STREAK = "winingStreak";
        public const string LAST_SCORE_CHANGED = "lastScoreChanged", RANK = "rank", ICON = "icon", DISPLAY_NAME = "displayName", GENDER = "gender";
        /// <summary>
        /// maxTurns below also returns 3, but as its own literal, so changing one does not change
        /// the other.
        /// </summary>
        public const int NUM_BIGGAME_TURNS = 3, NUM_SMALLGAME_TURN = 0;

        // Begin LocalGame Constants
        public static float MatchDoneWaitTime
        {
            get
            {
                return 1.5f;
            }
        }

        public static int DefaultCoin
        {
           get
           {
               return 1000;
           }
        }

        public static float REAL_TIME_EVENT_INTERVAL
        {
            get
            {
                return 0.2f;
            }
        }

        /// <summary>
        /// An unset key reads as 0, which matches neither GENDER_MALE nor GENDER_FEMALE.
        /// </summary>
        public static int gender
        {
            get
            {
                return PlayerPrefs.GetInt(KEY_PLAYER_GENDER);
            }
            set
            {
                PlayerPrefs.SetInt(KEY_PLAYER_GENDER, value);
            }
        }

        public static int promoteFriendSkipped
        {
            get
            {
                return PlayerPrefs.GetInt(KEY_PROMOTE_FRIEND_SKIPPED);
            }
            set
            {
                PlayerPrefs.SetInt(KEY_PROMOTE_FRIEND_SKIPPED, value);
            }
        }

        public static int lastShowStars
        {
            get
            {
                return PlayerPrefs.GetInt(KEY_LAST_SHOW_STARS);
            }
            set
            {
                PlayerPrefs.SetInt(KEY_LAST_SHOW_STARS, value);
            }
        }
        public static string playerDisplayName
        {
            get
            {
                return PlayerPrefs.GetString(KEY_PLAYER_DISPLAY_NAME);
            }
            set
            {
                PlayerPrefs.SetString(KEY_PLAYER_DISPLAY_NAME, value);
            }
        }

        /// <summary>
        /// Any nonzero stored value reads as true. An unset key reads 0, so the flag stays off
        /// until Reset or an explicit set writes 1.
        /// </summary>
        public static bool isAudioEffectEnabled
        {
            get
            {
                return PlayerPrefs.GetInt(KEY_IS_AUDIO_EFFECT_ENABLED) != 0;
            }
            set
            {
                PlayerPrefs.SetInt(KEY_IS_AUDIO_EFFECT_ENABLED, value ? 1 : 0);
            }
        }

        public static bool isMusicEnabled
        {
            get
            {
                return PlayerPrefs.GetInt(KEY_IS_MUSIC_ENABLED) != 0;
            }
            set
            {
                PlayerPrefs.SetInt(KEY_IS_MUSIC_ENABLED, value ? 1 : 0);
            }
        }

        public static bool isVibrateEnabled
        {
            get
            {
                return PlayerPrefs.GetInt(Key_IS_VIBRATE_ENABLED) != 0;
            }
            set
            {
                PlayerPrefs.SetInt(Key_IS_VIBRATE_ENABLED, value ? 1 : 0);
            }
        }

        public static bool isPromoteFriendIgnored
        {
            get
            {
                return PlayerPrefs.GetInt(KEY_PROMOTE_FRIEND_IGNORE) != 0;
            }
            set
            {
                PlayerPrefs.SetInt(KEY_PROMOTE_FRIEND_IGNORE, value ? 1 : 0);
            }
        }

        /// <summary>
        /// The stored key means "not first", so the value is inverted. An unset key (0) reads as
        /// true, and setting false writes 1.
        /// </summary>
        public static bool isPromoteFriendFirst
        {
            get
            {
                return PlayerPrefs.GetInt(KEY_PROMOTE_FRIEND_NOT_FIRST) == 0;
            }
            set
            {
                PlayerPrefs.SetInt(KEY_PROMOTE_FRIEND_NOT_FIRST, value ? 0 : 1);
            }
        }

        public static float audioEffect2DVolume
        {
            get
            {
                return 0.15f;
            }
        }

        public static string networkProtocolVersion
        {
            get
            {
                return NETWORK_PROTOCOL_VERSION;
            }
        }

        /// <summary>
        /// Only the audio effect, music and vibrate flags are turned back on. Name, gender and the
        /// promotion flags keep their stored values.
        /// </summary>
        public static void Reset()
        {
            isAudioEffectEnabled = true;
            isMusicEnabled = true;
            isVibrateEnabled = true;
        }

        public static int maxTurns
        {
            get
            {
                return 3;
            }
        }

        public static DesignSize defaultResolution
        {
            get
            {
                // A new DesignSize is built on each read.
                return new DesignSize(1080, 1920);
            }
        }

        /// <summary>
        /// 是否允许性别选择
        /// </summary>
        public static bool isGenderPromotionEnabled
        {
            // Returns false when no remote config is current. Otherwise the result is whatever
            // TryGetValue leaves in enabled.
            get 
            {
              bool enabled = false;
              ParseConfig config = ParseConfig.CurrentConfig;
              if (config != null)
              {
                // The key must match the remote config entry exactly. A missing or wrongly typed
                // entry leaves enabled as TryGetValue sets it.
                config.TryGetValue<bool>("Gender_Promotion_Enabled", out enabled);
              }
              else {
                enabled = false;
              }
              return enabled; 
            }
        }

        /// <summary>
        /// 是否允许登录Facebook
        /// </summary>
        public static bool isFacebookEnabled
        {
            get 
            {
                // Returns true without looking at FACEBOOK_ENABLED.
                return true;
            }
        }

        /// <summary>
        /// These defaults hold until a setter changes them. They are never written to PlayerPrefs.
        /// </summary>
        private static bool mIsLocalGameMode = false;
        private static string mLocalGameName = "Tower";
        public static bool isLocalGameMode
        {
            get
            {
                return mIsLocalGameMode;
            }
            set
            {
                mIsLocalGameMode = value;
            }
        }

        public static string localGameName
        {
            get
            {
                return mLocalGameName;
            }

            set
            {
                mLocalGameName = value;
            }
        }

        private static bool mIsPromotedFriendShowed = false;
        public static bool isPromotedFriendShowed
        {
            get 
            {
                return mIsPromotedFriendShowed;
            }

            set 
            {
                mIsPromotedFriendShowed = value;
            }
        }

        private static bool mIsOfflineBattle = false;
        public static bool isOfflineBattle
        {
            get
            {
                return mIsOfflineBattle;
            }

            set 
            {
                mIsOfflineBattle = value;
                // Only turning the flag off clears the match info. Turning it on keeps whatever
                // offlineMatchInfo already holds.
                if (!mIsOfflineBattle)
                {
                    offlineMatchInfo = null;
                }
            }
        }

        private static ParseObject mOfflienMatchInfo;
        public static ParseObject offlineMatchInfo
        {
            get
            {
                return mOfflienMatchInfo;
            }

            set
            {
                mOfflienMatchInfo = value;
            }
        }


        private static bool mIsSendItemGift = false;
        public static bool isSendItemGift
        {
            get
            {
                return mIsSendItemGift;
            }

            set
            {
                mIsSendItemGift = value;
            }
        }
    }
}
