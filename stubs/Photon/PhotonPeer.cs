// Photon stand-in: PhotonPeer, a loopback TCP connection to the server stand-in (stubs/PhotonServer), with the event and response types it hands on.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Threading;

namespace ExitGames.Client.Photon
{
	public enum ConnectionProtocol : byte
	{
		Udp = 0,
	}

	public enum StatusCode
	{
		ExceptionOnConnect = 1023,
		Connect = 1024,
		Disconnect = 1025,
		Exception = 1026,
		DisconnectByServer = 1041,
	}

	public class EventData
	{
		public byte Code;
		public Dictionary<byte, object> Parameters;
	}

	public class OperationResponse
	{
		public byte OperationCode;
		public short ReturnCode;
		public Dictionary<byte, object> Parameters;
	}

	/// <summary>
	/// A background thread connects and reads whole frames into a queue; Service() decodes them on the
	/// caller's thread (so custom types are read back there) and hands them on in arrival order.
	/// </summary>
	public class PhotonPeer
	{
		/// <summary>
		/// Always returns true and lets a later call replace an earlier type or code, unlike
		/// Photon, which returns false for a type or code already registered.
		/// </summary>
		public static bool RegisterType(Type customType, byte code, Func<object, byte[]> serializeMethod, Func<byte[], object> constructor)
		{
			PhotonWire.Serializers[customType] = new KeyValuePair<byte, Func<object, byte[]>>(code, serializeMethod);
			PhotonWire.Deserializers[code] = constructor;
			return true;
		}

		public int DisconnectTimeout = 10000;
		public long BytesIn { get { return Interlocked.Read(ref m_BytesIn); } }
		public long BytesOut { get { return Interlocked.Read(ref m_BytesOut); } }
		public int TimestampOfLastSocketReceive { get { return m_LastReceive; } }

		internal Action<StatusCode> StatusHandler;
		internal Action<byte, byte, short, Dictionary<byte, object>> FrameHandler;

		readonly Queue<object> m_Incoming = new Queue<object>();
		TcpClient m_Socket;
		Stream m_Stream;
		long m_BytesIn, m_BytesOut;
		int m_LastReceive;

		/// <summary>address is "host:port".</summary>
		internal bool Connect(string address)
		{
			Disconnect();
			int colon = address == null ? -1 : address.LastIndexOf(':');
			int port;
			if (colon < 0 || !int.TryParse(address.Substring(colon + 1), out port)) return false;
			string host = address.Substring(0, colon);
			TcpClient socket = new TcpClient();
			socket.NoDelay = true;
			lock (m_Incoming) m_Socket = socket;
			Thread thread = new Thread(() => Receive(socket, host, port));
			thread.IsBackground = true;
			thread.Start();
			return true;
		}

		void Receive(TcpClient socket, string host, int port)
		{
			try
			{
				socket.Connect(host, port);
				lock (m_Incoming) if (m_Socket == socket) m_Stream = socket.GetStream();
			}
			catch (Exception)
			{
				Enqueue(socket, StatusCode.ExceptionOnConnect);
				Enqueue(socket, StatusCode.Disconnect);
				return;
			}
			Enqueue(socket, StatusCode.Connect);
			StatusCode end = StatusCode.DisconnectByServer;
			try
			{
				byte[] body;
				while ((body = PhotonWire.ReadFrame(socket.GetStream())) != null)
				{
					Interlocked.Add(ref m_BytesIn, body.Length + 4);
					m_LastReceive = Environment.TickCount;
					Enqueue(socket, body);
				}
			}
			catch (Exception)
			{
				end = StatusCode.Exception;
			}
			Enqueue(socket, end);
			Enqueue(socket, StatusCode.Disconnect);
			socket.Close();
		}

		void Enqueue(TcpClient from, object item)
		{
			lock (m_Incoming) if (m_Socket == from) m_Incoming.Enqueue(item);
		}

		public void Service()
		{
			while (true)
			{
				object item;
				lock (m_Incoming)
				{
					if (m_Incoming.Count == 0) return;
					item = m_Incoming.Dequeue();
				}
				if (item is StatusCode)
				{
					StatusHandler((StatusCode)item);
					continue;
				}
				byte kind, code;
				short returnCode;
				Dictionary<byte, object> parameters = PhotonWire.Parse((byte[])item, out kind, out code, out returnCode);
				FrameHandler(kind, code, returnCode, parameters);
			}
		}

		internal bool SendOperation(byte code, Dictionary<byte, object> parameters)
		{
			Stream stream = m_Stream;
			if (stream == null) return false;
			byte[] frame = PhotonWire.Frame(PhotonWire.Request, code, 0, parameters);
			try
			{
				lock (stream) stream.Write(frame, 0, frame.Length);
			}
			catch (Exception)
			{
				return false;
			}
			Interlocked.Add(ref m_BytesOut, frame.Length);
			return true;
		}

		/// <summary>
		/// Sends nothing and only reports whether a stream is open, unlike Photon, which sends
		/// pending acknowledgements here.
		/// </summary>
		public bool SendAcksOnly()
		{
			return m_Stream != null;
		}

		internal void Disconnect()
		{
			TcpClient socket;
			lock (m_Incoming)
			{
				socket = m_Socket;
				m_Socket = null;
				m_Stream = null;
				m_Incoming.Clear();
			}
			if (socket != null) socket.Close();
		}

		public void StopThread()
		{
			Disconnect();
		}
	}
}

// appGameMultiView.cs names this namespace in a using directive; nothing in it is used.
namespace Photon
{
}
