/*
 * Maps message fields to one-character JSON keys and provides typed get and set helpers over a
 * SimpleJSON JSONClass. The event id, id and both scores are read and written as integers, and the
 * scene as a string. The other constants name keys that callers index with directly. Senders and
 * receivers must agree on each key, so changing a constant breaks exchange with any peer still
 * using the old one.
 */
using SimpleJSON;

namespace Quariro.BambooBattle
{
    public class JSONShortKeys
    {
        public const string NAME_EVENT_ID = ".";
        public const string NAME_ID = "#";
        /// <summary>
        /// The server and client scores sit under separate keys, so one message can carry both.
        /// </summary>
        public const string NAME_SERVER_SCORE = "(";
        public const string NAME_CLIENT_SCORE = ")";
        public const string NAME_SCENE = "@";
        /// <summary>
        /// These two keys are whole words, unlike the one-character keys around them.
        /// </summary>
        public const string TimeKey = "time", SceneData = "data";

        /// <summary>
        /// Seven spare keys with no fixed meaning in these helpers.
        /// </summary>
        public const string NAME_CUSTOM_KEY1 = "+";
        public const string NAME_CUSTOM_KEY2 = "-";
        public const string NAME_CUSTOM_KEY3 = "*";
        public const string NAME_CUSTOM_KEY4 = "/";
        public const string NAME_CUSTOM_KEY5 = "<";
        public const string NAME_CUSTOM_KEY6 = ">";
        public const string NAME_CUSTOM_KEY7 = "~";

        public static int GetEventId(JSONClass node)
        {
            // AsInt parses the stored value, so the event id comes back as an int whether it was
            // written as a number or as text.
            return node[NAME_EVENT_ID].AsInt;
        }

        public static void SetEventId(JSONClass node, int id)
        {
            node[NAME_EVENT_ID].AsInt = id;
        }

        public static int GetId(JSONClass node)
        {
            return node[NAME_ID].AsInt;
        }

        public static void SetId(JSONClass node, int id)
        {
            node[NAME_ID].AsInt = id;
        }

        public static int GetServerScore(JSONClass node)
        {
            return node[NAME_SERVER_SCORE].AsInt;
        }

        public static void SetServerScore(JSONClass node, int id)
        {
            node[NAME_SERVER_SCORE].AsInt = id;
        }

        public static int GetClientScore(JSONClass node)
        {
            return node[NAME_CLIENT_SCORE].AsInt;
        }

        public static void SetClientScore(JSONClass node, int id)
        {
            node[NAME_CLIENT_SCORE].AsInt = id;
        }

        public static string GetScene(JSONClass node)
        {
            return node[NAME_SCENE].Value;
        }

        public static void SetScene(JSONClass node, string id)
        {
            // Assigns the string through SimpleJSON's implicit conversion, replacing any earlier
            // scene value.
            node[NAME_SCENE] = id;
        }
    }

}
