using UnityEngine;

/// <summary>
/// ステージカットインで使うカメラ.
/// </summary>
public class appStageCameraCutin : sysCameraBase
{
	//---------------------------------------------------------------------------------
	// PRIVATE MEMBERS.

	//! ターゲットのゲームオブジェクト.
	private appObject			m_Target;
	
	//! 自動縦オフセット.
	private bool				m_AutoOffset;

	//! カメラ位置情報.
	private Vector3 m_Pos = Vector3.zero;

	//---------------------------------------------------------------------------------
	// PUBLIC MEMBERS.

	/// <summary>
	/// コンストラクタ.
	/// </summary>
	public appStageCameraCutin(string name, appObject target) : base(name)
	{
		m_Target = target;
	}

	/// <summary>
	/// 初期化.
	/// </summary>
	public override void Initialize()
	{
		base.Initialize();

		// カメラシェイクは切っておく
		isValidShake = false;
		
	}

	/// <summary>
	/// 終了処理.
	/// </summary>
	public override void Release()
	{
		base.Release();
	}

	/// <summary>
	/// メン処理.
	/// </summary>
	public override void Update()
	{
		// The target is tracked every frame, so the camera follows its movement during the cut-in.
		Vector3 pos = m_Target.GetPosDrawOffset();

		// 対象から等距離にてカメラを表示
		pos.z -= 100.0f;

		float offsetY = appGameCameraFollow.CalcOffsetY(m_AutoOffset, pos.z);
		pos.y += offsetY;

		Vector3 diffPos = pos - m_Pos;

		// Closes 40% of the gap per frame and snaps once within 0.1 units, so the easing ends
		// instead of creeping forever.
		if (diffPos.magnitude > 0.1f)
		{
			m_Pos += diffPos * 0.4f;
		}
		else
		{
			m_Pos = pos;
		}
	}

	/// <summary>
	/// カメラの位置情報を取得.
	/// </summary>
	public override Vector3 GetPos()
	{
		return m_Pos;
	}

	/// <summary>
	/// 有効.
	/// </summary>
	public override void OnEnabled(sysCameraBase prevCamera)
	{
		// Starts from the previous camera's position and inherits its auto offset flag. Other
		// camera types leave the flag off.
		m_Pos = prevCamera.GetPos();

		m_AutoOffset = false;
		if (prevCamera is appGameCameraFollow)
		{
			appGameCameraFollow followCamera = prevCamera as appGameCameraFollow;
			m_AutoOffset = followCamera.GetAutoOffsetY();
		}
	}

	/// <summary>
	/// OnDisabled
	/// </summary>
	public override void OnDisabled()
	{
	}

	/// <summary>
	/// ポーズ解除時.
	/// </summary>
	public override void OnLock()
	{

	}
}
