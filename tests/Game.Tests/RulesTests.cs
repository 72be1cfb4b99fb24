/*
 * These tests cover two pieces of plumbing: the binary form that network events use, checked as a
 * round trip through Utils.SerializeToBinary and Utils.DeserializeToJSONClass, and
 * MainActionQueue, which holds work that a Parse continuation hands it until the next frame's
 * Update.
 */
using Example;
using Parse;
using Quariro.BambooBattle;
using Quariro.BambooBattle.Network;
using Quariro.Unity;
using SimpleJSON;
using UnityEngine;
using Xunit;
using static Game.Tests.World;

namespace Game.Tests
{
	[Collection("World")]
	public class RulesTests
	{
		// Every network event crosses as SimpleJSON's binary form: nested data, numbers and texts survive.
		[Fact]
		public void GameEventSurvivesTheBinaryForm()
		{
			UserPlayerEvent sent = new UserPlayerEvent(UserPlayerEvent.EVENT_USER_READY);
			sent[JSONShortKeys.NAME_SCENE] = "Poker";
			// The card is stored as the string "12" and still reads back with AsInt as 12.
			sent[JSONShortKeys.SceneData]["cards"].AsArray.Add(new JSONData("12"));
			sent[JSONShortKeys.SceneData]["ratio"].AsFloat = 0.75f;
			sent[JSONShortKeys.NAME_ID].AsInt = -3;
			JSONClass got = Utils.DeserializeToJSONClass(Utils.SerializeToBinary(sent));
			Assert.Equal(UserPlayerEvent.EVENT_USER_READY, got[JSONShortKeys.NAME_EVENT_ID].AsInt);
			Assert.Equal("Poker", got[JSONShortKeys.NAME_SCENE].Value);
			Assert.Equal(12, got[JSONShortKeys.SceneData]["cards"][0].AsInt);
			Assert.Equal(0.75f, got[JSONShortKeys.SceneData]["ratio"].AsFloat);
			Assert.Equal(-3, JSONShortKeys.GetId(got));
			// A key that was never set compares equal to null, so the round trip adds no time key.
			Assert.True(got[JSONShortKeys.TimeKey] == null);
		}

		// A Parse continuation hands its work to the main queue, which runs it in the next frame's Update.
		[Fact]
		public void ActionQueuedFromAParseContinuationRunsNextFrame()
		{
			Program.Start("Home");
			SignedIn();
			MainActionQueue queue = GameObject.FindGameObjectWithTag("Cloud").GetComponent<MainActionQueue>();
			// -1 means the callback has not run yet.
			int queuedAt = -1, ranAt = -1;
			Host.Invoke(() => ParseUser.CurrentUser.SaveAsync().ContinueWith(t =>
			{
				queuedAt = Time.frameCount;
				queue.InvokeLater(() => ranAt = Time.frameCount);
			}));
			// Just after Invoke the queued action has not run; it waits for an Update.
			Assert.Equal(-1, ranAt);
			Host.RunFrames(2);
			// The action runs exactly one frame after the continuation queued it.
			Assert.Equal(queuedAt + 1, ranAt);
		}
	}
}
