/*
 * Chooses the boss's next action from tables of action groups and requests it on the owner's
 * sysActionController. A main ActionGroupParam and an optional interrupt one each track a current
 * group and a delay timer; the interrupt one takes over while it is active. WAIT_ACTEND waits
 * until the owner is in NUT or SERIAL_NUT, then ActionEndProc continues a chain, switches to a
 * pending interrupt group, or starts a delay. IN_DELAY accumulates time, then requests an action
 * selected from the current group. Other request methods bypass the groups entirely.
 */
using UnityEngine;

/// <summary>
/// boss用操作コントローラー
/// </summary>
public class sysActionGroupController
{
	public const int INVALID_GROUP_ID = -1;

	/// <summary>
	/// GroupParam
	/// </summary>
	public class ActionGroupParam
	{
		public int m_NowActGroupId = 0;
		public int m_PreActGroupId = -1;
		public float m_DelayElapse = 0.0f;
		public float m_DelayTime = 0.0f;

		private sysActionGroup[] m_RefActionGroupTbl = null;
		private sysActionController m_ActionCtrl = null;
		private sysActionGroupController m_ActionGroupCtrl = null;
		private bool m_IsActive = false;
		private appObject				m_Owner;
		private bool m_IsInterrupt = false;

		/// <summary>
		/// owner.action is captured here, so the owner's action controller must exist before
		/// construction; each group's probability selector is built here and released in Release.
		/// </summary>
		public ActionGroupParam(sysActionGroup[] actGrpTbl, appObject owner, sysActionGroupController parent, bool isInterrupt)
		{
			this.m_RefActionGroupTbl = actGrpTbl;
			this.m_Owner = owner;
			this.m_ActionCtrl = owner.action;
			this.m_ActionGroupCtrl = parent;
			this.m_IsInterrupt = isInterrupt;

			// 確率テーブル構築
			if( this.m_RefActionGroupTbl != null && 0 < this.m_RefActionGroupTbl.Length )
			{
				for(int i = 0, max = this.m_RefActionGroupTbl.Length; i < max; i++)
				{
					this.m_RefActionGroupTbl[i].CreateProbSelect();
				}
			}
		}

		/// <summary>
		/// ActionGroupが遷移した後、UpdateでActionEnd判定するまでの間にtrueになる
		/// </summary>
		public bool isActive
		{
			// Set true by ChangeActionGroup and cleared by Reset, or by ChangeNextAction when the
			// group has no chained action left.
			get { return this.m_IsActive; }
		}

		/// <summary>
		/// 割り込み可能な状態
		/// </summary>
		public bool isEnableInterrupt
		{
			get { return !this.isOwnerActSerialNut; }
		}

		/// <summary>
		/// Indexes without a check; the index stays in range because ChangeActionGroup rejects
		/// out-of-range ids, but the table must not be empty since the id starts at 0.
		/// </summary>
		public sysActionGroup currentActGrp
		{
			get { return this.m_RefActionGroupTbl[this.m_NowActGroupId]; }
		}

		/// <summary>
		/// オーナーキャラがNUT状態か
		/// </summary>
		public bool isOwnerActNut
		{
			get { return (this.m_ActionCtrl.current.type == (int)appBossAction.Type.NUT); }
		}

		/// <summary>
		/// オーナーキャラがNUTSerial状態か
		/// </summary>
		public bool isOwnerActSerialNut
		{
			get { return (this.m_ActionCtrl.current.type == (int)appBossAction.Type.SERIAL_NUT); }
		}

		/// <summary>
		/// 現在アクショングループに登録されているアクション数
		/// </summary>
		public int actionCount
		{
			get { return this.currentActGrp.actCount; }
		}

		public void Release()
		{
			for(int i = 0, max = this.m_RefActionGroupTbl.Length; i < max; i++)
			{
				this.m_RefActionGroupTbl[i].ReleaseProbSelect();
			}
			this.m_RefActionGroupTbl = null;
			this.m_ActionCtrl = null;
			this.m_ActionGroupCtrl = null;
		}

		public void Reset()
		{
			this.m_IsActive = false;
			this.m_RefActionGroupTbl[this.m_NowActGroupId].ResetOnTranslate();
		}

		/// <summary>
		/// アクショングループ変更
		/// </summary>
		public void ChangeActionGroup(int dstId)
		{
			// index確認
			if( dstId < 0 || dstId >= this.m_RefActionGroupTbl.Length ) {
				// An invalid id is logged and changes nothing, including isActive; with 3 groups,
				// for example, dstId 3 is rejected.
				appDebugMenu.LogError("boss_act:" + this.currentActGrp.actGroupName + " →　invalidId( " + dstId + " )");
				return;
			}

			this.m_PreActGroupId = this.m_NowActGroupId;
			this.m_NowActGroupId = dstId;
			if ( 0 <= this.m_NowActGroupId && this.m_NowActGroupId < this.m_RefActionGroupTbl.Length)
			{
				this.m_RefActionGroupTbl[this.m_NowActGroupId].ResetOnTranslate();
			}
			// Only the main group writes state bits, so an interrupt group runs with the bits of
			// the last main group.
			if( this.m_IsInterrupt == false )
			{
				this.SetupGambitStateBit();
			}

			var cBoss = this.m_Owner as appCharaBoss;
			if( cBoss )
			{
				cBoss.IsConditionDamaged = false;
			}
		
			this.m_IsActive = true;
		}

		/// <summary>
		/// 現在のActiveGroupのstateBitをセット
		/// </summary>
		public void SetupGambitStateBit()
		{
			// Every bit in OPTION_STATE_MASK is cleared first, so of those bits at most the new
			// group's bit remains set.
			if (m_Owner != null)
			{
				m_Owner.elementBase.ResetOption(appObjectElement.OPTION_STATE_MASK);

				int bitIdx = this.m_RefActionGroupTbl[this.m_NowActGroupId].activeStateBit;
				if (bitIdx != sysActionGroup.ACTIVE_STATE_BIT_NONE)
				{
					m_Owner.elementBase.SetOption(bitIdx);
				}
			}
		}

		/// <summary>
		/// 次のアクションに遷移
		/// </summary>
		public bool ChangeNextAction()
		{
			// Returns true only when a chained action from the current group was requested.
			// Otherwise it clears isActive, lets the group pick a follow-up group through
			// CheckTranslate, and returns false so the caller starts a delay.
			if (this.currentActGrp == null) {
				return false;
			}

			if (this.currentActGrp.haveNextAction) {
				this._ChangeAction(this.currentActGrp.actInfo, true);
				return true;
			}

			this.m_IsActive = false;

			{
				// 次のActionGroupに遷移するか
				int nextActGrpId = this.currentActGrp.CheckTranslate(this.CheckTranslate);
				if (nextActGrpId != sysActionGroup.INVALID_INDEX) {
					this.ChangeActionGroup(nextActGrpId);
				}
			}

			return false;
		}

		/// <summary>
		/// m_DelayElapse is reset only by StartDelay. Example: a delay of 1.5 with 0.5 per frame
		/// requests on the third call; a delay of 0 requests on the first.
		/// </summary>
		public bool UpdateElapse(float elapse)
		{
			this.m_DelayElapse += elapse;
			if( this.m_DelayElapse >= this.m_DelayTime ) {
				this.ChangeBossWeak();
				this._ChangeAction(this.currentActGrp.SelectAction(), false);
				return true;
			}
			return false;
		}

		/// <summary>
		/// ボスを弱体化
		/// </summary>
		public void ChangeBossWeak( )
		{
			appCharaBoss cBoss = this.m_Owner as appCharaBoss;
			if(cBoss != null )
			{
				cBoss.ChangeWeak( );
			}
		}

		/// <summary>
		/// アクション変更
		/// </summary>
		private void _ChangeAction(sysActionGroup.ActionInfo info, bool isMulti)
		{
			if (info == null )
				return;

			if (this.m_ActionGroupCtrl != null)
			{
				var actInfo = this.m_ActionGroupCtrl.actInfos[info.actionId];
				appBossActionWorkInfo workInfo = actInfo.GetInfo();

				if (workInfo != null) {
					// 連携中の情報はClear
					workInfo.ClearSerialInfo();

					// 連携アクション情報の設定
					var cur = info.GetCurrentActionIdInfo();
					// Current and next ids are read before IncrementActIdx and haveNextAction
					// after it, so the flag tells whether more chained actions follow this one.
					// Without work info, the index still advances.
					var next = info.GetNextActionIdInfo();
					info.IncrementActIdx();
					workInfo.SetSerialInfo(cur, next, info.haveNextAction);
				}
				else
				{
					info.IncrementActIdx();
				}

				// 遷移
				this.m_ActionCtrl.Request(actInfo.actionType, workInfo);
			}
		}

		public void StartDelay()
		{
			this.m_DelayElapse = 0.0f;
			// With isGambitCoroutine the delay is zero, so the next UpdateElapse requests at once.
			this.m_DelayTime = this.m_Owner.isGambitCoroutine ? 0.0f : this.currentActGrp.CalcDelayTime();
		}

		/// <summary>
		/// 遷移チェック
		/// </summary>
		private bool CheckTranslate(sysActionGroup.TransformInfo info)
		{
			// LIFE_REDUCE passes once life falls to a fraction of max: with max 1000 and
			// valueFloat 0.5 it passes at 500 or below. ACTION_COUNT passes when the group's
			// actCount reaches valueInt. Any other id fails.
			switch (info.translateId) {
				case sysActionGroup.TranslateId.LIFE_REDUCE: {
					if( this.m_Owner != null )
					{
						return (this.m_Owner.GetLife() <= this.m_Owner.GetLifeMax() * info.valueFloat);
					}
					return false;
				}
				case sysActionGroup.TranslateId.ACTION_COUNT: {
					return (this.currentActGrp.actCount >= info.valueInt);
				}
			}
			return false;
		}
	}

	/// <summary>
	/// 現在の状態
	/// </summary>
	private enum Phase
	{
		NONE = 0,
		IN_DELAY,
		WAIT_ACTEND,
	}

	private ActionGroupParam	m_MainActGrp = null;
	private ActionGroupParam	m_InterruptActGrp = null;
	private sysActionGroupActInfo[] m_RefActInfos = null;
	/// <summary>
	/// Pending interrupt group id, or INVALID_GROUP_ID. Only RequestInterruptGroup sets it, and
	/// that method returns early without an interrupt group, so a pending id implies
	/// m_InterruptActGrp exists.
	/// </summary>
	private int m_ReqActGrpId = sysActionGroupController.INVALID_GROUP_ID;
	private appObject			m_Owner = null;
	private Phase				m_Phase = Phase.NONE;


	/// <summary>
	/// Constructor
	/// </summary>
	public sysActionGroupController(appObject owner)
	{
		this.m_Owner = owner;
	}

	/// <summary>
	/// Ownerアクセサ
	/// </summary>
	public appObject Owner { get { return this.m_Owner; } }

	/// <summary>
	/// アクション情報はboss側で保持され、actGrpはそれを参照する
	/// </summary>
	public sysActionGroupActInfo[] actInfos { get { return this.m_RefActInfos; } }

	/// <summary>
	/// アクセサ
	/// </summary>
	public ActionGroupParam MainActGrp { get { return this.m_MainActGrp; } }

	/// <summary>
	/// アクセサ
	/// </summary>
	public ActionGroupParam InterruptActGrp { get { return this.m_InterruptActGrp; } }

	/// <summary>
	/// 初期化
	/// </summary>
	public void Initialize(sysActionGroup[] actionGroups, sysActionGroup[] interruptGroups, int startActionId, sysActionGroupActInfo[] actInfos)
	{
		this.m_RefActInfos = actInfos;

		// メインAction作成
		this.m_MainActGrp = new ActionGroupParam(actionGroups, this.m_Owner, this, false);

		// 割り込みActionGroupが存在する場合
		if( interruptGroups != null && 0 < interruptGroups.Length )
		{
			this.m_InterruptActGrp = new ActionGroupParam(interruptGroups, this.m_Owner, this, true);
		}

		// 初期Actionを指定してSTART
		this.m_Phase = Phase.WAIT_ACTEND;
		this.m_MainActGrp.ChangeActionGroup(startActionId);
	}

	/// <summary>
	/// 終了処理
	/// </summary>
	public void Release()
	{
		this.m_Owner = null;
	}

	/// <summary>
	/// UPDATE
	/// </summary>
	public void Update(float elapseTime)
	{
		ActionGroupParam cNowParam = this.m_MainActGrp;

		// 割り込みトリガー取得
		if (this.m_InterruptActGrp != null && this.m_InterruptActGrp.isActive )
		{
			// While active, the interrupt group replaces the main group for this update.
			cNowParam = this.m_InterruptActGrp;
		}

		if( cNowParam != null )
		{
			// In IN_DELAY, if the main group is delaying, the owner is in NUT and an interrupt is
			// pending, the interrupt starts at once instead of waiting for the delay.
			// ChangeActionGroup marks the interrupt group active, so later updates use it.
			switch(this.m_Phase)
			{
				// 現在のActionでの再生完了待ち
				case Phase.IN_DELAY: {
					// 連携中の割り込みはアクションの途中でも積極的に行う 
					if ((cNowParam == this.m_MainActGrp) &&
						this.m_MainActGrp.isOwnerActNut &&
						this.m_MainActGrp.isOwnerActSerialNut == false &&
						this.m_ReqActGrpId != INVALID_GROUP_ID)
					{
						// チェンジから0秒で遷移
						this.m_InterruptActGrp.ChangeActionGroup(this.m_ReqActGrpId);
						this.m_ReqActGrpId = INVALID_GROUP_ID;
						this.m_InterruptActGrp.StartDelay();
						this.m_Phase = Phase.IN_DELAY;
					}
				    else if( cNowParam.UpdateElapse(elapseTime) == true ) {
						this.m_Phase = Phase.WAIT_ACTEND;
					}
					break;
				}
				// 現在のActionが終了するまで待つ
				case Phase.WAIT_ACTEND: {
					// Reaching NUT or SERIAL_NUT is how the end of the current action is detected.
					if (cNowParam.isOwnerActNut || cNowParam.isOwnerActSerialNut)
					{
						this.ActionEndProc();
					}
					break;
				}
			}
		}
	}

	/// <summary>
	/// 任意のタイミングでのアクション強制終了
	/// </summary>
	public void ActionForceEnd()
	{
		// 連携アクションの強制終了
		if (this.InterruptActGrp != null
			&& this.InterruptActGrp.currentActGrp != null
			&& this.InterruptActGrp.currentActGrp.actInfo != null)
			this.InterruptActGrp.currentActGrp.actInfo.ResetActionIdxLast();	// actIdx最後のオブジェクトをリセット

		// Runs the same end handling as a naturally finished action, after the interrupt chain's
		// last index has been reset above.
		this.ActionEndProc();
	}

	/// <summary>
	/// ActionEnd時の遷移処理
	/// </summary>
	private void ActionEndProc()
	{
		// 遷移先を決定
		ActionGroupParam cNext = this.m_MainActGrp; 
		bool bPhaseStart = false;

		// メインActionGroupが割り込みを許容する場合で、割り込みリクエストが存在するとき
		if (this.m_MainActGrp.isEnableInterrupt && this.m_ReqActGrpId != INVALID_GROUP_ID)
		{
			// メインActionGroup終了と同時に遷移
			cNext = this.m_InterruptActGrp;
			// A pending interrupt is taken only when the main group is not in SERIAL_NUT; this
			// path skips ChangeNextAction, so the main group's chain is not advanced.
			cNext.ChangeActionGroup(this.m_ReqActGrpId);
			this.m_ReqActGrpId = INVALID_GROUP_ID;

			// ウェイトをスキップして、即Action開始
			bPhaseStart = true;	
		}
		else
		{
			// 割り込みGROUPが遷移中か
			if (this.m_InterruptActGrp != null && this.m_InterruptActGrp.isActive)
			{
				cNext = this.m_InterruptActGrp;
			}

			// 次のActionGroupを取得
			// 次のアクションＩＤがあったら更新して終了
			if (cNext.ChangeNextAction()) {
				// A chained action has already been requested, so no delay starts and the phase
				// stays as it was.
				return;
			}

			// 遷移先情報なし
			bPhaseStart = true;
		}

		// 次のAction再生フェーズへ遷移
		if (bPhaseStart) {
			cNext.StartDelay();
			this.m_Phase = Phase.IN_DELAY;
		}
	}

	/// <summary>
	/// 割り込みActionGroupのリクエスト
	/// </summary>
	/// <param name="id"></param>
	public void RequestInterruptGroup(int id)
	{
		// 割り込みActionGroupがなければ何もしない
		if (this.m_InterruptActGrp == null) {
			return;
		}

		// 現在動作中
		if (this.m_InterruptActGrp.isActive) {
			// While the interrupt group is active, any request becomes INVALID_GROUP_ID, which
			// also cancels a pending one.
			id = INVALID_GROUP_ID;
		}

		if (this.m_ReqActGrpId != id) {
			this.m_ReqActGrpId = id;
		}
	}

	/// <summary>
	/// 強制遷移設定されているアクションを実行させる
	/// </summary>
	public void RequestForceSync()
	{
		// Every sync entry is requested in table order, each with its own ChangeWeak call.
		if (this.m_RefActInfos != null)
		{
			for (int i = 0, max = this.m_RefActInfos.Length; i < max; i++)
			{
				var info = this.m_RefActInfos[i];
				if (info != null && info.isSync)
				{
					var workInfo = info.GetInfo();
					if( workInfo != null )
					{
						workInfo.ClearSerialInfo();
					}
					var cBoss = this.m_Owner as appCharaBoss;
					if( cBoss != null )
					{
						cBoss.ChangeWeak( );
					}
					this.m_Owner.action.Request(info.actionType, workInfo);
				}
			}
		}
	}

	/// <summary>
	/// 強制遷移設定されているアンガーアクションを実行させる
	/// </summary>
	public void RequestForceSyncAnger()
	{
		if (this.m_RefActInfos != null)
		{
			for (int i = 0, max = this.m_RefActInfos.Length; i < max; i++)
			{
				var info = this.m_RefActInfos[i];

				// Same as RequestForceSync, but limited to ANGER entries.
				if (info != null && info.actionType == (int)appBossAction.Type.ANGER && info.isSync)
				{
					var workInfo = info.GetInfo();
					if (workInfo != null)
					{
						workInfo.ClearSerialInfo();
					}
					var cBoss = this.m_Owner as appCharaBoss;
					if (cBoss != null)
					{
						cBoss.ChangeWeak();
					}
					this.m_Owner.action.Request(info.actionType, workInfo);
				}
			}
		}
	}

	/// <summary>
	/// 名前指定で強制遷移させる
	/// </summary>
	/// <param name="str"></param>
	public void RequestActionByName(string str)
	{
		if (this.m_RefActInfos != null)
		{
			for (int i = 0, max = this.m_RefActInfos.Length; i < max; i++)
			{
				var info = this.m_RefActInfos[i];

				// Exact, case-sensitive string match; every matching entry is requested.
				if (info != null && info.actionId == str )
				{
					var workInfo = info.GetInfo();
					if (workInfo != null)
					{
						workInfo.ClearSerialInfo();
					}
					var cBoss = this.m_Owner as appCharaBoss;
					if (cBoss != null)
					{
						cBoss.ChangeWeak();
					}
					this.m_Owner.action.Request(info.actionType, workInfo);
				}
			}
		}
	}

	/// <summary>
	/// 指定したアクションの連携設定
	/// </summary>
	public bool IsSyncAction( int actionType )
	{
		if( this.m_RefActInfos != null )
		{
			for(int i = 0, max = this.m_RefActInfos.Length; i < max; i++)
			{
				var info = this.m_RefActInfos[i];
				// The first entry with this type decides; later entries with the same type are
				// ignored, and no match gives false.
				if( info != null && info.actionType == actionType )
				{
					return info.isSync;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// 連携情報保持アクションあるかどうか
	/// </summary>
	public bool HaveSyncAction()
	{
		if (this.m_RefActInfos != null)
		{
			for (int i = 0, max = this.m_RefActInfos.Length; i < max; i++)
			{
				var info = this.m_RefActInfos[i];
				if (info != null && info.isSync)
				{
					return true;
				}
			}
		}
		return false;
	}
}
