/*
 * These tests cover friend invitations, offline battles and robot players, with both users' rows
 * kept in Parse classes. Other builds an unsaved opponent that SignIn signs up before the game's
 * own sign-in, and it can also prepare this device's account with a friend relation. Loaded
 * records every scene that Host loads; it is cleared at set points so that scene order can be
 * checked. Pushes are sent and read through ParsePush on channels named "user_" plus an objectId.
 * Each test then checks the stored MatchRoom or OfflineMatch rows, the last push to a user, coins
 * and score.
 */
using System.Collections.Generic;
using System.Linq;
using Example;
using Parse;
using Quariro.BambooBattle;
using Quariro.BambooBattle.Cloud;
using Quariro.BambooBattle.UI;
using Quariro.BambooBattle.UI.Dialog;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using static Game.Tests.World;

namespace Game.Tests
{
	// J19–J24: invitations, offline battles and push, with the other user's rows stored in the Parse replacement.
	[Collection("World")]
	public class InvitesTests
	{
		/// <summary>
		/// Static and shared by every test in the class, so it is cleared and never recreated.
		/// </summary>
		static readonly List<string> Loaded = new List<string>();

		static InvitesTests()
		{
			// A static constructor runs once per type, so the handler is added only once; adding
			// it per test would record each load several times.
			Host.SceneLoaded += Loaded.Add;
		}

		// Starts the game with the other user stored, and this device's account as the other's friend if asked, then
		// waits for the sign-in.
		static GameUser SignIn(ParseUser other, bool friend = false)
		{
			Program.Start("Home");
			// Cleared right after Program.Start, so the list holds only loads from here on.
			Loaded.Clear();
			Config.isOfflineBattle = false;
			Config.playerDisplayName = "Me";
			// The sign-up must already be complete when it returns; the test fails at once and
			// does not wait.
			Assert.True(other.SignUpAsync().IsCompletedSuccessfully);
			if (friend)
			{
				// The device account is created ahead of time with the device id and the default
				// password, so the game's sign-in finds it and its friends relation already holds
				// a Friends row that points at the other user.
				ParseUser me = new ParseUser { Username = SystemInfo.deviceUniqueIdentifier, Password = GameUser.DEFAULT_PASSWORD };
				Assert.True(me.SignUpAsync().IsCompletedSuccessfully);
				me.GetRelation<ParseObject>("friends").Add(Save(new ParseObject("Friends") { ["user"] = other }));
				Save(me);
			}
			SignedIn();
			Host.RunFrames(5);
			return Utils.GetGameUser();
		}

		static ParseUser Other(string name, bool robot = false)
		{
			// Returned unsaved; SignIn signs it up, so the same object gets its ObjectId there.
			ParseUser user = new ParseUser { Username = name, Password = "1234" };
			user["displayName"] = name;
			user["score"] = 100;
			user["coin"] = 1000;
			user["numBattles"] = 4;
			user["winBattles"] = 2;
			user["winingStreak"] = 0;
			user["lastScoreChanged"] = 0;
			user["icon"] = 0;
			user["state"] = 1;
			user["networkProtocolVersion"] = Config.networkProtocolVersion;
			if (robot)
			{
				user["isRobot"] = true;
			}
			return user;
		}

		static ParseObject Save(ParseObject row)
		{
			Assert.True(row.SaveAsync().IsCompletedSuccessfully);
			return row;
		}

		// A push from the other user's device to this one.
		static void PushToMe(GameUser me, Dictionary<string, object> data)
		{
			// The channel matches the "user_" channel that J24 finds on the stored installation,
			// so the game receives the push.
			Host.Invoke(() => new ParsePush { Channels = new[] { "user_" + me.objectId }, Data = data }.SendAsync());
			Host.RunFrames(5);
		}

		/// <summary>
		/// Takes the latest push to that user's channel; Last throws InvalidOperationException if
		/// none was sent.
		/// </summary>
		static IDictionary<string, object> LastPushTo(ParseObject user) => ParsePush.Sent.Last(p => p.Channels.Contains("user_" + user.ObjectId)).Data;

		static T Find<T>(string name) => GameObject.Find(name).GetComponent<T>();

		static void Click(string name)
		{
			Host.Invoke(() => GameObject.Find(name).GetComponent<Button>().onClick.Invoke());
			Host.RunFrames(5);
		}

		static List<ParseObject> Rows(string cls) => new ParseQuery<ParseObject>(cls).FindAsync().Result.ToList();

		static string Scene => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;

		static void FriendList()
		{
			// Loaded is cleared after the FriendList scene loads, so it then holds only scenes
			// that the invite flow opens.
			Host.LoadScene("FriendList");
			Host.RunFrames(5);
			Loaded.Clear();
		}

		// Taps the fight button of the friend's row, then the 100 chip, and confirms.
		static void InviteWithBet(System.Action dialogShown = null)
		{
			OpenInviteDialog();
			dialogShown?.Invoke();
			Click("Coin100");
			Click("FightButton");
			Host.RunSeconds(1.5f);
		}

		static void OpenInviteDialog()
		{
			// The row's action button reacts to OnPointerUp through PointerClickController and is
			// not a Button; GameObject.Find takes the first active "actionButton".
			Host.Invoke(() => GameObject.Find("actionButton").GetComponent<PointerClickController>().OnPointerUp(new PointerEventData()));
			Host.RunFrames(5);
		}

		/// <summary>
		/// A chip is locked when its "Lock" child is active.
		/// </summary>
		static bool Locked(string chip) => GameObject.Find(chip).transform.Find("Lock").gameObject.activeSelf;

		static ParseObject OfflineMatch(ParseObject host, ParseObject client, int state, params int[] clientScores)
		{
			// Host scores are 10 in each of three games at a bet of 100.
			ParseObject match = new ParseObject("OfflineMatch") { ["hostUser"] = host, ["clientUser"] = client, ["state"] = state, ["coins"] = 100, ["games"] = new List<object> { "Tower", "Push", "Cave" }, ["hostScores"] = new List<object> { 10, 10, 10 } };
			if (clientScores.Length > 0)
			{
				match["clientScores"] = clientScores.Cast<object>().ToList();
				// hostGetScore is only set with client scores; J23 expects exactly this 12 to be
				// added to the host's score.
				match["hostGetScore"] = 12;
			}
			return Save(match);
		}

		/// <summary>
		/// An accepted room bets 200, and J20 and the robot test check that amount in coins.
		/// </summary>
		static ParseObject Room(ParseUser host, GameUser me) => Save(new ParseObject("MatchRoom") { ["hostUser"] = host, ["clientUser"] = me.parseObject, ["isInvitation"] = true, ["bet"] = 200 });

		// J19: the dialog shows the record against the friend and locks the chips above the friend's coins; the chip
		// sets the bet.
		[Fact]
		public void J19_InviteAFriendCreatesTheRoomPushesTheInviteAndStartsTheMatchOnAccept()
		{
			ParseUser ann = Other("Ann");
			ann["coin"] = 600;
			GameUser me = SignIn(ann, true);
			// The record names the user with the ordinally smaller objectId as firstUser, and
			// winBattles counts that user's wins. With 3 battles and 1 win, the dialog shows 1
			// when this player is first and 3 − 1 = 2 otherwise.
			bool meFirst = string.CompareOrdinal(me.objectId, ann.ObjectId) < 0;
			Save(new ParseObject("FriendBattleRecord") { ["firstUser"] = meFirst ? me.parseObject : ann, ["secondUser"] = meFirst ? ann : me.parseObject, ["numBattles"] = 3, ["winBattles"] = 1 });
			FriendList();
			InviteWithBet(() =>
			{
				Assert.Equal(new[] { "3", meFirst ? "1" : "2" }, new[] { Find<Text>("FriendNumBattles").text, Find<Text>("WinFriendBattles").text });
				// The friend holds 600 coins, so 100 and 500 stay open and only 1000 is locked.
				Assert.Equal(new[] { false, false, true }, new[] { "Coin100", "Coin500", "Coin1000" }.Select(Locked));
			});
			ParseObject room = Rows("MatchRoom").Single();
			Assert.Equal(ann.ObjectId, room.Get<ParseUser>("clientUser").ObjectId);
			Assert.True(room.Get<bool>("isInvitation"));
			Assert.Equal(100, room.Get<int>("bet"));
			Assert.Equal(1, LastPushTo(ann)["event"]);
			Assert.NotNull(GameObject.FindGameObjectWithTag("Invitation"));
			PushToMe(me, new Dictionary<string, object> { ["event"] = 2, ["isOk"] = true, ["invitee"] = ann.ObjectId, ["matchRoomId"] = room.ObjectId, ["clientUserId"] = ann.Username, ["name"] = "Ann" });
			Assert.Contains("Match", Loaded);
		}

		[Fact]
		public void J20_AnInvitationFoundOnResumeIsAcceptedWithAReplyPushAndTheMatch()
		{
			ParseUser bob = Other("Bob");
			GameUser me = SignIn(bob);
			ParseObject room = Room(bob, me);
			Host.Pause(true);
			Host.Pause(false);
			Host.RunFrames(5);
			Assert.Contains("Bob", Find<Text>("Title").text);
			Assert.False(Rows("MatchRoom").Single().Get<bool>("isInvitation"));
			Click("Accept");
			IDictionary<string, object> reply = LastPushTo(bob);
			Assert.Equal(2, reply["event"]);
			Assert.True((bool)reply["isOk"]);
			Assert.Equal(me.objectId, reply["invitee"]);
			Assert.Equal(room.ObjectId, reply["matchRoomId"]);
			// spentCoins equals the room's bet of 200.
			Assert.Equal(200, me.spentCoins);
			Assert.Contains("Match", Loaded);
		}

		[Fact]
		public void J21_AnUnansweredInviteTurnsIntoAnOfflineBattleWhoseScoresAreSentToTheFriend()
		{
			ParseUser ann = Other("Ann");
			GameUser me = SignIn(ann, true);
			int coins = me.coins;
			FriendList();
			InviteWithBet();
			// Thirty-two seconds with no answer turn the invite into the offline-battle offer.
			Host.RunSeconds(32);
			Assert.Contains("Ann", Find<Text>("Description").text);
			Click("Accept");
			// Waits up to 400 seconds until all three games have shown their OfflineSubTotal and
			// the send screen is up.
			Assert.True(Host.RunUntil(() => Loaded.Count(s => s == "OfflineSubTotal") == 3 && GameObject.Find("SendText") != null, 400));
			Assert.Equal("Match", Loaded[0]);
			ParseObject match = Rows("OfflineMatch").Single();
			Assert.Equal(ann.ObjectId, match.Get<ParseUser>("clientUser").ObjectId);
			Assert.Equal(0, match.Get<int>("state"));
			// The games played, in load order and without Match and OfflineSubTotal, must equal
			// the stored games list.
			Assert.Equal(Loaded.Where(s => s != "Match" && s != "OfflineSubTotal").ToArray(), match.Get<IList<object>>("games").Select(g => g.ToString()).ToArray());
			Assert.Equal(100, match.Get<int>("coins"));
			// The bet of 100 is taken from the host when the offline match is stored.
			Assert.Equal(coins - 100, me.coins);
			Assert.Equal(5, LastPushTo(ann)["event"]);
			Assert.Contains("Ann", Find<Text>("SendText").text);
			Host.RunSeconds(3);
			Click("Button");
			Assert.Equal("FriendList", Scene);
		}

		[Fact]
		public void J22_TheInviteePlaysTheOfflineMatchAgainstTheHostsScoresAndReplies()
		{
			ParseUser bob = Other("Bob");
			GameUser me = SignIn(bob);
			ParseObject match = OfflineMatch(bob, me.parseObject, 0);
			PushToMe(me, new Dictionary<string, object> { ["event"] = 5 });
			Assert.Contains("Bob", Find<Text>("Description").text);
			Click("Confirm");
			Assert.True(Host.RunUntil(() => Scene == "BattleResult", 400));
			// The invitee plays the host's three games, each followed by SubTotal, then Rank and
			// BattleResult.
			Assert.Equal(new[] { "Match", "Tower", "SubTotal", "Push", "SubTotal", "Cave", "SubTotal", "Rank", "BattleResult" }, Loaded);
			ParseObject stored = Rows("OfflineMatch").Single();
			Assert.Equal(1, stored.Get<int>("state"));
			Assert.Equal(3, stored.Get<IList<object>>("clientScores").Count);
			// Event 6 tells the host that the client's scores are stored and state is 1.
			Assert.Equal(6, LastPushTo(bob)["event"]);
		}

		[Fact]
		public void J23_TheHostGetsTheOfflineResultPaidOutAndTheRowDeleted()
		{
			ParseUser cid = Other("Cid");
			GameUser me = SignIn(cid);
			int coins = me.coins, score = me.score;
			// Client scores 5, 5 and 20 against the host's 10 each: the host wins two of three,
			// gets 200 (twice the bet of 100) and the stored hostGetScore of 12, and the row is
			// deleted.
			OfflineMatch(me.parseObject, cid, 1, 5, 5, 20);
			PushToMe(me, new Dictionary<string, object> { ["event"] = 6 });
			Assert.Contains("Cid", Find<Text>("Description").text);
			Assert.Equal("20", Quariro.Unity.QuariroUtils.FindDescendant(GameObject.Find("Game3"), "ClientScore").GetComponent<Text>().text);
			Assert.Equal(coins + 200, me.coins);
			Assert.Equal(score + 12, me.score);
			Assert.Empty(Rows("OfflineMatch"));
			Click("Button");
			Assert.Null(GameObject.Find("OfflineMatchReplyDialog(Clone)"));
		}

		// J24: an invitation that arrives after the player closed an invite dialog without fighting is shown.
		[Fact]
		public void J24_AnInvitePushOnTheUsersChannelOpensTheInvitationAndARefusalIsPushedBack()
		{
			ParseUser bob = Other("Bob");
			GameUser me = SignIn(bob, true);
			Assert.Contains("user_" + me.objectId, Rows("_Installation").Single().Get<IList<object>>("channels"));
			FriendList();
			OpenInviteDialog();
			Click("Close");
			Room(bob, me);
			PushToMe(me, new Dictionary<string, object> { ["event"] = 1 });
			Assert.NotNull(GameObject.Find("InviteeDialog(Clone)"));
			Click("Cancel");
			// The refusal goes to the inviter as a push with isOk false.
			Assert.False((bool)LastPushTo(bob)["isOk"]);
			Assert.Null(GameObject.Find("InviteeDialog(Clone)"));
		}

		// J20: a robot's invitation, accepted, is played against the robot for the bet it names.
		[Fact]
		public void ARobotsInvitationIsPlayedForItsBet()
		{
			ParseUser rob = Other("Rob", true);
			GameUser me = SignIn(rob);
			int coins = me.coins;
			ParseObject room = Room(rob, me);
			room["isRobot"] = true;
			Save(room);
			PushToMe(me, new Dictionary<string, object> { ["event"] = 1 });
			Click("Accept");
			Assert.True(Host.RunUntil(() => Scene == "BattleResult", 400));
			Host.RunSeconds(2);
			// The bet moves 200 either way, so only the size of the change is checked and not who
			// won.
			Assert.Equal(200, System.Math.Abs(me.coins - coins));
		}

		[Fact]
		public void ARobotFriendAcceptsMostInvitationsByItself()
		{
			ParseUser rob = Other("Rob", true);
			SignIn(rob, true);
			FriendList();
			// The robot accepts most invites but not all, so up to five tries are made, closing
			// the dialog after each one that does not lead to Match.
			for (int i = 0; i < 5 && !Loaded.Contains("Match"); i++)
			{
				InviteWithBet();
				Host.RunSeconds(3);
				if (!Loaded.Contains("Match"))
				{
					Click("Close");
				}
			}
			// A robot friend gets no push; it answers by itself.
			Assert.DoesNotContain(ParsePush.Sent, p => p.Channels.Contains("user_" + rob.ObjectId));
			Assert.True(Host.RunUntil(() => Loaded.Count > 1, 10));
			Assert.Equal(new[] { "Match", Scene }, Loaded);
			Assert.Contains(Scene, new[] { "Tower", "Push", "Poker", "Cave", "Detonate" });
		}

		[Fact]
		public void RejectingAnOfflineMatchMarksItRejected()
		{
			ParseUser bob = Other("Bob");
			GameUser me = SignIn(bob);
			OfflineMatch(bob, me.parseObject, 0);
			PushToMe(me, new Dictionary<string, object> { ["event"] = 5 });
			Click("Reject");
			// State 2 marks the match as rejected, and the player goes back to Home.
			Assert.Equal(2, Rows("OfflineMatch").Single().Get<int>("state"));
			Assert.Equal("Home", Scene);
		}

		[Fact]
		public void AnOfflineMatchWithFewerThanThreeGamesIsDeletedNotShown()
		{
			ParseUser bob = Other("Bob");
			GameUser me = SignIn(bob);
			ParseObject match = OfflineMatch(bob, me.parseObject, 0);
			match["games"] = new List<object> { "Tower", "Push" };
			Save(match);
			PushToMe(me, new Dictionary<string, object> { ["event"] = 5 });
			// With only two games the row is deleted and no dialog opens.
			Assert.Empty(Rows("OfflineMatch"));
			Assert.Null(Object.FindObjectOfType<OfflineMatchDialogController>());
		}

		[Fact]
		public void ARejectedOfflineMatchRefundsTheHostsBet()
		{
			ParseUser cid = Other("Cid");
			GameUser me = SignIn(cid);
			int coins = me.coins;
			OfflineMatch(me.parseObject, cid, 2);
			PushToMe(me, new Dictionary<string, object> { ["event"] = 6 });
			Assert.Contains("Cid", Find<Text>("Text").text);
			// Refusal state 2 returns the host's bet of 100.
			Assert.Equal(coins + 100, me.coins);
			Assert.Empty(Rows("OfflineMatch"));
		}

		[Fact]
		public void ABrokenOfflineMatchCountsAsAWinForTheHost()
		{
			ParseUser cid = Other("Cid");
			GameUser me = SignIn(cid);
			int coins = me.coins, score = me.score;
			OfflineMatch(me.parseObject, cid, 3, 50, -1, -1);
			PushToMe(me, new Dictionary<string, object> { ["event"] = 6 });
			// A -1 client score shows as "-"; with state 3 the host is paid 200 even though the
			// client's 50 beat 10 in the first game.
			Assert.Equal("-", Quariro.Unity.QuariroUtils.FindDescendant(GameObject.Find("Game3"), "ClientScore").GetComponent<Text>().text);
			Assert.Equal(coins + 200, me.coins);
			// The score change comes from Utils.GetScoreChange with the bet 100 and the 1 and 0
			// that count it as a host win.
			Assert.Equal(score + Utils.GetScoreChange(score, 100, 1, 0), me.score);
		}
	}
}
