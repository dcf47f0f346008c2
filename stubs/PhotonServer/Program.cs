// The Photon server stand-in: lobby, rooms, properties and events for the Photon client stand-in (stubs/Photon), on 127.0.0.1 at the port given.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using ExitGames.Client.Photon;

static class PhotonServer
{
	class Peer
	{
		public NetworkStream Stream;
		public string Nick = string.Empty;
		public bool InLobby;
		public Room Room;
		public int Actor;
		public Hashtable Props = new Hashtable();
	}

	class Room
	{
		public string Name;
		public byte MaxPlayers;
		public bool Open = true, Visible = true;
		public Hashtable Props = new Hashtable();
		public string[] LobbyKeys = new string[0];
		public SortedDictionary<int, Peer> Actors = new SortedDictionary<int, Peer>();
		public int LastActor, Master;
	}

	// Every frame is handled under this lock, so what one peer sends goes out in the order sent.
	static readonly object Gate = new object();
	static readonly List<Peer> Peers = new List<Peer>();
	static readonly Dictionary<string, Room> Rooms = new Dictionary<string, Room>();

	static int Main(string[] args)
	{
		int port;
		if (args.Length != 1 || !int.TryParse(args[0], out port))
		{
			Console.Error.WriteLine("usage: PhotonServer <port>");
			return 2;
		}
		TcpListener listener = new TcpListener(IPAddress.Loopback, port);
		listener.Start();
		Console.WriteLine("PhotonServer listening on " + listener.LocalEndpoint);
		while (true)
		{
			TcpClient client = listener.AcceptTcpClient();
			client.NoDelay = true;
			Thread thread = new Thread(() => Run(client));
			thread.IsBackground = true;
			thread.Start();
		}
	}

	static void Run(TcpClient client)
	{
		Peer peer = new Peer { Stream = client.GetStream() };
		lock (Gate) Peers.Add(peer);
		try
		{
			byte[] body;
			while ((body = PhotonWire.ReadFrame(peer.Stream)) != null)
			{
				byte kind, code;
				short returnCode;
				Dictionary<byte, object> parameters = PhotonWire.Parse(body, out kind, out code, out returnCode);
				lock (Gate) Handle(peer, code, parameters);
			}
		}
		catch (Exception e)
		{
			Console.WriteLine("peer dropped: " + e.Message);
		}
		lock (Gate)
		{
			Leave(peer);
			Peers.Remove(peer);
		}
		client.Close();
	}

	static void Handle(Peer peer, byte code, Dictionary<byte, object> p)
	{
		Room room = peer.Room;
		switch (code)
		{
		case PhotonWire.OpJoinLobby:
			peer.Nick = (Get(p, PhotonWire.KeyNick) as string) ?? string.Empty;
			peer.InLobby = true;
			// The room list goes before the answer: a client is in the lobby only with its list, which the game checks a
			// room against in the frame it sees itself there (the two frames may be taken in by different Service calls).
			Send(peer, RoomList());
			Respond(peer, code, 0, new Dictionary<byte, object>());
			break;

		case PhotonWire.OpCreateRoom:
			{
				object name = Get(p, PhotonWire.KeyRoomName);
				short error = room != null ? PhotonWire.NotAllowed : name != null && Rooms.ContainsKey((string)name) ? PhotonWire.GameIdAlreadyExists : (short)0;
				if (error != 0)
				{
					Respond(peer, code, error, new Dictionary<byte, object>());
					break;
				}
				room = new Room { Name = (string)name ?? Guid.NewGuid().ToString(), MaxPlayers = (byte)p[PhotonWire.KeyMaxPlayers], Open = (bool)p[PhotonWire.KeyOpen] };
				room.Props.Merge(Get(p, PhotonWire.KeyProperties) as Hashtable);
				room.LobbyKeys = (Get(p, PhotonWire.KeyLobbyKeys) as string[]) ?? room.LobbyKeys;
				Rooms[room.Name] = room;
				Enter(peer, room, code, p);
				break;
			}

		case PhotonWire.OpJoinRoom:
			{
				Room target = null;
				short error = room != null ? PhotonWire.NotAllowed
					: !Rooms.TryGetValue((string)p[PhotonWire.KeyRoomName], out target) ? PhotonWire.GameDoesNotExist
					: !target.Open ? PhotonWire.GameClosed
					: target.MaxPlayers > 0 && target.Actors.Count >= target.MaxPlayers ? PhotonWire.GameFull : (short)0;
				if (error != 0) Respond(peer, code, error, new Dictionary<byte, object>());
				else Enter(peer, target, code, p);
				break;
			}

		case PhotonWire.OpLeave:
			Leave(peer);
			peer.InLobby = true;
			Send(peer, RoomList());
			Respond(peer, code, 0, new Dictionary<byte, object>());
			break;

		case PhotonWire.OpSetProperties:
			{
				int actor = (int)p[PhotonWire.KeyActor];
				Peer owner = null;
				if (room == null || (actor != 0 && !room.Actors.TryGetValue(actor, out owner)))
				{
					Respond(peer, code, PhotonWire.NotAllowed, new Dictionary<byte, object>());
					break;
				}
				Hashtable changed = (Get(p, PhotonWire.KeyProperties) as Hashtable) ?? new Hashtable();
				(owner == null ? room.Props : owner.Props).Merge(changed);
				Dictionary<byte, object> ev = new Dictionary<byte, object> { { PhotonWire.KeyActor, actor }, { PhotonWire.KeyProperties, changed } };
				object flag;
				if (p.TryGetValue(PhotonWire.KeyOpen, out flag)) ev[PhotonWire.KeyOpen] = room.Open = (bool)flag;
				if (p.TryGetValue(PhotonWire.KeyVisible, out flag)) ev[PhotonWire.KeyVisible] = room.Visible = (bool)flag;
				Respond(peer, code, 0, new Dictionary<byte, object>());
				SendAll(room, peer, PhotonWire.Frame(PhotonWire.Event, PhotonWire.EvProperties, 0, ev));
				if (owner == null) RoomListChanged();
				break;
			}

		case PhotonWire.OpRaiseEvent:
			{
				if (room == null) break;
				Dictionary<byte, object> ev = new Dictionary<byte, object> { { PhotonWire.KeyActor, peer.Actor } };
				object content = Get(p, PhotonWire.KeyData), receivers = Get(p, PhotonWire.KeyReceivers), targets = Get(p, PhotonWire.KeyTargets);
				if (content != null) ev[PhotonWire.KeyData] = content;
				byte[] frame = PhotonWire.Frame(PhotonWire.Event, (byte)p[PhotonWire.KeyCode], 0, ev);
				int group = receivers == null ? 0 : (byte)receivers;
				IEnumerable<Peer> to =
					targets != null ? ((int[])targets).Where(room.Actors.ContainsKey).Select(a => room.Actors[a])
					: group == 2 ? new[] { room.Actors[room.Master] }
					: room.Actors.Values.Where(a => group == 1 || a != peer);
				foreach (Peer other in to.ToList()) Send(other, frame);
				break;
			}
		}
	}

	static object Get(Dictionary<byte, object> p, byte key)
	{
		object value;
		return p.TryGetValue(key, out value) ? value : null;
	}

	static void Enter(Peer peer, Room room, byte code, Dictionary<byte, object> p)
	{
		peer.InLobby = false;
		peer.Room = room;
		peer.Actor = ++room.LastActor;
		peer.Props = new Hashtable();
		peer.Props.Merge(Get(p, PhotonWire.KeyPlayerProps) as Hashtable);
		if (room.Actors.Count == 0) room.Master = peer.Actor;
		room.Actors[peer.Actor] = peer;

		Hashtable players = new Hashtable();
		foreach (Peer a in room.Actors.Values) players[a.Actor] = new Hashtable { { PhotonWire.KeyNick, a.Nick }, { PhotonWire.KeyProperties, a.Props } };
		Respond(peer, code, 0, new Dictionary<byte, object>
		{
			{ PhotonWire.KeyRoomName, room.Name }, { PhotonWire.KeyOpen, room.Open }, { PhotonWire.KeyVisible, room.Visible },
			{ PhotonWire.KeyProperties, room.Props }, { PhotonWire.KeyPlayers, players },
			{ PhotonWire.KeyActor, peer.Actor }, { PhotonWire.KeyMaster, room.Master },
		});
		// The joining peer gets no join event of its own here, unlike Photon, which sends the join
		// event to every actor including the one joining.
		SendAll(room, peer, PhotonWire.Frame(PhotonWire.Event, PhotonWire.EvJoin, 0, new Dictionary<byte, object>
		{
			{ PhotonWire.KeyActor, peer.Actor }, { PhotonWire.KeyNick, peer.Nick }, { PhotonWire.KeyProperties, peer.Props },
		}));
		RoomListChanged();
		Console.WriteLine("room " + room.Name + ": actor " + peer.Actor + " (" + peer.Nick + ") in, " + room.Actors.Count + " now");
	}

	static void Leave(Peer peer)
	{
		Room room = peer.Room;
		if (room == null) return;
		room.Actors.Remove(peer.Actor);
		peer.Room = null;
		if (room.Actors.Count == 0) Rooms.Remove(room.Name);
		else
		{
			if (room.Master == peer.Actor) room.Master = room.Actors.Keys.First();
			SendAll(room, null, PhotonWire.Frame(PhotonWire.Event, PhotonWire.EvLeave, 0, new Dictionary<byte, object>
			{
				{ PhotonWire.KeyActor, peer.Actor }, { PhotonWire.KeyMaster, room.Master },
			}));
		}
		RoomListChanged();
		Console.WriteLine("room " + room.Name + ": actor " + peer.Actor + " out, " + room.Actors.Count + " left");
	}

	static byte[] RoomList()
	{
		Hashtable list = new Hashtable();
		foreach (Room room in Rooms.Values.Where(r => r.Visible))
		{
			Hashtable shown = new Hashtable();
			foreach (string key in room.LobbyKeys) if (room.Props.ContainsKey(key)) shown[key] = room.Props[key];
			list[room.Name] = new Hashtable
			{
				{ PhotonWire.KeyOpen, room.Open }, { PhotonWire.KeyVisible, room.Visible },
				{ PhotonWire.KeyCount, room.Actors.Count }, { PhotonWire.KeyProperties, shown },
			};
		}
		return PhotonWire.Frame(PhotonWire.Event, PhotonWire.EvGameList, 0, new Dictionary<byte, object> { { PhotonWire.KeyGameList, list } });
	}

	static void RoomListChanged()
	{
		byte[] frame = RoomList();
		foreach (Peer peer in Peers.Where(a => a.InLobby)) Send(peer, frame);
	}

	static void SendAll(Room room, Peer except, byte[] frame)
	{
		foreach (Peer peer in room.Actors.Values) if (peer != except) Send(peer, frame);
	}

	static void Respond(Peer peer, byte code, short returnCode, Dictionary<byte, object> parameters)
	{
		Send(peer, PhotonWire.Frame(PhotonWire.Response, code, returnCode, parameters));
	}

	static void Send(Peer peer, byte[] frame)
	{
		try
		{
			peer.Stream.Write(frame, 0, frame.Length);
		}
		catch (Exception)
		{
			// The peer's own reader sees the broken connection and takes it out.
		}
	}
}
