using UnityEngine;

/// <summary>
/// Base camera: every hook is an empty virtual and every getter returns zero, so subclasses
/// override only the parts they need, while the world/screen helpers all go through Camera.main.
/// </summary>
public class sysCameraBase {
	public bool isValidPause { get; set; }	//一時停止を有効にするかどうか
	public bool isValidShake { get; set; }	//画面振動を有効にするかどうか
	
	/// <summary>
	/// Stays 0 until SetUniqId is called.
	/// </summary>
	protected	int			m_UniqId	= 0;
	protected   string		m_Name      = string.Empty;
	protected Vector2		m_LensShift			= Vector2.zero;	//!< レンズシフトの現在値

	/// <summary>
	/// Pause and shake both start enabled for every camera.
	/// </summary>
	public sysCameraBase( string name )
	{
		isValidPause	= true;
		isValidShake	= true;
		m_Name			= name;
	}

	//名前を取得
	public string name
    {
        get
        {
            return this.m_Name;
        }
    }

	public virtual void Initialize( ) {}
	public virtual void Release()		{}
	public virtual void Update() {}
	public virtual void Input()		{}	//入力系をまとめる
	public virtual void SetUniqId( int id ) { m_UniqId = id; }
	public virtual int GetUniqId( ) { return m_UniqId; }

	/// <summary>
	/// Range bounds are all 0 here; only overrides give real limits.
	/// </summary>
	public virtual float	GetRangeMinX()		{ return 0; }
	public virtual float	GetRangeMaxX()		{ return 0; }
	public virtual float	GetRangeMinY()		{ return 0; }
	public virtual float	GetRangeMaxY()		{ return 0; }
	public virtual void		SetRange( float minx, float miny, float maxx, float maxy ) {}
	public virtual void		SetRangeMinX( float minx ){ }
	public virtual void		SetRangeMaxX( float maxx ){ }
	public virtual void		SetRangeMinY( float miny ){ }
	public virtual void		SetRangeMaxY( float maxy ){ }

	public virtual Vector3	GetPos()				{ return Vector3.zero; }
	public virtual void		SetPos( Vector3 pos ){ }
	public virtual float	GetZoom()				{ return 0; }
	public virtual void		SetZoom( float zoom )	{ }
    public virtual float    GetOffsetY() { return 0; }
    public virtual void     SetOffsetY( float offset ) { }

	//! レンズシフトの取得、設定
	public virtual Vector2	GetLensShift() { return m_LensShift; }
	public virtual void		SetLensShift( float x, float y )
	{
		m_LensShift.x = x;
		m_LensShift.y = y;
	}

	//! 指定カメラのらZ平面上にある中心のワールド座標を返す
	public virtual Vector3	GetCenterWorldPoint( float z )
	{
		// Viewport (0.5, 0.5) is the view centre; the depth is the distance from the camera to
		// plane z, so a camera at z = -10 and z = 0 give a depth of 10.
		return Camera.main.ViewportToWorldPoint( new Vector3( 0.5f, 0.5f, (z - Camera.main.transform.position.z )) );
	}
	public virtual Vector3 GetLeftCenterWorldPoint(float z)
	{
		// Same depth rule as the centre; viewport x 0 is the left edge, 1 the right, and y 0 the
		// bottom, 1 the top.
		return Camera.main.ViewportToWorldPoint(new Vector3(0, 0.5f, (z - Camera.main.transform.position.z)));
	}
	public virtual Vector3 GetRightCenterWorldPoint(float z)
	{
		return Camera.main.ViewportToWorldPoint(new Vector3(1f, 0.5f, (z - Camera.main.transform.position.z)));
	}
	public virtual Vector3 GetTopCenterWorldPoint(float z)
	{
		return Camera.main.ViewportToWorldPoint(new Vector3(0.5f, 1f, (z - Camera.main.transform.position.z)));
	}
	public virtual Vector3 GetBottomCenterWorldPoint(float z)
	{
		return Camera.main.ViewportToWorldPoint(new Vector3(0.5f, 0, (z - Camera.main.transform.position.z)));
	}
	//! ワールド座標をスクリーン座標に返す
	public virtual Vector3	WorldPointToScreenPoint( Vector3 pos )
	{
		return Camera.main.WorldToScreenPoint( pos );		
	}
	//! スクリーンからワールド座標を求める
	public virtual Vector3	ScreenToWorldPoint( float x, float y, float depth)
	{
		var screen	= new Vector3( x, y, depth );
		var world	= Camera.main.ScreenToWorldPoint( screen );
		// Depth is passed as given rather than derived from a plane z, and the result is flattened
		// onto z = 0.
		world.z		= 0;
		return world;
	}
	//! スクリーンからワールド座標を求める
	public virtual Vector3	GetWorldPointFromScreen( float x, float y, float z )
	{
		// Takes a world plane z and turns it into camera distance, as the viewport helpers do.
		var screen	= new Vector3( x, y, (z - Camera.main.transform.position.z) );
		return Camera.main.ScreenToWorldPoint( screen );
	}

	//! カメラが動いているかどうか
	public virtual bool IsMove()
	{
		return false;
	}


	//この切り替えた瞬間の処理（有効になったとき）
	public virtual void OnEnabled( sysCameraBase prevCamera ) { this.OnEnabled(); }
	public virtual void OnEnabled() { }
	public virtual void OnDisabled() { }



	//ロックオンされた時の全体的な処理（ロックオン毎とかじゃなく）
	public virtual void OnLock() {}

}
