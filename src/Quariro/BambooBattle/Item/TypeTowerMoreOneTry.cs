/*
 * Defines item 2, a positive item priced at 1000 for the Tower game. It uses the key
 * item_tower_more_one_try for both of its text keys.
 */
using UnityEngine;

namespace Quariro.BambooBattle.Item
{
    public class TypeTowerMoreOneTry : AbstractType
    {

        public const int ID = 2;

        public const float Duration = 5f;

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
                return "item_tower_more_one_try";
            }
        }

        public override string useItemDescriptionKey
        {
            get
            {
                return "item_tower_more_one_try";
            }
        }

        public override bool IsGameCompatible(string name)
        {
            // string.Compare yields 0 only for exactly Tower, so tower or a null name is
            // incompatible.
            return string.Compare("Tower", name) == 0;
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
