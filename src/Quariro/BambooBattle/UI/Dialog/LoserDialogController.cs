/*
 * Dialog offered after a lost battle: accepting switches to the ItemMenu scene, and cancelling
 * just closes it.
 */
using Quariro.Unity.UI.Dialog;

namespace Quariro.BambooBattle.UI.Dialog {
    public class LoserDialogController : DialogController {
        public void Accept()
        {
            Utils.ChangeScene("ItemMenu", true);
        }

        public void Cancel()
        {
            DelayDestroy();
        }
    }
}
