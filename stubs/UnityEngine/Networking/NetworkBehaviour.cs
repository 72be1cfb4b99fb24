// Stand-in for UnityEngine.Networking (UNET HLAPI): networked objects, Command/RPC delivery in process, attributes.
using System;
using System.Collections.Generic;

namespace UnityEngine.Networking
{
	public struct NetworkInstanceId
	{
		public NetworkInstanceId(uint value)
		{
			Value = value;
		}

		public uint Value { get; }

		public override string ToString()
		{
			return Value.ToString();
		}
	}

	public sealed class NetworkIdentity : MonoBehaviour
	{
		bool mIsServer;

		public NetworkInstanceId netId { get; private set; }
		public bool isServer { get { return mIsServer && NetworkServer.active; } }
		public bool isClient { get; private set; }
		public bool isLocalPlayer { get; private set; }
		public bool hasAuthority { get; private set; }
		public NetworkConnection connectionToClient { get; private set; }

		internal void Spawn(NetworkInstanceId id, NetworkConnection conn, bool onClient, bool localPlayer)
		{
			netId = id;
			connectionToClient = conn;
			mIsServer = true;
			isClient = onClient;
			isLocalPlayer = hasAuthority = localPlayer;
		}
	}

	public class NetworkBehaviour : MonoBehaviour
	{
		public delegate void CmdDelegate(NetworkBehaviour obj, NetworkReader reader);

		static readonly Dictionary<int, (Type type, CmdDelegate func)> sCommands = new Dictionary<int, (Type, CmdDelegate)>();
		static readonly Dictionary<int, (Type type, CmdDelegate func)> sRpcs = new Dictionary<int, (Type, CmdDelegate)>();

		NetworkIdentity Identity { get { return GetComponent<NetworkIdentity>(); } }

		public bool isServer { get { var id = Identity; return id != null && id.isServer; } }
		public bool isClient { get { var id = Identity; return id != null && id.isClient; } }
		public bool isLocalPlayer { get { var id = Identity; return id != null && id.isLocalPlayer; } }
		public bool hasAuthority { get { var id = Identity; return id != null && id.hasAuthority; } }
		public NetworkInstanceId netId { get { return Identity.netId; } }

		protected static void RegisterCommandDelegate(Type invokeClass, int cmdHash, CmdDelegate func)
		{
			sCommands[cmdHash] = (invokeClass, func);
		}

		protected static void RegisterRpcDelegate(Type invokeClass, int cmdHash, CmdDelegate func)
		{
			sRpcs[cmdHash] = (invokeClass, func);
		}

		// A Command goes to the server's copy of the object, which in this process is the same object.
		protected void SendCommandInternal(NetworkWriter writer, int channelId, string cmdName)
		{
			// The channelId and cmdName arguments are ignored, and no authority check is made.
			// UNET sends on the given channel and, with a warning, drops a Command from an object
			// the client has no authority over.
			if (NetworkServer.active)
			{
				Deliver(writer, sCommands);
			}
		}

		// An RPC goes to every client's copy; the only client here is the host's own.
		protected void SendRPCInternal(NetworkWriter writer, int channelId, string rpcName)
		{
			if (NetworkClient.active)
			{
				Deliver(writer, sRpcs);
			}
		}

		// Message layout: size slot, message type, packed hash, netId, then the arguments the
		// registered delegate reads.
		static void Deliver(NetworkWriter writer, Dictionary<int, (Type type, CmdDelegate func)> handlers)
		{
			var reader = new NetworkReader(writer.ToArray());
			reader.ReadInt16();
			reader.ReadInt16();
			var handler = handlers[(int)reader.ReadPackedUInt32()];
			var target = NetworkServer.FindLocalObject(reader.ReadNetworkId());
			if (target == null)
			{
				return;
			}
			foreach (var behaviour in target.GetComponents<NetworkBehaviour>())
			{
				if (handler.type.IsInstanceOfType(behaviour))
				{
					handler.func(behaviour, reader);
					return;
				}
			}
		}

		public virtual bool OnSerialize(NetworkWriter writer, bool initialState)
		{
			return false;
		}

		public virtual void OnDeserialize(NetworkReader reader, bool initialState)
		{
		}
	}

	[AttributeUsage(AttributeTargets.Method)]
	public class CommandAttribute : Attribute
	{
		public int channel;
	}

	[AttributeUsage(AttributeTargets.Method)]
	public class ClientRpcAttribute : Attribute
	{
		public int channel;
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class SyncVarAttribute : Attribute
	{
		public string hook;
	}

	// Channels and script CRCs only matter to a real transport.
	public static class NetworkCRC
	{
		public static void RegisterBehaviour(string name, int channel)
		{
		}
	}

	public static class NetworkTransport
	{
		/// <summary>
		/// Both methods do nothing here; UNET's start up and shut down its low-level transport.
		/// </summary>
		public static void Init()
		{
		}

		public static void Shutdown()
		{
		}
	}
}
