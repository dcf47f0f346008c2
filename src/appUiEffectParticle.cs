//---------------------------------------------------------------------------
// エフェクトパーティクル
//---------------------------------------------------------------------------
using UnityEngine;

//---------------------------------------------------------------------------
// メインエフェクトパーティクル
//---------------------------------------------------------------------------
[AddComponentMenu("Scripts/System/Effect/appUiEffectParticle")]
public class appUiEffectParticle : sysEffectParticle
{
    // ギズモ描画
    // @param	なし
    // @return	なし
    protected override void OnDrawGizmos()
    {
    }

    // 起動
    // @param	なし
    // @return	なし
    protected override void Awake()
    {
        base.Awake();
        if (m_Particles != null)
        {
            foreach (var particle in m_Particles)
            {
                var renderer = particle.GetComponent<Renderer>();
                if (renderer != null)
                {
                    // UIより手前、appDamageNumberEffectより奥
                    renderer.sortingOrder = 100;
                }
            }
        }
    }

	// 初期化
	// @param	name	パーティクル名
	// @retuen	なし
	public override void Initialize(string name)
	{
		base.Initialize(name);
	}

	// エフェクトの昔の位置からのフレームで各タイプ最大移動量を設定
	// @param	なし
	// @retuen	なし
	public override void Reset()
	{
		base.Reset();
	}

	// 消去
	// @param	なし
	// @retuen	なし
	public override void Release()
	{
		base.Release();
	}

	// 更新
	// @param	なし
	// @retuen	なし
	public override void Update()
	{
		base.Update();
	}

	// 更新
	// @param	なし
	// @retuen	なし
	public override bool UpdateImpl()
	{
		// For child attachment, UpdateDraw applies a fixed local offset and rotation, so no
		// position or rotation is copied here.
		if (m_AttachChild) return true;

		if (m_Attach != null)
		{
			if (m_SyncPos)
			{
				// Position copies the attach target's localPosition, while rotation uses the Z
				// angle of its world rotation. With m_SyncRotRev that angle is turned by 180
				// degrees, so 30 becomes 210.
				m_Pos = m_Attach.localPosition;
			}
			if (m_SyncRot)
			{
				Vector3 euler = m_Attach.rotation.eulerAngles;
				if (m_SyncRotRev)
				{
					SetRot(euler.z + 180);
				}
				else
				{
					SetRot(euler.z);
				}
			}
		}

		return true;
	}

	// 描画
	// @param	なし
	// @retuen	なし
	public override bool UpdateDraw()
	{
		// With RenderMode.NONE nothing is written. Otherwise the same transform values are set
		// once per particle, and nothing is set when m_Particles is empty.
		for (int i = 0; i < m_Particles.Length; i++)
		{
			if (m_RenderMode == RenderMode.NONE)
			{
				continue;
			}

			if (m_AttachChild)
			{
				m_Transform.localPosition = m_Offset;
				m_Transform.localRotation = Quaternion.Euler(m_Rot);
			}
			else
			{
				// Non-child effects are placed at m_Pos plus m_Offset in local space, but their
				// rotation is set in world space.
				Vector3 pos = m_Pos + m_Offset;
				m_Transform.localPosition = pos;
				m_Transform.rotation = Quaternion.Euler(m_Rot);
			}
			m_Transform.localScale = m_Scl;
		}

		return true;
	}

	// プレイ時処理
	// @param	なし
	// @retuen	なし
	protected override void OnPlay()
	{
		for (int i = 0; i < m_Particles.Length; i++)
		{
			m_Particles[i].gameObject.SetActive(false);
			m_Particles[i].gameObject.SetActive(true);
			m_Particles[i].enableEmission = true;
			m_Particles[i].Play();
		}

		// After playing, the effect waits in LOOP, where OnLoop decides when it ends.
		DrawEnable();
		SetPhase(Phase.LOOP);
	}

	// ストップ時処理
	// @param	なし
	// @retuen	なし
	protected override void OnStop()
	{
		m_Stop = true;
		for (int i = 0; i < m_Particles.Length; i++)
		{
			m_Particles[i].enableEmission = false;
			m_Particles[i].Stop();
		}

		// With m_Remove set, the effect is hidden and moved to DELETE at once. Otherwise it stays
		// in LOOP until OnLoop finds it no longer alive.
		if (m_Remove)
		{
			m_Transform.position = Vector3.zero;
			DrawDisable();
			SetPhase(Phase.DELETE);
		}
		else
		{
			SetPhase(Phase.LOOP);
		}
	}

	// ループ時処理
	// @param	なし
	// @retuen	なし
	protected override void OnLoop()
	{
		// The lifetime check goes in priority order. A nonzero m_AliveTime wins: for example, 2.0
		// keeps the effect alive while m_PlayTime is under 2.0, even if its particles have
		// stopped. Failing that, m_MainParticles alone decides. Otherwise, any particle that has
		// not stopped keeps the effect alive.
		bool life = false;
		if (m_AliveTime != 0.0f)
		{
			if (m_PlayTime < m_AliveTime)
			{
				life = true;
			}
		}
		else if (m_MainParticles != null)
		{
			if (!m_MainParticles.isStopped)
			{
				life = true;
			}
		}
		else
		{
			for (int i = 0; i < m_Particles.Length; i++)
			{
				if (!m_Particles[i].isStopped)
				{
					life = true;
				}
			}
		}
		if (!life)
		{
			m_Transform.position = Vector3.zero;
			DrawDisable();
			SetPhase(Phase.DELETE);
		}
	}

}
