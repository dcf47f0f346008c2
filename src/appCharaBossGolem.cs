/*
 * Runs a golem boss that passes its weak point among bit units. After a delay it finds every
 * appCharaBossBit, links each back to itself and gives one random bit the weak point. The weak
 * point then moves to another living bit on a timer or when its holder dies, and the golem takes
 * it once no bit is left alive. Each Update also lets only one bit attack at a time and kills the
 * remaining bits once the golem dies. Harpy-style attack and death actions are also defined here.
 */
using UnityEngine;

/// <summary>
/// 機械仕掛けのゴーレム
/// </summary>
[AddComponentMenu("Scripts/Objects/Chara/Boss/appCharaBossGolem")]
public class appCharaBossGolem : appCharaBossActGrp
{
    /// <summary> 弱点ON </summary>
    private const int WEAK_POINT_ON = 0;

    /// <summary> 弱点変更時間 </summary>
    const float CHANGE_WEAKPOINT_TIME = 5.0f;

    //ビットへの参照
    private appCharaBossBit[] bits;

    //現在の弱点を持っているビットのID
    private int currentWeakPointId;

    //弱点を切り替える周期
    private float changeWeakPointTimer = CHANGE_WEAKPOINT_TIME;

    protected override void SetupAction()
    {

        base.SetupAction();

        if (m_Action != null)
        {
            // 攻撃(魔女の七夜と同様の仕組み)
            m_Action.Add((int)appBossAction.Type.HARPY_ATTACK, new appBossAction_Attack_Harpy(this));
            m_Action.Add(appBossAction.Type.CHARGE_ATTACK01, new appBossAction_ChargeAttack(this));

            // 憤怒
            m_Action.Add((int)appBossAction.Type.ANGER, new appBossAction_Anger(this));
            m_Action.Add( (int)appBossAction.Type.FLOATING, new appBossAction_MoveAirSpline( this ) );
            // ステータス
            m_Action.Add((int)appBossAction.Type.STATUS, new appBossAction_Status(this));
            // ダウン
            m_Action.Add((int)appBossAction.Type.CONDITON_DAMAGE, new appBossActionGolem_ConditionDamage(this));
        }
        // The golem itself starts without a weak point; the bits carry it.
        NoWeakPoint();
    }

	// --- 品質向上の変更 ここまで
	/// <summary>
	/// アクショングループのリセット処理.
	/// </summary>
	public override void ResetActionGroup()
	{
		// 基底の停止時にステージが呼ばれて再度発火してしまうため
	}

    public void InitializeWeakPoint()
    {
        // Resources.FindObjectsOfTypeAll also returns inactive instances, so bits that are not
        // active are included.
        bits = Resources.FindObjectsOfTypeAll(typeof(appCharaBossBit)) as appCharaBossBit[];

        int bitSize = bits.Length;
        // Random.Range with ints excludes the upper bound, giving 0 to bitSize-1.
        int randomId = Random.Range(0, bitSize);

        currentWeakPointId = randomId;

        bits[randomId].ChangeWeakPoint(WEAK_POINT_ON);

        foreach (var bit in bits)
        {
            // Each bit gets this back-reference before the timer is set to 10 s, so the first
            // timed move happens later than the regular 5 s.
            bit.golem = this;
        }

        //0秒待っていたら色が変わっている場合があったので10秒
        changeWeakPointTimer = 10.0f;
    }

    public void ResetWeakPoint()
    {
        if (bits != null)
        {
            foreach (var bit in bits)
            {
                bit.NoWeakPoint();
            }

            // bits.Length is the "no bit holds it" marker. RandomizeWeakPoint then skips clearing
            // a previous holder, and Update skips its weak-point block while the marker stays.
            currentWeakPointId = bits.Length;
            RandomizeWeakPoint();
        }

        // The golem's own weak point is cleared even when no living bit received one.
        NoWeakPoint();
	}

    /// <summary>
    /// 弱点情報をランダムにセットする。
    /// </summary>
    /// <returns></returns>
    private bool RandomizeWeakPoint()
    {
        // Scans the bits in a circle from a random start and gives the weak point to the first
        // living bit other than the current holder. It clears the old holder when that is a real
        // index and restarts the 5 s timer. It returns false on success and true when no candidate
        // exists. Example: with 4 bits, start 2 and holder 2, it tries 3, then 0, then 1.
        int bitSize = bits.Length;
        int begin = Random.Range(0, bitSize);
        bool isResult = true;
        int pos = begin;

        do
        {
            // The holder is skipped, so if the only living bit already holds it, the result is
            // true.
            if (pos != currentWeakPointId && !bits[pos].IsDead())
            {
                if (currentWeakPointId < bitSize)
                {
                    bits[currentWeakPointId].NoWeakPoint();
                }

                bits[pos].ChangeWeakPoint(WEAK_POINT_ON);
                changeWeakPointTimer = CHANGE_WEAKPOINT_TIME;
                currentWeakPointId = pos;
                isResult = false;
                break;
            }
            pos = (pos + 1) % bitSize;
        } while (pos != begin);

        return isResult;
    }

    /// <summary>
    /// 更新.
    /// </summary>
    protected override void Update()
    {
        // The code below runs even when the base update returned early.
        base.Update();

        if (bits != null)
        {
            int bitSize = bits.Length;

            // After the golem dies, living bits are force-killed on every frame.
            if (IsDead())
            {
                foreach (var bit in bits)
                {
                    if (!bit.IsDead())
                    {
                        bit.SetForceDead(true);
                    }
                }
            }
            else
            {
                //弱点を持っているビットが死んでいたら別のビットに弱点移動
                if (currentWeakPointId < bitSize)
                {
                    if (bits[currentWeakPointId].IsDead())
                    {
                        //全滅していたら本体に弱点を移す
                        if (RandomizeWeakPoint())
                        {
                            // No living bit remains, so the golem takes the weak point. The marker
                            // index and a negative timer stop any further bit or timed moves.
                            ChangeWeakPoint(WEAK_POINT_ON);
                            currentWeakPointId = bitSize;
                            changeWeakPointTimer = -1.0f;
                        }
                    }
                    else if (changeWeakPointTimer > 0)
                    {
                        //時間経過で弱点を移動
                        changeWeakPointTimer -= sysTimerManager.DeltaTime;
                        // When RandomizeWeakPoint fails here, the timer stays at 0 or below, so
                        // timed moves stop until the holder dies.
                        if (changeWeakPointTimer <= 0)
                        {
                            RandomizeWeakPoint();
                        }
                    }
                }

                // attackedBitId ends as the last bit found attacking. Of the bits with a pending
                // attack request, the first keeps it and later ones are sent to NUT. Example: bits
                // 0 and 2 both request, so bit 2 gets NUT.
                int attackedBitId = -1;
                bool findAttackPossibility = false;
                //攻撃しているビットと攻撃リクエスト状態になっているビットを探して
                //同時に2つ以上攻撃がある場合はリクエストビットは実行中ビットの実行が終わるまで待機
                for (int i = 0; i < bitSize; i++)
                {
                    var bit = bits[i];
                    if (bit.IsAction(appCharaAction.Type.ATTACK) || bit.IsAction(appCharaAction.Type.CHARGEATTACK))
                    {
                        attackedBitId =  i;
                    }

                    if (bit.IsActionRequest(appCharaAction.Type.ATTACK) || bit.IsActionRequest(appCharaAction.Type.CHARGEATTACK))
                    {
                        if(findAttackPossibility)
                        {
                            bit.RequestAction(appCharaAction.Type.NUT);
                        }
                        else
                        {
                            findAttackPossibility = true;
                        }
                    }
                }

                //実行中ビットがあったら他のビットの待機アニメ再生
                if (attackedBitId != -1)
                {
                    // Every other bit is sent to NUT, including the one whose request survived the
                    // loop above.
                    for (int i = 0; i < bitSize; i++)
                    {
                        if (i != attackedBitId)
                        {
                            bits[i].RequestAction(appCharaAction.Type.NUT);
                        }
                    }
                }
            }
        }
        else
        {
            // Until the bits are found, the field's initial 5 s counts down and then
            // InitializeWeakPoint runs.
            changeWeakPointTimer -= sysTimerManager.DeltaTime;
            if (changeWeakPointTimer <= 0)
            {
                InitializeWeakPoint();
            }
        }
    }
}

/// <summary>
/// ホーガン七夜テンプレートに入っていたものが消えていたのでコピペ
/// </summary>
public class appBossAction_Attack_Harpy : appBossAction_Attack
{
    public appBossAction_Attack_Harpy( appChara owner ) : base( "attack", owner ) { }
    public appBossAction_Attack_Harpy( string name, appChara owner ) : base( name, owner ) { }

    protected override bool UpdatePhase()
    {
        // Start enables falling and moves to StartLoop. StartLoop waits for floor contact,
        // disables falling and moves to Fire. A missing animation for the next phase returns true
        // instead. All other phases use the base attack handling.
        bool result = false;
        switch( phase )
        {
            case Phase.Start:
                boss.SetFall( true );
                if( HaveAnim( Phase.StartLoop ) )
                {
                    ChangePhase( Phase.StartLoop );
                    PlayAnim( Phase.StartLoop );
                }
                else
                {
                    result = true;
                }
                break;
            case Phase.StartLoop:
                if( boss.GetFloorHitResult().isHit )
                {
                    // 着地完了から、技演出を始める
                    boss.SetFall( false );
                    if( HaveAnim( Phase.Fire ) )
                    {
                        ChangePhase( Phase.Fire );
                        PlayAnim( Phase.Fire );
                    }
                    else
                    {
                        result = true;
                    }
                }
                break;
            default:
                result = base.UpdatePhase();
                break;
        }
        return result;
    }
}

/// <summary>
/// ホーガン七夜テンプレートに入っていたものが消えていたのでコピペ
/// </summary>

public class appBossAction_Dead_Harpy : appBossAction_Dead
{
	public appBossAction_Dead_Harpy( appChara owner ) : base( owner ) { }
	
	public override void Update()
	{
		// BACKWARD_START is replaced by BACKWARD_END after the base update, so the backward step
		// goes straight to its end.
		base.Update();
		if( m_Phase == PROC_ID.BACKWARD_START )
		{
			// アクションを置換します。
			m_Phase	= PROC_ID.BACKWARD_END;
		}
		
		// アニメーションが終了したら消えます。
		if( m_IsEscape == false && m_Owner.animation.GetAnim() == GetDeadAnimName() && m_Owner.IsAnimEnd() )
		{
			// The element is destroyed once the dead animation has ended and the boss is not
			// escaping.
			m_Owner.element.Destroy();
		}
	}

	public override void OnBegin()
	{
		// FlagStatic is set on a Harpy or HarpySubsp owner before the base begins the death.
		appCharaBossHarpy boss = m_Owner as appCharaBossHarpy;
		if (boss != null)
		{
			boss.FlagStatic = true;
		}

        appCharaBossHarpySubsp subsp = m_Owner as appCharaBossHarpySubsp;
        if (subsp != null)
        {
            subsp.FlagStatic = true;
        }

        base.OnBegin();
	}

}
