/*
 * Defines item 5, a positive item priced at 1000 for the Push game, so it is the one an online
 * positive pick returns for Push.
 */
using UnityEngine;

namespace Quariro.BambooBattle.Item
{
    public class TypePushMaxScore : AbstractType
    {

        public const int ID = 5;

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
                return "item_push_score_max";
            }
        }

        public override string useItemDescriptionKey
        {
            get
            {
                return "item_use_push_score_max";
            }
        }

        public override bool IsGameCompatible(string name)
        {
            // Returns true only for exactly Push; push or a null name is rejected.
            return string.Compare("Push", name) == 0;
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
