/*
 * Dialog that waits WaitTime seconds, then passes the user's icon index to the FrogImageChange on
 * MainIcon and reveals the confirm button. Confirming plays a sound on its own instantiated player
 * object and then closes the dialog with a delay.
 */
using Quariro.BambooBattle.Cloud;
using Quariro.Unity;
using Quariro.Unity.Audio;
using Quariro.Unity.UI.Dialog;
using UnityEngine;

namespace Quariro.BambooBattle.UI.Dialog {
    public class AvatarDialog : DialogController {
        public GameObject ConfirmButton;
        public GameObject TemporaryAudioPlayer;
        public AudioClip ConfirmClip;
        public float WaitTime = 5f;

        private void Start()
        {
            StartCoroutine(ShowUserAvatar());
        }

        private System.Collections.IEnumerator ShowUserAvatar()
        {
            var user = Utils.GetGameUser();
            var imageChange = gameObject.FindDescendant("MainIcon").GetComponent<FrogImageChange>();
            yield return new WaitForSeconds(WaitTime);
            imageChange.MatchDone(user.iconIndex);

            ConfirmButton.SetActive(true);
        }

        public void Confirm()
        {
            var player = Instantiate(TemporaryAudioPlayer).GetComponent<TemporalAudioEffectPlayer>();
            player.Play(ConfirmClip);
            DelayDestroy();
        }
    }
}
