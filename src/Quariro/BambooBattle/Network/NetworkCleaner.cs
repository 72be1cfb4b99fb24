/*
 * Tears down all UNet networking when its GameObject starts. Clean is static, so other code can
 * call it too. It stops the host, match maker, server, client and manager, then shuts down the
 * transport and initialises it again. Finally it destroys the NetworkManager-, Standalone- and
 * Master-tagged objects and every Player object.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Networking;
using Text = UnityEngine.UI.Text;
using Button = UnityEngine.UI.Button;
using Quariro.BambooBattle.Network;
namespace Quariro.BambooBattle.Network {
public class NetworkCleaner : MonoBehaviour
{

	public NetworkCleaner()
	{

	}


	private static void DestroyNoNull(GameObject o)
	{
		if (o != null) 
		{
			Object.Destroy (o);
		}
	}
	public static void  Clean()
	{


		// The Player objects are collected before any shutdown step and destroyed last.
		GameObject[] ps = GameObject.FindGameObjectsWithTag ("Player");
		GameNetworkManager manager = Utils.GetNetworkManager ();
		
		// The scene name is cleared even when no manager exists.
		NetworkManager.networkSceneName = string.Empty;
		if (manager != null)
		{
			manager.StopHost ();
			manager.StopMatchMaker ();
			manager.onlineScene = null;
			NetworkServer.Shutdown ();
			
			if (manager.client != null)
			{
				manager.client.Disconnect ();
				manager.client.Shutdown ();
				manager.client = null;
			}
			NetworkManager.Shutdown ();
			NetworkTransport.Shutdown ();
			// Calling Init straight after Shutdown leaves the transport ready for a new session.
			NetworkTransport.Init ();
		}
		DestroyNoNull (GameObject.FindGameObjectWithTag ("NetworkManager"));
		DestroyNoNull (GameObject.FindGameObjectWithTag ("Standalone"));
		DestroyNoNull (GameObject.FindGameObjectWithTag ("Master"));
		foreach (GameObject p in ps) 
		{
			Object.Destroy (p);
		}


	}

	void Start () 
	{
		
		Clean ();
	}

}


}
