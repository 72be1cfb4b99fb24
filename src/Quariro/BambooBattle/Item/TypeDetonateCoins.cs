/*
 * Defines item 10, a positive item priced at 1000 for the Detonate game, making it the positive
 * counterpart that RandomPick pairs with item 11.
 */
using UnityEngine;
using Quariro.BambooBattle.Item;

namespace Quariro.BambooBattle.Item {
    public class TypeDetonateCoins : AbstractType
    {
        public const int ID = 10;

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
                return "item_detonate_coins";
            }
        }

        public override string useItemDescriptionKey
        {
            get
            {
                return "item_use_detonate_coins";
            }
        }

        public override bool IsGameCompatible(string name)
        {
            // Exact, case-sensitive match: detonate or a null name makes this return false.
            return string.Compare("Detonate", name) == 0;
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
