/*
 * Cheer projectile that homes on an energy bomb and adds its point value to it on arrival. Update
 * advances time and moves the segment at accelerating speed along a direction blended toward the
 * bomb's finalPos, carrying its effect with it. After m_TimeMax it ends once it is past the target
 * in x or within 1 unit of it. Release stops the effect.
 */
using UnityEngine;

/*===========================================================================*/
/* ENERGYBOMBセグメント                                                      */
/*===========================================================================*/
/// <summary>
/// ENERGYBOMBセグメント
/// </summary>
[AddComponentMenu("Scripts/Application/EnergyBomb/appEnergyBombSegment")]
public class appEnergyBombSegment
{
	private const int DIV_NUM = 8;
	protected sysEffect m_Effect = null;
	protected bool m_IsEnd = false;
	protected appEnergyBomb m_Target = null;
	protected float m_Elapse = 0.0f;
	protected int m_AddValue = 1;
	protected string m_EffectName = string.Empty;
	protected Vector3 m_Pos = Vector3.zero;
	protected Vector3 m_Dirc = Vector3.right;
	protected float m_Speed = 10.0f;
	protected float m_Accel = 20.0f;
	/// <summary>
	/// Speed cap in units per second; from 10 at an acceleration of 20 it is reached after 3.25 s.
	/// </summary>
	protected float MAX_SPEED = 75.0f;
	/// <summary>
	/// Seconds before arrival is checked, and the time over which steering reaches full strength.
	/// </summary>
	protected float m_TimeMax = 0.5f;

	/// <summary>
	/// 破棄できる状態かどうか.
	/// </summary>
	public bool isEnd{ get{ return m_IsEnd; } }

	public appEnergyBombSegment(appUICheerController.ParamInfo param, appEnergyBomb target)
	{
		m_AddValue = param.point;
		m_EffectName = param.effectName;
		m_Target = target;
	}

	public int value{ get{ return m_AddValue; } }

	public void Initialize(Vector3 initPos)
	{
		InitializeMoveParam(initPos);
		// 作成
		m_Effect = appEffectFactory.Create(m_EffectName, m_Pos);
	}
	private void InitializeMoveParam(Vector3 initPos)
	{
		m_Pos = initPos;

		// Starts heading down-left, normalized to about (-0.707, -0.707, 0).
		m_Dirc = Vector3.left + Vector3.down;
		m_Dirc.Normalize();
	}

	public void Release()
	{
		if(m_Effect != null){
			m_Effect.Stop(true);
			m_Effect = null;
		}
	}
	
	public void Update()
	{
		if(isEnd){
			return;
		}

		m_Elapse += sysTimerManager.DeltaTime;

		UpdateMove();

		// Effect座標更新.
		if(m_Effect != null){
			m_Effect.SetPos(m_Pos);
		}

		// ★目的座標.
		Vector3 length = m_Target.finalPos - m_Pos;
		float crash = 1.0f;
		// Before m_TimeMax the segment cannot end, even when it is already at the target.
		if(m_Elapse >= m_TimeMax){
			// 弾が発射体に到達しました or 追い付けれませんでした.
			if(length.x > 0.0f || length.sqrMagnitude < crash * crash){
				// 消えてもらう.
				m_IsEnd = true;
				// Charge is added once, since isEnd stops later updates.
				if(m_Target != null){
					m_Target.Add(m_AddValue);
				}
			}
		}
	}
	public void UpdateMove()
	{
		float deltaTime = sysTimerManager.DeltaTime;

		// 進ませたいじゃんお.
		m_Speed += m_Accel * deltaTime;
		if(m_Speed > MAX_SPEED){
			m_Speed = MAX_SPEED;
		}

		// ★目的座標.
		Vector3 length = m_Target.finalPos - m_Pos;
		Vector3 destDirc = length;
		destDirc.Normalize();

		// ★直線移動が甘い
		//  だんだんカーブが強まると言った動き方をさせたくて.
		float lerp = 0.1f + m_Elapse / m_TimeMax;
		if(lerp > 1.0f){
			lerp = 1.0f;
		}
		m_Dirc = Vector3.Lerp(m_Dirc, destDirc, lerp).normalized;

		// Speed is per second, scaled by the frame time.
		Vector3 speedVec = m_Dirc * m_Speed * deltaTime;
		m_Pos += speedVec;
	}
}
