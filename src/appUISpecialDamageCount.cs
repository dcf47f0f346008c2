/*
 * Sums the damage of a set of linked damage records and shows it as a sprite-digit counter
 * anchored in 3D, driven by a string-keyed state machine that goes idle, standby, open, main,
 * closeWait and close. AddDamageRecord links a record and moves the machine out of idle or close,
 * or restarts the close wait. Every state except idle calls UpdateDisp each frame, which places
 * the widget once, then passes the total through SetValue, UpdateValue and CalcValue. Awake builds
 * one digit group per attribute, and SetAttribute decides which group is visible. OnClosed
 * releases the object and returns to idle, and Reuse reactivates it through the root container and
 * calls Initialize.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// UIダメージ表示.
/// </summary>
[AddComponentMenu("Scripts/Ui/appUISpecialDamageCount")]
public class appUISpecialDamageCount : appUI3D
{
	/// <summary>
	/// 属性ごとの数字UI
	/// </summary>
	private class UIDamage
	{
		/// <summary>
		/// Child object "Damage_&lt;attribute&gt;", switched on only for the attribute selected in
		/// SetAttribute.
		/// </summary>
		public GameObject root;
		/// <summary>
		/// First digit sprite, renamed to Sprite01; CalcValue clones it when a value needs more
		/// digits.
		/// </summary>
		public GameObject originSprite;
		/// <summary>
		/// Digit sprites in left-to-right order, matching the character index of the value string;
		/// CalcValue only ever adds to it.
		/// </summary>
		public List<UISprite> spriteList;
		/// <summary>
		/// Grid found among the parents of the first digit sprite; it is repositioned after every
		/// digit update.
		/// </summary>
		public UIGrid grid;
		public appCommonParam.AttrType attribute;
	}

	/// <summary>
	/// 計算するカウントのUpにかける時間.
	/// </summary>
	private const     float    COUNT_UP_DURATION     = 0.1f;

	/// <summary>
	/// Closeに移るまでの待ち時間
	/// </summary>
	private const     float    CLOSE_WAIT            = 2f;

	/// <summary>
	/// 中心からの相殺位置へのオフセットは比率.
	/// </summary>
	private const float OFFSET_RATE = 2f;

	/// <summary>
	/// 領域がかぶると判定する比較距離.
	/// </summary>
	private const float OVERLAP_RADIUS = 2f;

	/// <summary>
	/// 画面端で呼ぶ舵小位置のオフセット。
	/// </summary>
	private const float OFFSET_FROM_EDGE = 150f;

	/// <summary>
	/// Tweenのopen
	/// </summary>
	private const int TWEEN_OPEN_ACCENT = 15;

	/// <summary>
	/// アイコン.
	/// </summary>
	private appUICharaBattleIcon m_Icon;

	/// <summary>
	/// 属性.
	/// </summary>
	private appCommonParam.AttrType m_AttrType;

	/// <summary>
	/// 現在のカウント数.
	/// </summary>
	private float m_CurrentValue;

	/// <summary>
	/// 対象となるカウント数.
	/// </summary>
	private float m_TargetValue;

	/// <summary>
	/// delta.
	/// </summary>
	private float m_DeltaValue;

	/// <summary>
	/// カウンター表示用UI.
	/// </summary>
	private List<UIDamage> m_Damages = new List<UIDamage>();

	/// <summary>
	/// closeまでの経過時間.
	/// </summary>
	private float m_ElapsedWaitTime;

	/// <summary>
	/// depthからのオフセット値.
	/// </summary>
	private int m_OffsetDepth;

	/// <summary>
	/// 表示位置.
	/// </summary>
	private Vector3 m_Pos = Vector3.zero;

	/// <summary>
	/// オーナー.
	/// </summary>
	private appObjectElement m_Owner;

	/// <summary>
	/// オーナーの参照しているダメージ群のリスト.
	/// </summary>
	private List<appObject.DamageRecord> m_DamageRecordList = new List<appObject.DamageRecord>();

	/// <summary>
	/// エフェクト.
	/// </summary>
	private sysEffect m_Effect;

	/// <summary>
	/// 内包するWidget.
	/// </summary>
	private UIWidget[] m_Widgets;

	/// <summary>
	/// 内包するstate.
	/// </summary>
	private sysStateMachine m_State;

	/// <summary>
	/// 有効か無効か.
	/// </summary>
	/// <value>The is active.</value>
	public bool IsActive
	{
		get
		{
			// Uses activeSelf, so a counter under an inactive parent still reports true.
			return this.gameObject.activeSelf;
		}
	}

	/// <summary>
	/// 管理用キー
	/// </summary>
	/// <value>The key.</value>
	public static string key
	{
		get { return "SSDmgLabel"; }
	}

	/// <summary>
	/// 読み込み元.
	/// </summary>
	/// <value>The load path.</value>
	public static string loadPath
	{
		get { return "Prefabs/UI/GamePlay/" + key; }
	}

	/// <summary>
	/// エフェクトキー.
	/// </summary>
	public static string effectKey
	{
		get { return "Eff_Hit_SS"; }
	}

	/// <summary>
	/// 数字へのキーネーム接頭辞.
	/// </summary>
	private readonly string NUMBER_PREFIX = "ss_num_0";

	/// <summary>
	/// 初期化.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();

		// NGUI親設定.
		NGUIUtil.ChangeParentNGUI(this.trans, appUIRootContainer.Anchor3D);

		// Wraps the "SSChara" child; the icon keeps setting itself up in Update until isSetuped
		// becomes true.
		appUICharaBattleIcon icon = new appUICharaBattleIcon(NGUIUtil.FindChildAll(this.gameObject, "SSChara", true));
		if(icon != null)
		{
			// icon セットして
			icon.SetIconObjects("Chara", "BG", "Attribute", "Weapon", "LightBG", "Frame", "FrameRainbow", string.Empty);
		}
		this.m_Icon = icon;

		// UIの名前からkeyの生成
		List<UIDamage> damages = new List<UIDamage>();
		// Casts the integers 0 to 5 to AttrType, so only the first six enum values get a group,
		// and only when a matching "Damage_" child exists.
		for(int i = 0; i < 6; i++)
		{
			appCommonParam.AttrType attr = (appCommonParam.AttrType)i;
			GameObject root = NGUIUtil.FindChildAll(this.gameObject, "Damage_" + attr.ToString(), true);
			if(root != null)
			{
				UIDamage dmg = new UIDamage();
				if(dmg != null)
				{
					dmg.root = root;
					dmg.attribute = attr;
					// Searches the whole object, not only root; without the sprite the group is
					// still added with a null spriteList, and CalcValue then skips it.
					UISprite numSprite = NGUIUtil.FindChildComponentAll<UISprite>(this.gameObject, "NumSprite_" + attr.ToString(), true);
					if(numSprite != null)
					{
						// リネームして、ルートにして
						numSprite.name = "Sprite01";
						dmg.originSprite = numSprite.gameObject;
						dmg.spriteList = new List<UISprite>();
						dmg.grid = numSprite.GetComponentInParent<UIGrid>();
						dmg.spriteList.Add(numSprite);
					}
					damages.Add(dmg);
				}
			}
		}
		this.m_Damages = damages;

		// 内部コンポーネント
		this.m_Widgets = base.gameObject.GetComponentsInChildren<UIWidget>(true);

		// ステート
		this.m_State = new sysStateMachine();
		// AddDamageRecord and the state methods request these names as plain strings, so a renamed
		// state must be renamed everywhere.
		this.m_State.AddState("idle", StateIdle_Begin, StateIdle_Main, StateIdle_End);
		this.m_State.AddState("standby", StateStandby_Begin, StateStandby_Main, StateStandby_End);
		this.m_State.AddState("open", StateOpen_Begin, StateOpen_Main, null);
		this.m_State.AddState("main", StateMain_Begin, StateMain_Main, StateMain_End);
		this.m_State.AddState("closeWait", StateCloseWait_Begin, StateCloseWait_Main, null);
		this.m_State.AddState("close", StateClose_Begin, StateClose_Main, StateClose_End);
		this.m_State.Reset("idle");
	}

	/// <summary>
	/// 初期化.
	/// </summary>
	public override void Initialize()
	{
		base.Initialize();

		// Rewinds and disables the group 0 tweens so that a reused instance opens again from the
		// first frame.
		NGUITweenList.Group group = this.OpenCloseCtrl.TweenList.GetGroup(0);
		if(group != null && group.tweens != null)
		{
			foreach(var item in group.tweens)
			{
				item.ResetToBeginning();
				item.Sample(0f, false);
				item.enabled = false;
			}
		}

		this.m_CurrentValue = 0f;
		this.m_TargetValue = 0f;
		this.m_Effect = null;
		this.m_ElapsedWaitTime = 0f;
		this.m_Pos = Vector3.zero;
		// With an empty list, GetSummaryDamage returns 0 and IsDamageRecordDead returns true until
		// new records are added.
		this.m_DamageRecordList.Clear();
		// Writes 0 to every group, which leaves one digit visible and hides the rest.
		this.ClearValue();
	}

	/// <summary>
	/// Update
	/// </summary>
	private void Update()
	{
		if(this.m_Icon != null && this.m_Icon.isSetuped == false)
		{
			this.m_Icon.Update();
		}

		// While paused the state machine is not advanced, so the count, the close timer and the
		// placement all freeze.
		if(this.OpenCloseCtrl.TweenPause(this.isPaused))
		{
			return;
		}

		if(this.m_State != null)
		{
			this.m_State.Update();
		}
	}

	/// <summary>
	/// 表示一連の処理完了.
	/// </summary>
	protected override void OnClosed()
	{
		// Releases the object first, then stops the effect and resets to idle, so the next
		// AddDamageRecord starts again from standby.
		this.ImmediateRelease();

		if(this.m_Effect != null)
		{
			this.m_Effect.Stop();
			this.m_Effect = null;
		}

		if(this.m_State != null)
		{
			this.m_State.Reset("idle");
		}
	}

	/// <summary>
	/// 値が変わったときのイベント.
	/// </summary>
	private void OnChangedValue()
	{
		// Rewinds and replays accent group 15 on every change, so the pop animation starts over
		// instead of continuing.
		NGUITweenList.Group group = this.OpenCloseCtrl.TweenList.GetGroup(TWEEN_OPEN_ACCENT);
		if(group != null)
		{
			if(group.tweens != null)
			{
				foreach(var item in group.tweens)
				{
					item.ResetToBeginning();
					item.Sample(0f, false);
				}
			}
			group.Play(true);
		}
	}

	/// <summary>
	/// キャラIDのセット.
	/// </summary>
	public bool SetCharaParamId(int id)
	{
		// Returns false when no data exists for the id.
		return this.SetCharaParamId(appCharaParam.GetData(id));
	}

	/// <summary>
	/// キャラパラメータのセット.
	/// </summary>
	public bool SetCharaParamId(appCharaParam.Data data)
	{
		if(data == null) return false;

		if(this.m_Icon != null)
		{
			this.m_Icon.SetCharaParamId(data, true);
		}

		// The attribute of the character decides which digit group is shown.
		this.SetAttribute(data.GetAttrType());

		return true;
	}

	/// <summary>
	/// 属性から生成するUIを変える.
	/// </summary>
	/// <param name="attribute"> 属性ね.</param>
	public void SetAttribute(appCommonParam.AttrType attribute)
	{
		foreach(var item in this.m_Damages)
		{
			GameObject root = item.root;
			if(root != null)
			{
				// At most one group is active, because each attribute has no more than one group.
				root.SetActive(item.attribute == attribute);
			}
		}
		// Stored even when no group matches; CalcValue then finds no group and updates nothing.
		this.m_AttrType = attribute;
	}

	/// <summary>
	/// 値のセット.
	/// </summary>
	public void SetValue(int value)
	{
		// UpdateDisp calls this every frame, so the accent plays only when the integer total
		// changes.
		if((int)this.m_TargetValue != value)
		{
			this.OnChangedValue();
		}
		this.m_TargetValue = value;

		// 0.1秒で徐々にカウントアップ.
		this.m_DeltaValue = (this.m_TargetValue - this.m_CurrentValue)/COUNT_UP_DURATION;
	}

	/// <summary>
	/// 値の更新.
	/// </summary>
	private void UpdateValue()
	{
		this.m_CurrentValue += this.m_DeltaValue*sysTimerManager.DeltaTime;
		// A lower target also snaps at once, because the current value is still at or above it
		// after a step down.
		if(this.m_CurrentValue >= this.m_TargetValue)
		{
			this.m_CurrentValue = this.m_TargetValue;
		}
	}

	/// <summary>
	/// 値を見て計算し終わる.
	/// </summary>
	private void CalcValue()
	{
		// int値にして小数点を崩す
		int value = (int)this.m_CurrentValue;

		// 属性を見て
		UIDamage dmg = this.m_Damages.Find((o) => { return o.attribute == this.m_AttrType; });
		if(dmg != null)
		{
			this.CalcValue(dmg, value);
		}
	}

	/// <summary>
	/// 値クリア.
	/// </summary>
	private void ClearValue()
	{
		if(this.m_Damages != null)
		{
			for(int i = 0; i < this.m_Damages.Count; i++)
			{
				UIDamage dmg = this.m_Damages[i];
				if(dmg != null)
				{
					// Hidden groups are reset as well, so switching attribute never shows an old
					// value.
					this.CalcValue(dmg, 0);
				}
			}
		}
	}

	/// <summary>
	/// オーナー指定.
	/// </summary>
	public void SetOwner(appObjectElement owner)
	{
		this.m_Owner = owner;
	}

	/// <summary>
	/// ダメージ記録紐付け
	/// </summary>
	public void AddDamageRecord(appObject.DamageRecord dmgRecord)
	{
		// The Contains check keeps the same record from being summed twice.
		if(this.m_DamageRecordList != null && this.m_DamageRecordList.Contains(dmgRecord) == false)
		{
			this.m_DamageRecordList.Add(dmgRecord);
		}

		// クローズ待ちならcloseWaitにして.
		string nextState = this.m_State.GetCurrentStateName();
		string reqState = string.Empty;
		// idle goes to standby, close reopens through open, and closeWait restarts its two-second
		// wait; standby, open and main are left unchanged.
		switch(nextState)
		{
			case "idle":
			{ reqState = "standby"; } break;
			case "close":
			{ reqState = "open"; } break;
			case "closeWait":
			{ this.m_ElapsedWaitTime = 0f; } break;
		}

		if(string.IsNullOrEmpty(reqState) == false)
		{
			this.m_State.RequestState(reqState);
		}
	}

	/// <summary>
	/// 出現状態へのリクエスト.
	/// </summary>
	private void RequestStandby()
	{
		// CreateNew calls this so that a new instance starts counting in standby at once.
		this.m_State.RequestState("standby");
	}

	/// <summary>
	/// デプス値のオフセット.
	/// </summary>
	public void SetDepthOffset(int offset)
	{
		if(this.m_Widgets != null)
		{
			foreach(var item in this.m_Widgets)
			{
				// Removes the previous offset before adding the new one, so calls do not stack: 3
				// then 5 adds 3 and then 2, for 5 in total.
				item.depth += offset - this.m_OffsetDepth;
			}
		}
		this.m_OffsetDepth = offset;
	}

	/// <summary>
	/// 表示更新.
	/// </summary>
	public override void Open()
	{
		this.OpenCloseCtrl.OpenedEvent = OnOpened;

		this.OpenCloseCtrl.Open();
	}

	/// <summary>
	/// 表示完了.
	/// </summary>
	private void OnOpened()
	{
		// オープン一連の処理完了.
	}

	/// <summary>
	/// 生成.
	/// </summary>
	public static appUISpecialDamageCount CreateNew()
	{
		// 生成
		GameObject obj = appUIRootContainer.instance.CreateNew(appUISpecialDamageCount.key);

		if(obj == null)
		{
			return null;
		}

		appUISpecialDamageCount ret = obj.GetComponent<appUISpecialDamageCount>();

		if(ret == null)
		{
			return null;
		}

		// Reuse does not request standby; a reused instance waits in idle until AddDamageRecord.
		ret.RequestStandby();

		return ret;
	}

	/// <summary>
	/// 再利用確認.
	/// </summary>
	public static bool Reuse(appUISpecialDamageCount instance)
	{
		if(instance == null)
		{
			return false;
		}

		// If the container refuses, the instance is neither activated nor initialized.
		bool isReused = appUIRootContainer.instance.Reuse(appUISpecialDamageCount.key, instance);
		if(isReused == false)
		{
			return false;
		}

		instance.gameObject.SetActive(true);
		// Runs after activation, so Initialize works on an active object.
		instance.Initialize();

		return true;
	}


	/// <summary>
	/// アイドル状態開始
	/// </summary>
	private void StateIdle_Begin(sysStateMachine state)
	{
		// stateが始まった最初の一回だけ呼ばれる
	}

	/// <summary>
	/// アイドル状態更新
	/// </summary>
	private void StateIdle_Main(sysStateMachine state)
	{
	}

	/// <summary>
	/// アイドル状態終了
	/// </summary>
	private void StateIdle_End(sysStateMachine state)
	{
		// １が終了する時に１回だけ呼ばれる
	}

	/// <summary>
	/// スタンバイ状態開始
	/// </summary>
	private void StateStandby_Begin(sysStateMachine state)
	{
	}

	/// <summary>
	/// スタンバイ状態更新
	/// </summary>
	private void StateStandby_Main(sysStateMachine state)
	{
		this.UpdateDisp();

		// 規定値以上のダメージでopenに
		float dmg = this.GetSummaryDamage();
		// The counter appears only when the total is greater than 1; a total of exactly 1 keeps it
		// in standby.
		if(dmg > 1f)
		{
			state.RequestState("open");
			return;
		}

		// ダメージ群の死亡がスタンバイの終了.
		if(this.IsDamageRecordDead() == true)
		{
			// Records that all die before reaching the threshold close the counter without ever
			// opening it.
			state.RequestState("close");
		}
	}

	/// <summary>
	/// スタンバイ状態終了
	/// </summary>
	private void StateStandby_End(sysStateMachine state)
	{
	}

	/// <summary>
	/// オープン状態開始
	/// </summary>
	private void StateOpen_Begin(sysStateMachine state)
	{
		this.Open();
		// The effect starts at the current 3D position, and UpdateDisp keeps moving it there.
		this.m_Effect = appEffectFactory.Create(appUISpecialDamageCount.effectKey, this.GetPos3D());

		// 開始タイミングでファンファーレ
		appSoundManager.instance.PlaySE("levelup", 1f);
	}

	/// <summary>
	/// オープン状態更新
	/// </summary>
	private void StateOpen_Main(sysStateMachine state)
	{
		this.UpdateDisp();

		// Moves to main only after the open tween has finished.
		if(this.OpenCloseCtrl.IsOpened)
		{
			state.RequestState("main");
		}
	}

	/// <summary>
	/// 常動状態開始
	/// </summary>
	private void StateMain_Begin(sysStateMachine state)
	{
	}

	/// <summary>
	/// 常動状態更新
	/// </summary>
	private void StateMain_Main(sysStateMachine state)
	{
		this.UpdateDisp();

		if(this.IsDamageRecordDead() == true)
		{
			// A record added during closeWait resets its timer, which keeps the counter visible.
			state.RequestState("closeWait");
		}
	}

	/// <summary>
	/// 常動状態終了
	/// </summary>
	private void StateMain_End(sysStateMachine state)
	{
	}

	/// <summary>
	/// クローズ待ち状態開始
	/// </summary>
	private void StateCloseWait_Begin(sysStateMachine state)
	{
	}

	/// <summary>
	/// クローズ待ち状態更新
	/// </summary>
	private void StateCloseWait_Main(sysStateMachine state)
	{
		this.UpdateDisp();

		this.m_ElapsedWaitTime += sysTimerManager.DeltaTime;

		// Closes after more than 2 seconds of sysTimerManager time.
		if(this.m_ElapsedWaitTime > appUISpecialDamageCount.CLOSE_WAIT)
		{
			state.RequestState("close");
		}
	}

	/// <summary>
	/// クローズ状態開始
	/// </summary>
	private void StateClose_Begin(sysStateMachine state)
	{
		// カウントアップアニメーションを一回挟んで終わる
		if(this.OpenCloseCtrl.IsClose == false)
		{
			// Does not call Close a second time if the counter is already closing.
			this.Close();
		}
	}

	/// <summary>
	/// クローズ状態更新
	/// </summary>
	private void StateClose_Main(sysStateMachine state)
	{
		this.UpdateDisp();

		if(this.OpenCloseCtrl.IsClosed)
		{
			// OnClosed resets the state to idle, so it runs only once per close.
			this.OnClosed();
		}
	}

	/// <summary>
	/// クローズ状態終了
	/// </summary>
	private void StateClose_End(sysStateMachine state)
	{
		// 後始末をできることは無い
	}

	/// <summary>
	/// 表示のアップデート.
	/// </summary>
	private void UpdateDisp()
	{
		if(this.m_DamageRecordList == null)
		{
			// DMG情報がないときは何もさせない
			return;
		}

		Vector3 posOverlap = Vector3.zero;

		// 表示オフセットを加味した最終値.
		if(this.m_Pos.sqrMagnitude <= 0f && this.m_DamageRecordList != null && this.m_DamageRecordList.Count > 0)
		{
			// ダメージ群がある
			Vector3 basePos = this.m_DamageRecordList[0].basePos;
			// The position is computed once, only while m_Pos is still zero and from the first
			// record alone.
			float height = this.m_DamageRecordList[0].height;
			// Without a positive height m_Pos stays zero, the widget is placed at zero, and
			// placement is tried again on the next frame.
			if(height > 0f)
			{
				this.m_Pos = basePos;

				// 端っこ制御
				sysCameraBase currentCamera = appCameraOperator.instance.GetCameraInStack<appGameCameraFollow>();
				if(currentCamera != null)
				{
					Vector3 offsetFromEdge = new Vector3(OFFSET_FROM_EDGE, 0f, 0f);
					Camera main = Camera.main;
					if(main != null)
					{
						// dと深さからスクリーン位置を作る.w
						float d = m_Pos.z - main.transform.localPosition.z;
						offsetFromEdge.z = d;
						offsetFromEdge = main.ScreenToWorldPoint(offsetFromEdge);

						// ０を見る
						Vector3 worldZeroPos = main.ScreenToWorldPoint(new Vector3(0f, 0f, d));
						// Taking away the world point of the screen origin turns 150 pixels into a
						// world width at that depth; with no main camera the offset stays at 150
						// world units.
						offsetFromEdge -= worldZeroPos;
					}

					Vector3 rightCenter = currentCamera.GetRightCenterWorldPoint(this.m_Pos.z);
					// Only the right edge is clamped: with a right edge at x 10 and an offset of
					// 1.5, x is capped at 8.5.
					if(this.m_Pos.x > rightCenter.x - offsetFromEdge.x)
					{
						this.m_Pos.x = rightCenter.x - offsetFromEdge.x;
					}
				}

				// 2Dにして.
				Vector3 ngui2D = NGUIUtil.GetNGUITo3DPos(Vector3.zero);
				// Replaces y with the NGUI origin converted to 3D, so every counter starts from
				// the same height before it is shifted away from the others.
				this.m_Pos.y = ngui2D.y;

				// 相殺制御.
				posOverlap = this.GetNotLapOverPos(appUISpecialDamageCount.key, this.m_Pos, OVERLAP_RADIUS);
				this.m_Pos = posOverlap;
			}
		}

		// 自ら設定.
		this.SetPos3D(this.m_Pos);

		// The total is passed in again every frame, so damage added later keeps raising the count.
		this.SetValue((int)this.GetSummaryDamage());
		this.UpdateValue();
		this.CalcValue();

		if(this.m_Effect != null)
		{
			this.m_Effect.SetPos(this.GetPos3D());
		}
	}

	/// <summary>
	/// ダメージ記録群からだめーじを集計.
	/// </summary>
	private float GetSummaryDamage()
	{
		float sum = 0f;

		if(this.m_DamageRecordList != null)
		{
			this.m_DamageRecordList.ForEach((o)=>
			{
				if(o != null)
				{
					// Null records are skipped.
					sum += o.total;
				}
			});
		}

		return sum;
	}

	/// <summary>
	/// ダメージ記録群が死んでいるか.
	/// </summary>
	private bool IsDamageRecordDead()
	{
		if(this.m_DamageRecordList == null)
		{
			return false;
		}

		for(int i = 0; i < this.m_DamageRecordList.Count; i++)
		{

			if(this.m_DamageRecordList[i].IsDead() == false)
			{
				return false;
			}
		}
		// Also true for an empty list.
		return true;
	}

	/// <summary>
	/// UI用キャッシュリストから重ならない位置を探す.
	/// </summary>
	public Vector3 GetNotLapOverPos(string key, Vector3 basePos, float radius)
	{
		// Other instances in use under the same key; with none, basePos is returned unchanged.
		List<appUI3D> list = appUIRootContainer.instance.GetUsedListFromCach(key);
		if(list == null || list.Count <= 0)
		{
			return basePos;
		}

		Vector3 result = basePos;
		// Orders instances by squared distance to result, which the search moves by ref, so later
		// sorts use the shifted position; objects of other types sort last.
		Comparison<appUI3D> comp = (a, b) =>
		{
			appUISpecialDamageCount aa = a as appUISpecialDamageCount;
			appUISpecialDamageCount bb = b as appUISpecialDamageCount;

			Vector3 __a = aa != null ? aa.GetPos() : Vector3.zero;
			Vector3 __b = bb != null ? bb.GetPos() : Vector3.zero;

			float distance1 = aa != null ? (result - __a).sqrMagnitude : float.MaxValue;
			float distance2 = bb != null ? (result - __b).sqrMagnitude : float.MaxValue;

			return distance1.CompareTo(distance2);
		};

		// 左側優先
		bool isSuccess = this.GetNotOverlapPos(ref result, radius, list, comp, true, true);

		if(isSuccess == true)
		{
			// 画面端に達したら右へ
			result = basePos;
			// Searches to the right again from basePos; this result is kept even if it also
			// reaches the edge.
			isSuccess = this.GetNotOverlapPos(ref result, radius, list, comp, true, false);
		}

		return result;
	}

	/// <summary>
	/// 重ならない位置を決める.
	/// </summary>
	private bool GetNotOverlapPos(ref Vector3 pos, float radius, List<appUI3D> list, Comparison<appUI3D> comparison, bool isCheckOutScreen, bool isDirLeft)
	{
		// 抜けるのに必須の変数
		bool checkTrue = true;
		bool ret = false;

		// 抜ける条件を満たす
		bool isEndLoop = false;

		// 比較距離を積和に.
		float equalDist = radius*radius;

		// 常時絞り込み系
		CheckOverlap checkParam = new CheckOverlap();

		appGameCameraFollow play = appCameraOperator.instance.GetCameraInStack<appGameCameraFollow>();
		// Once the search has switched to moving down, it keeps moving down for the rest of this
		// call.
		bool isDirUp = true;

		while(isEndLoop == false)
		{
			// 条件はだめならまわす.
			if(checkParam != null)
			{
				checkParam.pos = pos;
				checkParam.radius = radius;
				checkParam.camera = play;
				checkParam.list = list;
				checkParam.comp = comparison;
				checkParam.isCheckOutScreen = isCheckOutScreen;
				checkParam.isDirLeft = isDirLeft;
				checkParam.isOutScreen = false;
			}

			ret = this.IsOverlap(ref checkParam);

			if(ret == true)
			{
				// 上に出るなら下を選択させる
				if(play != null)
				{
					Vector3 topCenter = play.GetTopCenterWorldPoint(pos.z);
					// With radius 2 the search moves down once pos.y plus 0.8 reaches the top edge
					// minus 0.8.
					if(pos.y + radius*0.4f >= (topCenter.y - radius*0.4f))
					{
						isDirUp = false;
					}
				}

				// Each step moves 0.6 times the radius sideways and 0.4 times the radius up or
				// down, which is 1.2 and 0.8 at radius 2.
				pos.x += radius*0.6f*(isDirLeft ? -1f : 1f);
				pos.y += radius*0.4f*(isDirUp ? 1f : -1f);
			}
			else
			{
				// 重なっていないので終わり.
				return false;
			}

			// 画面端で抜ける時は.
			if(isCheckOutScreen == true)
			{
				// The loop ends only at a screen edge or at a free spot; with isCheckOutScreen
				// false, only a free spot ends it.
				isEndLoop = (checkParam.isOutScreen == checkTrue);
			}
		}

		return true;
	}

	/// <summary>
	/// 重なり判定.
	/// </summary>
	private bool IsOverlap(ref CheckOverlap checkParam)
	{
		if(checkParam == null)
		{
			return false;
		}

		float equalDist = checkParam.radius*checkParam.radius;
		appGameCameraFollow play = checkParam.camera;
		// Without a follow camera every edge is treated as zero.
		Vector3 leftCenter = play != null ? play.GetLeftCenterWorldPoint(checkParam.pos.z) : Vector3.zero;
		Vector3 rightCenter = play != null ? play.GetRightCenterWorldPoint(checkParam.pos.z) : Vector3.zero;
		Vector3 topCenter = play != null ? play.GetTopCenterWorldPoint(checkParam.pos.z) : Vector3.zero;

		// Sorts the given list in place, so the circle test meets the nearest counter first.
		checkParam.list.Sort(checkParam.comp);

		for(int i = 0; i < checkParam.list.Count; i++)
		{
			if(checkParam.list[i] == this)
			{
				continue;
			}

			appUISpecialDamageCount temp = checkParam.list[i] as appUISpecialDamageCount;
			if(temp == null)
			{
				continue;
			}

			// 画面外チェック条件
			if(checkParam.isCheckOutScreen == true)
			{
				// Checked only when at least one other counter exists; with a left edge at -10 and
				// radius 2, x at or below -8 counts as outside.
				if(checkParam.isDirLeft == true)
				{
					checkParam.isOutScreen = (checkParam.pos.x <= leftCenter.x + checkParam.radius);
				}
				else
				{
					checkParam.isOutScreen = (checkParam.pos.x >= rightCenter.x - checkParam.radius);
				}

				if(checkParam.isOutScreen == true)
				{
					return true;
				}
			}

			// サークル判定.
			if((checkParam.pos - temp.GetPos()).sqrMagnitude < equalDist)
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// 判定用パラメータ.
	/// </summary>
	private class CheckOverlap
	{
		/// <summary>
		/// 基本位置.
		/// </summary>
		public Vector3 pos = Vector3.zero;

		/// <summary>
		/// 比較距離半径.
		/// </summary>
		public float radius = 1f;

		/// <summary>
		/// カメラのデータ.
		/// </summary>
		public appGameCameraFollow camera;

		/// <summary>
		/// 画面外をチェックするか.
		/// </summary>
		public bool isCheckOutScreen = true;

		/// <summary>
		/// リスト.
		/// </summary>
		public List<appUI3D> list;

		/// <summary>
		/// 比較式
		/// </summary>
		public Comparison<appUI3D> comp;

		/// <summary>
		/// どっち方向に出すかチェック.
		/// </summary>
		public bool isDirLeft = true;

		/// <summary>
		/// 外にでてるか.
		/// </summary>
		public bool isOutScreen;
	}

	/// <summary>
	/// 位置取得.
	/// </summary>
	public Vector3 GetPos()
	{
		return this.m_Pos;
	}

	/// <summary>
	/// 数値の計算.
	/// </summary>
	private void CalcValue(UIDamage dmg, int value)
	{
		if(dmg == null)
		{
			return;
		}

		// 桁数を調べて、足りない表示用Spriteを増やして、残りを減らす.
		List<UISprite> list = dmg.spriteList;
		if(list == null || list.Count <= 0)
		{
			return;
		}

		string valueStr = value.ToString();
		int valueStrCount = valueStr.Length;

		// 表示に必要な桁数が足りなかったら増やす.
		if(valueStrCount > list.Count)
		{
			if(dmg.originSprite == null)
			{
				return;
			}

			// Spriteの数を増やす
			for(int i = 0, miss = valueStrCount - list.Count;  i < miss; i++)
			{
				GameObject spriteObj = GameObject.Instantiate(dmg.originSprite);
				if(spriteObj != null)
				{
					Transform originTransform = dmg.originSprite.transform;
					// For example, a list of 2 names the new clone Sprite03.
					spriteObj.name = "Sprite" + (list.Count + 1).ToString("00");
					spriteObj.transform.parent = originTransform.parent;
					// Clones start at local zero; the grid positions them.
					spriteObj.transform.localPosition = Vector3.zero;
					spriteObj.transform.localRotation = originTransform.localRotation;
					spriteObj.transform.localScale = originTransform.localScale;
					UISprite sp = spriteObj.GetComponent<UISprite>();
					if(sp != null)
					{
						list.Add(sp);
					}
				}
			}
		}

		for(int i = 0; i < list.Count; i++)
		{
			UISprite sprite = list[i];
			if(sprite == null)
			{
				continue;
			}

			// Sprite i shows character i of the string: 1234 with 6 sprites shows four digits and
			// hides the last two.
			bool nowActive = i < valueStrCount;

			// 稼働状態の関連付け.
			if(sprite.gameObject.activeSelf != nowActive)
			{
				sprite.gameObject.SetActive(nowActive);
			}

			if(nowActive == true)
			{
				sprite.spriteName = this.NUMBER_PREFIX + valueStr[i];
			}
			else
			{
				sprite.spriteName = this.NUMBER_PREFIX + "0";
			}
		}

		// リポジション
		if(dmg.grid != null)
		{
			// The grid re-lays out the children after their visibility has changed.
			dmg.grid.Reposition();
		}
	}

}
