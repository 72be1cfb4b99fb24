using Example;
using Parse;
using Quariro.BambooBattle;
using Quariro.BambooBattle.Push;
using Quariro.BambooBattle.Tower;
using Quariro.Unity;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static Game.Tests.World;

namespace Game.Tests
{
	[Collection("World")]
	public class TowerPushTests
	{
		static string Scene => SceneManager.GetActiveScene().name;

		static int Score => Utils.GetGameUser().GetScore(0);

		// The scene loaded after sign-in: GameDebugger deploys a standalone host; waits for the countdown's "Go".
		static void StartRound(string scene, bool coldStart = true)
		{
			Config.isLocalGameMode = false;
			Config.isOfflineBattle = false;
			if (coldStart)
			{
				Program.Start("Home");
				SignedIn();
			}
			Host.LoadScene(scene);
			Assert.True(Host.RunUntil(() => Utils.GetGameStates() != null && Utils.GetGameStates().GetState() == GameStates.STATE_STARTED, 10));
		}

		// The pointer as Unity delivers it: down or up for one frame at a screen position.
		static void Pointer(bool down, float x, float y)
		{
			Input.mousePosition = new Vector3(x, y, 0);
			(down ? Input.mouseButtonsDown : Input.mouseButtonsUp).Add(0);
			Host.RunFrame();
			Input.Clear();
		}

		// Taps while a frog sways; returns that frog right after the tap frame.
		static GameObject Tap(float x = 800, float y = 500)
		{
			Assert.True(Host.RunUntil(() => Object.FindObjectOfType<FrogSway>() != null, 3));
			Host.RunFrames(2);
			GameObject frog = Object.FindObjectOfType<FrogSway>().gameObject;
			Pointer(true, x, y);
			return frog;
		}

		static void Drops(int n)
		{
			for (int i = 0; i < n; i++)
			{
				Tap();
				Host.RunFrames(5);
			}
		}

		// Swipes the front frog from y0 to y1; no physics here, so a pushed frog is moved to where it stops.
		static GameObject Swipe(float y0, float y1, float stopZ)
		{
			Assert.True(Host.RunUntil(() => Object.FindObjectOfType<PushFrog>() != null, 3));
			Host.RunFrames(2);
			GameObject frog = Object.FindObjectOfType<PushFrog>().gameObject;
			Pointer(true, 540, y0);
			Host.RunFrames(3);
			Pointer(false, 540, y1);
			if (frog.GetComponent<Rigidbody>().addedForce.z > 0)
			{
				frog.transform.position = new Vector3(0, frog.transform.position.y, stopZ);
			}
			Host.RunFrames(10);
			return frog;
		}

		// J10: a tap outside the item corner drops the swaying frog, each settled frog scores 1; the robot climbs to
		// a new player's minimum of 5, stacked as remote frogs; time out -> GameOver -> SubTotal.
		[Fact]
		public void TowerRoundScoresEachDroppedFrogAndEndsInSubTotal()
		{
			StartRound("Tower");
			GameObject frog = Tap(100, 1800);
			Host.RunFrames(5);
			Assert.NotNull(frog.GetComponent<ObjectFall>());
			Drops(3);
			Host.RunSeconds(10);
			Assert.Equal(3, Score);
			Assert.Equal("3", GameObject.Find("PlayerScore").GetComponent<Text>().text);
			Assert.Equal(1 + 5, GameObject.Find("RemotePlayerScore").transform.childCount);
			Assert.True(Host.RunUntil(() => Scene == "SubTotal", 60));
			Assert.Equal(3, Score);
			Assert.Equal(5, Utils.GetRobotPlayer().GetScore(0));
		}

		// A frog falling past the stack rebuilds it after 1 s; the rebuilt stack scores only above the old best height.
		[Fact]
		public void TowerScoresOnlyAboveTheBestHeightAfterAFall()
		{
			StartRound("Tower");
			Drops(2);
			GameObject frog = Tap();
			frog.transform.position = Vector3.zero;
			frog.GetComponent<Rigidbody>().velocity = new Vector3(0, -1, 0);
			Host.RunSeconds(2);
			Assert.Equal(2, GameObject.FindGameObjectsWithTag("Bamboo").Length);
			Drops(2);
			Assert.Equal(2, Score);
			Drops(1);
			Assert.Equal(3, Score);
		}

		// J11: a downward swipe is ignored, a frog stopping before the first flag scores nothing, one stopping past
		// the 3-point flag scores 3; the robot scores too; time out -> SubTotal.
		[Fact]
		public void PushRoundScoresTheLastFlagPassedAndEndsInSubTotal()
		{
			StartRound("Push");
			Assert.NotNull(Swipe(900, 300, 0).GetComponent<PushFrog>());
			Swipe(300, 900, 1);
			Assert.Equal(0, Score);
			Swipe(300, 900, 6.5f);
			Assert.Equal(3, Score);
			Assert.True(Host.RunUntil(() => Scene == "SubTotal", 70));
			Assert.True(Utils.GetRobotPlayer().GetScore(0) > 0);
		}

		// Own item 5 (a returning player owns one): the next flag scores x3 and a star marks it; the item is used up.
		[Fact]
		public void PushItemFiveTriplesTheFlagScore()
		{
			Program.Start("Home");
			ParseUser me = new ParseUser { Username = QuariroUtils.userId, Password = "1234" };
			me.SignUpAsync().Wait();
			new ParseObject("Item") { ["owner"] = me, ["type"] = 5, ["count"] = 1 }.SaveAsync().Wait();
			SignedIn();
			Host.RunFrames(5);
			StartRound("Push", false);
			Host.Invoke(() => GameObject.Find("GameItem").GetComponent<Button>().onClick.Invoke());
			Swipe(300, 900, 6.5f);
			Assert.Equal(9, Score);
			Assert.Equal(6f, GameObject.Find("Star(Clone)").transform.position.z);
			Assert.Empty(new ParseQuery<ParseObject>("Item").WhereGreaterThanOrEqualTo("count", 1).FindAsync().Result);
		}
	}
}
