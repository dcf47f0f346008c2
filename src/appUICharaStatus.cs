/*
 * Shows a status balloon over a character, one child balloon per Type value, and tracks its
 * open/close lifecycle in four flags. Open activates the object and starts the open control. The
 * OpenedEvent and ClosedEvent callbacks wired in Awake then advance the flags, and OnClosed hides
 * every balloon and deactivates the object. While open, Update accumulates time and calls Close
 * once an enabled auto-close duration has passed. The applied position is a base position plus an
 * offset.
 */
using UnityEngine;

/*
 * @file	appUICharaStatus.cs
 * @brief	キャラ状態表示用UI
 */

[AddComponentMenu("Scripts/Ui/appUICharaStatus")]
public class appUICharaStatus : appUI3D
{
	/// <summary>
	/// Values below MAX index m_Balloons; MAX and NONE match no balloon, so setting either hides
	/// them all.
	/// </summary>
	public enum Type
	{
		ANGER_MAX,	// 激昂MAX
		POEWR_UP,	// パワーアップ中
		MAX,
		NONE,
	}

	private class UIBalloon
	{
		public GameObject		root;
		public NGUITweenList	tweens;
		/// <summary>
		/// Running total of depth added through SetDepthOffset.
		/// </summary>
		public int				offset;

		public UIBalloon( GameObject in_root )
		{
			root	= in_root;
			tweens	= new NGUITweenList();
			tweens.Initialize( in_root, true );
		}

		public void SetActivate( bool isActive )
		{
			if( root != null )
			{
				root.SetActive( isActive );
			}
		}

		public void SetDepthOffset( int offVal )
		{
			if( root == null ) return;
			// Passing true includes inactive sprites, so hidden balloons shift too; calls add up,
			// so two calls of 5 raise every depth by 10.
			UISprite[] sprites = root.GetComponentsInChildren<UISprite>( true );
			if( sprites != null )
			{
				foreach( UISprite sp in sprites )
				{
					sp.depth += offVal;
				}
			}

			offset	+= offVal;
		}
	}

	private bool				m_IsAutoClose;
	private float				m_ElapsedTime;
	private float				m_CloseTime;
	private bool				m_IsOpening;
	private bool				m_IsOpened;
	private bool				m_IsClosing;
	private bool				m_IsClosed;
	private bool				m_IsPlayed;
	private UIBalloon[]			m_Balloons			= new UIBalloon[(int)Type.MAX];
	private Vector3				m_Pos				= Vector3.zero;
	private Vector3				m_Offset			= Vector3.zero;
	private Type				m_Type				= Type.NONE;

	public bool IsActive { get { return gameObject.activeSelf; } }
	public bool IsAngerMax { get { return m_Type == Type.ANGER_MAX; } }
	public bool IsPowerUp { get { return m_Type == Type.POEWR_UP; } }
	public bool IsOpening { get { return m_IsOpening; } }
	public bool IsOpened { get { return m_IsOpened; } }
	public bool IsClosing { get { return m_IsClosing; } }
	public bool IsClosed { get { return m_IsClosed; } }
	public bool IsPlayed { get { return m_IsPlayed; } set { m_IsPlayed = value; } }
		
	public static string key { get { return "CharaStatus"; } }
	public static string loadPath { get { return "Prefabs/UI/GamePlay/" + key; } }

	protected override void Awake()
	{
		base.Awake();

		NGUIUtil.ChangeParentNGUI( trans, appUIRootContainer.Anchor3D );

		m_Balloons[(int)Type.ANGER_MAX]	= new UIBalloon( NGUIUtil.FindChildAll( gameObject, "AngerMax", true ) );
		m_Balloons[(int)Type.POEWR_UP]	= new UIBalloon( NGUIUtil.FindChildAll( gameObject, "PowerUp", true ) );

		// m_Type starts as NONE, so this hides both balloons before the whole object is
		// deactivated until Open.
		SetType( m_Type );
		Deactivate();

		// Wired once here; Open and Close rely on these callbacks to finish the state-flag
		// changes.
		OpenCloseCtrl.OpenedEvent = OnOpened;
		OpenCloseCtrl.ClosedEvent = OnClosed;
	}

	/**
	 * @brief 更新処理
	 */
	private void Update()
	{
		bool nowIsOpened, nowIsClose;
		nowIsOpened = true;
		nowIsClose = true;

		// 開いているのかチェック
		nowIsOpened = (OpenCloseCtrl.IsOpened == true);
		// True when the control's IsClose is false, so time is counted only while opened and not
		// closed.
		nowIsClose = OpenCloseCtrl.IsClose == false;

		if( nowIsOpened && nowIsClose )
		{
			m_ElapsedTime += sysTimerManager.DeltaTime;

			// Example: after SetAutoClose(true, 2f), Close runs on the first frame where the time
			// summed since opening exceeds 2 seconds.
			if( m_IsAutoClose && m_ElapsedTime > m_CloseTime )
			{
				Close();
			}
		}
	}

	/**
	 * @brief 描画オン
	 */
	private void Activate()
	{
		gameObject.SetActive( true );
	}

	/**
	 * @brief 描画オフ
	 */
	private void Deactivate()
	{
		gameObject.SetActive( false );
	}

	/**
	 * @brief 表示タイプ設定
	 *
	 * @param[in] type 表示タイプ
	 */
	public void SetType( Type type )
	{
		for ( int i = 0; i < (int)Type.MAX; i++ )
		{
			if ( m_Balloons[i] != null )
			{
				m_Balloons[i].SetActivate( i == (int)type );
			}
		}
		m_Type = type;
	}

	/**
	 * @brief 出現位置設定
	 *
	 * @param[in] pos 出現位置
	 */
	public void SetPos( Vector3 pos )
	{
		// Note the offset is added only when applying the position, so m_Pos holds the base
		// position.
		m_Pos = pos;
		SetPos3D( m_Pos + m_Offset );
	}

	/**
	 * @brief オフセット位置設定
	 *
	 * @param[in] offset オフセット位置
	 */
	public void SetOffset( Vector3 offset )
	{
		m_Offset = offset;
		// Keeps the base position from SetPos and re-applies it with the new offset.
		SetPos3D( m_Pos + offset );
	}

	public void SetAutoClose( bool isEnable, float duration )
	{
		m_IsAutoClose = isEnable;
		// Restarting the count makes the duration run from this call, and it restarts again in
		// OnOpened.
		m_ElapsedTime = 0f;
		m_CloseTime = duration;
	}

	public void SetDepthOffset( int offset )
	{
		if( m_Balloons != null )
		{
			foreach( UIBalloon it in m_Balloons )
			{
				it.SetDepthOffset( offset );
			}
		}
	}

	/**
	 * @brief 現在の状態を取得
	 *
	 * @return 状態
	 */
	public Type GetCurrentType()
	{
		return m_Type;
	}

	/**
	 * @brief 開く
	 */
	public override void Open()
	{
		// Reactivates first, since Awake and OnClosed leave the object inactive.
		Activate();
		OpenCloseCtrl.Open();
		m_IsOpening =true;
		m_IsOpened = false;
		m_IsClosing = false;
		m_IsClosed = false;
	}

	/**
	 * @brief 開いた時に発生するイベント
	 */
	private void OnOpened()
	{
		m_ElapsedTime = 0f;
		m_IsOpening =false;
		m_IsOpened = true;
	}

	/**
	 * @brief 閉じる
	 */
	public override void Close()
	{
		// base.Close starts the close; the closed flags are set later in OnClosed.
		base.Close();
		m_IsOpening =false;
		m_IsOpened = false;
		m_IsClosing = true;
		m_IsClosed = false;
	}

	/**
	 * @brief 対象を閉じた時に発生するイベント
	 */
	protected override void OnClosed()
	{
		base.OnClosed();

		SetType( Type.NONE );
		Deactivate();

		m_IsClosing = false;
		m_IsClosed = true;
	}
}
