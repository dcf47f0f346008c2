/*
 * Queues typed event messages for each controller and runs them once per frame in priority order.
 * Each controller owns a fixed array of Process slots. Initialize sizes the array and SetProcess
 * fills the slots. Send finds a slot by id string or by index, asks the overridable CanSend, wraps
 * the process and an optional payload in a Message, and appends it to the queue. Update sorts the
 * queue by process priority, calls each handler until one returns false, then drops the processed
 * batch. Controllers can also join a named Group from a static registry, which forwards
 * "controller@event" strings to the matching member's Send.
 */
using UnityEngine;
using System.Collections.Generic;

//
// メッセージプロセス
//
public class sysEventController
{
	//
	// SetProcessに渡すプライオリティ
	//
	public enum Stage { IN }
	public enum Phase { MAIN }
	public enum State { MAIN }
	public enum TouchPhase { Began }
	public enum EventType { TOUCH }

	//
	// イベントの種類(中に記述するプロセス)
	//
	public class Process
	{
		/// <summary>
		/// Cached id.GetHashCode(), set together with id in SetProcess, so GetProcess can skip
		/// slots that don't match with an integer compare before comparing strings.
		/// </summary>
		public int			idHash			= 0;
		public string		id				= string.Empty;
		/// <summary>
		/// Sort key for Update: Message.CompareTo orders ascending, so a process with pri 1 runs
		/// before one with pri 5.
		/// </summary>
		public int			pri				= 0;			// プライオリティ
		public EventProcess	process;						// 実行させる関数

		public Process()
		{
		}
	}

	// 送信実行部分で使用
	public delegate void SenderCallback( Message msg );

	//
	// メッセージ
	//
	public class Message : System.IComparable
	{
		/// <summary>
		/// The slot this message will run. Send only builds messages after checking the slot is
		/// non-null, and CompareTo relies on that.
		/// </summary>
		private Process			m_Process		 = null;

		/// <summary>
		/// Untyped payload, set only by the object constructor or the work property. It is kept
		/// apart from the keyed value list.
		/// </summary>
		private object			m_Work;
		/// <summary>
		/// Created on first use by valueList or AddField. A message built with only a process has
		/// no list, so the Get methods return their defaults.
		/// </summary>
		private sysValueList	m_Values;

		public Message( Process process )
		{
			m_Process = process;
		}

		public Message( Process process, object o )
		{
			m_Process = process;
			m_Work = o;
		}

		public Message( Process process, GameObject o )
		{
			m_Process = process;
			// The typed constructors store their single value under a null key. The v_ and
			// short-name properties later find it by type, not by key.
			AddField( null, o );
		}

		public Message( Process process, string s )
		{
			m_Process = process;
			AddField( null, s );
		}

		public Message( Process process, bool b )
		{
			m_Process = process;
			AddField( null, b );
		}

		public Message( Process process, int i )
		{
			m_Process = process;
			AddField( null, i );
		}

		public Message( Process process, float f )
		{
			m_Process = process;
			AddField( null, f );
		}

		//-------------------------------------------------------

		public bool HasFiled( string key )
		{
			// With no value list yet, every key counts as absent.
			if( m_Values != null ) { return m_Values.HasField( key ); }
			return false;
		}

		//-------------------------------------------------------

		public sysValueList valueList
		{
			get
			{
				if( m_Values == null )
				{
					// Callers can add entries directly through the returned list, which skips the
					// duplicate-key check that AddField applies.
					m_Values = new sysValueList();
				}

				return( m_Values );
			}
		}

		//-------------------------------------------------------

		private bool IsAddValue( string key )
		{
			if( m_Values == null )
			{
				m_Values = new sysValueList();
			}

			// When HasFiled reports the key as present, AddField does nothing, so an existing
			// entry is never overwritten by a later AddField.
			return !HasFiled( key );
		}

		public void AddField( sysValue v )
		{
			if( IsAddValue(v.key) )
			{
				m_Values.AddField( v );
			}
		}

		public void AddField( string key, GameObject obj )
		{
			if( IsAddValue(key) )
			{
				m_Values.AddField( key, obj );
			}
		}

		public void AddField( string key, string obj )
		{
			if( IsAddValue(key) )
			{
				m_Values.AddField( key, obj );
			}
		}

		public void AddField( string key, bool obj )
		{
			if( IsAddValue(key) )
			{
				m_Values.AddField( key, obj );
			}
		}

		public void AddField( string key, int obj )
		{
			if( IsAddValue(key) )
			{
				m_Values.AddField( key, obj );
			}
		}

		public void AddField( string key, float obj )
		{
			if( IsAddValue(key) )
			{
				m_Values.AddField( key, obj );
			}
		}

		//-------------------------------------------------------

		public GameObject GetFieldGameObject( string key )
		{
			// A null key or a missing list returns null without calling into the list. The other
			// Get methods follow the same pattern and return an empty string, false, 0 and 0.0f.
			if( m_Values != null && key != null )
			{
				return( m_Values.GetFieldGameObject( key ) );
			}

			return( null );
		}

		public string GetValueString( string key )
		{
			if( m_Values != null && key != null )
			{
				return( m_Values.GetFieldString( key ) );
			}

			return( string.Empty );
		}

		public bool GetValueBool( string key )
		{
			if( m_Values != null && key != null )
			{
				return( m_Values.GetFieldBool( key ) );
			}

			return( false );
		}

		public int GetValueInt( string key )
		{
			if( m_Values != null && key != null )
			{
				return( m_Values.GetFieldInt( key ) );
			}

			return( 0 );
		}

		public float GetValueFloat( string key )
		{
			if( m_Values != null && key != null )
			{
				return( m_Values.GetFieldFloat( key ) );
			}

			return( 0.0f );
		}

		//-------------------------------------------------------

		public GameObject v_GameObject
		{
			// Reads the first entry whose type is GameObject, whatever its key. The setter adds
			// the value under a null key through AddField.
			get { return( m_Values.list.Find( p => p.type == sysValue.Type.GameObject ).v_GameObject ); }
			set { AddField( null, value ); }
		}

		public string v_string
		{
			get { return( m_Values.list.Find( p => p.type == sysValue.Type.String ).v_string ); }
			set { AddField( null, value ); }
		}

		public bool v_bool
		{
			get { return( m_Values.list.Find( p => p.type == sysValue.Type.Bool ).v_bool ); }
			set { AddField( null, value ); }
		}

		public int v_int
		{
			get { return( m_Values.list.Find( p => p.type == sysValue.Type.Int ).v_int ); }
			set { AddField( null, value ); }
		}

		public float v_float
		{
			get { return( m_Values.list.Find( p => p.type == sysValue.Type.Float ).v_float ); }
			set { AddField( null, value ); }
		}

		//-------------------------------------------------------

		public GameObject gameObject
		{
			// Same lookup as v_GameObject. Each short-name property here mirrors the v_ property
			// of the same type.
			get { return( m_Values.list.Find( p => p.type == sysValue.Type.GameObject ).v_GameObject ); }
			set { AddField( null, value ); }
		}

		public string svalue
		{
			get { return( m_Values.list.Find( p => p.type == sysValue.Type.String ).v_string ); }
			set { AddField( null, value ); }
		}

		public bool bvalue
		{
			get { return( m_Values.list.Find( p => p.type == sysValue.Type.Bool ).v_bool ); }
			set { AddField( null, value ); }
		}

		public int ivalue
		{
			get { return( m_Values.list.Find( p => p.type == sysValue.Type.Int ).v_int ); }
			set { AddField( null, value ); }
		}

		public float fvalue
		{
			get { return( m_Values.list.Find( p => p.type == sysValue.Type.Float ).v_float ); }
			set { AddField( null, value ); }
		}

		//-------------------------------------------------------

		public object work
		{
			get { return( m_Work ); }
			set { m_Work = value; }
		}

		//-------------------------------------------------------
	
		public bool Execute()
		{
			// A message without a process counts as handled and returns true, so Update keeps
			// going.
			if( m_Process != null )
			{
				// The handler's return value decides whether Update goes on to the next queued
				// message.
				return( m_Process.process( this ) );
			}

			return( true );
		}

		public int CompareTo( object obj )
		{
			// Messages compare only by the priority of their processes. Any other object compares
			// as equal.
			if( obj is Message )
			{
				Message cm = (Message)obj;
				// List.Sort is not stable, so messages of equal priority may run in a different
				// order from the one they were sent in.
				return m_Process.pri.CompareTo( cm.m_Process.pri );
			}
			else
			{
				return 0;
			}
		}
	}

	//-------------------------------------------------------

	// イベント関数
	public delegate bool EventProcess(Message msg);

	//
	public class Group
	{
		/// <summary>
		/// Group name matched by GetGroup, AddGroup and RemoveGroup in the static registry.
		/// </summary>
		string m_Key	= string.Empty;
		/// <summary>
		/// Member controllers, each held at most once. Group.Send routes to the first one whose
		/// GetKey matches.
		/// </summary>
		List<sysEventController> m_List = new List<sysEventController>();

		public Group( string key )
		{
			m_Key = key;
		}

		public string key
		{
			get { return m_Key; }
		}

		public void Add( sysEventController ev )
		{
			// == compares references here, so adding the same controller twice keeps one entry,
			// while two different controllers with the same key are both kept.
			if( m_List.FindIndex( o => o == ev ) == -1 )
			{
				m_List.Add( ev );
			}
		}

		public void Remove( sysEventController ev )
		{
			int index = m_List.FindIndex( o => o == ev );

			if( index != -1 )
			{
				m_List.RemoveAt( index );
			}
		}

		private string[] ConvEventKey( string key_code )
		{
			// Splits on every '@', so "player@jump" gives two parts, while "a@b@c" gives three and
			// is ignored by Send.
			return( key_code.Split( '@' ) );
		}

		public void Send( string key_code ) // @で区切ったキーから、目的のsysEventControllerへ投げる
		{
			string[] keys = ConvEventKey( key_code );

			// Anything other than exactly one '@' is dropped without a warning. For example,
			// "player@jump" finds the member keyed "player" and calls its Send("jump"), which logs
			// its own warning if no slot has the id "jump".
			if( keys.Length == 2 )
			{
				// Only the first member with a matching key receives the event.
				sysEventController ev = m_List.Find( o => o.GetKey() == keys[0] );

				if( ev != null )
				{
					ev.Send( keys[1] );
				}
			}
		}

		public void Send( string key_code, SenderCallback callback ) // @で区切ったキーから、目的のsysEventControllerへ投げる
		{
			string[] keys = ConvEventKey( key_code );

			if( keys.Length == 2 )
			{
				sysEventController ev = m_List.Find( o => o.GetKey() == keys[0] );

				if( ev != null )
				{
					// The callback is passed through and runs inside the target's Send, before the
					// message is queued.
					ev.Send( keys[1], callback );
				}
			}
		}

		public void Send( string key_code, string s )
		{
			string[] keys = ConvEventKey( key_code );

			if( keys.Length == 2 )
			{
				sysEventController ev = m_List.Find( o => o.GetKey() == keys[0] );

				if( ev != null )
				{
					ev.Send( keys[1], s );
				}
			}
		}

		public void Send( string key_code, int i )
		{
			string[] keys = ConvEventKey( key_code );

			if( keys.Length == 2 )
			{
				sysEventController ev = m_List.Find( o => o.GetKey() == keys[0] );

				if( ev != null )
				{
					ev.Send( keys[1], i );
				}
			}
		}

		public void Send( string key_code, float f )
		{
			string[] keys = ConvEventKey( key_code );

			if( keys.Length == 2 )
			{
				sysEventController ev = m_List.Find( o => o.GetKey() == keys[0] );

				if( ev != null )
				{
					ev.Send( keys[1], f );
				}
			}
		}
	}

	//-------------------------------------------------------
	// ここから実体
	//-------------------------------------------------------

	private Group				m_Attach;
	/// <summary>
	/// Slot array indexed by event number. It is null until Initialize gets a positive size and
	/// again after Release; while it is null, GetProcess finds nothing and Send fails.
	/// </summary>
	private Process[]			m_Processs;

	private string				m_Key			= string.Empty;
	/// <summary>
	/// Pending messages in send order. They are sorted only when Update runs.
	/// </summary>
	List<Message>				m_Messages		= new List<Message>();

	//-------------------------------------------------------

	public sysEventController( string key )
	{
		SetKey( key );
	}

	public sysEventController( string groupName, string key )
	{
		// Joins an existing group only: GetGroup does not create one, so AddGroup must be called
		// with the name first, or the controller stays ungrouped.
		m_Attach = GetGroup( groupName );

		if( m_Attach != null )
		{
			m_Attach.Add( this );
		}

		SetKey( key );
	}

	// グループによる管理（同じグループ内でイベントが自由に繋がる、ゲームレベルで使う）

	static List<Group> m_Groups = new List<Group>();

	public static void ClearGroup()
	{
		// Controllers that joined a group keep their reference to it, so their Release still
		// removes them from a group that is no longer in the registry.
		m_Groups.Clear();
	}

	public static Group GetGroup( string key )
	{
		return( m_Groups.Find( o => o.key == key ) );
	}

	public static Group AddGroup( string key )
	{
		// Returns the existing group for a name instead of adding a second one, so repeated calls
		// with the same name are harmless.
		Group g = m_Groups.Find( o => o.key == key );

		if( g == null )
		{
			g = new Group( key );
			m_Groups.Add( g );
		}

		return( g );
	}

	public static void RemoveGroup( string key )
	{
		Group g = m_Groups.Find( o => o.key == key );

		if( g != null )
		{
			m_Groups.Remove( g );
		}
	}

	// 制御領域
	public virtual void Initialize( int num )
	{
		// A zero or negative count leaves any existing slot array as it is, but pending messages
		// are still cleared. A new array starts with every slot empty, so processes must be
		// registered again.
		if( num > 0 )
		{
			m_Processs = new Process[ num ];
		}

		m_Messages.Clear();
	}

	// 解放
	public virtual void Release()
	{
		// Without the slot array, later Send calls fail their lookup and Update returns at once,
		// until Initialize is called again.
		m_Processs = null;
		m_Messages.Clear();

		if( m_Attach != null )
		{
			m_Attach.Remove( this );
			m_Attach = null;
		}
	}

	// 消化されていないメッセージをクリア
	public virtual void Clear()
	{
		m_Messages.Clear();
	}

	// メッセージを実行する（アップデートの最後で毎回実行しないといけない）
	public virtual void Update()
	{
		if( ( m_Processs == null ) || ( m_Messages.Count == 0 ) )
		{
			return;
		}

		// メッセージを優先度順に並び替えて実行する
		m_Messages.Sort();

		// Handlers run over a copy because they may call Send, which appends to m_Messages.
		// Enumerating the live list while it grows would throw InvalidOperationException.
		List<Message> msgs = new List<Message>( m_Messages );

		foreach( Message m in msgs )
		{
			if( m != null )
			{
				if( m.Execute() == false ) // falseが返るとそれ以上処理しない
				{
					break;
				}
			}
		}

		// Every message queued before this pass is discarded after it, including any skipped by
		// the break above. Messages sent during the pass stay for the next Update.
		m_Messages.RemoveAll( o => msgs.Contains( o ) );
	}

	//----------------------------------

	public virtual void SetKey( string key )
	{
		m_Key = key;
	}

	public virtual string GetKey()
	{
		return( m_Key );
	}

	//----------------------------------

	public int count
	{
		get { return( m_Messages.Count ); }
	}

	public Message this [ int index ]
	{
		get { return m_Messages[ index ]; }
	}

	//----------------------------------

	public Process GetProcess( string id )
	{
		if( m_Processs != null )
		{
			// The hash is computed once per lookup and checked before the string, so most slots
			// are rejected by an integer compare. A matching hash is not enough on its own: the id
			// must also be equal.
			int idHash = id.GetHashCode();

			// Linear scan in slot order. If two slots share an id, the lower index wins.
			for( int i = 0; i < m_Processs.Length; i++ )
			{
				if( ( m_Processs[i] != null ) &&
					( m_Processs[i].idHash  == idHash ) &&
					( m_Processs[i].id == id ) )
				{
					return m_Processs[i];
				}
			}
		}

		return( null );
	}

	public Process GetProcess( int idx )
	{
		if( m_Processs != null )
		{
			// idx must lie between 0 and the Initialize count minus one, or the array access
			// throws IndexOutOfRangeException. An empty slot returns null, which Send reports with
			// a warning.
			return( m_Processs[idx] );
		}

		return( null );
	}

	//----------------------------------

	protected virtual bool CanSend( Process process )
	{
		// Subclasses override this to refuse a send. When it returns false, Send returns false
		// without queuing anything and without a warning.
		return( true );
	}

	//-------------------------------------------
	// メッセージ送信の実体部分

	public virtual bool Send( string eventType )
	{
		// Every Send overload follows the same steps: find the slot, warn and return false if it
		// is empty, ask CanSend, then queue a new Message. The handler runs at the next Update,
		// not here.
		Process process = GetProcess( eventType );

		if( process == null )
		{
			Debug.LogWarning( "イベントが設定できません > " + eventType );
			return( false );
		}

		if( CanSend( process ) == true )
		{
			m_Messages.Add( new Message( process ) );
			return( true );
		}

		return( false );
	}

	public virtual bool Send( string eventType, SenderCallback callback )
	{
		Process process = GetProcess( eventType );

		if( process == null )
		{
			Debug.LogWarning( "イベントが設定できません > " + eventType );
			return( false );
		}

		if( CanSend( process ) == true )
		{
			// The callback receives the message before it is queued, so fields it adds are in
			// place when the handler runs. It runs only after CanSend has allowed the send.
			Message msg = new Message( process );

			if( callback != null )
			{
				callback( msg );
			}

			m_Messages.Add( msg );
			return( true );
		}

		return( false );
	}

	public virtual bool Send( string eventType, object o )
	{
		Process process = GetProcess( eventType );

		if( process == null )
		{
			Debug.LogWarning( "イベントが設定できません > " + eventType );
			return( false );
		}

		if( CanSend( process ) == true )
		{
			// The object goes to the work property, not the value list, because this overload uses
			// the object constructor.
			m_Messages.Add( new Message( process, o ) );
			return( true );
		}

		return( false );
	}

	public virtual bool Send( string eventType, GameObject o )
	{
		Process process = GetProcess( eventType );

		if( process == null )
		{
			Debug.LogWarning( "イベントが設定できません > " + eventType );
			return( false );
		}

		if( CanSend( process ) == true )
		{
			m_Messages.Add( new Message( process, o ) );
			return( true );
		}

		return( false );
	}

	public virtual bool Send( string eventType, string s )
	{
		Process process = GetProcess( eventType );

		if( process == null )
		{
			Debug.LogWarning( "イベントが設定できません > " + eventType );
			return( false );
		}

		if( CanSend( process ) == true )
		{
			m_Messages.Add( new Message( process, s ) );
			return( true );
		}

		return( false );
	}

	public virtual bool Send( string eventType, bool b )
	{
		Process process = GetProcess( eventType );

		if( process == null )
		{
			Debug.LogWarning( "イベントが設定できません > " + eventType );
			return( false );
		}

		if( CanSend( process ) == true )
		{
			m_Messages.Add( new Message( process, b ) );
			return( true );
		}

		return( false );
	}

	public virtual bool Send( string eventType, int i )
	{
		Process process = GetProcess( eventType );

		if( process == null )
		{
			Debug.LogWarning( "イベントが設定できません > " + eventType );
			return( false );
		}

		if( CanSend( process ) == true )
		{
			m_Messages.Add( new Message( process, i ) );
			return( true );
		}

		return( false );
	}

	public virtual bool Send( string eventType, float f )
	{
		Process process = GetProcess( eventType );

		if( process == null )
		{
			Debug.LogWarning( "イベントが設定できません > " + eventType );
			return( false );
		}

		if( CanSend( process ) == true )
		{
			m_Messages.Add( new Message( process, f ) );
			return( true );
		}

		return( false );
	}
	
	//

	public virtual bool Send( int eventType )
	{
		// The index overloads skip the id search and read the slot array directly, so the same
		// range rule as GetProcess(int) applies.
		Process process = GetProcess( eventType );

		if( process == null )
		{
			Debug.LogWarning( "イベントが設定できません > " + eventType );
			return( false );
		}

		if( CanSend( process ) == true )
		{
			m_Messages.Add( new Message( process ) );
			return( true );
		}

		return( false );
	}

	public virtual bool Send( int eventType, SenderCallback callback )
	{
		Process process = GetProcess( eventType );

		if( process == null )
		{
			Debug.LogWarning( "イベントが設定できません > " + eventType );
			return( false );
		}

		if( CanSend( process ) == true )
		{
			Message msg = new Message( process );

			if( callback != null )
			{
				callback( msg );
			}

			m_Messages.Add( msg );
			return( true );
		}

		return( false );
	}

	public virtual bool Send( int eventType, object o )
	{
		Process process = GetProcess( eventType );

		if( process == null )
		{
			Debug.LogWarning( "イベントが設定できません > " + eventType );
			return( false );
		}

		if( CanSend( process ) == true )
		{
			m_Messages.Add( new Message( process, o ) );
			return( true );
		}

		return( false );
	}
	
	public virtual bool Send( int eventType, GameObject o )
	{
		Process process = GetProcess( eventType );

		if( process == null )
		{
			Debug.LogWarning( "イベントが設定できません > " + eventType );
			return( false );
		}

		if( CanSend( process ) == true )
		{
			m_Messages.Add( new Message( process, o ) );
			return( true );
		}

		return( false );
	}

	public virtual bool Send( int eventType, string s )
	{
		Process process = GetProcess( eventType );

		if( process == null )
		{
			Debug.LogWarning( "イベントが設定できません > " + eventType );
			return( false );
		}

		if( CanSend( process ) == true )
		{
			m_Messages.Add( new Message( process, s ) );
			return( true );
		}

		return( false );
	}

	public virtual bool Send( int eventType, bool b )
	{
		Process process = GetProcess( eventType );

		if( process == null )
		{
			Debug.LogWarning( "イベントが設定できません > " + eventType );
			return( false );
		}

		if( CanSend( process ) == true )
		{
			m_Messages.Add( new Message( process, b ) );
			return( true );
		}

		return( false );
	}

	public virtual bool Send( int eventType, int i )
	{
		Process process = GetProcess( eventType );

		if( process == null )
		{
			Debug.LogWarning( "イベントが設定できません > " + eventType );
			return( false );
		}

		if( CanSend( process ) == true )
		{
			m_Messages.Add( new Message( process, i ) );
			return( true );
		}

		return( false );
	}

	public virtual bool Send( int eventType, float f )
	{
		Process process = GetProcess( eventType );

		if( process == null )
		{
			Debug.LogWarning( "イベントが設定できません > " + eventType );
			return( false );
		}

		if( CanSend( process ) == true )
		{
			m_Messages.Add( new Message( process, f ) );
			return( true );
		}

		return( false );
	}

	//

	public virtual bool Send( object eventObject )
	{
		// Casts by unboxing, so eventObject must be a boxed int or a boxed enum whose underlying
		// type is int; anything else throws InvalidCastException. For example, Send(Phase.MAIN)
		// unboxes to 0 and sends slot 0.
		return( Send( (int)eventObject ) );
	}

	public virtual bool Send( object eventObject, SenderCallback callback )
	{
		return( Send( (int)eventObject, callback ) );
	}

	public virtual bool Send( object eventObject, object o )
	{
		return( Send( (int)eventObject, o ) );
	}
	
	public virtual bool Send( object eventObject, GameObject o )
	{
		return( Send( (int)eventObject, o ) );
	}

	public virtual bool Send( object eventObject, string s )
	{
		return( Send( (int)eventObject, s ) );
	}

	public virtual bool Send( object eventObject, bool b )
	{
		return( Send( (int)eventObject, b ) );
	}

	public virtual bool Send( object eventObject, int i )
	{
		return( Send( (int)eventObject, i ) );
	}

	public virtual bool Send( object eventObject, float f )
	{
		return( Send( (int)eventObject, f ) );
	}

	//-------------------------------------------

	public virtual void SetProcess( string id, int pri, int eventType, EventProcess process )
	{
		// Initialize with a positive count must be called first. Otherwise the registration is
		// dropped with a warning.
		if( m_Processs == null )
		{
			Debug.LogWarning( "プロセス領域が確保されていません" );
			return;
		}

		// Each slot is written once: registering into an occupied slot logs a warning and keeps
		// the first process. eventType must lie inside the array.
		if( m_Processs[eventType] != null )
		{
			Debug.LogWarning( "既にプロセスが登録されています" );
			return;
		}

		m_Processs[eventType] = new Process();

		if( m_Processs[eventType] != null )
		{
			m_Processs[eventType].id		= id;
			m_Processs[eventType].idHash	= id.GetHashCode();
			m_Processs[eventType].pri		= pri;
			m_Processs[eventType].process	= process;
		}
	}

	public virtual void SetProcess( int pri, object eventObject, EventProcess process )
	{
		// For an enum value, the id becomes the member name and the slot its numeric value. So
		// SetProcess(5, Phase.MAIN, f) puts the handler in slot 0 with id "MAIN" and priority 5,
		// reachable by Send("MAIN"), Send(0) or Send(Phase.MAIN).
		SetProcess( eventObject.ToString(), pri, (int)eventObject, process );
	}

	public virtual void SetProcess( int pri, int eventType, EventProcess process )
	{
		// The id is the decimal text of the index, so after SetProcess(2, 3, f) the handler can be
		// reached by Send("3") as well as Send(3).
		SetProcess( eventType.ToString(), pri, eventType, process );
	}
}
