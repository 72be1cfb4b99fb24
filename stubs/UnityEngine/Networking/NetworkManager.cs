// Stand-in for UnityEngine.Networking (UNET HLAPI): NetworkManager as an in-process host (server and local client in one process).
using System.Collections;
using UnityEngine.Networking.Match;
using UnityEngine.SceneManagement;

namespace UnityEngine.Networking
{
	public class NetworkManager : MonoBehaviour
	{
		public static string networkSceneName = "";
		public static NetworkManager singleton;

		public GameObject playerPrefab;
		public bool autoCreatePlayer = true;
		public bool isNetworkActive;
		public NetworkClient client;
		public NetworkMatch matchMaker;
		public string onlineScene { get; set; }
		public string offlineScene { get; set; }

		static int sLoads;
		int mSceneChange;

		static NetworkManager()
		{
			Host.SceneLoaded += name => sLoads++;
		}

		// The manager survives scene loads, as UNET's does.
		protected virtual void Awake()
		{
			singleton = this;
			DontDestroyOnLoad(gameObject);
		}

		// Server and local client start together; the local client connects at once and, with
		// autoCreatePlayer, gets its player spawned before this returns.
		public virtual NetworkClient StartHost()
		{
			OnStartHost();
			NetworkServer.Listen();
			isNetworkActive = true;
			OnStartServer();
			client = new NetworkClient();
			client.ConnectLocal();
			OnStartClient(client);
			OnServerConnect(client.connection);
			OnClientConnect(client.connection);
			return client;
		}

		// No server is reachable from this process (two devices are not run here), so the client
		// starts but stays unconnected.
		public NetworkClient StartClient()
		{
			isNetworkActive = true;
			client = new NetworkClient();
			NetworkClient.active = true;
			OnStartClient(client);
			return client;
		}

		public void StopHost()
		{
			NetworkServer.Shutdown();
			StopClient();
		}

		public void StopClient()
		{
			if (client != null)
			{
				client.Disconnect();
				client.Shutdown();
				client = null;
			}
			isNetworkActive = NetworkServer.active;
		}

		public void StartMatchMaker()
		{
			matchMaker = gameObject.AddComponent<NetworkMatch>();
		}

		public void StopMatchMaker()
		{
			if (matchMaker != null)
			{
				Destroy(matchMaker);
				matchMaker = null;
			}
		}

		public static void Shutdown()
		{
			NetworkServer.Shutdown();
			NetworkClient.active = false;
			if (singleton != null)
			{
				singleton.isNetworkActive = false;
			}
		}

		// Loads the scene (objects kept by DontDestroyOnLoad survive) and, in the frame after the load,
		// once the new objects have had Awake and Start, tells the server and then the host's client.
		public virtual void ServerChangeScene(string newSceneName)
		{
			networkSceneName = newSceneName;
			SceneManager.LoadScene(newSceneName);
			StartCoroutine(FinishSceneChange(newSceneName, ++mSceneChange, sLoads));
		}

		IEnumerator FinishSceneChange(string sceneName, int change, int loads)
		{
			while (sLoads == loads)
			{
				yield return 0;
			}
			// A later scene change, or a local load of another scene, supersedes this one.
			if (change != mSceneChange || SceneManager.GetActiveScene().name != sceneName)
			{
				yield break;
			}
			OnServerSceneChanged(sceneName);
			if (client != null && client.connection != null)
			{
				OnClientSceneChanged(client.connection);
			}
		}

		public virtual void OnStartHost()
		{
		}

		public virtual void OnStartServer()
		{
		}

		public virtual void OnStartClient(NetworkClient client)
		{
		}

		public virtual void OnServerConnect(NetworkConnection conn)
		{
		}

		public virtual void OnClientConnect(NetworkConnection conn)
		{
			ClientReady(conn);
		}

		public virtual void OnServerSceneChanged(string sceneName)
		{
		}

		public virtual void OnClientSceneChanged(NetworkConnection conn)
		{
			ClientReady(conn);
		}

		// Marks the client ready and asks the server for its player unless it already has one.
		void ClientReady(NetworkConnection conn)
		{
			conn.isReady = true;
			if (autoCreatePlayer && !conn.HasPlayer())
			{
				OnServerAddPlayer(conn, 0);
			}
		}

		public virtual void OnServerAddPlayer(NetworkConnection conn, short playerControllerId)
		{
			SpawnPlayer(conn, playerControllerId);
		}

		public virtual void OnServerAddPlayer(NetworkConnection conn, short playerControllerId, NetworkReader extraMessageReader)
		{
			SpawnPlayer(conn, playerControllerId);
		}

		void SpawnPlayer(NetworkConnection conn, short playerControllerId)
		{
			if (playerPrefab == null)
			{
				Debug.LogError("The PlayerPrefab is empty on the NetworkManager.");
				return;
			}
			NetworkServer.AddPlayerForConnection(conn, Instantiate(playerPrefab), playerControllerId);
		}

		public virtual void OnServerDisconnect(NetworkConnection conn)
		{
			NetworkServer.DestroyPlayersForConnection(conn);
		}

		public virtual void OnClientDisconnect(NetworkConnection conn)
		{
			StopClient();
		}

		public virtual void OnMatchCreate(bool success, string extendedInfo, MatchInfo matchInfo)
		{
			if (success)
			{
				StartHost();
			}
		}

		public virtual void OnMatchJoined(bool success, string extendedInfo, MatchInfo matchInfo)
		{
			if (success)
			{
				StartClient();
			}
		}
	}
}
