/*
 * Defines the catalogue of gambit condition kinds and the shared base class that every concrete
 * condition derives from. CreateCondition turns a Type value into a live object by using the
 * enum's integer value as an index into CONDITION_CLASS and instantiating the class found there.
 * Initialize then binds the new condition to its owning gambit and that gambit's element. After
 * that, the owner reads the virtual enabled property to test the condition, can feed elements
 * through Update, and saves or loads it with Encode and Decode. Subclasses override only the value
 * setter and the members their kind needs, and inherit no-op defaults for the rest.
 */
using System.Collections.Generic;
using System.Collections;
using System;
using UnityEngine;

public class appGambitCondition
{
	/// <summary>
	/// The position of each member is significant, because CreateCondition uses (int)Type directly
	/// as a row index into CONDITION_CLASS.
	/// </summary>
	public enum Type
	{
		NONE = 0,
		SEC,
		SEC_REPEAT,
		OBJECT_DISPON,
		OBJECT_DISPOFF,
		OBJECT_ATTACK,
		OBJECT_DAMAGE,
		OBJECT_DEAD,
		OBJECT_APPEAR,
		OBJECT_APPEAR_ONEOF,
		OBJECT_LIFE_GREATER,	// X Life N~
		OBJECT_LIFE_LESS,		// X Life ~N
		OBJECT_POS_GREATER,		// distance to X >= N
		OBJECT_POS_LESS,		// distance to X <  N
		OBJECT_POS_HIGHER,		// height diff to X >= N
		OBJECT_POS_LOWER,		// height diff to X < N
		OBJECT_ATTACKRANGEIN,
		OBJECT_ATTACKRANGEOUT,
		OBJECT_GROUND,
		OBJECT_AIR,
		OBJECT_STATE_ON,
		OBJECT_STATE_OFF,
		GENERATOR_NUM_LESS,
		GENERATOR_NUM_GREATOR,
		GENERATOR_NUM_MAX,

		PLAYER_POS_GREATER,		// 自機との距離
		PLAYER_POS_LESS,		// 自機との距離
		PLAYER_POS_HIGHER,		// xyでの自機との距離
		PLAYER_POS_LOWER,		// xyでの自機との距離
		PLAYER_POS_LESS_CAM,	// 自機との距離がカメラ範囲+N未満
		PLAYER_POS_DIRC_LEFT,	// 自機が左側
		PLAYER_POS_DIRC_RIGHT,	// 自機が右側
		PLAYER_LIFE_GREATER,	// 自機HP%
		PLAYER_LIFE_LESS,		// 自機HP%

		LAUNCHER_LEFT_BULLET,	// 発射機:残弾数

		EDGE_LEFT_DISTANCE,		// 左端との距離N以上
		EDGE_RIGHT_DISTANCE,	// 右端との距離N以上

		OBJECT_ACTION,			// 特技中に
		OBJECT_ACTION_END,		// 特技が終ったら

		BOSS_BERSERK_VALUE_MAX,	// ボスの凶暴値

		PROBABILITY,			// N％の確率で
		SEC_WHILE,				// N秒間ずっと

		EDGE_LEFT_DISTANCE_LESSER,
		EDGE_RIGHT_DISTANCE_LESSER,

		IS_NEUTRAL_ACTION,
		IS_NOT_NEUTRAL_ACTION,

		OBJECT_POS_HIGHER_ABS,
		OBJECT_POS_LOWER_ABS,

		OBJECT_POS_HIGHER_GROUND,	// Enemyの地面からの距離
		OBJECT_POS_LOWER_GROUND,

		OBJECT_ANIM,				// Objectのアニメーション

		BOSS_BATTLE_MODE_CHECK,     // ボスの戦闘モード
		WORK1,						// ワーク値
		WORK2,						// ワーク値
		WORK3,						// ワーク値
		WORK4,						// ワーク値
	}

	/// <summary>
	/// One row of the condition catalogue: a display label, the class to instantiate, and an
	/// integer that is 0 in every row here and is not read by the base Initialize.
	/// </summary>
	public struct TableInfo
	{
		public string name;
		public System.Type type;
		public int ivalue;

		public TableInfo(string _name, System.Type _type, int _ivalue)
		{
			name = _name;
			type = _type;
			ivalue = _ivalue;
		}
	}

	/// <summary>
	/// Rows must stay in the same order as the Type enum; inserting a row or member in only one
	/// place shifts every later mapping. Several kinds share one class, such as display on/off,
	/// appear ongoing/once, ground/air and the four work slots. Those classes tell the kinds apart
	/// through m_Type.
	/// </summary>
	public static TableInfo[] CONDITION_CLASS = {
		new TableInfo("無し",								typeof(appGambitCondition_None),				0),
		new TableInfo("N秒後",							typeof(appGambitCondition_Timer),				0),
		new TableInfo("N秒間隔",							typeof(appGambitCondition_TimerRepeat),			0),
		new TableInfo("Xが表示中",						typeof(appGambitCondition_ObjectDisp),			0),
		new TableInfo("Xが非表示中",						typeof(appGambitCondition_ObjectDisp),			0),
		new TableInfo("Xが攻撃",							typeof(appGambitCondition_ObjectAttack),		0),
		new TableInfo("Xがダメージ",						typeof(appGambitCondition_ObjectDamage),		0),
		new TableInfo("Xが死亡",							typeof(appGambitCondition_ObjectDead),			0),
		new TableInfo("Xが出現(継続)",					typeof(appGambitCondition_ObjectAppear),		0),
		new TableInfo("Xが出現(一度のみ)",				typeof(appGambitCondition_ObjectAppear),		0),
		new TableInfo("XのライフN以上",					typeof(appGambitCondition_ObjectLifeGreater),	0),
		new TableInfo("XのライフN未満",					typeof(appGambitCondition_ObjectLifeLess),		0),
		new TableInfo("Xとの距離N以上",					typeof(appGambitCondition_ObjectPosGreater),	0),
		new TableInfo("Xとの距離N未満",					typeof(appGambitCondition_ObjectPosLess),		0),
		new TableInfo("Xとの高さN以上",					typeof(appGambitCondition_ObjectPosHigher),		0),
		new TableInfo("Xとの高さN未満",					typeof(appGambitCondition_ObjectPosLower),		0),
		new TableInfo("Xの攻撃範囲に敵がいる",			typeof(appGambitCondition_ObjectAttackRangeIn),	0),
		new TableInfo("Xの攻撃範囲に敵がいない",			typeof(appGambitCondition_ObjectAttackRangeOut),0),
		new TableInfo("Xが地上モード",					typeof(appGambitCondition_ObjectMoveMode),		0),
		new TableInfo("Xが飛行モード",					typeof(appGambitCondition_ObjectMoveMode),		0),
		new TableInfo("XのステータスNがON",				typeof(appGambitCondition_ObjectState),			0),
		new TableInfo("XのステータスNがOFF",				typeof(appGambitCondition_ObjectState),			0),
		new TableInfo("Xジェネレータから出現する敵数N未満",	typeof(appGambitCondition_GeneratorNumLess),	0),
		new TableInfo("Xジェネレータから出現する敵数N以上",	typeof(appGambitCondition_GeneratorNumGreater),	0),
		new TableInfo("Xジェネレータから出現する敵数最大",	typeof(appGambitCondition_GeneratorNumMax),		0),
		new TableInfo("プレイヤーとの距離N以上",			typeof(appGambitCondition_PlayerPosGreater),	0),
		new TableInfo("プレイヤーとの距離N未満",			typeof(appGambitCondition_PlayerPosLess),		0),
		new TableInfo("プレイヤーとの高さの差N以上",		typeof(appGambitCondition_PlayerPosHigher),		0),
		new TableInfo("プレイヤーとの高さの差N未満",		typeof(appGambitCondition_PlayerPosLower),		0),
		new TableInfo("プレイヤーとの距離カメラ範囲+N未満",	typeof(appGambitCondition_PlayerPosLessCam),	0),
		new TableInfo("プレイヤーが自身の左側",			typeof(appGambitCondition_PlayerPosDirc),		0),
		new TableInfo("プレイヤーが自身の右側",			typeof(appGambitCondition_PlayerPosDirc),		0),
		new TableInfo("プレイヤーのライフN%以上",			typeof(appGambitCondition_PlayerLifeGreater),	0),
		new TableInfo("プレイヤーのライフN%未満",			typeof(appGambitCondition_PlayerLifeLess),		0),
		new TableInfo("Xの残弾がN",						typeof(appGambitCondition_GimmickLauncherLeftBullet),	0),
		new TableInfo("左端との距離N以上",				typeof(appGambitCondition_EdgeLeftDistance),		0),
		new TableInfo("右端との距離N以上",				typeof(appGambitCondition_EdgeRightDistance),		0),
		new TableInfo("XのアクションＮが始まったら",		typeof(appGambitCondition_ObjectActionBegin),		0),
		new TableInfo("XのアクションＮが終ったら",		typeof(appGambitCondition_ObjectActionEnd),			0),
		new TableInfo("ボスの凶暴値がMAX",				typeof(appGambitCondition_BossBerserkMax),			0),
		new TableInfo("N％の確率で",						typeof(appGambitCondition_Probability),				0),
		new TableInfo("N秒間ずっと",						typeof(appGambitCondition_TimerWhile),				0),
		new TableInfo("左端との距離N未満",				typeof(appGambitCondition_EdgeLeftDistanceLesser),	0),
		new TableInfo("右端との距離N未満",				typeof(appGambitCondition_EdgeRightDistanceLesser),	0),
		new TableInfo("ニュートラルなら",					typeof(appGambitCondition_ObjectNeutral),			0),
		new TableInfo("ニュートラルでないなら",			typeof(appGambitCondition_ObjectNotNeutral),		0),
		new TableInfo("Xの高さがN以上",					typeof(appGambitCondition_ObjectPosHigherAbs),		0),
		new TableInfo("Xの高さがN未満",					typeof(appGambitCondition_ObjectPosLowerAbs),		0),
		new TableInfo("Xの高さが地面からN以上",			typeof(appGambitCondition_ObjectPosHigherGround),	0),
		new TableInfo("Xの高さが地面からN未満",			typeof(appGambitCondition_ObjectPosLowerGround),	0),
		new TableInfo("XのアニメーションがNなら",			typeof(appGambitCondition_ObjectAnim),				0),
		new TableInfo("ボスのモードがNなら",              typeof(appGambitCondition_BossBattleModeCheck),       0),
		new TableInfo("ワーク１の値がNなら",              typeof(appGambitCondition_Work),       0),
		new TableInfo("ワーク２の値がNなら",              typeof(appGambitCondition_Work),       0),
		new TableInfo("ワーク３の値がNなら",              typeof(appGambitCondition_Work),       0),
		new TableInfo("ワーク４の値がNなら",              typeof(appGambitCondition_Work),       0),
	};

	/// <summary>
	/// Gambit that created this condition; GetElementIndex and ObjectAppear's one-shot reset go
	/// through it.
	/// </summary>
	protected appGambit						m_Owner;
	/// <summary>
	/// Element of the owning gambit, captured once in Initialize; the Find helpers search relative
	/// to it.
	/// </summary>
	protected appObjectElement				m_Element;
	protected appGambitCondition.Type		m_Type;
	/// <summary>
	/// Backing state for the base enabled property; in the subclasses shown it is set by Update in
	/// ObjectAppear and cleared by their Reset overrides.
	/// </summary>
	protected bool							m_Enabled;

	public virtual bool	enabled	{ get { return m_Enabled; } }

	/// <summary>
	/// Example: Type.SEC_REPEAT has value 2, so the third row is used and an
	/// appGambitCondition_TimerRepeat is built with its public parameterless constructor. A value
	/// outside the table throws IndexOutOfRangeException.
	/// </summary>
	public static appGambitCondition CreateCondition(appGambit	gambit, appGambitCondition.Type condType)
	{
		appGambitCondition.TableInfo	tbl = CONDITION_CLASS[(int)condType];

		if(tbl.type != null){
			appGambitCondition	a = Activator.CreateInstance(tbl.type) as appGambitCondition;
			if(a != null){
				a.Initialize(gambit, condType, tbl);
				return a;
			}
		}

		// Fallback when the row has no class or the instance is not a condition: a None condition
		// tagged Type.NONE with an empty TableInfo, so the caller never receives null.
		appGambitCondition_None	none = new appGambitCondition_None();
		none.Initialize(gambit, Type.NONE, default(appGambitCondition.TableInfo));
		return none;
	}

	/**
	 * 中断モーション取得
	 */
	public static sysActionGroupController.ActionGroupParam GetInterruptActGrp(appObject obj)
	{
		sysActionGroupController.ActionGroupParam	act_grp = null;

		// GetComponentInChildren also checks obj itself, and returns null when no action group
		// behaviour exists; the result is then null as well.
		sysActionGroupBehaviour	actBehaviour = obj.GetComponentInChildren<sysActionGroupBehaviour>();
		if( actBehaviour != null ){
			sysActionGroupController	actController = actBehaviour.Controller;
			if(actController != null){
				act_grp = actController.InterruptActGrp;
			}
		}

		return	act_grp;
	}

	/// <summary>
	/// gambit must be non-null, because its element is read immediately; the base ignores info.
	/// </summary>
	public virtual void Initialize(appGambit	gambit, appGambitCondition.Type	type, appGambitCondition.TableInfo info)
	{
		m_Owner   = gambit;
		m_Element = gambit.GetElement();
		m_Type    = type;
	}
	public virtual void Reset() {}
	public virtual void Copy(appGambitCondition src) {}
	public virtual void Release() {}

	/// <summary>
	/// The base accepts every element and returns true; ObjectAppear's override returns false once
	/// its target matches, which its own comment marks as the end of the search.
	/// </summary>
	public virtual bool Update(appObjectElement element)
	{
		return true;
	}
	public virtual void UpdateValue()
	{
	}
	/// <summary>
	/// Zero by default; only timer-style conditions have a meaningful time to report.
	/// </summary>
	public virtual float TimeValue
	{
		get { return 0.0f; }
	}

	public appGambitCondition.Type	GetConditionType() { return m_Type; }
	public appGambit				GetOwner() { return m_Owner; }
	public appObjectElement			GetElement() { return m_Element; }
	/// <summary>
	/// Reads the index through the owner rather than the cached m_Element, and returns -1 when no
	/// owner is set.
	/// </summary>
	public int GetElementIndex() { return m_Owner != null ? m_Owner.GetElement().GetIndex() : -1; }

	/// <summary>
	/// No-op setters; each subclass overrides only the one matching the value it stores, so calling
	/// the wrong one is silently ignored.
	/// </summary>
	public virtual void SetValueReset(float value) {}
	public virtual void SetValueIndex(int index) {}
	public virtual void SetValueInt(int value) {}
	public virtual void SetValueFloat(float value) {}
	public virtual void SetValueString(string value) {}

	/// <summary>
	/// Team and area lookups are both scoped through this condition's own element and return null
	/// when it has none.
	/// </summary>
	public appObjectElement FindTeamElement(string guid)
	{
		appObjectElement	element = GetElement();
		if(element != null){
			return element.FindTeamElement(guid);
		}
		return null;
	}
	public appObjectElement FindTeamElement(int index)
	{
		appObjectElement	element = GetElement();
		if(element != null){
			return element.FindTeamElement(index);
		}
		return null;
	}

	public appObjectElement FindAreaElement(string guid)
	{
		appObjectElement	element = GetElement();
		if(element != null){
			return element.FindAreaElement(guid);
		}
		return null;
	}
	public appObjectElement FindAreaElement(int index)
	{
		appObjectElement	element = GetElement();
		if(element != null){
			return element.FindAreaElement(index);
		}
		return null;
	}

	/// <summary>
	/// The kind is written as the enum member's name, not its number, so the stored text depends on
	/// member names.
	/// </summary>
	public virtual sysJson Encode()
	{
		sysJson	json = new sysJson(sysJson.Type.OBJECT);

		json.AddField("type", m_Type.ToString());

		return json;
	}
	/// <summary>
	/// The base stores nothing beyond the type, so there is nothing to read back here.
	/// </summary>
	public virtual void Decode(IDictionary json)
	{
		if(json == null || json.Count == 0){
			return;
		}
	}
}
