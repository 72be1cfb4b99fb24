namespace Quariro.BambooBattle.Cloud
{
	/// <summary>
	/// The user's "state" field under the name FriendListController reads; the value is GameUser's.
	/// </summary>
	public enum UserState
	{
		USER_STATE_IDLE = GameUser.STATE_MENU
	}
}
