/*
 * Wraps a Photon LoadBalancing client in a Unity singleton component that connects to a master
 * server, creates or joins rooms, and exchanges custom events. CreateInstance builds the object
 * and runs Initialize and then Connect. From then on, Update pumps m_Network.Service each frame,
 * which delivers incoming events to OnEvent. LateUpdate flushes battle requests queued by
 * Send_Pack as one PACK event per buffer. Team-membership requests go to the master client, which
 * edits the team description stored on the room, and while the app is paused a background thread
 * keeps sending acknowledgements.
 */
using UnityEngine;
using System.Threading;
using System.Collections;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using ExitGames.Client.Photon.LoadBalancing;

/// <summary>
/// アプリケーション用フォトンマネージャ.
/// </summary>
[AddComponentMenu("Scripts/Application/Network/appPhotonManager")]
public class appPhotonManager : MonoBehaviour
{
	/// <summary>
	/// VERSION is written into the "ver" property of every room this class creates, and "ver" is
	/// one of the keys published to the lobby, so room listings carry it.
	/// </summary>
	public const  string VERSION = "1.4.0.3";

	// 各種送信先ロケーション.
	public enum ReceiverGroup : int
	{
		/// <summary>
		/// Each value is the Photon receiver group cast to int, so the SendEvent overloads can cast
		/// it straight back to the library enum.
		/// </summary>
		ALL = (int)ExitGames.Client.Photon.LoadBalancing.ReceiverGroup.All,
		MASTER = (int)ExitGames.Client.Photon.LoadBalancing.ReceiverGroup.MasterClient,
		OTHERS = (int)ExitGames.Client.Photon.LoadBalancing.ReceiverGroup.Others,
	}

	/// <summary>
	/// Codes 10 to 13 each have their own case in OnEvent, and codes from USER_TOP up to USER_TOP
	/// plus 29 are forwarded to appBattleEvent.
	/// </summary>
	public enum EventCode : int
	{
		NONE				= 0,
		TOP					= 10,
		ADD_TEAMMEMBER_AUTO	= TOP,
		ADD_TEAMMEMBER		= TOP + 1,
		REMOVE_TEAMMEMBER	= TOP + 2,
		PACK				= TOP + 3,
		MAX					= TOP + 4,
		USER_TOP			= 100,
	}


	//--------------------------------------------------------------------
	// Property.
	//--------------------------------------------------------------------
	public string m_AppId = string.Empty;

	
	
	
	//--------------------------------------------------------------------
	// Public methods.
	//--------------------------------------------------------------------
	// 初期化済みか?.
	public bool isInitialized { get { return m_Initialize; } }
	public bool IsInitialized(){ return m_Initialize; }

	// インスタンスの取得.
	public static appPhotonManager instance { get { return m_Instance; } }
	public static bool HasInstance(){ return (m_Instance != null); }

	// 接続済みかのチェック関数.
	public static bool IsConnected()
	{
		if( m_Instance != null )
		{
			// Any state other than Disconnected counts, so a client that is still connecting or
			// switching servers already reports as connected.
			if( m_Instance.GetClientState() != ExitGames.Client.Photon.LoadBalancing.ClientState.Disconnected ) return true;
		}
		return false;
	}
	// 未接続かのチェック関数.
	public static bool IsDisconnected()
	{
		if( m_Instance != null )
		{
			// With no instance this returns true; otherwise it is always the opposite of
			// IsConnected.
			if( m_Instance.GetClientState() != ExitGames.Client.Photon.LoadBalancing.ClientState.Disconnected ) return false;
		}
		return true;
	}

	// マスタサーバーアドレス取得.
	public static string GetMasterServerAddress()
	{
		if( IsConnected() ) { return m_Instance.m_Network.MasterServerAddress; }
		return string.Empty;
	}

	// ルームホストが存在するかどうか取得.
	public static bool IsRoomHost()
	{
		if( IsConnected() )
		{
			ExitGames.Client.Photon.LoadBalancing.Room roomData =  m_Instance.GetRoom();
			// GetRoom returns null unless the client is in the Joined state, so this is false
			// anywhere outside a room.
			if( roomData != null && appPhotonUtil.GetHost( roomData ) != null ) return true;
		}
		return false;
	}

	/// <summary>
	/// ルームホストのIDを取得する
	/// </summary>
	/// <returns>Host player ID. if error, return -1.</returns>
	public static int GetRoomHostId()
	{
		if( IsConnected() )
		{
			ExitGames.Client.Photon.LoadBalancing.Room roomData =  m_Instance.GetRoom();
			if( roomData != null )
			{
				ExitGames.Client.Photon.LoadBalancing.Player hostPlayer = appPhotonUtil.GetHost( roomData );
				if( hostPlayer != null )
					return hostPlayer.ID;
			}
		}
		// -1 covers every failure: no instance, not connected, not in a room, or no host found.
		return -1;
	}
	
	// エラー確認.
	private static string m_Error = string.Empty;
	/// <summary>
	/// The static m_Error takes priority over the client's own isError flag. It is set when Service
	/// throws in Update, survives Release, and is cleared only by Initialize.
	/// </summary>
	public static bool IsError()
	{
		if( string.IsNullOrEmpty( m_Error ) == false ) return true;

		if( IsConnected() )
		{
			if( m_Instance.GetNetwork() != null ) return m_Instance.GetNetwork().isError;
		}
		return false;
	}

	/// <summary>
	/// simpleSingletonの作成.
	/// </summary>
	/// <param name="playerName">プレイヤーを一意に識別するための名前.</param>
	/// <param name="host">使用するホスト情報.</param>
	public static void CreateInstance( string playerName, appNetworkElement.DataHost host )
	{
		// The bool cast uses Unity's object test, so an instance whose GameObject has been
		// destroyed also counts as missing and gets replaced.
		if( (bool)m_Instance == false )
		{
			GameObject gameObject = sysMonoSingletonUtil.CreateObject( typeof(appPhotonManager) );	// MonoBehaviour型の型情報を渡して、GameObjectを確保する受け皿を作る.
			if( gameObject != null )
			{
				m_Instance = gameObject.GetComponent<appPhotonManager>();								// MonoBehaviour部分を参照する(後は、自分の好きなように使ってよい).
				// Without the component the application quits, because the static helpers all go
				// through m_Instance.
				if( m_Instance == null ) { appDebugMenu.LogError("Non component > Singleton/appPhotonManager"); Application.Quit(); return; }
				// Initialize has to run before Connect: Update returns early until m_Initialize is
				// true, so without it Service would never be pumped.
				m_Instance.Initialize();
				// This overload ends up connecting to hostname:udp_port; Connect's four-argument
				// form builds that string.
				m_Instance.Connect( playerName, host.hostname, host.tcp_port, host.udp_port );
			}
		}
	}

	/// <summary>
	/// simpleSingletonの作成.
	/// </summary>
	/// <param name="playerName">プレイヤーを一意に識別するための名前.</param>
	/// <param name="host">使用するホスト情報.</param>
	public static void CreateInstance( string playerName, string host )
	{
		// Same flow as the DataHost overload, except the address string goes to Connect unchanged.
		if( (bool)m_Instance == false )
		{
			GameObject gameObject = sysMonoSingletonUtil.CreateObject( typeof(appPhotonManager) );	// MonoBehaviour型の型情報を渡して、GameObjectを確保する受け皿を作る.
			if( gameObject != null )
			{
				m_Instance = gameObject.GetComponent<appPhotonManager>();								// MonoBehaviour部分を参照する(後は、自分の好きなように使ってよい).
				if( m_Instance == null ) { appDebugMenu.LogError("Non component > Singleton/appPhotonManager"); Application.Quit(); return; }
				m_Instance.Initialize();
				m_Instance.Connect( playerName, host );
			}
		}
	}

	/// <summary>
	/// simpleSingletonの削除.
	/// </summary>
	public static void DestroyInstance()
	{
		if( m_Instance != null )
		{
			// Release disconnects and stops the peer's thread before the GameObject is destroyed.
			// Clearing m_Instance afterwards lets a later CreateInstance build a fresh one.
			m_Instance.Release();												// 解放して.
			Destroy( m_Instance.gameObject );									// GameObjectも廃棄.
			m_Instance = null;
		}
	}




	void OnApplicationQuit()
	{
		// Release sets m_Network to null, in which case there is nothing left to close.
		if( m_Network == null ) return;

		m_Network.Disconnect();
		LoadBalancingPeer peer = m_Network.loadBalancingPeer;
		if (peer != null)
		{
			// Same order as Disconnect(): the disconnect request goes out first, then the peer's
			// own thread is stopped.
			peer.StopThread();
		}
	}

	private Thread thread;
	/// <summary>
	/// threadClient tells the pause thread which client to serve, and setting it to null is the
	/// signal for that thread to stop. Writes to it and the check inside SendAcks are made under
	/// threadClientLock.
	/// </summary>
	private LoadBalancingClient threadClient;
	private object threadClientLock = new object();

	public void OnApplicationPause(bool willPause)
	{
		if (willPause)
		{
			// The client must be published before the thread starts, because SendAcks leaves its
			// loop at once when threadClient is still null.
			lock (this.threadClientLock)
			{
				this.threadClient = m_Network;
			}
			// A new thread is started on each pause. IsBackground keeps it from holding the
			// process open at exit.
			this.thread = new Thread(this.SendAcks);
			this.thread.IsBackground = true;
			this.thread.Start();
		}
		else
		{
			// Clearing threadClient under the lock makes the pause thread exit at its next check,
			// at most about one 10 ms sleep later.
			lock (this.threadClientLock)
			{
				this.threadClient = null;
			}
		}

		if (m_Network == null || m_Network.loadBalancingPeer == null )
		{
			return;
		}
		
		LoadBalancingPeer peer = m_Network.loadBalancingPeer;
		appDebugMenu.Log("OnApplicationPause " +(willPause?"SLEEP":"WAKE")+ " time: "+ System.DateTime.Now.ToLongTimeString() + " " + peer.BytesIn + "in "+peer.BytesOut+"out");
		if (!willPause)
		{
			// On resume, one Service call processes whatever arrived during the pause before the
			// next Update runs. If it throws, the connection is released, but unlike in Update no
			// m_Error is recorded.
			try {
				peer.Service();

				// The result is in TickCount milliseconds; for example 125000 minus 120000 means
				// 5000 ms since the last socket receive.
				int timeSinceLastReceive = System.Environment.TickCount - peer.TimestampOfLastSocketReceive;
				appDebugMenu.Log("IsConnectedAndReady: " + m_Network.IsConnectedAndReady +" timeSinceLastReceive: "+ timeSinceLastReceive);
			} catch {
				appDebugMenu.LogWarning("ERROR: lbPeer.Service()");
				Release();
			}
		}
	}

	/// <summary>
	/// Runs on the pause thread and only sends acknowledgements, so the peer keeps answering the
	/// server while Update is not calling Service.
	/// </summary>
	void SendAcks()
	{
		while (true && this.threadClient != null)
		{
			lock (this.threadClientLock)
			{
				// The value is checked again inside the lock because the main thread may have
				// cleared threadClient after the loop condition was read.
				if (this.threadClient != null)
				{
					this.threadClient.loadBalancingPeer.SendAcksOnly();
				}
				else
				{
					break;
				}
			}
			// 1/T  1000/10 = 100Hz
			Thread.Sleep(10);
		}
	}
	
	
	//--------------------------------------------------------------------
	// Private methods.
	//--------------------------------------------------------------------
	void Awake()
	{
	}

	// Public methods.
	public void Initialize()
	{
		// A second call does nothing, so an existing connection is kept as it is.
		if( isInitialized ) return;

		// Closes any client left over from earlier use before the flag is set.
		Disconnect();

		m_Initialize = true;
		// Clears the static error, so IsError goes back to reflecting only the live client.
		m_Error	= null;
	}

	public void Release()
	{
		// Afterwards m_Network is null and m_Initialize is false. Update and LateUpdate stop
		// working, the SendEvent and Send_ helpers do nothing, and GetClientState reports
		// Disconnected. Initialize and Connect must both run again before the instance is usable.
		Disconnect();

		m_Network = null;
		m_Initialize = false;
	}

	// Update is called once per frame
	protected void Update()
	{
		if( !isInitialized ) return;

		if( m_Network != null )
		{
			try
			{
				// Service drives both sending and receiving, and incoming events reach OnEvent
				// from inside this call.
				m_Network.Service();
			}
			catch( System.Exception e )
			{
				appDebugMenu.LogWarning( "ERROR: m_Network.Service() > "+e );
				// The error is recorded before Release so that IsError stays true even though the
				// client it would otherwise check is gone.
				m_Error = "ERROR: m_Network.Service()";
				Release();
			}
		}
	}

	// LateUpdate is called every frame
	protected void LateUpdate()
	{
		if( m_Network == null ) return;

		// The reliable and unreliable batches go to OTHERS as separate PACK events, reliable
		// first. Each buffer is cleared only after it is sent, so requests queued by Send_Pack
		// during a frame leave together at the end of that frame. This runs whether or not the
		// instance is initialized, as long as m_Network exists.
		if( m_CustomDataReliable.GetSize() > 0 )
		{
			SendEvent( ReceiverGroup.OTHERS, m_CustomDataReliable, true );
			m_CustomDataReliable.Clear();
		}
		if( m_CustomData.GetSize() > 0 )
		{
			SendEvent( ReceiverGroup.OTHERS, m_CustomData, false );
			m_CustomData.Clear();
		}
	}

	/// <summary>
	/// マスターサーバーに接続.
	/// </summary>
	public void Connect( string playerName, string masterServerAddress )
	{
		appDebugMenu.Log( "network connect" );
		// Every connect begins by closing the previous client, so calling Connect twice replaces
		// the connection.
		Disconnect();

		// An empty m_AppId aborts after the old client has already been disconnected, so no new
		// client is created.
		if( string.IsNullOrEmpty( m_AppId ) == true )
		{
			sysDebugMenu.LogError( 	"アプリケーションIDが必須！！！！" );
			return ;
		}

		appPhotonCustomTypes.Register();

		m_Network = new appPhoton( ConnectionProtocol.Udp );
		m_Network.MasterServerAddress							= masterServerAddress;
		m_Network.AppId											= "LoadBalancing";
		m_Network.AppVersion									= "1.0";
		m_Network.NickName										= playerName;
		// EventAction is what routes received events to OnEvent while Service runs.
		m_Network.EventAction									= OnEvent;
		m_Network.Connect();

		appDebugMenu.Log("タイムアウト時間 > "+m_Network.loadBalancingPeer.DisconnectTimeout+" msec");
	}

	public void Connect( string playerName, string masterServerAddress, int tcpPort, int udpPort  )
	{
		// Only udpPort is used, matching the Udp protocol Connect builds the client with; host
		// "srv" with udpPort 5055 gives "srv:5055".
		Connect( playerName, masterServerAddress+":"+udpPort );
	}

	public void Disconnect()
	{
		if( m_Network != null )
		{
			appDebugMenu.Log( "network disconnect" );
			m_Network.Disconnect();
			LoadBalancingPeer peer = m_Network.loadBalancingPeer;
			// m_Network stays assigned here; only Release drops the reference.
			peer.StopThread();
		}
	}


	public ExitGames.Client.Photon.LoadBalancing.ClientState GetClientState()
	{
		if(  m_Network != null ) return m_Network.State;
		return ExitGames.Client.Photon.LoadBalancing.ClientState.Disconnected;
	}

	public appPhoton GetNetwork() { return m_Network; }

	/// <summary>
	/// Unlike most getters here, this one has no null check, so it needs a live m_Network.
	/// </summary>
	public ExitGames.Client.Photon.LoadBalancing.Player GetLocalPlayer() { return m_Network.LocalPlayer; }

	/// <summary>
	/// Pre-increment means the first call returns 1, the next 2, and so on. m_Ticket is per
	/// instance and is written nowhere else in this class.
	/// </summary>
	public int GetTicket() { return ++m_Ticket; }

	public int GetReturnCode() { return m_Network.ReturnCode; }

	// マスタークライアントかを取得する.
	public bool IsMasterClient()
	{
		if( IsJoined() ) { return m_Network.LocalPlayer.IsMasterClient; }
		return false;
	}

	// ロビーに参入済みかをチェック.
	public bool IsJoinedLobby()
	{
		if( GetClientState() == ExitGames.Client.Photon.LoadBalancing.ClientState.JoinedLobby ) { return true; }
		return false;
	}

	// ルームに参加済みかをチェック.
	public bool IsJoined()
	{
		if( GetClientState() == ExitGames.Client.Photon.LoadBalancing.ClientState.Joined ) { return true; }
		return false;
	}

	// ルームの作成.
	public void CreateRoom( int maxPlayer )
	{
		// -1 means no password, which steers CreateRoom into the branch without a "pass" property.
		this.CreateRoom( maxPlayer, -1 );
	}
	public void CreateRoom( int maxPlayer, int pass )
	{
		bool isOpenRoom = false;
		// Any pass of 0 or more takes the first branch, which adds "pass" to the room properties:
		// 1234 stores pass=1234, while -1 leaves the key out.
		if( pass >= 0 ) { isOpenRoom = true; }

		if( m_Network != null )
		{	// ルーム作成.
			ExitGames.Client.Photon.LoadBalancing.RoomOptions options = new ExitGames.Client.Photon.LoadBalancing.RoomOptions();
			// The byte cast wraps values above 255; for example 260 becomes 4.
			options.MaxPlayers										 = (byte)maxPlayer;

			// 同時に入るフレンドID自分のものを取る.
			long userId = appPlayerPrefs.playerData.id;

			// 自分のリーダキャラ情報.
			long				 leaderId	= 0;
			int					 leaderLv	= 0;
			float				 leaderExHp	= 0.0f;
			float				 leaderExAt	= 0.0f;
			float				 leaderExSp	= 0.0f;
			int					 leaderLuck	= 0;
			// If there is no leader, or its character data is not found, every leader field stays
			// 0 and is published anyway.
			appTeamPlayer.Desc.Param leader = appCommon.instance.playerDesc.GetLeader();
			appNetworkElement.DataChara chaData;
			if( ( leader != null ) && appPlayerPrefs.TryGetCharaData( leader.dataId, out chaData ) )
			{
				leaderId	= chaData.char_id;
				leaderLv	= (int)chaData.level;
				leaderExHp	= chaData.realExtHp;
				leaderExAt	= chaData.realExtAtk;
				leaderExSp	= chaData.realExtSpd;
				// The luck sent is the sum of three sources, for example 10 + 5 + 3 = 18.
				leaderLuck	= (chaData.luck + chaData.bonus_luck + chaData.extend_luck);
			}

			if( isOpenRoom )
			{
				options.CustomRoomProperties					= new ExitGames.Client.Photon.Hashtable( )
																{
																	{"ver",				VERSION},
																	{"pass",			pass},
																	{"name",			appPlayerPrefs.playerData.name},
																	{"seed",			sysRandom.newSeed},
																	{"owner",			appPlayerPrefs.GetUuid()},							// 一意なID(UUIDを渡す)
																	{"quest",			appCommon.instance.valueList.GetFieldString("quest")},
																	{"quest_id",		0},
																	{"map",				appCommon.instance.valueList.GetFieldString("map")},
																	{"state",			2},
																	{"revive",			appCommonParam.REVIVE_MAX},
																	{"team",			"{}"},
																	{"userId",			userId},
																	{"leaderId",		leaderId},
																	{"leaderLevel",		leaderLv},
																	{"leaderExHp",		leaderExHp},
																	{"leaderExAt",		leaderExAt},
																	{"leaderExSp",		leaderExSp},
																	{"leaderLuck",		leaderLuck},
																};
				// Only these keys appear in the lobby room list; others such as seed, revive and
				// team can be read only inside the room.
				options.CustomRoomPropertiesForLobby			= new string[] { "ver", "pass", "name", "owner", "map", "quest", "state", "userId", "leaderId", "leaderLevel", "leaderExHp", "leaderExAt", "leaderExSp", "leaderLuck" };
			}
			else
			{
				options.CustomRoomProperties					= new ExitGames.Client.Photon.Hashtable( )
																{
																	{"ver",				VERSION},
																	{"name",			appPlayerPrefs.playerData.name},
																	{"seed",			sysRandom.newSeed},
																	{"owner",			appPlayerPrefs.GetUuid()},							// 一意なID(UUIDを渡す)
																	{"quest",			appCommon.instance.valueList.GetFieldString("quest")},
																	{"quest_id",		0},
																	{"map",				appCommon.instance.valueList.GetFieldString("map")},
																	{"state",			2},
																	{"revive",			appCommonParam.REVIVE_MAX},
																	{"team",			"{}"},
																	{"userId",			userId},
																	{"leaderId",		leaderId},
																	{"leaderLevel",		leaderLv},
																	{"leaderExHp",		leaderExHp},
																	{"leaderExAt",		leaderExAt},
																	{"leaderExSp",		leaderExSp},
																	{"leaderLuck",		leaderLuck},
																};
				options.CustomRoomPropertiesForLobby			= new string[] { "ver", "pass", "name", "owner", "map", "quest", "state", "userId", "leaderId", "leaderLevel", "leaderExHp", "leaderExAt", "leaderExSp", "leaderLuck" };
			}

			options.IsOpen											= true;
			// Passing a null room name leaves it to the server to assign one.
			m_Network.OpCreateRoom( null, options, null );
		}
	}

	// ルームへの参加.
	public void JoinRoom( ExitGames.Client.Photon.LoadBalancing.RoomInfo roomInfo )
	{
		if( m_Network != null ) 
		{
			// roomInfo must not be null; only its Name is used.
			m_Network.OpJoinRoom( roomInfo.Name );
		}
	}
	public void JoinRoom( string roomName )
	{
		if( m_Network != null ) 
		{
			m_Network.OpJoinRoom( roomName );
		}
	}

	// ルームに入っている時だけしか有効性がない.
	public void LeaveRoom()
	{
		if( m_Network != null )
		{
			m_Network.OpLeaveRoom();
		}
	}

	// ルーム名を取得する.
	public string GetRoomName()
	{
		if( IsJoined() ) { return m_Network.LocalPlayer.RoomReference.Name; }
		return string.Empty;
	}

	// ルーム情報を取得する.
	public ExitGames.Client.Photon.LoadBalancing.Room GetRoom()
	{
		// Null outside the Joined state. IsRoomHost, GetRoomHostId and the team event handlers
		// rely on this to skip work when not in a room.
		if( IsJoined() ) { return m_Network.LocalPlayer.RoomReference; }
		return null;
	}

	// ルームリスト中から指定ルーム情報を取得する.
	public ExitGames.Client.Photon.LoadBalancing.RoomInfo GetRoomInfo( string roomName )
	{
		if( IsJoinedLobby() )
		{
			// Linear scan comparing room names; returns null when not in the lobby or when no room
			// matches.
			foreach( KeyValuePair<string, ExitGames.Client.Photon.LoadBalancing.RoomInfo> pair in m_Network.RoomInfoList )
			{
				ExitGames.Client.Photon.LoadBalancing.RoomInfo info = pair.Value;
				if( info != null && info.Name == roomName )
				{
					return info;
				}
			}
		}
		return null;
	}

	// プレイヤーID取得.
	public int GetPlayerId()
	{
		if( IsJoined() ) { return m_Network.LocalPlayer.ID; }
		return -1;
	}

	// プレイヤー名取得.
	public string GetPlayerName()
	{
		if( IsJoined() ) { return m_Network.LocalPlayer.NickName; }
		return string.Empty;
	}

	// プレイヤー情報を取得する.
	public ExitGames.Client.Photon.LoadBalancing.Player GetPlayer()
	{
		if( IsJoined() ) { return m_Network.LocalPlayer; }
		return null;
	}
	public ExitGames.Client.Photon.LoadBalancing.Player GetPlayer( int id )
	{
		if( IsJoined() ) { return m_Network.CurrentRoom.GetPlayer( id ); }
		return null;
	}

	// プレイヤー情報をリストで取得する.
	public List<ExitGames.Client.Photon.LoadBalancing.Player> GetPlayerList()
	{
		if( IsJoined() ) { return appPhotonUtil.GetPlayerList( m_Network.CurrentRoom ); }
		return null;
	}


	/// <summary>
	/// カスタムイベント受信関数.
	/// </summary>
	private void OnEvent( EventData photonEvent )
	{
		byte eventcode = photonEvent.Code;

		switch( eventcode )
		{
		case (byte)EventCode.ADD_TEAMMEMBER_AUTO:
			{
				OnEvent_AddTeamMemberAuto( photonEvent );
				break;
			}
		case (byte)EventCode.ADD_TEAMMEMBER:
			{
				OnEvent_AddTeamMember( photonEvent );
				break;
			}
		case (byte)EventCode.REMOVE_TEAMMEMBER:
			{
				OnEvent_RemoveTeamMember( photonEvent );
				break;
			}
		case (byte)EventCode.PACK:
			{
				OnEvent_Pack( photonEvent );
				break;
			}
		default:
			{
				// Code 105 is forwarded, for example, while 130 and other unhandled codes are
				// dropped. Forwarding also needs a live appBattleEvent; without one, the event is
				// lost.
				if((eventcode >= (byte)EventCode.USER_TOP) && (eventcode < (byte)EventCode.USER_TOP+30))
				{
					if(appBattleEvent.HasInstance() == true)
					{
						object dataObj = null;
						// The content is tried first as a Request and then as a Hashtable, and
						// content of any other type is dropped. An event with no content is
						// forwarded with null data.
						if(photonEvent.Parameters.TryGetValue(ParameterCode.CustomEventContent, out dataObj) == true)
						{
							appBattleEventData.Request req = dataObj as appBattleEventData.Request;
							if(req != null)
							{
								appBattleEvent.instance.SendEvent( req );
							}
							else
							{
								ExitGames.Client.Photon.Hashtable addEvData = dataObj as ExitGames.Client.Photon.Hashtable;
								if( addEvData != null )
								{
									appBattleEvent.instance.SendEvent( photonEvent.Code, addEvData );
								}
							}
						}
						else
						{
							appBattleEvent.instance.SendEvent( photonEvent.Code, null );
						}
						break;	// DEFAULT処理呼び出さないで次へ。
					}
				}

				break;
			}
		}
	}

	/// <summary>
	/// カスタムイベントを送信する.
	/// </summary>
	public void SendEvent( ReceiverGroup group, byte code, ExitGames.Client.Photon.Hashtable evData )
	{
		if( m_Network != null )
		{
			// OTHERS keeps the library's default options. Any other group gets a fresh options
			// object, so the shared Default instance is never modified.
			ExitGames.Client.Photon.LoadBalancing.RaiseEventOptions options = ExitGames.Client.Photon.LoadBalancing.RaiseEventOptions.Default;
			if( group != ReceiverGroup.OTHERS )
			{
				options				= new ExitGames.Client.Photon.LoadBalancing.RaiseEventOptions();
				options.Receivers	= (ExitGames.Client.Photon.LoadBalancing.ReceiverGroup)group;
			}
			// Events sent with Hashtable content always go out reliably.
			m_Network.loadBalancingPeer.OpRaiseEvent( code, evData, true, options );
		}
	}
	
	/// <summary>
	/// カスタムイベントを送信する.
	/// </summary>
	public void SendEvent( ReceiverGroup group, byte code, string json, bool reliable )
	{
		if( m_Network != null )
		{
			ExitGames.Client.Photon.LoadBalancing.RaiseEventOptions options = ExitGames.Client.Photon.LoadBalancing.RaiseEventOptions.Default;
			if( group != ReceiverGroup.OTHERS )
			{
				options				= new ExitGames.Client.Photon.LoadBalancing.RaiseEventOptions();
				options.Receivers	= (ExitGames.Client.Photon.LoadBalancing.ReceiverGroup)group;
			}
			m_Network.loadBalancingPeer.OpRaiseEvent( code, json, reliable, options );
		}
	}

	public void SendEvent( ReceiverGroup group, appBattleEventData customData, bool reliable )
	{
		if( m_Network != null )
		{
			ExitGames.Client.Photon.LoadBalancing.RaiseEventOptions options = ExitGames.Client.Photon.LoadBalancing.RaiseEventOptions.Default;
			if( group != ReceiverGroup.OTHERS )
			{
				options				= new ExitGames.Client.Photon.LoadBalancing.RaiseEventOptions();
				options	.Receivers	= (ExitGames.Client.Photon.LoadBalancing.ReceiverGroup)group;
			}
			// Batches always use the PACK code, which is what routes them to OnEvent_Pack on the
			// receiving side.
			m_Network.loadBalancingPeer.OpRaiseEvent( (byte)EventCode.PACK, customData, reliable, options );
		}
	}

	public void SendEvent( ReceiverGroup group, appBattleEventData.Request req, bool reliable )
	{
		if( m_Network != null )
		{
			ExitGames.Client.Photon.LoadBalancing.RaiseEventOptions options = ExitGames.Client.Photon.LoadBalancing.RaiseEventOptions.Default;
			if( group != ReceiverGroup.OTHERS )
			{
				options				= new ExitGames.Client.Photon.LoadBalancing.RaiseEventOptions();
				options	.Receivers	= (ExitGames.Client.Photon.LoadBalancing.ReceiverGroup)group;
			}
			// The request's own code becomes the event code, so codes from 100 to 129 arrive in
			// OnEvent's forwarding branch.
			m_Network.loadBalancingPeer.OpRaiseEvent( (byte)req.code, req, reliable, options );
		}
	}

	public void SendEvent( int actorId, appBattleEventData.Request req, bool reliable )
	{
		if( m_Network != null )
		{
			ExitGames.Client.Photon.LoadBalancing.RaiseEventOptions options = ExitGames.Client.Photon.LoadBalancing.RaiseEventOptions.Default;
				options					= new ExitGames.Client.Photon.LoadBalancing.RaiseEventOptions();
				// TargetActors limits delivery to that one actor; for example, 3 reaches only the
				// player whose ID is 3.
				options	.TargetActors	= new int[]{ actorId };
			m_Network.loadBalancingPeer.OpRaiseEvent( (byte)req.code, req, reliable, options );
		}
	}



	/// <summary>
	/// 自動でチーム編成に人数を追加するイベント関連.
	/// </summary>
	public void Send_AddTeamMemberAuto( int id )
	{
		appDebugMenu.Log( "add team member -> playerId="+id );
		if( m_Network != null )
		{
			ExitGames.Client.Photon.Hashtable evData = new ExitGames.Client.Photon.Hashtable();
			// The payload uses byte keys: 0 holds the player ID and 1 the user ID.
			// OnEvent_AddTeamMemberAuto unboxes them as int and long, so the boxed types must
			// match exactly.
			evData[ (byte)0 ] = id;
			evData[ (byte)1 ] = appPlayerPrefs.GetUserId();
			// Sent only to the master client, whose handler rewrites the room's team description.
			SendEvent( ReceiverGroup.MASTER, (byte)EventCode.ADD_TEAMMEMBER_AUTO, evData );
		}
	}
	private void OnEvent_AddTeamMemberAuto( EventData photonEvent )
	{
		// Indexing Parameters and the unboxing casts throw if the content is missing or of another
		// type. Nothing here catches that, so the exception leaves through Service, where Update
		// records an error and releases the client.
		ExitGames.Client.Photon.Hashtable evData = photonEvent.Parameters[ ParameterCode.CustomEventContent ] as ExitGames.Client.Photon.Hashtable;
		int  playerId	= (int)	(evData[ (byte)0 ]);
		long userId		= (long)(evData[ (byte)1 ]);

		ExitGames.Client.Photon.LoadBalancing.Room roomData = GetRoom();
		if( roomData != null )
		{
			appTeam.Desc teamDesc = appPhotonUtil.GetTeamDesc( roomData );
			// When the room has no stored description yet, a new one is built so the first request
			// can still be applied.
			if( teamDesc == null ) { teamDesc = new appTeam.Desc( null ); }

			// メインゲームに入っていた場合はキャンセルする.
			appTeamManager.MasterState state = appPhotonUtil.GetState( roomData );
			// Once the room state is TOGAME the change is skipped, so membership stays fixed while
			// a game is running.
			if( state != appTeamManager.MasterState.TOGAME )
			{
				teamDesc.Remove( playerId );					// 削除して.
				teamDesc.Add   ( playerId, userId );			// ルームへ追加.
				appPhotonUtil  .SetTeamDesc( roomData, teamDesc );	// ルーム編成情報を更新.
			}
		}
	}

	public void Send_AddTeamMember( int teamNum, int id )
	{
		appDebugMenu.Log( "add team member -> teamNum="+teamNum+", playerId="+id );
		if( m_Network != null )
		{
			ExitGames.Client.Photon.Hashtable evData = new ExitGames.Client.Photon.Hashtable();
			// Keys 0, 1 and 2 carry the team number, player ID and user ID, in the order
			// OnEvent_AddTeamMember reads them.
			evData[ (byte)0 ] = teamNum;
			evData[ (byte)1 ] = id;
			evData[ (byte)2 ] = appPlayerPrefs.GetUserId();
			SendEvent( ReceiverGroup.MASTER, (byte)EventCode.ADD_TEAMMEMBER, evData );
		}
	}
	private void OnEvent_AddTeamMember( EventData photonEvent )
	{
		ExitGames.Client.Photon.Hashtable evData = photonEvent.Parameters[ ParameterCode.CustomEventContent ] as ExitGames.Client.Photon.Hashtable;
		int  teamNum		= (int)	(evData[ (byte)0 ]);
		int  playerId		= (int)	(evData[ (byte)1 ]);
		long userId			= (long)(evData[ (byte)2 ]);

		ExitGames.Client.Photon.LoadBalancing.Room roomData = GetRoom();
		if( roomData != null )
		{
			appTeam.Desc teamDesc = appPhotonUtil.GetTeamDesc( roomData );
			if( teamDesc == null ) { teamDesc = new appTeam.Desc( null ); }

			// メインゲームに入っていた場合はキャンセルする.
			appTeamManager.MasterState state = appPhotonUtil.GetState( roomData );
			if( state != appTeamManager.MasterState.TOGAME )
			{
				teamDesc.Remove( playerId );					// 削除して.
				// Unlike the auto variant, this passes along the team number the sender chose.
				teamDesc.Add   ( teamNum, playerId, userId );	// ルームへ追加.
				appPhotonUtil  .SetTeamDesc( roomData, teamDesc );	// ルーム編成情報を更新.
			}
		}
	}

	public void Send_RemoveTeamMember( int id )
	{
		appDebugMenu.Log( "remove team member -> playerId="+id );
		if( m_Network != null )
		{
			ExitGames.Client.Photon.Hashtable evData = new ExitGames.Client.Photon.Hashtable();
			evData[ (byte)0 ] = id;
			SendEvent( ReceiverGroup.MASTER, (byte)EventCode.REMOVE_TEAMMEMBER, evData );
		}
	}
	private void OnEvent_RemoveTeamMember( EventData photonEvent )
	{
		ExitGames.Client.Photon.Hashtable evData = photonEvent.Parameters[ ParameterCode.CustomEventContent ] as ExitGames.Client.Photon.Hashtable;
		int playerId = (int)(evData[ (byte)0 ]);

		ExitGames.Client.Photon.LoadBalancing.Room roomData = GetRoom();
		if( roomData != null )
		{
			appTeam.Desc teamDesc = appPhotonUtil.GetTeamDesc( roomData );
			if( teamDesc == null ) { teamDesc = new appTeam.Desc( null ); }

			// Removal is not gated on the TOGAME state, unlike both add handlers.
			teamDesc.Remove( playerId );						// 削除して.

			appPhotonUtil.SetTeamDesc( roomData, teamDesc );	// ルーム編成情報を更新.
		}
	}

	/// <summary>
	/// Requests are only queued here, and LateUpdate sends each non-empty queue once per frame.
	/// With no client, the request is dropped rather than kept for later.
	/// </summary>
	public void Send_Pack( appBattleEventData.Request req, bool reliable )
	{
		if( m_Network != null )
		{
			if(reliable == true)
			{
				m_CustomDataReliable.Add( req );
			}
			else{
				m_CustomData.Add( req );
			}
		}
	}

	private void OnEvent_Pack( EventData photonEvent )
	{
		// Content that is not an appBattleEventData is ignored.
		appBattleEventData customData = photonEvent.Parameters[ ParameterCode.CustomEventContent ] as appBattleEventData;
		if( customData != null )
		{
			int srcId = customData.GetId();
			int ticket = customData.GetTicket();
			
			int lastTicket = -1;
			// For a sender not seen before, TryGetValue writes 0 into lastTicket, so that sender's
			// first accepted batch needs a ticket above 0.
			if( m_CustomDataTicket.TryGetValue( srcId, out lastTicket ) )
			{
			}
			
			// A batch whose ticket is not above the last accepted one from the same sender is
			// dropped. After ticket 7, for example, tickets 5 and 7 are discarded, while 8 is
			// dispatched and recorded.
			if( lastTicket < ticket )
			{
				customData.SendEventAll();
				m_CustomDataTicket[ srcId ] = ticket;
			}
			else
			{
			}
		}
	}

	
	//--------------------------------------------------------------------
	// Member variables.
	//--------------------------------------------------------------------
	private	Dictionary<int, int>	m_CustomDataTicket					= new Dictionary<int, int>();
	/// <summary>
	/// These are the outgoing buffers that Send_Pack fills and LateUpdate drains.
	/// m_CustomDataTicket holds the highest accepted ticket for each sender ID and is never cleared
	/// in this class.
	/// </summary>
	private appBattleEventData		m_CustomDataReliable				= new appBattleEventData();
	private appBattleEventData		m_CustomData						= new appBattleEventData();

	protected bool					m_Initialize;												// 初期化済みか？.
	protected int					m_Ticket;
	/// <summary>
	/// Null before Connect and after Release; most methods here check it before use.
	/// </summary>
	public	  appPhoton				m_Network;													// 通信用インスタンス.


	//--------------------------------------------------------------------
	// Member variables.(static)
	//--------------------------------------------------------------------
	protected static appPhotonManager m_Instance;												// インスタンス.
}
