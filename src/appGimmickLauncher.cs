/// <summary>
/// Gimmick that fires projectiles when gambit commands turn its action flag on. OnGambitEvent sets
/// or clears m_ActionStart, and for ACTION_1 to ACTION_6 it also picks the attack id. UpdateAi then
/// requests the ACTION when the element is active, shown and awake, has a launcher, selects action
/// type 1 and can still fire. The projectile action itself comes from CreateLauncherAction, which
/// subclasses replace to change how firing plays out.
/// </summary>
[UnityEngine.AddComponentMenu("Scripts/Objects/Gimmick/appGimmickLauncher")]
public class appGimmickLauncher : appGimmick
{
	protected bool m_ActionStart = false;  // アクション制御
	/// <summary>
	/// Starts at 0; while it stays 0, an allowed request is tried on every AI update.
	/// </summary>
	protected float m_Interval = 0.0f;     // 発射間隔
	protected float m_Timer = 0.0f;        // 発射経過時間

	protected override void Awake()
	{
		base.Awake();
	}

	public override bool Initialize(appObjectElement element)
	{
		if(!base.Initialize(element)) return false;

		appGimmickParam.Data.Launcher launcher = m_Element.launcher;
		if(launcher != null)
		{
		}
		return true;
	}

	public override void InitializeMulti()
	{
	}

	public override void Release()
	{
		base.Release();
	}

	protected virtual appGimmickAction_Projectile CreateLauncherAction()
	{
		return new appGimmickAction_Projectile(this);
	}

	protected override void SetupAction()
	{
		base.SetupAction();

		if(m_Action != null) {
			appGimmickParam.Data.Launcher launcher = m_Element.param.GetLauncher();
			if(launcher != null) {
				m_Action.Add(CreateLauncherAction());
			}
		}
	}

	/// <summary>
	/// Only a projectile action that is currently running adds to the interval; otherwise the
	/// result is 0.
	/// </summary>
	protected override float CalcAttackInterval()
	{
		float time = 0.0f;
		
		appGimmickAction_Projectile launcherAction = action.current as appGimmickAction_Projectile;
		if (launcherAction != null)
		{
			time = launcherAction.CalcAttackInterval();
		}
		
		return time;
	}

	public override void OnGambitEvent(appGambitCommand.Type gambitType)
	{
		base.OnGambitEvent(gambitType);

		switch(gambitType)
		{
			case appGambitCommand.Type.ATTACK_1:
				m_ActionStart = true;
				break;

			case appGambitCommand.Type.ATTACK_2:
				m_ActionStart = true;
				break;

			case appGambitCommand.Type.ATTACK_3:
				m_ActionStart = true;
				break;

			case appGambitCommand.Type.ESCAPE:
				m_ActionStart = false;
				break;
					
			case appGambitCommand.Type.NUT_STOP:
				m_ActionStart = false;
				break;

			case appGambitCommand.Type.NUT_MOVE_LR:
				m_ActionStart = false;
				break;
				
			case appGambitCommand.Type.NUT_MOVE_RANGE_LR:
				m_ActionStart = false;
				break;
				
			case appGambitCommand.Type.ACTION_1:
				m_Element.SetAttackId("action01");
				m_ActionStart = true;
				break;

			case appGambitCommand.Type.ACTION_2:
				m_Element.SetAttackId("action02");
				m_ActionStart = true;
				break;

			case appGambitCommand.Type.ACTION_3:
				m_Element.SetAttackId("action03");
				m_ActionStart = true;
				break;

			case appGambitCommand.Type.ACTION_4:
				m_Element.SetAttackId("action04");
				m_ActionStart = true;
				break;

			case appGambitCommand.Type.ACTION_5:
				m_Element.SetAttackId("action05");
				m_ActionStart = true;
				break;

			case appGambitCommand.Type.ACTION_6:
				m_Element.SetAttackId("action06");
				m_ActionStart = true;
				break;
		}
	}

	protected override void UpdateAi()
	{
		// Becoming inactive clears the action flag, so a fresh gambit command is needed before it
		// fires again.
		if (!m_Element.IsActive() || !isEnableDisp || m_Element.IsOption(appObjectElement.OPTION_SLEEP))
		{
			m_ActionStart = false;
			return;
		}

		if(this.m_WeakLabels != null) {
			this.m_WeakChangeTimer += sysTimerManager.DeltaTime;
			if(this.m_WeakChangeTimer >= m_Element.WeakChangeInterval) {
				this.ChangeWeak();
				this.m_WeakChangeTimer = 0.0f;
			}
		}

		// Without the flag, the firing timer restarts from zero.
		if (!m_ActionStart)
		{
			m_Timer = 0.0f;
			return;
		}

		appGimmickParam.Data.Launcher launcher = m_Element.launcher;
		if(launcher == null) return;

		if (GetActionType () == 1)		// 発射アクションを選択している場合
		{
			if ( m_Element.isEnableFire )	// 発射可能な個数が残されていなければ何もしない
			{
				// A gambit coroutine fires once and clears the flag, whether or not the request
				// succeeds.
				if(isGambitCoroutine)
				{
					RequestAction(appGimmickAction.Type.ACTION);
					m_ActionStart = false;
				}
				else
				{
					m_Timer += sysTimerManager.DeltaTime;
					if( m_Timer >= m_Interval)
					{
						// The timer resets only on a successful request, so a rejected request is
						// retried on the next update.
						if( RequestAction(appGimmickAction.Type.ACTION))
						{
							m_Timer = 0.0f;
						}
					}
				}
			}
		}
		else
		{
			m_Timer = 0.0f;
		}
	}
}
