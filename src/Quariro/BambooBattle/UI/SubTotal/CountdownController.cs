/*
 * Holds the subtotal screen for WaitTime seconds and extends the hold when stickers are exchanged.
 * It then reports whether the local player sent stickers and moves on: to Rank when the game user
 * has used all turns, else to the local player's next scene, or to Home if there is no local
 * player.
 */
using UnityEngine;
using System.Collections;
using Quariro.Unity;
using Quariro.BambooBattle.Network;
using SimpleJSON;
using Quariro.BambooBattle.Cloud;

namespace Quariro.BambooBattle.UI.SubTotal
{
    public class CountdownController : MonoBehaviour
    {
        public float WaitTime = 5f;
        public float ExtendWaitTime = 8f;

        int mStickerSendedCount;
        
        void Start()
        {
            StartCoroutine(NextScene());
        }

        IEnumerator NextScene()
        {
            float startTime = Time.fixedTime;
            // WaitTime is reread every frame, so a sticker during the wait lengthens it. The
            // extension counts from the start: with 5 and 8, a sticker at 3 s leaves 5 s more.
            while (Time.fixedTime - startTime < WaitTime)
            {
                yield return 0;
            }

            if(mStickerSendedCount > 0)
            {
                GA.report("SubTotal", "Sticker", "Sended", mStickerSendedCount);
            }
            else
            {
                         GA.report("SubTotal", "Sticker", "NotSended", 0);
            }
            
            // No scene change happens when this already runs in the Rank scene.
            if(!"Rank".Equals(QuariroUtils.activeSceneName))
            {
                if (Utils.GetGameUser().isMaxTurns)
                {
                    Utils.ChangeScene("Rank", true);
                }
                else
                {
                    var player = Utils.GetLocalGamePlayer();
                    if (player == null)
                    {
                        UnityEngine.Debug.LogError("Can not find LocalPlayer");
                        Utils.ChangeScene("Home", true);
                    }
                    else
                    {
                        player.LoadNextScene();
                    }

                }
            }
            
        }

        public void OnLocalPlayerEvent(JSONClass node)
        {
            int evt = node[JSONShortKeys.NAME_EVENT_ID].AsInt;
            switch (evt)
            {
                case UserPlayerEvent.EVENT_STICKER:
                    mStickerSendedCount++;
                    // A local sticker also extends the wait, the same as a remote one.
                    OnRemotePlayerEvent (node);
                    break;
                default:
                    break;
            }
        }

        public void OnRemotePlayerEvent(JSONClass node)
        {
            int evt = node[JSONShortKeys.NAME_EVENT_ID].AsInt;
            switch (evt)
            {
                case UserPlayerEvent.EVENT_STICKER:
                    WaitTime = ExtendWaitTime;
                    break;
                default:
                    break;
            }
        }
    }
}
