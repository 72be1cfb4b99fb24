/*
 * On Awake, instantiates the Cloud prefab when no game user exists, and the NetworkManager prefab
 * when the Match scene is active without one.
 */
using UnityEngine;
using Quariro.Unity;
using Quariro.BambooBattle.Network;
namespace Quariro.BambooBattle.Network {
public class NetworkDebugger : MonoBehaviour {

	public GameObject Cloud;
	public GameObject NetworkManager;

	void Awake()
	{
		if (Utils.GetGameUser () == null) {
			GameObject.Instantiate(Cloud);
			Debug.LogWarning("Cloud is not exist, deploy a new one");

		}

		if ("Match".Equals(QuariroUtils.activeSceneName) && Utils.GetNetworkManager() == null) {
			GameObject.Instantiate(NetworkManager);
			Debug.LogWarning("NetworkManager is not exist, deploy a new one");
		}


	
	}
}
}
