/*
 * Runs timed attack checks. Each call to Add wraps a hit volume set and damage data in a Param and
 * queues it in m_List. Every frame the singleton's Update steps each Param through its phases:
 * INIT counts down the delay, START turns the hit volume on, HITCHECK runs Param.Update until the
 * attack ends, and END turns it off and drops the Param from the list. Several phases can pass in
 * one frame because UpdateImpl loops while isNext is set. Damage goes out through SendDamage,
 * which keeps per-target hit counts when max > 1 and lets an optional callback decide whether the
 * damage is sent.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 攻撃を制御する
/// </summary>
public class appAttackController : sysMonoBehaviour
{
	/// <summary>
	/// 処理優先度
	/// </summary>
	public enum Phase
	{
		/// <summary>
		/// UpdateImpl has no case for NONE. A Param set to NONE stays in m_List and returns true
		/// every frame without ever advancing.
		/// </summary>
		NONE,
		INIT,
		START,
		HITCHECK,
		END
	}

	/// <summary>
	/// 攻撃情報
	/// </summary>
	public class Param
	{
		// ダメージタイプ
		public appObject.DamageType type;

		// 攻撃側オブジェクト
		public appObject owner;

		// 攻撃発動者
		public appObject sender;

		// 判定
		public appAttackHit hit;

		// ダメージ情報
		public appAttackParam.Attack param;

		// 当たり回数テーブル
		public Dictionary<int, HitCount> hitCount;

		// 攻撃処理コールバック
		public AttackCallback callback;

		// 処理開始遅延
		public float delay;

		// 制限時間
		public float time;

		// ヒット間隔時間
		public float interval = 0.1f;

		// 現在のヒット数
		public int num;

		// 最大ヒット数
		public int max;

		// 処理優先度
		public Phase phase = Phase.INIT;

		/// <summary>
		/// 初期化.
		/// </summary>
		public virtual void Initialize()
		{
			// 当たり判定起動 
			hit.Activate();
			// Activate picks the first hit volume. SetEnable sets the flag that
			// appAttackHit.Update checks, and both calls are needed before any result can appear.
			hit.SetEnable(true);
		}
		
		/// <summary>
		/// 後始末
		/// </summary>
		public void Exit()
		{
			// 親を切る
			owner = null;
		}

		/// <summary>
		/// 解放処理
		/// </summary>
		public virtual void Release()
		{
			// 当たり判定破棄
			hit.SetEnable(false);
			// This is called only from the END phase and undoes Initialize: the enable flag is
			// cleared first, then the active volume is dropped.
			hit.Disactivate();
		}

		/// <summary>
		/// 更新処理
		/// </summary>
		public virtual bool Update()
		{
			// 表示がOFFになったら強制抜け
			if (owner == null || owner.gameObject == null)
			{
				// Returning false moves the Param to END. It is released and removed within the
				// same UpdateImpl call.
				return false;
			}

			// The early return comes before the time subtraction below, so the time limit is
			// frozen for as long as the owner is in hit stop.
			if (owner.IsHitStop())
			{
				return true;
			}
			
			// 現在の位置を計算して
			hit.Calc(
				owner.GetPosOffset(), 
				owner.transform.localScale, 
				false
			);
			
			// 当たり判定を更新する
			hit.Update();

			// 判定結果がヒットしていたら
			if (hit.IsResult())
			{
				// 当たり判定と接触していたらダメージを送る
				if (!Attack())
				{
					// ダメージを送りきったら指定回数送り切ったらキャンセルする
					return false;
				}
			}

			// 制限時間メンテナンス
			time -= Time.deltaTime;

			// 制限時間になったら終わらせる
			if (time <= 0.0f)
			{
				// time counts down by Time.deltaTime. With the Add default of 60 seconds at 60
				// fps, this ends the attack after about 3600 frames.
				return false;
			}

			return true;
		}

		/// <summary>
		/// ダメージを送る
		/// </summary>
		public virtual bool Attack()
		{
			// 当たり判定が無かったらはじく
			if (hit == null)
			{
				return false;
			}

			// ダメージを与えたフラグを削除しておく
			bool isDamageSend = false;

			// 与えるダメージが存在していたら
			if (param != null)
			{
				// 範囲ダメージだったら
				if (param.damage.dmgType == appAttackParam.DamageType.RANGE)
				{
					// 巡回して無敵ではないオブジェクトにダメージを送る
					for (int i = 0; i < hit.GetResultNum(); i++)
					{
						// 衝突オブジェクト
						sysHitController.Result result = hit.GetResult(i);
						// Every live result this frame is sent damage. isDamageSend is true if any
						// one of them was sent.
						if (result != null && appObjectUtil.IsAlive(result))
						{
							isDamageSend |= SendDamage(result);
						}
					}
				}
				else
				{
					// 最初に見つかった生存オブジェクト
					sysHitController.Result result = hit.GetResultAi();
					// Only RANGE damage hits every live result. Other types, and a null param,
					// call GetResultAi() with no arguments, which returns the first live result in
					// array order.
					if (result != null && appObjectUtil.IsAlive(result))
					{
						isDamageSend = SendDamage(result);
					}
				}
			}
			else
			{
				// 最初に見つかった生存オブジェクト
				sysHitController.Result result = hit.GetResultAi();
				if (result != null && appObjectUtil.IsAlive(result))
				{
					isDamageSend = SendDamage(result);
				}
			}

			// 最大ダメージ数に到達したらオブジェクトをキャンセルさせる
			if (max == 1 && isDamageSend)
			{
				// When max is 1, the first successful send ends the attack. When max > 1, limiting
				// is done per target in SendDamage. When max is 0 or below, neither check applies,
				// so a live, non-invincible target in contact is sent damage every frame until
				// time runs out.
				return false;
			}

			return true;
		}

		/// <summary>
		/// ダメージを衝突オブジェクトに付与する
		/// </summary>
		public virtual bool SendDamage(sysHitController.Result hitResult)
		{
			// The damaged object is the owner of the hit volume's element, not the hit volume
			// itself.
			appObjectElement elem = hitResult.obj.GetElement<appObjectElement>();
			if (elem != null)
			{
				appObject target = elem.GetOwner();
				if (target != null)
				{
					// 無敵状態だとダメージを送らない
					if (target.IsInvin())
					{
						// An invincible target returns false, so the hit does not count toward max
						// and does not end a single-hit attack.
						return false;
					}

					// ヒット数が1以上の設定だったら1秒間に何回当たりを取るか処理する
					if (max > 1)
					{
						// 当たり判定が無かったら生成する
						if (hitCount == null)
						{
							hitCount = new Dictionary<int, HitCount>();
						}

						// 当たり判定テーブルにまだオブジェクトが登録されていなかったら登録する
						int id = target.GetInstanceID();
						// Counters are keyed by the target appObject's instance ID, so several hit
						// volumes on one target share one count.
						if (hitCount.ContainsKey(id) == false)
						{
							hitCount.Add(id, new HitCount());
						}

						// ヒットカウント情報を取り出して判定を進めていく
						HitCount hit = hitCount[id];
						// Example with interval 0.1 and max 3: a hit at realtime 5.0 sets num 1
						// and time 5.1. A contact at 5.05 is rejected, one at 5.1 gives num 2, and
						// one at 5.2 or later gives num 3. After that the target is never hit
						// again by this Param. This uses unscaled real time, unlike delay and
						// time.
						if (hit.num >= max || hit.time > Time.realtimeSinceStartup)
						{
							// 到達数条件にひっかかったらはじく
							return false;
						}

						// ヒット数を加算して生存時間を再設定する
						hit.num++;
						hit.time = Time.realtimeSinceStartup + interval;
					}

					// ダメージ送信
					appAttackController.DamageMessage dmgMsg = null;
					// vect keeps only the x distance from the intersection point to the hit
					// object's position; y and z are zero. The message is built only when param is
					// set.
					if (param != null)
					{
						// 補間ベクトル
						Vector3 vect = new Vector3(hitResult.obj.GetPos().x - hitResult.result.intersection.x, 0.0f, 0.0f);
						dmgMsg = new DamageMessage(
							this, 
							target, 
							sender, 
							param.damage, 
							hitResult.result.intersection, 
							vect,
							type
						);
					}

					// コールバックが実装されていたら
					if (callback != null)
					{
						// 完全処理をユーザーに任せる
						if (callback.Invoke(this, hitResult))
						{
							// If the callback returns false, no damage is sent, but SendDamage
							// still returns true. The hit is still counted, and a single-hit
							// attack still ends.
							target.SendDamage(dmgMsg);
						}
					}
					else
					{
						// 標準のダメージ処理
						target.SendDamage(dmgMsg);
					}

					// ダメージを送ったことを記録
					return true;
				}
			}

			return false;
		}
	}

	/// <summary>
	/// 独自パラメータ付ダメージメッセージ
	/// </summary>
	public class DamageMessage : appObject.DamageMessage
	{
		/// <summary>
		/// Every constructor passes all arguments except self to the base, and both overrides only
		/// call the base.
		/// </summary>
		public DamageMessage(appAttackController.Param self, appObject owner, appObject _sender, appAttackParam.Damage _dmg, Vector3 _pos, Vector3 _vct, appObject.DamageType _damageType) : base(owner, _sender, _dmg, _pos, _vct, _damageType)
		{
		}
		
		public DamageMessage(Param self, appObject owner, appObject _sender, float _pow, appAttackParam.Damage _dmg, Vector3 _pos, Vector3 _vct, appObject.DamageType _damageType) : base(owner, _sender, _pow, _dmg, _pos, _vct, _damageType)
		{
		}
		
		public DamageMessage(Param self, appObject owner, float _pow, appAttackParam.Damage _dmg, Vector3 _pos, Vector3 _vct, appObject.DamageType _damageType) : base(owner, _pow, _dmg, _pos, _vct, _damageType)
		{
		}

		/// <summary>
		/// ダメージを与えた際に通知されるイベント.
		/// </summary>
		public override void DamageEvent(appObject target)
		{
			base.DamageEvent(target);
		}
		
		/// <summary>
		/// 自分自身が削除された際に通知されるイベント.
		/// </summary>
		public override void RemoveEvent()
		{
			base.RemoveEvent();
		}
	};

	/// <summary>
	/// ヒット数記録用
	/// </summary>
	public class HitCount
	{
		// 現在のヒット数
		public int num;

		// ヒット確認間隔
		public float time;
	};

	/// <summary>
	/// コールバック処理
	/// </summary>
	public delegate bool AttackCallback(Param param, sysHitController.Result result);
	
	/// <summary>
	/// 攻撃処理リスト
	/// </summary>
	private List<Param>	m_List			= new List<Param>();

	#region Singleton
	/// <summary>
	/// The instance is set in Awake. If several controllers exist, the one whose Awake runs last is
	/// kept.
	/// </summary>
	private static appAttackController m_Instance = null;
	public static appAttackController instance { get { return m_Instance; } }

	public static bool HasInstance()
	{
		return m_Instance != null;
	}
	#endregion

	/// <summary>
	/// 起動時の処理
	/// </summary>
	void Awake()
	{
		m_Instance = this;
	}

	/// <summary>
	/// 初期化.
	/// </summary>
	public override void Initialize()
	{
		base.Initialize();
	}
	
	/// <summary>
	/// 解放処理.
	/// </summary>
	public override void Release()
	{
		m_List.Clear();

		base.Release();
	}

	/// <summary>
	/// 更新処理.
	/// </summary>
	public void Update()
	{
		// While the controller is uninitialized or paused, no Param advances, so delays and time
		// limits are frozen.
		if (!this.isInitialized || isPaused)
		{
			return;
		}

		// 全て処理したら終わるとき
		for (int i = 0; i < m_List.Count; i++)
		{
			// 1回の処理で終わるのが前提!
			if (!UpdateImpl(m_List[i]))
			{
				// 判定は早めに削除しておいて安全にしておく
				m_List.RemoveAt(i);
				// Stepping i back makes sure the element that shifts into slot i is still
				// processed in this pass.
				i--;
			}
		}
	}
	
	/// <summary>
	/// 更新処理
	/// </summary>
	public bool UpdateImpl(Param param)
	{
		// 処理を繰り返すかフラグ
		bool isNext = false;
		
		// 処理を繰り返す(※処理はフェイズによって完結しなければいけない)
		do
		{
			isNext = false;
			
			switch(param.phase)
			{
			// Initialize
			case Phase.INIT:
				{
					// With delay 0, the first update drops delay to -deltaTime and moves to START,
					// then HITCHECK, in the same call. The first hit check therefore runs on the
					// frame the Param is first updated.
					param.delay -= Time.deltaTime;
					if (param.delay <= 0.0f)
					{
						param.phase = Phase.START;
						isNext = true;
					}
				}
				break;
				
			// Initialize
			case Phase.START:
				{
					// 初期化を実行
					param.Initialize();
					
					// 更新処理を実行
					param.phase = Phase.HITCHECK;
					
					// 継続して実行
					isNext = true;
				}
				break;
				
			// Update
			case Phase.HITCHECK:
				{
					if (!param.Update())
					{
						// 終了予約
						param.phase = Phase.END;
						
						// 継続して実行
						isNext = true;
					}
				}
				break;
				
			// 終了
			case Phase.END:
				{
					// 解放処理を実行
					param.Release();
					
					// 処理終了
					return false;
				}
			}
		}while(isNext);
		
		return true;
	}

	/// <summary>
	/// 攻撃処理登録
	/// </summary>
	public Param Add(appObject owner, appObject sender, appAttackHit hit, appAttackParam.Attack attack, float delay, float time, float interval, int max, AttackCallback callback)
	{
		// With no hit set, nothing is queued and callers get null.
		if (hit == null)
		{
			return null;
		}

		// 攻撃制御情報を作成して
		Param param = new Param();

		// パラメータを設定
		param.owner			= owner;
		param.sender		= sender;
		param.hit			= hit;
		param.param			= attack;
		param.delay			= delay;
		param.time			= time;
		param.interval		= interval;
		param.max			= max;
		param.callback		= callback;

		// 追加して完了
		m_List.Add(param);

		return param;
	}
	
	/// <summary>
	/// 攻撃判定生成
	/// </summary>
	public Param Add(appObject owner, appObject sender, appAttackHit hit, appAttackParam.Attack attack, float delay)
	{
		// Default values: a 60-second limit, a 0.1-second hit interval, a single hit and no
		// callback.
		return Add(owner, sender, hit, attack, delay, 60.0f, 0.1f, 1, null);
	}
	
	/// <summary>
	/// 攻撃判定生成
	/// </summary>
	public Param Add(appObject owner, appObject sender, appAttackHit hit, appAttackParam.Attack attack)
	{
		return Add(owner, sender, hit, attack, 0.0f, 60.0f, 0.1f, 1, null);
	}
}
