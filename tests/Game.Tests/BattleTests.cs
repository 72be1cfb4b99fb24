using System.Collections;
using System.Linq;
using Example;
using Parse;
using Quariro.BambooBattle;
using Quariro.BambooBattle.Cloud;
using Quariro.BambooBattle.Robot;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static Game.Tests.World;

namespace Game.Tests
{
	[Collection("World")]
	public class BattleTests
	{
		static readonly string[] Games = { "Tower", "Push", "Poker", "Cave", "Detonate" };

		static GameUser SignIn(string scene)
		{
			Config.isLocalGameMode = false;
			Config.isOfflineBattle = false;
			Program.Start(scene);
			SignedIn();
			Host.RunFrames(5);
			return Utils.GetGameUser();
		}

		static void Click(string name)
		{
			Host.Invoke(() => GameObject.Find(name).GetComponent<Button>().onClick.Invoke());
		}

		static string Scene => SceneManager.GetActiveScene().name;

		static string TextOf(string name) => GameObject.Find(name).GetComponent<Text>().text;

		static ParseObject Robot(string name, int score, int battles = 0, int wins = 0)
		{
			ParseObject robot = new ParseObject("_User") { ["username"] = name, ["displayName"] = name, ["isRobot"] = true, ["score"] = score,
				["state"] = 2, ["numBattles"] = battles, ["winBattles"] = wins };
			robot.SaveAsync().Wait();
			return robot;
		}

		// Bet, Fight, and the match (no network: the robot path) up to the first mini-game.
		static GameUser StartBattle(int bet = 500, System.Action stored = null)
		{
			GameUser me = SignIn("SelectBet");
			stored?.Invoke();
			Click("Coin" + bet);
			Click("FightButton");
			Assert.True(Host.RunUntil(() => Games.Contains(Scene), 15));
			Host.RunFrames(5);
			return me;
		}

		// The state the three rounds leave behind (own and robot scores per turn), then the named scene.
		static GameUser AfterRounds(int[] mine, int[] robot, int score, int bet, string scene)
		{
			GameUser me = SignIn("SelectBet");
			Host.Invoke(() => Object.Instantiate(Scenes.NetworkManagerPrefab()));
			Host.RunFrames(5);
			RobotPlayer opp = Utils.GetRobotPlayer();
			me.score = score;
			me.spentCoins = bet;
			me.oppUserObject = opp.parseUser;
			me.turnIndex = 2;
			for (int i = 0; i < 3; i++)
			{
				me.AddScore(mine[i], i);
				opp.SetScore(i, robot[i]);
			}
			Host.LoadScene(scene);
			return me;
		}

		// J6: a chip sets the bet (spent coins, the coin bar shows what is left), Fight goes to Match.
		[Fact]
		public void ChoosingABetAndFightGoesToMatch()
		{
			GameUser me = SignIn("SelectBet");
			Assert.False(GameObject.Find("FightButton").GetComponent<Button>().interactable);
			Click("Coin500");
			Host.RunSeconds(2);
			Assert.Equal(500, me.spentCoins);
			Assert.Equal((me.coins - 500).ToString(), TextOf("Coins"));
			Assert.True(GameObject.Find("Coin500").transform.Find("AcceptCover").gameObject.activeSelf);
			Click("FightButton");
			Assert.True(Host.RunUntil(() => Scene == "Match", 2));
		}

		// J7: the match request fails without network, so the host starts standalone against a local robot
		// and the server player loads the first of three mini-games.
		[Fact]
		public void QuickMatchWithoutNetworkStartsAStandaloneHostAgainstTheRobot()
		{
			GameUser me = StartBattle();
			Assert.Equal(2L, me.state);
			Assert.NotNull(GameObject.FindGameObjectWithTag("Standalone"));
			Assert.NotNull(GameObject.FindGameObjectWithTag("Master"));
			Assert.True(Utils.GetNetworkManager().isStandalone);
			Assert.True(Utils.GetLocalGamePlayer().isServer);
			Assert.Null(GameObject.FindGameObjectWithTag("MatchTimeout"));
			Assert.True(Utils.GetRobotPlayer().isFakePlayer);
			Assert.Same(Utils.GetRobotPlayer().parseUser, me.oppUserObject);
			Assert.Equal(0, me.turnIndex);
			Assert.Equal(Scene, me.GetGameName(0));
		}

		// J8: the opponent is the stored robot with the highest score not above the player's, reset for the match.
		[Fact]
		public void RobotOpponentIsTheStoredRobotAtThePlayersLevel()
		{
			ParseObject low = null;
			GameUser me = StartBattle(500, () =>
			{
				low = Robot("Low", 0);
				Robot("High", 900);
			});
			Assert.Equal(low.ObjectId, me.oppUserObject.ObjectId);
			Assert.True(Utils.GetRobotPlayer().isRobotFromCloud);
			Assert.Equal(1L, me.oppUserObject.Get<long>("state"));
		}

		// J9: scene ready, countdown, the time bar runs the 60 s down, GameOver, then SubTotal; the robot's
		// score shows as the other score.
		[Fact]
		public void RoundRunsCountdownTimerAndGameOverThenSubTotal()
		{
			StartBattle();
			GameStates states = Utils.GetGameStates();
			Assert.True(Host.RunUntil(() => TextOf("Countdown") == "3", 5));
			Assert.True(Host.RunUntil(() => states.GetState() == GameStates.STATE_STARTED, 5));
			Host.RunSeconds(30);
			Assert.InRange(int.Parse(TextOf("TextCurrent")), 29, 31);
			Assert.True(Host.RunUntil(() => states.IsGameOver(), 31));
			Assert.Equal("Time up!", TextOf("Countdown"));
			Assert.NotNull(GameObject.Find("GameOver(Clone)"));
			Assert.Equal(Utils.GetRobotPlayer().GetScore(0).ToString(), TextOf("OtherScore"));
			Assert.True(Host.RunUntil(() => Scene == "SubTotal", 4));
		}

		// J15: SubTotal shows the round's result; a sticker extends the wait from 5 to 8 s, then the next game loads.
		[Fact]
		public void SubTotalShowsTheRoundAndLoadsTheNextGame()
		{
			GameUser me = StartBattle();
			string first = Scene;
			Assert.True(Host.RunUntil(() => Scene == "SubTotal", 80));
			Host.RunFrames(5);
			int mine = me.GetScore(0), robot = Utils.GetRobotPlayer().GetScore(0);
			string shown = mine > robot ? "winbg" : mine < robot ? "losebg" : "DrawBg";
			Assert.Equal(new[] { shown }, new[] { "winbg", "losebg", "DrawBg" }.Where(n => GameObject.Find(n) != null));
			Assert.Equal(robot.ToString(), TextOf("RemoteScore"));
			Click("Sticker0");
			Host.RunSeconds(6);
			Assert.Equal("SubTotal", Scene);
			Assert.True(Host.RunUntil(() => Scene != "SubTotal", 3));
			Host.RunFrames(5);
			Assert.Contains(Scene, Games.Where(g => g != first));
			Assert.Equal(1, me.turnIndex);
		}

		// After the last of the three turns the server loads no further mini-game, though games are still queued.
		[Fact]
		public void NoMiniGameLoadsAfterTheLastTurn()
		{
			GameUser me = StartBattle();
			me.turnIndex = 2;
			Host.Invoke(() => Utils.GetLocalGamePlayer().LoadNextScene());
			Host.RunFrames(5);
			Assert.Equal("Home", Scene);
		}

		// J16: two rounds of three won against a higher-rated robot: the score change comes from the game's rule (the
		// cloud does not compute it), the battle is counted as won with an item star, then BattleResult.
		[Fact]
		public void RankAppliesTheScoreChangeAndCountsTheBattle()
		{
			GameUser me = AfterRounds(new[] { 5, 1, 7 }, new[] { 2, 4, 3 }, 100, 500, "Rank");
			Utils.GetRobotPlayer().score = 900;
			int robotScore = Utils.GetRobotPlayer().score;
			Assert.True(Host.RunUntil(() => me.numBattles == 1, 2));
			Host.RunSeconds(1);
			Assert.Equal(100 + Utils.GetScoreChange(100, robotScore, 2, 1), me.score);
			Assert.Equal(me.score, new ParseQuery<ParseObject>("_User").GetAsync(me.objectId).Result.Get<int>("score"));
			Assert.Equal(1, me.winBattles);
			Assert.Equal(1, me.numItemStars);
			Assert.Equal(me.score.ToString(), GameObject.Find("UserStateBase").transform.Find("UserState/Score").GetComponent<Text>().text);
			Assert.True(Host.RunUntil(() => Scene == "BattleResult", 4));
		}

		// J17: a lost battle costs the bet; the result page shows it and clears the network objects.
		[Fact]
		public void BattleResultPaysTheBetAndCleansUp()
		{
			GameUser me = AfterRounds(new[] { 1, 1, 9 }, new[] { 2, 4, 3 }, 100, 500, "BattleResult");
			int coins = me.coins;
			Host.RunSeconds(2);
			Assert.Equal(coins - 500, me.coins);
			Assert.Equal(" - 500", TextOf("CoinsText+"));
			Assert.Equal("You lose", TextOf("BorderTitle"));
			Assert.Null(GameObject.FindGameObjectWithTag("NetworkManager"));
			Assert.Null(GameObject.FindGameObjectWithTag("Player"));
			Click("RematchButton");
			Assert.True(Host.RunUntil(() => Scene == "SelectBet", 2));
		}

		// J17 after an online match, where no robot player exists: the page still clears the network objects.
		[Fact]
		public void BattleResultAfterAnOnlineMatchCleansUp()
		{
			GameUser me = SignIn("SelectBet");
			me.oppUserObject = new ParseObject("_User") { ["displayName"] = "Ann" };
			Host.LoadScene("BattleResult");
			Host.RunSeconds(1);
			Assert.NotNull(GameObject.Find("NetworkCleaner(Clone)"));
			Assert.NotNull(GameObject.Find("AddFriendButton"));
		}

		// J18: pausing the app mid-round sends the player home with the penalty and the warning; on Home it does nothing,
		// and the next battle is played to its result.
		[Fact]
		public void PausingMidRoundGoesHomeWithThePenalty()
		{
			GameUser me = StartBattle(1000);
			int coins = me.coins, penalty = Utils.GetScoreChange(me.score, Utils.GetRobotPlayer().score, 0, 1);
			Host.Pause(true);
			Host.RunFrames(2);
			Assert.Equal("Home", Scene);
			Assert.Equal(coins - 1000, me.coins);
			Assert.Equal(System.Math.Max(0, penalty), me.score);
			Host.RunSeconds(1.5f);
			Assert.Equal("Quitting now loses " + System.Math.Abs(penalty) + " points and 1000 coins.",
				GameObject.Find("WarningDialog(Clone)").transform.Find("Text").GetComponent<Text>().text);
			Host.Pause(true);
			Host.RunSeconds(1.5f);
			Assert.Equal(coins - 1000, me.coins);
			Assert.Single(Object.FindObjectsOfType<Quariro.BambooBattle.UI.Dialog.WarningDialogController>());
			Host.Pause(false);
			Host.LoadScene("SelectBet");
			Host.RunFrames(5);
			Click("Coin500");
			Click("FightButton");
			Assert.True(Host.RunUntil(() => Scene == "BattleResult", 400));
		}

		// The score change: by the rating gap (under or over 50) and the rounds won, lost or tied.
		[Theory]
		[InlineData(200, 100, 2, 1, 3)]
		[InlineData(120, 100, 2, 1, 11)]
		[InlineData(200, 100, 1, 2, -30)]
		[InlineData(120, 100, 1, 2, -20)]
		[InlineData(100, 200, 1, 2, -3)]
		[InlineData(100, 120, 1, 2, -11)]
		[InlineData(100, 200, 2, 1, 30)]
		[InlineData(100, 120, 2, 1, 20)]
		[InlineData(100, 120, 1, 1, 3)]
		public void ScoreChangeFollowsRatingGapAndRounds(int mine, int theirs, int won, int lost, int change)
		{
			Assert.Equal(change, Utils.GetScoreChange(mine, theirs, won, lost));
		}

		// The robot's win plan: a batch of three rounds from the player's own win rate and one from the cloud's
		// robot win rate, each holding two robot wins at rate 1 and one at rate 0.
		[Theory]
		[InlineData(1, 1, 4)]
		[InlineData(0, 0, 2)]
		[InlineData(1, 0, 3)]
		public void RobotPlansWinsFromBothWinRates(int ownRate, int cloudRate, int wins)
		{
			GameUser me = SignIn("SelectBet");
			Robot("Bot", 0, 10, 10 * cloudRate);
			me.numBattles = 4;
			me.winBattles = 4 * ownRate;
			Host.Invoke(() => Object.Instantiate(Scenes.NetworkManagerPrefab()));
			Host.RunFrames(5);
			IList plan = (IList)typeof(RobotPlayer).GetField("mWinLoseItems", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(Utils.GetRobotPlayer());
			Assert.Equal(6, plan.Count);
			Assert.Equal(wins, plan.Cast<object>().Count(i => (bool)i.GetType().GetProperty("isWin").GetValue(i)));
		}
	}
}
