using System.Collections.Generic;
using System.Linq;
using Example;
using Parse;
using Quariro.BambooBattle;
using Quariro.BambooBattle.Cave;
using Quariro.BambooBattle.Cloud;
using Quariro.BambooBattle.Detonate;
using Quariro.BambooBattle.Network;
using Quariro.BambooBattle.Poker;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Game.Tests.World;
using CaveTarget = Quariro.BambooBattle.Cave.TargetController;
using DetonateTarget = Quariro.BambooBattle.Detonate.TargetController;

namespace Game.Tests
{
	[Collection("World")]
	public class GamesTests
	{
		// The scene started on its own (GameDebugger hosts a standalone round against the robot) until play begins.
		static GameUser Play(string game)
		{
			Config.isLocalGameMode = false;
			Config.isOfflineBattle = false;
			Program.Start(game);
			Assert.True(Host.RunUntil(() => Utils.GetGameStates().GetState() == GameStates.STATE_STARTED, 10));
			return Utils.GetGameUser();
		}

		static void Tap(Collider target = null)
		{
			Physics.pointerTarget = target;
			Input.mousePosition = new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
			Input.mouseButtonsDown.Add(0);
			Host.RunFrame();
			Input.Clear();
			Physics.pointerTarget = null;
		}

		static string PlayerScore => GameObject.Find("PlayerScore").GetComponent<Text>().text;

		// What the player sees: the cards turned so far, and whether the last one shows the number being counted.
		static int Shown => GameObject.Find("CardGenerator").GetComponent<CardGenerator>().GetCards().Count(c => c.GetComponent<CardTurn>() == null || c.GetComponent<CardTurn>().turn);

		static bool MatchShowing()
		{
			int shown = Shown;
			CardController top = shown == 0 ? null : GameObject.Find("CardGenerator").GetComponent<CardGenerator>().GetCards()[shown - 1];
			return top != null && top.GetCardNumber() == (shown - 1) % CardGenerator.numberOfCardEachType + 1 && top.GetCardType() != CardNumber.GHOST_TYPE;
		}

		static CaveTarget CaveTargetUp(bool lizard, CaveTarget besides = null) =>
			Object.FindObjectsOfType<CaveTarget>().FirstOrDefault(t => !t.isDown && t != besides && (t.score < 0) == lizard);

		// J12: a slap on a match that comes first scores 3; a slap on a card that is no match costs 2.
		[Fact]
		public void PokerSlapsScoreMatchesAndCostWrongSlaps()
		{
			GameUser me = Play("Poker");
			int shown = 0;
			for (int i = 0; i < 2; i++)
			{
				Assert.True(Host.RunUntil(() => Shown > shown && MatchShowing(), 30));
				shown = Shown;
				Tap();
			}
			Host.RunSeconds(0.2f);
			Assert.Equal("6", PlayerScore);
			Assert.True(Host.RunUntil(() => Shown > shown && !MatchShowing(), 5));
			Host.RunSeconds(0.3f);
			Tap();
			Assert.Equal("4", PlayerScore);
			Assert.Equal(4, me.GetScore(0));
			Assert.True(Host.RunUntil(() => GameObject.Find("OtherScore").GetComponent<Text>().text != "0", 30));
		}

		class Broadcast : EventBroadcaster
		{
			public readonly List<JSONClass> Sent = new List<JSONClass>();

			public void BroadcastEvent(JSONClass me, NetworkEvent.QosType type) => Sent.Add(me);
		}

		// J12 rule: when both slap a match, the faster side gets 3 and the slower 1. Offline the first slap resolves
		// the card at once (the side yet to slap gets 0), and a later slap does not resolve it again.
		[Theory]
		[InlineData(false, 1)]
		[InlineData(true, 0)]
		public void PokerServerGivesTheFasterSlapThreeAndTheSlowerOne(bool offline, int slower)
		{
			Config.isLocalGameMode = false;
			Config.isOfflineBattle = offline;
			Host.Reset();
			Broadcast sent = new Broadcast();
			Host.Invoke(() =>
			{
				PokerGameServer server = new GameObject("Master").AddComponent<PokerGameServer>();
				server.SetEventBroadcaster(sent);
				foreach (bool isServer in new[] { false, true })
				{
					UserPlayerEvent slap = new UserPlayerEvent(6);
					slap["#"].AsInt = 4;
					slap["time"].AsFloat = isServer ? 0.5f : 0.25f;
					server.OnPlayerEvent(slap, isServer);
				}
			});
			Config.isOfflineBattle = false;
			JSONClass result = Assert.Single(sent.Sent, e => e["."].AsInt == 2);
			Assert.Equal(slower, result["("].AsInt);
			Assert.Equal(3, result[")"].AsInt);
		}

		// J13 rule: a pause and a resume of the round within one interval leave one target loop, and its ids go on.
		[Fact]
		public void CaveServerResumedAtOnceKeepsOneLoopAndNewIds()
		{
			Host.Reset();
			Broadcast sent = new Broadcast();
			CaveGameServer server = null;
			Host.Invoke(() =>
			{
				server = new GameObject("Master").AddComponent<CaveGameServer>();
				server.SetEventBroadcaster(sent);
			});
			Host.RunFrame();
			Host.Invoke(() =>
			{
				foreach (int m in new[] { UserPlayerEvent.EVENT_GAME_STARTED, UserPlayerEvent.EVENT_GAME_STOPPED, UserPlayerEvent.EVENT_GAME_STARTED })
				{
					server.OnPlayerEvent(new UserPlayerEvent(m), true);
				}
			});
			Host.RunSeconds(2);
			Assert.Equal(new[] { 0, 1, 2 }, sent.Sent.Select(e => e["#"].AsInt));
		}

		// J13: a tap on a frog scores by reaction (3 at once, 2 after half a second); a lizard costs 2.
		[Fact]
		public void CaveHitsScoreByReactionAndLizardsCost()
		{
			GameUser me = Play("Cave");
			Assert.True(Host.RunUntil(() => CaveTargetUp(false) != null, 5));
			CaveTarget first = CaveTargetUp(false);
			Tap(first.GetComponent<Collider>());
			Assert.Equal("3", PlayerScore);
			Assert.True(Host.RunUntil(() => CaveTargetUp(false, first) != null, 5));
			Host.RunSeconds(0.6f);
			Tap(CaveTargetUp(false, first).GetComponent<Collider>());
			Assert.Equal("5", PlayerScore);
			Assert.True(Host.RunUntil(() => CaveTargetUp(true) != null, 50));
			Tap(CaveTargetUp(true).GetComponent<Collider>());
			Assert.Equal(3, me.GetScore(0));
		}

		static DetonateTarget Falling(bool bomb) =>
			Object.FindObjectsOfType<DetonateTarget>().FirstOrDefault(t => (t.GetComponentInChildren<TPHelper>().textureName == "Bomb.png") == bomb);

		// J14: the frog catching a coin scores 3; catching a bomb costs 2 and burns the frog.
		[Fact]
		public void DetonateCatchesCoinsAndBurnsOnBombs()
		{
			GameUser me = Play("Detonate");
			GameObject frog = GameObject.Find("Frog");
			foreach (bool bomb in new[] { false, true })
			{
				Assert.True(Host.RunUntil(() => Falling(bomb) != null, 20));
				Host.RunFrame();
				DetonateTarget target = Falling(bomb);
				Host.Invoke(() => target.gameObject.BroadcastMessage("OnCollisionEnter", new Collision(frog)));
			}
			Assert.Equal(1, me.GetScore(0));
			Assert.Equal("frog_boom.png", frog.GetComponent<TPHelper>().textureName);
		}

		// J14 robot: told to lose the turn, the robot leaves the coins alone while the player has scored nothing.
		[Fact]
		public void DetonateRobotPlayingToLoseTakesNoCoins()
		{
			Play("Detonate");
			Host.Invoke(() => Object.FindObjectOfType<DetonateGameRobot>().StartGame(0, false));
			Host.RunSeconds(10);
			Assert.Equal(0, Utils.GetRobotPlayer().GetScore(0));
		}

		// J28: an owned Cave frog item, used once the round runs, fills every hole with frogs and is used up; the
		// opponent's client 1.100 is newer than 1.37, so it takes items. When it ends its frogs go down as no misses:
		// the master then awaits answers only for the targets it sent.
		[Fact]
		public void UsingAnItemSendsItsEventAndUsesItUp()
		{
			Config.isLocalGameMode = false;
			Config.isOfflineBattle = false;
			Program.Start("SelectBet");
			SignedIn();
			ParseObject item = new ParseObject("Item") { ["owner"] = Utils.GetGameUser().parseObject, ["type"] = 9, ["count"] = 2 };
			item.SaveAsync().Wait();
			// The app starts again: the stored player signs in and loads the item, then opens the Cave.
			Host.Reset();
			Host.LoadScene("SelectBet");
			SignedIn();
			Host.RunFrames(5);
			Utils.GetGameUser().oppUserObject = new ParseObject("_User") { ["score"] = 0, ["bundleVersion"] = "1.100-200" };
			Host.LoadScene("Cave");
			Assert.True(Host.RunUntil(() => Utils.GetGameStates().GetState() == GameStates.STATE_STARTED, 10));
			Host.Invoke(() => GameObject.Find("GameItem").GetComponent<Button>().onClick.Invoke());
			Host.RunFrames(3);
			Assert.Equal(9, Object.FindObjectsOfType<CaveTarget>().Count(t => !t.isDown));
			Assert.Equal(1, new ParseQuery<ParseObject>("Item").GetAsync(item.ObjectId).Result.Get<int>("count"));
			Host.RunSeconds(5.5f);
			CaveGameServer server = Object.FindObjectOfType<CaveGameServer>();
			IEnumerable<int> Ids(string map) => ((System.Collections.IDictionary)typeof(CaveGameServer)
				.GetField(map, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(server)).Keys.Cast<int>();
			Assert.Empty(Ids("mSyncMap").Except(Ids("mTargetMap")));
		}
	}
}
