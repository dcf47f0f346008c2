using System;
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("Scripts/Objects/Chara/Boss/appCharaBoss")]
// ボスクラス
public class appCharaBoss : appCharaEnemy
{
    /// <summary>怒り状態</summary>
    public enum ANGER_STEP
    {
        START = 0, //アクション開始
        ZERO = START,
        WAIT,      //アクションまでの待機
        MAIN,      //主アクション
        END,       //怒り解除待ち
    }

    /// <summary>実行アクションを分ける場合の型</summary>
    protected enum AngerAtkPhase
    {
        PRE_NUT_WAIT = 0,   // mvp系から遷移完了か確認
        ACT,                // 遷移直後
        ACT_WAIT,           // アクション判定用の待機
    }



    /// <summary>
    /// プロジェクタイルの管理リスト
    /// </summary>
    private List<appProjectile> m_ProjectileList = new List<appProjectile>();

    protected const float ANGER_GAUGE_EFFECT_TIME_MAX = 1.0f;
    protected const float ANGER_GAUGE_EFFECT_TIME_MIN = 0.7f;
    protected const float ANGER_GAUGE_EFFECT_TIME_ON_ACTION = 0.3f;
    protected const float ANGER_GAUGE_EFFECT_START_PERCENTAGE = 0.5f;
    protected const float ANGER_GAUGE_EFFECT_ALPHA_MIN = 0.25f;


    readonly string SYNC_ATTACKID_ZAKO = "attackSync";


    public const string BATTLE_MODE_DEFAULT = "";


    private bool		m_IsAppeared			= false;
	private ANGER_STEP m_AngerStep			= ANGER_STEP.START;
	private appBossActionWorkInfoParam.MoveAirSplineParam forceMove;
    protected bool		m_hasSyncAction = false;
    private string		m_BattleMode			= string.Empty;

    private float m_SendDamageSum;
    private float m_SendDamageSumOnActionBegin;
    private float m_SendGuardDamageSum;
    private float m_SendGuardDamageSumOnActionBegin;
    private float m_SendJustGuardDamageSum;
    private float m_SendJustGuardDamageSumOnActionBegin;
    private float m_ReceiveDamageSum;
    private float m_ReceiveDamageSumOnActionBegin;
    private float m_ReceiveWeakDamageSum;
    private float m_ReceiveWeakDamageSumOnActionBegin;

    protected AngerAtkPhase m_AngAtkPhase = AngerAtkPhase.PRE_NUT_WAIT;

	public override string NODATA_FILE
	{
		get { return "bos_drg000_01"; }
	}

	public override string NODATA_OBJECT
	{
		get { return "bos_drg000_01"; }
	}

	bool m_normalBoss = false;

	public float AngerTimer { get; set; }

	public bool ForceMoveFlag { get; set; }
	public appBossActionWorkInfoParam.MoveAirSplineParam ForceMove
	{
		get { return this.forceMove; }
		set { this.forceMove = value; }
	}
	public bool isNormalBoss
	{
		get
		{
			return m_normalBoss;
		}
	}

	public bool hasSyncAction
	{
		get
		{
			return m_hasSyncAction;
		}
	}

	public bool isAnger
	{
		get
		{
            return (m_AngerStep != ANGER_STEP.START);
        }
	}

	public ANGER_STEP AngerStep
	{
		get
		{
			return m_AngerStep;
		}
		set
		{
			m_AngerStep = value;
		}
	}

	public override bool isEnableDisp
	{
		get
		{
            return base.isEnableDisp && IsDefaultLayer();
        }
    }

    virtual protected string countdownAnmName
	{
		get
		{
			return "attack";
		}
	}

	/// <summary>オブジェクトの進行状況の文字列化</summary>
	public override string ToString()
    {
        return "boss_" + GetId();
    }

    //--------------------------------------------------------------------.
    virtual public bool isDeadEnd
    {
        get
        {
            if (action.current.type != (int)appCharaAction.Type.DEAD)
            {
                return false;
            }
            
            appBossAction_Dead chargeBossAction_Dead = action.current as appBossAction_Dead;
            if (chargeBossAction_Dead != null)
            {
                return chargeBossAction_Dead.isProcEnd;
            }
            return false;
        }
    }

    //--------------------------------------------------------------------.
    virtual public bool isEscape
    {
        get
        {
            if(action == null ||  action.current == null)
            {
                return false;
            }
            if (action.current.type != (int)appCharaAction.Type.DEAD)
            {
                return false;
            }
            appBossAction_Dead chargeBossAction_Dead = action.current as appBossAction_Dead;
            if (chargeBossAction_Dead != null)
            {
                return chargeBossAction_Dead.isProcEscape;
            }
            return false;
        }
    }

    //--------------------------------------------------------------------.
    static public bool isEscapeOrDead()
    {
        appStageSetting.AreaInfo areaInfo = appTeamManager.localTeam.stageSetting.GetCurrentArea();
		bool isEscapeOrDead = false;
		if (areaInfo != null)
		{
			appCharaElement element = areaInfo.GetBossElement();
			if (element != null)
			{
				appCharaBoss boss = element.GetOwner() as appCharaBoss;
				if (boss)
				{
					if (boss.action != null && boss.action.current != null)
					{
						if (boss.action.current.type == (int)appCharaAction.Type.DEAD)
						{
							isEscapeOrDead = true;
						}
                        else
						{
							appBossAction_Dead boosAction = boss.action.current as appBossAction_Dead;
							isEscapeOrDead = (boosAction != null);
						}
					}
				}
			}
		}

		return isEscapeOrDead;
    }
        //--------------------------------------------------------------------.
    public appBossElement bossElem
    {
        get
        {
            return element as appBossElement;
        }
    }

    //--------------------------------------------------------------------.
    //--------------------------------------------------------------------.
    ////////
    // Prerequisites Accessor
    ////////
    public bool FlagStatic
    {
        get { return m_FlagStatic; }
        set { m_FlagStatic = value; }
    }

    /// <summary>プロジェクタイルリストの取得</summary>
    public List<appProjectile> projectileList
    {
        get
        {
            return m_ProjectileList;
        }
    }

    public float SendDamageSum
    {
        get { return m_SendDamageSum; }
    }

    public float SendDamageSumCurrentAction
    {
        get { return m_SendDamageSum - m_SendDamageSumOnActionBegin; }
    }

    public float SendGuardDamageSum
    {
        get { return m_SendGuardDamageSum; }
    }

    public float SendGuardDamageSumCurrentAction
    {
        get { return m_SendGuardDamageSum - m_SendGuardDamageSumOnActionBegin; }
    }

    public float SendJustGuardDamageSum
    {
        get { return m_SendJustGuardDamageSum; }
    }

    public float SendJustGuardDamageSumCurrentAction
    {
        get { return m_SendJustGuardDamageSum - m_SendJustGuardDamageSumOnActionBegin; }
    }

    public float ReceiveDamageSum
    {
        get { return m_ReceiveDamageSum; }
    }

    public float ReceiveDamageSumCurrentAction
    {
        get { return m_ReceiveDamageSum - m_ReceiveDamageSumOnActionBegin; }
    }

    public float ReceiveWeakDamageSum
    {
        get { return m_ReceiveWeakDamageSum; }
    }

    public float ReceiveWeakDamageSumCurrentAction
    {
        get { return m_ReceiveWeakDamageSum - m_ReceiveWeakDamageSumOnActionBegin; }
    }

    private bool m_ColorChanged = false;

    //ゲージ系
    private GameObject m_AngerBarRoot;
    private UISprite m_AngerBarSprite;
    private UISprite m_AngerBarEffectSprite;

	enum INIT_STEP
	{
		FIRST,
		SECOND,
		THIRD,
		END,
	}
	INIT_STEP	m_initStep = INIT_STEP.FIRST;

	//--------------------------------------------------------------------.
	protected override void OnPaused()
	{
		base.OnPaused();
		appSoundManager.instance.StopSE("bossPiyoPiyo_B");
	}

	//--------------------------------------------------------------------.
	protected override void Awake()
	{
		base.Awake();
	}

	//--------------------------------------------------------------------.
	public override void InitializeMulti()
	{
	}

	//--------------------------------------------------------------------.
	public override void Release()
	{
		if (m_ProjectileList.Count > 0)
		{
			m_ProjectileList.Clear();
		}
		base.Release();
	}

	/*!
	 *  @brief 初期化処理
	 *  
	 *  @param void
	 *
	 *  @return void    なし
	*/
	private void InitializeBoss()
	{
		switch(m_initStep)
		{
			case INIT_STEP.FIRST:
			{
				//----. ボスのBGM再生
				if (this.IsDefaultLayer())
				{
					AudioSource source = appSoundManager.instance.GetSourceBGM;
					if(source && source.clip != null && !String.IsNullOrEmpty(source.clip.name))
					{						
						if (!source.clip.name.Contains("boss"))
						{
							appSoundManager.instance.FadeoutBGM(3.0f);
						}
					}
				}

				//保険
				if ("normal/stage0001/map0001-01-01" == appTeamManager.localTeam.stageSetting.GetMapName())
				{
					bossElem.SetOption(appObjectElement.OPTION_ESCAPE);
				}
				bossElem.SetOption(appObjectElement.OPTION_MULTILIFE);

				// ボスIDの先頭＝sort_typeが 4 であるかどうか（この中身は全部、足軽ボスだよ！）
				m_normalBoss = ((int.Parse(this.GetId()) / 100000) % 10) == 4;

				//----. 初期化の遅延
				m_initStep = INIT_STEP.SECOND;
				break;
			}
			case INIT_STEP.SECOND:
			{
				//----. 待機
				{
					//----. 古いボスの仕組みから
					appCharaBossActGrp actgrp = this as appCharaBossActGrp;
					if(actgrp)
					{
						if(actgrp.actionGroupControl != null && actgrp.actionGroupControl.actInfos != null)
						{
							m_hasSyncAction = actgrp.actionGroupControl.HaveSyncAction();

							m_initStep = INIT_STEP.THIRD;
						}
					}
					else
					{
						m_initStep = INIT_STEP.END;
					}
				}
				break;
			}
			case INIT_STEP.THIRD:
			{
				break;
			}
		}
	}

    /// <summary>scene単位UIControllerの内容より取得した本当の試合終了状態を判定する
    /// appCharaBoss.isEscapeOrDead()はボス側から、試合終了を判定する方法に見えるが、
    /// これはbossElem基準によるUI側の判定なので問題ない？（処理順のより複雑になる可能性がある）
    /// </summary>
    static public bool isOutOfGame()
    {
        appGameMainView mainView = sysSceneManager.instance.current.viewController.GetView("gameMain") as appGameMainView;
        if (mainView != null)
        {
            return appGameMainView.IsGameOver() || mainView.IsGameClear() || mainView.IsGameContinue();
        }
        return false;
    }
    /// <summary>
    /// 更新
    /// </summary>
    override protected void Update()
    {
		if(!this.isInitialized || this.isPaused)
		{
			return;
		}

		if (m_initStep != INIT_STEP.END)
		{
			this.InitializeBoss();
		}
        base.Update();

        if (IsAppeared())
        {
            if (0.0f < AngerTimer)
            {
                AngerTimer -= sysTimerManager.DeltaTime;
                if (AngerTimer <= 0.0f)
                {
                    bossElem.ResetAngerFlagOnly();
                }
            }
            if (bossElem != null && !m_ElementBase.IsOption(appObjectElement.OPTION_NOT_BOSS))
            {
                if (isOutOfGame())
                {
                    //OutOfGameのときは初期化のみ
                    bossElem.ResetAngerValueOnly();
                }
                else
                {
                    bossElem.UpdateAngerValue();
                    bossElem.UpdateBerserkValue();
                    bossElem.UpdateDizzyValue();
                }

                if (m_AngerBarSprite != null && m_AngerBarEffectSprite != null)
                {
                    UpdateAngerBar();
                }
            }

            if (this.condition.HasType(appCondition.Type.SHOCK))
            {
                this.SetHitStop(2);
                if (!this.shaker.IsLock())
                {
                    this.shaker.Reset();
                    this.shaker.SetLock(true);
                    this.shaker.ShakeX(sysShaker.Type.RANDOM, UnityEngine.Random.Range(-65535, 65535), 0f, new Vector3(0.1f, 0f, 0f), 1f);
                }
            }
            else if (this.shaker.IsLock())
            {
                this.shaker.Reset();
            }
            if (this.condition.HasType(appCondition.Type.FREEZE))
            {
                this.SetHitStop(2);
                this.SetShaderColor("_condition_color", sysHelper.Color(54, 205, 255));
                m_ColorChanged = true;
            }
            else if (m_ColorChanged)
            {
                m_ColorChanged = false;
                this.SetShaderColor("_condition_color", sysHelper.Color(128, 128, 128));
            }
        }

        if (m_IsDispCountdown)
        {
            UpdateAttackCount();
        }

        m_DamageShakeWaitTime -= sysTimerManager.DeltaTime;
        if (m_DamageShakeWaitTime < 0)
        {
            m_DamageShakeWaitTime = 0;
        }

        if (m_ProjectileList.Count > 0)
        {
            //死んだプロジェクタイルは存在していても管理から外す
            m_ProjectileList.RemoveAll(new Predicate<appProjectile>((appProjectile o) => { return o.IsDead(); }));
        }
    }

    // global transform に更新
    // Last update は appChara で行えないので overwrite. 
    private bool m_BattleModeDispFlipHH = false;
    private float m_BattleModeAngleOffset = 0f;


	protected override void LateUpdateTransform()
	{
		base.LateUpdateTransform();

#if true
        {
            Quaternion rot = this.m_Transform.localRotation;
            var rotangle = rot.eulerAngles;
            Vector3 _prevScale = this.m_Transform.localScale;

            Vector3 dirc = m_ElementBase.GetDispDirc();

			//auto atori_translation_z
			rotangle.z = Mathf.Atan(dirc.y / dirc.x) * 180.0f / (float)Math.PI;
			if (rotangle.z >= 90.0f || rotangle.z <= -90.0f)
			{
				rotangle.z = Mathf.Atan(dirc.y / -dirc.x) * 180.0f / (float)Math.PI;
			}
			//auto atori_translation_z

            rotangle.z += m_BattleModeAngleOffset;
            if (m_BattleModeDispFlipHH)
            {
                _prevScale.x *= -1;
            }

            rot.eulerAngles = rotangle;
            this.m_Transform.localRotation = rot;
            this.m_Transform.localScale = _prevScale;
        }
#endif
	}

	//// Last update end

	//--------------------------------------------------------------------.
	// ProjectileForceDead
	//--------------------------------------------------------------------.
	///  <summary>
	/// プロジェクタイルに強制消滅を指示
	///  </summary>
	public void ProjectileForceDead()
    {
        if (m_ProjectileList.Count > 0)
        {
            for (int i = 0, max = m_ProjectileList.Count; i < max; ++i)
            {
                //消滅でnullになることがあるので、nullチェック
                if (m_ProjectileList[i] != null)
                {
                    m_ProjectileList[i].ForceDead();
                }
            }
            m_ProjectileList.Clear();
        }
    }

	//--------------------------------------------------------------------.
	public override void InitializeParam()
	{
		base.InitializeParam();
	}

	//--------------------------------------------------------------------.
	//--------------------------------------------------------------------.
	public override void SetupParam()
	{
		base.SetupParam();
	}

	//--------------------------------------------------------------------.
	//--------------------------------------------------------------------.
	public override void SetLife(float life, bool force)
	{
		base.SetLife(life, force);
	}

	//--------------------------------------------------------------------.
	//--------------------------------------------------------------------.
	public void SetFall(bool flg)
	{
		SetIgnoreGrv(!flg);
	}

	//--------------------------------------------------------------------.
	//--------------------------------------------------------------------.
	public bool GetFall()
	{
		return !GetIgnoreGrv();
	}

	//--------------------------------------------------------------------.
	//--------------------------------------------------------------------.
	public void SetFly(float org_y)
	{
		SetFall(false);
		var param = ForceMove;
		if (param == null)
		{
			param = this.ForceMove = new appBossActionWorkInfoParam.MoveAirSplineParam();
		}
		if (param != null)
		{
			param.moveParam.speed = 1.0f;
			param.moveParam.distanceY =  org_y - GetPos().y;
		}

		ForceMoveFlag = true;
		ForcetHitUpdate();

		RequestAction(appBossAction.Type.MOVE_AIR_SPLINE);

		this.PlayAnim("run_start", 1.0f);
		SetInvin(1.0f);
	}

	//--------------------------------------------------------------------.
	public override void PlayAnim( string key )
	{
        string playKey = this.GetPlayAnimKey(key);
		base.PlayAnim(playKey);
	}

	public override void PlayAnim(string key, float speed)
    {
        string playKey = this.GetPlayAnimKey(key);
		base.PlayAnim(playKey, speed);
	}

	public override void PlayAnim(string key, float speed, bool loop)
    {
        string playKey = this.GetPlayAnimKey(key);
		base.PlayAnim(playKey, speed, loop);
    }

    #region バトルモード

    public string CurrentBattleMode
    {
        get { return m_BattleMode; }
    }

    public bool IsDefaultBattleMode
    {
        get { return (m_BattleMode == string.Empty); }
    }
    public bool BattleModeDispFlipHH
    {
        get { return m_BattleModeDispFlipHH; }
    }
    public float BattleModeAngleOffset
    {
        get { return m_BattleModeAngleOffset; }
    }

    public string GetPlayAnimKey(string key)
    {
        string playKey = key;
        if (this.m_Animation != null && !this.IsDefaultBattleMode)
        {
            playKey = this.CurrentBattleMode + key;
            if (!this.m_Animation.HasAnim(playKey))
            {
                // 存在しなければ同じものを再生する
                playKey = key;
            }
        }
        return playKey;
    }

    public void ChangeBattleMode(string nextMode, bool isFlipHH = false)
    {
        ChangeBattleMode(nextMode, isFlipHH, 0f, this.GetFall());
    }

    public void ChangeBattleMode(string nextMode, bool isFlipHH, float angleOffset, bool isFall)
    {
        if (string.IsNullOrEmpty(nextMode))
        {
            nextMode = BATTLE_MODE_DEFAULT;
        }
        m_BattleMode = nextMode;
        m_BattleModeDispFlipHH = isFlipHH;
        m_BattleModeAngleOffset = angleOffset;
        SetFall(isFall);
    }

    public void SetBattleModeParam(bool isFlipHH)
    {
        m_BattleModeDispFlipHH = isFlipHH;
    }
    public void SetBattleModeParam(float angleOffset)
    {
        m_BattleModeAngleOffset = angleOffset;
    }
    public void SetBattleModeParam(bool isFlipHH, float angleOffset)
    {
        m_BattleModeDispFlipHH = isFlipHH;
        m_BattleModeAngleOffset = angleOffset;
    }
    public void SetBattleModeParam(bool isFlipHH, float angleOffset, bool isFall)
    {
        m_BattleModeDispFlipHH = isFlipHH;
        m_BattleModeAngleOffset = angleOffset;
        SetFall(isFall);
    }
    #endregion

    #region アニメーション再生(フェード)
    public virtual void PlayAnimFade(string key, float fadeTime)
    {
        if (this.animation != null)
        {
            this.animation.SetFadeTime(fadeTime);
            this.animation.SetAnimFade(key);
        }
    }
    public virtual void PlayAnimFade(string key, float fadeTime, float speed)
    {
        if (this.animation != null)
        {
            this.animation.SetFadeTime(fadeTime);
            this.animation.SetAnimFade(key);
            this.animation.SetSpeed(speed);
        }
    }
    #endregion

	//--------------------------------------------------------------------.
	//--------------------------------------------------------------------.
	public virtual void RequestStartActionForce()
	{
		RequestActionForce(appCharaAction.Type.START);
	}
	////////
	// Stocker
	////////
	//--------------------------------------------------------------------.
	//--------------------------------------------------------------------.
	public virtual void RequestDeadAction()
	{
			RequestAction(appCharaAction.Type.DEAD);
	}

	////////
	// Action
	////////
	//--------------------------------------------------------------------.
	protected override bool InitializeAction(int actionNum)
	{
		m_Action = new sysActionController();
		m_Action.Initialize(63);

		return	true;
	}

	//--------------------------------------------------------------------.
	protected override void SetupAction()
	{
		//第1
		base.SetupAction();

		if(m_Action != null)
		{
			//ボスのアクション
			m_Action.Add(appCharaAction.Type.START               	, new appBossAction_Start               (this));
			m_Action.Add(appCharaAction.Type.DEAD              		, new appBossAction_Dead                (this));
			m_Action.Add(appCharaAction.Type.ATTACK					, new appZakoBossAction_Attack          (this));
			m_Action.Add(appCharaAction.Type.CONDITION_DAMAGE		, new appZakoBossAction_ConditionDamage(this));
		}
	}

	//--------------------------------------------------------------------.
	protected override void InterruptAction()
	{
	}

	///////////////////////////////////////////////////////////////////////
	//================================================static.
	///////////////////////////////////////////////////////////////////////
	//--------------------------------------------------------------------.
	//eventなしで同期するアクションの指定
	virtual public bool IsSyncAction(object actionType)
	{
		if ((int)actionType == (int)appCharaAction.Type.DEAD)
		{
			return true;
		}

		if ((int)actionType == (int)appCharaAction.Type.ATTACK && this.element.GetAttackId() == this.SYNC_ATTACKID_ZAKO)
		{
			return true;
		}

		//イベントなしの他アクションあれば随時追加
		if ((int)actionType == (int)appCharaAction.Type.CONDITION_DAMAGE)
		{
			return true;
		}


		return false;
	}

	//--------------------------------------------------------------------.
	//events boss to boss
	virtual public bool RequestSyncAction()
	{
		//basicはアクション同期は行えない//ユーザーと同期を行いたければ、必要に応じて。
		//同期関係はともかく、怒りの設定はbasicから行っておく
		bossElem.SetAngerValueActivate();
		return true;
	}

	virtual public bool RequestSyncDizzy()
	{
		if (!this.condition.HasType(appCondition.Type.DIZZY))
		{
			//basicはアクション同期は行えない
			bossElem.SetDizzyValueActivate();
		}
		return true;
	}

    public void RequestActionNeutral()
    {
        RequestAction(isAnger ? appBossAction.Type.STN_ANGER : appBossAction.Type.STN);
    }

	//--------------------------------------------------------------------.
    public static void ConnectSyncAction(appCharaBoss boss, int actionType)
	{
		if (boss == null || boss.bossElem == null)
		{
			return;
		}

		//アクションリクエスト中の場合は、送らない
		if (boss.bossElem.isAngerRequested)
		{//他方で起こされてる時
			return;
		}

		if (boss.IsSyncAction(actionType))
		{
            //はじめに、自身のイベントであると報告しておく
            appBattleEvent.instance.BossAction(appBattleEvent.ReceiverGroup.OTHERS, boss.elementBase);

            //インデックスポインタの解析
            //インデックスは、アクション起こしたのものに代入されていく＞他方のインデックスは先方の「代入前の値を使用」するので、
            //    　このやり方で問題はない
            appObjectLayer		layer	= null;
            appObject.Side		side	= appObject.Side.NONE;
            appObject.Type		type	= appObject.Type.NONE;
            int					order	= 0;
            appObjectUtil.GetIndex(boss.bossElem.GetIndex(), ref layer, ref side, ref type, ref order);
			
			appTeamManager.instance.CallTeam((appTeam o) =>
			{
	            if (o.GetObjectLayer().index != boss.GetObjectLayer().index)
	            {
					int obj_index = appObjectUtil.ConvIndex(o.GetObjectLayer().index, side, type, order);
					appObject obj = appObjectUtil.FindMultiAlive(obj_index);
					if (obj != null)
					{
						var team = obj.GetTeam();
						if (team == null || team.IsLoad())
						{
							return;
						}

	                    appCharaBoss other_boss = obj as appCharaBoss;
	                    if(other_boss != null)
	                    {
	                        other_boss.RequestSyncAction();
	                    }
					}
				}
			});
        }
	}

    //--------------------------------------------------------------------.
    public static void ConnectSyncDizzy(appCharaBoss boss, int actionType)
	{
		if (boss == null || boss.bossElem == null)
		{
			return;
		}

		//アクションリクエスト中の場合は、送らない
		if (boss.bossElem.isDizzyRequested)
		{//他方で起こされてる時
			return;
		}
		
		if (boss.IsSyncAction(actionType))
		{
            //はじめに、自身のイベントであると報告しておく
            appBattleEvent.instance.BossDizzy(appBattleEvent.ReceiverGroup.OTHERS, boss.elementBase);

			appTeamManager.localTeam.AddCheckPointBossDizzy(boss.bossElem.GetIndex());

            //インデックスポインタの解析
            //インデックスは、アクション起こしたのものに代入されていく＞他方のインデックスは先方の「代入前の値を使用」するので、
            //    　このやり方で問題はない
            appObjectLayer		layer	= null;
            appObject.Side		side	= appObject.Side.NONE;
            appObject.Type		type	= appObject.Type.NONE;
            int					order	= 0;
            appObjectUtil.GetIndex(boss.bossElem.GetIndex(), ref layer, ref side, ref type, ref order);

			appTeamManager.instance.CallTeam((appTeam o) =>
			{
				if (o.GetObjectLayer().index != boss.GetObjectLayer().index)
				{
					int obj_index = appObjectUtil.ConvIndex(o.GetObjectLayer().index, side, type, order);
					appObject obj = appObjectUtil.FindMultiAlive(obj_index);
					if (obj != null)
					{
						var team = obj.GetTeam();
						if (team == null || team.IsLoad())
						{
							return;
						}

						appCharaBoss other_boss = obj as appCharaBoss;
						if(other_boss != null)
						{
							other_boss.RequestSyncDizzy();
						}
					}
				}
			});
        }
	}
    
    //--------------------------------------------------------------------.
    public static void ConnectSyncStart(appCharaBoss boss, int actionType)
	{
		if (boss == null || boss.bossElem == null)
		{
			return;
		}

		//アクションリクエスト中の場合は、送らない
		if ( boss.bossElem.isStartRequested)
		{//他方で起こされてる時
			return;
		}

        //はじめに、自身のイベントであると報告しておく
        appBattleEvent.instance.BossStart(boss.elementBase);

        //インデックスポインタの解析
        //インデックスは、アクション起こしたのものに代入されていく＞他方のインデックスは先方の「代入前の値を使用」するので、
        //    　このやり方で問題はない
        appObjectLayer		layer	= null;
        appObject.Side		side	= appObject.Side.NONE;
        appObject.Type		type	= appObject.Type.NONE;
        int					order	= 0;
        appObjectUtil.GetIndex(boss.bossElem.GetIndex(), ref layer, ref side, ref type, ref order);
		
		appTeamManager.instance.CallTeam((appTeam o) =>
		{
			return;
		});
	}

	//--------------------------------------------------------------------.
    public void SetAppearedFlagOn()
    {
        m_IsAppeared = true;
    }

    //--------------------------------------------------------------------.
    public bool IsAppeared()
    {
        return m_IsAppeared;
    }

	//--------------------------------------------------------------------.
	public bool IsCom()
	{
		return false;
	}

	//--------------------------------------------------------------------.
	public bool IsEndDeadAct()
	{
		if(m_Action != null)
		{
			if(m_Action.current.type == (int)appBossAction.Type.DEAD)
			{
				if(m_Animation.GetAnim() == "dead")
				{
					if(	IsAnimEnd() == true)
					{
						return	true;
					}
				}
			}
		}

		return	false;
	}

	//--------------------------------------------------------------------.
	public override void OnAnimationEvent_Attack(sysAnimationEvent.Action action)
	{
		base.OnAnimationEvent_Attack(action);
	}

    float m_DamageShakeWaitTime = 0.0f;

	protected void StartShake(sysAnimationEvent.Action action)
	{
	    if (!IsDefaultLayer())
		{
			return;
		}
		float rpow = action.valueList.GetFieldFloat("randomPow", 0.9f);
		float spow = action.valueList.GetFieldFloat("springPow", 0.9f);
		float rhold = action.valueList.GetFieldFloat("randomHold", 0.9f);
		float shold = action.valueList.GetFieldFloat("springHold", 0.7f);
		//shake
		appCameraOperator.instance.RequestShakeX(sysShaker.Type.RANDOM, UnityEngine.Random.Range(-65535, 65535), 100f, new Vector3(rpow, 0f, 0f), rhold);
		appCameraOperator.instance.RequestShakeX(sysShaker.Type.SPRING, UnityEngine.Random.Range(-65535, 65535), 100f, new Vector3(spow, 0f, 0f), shold);
	}

	protected void EndShake()
	{
	    appCameraOperator.instance.ResetShake();
	}

    override public void OnAnimationEvent_Other (sysAnimationEvent.Action action)
	{
		if(action.valueList == null)
		{
			appDebugMenu.LogWarning("アニメーションイベントの変数リストが存在しません");
			return;
		}

		appObject.AnimtationEvent_OtherType type = (appObject.AnimtationEvent_OtherType)action.valueList.GetFieldInt("type");
		if(type == appObject.AnimtationEvent_OtherType.REQUEST_PROJECTILE_EVENT)
		{
			if (m_ProjectileList.Count > 0)
			{
				long t1 = action.valueList.GetFieldInt("target1", -1);
				long t2 = action.valueList.GetFieldInt("target2", -1);
				long t3 = action.valueList.GetFieldInt("target3", -1);
				long t4 = action.valueList.GetFieldInt("target4", -1);
				bool isAllNull = t1 == -1 && t2 == -1 && t3 == -1 && t4 == -1;
				for (int i = 0, max =  m_ProjectileList.Count; i < max; ++i)
				{
					//消滅でnullになることがあるので、nullチェック
					appProjectile p = m_ProjectileList[i];
					if (p != null)
					{
						if(!isAllNull)
						{
							long Identifier = p.OwnIdentifier();
							if(Identifier != t1 && Identifier != t2 && Identifier != t3 && Identifier != t4)
							{
								continue;
							}
						}
						p.RequestOuter();
					}
				}
			}
			return;
		}

		//ダメージを与える前に、NoeventAddValueに登録されたアニメーションイベントが先に呼びされてしまう。
		//ここでは、through値は反映しないと間に合わない(値が取得できないので)
		//アニメーション速度を調整したほうがよさそうだが
		base.OnAnimationEvent_Other(action);
	}

	//--------------------------------------------------------------------.
	protected override void OnDead()
	{
        // 撃破数をロギングしておく
        sysMonoSingleton<sysSecurityLog>.instance.AddEnemyKillNum(this);

        // ボスなのでcomconditionClear?
        this.m_Condition.Clear();

        // ボス死んだら(現段階でダメージがいってしまっているがそれは最低限おいておく)強制コリジョンオフとする
        SetDamageHitEnable(false);

        if (!isEnableDisp)
		{
			//dispがoffの時は、非表示のみを行う
			//アクション情報を配信
			UpdateGambitForce(appGambitCondition.Type.OBJECT_DEAD);
			m_ElementBase.Destroy();
		}
        ReleaseUiAttackCount();
        m_CountDownEnabled = false;
		//死亡アクション
		RequestDeadAction();
	}

    virtual protected void AddBerserk(float damage, bool isWeak)
    {
        if (bossElem != null)
        {
            bossElem.AddBerserkValueOnDamage(damage, isWeak);
        }
    }
    virtual protected void AddDizzy(float damage, bool isWeak)
    {
        if (bossElem != null)
        {
            float waekDamage = damage;
            if (isWeak)
            {
                waekDamage = damage * 2;
            }
            bossElem.AddDizzyValue(waekDamage, isWeak);
        }
    }

    override public void OnDamageLifeDown(appObject.DamageMessageRegister msgReg, float damage)
    {

        this.AddDizzy(damage, msgReg.isWeak);
        this.AddBerserk(damage, msgReg.isWeak);

        base.OnDamageLifeDown(msgReg, damage);

        //いったんMultilifeのときでやってみるか？
		if(m_ElementBase.IsOption(appObjectElement.OPTION_MULTILIFE) && damage > 0 && IsDefaultLayer())
        {
            appTeamPlayer player = appTeamManager.localPlayer;
			if (player != null)
			{
				player.AddScoreInCurrentArea(damage);
			}
        }
        m_ReceiveDamageSum += damage;
        if (msgReg.isWeak)
        {
            m_ReceiveWeakDamageSum += damage;
        }
    }

    override protected void OnDamageReactionPost(appObject.DamageMessageRegister msgReg)
    {
        base.OnDamageReactionPost(msgReg);
        ClearHitStop();
    }

    override protected void OnDamageReactionSe(appObject.DamageMessage msg, bool isGuard, float damage)
    {
        bool lastAttack = false;
        string seName = string.Empty;
		if(GetLife() < damage)
		{
			lastAttack = true;
		}

        if (isGuard)
        {
            seName = appAttackParam.GetSeName(appAttackParam.SeType.HIT_GUARD);
        }
        else if (msg.current.dmg.dmgSe != appAttackParam.SeType.NONE)
        {
            if(msg.current.dmg.dmgSe != appAttackParam.SeType.REFLECT)
            {
                if (isGimmick)
                {
                    if(msg.isWeak)
                    {
                        seName = appAttackParam.GetSeName(appAttackParam.SeType.HIT_WEAK_POINT);
                    }
                    else
                    {
                        seName = appAttackParam.GetSeName(appAttackParam.SeType.HIT_GIMMICK);
                    }
                }
                else if(msg.isWeak)
                {
                    seName = appAttackParam.GetSeName(appAttackParam.SeType.HIT_WEAK_POINT);
                }
                else
                {
                    seName = appAttackParam.GetSeName(msg.current.dmg.dmgSe);
                }
            }
            else
            {
                seName = appAttackParam.GetSeName(msg.current.dmg.dmgSe);
            }
        }

		if(string.IsNullOrEmpty(seName) == false)
		{
			//とまれーSE
			if(lastAttack)
			{
				appSoundManager.instance.PlaySE(seName, 3.0f);
			}
			else
			{
				appSoundManager.instance.PlaySE(seName);
			}
		}
	}

    override protected void OnDamageShake(appObject.DamageMessageRegister msgReg)
    {
        if (m_DamageShakeWaitTime > 0)
        {
            return;
        }
        m_DamageShakeWaitTime = (float)appCommonParam.DAMAGE_SHAKE_INTERVAL;
        m_Shaker.Reset();
        m_Shaker.Shake(sysShaker.Type.RANDOM, UnityEngine.Random.Range(-65535, 65535), 0.1f, new Vector3(0.2f, 0.01f, 0f), Vector3.zero, new Vector3(1f, 1f, 0f), 0.95f);
        m_Shaker.Shake(sysShaker.Type.SPRING, UnityEngine.Random.Range(-65535, 65535), 0.1f, new Vector3(0.5f, 0f, 0f), Vector3.zero, new Vector3(-msgReg.vct.x, 1f, 0f), 0.8f);
    }

	//--------------------------------------------------------------------.
	public override void OnActionBegin( int actionType )
	{
        if (bossElem == null)
        {
            return;
        }

        if (!IsDead())
        {
            SetupAttackCount(element.GetAttackId());
        }
        m_SendDamageSumOnActionBegin = m_SendDamageSum;
        m_SendGuardDamageSumOnActionBegin = m_SendGuardDamageSum;
        m_SendJustGuardDamageSumOnActionBegin = m_SendJustGuardDamageSum;
        m_ReceiveDamageSumOnActionBegin = m_ReceiveDamageSum;
        m_ReceiveWeakDamageSumOnActionBegin = m_ReceiveWeakDamageSum;
    }

    public void ResetDizzy(int actionType)
    {
        if (this.IsSyncAction(actionType))
        {
            if (actionType == (int)appBossAction.Type.CONDITION_DAMAGE)
            {
                appCondition.Type type = (appCondition.Type)m_Action.current.GetWork();
                if (type == appCondition.Type.DIZZY)
                {
                    bossElem.ResetDizzyValue();
                }
            }
        }
    }

    override public void OnActionEnd( int actionType )
	{
        this.m_IsDispCountdown = false;
        DispUiAttackCount(false, 0.0f);

        if (bossElem == null)
        {
            return;
        }
        if(this.IsSyncAction(actionType))
        {
            if (this is appCharaBossActGrp)//妥協。ここは修正しない
            {

            }
            else
            {
                bossElem.SetAttackId("default");
            }
        }
	}

    override protected void OnConditionCalc(appCondition.Type type, ref appCondition.CalcParam calc)
	{
		if (this.m_Condition.HasType(appCondition.Type.RAVEN))
        {
            switch (type)
            {
                case appCondition.Type.ATK:
                    appCondition.Param padPrm = this.m_Condition.GetParam(appCondition.Type.RAVEN);
                    if (padPrm != null && padPrm.work != null)
                    {
                        if (padPrm.mode == appCondition.AddMode.MULTIPLE)
                        {
                            calc.Multiple(MiniJSONUtil.GetSafeFloat(padPrm.work, "atkpow"));
                        }
                        else if (padPrm.mode == appCondition.AddMode.MULTIPLEx2)
                        {
                            calc.MultipleX2(MiniJSONUtil.GetSafeFloat(padPrm.work, "atkpow"));
                        }
                        else if (padPrm.mode == appCondition.AddMode.ADD)
                        {
                            calc.Add(MiniJSONUtil.GetSafeFloat(padPrm.work, "atkpow"));
                        }
                        else if (padPrm.mode == appCondition.AddMode.RATE)
                        {
                            calc.Rate(MiniJSONUtil.GetSafeFloat(padPrm.work, "atkpow"));
                        }
                    }
                    break;
                case appCondition.Type.MOVE:
                    padPrm = this.m_Condition.GetParam(appCondition.Type.RAVEN);
                    if (padPrm != null && padPrm.work != null)
                    {
                        if (padPrm.mode == appCondition.AddMode.MULTIPLE)
                        {
                            calc.Multiple(MiniJSONUtil.GetSafeFloat(padPrm.work, "movspd"));
                        }
                        else if (padPrm.mode == appCondition.AddMode.MULTIPLEx2)
                        {
                            calc.MultipleX2(MiniJSONUtil.GetSafeFloat(padPrm.work, "movspd"));
                        }
                        else if (padPrm.mode == appCondition.AddMode.ADD)
                        {
                            calc.Add(MiniJSONUtil.GetSafeFloat(padPrm.work, "movspd"));
                        }
                        else if (padPrm.mode == appCondition.AddMode.RATE)
                        {
                            calc.Rate(MiniJSONUtil.GetSafeFloat(padPrm.work, "movspd"));
                        }
                    }
                break;
                case appCondition.Type.ANM:
                    padPrm = this.m_Condition.GetParam(appCondition.Type.RAVEN);
                    if (padPrm != null && padPrm.work != null)
                    {
                        if (padPrm.mode == appCondition.AddMode.MULTIPLE)
                        {
                            calc.Multiple(MiniJSONUtil.GetSafeFloat(padPrm.work, "anmspd"));
                        }
                        else if (padPrm.mode == appCondition.AddMode.MULTIPLEx2)
                        {
                            calc.MultipleX2(MiniJSONUtil.GetSafeFloat(padPrm.work, "anmspd"));
                        }
                        else if (padPrm.mode == appCondition.AddMode.ADD)
                        {
                            calc.Add(MiniJSONUtil.GetSafeFloat(padPrm.work, "anmspd"));
                        }
                        else if (padPrm.mode == appCondition.AddMode.RATE)
                        {
                            calc.Rate(MiniJSONUtil.GetSafeFloat(padPrm.work, "anmspd"));
                        }
                    }
                    break;
            }
        }
		if (this.m_Condition.HasType(appCondition.Type.BERSERK))
        {
            switch (type)
            {
                case appCondition.Type.ATK:
                    appCondition.Param padPrm = this.m_Condition.GetParam(appCondition.Type.BERSERK);
                    if (padPrm != null && padPrm.work != null)
                    {
                        if (padPrm.mode == appCondition.AddMode.MULTIPLE)
                        {
                            calc.Multiple(MiniJSONUtil.GetSafeFloat(padPrm.work, "atkpow"));
                        }
                        else if (padPrm.mode == appCondition.AddMode.MULTIPLEx2)
                        {
                            calc.MultipleX2(MiniJSONUtil.GetSafeFloat(padPrm.work, "atkpow"));
                        }
                        else if (padPrm.mode == appCondition.AddMode.ADD)
                        {
                            calc.Add(MiniJSONUtil.GetSafeFloat(padPrm.work, "atkpow"));
                        }
                        else if (padPrm.mode == appCondition.AddMode.RATE)
                        {
                            calc.Rate(MiniJSONUtil.GetSafeFloat(padPrm.work, "atkpow"));
                        }
                    }
                    break;
                case appCondition.Type.DAMAGE_RATE:
                    padPrm = this.m_Condition.GetParam(appCondition.Type.BERSERK);
                    if (padPrm != null && padPrm.work != null)
                    {
                        if (padPrm.mode == appCondition.AddMode.MULTIPLE)
                        {
                            calc.Multiple(MiniJSONUtil.GetSafeFloat(padPrm.work, "dmgrate"));
                        }
                        else if (padPrm.mode == appCondition.AddMode.MULTIPLEx2)
                        {
                            calc.MultipleX2(MiniJSONUtil.GetSafeFloat(padPrm.work, "dmgrate"));
                        }
                        else if (padPrm.mode == appCondition.AddMode.ADD)
                        {
                            calc.Add(MiniJSONUtil.GetSafeFloat(padPrm.work, "dmgrate"));
                        }
                        else if (padPrm.mode == appCondition.AddMode.RATE)
                        {
                            calc.Rate(MiniJSONUtil.GetSafeFloat(padPrm.work, "dmgrate"));
                        }
                    }
                    break;
                case appCondition.Type.ANM:
                    padPrm = this.m_Condition.GetParam(appCondition.Type.BERSERK);
                    if (padPrm != null && padPrm.work != null)
                    {
                        if (padPrm.mode == appCondition.AddMode.MULTIPLE)
                        {
                            calc.Multiple(MiniJSONUtil.GetSafeFloat(padPrm.work, "anmspd"));
                        }
                        else if (padPrm.mode == appCondition.AddMode.MULTIPLEx2)
                        {
                            calc.MultipleX2(MiniJSONUtil.GetSafeFloat(padPrm.work, "anmspd"));
                        }
                        else if (padPrm.mode == appCondition.AddMode.ADD)
                        {
                            calc.Add(MiniJSONUtil.GetSafeFloat(padPrm.work, "anmspd"));
                        }
                        else if (padPrm.mode == appCondition.AddMode.RATE)
                        {
                            calc.Rate(MiniJSONUtil.GetSafeFloat(padPrm.work, "anmspd"));
                        }
                    }
                    break;
            }
        }
	}

    override protected float CalcAttackInterval()
    {
        float interval = 0.0f;

		//アニメーションの時間
		string anmName = this.countdownAnmName;
		string[] animList = { "ch_start" };
			anmName = "ch_attack_start";
		for (int i = 0, max = animList.Length; i < max; ++i)
		{
			if (HasAnim(animList[i]))
			{
				AnimationState animState = this.animation.GetStateFromName(animList[i]);
				if (animState != null)
				{
					//アニメーション速度は考慮しない
					interval += animState.length;
				}
			}
		}

        //attackの前の待機時間
        //アニメーション速度は考慮しない
        appObject.AttackParam attackParam = GetAttackParam("charge");
        if (attackParam != null)
        {
            interval += attackParam.param.interval;
        }


        UnityEngine.AnimationState state = this.animation.GetStateFromName(anmName);
		if (state != null)
        {
            //攻撃判定の起こるフレームまで
            interval += this.GetAttackEventFrame(1.0f / state.clip.frameRate, anmName);
        }

        return interval;
    }

    protected float GetAttackEventFrame(float fps, string anmName)
    {
        float evtFrame = 0.0f;
        sysAnimationEventBehaviour evtBehaviour = this.gameObject.GetComponentInChildren<sysAnimationEventBehaviour>();
        if (evtBehaviour != null && evtBehaviour.animationEvent != null)
        {
            sysAnimationEvent.Param evtParam = evtBehaviour.animationEvent.GetParam(anmName);
            if (evtParam != null)
            {
                foreach (sysAnimationEvent.Action action in evtParam.actions)
                {
                    if (action.type == sysAnimationEvent.ActionType.ATTACK)
                    {
                        evtFrame = action.GetTime(fps);
                    }
                }

                if (evtFrame == 0.0f)
                {
                    foreach (sysAnimationEvent.Action action in evtParam.actions_begin)
                    {
                        if (action.type == sysAnimationEvent.ActionType.ATTACK)
                        {
                            evtFrame = action.GetTime(fps);
                        }
                    }
                }

                if (evtFrame == 0.0f)
                {
                    foreach (sysAnimationEvent.Action action in evtParam.actions_end)
                    {
                        if (action.type == sysAnimationEvent.ActionType.ATTACK)
                        {
                            evtFrame = action.GetTime(fps);
                        }
                    }
                }
            }
        }

        return evtFrame;
    }

	//--------------------------------------------------------------------.
	public override void CreateDropItem(appCommonParam.DropType dropType)
	{
		base.CreateDropItem(dropType);
	}

	//--------------------------------------------------------------------.
	// statement:ui関連処理(basicも基本原則は同じです)
	//--------------------------------------------------------------------.
	public override bool CreateUiLifeGauge()
	{
		if(this.m_ElementBase.IsOption(appObjectElement.OPTION_NOT_BOSS))
		{
			return base.CreateUiLifeGauge();
		}
		return false;
	}

	//--------------------------------------------------------------------.
	public override void DispUiLifeGauge(float damage)
	{
		if(this.m_ElementBase.IsOption(appObjectElement.OPTION_NOT_BOSS))
		{
			base.DispUiLifeGauge(damage);

		}
	}

	////////
	// State
	////////
	//--------------------------------------------------------------------.
	protected override void StateLoad_Begin(sysStateMachine state)
	{
		appObjectData.AssetBase assetBase = m_Element.data.GetAsset();

		if(assetBase != null)
		{
			//--------------------------------------------------------
			// assetがdlにあるかどうかでNoDataを作れるか判定する
			//--------------------------------------------------------
			if(appAsset.downloader.GetDownloadFile(assetBase.GetFileName().ToLower()) == null)
			{
				//assetがdlにない場合
				appDebugMenu.LogError("Can't file load > " + assetBase.GetFileName());
				m_NoData	= true;
				m_LoadRequest = appAsset.loader.Load(true, "prefabs/boss/"+NODATA_FILE, null);
			}
			else
			{
				//NoDataを作れる場合
				m_LoadRequest = appAsset.loader.Load(true, "prefabs/boss/"+assetBase.GetFileName(), null);
			}
		}
	}

	//--------------------------------------------------------------------.
	protected override void StateSetup_Begin(sysStateMachine state)
	{
		base.StateSetup_Begin(state);
	}

	//--------------------------------------------------------------------.
	protected override void StateSetup_End(sysStateMachine state)
	{
		base.StateSetup_End(state);

        this.SetDamageHitEnable(false);
        this.SetAttackHitEnable(false);
        // 地形にとりあえず当たるように
        this.SetHitCheckWall(true);

		if(isEnableDisp == false || m_ElementBase.IsOption(appObjectElement.OPTION_DEFAULTDISPOFF) == true || m_ElementBase.IsOption(appObjectElement.OPTION_REF_SUMMON_CHARA) == true)
		{
			//dispがoffの時は、非表示のみを行う
			SetDisp(false);
		}
		else
		{
			SetDisp(true);
			//生成演出の開始
			CreateEffect_Ganerate();
            SelectOn(true);
		}

        if (m_Element.IsOption(appObjectElement.OPTION_NOT_BOSS))
        {
            RequestAction(appBossAction.Type.START);
        }
	}

    public void InitializeAngerBar()
    {
		if(this.m_initStep == INIT_STEP.THIRD)
		{
			appGameScene scene = sysSceneManager.instance.current as appGameScene;
	        if (scene != null)
	        {
	            appGameMainView mainView = scene.viewController.GetCurrentLayer().GetView<appGameMainView>();
				if (mainView == null)
				{
					mainView = scene.viewController.GetCurrentLayer().GetView<appGameMultiView>();
				}

	            if (mainView != null && mainView.EnemyGauge)
	            {
	                if (this.m_hasSyncAction)
	                {
	                    this.InitializeAngerBar(mainView.EnemyGauge);
	                }
	                else
	                {
	                    this.SetBodyHeight(GetBodyHeight() * this.transform.localScale.y * 0.9f);
	                }

	                if (mainView.ProgressGauge)
	                {
	                    mainView.ProgressGauge.gameObject.SetActive(false);
	                }

					this.m_initStep = INIT_STEP.END;
	            }
	        }
		}
    }

	public void InitializeAngerBar(appUIBossGauge eg)
    {
		Transform tmp;

		tmp = eg.transform.FindChild("gauge_enemy_special");
		if (tmp != null)
		{
			this.m_AngerBarRoot = tmp.gameObject;
			if (this.m_AngerBarRoot)
			{
				tmp = this.m_AngerBarRoot.transform.FindChild("gauge_bar");
				if (tmp != null)
				{
					this.m_AngerBarSprite = tmp.GetComponent<UISprite>();
					this.SetAngerBarScale(0f);
				}

				tmp = this.m_AngerBarRoot.transform.FindChild("gauge_bar_effect");
				if (tmp != null)
				{
					this.m_AngerBarEffectSprite = tmp.GetComponent<UISprite>();
					if (this.m_AngerBarEffectSprite != null)
					{
						this.m_AngerBarEffectSprite.alpha = 0f;
					}
				}

				this.m_AngerBarRoot.SetActive(true);
			}
		}
    }

    private void SetAngerBarScale(float val)
    {
        if (this.m_AngerBarSprite != null)
        {
            this.m_AngerBarSprite.fillAmount = val;
        }
    }

    private float m_AngerEffectProcTime = 0f;

    private void UpdateAngerBar()
    {
        if (this.bossElem == null)
        {
            return;
        }
        float ratio = this.bossElem.GetAnger() / this.bossElem.angerMax;
        if (this.isAnger || this.action.current is appBossAction_Anger)
        {
            ratio = 1f;
        }
        if(IsDead())
        {
            ratio = 0;
        }
        //ゲージエフェクト
        if (m_AngerBarEffectSprite != null)
        {
            if (ratio >= ANGER_GAUGE_EFFECT_START_PERCENTAGE)
            {
                m_AngerEffectProcTime += sysTimerManager.DeltaTime;

                //このゲージ半分以降の割合
                float seikika = (ratio - ANGER_GAUGE_EFFECT_START_PERCENTAGE) / ANGER_GAUGE_EFFECT_START_PERCENTAGE;
                
                //処理速度調整
                float a = 1f;
                float b = ANGER_GAUGE_EFFECT_TIME_MIN;
                float processSpeed;
                if (ratio >= 1)
                {
                    processSpeed = ANGER_GAUGE_EFFECT_TIME_ON_ACTION;
                }
                else
                {
                    processSpeed = (a - b) * (1 - seikika) + b;
                }
                float amari = m_AngerEffectProcTime % processSpeed;
                float passed = amari / processSpeed;

                /////sin = 0-1-0
                float angle = passed * Mathf.PI;
                float sinValue = Mathf.Sin(angle);
                /////調整
                float alpha = sinValue * seikika;
                if (m_AngerBarEffectSprite.alpha >= 0.225f)
                {
                    alpha = 0.75f * alpha + ANGER_GAUGE_EFFECT_ALPHA_MIN;
                }
                m_AngerBarEffectSprite.alpha = alpha;
            }
            else
            {
                m_AngerEffectProcTime = 0f;
                m_AngerBarEffectSprite.alpha = 0;
            }
        }


        this.SetAngerBarScale(ratio);
    }

    override protected void AttackProjectile(appObject.DamageType damageType, appSpecialParam.Attack special, appObject.AttackParam atkParam, GameObject attach, UnityEngine.Vector3 pos, UnityEngine.Vector3 target, sysHitController.Result hitResult)
    {
        base.AttackProjectile(damageType, special, atkParam, attach, pos, target, hitResult);

        if (projectile != null)
        {
            m_ProjectileList.Add(projectile);
        }
    }

    protected bool IsDisableCameraFocus()
    {
        if (appCameraOperator.instance.GetCamera<appStageCameraCutin>() != null)
        {
            return true;
        }
        if (this.bossElem == null)
        {
            return true;
        }

        appStageSetting stage = this.bossElem.GetStageSetting();
        if (stage == null)
        {
            return true;
        }
        
        appTeam team = stage.GetTeam();
        if (team == null)
        {
            return true;
        }

        if (!team.isLocal)
        {
            return true;
        }

        return false;
    }

    virtual public void CameraPushFocus()
    {
        bool bAbort = this.IsDisableCameraFocus();
        if(bAbort)
        {
            return;
        }
        if (this.bossElem.CameraParamFocus == null || this.bossElem.CameraParamFocus.IsDisable)
        {
            return;
        }

		if (appCameraOperator.instance.GetCamera<appStageCameraBossFocus>() != null
            || appCameraOperator.instance.GetCamera<appStageCameraBossDizzy>() != null
            || appCameraOperator.instance.GetCamera<appStageCameraBossAnger>() != null)
        {
            appCameraOperator.instance.PopCamera(false);
        }
        
        appCameraOperator.instance.LockLensShift();
        appCameraOperator.instance.PushCamera(false, new appStageCameraBossFocus("focus", this, this.bossElem.CameraParamFocus));

        appTeamManager.localTeam.DisableFollowEnergyBomb();
    }

    virtual public void CameraPopFocus()
    {
		if (appCameraOperator.instance.GetCamera<appStageCameraBossFocus>() != null)
        {
            appCameraOperator.instance.PopCamera(true);
            appCameraOperator.instance.UnlockLensShift();

            appTeamManager.localTeam.EnableFollowEnergyBomb();
        }
    }

    virtual public void CameraPushDizzy()
    {
        bool bAbort = this.IsDisableCameraFocus();
        if (bAbort)
        {
            return;
        }
        if (this.bossElem.CameraParamDizzy == null || this.bossElem.CameraParamDizzy.IsDisable)
        {
            return;
        }

		if (appCameraOperator.instance.GetCamera<appStageCameraBossFocus>() != null
            || appCameraOperator.instance.GetCamera<appStageCameraBossDizzy>() != null
            || appCameraOperator.instance.GetCamera<appStageCameraBossAnger>() != null)
        {
            appCameraOperator.instance.PopCamera(false);
        }
        
        appCameraOperator.instance.LockLensShift();
        appCameraOperator.instance.PushCamera(false, new appStageCameraBossDizzy("dizzy", this, this.bossElem.CameraParamDizzy));

        appTeamManager.localTeam.DisableFollowEnergyBomb();
    }

    virtual public void CameraPopDizzy()
    {
		if (appCameraOperator.instance.GetCamera<appStageCameraBossDizzy>() != null)
        {
            appCameraOperator.instance.PopCamera(true);
            appCameraOperator.instance.UnlockLensShift();

            appTeamManager.localTeam.EnableFollowEnergyBomb();
        }
    }

    virtual public void CameraPushAnger()
    {
        bool bAbort = this.IsDisableCameraFocus();
        if (bAbort)
        {
            return;
        }
        if (this.bossElem.CameraParamAnger == null || this.bossElem.CameraParamAnger.IsDisable)
        {
            return;
        }

		if (appCameraOperator.instance.GetCamera<appStageCameraBossFocus>() != null
            || appCameraOperator.instance.GetCamera<appStageCameraBossDizzy>() != null
            || appCameraOperator.instance.GetCamera<appStageCameraBossAnger>() != null)
        {
            appCameraOperator.instance.PopCamera(false);
        }
        
        appCameraOperator.instance.LockLensShift();
        appCameraOperator.instance.PushCamera(false, new appStageCameraBossAnger("anger", this, this.bossElem.CameraParamAnger));

        appTeamManager.localTeam.DisableFollowEnergyBomb();
    }

    virtual public void CameraPopAnger()
    {
		if (appCameraOperator.instance.GetCamera<appStageCameraBossAnger>() != null)
        {
            appCameraOperator.instance.PopCamera(true);
            appCameraOperator.instance.UnlockLensShift();

            appTeamManager.localTeam.EnableFollowEnergyBomb();
        }
    }

    virtual public void CameraPushBerserk()
    {
        bool bAbort = IsDisableCameraFocus();
        if (bAbort)
        {
            return;
        }
        if (this.bossElem.CameraParamBerserk == null || this.bossElem.CameraParamBerserk.IsDisable)
        {
            return;
        }

		if (appCameraOperator.instance.GetCamera<appStageCameraBossFocus>() != null
            || appCameraOperator.instance.GetCamera<appStageCameraBossDizzy>() != null
            || appCameraOperator.instance.GetCamera<appStageCameraBossAnger>() != null
            || appCameraOperator.instance.GetCamera<appStageCameraBossBerserk>() != null)
        {
            appCameraOperator.instance.PopCamera(false);
        }
        
        appCameraOperator.instance.LockLensShift();
        appCameraOperator.instance.PushCamera(false, new appStageCameraBossBerserk("berserk", this, this.bossElem.CameraParamBerserk));

        appTeamManager.localTeam.DisableFollowEnergyBomb();
    }

    virtual public void CameraPopBerserk()
    {
		if (appCameraOperator.instance.GetCamera<appStageCameraBossBerserk>() != null)
        {
            appCameraOperator.instance.PopCamera(true);
            appCameraOperator.instance.UnlockLensShift();

            appTeamManager.localTeam.EnableFollowEnergyBomb();
        }
    }

    #region ダメージ集計
    public void AddSendDamageSum(float damageValue)
    {
        m_SendDamageSum += damageValue;
    }

    public void AddSendGuardDamageSum(float damageValue)
    {
        m_SendGuardDamageSum += damageValue;
    }

    public void AddSendJustGuardDamageSum(float damageValue)
    {
        m_SendJustGuardDamageSum += damageValue;
    }
    #endregion

    public bool IsConditionDamaged { get; set; }

    //--------------------------------------------------------------------.
    public override void OnGambitEvent(appGambitCommand.Type gambitType)
    {
        //同期アクション中はガンビットを受け付けない
        if (m_Action != null && m_Action.current != null && IsSyncAction(m_Action.current.type))
        {
            return;
        }
        base.OnGambitEvent(gambitType);
    }

    #region AI
    protected override void UpdateAi()
    {
        if (!m_Element.IsActive() || !isEnableDisp || m_Element.IsOption(appObjectElement.OPTION_SLEEP))
        {
            return;
        }

        if (IsDizzyOn())
        {
            UpdateAiDizzy();
        }
        else if (IsAngerOn())
        {
            UpdateAiAnger();
        }
        else if (!condition.HasType(appCondition.Type.DIZZY)
            && action.current.type != (int)appBossAction.Type.CONDITION_DAMAGE
            && action.current.type != (int)appBossAction.Type.ANGER)
        {
            UpdateAiDefault();
        }
    }

    protected virtual void UpdateAiDefault()
    {
        if (IsSyncAction(m_Action.current.type))
        {
            return;
        }
        base.UpdateAi();
    }

    protected virtual void UpdateAiAnger()
    {
        base.UpdateAi();

        switch (m_AngAtkPhase)
        {
            case AngerAtkPhase.PRE_NUT_WAIT:
                if (GetActionType() == (int)appBossAction.Type.STN)
                {
                    m_AngAtkPhase = AngerAtkPhase.ACT;
                }
                break;
            case AngerAtkPhase.ACT:
                m_Element.SetAttackId(SYNC_ATTACKID_ZAKO);
                RequestAction(appCharaAction.Type.ATTACK);
                m_AngAtkPhase = AngerAtkPhase.ACT_WAIT;
                break;
            case AngerAtkPhase.ACT_WAIT:
                if (GetActionType() == (int)appBossAction.Type.STN)
                {
                    m_AngAtkPhase = AngerAtkPhase.PRE_NUT_WAIT;
                }
                break;
        }
    }

    protected virtual void UpdateAiDizzy()
    {
        if (!m_Condition.HasType(appCondition.Type.DIZZY))
        {
            m_Condition.Add(GetIndex(), appCondition.AddMode.ADD, appCondition.Type.DIZZY, 2.1666667f * bossElem.dizzyLoopCount, 1f);
        }
    }

    protected virtual bool IsAngerOn()
    {
        if (GetAttackParam(SYNC_ATTACKID_ZAKO) != null)
        {
            return bossElem.IsAngerMax();
        }
        return false;
    }

    protected virtual bool IsDizzyOn()
    {
        return bossElem.IsDizzyMax();
    }

    protected override void _AiEscape()
    {
        if (m_Ai == appCharaEnemy.Ai.ESCAPE_DASH)
        {
            m_Element.SetOperationType(appObject.OperationType.DASH_RIGHT);
        }
        else
        {
            m_Element.SetOperationType(appObject.OperationType.MOVE_RIGHT);
        }
    }
    #endregion
}
