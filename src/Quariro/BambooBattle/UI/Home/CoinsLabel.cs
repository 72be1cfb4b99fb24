/*
 * Two home-screen labels. CoinsLabel writes the user's coin count once at start. ScoreLabel writes
 * the score at start and again whenever UpdateNumber is called.
 */
using Quariro.BambooBattle.Cloud;
using Quariro.Unity;
using UnityEngine.UI;

namespace Quariro.BambooBattle.UI.Home {
    public class CoinsLabel : GameBehaviour {
        protected override void ReadyStart()
        {
            var user = Utils.GetGameUser();
            GetComponent<Text>().text = user.coins.ToString();
        }
    }
}

namespace Quariro.BambooBattle.UI.Home
{
    public class ScoreLabel : GameBehaviour
    {
        protected override void ReadyStart()
        {
            UpdateNumber();
        }

        public void UpdateNumber()
        {
            GetComponent<Text>().text = Utils.GetGameUser().score.ToString();
        }
    }
}
