/*
 * Flying variant of the condition reaction: the boss is forced to fall, plays a landing animation
 * on touching the floor, and only then loops the dizzy state. The height at which the reaction
 * began is kept. After the end animation, a boss of either harpy type flies back to that height,
 * while any other owner requests the NUT action. It reuses the base timer and sound helpers, but
 * checks the dizzy sound only during the loop.
 */
using UnityEngine;
using System;

//==============================================================================
/**
 * appBossAction_ConditionDamageForAir
 *
 * 飛行中の状態異常ダメージ
 *
 */
//==============================================================================
public class appBossAction_ConditionDamageForAir : appBossAction_ConditionDamage
{
    /// <summary>
    /// The owner's y position when the reaction began, used to restore the flight height at the
    /// end.
    /// </summary>
    private float m_FallHeight;

    //--------------------------------------------------------------------------
    /**
     * constructor
     */
    //--------------------------------------------------------------------------
    public appBossAction_ConditionDamageForAir(appChara owner)
        : base(owner)
    {
    }

    //--------------------------------------------------------------------------
    /**
     * Dizzy攻撃開始
     */
    //--------------------------------------------------------------------------
    protected override void _Dizzy_Begin()
    {
        base._Dizzy_Begin();

        m_FallHeight = m_Owner.GetPos().y;

        // 開始アニメが無い場合も落下から始める
        if( m_Phase != (int)ProcessPhase.START )
        {
            // Without a start animation, the base begin leaves m_Phase at LOOP. The fall replaces
            // that so the landing sequence still runs.
            boss.SetFall( true );

            m_Owner.PlayAnim(ANIM_FALL, 1.0f);
            m_Phase = (int)ProcessPhase.FALL;
        }
    }

    //--------------------------------------------------------------------------
    /**
     * Dizzy攻撃中
     */
    //--------------------------------------------------------------------------
    protected override void _Dizzy_Update()
    {
        switch( m_Phase )
        {
        case (int)ProcessPhase.START:
            if (m_Owner.IsAnimEnd())
            {
                // 飛行状態OFF(強制落ちる)
                boss.SetFall( true );

                m_Owner.PlayAnim(ANIM_FALL, 1.0f);
                m_Phase = (int)ProcessPhase.FALL;

                if( boss != null )
                {
                    boss.ResetDizzy(type);
                }
            }
            break;
        case (int)ProcessPhase.FALL:
            // 落下状態

            // 地面に付いたら着地アニメ
            if( boss.GetFloorHitResult().isHit )
            {
                // Falling lasts until the floor check reports a hit; there is no time limit.
                m_Owner.PlayAnim(ANIM_LAND, 1.0f);
                m_Phase = (int)ProcessPhase.LAND;
            }
            break;
        case (int)ProcessPhase.LAND:
            // 着地

            // ダメージ動作に落下→着地しなかったけど、落下と着地に分けたので…。
            if( m_Owner.IsAnimEnd() )
            {
                // リソース問題で、位置の都合上、ここで鳴らすしかないでそ…
                appSoundManager.instance.PlaySE(DIZZY_SE_NAME);

                // 状態異常待機開始
                m_Owner.PlayAnim(appCharaAnim.DIZZY_LOOP, 1.0f);
                m_Phase = (int)ProcessPhase.LOOP;
            }
            break;
        case (int)ProcessPhase.LOOP:
            // ループ状態
            if( false == m_Owner.condition.HasType( m_ConditionType ) )
            {
                // 解除された
                m_Owner.PlayAnim(appCharaAnim.DIZZY_END, 1.0f);
                m_Phase = (int)ProcessPhase.END;
            }
            else
            {
                // Unlike the base class, the sound is checked only while the condition persists.
                UpdateDizzySE();
            }
            break;
        case (int)ProcessPhase.END:
            // 終了時の回転アニメ
            if( m_Owner.IsAnimEnd() )
            {
                appCharaBossHarpy charaBossHarpy;
                appCharaBossHarpySubsp charaBossHarpySubsp;//サブスプ専用処理
               
                // Each assignment both casts and tests. The first matching harpy type returns to
                // m_FallHeight instead of requesting NUT.
                if( charaBossHarpy = m_Owner as appCharaBossHarpy)
                {
                    // サブアタックをしていたら元に戻す
                    charaBossHarpy.SetFly( m_FallHeight );																		
                }
                else if(charaBossHarpySubsp = m_Owner as appCharaBossHarpySubsp)
                {
                    // サブアタックをしていたら元に戻す
                    charaBossHarpySubsp.SetFly( m_FallHeight );
                }                
                else
                {
                    m_Owner.RequestAction( appBossAction.Type.NUT );
                }

            }
            break;
        }

        // The timer still counts down in every phase, even though the sound is checked only in
        // LOOP.
        UpdateDizzyTimer();
    }
}
