/*
 * Defines item 9, a positive item priced at 1000 that fits only the game named Cave, along with
 * its description and use-description text keys.
 */
using UnityEngine;
using Quariro.BambooBattle.Item;

namespace Quariro.BambooBattle.Item
{
    public class TypeCaveFrog : AbstractType
    {
        public const int ID = 9;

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
                return "item_cave_frog";
            }
        }

        public override string useItemDescriptionKey
        {
            get
            {
                return "item_use_cave_frog";
            }
        }

        public override bool IsGameCompatible(string name)
        {
            // string.Compare returns 0 only for an equal string. A different case such as cave, or
            // a null name, makes the item incompatible.
            return string.Compare("Cave", name) == 0;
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
