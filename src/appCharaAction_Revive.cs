/*
 * Revival action. OnBegin plays the NUT animation, the recovery sound and an effect. Initialize
 * builds a five-state machine and starts it in idle, and Update drives it after the base update.
 * The idle handler requests NUT, while the begin, main, end and wait handlers have empty bodies
 * that subclasses may override. SendAction sends nothing, so a revive is not announced to other
 * receivers.
 */
using XeSys;

/** 復活 */
public class appCharaAction_Revive : appCharaAction
{
	// Params ---------------------------------------

	private sysStateMachine m_State = new sysStateMachine();

	// Functions ------------------------------------

	/** コンストラクタ */
	public appCharaAction_Revive( appChara owner ) : base( "revive", Type.REVIVE, owner )
	{

	}

	/** ステートに入った初回 */
	public override bool Initialize( sysActionController controller )
	{
		if( !base.Initialize( controller ) ) return false;

		m_State.AddState( "idle",  null, StateIdle,  null );
		m_State.AddState( "begin", null, StateBegin, null );
		m_State.AddState( "main",  null, StateMain,  null );
		m_State.AddState( "end",   null, StateEnd,   null );
		m_State.AddState( "wait",   null, StateWait,   null );
		// The state machine is reset only here, not in OnBegin, so it keeps whatever state it is
		// in from one entry of this action to the next.
		m_State.Reset( "idle" );

		return true;
	}

	/** 解放 */
	public override void Release()
	{
		base.Release();
	}

	/** 実行 */
	public override void Update()
	{
		base.Update();

		// The state machine advances only while this action's Update runs.
		m_State.Update();
	}

	/** 他のアクションに遷移できるか */
	public override bool IsActionChangeTo( Type actionType )
	{
		//フラグによる制限
		if( !base.IsActionChangeTo( actionType ) ) return false;

		return true;
	}

	/** 他のアクションから遷移できるか */
	public override bool IsActionChangeFrom( Type actionType )
	{
		//フラグによる制限
		if( !base.IsActionChangeFrom( actionType ) ) return false;

		return true;
	}

	/** ステートが初めて変わる前の初期化がここに来る  ----------------------　[override] */
	public override void OnBegin()
	{
		base.OnBegin();
		
		//演出
		m_Owner.PlayAnim( appCharaAnim.NUT );
		appSoundManager.instance.PlaySE( "recoverLife" );
		appEffectFactory.Create( "eff_towerclear", m_Owner.GetPosDrawOffset() );

		//操作をリセット
		m_Owner.ResetOperationTime();
		
	}

	/** ステートが終わって変わった直後に呼ばれる  ------------------------　[override] */
	public override void OnEnd()
	{
		base.OnEnd();
	}


	protected virtual void StateIdle( sysStateMachine state )
	{
		// In idle, each update requests NUT, which ends the revive after its start effects.
		m_Owner.RequestAction( appCharaAction.Type.NUT );
	}

	protected virtual void StateBegin( sysStateMachine state )
	{
	}
	protected virtual void StateMain( sysStateMachine state )
	{
	}
	protected virtual void StateEnd( sysStateMachine state )
	{
	}
	protected virtual void StateWait( sysStateMachine state )
	{
	}

	/** アクションの通知 */
	public override void SendAction()
	{
	}
}
