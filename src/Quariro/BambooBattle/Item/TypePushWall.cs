/*
 * Defines item 4, a negative item priced at 1000 for the Push game. It also declares its own
 * Duration constant of 5.
 */
using UnityEngine;

namespace Quariro.BambooBattle.Item
{
    public class TypePushWall : AbstractType
    {

        public const int ID = 4;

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
                return "item_push_wall";
            }
        }

        public override string useItemDescriptionKey
        {
            get
            {
                return "item_use_push_wall";
            }
        }

        public override bool IsGameCompatible(string name)
        {
            // Exact, case-sensitive match against Push; a lowercase name or null gives false.
            return string.Compare("Push", name) == 0;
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
