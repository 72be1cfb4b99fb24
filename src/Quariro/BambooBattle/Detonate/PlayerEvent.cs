using Quariro.BambooBattle.Network;

namespace Quariro.BambooBattle.Detonate
{
	/// <summary>
	/// Detonate's names for player event ids and for the item ids carried in "#" of a use-item event.
	/// </summary>
	public static class PlayerEvent
	{
		public const int TYPE_START_GAME = UserPlayerEvent.EVENT_GAME_STARTED;
		public const int TYPE_END_GAME = UserPlayerEvent.EVENT_GAME_STOPPED;
		public const int USER_ITEM_SHOW_COIN = Item.TypeDetonateCoins.ID;
		public const int USER_ITEM_GIFT_BOMB = Item.TypeDetonateBombs.ID;
	}
}
