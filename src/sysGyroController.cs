using UnityEngine;

/// <summary>
/// 端末を振る操作の検出.
/// While enabled, IsTrigger is true on a frame where the acceleration changed by more than the
/// threshold since the frame before.
/// </summary>
public class sysGyroController
{
	private bool m_Enable = false;
	private bool m_Trigger = false;
	private float m_Threshold = 2.0f;
	private Vector3 m_PrevAcceleration = Vector3.zero;

	//-------------------------------------------------------------
	public bool IsTrigger { get { return m_Trigger; } }

	//-------------------------------------------------------------
	//	初期化
	public void Initialize()
	{
		m_Trigger = false;
		m_PrevAcceleration = Input.acceleration;
	}

	public void Enable()
	{
		m_Enable = true;
		Initialize();
	}

	public void Disable()
	{
		m_Enable = false;
		m_Trigger = false;
	}

	public void SetShakeDetectionThreshold(float threshold)
	{
		m_Threshold = threshold;
	}

	//-------------------------------------------------------------
	//	更新
	public void Update()
	{
		if (!m_Enable)
		{
			return;
		}
		Vector3 acceleration = Input.acceleration;
		m_Trigger = (acceleration - m_PrevAcceleration).sqrMagnitude > m_Threshold * m_Threshold;
		m_PrevAcceleration = acceleration;
	}
}
