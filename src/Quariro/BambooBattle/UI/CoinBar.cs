/*
 * Coin counter bar showing the user's coins. A SelectBet message hands the bet to the base bar's
 * SpendNumber and records it as spent. AddCoins applies a signed result, refreshes the bar and
 * saves the user.
 */
using Quariro.BambooBattle.Cloud;
using Quariro.Unity;
using Parse;
using UnityEngine;
using UnityEngine.UI;

namespace Quariro.BambooBattle.UI {
    public class CoinBar : NumberBar {
        protected override int property
        {
            get
            {
                return mGameUser.coins;
            }
        }

        private void SelectBet(int coin)
        {
            SpendNumber(coin);
            mGameUser.spentCoins = coin;
        }

        private void AddCoins(int coin)
        {
            if (mGameUser == null)
            {
                mGameUser = Utils.GetGameUser();
            }

            // Negative amounts, such as a lost bet, subtract.
            mGameUser.coins += coin;

            UpdateNumber();

            Debug.Log("Add coins: " + coin);
            mGameUser.Save();
        }
    }
}
