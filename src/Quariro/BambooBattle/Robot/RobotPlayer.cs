/*
 * Acts as the opponent player when that opponent is a robot. It holds a Parse user record for the
 * robot, the opponent's score for each turn, and one GameRobot component per scene. ReadyStart
 * builds a local fake robot user scaled by the local user's win rate and seeds a queue of win/lose
 * outcomes; a cloud call may add more outcomes later. When the game master signals a game start,
 * the next outcome is taken and the scene's GameRobot is started with it. Master and remote events
 * are then forwarded to that robot, and local events too in standalone mode. QueryPlayer can
 * replace the fake user with a robot user fetched from Parse.
 */
using UnityEngine;
using System.Collections;
using Quariro.BambooBattle.Network;
using Parse;
using System.Collections.Generic;
using System;
using Quariro.Unity;
using Quariro.BambooBattle.UI;
using UnityEngine.UI;
using Quariro.Unity.Robot;
using SimpleJSON;




namespace Quariro.BambooBattle.Robot
{
    /// <summary>
    /// Display name and gender used when creating a local robot user.
    /// </summary>
    class RobotDesc
    {
        string mName;
        int mGender;
        public RobotDesc(string name, int gender)
        {
            mName = name;
            mGender = gender;
        }

        public string name
        {
            get
            {
                return mName;
            }
        }

        public int gender
        {
            get
            {
                return mGender;
            }
        }
    }

    /// <summary>
    /// An outcome with a random priority, so sorting a list of these shuffles it.
    /// </summary>
    class WinLoseItem : System.IComparable
    {
        float mPriority;
        bool mWin;
        public WinLoseItem(bool win)
        {
            mPriority = UnityEngine.Random.value;
            mWin = win;
        }

        public float priority
        {
            get
            {
                return mPriority;
            }
        }

        public bool isWin
        {
            get
            {
                return mWin;
            }
        }

        /// <summary>
        /// Orders items by priority and treats null as smaller; any other type throws.
        /// </summary>
        public int CompareTo(object obj)
        {
            if(obj == null)
            {
                return 1;
            }

            var otherItem = obj as WinLoseItem;
            if(otherItem != null)
            {
                return priority.CompareTo(otherItem.priority);
            }
            else
            {
                throw new ArgumentException("Object is not a WinLoseItem");
            }
        }
    }


    public class RobotPlayer : GameBehaviour, IPlayer
    {
        /// <summary>
        /// One entry is chosen at random for the fake user's name and gender.
        /// </summary>
        static RobotDesc[] ROBOT_DESCS =
        {
            new RobotDesc("Bram", Config.GENDER_MALE),
            new RobotDesc("Odell", Config.GENDER_MALE),
            new RobotDesc("Pip", Config.GENDER_MALE),
            new RobotDesc("Rafe", Config.GENDER_MALE),
            new RobotDesc("Wren", Config.GENDER_FEMALE),
            new RobotDesc("Elka", Config.GENDER_FEMALE)
        };

        /// <summary>
        /// Keyed by sceneName, so a later component with the same scene name replaces an earlier
        /// one.
        /// </summary>
        Dictionary<string, GameRobot> mGameRobotMap = new Dictionary<string, GameRobot>();

        ParseObject mLocalFakeUser;
        List<WinLoseItem> mWinLoseItems = new List<WinLoseItem>();

        
        GameNetworkManager mNetworkManager;

        GameRobot mActiveGameRobot;
        Text mRemotePlayerScore;
        /// <summary>
        /// One slot per turn, covering both the big-game and small-game turn counts.
        /// </summary>
        int [] mRemoteScores = new int[Config.NUM_BIGGAME_TURNS + Config.NUM_SMALLGAME_TURN];
        
        public int DefaultCoins = 100000;
        public int MatchRandomScore = 25;
        /// <summary>
        /// Stays -1 until the first online game start raises it to 0.
        /// </summary>
        int mTurnIndex = -1;
        MainActionQueue mActionQueue;

        protected override void ReadyStart()
        {
            GameRobot[] gameRobots = GetComponents<GameRobot>();
            mNetworkManager = Utils.GetNetworkManager();
            mActionQueue = Utils.GetActionQueue();

            float winRate;
            // With no battles the rate is 0, which avoids dividing by zero; e.g. 6 wins in 10
            // battles give 0.6.
            if(mGameUser.numBattles <= 0)
            {
                winRate = 0;
            }
            else
            {
                winRate = (float)mGameUser.winBattles / (float)mGameUser.numBattles;
            }

            foreach(var gameRobot in gameRobots)
            {
                mGameRobotMap[gameRobot.sceneName] = gameRobot;
            }

            mLocalFakeUser = createRobotUser(winRate);
            UpdateWinRate(winRate);
            QueryWinRate();
        }

        /// <summary>
        /// Appends three outcomes, with two wins on a roll at or below winRate and one win
        /// otherwise, then shuffles the whole list by priority; each game start consumes the first
        /// entry.
        /// </summary>
        void UpdateWinRate(float winRate)
        {
            bool win = UnityEngine.Random.value <= winRate;
            if(win)
            {
                mWinLoseItems.Add(new WinLoseItem(true));
                mWinLoseItems.Add(new WinLoseItem(true));
                mWinLoseItems.Add(new WinLoseItem(false));
            }
            else
            {
                mWinLoseItems.Add(new WinLoseItem(true));                
                mWinLoseItems.Add(new WinLoseItem(false));
                mWinLoseItems.Add(new WinLoseItem(false));
            }

            mWinLoseItems.Sort();
            mWinLoseItems.TrimExcess();
        }

        /// <summary>
        /// On success the update is queued on the action queue rather than run inside the task
        /// continuation; on failure only a warning is logged and the list keeps its entries.
        /// </summary>
        void QueryWinRate()
        {
            ParseCloud.CallFunctionAsync<IDictionary<string, float>>("RobotWinRate", null).ContinueWith(t =>
            {
                if (t.IsCanceled || t.IsFaulted)
                {
                    Debug.LogWarning("Fail to query robot win rate: " + t.Exception);
                }
                else
                {
                    mActionQueue.InvokeLater(() =>
                    {
                        UpdateWinRate(t.Result["winRate"]);
                    });
                }
            });
        }

        /// <summary>
        /// Prefers the opponent object on the game user, which is fetched lazily, and falls back to
        /// the local fake robot.
        /// </summary>
        public ParseObject parseUser
        {
            get
            {
                if(mGameUser == null)
                {
                    mGameUser = Utils.GetGameUser();
                }

                var robotUser = mGameUser.oppUserObject;

                if(robotUser == null)
                {
                    robotUser = mLocalFakeUser;
                }

                return robotUser;
            }
        }

        void StopActiveGameRobot()
        {
            if(mActiveGameRobot != null)
            {
                mActiveGameRobot.StopGame();
                mActiveGameRobot = null;
            }
        }

        public void UpdateScoreText(int turnIndex)
        {
            GameObject robotScoreText = GameObject.Find("OtherScore");
            Text robotScore = robotScoreText.GetComponent<Text>();
            robotScore.text = mRemoteScores[turnIndex].ToString();
        }

        public void OnGameMasterEvent(JSONClass node)
        {
            switch (JSONShortKeys.GetEventId(node))
            {
                case GameMasterEvent.EVENT_SERVER_PLAYER_GAME_STARTED:
                    var sceneName = JSONShortKeys.GetScene(node);
                    // Queued outcomes are used online and on the non-host side of an offline
                    // battle; other local play takes the else branch.
                    if(!Config.isLocalGameMode || (Config.isOfflineBattle && !Utils.isOfflineHostBattle))
                    {
                        var winLoseItem = mWinLoseItems[0];
                        var robotScoreText = GameObject.Find("OtherScore");
                        mWinLoseItems.RemoveAt(0);
                        StopActiveGameRobot();
                        // Each online start advances the turn, so the first start uses turn 0.
                        mTurnIndex++;
                        
                        if(mGameRobotMap.ContainsKey(sceneName))
                        {
                            mActiveGameRobot = mGameRobotMap[sceneName];
                            mActiveGameRobot.StartGame(mTurnIndex, winLoseItem.isWin);
                            
                            Debug.Log(sceneName + ": " + winLoseItem.isWin);
                        }
                        else
                        {
                            Debug.LogError("No available robot for scene: " + sceneName);
                        }

                        if(robotScoreText != null)
                        {
                            mRemotePlayerScore = robotScoreText.GetComponent<Text>();
                        }
                        else
                        {
                            mRemotePlayerScore = null;
                        }
                    }
                    else
                    {
                        StopActiveGameRobot();
                        // Local mode always runs turn 0 with a losing target.
                        mTurnIndex = 0;

                        if(mGameRobotMap.ContainsKey(sceneName))
                        {
                            mActiveGameRobot = mGameRobotMap[sceneName];
                            mActiveGameRobot.StartGame(mTurnIndex, false);
                        }
                        else
                        {
                            Debug.LogError("No available robot for scene: " + sceneName);
                        }
                    }
                    break;
                case GameMasterEvent.EVENT_SERVER_PLAYER_GAME_STOPPED:
                    mRemotePlayerScore = null;
                    StopActiveGameRobot();
                
                    break;
            }


            // Forwarded after the switch, so a robot started above also receives the start event.
            if(mActiveGameRobot != null)
            {
                mActiveGameRobot.OnMasterEventEx(node);
            }
        }

        public void OnRemotePlayerEvent(JSONClass node)
        {
            switch (JSONShortKeys.GetEventId(node))
            {
                case UserPlayerEvent.EVENT_UPDATE_SCORE:
                    if (mRemotePlayerScore != null)
                    {
                        mRemotePlayerScore.text = node["score"].Value;
                        // The delta shown is the new score minus the stored score for that turn,
                        // so it must be computed before the store below; e.g. a stored 10 and a
                        // new 13 give +3.
                        mRemotePlayerScore.transform.root.BroadcastMessage("OnScoreUpdate", new ScoreUpdateDesc(false, node["score"].AsInt - mRemoteScores[node["turnIndex"].AsInt]));
                    }

                    var turnIndex = node["turnIndex"].AsInt;
                    // Turn indexes out of range are logged and not stored.
                    if(turnIndex >= 0 && turnIndex < mRemoteScores.Length)
                    {
                        mRemoteScores[node["turnIndex"].AsInt] = node["score"].AsInt;
                        Debug.Log("Remote update score: " + node["score"].AsInt);
                    }
                    else
                    {
                        Debug.LogError("Invalid index: " + node.ToString());
                    }
                    break;
            }

            if(mActiveGameRobot != null)
            {
                mActiveGameRobot.OnRemotePlayerEventEx(node);
            }
        }

        public int turnIndex
        {
            get
            {
                return mTurnIndex;
            }
        }

        public int GetScore(int turn)
        {
            // Negative turns, such as the -1 before any game, map to turn 0.
            if(turn < 0)
            {
                turn = 0;
            }

            return mRemoteScores[turn];
        }

        public void SetScore(int turn, int score)
        {
            if(turn < 0)
            {
                turn = 0;
            }

            mRemoteScores[turn] = score;
        }

        public void OnLocalPlayerEvent(JSONClass node)
        {
            // Local events reach the robot only when the network manager is standalone.
            if(mActiveGameRobot != null && mNetworkManager.isStandalone)
            {
                mActiveGameRobot.OnLocalPlayerEventEx(node);
            }
        }

        /// <summary>
        /// Puts a fetched robot user back in the menu state, resets coins to DefaultCoins and stats
        /// to zero, and gives it a random icon.
        /// </summary>
        void ResetRobotPlayer(ParseObject user)
        {
            user[Config.PLAYER_STATE] = Cloud.GameUser.STATE_MENU;
            Utils.ResetProperty(user, Config.COIN, DefaultCoins);
            Utils.ResetProperty(user, Config.SCORE, 0);
            Utils.ResetProperty(user, Config.NUM_BATTLES, 0);
            Utils.ResetProperty(user, Config.WIN_BATTLES, 0);
            Utils.ResetProperty(user, Config.WINING_STREAK, 0);
            Utils.ResetProperty(user, Config.LAST_SCORE_CHANGED, 0);
            Utils.ResetProperty(user, Config.RANK, 0);
            Utils.ResetProperty(user, Config.ICON, QuariroUtils.RandomIndex(Utils.frogImageDescs.Length));
        }

        /// <summary>
        /// Stats scale with winRate, and rank uses 1 - winRate, so a stronger local player meets a
        /// robot with higher numbers and a lower rank value. Each field draws its own random value;
        /// e.g. a winRate of 0.5 and a draw of 0.4 give 100000 * 0.4 * 0.5 + 50000 = 70000 coins.
        /// </summary>
        ParseObject createRobotUser(float winRate)
        {
            var robotUser = ParseObject.Create("_User");
            var coin = 100000 * UnityEngine.Random.value * winRate + 50000;
            RobotDesc desc = ROBOT_DESCS[QuariroUtils.RandomIndex(ROBOT_DESCS.Length)];

            robotUser[Config.SCORE] = 1000 * UnityEngine.Random.value * winRate;
            robotUser[Config.COIN] = coin;
            robotUser[Config.DISPLAY_NAME] = desc.name;
            robotUser["username"] = desc.name;
            robotUser[Config.NUM_BATTLES] = 100 * UnityEngine.Random.value * winRate;
            robotUser[Config.LAST_SCORE_CHANGED] = UnityEngine.Random.value >= 0.5f ? 1 : -1;
            robotUser[Config.ICON] = QuariroUtils.RandomIndex(Utils.frogImageDescs.Length);
            robotUser[Config.GENDER] = desc.gender;
            robotUser[Config.RANK] = 1000 * UnityEngine.Random.value * (1 - winRate);
            robotUser[Config.WINING_STREAK] = 99 * UnityEngine.Random.value * winRate;
            // These flags let isFakePlayer and isRobotFromCloud tell this user apart from a
            // fetched one.
            robotUser["isRobot"] = true;
            robotUser["isLocalFake"] = true;

            Debug.Log(robotUser.ToString());

            return robotUser;
        }

        public void QueryPlayer(int score, Action<ParseObject> callback)
        {
            ParseQuery<ParseUser> query;
            if(score >= 0)
            {
                // e.g. a score of 100 with MatchRandomScore 25 becomes 75 to 124, since the
                // integer Range excludes its maximum.
                score += UnityEngine.Random.Range(-MatchRandomScore, MatchRandomScore);
                if(score < 0)
                {
                    score = 0;
                }
                // Picks the highest-scored robot at or below the jittered score.
                query = ParseUser.Query.WhereEqualTo("isRobot", true).WhereLessThanOrEqualTo("score", score).OrderByDescending("score");
            }
            else
            {
                // A negative score asks for the lowest-scored robot instead.
                query = ParseUser.Query.WhereEqualTo("isRobot", true).OrderBy("score");
            }

            query.FirstAsync().ContinueWith(t =>
            {
                if(t.IsCanceled || t.IsFaulted)
                {
                    mActionQueue.InvokeLater(() =>
                    {
                        // A failed scored query is retried once as the lowest-score query; if that
                        // one also fails, the callback gets null.
                        if(score >= 0)
                        {
                            QueryPlayer(-1, callback);
                        }
                        else
                        {
                            callback(null);
                        }
                    });
                }
                else
                {
                    mActionQueue.InvokeLater(() =>
                    {
                        // The fetched robot replaces the fake user before it is reset and handed
                        // to the caller.
                        mLocalFakeUser = t.Result;
                        ResetRobotPlayer(mLocalFakeUser);
                        callback.Invoke(mLocalFakeUser);
                    });
                }
            });
        }

        int lastScoreChanged
        {
            set
            {
                parseUser[Config.LAST_SCORE_CHANGED] = value;
            }
        }

        public int score
        {
            get
            {
                return parseUser.Get<int>(Config.SCORE);
            }
            set
            {
                // The delta is taken against the stored score before it is replaced. A positive
                // delta extends the streak, a negative one resets it, and zero leaves it alone.
                // The delta is recorded unclamped; e.g. going from 5 to -3 records -8 and stores
                // 0.
                int deltaScore = value - score;
                if(deltaScore > 0)
                {
                    winingStreak += 1;
                }
                else if(deltaScore < 0)
                {
                    winingStreak = 0;
                }

                lastScoreChanged = deltaScore;

                if(value < 0)
                {
                    value = 0;
                }

                parseUser[Config.SCORE] = value;
            }
        }

        public int numBattles
        {
            get
            {
                if(parseUser != null)
                {
                    return parseUser.Get<int>(Config.NUM_BATTLES);
                }
                else
                {
                    return 0;
                }
            }

            set
            {
                if(parseUser != null)
                {
                    parseUser[Config.NUM_BATTLES] = value;
                }
            }
        }

        public int winBattles
        {
            get
            {
                return parseUser.Get<int>(Config.WIN_BATTLES);
            }

            set
            {
                parseUser[Config.WIN_BATTLES] = value;
            }
        }

        int winingStreak
        {
            get
            {
                int winingStreak = parseUser.Get<int>(Config.WINING_STREAK);
                // Values above 99 are read as 99.
                return winingStreak > 99 ? 99 : winingStreak;
            }

            set
            {
                parseUser[Config.WINING_STREAK] = value;
            }
        }

        public string objectId
        {
            get
            {
                if(parseUser != null)
                {
                    return parseUser.ObjectId;
                }

                return null;
            }
        }
        
        public bool isFakePlayer
        {
            get
            {
                if (parseUser != null)
                {
                    // True when there is no user at all or when the user's isLocalFake flag is
                    // set.
                    return parseUser.ContainsKey("isLocalFake") && parseUser.Get<bool>("isLocalFake");
					}
					else
					{
						return true;
					}
            }
        }

        public bool isRobotFromCloud
        {
            get
            {
                // Counts as a cloud robot when Utils.IsRobotPlayer accepts it and its isLocalFake
                // flag is missing or false.
                return Utils.IsRobotPlayer(parseUser) && (!parseUser.ContainsKey("isLocalFake") || !parseUser.Get<bool>("isLocalFake"));
            }
        }

        public bool isTargetToWin
        {
            get
            {
                // Stays false when no robot is active.
                bool win = false;

                if(mActiveGameRobot != null)
                {
                    win = mActiveGameRobot.isWin;
                }

                return win;
            }
        }

        
    }
}
