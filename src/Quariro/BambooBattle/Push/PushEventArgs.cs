namespace Quariro.BambooBattle.Push
{
	/// <summary>
	/// The item id, in "#" of a use-item event, that puts up the wall.
	/// </summary>
	public static class PushEventArgs
	{
		public const int HIT_WALL_EVENT = Item.TypePushWall.ID;
	}
}
