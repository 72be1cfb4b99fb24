/*
 * Base for per-scene robot opponents: RobotPlayer picks a subclass by sceneName, starts and stops
 * it each game, and forwards event nodes to its three hooks; subclasses set mWin, which isWin
 * reads.
 */
using UnityEngine;
using Parse;
using Quariro.BambooBattle.Network;

namespace Quariro.Unity.Robot
{
    public abstract class GameRobot : MonoBehaviour
    {
        protected bool mWin;

        public abstract void StartGame(int turnIndex, bool win);

        public abstract void StopGame();

        public abstract void OnMasterEventEx(SimpleJSON.JSONClass node);

        public abstract void OnRemotePlayerEventEx(SimpleJSON.JSONClass node);
        
        public abstract void OnLocalPlayerEventEx(SimpleJSON.JSONClass node);

        public bool isWin
        {
            get
            {
                return mWin;
            }
        }

        public abstract string sceneName
        {
            get;
        }
    }
}
