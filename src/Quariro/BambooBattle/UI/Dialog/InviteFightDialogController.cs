using Quariro.BambooBattle.Cloud;
using Quariro.Unity;
using Quariro.Unity.UI.Dialog;
using Parse;
using System.Diagnostics;
using UnityEngine;
using UnityEngine.UI;

namespace Quariro.BambooBattle.UI.Dialog
{
    /// <summary>
    /// Invite dialog showing another user's profile: icon, name, score, coins, battle count, win
    /// rate, and head-to-head numbers fetched from a FriendBattleRecord. A SelectBet call stores
    /// the bet and enables the fight button. Confirming closes the dialog, then raises
    /// OnUserConfirm and sends the bet to that user through the push service. Closing instead
    /// resets the state to menu.
    /// </summary>
    public class InviteFightDialogController : DialogController
    {
        public delegate void OnUserConfirmHandler();

        public UserIcon UserIconInstance;
        public Text Name;

        public Text CoinsText;
        public Text ScoreText;

        public Text NumBattles;
        public Text WinRate;
        public Text FriendNumnBattles;
        public Text WinFriendBattles;
        public Button FightButton;

        public event OnUserConfirmHandler OnUserConfirm;

        private ParseObject mUser;

        public void SetUser(ParseObject user)
        {
            var gameUser = Utils.GetGameUser();

            UserIconInstance.user = user;
            Name.text = GameUser.GetDisplayName(user);


            ScoreText.text = user.Get<int>("score").ToString();
            CoinsText.text = user.Get<int>("coin").ToString();

            var queue = Utils.GetActionQueue();

            NumBattles.text = user.Get<int>("numBattles").ToString();
            var numBattles = user.Get<int>("numBattles");
            // Example: 7 wins in 20 battles gives 35. Zero battles shows "0" instead of dividing
            // by zero.
            WinRate.text = numBattles > 0
                ? Mathf.RoundToInt(((float)user.Get<int>("winBattles") / (float)numBattles) * 100).ToString()
                : "0";

            mUser = user;

            ParseObject[] pair;

            // The pair is ordered by objectId, so both users find the same record, and its
            // winBattles counts the first user's wins.
            if (string.Compare(gameUser.objectId, user.ObjectId) < 0)
            {
                pair = new ParseObject[] { gameUser.parseObject, user };
            }
            else
            {
                pair = new ParseObject[] { user, gameUser.parseObject };
            }

            var query = new ParseQuery<ParseObject>("FriendBattleRecord")
                .WhereEqualTo("firstUser", pair[0])
                .WhereEqualTo("secondUser", pair[1]);

            query.FirstAsync().ContinueWith(t =>
            {
                // The result is applied to the Text fields through the action queue rather than
                // inside the task continuation.
                queue.InvokeLater(() =>
                {
                    if (!t.IsFaulted && !t.IsCanceled && t.Result != null)
                    {
                        var record = t.Result;
                        var numFriendBattles = record.Get<int>("numBattles");
                        var numFriendWinBattles = record.Get<int>("winBattles");
                        var numTieBattles = 0;

                        // The tie count is optional; if it is missing it stays 0.
                        record.TryGetValue("tieBattles", out numTieBattles);
                        FriendNumnBattles.text = numFriendBattles.ToString();

                        if (string.Compare(gameUser.objectId, user.ObjectId) < 0)
                        {
                            WinFriendBattles.text = numFriendWinBattles.ToString();
                        }
                        else
                        {
                            // When this user is second: 10 battles, 6 wins for the first user and
                            // 1 tie leave 3 wins.
                            WinFriendBattles.text = (numFriendBattles - numFriendWinBattles - numTieBattles).ToString();
                        }
                    }
                    else
                    {
                        UnityEngine.Debug.LogWarning("Fail to query friend battle record: " + t.Exception);

                        // A faulted, cancelled or empty query shows zero for both head-to-head
                        // fields.
                        FriendNumnBattles.text = "0";
                        WinFriendBattles.text = "0";
                    }
                });
            });
        }

        public void Confirm()
        {
            GA.report("Invitation", "Dialog", "Fight");
            // The confirm handlers and the push run inside the callback passed to DelayDestroy.
            DelayDestroy(() =>
            {
                if (OnUserConfirm != null)
                {
                    OnUserConfirm();
                }

                Utils.GetPushService().BetSelected(mUser);
            });
        }

        public void SelectBet(int coins)
        {
            Utils.GetGameUser().spentCoins = coins;
            FightButton.interactable = true;
        }

        public void Close()
        {
            GA.report("Invitation", "Dialog", "Close");
            Utils.GetGameUser().state = GameUser.STATE_MENU;
            DelayDestroy();
        }
    }
}
