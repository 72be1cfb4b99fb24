/*
 * Defines item 11, a negative item priced at 1000 that fits only the game named Detonate. It also
 * declares a Duration constant of 5, kept apart from the inherited duration property.
 */
using UnityEngine;
using Quariro.BambooBattle.Item;

namespace Quariro.BambooBattle.Item
{
    public class TypeDetonateBombs : AbstractType
    {
        public const int ID = 11;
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
                return "item_detonate_bombs";
            }
        }

        public override string useItemDescriptionKey
        {
            get
            {
                return "item_use_detonate_bombs";
            }
        }

        public override bool IsGameCompatible(string name)
        {
            // string.Compare gives 0 only for exactly Detonate; a lowercase variant or a null name
            // is rejected.
            return string.Compare("Detonate", name) == 0;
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
