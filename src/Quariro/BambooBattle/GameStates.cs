/*
 * Tracks a game round through the idle, started and ended states and drives its start and finish.
 * A client-scene-ready event for the active scene triggers GameStart. Online, GameStart runs the
 * countdown first; locally it skips it. Either way, CountdownFinished announces the start to the
 * master on the server, and one frame later the round moves to started, starts the time bar and
 * removes the game-name label. GameOver moves to ended, and every change notifies the single
 * registered callback through OnGameStateChanged. ReadyStart must have run before the countdown
 * finishes, since it supplies the network manager, time bar and label.
 */
using Quariro.BambooBattle.Network;
using Quariro.BambooBattle.UI;
using Quariro.Unity;
using Quariro.Unity.Audio;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Quariro.BambooBattle
{
    public class GameStates : GameBehaviour
    {
        /// <summary>
        /// These numeric values are what GetState and the state-change callback report.
        /// </summary>
        public const int STATE_IDLE = 0;
        public const int STATE_STARTED = 1;
        public const int STATE_ENDED = 2;

        public GameObject BackgroundMusicDeployer;
        public AudioClip MsuciClip;
        public float WaitRemoteTimeoutTime = 5;

        private GameObject timeController;
        private GameObject mGameName;
        private int state;
        /// <summary>
        /// Holds only one listener; SetGameStateChangedCallback replaces any earlier one.
        /// </summary>
        private Action<int> gameStateChangedCallback;
        private Countdown mCountdownScript;
        /// <summary>
        /// Fixed time at GameStart, used for the round length reported on GameOver.
        /// </summary>
        private float mStartTime;
        private GameNetworkManager mNetworkManager;

        protected override void Awake()
        {
            base.Awake();
            mCountdownScript = GameObject.Find("Countdown").GetComponent<Countdown>();
            GameObject go = Instantiate(BackgroundMusicDeployer);
            go.GetComponent<BackgroundMusicDeployer>().Music = MsuciClip;
        }

        protected override void ReadyStart()
        {
            timeController = GameObject.Find("TimeBar");
            mGameName = GameObject.Find("GameName");
            // The label key is the lowercased scene name plus _game; for example, scene Cave gives
            // cave_game.
            mGameName.GetComponent<Text>().text = QuariroUtils.GetMessageBundle().Get(QuariroUtils.activeSceneName.ToLower() + "_game", null);
            mNetworkManager = Utils.GetNetworkManager();
        }

        public void SetGameStateChangedCallback(Action<int> callback)
        {
            gameStateChangedCallback = callback;
        }

        public void GameOver()
        {
            state = STATE_ENDED;
            OnGameStateChanged();

            if (!Config.isLocalGameMode)
            {
                mCountdownScript.ShowTimeUp();
            }

            // Passes the fixed-time seconds between GameStart and GameOver, converted by
            // ToMilliSeconds.
            Cloud.GA.reportTiming(QuariroUtils.activeSceneName, QuariroUtils.ToMilliSeconds(Time.fixedTime - mStartTime), "Over", string.Empty);
        }

        public void StartLocalGame()
        {
            CountdownFinished(null);
        }

        public void GameStart()
        {
            mStartTime = Time.fixedTime;
            Cloud.GA.reportTiming(QuariroUtils.activeSceneName, 0, "Start", string.Empty);
            if (!Config.isLocalGameMode)
            {
                mCountdownScript.StartCountdown(CountdownFinished);
            }
            else
            {
                StartLocalGame();
            }
        }

        private IEnumerator DelayToStartGame()
        {
            //Wait one frame, for some reason remote player may not receive ready event while call OnGameStateChanged immediately
            yield return 0;
            // The state stays idle until this point, so IsGameStarted is false for the whole
            // countdown.
            state = STATE_STARTED;
            if (!Config.isLocalGameMode)
            {
                // The time bar only runs online; DontRequireReceiver avoids an error when no child
                // handles TimeStart.
                timeController.BroadcastMessage("TimeStart", null, SendMessageOptions.DontRequireReceiver);
            }
            Destroy(mGameName);
            OnGameStateChanged();
        }

        private void CountdownFinished(Countdown countdown)
        {
            // Only the server sends the start event to the master; every peer still runs the
            // delayed start.
            if (mNetworkManager.isServer)
            {
                UserPlayer player = Utils.GetLocalGamePlayer();
                UserPlayerEvent evt = new UserPlayerEvent(UserPlayerEvent.EVENT_GAME_STARTED);
                JSONShortKeys.SetScene(evt, QuariroUtils.activeSceneName);
                player.SendEventToMaster(evt);
            }
            StartCoroutine(DelayToStartGame());
        }

        public bool IsGameStarted()
        {
            // Returns true for both the started and the ended state.
            return state != STATE_IDLE;
        }

        public bool IsGameOver()
        {
            return state == STATE_ENDED;
        }

        public void OnGameStateChanged()
        {
            UserPlayer player = Utils.GetLocalGamePlayer();
            switch (state)
            {
                // Only the ended state does extra work: the server tells the master that the game
                // stopped for this scene.
                case STATE_ENDED:
                    if (player.isServer)
                    {
                        UserPlayerEvent evt = new UserPlayerEvent(UserPlayerEvent.EVENT_GAME_STOPPED);
                        JSONShortKeys.SetScene(evt, QuariroUtils.activeSceneName);
                        player.SendEventToMaster(evt);
                    }
                    break;
            }

            if (gameStateChangedCallback != null)
            {
                gameStateChangedCallback(state);
            }
        }

        public int GetState()
        {
            return state;
        }

        public void OnGameMasterEvent(SimpleJSON.JSONClass node)
        {
            int eventId = node[JSONShortKeys.NAME_EVENT_ID].AsInt;
            if (eventId == GameMasterEvent.EVENT_CLIENT_SCENE_DATA_READY)
            {
                string sceneName = node[JSONShortKeys.NAME_SCENE].Value;
                // Events for another scene are ignored. A repeat event while the round is started
                // or ended is only logged.
                if (sceneName.Equals(SceneManager.GetActiveScene().name))
                {
                    if (!IsGameStarted())
                    {
                        Debug.Log("Receive scene read∂y event");
                        GameStart();
                    }
                    else
                    {
                        Debug.Log("Game is started!!");
                    }
                }
                else
                {
                    Debug.LogWarning("Ignore client scene data ready event due to invalid scene name: " + node.ToString());
                }
            }
        }
    }
}
