/*
 * Ensures a GameNetworkManager exists for the scene. Awake reuses the one Utils returns or,
 * failing that, instantiates the NetworkManager prefab, starts it as host and flags it standalone.
 */
using UnityEngine;
using Parse;
using UnityEngine.Networking;
using Quariro.BambooBattle.Network;
using SimpleJSON;
using Quariro.BambooBattle.Cloud;
using Quariro.Unity;

namespace Quariro.BambooBattle
{
    public class GameDebugger : MonoBehaviour
    {
        private GameNetworkManager mNetworkManager;
        public GameObject NetworkManager;

        void Awake()
        {
            mNetworkManager = Utils.GetNetworkManager();
            if (mNetworkManager == null)
            {
                mNetworkManager = Instantiate(NetworkManager).GetComponent<GameNetworkManager>();
                mNetworkManager.StartHost();
                mNetworkManager.isStandalone = true;
                Debug.LogWarning("NetworkManager is not exist, deploy a new one: " + mNetworkManager);
            }
        }

        public bool isStandalone
        {
            get
            {
                // Reads the flag of whichever manager Awake found or created, so Awake must have
                // run first.
                return mNetworkManager.isStandalone;
            }
        }
    }
}
