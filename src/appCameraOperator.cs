using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Camera operator of the battle scene. It keeps a stack of camera modes (sysCameraBase); the top one
/// drives the main camera each frame, with screen shake added and, when a mode is pushed or popped
/// with interpolation, a blend from the previous position. The lens shift can be held while a
/// cut-in runs (isLensShiftLocked).
/// </summary>
[AddComponentMenu("Scripts/Objects/Common/appCameraOperator")]
public class appCameraOperator : sysMonoBehaviour
{
	private static float INTERP_TIME = 0.5f;		// 補間時間(秒)

	private static appCameraOperator m_Instance = null;
	public static appCameraOperator instance { get { return m_Instance; } }

	private List<sysCameraBase> m_Stack = new List<sysCameraBase>();	// カメラスタック
	private int m_UniqId = 0;										// 積んだカメラの通し番号
	private sysShaker m_Shaker = new sysShaker();					// 画面振動
	private bool m_Input = false;									// 入力受付
	private bool m_LensShiftLocked = false;							// レンズシフト固定
	private Vector3 m_Pos = Vector3.zero;							// 現在位置(振動抜き)
	private Vector3 m_InterpFrom = Vector3.zero;					// 補間開始位置
	private float m_InterpTime = 0.0f;								// 補間の残り時間

	/// <summary>
	/// カメラの切り替え補間中か.
	/// </summary>
	public bool isInterp { get { return m_InterpTime > 0.0f; } }

	/// <summary>
	/// レンズシフトを固定中か.
	/// </summary>
	public bool isLensShiftLocked { get { return m_LensShiftLocked; } }

	void Awake()
	{
		m_Instance = this;
	}

	void OnApplicationQuit()
	{
		m_Instance = null;
	}

	/// <summary>
	/// 初期化.
	/// </summary>
	public override void Initialize()
	{
		Release();
		base.Initialize();
		m_Shaker.Initialize();
		m_Pos = transform.position;
	}

	/// <summary>
	/// 開放. 積まれたカメラを全て降ろします.
	/// </summary>
	public override void Release()
	{
		for( int i = m_Stack.Count - 1; i >= 0; i-- )
		{
			m_Stack[i].Release();
		}
		m_Stack.Clear();
		m_Shaker.Reset();
		m_Input = false;
		m_LensShiftLocked = false;
		m_InterpTime = 0.0f;
		base.Release();
	}

	/// <summary>
	/// 更新. 先頭のカメラを動かしてメインカメラへ反映します.
	/// </summary>
	public void Update()
	{
		sysCameraBase camera = GetCamera();
		if( camera == null )
		{
			return;
		}
		if( !( isPaused && camera.isValidPause ) )
		{
			if( m_Input )
			{
				camera.Input();
			}
			camera.Update();
			m_Shaker.Update();
		}

		Vector3 pos = camera.GetPos();
		if( m_InterpTime > 0.0f )
		{
			m_InterpTime -= sysTimerManager.DeltaTime;
			pos = Vector3.Lerp( pos, m_InterpFrom, Mathf.Max( m_InterpTime, 0.0f ) / INTERP_TIME );
		}
		m_Pos = pos;
		if( camera.isValidShake )
		{
			pos += m_Shaker.offset;
		}
		transform.position = pos;
	}

	/// <summary>
	/// 先頭のカメラ.
	/// </summary>
	public sysCameraBase GetCamera()
	{
		return ( m_Stack.Count > 0 ) ? m_Stack[m_Stack.Count - 1] : null;
	}

	/// <summary>
	/// 先頭のカメラが T の時だけ返します.
	/// </summary>
	public T GetCamera<T>() where T : sysCameraBase
	{
		return GetCamera() as T;
	}

	/// <summary>
	/// スタックの上から探して最初の T を返します.
	/// </summary>
	public T GetCameraInStack<T>() where T : sysCameraBase
	{
		for( int i = m_Stack.Count - 1; i >= 0; i-- )
		{
			T camera = m_Stack[i] as T;
			if( camera != null )
			{
				return camera;
			}
		}
		return null;
	}

	/// <summary>
	/// カメラを積みます. lerp なら今の位置から補間します. 振られた通し番号を返します.
	/// </summary>
	public int PushCamera( bool lerp, sysCameraBase camera )
	{
		sysCameraBase prev = GetCamera();
		camera.SetUniqId( ++m_UniqId );
		camera.Initialize();
		if( prev != null )
		{
			prev.OnDisabled();
			camera.OnEnabled( prev );
		}
		else
		{
			camera.OnEnabled();
		}
		m_Stack.Add( camera );
		StartInterp( lerp );
		return m_UniqId;
	}

	/// <summary>
	/// 先頭のカメラを降ろします. lerp なら今の位置から補間します.
	/// </summary>
	public void PopCamera( bool lerp )
	{
		sysCameraBase camera = GetCamera();
		if( camera == null )
		{
			return;
		}
		camera.OnDisabled();
		camera.Release();
		m_Stack.RemoveAt( m_Stack.Count - 1 );

		sysCameraBase next = GetCamera();
		if( next != null )
		{
			next.OnEnabled( camera );
		}
		StartInterp( lerp );
	}

	private void StartInterp( bool lerp )
	{
		m_InterpFrom = m_Pos;
		m_InterpTime = lerp ? INTERP_TIME : 0.0f;
	}

	/// <summary>
	/// 現在のカメラ位置(振動抜き).
	/// </summary>
	public Vector3 GetPos()
	{
		return m_Pos;
	}

	public void InputEnable()	{ m_Input = true; }
	public void InputDisable()	{ m_Input = false; }

	public void LockLensShift()		{ m_LensShiftLocked = true; }
	public void UnlockLensShift()	{ m_LensShiftLocked = false; }

	//-------------------------------------------------------------------------
	// 画面振動
	//-------------------------------------------------------------------------
	public void RequestShake( sysShaker.Type type, int seed, float time, Vector3 pow, Vector3 vec, float hold )
	{
		m_Shaker.Shake( type, seed, time, pow, vec, hold );
	}

	public void RequestShakeX( sysShaker.Type type, int seed, float time, Vector3 pow, float hold )
	{
		m_Shaker.ShakeX( type, seed, time, pow, hold );
	}

	public void RequestShakeY( sysShaker.Type type, int seed, float time, Vector3 pow, float hold )
	{
		m_Shaker.Shake( type, seed, time, pow, Vector3.up, hold );
	}

	public void ResetShake()
	{
		m_Shaker.Reset();
	}
}
