using System;
using System.Linq;
using Example;
using Parse;
using Quariro.BambooBattle;
using Quariro.BambooBattle.Cloud;
using Quariro.BambooBattle.Tower;
using Quariro.BambooBattle.UI.LocalGame;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static Game.Tests.World;

namespace Game.Tests
{
	[Collection("World")]
	public class LocalTests : IDisposable
	{
		public void Dispose()
		{
			Config.isLocalGameMode = false;
		}

		static GameUser SignIn(string scene)
		{
			Program.Start(scene);
			SignedIn();
			Host.RunFrames(5);
			return Utils.GetGameUser();
		}

		static void Click(string name)
		{
			Host.Invoke(() => GameObject.Find(name).GetComponent<Button>().onClick.Invoke());
		}

		static void Store(ParseObject user, string game, int score)
		{
			new ParseObject("LocalGameRank") { ["user"] = user, ["game"] = game, ["score"] = score }.SaveAsync().Wait();
		}

		static int StoredScore() => new ParseQuery<ParseObject>("LocalGameRank").FirstAsync().Result.Get<int>("score");

		static ParseObject OtherUser(string name)
		{
			ParseObject user = new ParseObject("_User") { ["username"] = name, ["displayName"] = name, ["icon"] = 0 };
			user.SaveAsync().Wait();
			return user;
		}

		static string Scene => SceneManager.GetActiveScene().name;

		// A tap drops the swaying frog; with fall set, it falls past the stack (no physics here, so it is moved there).
		static void Drop(bool fall = false)
		{
			Assert.True(Host.RunUntil(() => UnityEngine.Object.FindObjectOfType<FrogSway>() != null, 5));
			Host.RunFrames(2);
			GameObject frog = UnityEngine.Object.FindObjectOfType<FrogSway>().gameObject;
			Input.mousePosition = new Vector3(800, 500, 0);
			Input.mouseButtonsDown.Add(0);
			Host.RunFrame();
			Input.Clear();
			if (fall)
			{
				frog.transform.position = Vector3.zero;
				frog.GetComponent<Rigidbody>().velocity = new Vector3(0, -1, 0);
			}
			Host.RunFrames(5);
		}

		static string[] RankRows() => GameObject.Find("ListView").transform.Cast<Transform>()
			.Select(t => t.childCount == 0 ? "-" : t.Find("Rank").GetComponent<Text>().text + " " + t.Find("grade").GetComponent<Text>().text).ToArray();

		// J25: the menu opens Tower's ranking (stored rows by score, own row pinned on top with its rank; further down,
		// a page around the player that the cloud numbers from rankIndex), and the ranking starts the game in local mode.
		[Fact]
		public void LocalRankingListsStoredScoresAndStartsTheGame()
		{
			GameUser me = SignIn("LocalGameMenu");
			Store(OtherUser("Ann"), "Tower", 9);
			Store(me.parseObject, "Tower", 5);
			Store(OtherUser("Bob"), "Tower", 2);
			Store(OtherUser("Cid"), "Push", 7);
			Click("TowerRankButton");
			Assert.True(Host.RunUntil(() => Scene == "LocalGameRank" && !GameObject.Find("LocalGame").GetComponent<LocalGameController>().Loading.activeSelf, 5));
			Assert.Equal(new[] { "2 5", "-", "1 9", "2 5", "3 2" }, RankRows());
			for (int k = 0; k < 120; k++)
			{
				Store(OtherUser("U" + k), "Tower", 100 + k);
			}
			Host.Invoke(() => GameObject.Find("LocalGame").GetComponent<LocalGameController>().Reload());
			Host.RunFrames(5);
			Assert.Equal(new[] { "122 5", "122 5" }, RankRows().Where(r => r.EndsWith(" 5")));

			Click("PlayButton");
			Host.RunFrame();
			Assert.Equal("Tower", Scene);
			Assert.True(Config.isLocalGameMode);
			Assert.Equal(3L, me.state);
			Assert.Equal(1, me.numLocalBattles);
		}

		// J26: Tower from the menu with three lives on a device (not the editor): two falls leave the last life, the
		// WatchVideo dialog offers the ready reward ad, the video extends the lives, the next fall ends the game,
		// which stores the better score over the stored one and goes to the ranking.
		[Fact]
		public void LocalGameContinuesAfterAVideoAndSavesABetterScore()
		{
			GameUser me = SignIn("LocalGameMenu");
			Store(me.parseObject, "Tower", 1);
			Click("TowerButton");
			Assert.True(Host.RunUntil(() => Scene == "Tower" && Utils.GetGameStates() != null && Utils.GetGameStates().GetState() == GameStates.STATE_STARTED, 10));
			Assert.Equal(1, me.numLocalBattles);
			LocalGameLife life = UnityEngine.Object.FindObjectOfType<LocalGameLife>();
			Assert.True(life.LifeBase.activeSelf);
			Drop();
			Drop();
			Drop(true);
			Assert.Equal(2, life.LifeCount);
			Drop(true);
			Assert.True(life.isPaused);
			Click("AcceptButton");
			Assert.Equal("Extend", life.LifeBaseAnimator.stateName);
			Assert.True(Host.RunUntil(() => !life.isPaused, 4));
			Drop();
			Drop(true);
			Assert.Equal(new[] { "Normal", "Normal", "Dead", "Dead", "Dead" }, life.Lifes.Select(l => l.stateName));
			Assert.True(Host.RunUntil(() => Scene == "LocalGameRank", 5));
			Host.RunFrames(5);
			Assert.Equal(3, StoredScore());
		}

		// With the extra-life item (id 3) the game has four lives, lost one at a time; declining the video at the last
		// life ends the game at once; a score below the stored best is not saved.
		[Fact]
		public void DecliningTheVideoEndsTheGameAndKeepsAHigherStoredScore()
		{
			Program.Start("LocalGameMenu");
			ParseUser me = new ParseUser { Username = Quariro.Unity.QuariroUtils.userId, Password = "1234" };
			me.SignUpAsync().Wait();
			new ParseObject("Item") { ["owner"] = me, ["type"] = 3, ["count"] = 1 }.SaveAsync().Wait();
			Store(me, "Tower", 5);
			SignedIn();
			Host.RunFrames(5);
			Click("TowerButton");
			Assert.True(Host.RunUntil(() => Scene == "Tower" && Utils.GetGameStates() != null && Utils.GetGameStates().GetState() == GameStates.STATE_STARTED, 10));
			Click("GameItem");
			LocalGameLife life = UnityEngine.Object.FindObjectOfType<LocalGameLife>();
			Assert.Equal(4, life.LifeCount);
			Drop();
			for (int lives = 3; lives > 0; lives--)
			{
				Drop(true);
				Assert.Equal(lives, life.LifeCount);
			}
			Click("CancelButton");
			Assert.True(Host.RunUntil(() => Scene == "LocalGameRank", 5));
			Assert.Equal(5, StoredScore());
		}
	}
}
