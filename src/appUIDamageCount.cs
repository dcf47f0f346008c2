/*
 * Shows a floating number with one child object per Type, and only the child matching the current
 * type is active. Create takes a cached instance by key and opens it. Open installs OnOpened as
 * the open-finished callback, so the instance releases itself as soon as opening completes. Awake
 * moves the instance under the 3D anchor, wraps the five named children, then reapplies the stored
 * type and value. SetValue writes the number into every child, so a later type change still shows
 * it. Update reapplies the stored position unless the tween pause check returns true.
 */
using UnityEngine;

[AddComponentMenu("Scripts/Ui/appUIDamageCount")]
public class appUIDamageCount : appUI3D
{
	/// <summary>
	/// Wraps one child root and the first UILabel found on it or below it; both setters do nothing
	/// when their target is null.
	/// </summary>
	private class UIDamage
	{
		public GameObject root = null;
		public UILabel label = null;

		public UIDamage( GameObject in_root )
		{
			root  = in_root;
			label = in_root.GetComponentInChildren< UILabel >();
		}

		public void SetActivate( bool isActive )
		{
			if( root != null ){
				root.SetActive( isActive );
			}
		}

		/// <summary>
		/// ダメージ数値.
		/// </summary>
		public void SetValue( int value )
		{
			if( label != null ){
				NGUIUtil.SetNumToText( label, value );
			}
		}
	}

    public enum Type
    {
        Default = 0,
        Critical,
        Recover,
        High,
        Low,

        /// <summary>
        /// Max counts the types and sizes m_Damages, so any new type goes before it and needs its
        /// own child lookup in Awake.
        /// </summary>
        Max,
    }

	// リソースキー.
	public static string key { get { return "DmgLabel"; } }
	public static string loadPath { get { return "Prefabs/UI/GamePlay/" + key; } }

	// 状態.
	Type m_Type = Type.Default;
	int m_Value = 0;

	// 座標.
	Vector3	m_Pos = Vector3.zero;

	// ダメージ情報.
	UIDamage[]	m_Damages = new UIDamage[(int)Type.Max];

    public bool IsActive { get { return gameObject.activeSelf; } }

    //---------------------------------------------.
    // Monobihavior.
    //---------------------------------------------.
    protected override void Awake()
	{
		base.Awake();

		// NGUIアンカーと親子付け.
		NGUIUtil.ChangeParentNGUI( trans, appUIRootContainer.Anchor3D );

		// ダメージ情報登録.
		m_Damages[ (int)Type.Default  ] = new UIDamage( NGUIUtil.FindChildAll( gameObject, "Default"  , true ) );
		m_Damages[ (int)Type.Critical ] = new UIDamage( NGUIUtil.FindChildAll( gameObject, "Critical" , true ) );
		m_Damages[ (int)Type.Recover  ] = new UIDamage( NGUIUtil.FindChildAll( gameObject, "Recover"  , true ) );
		m_Damages[ (int)Type.High     ] = new UIDamage( NGUIUtil.FindChildAll( gameObject, "High"     , true ) );
		m_Damages[ (int)Type.Low      ] = new UIDamage( NGUIUtil.FindChildAll( gameObject, "Low"      , true ) );

		// 状態セット.
		SetType( m_Type );

		// 値セット.
		SetValue( m_Value );
	}

	//---------------------------------------------.
	// 更新.
	//---------------------------------------------.
	void Update()
	{
		// ポーズ.
		if( OpenCloseCtrl.TweenPause( isPaused ) ){ return; }
				
		// 座標更新.
		SetPos3D( m_Pos );

	}

	/// <summary>
	/// 状態変更.
	/// </summary>
	public void SetType( Type type )
	{
		for( int i = 0; i < (int)Type.Max; ++i ){
			if( m_Damages[i] != null ){
				// Example: SetType(Type.Recover) activates only index 2 and deactivates the other
				// four children.
				m_Damages[i].SetActivate( i == (int)type );
			}
		}

		m_Type = type;
	}

	/// <summary>
	/// 値変更.
	/// </summary>
	public void SetValue( int value )
	{
		for( int i = 0; i < (int)Type.Max; ++i ){
			if( m_Damages[i] != null ){
				// Every child gets the value, not only the active one, so switching type
				// afterwards shows the same number.
				m_Damages[i].SetValue( value );
			}
		}

		m_Value = value;
	}

	/// <summary>
	/// 座標セット.
	/// </summary>
	public void SetPos( Vector3 pos )
	{
		m_Pos = pos;
		SetPos3D( pos );
	}

	//---------------------------------------------.
	// 表示切り替え.
	//---------------------------------------------.
	public override void Open(){

		// フェードアップ停止後は消すので、コールバックをセットする
		OpenCloseCtrl.OpenedEvent = OnOpened;

		OpenCloseCtrl.Open(  );
	}

	void OnOpened(){

		// フェードアップ停止後は消す
		ImmediateRelease();

	}
	
	//---------------------------------------------.
	//  生成 
	//---------------------------------------------.
	public static appUIDamageCount Create( ){
		
		GameObject  objRes  = appUIRootContainer.instance.GetCacheAlloc( key );
		if( objRes == null ){
			Debug.LogError( "ゲームオブジェクトインスタンス化エラー > " + loadPath );
			return null;
		}

		// ダメージの表示開始.
		appUIDamageCount ret = objRes.GetComponent<appUIDamageCount>();
		if( ret != null ){
			// The display starts here, so callers only set type, value and position.
			ret.Open();
		}
		
		return ret;
	}
}
