/*
 * Special attack built on appCharaAction_Attack with ANGER damage. OnBegin spends the anger gauge,
 * makes the team invincible, pushes a cutin camera, saves the draw depth and sets AngerPhase to
 * START. Update then moves to ACTIVATE, starts the cutin at a shifted depth, and in WAIT pops the
 * camera and restores the depth once the cutin ends; invincibility is reapplied every update until
 * AngerPhase is NONE again. OnEnd repeats that cleanup if the action leaves during the cutin.
 */
using UnityEngine;

public class appCharaAction_Anger : appCharaAction_Attack
{
	private enum AngerPhase
	{
		NONE,
		START,
		ACTIVATE,
		WAIT,
	}
	/// <summary>
	/// Added to the PLAYER_4 render depth while the cutin plays.
	/// </summary>
	private const float CUTIN_DRAW_DEPTH_OFFSET = -0.1f;
	private AngerPhase m_AngerPhase;
	private float m_BaseDrawDepth;
	/// <summary>
	/// Id from PushCamera, or -1 when no cutin camera is held; the camera is popped only while it
	/// is still current and has this id.
	/// </summary>
	private int m_CameraId = -1;

	public appCharaAction_Anger(appChara owner)	: base("anger", Type.ANGER, owner)
	{
		return;
	}

	public override bool Initialize(sysActionController controller)
	{
		if( !base.Initialize ( controller ) ) { return false; }

		return true;
	}

	public override void Release()
	{
		base.Release();
	}

	public override bool UpdateOperation()
	{
		// Player input is taken only after the cutin sequence has finished and the base attack has
		// reached its WAIT phase.
		if (m_AngerPhase == AngerPhase.NONE && m_Phase == Phase.WAIT)
		{
			return base.UpdateOperation();
		}
		return false;
	}

	public override void Update()
	{
		base.Update();
		bool bInvin = true;

		switch (m_AngerPhase)
		{
			case AngerPhase.NONE:
				bInvin = false;
				break;
			case AngerPhase.START:
				// Besides the animation event in OnAnimation, divide mode, which PlayAttackAnm
				// sets when only a _start clip exists, also moves on once the timer passes 4 ×
				// Fps.
				if (isDivide && GetTimer() > sysTimerManager.Fps * 4.0f)
				{
					m_AngerPhase = AngerPhase.ACTIVATE;
				}
				break;
			case AngerPhase.ACTIVATE:
				appGameScene scene = sysSceneManager.instance.current as appGameScene;
				if (scene != null)
				{
					appGameMainView mainView = scene.viewController.GetCurrentLayer().GetView<appGameMainView>();
					if (mainView == null)
					{
						mainView = scene.viewController.GetCurrentLayer().GetView<appGameMultiView>();
					}
					if (mainView != null)
					{
						float drawDepth = appCommonParam.GetDepth(appCommonParam.RenderDepth.PLAYER_4) + CUTIN_DRAW_DEPTH_OFFSET;
						m_Owner.SetDrawDepth(drawDepth);
						mainView.StartCutin(m_Owner);
					}
					// Moves to WAIT whenever a game scene is current, even if neither view was
					// found.
					m_AngerPhase = AngerPhase.WAIT;
				}
				break;
			case AngerPhase.WAIT:
				appGameScene scene2 = sysSceneManager.instance.current as appGameScene;
				if (scene2 != null)
				{
					appGameMainView mainView = scene2.viewController.GetCurrentLayer().GetView<appGameMainView>();
					if (mainView == null)
					{
						mainView = scene2.viewController.GetCurrentLayer().GetView<appGameMultiView>();
					}
					if (mainView != null && mainView.IsEndCutin())
					{
						appStageCameraCutin camera = appCameraOperator.instance.GetCamera() as appStageCameraCutin;
						if (camera != null && camera.GetUniqId() == m_CameraId)
						{
							m_CameraId = -1;
							// The lens shift locked in OnBegin is unlocked only together with
							// popping this camera.
							appCameraOperator.instance.PopCamera(true);
							appCameraOperator.instance.UnlockLensShift();
						}
						m_Owner.SetDrawDepth(m_BaseDrawDepth);
						m_AngerPhase = AngerPhase.NONE;
					}
				}
				break;
		}
		// SetInvin(1) goes to every team player, or only to the owner when it has no team.
		if (bInvin)
		{
			appTeam team = m_Owner.GetTeam();
			if (team != null)
			{
				team.CallPlayerObject((obj) =>
				{
					obj.SetInvin(1);
				});
			}
			else
			{
				m_Owner.SetInvin(1);
			}
		}
	}

	override protected appObject.DamageType GetDamageType()
	{
		return appObject.DamageType.ANGER;
	}

	public override bool IsActionChangeTo(appCharaAction.Type actionType)
	{
		if (!base.IsActionChangeTo(actionType)) { return false; }

		return true;
	}

	public override bool IsActionChangeFrom(appCharaAction.Type actionType)
	{
		if (!base.IsActionChangeFrom(actionType)) { return false; }

		appCharaElement element = m_Owner.element;
		// 必殺技ゲージが溜まっていない
		if (element != null && !element.IsAngerMax())
		{
			return false;
		}

		// Besides the full gauge, transitions involving BLOW, NOCKBACK or CONDITION_DAMAGE are
		// refused.
		if (actionType == appCharaAction.Type.BLOW
			|| actionType == appCharaAction.Type.NOCKBACK
			|| actionType == appCharaAction.Type.CONDITION_DAMAGE)
		{
			return false;
		}

		return true;
	}

	protected override string GetBaseAttackId()
	{
		return appObject.ATTACKID_ANGER;
	}

	// 武器Lvを考慮したAttackIDを返す
	protected override string GetAttackId()
	{
		// The weapon level collapses to two tiers: WEAPON_LV_MAX maps to _lv2 and every other
		// level to _lv1; the plain anger id is used when that variant has no attack data.
		string _attackId = GetBaseAttackId();

		if (_attackId == null) { return null; }

		appTeamPlayer.Operation operation = m_Owner.GetPlayerOperation();
		if(operation != null)
		{
			// 武器Lvを見てキャラ攻撃IDを決める
			int weaponLv = operation.GetWeaponLv(m_Owner.GetWeaponType());
			if (weaponLv == appTeamPlayer.Operation.WEAPON_LV_MAX)
			{
				weaponLv = 2;	// special2
			}
			else
			{
				weaponLv = 1;	// special1
			}
			string lvAttackId = _attackId + "_lv" + weaponLv;
			if (IsAttackParam(lvAttackId))
			{
				return lvAttackId;
			}
		}

		// レベル別のは技データがない場合レベルなしで返す
		return _attackId;
	}

	/// <summary>
	/// A clip under the plain name plays whole (ONEOF); otherwise the _start clip is used and the
	/// mode becomes DIVIDE. Speed is fixed at 1 instead of the attack's speed.
	/// </summary>
	protected override bool PlayAttackAnm(appObject.AttackParam attackParam, bool combo)
	{
		string anmName2 = attackParam.param.anmName;
		if (!m_Owner.HasAnim(anmName2))
		{
			anmName2 += "_start";
			m_Mode = Mode.DIVIDE;
			if (!m_Owner.HasAnim(anmName2))
			{
				appDebugMenu.LogError("攻撃モーションが存在しません > " + m_Owner.GetId() + ": anm=" + anmName2);
				return false;
			}
		}
		else
		{
			m_Mode = Mode.ONEOF;
		}
		m_Owner.ClearAttackCombo();

		m_Owner.PlayAnim(anmName2, 1);

		return true;
	}

	override public void OnAnimation(sysAnimationEvent.Action action)
	{
		// Any animation event during START moves to ACTIVATE; events in other phases are ignored.
		if (m_AngerPhase == AngerPhase.START)
		{
			m_AngerPhase = AngerPhase.ACTIVATE;
		}
	}

	override public void OnBegin()
	{
		base.OnBegin();
		sysMonoSingleton<sysSecurityLog>.instance.AddStrikeShotNum(m_Owner);

		appTeam team = m_Owner.GetTeam();
		if (team != null)
		{
			team.CallPlayerObject((obj) =>
			{
				obj.SetInvin(1);
			});
		}
		else
		{
			m_Owner.SetInvin(1);
		}
		if (m_Owner.IsDefaultLayer())
		{
			appSoundManager.instance.PlaySE("spAttack");
			m_Owner.PlayVOICE(appObject.Sound.VOICE_SS);
		}

		GameObject angerHead = NGUIUtil.FindChildAll(m_Owner.transform, "b_head");
		if (angerHead != null)
		{
			appEffectFactory.Create("eff_special_start", angerHead.transform, true, false);
		}

		if (m_Owner.element != null)
		{
			// 必殺ゲージリセット
			m_Owner.element.ActuateAnger();
		}
		m_Owner.ResetOperationTime();

		appStageCameraBossFocus focus = appCameraOperator.instance.GetCamera<appStageCameraBossFocus>();
		appStageCameraBossDizzy dizzy = appCameraOperator.instance.GetCamera<appStageCameraBossDizzy>();
		appStageCameraCutin cutin = appCameraOperator.instance.GetCamera<appStageCameraCutin>();
		appStageCameraBossAnger bossAnger = appCameraOperator.instance.GetCamera<appStageCameraBossAnger>();
		// If any of these four cameras exists, one camera is popped before the cutin camera is
		// pushed.
		if (cutin != null || focus != null || dizzy != null || bossAnger != null)
		{
			appCameraOperator.instance.PopCamera(false);
		}
		appCameraOperator.instance.LockLensShift();
		m_CameraId = appCameraOperator.instance.PushCamera(false, new appStageCameraCutin("cutin", m_Owner));
		// Saved so that WAIT and OnEnd can restore the depth changed during ACTIVATE.
		m_BaseDrawDepth = m_Owner.GetDrawDepth();
		m_AngerPhase = AngerPhase.START;
	}

	override public void OnEnd()
	{
		base.OnEnd();
		m_Owner.PauseAnim(false);
		m_Owner.SetDrawDepth(m_BaseDrawDepth);
		// Cleanup happens only when WAIT has not already popped the camera, and only if that
		// camera is still current.
		if (m_CameraId != -1)
		{
			appStageCameraCutin camera = appCameraOperator.instance.GetCamera() as appStageCameraCutin;
			if (camera != null && camera.GetUniqId() == m_CameraId)
			{
				m_CameraId = -1;
				appCameraOperator.instance.PopCamera(true);
				appCameraOperator.instance.UnlockLensShift();
			}
		}
	}
};
