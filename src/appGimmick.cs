/*
 * Base component for stage gimmicks, driven by a state machine that loads the gimmick's prefab,
 * instantiates it under the object's root and then decides whether it is shown. Initialize must
 * run before any state work, because it stores the element that later steps read for data, options
 * and type flags. Once set up, the gimmick idles in the NUT action and changes its weak point on a
 * timer in UpdateAi. On death it either destroys its element at once or plays the DEAD action.
 * Looping constant effects are collected during set-up and stopped in Release.
 */
using System.Collections.Generic;

[UnityEngine.AddComponentMenu("Scripts/Objects/Gimmick/appGimmick")]
public class appGimmick : appObject
{
	// ギミックタイプ
	public enum GimmickType
	{				
		NONE = 0,
		DEFAULT,
		GENERATOR,
		LAUNCHER,
		TREASUREBOX,
		MAX,
	}
	
	// アクション種別(appGimmickAction.Typeと同じ値)
	public enum ActionType { DEAD = (int)appGimmickAction.Type.DEAD }

	/// <summary>
	/// Set in Initialize; the type flags, option checks, asset lookup and destroy calls below read
	/// it, so they assume Initialize has already run.
	/// </summary>
	protected appGimmickElement m_Element;
	/// <summary>
	/// Taken from the manager singleton in Awake; valueList returns the manager's list, so gimmicks
	/// share it.
	/// </summary>
	protected appGimmickManager m_Manager;

	protected UnityEngine.GameObject m_Root;
	/// <summary>
	/// Reset to zero each time the weak point changes.
	/// </summary>
	protected float m_WeakChangeTimer = 0.0f;						// 弱点を切り替えるための経過時間
	/// <summary>
	/// Holds only looping effects created at set-up, so Release can stop each one.
	/// </summary>
	protected List<sysEffect> m_Effects = new List<sysEffect>();

	public appGimmickElement element
	{
		get { return m_Element; }
	}

	public virtual bool isDefault
	{
		get{ return m_Element.isDefault; }
	}
	public virtual bool isGenerator
	{
		get{ return m_Element.isGenerator; }
	}
	public virtual bool isLauncher
	{
		get{ return m_Element.isLauncher; }
	}
	public virtual bool isTreasureBox
	{
		get{ return m_Element.isTreasureBox; }
	}
	public UnityEngine.GameObject root
	{
		get { return m_Root; }
	}

	public override sysValueList valueList
	{
		get { return m_Manager.valueList; }
	}

	public override string ToString()
	{
		return ("gimmick_" + GetId());
	}

	protected override void Awake()
	{
		base.Awake();
		m_Manager = appGimmickManager.instance;
	}

	public override bool Initialize(appObjectElement element)
	{
		// Assigned before base.Initialize so the element is already set while that call runs; if
		// the cast fails the field is null.
		m_Element = element as appGimmickElement;
		
		if(!base.Initialize(element)) return false;

		m_Root = gameObject;

		// Actions start paused at initialisation.
		SetActionPause(true);
		InitializeAction(28);
		SetDispDircLeft();

		return true;
	}

	public override void InitializeMulti()
	{
	}
	public override void Release()
	{
		// Constant effects are stopped before the base release runs.
		foreach(sysEffect effect in m_Effects) {
			effect.Stop();
		}

		base.Release();
	}
 
	protected override void Update()
	{
		// Nothing updates until initialisation has succeeded, or while the gimmick is paused.
		if( !isInitialized || isPaused ) return;

		base.Update();
	}

	public override void InitializeParam()
	{
		base.InitializeParam();
	}

	public override void SetupParam()
	{
		base.SetupParam();
	}

	public override void SetLife(float life, bool force)
	{
		base.SetLife(life, force);
	}

	protected override void SetupHit()
	{
		base.SetupHit();
		SetDamageHitEnable(true);
		SetHitCheckGeo(true);
	}

	protected override void CheckHit()
	{
		base.CheckHit();
	}

	
	public override sysHitObject CheckHitWall(ref UnityEngine.Vector3 intersection, UnityEngine.Vector3 pos, float vctX, float radius)
	{
		// With wall hits disabled the gimmick ignores walls and is only kept inside its area's X
		// range, so this path never returns a hit object. Example: startX 0, radius 1, pos.x 0.5
		// and vctX 0 give 0 > -0.5, so intersection.x becomes 1.
		if(m_ElementBase.IsOption(appObjectElement.OPTION_WALLHIT_DISABLE))
		{
			appStageSetting.AreaInfo info = m_ElementBase.GetAreaInfo();
			if(info != null)
			{
				float offsetX = GetObjectLayerOffset().x;
				float startX = info.GetStartPoint().x + offsetX;
				float endX = info.GetEndPoint().x + offsetX;

				// Only X is written when clamping; the Y and Z of intersection keep whatever the
				// caller passed in.
				if(startX > pos.x + vctX - radius)
				{
					intersection.x = startX  + radius;
					return null;
				}
				else if(endX < pos.x + vctX + radius)
				{
					intersection.x = endX - radius;
					return null;
				}
			}
			// Inside the area, or when there is no area info, the whole move is accepted.
			intersection.x = pos.x + vctX;
			intersection.y = pos.y;
			intersection.z = pos.z;
			return null;
		}

		return base.CheckHitWall(ref intersection, pos, vctX, radius);
	}

	protected override void SetupAction()
	{
		if(m_Action != null) {
			// Every gimmick gets the idle (NUT) and DEAD actions; launcher subclasses call this
			// first and then add their own.
			m_Action.Add(new appGimmickAction_Nut(this));
			m_Action.Add(new appGimmickAction_Dead(this));
		}
	}

	public override void CreateDropItem(appCommonParam.DropType dropType)
	{
		base.CreateDropItem(dropType);
	}

	public override UnityEngine.Vector3 GetDrawScl()
	{
		// The draw scale comes from the element rather than from the transform.
		return m_ElementBase.GetScl();
	}

    protected override void OnDeadReserve()
    {
        base.OnDeadReserve();
    }

    protected override void OnDead()
	{
		base.OnDead();

		ReleaseUiLifeGauge();
		ReleaseUiAttackCount();

		// A hidden gimmick has nothing to show, so its element is destroyed at once; a visible one
		// plays the DEAD action instead.
		if(!isEnableDisp) {
			m_Element.Destroy();
		}
		else {
			RequestAction(appGimmickAction.Type.DEAD);
		}
	}

	public override void OnDamageLifeDown(DamageMessageRegister msgReg, float damage)
	{
		base.OnDamageLifeDown(msgReg, damage);
	}

	// ステートマシンコールバック -------------------------------------

	protected override void StateIdle_Begin(sysStateMachine state)
	{
	}

	protected override void StateIdle(sysStateMachine state)
	{
	}

	protected override void StateIdle_End(sysStateMachine state)
	{
	}

	protected override void StateLoad_Begin(sysStateMachine state)
	{
		appObjectData.AssetBase asset = m_Element.data.GetAsset();
		if(asset != null) {
			// Moves on to set-up only after the load finishes; without an asset there is no
			// request and set-up follows at once.
			m_LoadRequest = appAsset.loader.LoadBuiltinFile(true, "prefabs/gimmick/" + asset.GetFileName(), null);
		}
                
	}

	protected override void StateLoad(sysStateMachine state)
	{
		// Set-up is requested when there is no request or the load is no longer busy; until then
		// this state repeats on each update.
		if (m_LoadRequest == null || !m_LoadRequest.isBusy)
		{
			RequestState("setup");
		}
	}

	protected override void StateLoad_End(sysStateMachine state)
	{
	}

	protected override void StateSetup_Begin(sysStateMachine state)
	{
		base.StateSetup_Begin(state);

		UnityEngine.Object original = null;

		// The prefab is looked up by the asset's object name plus ".prefab" in the loaded file;
		// with no request or no asset, no model is created.
		if(m_LoadRequest != null) {
			appObjectData.AssetBase asset = m_ElementBase.dataBase.GetAsset();
			if(asset != null) {
				original = m_LoadRequest.LoadObject<UnityEngine.GameObject>(asset.GetObjectName() + ".prefab");
			}
		}

		if (original != null)
		{
			// The model is attached under root at zero local offset and kept hidden;
			// StateSetup_End decides whether it is shown.
			m_Model = UnityEngine.Object.Instantiate(original) as UnityEngine.GameObject;
			m_Model.transform.parent = root.transform;
			m_Model.transform.localPosition = UnityEngine.Vector3.zero;
			SetupModel();
			SetDisp(false);

		}
	}

	protected override void StateSetup_End(sysStateMachine state)
	{
		base.StateSetup_End(state);

		// Stays hidden when display is disabled, the element is already dead, or the
		// default-display-off option is set.
		if(!isEnableDisp || m_ElementBase.isDead || m_ElementBase.IsOption(appObjectElement.OPTION_DEFAULTDISPOFF)){
				SetDisp(false);
		}else{
				SetDisp(true);
				// Treasure boxes and elements with the create-effect-disable option skip the
				// generate effect and the selection.
				if(!element.IsOption(appObjectElement.OPTION_DISABLE_CREATE_EFF) && !this.isTreasureBox)
				{
					CreateEffect_Ganerate();
					SelectOn(true);
				}
		}
		// The idle action is requested after set-up whether or not the gimmick is shown.
		RequestAction(appCharaAction.Type.NUT);

		// Lets gambit conditions react to the gimmick appearing.
		m_Element.OnGambitEvent(appGambitCondition.Type.OBJECT_APPEAR);
		
		appObjectData.EffectBase constantEffect  = element.data.GetEffect("constant");
		if(constantEffect != null)
		{
			string[] effects = constantEffect.GetEffectNames();
			if(effects != null)
			{
				foreach(string eff in effects)
				{
					sysEffect node = appEffectFactory.Create(eff, transform, true, false);
					// Non-looping effects are still created, but they are not tracked.
					if( node!=null && node.IsLoopFlag() == true)
					{
						m_Effects.Add(node);
					}
				}
			}
			
		}

	}
                
	protected override void UpdateAi()
	{
		// Hidden or sleeping gimmicks skip AI, so the weak-point timer pauses too.
		if (!isEnableDisp || m_Element.IsOption(appObjectElement.OPTION_SLEEP)){
			return;
		}

		// With weak labels set, the weak point changes every WeakChangeInterval seconds. For
		// example, with an interval of 2 the change fires on the first update where the summed
		// time reaches 2, and the timer then restarts at zero, dropping any excess.
		if(this.m_WeakLabels != null) {
			this.m_WeakChangeTimer += sysTimerManager.DeltaTime;
			if(this.m_WeakChangeTimer >= m_Element.WeakChangeInterval) {
				this.ChangeWeak();
				this.m_WeakChangeTimer = 0.0f;
			}
		}

	}
}
