// Photon stand-in: RoomInfo (a room-list entry), Room (the room the client is in) and Player; property changes are kept here at once and sent to the server stand-in.
using System.Collections.Generic;

namespace ExitGames.Client.Photon.LoadBalancing
{
	public class RoomInfo
	{
		internal bool open = true, visible = true;
		internal int playerCount;

		internal RoomInfo(string name)
		{
			Name = name;
			CustomProperties = new Hashtable();
		}

		public string Name { get; private set; }
		public bool IsOpen { get { return open; } }
		public bool IsVisible { get { return visible; } }
		public virtual int PlayerCount { get { return playerCount; } }
		public Hashtable CustomProperties { get; internal set; }
	}

	public class Room : RoomInfo
	{
		readonly LoadBalancingClient m_Client;
		internal int MasterClientId;

		internal Room(LoadBalancingClient client, string name) : base(name)
		{
			m_Client = client;
			Players = new Dictionary<int, Player>();
		}

		public Dictionary<int, Player> Players { get; private set; }
		public override int PlayerCount { get { return Players.Count; } }

		public new bool IsOpen
		{
			get { return open; }
			set { open = value; Send(null, PhotonWire.KeyOpen, value); }
		}

		public new bool IsVisible
		{
			get { return visible; }
			set { visible = value; Send(null, PhotonWire.KeyVisible, value); }
		}

		/// <summary>Merges the keys into this room's properties and sends them to the others.</summary>
		public void SetCustomProperties(Hashtable propertiesToSet)
		{
			if (propertiesToSet == null) return;
			CustomProperties.Merge(propertiesToSet);
			Send(propertiesToSet, 0, false);
		}

		void Send(Hashtable properties, byte flagKey, bool flag)
		{
			if (m_Client.CurrentRoom == this) m_Client.SendProperties(0, properties, flagKey, flag);
		}
	}

	public class Player
	{
		readonly LoadBalancingClient m_Client;

		internal Player(LoadBalancingClient client, int id)
		{
			m_Client = client;
			ID = id;
			NickName = string.Empty;
			CustomProperties = new Hashtable();
		}

		public int ID { get; internal set; }
		public string NickName { get; internal set; }
		public bool IsLocal { get { return m_Client.LocalPlayer == this; } }
		public bool IsMasterClient { get { return RoomReference != null && RoomReference.MasterClientId == ID; } }
		public Hashtable CustomProperties { get; internal set; }
		public Room RoomReference { get; internal set; }

		/// <summary>Merges the keys into this player's properties and, in a room, sends them to the others.</summary>
		public void SetCustomProperties(Hashtable propertiesToSet)
		{
			if (propertiesToSet == null) return;
			CustomProperties.Merge(propertiesToSet);
			if (RoomReference != null && m_Client.CurrentRoom == RoomReference) m_Client.SendProperties(ID, propertiesToSet, 0, false);
		}
	}
}
