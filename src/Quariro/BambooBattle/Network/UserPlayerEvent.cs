/*
 * Holds the integer ids that tag player events, plus a thin NetworkEvent subclass built from one
 * id. UserPlayer reads an event's id from its "." key to route it; for example, it skips logging
 * EVENT_UPDATE_POSITION and answers EVENT_LOCAL_USER_PLAYER_READY with EVENT_PONG.
 */
using UnityEngine;
using Quariro.Unity;
using SimpleJSON;

namespace Quariro.BambooBattle.Network
{
    public class UserPlayerEvent : NetworkEvent
    {

        public const int EVENT_RESERVED = 0;
        public const int EVENT_USER_READY = 1;
        public const int EVENT_UPDATE_USER_PROPERTY = 2;
        public const int EVENT_UPDATE_SCORE = 3;
        public const int EVENT_UPDATE_POSITION = 4;
        public const int EVENT_LOCAL_USER_PLAYER_READY = 5;

        public const int EVENT_USER_SELECT = 6;
        public const int EVENT_POKER_USER_FAKE = 7;

        public const int EVENT_CLIENT_SCENE_DATA_READY = 8;

        public const int EVENT_PONG = 9;
        public const int EVENT_GAME_STARTED = 10;

        public const int EVENT_GAME_STOPPED = 11;
        public const int EVENT_POKER_TARGET_SHOW = 12;
        public const int EVENT_STICKER = 13;
        public const int EVENT_USE_ITEM = 14;

        /// <summary>
        /// int.MaxValue sits far above the consecutive ids 0 to 14, so new ids can be added below
        /// it without clashing.
        /// </summary>
        public const int EVENT_ECHO = int.MaxValue;

        public UserPlayerEvent (int eventId) : base (eventId)
        {
        }
    }
}
