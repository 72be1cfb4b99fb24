/*
 * Vibrates the handheld once when the toggle is switched on; switching it off does nothing.
 */
using UnityEngine;

namespace Quariro.BambooBattle.UI.Settings
{
	public class VibrateToggleController : MonoBehaviour 
    {
        public void OnValueChanged(bool isOn)
        {
            if(isOn)
            {
                Handheld.Vibrate();
            }
        }
    }
}
