// Stand-in for UnityEngine.Networking (UNET HLAPI): message writer and reader (shorts little-endian, 7-bit varints, length-prefixed bytes).
using System;
using System.Collections.Generic;

namespace UnityEngine.Networking
{
	public class NetworkWriter
	{
		readonly List<byte> mBytes = new List<byte>();

		public void Write(short value)
		{
			mBytes.Add((byte)value);
			mBytes.Add((byte)(value >> 8));
		}

		/// <summary>
		/// Writes 7 bits per byte, with the high bit set while more bytes follow; 300 gives 0xAC
		/// 0x02. UNET's writer uses another packed layout, so these bytes differ from real UNET
		/// messages.
		/// </summary>
		public void WritePackedUInt32(uint value)
		{
			while (value >= 0x80)
			{
				mBytes.Add((byte)(value | 0x80));
				value >>= 7;
			}
			mBytes.Add((byte)value);
		}

		public void Write(NetworkInstanceId value)
		{
			WritePackedUInt32(value.Value);
		}

		// Length then bytes; null is written as empty.
		public void WriteBytesFull(byte[] buffer)
		{
			WritePackedUInt32(buffer == null ? 0u : (uint)buffer.Length);
			if (buffer != null)
			{
				mBytes.AddRange(buffer);
			}
		}

		public byte[] ToArray()
		{
			return mBytes.ToArray();
		}
	}

	public class NetworkReader
	{
		readonly byte[] mBuffer;
		int mPos;

		public NetworkReader(byte[] buffer)
		{
			mBuffer = buffer;
		}

		public short ReadInt16()
		{
			mPos += 2;
			return (short)(mBuffer[mPos - 2] | mBuffer[mPos - 1] << 8);
		}

		public uint ReadPackedUInt32()
		{
			uint value = 0;
			for (int shift = 0; ; shift += 7)
			{
				byte b = mBuffer[mPos++];
				value |= (uint)(b & 0x7f) << shift;
				if (b < 0x80)
				{
					return value;
				}
			}
		}

		public NetworkInstanceId ReadNetworkId()
		{
			return new NetworkInstanceId(ReadPackedUInt32());
		}

		public byte[] ReadBytesAndSize()
		{
			var bytes = new byte[ReadPackedUInt32()];
			Array.Copy(mBuffer, mPos, bytes, 0, bytes.Length);
			mPos += bytes.Length;
			return bytes;
		}
	}
}
