// Stand-in for UnityEngine.Networking (UNET HLAPI): server, client and connection of an in-process host.
using System.Collections.Generic;

namespace UnityEngine.Networking
{
	public static class NetworkServer
	{
		static readonly Dictionary<uint, NetworkIdentity> sObjects = new Dictionary<uint, NetworkIdentity>();
		static uint sLastNetId;

		public static bool active { get; private set; }

		internal static void Listen()
		{
			active = true;
			sObjects.Clear();
			sLastNetId = 0;
		}

		public static void Shutdown()
		{
			active = false;
		}

		// Disconnects the remote connections; an in-process host has none, and the host's own
		// local client stays connected.
		public static void DisconnectAll()
		{
		}

		// Gives the player a network id and its authority: the host's local connection owns it.
		public static bool AddPlayerForConnection(NetworkConnection conn, GameObject player, short playerControllerId)
		{
			var identity = player.GetComponent<NetworkIdentity>();
			if (identity == null)
			{
				Debug.LogError("AddPlayer: the player object has no NetworkIdentity.");
				return false;
			}
			identity.Spawn(new NetworkInstanceId(++sLastNetId), conn, NetworkClient.active, conn.connectionId == 0);
			sObjects[identity.netId.Value] = identity;
			conn.players.Add(identity);
			return true;
		}

		public static void DestroyPlayersForConnection(NetworkConnection conn)
		{
			foreach (var identity in conn.players)
			{
				if (identity != null)
				{
					Object.Destroy(identity.gameObject);
				}
			}
			conn.players.Clear();
		}

		public static GameObject FindLocalObject(NetworkInstanceId netId)
		{
			NetworkIdentity identity;
			return sObjects.TryGetValue(netId.Value, out identity) && identity != null ? identity.gameObject : null;
		}
	}

	public class NetworkClient
	{
		public static bool active { get; internal set; }

		public NetworkConnection connection { get; private set; }
		public bool isConnected { get { return connection != null; } }

		// The host's client talks to the server through a local connection (id 0).
		internal void ConnectLocal()
		{
			connection = new NetworkConnection();
			active = true;
		}

		public virtual void Disconnect()
		{
			connection = null;
		}

		public void Shutdown()
		{
			connection = null;
			active = false;
		}
	}

	public class NetworkConnection
	{
		public int connectionId;
		public bool isReady;
		internal readonly List<NetworkIdentity> players = new List<NetworkIdentity>();

		internal bool HasPlayer()
		{
			return players.Exists(p => p != null);
		}
	}
}
