namespace Quariro.BambooBattle.Network
{
	/// <summary>
	/// A player whose score per turn can be shown (UserPlayer, RobotPlayer).
	/// </summary>
	public interface IPlayer
	{
		int turnIndex { get; }
		int GetScore(int turnIndex);
	}
}
