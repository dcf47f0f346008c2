// Photon stand-in: Photon's Hashtable and the wire format shared by the client stand-in and the server stand-in (stubs/PhotonServer compiles this file too).
using System;
using System.Collections.Generic;
using System.IO;

namespace ExitGames.Client.Photon
{
	/// <summary>Photon's key/value table; a missing key reads as null.</summary>
	public class Hashtable : Dictionary<object, object>
	{
		public new object this[object key]
		{
			get { object value; return TryGetValue(key, out value) ? value : null; }
			set { base[key] = value; }
		}

		internal void Merge(Hashtable from)
		{
			if (from == null || ReferenceEquals(from, this)) return;
			foreach (KeyValuePair<object, object> pair in from) base[pair.Key] = pair.Value;
		}
	}

	/// <summary>A custom-typed value whose type is not registered on this side; it is written back as it came.</summary>
	internal sealed class PhotonRawCustom
	{
		public byte Code;
		public byte[] Data;
	}

	/// <summary>
	/// Frames: int32 length of the rest, then kind, code, int16 return code, parameter count and
	/// (byte key, tagged value) pairs. Custom types go through the serializers given to PhotonPeer.RegisterType.
	/// </summary>
	internal static class PhotonWire
	{
		public const byte Request = 0, Response = 1, Event = 2;
		public const byte OpJoinLobby = 229, OpCreateRoom = 227, OpJoinRoom = 226, OpLeave = 254, OpRaiseEvent = 253, OpSetProperties = 252;
		public const byte EvGameList = 230, EvJoin = 255, EvLeave = 254, EvProperties = 253;
		public const byte KeyRoomName = 255, KeyActor = 254, KeyTargets = 252, KeyProperties = 251, KeyPlayerProps = 249,
			KeyReceivers = 246, KeyData = 245, KeyCode = 244, KeyGameList = 222, KeyMaster = 203, KeyNick = 202,
			KeyMaxPlayers = 201, KeyOpen = 200, KeyVisible = 199, KeyLobbyKeys = 198, KeyPlayers = 197, KeyCount = 196;
		public const short NotAllowed = -3, GameDoesNotExist = 32758, GameClosed = 32764, GameFull = 32765, GameIdAlreadyExists = 32766;

		public static readonly Dictionary<Type, KeyValuePair<byte, Func<object, byte[]>>> Serializers = new Dictionary<Type, KeyValuePair<byte, Func<object, byte[]>>>();
		public static readonly Dictionary<byte, Func<byte[], object>> Deserializers = new Dictionary<byte, Func<byte[], object>>();

		public static byte[] Frame(byte kind, byte code, short returnCode, Dictionary<byte, object> parameters)
		{
			MemoryStream ms = new MemoryStream();
			BinaryWriter w = new BinaryWriter(ms);
			w.Write(0);
			w.Write(kind);
			w.Write(code);
			w.Write(returnCode);
			w.Write((byte)parameters.Count);
			foreach (KeyValuePair<byte, object> pair in parameters)
			{
				w.Write(pair.Key);
				Write(w, pair.Value);
			}
			w.Flush();
			byte[] frame = ms.ToArray();
			for (int i = 0, length = frame.Length - 4; i < 4; i++) frame[i] = (byte)(length >> (8 * i));
			return frame;
		}

		/// <summary>The body of the next frame, or null when the stream has ended.</summary>
		public static byte[] ReadFrame(Stream s)
		{
			byte[] head = ReadExactly(s, 4);
			return head == null ? null : ReadExactly(s, head[0] | head[1] << 8 | head[2] << 16 | head[3] << 24);
		}

		public static Dictionary<byte, object> Parse(byte[] body, out byte kind, out byte code, out short returnCode)
		{
			BinaryReader r = new BinaryReader(new MemoryStream(body));
			kind = r.ReadByte();
			code = r.ReadByte();
			returnCode = r.ReadInt16();
			Dictionary<byte, object> parameters = new Dictionary<byte, object>();
			for (int n = r.ReadByte(); n > 0; n--)
			{
				byte key = r.ReadByte();
				parameters[key] = Read(r);
			}
			return parameters;
		}

		static byte[] ReadExactly(Stream s, int count)
		{
			byte[] buffer = new byte[count];
			for (int done = 0; done < count; )
			{
				int got = s.Read(buffer, done, count - done);
				if (got <= 0) return null;
				done += got;
			}
			return buffer;
		}

		/// <summary>
		/// Only these types are written, and other values throw unless registered, unlike Photon,
		/// which also carries short, double, byte and object arrays and dictionaries.
		/// </summary>
		static void Write(BinaryWriter w, object v)
		{
			KeyValuePair<byte, Func<object, byte[]>> custom;
			if (v == null) w.Write((byte)'n');
			else if (v is bool) { w.Write((byte)'o'); w.Write((bool)v); }
			else if (v is byte) { w.Write((byte)'b'); w.Write((byte)v); }
			else if (v is int) { w.Write((byte)'i'); w.Write((int)v); }
			else if (v is long) { w.Write((byte)'l'); w.Write((long)v); }
			else if (v is float) { w.Write((byte)'f'); w.Write((float)v); }
			else if (v is string) { w.Write((byte)'s'); w.Write((string)v); }
			else if (v is int[])
			{
				int[] a = (int[])v;
				w.Write((byte)'y'); w.Write(a.Length);
				foreach (int x in a) w.Write(x);
			}
			else if (v is string[])
			{
				string[] a = (string[])v;
				w.Write((byte)'a'); w.Write(a.Length);
				foreach (string x in a) w.Write(x);
			}
			else if (v is Hashtable)
			{
				Hashtable h = (Hashtable)v;
				w.Write((byte)'h'); w.Write(h.Count);
				foreach (KeyValuePair<object, object> pair in h) { Write(w, pair.Key); Write(w, pair.Value); }
			}
			else if (v is PhotonRawCustom) WriteCustom(w, ((PhotonRawCustom)v).Code, ((PhotonRawCustom)v).Data);
			else if (Serializers.TryGetValue(v.GetType(), out custom)) WriteCustom(w, custom.Key, custom.Value(v));
			else throw new InvalidOperationException("Photon cannot serialize a " + v.GetType() + "; register it with PhotonPeer.RegisterType");
		}

		static void WriteCustom(BinaryWriter w, byte code, byte[] data)
		{
			w.Write((byte)'c'); w.Write(code); w.Write(data.Length); w.Write(data);
		}

		static object Read(BinaryReader r)
		{
			char tag = (char)r.ReadByte();
			switch (tag)
			{
			case 'n': return null;
			case 'o': return r.ReadBoolean();
			case 'b': return r.ReadByte();
			case 'i': return r.ReadInt32();
			case 'l': return r.ReadInt64();
			case 'f': return r.ReadSingle();
			case 's': return r.ReadString();
			case 'y':
				{
					int[] a = new int[r.ReadInt32()];
					for (int i = 0; i < a.Length; i++) a[i] = r.ReadInt32();
					return a;
				}
			case 'a':
				{
					string[] a = new string[r.ReadInt32()];
					for (int i = 0; i < a.Length; i++) a[i] = r.ReadString();
					return a;
				}
			case 'h':
				{
					Hashtable h = new Hashtable();
					for (int n = r.ReadInt32(); n > 0; n--)
					{
						object key = Read(r);
						h[key] = Read(r);
					}
					return h;
				}
			case 'c':
				{
					byte code = r.ReadByte();
					byte[] data = r.ReadBytes(r.ReadInt32());
					Func<byte[], object> read;
					if (Deserializers.TryGetValue(code, out read)) return read(data);
					return new PhotonRawCustom { Code = code, Data = data };
				}
			}
			throw new InvalidDataException("Photon frame holds an unknown value tag " + (int)tag);
		}
	}
}
