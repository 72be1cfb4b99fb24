/*
 * Chooses which share-to-Facebook button to show: the coin-rewarding one if the user has not
 * shared yet today, otherwise one that rewards nothing. It then configures the shown button's
 * ShareToFacebook component with the reward, link, title, description and photo.
 */
using UnityEngine;
using System;
using Quariro.BambooBattle.Cloud;

namespace Quariro.BambooBattle.UI
{
    public class ShareToFacebookController : GameBehaviour
    {
        public GameObject ShareFBWithCoins;
        public GameObject ShareFBWithoutCoins;
        public string Url = "http://share.example";
        public string Title = string.Empty;
        public string Description = string.Empty;
        public string PhotoUrl;
        public int Coins = 5000;

        protected override void ReadyStart()
        {
            CheckShareToFBState();
        }

        public void CheckShareToFBState()
        {
            GameUser gameUser = Quariro.BambooBattle.Utils.GetGameUser();
            if (gameUser != null && Config.isFacebookEnabled)
            {
                // Both buttons are hidden first so exactly one ends up active.
                ShareFBWithCoins.SetActive(false);
                ShareFBWithoutCoins.SetActive(false);

                // A share on an earlier date leaves today's share with coins.
                if (gameUser.lastShareToFBTime.Date != DateTime.Now.Date)
                {
                    // Dates are compared in local time without the time of day, so a share
                    // yesterday at 23:50 still allows a rewarded share today at 00:10.
                    ShareFBWithCoins.SetActive(true);
                    var shareToFacebook = ShareFBWithCoins.GetComponent<Quariro.BambooBattle.UI.EarnCoins.ShareToFacebook>();
                    shareToFacebook.SetParameters(Coins, Url, Title, Description, PhotoUrl);
                }
                else
                {
                    ShareFBWithoutCoins.SetActive(true);
                    var shareToFacebook = ShareFBWithoutCoins.GetComponent<Quariro.BambooBattle.UI.EarnCoins.ShareToFacebook>();
                    shareToFacebook.SetParameters(0, Url, Title, Description, PhotoUrl);
                }
            }
            else
            {
                // Logged both when no game user exists and when Facebook is disabled; neither
                // button is touched in either case.
                Debug.LogError("Fail to get GameUser object");
            }
        }
    }
}
