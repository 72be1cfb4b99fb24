/*
 * Defines item 3, a positive item priced at 1000 that is marked local-only and fits every game.
 * Because of that flag, ItemObject.RandomPick skips it online and accepts it in local mode
 * whatever the game name.
 */
using UnityEngine;

namespace Quariro.BambooBattle.Item
{
    public class TypeLocalExtendLife : AbstractType
    {
        public const int ID = 3;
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
                return "item_local_extend_life";
            }
        }

        public override string useItemDescriptionKey
        {
            get
            {
                return "item_use_local_extend_life";
            }
        }

        public override bool IsGameCompatible(string name)
        {
            // Accepts any name, including null.
            return true;
        }

        public override bool isForLocalGameOnly
        {
            get
            {
                // Overrides the base default of false; this flag is what ties the item to local
                // mode.
                return true;
            }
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
