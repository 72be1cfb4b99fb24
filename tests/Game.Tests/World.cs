using Quariro.BambooBattle;
using Quariro.BambooBattle.Cloud;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// What every test waits on first: the device user's sign-in.
	public static class World
	{
		// Runs frames until the device user has signed in (5 s at most).
		public static GameUser SignedIn()
		{
			Assert.True(Host.RunUntil(() => Utils.GetGameUser() != null && Utils.GetGameUser().isLogin, 5));
			return Utils.GetGameUser();
		}
	}
}
