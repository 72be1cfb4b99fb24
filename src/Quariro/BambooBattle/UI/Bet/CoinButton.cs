/*
 * One bet amount on the bet screen. Its cost is parsed from the child Text's label. The button is
 * enabled only when the user's coins cover that cost, and, when inviting, the opponent's coins
 * too. Disabled buttons show a gray icon and a lock. Toggle broadcasts SelectBet with the cost to
 * the Panel object and to the Invitation-tagged object. Every CoinButton that receives it shows
 * its accept cover only when the amount equals its own cost.
 */
using Quariro.BambooBattle.Cloud;
using Quariro.Unity;
using Quariro.Unity.Audio;
using UnityEngine;
using UnityEngine.UI;


namespace Quariro.BambooBattle.UI.Bet {
    public class CoinButton : GameBehaviour {
        private GameObject mBackground;
        private GameObject mAccept;
        private GameObject mLockIcon;
        private int mCost;
        private bool mSelected;
        private AudioEffectPlayer mAudioEffectPlayer;
        private bool mEnabled;
        
        protected override void ReadyStart()
        {
            mGameUser = Utils.GetGameUser();
            mAudioEffectPlayer = GetComponent<AudioEffectPlayer>();
            mBackground = gameObject.FindDescendant("cover_coin");
            mAccept = gameObject.FindDescendant("AcceptCover");
            mLockIcon = gameObject.FindDescendant("Lock");
            // The label must hold a plain integer; int.Parse throws on anything else.
            mCost = int.Parse(gameObject.FindDescendant("Text").GetComponent<Text>().text);

            mAccept.SetActive(false);

            if (mGameUser.state == GameUser.STATE_INVITING)
            {
                // Read with Get and no key check, so the opponent object must carry a coin field
                // while inviting.
                var remoteCoins = mGameUser.oppUserObject.Get<int>("coin");
                mEnabled = mGameUser.coins >= mCost && remoteCoins >= mCost;
            }
            else
            {
                mEnabled = mGameUser.coins >= mCost;
            }

            if (mEnabled)
            {
                mBackground.GetComponent<Image>().sprite = Resources.Load<Sprite>("Bet/coin_icon");
                mLockIcon.SetActive(false);
            }
            else
            {
                mBackground.GetComponent<Image>().sprite = Resources.Load<Sprite>("Bet/gray_coin_icon");
                mLockIcon.SetActive(true);
            }
        }

        public void Toggle()
        {
            // Pressing an already selected button does nothing, so a selection can only change by
            // picking another amount.
            if (!mSelected)
            {
                if (mEnabled)
                {
                    var panel = GameObject.Find("Panel");

                    if (panel != null)
                    {
                        // DontRequireReceiver lets the message pass objects that have no SelectBet
                        // method.
                        panel.BroadcastMessage("SelectBet", mCost, SendMessageOptions.DontRequireReceiver);
                    }

                    panel = GameObject.FindWithTag("Invitation");

                    if (panel != null)
                    {
                        panel.BroadcastMessage("SelectBet", mCost, SendMessageOptions.DontRequireReceiver);
                    }

                    mAudioEffectPlayer.Play();
                } 
                else
                {
                    Debug.Log("Not enough money");
                }
            }
        }

        private void SelectBet(int coin)
        {
            // Example: with buttons for 50 and 100, choosing 100 selects that button and clears
            // the accept cover on the 50 button.
            mSelected = coin == mCost;

            if (mSelected)
            {
                mAccept.SetActive(true);

                GA.report("SelectBet", "Select", string.Empty, mCost);
            }
            else if (mGameUser.coins >= mCost)
            {
                mAccept.SetActive(false);
            }
        }
    }
}
