/*
 * When ready, copies state onto the game user, saves it, then destroys its own game object.
 */
using UnityEngine;

namespace Quariro.BambooBattle.Cloud
{
    public class PlayerStateUpdater : GameBehaviour
    {
        public int state = 1;

        protected override void ReadyStart() {

            mGameUser.state = this.state;
            mGameUser.Save();
            Destroy(this.gameObject);
        }
    }
}
