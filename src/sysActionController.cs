/// <summary>
/// Holds actions in an array indexed by type, with at most one pending request and one current
/// action.
/// </summary>
public class sysActionController
{
	/// <summary>アクションリスト.</summary>
	protected sysActionBase[] m_Actions	= null;
	/// <summary>リクエスト.</summary>
	protected sysActionBase m_Request	= null;
	/// <summary>リクエストを受理したアクション.</summary>
	protected sysActionBase m_Current	= null;
	/// <summary>直前のアクション.</summary>
	protected sysActionBase m_Prev		= null;

	/// <summary>保持時間.</summary>
	protected float m_Timer				= 0.0f;

	/// <summary>
	/// リクエスト.
	/// </summary>
	public sysActionBase request
	{
		get { return m_Request; }
	}

	/// <summary>
	/// 現在動作しているアクション.
	/// </summary>
	/// <value>The current.</value>
	public sysActionBase current
	{
		get { return m_Current; }
	}

	/// <summary>
	/// 直前のアクション.
	/// </summary>
	/// <value>The current.</value>
	public sysActionBase prev
	{
		get { return m_Prev; }
	}

	/// <summary>
	/// 初期化.
	/// </summary>
	/// <param name="max">個数</param>
	public virtual bool Initialize( int max )
	{
		// Valid types are 0..max-1; larger types throw in Add, Request and GetAction.
		m_Actions = new sysActionBase[ max ];

		return true;
	}

	/// <summary>
	/// 開放する.
	/// </summary>
	public virtual void Release()
	{
		if( m_Actions != null ){
			for( int i = 0 ; i < m_Actions.Length ; ++i ){
				Remove( m_Actions[ i ] );
				m_Actions[ i ] = null;
			}
			m_Actions = null;
		}
	}

	/// <summary>
	/// 更新.
	/// </summary>
	/// <param name="stopUpdate">処理停止.</param>
	public virtual void Update( bool stopUpdate )
	{
		// リクエスト.
		while( m_Request != null ){
			// 終了.
			if( m_Current != null ){
				m_Current.OnEnd();
			}
			// m_Prev becomes the ended action, which may be null for the first action.
			m_Prev = m_Current;
			m_Current = m_Request;
			m_Request = null;
			// 開始
			m_Current.OnBegin();
			m_Current.OnChanged();
		}

		if( stopUpdate == false )
		{
			if( m_Current != null )
			{
				m_Timer += sysTimerManager.DeltaTime;
				// When OnUpdateOperation returns true it replaces the normal update, so the action
				// timer does not advance.
				if( !m_Current.OnUpdateOperation() ) m_Current.OnUpdate();
			}
		}
		else
		{
			// While stopped only operation input runs; the held time and action timer are frozen.
			if( m_Current != null ) m_Current.OnUpdateOperation();
		}
	}

	/// <summary>
	/// 更新.
	/// </summary>
	public virtual void Update()
	{
		Update( false );
	}

	/// <summary>
	/// アクションの追加.
	/// </summary>
	/// <param name="type">タイプ.</param>
	/// <param name="action">アクション.</param>
	/// <param name="valueList">引数リスト.</param>
	public virtual void Add( int type, sysActionBase action, sysValueList valueList )
	{
		if( action == null ) return;

		// タイプ判定.
		if( type != -1 ) action.type = type;

		// Replacing a slot releases the previous occupant first.
		if( m_Actions[ action.type ] != null ) Remove( m_Actions[ action.type ] );

		// 初期化.
		action.Initialize( this );
		if( valueList != null ) action.Parse( valueList );

		m_Actions[ action.type ] = action;
	}

	/// <summary>
	/// アクションの追加.
	/// </summary>
	/// <param name="type">タイプ.</param>
	/// <param name="action">アクション.</param>
	/// <param name="valueList">引数リスト.</param>
	public virtual void Add( sysActionBase action ){ Add( -1, action, null ); }

	/// <summary>
	/// アクションの追加.
	/// </summary>
	/// <param name="type">タイプ.</param>
	/// <param name="action">アクション.</param>
	/// <param name="valueList">引数リスト.</param>
	public virtual void Add( sysActionBase action, sysValueList valueList ){ Add( -1, action, valueList ); }

	/// <summary>
	/// アクションの追加.
	/// </summary>
	/// <param name="type">タイプ.</param>
	/// <param name="action">アクション.</param>
	public virtual void Add( int type, sysActionBase action ){	Add( type, action, null );	}

	/// <summary>
	/// アクションの追加.
	/// </summary>
	/// <param name="type">タイプ.</param>
	/// <param name="action">アクション.</param>
	public virtual void Add( object type, sysActionBase action ){	Add( ( int )type, action, null );	}

	/// <summary>
	/// アクションの削除.
	/// </summary>
	/// <param name="action">アクション.</param>
	public virtual void Remove( sysActionBase action )
	{
		if( action == null ) return;
		// Clears the slot by the action's type, even when another action now occupies it.
		m_Actions[ action.type ] = null;
		action.Release();
	}

	/// <summary>
	/// 現在動作しているアクションの取得.
	/// <returns>アクション.</returns>
	/// </summary>
	public virtual sysActionBase GetAction()
	{
		return m_Current; 
	}

	/// <summary>
	/// 指定したアクションの取得.
	/// </summary>
	/// <returns>アクション.</returns>
	/// <param name="type">タイプ.</param>
	public virtual sysActionBase GetAction( int type )
	{
		return m_Actions[ type ];
	}

	/// <summary>
	/// アクションタイプの取得.
	/// </summary>
	/// <returns>アクションタイプ.</returns>
	public virtual int GetActionType()
	{
		return ( m_Current != null ) ? m_Current.type : 0 ;
	}

	/// <summary>
	/// アクションタイプの取得.
	/// </summary>
	/// <param name="name">登録時のアクション名.</param>
	/// <returns>アクションタイプ.</returns>
	public virtual int GetActionType( string actionName )
	{
		if( m_Actions != null ){
			int actionNameHash = actionName.GetHashCode();
			for( int i = 0 ; i < m_Actions.Length ; ++i ){
				// Matching is by string hash, so two names with equal hashes resolve to the first
				// slot found.
				if( m_Actions[ i ] != null && m_Actions[ i ].Equal( actionNameHash ) ) return m_Actions[ i ].type;
			}
		}

		// Zero is also INVALID_ACTION_TYPE, so an action registered at type 0 cannot be requested
		// by name.
		return 0;
	}

	/// <summary>
	/// アクション名の取得.
	/// </summary>
	/// <returns>アクション名.</returns>
	public virtual string GetActionName()
	{
		return ( m_Current != null ) ? m_Current.name : string.Empty;
	}

	/// <summary>
	/// アクション経過時間の取得.
	/// </summary>
	/// <returns>Float.</returns>
	public virtual float GetTimer()
	{
		return m_Timer;
	}
	
	/// <summary>
	/// アクション経過時間をリセットする.
	/// </summary>
	public virtual void ResetTimer()
	{
		m_Timer = 0.0f;
	}

	/// <summary>
	/// 指定したアクションの再生状態判定.
	/// </summary>
	/// <returns><c>true</c> if this instance is action the specified type; otherwise, <c>false</c>.</returns>
	/// <param name="type">アクションタイプ.</param>
	public virtual bool IsAction( int type )
	{
		if( m_Current != null ) return m_Current.type == type;

		return false;
	}

	/// <summary>
	/// 指定したアクションのリクエスト判定.
	/// </summary>
	/// <returns><c>true</c> if this instance is action request the specified type; otherwise, <c>false</c>.</returns>
	/// <param name="type">アクションタイプ.</param>
	public virtual bool IsActionRequest( int type )
	{
		if( m_Request != null ) return m_Request.type == type;

		return false;
	}

	/// <summary>
	/// 指定したアクションが存在するか判定.
	/// </summary>
	/// <returns><c>true</c> if this instance has action the specified type; otherwise, <c>false</c>.</returns>
	/// <param name="type">Type.</param>
	public virtual bool HasAction( int type )
	{
		if( m_Actions[ type ] != null ) return true;

		return false;
	}

	/// <summary>
	/// アクションのリクエスト.
	/// </summary>
	/// <returns><c>true</c>, if request was ised, <c>false</c> otherwise.</returns>
	/// <param name="type">Type.</param>
	/// <param name="work">Work.</param>
	public virtual bool Request( int type, object work )
	{
		if( m_Actions[ type ] == null ){
			sysDebugMenu.LogWarning("存在しないアクションを呼び出しています > type=" + type );
			return false;
		}

		sysActionBase next = m_Actions[ type ];
		
		// 同一アクションのチェック
		if( m_Request != null ){
			// A repeat request for the type already pending is rejected.
			if( m_Request.type == type ) return false;
			if( m_Request.priority != -1 || next.priority != -1 ){
				// Priority matters only when either side has one; an equal priority lets the new
				// request replace the old.
				if( m_Request.priority > next.priority ) return false;
			}
		}

		// Restarting the running action is allowed only when its isSame flag permits it.
		if( m_Current != null && m_Current.isSame == false && m_Current.type == type ) return false;

		// 変移可能チェック
		if( m_Current == null || m_Current.IsActionChangeTo( type ) ){
			// 指定した変移元で動くかチェック.
			next.SetWork( work );
			if( next.IsActionChangeFrom( ( m_Current != null ) ? m_Current.type : sysActionBase.INVALID_ACTION_TYPE ) ){
				// 変移可能.
				m_Request = next;
				return true;
			}
			else{
				next.SetWork( null );
			}
		}

		return false;
	}

	/// <summary>
	/// アクションのリクエスト.
	/// </summary>
	/// <returns><c>true</c>, if request was ised, <c>false</c> otherwise.</returns>
	/// <param name="type">Type.</param>
	/// <param name="work">Work.</param>
	public virtual bool Request( string actionName, object work )
	{
		int type = GetActionType( actionName );
		if( type == sysActionBase.INVALID_ACTION_TYPE ) return false;
		return Request( type, work );
	}

	/// <summary>
	/// アクションのリクエスト.
	/// </summary>
	/// <returns><c>true</c>, if request was ised, <c>false</c> otherwise.</returns>
	/// <param name="type">Type.</param>
	/// <param name="work">Work.</param>
	public virtual bool Request( int type ){ return Request( type, null ); }

	/// <summary>
	/// アクションのリクエスト.
	/// </summary>
	/// <returns><c>true</c>, if request was ised, <c>false</c> otherwise.</returns>
	/// <param name="type">Type.</param>
	/// <param name="work">Work.</param>
	public virtual bool Request( string actionName ){ return Request( actionName, null ); }

	/// <summary>
	/// アクションのリクエスト(強制設定)
	/// </summary>
	/// <returns><c>true</c>, if request was ised, <c>false</c> otherwise.</returns>
	/// <param name="type">Type.</param>
	/// <param name="work">Work.</param>
	public virtual bool RequestForce( int type, object work )
	{
		if( m_Actions[ type ] == null ){
			sysDebugMenu.LogWarning("存在しないアクションを呼び出しています > type=" + type );
			return false;
		}

		// Skips the priority, same-action and transition checks, overwriting any pending request.
		m_Request = m_Actions[ type ];
		m_Request.SetWork( work );
		
		return true;
	}

	/// <summary>
	/// アクションのリクエスト(強制設定)
	/// </summary>
	/// <returns><c>true</c>, if request was ised, <c>false</c> otherwise.</returns>
	/// <param name="type">Type.</param>
	/// <param name="work">Work.</param>
	public virtual bool RequestForce( string actionName, object work )
	{
		int type = GetActionType( actionName );
		if( type == sysActionBase.INVALID_ACTION_TYPE ) return false;
		return RequestForce( type, work );
	}

	/// <summary>
	/// アクションのリクエスト(強制設定)
	/// </summary>
	/// <returns><c>true</c>, if request was ised, <c>false</c> otherwise.</returns>
	/// <param name="action">Action.</param>
	public virtual bool RequestForce( int type ){ return RequestForce( type, null ); }

	/// <summary>
	/// アクションのリクエスト(強制設定)
	/// </summary>
	/// <returns><c>true</c>, if request was ised, <c>false</c> otherwise.</returns>
	/// <param name="action">Action.</param>
	public virtual bool RequestForce( string actionName ){ return RequestForce( actionName, null ); }
}
