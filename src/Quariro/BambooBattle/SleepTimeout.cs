/*
 * Applies SleepTime to the screen sleep timeout on start, then destroys its own GameObject.
 */
using UnityEngine;
using Quariro.Unity;

namespace Quariro.BambooBattle
{
    public class SleepTimeout : MonoBehaviour
    {
        public int SleepTime = UnityEngine.SleepTimeout.SystemSetting;
        
        // Use this for initialization
        void Start()
        {
            Screen.sleepTimeout = SleepTime;
            Destroy(gameObject);
        }
    }
}
