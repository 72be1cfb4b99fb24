/*
 * Defines item 7, a positive item priced at 1000 for the Poker game, so it is the one an online
 * positive pick returns for Poker.
 */
using UnityEngine;

namespace Quariro.BambooBattle.Item
{
    public class TypePokerMaxScore : AbstractType
    {
        public const int ID = 7;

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
                return "item_poker_max_score";
            }
        }

        public override string useItemDescriptionKey
        {
            get
            {
                return "item_use_poker_max_score";
            }
        }

        public override bool IsGameCompatible(string name)
        {
            // Returns true only for exactly Poker; a different case or null is rejected.
            return string.Compare("Poker", name) == 0;
        }

        public override bool isPositive
        {
            get
            {
                return true;
            }
        }
    }
}
