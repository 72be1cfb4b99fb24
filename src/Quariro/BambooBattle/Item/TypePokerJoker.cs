/*
 * Defines item 6, a negative item priced at 1000 that fits only the game named Poker. It also
 * declares its own Duration constant of 5.
 */
using UnityEngine;

namespace Quariro.BambooBattle.Item
{
    public class TypePokerJoker : AbstractType
    {
        public const int ID = 6;

        public const float Duration = 5;

        public override int id
        {
            get
            {
                return ID;
            }
        }

        public override int price
        {
            get
            {
                return 1000;
            }
        }

        public override string descriptionKey
        {
            get
            {
                return "item_poker_joker";
            }
        }

        public override string useItemDescriptionKey
        {
            get
            {
                return "item_use_poker_joker";
            }
        }

        public override bool IsGameCompatible(string name)
        {
            // Exact, case-sensitive comparison with Poker; poker or a null name gives false.
            return string.Compare("Poker", name) == 0;
        }

        public override bool isPositive
        {
            get
            {
                return false;
            }
        }
    }
}
