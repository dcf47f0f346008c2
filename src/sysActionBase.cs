using System;
using UnityEngine;

/// <summary>
/// Base for an action state; type is its slot in the controller array, and priority -1 means no
/// priority.
/// </summary>
public class sysActionBase
{
	/// <summary>不正なアクションタイプ</summary>
	public const int INVALID_ACTION_TYPE = 0;

	/// <summary>コントローラ.</summary>
	protected sysActionController m_Controller	= null;
	/// <summary>アクションタイプ.</summary>
	protected int m_Type						= 0;
	/// <summary>アクション名.</summary>
	protected string m_Name						= string.Empty;
	/// <summary>アクション名ハッシュ値.</summary>
	protected int m_NameHash					= 0;
	/// <summary>優先度.</summary>
	protected int m_Priority					= -1;

	/// <summary>多重構成許容フラグ.</summary>
	protected bool m_FlagSame					= false;

	/// <summary>タイマ.</summary>
	protected float m_Timer						= 0.0f;
	/// <summary>タイマ(前回フレーム)</summary>
	protected float m_TimerPrev					= 0.0f;

	/// <summary>ワーク.</summary>
	protected object m_Work						= null;

	/// <summary>
	/// コントローラの取得.
	/// </summary>
	public sysActionController controller
	{
		get { return m_Controller; }
	}

	/// <summary>
	/// タイプ.
	/// </summary>
	/// <value>The type.</value>
	public int type
	{
		get { return m_Type; }
		set { m_Type = value; }
	}

	/// <summary>
	/// 名前.
	/// </summary>
	/// <value>The name.</value>
	public string name{		get { return m_Name; }	}

	/// <summary>
	/// 優先度.
	/// </summary>
	/// <value>The priority.</value>
	public int priority{ get { return m_Priority; } }

	/// <summary>
	/// 多重制限のチェック.
	/// </summary>
	/// <value><c>true</c> if this instance is same; otherwise, <c>false</c>.</value>
	public bool isSame{ get { return m_FlagSame; } }


	/// <summary>
	/// コンストラクタ
	/// </summary>
	/// <param name="type">タイプ.</param>
	/// <param name="name">名前.</param>
	/// <param name="same">多重制限フラグ.</param>
	public sysActionBase( int pri, int type, string name, bool same )
	{
		m_Priority	= pri;
		m_Type		= type;
		m_FlagSame	= same;

		// SetName hashes the name, so a null name throws here.
		SetName( name );
	}

	/// <summary>
	/// コンストラクタ
	/// </summary>
	/// <param name="type">タイプ.</param>
	/// <param name="name">名前.</param>
	public sysActionBase( int pri, int type, string name )
	{
		m_Priority	= pri;
		m_Type		= type;

		SetName( name );
		m_FlagSame = false;
	}

	/// <summary>
	/// コンストラクタ
	/// </summary>
	/// <param name="type">タイプ.</param>
	/// <param name="name">名前.</param>
	public sysActionBase( int type, string name )
	{
		m_Priority	= -1;
		m_Type		= type;

		SetName( name );
		m_FlagSame = false;
	}

	/// <summary>
	/// コンストラクタ
	/// </summary>
	/// <param name="type">タイプ.</param>
	public sysActionBase( int type )
	{
		m_Priority	= -1;
		m_Type		= type;
		m_Name		= string.Empty;
		// No name is set, so lookups by name never match this action except through a hash of
		// zero.
		m_NameHash	= 0;
		m_FlagSame	= false;
	}

	/// <summary>
	/// 準備.
	/// </summary>
	/// <param name="controller">.</param>
	public virtual bool Initialize( sysActionController controller )
	{
		// コントローラのコピー.
		m_Controller = controller;

		return true;
	}

	/// <summary>
	/// パラメータ設定.
	/// </summary>
	/// <param name="valueList">Value list.</param>
	public virtual bool Parse( sysValueList valueList )
	{
		return true;
	}

	/// <summary>
	/// 解放.
	/// </summary>
	public virtual void Release()
	{

	}

	/// <summary>
	/// 名前を設定する.
	/// </summary>
	/// <param name="name">名前.</param>
	public virtual void SetName( string name )
	{
		m_Name		= name;
		m_NameHash	= name.GetHashCode();
	}

	/// <summary>
	/// 優先度の設定
	/// </summary>
	/// <param name="priority">Priority.</param>
	public virtual void SetPriority( int priority )
	{
		m_Priority = priority;
	}

	/// <summary>
	/// 多重制限の設定
	/// </summary>
	/// <param name="flag">If set to <c>true</c> flag.</param>
	public virtual void SetSame( bool flag )
	{
		m_FlagSame = flag;
	}

	/// <summary>
	/// ワークの設定.
	/// </summary>
	/// <param name="work">ワーク.</param>
	public virtual void SetWork( object work )
	{
		m_Work = work;
	}

	/// <summary>
	/// ワークの取得.
	/// </summary>
	/// <returns>ワーク.</returns>
	public virtual T GetWork<T>()
	{
		// Casts with no check; a work value of another type throws InvalidCastException.
		return ( T )m_Work;
	}

	/// <summary>
	/// ワークの取得.
	/// </summary>
	/// <returns>ワーク.</returns>
	public virtual object GetWork()
	{
		return m_Work;
	}

	/// <summary>
	/// ワークの取得.
	/// </summary>
	/// <returns>ワーク.</returns>
	public virtual int GetWorkInt()
	{
		return ( m_Work != null ) ? ( int )m_Work : 0;
	}

	/// <summary>
	/// ワークの取得.
	/// </summary>
	/// <returns>ワーク.</returns>
	public virtual float GetWorkFloat()
	{
		return ( m_Work != null ) ? ( float )m_Work : 0.0f;
	}

	/// <summary>
	/// ワークの取得.
	/// </summary>
	/// <returns>ワーク.</returns>
	public virtual string GetWorkString()
	{
		return ( m_Work != null ) ? ( string )m_Work : String.Empty;
	}

	public virtual int GetWorkStringToInt()
	{
		// Work must be a numeric string; int.Parse throws on anything else.
		return ( m_Work != null ) ? int.Parse( ( string )m_Work ) : 0;
	}

	/// <summary>
	/// ワークの取得.
	/// </summary>
	/// <returns>ワーク.</returns>
	public virtual string[] GetWorkStrings()
	{
		if( m_Work != null )
		{
			string work = ( string )m_Work;
			if( !String.IsNullOrEmpty( work ) )
				return work.Split( new char[]{ '|' }, StringSplitOptions.RemoveEmptyEntries );
		}
		return null;
	}

	/// <summary>
	/// ワークの取得.
	/// </summary>
	/// <returns>ワーク.</returns>
	public virtual Vector3 GetWorkVector3()
	{
		return ( m_Work != null ) ? ( Vector3 )m_Work : Vector3.zero;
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
		m_TimerPrev = 0.0f;
	}
	
	/// <summary>
	/// アクション経過時間の取得.
	/// </summary>
	/// <returns>Float.</returns>
	public virtual float GetTimerPrev()
	{
		return m_TimerPrev;
	}

	public virtual bool Equal( int hash )
	{
		return m_NameHash == hash ;
	}

	/// <summary>
	/// 今のアクションから指定したアクションへの変移可能化をチェックする
	/// </summary>
	/// <returns><c>true</c>, if action change to was ised, <c>false</c> otherwise.</returns>
	/// <param name="type">Type.</param>
	public virtual bool IsActionChangeTo( int type )
	{
		return true;
	}

	/// <summary>
	/// 指定したアクションから今のアクションへの変移可能化をチェックする
	/// </summary>
	/// <returns><c>true</c>, if action change to was ised, <c>false</c> otherwise.</returns>
	/// <param name="type">Type.</param>
	public virtual bool IsActionChangeFrom( int type )
	{
		return true;
	}

	/// <summary>
	/// アニメーションイベント受信(アクター向け)
	/// </summary>
	/// <returns>The animation.</returns>
	/// <param name="obj">Object.</param>
	public virtual void OnAnimation_Attack( sysAnimationEvent.Action action ){}
	/// <summary>
	/// アニメーションイベント受信
	/// </summary>
	/// <returns>The animation.</returns>
	/// <param name="obj">Object.</param>
	public virtual void OnAnimation( sysAnimationEvent.Action action ){}

	protected bool CheckEvent( float eventTime )
	{
		// Fails once the timer goes backwards, such as after ResetTimer, so events are not fired
		// again on reset.
		if( m_TimerPrev <= m_Timer )
		{
			// Fires once when eventTime lies in (prev, now]; e.g. prev 0.3, now 0.35, event 0.33
			// is true. The equality case catches an event at 0 on the first frame.
			if( m_Timer == eventTime || ( m_TimerPrev < eventTime && eventTime <= m_Timer ) )return true;
		}
		return false;
	}

	protected bool CheckEvent( float fps, int frame )
	{
		// Despite the name, fps is multiplied by frame, so it must be seconds per frame; e.g. 1/30
		// by frame 15 gives 0.5.
		return CheckEvent( fps * frame );
	}

	/// <summary>
	/// 通知.
	/// </summary>
	/// <param name="obj">Object.</param>
	public virtual void OnAction( object obj ){}
	/// <summary>
	/// 強制停止.
	/// </summary>
	/// <param name="obj">Object.</param>
	public virtual void OnEvent( object obj ){}

	/// <summary>
	/// 開始処理.
	/// </summary>
	public virtual void OnBegin()
	{
		ResetTimer();
	}

	/// <summary>
	/// 切り替わった時の処理.
	/// </summary>
	public virtual void OnChanged(){}

	/// <summary>
	/// オペレーションのアップデート.
	/// </summary>
	/// <returns><c>true</c>, if update operation was oned, <c>false</c> otherwise.</returns>
	public virtual bool OnUpdateOperation(){ return false; }

	/// <summary>
	/// アップデート処理.
	/// </summary>
	public virtual void OnUpdate()
	{
		// Keep the previous time so CheckEvent can detect crossing an event time during this
		// frame.
		m_TimerPrev = m_Timer;
		m_Timer     += sysTimerManager.DeltaTime;
	}

	/// <summary>
	/// 終了処理.
	/// </summary>
	public virtual void OnEnd()
	{
		// Work is dropped on end so a later request starts without stale data.
		m_Work = null;
	}
}
