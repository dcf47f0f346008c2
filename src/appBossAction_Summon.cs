//--------------------------------------------------------------------------
// ボスの召喚アクション用ステート.
//--------------------------------------------------------------------------
//[Header]
//[Source]
//--------------------------------------------------------------------------
// Include.
//--------------------------------------------------------------------------
using System;
using UnityEngine;

/// <summary>
/// クラス.
/// </summary>
public class appBossAction_Summon : appBossAction_Attack
{

	//==============================
	// 変数.
	//==============================

	/// <summary>召喚したか.</summary>
	private bool m_Summoned = false;

	/// <summary>召喚ID.</summary>
	private string m_SummonId = string.Empty;

	/// <summary>召喚レベル.</summary>
	private int m_SummonLv = 1;

	/// <summary>召喚オフセット.</summary>
	private Vector3 m_SummonOffset = Vector3.zero;

	/// <summary>接地させるか.</summary>
	private bool m_IsPlaceFloor = false;

	/// <summary>召喚キャラ.</summary>
	private appCharaElement m_SummonElem = null;

    //==============================
    // 関数.
    //==============================

    /// <summary>
    /// コンストラクタ.
    /// </summary>
    public appBossAction_Summon( appChara owner ) : base("summon", owner )
	{
	}

	/// <summary>
	/// 初期化.
	/// </summary>
	public override bool Initialize( sysActionController controller )
	{
		//親の処理をよぶ.
		if( base.Initialize(controller) == false ){
			return false;
		}
		// 成功.
		return true;
	}

	/// <summary>
	/// リリース.
	/// </summary>
	public override void Release()
	{
		//親の処理をよぶ.
		base.Release();
	}

	/// <summary>
	/// 更新.
	/// </summary>
	public override void Update()
	{

		// The inherited phase timer is advanced here directly, since this Update does not call
		// base.Update.
		m_PhaseElapse += sysTimerManager.DeltaTime;

		// アニメがおわったら.
        if (IsAnimEnd() && UpdatePhase())
        {
            // UpdatePhase runs only after the animation has ended, because of the short-circuit.
            // When it reports true, the owner returns to the NUT pose unless it is already in it.
            if(m_Owner.GetAnim() != appCharaAnim.NUT )
            {
                // 終了と同時に返す.
                m_Owner.PlayAnim( appCharaAnim.NUT, 1f );
            }
        }

		// 召喚していて、そいつが死んだら.
		if( m_Summoned )
		{
			// 生死的に死亡してたら.
			bool isDead=false;

			// A null summon element counts as dead, so once m_Summoned is set, a failed Summon
			// call also sends the boss back to neutral.
			if( m_SummonElem == null ){
				isDead = true;
			}else{
				isDead = m_SummonElem.isDead;
			}

			// The boss stays in this action until its summon is gone.
			if( isDead )
			{
				// ニュートラルに戻す.
				boss.RequestActionNeutral();
			}
		}
	}

	/// <summary>
	/// アクション変更可能か(自分からチェック).
	/// </summary>
	/// <<!>> 派生先で制御しながらオーバーライドされることを想定した設計.
	public override bool IsActionChangeTo( appBossAction.Type actionType )
	{
		//親の処理をよぶ.
		if( base.IsActionChangeTo(actionType) == false )
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// アクション変更可能か(先からチェックされる場合).
	/// </summary>
	/// <<!>> 派生先で制御しながらオーバーローバーライドされることを想定した設計.
	public override bool IsActionChangeFrom( appBossAction.Type actionType )
	{
		//親の処理をよぶ.
		if( base.IsActionChangeFrom(actionType) == false )
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// アニメーションが通知して来たら発行する.
	/// </summary>
	/// <param name="action">アニメーションイベント設定.</param>
	/// <<!>> 派生先で制御しながらオーバーローバーライドされることを想定した設計.
	public override void OnAnimation( sysAnimationEvent.Action action )
	{
		//-------------------------
		// 召喚する.
		//-------------------------

		// 召喚位置を決める.
		Vector3 pos = m_Owner.GetPos();

		// 接地する場合は床を探す.
		if( m_IsPlaceFloor )
		{
			// 足場を取得.
			sysHitObject[] m_findHitObjects=new sysHitObject[2];

			// The floor probe runs vertically from 100 units above to 100 units below the owner.
			Vector3 startPos,endPos;
			startPos = endPos = pos;
			startPos.y += 100;
			endPos.y   -= 100;

			// The result buffer holds two hits. count gives how many of them are valid.
			int count = sysHitController.defaultController.GeoHitCheckFloors( sysHitObject.Category.STAGE,
				startPos,endPos,
				ref m_findHitObjects );

			if( count > 0 )
			{
				// 最もYが低いものをとる
				float foldY = float.MaxValue;
				// The lowest intersection with a line is kept. For example, hits at y=5 and y=-2
				// place the summon at y=-2.
				for( int i=0;i<count;i++ )
				{
					sysHitObject.Result result = m_findHitObjects[i].result;
					if( ( result.line != null ) && ( foldY > result.intersection.y ) ){
						foldY = result.intersection.y;
					}
				}
				// 足場調整.
				pos.y = foldY;
			}
		}

		// オフセットを足す.
		pos += m_SummonOffset;

		// The side comes from the owner, and the level and id come from OnBegin. The returned
		// element is kept so Update can watch for its death.
		m_SummonElem = appTeamManager.localTeam.Summon( m_Owner.GetSide(), m_SummonLv, m_SummonId, pos );

        // This is set even if Summon returned null, and Update relies on that to leave the action.
        this.m_Summoned = true;
	}

	/// <summary>
	/// 開始処理.
	/// </summary>
	/// <<!>> 派生先で制御しながらオーバーローバーライドされることを想定した設計.
	public override void OnBegin()
	{
		//親の処理をよぶ.
		base.OnBegin();

		// 召喚済みではないというふうに.
		m_Summoned = false;

		// Missing work info or parameters leave the loop timings and summon settings at their
		// previous values.
		appBossActionWorkInfo info = GetWork() as appBossActionWorkInfo;

		if(info != null)
		{
			appBossActionWorkInfoParam.SummonParam param = info.actParam as appBossActionWorkInfoParam.SummonParam;
			if(param != null)
			{
				// 待機時間などを設定してあげる.
				if(param.loopParam != null)
				{
					// These fill the inherited per-phase loop durations that drive UpdatePhase.
					m_StartLoopTime = param.loopParam.startLoopTime;
					m_ReadyLoopTime = param.loopParam.readyLoopTime;
					m_FireLoopTime = param.loopParam.fireLoopTime;
				}

				if(param.summonParam != null)
				{
					// The charaId and level are passed to Summon. The offset is added after the
					// optional floor snap.
					m_SummonId = param.summonParam.charaId;
					m_SummonLv = param.summonParam.lv;
					m_SummonOffset = param.summonParam.offset;
					m_IsPlaceFloor = param.summonParam.isFloor;
				}
			}
		}
	}

	/// <summary>
	/// 終了処理.
	/// </summary>
	/// <<!>> 派生先で制御しながらオーバーローバーライドされることを想定した設計.
	public override void OnEnd()
	{
		//親の処理をよぶ.
		base.OnEnd();
	}
}
