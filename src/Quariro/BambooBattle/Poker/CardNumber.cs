/*
 * Picks and loads the face texture for one card. SetNumber stores the number and type, builds a
 * file name and applies it to the TPHelper on the child named Down; the getters return the stored
 * values.
 */
using UnityEngine;
using Quariro.Unity;

namespace Quariro.BambooBattle.Poker
{
    public class CardNumber : MonoBehaviour
    {
        public const int GHOST_TYPE = 4;

        private int cardNumber;
        private int type;

        public void SetNumber(int number, int localType)
        {
            string fileName;
            TPHelper helper = QuariroUtils.FindDescendant(gameObject, "Down").GetComponent<TPHelper>();

            type = localType;
            cardNumber = number;

            if (type == GHOST_TYPE)
            {
                fileName = "ghost";
            }
            else
            {
                // Only the file suffix is shifted by one, and the stored type keeps the caller's
                // value. For example, number 10 with type 2 gives "103", and number 1 with type 0
                // gives "A1".
                localType++;

                if (number == 1)
                {
                    fileName = "A" + localType;
                }
                else
                {
                    fileName = number + "" + localType;
                }
            }
            QuariroUtils.SetTexture(helper, "Cards/" + fileName + ".png", "Poker/poker", 15);
        }

        public int GetNumber()
        {
            return cardNumber;
        }

        public int GetCardType()
        {
            return type;
        }
    }
}
