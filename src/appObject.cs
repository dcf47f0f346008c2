/*
 * Base MonoBehaviour for battle objects such as characters and gimmicks; it wraps an
 * appObjectElement that holds position, life, team, options and data, and most getters forward to
 * it, so Initialize(element) must run before anything else. Each frame Update ticks conditions,
 * slow motion, hit stop and invincibility, fires attacks, applies queued damage and heal messages,
 * runs gambit scripts and AI, then steps the state machine and action controller and integrates
 * movement against stage geometry. LateUpdate then advances animation and writes the transform,
 * hit shapes, colour flashes and UI. Damage and healing are never applied by the sender:
 * SendDamage and SendRecover only queue messages that the receiver resolves on its own frame in
 * UpdateDamage. The object moves through states init, load, setup and idle, and StateSetup_End is
 * where components, animation, hits, parameters, actions and sound are wired up and m_Valid is
 * set.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("Scripts/Objects/Common/appObject")]
public class appObject : sysMonoBehaviour
{
	/// <summary>
	/// Index into m_Clips, which AddAudoiClip allocates with four slots, one for each value before
	/// MAX; PlayVOICE falls back to a name from the sound data when a slot is empty.
	/// </summary>
	public enum Sound
	{
		VOICE_DMG,
		VOICE_WIN,
		VOICE_SS,
		VOICE_REV,
		MAX
	}

	/// <summary>
	/// Also an index into m_Effects, which has 22 slots, one for each value before MAX. The
	/// CreateEffect_* helpers write to the slot that matches their kind (CreateEffect_Heal to 1,
	/// CreateEffect_Hit to 2, and so on up to CreateEffect_GuardLvUp at 11). Animation events name
	/// a value as text, which GetEffectType parses.
	/// </summary>
	public enum Effect
	{
		NONE,
		HEAL,
		HIT,
		GUARD,
		JUSTGUARD,
		PLAYER_MARK,
		ATTACK,
		ATTACK_TRAIL,
		FOOT_SMOKE,
		DASH,
		CHANCE,
		GUARD_LVUP,
		ANM1,
		ANM2,
		ANM3,
		ANM4,
		ANM5,
		ANM6,
		ANM7,
		ANM8,
		ANM9,
		ANM10,
		MAX
	}

	/// <summary>
	/// LIFE and ANGER amounts are fractions that OnRecoverValue multiplies by GetLifeMax or
	/// GetAngerMax; the _FIX variants are used as absolute amounts.
	/// </summary>
	public enum RecoverType
	{
		LIFE,
		LIFE_FIX,
		ANGER,
		ANGER_FIX
	}

	public enum Type
	{
		NONE,
		CHARA,
		GIMMICK,
		STAGE,
		STAGE_FAR,
		STAGE_ACCE,
		MAX
	}

	public enum Side
	{
		NONE,
		ALLY,
		ENEMY
	}

	/// <summary>
	/// GROUND and WALKABLE are aliases with the same underlying value as DEFAULT, so all three
	/// compare equal.
	/// </summary>
	public enum MoveType
	{
		DEFAULT,
		FIXATION,
		GROUND = DEFAULT,	// 地上
		WALKABLE = DEFAULT	// 歩行
	}

	/// <summary>
	/// Written to the element through SetOperationType; RequestAction sets STOP when a gambit
	/// coroutine asks for the idle action.
	/// </summary>
	public enum OperationType
	{
		MOVE_LEFT,
		MOVE_RIGHT,
		DASH_LEFT,
		DASH_RIGHT,
		BACKSTEP,
		ATTACK_1,
		ATTACK_2,
		ATTACK_3,
		CHARGE,
		GUARD,
		JUMP,
		STOP,
		NONE
	}

	/// <summary>
	/// State for one run of the colour flash (SelectStateFlush) or the edit highlight
	/// (SelectStateEditor): proc is the step (0 start, 10 running, 20 finish), time is accumulated
	/// by the caller, selectTimeMax is the length of one cycle and colorName is the shader colour
	/// property that is written.
	/// </summary>
	protected class ColorParam
	{
		public bool req;

		public float time;

		public int proc;

		public string shaderName;

		public string colorName;

		public Color selectColor;

		public float selectTimeMax;
	}

	public enum DamageType
	{
		NORMAL,
		CONDITION,
		JUMP,
		CRITICAL,
		ANGER,
		DASH,
		JUMPCOMBO
	}

	/// <summary>
	/// One frame of the explicit stack GambitCoroutine uses to walk nested gambit params: the
	/// parent param and the index of the child it descended into, so the walk can resume at i + 1
	/// after popping.
	/// </summary>
	private class ParamStack
	{
		internal appGambit.Param gambit;

		internal int i;

		internal ParamStack(appGambit.Param gb, int id)
		{
			this.gambit = gb;
			this.i = id;
		}
	}

	public class DamageMessage
	{
		/// <summary>
		/// One damage component of a message: pow is the damage of a single hit, already divided by
		/// the hit count, and hitNum counts the hits applied so far against dmg.num.
		/// </summary>
		public class Param
		{
			public appAttackParam.Damage dmg;

			public int hitNum;

			public float pow;

			/// <summary>
			/// pow is the sender's attack times dmg.rate, using GetAtkGimmick when the target is a
			/// gimmick; with no sender it is a flat 1 without the rate. It is then split across the
			/// hits: attack 120, rate 1.5, num 3 gives 180 / 3 = 60 per hit. A num of 0 or less
			/// leaves pow undivided.
			/// </summary>
			public Param(appObject target, appObject sender, appAttackParam.Damage _dmg)
			{
				this.dmg = _dmg;
				this.hitNum = 0;
				if (sender != null)
				{
					this.pow = ((!target.isGimmick) ? sender.GetAtk() : sender.GetAtkGimmick()) * this.dmg.rate;
				}
				else
				{
					this.pow = 1f;
				}
				if (this.dmg.num > 0)
				{
					this.pow *= 1f / (float)this.dmg.num;
				}
			}

			/// <summary>
			/// Same split as above, but a caller-given power replaces the sender's attack: _pow 90,
			/// rate 1, num 2 gives 45 per hit.
			/// </summary>
			public Param(appObject target, float _pow, appAttackParam.Damage _dmg)
			{
				this.dmg = _dmg;
				this.hitNum = 0;
				this.pow = _pow * this.dmg.rate;
				if (this.dmg.num > 0)
				{
					this.pow *= 1f / (float)this.dmg.num;
				}
			}
		}

		public appObject.DamageType type;

		public appObject sender;

		public appObject.HitWork work;

		public Vector3 pos;

		public Vector3 vct;

		/// <summary>
		/// Every constructor builds a one-entry array, so activeNo goes from 0 to 1 and the message
		/// then turns invalid.
		/// </summary>
		public appObject.DamageMessage.Param[] param;

		/// <summary>
		/// Index of the param being applied; OnDamageImpl advances it once its hits are used up,
		/// and OnDamage removes the message when isValid turns false.
		/// </summary>
		public int activeNo;

		/// <summary>
		/// Time since the last hit. The constructors start it at the current interval so the first
		/// OnDamageImpl call lands a hit at once; afterwards each interval is subtracted so
		/// leftover time carries over.
		/// </summary>
		public float timer;

		/// <summary>
		/// Optional condition result passed to the target in OnDamageReaction through UpdateDamage.
		/// </summary>
		public appConditionProcessor.Result condition
		{
			get;
			set;
		}

		/// <summary>
		/// When set, OnDamageRecord adds every damaging hit from this message into the record.
		/// </summary>
		public appObject.DamageRecord damageRecord
		{
			get;
			set;
		}

		/// <summary>
		/// Power comes from the sender's attack stat. current is read on the last line because it
		/// needs param and activeNo to be set first.
		/// </summary>
		public DamageMessage(appObject target, appObject _sender, appAttackParam.Damage _dmg, Vector3 _pos, Vector3 _vct, appObject.DamageType _damageType)
		{
			this.type = _damageType;
			this.sender = _sender;
			this.pos = _pos;
			this.vct = _vct;
			this.param = new appObject.DamageMessage.Param[1];
			this.param[0] = new appObject.DamageMessage.Param(target, this.sender, _dmg);
			this.activeNo = 0;
			this.timer = this.current.dmg.interval;
		}

		/// <summary>
		/// Power is given by the caller but the sender is kept, so attribute and killer rates and
		/// sender hit stop still apply.
		/// </summary>
		public DamageMessage(appObject target, appObject _sender, float _pow, appAttackParam.Damage _dmg, Vector3 _pos, Vector3 _vct, appObject.DamageType _damageType)
		{
			this.type = _damageType;
			this.sender = _sender;
			this.pos = _pos;
			this.vct = _vct;
			this.param = new appObject.DamageMessage.Param[1];
			this.param[0] = new appObject.DamageMessage.Param(target, _pow, _dmg);
			this.activeNo = 0;
			this.timer = this.current.dmg.interval;
		}

		/// <summary>
		/// Sender-less damage: with sender null, OnDamageValue skips the local-player check and the
		/// attribute and killer rates, OnDamageReaction always shows the number, and
		/// OnDamageReactionPost gives no one sender hit stop.
		/// </summary>
		public DamageMessage(appObject target, float _pow, appAttackParam.Damage _dmg, Vector3 _pos, Vector3 _vct, appObject.DamageType _damageType)
		{
			this.type = _damageType;
			this.sender = null;
			this.pos = _pos;
			this.vct = _vct;
			this.param = new appObject.DamageMessage.Param[1];
			this.param[0] = new appObject.DamageMessage.Param(target, _pow, _dmg);
			this.activeNo = 0;
			this.timer = this.current.dmg.interval;
		}

		/// <summary>
		/// Links the message to the HitWork stored on the damage hit object that was struck; the
		/// weak and damage-rate properties below read it and fall back to neutral values when there
		/// is none.
		/// </summary>
		public void Setup(sysHitController.Result hitResult)
		{
			this.work = hitResult.obj.GetUserObject<appObject.HitWork>();
		}

		public bool isValid
		{
			get
			{
				return this.param != null && this.activeNo < this.param.Length;
			}
		}

		public appObject.DamageMessage.Param current
		{
			get
			{
				return this.param[this.activeNo];
			}
		}

		public bool isWeak
		{
			get
			{
				// True only when the struck part has a weak label that is currently active.
				return (this.work == null) ? false : this.work.isWeak;
			}
		}

		public string weakColorName
		{
			get
			{
				return (!this.isWeak) ? null : this.work.weakLabel.GetColorName();
			}
		}

		public bool hasDamageRate
		{
			get
			{
				return this.work != null;
			}
		}

		public bool isDamageRateDef
		{
			get
			{
				return (this.work == null || this.work.isDamageRateDef) ? true : this.work.isDamageRateDef;
			}
		}

		public bool isDamageRateRow
		{
			get
			{
				return this.work != null && this.work.isDamageRateRow;
			}
		}

		public bool isDamageRateHigh
		{
			get
			{
				return this.work != null && this.work.isDamageRateHigh;
			}
		}

		/// <summary>
		/// Falls back to 1 when no hit work is attached; OnDamageValue multiplies by it only when
		/// hasDamageRate is true.
		/// </summary>
		public float damageRate
		{
			get
			{
				if (this.work != null)
				{
					return this.work.damageRate;
				}
				return 1f;
			}
		}

		/// <summary>
		/// Hook for subclasses, called by OnDamageImpl after each applied hit; RemoveEvent is
		/// called when OnDamage drops the message.
		/// </summary>
		public virtual void DamageEvent(appObject target)
		{
		}

		public virtual void RemoveEvent()
		{
		}
	}

	/// <summary>
	/// Snapshot of one damage message kept for the current frame. UpdateDamage clears it before
	/// OnDamage; OnDamageReaction fills it from the first message that lands a hit and overwrites
	/// it when a reaction action is accepted; OnDamageLifeDown, OnDamageReactionPost, the AI hook
	/// and OnDeadReserve then read it.
	/// </summary>
	public class DamageMessageRegister
	{
		public appObject.DamageType type;

		public appObject sender;

		public appObject.HitWork work;

		public Vector3 pos;

		public Vector3 vct;

		public appObject.DamageMessage.Param param;

		public float damage;

		/// <summary>
		/// Clear sets param to null, so this is the "nothing recorded this frame" test.
		/// </summary>
		public bool isValid
		{
			get
			{
				return this.param != null;
			}
		}

		public bool isWeak
		{
			get
			{
				return (this.work == null) ? false : this.work.isWeak;
			}
		}

		public bool isDamageRateDef
		{
			get
			{
				return (this.work == null) ? true : this.work.isDamageRateDef;
			}
		}

		public bool isDamageRateRow
		{
			get
			{
				return this.work != null && this.work.isDamageRateRow;
			}
		}

		public bool isDamageRateHigh
		{
			get
			{
				return this.work != null && this.work.isDamageRateHigh;
			}
		}

		public void Clear()
		{
			this.sender = null;
			this.param = null;
		}

		/// <summary>
		/// Copies the message's current param, so a later change of activeNo on the message does
		/// not affect the snapshot.
		/// </summary>
		public void SetMessage(appObject.DamageMessage _msg, float _damage)
		{
			this.type = _msg.type;
			this.sender = _msg.sender;
			this.work = _msg.work;
			this.pos = _msg.pos;
			this.vct = _msg.vct;
			this.param = _msg.current;
			this.damage = _damage;
		}
	}

	/// <summary>
	/// One pending attack. SetAttackInfo fills a slot, OnAttack fires every valid slot when the
	/// animation's ATTACK event arrives, and ClearAttackInfo empties them.
	/// </summary>
	public class AttackInfo
	{
		public appObject.DamageType damageType;

		public appSpecialParam.Attack specialParam;

		public appObject.AttackParam attackParam;

		public appAttackHit attackHit;

		public Vector3 attackPos = Vector3.zero;

		public bool isValid
		{
			get
			{
				return this.attackParam != null || this.specialParam != null;
			}
		}

		public bool isNormal
		{
			get
			{
				return this.attackParam.param != null;
			}
		}

		public bool isSpecial
		{
			get
			{
				return this.specialParam != null;
			}
		}

		public void Clear()
		{
			this.damageType = appObject.DamageType.NORMAL;
			this.specialParam = null;
			this.attackParam = null;
			this.attackHit = null;
			this.attackPos = Vector3.zero;
		}
	}

	/// <summary>
	/// Pairs an attack definition with the object that owns it. When the attack fires a projectile
	/// from a named attach point, the child object is looked up once here with
	/// NGUIUtil.FindChildAll rather than on every shot.
	/// </summary>
	public class AttackParam
	{
		public readonly GameObject owner;

		public readonly appAttackParam.Attack param;

		public GameObject attachObj;

		public AttackParam(GameObject owner, appAttackParam.Attack attack)
		{
			this.owner = owner;
			this.param = attack;
			if (attack.damageProjectile.isValid && !string.IsNullOrEmpty(attack.damageProjectile.attach))
			{
				this.attachObj = NGUIUtil.FindChildAll(owner, attack.damageProjectile.attach);
			}
		}
	}

	/// <summary>
	/// Per-part data stored as the user object on damage hit objects: the weak label placed on that
	/// part and a damage multiplier parsed from the hit's user data in SetupHitWork. Below 1 counts
	/// as "Row" and above 1 as "High", which picks the damage number style in OnDamageDisp.
	/// </summary>
	public class HitWork
	{
		public appUIWeakLabel weakLabel;

		/// <summary>
		/// ObscuredFloat comes from the anti-cheat library imported above and keeps the stored
		/// value masked in memory; it still compares against plain floats in the properties below.
		/// </summary>
		public ObscuredFloat dmgRate = 1f;

		public bool isWeak
		{
			get
			{
				return this.weakLabel != null && this.weakLabel.IsActive();
			}
		}

		public string weakColorName
		{
			get
			{
				return (!this.isWeak) ? null : this.weakLabel.GetColorName();
			}
		}

		public bool isDamageRateDef
		{
			get
			{
				return this.dmgRate == 1f;
			}
		}

		public bool isDamageRateRow
		{
			get
			{
				return this.dmgRate < 1f;
			}
		}

		public bool isDamageRateHigh
		{
			get
			{
				return this.dmgRate > 1f;
			}
		}

		public float damageRate
		{
			get
			{
				return this.dmgRate;
			}
		}
	}

	/// <summary>
	/// Set as the user object on every "attack" hit object in SetupHit, so whatever the attack
	/// touches can read the attacker's weapon and range type.
	/// </summary>
	public class AttackHitWork
	{
		public appCommonParam.WeaponType weaponType = appCommonParam.WeaponType.SWORD;

		public appCommonParam.RangeType rangeType = appCommonParam.RangeType.SHORT;
	}

	/// <summary>
	/// A queued heal that OnRecover applies on the receiver's frame, either in timed chunks or all
	/// at once.
	/// </summary>
	public class RecoverMessage
	{
		public appObject.RecoverType type;

		public appObject sender;

		public float heal;

		public float interval;

		public float timeMax;

		public float timer;

		public int num;

		public bool isValid
		{
			get
			{
				return this.heal > 0f && this.timer < this.timeMax;
			}
		}

		/// <summary>
		/// Timed heal: _heal is the total, spread over _time in chunks every _interval, so _heal
		/// 0.3, _interval 1, _time 3 gives 0.1 per chunk. timer starts at _interval and num at 0,
		/// so OnRecoverImpl's threshold interval × num is already met on the first update; the
		/// message stays while timer &lt; timeMax.
		/// </summary>
		public RecoverMessage(appObject.RecoverType _type, appObject owner, appObject _sender, float _heal, float _interval, float _time)
		{
			this.type = _type;
			this.sender = _sender;
			this.heal = _heal * (_interval / _time);
			this.interval = _interval;
			this.timeMax = _time;
			this.timer = _interval;
			this.num = 0;
		}

		/// <summary>
		/// Instant heal: every timing value is zero, so OnRecoverImpl pays once on the next update,
		/// after which isValid (timer &lt; 0) is false and OnRecover removes the message.
		/// </summary>
		public RecoverMessage(appObject.RecoverType _type, appObject owner, appObject _sender, float _heal)
		{
			this.type = _type;
			this.sender = _sender;
			this.heal = _heal;
			this.interval = 0f;
			this.timeMax = 0f;
			this.timer = 0f;
			this.num = 0;
		}

		public virtual void RecoverEvent()
		{
		}

		public virtual void RemoveEvent()
		{
		}
	}

	/// <summary>
	/// Running total of damage from one special attack, shown by the special damage counter UI. It
	/// stays alive while any of its projectiles is alive or until endTime.
	/// </summary>
	public class DamageRecord
	{
		public appObject.DamageType type;

		public float total;

		public float endTime;

		/// <summary>
		/// basePos and height are set by OnDamageRecord on the first damaging hit; a height of -1
		/// marks them as not set yet.
		/// </summary>
		public Vector2 basePos = Vector2.zero;

		public float height = -1f;

		public List<appProjectile> projectiles = new List<appProjectile>();

		/// <summary>
		/// Uses Time.realtimeSinceStartup, which ignores Time.timeScale, so this object's own slow
		/// motion or hit stop does not stretch the record; null or dead projectiles do not keep it
		/// alive.
		/// </summary>
		public bool IsDead()
		{
			if (this.projectiles != null && this.projectiles.Count > 0)
			{
				foreach (appProjectile current in this.projectiles)
				{
					if (null != current && !current.IsDead())
					{
						return false;
					}
				}
			}
			return (Time.realtimeSinceStartup >= this.endTime) ? true : false;
		}
	}

	/// <summary>
	/// Read as an int from an animation event's "type" field in OnAnimationEvent_Other, so the
	/// order of these values must match the event data.
	/// </summary>
	public enum AnimtationEvent_OtherType
	{
		NONE,
		GEOHIT_ON,
		GEOHIT_OFF,
		ACTION_EVENT,
		MOVE,
		MOVE_FORWARDSTOP,
		MOVE_UPPERSTOP,
		CAMERA_SHAKE,
		REMOVE_PROJECTILE,
		DAMAGEHIT_ON,
		DAMAGEHIT_OFF,
		REQUEST_PROJECTILE_EVENT
	}

	/// <summary>
	/// Cap for the multiplier Accel builds up.
	/// </summary>
	public static float ACCEL_MAX = 2f;

	/// <summary>
	/// Default vertical acceleration, per second squared, that CalcMove adds to the upward speed;
	/// SetGravity can override it for one object.
	/// </summary>
	public static float GRAVITY = -24.525f;

	/// <summary>
	/// Default fraction used in the forward-speed deceleration; CalcMove restores it whenever
	/// forward motion stops.
	/// </summary>
	public static float MOVE_BREAK = 0.2f;

	public static int INDEX_INVALID = -1;

	public static float DAMAGE_RATE = 1f;

	public static float RECOVER_RATE = 1f;

	/// <summary>
	/// Invincibility in seconds granted after each damaging hit, during which SendDamage refuses
	/// new messages.
	/// </summary>
	public static float INVIN_TIME = 0.1f;

	protected appSelectAnimation m_SelectAnim = new appSelectAnimation();

	/// <summary>
	/// Asset request for this object's data. The "load" state waits until it is no longer busy;
	/// SetupComponent and SetupSound read from it, and Release unloads it.
	/// </summary>
	protected sysAssetLoader.RequestInfo m_LoadRequest;

	protected GameObject m_LoadObject;

	protected bool m_NoData;

	protected GameObject m_Model;

	protected Transform m_Transform;

	protected int m_DrawModelNum;

	/// <summary>
	/// Model currently drawn: one child of m_Model when the asset lists model names, otherwise
	/// m_Model itself.
	/// </summary>
	protected GameObject m_DrawModel;

	/// <summary>
	/// Children of m_Model when the asset lists model names; ChangeModel and ChangeDeadModel keep
	/// exactly the chosen one active.
	/// </summary>
	protected GameObject[] m_DrawModels;

	/// <summary>
	/// Depth used as the drawn Z; SetupDrawDepth fills it from the element only while it is still
	/// 0, so an earlier SetDrawDepth call wins.
	/// </summary>
	protected float m_DrawDepth;

	protected appObjectElement m_ElementBase;

	protected sysStateMachine m_State = new sysStateMachine();

	/// <summary>
	/// Set at the end of StateSetup_End; until then Update only advances the state machine and
	/// LateUpdate does nothing.
	/// </summary>
	protected bool m_Valid;

	/// <summary>
	/// When set, CalcMove and CheckHit return at once, so the object neither moves nor collides.
	/// </summary>
	protected bool m_FlagStatic;

	protected bool m_FlagActionPause;

	/// <summary>
	/// Death goes through two stages: m_FlagDeadReserve is set when life first reaches zero,
	/// OnDeadReserve requests m_FlagForceDead, and on a later UpdateDamage m_FlagDead is set and
	/// OnDead runs.
	/// </summary>
	protected bool m_FlagDeadReserve;

	protected bool m_FlagDead;

	protected bool m_FlagForceDead;

	protected bool m_FlagWin;

	protected bool m_FlagIgnoreGrv;

	protected sysComponentBehaviour m_Component;

	protected sysHitBehaviourAABB m_HitBox;

	protected sysHitBehaviourGeoLine m_HitGeo;

	protected sysHitGeoReceiver m_HitGeoReceiver;

	protected sysAnimation m_Animation;

	protected sysActionController m_Action;

	/// <summary>
	/// timerRate is m_TimerRate × m_TimerSlow; it scales movement in CalcMove and animation in
	/// LateUpdate.
	/// </summary>
	protected float m_TimerRate = 1f;

	protected float m_TimerSlow = 1f;

	/// <summary>
	/// Slow-motion curve: m_SlowNowTime runs from 0 to m_SlowTime, easing in until m_SlowTime_S and
	/// out after m_SlowTime_E, with m_SlowRate as the rate held in between.
	/// </summary>
	protected float m_SlowNowTime;

	protected float m_SlowTime;

	protected float m_SlowTime_S;

	protected float m_SlowTime_E;

	protected float m_SlowRate;

	protected float m_BodyRadius;

	protected float m_BodyHeight;

	protected Vector3 m_BodyOffset = Vector3.zero;

	protected appTarget m_Target = new appTarget();

	protected appAbility m_Ability = new appAbility();

	protected appCondition m_Condition = new appCondition();

	protected appDamageHit m_DamageHit = new appDamageHit();

	protected appAttackHit m_AttackHit = new appAttackHit();

	protected sysTask m_TaskDirection;

	protected bool m_OverrideGravity;

	protected float m_Gravity = appObject.GRAVITY;

	/// <summary>
	/// The *Req speeds are requests that the next CalcMove consumes; m_UpperSpeed and
	/// m_ForwardSpeed are the live speeds.
	/// </summary>
	protected float m_UpperSpeedReq;

	protected float m_UpperSpeed;

	protected float m_ForwardSpeedReq;

	protected float m_ForwardSpeed;

	/// <summary>
	/// Forward deceleration per second, worked out from the speed and m_MoveVctBreak when a forward
	/// request is consumed.
	/// </summary>
	protected float m_MoveResist;

	protected Vector3 m_MoveDirc = Vector3.zero;

	protected Vector3 m_MoveVct = Vector3.zero;

	/// <summary>
	/// When set by SetMoveVct, the next CalcMove uses m_MoveVctValue as that frame's motion,
	/// skipping gravity and speeds, and then clears it.
	/// </summary>
	protected bool m_MoveVctReq;

	protected Vector3 m_MoveVctValue = Vector3.zero;

	protected float m_MoveVctBreak = appObject.MOVE_BREAK;

	/// <summary>
	/// m_AirFlying is hovering in air mode; m_AirMoving is true while the hover is still closing a
	/// gap larger than the settle threshold.
	/// </summary>
	protected bool m_AirFlying;

	protected bool m_AirMoving;

	protected Vector3 m_DeadPos = Vector3.zero;

	/// <summary>
	/// Forces the next UpdateHit to recalculate hit shapes immediately; UpdateHit clears it
	/// afterwards.
	/// </summary>
	protected bool m_HitUpdateForce;

	protected bool m_HitCheckAttack;

	protected bool m_HitCheckWall;

	protected bool m_HitCheckFloor;

	protected sysHitObject.Result m_WallHit = default(sysHitObject.Result);

	protected sysHitObject.Result m_FloorHit = default(sysHitObject.Result);

	/// <summary>
	/// Freeze flags let CheckHit skip wall or floor probes while nothing moves: a missed wall probe
	/// or a landing sets them, and motion, SetPos or the SetHitCheck* calls clear them.
	/// </summary>
	protected bool m_WallFreeze;

	protected bool m_FloorFreeze;

	protected bool m_HitStopEnable;

	protected float m_HitStopTime;

	protected bool m_InvinEnable;

	protected float m_InvinTime;

	protected float m_Accel = 1f;

	/// <summary>
	/// Explicit recursion stack for GambitCoroutine's walk over nested params; cleared whenever the
	/// coroutine restarts.
	/// </summary>
	private Stack<appObject.ParamStack> m_ParamStack = new Stack<appObject.ParamStack>();

	/// <summary>
	/// Iterator advanced one step per UpdateGambit while coroutine mode is on; null means the
	/// element chooses commands itself.
	/// </summary>
	private IEnumerator m_GambitCoroutine;

	/// <summary>
	/// Commands picked for this frame; UpdateGambit executes them and then sets the list back to
	/// null.
	/// </summary>
	private List<appGambitCommand> m_CommandList;

	private bool isGambitCoroutineRestart;

	/// <summary>
	/// The leaf param whose condition type is OBJECT_DEAD, found by CheckGambitCoroutine; its
	/// commands replace the coroutine's pick in frames where it is enabled and no restart happens.
	/// </summary>
	private appGambit.Param m_GambitDead;

	/// <summary>
	/// Attack ids used as keys into m_AttackParams.
	/// </summary>
	public static string ATTACKID = "default";

	public static string ATTACKID_JUMP = "jumpatk";

	public static string ATTACKID_CHARGE = "charge";

	public static string ATTACKID_CRITICAL = "critical";

	public static string ATTACKID_ANGER = "anger";

	public static string ATTACKID_GUARD_COUNTER = "guard_counter";

	public static string ATTACKID_BACKSTEP = "backstep";

	/// <summary>
	/// Keyed by attack name from the object's parameter data; SetupAttackParam logs and skips
	/// duplicate names, so the first definition wins.
	/// </summary>
	protected Dictionary<string, appObject.AttackParam> m_AttackParams = new Dictionary<string, appObject.AttackParam>();

	/// <summary>
	/// Slots fired by OnAttack; InitializeAttack creates one and SetAttackInfo grows the array as
	/// needed.
	/// </summary>
	protected appObject.AttackInfo[] m_AttackInfo;

	protected float m_AttackWaitTime;

	protected int m_AttackCombo = 1;

	protected appProjectile m_Projectile;

	protected sysShaker m_Shaker = new sysShaker();

	protected List<appObject.RecoverMessage> m_RecoverMessages = new List<appObject.RecoverMessage>();

	protected List<appObject.DamageMessage> m_DamageMessages = new List<appObject.DamageMessage>();

	protected appObject.DamageMessageRegister m_DamageMessageReg = new appObject.DamageMessageRegister();

	protected appObject m_DeadSender;

	protected appObject.DamageType m_DeadDamageType;

	/// <summary>
	/// One slot per Effect value, holding the last effect created of that kind.
	/// </summary>
	private sysEffect[] m_Effects = new sysEffect[22];

	protected appObject.ColorParam m_SelectEdit;

	/// <summary>
	/// Active damage flashes; UpdateSelect advances them and drops each one once SelectStateFlush
	/// reports it has finished.
	/// </summary>
	protected List<appObject.ColorParam> m_FlushColor = new List<appObject.ColorParam>();

	/// <summary>
	/// Material instances of the drawn model, gathered by SetupMaterial or ChangeShader; the
	/// SetShader* methods write to every entry.
	/// </summary>
	protected List<Material> m_Materials = new List<Material>();

	private AudioClip[] m_Clips;

	private Dictionary<string, AudioClip> m_ClipDict;

	/// <summary>
	/// Index of the active weak label in m_WeakLabels; -1 until CreateUiWeakLabel picks one.
	/// </summary>
	protected int m_WeakId = -1;

	protected appUIWeakLabel[] m_WeakLabels;

	protected appUIGauge m_LifeGauge;

	protected appUICountText m_AttackCount;

	protected appUISpecialDamageCount m_DamageCounter;

	/// <summary>
	/// Countdown shown before an attack: elapsed time, how many seconds are displayed, when the
	/// display starts and the offset taken from the data.
	/// </summary>
	protected float m_CountdownElapse;

	protected float m_CountdownDispTime = 3f;

	protected float m_CountdownStartTime = 1f;

	protected float m_CountdownOffsetTime = 0.5f;

	protected bool m_CountDownEnabled;

	protected bool m_IsDispCountdown;

	public bool isGambitInitialized
	{
		get;
		set;
	}

	public bool isGambitCoroutine
	{
		get;
		set;
	}

	/// <summary>
	/// Seconds left on the countdown, rounded up. With display 3 and start 1: elapsed 3.2 gives
	/// ceil(3 − 2.2) = 1, while elapsed 0.5 gives 4, above 3, so UpdateAttackCount keeps it hidden.
	/// </summary>
	protected float dispTime
	{
		get
		{
			return Mathf.CeilToInt(this.m_CountdownDispTime - (this.m_CountdownElapse - this.m_CountdownStartTime));
		}
	}

	/// <summary>
	/// Subclasses override these two names; the base returns empty strings.
	/// </summary>
	public virtual string NODATA_FILE
	{
		get
		{
			return string.Empty;
		}
	}

	public virtual string NODATA_OBJECT
	{
		get
		{
			return string.Empty;
		}
	}

	public virtual bool isValid
	{
		get
		{
			return this.m_Valid;
		}
	}

	/// <summary>
	/// False when the element has the hide option. Such objects skip gravity, drops, gambits and
	/// action requests, and are destroyed instead of dropping items when they die.
	/// </summary>
	public virtual bool isEnableDisp
	{
		get
		{
			return !this.m_ElementBase.IsOption(appObjectElement.OPTION_HIDE);
		}
	}

	public virtual sysValueList valueList
	{
		get
		{
			return null;
		}
	}

	public appObjectElement elementBase
	{
		get
		{
			return this.m_ElementBase;
		}
	}

	/// <summary>
	/// Combined rate used by CalcMove and animation; 1 unless a subclass changes m_TimerRate or
	/// UpdateSlow is inside a slow window.
	/// </summary>
	public float timerRate
	{
		get
		{
			return this.m_TimerRate * this.m_TimerSlow;
		}
	}

	public sysHitGeoReceiver hitGeoReceiver
	{
		get
		{
			return this.m_HitGeoReceiver;
		}
	}

	public sysAnimation animation
	{
		get
		{
			return this.m_Animation;
		}
	}

	public sysActionController action
	{
		get
		{
			return this.m_Action;
		}
	}

	public appTarget target
	{
		get
		{
			return this.m_Target;
		}
	}

	public appAbility ability
	{
		get
		{
			return this.m_Ability;
		}
	}

	public appCondition condition
	{
		get
		{
			return this.m_Condition;
		}
	}

	public appDamageHit damageHit
	{
		get
		{
			return this.m_DamageHit;
		}
	}

	public appAttackHit attackHit
	{
		get
		{
			return this.m_AttackHit;
		}
	}

	public virtual bool isLocalObject
	{
		get
		{
			return this.m_ElementBase.IsLocalTeam();
		}
	}

	public bool isAlly
	{
		get
		{
			return this.m_ElementBase.isAlly;
		}
	}

	public bool isEnemy
	{
		get
		{
			return this.m_ElementBase.isEnemy;
		}
	}

	public bool isChara
	{
		get
		{
			return this.m_ElementBase.isChara;
		}
	}

	public bool isGimmick
	{
		get
		{
			return this.m_ElementBase.isGimmick;
		}
	}

	public virtual bool isStage
	{
		get
		{
			return false;
		}
	}

	public virtual bool isStageFar
	{
		get
		{
			return false;
		}
	}

	public virtual bool isStageAccessory
	{
		get
		{
			return false;
		}
	}

	public bool isGroundMode
	{
		get
		{
			return this.m_ElementBase.isGroundMode;
		}
	}

	public bool isAirMode
	{
		get
		{
			return this.m_ElementBase.isAirMode;
		}
	}

	public bool isAirFlying
	{
		get
		{
			return this.m_AirFlying;
		}
	}

	/// <summary>
	/// True once the hover has settled, that is once CalcMove's vertical step fell to 0.025 or
	/// less.
	/// </summary>
	public bool isAirWait
	{
		get
		{
			return !this.m_AirMoving;
		}
	}

	public sysShaker shaker
	{
		get
		{
			return this.m_Shaker;
		}
	}

	public sysRandom Random
	{
		get
		{
			return this.m_ElementBase.Random;
		}
	}

	public bool isEditFreeze
	{
		get
		{
			return this.m_ElementBase.isEditFreeze;
		}
	}

	/// <summary>
	/// Caches the transform once; LateUpdateTransform writes to it every frame.
	/// </summary>
	protected virtual void Awake()
	{
		this.m_Transform = base.transform;
	}

	/// <summary>
	/// The element is stored first because the initializers and callbacks read it. The state
	/// callbacks are registered before Reset("init"), so the first Update runs StateInit, which
	/// asks for "load". InitializeMulti runs only while appPhotonManager reports a connection.
	/// </summary>
	public virtual bool Initialize(appObjectElement element)
	{
		base.Initialize();
		this.m_ElementBase = element;
		this.m_Target.Initialize();
		this.m_DamageHit.Initialize();
		this.m_AttackHit.Initialize();
		this.SetAttackHitEnable(false);
		this.SetHitCheckGeo(false);
		this.m_State.SetChangeCallback(new sysStateMachine.StateMethod(this.StateChange));
		this.m_State.AddState("init", null, new sysStateMachine.StateMethod(this.StateInit), null);
		this.m_State.AddState("idle", new sysStateMachine.StateMethod(this.StateIdle_Begin), new sysStateMachine.StateMethod(this.StateIdle), new sysStateMachine.StateMethod(this.StateIdle_End));
		this.m_State.AddState("load", new sysStateMachine.StateMethod(this.StateLoad_Begin), new sysStateMachine.StateMethod(this.StateLoad), new sysStateMachine.StateMethod(this.StateLoad_End));
		this.m_State.AddState("setup", new sysStateMachine.StateMethod(this.StateSetup_Begin), new sysStateMachine.StateMethod(this.StateSetup), new sysStateMachine.StateMethod(this.StateSetup_End));
		this.InitializeParam();
		this.InitializeAbility();
		this.InitializeCondition();
		this.InitializeAttack();
		this.InitializeDamage();
		this.InitializeEffect();
		this.InitializeSelect();
		this.InitializeSound();
		if (appPhotonManager.IsConnected())
		{
			this.InitializeMulti();
		}
		this.m_State.Reset("init");
		return true;
	}

	/// <summary>
	/// This overload passes a null element, so it only suits subclasses that do not read
	/// m_ElementBase during setup.
	/// </summary>
	public virtual bool Initialize(string id)
	{
		appObjectElement element = null;
		return this.Initialize(element);
	}

	public virtual void InitializeMulti()
	{
	}

	/// <summary>
	/// Subsystems are released before the element they read; the loaded asset reference is dropped
	/// and the load request unloaded just before the base class release.
	/// </summary>
	public override void Release()
	{
		this.ReleaseSound();
		this.ReleaseSelect();
		this.ReleaseEffect();
		this.ReleaseCondition();
		this.ReleaseAttack();
		this.ReleaseDamage();
		this.ReleaseAction();
		this.ReleaseHit();
		this.ReleaseUi();
		if (this.m_ElementBase != null)
		{
			this.m_ElementBase.Release();
		}
		this.m_LoadObject = null;
		if (this.m_LoadRequest != null)
		{
			this.m_LoadRequest.Unload();
			this.m_LoadRequest = null;
		}
		base.Release();
	}

	/// <summary>
	/// Per-frame order: direction task, conditions, slow, hit stop, invincibility, attacks, queued
	/// damage and heals, gambits, interrupts and AI, state machine, actions, shaker, then movement
	/// and collision. Movement comes last so it uses the speeds everything above has requested this
	/// frame.
	/// </summary>
	protected virtual void Update()
	{
		if (!base.isInitialized)
		{
			return;
		}
		if (base.isPaused)
		{
			this.OnPaused();
			return;
		}
		// The direction task is stepped here; once its Update returns false it is dropped. While
		// it exists IsDirection is true, which holds back death checks and multiplayer input.
		if (this.m_TaskDirection != null && !this.m_TaskDirection.Update())
		{
			this.m_TaskDirection = null;
		}
		// An object that is not yet valid or not under control only advances the state machine;
		// this is how load and setup progress before m_Valid is set.
		if (!this.isValid || !this.m_ElementBase.IsCtrl())
		{
			this.m_State.Update();
			return;
		}
		// Conditions stop ticking while actions are paused, so their remaining time is kept.
		this.m_Condition.Update((!this.IsActionPause()) ? sysTimerManager.DeltaTime : 0f);
		this.UpdateSlow();
		// During hit stop, attacks, movement and collision are skipped and the action controller
		// is told, but damage, gambits and AI still run.
		bool isHitStop = this.UpdateHitStop();
		this.UpdateInvin();
		if (!isHitStop)
		{
			this.UpdateAttack();
		}
		this.UpdateDamage();
		this.UpdateGambit();
		if (!this.IsDead())
		{
			this.InterruptAction();
			if (!this.IsActionPause())
			{
				this.UpdateAi();
			}
		}
		this.m_State.Update();
		if (this.m_Action != null)
		{
			this.m_Action.Update(isHitStop);
		}
		this.m_Shaker.Update();
		if (!isHitStop && this.m_ElementBase.IsCtrl())
		{
			// CalcMove builds m_MoveVct and CheckHit consumes it, so this order must stay.
			this.CalcMove();
			this.CheckHit();
		}
	}

	/// <summary>
	/// Runs after every Update, so the transform and hit shapes reflect this frame's final
	/// position; hidden objects only update the transform.
	/// </summary>
	protected virtual void LateUpdate()
	{
		if (!base.isInitialized || base.isPaused || !this.isValid)
		{
			return;
		}
		if (!this.isEnableDisp)
		{
			this.LateUpdateTransform();
			return;
		}
		Vector3 pos = this.m_ElementBase.GetPos();
		// Falling below y = -100 counts as death; SetForceDead makes the next UpdateDamage kill
		// the object.
		if (this.IsAlive() && pos.y < -100f)
		{
			this.SetForceDead(true);
		}
		// Animation freezes during hit stop and otherwise advances at the slowed or boosted
		// timerRate.
		if (!this.IsHitStop() && this.m_Animation != null)
		{
			this.m_Animation.Update(this.timerRate);
		}
		this.LateUpdateTransform();
		this.UpdateHit(false);
		this.UpdateSelect();
		this.LateUpdateImpl();
		this.LateUpdateUi();
	}

	/// <summary>
	/// Places the transform at the element position plus offset, minus the damage shake; Z is
	/// replaced by the draw depth, and the selection pop animation scales the facing-aware draw
	/// scale.
	/// </summary>
	protected virtual void LateUpdateTransform()
	{
		Vector3 pos = this.m_ElementBase.GetPos();
		Vector3 drawScl = this.GetDrawScl();
		pos.z = this.GetDrawDepth();
		if (!this.m_SelectAnim.isEndAnim)
		{
			drawScl = Vector3.Scale(this.m_SelectAnim.Scale, drawScl);
		}
		this.m_Transform.localPosition = pos + this.m_ElementBase.GetOffset() - this.m_Shaker.offset;
		this.m_Transform.localScale = drawScl;
	}

	protected virtual void LateUpdateImpl()
	{
	}

	/// <summary>
	/// Builds this frame's displacement m_MoveVct from gravity, hover, jump requests and forward
	/// speed; CheckHit then resolves it against geometry. Both speeds are per second and are
	/// multiplied by the scaled delta.
	/// </summary>
	public virtual void CalcMove()
	{
		if (this.m_FlagStatic)
		{
			return;
		}
		// A one-shot vector from SetMoveVct replaces everything below for exactly this frame and
		// lifts the freeze flags so collision is re-run.
		if (this.m_MoveVctReq)
		{
			this.m_WallFreeze = false;
			this.m_FloorFreeze = false;
			this.m_MoveVctReq = false;
			this.m_MoveVct = this.m_MoveVctValue;
			this.m_MoveVctValue = Vector3.zero;
			return;
		}
		float delta = sysTimerManager.DeltaTime * this.timerRate;
		this.m_MoveVct = Vector3.zero;
		if (this.isEnableDisp && !this.m_ElementBase.IsOption(appObjectElement.OPTION_SLEEP))
		{
			bool applyGravity = false;
			// In ground mode gravity applies unless gravity is ignored, but a dead object always
			// falls.
			if (this.isGroundMode)
			{
				if (this.IsDead() || !this.IsIgnoreGrv())
				{
					applyGravity = true;
				}
			}
			else
			{
				this.m_AirMoving = false;
				if (!this.m_AirFlying)
				{
					applyGravity = true;
				}
				else
				{
					// Hovering eases toward the air position by 5% of the gap each frame: a gap of
					// 2 gives a step of 0.1 and counts as moving; a gap of 0.4 gives 0.02 and
					// counts as settled.
					Vector3 pos = this.m_ElementBase.GetPos();
					Vector3 airPos = this.GetAirPos();
					this.m_MoveVct.y = (airPos.y - pos.y) * 0.05f;
					if (Mathf.Abs(this.m_MoveVct.y) > 0.025f)
					{
						this.m_AirMoving = true;
					}
				}
			}
			if (applyGravity)
			{
				// At 60 frames per second delta is about 0.0167, so the default gravity adds about
				// −0.41 to the upward speed each frame; rain doubles this unless the object has
				// the anti-rain ability.
				float gravity = this.GetGravity();
				float gravityStep = gravity * delta;
				if (this.m_Condition.HasType(appCondition.Type.WEATHER_RAIN) && !this.m_Ability.HasType(appAbility.Type.ANTI_WEATHER_RAIN))
				{
					gravityStep *= 2f;
				}
				// A jump request replaces the current upward speed once and lifts both freezes so
				// CheckHit stops holding the object on the floor.
				if (this.m_UpperSpeedReq != 0f)
				{
					this.m_UpperSpeed = this.m_UpperSpeedReq;
					this.m_UpperSpeedReq = 0f;
					this.m_WallFreeze = false;
					this.m_FloorFreeze = false;
				}
				this.m_UpperSpeed += gravityStep;
				this.m_MoveVct.y = this.m_UpperSpeed * delta;
			}
		}
		float forwardSpeed = 0f;
		// A forward request takes its sign from m_MoveDirc.x and sets the deceleration so the
		// speed dies off fast: speed 6 with break 0.2 gives 6 × 0.8 × 60 = 288 per second. The
		// request frame moves at full speed; at 60 fps the next frame drops to 6 − 4.8 = 1.2 and
		// the one after to 0.
		if (this.m_ForwardSpeedReq != 0f)
		{
			if (this.m_MoveDirc.x > 0f)
			{
				this.m_ForwardSpeed = this.m_ForwardSpeedReq;
			}
			else
			{
				this.m_ForwardSpeed = -this.m_ForwardSpeedReq;
			}
			this.m_MoveResist = this.m_ForwardSpeed * (1f - this.m_MoveVctBreak) * 60f;
			this.m_ForwardSpeedReq = 0f;
			forwardSpeed = this.m_ForwardSpeed;
		}
		else
		{
			this.m_ForwardSpeed -= this.m_MoveResist * delta;
			// Speed is clamped to 0 once deceleration would flip its sign, so friction never
			// pushes the object backwards.
			if ((this.m_MoveResist > 0f && this.m_ForwardSpeed < 0f) || (this.m_MoveResist < 0f && this.m_ForwardSpeed > 0f))
			{
				this.m_ForwardSpeed = 0f;
			}
			forwardSpeed = this.m_ForwardSpeed;
		}
		if (Mathf.Abs(forwardSpeed) > float.Epsilon)
		{
			this.m_WallFreeze = false;
			this.m_MoveVct.x = forwardSpeed * delta;
		}
		else
		{
			// Once motion stops, the break fraction returns to the default so a later
			// SetFowardSpeed without a break value starts clean.
			this.m_ForwardSpeed = 0f;
			this.m_MoveVct.x = 0f;
			this.m_MoveVctBreak = appObject.MOVE_BREAK;
		}
	}

	/// <summary>
	/// Ray test against the "body" hit object only; false when no AABB hit behaviour was found.
	/// </summary>
	public bool IsTouch(Ray ray)
	{
		return !(this.m_HitBox == null) && this.m_HitBox.IsTouch("body", ray);
	}

	public virtual void InitializeParam()
	{
	}

	public virtual void SetupParam()
	{
		this.SetupDrawDepth();
	}

	public virtual void SetupDrawDepth()
	{
		if (this.m_DrawDepth == 0f)
		{
			this.m_DrawDepth = this.m_ElementBase.GetDepth();
		}
	}

	public virtual string GetId()
	{
		return this.m_ElementBase.GetId();
	}

	public virtual appTeam GetTeam()
	{
		return this.m_ElementBase.GetTeam();
	}

	public virtual appTeamPlayer GetPlayer()
	{
		return this.m_ElementBase.GetPlayer();
	}

	public virtual appTeamPlayer.Member GetMember()
	{
		return this.m_ElementBase.GetMember();
	}

	public virtual appTeamPlayer.Operation GetPlayerOperation()
	{
		return this.m_ElementBase.GetPlayerOperation();
	}

	public virtual appObjectLayer GetObjectLayer()
	{
		return this.m_ElementBase.GetObjectLayer();
	}

	public virtual Vector3 GetObjectLayerOffset()
	{
		return this.m_ElementBase.GetObjectLayerOffset();
	}

	public int GetIndex()
	{
		return this.m_ElementBase.GetIndex();
	}

	public virtual void SetLevel(int level)
	{
		this.m_ElementBase.SetLevel(level);
	}

	public virtual int GetLevel()
	{
		return this.m_ElementBase.GetLevel();
	}

	public virtual int GetLevelMax()
	{
		return this.m_ElementBase.GetLevelMax();
	}

	public virtual appCommonParam.RangeType GetRangeType()
	{
		return this.m_ElementBase.GetRangeType();
	}

	public virtual float GetLifeMax()
	{
		return this.m_ElementBase.GetLifeMax();
	}

	public virtual float GetAngerMax()
	{
		return 0f;
	}

	/// <summary>
	/// The condition-adjusted attack never goes below 1, so damage built from it stays positive.
	/// </summary>
	public virtual float GetAtk()
	{
		float atk = this.m_Condition.CalcValue(appCondition.Type.ATK, this.m_ElementBase.GetAtk());
		if (atk <= 1f)
		{
			atk = 1f;
		}
		return atk;
	}

	public virtual float GetAtkGimmick()
	{
		float atk = this.m_Condition.CalcValue(appCondition.Type.ATK, this.m_ElementBase.GetAtkGimmick());
		if (atk <= 1f)
		{
			atk = 1f;
		}
		return atk;
	}

	public float GetDef()
	{
		return this.m_Condition.CalcValue(appCondition.Type.DEF, this.m_ElementBase.GetDef());
	}

	public virtual float GetHeal()
	{
		return this.m_Condition.CalcValue(appCondition.Type.HEAL, this.m_ElementBase.GetHeal());
	}

	public virtual float GetJumpHeight()
	{
		return this.m_Condition.CalcValue(appCondition.Type.JUMP, 1f);
	}

	public virtual float GetAtkSpeed()
	{
		return this.m_ElementBase.GetAtkSpeed();
	}

	/// <summary>
	/// Movement speed is condition-adjusted and then slowed by rain, unless the anti-rain ability
	/// skips that second step.
	/// </summary>
	public virtual float GetMoveSpeed()
	{
		float speed = this.m_Condition.CalcValue(appCondition.Type.MOVE, this.m_ElementBase.GetMoveSpeed());
		return (!this.m_Ability.HasType(appAbility.Type.ANTI_WEATHER_RAIN)) ? this.m_Condition.CalcValue(appCondition.Type.WEATHER_RAIN, speed) : speed;
	}

	public virtual float GetAnmSpeed(float defaultValue)
	{
		return this.m_Condition.CalcValue(appCondition.Type.ANM, defaultValue);
	}

	public virtual float GetView()
	{
		return this.m_ElementBase.GetView();
	}

	public virtual appSpecialParam GetSpecialParam()
	{
		return this.m_ElementBase.paramBase.GetSpecialParam();
	}

	public virtual appCommonParam.WeaponType GetWeaponType()
	{
		return this.m_ElementBase.GetWeaponType();
	}

	/// <summary>
	/// Adds to the multiplier and caps it at ACCEL_MAX; ResetAccel, called on every damaging
	/// reaction, puts it back to 1.
	/// </summary>
	public virtual float Accel(float value)
	{
		this.m_Accel += value;
		if (this.m_Accel > appObject.ACCEL_MAX)
		{
			this.m_Accel = appObject.ACCEL_MAX;
		}
		return this.m_Accel;
	}

	/// <summary>
	/// Grows the multiplier by 0.5 per second, so steady calls every frame take it from 1 to the
	/// cap of 2 in about 2 seconds.
	/// </summary>
	public virtual float Accel()
	{
		return this.Accel(0.5f * sysTimerManager.DeltaTime);
	}

	public virtual void ResetAccel()
	{
		this.m_Accel = 1f;
	}

	/// <summary>
	/// Applies the object's JSON setting entries to m_Model. Entries keyed "Component" are built
	/// through sysComponent from the load request and named after the asset's object name, or the
	/// id when there is no asset; all other entries are added straight to the model.
	/// </summary>
	public virtual void SetupComponent()
	{
		appObjectData dataBase = this.m_ElementBase.dataBase;
		if (dataBase == null)
		{
			return;
		}
		string name = this.GetId();
		appObjectData.AssetBase asset = this.m_ElementBase.dataBase.GetAsset();
		if (asset != null)
		{
			name = asset.GetObjectName();
		}
		int settingCount = dataBase.GetSettingNum();
		for (int i = 0; i < settingCount; i++)
		{
			IDictionary setting = (IDictionary)dataBase.GetSettingData(i);
			if (MiniJSONUtil.GetSafeString(setting, "bhkey") == "Component")
			{
				if (this.m_LoadRequest != null)
				{
					IList safeList = MiniJSONUtil.GetSafeList(setting, "obj");
					if (safeList != null && safeList.Count > 0)
					{
						for (int j = 0; j < safeList.Count; j++)
						{
							sysComponent sysComponent = new sysComponent();
							sysComponent.Import((IDictionary)safeList[j]);
							sysComponent.Setup(this.m_Model, this.m_LoadRequest, name);
						}
					}
				}
				else
				{
					appDebugMenu.LogError("旧仕様でのコンポーネントロード");
				}
			}
			else
			{
				sysJsonBehaviour.AddComponent(this.m_Model, setting);
			}
		}
	}

	public virtual void InitializeAbility()
	{
		this.m_Ability.Initialize(this);
	}

	public virtual bool HasAbility(appAbility.Type type)
	{
		return this.m_Ability.HasType(type);
	}

	public virtual float[] GetAbilityValues(appAbility.Type type)
	{
		return this.m_Ability.GetValue(type);
	}

	public virtual float GetAbilityValue1(appAbility.Type type)
	{
		return this.m_Ability.GetValue1(type);
	}

	public virtual float GetAbilityValue2(appAbility.Type type)
	{
		return this.m_Ability.GetValue2(type);
	}

	/// <summary>
	/// Only visible, awake, default-layer objects with drop data can drop; the drop-disable option
	/// is ignored when the drop-fix option is also set.
	/// </summary>
	public virtual void CreateDropItem(appCommonParam.DropType dropType)
	{
		if (!this.IsDefaultLayer())
		{
			return;
		}
		if (!this.isEnableDisp || this.m_ElementBase.IsOption(appObjectElement.OPTION_SLEEP))
		{
			return;
		}
		if (!this.m_ElementBase.IsOption(appObjectElement.OPTION_DROPFIX) && this.m_ElementBase.IsOption(appObjectElement.OPTION_DROPDISABLE))
		{
			return;
		}
		if (this.elementBase.dropBase == null)
		{
			return;
		}
		bool doDrop = false;
		if (dropType == appCommonParam.DropType.DAMAGE)
		{
			// DAMAGE drops roll a percentage: with a rate of 25, rolls above 25 return, so roughly
			// a quarter of damaging reactions spawn boxes. DEAD drops always go ahead.
			if (UnityEngine.Random.Range(0f, 100f) > appCommonParam.GetConstFloat(appCommonParam.Category.GAME, appCommonParam.DAMAGE_TREASURE_RATE))
			{
				return;
			}
			doDrop = true;
		}
		if (dropType == appCommonParam.DropType.DEAD)
		{
			doDrop = true;
		}
		if (doDrop)
		{
			appObjectData.DropBase.Box[] dropBoxes = appGimmickUtil.GetDropBoxes(this.elementBase, dropType);
			if (dropBoxes != null && dropBoxes.Length > 0)
			{
				appStageSetting.AreaInfo areaInfo = this.elementBase.GetAreaInfo();
				if (areaInfo != null)
				{
					float openDelay = 0f;
					for (int i = 0; i < dropBoxes.Length; i++)
					{
						appObjectData.DropBase.Box box = dropBoxes[i];
						string id = string.Empty;
						// Each box type maps to a treasure-box gimmick id; a type not listed
						// leaves the id empty and that box is skipped.
						switch (box.type)
						{
						case appCommonParam.TreasureBoxType.BOX01:
							id = "23100004";
							break;
						case appCommonParam.TreasureBoxType.BOX02:
							id = "23100104";
							break;
						case appCommonParam.TreasureBoxType.DAMAGE_BOX_NORMAL:
							id = "23100104";
							break;
						case appCommonParam.TreasureBoxType.DAMAGE_BOX_RARE:
							id = "23100004";
							break;
						}
						if (!string.IsNullOrEmpty(id))
						{
							appGimmickElement appGimmickElement = areaInfo.CreateElementGimmick("box", 1, id, this.GetPos(), null);
							if (appGimmickElement != null)
							{
								appGimmickElement.Instantiate(true);
								appGimmickTreasureBox appGimmickTreasureBox = appGimmickElement.GetOwner() as appGimmickTreasureBox;
								if (appGimmickTreasureBox != null)
								{
									appObjectData.DropBase.Item dropItem = appGimmickUtil.GetDropItem(appGimmickElement, box);
									appGimmickTreasureBox.SetDropParam(dropItem);
									// At checkpoints the box is given no launch power so it stays
									// in place; elsewhere it gets automatic launch power.
									if (this.elementBase.IsOption(appObjectElement.OPTION_CHECKPOINT))
									{
										appGimmickTreasureBox.SetUpperPower(0f);
										appGimmickTreasureBox.SetForwardPower(0f);
									}
									else
									{
										appGimmickTreasureBox.SetAutoPower();
									}
									appGimmickTreasureBox.SetAutoOpen(true, openDelay);
									appGimmickTreasureBox.SetDrawDepth(this.GetDrawDepth());
									appCommon.instance.battleInfo.AddDropItemData(dropItem);
									// Each box opens 0.1 to 0.2 seconds after the previous one, so
									// several boxes open one after another.
									openDelay += UnityEngine.Random.Range(0.1f, 0.2f);
								}
							}
						}
					}
				}
			}
		}
	}

	public virtual void SetForceDead(bool sw)
	{
		this.m_FlagForceDead = true;
	}

	/// <summary>
	/// Clamps to the maximum; -1 is passed as the sender to the element. force is handed on
	/// unchanged.
	/// </summary>
	public virtual void SetLife(float life, bool force)
	{
		if (life >= this.GetLifeMax())
		{
			life = this.GetLifeMax();
		}
		this.m_ElementBase.SetLife(-1, life, force);
	}

	public virtual void SetLife(appObjectElement senderElement, float life, bool force)
	{
		if (life >= this.GetLifeMax())
		{
			life = this.GetLifeMax();
		}
		this.m_ElementBase.SetLife(senderElement, life, force);
	}

	public virtual float GetLife()
	{
		return this.m_ElementBase.GetLife();
	}

	public virtual void SetAnger(float anger)
	{
		this.m_ElementBase.SetAnger(anger);
	}

	public virtual float GetAnger()
	{
		return this.m_ElementBase.GetAnger();
	}

	/// <summary>
	/// Clears requests, live speeds, facing of motion and this frame's displacement, so nothing
	/// carries over into the next CalcMove.
	/// </summary>
	public void ResetMove()
	{
		this.ResetForwardMove();
		this.ResetUpperMove();
		this.m_MoveDirc = Vector3.zero;
		this.m_MoveVct = Vector3.zero;
	}

	public void ResetForwardMove()
	{
		this.m_ForwardSpeedReq = 0f;
		this.m_ForwardSpeed = 0f;
	}

	public void ResetUpperMove()
	{
		this.m_UpperSpeedReq = 0f;
		this.m_UpperSpeed = 0f;
	}

	public void SetMoveDirc(Vector3 dirc)
	{
		this.m_MoveDirc = dirc;
	}

	public void SetMoveDircRight()
	{
		this.m_MoveDirc.x = 1f;
		this.m_MoveDirc.y = 0f;
		this.m_MoveDirc.z = 0f;
	}

	public void SetMoveDircLeft()
	{
		this.m_MoveDirc.x = -1f;
		this.m_MoveDirc.y = 0f;
		this.m_MoveDirc.z = 0f;
	}

	public Vector3 GetMoveDirc()
	{
		return this.m_MoveDirc;
	}

	public void SetUpperSpeed(float speed)
	{
		this.m_UpperSpeedReq = speed;
	}

	public float GetUpperSpeed()
	{
		return this.m_UpperSpeed;
	}

	public float GetUpperSpeedReq()
	{
		return this.m_UpperSpeedReq;
	}

	/// <summary>
	/// Uses the default break; the two-argument overload lets animation events choose a different
	/// break.
	/// </summary>
	public void SetFowardSpeed(float speed)
	{
		this.m_ForwardSpeedReq = speed;
		this.m_MoveVctBreak = appObject.MOVE_BREAK;
	}

	public void SetFowardSpeed(float speed, float speedBreak)
	{
		this.m_ForwardSpeedReq = speed;
		this.m_MoveVctBreak = speedBreak;
	}

	public float GetForwardSpeed()
	{
		return this.m_ForwardSpeed;
	}

	public float GetForwardSpeedReq()
	{
		return this.m_ForwardSpeedReq;
	}

	/// <summary>
	/// One-shot displacement applied by the next CalcMove in place of the computed motion.
	/// </summary>
	public void SetMoveVct(Vector3 vct)
	{
		this.m_MoveVctReq = true;
		this.m_MoveVctValue = vct;
	}

	public void ResetMoveVct()
	{
		this.m_MoveVctReq = false;
		this.m_MoveVctValue = Vector3.zero;
	}

	/// <summary>
	/// Switching to ground mode also activates the "attack" hit group and stops hovering.
	/// </summary>
	public void SetMoveModeGround()
	{
		this.SetAttackActivate("attack");
		this.m_ElementBase.SetMoveMode(appObjectElement.MoveMode.GROUND);
		this.SetAirFlying(false);
	}

	/// <summary>
	/// Air mode is refused for objects without the JUMP_AIR animation; otherwise it activates the
	/// "airattack" hit group and starts hovering.
	/// </summary>
	public void SetMoveModeAir()
	{
		if (!this.HasAnim(appCharaAnim.JUMP_AIR))
		{
			return;
		}
		this.SetAttackActivate("airattack");
		this.m_ElementBase.SetMoveMode(appObjectElement.MoveMode.AIR);
		this.SetAirFlying(true);
	}

	/// <summary>
	/// Outside air mode both flags are always forced off.
	/// </summary>
	public void SetAirFlying(bool sw)
	{
		if (this.m_ElementBase.isAirMode)
		{
			this.m_AirFlying = sw;
			this.m_AirMoving = sw;
		}
		else
		{
			this.m_AirFlying = false;
			this.m_AirMoving = false;
		}
	}

	/// <summary>
	/// Hover target: the floor found up to 1 unit below plus the element's air height. With no
	/// floor below the current position is returned, so the hover stops moving.
	/// </summary>
	public Vector3 GetAirPos()
	{
		Vector3 pos = this.m_ElementBase.GetPos();
		Vector3 floorPos = pos;
		sysHitObject sysHitObject = this.CheckHitFloorDown(ref floorPos, pos, -1f, this.GetBodyRadius());
		if (sysHitObject != null)
		{
			pos.y = floorPos.y + this.m_ElementBase.GetMoveAirHeight();
		}
		return pos;
	}

	/// <summary>
	/// Probes up to 100 units down for the ground; GetGroundDownPos below only looks 1 unit down.
	/// </summary>
	public Vector3 GetGroundPos()
	{
		Vector3 pos = this.m_ElementBase.GetPos();
		Vector3 floorPos = pos;
		sysHitObject sysHitObject = this.CheckHitFloor(ref floorPos, pos, -100f, this.GetBodyRadius());
		if (sysHitObject != null)
		{
			pos.y = floorPos.y;
		}
		return pos;
	}

	public Vector3 GetGroundDownPos()
	{
		Vector3 pos = this.m_ElementBase.GetPos();
		Vector3 floorPos = pos;
		sysHitObject sysHitObject = this.CheckHitFloorDown(ref floorPos, pos, -1f, this.GetBodyRadius());
		if (sysHitObject != null)
		{
			pos.y = floorPos.y;
		}
		return pos;
	}

	/// <summary>
	/// Wires hit shapes from the model: the "body" AABB sets body radius, height and offset;
	/// "damage" hits receive damage and start disabled; "attack" hits carry attacker data and start
	/// with hits off; a geometry receiver collides with stage and gimmick lines.
	/// </summary>
	protected virtual void SetupHit()
	{
		appObjectLayer objectLayer = this.GetObjectLayer();
		this.m_HitBox = base.gameObject.GetComponentInChildren<sysHitBehaviourAABB>();
		if (this.m_HitBox != null)
		{
			this.m_HitBox.Initialize(objectLayer.hitController);
			this.m_HitBox.SetElement(this.m_ElementBase);
			sysHitObjectAABB hitObject = this.m_HitBox.GetHitObject<sysHitObjectAABB>("body");
			if (hitObject != null)
			{
				hitObject.SetCategory(this.m_ElementBase.GetHitCategoryBody());
				hitObject.ClearMask();
				// Body radius is half the body box width, used by wall and floor probes and by UI
				// placement.
				this.m_BodyRadius = hitObject.size.x * 0.5f;
				this.m_BodyHeight = hitObject.size.y;
				this.m_BodyOffset = hitObject.GetOffset();
			}
			sysHitObjectAABB[] hitObjects = this.m_HitBox.GetHitObjects<sysHitObjectAABB>("damage");
			if (this.damageHit != null)
			{
				this.m_DamageHit.Add(hitObjects);
				this.m_DamageHit.SetCategory(this.m_ElementBase.GetHitCategoryDamage());
				this.m_DamageHit.ClearMask();
				this.m_DamageHit.AddMask(this.m_ElementBase.GetHitMaskDamage());
				// Damage hits are set to ignore when the element has the sleep or
				// damage-hit-disable option.
				this.m_DamageHit.SetIgnore(this.m_ElementBase.IsOption(appObjectElement.OPTION_SLEEP | appObjectElement.OPTION_DAMAGEHIT_DISABLE));
				this.m_DamageHit.SetEnable(false);
			}
			sysHitObjectAABB[] hitObjects2 = this.m_HitBox.GetHitObjects<sysHitObjectAABB>("attack");
			if (hitObjects2.Length > 0)
			{
				for (int i = 0; i < hitObjects2.Length; i++)
				{
					if (hitObjects2[i] != null)
					{
						appObject.AttackHitWork attackHitWork = new appObject.AttackHitWork();
						attackHitWork.weaponType = this.m_ElementBase.GetWeaponType();
						attackHitWork.rangeType = this.m_ElementBase.GetRangeType();
						hitObjects2[i].SetUserObject(attackHitWork);
					}
				}
				this.m_AttackHit.Add(hitObjects2);
				this.SetupAttackHit();
				this.m_AttackHit.SetCategory(this.m_ElementBase.GetHitCategoryAttack());
				this.m_AttackHit.ClearMask();
				this.m_AttackHit.AddMask(this.m_ElementBase.GetHitMaskAttack());
				this.m_AttackHit.SetHitEnableAll(false);
			}
		}
		this.m_HitGeo = base.gameObject.GetComponentInChildren<sysHitBehaviourGeoLine>();
		if (this.m_HitGeo != null)
		{
			this.m_HitGeo.Initialize(objectLayer.hitController);
			this.m_HitGeo.SetElement(this.m_ElementBase);
		}
		this.m_HitGeoReceiver = new sysHitGeoReceiver();
		if (this.m_HitGeoReceiver != null)
		{
			this.m_HitGeoReceiver.Initialize(objectLayer.hitController);
			this.m_HitGeoReceiver.SetCategory(this.m_ElementBase.GetHitCategoryBody());
			this.m_HitGeoReceiver.AddMask(new sysHitObject.Category[]
			{
				sysHitObject.Category.STAGE,
				sysHitObject.Category.GIMMICK
			});
		}
		// SetupHitWork needs the damage hits added above, and the weak labels need that hit work,
		// so these calls must stay in this order.
		this.SetupHitWork();
		this.UpdateHit(true);
		if (this.isEnableDisp)
		{
			this.CreateUiWeakLabel();
		}
	}

	protected virtual void SetupAttackHit()
	{
	}

	/// <summary>
	/// Creates a HitWork for each damage hit with user data, reusing one already attached. Segments
	/// of the data are split on '|', and any segment containing "rate" sets dmgRate from the text
	/// sysHelper.GetStringPickup picks out with '[' and ']'.
	/// </summary>
	protected virtual void SetupHitWork()
	{
		if (this.m_DamageHit.hits == null)
		{
			return;
		}
		for (int i = 0; i < this.m_DamageHit.hits.Length; i++)
		{
			sysHitObject sysHitObject = this.m_DamageHit.hits[i];
			string userData = sysHitObject.GetUserData();
			if (!string.IsNullOrEmpty(userData))
			{
				appObject.HitWork hitWork = sysHitObject.GetUserObject<appObject.HitWork>();
				if (hitWork == null)
				{
					hitWork = new appObject.HitWork();
					sysHitObject.SetUserObject(hitWork);
				}
				string[] tags = userData.Split(new char[]
				{
					'|'
				});
				for (int j = 0; j < tags.Length; j++)
				{
					if (tags[j].IndexOf("rate") != -1)
					{
						string stringPickup = sysHelper.GetStringPickup(tags[j], '[', ']');
						float dmgRate = 1f;
						float.TryParse(stringPickup, out dmgRate);
						hitWork.dmgRate = dmgRate;
					}
				}
			}
		}
	}

	/// <summary>
	/// m_AttackHit is set to null after release, which is why UpdateAttack checks for null.
	/// </summary>
	protected virtual void ReleaseHit()
	{
		if (this.m_HitBox != null)
		{
			this.m_HitBox.Release();
		}
		if (this.m_HitGeo != null)
		{
			this.m_HitGeo.Release();
		}
		if (this.m_HitGeoReceiver != null)
		{
			this.m_HitGeoReceiver.Release();
		}
		if (this.m_AttackHit != null)
		{
			this.m_AttackHit.Release();
			this.m_AttackHit = null;
		}
	}

	/// <summary>
	/// Switching any check clears its freeze so the next CheckHit probes again.
	/// </summary>
	public virtual void SetHitCheckGeo(bool sw)
	{
		this.SetHitCheckWall(sw);
		this.SetHitCheckFloor(sw);
	}

	public virtual void SetHitCheckWall(bool sw)
	{
		this.m_WallFreeze = false;
		this.m_HitCheckWall = sw;
	}

	public virtual void SetHitCheckFloor(bool sw)
	{
		this.m_FloorFreeze = false;
		this.m_HitCheckFloor = sw;
	}

	public virtual void ForcetHitUpdate()
	{
		this.m_WallFreeze = false;
		this.m_FloorFreeze = false;
	}

	public virtual void HitUpdateForce()
	{
		this.m_HitUpdateForce = true;
	}

	public virtual void SetAttackActivate(string name)
	{
		this.m_AttackHit.Activate(name);
	}

	public virtual void SetDefaultAttackActivate()
	{
		this.SetAttackActivate("attack");
	}

	public virtual void SetAttackHitEnable(bool sw)
	{
		this.m_AttackHit.SetEnable(sw);
	}

	public virtual sysHitObject GetDamageHit(int nameHash)
	{
		return this.m_DamageHit.GetHit(nameHash);
	}

	/// <summary>
	/// A damage hit counts as weak when its user data contains "weak"; null when there are no
	/// damage hits at all.
	/// </summary>
	public virtual sysHitObject[] GetWeakDamageHits()
	{
		if (this.m_DamageHit.hits != null)
		{
			List<sysHitObject> weakHits = new List<sysHitObject>();
			for (int i = 0; i < this.m_DamageHit.hits.Length; i++)
			{
				if (this.m_DamageHit.hits[i].GetUserData().IndexOf("weak") != -1)
				{
					weakHits.Add(this.m_DamageHit.hits[i]);
				}
			}
			return weakHits.ToArray();
		}
		return null;
	}

	/// <summary>
	/// Weak labels follow damage-hit enabling, so they are hidden whenever the object cannot be
	/// hit.
	/// </summary>
	public virtual void SetDamageHitEnable(bool sw)
	{
		this.m_DamageHit.SetEnable(sw);
		this.SetUiWeakLabelEnable(sw);
	}

	public virtual void SetDamageHitEnable(bool sw, string name)
	{
		if (this.m_DamageHit != null)
		{
			if (sw)
			{
				this.m_DamageHit.EnableHit(name);
			}
			else
			{
				this.m_DamageHit.DisableHit(name);
			}
		}
	}

	public virtual void SetBodyHitEnable(bool sw)
	{
		if (this.m_HitBox != null)
		{
			if (sw)
			{
				this.m_HitBox.EnableHit("body");
			}
			else
			{
				this.m_HitBox.DisableHit("body");
			}
		}
	}

	public virtual void SetGeoHitEnable(bool sw)
	{
		if (this.m_HitGeo != null)
		{
			if (sw)
			{
				this.m_HitGeo.EnableHit();
			}
			else
			{
				this.m_HitGeo.DisableHit();
			}
		}
	}

	public virtual void SetGeoHitEnable(bool sw, string name)
	{
		if (this.m_HitGeo != null)
		{
			if (sw)
			{
				this.m_HitGeo.EnableHit(name);
			}
			else
			{
				this.m_HitGeo.DisableHit(name);
			}
		}
	}

	public virtual sysHitObjectGeoLine GetGeoHitObject(string name)
	{
		if (this.m_HitGeo != null)
		{
			return (this.m_HitGeo.GetHitObject(name) as sysHitObjectGeoLine);
		}
		return null;
	}

	public virtual void SetGeoHitMove(bool sw)
	{
		if (this.m_HitGeo != null)
		{
			this.m_HitGeo.SetMoveHit(sw);
		}
	}

	public virtual sysHitObject.Result GetWallHitResult()
	{
		return this.m_WallHit;
	}

	public virtual bool IsWallHitResult()
	{
		return this.m_WallHit.isHit;
	}

	public virtual sysHitObject.Result GetFloorHitResult()
	{
		return this.m_FloorHit;
	}

	public virtual bool IsFloorHitResult()
	{
		return this.m_FloorHit.isHit;
	}

	public virtual sysHitObject.GeoLine GetFloorHitResultLine()
	{
		return this.m_FloorHit.line;
	}

	public virtual bool IsDamageHitEnable()
	{
		return this.m_DamageHit.IsEnable();
	}

	/// <summary>
	/// Resolves m_MoveVct against stage geometry: moving floors carry the object, walls block
	/// horizontal motion, floors stop falling, and the result is written to the element with Z
	/// kept. The object's own geo lines sleep during the probes and wake at the end.
	/// </summary>
	protected virtual void CheckHit()
	{
		if (this.m_FlagStatic)
		{
			return;
		}
		if (this.m_HitGeo != null)
		{
			this.m_HitGeo.SetSleep(true);
		}
		this.m_WallHit.Clear();
		// Standing on a moving floor adds that floor's motion to this frame's displacement.
		if (this.m_FloorHit.owner != null && this.m_FloorHit.owner.isMove)
		{
			this.m_MoveVct += this.m_FloorHit.owner.GetMove();
		}
		// Horizontal motion, having no floor or a floor that updates lifts both freezes.
		if (Mathf.Abs(this.m_MoveVct.x) > float.Epsilon || this.m_FloorHit.owner == null || this.m_FloorHit.owner.isUpdate)
		{
			this.m_WallFreeze = false;
			this.m_FloorFreeze = false;
		}
		Vector3 pos = this.m_ElementBase.GetPos();
		if (this.m_HitGeoReceiver != null)
		{
			Vector3 intersection = pos;
			float z = pos.z;
			sysHitObject sysHitObject = null;
			if (!this.m_WallFreeze)
			{
				sysHitObject = this.CheckHitWall(ref intersection, pos, this.m_MoveVct.x, this.GetBodyRadius());
				if (sysHitObject != null)
				{
					this.m_WallHit = sysHitObject.result;
					this.m_FloorFreeze = false;
					// On a wall hit the object moves 30% of the way toward the contact point each
					// frame: a gap of 1 closes by 0.3 and then by 0.21.
					pos += (intersection - pos) * 0.3f;
				}
				else
				{
					// A miss sets the wall freeze, so later frames skip the probe until something
					// lifts it.
					this.m_WallFreeze = true;
					pos = intersection;
				}
			}
			else
			{
				pos = intersection;
			}
			// With gravity ignored the vertical motion applies freely and any floor contact is
			// forgotten.
			if (this.IsIgnoreGrv())
			{
				this.m_FloorFreeze = false;
				this.m_FloorHit.Clear();
				intersection.x = pos.x;
				intersection.y = pos.y + this.m_MoveVct.y;
				intersection.z = pos.z;
			}
			else if (this.isGroundMode || !this.m_AirFlying)
			{
				if (!this.m_FloorFreeze)
				{
					this.m_FloorHit.Clear();
					// The floor is probed only when floor checking is on and the object is not
					// moving up (y below 0.01); a hit snaps to the floor, sets the freeze and
					// zeroes upward speed.
					if (this.m_HitCheckFloor && this.m_MoveVct.y < 0.01f)
					{
						sysHitObject = this.CheckHitFloor(ref intersection, pos, this.m_MoveVct.y, this.GetBodyRadius());
						if (sysHitObject != null)
						{
							this.m_FloorHit = sysHitObject.result;
							this.m_FloorFreeze = true;
							this.ResetUpperMove();
						}
						else
						{
							intersection.y = pos.y + this.m_MoveVct.y;
						}
					}
					else
					{
						intersection.x = pos.x;
						intersection.y = pos.y + this.m_MoveVct.y;
						intersection.z = pos.z;
					}
				}
				else if (this.m_HitCheckFloor)
				{
					intersection.x = pos.x;
					intersection.y = pos.y;
					intersection.z = pos.z;
					this.ResetUpperMove();
				}
			}
			else
			{
				// A hovering air-mode object moves by the hover step and has no floor contact.
				this.m_FloorFreeze = false;
				this.m_FloorHit.Clear();
				intersection.x = pos.x;
				intersection.y = pos.y + this.m_MoveVct.y;
				intersection.z = pos.z;
				this.ResetUpperMove();
			}
			pos = intersection;
			// Collision works in X and Y only; the original Z is put back.
			pos.z = z;
		}
		this.m_ElementBase.SetPos(pos);
		if (this.m_HitGeo != null)
		{
			this.m_HitGeo.SetSleep(false);
		}
	}

	/// <summary>
	/// Without wall checks, a zero radius or a receiver, the intersection is just the position
	/// moved by vctX and the result is null.
	/// </summary>
	public virtual sysHitObject CheckHitWall(ref Vector3 intersection, Vector3 pos, float vctX, float radius)
	{
		if (!this.m_HitCheckWall)
		{
			intersection.x = pos.x + vctX;
			intersection.y = pos.y;
			intersection.z = pos.z;
			return null;
		}
		if (radius == 0f)
		{
			intersection.x = pos.x + vctX;
			intersection.y = pos.y;
			intersection.z = pos.z;
			return null;
		}
		if (this.m_HitGeoReceiver != null)
		{
			// The probe runs 0.1 above the position, and the same 0.1 is taken off the result, so
			// a floor's edge is not taken for a wall.
			pos.y += 0.1f;
			sysHitObject result = this.m_HitGeoReceiver.CheckWall(ref intersection, pos, pos + new Vector3(vctX, 0f, 0f), radius);
			intersection.y -= 0.1f;
			if (result != null)
			{
				return result;
			}
		}
		else
		{
			intersection.x = pos.x + vctX;
			intersection.y = pos.y;
			intersection.z = pos.z;
		}
		return null;
	}

	/// <summary>
	/// Probes from the trailing edge of the body: radius 0.5 and vctX 1 at x 10 start at 9.5 and
	/// sweep 1.5, reaching 11.
	/// </summary>
	public virtual sysHitObject CheckHitWall(float vctX)
	{
		Vector3 zero = Vector3.zero;
		Vector3 pos = this.m_ElementBase.GetPos();
		float bodyRadius = this.GetBodyRadius();
		if (vctX > 0f)
		{
			pos.x -= bodyRadius;
			vctX += bodyRadius;
		}
		else
		{
			pos.x += bodyRadius;
			vctX -= bodyRadius;
		}
		return this.CheckHitWall(ref zero, pos, vctX, bodyRadius);
	}

	public virtual sysHitObject CheckHitFloor(ref Vector3 intersection, Vector3 pos, float vctY, float size)
	{
		if (this.m_HitGeoReceiver != null)
		{
			sysHitObject sysHitObject = this.m_HitGeoReceiver.CheckFloor(ref intersection, pos, pos + new Vector3(0f, vctY, 0f));
			if (sysHitObject != null)
			{
				return sysHitObject;
			}
		}
		return null;
	}

	public virtual sysHitObject CheckHitFloorDown(ref Vector3 intersection, Vector3 pos, float vctY, float size)
	{
		if (this.m_HitGeoReceiver != null)
		{
			sysHitObject sysHitObject = this.m_HitGeoReceiver.CheckFloorDown(ref intersection, pos, pos + new Vector3(0f, vctY, 0f));
			if (sysHitObject != null)
			{
				return sysHitObject;
			}
		}
		return null;
	}

	/// <summary>
	/// immidiate or a pending force makes the hit shapes recalculate at once; an immediate update
	/// also clears the geo lines' stored motion.
	/// </summary>
	protected virtual void UpdateHit(bool immidiate)
	{
		Vector3 posDrawOffset = this.GetPosDrawOffset();
		if (this.m_HitBox != null)
		{
			this.m_HitBox.Calc(posDrawOffset, this.GetDrawScl(), immidiate || this.m_HitUpdateForce);
		}
		if (this.m_HitGeo != null)
		{
			this.m_HitGeo.Calc(posDrawOffset, this.GetDrawScl(), immidiate || this.m_HitUpdateForce);
			if (immidiate)
			{
				this.m_HitGeo.ClearMove();
			}
		}
		this.m_HitUpdateForce = false;
	}

	/// <summary>
	/// Automatic play is turned off so only sysAnimation starts clips; the animation event
	/// behaviour, when present, routes events to OnAnimationEvent.
	/// </summary>
	protected virtual void SetupAnimation()
	{
		Animation componentInChildren = base.gameObject.GetComponentInChildren<Animation>();
		if (componentInChildren != null)
		{
			componentInChildren.playAutomatically = false;
			this.m_Animation = new sysAnimation();
			this.m_Animation.Initialize(componentInChildren);
			sysAnimationEventBehaviour componentInChildren2 = base.gameObject.GetComponentInChildren<sysAnimationEventBehaviour>();
			if (componentInChildren2 != null)
			{
				componentInChildren2.Initialize(new sysAnimationEvent.EventProcess(this.OnAnimationEvent));
				this.m_Animation.SetAnimEvent(componentInChildren2.animationEvent);
			}
		}
	}

	public virtual string GetAnim()
	{
		if (this.m_Animation != null)
		{
			return this.m_Animation.GetAnim();
		}
		return string.Empty;
	}

	public virtual void PlayAnim(string key)
	{
		if (this.m_Animation != null)
		{
			this.m_Animation.SetAnim(key);
		}
	}

	public virtual void PlayAnim(string key, float speed)
	{
		if (this.m_Animation != null)
		{
			this.m_Animation.SetAnim(key);
			this.SetAnimSpeed(speed);
		}
	}

	public virtual void PlayAnim(string key, float speed, bool loop)
	{
		if (this.m_Animation != null)
		{
			this.m_Animation.SetAnim(key);
			this.m_Animation.SetWrapMode((!loop) ? WrapMode.Once : WrapMode.Loop);
			this.SetAnimSpeed(speed);
		}
	}

	public virtual void PauseAnim(bool sw)
	{
		if (this.m_Animation != null)
		{
			if (sw)
			{
				this.m_Animation.Stop();
			}
			else
			{
				this.m_Animation.Play();
			}
		}
	}

	/// <summary>
	/// The requested speed passes through the ANM condition, so slow or haste conditions scale
	/// every clip started through here.
	/// </summary>
	public virtual void SetAnimSpeed(float speed)
	{
		if (this.m_Animation != null)
		{
			this.m_Animation.SetSpeed(this.GetAnmSpeed(speed));
		}
	}

	/// <summary>
	/// Half of the condition-adjusted speed.
	/// </summary>
	public virtual void SetAnimSpeedFromMoveSpeed(float speed)
	{
		if (this.m_Animation != null)
		{
			this.m_Animation.SetSpeed(this.GetAnmSpeed(speed) / 2f);
		}
	}

	public virtual void SetAnimSpeedRate(float maxTime)
	{
		if (this.m_Animation != null)
		{
			this.m_Animation.SetSpeedRate(maxTime);
			this.m_Animation.SetSpeed(this.GetAnmSpeed(this.m_Animation.GetSpeed()));
		}
	}

	public virtual bool IsAnimEnd()
	{
		return this.m_Animation == null || this.m_Animation.IsEnd();
	}

	public virtual bool IsAnimLoopEnd()
	{
		return this.m_Animation == null || this.m_Animation.IsLoopEnd();
	}

	public virtual bool HasAnim(string name)
	{
		return this.m_Animation != null && this.m_Animation.HasAnim(name);
	}

	protected virtual bool InitializeAction(int actionNum)
	{
		this.m_Action = new sysActionController();
		this.m_Action.Initialize(actionNum);
		return true;
	}

	protected virtual void SetupAction()
	{
	}

	protected virtual void ReleaseAction()
	{
		if (this.m_Action != null)
		{
			this.m_Action.Release();
			this.m_Action = null;
		}
	}

	public virtual void SetActionPause(bool sw)
	{
		this.m_FlagActionPause = sw;
	}

	/// <summary>
	/// Hidden objects refuse all requests. When a gambit coroutine is running and the accepted
	/// action is IDLE, the operation is set to STOP and an enemy's AI is switched to NONE.
	/// </summary>
	public virtual bool RequestAction(object actionType, object work)
	{
		if (this.m_Action != null)
		{
			if (!this.isEnableDisp)
			{
				return false;
			}
			if (this.m_Action.Request((int)actionType, work))
			{
				if (this.isGambitCoroutine && (int)actionType == (int)appCharaAction.Type.IDLE)
				{
					appChara appChara = this as appChara;
					if (appChara)
					{
						appChara.element.SetOperationType(appObject.OperationType.STOP);
						appCharaEnemy appCharaEnemy = appChara as appCharaEnemy;
						if (appCharaEnemy)
						{
							appCharaEnemy.SetAi(appCharaEnemy.Ai.NONE);
						}
					}
					else
					{
						appGimmick appGimmick = this as appGimmick;
						if (appGimmick)
						{
							appGimmick.element.SetOperationType(appObject.OperationType.STOP);
						}
					}
				}
				return true;
			}
		}
		return false;
	}

	public virtual bool RequestAction(object actionType)
	{
		return this.RequestAction(actionType, null);
	}

	public virtual bool RequestAction(string actionName, object work)
	{
		if (this.m_Action != null)
		{
			if (!this.isEnableDisp)
			{
				return false;
			}
			return this.m_Action.Request(actionName, work);
		}
		return false;
	}

	/// <summary>
	/// A name of the form "action:work" is split at the colon and the second part is passed as the
	/// work object, so "attack:charge" requests "attack" with "charge".
	/// </summary>
	public virtual bool RequestAction(string actionName)
	{
		if (this.m_Action != null)
		{
			if (!this.isEnableDisp)
			{
				return false;
			}
			if (actionName.IndexOf(":") == -1)
			{
				return this.m_Action.Request(actionName, null);
			}
			string[] parts = actionName.Split(new char[]
			{
				':'
			}, StringSplitOptions.RemoveEmptyEntries);
			return this.m_Action.Request(parts[0], parts[1]);
		}
		return false;
	}

	/// <summary>
	/// The Force variants do not check whether the object is hidden.
	/// </summary>
	public virtual bool RequestActionForce(object actionType, object work)
	{
		return this.m_Action != null && this.m_Action.RequestForce((int)actionType, work);
	}

	public virtual bool RequestActionForce(object actionType)
	{
		return this.RequestActionForce(actionType, null);
	}

	public virtual bool RequestActionForce(string actionName, object work)
	{
		return this.m_Action != null && this.m_Action.RequestForce(actionName, work);
	}

	public virtual bool RequestActionForce(string actionName)
	{
		if (this.m_Action != null)
		{
			if (actionName.IndexOf(":") == -1)
			{
				return this.m_Action.RequestForce(actionName, null);
			}
			string[] parts = actionName.Split(new char[]
			{
				':'
			}, StringSplitOptions.RemoveEmptyEntries);
			return this.m_Action.RequestForce(parts[0], parts[1]);
		}
		return false;
	}

	public virtual int GetActionType()
	{
		return (this.m_Action == null) ? 0 : this.m_Action.GetActionType();
	}

	public virtual bool IsAction(object actionType)
	{
		return this.m_Action != null && this.m_Action.IsAction((int)actionType);
	}

	public virtual bool IsActionRequest(object actionType)
	{
		return this.m_Action != null && this.m_Action.IsAction((int)actionType);
	}

	public virtual bool HasAction(object actionType)
	{
		return this.m_Action != null && this.m_Action.HasAction((int)actionType);
	}

	public virtual sysActionBase GetAction()
	{
		if (this.m_Action != null)
		{
			return this.m_Action.GetAction();
		}
		return null;
	}

	public virtual sysActionBase GetAction(object actionType)
	{
		if (this.m_Action != null)
		{
			return this.m_Action.GetAction((int)actionType);
		}
		return null;
	}

	protected virtual void InterruptAction()
	{
	}

	public virtual void SetGambitPause(bool sw)
	{
		this.m_ElementBase.SetGambitPause(sw);
	}

	/// <summary>
	/// Depth-first search that turns on coroutine mode when any enabled leaf has a command whose
	/// type value is 53 or higher. Along the way it records a leaf whose condition is OBJECT_DEAD,
	/// and it stops searching once flg is set.
	/// </summary>
	private void CheckGambitCoroutine(appGambit.Param param, ref bool flg)
	{
		if (param == null || !param.enabled)
		{
			return;
		}
		if (param.childs != null)
		{
			for (int i = 0; i < param.childs.Length; i++)
			{
				this.CheckGambitCoroutine(param.childs[i], ref flg);
				if (flg)
				{
					break;
				}
			}
		}
		else if (!flg)
		{
			foreach (appGambitCommand command in param.cmd)
			{
				if (param.cond.GetConditionType() == appGambitCondition.Type.OBJECT_DEAD)
				{
					this.m_GambitDead = param;
				}
				if ((int)command.GetCommandType() >= 53)
				{
					flg = true;
					break;
				}
			}
		}
	}

	/// <summary>
	/// Walks the gambit list one leaf at a time across frames. Each leaf's commands are placed in
	/// m_CommandList, which UpdateGambit runs right after MoveNext. Nested params use m_ParamStack
	/// in place of recursion, and reaching the end of the list asks for a restart.
	/// </summary>
	private IEnumerator GambitCoroutine()
	{
		List<appGambit.Param> lst = this.m_ElementBase.gambit.List;
		int j = 0;
		while (j < lst.Count)
		{
			appGambit.Param p = lst[j];
			int i = 0;
			bool descend = true;
			while (descend)
			{
				descend = false;
				// A disabled param or one whose condition is off ends this param's walk; j++ then
				// moves on.
				if (!p.enabled || !p.cond.enabled)
				{
					break;
				}
				if (p.childs != null)
				{
					bool i_inc = true;
					while (i < p.childs.Length)
					{
						appGambit.Param c = p.childs[i];
						if (c.enabled && c.cond.enabled)
						{
							if (c.childs == null)
							{
								// Leaf child: its commands are picked for this step. CO_CONTINUE
								// asks for a restart, CO_WAIT_HERE keeps the same child for the
								// next round, and a leaf with neither takes two frames.
								this.m_CommandList = c.cmd;
								bool coFlag = false;
								foreach (appGambitCommand cmd in c.cmd)
								{
									switch (cmd.GetGambitType)
									{
									case appGambitCommand.Type.CO_CONTINUE:
										coFlag = true;
										this.isGambitCoroutineRestart = true;
										yield return null;
										break;
									case appGambitCommand.Type.CO_WAIT_HERE:
										i_inc = false;
										coFlag = true;
										yield return null;
										break;
									}
								}
								if (!coFlag)
								{
									yield return null;
									yield return null;
								}
							}
							else
							{
								// A child with its own children is entered: the parent and index
								// are pushed, and the walk starts over at the child's first entry.
								this.m_ParamStack.Push(new appObject.ParamStack(p, i));
								p = c;
								i = 0;
								descend = true;
								break;
							}
						}
						if (i_inc)
						{
							i++;
						}
						else
						{
							i_inc = true;
						}
					}
					// After the last child of a nested param the walk pops back to the parent and
					// continues after the child it came from; a param without a parent on the
					// stack falls through to j++.
					if (!descend && this.m_CommandList == null && 0 < this.m_ParamStack.Count)
					{
						appObject.ParamStack paramStack = this.m_ParamStack.Pop();
						p = paramStack.gambit;
						i = paramStack.i + 1;
						descend = true;
					}
				}
				else
				{
					this.m_CommandList = p.cmd;
					bool coFlag = false;
					foreach (appGambitCommand cmd in p.cmd)
					{
						switch (cmd.GetGambitType)
						{
						case appGambitCommand.Type.CO_CONTINUE:
							coFlag = true;
							this.isGambitCoroutineRestart = true;
							yield return null;
							break;
						case appGambitCommand.Type.CO_WAIT_HERE:
							// j-- cancels the j++ below, so the same top-level param is walked
							// again.
							j--;
							coFlag = true;
							yield return null;
							break;
						}
					}
					if (!coFlag)
					{
						yield return null;
						yield return null;
					}
				}
			}
			j++;
		}
		// Reaching the end of the list asks UpdateGambitCoroutine to build a fresh iterator on the
		// next update.
		this.isGambitCoroutineRestart = true;
	}

	/// <summary>
	/// Coroutine mode is set up only when CheckGambitCoroutine finds a command that needs it;
	/// otherwise m_GambitCoroutine stays null and the element chooses commands every frame.
	/// </summary>
	private void InitializeGambitCoroutine()
	{
		bool needsCoroutine = false;
		int i = 0;
		int count = this.m_ElementBase.gambit.List.Count;
		while (i < count)
		{
			this.CheckGambitCoroutine(this.m_ElementBase.gambit.List[i], ref needsCoroutine);
			if (needsCoroutine)
			{
				this.isGambitCoroutine = true;
				this.m_GambitCoroutine = this.GambitCoroutine();
				break;
			}
			i++;
		}
	}

	/// <summary>
	/// Advances one step, then either rebuilds the iterator when a restart was asked for or lets
	/// the OBJECT_DEAD leaf's commands replace this step's pick while that leaf and its condition
	/// are enabled.
	/// </summary>
	private void UpdateGambitCoroutine()
	{
		this.m_GambitCoroutine.MoveNext();
		if (this.isGambitCoroutineRestart)
		{
			this.isGambitCoroutineRestart = false;
			this.m_ParamStack.Clear();
			this.m_GambitCoroutine = this.GambitCoroutine();
		}
		else if (this.m_GambitDead != null && this.m_GambitDead.enabled && this.m_GambitDead.cond.enabled)
		{
			this.m_CommandList = this.m_GambitDead.cmd;
		}
	}

	/// <summary>
	/// Hidden or sleeping objects do not run gambits. Setup happens lazily on the first frame the
	/// element has gambit data; after that the commands picked this frame are executed and cleared.
	/// </summary>
	protected virtual void UpdateGambit()
	{
		if (!this.isEnableDisp || this.m_ElementBase.IsOption(appObjectElement.OPTION_SLEEP))
		{
			return;
		}
		if (this.m_ElementBase.gambit != null && !this.isGambitInitialized)
		{
			this.isGambitInitialized = true;
			this.InitializeGambitCoroutine();
		}
		if (this.isGambitInitialized)
		{
			if (this.m_GambitCoroutine != null)
			{
				this.UpdateGambitCoroutine();
			}
			else
			{
				this.m_CommandList = this.m_ElementBase.UpdateGambit(false);
			}
			if (this.m_CommandList != null)
			{
				foreach (appGambitCommand current in this.m_CommandList)
				{
					current.Execute(this.m_ElementBase);
				}
				this.m_CommandList = null;
			}
		}
	}

	/// <summary>
	/// Raises a gambit event and evaluates the element's gambits with force set for one condition
	/// type; StateSetup_End uses it for OBJECT_APPEAR_ONEOF.
	/// </summary>
	public virtual void UpdateGambitForce(appGambitCondition.Type conditionType)
	{
		this.m_ElementBase.OnGambitEvent(conditionType);
		List<appGambitCommand> commands = this.m_ElementBase.UpdateGambit(true, conditionType);
		if (commands != null)
		{
			foreach (appGambitCommand current in commands)
			{
				current.Execute(this.m_ElementBase);
			}
		}
	}

	protected virtual void UpdateAi()
	{
	}

	protected virtual void UpdateAi_OnDamage(appObject.DamageMessageRegister msgReg)
	{
	}

	public virtual string GetName()
	{
		return this.m_ElementBase.GetName();
	}

	public string GetDesc()
	{
		return this.m_ElementBase.GetDesc();
	}

	public virtual void SetCtrl(bool sw)
	{
		this.m_ElementBase.SetCtrl(sw);
	}

	/// <summary>
	/// Renderer changes happen only when the flag really changes.
	/// </summary>
	public virtual void SetDisp(bool sw)
	{
		if (this.m_ElementBase.IsDisp() != sw)
		{
			this._SetDisp(sw);
			this.m_ElementBase.SetDisp(sw);
		}
	}

	/// <summary>
	/// Turns the drawn model's mesh renderers, skinned renderers and effect particles on or off;
	/// the GameObjects stay active, so scripts and animation keep running while hidden.
	/// </summary>
	protected virtual void _SetDisp(bool sw)
	{
		GameObject model = (!(this.m_DrawModel != null)) ? this.m_Model : this.m_DrawModel;
		if (model != null)
		{
			if (sw)
			{
				MeshRenderer[] meshRenderers = model.GetComponentsInChildren<MeshRenderer>();
				for (int i = 0; i < meshRenderers.Length; i++)
				{
					meshRenderers[i].enabled = true;
				}
				SkinnedMeshRenderer[] skinnedRenderers = model.GetComponentsInChildren<SkinnedMeshRenderer>();
				for (int j = 0; j < skinnedRenderers.Length; j++)
				{
					skinnedRenderers[j].enabled = true;
				}
				sysEffectParticle[] particles = model.GetComponentsInChildren<sysEffectParticle>();
				for (int k = 0; k < particles.Length; k++)
				{
					particles[k].DrawEnable();
				}
			}
			else
			{
				MeshRenderer[] meshRenderers = model.GetComponentsInChildren<MeshRenderer>();
				for (int l = 0; l < meshRenderers.Length; l++)
				{
					meshRenderers[l].enabled = false;
				}
				SkinnedMeshRenderer[] skinnedRenderers = model.GetComponentsInChildren<SkinnedMeshRenderer>();
				for (int m = 0; m < skinnedRenderers.Length; m++)
				{
					skinnedRenderers[m].enabled = false;
				}
				sysEffectParticle[] particles = model.GetComponentsInChildren<sysEffectParticle>();
				for (int n = 0; n < particles.Length; n++)
				{
					particles[n].DrawDisable();
				}
			}
		}
	}

	public virtual bool GetDisp()
	{
		return this.m_ElementBase.IsDisp();
	}

	public appObject.Side GetSide()
	{
		return this.m_ElementBase.GetSide();
	}

	public appObject.Side GetReverseSide()
	{
		return this.m_ElementBase.GetReverseSide();
	}

	/// <summary>
	/// The new modifier hides System.Object.GetType; a call through an object or base-typed
	/// reference still reaches the system version.
	/// </summary>
	public new appObject.Type GetType()
	{
		return this.m_ElementBase.GetType();
	}

	/// <summary>
	/// Moving to a different position lifts the freezes so CheckHit probes walls and floors there.
	/// </summary>
	public virtual void SetPos(Vector3 pos)
	{
		if (this.m_ElementBase.GetPos() != pos)
		{
			this.m_WallFreeze = false;
			this.m_FloorFreeze = false;
		}
		this.m_ElementBase.SetPos(pos);
	}

	public void SetPos(Vector2 pos)
	{
		this.m_ElementBase.SetPos(pos);
	}

	public void SetPosX(float x)
	{
		this.m_ElementBase.SetPosX(x);
	}

	public void SetPosY(float y)
	{
		this.m_ElementBase.SetPosY(y);
	}

	public virtual Vector3 GetPos()
	{
		return this.m_ElementBase.GetPos();
	}

	public virtual Vector3 GetBaseObjectLayerPos()
	{
		return this.m_ElementBase.GetBaseObjectLayerPos();
	}

	public virtual Vector3 GetBaseObjectLayerPos(Vector3 pos)
	{
		return this.m_ElementBase.GetBaseObjectLayerPos(pos);
	}

	public virtual Vector3 GetPosOffset()
	{
		return this.m_ElementBase.GetPosOffset();
	}

	public virtual Vector3 GetPosDrawOffset()
	{
		return this.m_ElementBase.GetPos() + this.GetDrawOffset();
	}

	public virtual void SetOffset(Vector3 offset)
	{
		this.m_ElementBase.SetOffset(offset);
	}

	public virtual Vector3 GetOffset()
	{
		return this.m_ElementBase.GetOffset();
	}

	public virtual Vector3 GetDrawOffset()
	{
		Vector3 offset = this.m_ElementBase.GetOffset();
		offset.z += this.GetDrawDepth();
		return offset;
	}

	public virtual void SetScl(Vector3 scl)
	{
		this.m_ElementBase.SetScl(scl);
	}

	public virtual void SetScl(float x, float y, float z)
	{
		this.m_ElementBase.SetScl(x, y, z);
	}

	public virtual Vector3 GetScl()
	{
		return this.m_ElementBase.GetScl();
	}

	/// <summary>
	/// The X scale is negated while facing left, which mirrors the model and hit shapes.
	/// </summary>
	public virtual Vector3 GetDrawScl()
	{
		Vector3 scl = this.m_ElementBase.GetScl();
		if (this.IsDispDircLeft())
		{
			scl.x *= -1f;
		}
		return scl;
	}

	public virtual void SetDrawDepth(float depth)
	{
		this.m_DrawDepth = depth;
	}

	public virtual float GetDrawDepth()
	{
		return this.m_DrawDepth;
	}

	public void SetDispDirc(Vector3 dirc)
	{
		this.m_ElementBase.SetDispDirc(dirc);
	}

	public void SetDispDircRight()
	{
		this.m_ElementBase.SetDispDircRight();
	}

	public void SetDispDircLeft()
	{
		this.m_ElementBase.SetDispDircLeft();
	}

	public void ReverseDispDirc()
	{
		this.m_ElementBase.ReverseDispDirc();
	}

	public Vector3 GetDispDirc()
	{
		return this.m_ElementBase.GetDispDirc();
	}

	public Vector3 GetReverseDispDirc()
	{
		Vector3 dispDirc = this.GetDispDirc();
		dispDirc.x *= -1f;
		return dispDirc;
	}

	public void SetBodyRadius(float size)
	{
		this.m_BodyRadius = size;
	}

	public float GetBodyRadius()
	{
		return this.m_BodyRadius;
	}

	public void SetBodyHeight(float height)
	{
		this.m_BodyHeight = height;
	}

	public float GetBodyHeight()
	{
		return this.m_BodyHeight;
	}

	/// <summary>
	/// Position raised by the body offset's height; the overload scales that offset, so 0.2 gives a
	/// point low on the body.
	/// </summary>
	public Vector3 GetBodyCenter()
	{
		Vector3 pos = this.m_ElementBase.GetPos();
		pos.y += this.m_BodyOffset.y;
		return pos;
	}

	public Vector3 GetBodyCenter(float heightRate)
	{
		Vector3 pos = this.m_ElementBase.GetPos();
		pos.y += this.m_BodyOffset.y * heightRate;
		return pos;
	}

	public Vector3 GetBodyOffset()
	{
		return this.m_BodyOffset;
	}

	public void SetWinFlagOn()
	{
		this.m_FlagWin = true;
	}

	public bool GetWinFlag()
	{
		return this.m_FlagWin;
	}

	public void SetIgnoreGrv(bool sw)
	{
		this.m_FlagIgnoreGrv = sw;
	}

	public bool GetIgnoreGrv()
	{
		return this.m_FlagIgnoreGrv;
	}

	public void SetGravity(bool flag, float value)
	{
		this.m_OverrideGravity = flag;
		this.m_Gravity = value;
	}

	public void SetGravity(float value)
	{
		this.m_OverrideGravity = true;
		this.m_Gravity = value;
	}

	/// <summary>
	/// GRAVITY unless SetGravity has overridden it.
	/// </summary>
	public float GetGravity()
	{
		return (!this.m_OverrideGravity) ? appObject.GRAVITY : this.m_Gravity;
	}

	public void ResetGravity()
	{
		this.m_OverrideGravity = false;
		this.m_Gravity = appObject.GRAVITY;
	}

	public virtual bool IsDefaultLayer()
	{
		return this.m_ElementBase.IsDefaultLayer();
	}

	public bool IsLocalTeam()
	{
		return this.m_ElementBase.IsLocalTeam();
	}

	public bool IsLocalPlayer()
	{
		return this.m_ElementBase.IsLocalPlayer();
	}

	public bool IsDispDircRight()
	{
		return this.m_ElementBase.IsDispDircRight();
	}

	public bool IsDispDircLeft()
	{
		return this.m_ElementBase.IsDispDircLeft();
	}

	public bool IsAlive()
	{
		return !this.m_FlagDead;
	}

	public bool IsDead()
	{
		return this.m_FlagDead;
	}

	/// <summary>
	/// Losing control counts as an action pause as well.
	/// </summary>
	public virtual bool IsActionPause()
	{
		return this.m_FlagActionPause || !this.m_ElementBase.IsCtrl();
	}

	public virtual bool IsDirection()
	{
		return this.m_TaskDirection != null;
	}

	public virtual bool IsMultiReceive()
	{
		return !this.IsActionPause() && !this.IsDirection();
	}

	public bool IsIgnoreGrv()
	{
		return this.m_ElementBase.IsOption(appObjectElement.OPTION_IGNOREGRV) || this.m_FlagIgnoreGrv;
	}

	/// <summary>
	/// True when any drawn child is named like the asset's dead model at index n.
	/// </summary>
	public virtual bool HasDeadModel(int n)
	{
		if (this.m_Model == null)
		{
			return false;
		}
		appObjectData.AssetBase asset = this.m_ElementBase.dataBase.GetAsset();
		if (asset != null)
		{
			string[] deadModelNames = asset.GetDeadModelNames();
			if (deadModelNames != null && deadModelNames.Length > 0)
			{
				GameObject[] drawModels = this.m_DrawModels;
				for (int i = 0; i < drawModels.Length; i++)
				{
					GameObject drawModel = drawModels[i];
					if (drawModel.name == deadModelNames[n])
					{
						return true;
					}
				}
			}
		}
		return false;
	}

	/// <summary>
	/// When the asset lists model names, each child of the model becomes a drawable variant and
	/// only the first stays active; otherwise the whole model is drawn. Materials are gathered from
	/// whichever model is drawn.
	/// </summary>
	protected virtual void SetupModel()
	{
		if (this.m_Model == null)
		{
			return;
		}
		appObjectData.AssetBase asset = this.m_ElementBase.dataBase.GetAsset();
		if (asset != null)
		{
			string[] modelNames = asset.GetModelNames();
			if (modelNames != null && modelNames.Length > 0)
			{
				this.m_DrawModels = new GameObject[this.m_Model.transform.childCount];
				for (int i = 0; i < this.m_Model.transform.childCount; i++)
				{
					this.m_DrawModels[i] = this.m_Model.transform.GetChild(i).gameObject;
				}
				for (int j = 1; j < this.m_DrawModels.Length; j++)
				{
					this.m_DrawModels[j].SetActive(false);
				}
				this.m_DrawModelNum = 0;
				this.m_DrawModel = this.m_DrawModels[0];
			}
		}
		if (this.m_DrawModel == null)
		{
			this.m_DrawModel = this.m_Model;
		}
		this.SetupMaterial();
	}

	/// <summary>
	/// Shows the child named by the asset's model name at index n and hides the others; a call for
	/// the index already shown does nothing. With effectDisp, the effects listed for that model
	/// play at the lower body, and looping ones are stopped after 1 second.
	/// </summary>
	public virtual void ChangeModel(int n, bool effectDisp)
	{
		if (this.m_DrawModels == null || this.m_DrawModels.Length == 0 || this.m_DrawModelNum == n)
		{
			return;
		}
		this.m_DrawModelNum = n;
		appObjectData.AssetBase asset = this.m_ElementBase.dataBase.GetAsset();
		if (asset != null)
		{
			string modelName = asset.GetModelName(n);
			if (!string.IsNullOrEmpty(modelName))
			{
				for (int i = 0; i < this.m_DrawModels.Length; i++)
				{
					if (this.m_DrawModels[i].name == modelName)
					{
						this.m_DrawModel = this.m_DrawModels[i];
						this.m_DrawModels[i].SetActive(true);
					}
					else
					{
						this.m_DrawModels[i].SetActive(false);
					}
				}
				this._SetDisp(this.m_ElementBase.IsDisp());
			}
		}
		this.SetupMaterial();
		if (!effectDisp)
		{
			return;
		}
		appObjectData.EffectBase effect = this.m_ElementBase.dataBase.GetEffect(this.m_DrawModel.name);
		if (effect != null)
		{
			string[] effectNames = effect.GetEffectNames();
			if (effectNames != null)
			{
				for (int j = 0; j < effectNames.Length; j++)
				{
					sysEffect sysEffect = appEffectFactory.Create(effectNames[j], this.GetBodyCenter(0.2f) + this.GetDrawOffset());
					if (sysEffect != null && sysEffect.IsLoopFlag())
					{
						sysEffect.SetEventUpdate(delegate(sysEffect eff)
						{
							if (eff.GetTime() > 1f)
							{
								eff.Stop();
							}
						});
					}
				}
			}
		}
	}

	/// <summary>
	/// Sets the model number to -1 so a later ChangeModel to any index, 0 included, goes ahead.
	/// </summary>
	public virtual void ChangeDeadModel(int n)
	{
		if (this.m_DrawModels == null || this.m_DrawModels.Length == 0)
		{
			return;
		}
		this.m_DrawModelNum = -1;
		appObjectData.AssetBase asset = this.m_ElementBase.dataBase.GetAsset();
		if (asset != null)
		{
			string deadModelName = asset.GetDeadModelName(n);
			if (!string.IsNullOrEmpty(deadModelName))
			{
				for (int i = 0; i < this.m_DrawModels.Length; i++)
				{
					if (this.m_DrawModels[i].name == deadModelName)
					{
						this.m_DrawModel = this.m_DrawModels[i];
						this.m_DrawModels[i].SetActive(true);
					}
					else
					{
						this.m_DrawModels[i].SetActive(false);
					}
				}
				this._SetDisp(this.m_ElementBase.IsDisp());
			}
		}
		this.SetupMaterial();
	}

	/// <summary>
	/// Reading Renderer.materials gives this renderer's own material instances, so the shader
	/// writes below do not touch shared materials.
	/// </summary>
	public virtual void SetupMaterial()
	{
		if (this.m_DrawModel == null)
		{
			return;
		}
		this.m_Materials.Clear();
		MeshRenderer[] componentsInChildren = this.m_DrawModel.GetComponentsInChildren<MeshRenderer>();
		MeshRenderer[] meshRenderers = componentsInChildren;
		for (int i = 0; i < meshRenderers.Length; i++)
		{
			MeshRenderer meshRenderer = meshRenderers[i];
			for (int j = 0; j < meshRenderer.materials.Length; j++)
			{
				this.m_Materials.Add(meshRenderer.materials[j]);
			}
		}
		SkinnedMeshRenderer[] componentsInChildren2 = this.m_DrawModel.GetComponentsInChildren<SkinnedMeshRenderer>();
		SkinnedMeshRenderer[] skinnedRenderers = componentsInChildren2;
		for (int k = 0; k < skinnedRenderers.Length; k++)
		{
			SkinnedMeshRenderer skinnedMeshRenderer = skinnedRenderers[k];
			for (int l = 0; l < skinnedMeshRenderer.materials.Length; l++)
			{
				this.m_Materials.Add(skinnedMeshRenderer.materials[l]);
			}
		}
	}

	/// <summary>
	/// Swaps every material of the drawn model to the shader when it exists and is supported, and
	/// rebuilds the material list in the same pass.
	/// </summary>
	public virtual string ChangeShader(string shaderName)
	{
		if (this.m_Model == null)
		{
			return string.Empty;
		}
		Shader shader = Shader.Find(shaderName);
		if (shader == null || !shader.isSupported)
		{
			return string.Empty;
		}
		string result = string.Empty;
		this.m_Materials.Clear();
		MeshRenderer[] componentsInChildren = this.m_DrawModel.GetComponentsInChildren<MeshRenderer>();
		MeshRenderer[] meshRenderers = componentsInChildren;
		for (int i = 0; i < meshRenderers.Length; i++)
		{
			MeshRenderer meshRenderer = meshRenderers[i];
			for (int j = 0; j < meshRenderer.materials.Length; j++)
			{
				meshRenderer.materials[j].shader = shader;
				this.m_Materials.Add(meshRenderer.materials[j]);
			}
		}
		SkinnedMeshRenderer[] componentsInChildren2 = this.m_DrawModel.GetComponentsInChildren<SkinnedMeshRenderer>();
		SkinnedMeshRenderer[] skinnedRenderers = componentsInChildren2;
		for (int k = 0; k < skinnedRenderers.Length; k++)
		{
			SkinnedMeshRenderer skinnedMeshRenderer = skinnedRenderers[k];
			for (int l = 0; l < skinnedMeshRenderer.materials.Length; l++)
			{
				skinnedMeshRenderer.materials[l].shader = shader;
				this.m_Materials.Add(skinnedMeshRenderer.materials[l]);
			}
		}
		return result;
	}

	/// <summary>
	/// true writes 1 and false writes 0.
	/// </summary>
	public virtual void SetShaderValue(string propName, bool sw)
	{
		for (int i = 0; i < this.m_Materials.Count; i++)
		{
			this.m_Materials[i].SetFloat(propName, (float)((!sw) ? 0 : 1));
		}
	}

	public virtual void SetShaderColor(string propName, Color col)
	{
		for (int i = 0; i < this.m_Materials.Count; i++)
		{
			this.m_Materials[i].SetColor(propName, col);
		}
	}

	public virtual void SetShaderProperty(string key, int n)
	{
		for (int i = 0; i < this.m_Materials.Count; i++)
		{
			this.m_Materials[i].SetInt(key, n);
		}
	}

	public virtual void ChangeShaderQuality(appCommonParam.RenderLevel level)
	{
	}

	/// <summary>
	/// The direction task is created on first use; later procedures are added to the same task.
	/// </summary>
	public virtual void AddDirection(IEnumerator proc)
	{
		if (this.m_TaskDirection == null)
		{
			this.m_TaskDirection = new sysTask();
		}
		this.m_TaskDirection.Add(proc);
	}

	/// <summary>
	/// Prepares the countdown before the attack with the given id. Start = interval − display −
	/// offset: interval 10, display 3, offset 0.5 gives 6.5. When that is not positive the
	/// countdown starts at once and the display shrinks to interval − offset, e.g. interval 3 gives
	/// 2.5.
	/// </summary>
	public appAttackCountParam.Info SetupAttackCount(string attackId)
	{
		this.m_CountDownEnabled = false;
		if (this.elementBase.dataBase == null)
		{
			return null;
		}
		appAttackCountParam attackCountParam = this.elementBase.dataBase.GetAttackCountParam();
		if (attackCountParam == null)
		{
			return null;
		}
		appAttackCountParam.Info info = attackCountParam.GetInfo(attackId);
		if (info != null)
		{
			this.m_CountdownDispTime = info.dispTime;
			float interval = this.CalcAttackInterval();
			this.m_CountdownStartTime = interval - this.m_CountdownDispTime - info.timeOffset;
			this.m_CountdownOffsetTime = info.timeOffset;
			if (this.m_CountdownStartTime <= 0f)
			{
				this.m_CountdownStartTime = 0f;
				this.m_CountdownDispTime = interval - info.timeOffset;
			}
			this.m_CountdownElapse = 0f;
			this.m_CountDownEnabled = true;
			this.CreateUiAttackCount();
			if (this.m_AttackCount != null)
			{
				this.m_AttackCount.SetOffset2D(info.posOffset);
				this.m_AttackCount.SetValue(this.m_CountdownDispTime);
			}
		}
		return info;
	}

	protected virtual float CalcAttackInterval()
	{
		return 0f;
	}

	/// <summary>
	/// Shows the label only while the rounded remaining time is between 0 and the display length.
	/// </summary>
	public virtual void UpdateAttackCount()
	{
		this.m_CountdownElapse += sysTimerManager.DeltaTime;
		float dispTime = this.dispTime;
		this.DispUiAttackCount(0f <= dispTime && dispTime <= this.m_CountdownDispTime, dispTime);
	}

	/// <summary>
	/// Restarts the countdown for t seconds less the data offset, but only when that leaves at
	/// least 2 seconds; float.MaxValue for ofs_x places the label at the default x of -3.
	/// </summary>
	public void OverwriteCountdown(float t, float ofs_x, Color col)
	{
		this.m_IsDispCountdown = false;
		if (this.m_CountDownEnabled && this.m_AttackCount && this.m_AttackCount.enabled)
		{
			this.m_CountdownDispTime = t - this.m_CountdownOffsetTime;
			if (2f <= this.m_CountdownDispTime)
			{
				this.m_CountdownStartTime = (this.m_CountdownElapse = 0f);
				this.m_IsDispCountdown = true;
				if (this.m_AttackCount)
				{
					this.m_AttackCount.SetOffset3D(new Vector3((ofs_x != float.MaxValue) ? ofs_x : -3f, this.GetBodyHeight() * 0.5f));
					this.m_AttackCount.SetColor(col);
				}
			}
		}
	}

	public virtual void ResetAttackCountElapse()
	{
		this.m_CountdownElapse = 0f;
	}

	protected virtual void OnPaused()
	{
		this.LateUpdateUi();
	}

	/// <summary>
	/// First death stage: records the killer from this frame's damage snapshot, requests forced
	/// death and, on the default layer, broadcasts the death.
	/// </summary>
	protected virtual void OnDeadReserve()
	{
		this.SetDeadSender(this.m_DamageMessageReg.sender, this.m_DamageMessageReg.type);
		this.SetForceDead(true);
		if (this.IsDefaultLayer())
		{
			appBattleEvent.instance.ObjectDead(appBattleEvent.ReceiverGroup.OTHERS, this.m_ElementBase, this.m_DamageMessageReg.sender, this.m_DamageMessageReg.type);
		}
	}

	/// <summary>
	/// Second death stage: clears targets and conditions and disables damage hits; hidden objects
	/// are destroyed, and visible default-layer objects drop their death loot. The death position
	/// is kept for OnRevive.
	/// </summary>
	protected virtual void OnDead()
	{
		this.m_Target.Clear();
		this.m_Condition.Clear();
		this.SetDamageHitEnable(false);
		if (!this.isEnableDisp)
		{
			this.m_ElementBase.Destroy();
		}
		else if (this.IsDefaultLayer())
		{
			this.CreateDropItem(appCommonParam.DropType.DEAD);
		}
		this.m_DeadPos = this.GetPos();
		this.m_ElementBase.paramBase.CheatScan();
	}

	/// <summary>
	/// A dead object gets its hits, geometry checks and motion reset and returns to where it died;
	/// every object then has its death and win flags cleared and its life refilled.
	/// </summary>
	public virtual void OnRevive()
	{
		if (this.IsDead())
		{
			this.SetDamageHitEnable(true);
			this.SetHitCheckGeo(true);
			this.SetHitCheckFloor(true);
			this.ResetMove();
			this.SetPos(this.m_DeadPos);
		}
		this.m_FlagDeadReserve = false;
		this.m_FlagDead = false;
		this.m_FlagForceDead = false;
		this.m_FlagWin = false;
		this.m_ElementBase.ResetDynamicOption();
		this.SetLife(this.GetLifeMax(), true);
	}

	/// <summary>
	/// Activates the element if needed; the DEAD command empties life, and with drops disabled the
	/// death leaves no loot.
	/// </summary>
	public virtual void OnGambitEvent(appGambitCommand.Type gambitType)
	{
		if (!this.m_ElementBase.IsActive())
		{
			this.m_ElementBase.SetActive(true);
		}
		if (gambitType == appGambitCommand.Type.DEAD)
		{
			this.SetLife(0f, true);
			this.m_ElementBase.SetOption(appObjectElement.OPTION_DROPDISABLE);
		}
	}

	public virtual void OnActionBegin(int actionType)
	{
	}

	public virtual void OnActionEnd(int actionType)
	{
	}

	public virtual void OnSuspend(sysJson json)
	{
	}

	/// <summary>
	/// An object resumed with zero life is hidden and its drops disabled.
	/// </summary>
	public virtual void OnResume(sysJson json)
	{
		if (this.m_ElementBase == null)
		{
			return;
		}
		if (this.m_ElementBase.GetLife() == 0f)
		{
			this.SetDisp(false);
			this.m_ElementBase.SetOption(appObjectElement.OPTION_DROPDISABLE);
		}
	}

	public void RequestState(string stateName)
	{
		this.m_State.RequestState(stateName);
	}

	protected virtual void StateChange(sysStateMachine state)
	{
	}

	/// <summary>
	/// State flow: init goes to load, load waits for the asset request, setup moves to idle, and
	/// the setup state's end handler does the wiring.
	/// </summary>
	protected virtual void StateInit(sysStateMachine state)
	{
		this.RequestState("load");
	}

	protected virtual void StateIdle_Begin(sysStateMachine state)
	{
	}

	protected virtual void StateIdle(sysStateMachine state)
	{
	}

	protected virtual void StateIdle_End(sysStateMachine state)
	{
	}

	protected virtual void StateLoad_Begin(sysStateMachine state)
	{
	}

	/// <summary>
	/// With no load request there is nothing to wait for, so setup is asked for at once.
	/// </summary>
	protected virtual void StateLoad(sysStateMachine state)
	{
		if (this.m_LoadRequest != null)
		{
			if (!this.m_LoadRequest.isBusy)
			{
				this.RequestState("setup");
			}
		}
		else
		{
			this.RequestState("setup");
		}
	}

	protected virtual void StateLoad_End(sysStateMachine state)
	{
	}

	protected virtual void StateSetup_Begin(sysStateMachine state)
	{
	}

	protected virtual void StateSetup(sysStateMachine state)
	{
		this.RequestState("idle");
	}

	/// <summary>
	/// The object is shown during setup so the model, hits and collision are set up on a visible
	/// object, then the old visibility is restored. Hit shapes and collision are settled before
	/// parameters and actions, and m_Valid is set only at the end, which lets Update start the full
	/// loop.
	/// </summary>
	protected virtual void StateSetup_End(sysStateMachine state)
	{
		bool disp = this.GetDisp();
		this.SetDisp(true);
		this.SetupComponent();
		this.SetupAnimation();
		this.SetupHit();
		this.UpdateHit(true);
		this.CheckHit();
		this.SetupParam();
		this.SetupAttackParam();
		this.SetupAction();
		this.SetupSound();
		if (this.m_Model != null)
		{
			this.m_Model.transform.localPosition = Vector3.zero;
		}
		this.UpdateGambitForce(appGambitCondition.Type.OBJECT_APPEAR_ONEOF);
		if (this.m_ElementBase.IsOption(appObjectElement.OPTION_DEFAULTAIRMODE))
		{
			this.m_ElementBase.SetPos(this.GetAirPos());
			this.SetMoveModeAir();
		}
		this.SetDisp(disp);
		this.m_ElementBase.paramBase.CheatScan();
		this.m_Valid = true;
		this.m_LoadObject = null;
	}

	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	public void ActionDebugLog(string str, bool trace_fla)
	{
	}

	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	public void CloseWindow()
	{
	}

	/// <summary>
	/// Routes animation events to the handler for their kind; unknown kinds are ignored.
	/// </summary>
	public virtual void OnAnimationEvent(sysAnimationEvent.Action action)
	{
		switch (action.type)
		{
		case sysAnimationEvent.ActionType.ATTACK:
			this.OnAnimationEvent_Attack(action);
			break;
		case sysAnimationEvent.ActionType.EFFECT:
			this.OnAnimationEvent_Effect(action);
			break;
		case sysAnimationEvent.ActionType.SE:
			this.OnAnimationEvent_Se(action);
			break;
		case sysAnimationEvent.ActionType.VOICE:
			this.OnAnimationEvent_Voice(action);
			break;
		case sysAnimationEvent.ActionType.OTHER:
			this.OnAnimationEvent_Other(action);
			break;
		}
	}

	/// <summary>
	/// Fires the pending attack slots, then lets the current action react to the same event.
	/// </summary>
	public virtual void OnAnimationEvent_Attack(sysAnimationEvent.Action action)
	{
		this.OnAttack();
		if (this.m_Action.current != null)
		{
			this.m_Action.current.OnAnimation_Attack(action);
		}
	}

	public virtual void OnAnimationEvent_Effect(sysAnimationEvent.Action action)
	{
		sysValueList valueList = action.valueList;
		string fieldString = valueList.GetFieldString("effect");
		Vector3 fieldVector = valueList.GetFieldVector3("offset");
		float fieldFloat = valueList.GetFieldFloat("rot");
		Transform attachTrans = null;
		if (valueList.HasField("attach"))
		{
			string attachName = valueList.GetFieldString("attach", null);
			GameObject attachObj = NGUIUtil.FindChildAll(base.gameObject, attachName);
			if (attachObj != null)
			{
				attachTrans = attachObj.transform;
			}
		}
		// Mode 1 creates an effect and registers it under its Effect value, mode 2 stops the
		// registered one, mode 3 stops it after "time" seconds, and any other mode creates an
		// effect that is not registered.
		int fieldInt = action.valueList.GetFieldInt("mode");
		if (fieldInt == 1)
		{
			string fieldString3 = action.valueList.GetFieldString("enum");
			appObject.Effect effectType = appObject.GetEffectType(fieldString3);
			switch (effectType)
			{
			case appObject.Effect.ATTACK:
				if (attachTrans != null)
				{
					this.CreateEffect_Attack(fieldString, attachTrans, fieldVector, fieldFloat);
				}
				break;
			case appObject.Effect.ATTACK_TRAIL:
				if (attachTrans != null)
				{
					this.CreateEffect_AttackTrail(fieldString, attachTrans, fieldVector, fieldFloat);
				}
				break;
			case appObject.Effect.FOOT_SMOKE:
				this.CreateEffect_FootSmoke();
				break;
			case appObject.Effect.DASH:
				if (attachTrans != null)
				{
					Vector3 fieldVector2 = valueList.GetFieldVector3("dirc");
					this.CreateEffect_Dash(fieldString, attachTrans, fieldVector2);
				}
				break;
			default:
				if (attachTrans != null)
				{
					bool fieldBool = valueList.GetFieldBool("syncPos", false);
					bool fieldBool2 = valueList.GetFieldBool("syncRot", false);
					bool fieldBool3 = valueList.GetFieldBool("syncDirc", false);
					sysEffect sysEffect = appEffectFactory.Create(fieldString, attachTrans, fieldBool, fieldBool2);
					if (sysEffect != null)
					{
						// With syncDirc while facing left, the offset X is mirrored and the effect
						// is turned 180 degrees about Y.
						if (fieldBool3 && this.IsDispDircLeft())
						{
							sysEffect.SetOffset(new Vector3(fieldVector.x * -1f, fieldVector.y, fieldVector.z));
							sysEffect.SetRot(new Vector3(0f, 180f, fieldFloat));
						}
						else
						{
							sysEffect.SetOffset(fieldVector);
							sysEffect.SetRot(fieldFloat);
						}
						this.RegisterEffect(effectType, sysEffect);
					}
				}
				else
				{
					sysEffect sysEffect2 = appEffectFactory.Create(fieldString, this.GetPosDrawOffset());
					if (sysEffect2 != null)
					{
						bool fieldBool4 = valueList.GetFieldBool("syncDirc", false);
						if (fieldBool4 && this.IsDispDircLeft())
						{
							sysEffect2.SetOffset(new Vector3(fieldVector.x * -1f, fieldVector.y, fieldVector.z));
							sysEffect2.SetRot(new Vector3(0f, 180f, fieldFloat));
						}
						else
						{
							sysEffect2.SetOffset(fieldVector);
							sysEffect2.SetRot(fieldFloat);
						}
						this.RegisterEffect(effectType, sysEffect2);
					}
				}
				break;
			}
		}
		else if (fieldInt == 2)
		{
			string fieldString4 = action.valueList.GetFieldString("enum");
			this.RemovetEffect(appObject.GetEffectType(fieldString4));
		}
		else if (fieldInt == 3)
		{
			string fieldString5 = action.valueList.GetFieldString("enum");
			float time = action.valueList.GetFieldFloat("time");
			sysEffect effect = this.GetEffect(appObject.GetEffectType(fieldString5));
			if (effect != null)
			{
				effect.SetEventUpdate(delegate(sysEffect eff)
				{
					if (eff.GetTime() > time)
					{
						eff.Stop();
					}
				});
			}
		}
		else if (attachTrans != null)
		{
			bool fieldBool5 = valueList.GetFieldBool("syncPos", false);
			bool fieldBool6 = valueList.GetFieldBool("syncRot", false);
			bool fieldBool7 = valueList.GetFieldBool("syncDirc", false);
			sysEffect sysEffect3 = appEffectFactory.Create(fieldString, attachTrans, fieldBool5, fieldBool6);
			if (sysEffect3 != null)
			{
				if (fieldBool7 && this.IsDispDircLeft())
				{
					sysEffect3.SetOffset(new Vector3(fieldVector.x * -1f, fieldVector.y, fieldVector.z));
					sysEffect3.SetRot(new Vector3(0f, 180f, fieldFloat));
				}
				else
				{
					sysEffect3.SetOffset(fieldVector);
					sysEffect3.SetRot(fieldFloat);
				}
			}
		}
		else
		{
			sysEffect sysEffect4 = appEffectFactory.Create(fieldString, this.GetPosDrawOffset());
			if (sysEffect4 != null)
			{
				bool fieldBool8 = valueList.GetFieldBool("syncDirc", false);
				if (fieldBool8 && this.IsDispDircLeft())
				{
					sysEffect4.SetOffset(new Vector3(fieldVector.x * -1f, fieldVector.y, fieldVector.z));
					sysEffect4.SetRot(new Vector3(0f, 180f, fieldFloat));
				}
				else
				{
					sysEffect4.SetOffset(fieldVector);
					sysEffect4.SetRot(fieldFloat);
				}
			}
		}
	}

	public virtual void OnAnimationEvent_Se(sysAnimationEvent.Action action)
	{
		if (action.valueList == null)
		{
			appDebugMenu.LogWarning("SEイベントの変数リストが存在しません");
			return;
		}
		if (!this.IsDefaultLayer())
		{
			return;
		}
		int fieldInt = action.valueList.GetFieldInt("value", 0);
		string fieldString = action.valueList.GetFieldString("name");
		float vol = 1f;
		// A value of 1 plays the sound only in the local last area.
		if (fieldInt == 1 && !appStageSetting.IsLocalLastArea())
		{
			return;
		}
		if (action.valueList.HasField("volume"))
		{
			vol = action.valueList.GetFieldFloat("volume");
		}
		if (!string.IsNullOrEmpty(fieldString))
		{
			appSoundManager.instance.PlaySE(fieldString, vol);
		}
	}

	public virtual void OnAnimationEvent_Voice(sysAnimationEvent.Action action)
	{
		if (action.valueList == null)
		{
			appDebugMenu.LogWarning("VOICEイベントの変数リストが存在しません");
			return;
		}
		if (!this.IsDefaultLayer())
		{
			return;
		}
		string fieldString = action.valueList.GetFieldString("name");
		float vol = 1f;
		if (action.valueList.HasField("volume"))
		{
			vol = action.valueList.GetFieldFloat("volume");
		}
		if (!string.IsNullOrEmpty(fieldString))
		{
			this.PlayVOICE(fieldString, vol);
		}
	}

	public virtual void OnAnimationEvent_Other(sysAnimationEvent.Action action)
	{
		if (action.valueList == null)
		{
			appDebugMenu.LogWarning("アニメーションイベントの変数リストが存在しません");
			return;
		}
		// The "type" field is read as an int and cast, so event data must use this enum's order.
		appObject.AnimtationEvent_OtherType fieldInt = (appObject.AnimtationEvent_OtherType)action.valueList.GetFieldInt("type");
		switch (fieldInt)
		{
		case appObject.AnimtationEvent_OtherType.GEOHIT_ON:
		{
			string fieldString = action.valueList.GetFieldString("hit");
			if (!string.IsNullOrEmpty(fieldString))
			{
				this.SetGeoHitEnable(true, fieldString);
			}
			else
			{
				this.SetGeoHitEnable(true);
			}
			break;
		}
		case appObject.AnimtationEvent_OtherType.GEOHIT_OFF:
		{
			string fieldString2 = action.valueList.GetFieldString("hit");
			if (!string.IsNullOrEmpty(fieldString2))
			{
				this.SetGeoHitEnable(false, fieldString2);
			}
			else
			{
				this.SetGeoHitEnable(false);
			}
			break;
		}
		case appObject.AnimtationEvent_OtherType.ACTION_EVENT:
			this.OnAnimationEvent_Action(action);
			break;
		case appObject.AnimtationEvent_OtherType.MOVE:
			this.OnAnimationEvent_Move(action);
			break;
		case appObject.AnimtationEvent_OtherType.MOVE_FORWARDSTOP:
			this.ResetForwardMove();
			break;
		case appObject.AnimtationEvent_OtherType.MOVE_UPPERSTOP:
			this.ResetUpperMove();
			break;
		case appObject.AnimtationEvent_OtherType.CAMERA_SHAKE:
			this.OnAnimationEvent_CameraShake(action);
			break;
		case appObject.AnimtationEvent_OtherType.REMOVE_PROJECTILE:
			// Ends the projectile this object last fired and forgets it.
			if (this.m_Projectile != null)
			{
				this.m_Projectile.ForceDead();
				this.m_Projectile = null;
			}
			break;
		case appObject.AnimtationEvent_OtherType.DAMAGEHIT_ON:
		{
			string fieldString3 = action.valueList.GetFieldString("hit");
			if (!string.IsNullOrEmpty(fieldString3))
			{
				this.SetDamageHitEnable(true, fieldString3);
			}
			else
			{
				this.SetDamageHitEnable(true);
			}
			break;
		}
		case appObject.AnimtationEvent_OtherType.DAMAGEHIT_OFF:
		{
			string fieldString4 = action.valueList.GetFieldString("hit");
			if (!string.IsNullOrEmpty(fieldString4))
			{
				this.SetDamageHitEnable(false, fieldString4);
			}
			else
			{
				this.SetDamageHitEnable(false);
			}
			break;
		}
		case appObject.AnimtationEvent_OtherType.REQUEST_PROJECTILE_EVENT:
			if (this.m_Projectile != null)
			{
				this.m_Projectile.RequestOuter();
			}
			break;
		}
	}

	public virtual void OnAnimationEvent_Action(sysAnimationEvent.Action action)
	{
		if (this.m_Action.current != null)
		{
			this.m_Action.current.OnAnimation(action);
		}
	}

	/// <summary>
	/// Forward for allies is to the right and for others to the left; "back" reverses this. A speed
	/// at or below epsilon does nothing, and a break at or below epsilon keeps the default.
	/// </summary>
	public virtual void OnAnimationEvent_Move(sysAnimationEvent.Action action)
	{
		bool fieldBool = action.valueList.GetFieldBool("back");
		float fieldFloat = action.valueList.GetFieldFloat("speed");
		float fieldFloat2 = action.valueList.GetFieldFloat("break");
		if (fieldFloat > float.Epsilon)
		{
			if (fieldBool)
			{
				if (this.isAlly)
				{
					this.SetMoveDircLeft();
				}
				else
				{
					this.SetMoveDircRight();
				}
			}
			else if (this.isAlly)
			{
				this.SetMoveDircRight();
			}
			else
			{
				this.SetMoveDircLeft();
			}
			if (fieldFloat2 > float.Epsilon)
			{
				this.SetFowardSpeed(fieldFloat, fieldFloat2);
			}
			else
			{
				this.SetFowardSpeed(fieldFloat);
			}
		}
	}

	/// <summary>
	/// Shakes the camera on X or Y with a random and a spring component. Defaults when fields are
	/// missing: time 0.5, powers 0.9, holds 0.9 and 0.7.
	/// </summary>
	public virtual void OnAnimationEvent_CameraShake(sysAnimationEvent.Action action)
	{
		if (!this.IsDefaultLayer())
		{
			return;
		}
		string fieldString = action.valueList.GetFieldString("mode");
		if (fieldString == "X")
		{
			float fieldFloat = action.valueList.GetFieldFloat("time", 0.5f);
			float fieldFloat2 = action.valueList.GetFieldFloat("rpow", 0.9f);
			float fieldFloat3 = action.valueList.GetFieldFloat("spow", 0.9f);
			float fieldFloat4 = action.valueList.GetFieldFloat("rhold", 0.9f);
			float fieldFloat5 = action.valueList.GetFieldFloat("shold", 0.7f);
			appCameraOperator.instance.RequestShakeX(sysShaker.Type.RANDOM, UnityEngine.Random.Range(-65535, 65535), fieldFloat, new Vector3(fieldFloat2, 0f, 0f), fieldFloat4);
			appCameraOperator.instance.RequestShakeX(sysShaker.Type.SPRING, UnityEngine.Random.Range(-65535, 65535), fieldFloat, new Vector3(fieldFloat3, 0f, 0f), fieldFloat5);
		}
		else if (fieldString == "Y")
		{
			float fieldFloat6 = action.valueList.GetFieldFloat("time", 0.5f);
			float fieldFloat7 = action.valueList.GetFieldFloat("rpow", 0.9f);
			float fieldFloat8 = action.valueList.GetFieldFloat("spow", 0.9f);
			float fieldFloat9 = action.valueList.GetFieldFloat("rhold", 0.9f);
			float fieldFloat10 = action.valueList.GetFieldFloat("shold", 0.7f);
			appCameraOperator.instance.RequestShakeY(sysShaker.Type.RANDOM, UnityEngine.Random.Range(-65535, 65535), fieldFloat6, new Vector3(0f, fieldFloat7, 0f), fieldFloat9);
			appCameraOperator.instance.RequestShakeY(sysShaker.Type.SPRING, UnityEngine.Random.Range(-65535, 65535), fieldFloat6, new Vector3(0f, fieldFloat8, 0f), fieldFloat10);
		}
	}

	public appProjectile projectile
	{
		get
		{
			return this.m_Projectile;
		}
		set
		{
			this.m_Projectile = value;
		}
	}

	/// <summary>
	/// Starts with one empty slot and resets the wait timer.
	/// </summary>
	public virtual void InitializeAttack()
	{
		this.m_AttackInfo = new appObject.AttackInfo[]
		{
			new appObject.AttackInfo()
		};
		this.ResetAttackWaitTime();
	}

	/// <summary>
	/// Builds an AttackParam per attack definition, bound to attack_owner for attach-point lookup;
	/// duplicate names are logged and skipped.
	/// </summary>
	protected void SetupAttackParam(GameObject attack_owner)
	{
		appObjectData.ParamBase paramBase = this.m_ElementBase.paramBase;
		if (paramBase != null && paramBase.GetAttackCount() > 0)
		{
			foreach (appAttackParam.Attack current in paramBase.GetAttacks())
			{
				if (this.m_AttackParams.ContainsKey(current.name))
				{
					appDebugMenu.LogError(string.Concat(new object[]
					{
						"同名の攻撃ＩＤが設定されています > name=",
						this.GetName(),
						"(",
						this.GetId(),
						"), attackId=",
						current.name
					}));
				}
				else
				{
					this.m_AttackParams.Add(current.name, new appObject.AttackParam(attack_owner, current));
				}
			}
		}
	}

	public virtual void SetupAttackParam()
	{
		this.SetupAttackParam(base.gameObject);
	}

	public virtual void ReleaseAttack()
	{
	}

	/// <summary>
	/// Updates attack hit results each frame unless hit stop skipped this call.
	/// </summary>
	public virtual void UpdateAttack()
	{
		if (this.m_AttackHit != null)
		{
			this.m_AttackHit.Update();
		}
	}

	public virtual bool RequestAttackAction(object work)
	{
		return false;
	}

	public bool RequestAttackAction()
	{
		return this.RequestAttackAction(null);
	}

	public string GetAttackId()
	{
		return this.m_ElementBase.GetAttackId();
	}

	public virtual Dictionary<string, appObject.AttackParam> GetAttackDictionary()
	{
		return this.m_AttackParams;
	}

	public virtual appObject.AttackParam GetAttackParam(string name)
	{
		if (string.IsNullOrEmpty(name) || !this.m_AttackParams.ContainsKey(name))
		{
			return null;
		}
		return this.m_AttackParams[name];
	}

	public virtual void UpdateAttackWaitTime()
	{
		this.m_AttackWaitTime += sysTimerManager.DeltaTime;
	}

	public virtual void ResetAttackWaitTime()
	{
		this.m_AttackWaitTime = 0f;
	}

	public virtual float GetAttackWaitTime()
	{
		return this.m_AttackWaitTime;
	}

	public virtual int GetAttackCombo()
	{
		return this.m_AttackCombo;
	}

	/// <summary>
	/// Combo counts start at 1; ClearAttackCombo puts them back to 1.
	/// </summary>
	public virtual void AddAttackCombo()
	{
		this.m_AttackCombo++;
	}

	public virtual void ClearAttackCombo()
	{
		this.m_AttackCombo = 1;
	}

	public virtual bool IsAttackParam(string name)
	{
		return this.m_AttackParams.ContainsKey(name);
	}

	public virtual bool IsAttackTarget()
	{
		return this.m_AttackHit.GetResultNum() > 0;
	}

	public virtual bool IsAttackTarget(bool idDircRight)
	{
		return this.m_AttackHit.GetResult(this.GetPos(), idDircRight) != null;
	}

	public virtual bool IsAutoAttack()
	{
		return this.IsAttackTarget();
	}

	public virtual void ClearAttackInfo()
	{
		if (this.m_AttackInfo != null)
		{
			for (int i = 0; i < this.m_AttackInfo.Length; i++)
			{
				if (this.m_AttackInfo[i] != null)
				{
					this.m_AttackInfo[i].Clear();
				}
			}
		}
	}

	/// <summary>
	/// Grows the slot array when n is past its end and fills every empty slot: length 1 and n = 2
	/// gives length 3 with slots 1 and 2 new.
	/// </summary>
	public virtual appObject.AttackInfo SetAttackInfo(int n, appObject.DamageType damageType, appSpecialParam.Attack specialParam, appObject.AttackParam attackParam, appAttackHit attackHit, Vector3 attackPos)
	{
		if (this.m_AttackInfo != null)
		{
			if (this.m_AttackInfo.Length <= n)
			{
				Array.Resize<appObject.AttackInfo>(ref this.m_AttackInfo, n + 1);
				for (int i = 0; i < this.m_AttackInfo.Length; i++)
				{
					if (this.m_AttackInfo[i] == null)
					{
						this.m_AttackInfo[i] = new appObject.AttackInfo();
					}
				}
			}
			this.m_AttackInfo[n].damageType = damageType;
			this.m_AttackInfo[n].specialParam = specialParam;
			this.m_AttackInfo[n].attackParam = attackParam;
			this.m_AttackInfo[n].attackHit = attackHit;
			this.m_AttackInfo[n].attackPos = attackPos;
			return this.m_AttackInfo[n];
		}
		return null;
	}

	public virtual appObject.AttackInfo SetAttackInfo(int n, appObject.DamageType damageType, appObject.AttackParam attackParam, appAttackHit attackHit, Vector3 attackPos)
	{
		return this.SetAttackInfo(n, damageType, null, attackParam, attackHit, attackPos);
	}

	public virtual appObject.AttackInfo SetAttackInfo(int n, appObject.DamageType damageType, appObject.AttackParam attackParam, appAttackHit attackHit)
	{
		return this.SetAttackInfo(n, damageType, null, attackParam, attackHit, Vector3.zero);
	}

	public virtual appObject.AttackInfo SetAttackInfo(appObject.DamageType damageType, appObject.AttackParam attackParam, appAttackHit attackHit, Vector3 attackPos)
	{
		return this.SetAttackInfo(0, damageType, null, attackParam, attackHit, attackPos);
	}

	public virtual appObject.AttackInfo SetAttackInfo(appObject.DamageType damageType, appObject.AttackParam attackParam, appAttackHit attackHit)
	{
		return this.SetAttackInfo(0, damageType, null, attackParam, attackHit, Vector3.zero);
	}

	public virtual appObject.AttackInfo SetAttackInfo(appObject.DamageType damageType, appSpecialParam.Attack specialParam, appObject.AttackParam attackParam, appAttackHit attackHit)
	{
		return this.SetAttackInfo(0, damageType, specialParam, attackParam, attackHit, Vector3.zero);
	}

	public virtual void SetAttackInfo(appObject.AttackInfo[] info)
	{
		this.m_AttackInfo = info;
	}

	/// <summary>
	/// Resolves one attack slot into projectiles or direct damage. A projectile attack works out a
	/// spawn point and a target point; a RANGE attack hits every alive result; anything else hits
	/// the single result the AI picker chooses.
	/// </summary>
	protected virtual void Attack(appObject.AttackInfo atkInfo)
	{
		appObject.AttackParam attackParam = atkInfo.attackParam;
		appSpecialParam.Attack specialParam = atkInfo.specialParam;
		if (!attackParam.param.enabled)
		{
			return;
		}
		if (attackParam.param.damageProjectile.isValid)
		{
			appAttackParam.DamageProjectile damageProjectile = attackParam.param.damageProjectile;
			Vector3 spawnPos = this.GetPosDrawOffset();
			Vector3 posOffset = damageProjectile.posOffset;
			Vector3 targetPos = spawnPos;
			Vector3 targetOffset = damageProjectile.targetOffset;
			GameObject attachObj = null;
			sysHitController.Result result = null;
			bool isDirShot = false;
			attachObj = attackParam.attachObj;
			// A named attach point replaces the draw position as the spawn point; the data offset
			// is mirrored when facing left.
			if (attachObj != null)
			{
				spawnPos = attachObj.transform.position;
			}
			if (this.IsDispDircLeft())
			{
				posOffset.x *= -1f;
			}
			spawnPos += posOffset;
			if (damageProjectile.targetType == appAttackParam.DamageProjectile.TargetType.DIRC_CHARA)
			{
				targetPos = spawnPos;
				// A zero offset is nudged to 0.001 on X so the shot still has a direction, which
				// is mirrored for facing.
				if (targetOffset == Vector3.zero)
				{
					targetOffset.x = 0.001f;
				}
				if (this.IsDispDircLeft())
				{
					targetOffset.x *= -1f;
				}
				targetPos += targetOffset;
				isDirShot = true;
			}
			else if (damageProjectile.targetType == appAttackParam.DamageProjectile.TargetType.DIRC_WORLD)
			{
				targetPos = spawnPos + targetOffset;
				isDirShot = true;
			}
			else if (damageProjectile.targetType == appAttackParam.DamageProjectile.TargetType.DIRC_DISP)
			{
				// Aims 0.01 along the facing direction, which only gives a direction.
				targetPos = spawnPos + this.GetDispDirc() * 0.01f;
				isDirShot = true;
			}
			else
			{
				bool retriedFlipped = false;
				if (atkInfo.attackHit != null)
				{
					result = atkInfo.attackHit.GetResultAi(this.GetPos(), this.IsDispDircRight());
					if (result != null && appObjectUtil.IsAlive(result))
					{
						targetPos = result.result.intersection;
					}
					else
					{
						// For boss groups that are flipped or angled, and for the nine-tails boss,
						// the target search is retried facing the other way. retriedFlipped then also
						// inverts the offset mirroring below.
						appCharaBossActGrp appCharaBossActGrp = this as appCharaBossActGrp;
						if (appCharaBossActGrp != null)
						{
							if (appCharaBossActGrp.BattleModeDispFlipHH || appCharaBossActGrp.BattleModeAngleOffset != 0f)
							{
								retriedFlipped = true;
							}
							if (appCharaBossActGrp is appCharaBossNineTails)
							{
								retriedFlipped = true;
							}
							if (retriedFlipped)
							{
								result = atkInfo.attackHit.GetResultAi(this.GetPos(), !this.IsDispDircRight());
								if (result != null && appObjectUtil.IsAlive(result))
								{
									targetPos = result.result.intersection;
								}
							}
						}
					}
				}
				// With no live target the shot aims at the given attack position, or at the attack
				// hit range in the facing direction, or is cancelled when neither exists.
				if (result == null)
				{
					if (atkInfo.attackPos != Vector3.zero)
					{
						targetPos = atkInfo.attackPos;
					}
					else if (atkInfo.attackHit != null)
					{
						targetPos = atkInfo.attackHit.GetRange(this.GetPosOffset(), this.IsDispDircRight());
						isDirShot = true;
					}
					else
					{
						return;
					}
				}
				// Offset mirroring: an X offset of 2 becomes -2 when facing left without the
				// retry, or when facing right after the retry.
				if (!retriedFlipped && this.IsDispDircLeft())
				{
					targetOffset.x *= -1f;
				}
				else if (retriedFlipped && !this.IsDispDircLeft())
				{
					targetOffset.x *= -1f;
				}
				targetPos += targetOffset;
				// MINE spawns at the target and keeps the same aim vector from there, so the shot
				// travels onward from the target point.
				if (damageProjectile.posType == appAttackParam.DamageProjectile.PosType.MINE)
				{
					Vector3 aimDelta = targetPos - spawnPos;
					spawnPos = targetPos;
					targetPos = spawnPos + aimDelta;
					isDirShot = false;
				}
			}
			// Aims along the floor under the object: the floor normal turned a quarter turn toward
			// the facing. A flat normal (0, 1) gives (1, 0) when facing right and (-1, 0) when
			// facing left.
			if (isDirShot && damageProjectile.followFloor)
			{
				sysHitObject.GeoLine floorHitResultLine = this.GetFloorHitResultLine();
				if (floorHitResultLine != null)
				{
					Vector3 norm = floorHitResultLine.norm;
					Vector3 floorDir = norm;
					if (this.IsDispDircRight())
					{
						floorDir.x = norm.y;
						floorDir.y = -norm.x;
					}
					else if (this.IsDispDircLeft())
					{
						floorDir.x = -norm.y;
						floorDir.y = norm.x;
					}
					targetPos = spawnPos + floorDir.normalized;
				}
			}
			// The attach object is only kept for the ATTACH position type; other types spawn in
			// world space.
			if (damageProjectile.posType != appAttackParam.DamageProjectile.PosType.ATTACH)
			{
				attachObj = null;
			}
			this.AttackProjectile(atkInfo.damageType, specialParam, attackParam, attachObj, spawnPos, targetPos, result);
		}
		else if (atkInfo.attackHit != null && attackParam.param.damage.dmgType == appAttackParam.DamageType.RANGE)
		{
			for (int i = 0; i < atkInfo.attackHit.GetResultNum(); i++)
			{
				sysHitController.Result result2 = atkInfo.attackHit.GetResult(i);
				if (result2 != null && appObjectUtil.IsAlive(result2))
				{
					this.AttackDirect(specialParam, attackParam, result2, atkInfo.damageType);
				}
			}
		}
		else
		{
			sysHitController.Result result3 = null;
			if (atkInfo.attackHit != null)
			{
				result3 = atkInfo.attackHit.GetResultAi(this.GetPos(), this.IsDispDircRight());
				if (result3 != null && appObjectUtil.IsAlive(result3))
				{
					this.AttackDirect(specialParam, attackParam, result3, atkInfo.damageType);
				}
			}
		}
	}

	/// <summary>
	/// A missing special or the ONCE fire type creates one projectile; other fire types create a
	/// generator that fires genNum shots spaced genTime / genNum apart (2 seconds and 4 shots give
	/// 0.5). Non-local players get a damage margin rate of 0.
	/// </summary>
	protected virtual void AttackProjectile(appObject.DamageType damageType, appSpecialParam.Attack special, appObject.AttackParam atkParam, GameObject attach, Vector3 pos, Vector3 target, sysHitController.Result hitResult)
	{
		if (special == null || special.genFireType == appSpecialParam.FireType.ONCE)
		{
			this.m_Projectile = this.CreateProjectile(special, atkParam, attach, pos, target, hitResult);
			if (this.m_Projectile != null)
			{
				this.m_Projectile.SetDamageType(damageType);
				this.m_Projectile.SetDamageMarginRate((!this.IsLocalPlayer()) ? 0f : atkParam.param.damageProjectile.rate);
				this.m_Projectile.SetAttackAttribute(this.m_ElementBase.GetAttrType());
				if (special != null)
				{
					appConditionProcessor.Result result = null;
					// A BUFFER condition is evaluated at once on the attacker, and its result is
					// applied after the projectile takes the condition.
					if (special != null && special.conditionType == appSpecialParam.ConditionType.BUFFER)
					{
						result = special.condition.UpdateImmidiate(this.m_ElementBase);
					}
					this.m_Projectile.SetCondition(special.condition);
					if (result != null)
					{
						result.UpdateImmidiate();
					}
				}
				if (attach != null)
				{
					Vector3 offset_pos = pos - attach.transform.position;
					this.m_Projectile.SetTransform(attach.transform, offset_pos);
				}
			}
		}
		else
		{
			this.m_Projectile = this.CreateProjectileGenerator(special, atkParam, attach, pos, target, hitResult);
			if (this.m_Projectile != null)
			{
				this.m_Projectile.SetDamageMarginRate((!this.IsLocalPlayer()) ? 0f : atkParam.param.damageProjectile.rate);
				this.m_Projectile.SetAttackAttribute(this.m_ElementBase.GetAttrType());
				if (special != null)
				{
					appConditionProcessor.Result result2 = null;
					if (special != null && special.conditionType == appSpecialParam.ConditionType.BUFFER)
					{
						result2 = special.condition.UpdateImmidiate(this.m_ElementBase);
					}
					this.m_Projectile.SetCondition(special.condition);
					if (result2 != null)
					{
						result2.UpdateImmidiate();
					}
				}
				if (attach != null)
				{
					Vector3 offset_pos2 = pos - attach.transform.position;
					this.m_Projectile.SetTransform(attach.transform, offset_pos2);
				}
				// An ally generator aimed at a struck object also gets that object's type.
				if (this.GetSide() == appObject.Side.ALLY && hitResult != null && appObjectUtil.GetObject(hitResult) != null)
				{
					appObject.Type type = appObjectUtil.GetObject(hitResult).GetType();
					this.m_Projectile.SetGeneratorParam(atkParam.param.damageProjectile.id, special.genNum, special.genFireType, special.genTime / (float)special.genNum, special.genRange, type);
				}
				else
				{
					this.m_Projectile.SetGeneratorParam(atkParam.param.damageProjectile.id, special.genNum, special.genFireType, special.genTime / (float)special.genNum, special.genRange);
				}
			}
		}
		if (this.m_Projectile != null)
		{
			// Homing shots follow the struck object, or else the nearest alive character on the
			// opposite side.
			if (this.m_Projectile.haveHorming)
			{
				if (hitResult != null)
				{
					this.m_Projectile.SetHomingTarget(appObjectUtil.GetObject(hitResult));
				}
				else
				{
					appObject objectNear = appObjectUtil.GetObjectNear(this.GetObjectLayer().GetCharaList(this.GetReverseSide()), this.GetPos(), (appObject p) => p.IsAlive());
					if (objectNear != null)
					{
						this.m_Projectile.SetHomingTarget(objectNear);
					}
				}
			}
			// Anger attacks and attacks whose name contains "_lv5" get a damage record with no
			// extra lifetime, so it lasts as long as the projectile.
			if (damageType == appObject.DamageType.ANGER || atkParam.param.name.Contains("_lv5"))
			{
				this.CreateDamageRecord(damageType, this.m_Projectile, 0f);
			}
		}
	}

	/// <summary>
	/// Sends the damage at once; a BUFFER condition is updated before sending and applied
	/// afterwards.
	/// </summary>
	protected virtual void AttackDirect(appSpecialParam.Attack special, appObject.AttackParam atkParam, sysHitController.Result hitResult, appObject.DamageType damageType)
	{
		appConditionProcessor.Result result = null;
		if (special != null && special.conditionType == appSpecialParam.ConditionType.BUFFER)
		{
			result = special.condition.Update(this.m_ElementBase);
		}
		appObjectUtil.SendDamage(hitResult, this, atkParam.param.damage, result, damageType);
		if (result != null)
		{
			result.UpdateImmidiate();
		}
	}

	protected virtual appProjectile CreateProjectile(appSpecialParam.Attack special, appObject.AttackParam atkParam, GameObject attach, Vector3 pos, Vector3 target, sysHitController.Result hitResult)
	{
		return appProjectileManager.instance.CreateProjectile(this.GetObjectLayer(), this, pos, target, atkParam.param.damageProjectile.id);
	}

	protected virtual appProjectile CreateProjectileGenerator(appSpecialParam.Attack special, appObject.AttackParam atkParam, GameObject attach, Vector3 pos, Vector3 target, sysHitController.Result hitResult)
	{
		return appProjectileManager.instance.CreateProjectile(this.GetObjectLayer(), this, pos, target, 38100200L);
	}

	/// <summary>
	/// Fires every valid slot in order; called from the animation's ATTACK event.
	/// </summary>
	public virtual void OnAttack()
	{
		if (this.m_AttackInfo == null || this.m_AttackInfo.Length == 0)
		{
			return;
		}
		for (int i = 0; i < this.m_AttackInfo.Length; i++)
		{
			if (this.m_AttackInfo[i] != null && this.m_AttackInfo[i].isValid)
			{
				this.Attack(this.m_AttackInfo[i]);
			}
		}
	}

	/// <summary>
	/// The condition system asks IsConditionRequest before adding a condition and calls OnCondition
	/// for each phase.
	/// </summary>
	public virtual void InitializeCondition()
	{
		this.m_Condition.Initialize(this);
		this.m_Condition.SetRequestCallback(new appCondition.RequestCallback(this.IsConditionRequest));
		this.m_Condition.SetCalcCallback(new appCondition.CalcCallback(this.OnConditionCalc));
		this.m_Condition.SetEventCallback(new appCondition.EventCallback(this.OnCondition));
	}

	public virtual void SetupCondition()
	{
	}

	public virtual void ReleaseCondition()
	{
	}

	/// <summary>
	/// The _F guard abilities block poison, shock or freeze entirely; other conditions are always
	/// accepted.
	/// </summary>
	private bool IsConditionRequest(appCondition.Param param)
	{
		if (this.m_Ability.HasGuardCondition())
		{
			if (param.type == appCondition.Type.POISON)
			{
				if (this.m_Ability.HasType(appAbility.Type.GUARD_POISON_F))
				{
					return false;
				}
			}
			else if (param.type == appCondition.Type.SHOCK)
			{
				if (this.m_Ability.HasType(appAbility.Type.GUARD_SHOCK_F))
				{
					return false;
				}
			}
			else if (param.type == appCondition.Type.FREEZE && this.m_Ability.HasType(appAbility.Type.GUARD_FREEZE_F))
			{
				return false;
			}
		}
		return true;
	}

	protected virtual void OnConditionCalc(appCondition.Type type, ref appCondition.CalcParam calc)
	{
	}

	private void OnCondition(appCondition.EventType ev, appCondition.Param param)
	{
		switch (ev)
		{
		case appCondition.EventType.PREPARE:
			this.OnCondition_Prepare(param);
			break;
		case appCondition.EventType.BEGIN:
			this.OnCondition_Begin(param);
			break;
		case appCondition.EventType.MAIN:
			this.OnCondition_Main(param);
			break;
		case appCondition.EventType.EVERY:
			this.OnCondition_Every(param);
			break;
		case appCondition.EventType.END:
			this.OnCondition_End(param);
			break;
		}
	}

	/// <summary>
	/// The plain guard abilities shorten the condition: a value of 40 leaves 40% of the time, so 10
	/// seconds become 4.
	/// </summary>
	protected virtual void OnCondition_Prepare(appCondition.Param param)
	{
		if (this.m_Ability.HasGuardCondition())
		{
			if (param.type == appCondition.Type.POISON)
			{
				if (this.m_Ability.HasType(appAbility.Type.GUARD_POISON))
				{
					float value = this.m_Ability.GetValue1(appAbility.Type.GUARD_POISON);
					param.time *= value / 100f;
				}
			}
			else if (param.type == appCondition.Type.SHOCK)
			{
				if (this.m_Ability.HasType(appAbility.Type.GUARD_SHOCK))
				{
					float value2 = this.m_Ability.GetValue1(appAbility.Type.GUARD_SHOCK);
					param.time *= value2 / 100f;
				}
			}
			else if (param.type == appCondition.Type.FREEZE && this.m_Ability.HasType(appAbility.Type.GUARD_FREEZE))
			{
				float value3 = this.m_Ability.GetValue1(appAbility.Type.GUARD_FREEZE);
				param.time *= value3 / 100f;
			}
		}
	}

	protected virtual void OnCondition_Begin(appCondition.Param param)
	{
	}

	protected virtual void OnCondition_Main(appCondition.Param param)
	{
	}

	protected virtual void OnCondition_Every(appCondition.Param param)
	{
	}

	protected virtual void OnCondition_End(appCondition.Param param)
	{
	}

	public virtual void InitializeDamage()
	{
		this.m_RecoverMessages.Clear();
		this.m_DamageMessages.Clear();
	}

	public virtual void ReleaseDamage()
	{
		this.m_RecoverMessages.Clear();
		this.m_DamageMessages.Clear();
	}

	/// <summary>
	/// Returns true while hit stop time remains; Update then skips attacks, movement and collision.
	/// </summary>
	public virtual bool UpdateHitStop()
	{
		if (this.m_HitStopEnable)
		{
			if (this.m_HitStopTime > 0f)
			{
				this.m_HitStopTime -= sysTimerManager.DeltaTime;
				return true;
			}
			this.m_HitStopEnable = false;
			this.m_HitStopTime = 0f;
		}
		return false;
	}

	public virtual bool UpdateInvin()
	{
		if (this.IsInvin())
		{
			if (this.m_InvinTime > 0f)
			{
				this.m_InvinTime -= sysTimerManager.DeltaTime;
				return true;
			}
			this.m_InvinEnable = false;
			this.m_InvinTime = 0f;
		}
		return false;
	}

	/// <summary>
	/// Works out the slow factor for this frame. SetSlow(1, 0.2, 0.8, 0.5): at 0.1 s it eases to
	/// 0.75, holds 0.5 from 0.2 to 0.8 s, is back to 0.75 at 0.9 s, and at 1 s the slow ends.
	/// </summary>
	public virtual bool UpdateSlow()
	{
		this.m_TimerSlow = 1f;
		if (this.IsSlow())
		{
			this.m_SlowNowTime += sysTimerManager.DeltaTime;
			if (this.m_SlowNowTime >= this.m_SlowTime)
			{
				this.m_SlowTime = 0f;
				return false;
			}
			float normalRate = 1f;
			this.m_TimerSlow = this.m_SlowRate;
			if (this.m_SlowNowTime < this.m_SlowTime_S)
			{
				float t = this.m_SlowNowTime / this.m_SlowTime_S;
				this.m_TimerSlow = normalRate + (this.m_SlowRate - normalRate) * t;
			}
			else if (this.m_SlowNowTime > this.m_SlowTime_E)
			{
				float t2 = (this.m_SlowNowTime - this.m_SlowTime_E) / (this.m_SlowTime - this.m_SlowTime_E);
				this.m_TimerSlow = this.m_SlowRate + (normalRate - this.m_SlowRate) * t2;
			}
		}
		return false;
	}

	/// <summary>
	/// Heals first, then damage with a freshly cleared snapshot. Death checks are held while
	/// actions are paused or a direction runs; forced death kills at once, and life at or below
	/// 0.01 starts the reserve stage.
	/// </summary>
	public virtual void UpdateDamage()
	{
		if (this.m_RecoverMessages.Count > 0)
		{
			this.OnRecover(this.m_RecoverMessages);
		}
		if (this.m_DamageMessages.Count > 0)
		{
			this.m_DamageMessageReg.Clear();
			this.OnDamage(this.m_DamageMessages);
		}
		if (this.IsActionPause() || this.IsDirection())
		{
			return;
		}
		if (!this.m_FlagDead)
		{
			if (this.m_FlagForceDead)
			{
				this.SetLife(0f, true);
				this.m_FlagDead = true;
				this.OnDead();
			}
			else if (!this.m_FlagDeadReserve && this.GetLife() <= 0.01f)
			{
				this.SetLife(0f, true);
				this.m_FlagDeadReserve = true;
				this.OnDeadReserve();
			}
		}
	}

	public virtual void SendRecover(appObject.RecoverMessage msg)
	{
		this.m_RecoverMessages.Add(msg);
	}

	public appObject.RecoverMessage SendRecover(appObject.RecoverType type, appObject sender, float heal)
	{
		appObject.RecoverMessage recoverMessage = new appObject.RecoverMessage(type, this, sender, heal);
		this.SendRecover(recoverMessage);
		return recoverMessage;
	}

	/// <summary>
	/// Messages are refused during invincibility, so hits within INVIN_TIME of a damaging hit are
	/// lost.
	/// </summary>
	public virtual bool SendDamage(appObject.DamageMessage msg)
	{
		if (!this.IsInvin())
		{
			this.m_DamageMessages.Add(msg);
			return true;
		}
		return false;
	}

	public appObject.DamageMessage SendDamage(appObject sender, float pow, appAttackParam.Damage dmg, Vector3 pos, Vector3 dirc, appObject.DamageType damageType)
	{
		// A power of 0 means "use the sender's attack stat".
		appObject.DamageMessage damageMessage = (pow != 0f) ? new appObject.DamageMessage(this, sender, pow, dmg, pos, dirc, damageType) : new appObject.DamageMessage(this, sender, dmg, pos, dirc, damageType);
		this.SendDamage(damageMessage);
		return damageMessage;
	}

	public appObject.DamageMessage SendDamage(appObject sender, float pow, appAttackParam.Damage dmg, Vector3 pos, Vector3 dirc, appConditionProcessor.Result condition, appObject.DamageType damageType)
	{
		appObject.DamageMessage damageMessage = (pow != 0f) ? new appObject.DamageMessage(this, sender, pow, dmg, pos, dirc, damageType) : new appObject.DamageMessage(this, sender, dmg, pos, dirc, damageType);
		damageMessage.condition = condition;
		this.SendDamage(damageMessage);
		return damageMessage;
	}

	public void NoWeakPoint()
	{
		if (this.m_WeakLabels != null)
		{
			for (int i = 0; i < this.m_WeakLabels.Length; i++)
			{
				this.m_WeakLabels[i].SetActive(false);
			}
			this.SetUiWeakLabelEnable(false);
		}
	}

	/// <summary>
	/// An index past the end only hides all labels.
	/// </summary>
	public void ChangeWeakPoint(int on)
	{
		if (this.m_WeakLabels != null)
		{
			this.NoWeakPoint();
			if (on < this.m_WeakLabels.Length)
			{
				this.m_WeakId = on;
				this.m_WeakLabels[this.m_WeakId].SetActive(true);
				this.SetUiWeakLabelEnable(true);
			}
		}
	}

	/// <summary>
	/// Picks a new weak label at random, favouring a change: with three labels and the current one
	/// at 0, the weights 50, 100, 100 keep it 20% of the time. The new label keeps the old one's
	/// visibility.
	/// </summary>
	public virtual void ChangeWeak()
	{
		if (this.m_WeakLabels != null && !this.m_ElementBase.IsOption(appObjectElement.OPTION_WEAKAUTO_DISABLE))
		{
			bool disp = false;
			if (this.m_WeakId < this.m_WeakLabels.Length)
			{
				disp = this.m_WeakLabels[this.m_WeakId].IsDisp();
			}
			sysProbSelector<int> sysProbSelector = new sysProbSelector<int>((int p1, int p2) => p1 == p2);
			sysProbSelector.Initialize();
			for (int i = 0; i < this.m_WeakLabels.Length; i++)
			{
				this.m_WeakLabels[i].SetActive(false);
				sysProbSelector.Add(i, (float)((this.m_WeakId != i) ? 100 : 50));
			}
			this.m_WeakId = sysProbSelector.Select();
			this.m_WeakLabels[this.m_WeakId].SetActive(disp);
			this.SetUiWeakLabelEnable(disp);
		}
	}

	public virtual bool IsWeak(sysHitObject obj)
	{
		if (this.m_WeakLabels != null)
		{
			for (int i = 0; i < this.m_WeakLabels.Length; i++)
			{
				if (this.m_WeakLabels[i].IsActive() && this.m_WeakLabels[i].GetAttachObject() == obj)
				{
					return true;
				}
			}
		}
		return false;
	}

	public void SetSlow(float time, float time_s, float time_e, float rate)
	{
		this.m_SlowNowTime = 0f;
		this.m_SlowTime = time;
		this.m_SlowTime_S = time_s;
		this.m_SlowTime_E = time_e;
		this.m_SlowRate = rate;
	}

	/// <summary>
	/// time_s 0 and time_e = time remove both ramps, so the rate holds for the whole time.
	/// </summary>
	public void SetSlow(float time, float rate)
	{
		this.SetSlow(time, 0f, time, rate);
	}

	public void SetSlow(float time, float time_e, float rate)
	{
		this.SetSlow(time, 0f, time_e, rate);
	}

	public void ResetSlow()
	{
		this.m_SlowTime = 0f;
	}

	/// <summary>
	/// A time of 0 leaves only the projectile to keep the record alive.
	/// </summary>
	protected virtual appObject.DamageRecord CreateDamageRecord(appObject.DamageType type, appProjectile proj, float time)
	{
		appObject.DamageRecord damageRecord = new appObject.DamageRecord();
		damageRecord.endTime = Time.realtimeSinceStartup + time;
		if (proj != null)
		{
			damageRecord.projectiles.Add(proj);
			proj.SetDamageRecord(damageRecord);
		}
		return damageRecord;
	}

	public virtual void ClearHitStop()
	{
		this.m_HitStopEnable = false;
		this.m_HitStopTime = 0f;
	}

	public virtual void SetHitStop(float time)
	{
		if (time > 0f)
		{
			this.m_HitStopEnable = true;
			this.m_HitStopTime = time;
		}
	}

	/// <summary>
	/// Frames are turned into seconds with the current delta: 6 frames at 60 fps give 0.1 s.
	/// </summary>
	public virtual void SetHitStop(int frame)
	{
		if (frame > 0)
		{
			this.m_HitStopEnable = true;
			this.m_HitStopTime = (float)frame * sysTimerManager.DeltaTime;
		}
	}

	public virtual float GetHitStop()
	{
		if (this.m_HitStopEnable)
		{
			return this.m_HitStopTime;
		}
		return 0f;
	}

	public virtual void SetInvin(float time)
	{
		this.m_InvinEnable = true;
		this.m_InvinTime = time;
	}

	public virtual void SetInvin(int frame)
	{
		this.m_InvinEnable = true;
		this.m_InvinTime = (float)frame * sysTimerManager.DeltaTime;
	}

	public appObject.DamageMessageRegister GetDamageMessageRegister()
	{
		return this.m_DamageMessageReg;
	}

	public virtual void SetDeadSender(appObject sender, appObject.DamageType damageType)
	{
		this.m_DeadSender = sender;
		this.m_DeadDamageType = damageType;
	}

	public virtual appObject GetDeadSender()
	{
		return this.m_DeadSender;
	}

	public virtual bool IsDeadCritical()
	{
		return this.m_DeadDamageType == appObject.DamageType.CRITICAL;
	}

	public virtual bool IsHitStop()
	{
		return this.m_HitStopEnable;
	}

	public virtual bool IsInvin()
	{
		return this.m_InvinEnable;
	}

	public virtual bool IsSlow()
	{
		return this.m_SlowTime > 0f;
	}

	public virtual bool IsSendRecover()
	{
		return this.m_RecoverMessages.Count > 0;
	}

	public virtual bool IsSendDamage()
	{
		return this.m_DamageMessages.Count > 0;
	}

	/// <summary>
	/// Each message may pay this frame; finished messages get RemoveEvent and are removed, and the
	/// index steps back so the next one is not skipped.
	/// </summary>
	protected virtual void OnRecover(List<appObject.RecoverMessage> msgs)
	{
		float recovered = 0f;
		for (int i = 0; i < msgs.Count; i++)
		{
			recovered = this.OnRecoverImpl(msgs[i]);
			if (recovered > 0f)
			{
				this.OnRecoverLife(msgs[i], recovered);
			}
			if (!msgs[i].isValid)
			{
				msgs[i].RemoveEvent();
				msgs.RemoveAt(i);
				i--;
			}
		}
	}

	/// <summary>
	/// Pays once timer reaches interval × num, then counts the payment.
	/// </summary>
	protected virtual float OnRecoverImpl(appObject.RecoverMessage msg)
	{
		msg.timer += sysTimerManager.DeltaTime;
		if (msg.timer >= msg.interval * (float)msg.num)
		{
			float amount = this.OnRecoverValue(msg) * appObject.RECOVER_RATE;
			amount = this.OnRecoverReaction(msg, amount);
			msg.RecoverEvent();
			msg.num++;
			return amount;
		}
		return 0f;
	}

	/// <summary>
	/// LIFE 0.1 with a maximum life of 500 gives 50; the _FIX types return heal as it is.
	/// </summary>
	protected virtual float OnRecoverValue(appObject.RecoverMessage msg)
	{
		float result = msg.heal;
		if (msg.type == appObject.RecoverType.LIFE)
		{
			result = msg.heal * this.GetLifeMax();
		}
		else if (msg.type == appObject.RecoverType.ANGER)
		{
			result = msg.heal * this.GetAngerMax();
		}
		return result;
	}

	/// <summary>
	/// Plays the heal sound only on the default layer; the effect and number always appear.
	/// </summary>
	protected virtual float OnRecoverReaction(appObject.RecoverMessage msg, float recover)
	{
		if (this.IsDefaultLayer())
		{
			appSoundManager.instance.PlaySE("recoverLife");
		}
		this.CreateEffect_Heal();
		this.OnRecoverDisp(recover);
		return recover;
	}

	public virtual void OnRecoverLife(appObject.RecoverMessage msg, float recover)
	{
		if (msg.type == appObject.RecoverType.LIFE || msg.type == appObject.RecoverType.LIFE_FIX)
		{
			this.SetLife(this.GetLife() + recover, true);
		}
		else if (msg.type == appObject.RecoverType.ANGER || msg.type == appObject.RecoverType.ANGER_FIX)
		{
			this.SetAnger(this.GetAnger() + recover);
		}
	}

	/// <summary>
	/// Heal numbers are shown only for the local team, at a random height within the body radius.
	/// </summary>
	public virtual void OnRecoverDisp(float recover)
	{
		if (!this.IsLocalTeam())
		{
			return;
		}
		appUIDamageCount appUIDamageCount = appUIDamageCount.Create();
		if (null != appUIDamageCount)
		{
			Vector3 bodyCenter = this.GetBodyCenter();
			float bodyRadius = this.GetBodyRadius();
			bodyCenter.y += UnityEngine.Random.Range(-bodyRadius, bodyRadius);
			appUIDamageCount.SetPos(bodyCenter);
			appUIDamageCount.SetType(appUIDamageCount.Type.Recover);
			appUIDamageCount.SetValue((int)recover);
		}
	}

	/// <summary>
	/// Applies due hits from every message, totals them and lowers life once with the total. Null
	/// or finished messages are removed in place, with the index stepped back.
	/// </summary>
	protected virtual void OnDamage(List<appObject.DamageMessage> msgs)
	{
		float totalDamage = 0f;
		for (int i = 0; i < msgs.Count; i++)
		{
			if (msgs[i] != null)
			{
				float damage = this.OnDamageImpl(msgs[i]);
				// A boss sender keeps totals of damage dealt, damage dealt into a guard and damage
				// dealt into a just guard.
				appCharaBoss appCharaBoss = msgs[i].sender as appCharaBoss;
				if (appCharaBoss != null)
				{
					appCharaBoss.AddSendDamageSum(damage);
					appCharaAction_Guard appCharaAction_Guard = this.action.current as appCharaAction_Guard;
					if (appCharaAction_Guard != null)
					{
						appCharaBoss.AddSendGuardDamageSum(damage);
						if (appCharaAction_Guard.CheckJustGuard())
						{
							appCharaBoss.AddSendJustGuardDamageSum(damage);
						}
					}
				}
				totalDamage += damage;
				if (!msgs[i].isValid)
				{
					msgs[i].RemoveEvent();
					msgs.RemoveAt(i);
					i--;
				}
			}
			else
			{
				msgs.RemoveAt(i);
				i--;
			}
		}
		if (totalDamage > 0f)
		{
			this.OnDamageLifeDown(this.m_DamageMessageReg, totalDamage);
		}
		if (this.m_DamageMessageReg.isValid)
		{
			this.OnDamageReactionPost(this.m_DamageMessageReg);
		}
	}

	/// <summary>
	/// A hit lands once timer reaches the interval, and the interval is subtracted. With interval
	/// 0.2 and num 3 the first hit lands at once and the others 0.2 seconds apart, after which
	/// activeNo moves past the only param.
	/// </summary>
	protected virtual float OnDamageImpl(appObject.DamageMessage msg)
	{
		appObject.DamageMessage.Param current = msg.current;
		msg.timer += sysTimerManager.DeltaTime;
		if (msg.timer >= current.dmg.interval)
		{
			msg.timer -= current.dmg.interval;
			float damage = this.OnDamageValue(msg) * appObject.DAMAGE_RATE;
			damage = this.OnDamageReaction(msg, damage);
			msg.DamageEvent(this);
			current.hitNum++;
			if (current.hitNum >= current.dmg.num)
			{
				msg.activeNo++;
			}
			return damage;
		}
		return 0f;
	}

	/// <summary>
	/// Off the default layer, at zero power, or from a remote player's sender the damage is 0.
	/// Otherwise: pow 50, a 1.5 attribute, 0.8 after a 20% cut and a weak spot give 50 × (1 to
	/// 1.01) × 1.5 × 0.8 × 3, about 180.
	/// </summary>
	protected virtual float OnDamageValue(appObject.DamageMessage msg)
	{
		appObject.DamageMessage.Param current = msg.current;
		if (current.pow == 0f)
		{
			return 0f;
		}
		if (!this.IsDefaultLayer())
		{
			return 0f;
		}
		float pow = current.pow;
		float num = 1f;
		float num2 = 1f;
		float attrRate = 1f;
		float killerRate = 1f;
		float guardRate = 1f;
		if (msg.sender != null)
		{
			appTeamPlayer player = msg.sender.GetPlayer();
			if (player != null && !player.isLocal)
			{
				return 0f;
			}
			attrRate = appCommonParam.CalcAttrType(this.m_ElementBase.GetAttrType(), msg.current.dmg.attr);
			killerRate = appAbility.CalcKiller(this.m_ElementBase, msg.sender.ability);
		}
		guardRate = appAbility.CalcGuard(this.m_Ability, msg.current);
		pow *= UnityEngine.Random.Range(1f, 1.01f);
		pow *= attrRate;
		pow *= killerRate;
		pow *= num2;
		pow *= num;
		// The largest DAMAGE_CUT value counts, and the cut never goes past full.
		float cutRate = 1f - this.m_Condition.GetValueMax(appCondition.Type.DAMAGE_CUT);
		if (cutRate < 0f)
		{
			cutRate = 0f;
		}
		pow *= cutRate;
		float conditionRate = this.m_Condition.CalcValue(appCondition.Type.DAMAGE_RATE, 1f);
		// A non-positive DAMAGE_RATE result is treated as 1.
		if (conditionRate <= 0f)
		{
			conditionRate = 1f;
		}
		pow *= conditionRate;
		if (pow < 0f)
		{
			pow = 1f;
		}
		pow *= guardRate;
		if (msg.isWeak)
		{
			pow *= 3f;
		}
		if (msg.hasDamageRate)
		{
			pow *= msg.damageRate;
		}
		return pow;
	}

	/// <summary>
	/// Subtracting life is done by the element with the snapshot and the frame total.
	/// </summary>
	public virtual void OnDamageLifeDown(appObject.DamageMessageRegister msgReg, float damage)
	{
		this.m_ElementBase.SendDamage(msgReg, damage);
	}

	/// <summary>
	/// Per-hit reaction: records the snapshot, plays sound and a guard, weak or normal hit effect,
	/// tries the damage reaction action unless super armour blocks it, applies the condition, then
	/// grants invincibility, records and shows damage for damaging hits.
	/// </summary>
	protected virtual float OnDamageReaction(appObject.DamageMessage msg, float damage)
	{
		if (!this.m_DamageMessageReg.isValid)
		{
			this.m_DamageMessageReg.SetMessage(msg, damage);
		}
		bool isGuarding = false;
		if (this.IsAction(appCharaAction.Type.GUARD))
		{
			isGuarding = true;
		}
		if (this.IsDefaultLayer())
		{
			this.OnDamageReactionSe(msg, isGuarding, damage);
		}
		if (isGuarding)
		{
			this.CreateEffect_Hit(appAttackParam.EffectType.GUARD, msg.pos, msg.vct);
		}
		else if (msg.isWeak)
		{
			this.CreateEffect_Hit(appAttackParam.EffectType.CRITICAL, msg.pos, msg.vct);
		}
		else if (msg.current.dmg.hitEffect != appAttackParam.EffectType.NONE)
		{
			this.CreateEffect_Hit(msg.current.dmg.hitEffect, msg.pos, msg.vct);
		}
		bool canReact = true;
		if (this.m_Ability.HasType(appAbility.Type.ACTION_SUPERARMOR))
		{
			canReact = false;
		}
		// An accepted reaction action replaces the snapshot, so post-reaction and AI see the
		// message that caused it.
		if (canReact && !string.IsNullOrEmpty(msg.current.dmg.reaction) && this.RequestAction(msg.current.dmg.reaction))
		{
			this.m_DamageMessageReg.SetMessage(msg, damage);
		}
		if (msg.condition != null)
		{
			msg.condition.UpdateDamage(this);
		}
		if (damage > 0f)
		{
			this.SetInvin(appObject.INVIN_TIME);
			this.OnDamageRecord(msg, damage);
			// Numbers show for sender-less damage and for senders on the default layer.
			if (null == msg.sender || msg.sender.IsDefaultLayer())
			{
				this.OnDamageDisp(msg, damage);
			}
		}
		return damage;
	}

	protected virtual void OnDamageReactionSe(appObject.DamageMessage msg, bool isGuard, float damage)
	{
		if (isGuard)
		{
			appSoundManager.instance.PlaySE(appAttackParam.GetSeName(appAttackParam.SeType.HIT_GUARD));
		}
		else
		{
			if (msg.current.dmg.dmgSe != appAttackParam.SeType.NONE)
			{
				if (msg.current.dmg.dmgSe != appAttackParam.SeType.REFLECT)
				{
					if (this.isGimmick)
					{
						if (msg.isWeak)
						{
							appSoundManager.instance.PlaySE(appAttackParam.GetSeName(appAttackParam.SeType.HIT_WEAK_POINT));
						}
						else
						{
							appSoundManager.instance.PlaySE(appAttackParam.GetSeName(appAttackParam.SeType.HIT_GIMMICK));
						}
					}
					else if (msg.isWeak)
					{
						appSoundManager.instance.PlaySE(appAttackParam.GetSeName(appAttackParam.SeType.HIT_WEAK_POINT));
					}
					else
					{
						appSoundManager.instance.PlaySE(appAttackParam.GetSeName(msg.current.dmg.dmgSe));
					}
				}
				else
				{
					appSoundManager.instance.PlaySE(appAttackParam.GetSeName(msg.current.dmg.dmgSe));
				}
			}
			// A hit that does not kill plays the damage voice about 10% of the time.
			if (this.GetLife() - damage > 0f && UnityEngine.Random.Range(0, 100) < 10)
			{
				this.PlayVOICE(appObject.Sound.VOICE_DMG);
			}
		}
	}

	/// <summary>
	/// Runs before OnDamageLifeDown lowers life, so the enemy gauge shows life minus this hit.
	/// Enemies need the damage-display option. Later checks override earlier ones: guarding forces
	/// the Low style above weak or high rates.
	/// </summary>
	public virtual void OnDamageDisp(appObject.DamageMessage msg, float damage)
	{
		if (!this.IsDefaultLayer())
		{
			return;
		}
		if (this.isEnemy)
		{
			if (!this.m_ElementBase.IsOption(appObjectElement.OPTION_DAMAGEDISP_ENABLE))
			{
				return;
			}
			if (!this.IsDead())
			{
				this.DispUiLifeGauge(damage);
			}
		}
		if (damage > 0f)
		{
			if (msg.isWeak)
			{
				if (this.isAlly)
				{
					this.SetColorFlush(msg.weakColorName, Color.red, 0.25f);
				}
				else
				{
					this.SetColorFlush(msg.weakColorName, sysHelper.Color(90, 90, 90), 0.25f);
				}
			}
			else if (this.isAlly)
			{
				this.SetColorFlush(Color.red, 0.25f);
			}
			else
			{
				this.SetColorFlush(sysHelper.Color(90, 90, 90), 0.25f);
			}
		}
		appUIDamageCount appUIDamageCount = appUIDamageCount.Create();
		if (null != appUIDamageCount)
		{
			Vector3 bodyCenter = this.GetBodyCenter();
			float bodyRadius = this.GetBodyRadius();
			bodyCenter.y += UnityEngine.Random.Range(-bodyRadius, bodyRadius);
			// When there is a message the number is placed near the impact point, 0.8 either side
			// and up to 0.8 above.
			if (msg != null)
			{
				float spreadX = 0.8f;
				float spreadY = 0.8f;
				bodyCenter = msg.pos;
				bodyCenter.x += UnityEngine.Random.Range(-spreadX, spreadX);
				bodyCenter.y += UnityEngine.Random.Range(0.1f, spreadY);
			}
			appUIDamageCount.SetPos(bodyCenter);
			appUIDamageCount.SetValue((int)damage);
			appUIDamageCount.Type type = appUIDamageCount.Type.Default;
			if (msg.type == appObject.DamageType.CRITICAL)
			{
				type = appUIDamageCount.Type.Critical;
			}
			if (msg.isWeak)
			{
				type = appUIDamageCount.Type.High;
			}
			if (msg.isDamageRateHigh)
			{
				type = appUIDamageCount.Type.High;
			}
			if (msg.isDamageRateRow)
			{
				type = appUIDamageCount.Type.Low;
			}
			if (this.IsAction(appCharaAction.Type.GUARD))
			{
				type = appUIDamageCount.Type.Low;
			}
			appUIDamageCount.SetType(type);
		}
		if (!this.isEnemy)
		{
			// Non-enemies also trigger the screen damage flash.
			appDamageFlashController.Add(damage, 0.5f);
		}
	}

	/// <summary>
	/// Adds to the record; the first hit sets its base point 0.75 radius left of the feet and its
	/// height. A body height of 4 or more uses half: height 5 gives 2.5.
	/// </summary>
	public virtual void OnDamageRecord(appObject.DamageMessage msg, float damage)
	{
		if (msg.damageRecord == null)
		{
			return;
		}
		msg.damageRecord.total += damage;
		if (msg.damageRecord.height < 0f)
		{
			float bodyRadius = this.GetBodyRadius();
			Vector3 pos = this.GetPos();
			pos.x -= bodyRadius * 0.75f;
			float heightRate = 1f;
			float bodyHeight = this.GetBodyHeight();
			if (bodyHeight >= 4f)
			{
				heightRate = 0.5f;
			}
			msg.damageRecord.basePos = pos;
			msg.damageRecord.height = bodyHeight * heightRate;
		}
	}

	/// <summary>
	/// Once-per-frame follow-up: AI reaction, shake, hit stop for both sides, drop roll and
	/// flexible-drop flags, then the damage gambit event.
	/// </summary>
	protected virtual void OnDamageReactionPost(appObject.DamageMessageRegister msgReg)
	{
		if (!this.IsDead() && !this.IsActionPause())
		{
			this.UpdateAi_OnDamage(msgReg);
		}
		this.OnDamageShake(msgReg);
		if (null != msgReg.sender)
		{
			msgReg.sender.SetHitStop(msgReg.param.dmg.hitStop);
		}
		// The receiver uses hitStopEn unless it is -1, otherwise the same hitStop the sender gets.
		this.SetHitStop((msgReg.param.dmg.hitStopEn != -1) ? msgReg.param.dmg.hitStopEn : msgReg.param.dmg.hitStop);
		this.ResetAccel();
		this.CreateDropItem(appCommonParam.DropType.DAMAGE);
		// Local objects report damage from non-allies to the flexible dropper, and any other hit
		// as an attack at this position.
		if (this.isLocalObject)
		{
			if (null != msgReg.sender && !msgReg.sender.isAlly)
			{
				appFlexibleDroper.OnDamage = true;
				appFlexibleDroper.Damage = msgReg.damage;
			}
			else
			{
				appFlexibleDroper.OnAttack = true;
				appFlexibleDroper.OnAttackPos = this.GetPos();
			}
		}
		this.m_ElementBase.OnGambitEvent(appGambitCondition.Type.OBJECT_DAMAGE);
	}

	/// <summary>
	/// A locked shaker is left alone; otherwise a random shake and a spring shake pushing against
	/// the hit direction run for 0.1 seconds, scaled by body radius.
	/// </summary>
	protected virtual void OnDamageShake(appObject.DamageMessageRegister msgReg)
	{
		if (!this.m_Shaker.IsLock())
		{
			this.m_Shaker.Reset();
			this.m_Shaker.Shake(sysShaker.Type.RANDOM, UnityEngine.Random.Range(-65535, 65535), 0.1f, new Vector3(this.m_BodyRadius * 0.2f, 0.01f, 0f), Vector3.zero, new Vector3(1f, 1f, 0f), 0.95f);
			this.m_Shaker.Shake(sysShaker.Type.SPRING, UnityEngine.Random.Range(-65535, 65535), 0.1f, new Vector3(this.m_BodyRadius * 0.5f, 0f, 0f), Vector3.zero, new Vector3(-msgReg.vct.x, 1f, 0f), 0.8f);
		}
	}

	public virtual void InitializeEffect()
	{
	}

	/// <summary>
	/// Hands every effect under this object back to the effect controller.
	/// </summary>
	public virtual void ReleaseEffect()
	{
		sysEffect[] componentsInChildren = base.gameObject.GetComponentsInChildren<sysEffect>();
		if (componentsInChildren != null)
		{
			for (int i = 0; i < componentsInChildren.Length; i++)
			{
				appEffectController.instance.ReleaseEffect(componentsInChildren[i]);
			}
		}
	}

	public sysEffect CreateEffect(string id, Vector3 pos, Vector3 dirc)
	{
		return appEffectFactory.Create(id, pos, dirc);
	}

	public sysEffect CreateEffect(string id, Vector3 pos)
	{
		return appEffectFactory.Create(id, pos);
	}

	public sysEffect CreateEffect_Heal()
	{
		sysEffect sysEffect = appEffectFactory.Create("eff_heal", this.GetPosDrawOffset());
		if (sysEffect != null)
		{
			sysEffect.Attach(base.transform, true, false);
			this.m_Effects[1] = sysEffect;
		}
		return sysEffect;
	}

	/// <summary>
	/// Allies use the treasure-box appear effect and sound; local non-allies play the appear sound
	/// only once the stage task has loaded.
	/// </summary>
	public sysEffect CreateEffect_Ganerate()
	{
		string effectName = "eff_enemy_appear";
		if (this.isAlly)
		{
			effectName = "eff_treasurebox_appear";
			appSoundManager.instance.PlaySE("recoverLife", 0.25f);
		}
		else if (this.isLocalObject)
		{
			appStageSetting stageSetting = this.m_ElementBase.GetStageSetting();
			if (stageSetting != null && stageSetting.IsTaskLoaded())
			{
				appSoundManager.instance.PlaySE("sGimicAppear", 1f);
			}
		}
		return appEffectFactory.Create(effectName, this.GetPosDrawOffset());
	}

	public sysEffect CreateEffect_Hit(appAttackParam.EffectType effType, Vector3 pos, Vector3 dirc)
	{
		// Hit effects are jittered up to 0.5 on each axis.
		pos.x += UnityEngine.Random.Range(-0.5f, 0.5f);
		pos.y += UnityEngine.Random.Range(-0.5f, 0.5f);
		sysEffect sysEffect = appEffectFactory.Create(appAttackParam.GetEffectName(effType), pos, dirc);
		if (sysEffect != null)
		{
			this.m_Effects[2] = sysEffect;
		}
		return sysEffect;
	}

	public sysEffect CreateEffect_Guard(string id, Transform transform, Vector3 dirc)
	{
		if (transform == null)
		{
			GameObject hip = NGUIUtil.FindChildAll(base.gameObject, "b_hip");
			if (hip != null)
			{
				transform = hip.transform;
			}
		}
		// The direction turned into degrees and mirrored on X: (1, 0) gives 180 and (-1, 0) gives
		// 0.
		float z = Mathf.Atan2(dirc.y, -dirc.x) * 57.29578f;
		sysEffect sysEffect = appEffectFactory.Create(id, transform, true, false);
		if (sysEffect != null)
		{
			sysEffect.SetOffset(new Vector3(0f, this.GetBodyHeight() * 0.4f, 0f));
			sysEffect.SetRotZ(z);
			this.m_Effects[3] = sysEffect;
		}
		return sysEffect;
	}

	public sysEffect CreateEffect_JustGuard(string id, Transform transform, Vector3 dirc)
	{
		if (transform == null)
		{
			GameObject hip = NGUIUtil.FindChildAll(base.gameObject, "b_hip");
			if (hip != null)
			{
				transform = hip.transform;
			}
		}
		float z = Mathf.Atan2(dirc.y, -dirc.x) * 57.29578f;
		sysEffect sysEffect = appEffectFactory.Create(id, transform, true, false);
		if (sysEffect != null)
		{
			sysEffect.SetOffset(new Vector3(0f, this.GetBodyHeight() * 0.4f, 0f));
			sysEffect.SetRotZ(z);
			this.m_Effects[4] = sysEffect;
		}
		return sysEffect;
	}

	public sysEffect CreateEffect_GuardLvUp(Transform transform, Vector3 dirc)
	{
		if (transform == null)
		{
			GameObject hip = NGUIUtil.FindChildAll(base.gameObject, "b_hip");
			if (hip != null)
			{
				transform = hip.transform;
			}
		}
		// A missing transform falls back to the "b_hip" child, as in the other guard and dash
		// helpers.
		sysEffect sysEffect = appEffectFactory.Create("Eff_action_justguard_Lvup", transform, true, false);
		if (sysEffect != null)
		{
			sysEffect.SetOffset(new Vector3(this.GetBodyRadius() * 0.15f, this.GetBodyHeight() * 0.1f, 0f));
			this.m_Effects[11] = sysEffect;
		}
		return sysEffect;
	}

	public sysEffect CreateEffect_Attack(string id, Transform transform, Vector3 offset, float rot)
	{
		sysEffect sysEffect = appEffectFactory.CreateChild(id, transform, offset, rot);
		if (sysEffect != null)
		{
			this.m_Effects[6] = sysEffect;
		}
		return sysEffect;
	}

	public sysEffect CreateEffect_AttackTrail(string id, Transform transform, Vector3 offset, float rot)
	{
		sysEffect sysEffect = appEffectFactory.CreateChild(id, transform, offset, rot);
		if (sysEffect != null)
		{
			this.m_Effects[7] = sysEffect;
		}
		return sysEffect;
	}

	public sysEffect CreateEffect_FootSmoke()
	{
		Vector3 reverseDispDirc = this.GetReverseDispDirc();
		// The angle comes from the reverse facing, so the dust trails behind.
		float z = Mathf.Atan2(reverseDispDirc.y, -reverseDispDirc.x) * 57.29578f;
		sysEffect sysEffect = appEffectFactory.Create("eff_traildust_normal", base.transform, true, false);
		if (sysEffect != null)
		{
			sysEffect.SetRot(z);
			this.m_Effects[8] = sysEffect;
		}
		return sysEffect;
	}

	public sysEffect CreateEffect_Dash(string id, Transform transform, Vector3 dirc)
	{
		if (transform == null)
		{
			GameObject hip = NGUIUtil.FindChildAll(base.gameObject, "b_hip");
			if (hip != null)
			{
				transform = hip.transform;
			}
		}
		float z = Mathf.Atan2(dirc.y, -dirc.x) * 57.29578f;
		sysEffect sysEffect = appEffectFactory.Create(id, transform, false, false);
		if (sysEffect != null)
		{
			sysEffect.SetRotZ(z);
			this.m_Effects[9] = sysEffect;
		}
		return sysEffect;
	}

	public sysEffect CreateEffect_Chance(string id, Transform transform, Vector3 dirc)
	{
		if (transform == null)
		{
			GameObject hip = NGUIUtil.FindChildAll(base.gameObject, "b_hip");
			if (hip != null)
			{
				transform = hip.transform;
			}
		}
		sysEffect sysEffect = appEffectFactory.Create(id, transform, true, false);
		if (sysEffect != null)
		{
			sysEffect.SetOffset(new Vector3(this.GetBodyRadius() * 0.15f, this.GetBodyHeight() * 0.1f, 0f));
			this.m_Effects[10] = sysEffect;
		}
		return sysEffect;
	}

	public sysEffect CreateEffect_PlayerMark(string id, Transform transform, Vector3 dirc)
	{
		// The player mark attaches to "b_head" and sits half a unit above the body height.
		if (transform == null)
		{
			GameObject head = NGUIUtil.FindChildAll(base.gameObject, "b_head");
			if (head != null)
			{
				transform = head.transform;
			}
		}
		sysEffect sysEffect = appEffectFactory.Create(id, transform, true, false);
		if (sysEffect != null)
		{
			sysEffect.SetOffset(new Vector3(0f, this.GetBodyHeight() + 0.5f, 0f));
			this.m_Effects[5] = sysEffect;
		}
		return sysEffect;
	}

	/// <summary>
	/// Unknown names log a warning and give NONE rather than throwing.
	/// </summary>
	public static appObject.Effect GetEffectType(string enumStr)
	{
		if (!string.IsNullOrEmpty(enumStr))
		{
			try
			{
				return (appObject.Effect)Enum.Parse(typeof(appObject.Effect), enumStr);
			}
			catch (Exception ex)
			{
				Debug.LogWarning("GetEffectType > " + ex.Message);
				return appObject.Effect.NONE;
			}
		}
		return appObject.Effect.NONE;
	}

	/// <summary>
	/// Keeps the effect in its slot, replacing any earlier effect of that kind without stopping it.
	/// </summary>
	public void RegisterEffect(appObject.Effect effectType, sysEffect effect)
	{
		this.m_Effects[(int)effectType] = effect;
	}

	public sysEffect GetEffect(appObject.Effect eff)
	{
		return this.m_Effects[(int)eff];
	}

	public void RemovetEffect(appObject.Effect eff)
	{
		if (this.m_Effects[(int)eff] != null)
		{
			this.m_Effects[(int)eff].Stop();
			this.m_Effects[(int)eff] = null;
		}
	}

	/// <summary>
	/// Only a live, playing effect counts.
	/// </summary>
	public bool HasEffect(appObject.Effect eff)
	{
		sysEffect sysEffect = this.m_Effects[(int)eff];
		return sysEffect != null && !sysEffect.IsStop() && !sysEffect.IsDead();
	}

	protected virtual void InitializeSelect()
	{
		this.m_SelectAnim.Initialize();
	}

	protected virtual void ReleaseSelect()
	{
	}

	/// <summary>
	/// Advances the select pop and every flash; a finished flash is removed and the index steps
	/// back.
	/// </summary>
	protected virtual void UpdateSelect()
	{
		this.m_SelectAnim.Update();
		if (this.m_FlushColor.Count > 0)
		{
			float deltaTime = sysTimerManager.DeltaTime;
			int i = 0;
			int count = this.m_FlushColor.Count;
			while (i < count)
			{
				this.m_FlushColor[i].time += deltaTime;
				if (!this.SelectStateFlush(this.m_FlushColor[i]))
				{
					this.m_FlushColor.RemoveAt(i);
					count = this.m_FlushColor.Count;
					i--;
				}
				i++;
			}
		}
	}

	public void SelectOn(bool anim)
	{
		if (this.m_SelectAnim != null)
		{
			if (anim)
			{
				// Animated selection plays the pop and then calls SelectOff.
				this.m_SelectAnim.SelectOn(0.4f, 0.2f, 0.6f);
				this.m_SelectAnim.SelectOff();
			}
			else
			{
				this.m_SelectAnim.SelectOn();
			}
		}
	}

	public void SelectOff()
	{
		if (this.m_SelectAnim != null)
		{
			this.m_SelectAnim.SelectOff();
		}
	}

	/// <summary>
	/// Reuses one highlight, updating its colour and cycle length.
	/// </summary>
	public void SetSelectEdit(Color col, float time)
	{
		if (this.m_SelectEdit == null)
		{
			this.m_SelectEdit = new appObject.ColorParam();
			this.m_SelectEdit.req = true;
			this.m_SelectEdit.proc = 0;
			this.m_SelectEdit.selectColor = col;
			this.m_SelectEdit.selectTimeMax = time;
		}
		else
		{
			this.m_SelectEdit.req = true;
			this.m_SelectEdit.selectColor = col;
			this.m_SelectEdit.selectTimeMax = time;
		}
	}

	/// <summary>
	/// Queues a flash on "_damage_color"; the named overload skips an empty name.
	/// </summary>
	public void SetColorFlush(Color col, float time)
	{
		appObject.ColorParam colorParam = new appObject.ColorParam();
		colorParam.req = true;
		colorParam.proc = 0;
		colorParam.colorName = "_damage_color";
		colorParam.selectColor = col;
		colorParam.selectTimeMax = time;
		this.m_FlushColor.Add(colorParam);
	}

	public void SetColorFlush(string colorName, Color col, float time)
	{
		if (string.IsNullOrEmpty(colorName))
		{
			return;
		}
		appObject.ColorParam colorParam = new appObject.ColorParam();
		colorParam.req = true;
		colorParam.proc = 0;
		colorParam.colorName = colorName;
		colorParam.selectColor = col;
		colorParam.selectTimeMax = time;
		this.m_FlushColor.Add(colorParam);
	}

	/// <summary>
	/// Pulses the colour by sin over each cycle, 0 to full to 0, and repeats until req is cleared;
	/// the finish step resets the colour to mid grey.
	/// </summary>
	protected bool SelectStateEditor(appObject.ColorParam param)
	{
		switch (param.proc)
		{
		case 0:
			param.proc = 10;
			break;
		case 10:
		{
			if (!param.req)
			{
				param.proc = 20;
			}
			float num = param.time / param.selectTimeMax;
			if (num > 1f)
			{
				num = 1f;
				param.time -= param.selectTimeMax;
			}
			num = Mathf.Sin(num * 180f * 0.017453292f);
			Color color = new Color(param.selectColor.r * num, param.selectColor.g * num, param.selectColor.b * num, param.selectColor.a);
			this.SetShaderColor("_condition_color", color);
			break;
		}
		case 20:
			this.SetShaderColor("_condition_color", new Color(0.5f, 0.5f, 0.5f, 1f));
			return false;
		}
		return true;
	}

	/// <summary>
	/// Intensity |cos(t × 270°)| runs full, dark, full, dark over one cycle: with 0.25 s it is dark
	/// at about 0.083 s, full at 0.167 s, and black at the end.
	/// </summary>
	protected bool SelectStateFlush(appObject.ColorParam param)
	{
		switch (param.proc)
		{
		case 0:
			param.proc = 10;
			break;
		case 10:
		{
			float num = param.time / param.selectTimeMax;
			if (num > 1f)
			{
				num = 1f;
				param.proc = 20;
			}
			num = Mathf.Abs(Mathf.Cos(num * 270f * 0.017453292f));
			Color color = new Color(param.selectColor.r * num, param.selectColor.g * num, param.selectColor.b * num, param.selectColor.a);
			this.SetShaderColor(param.colorName, color);
			break;
		}
		case 20:
			this.SetShaderColor(param.colorName, Color.black);
			return false;
		}
		return true;
	}

	public virtual void InitializeSound()
	{
	}

	/// <summary>
	/// Stops any voice still playing from this object's clips before dropping them.
	/// </summary>
	public virtual void ReleaseSound()
	{
		if (this.m_Clips != null)
		{
			for (int i = 0; i < this.m_Clips.Length; i++)
			{
				if (this.m_Clips[i] != null)
				{
					sysMonoSingleton<sysSoundManager>.instance.StopVOICE(this.m_Clips[i]);
				}
			}
			this.m_Clips = null;
		}
		if (this.m_ClipDict != null && this.m_ClipDict.Count > 0)
		{
			IDictionaryEnumerator enumerator = this.m_ClipDict.GetEnumerator();
			while (enumerator.MoveNext())
			{
				if (enumerator.Value != null)
				{
					sysMonoSingleton<sysSoundManager>.instance.StopVOICE(enumerator.Value as AudioClip);
				}
			}
			this.m_ClipDict.Clear();
			this.m_ClipDict = null;
		}
	}

	/// <summary>
	/// Loads all clips into a name dictionary and the four standard voices by name plus ".ogg";
	/// nothing loads without a load request.
	/// </summary>
	public virtual void SetupSound()
	{
		appObjectData.SoundBase sound = this.m_ElementBase.dataBase.GetSound();
		if (sound == null)
		{
			return;
		}
		if (this.m_LoadRequest != null)
		{
			AudioClip[] clips = this.m_LoadRequest.LoadObjects<AudioClip>();
			if (clips != null && clips.Length > 0)
			{
				this.m_ClipDict = new Dictionary<string, AudioClip>();
				for (int i = 0; i < clips.Length; i++)
				{
					this.m_ClipDict.Add(clips[i].name, clips[i]);
				}
			}
			this.AddAudoiClip(appObject.Sound.VOICE_DMG, this.m_LoadRequest.LoadObject<AudioClip>(sound.GetVoiceDmg() + ".ogg"));
			this.AddAudoiClip(appObject.Sound.VOICE_WIN, this.m_LoadRequest.LoadObject<AudioClip>(sound.GetVoiceWin() + ".ogg"));
			this.AddAudoiClip(appObject.Sound.VOICE_SS, this.m_LoadRequest.LoadObject<AudioClip>(sound.GetVoiceSS() + ".ogg"));
			this.AddAudoiClip(appObject.Sound.VOICE_REV, this.m_LoadRequest.LoadObject<AudioClip>(sound.GetVoiceRev() + ".ogg"));
		}
	}

	/// <summary>
	/// Missing clips are skipped; the array is created on the first clip found.
	/// </summary>
	private void AddAudoiClip(appObject.Sound value, AudioClip clip)
	{
		if (clip == null)
		{
			return;
		}
		if (this.m_Clips == null)
		{
			this.m_Clips = new AudioClip[4];
		}
		this.m_Clips[(int)value] = clip;
	}

	/// <summary>
	/// Plays the loaded clip, or else asks the sound manager for the name from the sound data.
	/// </summary>
	public void PlayVOICE(appObject.Sound value, float volume)
	{
		if (this.m_Clips == null || this.m_Clips[(int)value] == null)
		{
			appObjectData.SoundBase sound = this.m_ElementBase.dataBase.GetSound();
			if (sound != null)
			{
				switch (value)
				{
				case appObject.Sound.VOICE_DMG:
					appSoundManager.instance.PlayVOICE(sound.GetVoiceDmg(), volume);
					break;
				case appObject.Sound.VOICE_WIN:
					appSoundManager.instance.PlayVOICE(sound.GetVoiceWin(), volume);
					break;
				case appObject.Sound.VOICE_SS:
					appSoundManager.instance.PlayVOICE(sound.GetVoiceSS(), volume);
					break;
				case appObject.Sound.VOICE_REV:
					appSoundManager.instance.PlayVOICE(sound.GetVoiceRev(), volume);
					break;
				}
			}
		}
		else
		{
			appSoundManager.instance.PlayVOICE(this.m_Clips[(int)value], volume);
		}
	}

	public void PlayVOICE(appObject.Sound value)
	{
		this.PlayVOICE(value, 1f);
	}

	/// <summary>
	/// Uses a loaded clip by name, falling back to the sound manager by name.
	/// </summary>
	public void PlayVOICE(string name, float volume)
	{
		AudioClip clip = null;
		if (this.m_ClipDict != null && this.m_ClipDict.TryGetValue(name, out clip))
		{
			appSoundManager.instance.PlayVOICE(clip, volume);
		}
		else
		{
			appSoundManager.instance.PlayVOICE(name, volume);
		}
	}

	public void PlayVOICE(string name)
	{
		this.PlayVOICE(name, 1f);
	}

	public bool IsAudoiClip(string name)
	{
		return this.m_ClipDict != null && this.m_ClipDict.ContainsKey(name);
	}

	public virtual void InitializeUi()
	{
	}

	public virtual void ReleaseUi()
	{
		this.ReleaseUiWeakLabel();
		this.ReleaseUiAttackCount();
		this.ReleaseUiLifeGauge();
		if (this.m_DamageCounter != null)
		{
			this.m_DamageCounter.Release();
			this.m_DamageCounter = null;
		}
	}

	/// <summary>
	/// The gauge follows the object while open; with the multi-life option it also shows current
	/// life.
	/// </summary>
	public virtual void LateUpdateUi()
	{
		if (this.m_LifeGauge != null && this.m_LifeGauge.OpenCloseCtrl.IsOpen)
		{
			this.m_LifeGauge.SetPos3D(this.GetPosDrawOffset());
			if (this.m_ElementBase.IsOption(appObjectElement.OPTION_MULTILIFE))
			{
				this.m_LifeGauge.SetValue(this.GetLife());
			}
		}
	}

	/// <summary>
	/// One label per weak damage hit, each linked through the hit's HitWork; a random one starts
	/// active.
	/// </summary>
	public virtual void CreateUiWeakLabel()
	{
		if (!this.IsDefaultLayer())
		{
			return;
		}
		sysHitObject[] weakDamageHits = this.GetWeakDamageHits();
		if (weakDamageHits != null && weakDamageHits.Length > 0)
		{
			this.m_WeakLabels = new appUIWeakLabel[weakDamageHits.Length];
			for (int i = 0; i < weakDamageHits.Length; i++)
			{
				appObject.HitWork hitWork = weakDamageHits[i].GetUserObject<appObject.HitWork>();
				if (hitWork == null)
				{
					hitWork = new appObject.HitWork();
					weakDamageHits[i].SetUserObject(hitWork);
				}
				this.m_WeakLabels[i] = (hitWork.weakLabel = appUIWeakLabel.Create(weakDamageHits[i]));
			}
			this.m_WeakId = UnityEngine.Random.Range(0, weakDamageHits.Length);
			this.m_WeakLabels[this.m_WeakId].SetActive(true);
		}
	}

	public virtual void ReleaseUiWeakLabel()
	{
		if (this.m_WeakLabels != null)
		{
			for (int i = 0; i < this.m_WeakLabels.Length; i++)
			{
				appUIWeakLabel.Destroy(this.m_WeakLabels[i]);
			}
		}
	}

	/// <summary>
	/// Showing labels shows only active ones; hiding hides them all.
	/// </summary>
	public virtual void SetUiWeakLabelEnable(bool sw)
	{
		if (this.m_WeakLabels != null)
		{
			if (sw)
			{
				for (int i = 0; i < this.m_WeakLabels.Length; i++)
				{
					if (this.m_WeakLabels[i].IsActive())
					{
						this.m_WeakLabels[i].SetDisp(true);
					}
					else
					{
						this.m_WeakLabels[i].SetDisp(false);
					}
				}
			}
			else
			{
				for (int j = 0; j < this.m_WeakLabels.Length; j++)
				{
					this.m_WeakLabels[j].SetDisp(sw);
				}
			}
		}
	}

	/// <summary>
	/// Returns false when turned off by option, off the default layer, or already created.
	/// </summary>
	public virtual bool CreateUiLifeGauge()
	{
		if (this.m_ElementBase.IsOption(appObjectElement.OPTION_LIFEGUAGE_DISPOFF))
		{
			return false;
		}
		if (!this.IsDefaultLayer())
		{
			return false;
		}
		if (this.m_LifeGauge != null)
		{
			return false;
		}
		this.m_LifeGauge = appUIGauge.Create();
		if (this.m_LifeGauge != null)
		{
			this.m_LifeGauge.SetOffset3D(new Vector3(0f, this.GetBodyHeight() * 1.2f, 0f));
			this.m_LifeGauge.InitValue(this.GetLife(), 0f, this.GetLifeMax());
			NGUIUtil.ChangeParentNGUI(this.m_LifeGauge.transform, appUIRootContainer.Anchor3D);
		}
		return true;
	}

	public virtual void ReleaseUiLifeGauge()
	{
		if (this.m_LifeGauge != null)
		{
			this.m_LifeGauge.Release();
		}
		this.m_LifeGauge = null;
	}

	/// <summary>
	/// Skipped when dead or when this hit will kill; creates the gauge on first use.
	/// </summary>
	public virtual void DispUiLifeGauge(float damage)
	{
		if (this.IsDead())
		{
			return;
		}
		if (this.GetLife() <= damage)
		{
			return;
		}
		if (this.m_LifeGauge == null && !this.CreateUiLifeGauge())
		{
			return;
		}
		this.m_LifeGauge.SetValue(this.GetLife() - damage);
		this.m_LifeGauge.SetPos3D(this.GetPos());
	}

	public virtual bool IsUiLifeGaugeOpen()
	{
		return this.m_LifeGauge != null && this.m_LifeGauge.OpenCloseCtrl.IsOpened;
	}

	public virtual void CreateUiAttackCount()
	{
		if (!this.IsDefaultLayer())
		{
			return;
		}
		if (this.m_AttackCount != null)
		{
			return;
		}
		this.m_AttackCount = appUICountText.Create();
		if (this.m_AttackCount != null)
		{
			this.m_AttackCount.SetPos(this.GetPos());
			this.m_AttackCount.SetOffset3D(new Vector3(0f, this.GetBodyHeight() * 1f, 0f));
			this.m_AttackCount.SetAutoRelease();
		}
	}

	public virtual void ReleaseUiAttackCount()
	{
		if (this.m_AttackCount != null)
		{
			this.m_AttackCount.Release();
			this.m_AttackCount.ImmediateRelease();
		}
		this.m_AttackCount = null;
	}

	/// <summary>
	/// Creates the label on demand; a dead object shows nothing.
	/// </summary>
	public virtual void DispUiAttackCount(bool isDisp, float value)
	{
		if (this.IsDead())
		{
			return;
		}
		if (this.m_AttackCount == null)
		{
			this.CreateUiAttackCount();
		}
		if (this.m_AttackCount != null)
		{
			this.m_AttackCount.gameObject.SetActive(isDisp);
			if (isDisp)
			{
				this.m_AttackCount.SetValue(value);
				this.m_AttackCount.SetPos(this.GetPos());
			}
		}
	}

	/// <summary>
	/// Reuses the one counter, re-registering it when inactive; a new counter gets the numeric id,
	/// when the id parses, and this element as owner.
	/// </summary>
	public virtual void CreateUiDamageRecord(appObject.DamageRecord dmgRec)
	{
		appUISpecialDamageCount appUISpecialDamageCount = null;
		if (this.m_DamageCounter != null)
		{
			appUISpecialDamageCount = this.m_DamageCounter;
			if (!appUISpecialDamageCount.IsActive)
			{
				appUIRootContainer.instance.Reuse(appUISpecialDamageCount.key, appUISpecialDamageCount);
			}
		}
		else
		{
			appUISpecialDamageCount = appUISpecialDamageCount.CreateNew();
			if (appUISpecialDamageCount == null)
			{
				return;
			}
			string id = this.GetId();
			int charaParamId = -1;
			if (int.TryParse(id, out charaParamId))
			{
				appUISpecialDamageCount.SetCharaParamId(charaParamId);
			}
			appUISpecialDamageCount.SetOwner(this.elementBase);
		}
		appUISpecialDamageCount.AddDamageRecord(dmgRec);
		this.m_DamageCounter = appUISpecialDamageCount;
	}
}
