/*
 * Runs the game-over sequence as soon as this object starts. It marks GameStates ended and fades
 * out the background music. In local mode outside offline battles, it also records the player's
 * score in a Parse LocalGameRank row. Every frame after that it dims the ambient light toward
 * zero, and once WAIT_TO_EXIT_GAME_SECONDS of fixed time have passed it loads the next scene for
 * the current mode and destroys itself. The Parse result is handled through the MainActionQueue,
 * not in the task continuation itself.
 */
using UnityEngine;
using Quariro.Unity.Audio;
using Quariro.BambooBattle.Network;
using Quariro.BambooBattle.Cloud;
using Quariro.Unity;
using System;
using Parse;

namespace Quariro.BambooBattle
{
    public class GameOverController : MonoBehaviour
    {
        private float gameOverStartTime;
        private float velocity;

        /// <summary>
        /// Also drives the dimming: the smooth time is half this value, so 3 seconds gives 1.5.
        /// </summary>
        public float WAIT_TO_EXIT_GAME_SECONDS = 3;

        // Use this for initialization
        void Start() {
            GameStates gameStates = GameObject.Find("GameStates").GetComponent<GameStates>();
            GameObject music = GameObject.FindGameObjectWithTag("BackgroundMusic");
            // Update reads this timestamp to decide when to leave the scene.
            gameOverStartTime = Time.fixedTime;
            gameStates.GameOver();

            if (music != null)
            {
                music.GetComponent<MusicPlayer>().FadeOut(true);
            }

            if (Config.isLocalGameMode && !Config.isOfflineBattle)
            {
                UserPlayer player = Utils.GetLocalGamePlayer();
                int score = player.GetScore(player.turnIndex);
                GameUser user = Utils.GetGameUser();
                MainActionQueue queue = Utils.GetActionQueue();
                string gameName = QuariroUtils.activeSceneName;

                // A zero or negative score is never submitted, so no rank row is made for it.
                if (score > 0)
                {
                    // One row per user and game is looked up; FirstAsync takes the first match.
                    var query = ParseObject.GetQuery("LocalGameRank")
                        .WhereEqualTo("user", user.parseObject)
                        .WhereEqualTo("game", gameName);

                    query.FirstAsync().ContinueWith(t =>
                    {
                        // InvokeLater hands the handling to the action queue. The task outcome
                        // then decides whether to update an existing row, create a new one, or
                        // give up.
                        queue.InvokeLater(() =>
                        {
                            ParseObject po;
                            int oldScore = 0;

                            if (t.IsCanceled)
                            {
                                Debug.LogWarning(t.Exception);
                                return;
                            }
                            else if (t.IsFaulted)
                            {
                                ParseException parseException = t.Exception != null ? t.Exception.InnerExceptions[0] as ParseException : null;
                                // ObjectNotFound means the user has no row for this game yet. It
                                // is treated as an empty result, so a new row is built; any other
                                // failure is logged and nothing is saved.
                                if (parseException != null && ParseException.ErrorCode.ObjectNotFound.Equals(parseException.Code))
                                {
                                    po = null;
                                }
                                else
                                {
                                    Debug.LogError(t.Exception);
                                    return;
                                }
                            }
                            else
                            {
                                po = t.Result;
                            }

                            if (po != null)
                            {
                                // A row without a score field leaves oldScore at 0.
                                po.TryGetValue("score", out oldScore);
                            }
                            else
                            {
                                po = new ParseObject("LocalGameRank");
                                po["user"] = user.parseObject;
                                po["game"] = gameName;
                            }

                            // Only a new best is written. With an old score of 120, a new 95 saves
                            // nothing and a new 150 overwrites it with 150. A new row always
                            // saves, because score is above 0 here.
                            if (score > oldScore)
                            {
                                po["score"] = score;
                                // A failed save is only logged; nothing retries it.
                                po.SaveAsync().ContinueWith(r =>
                                {
                                    if (r.IsFaulted)
                                    {
                                        Debug.LogWarning(r.Exception);
                                    }
                                });
                            }

                        });

                    });

                }


            }

        }

        // Update is called once per frame
        void Update()
        {
            // SmoothDamp eases the ambient intensity to 0, keeping its running state in velocity
            // between frames.
            RenderSettings.ambientIntensity = Mathf.SmoothDamp(RenderSettings.ambientIntensity, 0, ref velocity, WAIT_TO_EXIT_GAME_SECONDS * 0.5f);

            if (Time.fixedTime - gameOverStartTime >= WAIT_TO_EXIT_GAME_SECONDS)
            {
                // The offline host battle check comes before the local-mode check, so it wins when
                // both hold.
                if (Utils.isOfflineHostBattle)
                {
                    Utils.ChangeScene("OfflineSubTotal", false);
                }
                else if (Config.isLocalGameMode && !Config.isOfflineBattle)
                {
                    Utils.ChangeScene("LocalGameRank", false);
                }
                else
                {
                    Utils.ChangeScene("SubTotal", false);
                }
                Destroy(gameObject);
            }
        }
    }

}
