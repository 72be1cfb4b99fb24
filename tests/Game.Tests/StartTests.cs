using Quariro.BambooBattle;
using Xunit;

namespace Game.Tests
{
	public class StartTests
	{
		[Fact]
		public void ScoreChangeFollowsTheGamesRule()
		{
			Assert.True(Utils.GetScoreChange(1000, 1000, 2, 1) > 0);
		}
	}
}
