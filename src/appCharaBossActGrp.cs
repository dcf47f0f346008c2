/*
 * Runs a boss character whose behaviour comes from an action-group controller. SetupAction
 * registers the boss actions, creates the controller and passes it to any child
 * sysActionGroupBehaviour. The default AI then advances that controller each frame, and gambit
 * commands ACTION_1 to ACTION_20 become interrupt-group requests on it. Each Update runs the base
 * update, then the low-life BGM swap, then the paced extra projectile shots, then a reset of the
 * main group if the local player is dead. AttackProjectile sets the shot count and interval, and
 * UpdateSpecialAttack uses them up over the frames that follow. Release drops the controller
 * before releasing the base.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ボスキャラ.
/// </summary>
[AddComponentMenu("Scripts/Objects/Chara/Boss/appCharaBoss")]
public class appCharaBossActGrp : appCharaBoss
{
    /// <summary>
    /// Returns the controller built in SetupAction. It is null before SetupAction runs and again
    /// after Release.
    /// </summary>
    public sysActionGroupController actionGroupControl { get { return m_ActGrpCtrl; } }
    /// <summary>アクショングループコントローラー.</summary>
	private sysActionGroupController	m_ActGrpCtrl;

	/// <summary>待避している通常BGM.</summary>
	private AudioClip m_NormalBGMClip;
	/// <summary>危機BGM再生中かどうか.</summary>
	private bool isPlayingInDanger;

	/// <summary>遠距離攻撃の発射数.</summary>
	private int m_specialAttackMax;
	/// <summary>現在の発射数.</summary>
	private int m_currentSpecialAttack;
	/// <summary>発射間隔.</summary>
	private float m_specialAttackInterval;
	/// <summary>発射タイマー.</summary>
	private float m_specialAttackTimer;

    /// <summary>
    /// 死亡演出終了が外から見て、正常に終わったかどうか.
    /// 死亡演出が一つでも終われば、次の予約Actionによって、他の演出がキャンセルされて、外からは死亡演出し終わっていることになります。
    /// この場合は、死亡演出終了は失敗になり、用によっては、復帰なしの演出で、ボスが動かなくなる不具合が出るので、
    /// それの抑止の判定で使われます
    /// </summary>
    public override bool isDeadEnd
    {
        get
        {
            // Gives true only when the current action has the DEAD type and its processing has
            // finished. If another queued action has already replaced the death action, this reads
            // false.
            if (action.current.type == (int)appBossAction.Type.DEAD)
            {
                var act = (action.current as appBossAction_Dead);
                // The type check alone does not prove the class: a DEAD-typed action of another
                // class also yields false.
                if (act != null)
                {
                    return act.isProcEnd;
                }
            }
            return false;
        }
    }

    /// <summary>
	/// 初期化.
	/// </summary>
	protected override void Awake()
	{
        base.Awake();
    }

    private Vector3 m_AppearPos = Vector3.zero;
	/// <summary>
	/// 初期化.
	/// @note  [TeamMulti] 24.5 延滞するようにするための処理です.
	/// </summary>
	public override void InitializeMulti()
	{
	}
	/// <summary>
	/// 解放.
	/// </summary>
	public override	void	Release()
	{
		// The controller is released before the base and then nulled, so the null-checked callers
		// (IsSyncAction, ResetActionGroup, UpdateAiDefault) skip it afterwards.
		if(m_ActGrpCtrl != null)
		{
			m_ActGrpCtrl.Release();
			m_ActGrpCtrl = null;
		}

		base.Release();
	}

	//追加ここから

	public Vector3 appearPos
	{
		// Holds whatever SetRegisterAppearPos last stored; it is the zero vector until that is
		// called.
		get { return m_AppearPos; }
	}


	/// <summary>
	/// 遠距離攻撃(焼野原の犬)
	/// </summary>
	void UpdateSpecialAttack()
	{
		// Shot 0 was already fired by AttackProjectile, which starts the counter at 1. After that,
		// one more shot fires each time the accumulated time reaches the interval. Example: genNum
		// 3 and genTime 1.5 give an interval of 0.5, so two more shots follow at about 0.5 s
		// steps. When no special parameter was found, m_specialAttackMax is 0 and nothing happens
		// here.
		if( m_currentSpecialAttack < m_specialAttackMax )
		{
			//一定間隔で射撃を行う
			if( m_specialAttackTimer < m_specialAttackInterval )
			{
				m_specialAttackTimer += sysTimerManager.DeltaTime;
			}
			else
			{
				//発射
				appBossActionWorkInfo work = m_Action.current.GetWork() as appBossActionWorkInfo;

				if(work != null)
				{
					// Passes the running shot index and uses the attack parameter named by the
					// current action's work info, with m_AttackHit.
					appObject.AttackInfo ai = SetAttackInfo( m_currentSpecialAttack, appObject.DamageType.NORMAL, GetAttackParam(work.atkParamName), m_AttackHit );
					Attack( ai );
				}
				// The counter advances and the timer restarts even when there is no work info, so
				// that shot is dropped rather than retried.
				m_currentSpecialAttack++;
				m_specialAttackTimer = 0;
			}
		}

	}

	/// <summary>
	/// アクションのリセット
	/// </summary>
	void CheckActionReset()
	{
		// プレイヤーが死んでたらアクションを止める
		if (m_ActGrpCtrl != null
			&& m_ActGrpCtrl.MainActGrp != null
			&& m_ActGrpCtrl.MainActGrp.isActive
			&& appTeamManager.localPlayer.GetLife() <= 0 )
		{
			// This is checked on every Update. It fires whenever the main group is active while
			// the local player's life is 0 or less.
			m_ActGrpCtrl.MainActGrp.Reset();
		}

	}


	//追加ここまで


	/// <summary>
	/// 更新.
	/// </summary>
	protected override void Update()
	{
        // Nothing runs before initialization or while paused, including the base update.
        if (!isInitialized || isPaused)
        {
            return;
        }

        base.Update();

        // サンク戦ラスボスのときは発動無効
        bool not_use_danger_bgm = m_ElementBase.IsOption(appObjectElement.OPTION_NOT_BOSS);
        // A boss flagged OPTION_NOT_BOSS never swaps BGM.
        if (!not_use_danger_bgm)
        {
            ChangeBGMInDanger();
        }

		// These run after the base update and the BGM check, in this order: shot pacing first,
		// then the player-death reset.
		UpdateSpecialAttack();

		CheckActionReset();
    }


    /// <summary>
	/// 設定をロードして初期化.
	/// </summary>
	public override void InitializeParam()
	{
		base.InitializeParam();


	}
	/// <summary>
	/// 座標情報をセットアップ.
	/// @note  [TeamMulti]  24.5 配置データの一括取得のために座標設定を分割
	/// </summary>
	public override void SetupParam()
	{
		base.SetupParam();
	}

	/// <summary>
	/// コンポーネントセットアップ.
	/// </summary>
	public override void SetupComponent()
	{
		// Goes through every setting entry. Entries whose "bhkey" is "Component" build
		// sysComponent objects from their "obj" list. All other entries are passed to
		// sysJsonBehaviour.AddComponent on the model.
		appObjectData objectData = m_ElementBase.dataBase;
		if(objectData != null)
		{
			// The prefix is the id unless an asset exists, in which case the asset's object name
			// is used. Any boss AI text is appended during setup. Example: prefix "A" with AI text
			// "B" sets up with "AB".
			string namePrefix = GetId();
			appObjectData.AssetBase asset = m_Element.data.GetAsset();
			if( asset!=null )
				namePrefix = asset.GetObjectName();
			int num = objectData.GetSettingNum();
			for(int i = 0; i < num; i++)
			{
				IDictionary item = objectData.GetSettingData(i) as IDictionary;

				if( MiniJSONUtil.GetSafeString(item, "bhkey") == "Component" )
				{
					appBossElement element = this.element as appBossElement;
					string bossAiId = string.Empty;
					if (element != null && !string.IsNullOrEmpty(element.bossAiText))
					{
						bossAiId = element.bossAiText;
					}
					// Component entries need m_LoadRequest. Without it, only an error is logged
					// and the entry's components are not created.
					if( m_LoadRequest != null )
					{
						IList list = MiniJSONUtil.GetSafeList(item, "obj");

						if(list != null && list.Count > 0)
						{
							for(int j = 0; j < list.Count; j++)
							{
								sysComponent component = new sysComponent();
								component.Import(list[j] as IDictionary);
								component.Setup(m_Model, m_LoadRequest, namePrefix + bossAiId);
							}
						}
					}
					else
					{
						//コンポーネントロードは旧仕様に対応してない
						appDebugMenu.LogError("旧仕様でのコンポーネントロード");
					}
				}
				else
				{
					sysJsonBehaviour.AddComponent(m_Model, item);
				}
			}
		}
	}
	//----------------
	/// <summary>
	/// 開始アクションを強制リクエスト.
	/// </summary>
	public override void RequestStartActionForce()
	{
		// START is requested with force, while DEAD below goes through the normal request.
		RequestActionForce(appBossAction.Type.START);
	}

	public override void RequestDeadAction()
	{
		RequestAction(appBossAction.Type.DEAD);
	}

	/// <summary>
	/// アクション定義のセットアップ.
	/// </summary>
	protected override void SetupAction()
	{
		// Six actions are registered under their own types, then three more under explicit ids.
		// Subclasses call this first and add their actions afterwards.
		if (m_Action != null)
		{
			m_Action.Add(new appBossAction_Nut(this));
			m_Action.Add(new appBossAction_Start(this));
			m_Action.Add(new appBossAction_ConditionDamage(this));
			m_Action.Add(new appBossAction_Dead(this));
            m_Action.Add(new appBossAction_SerialNut(this));
            m_Action.Add(new appBossAction_Motion(this));
            
            //拡張ここから

            m_Action.Add( (int)appBossAction.Type.BUFF, new appBossAction_Buff( this ) );
            m_Action.Add((int)appBossAction.Type.BERSERK_START, new appBossAction_BerserkStart(this));
            m_Action.Add((int)appBossAction.Type.STATUS, new appBossAction_Status(this));

            //拡張ここまで
		}
		
		// グループ
		m_ActGrpCtrl = new sysActionGroupController(this);

		// 振り分け
		sysActionGroupBehaviour behav = GetComponentInChildren<sysActionGroupBehaviour>();
		// The controller is created even when m_Action is null. The child behaviour is optional
		// and, when present, is initialised with this controller.
		if(behav != null)
		{
			behav.Initiailze(m_ActGrpCtrl);
		}

		// This is evaluated after the behaviour's Initiailze call, so it queries the controller in
		// the state that call left.
		m_hasSyncAction = m_ActGrpCtrl.HaveSyncAction();
	}
	
	/// <summary>
	/// The override has an empty body, so the base interrupt handling does not run for this boss.
	/// </summary>
	protected override void InterruptAction()
	{
	}

	/// <summary>
	/// 同期アクションの判定.
	/// </summary>
	/// <param name="actionType"></param>
	/// <returns></returns>
	public override bool IsSyncAction(object actionType)
	{
		// DEAD and CONDITON_DAMAGE are always synchronised. Any other type is decided by the
		// controller, and is false when there is no controller.
		if((int)actionType == (int)appBossAction.Type.DEAD)
		{
			return true;
		}
		if((int)actionType == (int)appBossAction.Type.CONDITON_DAMAGE)
		{
			return true;
		}
		if(m_ActGrpCtrl != null)
		{
			return m_ActGrpCtrl.IsSyncAction((int)actionType);
		}
		return false;
	}

	/// <summary>
	/// アクショングループのリセット処理.
	/// </summary>
	public virtual void ResetActionGroup()
	{
		if(m_ActGrpCtrl != null)
		{
			// The Bit, Castle, Dragon and Golem subclasses override this with an empty body, so
			// for them nothing is force-ended.
			m_ActGrpCtrl.ActionForceEnd();
		}
	}

	/// <summary>
	/// 発生座標を一旦設定する
	/// </summary>
	public virtual void SetRegisterAppearPos()
	{
		// Stores the current position, which appearPos then returns.
		m_AppearPos = this.GetPos();
	}



	/// <summary>
	/// アニメーションイベント処理：攻撃.
	/// </summary>
	/// <param name="action"></param>
	public override void OnAnimationEvent_Attack(sysAnimationEvent.Action action)
	{
		// 近接攻撃または遠隔攻撃
		appBossAction act = m_Action.current as appBossAction;
		// The current action chooses the attack: a collider name means a near attack, and no name
		// means a projectile. The base handler always runs afterwards, even when the current
		// action is not an appBossAction.
		if (act != null)
		{
			if (!string.IsNullOrEmpty(act.attackColliderName))
				AttackNear(action, act.attackColliderName);
			else
				AttackProjectile(action);
		}

		// Goで作成された攻撃判定処理を呼び出し
		base.OnAnimationEvent_Attack(action);
	}

	protected void AttackNear(sysAnimationEvent.Action action, string hitName)
	{
		// Does nothing without work info. Otherwise it clears previous attack info, and if a hit
		// name is given it activates that hit, recalculates it at the current offset and scale,
		// and updates it. Then it sets the attack from m_AttackHit.
		appBossActionWorkInfo work = m_Action.current.GetWork() as appBossActionWorkInfo;

		if(work != null)
		{
			ClearAttackInfo();
			if (!string.IsNullOrEmpty(hitName))
			{
				m_AttackHit.Activate(hitName);
				m_AttackHit.Calc(GetPosOffset(), m_Transform.localScale, m_HitUpdateForce);
				m_AttackHit.Update();
			}

			SetAttackInfo(appObject.DamageType.NORMAL, GetAttackParam(work.atkParamName), m_AttackHit);
		}
	}
	protected void AttackDefault(sysAnimationEvent.Action action)
	{
		AttackNear(action, string.Empty);
	}
	protected void AttackProjectile(sysAnimationEvent.Action action)
	{
		// The first part reads the shot count and pacing from the special parameter of the active
		// interrupt group. The second part builds the attack infos from the current action's work
		// info.
		int count = 1;
		m_specialAttackMax = 0;
		var specialParam = GetSpecialParam();
		if (specialParam != null)
		{
			var actGrp = appGambitCondition.GetInterruptActGrp(this);
			if (actGrp != null && actGrp.isActive)
			{
				var current = actGrp.currentActGrp;
				if (current != null && current.actInfo != null)
				{
					// Reads the entry just before CurrentActIdx and maps it to its action id to
					// look up the attack parameter.
					var idInfo = current.actInfo.GetActionIdInfo(current.actInfo.CurrentActIdx - 1);
					if (idInfo != null)
					{
						var attackParam = specialParam.GetAttack(m_ActGrpCtrl.actInfos[idInfo.actionId].actionId);
						if (attackParam != null)
						{
							count = attackParam.genNum;
							m_specialAttackMax = count;
							// This call handles shot 0, so pacing starts at 1. With genNum 1,
							// UpdateSpecialAttack fires nothing more.
							m_currentSpecialAttack = 1;//0発目はここで行う予定
							// Spreads genTime evenly over genNum shots. Example: genTime 2.0 with
							// genNum 4 gives 0.5 between shots.
							m_specialAttackInterval = attackParam.genTime / count;
							m_specialAttackTimer = 0;
						}
					}
				}
			}
		}


		appBossActionWorkInfo work = m_Action.current.GetWork() as appBossActionWorkInfo;
		if (work != null)
		{
			// Mirrors the x offsets when the boss faces left.
			float dir = 1.0f;
			if(IsDispDircLeft())
				dir = -1.0f;

			ClearAttackInfo();
			appBossActionWorkInfoParam.AttackParam aPram = work.actParam as appBossActionWorkInfoParam.AttackParam;

			// When a position parameter exists, atkNum comes from it after Setup. A count above 0
			// makes one attack per index, and a count of 0 falls back to AttackDefault.
			if(aPram != null && aPram.attackPosParam != null)
			{
				aPram.attackPosParam.Setup();
				count = aPram.attackPosParam.atkNum;

				if( count > 0 )
				{
					for (int i = 0; i < count; i++)
					{						
						Vector2 pos = Vector2.zero;
						// When GetAttackPos returns true, the attack aims at the nearest character
						// on the opposite side that is alive and can be hit. When it returns
						// false, the offset is applied relative to the boss instead.
						if (aPram.attackPosParam.GetAttackPos(i, ref pos))
						{//プレイヤー射撃
							appObject target = appObjectUtil.GetObjectNear(GetObjectLayer().GetCharaList(GetReverseSide()), GetPos(),
								delegate(appObject p)
								{
									return (p.IsAlive() && p.IsDamageHitEnable());
								});

							// If no target qualifies, this index produces no attack info.
							if (target != null)
							{
								SetAttackInfo(appObject.DamageType.NORMAL, GetAttackParam(work.atkParamName), null, target.GetPos());
							}
						}
						else
						{
							// Example: a boss at x=10 facing left with offset (3,1) targets x=7
							// and y+1.
							Vector3 targetPos = GetPos();
							targetPos.x += dir * pos.x;
							targetPos.y += pos.y;
							SetAttackInfo(i, appObject.DamageType.NORMAL, GetAttackParam(work.atkParamName), null, targetPos);
						}
					}
				}
				else
				{
					AttackDefault(action);
				}
			}
			else if (1 < count)
			{
				// Reached when the work info has no position parameter and genNum is above 1. It
				// sets one attack from m_AttackHit and leaves the remaining shots to
				// UpdateSpecialAttack.
				SetAttackInfo(appObject.DamageType.NORMAL, GetAttackParam(work.atkParamName), m_AttackHit);
			}
			else
			{
				// Reached when count is still 1 (no special parameter, or genNum 1). It uses the
				// near-attack path with no hit name.
				AttackDefault(action);
			}
		}
	}

	/// <summary>
	/// 憤怒BGM切り替え
	/// </summary>
	void ChangeBGMInDanger()
	{
		//死亡状態なら無効
		if (element != null && element.isDead)
		{
			// A dead boss leaves the BGM as it is.
			return;
		}

		//最終エリアの場合のみ
		if (appTeamManager.localTeam.stageSetting.isLastArea)
		{
			float rate = appCommonParam.GetConstFloat(appCommonParam.Category.GAME, appCommonParam.BOSS_BGM_CHANGE_RATE);

			// The swap happens only while the ratio is strictly between 0 and the configured rate.
			// Example: rate 0.3 and life 250/1000 gives 0.25, which switches. A ratio of exactly 0
			// does not.
			float life_rate = GetLife()/GetLifeMax();
			// 率を切ったらBGM切り替え
			if(0f<life_rate && life_rate<rate)
			{
				// 現在音楽を参照して一度保存
				AudioSource source = appSoundManager.instance.GetSourceBGM;
				if(source)
				{
					AudioClip current_bgm = source.clip;
					// 通常BGM待避
					if(!m_NormalBGMClip)
					{
						// Only the first clip seen is stored and it is never cleared, so every
						// later restore plays that clip.
						m_NormalBGMClip = current_bgm;
					}
					// 危機BGM再生していない場合
					if(!isPlayingInDanger)
					{
						// 切り替え
						isPlayingInDanger = true;

						// The flag is set even off the default layer, so such a boss is marked as
						// switched without any music change.
						if(IsDefaultLayer())
						{
							// ステージの設定があればそちらの曲を使用
							string bossBgmName = "bossLast01";
							// The default name is replaced by the quest's last-boss BGM when the
							// quest exists and names one.
							appStageParam.QuestData quest = appCommon.instance.battleInfo.questData;
							if(quest!=null)
							{
								string bgmName = quest.GetBossLastBgm();
								if(!string.IsNullOrEmpty(bgmName))
								{
									bossBgmName = bgmName;
								}
							}
							appSoundManager.instance.PlayBGM( bossBgmName );
						}
					}
				}
			}
			// 危機BGM再生中で率がオーバーしていた場合
			else if(isPlayingInDanger && m_NormalBGMClip)
			{
				// Restores once the ratio leaves the range (rises to the rate or above, or reaches
				// 0), but only when a clip was saved. Playback happens only on the default layer.
				isPlayingInDanger = false;
				// 待避しているものを再生
				if(IsDefaultLayer())
				{
					// フェードなし
					appSoundManager.instance.PlayBGM(m_NormalBGMClip, 1.0f);
				}
			}
		}
	}

	protected override float CalcAttackInterval()
	{
		// Returns 0 when there is no state for the countdown animation. Otherwise it passes one
		// frame's duration (1/frameRate, for example 1/30 at 30 fps) and the animation name to
		// GetAttackEventFrame.
		float local_time = 0;

		string countdown_anm_name = countdownAnmName;
		AnimationState countdownAnm = animation.GetStateFromName(countdown_anm_name);
		if (countdownAnm != null)
		{
			var frame = 1 / countdownAnm.clip.frameRate;
			local_time += GetAttackEventFrame(frame, countdown_anm_name);
		}

		return local_time;
	}

	protected override void StateSetup_Begin( sysStateMachine state )
	{
		base.StateSetup_Begin( state );
	}

	protected override void StateSetup_End( sysStateMachine state )
	{
		base.StateSetup_End( state );
	}
	//-------------------------------

	//--- AIアクション
	/// <summary>
	/// ギミックからの命令.
	/// </summary>
	/// <param name="gambitType"></param>
	public override void OnGambitEvent(appGambitCommand.Type gambitType)
	{
		// 憤怒状態の場合は無視
		if(isAnger)
		{
			// While angry, every gambit command is ignored, including DEAD.
			return;
		}

		if (!m_ElementBase.IsActive())
		{
			// An inactive element is activated before the command is handled.
			m_ElementBase.SetActive(true);
		}

		if(gambitType==appGambitCommand.Type.DEAD)
		{
			// DEAD only sets life to 0. The id stays -1 below, so no interrupt group is requested.
			SetLife(0,true);
		}


		int local_id=-1;
		// ACTION_n maps to group index n-1; for example, ACTION_5 becomes 4. Any other command
		// leaves -1.
		switch(gambitType)
		{
			case appGambitCommand.Type.ACTION_1 :  local_id=0; break;
			case appGambitCommand.Type.ACTION_2 :  local_id=1; break;
			case appGambitCommand.Type.ACTION_3 :  local_id=2; break;
			case appGambitCommand.Type.ACTION_4 :  local_id=3; break;
			case appGambitCommand.Type.ACTION_5 :  local_id=4; break;
			case appGambitCommand.Type.ACTION_6 :  local_id=5; break;
			case appGambitCommand.Type.ACTION_7 :  local_id=6; break;
			case appGambitCommand.Type.ACTION_8 :  local_id=7; break;
			case appGambitCommand.Type.ACTION_9 :  local_id=8; break;
			case appGambitCommand.Type.ACTION_10 :  local_id=9; break;
			case appGambitCommand.Type.ACTION_11 :  local_id=10; break;
			case appGambitCommand.Type.ACTION_12 :  local_id=11; break;
			case appGambitCommand.Type.ACTION_13 :  local_id=12; break;
			case appGambitCommand.Type.ACTION_14 :  local_id=13; break;
			case appGambitCommand.Type.ACTION_15 :  local_id=14; break;
			case appGambitCommand.Type.ACTION_16 :  local_id=15; break;
			case appGambitCommand.Type.ACTION_17 :  local_id=16; break;
			case appGambitCommand.Type.ACTION_18 :  local_id=17; break;
			case appGambitCommand.Type.ACTION_19 :  local_id=18; break;
			case appGambitCommand.Type.ACTION_20 :  local_id=19; break;
		}
		
		if(local_id >= 0 && m_ActGrpCtrl != null)
		{

			m_ActGrpCtrl.RequestInterruptGroup( local_id);

		}
	}

	/// <summary>
	/// AI更新.
	/// </summary>
	protected override void UpdateAi()
	{
		//生存判定
		if(!m_Element.IsActive())
		{
			// When the element is inactive or the boss is angry, base.UpdateAi is not called at
			// all.
			return;
		}

		if (isAnger)
		{
			//憤怒状態のAIが使われている場合は無効
			return;
		}

		base.UpdateAi();
	}

	/// <summary>
	/// デフォルトのAI.
	/// </summary>
	protected override void UpdateAiDefault()
	{
		// アクショングループ
		if(m_ActGrpCtrl != null)
		{
			// Action groups advance only here, by the frame delta.
			m_ActGrpCtrl.Update(sysTimerManager.DeltaTime);
		}
	}
	
	/// <summary>
	/// 憤怒状態のAI更新.
	/// </summary>
	protected override void UpdateAiAnger()
	{
		// Runs a two-step cycle. ACT ends the current groups, requests a forced anger sync and
		// moves to PRE_NUT_WAIT. PRE_NUT_WAIT waits until the action type is NUT and then returns
		// to ACT, so one request is made per return to NUT.
		switch( m_AngAtkPhase )
		{
		case AngerAtkPhase.PRE_NUT_WAIT:
			// ヌゥトから帰ってきていた
			if(GetActionType()==(int)appBossAction.Type.NUT)
			{
				m_AngAtkPhase = AngerAtkPhase.ACT;
			}
			break;
		case AngerAtkPhase.ACT:
			if( m_ActGrpCtrl != null )
			{
				ResetActionGroup();
				m_ActGrpCtrl.RequestForceSyncAnger();
			}
			m_AngAtkPhase = AngerAtkPhase.PRE_NUT_WAIT;
			break;
		}
	}

	#region noise

	/// <summary>
	/// アクションリクエスト
	/// </summary>
	/// <param name="str"></param>
	public void RequestActionByName(string str)
	{
		// Unlike the other controller calls, this one has no null check, so it relies on
		// SetupAction having created the controller.
		m_ActGrpCtrl.RequestActionByName(str);
	}

	protected override void UpdateAiDizzy()
	{
		// The dizzy condition is added only when it is absent, with a duration that scales with
		// bossElem.dizzyLoopCount. The action group is reset straight after.
		if(!m_Condition.HasType(appCondition.Type.DIZZY))
		{
            //スタンspan
            m_Condition.Add(GetIndex(), appCondition.AddMode.ADD, appCondition.Type.DIZZY, 2.1666667f * bossElem.dizzyLoopCount, 1.0f);
            ResetActionGroup();
        }
	}

	#endregion

	protected override bool IsAngerOn()
	{
		// ブインブイン攻撃の場合は憤怒は入らない
		if(GetActionType()==(int)appBossAction.Type.START_SLOW)
		{
			return false;
		}
		return bossElem.IsAngerMax();
	}

}
