/*
 * Dialog for an offline match challenge stored as a ParseObject. It shows the bet coins, the
 * host's name and, for each game, its icon, localized name and host score. Confirming stores the
 * match in Config, uses its coins as the bet and switches to the Match scene. Rejecting sets the
 * match state to 2 and saves it without waiting.
 */
using Quariro.BambooBattle.Cloud;
using Quariro.Unity;
using Quariro.Unity.UI.Dialog;
using Parse;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;

namespace Quariro.BambooBattle.UI.Dialog {
    public class OfflineMatchDialogController : DialogController {
        public Text Coins;
        public GameObject Game1;
        public GameObject Game2;
        public GameObject Game3;
        public Text Description;
        private ParseObject mMatchInfo;
        public void SetMatchInfo(ParseObject info)
        {
            var games = new GameObject[] { Game1, Game2, Game3 };
            mMatchInfo = info;
            Coins.text = info.Get<int>("coins").ToString();
            Description.text = Utils.GetMessageBundle().Get("offline_match_dialog_description", GameUser.GetDisplayName(info.Get<ParseUser>("hostUser")));

            // The games and hostScores lists are walked in step, filling at most the three game
            // slots.
            var gameNames = info.Get<IEnumerable<System.Object>>("games").GetEnumerator();
            var hostScores = info.Get<IEnumerable<System.Object>>("hostScores").GetEnumerator();
            var index = 0;
            var messageBundle = Utils.GetMessageBundle();
            while (gameNames.MoveNext())
            {
                hostScores.MoveNext();
                games[index].GetComponentInChildren<Image>().sprite = Resources.Load<Sprite>("Games/" + gameNames.Current.ToString());
                // The localized name key is the lowercased game name plus "_game"; for example
                // "Speed" becomes "speed_game".
                games[index].FindDescendant("GameName").GetComponent<Text>().text = messageBundle.Get(gameNames.Current.ToString().ToLower() + "_game");
                games[index].FindDescendant("Score").GetComponent<Text>().text = hostScores.Current.ToString();
                index++;
            }
        }

        public void Confirm()
        {
            GA.report("OfflineMatch", "Invitee", "Accept");
            DelayDestroy(() => {
                if (mMatchInfo != null)
                {
                    Config.isOfflineBattle = true;
                    Config.offlineMatchInfo = mMatchInfo;
                    Utils.GetGameUser().spentCoins = mMatchInfo.Get<int>("coins");

                    Utils.ChangeScene("Match");
                }
             });

        }

        public void Reject()
        {
            GA.report("OfflineMatch", "Invitee", "Reject");

            if (mMatchInfo != null)
            {
                mMatchInfo["state"] = 2;
                // A failed save only logs a warning; the dialog closes either way.
                mMatchInfo.SaveAsync().ContinueWith((Task t) => {
                    if(t.IsFaulted)
                    {
                        Debug.LogWarning("Fail to save match result");
                    }
                });
            }
            DelayDestroy();
        }
    }
}
