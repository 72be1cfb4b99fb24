/*
 * Defines item 8, a negative item priced at 1000 for the Cave game. Its Duration constant of 5 is
 * separate from the inherited duration property, which also returns 5.
 */
using UnityEngine;
using Quariro.BambooBattle.Item;

namespace Quariro.BambooBattle.Item
{
    public class TypeCaveLizard : AbstractType
    {
        public const int ID = 8;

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
                return "item_cave_lizzard";
            }
        }

        public override string useItemDescriptionKey {
            get {
                return "item_use_cave_lizzard";
            }
        }

        public override bool IsGameCompatible(string name)
        {
            // The match is exact and case-sensitive, so cave or a null name returns false.
            return string.Compare("Cave", name) == 0;
        }

        public override bool isPositive {
            get {
                return false;
            }
        }
    }
}
