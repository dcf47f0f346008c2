// Photon stand-in: LoadBalancingClient and LoadBalancingPeer, the lobby, room and event operations against the server stand-in (stubs/PhotonServer).
using System.Collections.Generic;

namespace ExitGames.Client.Photon.LoadBalancing
{
	public enum ClientState
	{
		Uninitialized,
		ConnectingToMasterserver,
		JoinedLobby,
		Joining,
		Joined,
		Leaving,
		Disconnected,
	}

	public class TypedLobby
	{
	}

	public static class ParameterCode
	{
		public const byte CustomEventContent = PhotonWire.KeyData;
	}

	public class RaiseEventOptions
	{
		public static readonly RaiseEventOptions Default = new RaiseEventOptions();

		public ReceiverGroup Receivers;
		public int[] TargetActors;
	}

	public class RoomOptions
	{
		public byte MaxPlayers;
		public bool IsOpen = true;
		public Hashtable CustomRoomProperties;
		public string[] CustomRoomPropertiesForLobby;
	}

	public class LoadBalancingPeer : PhotonPeer
	{
		/// <summary>The content is written (custom types through their registered serializer) before this returns.</summary>
		public virtual bool OpRaiseEvent(byte eventCode, object customEventContent, bool sendReliable, RaiseEventOptions raiseEventOptions)
		{
			Dictionary<byte, object> parameters = new Dictionary<byte, object>();
			parameters[PhotonWire.KeyCode] = eventCode;
			if (customEventContent != null) parameters[PhotonWire.KeyData] = customEventContent;
			if (raiseEventOptions != null)
			{
				parameters[PhotonWire.KeyReceivers] = (byte)raiseEventOptions.Receivers;
				if (raiseEventOptions.TargetActors != null) parameters[PhotonWire.KeyTargets] = raiseEventOptions.TargetActors;
			}
			return SendOperation(PhotonWire.OpRaiseEvent, parameters);
		}
	}

	/// <summary>
	/// Connects to MasterServerAddress ("host:port"), joins the lobby by itself, and keeps the room
	/// list, the current room, its players and their properties as Service() hands on what arrived.
	/// Subclasses hear of it through OnStatusChanged, OnOperationResponse and OnEvent (every event,
	/// the server's own join, leave, property and room-list events included), called after this
	/// class has taken the change in.
	/// </summary>
	public class LoadBalancingClient
	{
		public LoadBalancingClient(ConnectionProtocol protocol)
		{
			loadBalancingPeer = new LoadBalancingPeer();
			loadBalancingPeer.StatusHandler = HandleStatus;
			loadBalancingPeer.FrameHandler = HandleFrame;
			LocalPlayer = new Player(this, -1);
			RoomInfoList = new Dictionary<string, RoomInfo>();
		}

		public string MasterServerAddress { get; set; }
		public string AppId { get; set; }
		public string AppVersion { get; set; }
		public string NickName { get { return LocalPlayer.NickName; } set { LocalPlayer.NickName = value; } }
		public ClientState State { get; protected set; }
		public Player LocalPlayer { get; private set; }
		public Room CurrentRoom { get; private set; }
		public Dictionary<string, RoomInfo> RoomInfoList { get; private set; }
		public LoadBalancingPeer loadBalancingPeer { get; private set; }
		public bool IsConnectedAndReady { get { return State == ClientState.JoinedLobby || State == ClientState.Joined; } }

		public virtual bool Connect()
		{
			State = ClientState.ConnectingToMasterserver;
			if (loadBalancingPeer.Connect(MasterServerAddress)) return true;
			State = ClientState.Disconnected;
			return false;
		}

		public void Disconnect()
		{
			loadBalancingPeer.Disconnect();
			// State goes to Disconnected at once; Photon's client sets Disconnecting and waits for
			// the peer.
			LeftRoom(ClientState.Disconnected);
		}

		public void Service()
		{
			loadBalancingPeer.Service();
		}

		public virtual bool OpCreateRoom(string roomName, RoomOptions roomOptions, TypedLobby lobby)
		{
			Dictionary<byte, object> parameters = new Dictionary<byte, object>();
			if (roomName != null) parameters[PhotonWire.KeyRoomName] = roomName;
			parameters[PhotonWire.KeyMaxPlayers] = roomOptions.MaxPlayers;
			parameters[PhotonWire.KeyOpen] = roomOptions.IsOpen;
			parameters[PhotonWire.KeyProperties] = roomOptions.CustomRoomProperties;
			parameters[PhotonWire.KeyLobbyKeys] = roomOptions.CustomRoomPropertiesForLobby;
			return Join(PhotonWire.OpCreateRoom, parameters);
		}

		public virtual bool OpJoinRoom(string roomName)
		{
			Dictionary<byte, object> parameters = new Dictionary<byte, object>();
			parameters[PhotonWire.KeyRoomName] = roomName;
			return Join(PhotonWire.OpJoinRoom, parameters);
		}

		public virtual bool OpLeaveRoom()
		{
			if (State != ClientState.Joined) return false;
			State = ClientState.Leaving;
			return loadBalancingPeer.SendOperation(PhotonWire.OpLeave, new Dictionary<byte, object>());
		}

		public virtual void OnStatusChanged(StatusCode statusCode)
		{
		}

		public virtual void OnOperationResponse(OperationResponse operationResponse)
		{
		}

		public virtual void OnEvent(EventData photonEvent)
		{
		}

		bool Join(byte operation, Dictionary<byte, object> parameters)
		{
			if (State != ClientState.JoinedLobby) return false;
			parameters[PhotonWire.KeyPlayerProps] = LocalPlayer.CustomProperties;
			State = ClientState.Joining;
			// The room is joined on this same connection; Photon's client moves to a game server
			// first.
			return loadBalancingPeer.SendOperation(operation, parameters);
		}

		internal void SendProperties(int actor, Hashtable properties, byte flagKey, bool flag)
		{
			Dictionary<byte, object> parameters = new Dictionary<byte, object>();
			parameters[PhotonWire.KeyActor] = actor;
			if (properties != null) parameters[PhotonWire.KeyProperties] = properties;
			if (flagKey != 0) parameters[flagKey] = flag;
			loadBalancingPeer.SendOperation(PhotonWire.OpSetProperties, parameters);
		}

		void LeftRoom(ClientState state)
		{
			CurrentRoom = null;
			LocalPlayer.RoomReference = null;
			LocalPlayer.ID = -1;
			State = state;
		}

		void HandleStatus(StatusCode statusCode)
		{
			if (statusCode == StatusCode.Connect)
			{
				Dictionary<byte, object> parameters = new Dictionary<byte, object>();
				parameters[PhotonWire.KeyNick] = NickName;
				// The lobby is always joined right after connecting; Photon's client does so only
				// while AutoJoinLobby is on.
				loadBalancingPeer.SendOperation(PhotonWire.OpJoinLobby, parameters);
			}
			else if (statusCode == StatusCode.Disconnect)
			{
				loadBalancingPeer.Disconnect();
				LeftRoom(ClientState.Disconnected);
			}
			OnStatusChanged(statusCode);
		}

		void HandleFrame(byte kind, byte code, short returnCode, Dictionary<byte, object> parameters)
		{
			if (kind == PhotonWire.Response)
			{
				TakeResponse(code, returnCode, parameters);
				OnOperationResponse(new OperationResponse { OperationCode = code, ReturnCode = returnCode, Parameters = parameters });
			}
			else
			{
				TakeEvent(code, parameters);
				OnEvent(new EventData { Code = code, Parameters = parameters });
			}
		}

		void TakeResponse(byte code, short returnCode, Dictionary<byte, object> parameters)
		{
			if (code == PhotonWire.OpJoinLobby || code == PhotonWire.OpLeave)
			{
				// Leaving lands straight back in the lobby; Photon's client reconnects to the
				// master server first.
				LeftRoom(ClientState.JoinedLobby);
			}
			else if (code == PhotonWire.OpCreateRoom || code == PhotonWire.OpJoinRoom)
			{
				if (returnCode != 0)
				{
					State = ClientState.JoinedLobby;
					return;
				}
				Room room = new Room(this, (string)parameters[PhotonWire.KeyRoomName]);
				room.open = (bool)parameters[PhotonWire.KeyOpen];
				room.visible = (bool)parameters[PhotonWire.KeyVisible];
				room.CustomProperties = (Hashtable)parameters[PhotonWire.KeyProperties];
				room.MasterClientId = (int)parameters[PhotonWire.KeyMaster];
				LocalPlayer.ID = (int)parameters[PhotonWire.KeyActor];
				foreach (KeyValuePair<object, object> pair in (Hashtable)parameters[PhotonWire.KeyPlayers])
				{
					AddPlayer(room, (int)pair.Key, (Hashtable)pair.Value);
				}
				CurrentRoom = room;
				State = ClientState.Joined;
			}
		}

		void AddPlayer(Room room, int id, Hashtable description)
		{
			Player player = id == LocalPlayer.ID ? LocalPlayer : new Player(this, id);
			player.NickName = (string)description[PhotonWire.KeyNick];
			player.CustomProperties = (Hashtable)description[PhotonWire.KeyProperties];
			player.RoomReference = room;
			room.Players[id] = player;
		}

		void TakeEvent(byte code, Dictionary<byte, object> parameters)
		{
			if (code == PhotonWire.EvGameList)
			{
				Dictionary<string, RoomInfo> list = new Dictionary<string, RoomInfo>();
				foreach (KeyValuePair<object, object> pair in (Hashtable)parameters[PhotonWire.KeyGameList])
				{
					Hashtable entry = (Hashtable)pair.Value;
					RoomInfo info = new RoomInfo((string)pair.Key);
					info.open = (bool)entry[PhotonWire.KeyOpen];
					info.visible = (bool)entry[PhotonWire.KeyVisible];
					info.playerCount = (int)entry[PhotonWire.KeyCount];
					info.CustomProperties = (Hashtable)entry[PhotonWire.KeyProperties];
					list[info.Name] = info;
				}
				RoomInfoList = list;
				return;
			}
			Room room = CurrentRoom;
			if (room == null || code < PhotonWire.EvProperties) return;
			int actor = (int)parameters[PhotonWire.KeyActor];
			if (code == PhotonWire.EvJoin)
			{
				AddPlayer(room, actor, new Hashtable { { PhotonWire.KeyNick, parameters[PhotonWire.KeyNick] }, { PhotonWire.KeyProperties, parameters[PhotonWire.KeyProperties] } });
			}
			else if (code == PhotonWire.EvLeave)
			{
				Player player;
				if (room.Players.TryGetValue(actor, out player)) player.RoomReference = null;
				room.Players.Remove(actor);
				room.MasterClientId = (int)parameters[PhotonWire.KeyMaster];
			}
			else if (actor == 0)
			{
				room.CustomProperties.Merge(parameters[PhotonWire.KeyProperties] as Hashtable);
				object flag;
				if (parameters.TryGetValue(PhotonWire.KeyOpen, out flag)) room.open = (bool)flag;
				if (parameters.TryGetValue(PhotonWire.KeyVisible, out flag)) room.visible = (bool)flag;
			}
			else
			{
				Player player;
				if (room.Players.TryGetValue(actor, out player)) player.CustomProperties.Merge(parameters[PhotonWire.KeyProperties] as Hashtable);
			}
		}
	}
}
