/*
 * Keeps the timed status effects acting on one owner object. Add either refreshes a matching
 * active entry in place or queues a new Param. Update first activates queued entries, replacing
 * any active entry with the same key, then ticks every active entry: interval-gated MAIN work,
 * EVERY work on each pass, and removal once its time runs out. CalcValue folds all active entries
 * of one Type into a single modifier for a base stat. Optional callbacks can veto requests, add
 * calculation terms and observe events, while visual effects and looping sounds are shared per
 * type and released when the last entry of that type ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ステータス変化を管理するクラス
/// </summary>
public class appCondition
{
	/// <summary>
	/// コールバック（実行可能かどうかの確認）.
	/// </summary>
	public delegate bool RequestCallback( Param param );

	/// <summary>
	/// コールバック（効果値計算）.
	/// </summary>
	public delegate void CalcCallback( Type type, ref CalcParam calcParam );

	/// <summary>
	/// コールバック（条件が発動している間の毎フレーム処理）.
	/// </summary>
	public delegate bool CondCallback( Param param );

	/// <summary>
	/// コールバック（イベントの検知）.
	/// </summary>
	public delegate void EventCallback( EventType ev, Param param );

	/// <summary>
	/// 効果値設定方式
	/// </summary>
	public enum AddMode
	{
		/// <summary>
		/// MULTIPLE, MULTIPLEx2, ADD and RATE are the modes CalcParam.Check folds into a result.
		/// VALUE_ATK and VALUE_LIFE add no term there but still mark the calculation valid, and
		/// VALUE_LIFE also switches poison damage to a max-life base.
		/// </summary>
		MULTIPLE	= 0,	/// 通常の乗算.
		MULTIPLEx2	= 1,	/// 固定倍率の積み.
		ADD			= 2,	/// 加算.
		RATE		= 3,	/// 倍率.

		VALUE_ATK	= 10,	/// 攻撃力を基準とした値
		VALUE_LIFE	= 11,	/// HPを基準とした値
	}

	/// <summary>
	/// 効果タイプ.
	/// </summary>
	public enum Type
	{
		/// <summary>
		/// Values are cast straight from the integer "type" field when data is decoded, so
		/// renumbering a member changes which effect existing data maps to.
		/// </summary>
		NONE		= 0,

		LIFE		,
		ATK			,	//< 攻撃
		ATKSPEED	,	//< 攻撃速度
		DEF			,
		HEAL		,
		MOVE		,	//< 移動ブースト.
		CRT			,
		JUMP		,
		ANM			= 9	,	//< キャラアニメ再生速度

		GUARD_ACTION = 60,	//< ジャスト回避

		WEAPON_LV_MAX = 80,
		ABILITY		,	//< Weapon/Boss/NPCの能力付加
		RAVEN		,	//< 自分の好きなタイミングでバフを使用できるようになる.
		BERSERK		,	//< ボスの狂暴化

		DAMAGE_CUT	= 100,
		IGNORE_DEF	,
		RECOVER_LIFE,
		RECOVER_COND,	//< デバフの回復.
		RECOVER_ANGER,	//< 怒り回復
		DAMAGE_RATE ,	//< 与ダメージ倍率

		/// <summary>
		/// ClearDebuff treats these four kinds as debuffs whatever their value; any other kind
		/// counts as a debuff only when its value is negative.
		/// </summary>
		POISON		= 200,	//< 毒.
		SHOCK		,	//< 感電.
		FREEZE		,	//< 凍結.
		DIZZY		,	//< 麻痺.
		
		WEATHER_RAIN = 300
	}

	/// <summary>
	/// イベントの種類.
	/// </summary>
	public enum EventType
	{
		/// <summary>
		/// PREPARE fires for a new entry during activation and for a refreshed one in Add, BEGIN on
		/// activation in Update, MAIN on interval ticks, EVERY on every Update pass, and END on
		/// removal.
		/// </summary>
		PREPARE	,	//< 実行可能判定後、実行直前.
		BEGIN	,	//< 開始時.
		MAIN	,	//< 実行中.
		EVERY	,	//< 毎フレーム.
		END		,	//< 終了.
	}

	/// <summary>
	/// パラメータ情報クラス.
	/// </summary>
	public class ParamInfo
	{
		/// <summary>
		/// Data template that Add copies into a Param; the sender and attack snapshot come from
		/// Add, not from here.
		/// </summary>
		public AddMode		mode;
		public Type			type;
		public float		time;
		public float		interval;
		public float		value;
		public IDictionary	work;

		public ParamInfo()
		{
			
		}

		/// <summary>
		/// With null input every field keeps its default: Type NONE, AddMode MULTIPLE, zero numbers
		/// and null work.
		/// </summary>
		public ParamInfo( IDictionary json )
		{
			if ( json != null ) Decode( json );
		}

		public ParamInfo( sysJson json )
		{
			if ( json != null ) Decode( json );
		}

		public virtual void Decode( IDictionary json )
		{
			// In the data, the effect value is stored under "rate" and the interval under "itvl".
			type		= (Type)MiniJSONUtil.GetSafeInt( json, "type" );
			mode		= (AddMode)MiniJSONUtil.GetSafeInt( json, "mode" );
			time		= MiniJSONUtil.GetSafeFloat( json, "time" );
			interval	= MiniJSONUtil.GetSafeFloat( json, "itvl" );
			value		= MiniJSONUtil.GetSafeFloat( json, "rate" );
			if ( json.Contains( "work" ) )
			{
				work = MiniJSONUtil.GetSafeDictionary( json, "work" );
				if ( work != null )
				{
					// Keys are copied into an array first, so the loop does not write into the
					// dictionary while enumerating its own key collection.
					var keys = new string[work.Keys.Count];
					work.Keys.CopyTo( keys, 0 );

					for ( int i = 0, count = keys.Length; i < count; ++i )
					{
						if ( work[keys[i]] is string )
						{
							var str = ((string)work[keys[i]]);
							var vf = 0.0f;
							var vi = 0;
							// Numeric strings are converted in place: "3" becomes int 3, while
							// "2.5" fails the int parse and becomes float 2.5. Other strings and
							// non-string values are left as they are.
							if ( Int32.TryParse( str, out vi ) ) work[keys[i]] = vi;
							else if ( Single.TryParse( str, out vf ) ) work[keys[i]] = vf;
						}
					}
				}
			}
		}

		public virtual void Decode( sysJson json )
		{
			type		= (Type)json.GetFieldInt( "type" );
			mode		= (AddMode)json.GetFieldInt( "mode" );
			time		= json.GetFieldFloat( "time" );
			interval	= json.GetFieldFloat( "itvl" );
			value		= json.GetFieldFloat( "rate" );
			if ( json.HasField( "work" ) )
			{
				// Unlike the IDictionary overload, a "work" field that is present always yields a
				// new dictionary, which is empty when the field has no entries.
				work = new System.Collections.Generic.Dictionary<string, object>();

				var workJson = json.GetField( "work" );
				if ( workJson != null && workJson.count > 0 )
				{
					foreach ( var kv in workJson.dict )
					{
						// Only bool, string and float-flagged entries are copied; entries of any
						// other JSON kind are dropped.
						if ( kv.Value.isBool )
						{
							work.Add( kv.Key, kv.Value.b );
						}
						else if ( kv.Value.isString )
						{
							var str = ( kv.Value.str );
							var vf = 0.0f;
							var vi = 0;
							if ( Int32.TryParse( str, out vi ) ) work.Add( kv.Key, vi );
							else if ( Single.TryParse( str, out vf ) ) work.Add( kv.Key, vf );
							else work.Add( kv.Key, str );
						}
						else if ( kv.Value.isFloat )
						{
							// A number is stored as int when its int and float readings agree, so
							// 3.0 becomes int 3 while 2.5 stays a float.
							var vf = workJson.GetFieldFloat( kv.Key );
							var vi = workJson.GetFieldInt( kv.Key );
							if ( vi == vf ) work.Add( kv.Key, vi );
							else work.Add( kv.Key, vf );
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// パラメータクラス.
	/// </summary>
	public class Param
	{
		/// <summary>
		/// Set by OnEvent_End, so code holding this object can tell that it has left the active
		/// set.
		/// </summary>
		public bool			end;	//< 条件が終了しているかどうか.

		public AddMode		mode;	//< 効果値設定方式.
		public int			sender;	//< 発生させたオブジェクトのUniqueID.
		public Type			type;	//< 効果種類.
		public int			frame;		//< これまでに経過したフレーム数.
		public float		totalTime;	//< これまでに経過した時間(秒).
		/// <summary>
		/// Update resets it to 0 on each interval tick; OnEvent_Begin primes it to interval so that
		/// the first pass ticks at once.
		/// </summary>
		public float		elapsedTime;//< 前回発動時からこれまでに経過した時間
		/// <summary>
		/// Update counts it down and removes the entry on the pass where it is at or below zero,
		/// after that pass's MAIN and EVERY work has run.
		/// </summary>
		public float		time;		//< 持続時間(秒).
		public float		interval;	//< 発動間隔(秒).
		public float		value;		//< 効果値.
		/// <summary>
		/// Snapshot of the sender owner's attack, taken when the element overload of Add creates
		/// the entry; the int-sender overloads store 0. Poison damage multiplies it by value unless
		/// the mode is VALUE_LIFE.
		/// </summary>
		public float		atk;		//< 攻撃力.
		public IDictionary	work;		//< 追加パラメータ.

		/// <summary>
		/// Runs only on interval ticks; returning false removes the entry at the end of that Update
		/// pass.
		/// </summary>
		public CondCallback	callback;	//< 発動中毎フレーム呼出.

		public Param()
		{
		}

		/// <summary>
		/// パラメータが増加状態かどうか.
		/// </summary>
		public bool isUp
		{
			get
			{
				// RATE values act as multipliers by absolute value, so 1.2 and -1.2 both count as
				// up, 0.8 counts as down, and exactly 1.0 counts as up.
				if ( mode == AddMode.RATE )
				{
					return ( Mathf.Abs( value ) >= 1.0f );
				}

				// For every other mode the sign alone decides, so 0.0 counts as down.
				return ( value > 0.0f );
			}
		}

		/// <summary>
		/// パラメータが減少状態かどうか.
		/// </summary>
		public bool isDown
		{
			get
			{
				return !isUp;
			}
		}
	}

	/// <summary>
	/// パラメータの計算用構造体.
	/// </summary>
	public struct CalcParam
	{
		/// <summary>
		/// Stays false until a term is added, which tells CalcValue to return its input unchanged.
		/// </summary>
		public bool	isValid;
		private float	mul1;
		private float	mul2;
		private float	add;
		private float	rate;

		/// <summary>
		/// Must be called before use, because a default struct has rate 0 and would make Get return
		/// 0 for every input.
		/// </summary>
		public void Clear()
		{
			isValid	= false;
			mul1	= 0.0f;
			mul2	= 0.0f;
			add		= 0.0f;
			rate	= 1.0f;
		}

		public void Multiple( float v )
		{
			isValid	= true;
			// Terms add rather than compound: two +0.2 entries give mul1 = 0.4, meaning x1.4
			// rather than x1.44.
			this.mul1 += v;
		}

		public void MultipleX2( float v )
		{
			isValid	= true;
			this.mul2 += v;
		}

		public void Add( float v )
		{
			isValid	= true;
			this.add += v;
		}

		public void Rate( float v )
		{
			isValid	= true;
			// Rates compound: 1.5 and 2.0 together give x3.0.
			this.rate *= v;
		}

		public void Check( Param param )
		{
			// Sends the Param to the accumulator for its mode; RATE uses the absolute value, so a
			// negative rate acts as its magnitude.
			if ( param.mode == AddMode.MULTIPLE )
			{
				Multiple( param.value );
			}
			else if ( param.mode == AddMode.MULTIPLEx2 )
			{
				MultipleX2( param.value );
			}
			else if ( param.mode == AddMode.ADD )
			{
				Add( param.value );
			}
			else if ( param.mode == AddMode.RATE )
			{
				Rate( Mathf.Abs( param.value ) );
			}

			// Set whatever the mode, so VALUE_ATK and VALUE_LIFE entries also make the result
			// valid although they add no term.
			isValid = true;
		}

		/// <summary>
		/// 指定値に対して計算結果を取得.
		/// </summary>
		public float Get( float value )
		{
			// Example with base 100, MULTIPLE 0.2, MULTIPLEx2 0.5, ADD 10 and RATE 1.5: 100+20 =
			// 120, then x1.5 = 180, +10 = 190, x1.5 = 285.
			return ( ( value + value * this.mul1 ) * ( 1.0f + mul2 ) + add ) * rate;
		}
	}

	/// <summary>
	/// Receives recovery, damage, shader colour and action requests, and is the parent for effects;
	/// effect creation and the MAIN and EVERY handlers dereference it without a null check, so it
	/// must be set before Update activates or ticks entries.
	/// </summary>
	private appObject								m_Owner;		//< このインスタンスを所有するオブジェクト.
	/// <summary>
	/// Entries queued by Add; they take effect only at the next Update.
	/// </summary>
	private List<Param>								m_Requests = new List<Param>();				//< 条件リクエスト一覧.
	/// <summary>
	/// Active entries grouped by Type. Removals can leave an empty list under a key, which HasType
	/// treats as not active.
	/// </summary>
	private Dictionary<Type, List<Param>>			m_Params   = new Dictionary<Type, List<Param>>();		//< 実行中の条件一覧.
	/// <summary>
	/// Holds at most one tracked effect per Type, shared by all entries of that type and stopped
	/// when the last of them ends.
	/// </summary>
	private Dictionary<Type, sysEffect>				m_Effects  = new Dictionary<Type, sysEffect>();		//< 発生させているエフェクト.
	/// <summary>
	/// Looping sound channel ids per Type, started in PlaySE and stopped in OnEvent_End.
	/// </summary>
	private Dictionary<Type, int>					m_LoopSEs  = new Dictionary<Type, int>();		//< ループ再生SE.

	private RequestCallback							m_RequestCallback;
	private CalcCallback							m_CalcCallback;
	private EventCallback							m_EventCallback;

	public static int SENDER_WEATHER = -1;
	public static int SENDER_GUARDACTION = -2;

	public appCondition()
	{
	}

	/// <summary>
	/// 初期化.
	/// </summary>
	public void Initialize( appObject owner )
	{
		// Empties queued and active entries without firing END, so effects, looping sounds and
		// abilities those entries started are not undone here; Clear goes through Remove instead.
		SetOwner( owner );
		m_Requests.Clear();
		m_Params.Clear();
	}

	/// <summary>
	/// 開放.
	/// </summary>
	public void Release()
	{
		m_Requests.Clear();
		m_Params.Clear();
	}

	/// <summary>
	/// 全消去.
	/// </summary>
	public void Clear()
	{
		// Queued requests are dropped silently, since none of them has begun.
		m_Requests.Clear();

		var values = m_Params.Values;
		foreach ( var type in values )
		{
			if ( type != null )
			{
				// Walks backwards because Remove deletes from this same list; the removal that
				// empties a type triggers the shared cleanup in OnEvent_End.
				for ( int i = type.Count - 1; i >= 0; --i )
				{
					Remove( type[i] );
				}
			}
		}
		
		// Removes the now-empty lists as well, so no Type key remains.
		m_Params.Clear();
	}

	/// <summary>
	/// 更新.
	/// </summary>
	public void Update( float deltaTime )
	{
		// Reads the live Count, so requests that callbacks append during this loop are also
		// activated in this pass.
		for ( int i = 0; i < m_Requests.Count; ++i )
		{
			// A request the request callback rejects is not retried: the Clear after this loop
			// discards it.
			Param param = m_Requests[i];

			// 開始できる状態かどうか.
			if ( !OnEvent_Request( param ) ) continue;

			if ( param != null )
			{
				// すでに同じ効果が実行中か.
				Param existsParam = GetParam( param.sender, param.mode, param.value, param.type );

				// A running entry with the same key is replaced rather than stacked. This also
				// covers two requests for one key queued in the same frame, because the first is
				// already active when the second is checked.
				if ( existsParam != null )
				{
					// The replacement keeps the old entry's total time. Removing the old entry
					// fires its END, which stops the type's effect if it was the only entry,
					// before BEGIN starts the new one below.
					param.totalTime			= existsParam.totalTime;
					if ( param.interval > 0.0f ) param.elapsedTime = existsParam.elapsedTime;
					Remove( existsParam );
				}
				else
				{
					// 効果開始処理.
					OnEvent_Prepare( param );
				}

				// 追加.
				List<Param> paramList;
				if ( !m_Params.TryGetValue( param.type, out paramList ) )
				{
					paramList = new List<Param>();
					m_Params.Add( param.type, paramList );
				}
				
				// The entry joins m_Params before BEGIN, so CalcValue inside OnEvent_Begin already
				// counts it.
				paramList.Add( param );

				// 開始処理.
				OnEvent_Begin( param );
			}
		}
		
		m_Requests.Clear();

		foreach ( var kv in m_Params )
		{
			List<Param> paramList = kv.Value;

			for ( int i = 0; i < paramList.Count; ++i )
			{
				Param param = paramList[i];
				if ( param == null ) continue;

				bool remove = false;

				bool isValid = true;
				// With an interval, MAIN and the callback run only once elapsedTime reaches it.
				// For example, interval 1.0 at 0.25 s frames fires on the first pass, which Begin
				// primed, and then on every fourth pass. With no interval they run on every pass.
				if ( param.interval > 0.0f )
				{
					if ( param.elapsedTime >= param.interval ) param.elapsedTime = 0.0f;
					else isValid = false;
				}

				if ( isValid )
				{
					// 更新.
					OnEvent_Main( param );

					// コールバック.
					if ( param.callback != null && !(param.callback( param )) )
					{
						remove = true;
					}
				}

				// EVERY runs on every pass, whether or not the interval gate opened.
				OnEvent_MainEvery( param );

				// 終了.
				if ( remove || param.time <= 0.0f )
				{
					// Removal fires END; stepping i back keeps the following entry from being
					// skipped.
					Remove( param );
					i--;
				}
				else
				{
					// Counters advance only for entries that survive the pass, and time counts
					// down by the same step.
					param.frame++;
					param.totalTime		+= deltaTime;
					param.elapsedTime	+= deltaTime;
					param.time			-= deltaTime;
				}
			}
		}
	}

	/// <summary>
	/// デバフを消去.
	/// </summary>
	public bool ClearDebuff()
	{
		// Reports whether any queued or active entry was cleared.
		bool res = false;

		// 新規リクエスト.
		for ( int i = 0; i < m_Requests.Count; ++i )
		{
			Param param = m_Requests[i];

			// A queued request is deleted outright when it is one of the four ailment kinds or
			// carries a negative value.
			if ( param.type == Type.POISON
			  || param.type == Type.SHOCK
			  || param.type == Type.FREEZE
			  || param.type == Type.DIZZY
			  || param.value < 0.0f )
			{
				res = true;
				m_Requests.RemoveAt( i );
				i--;
			}
		}

		// 実行中のもの.
		foreach ( var cond in m_Params )
		{
			// Active ailments are all flagged, other active entries only when their value is
			// negative. Flagging sets time to 0, so Update removes the entry at its next check,
			// after that pass's EVERY work and any MAIN tick that is due.
			if ( cond .Key == Type.POISON
			  || cond .Key == Type.SHOCK
			  || cond .Key == Type.FREEZE
			  || cond .Key == Type.DIZZY )
			{
				var paramList = cond.Value;
				for ( int i = 0; i < paramList.Count; ++i )
				{
					res = true;
					paramList[i].time = 0.0f;	//< 消去予約.
				}
			}
			else
			{
				var paramList = cond.Value;
				for ( int i = 0; i < paramList.Count; ++i )
				{
					if ( paramList[i].value < 0.0f )
					{
						res = true;
						paramList[i].time = 0.0f;	//< 消去予約.
					}
				}
			}
		}

		return res;
	}


	/// <summary>
	/// オーナー設定.
	/// </summary>
	public void SetOwner( appObject owner )
	{
		m_Owner = owner;
	}

	/// <summary>
	/// リクエスト(効果発動)コールバック設定.
	/// </summary>
	public void SetRequestCallback( RequestCallback callback )
	{
		// Consulted both when Update activates a queued request and when Add refreshes a running
		// entry; returning false blocks either one.
		m_RequestCallback = callback;
	}

	/// <summary>
	/// 効果値計算コールバックの設定.
	/// </summary>
	public void SetCalcCallback( CalcCallback callback )
	{
		// Called by CalcValue after the active entries are folded in, so outside code can add
		// terms to the same CalcParam.
		m_CalcCallback = callback;
	}

	/// <summary>
	/// イベントコールバック設定.
	/// </summary>
	public void SetEventCallback( EventCallback callback )
	{
		m_EventCallback = callback;
	}

	/// <summary>
	/// 指定した条件を消去.
	/// </summary>
	public void Remove( Param param )
	{
		// END fires whenever the type has a list, even if this param was not in it. END's shared
		// cleanup runs only if the list is now empty.
		List<Param> paramList = null;
		if ( m_Params.TryGetValue( param.type, out paramList ) )
		{
			paramList.Remove( param );

			OnEvent_End( param );
		}
	}

	/// <summary>
	/// 指定した条件の種類を消去.
	/// </summary>
	public void Remove( Type type )
	{
		// Entries are ended while still in the list, so HasType stays true inside OnEvent_End and
		// its last-of-type cleanup is skipped there. For BERSERK the tracked effect is stopped
		// here directly, and the list is emptied afterwards.
		List<Param> paramList = null;
		if ( m_Params.TryGetValue( type, out paramList ) )
		{
			for ( int i = 0; i < paramList.Count; ++i )
			{
				OnEvent_End( paramList[i] );

				// バーサークエフェクトだけ特別対応.
				if ( type == Type.BERSERK && m_Effects.ContainsKey( type ) )
				{
					sysEffect eff = m_Effects[type];
					if ( eff != null && !eff.IsDead() ) eff.Stop();
					m_Effects.Remove( type );
				}
			}
			
			paramList.Clear();
		}
	}

	/// <summary>
	/// 指定した送信者の条件を消去.
	/// </summary>
	public void RemoveAll( int senderIndex )
	{
		// Matches are collected with FindAll first. Each one leaves its list before its END fires,
		// so the last entry of a type does trigger the shared cleanup.
		List<Param> removeParamList = null;
		foreach ( var kv in m_Params )
		{
			removeParamList = kv.Value.FindAll( ( Param o ) => { return o.sender == senderIndex; } );
			if ( removeParamList != null && removeParamList.Count > 0 )
			{
				for ( int i = 0, e = removeParamList.Count; i < e; ++i )
				{
					kv.Value.Remove( removeParamList[i] );

					OnEvent_End( removeParamList[i] );
				}
			}
		}
	}

	/// <summary>
	/// 効果を追加.
	/// </summary>
	public void Add( appObjectElement sender, ParamInfo info )
	{
		// A null sender gives INDEX_INVALID as the sender id and an attack snapshot of 0.
		appObject owner = sender != null ? sender.GetOwner() : null;
		int senderIndex = sender != null ? sender.GetIndex() : appObject.INDEX_INVALID;

        // Only active entries are matched. An existing one is refreshed in place with new time,
        // interval, value and work and gets PREPARE but no BEGIN, so its effect and sound are not
        // replayed and its attack snapshot is kept. A new entry is queued for the next Update.
        Param param = GetParam(senderIndex, info.mode, info.value, info.type);

		if ( param != null )
		{
			if ( OnEvent_Request( param ) )
			{
				param.time			= info.time;
				param.interval		= info.interval;
				param.value			= info.value;
				param.work			= info.work;

				OnEvent_Prepare( param );
			}
		}
		else
		{
			param				= new Param();
			param.sender		= senderIndex;
			param.mode			= info.mode;
			param.type			= info.type;
			param.time			= info.time;
			param.interval		= info.interval;
			param.value			= info.value;
			param.atk			= ( owner != null ) ? owner.GetAtk() : 0.0f;
			param.work			= info.work;

			m_Requests.Add( param );
		}
	}

	/// <summary>
	/// 効果を追加.
	/// </summary>
	public void Add( int sender, AddMode mode, Type type, float time, float interval, float value )
	{
        // Follows the same refresh-or-queue rule as the element overload, but with a raw sender
        // id, no attack snapshot and no work data.
        Param param = GetParam(sender, mode, value, type);
		
		if ( param != null )
		{
			if ( OnEvent_Request( param ) )
			{
				param.time			= time;
				param.interval		= interval;
				param.value			= value;

				OnEvent_Prepare( param );
			}
		}
		else
		{
			param				= new Param();
			param.sender		= sender;
			param.mode			= mode;
			param.type			= type;
			param.time			= time;
			param.interval		= interval;
			param.value			= value;
            param.atk           = 0.0f;
			param.work			= null;

			m_Requests.Add( param );
		}
	}

	/// <summary>
	/// 効果を追加.
	/// </summary>
	public void Add( int sender, AddMode mode, Type type, float time, float value )
	{
		// An interval of 0 makes MAIN run on every Update pass.
		Add( sender, mode, type, time, 0.0f, value );
	}

	/// <summary>
	/// 効果を追加.
	/// </summary>
	public void Add( int sender, ParamInfo info )
	{
        // Follows the same refresh-or-queue rule, taking the data fields from info and setting the
        // attack snapshot to 0.
        Param param = GetParam(sender, info.mode, info.value, info.type);
		
		if ( param != null )
		{
			if ( OnEvent_Request( param ) )
			{
				param.time			= info.time;
				param.interval		= info.interval;
				param.value			= info.value;
				param.work			= info.work;

				OnEvent_Prepare( param );
			}
		}
		else
		{
			param				= new Param();
			param.sender		= sender;
			param.mode			= info.mode;
			param.type			= info.type;
			param.time			= info.time;
			param.interval		= info.interval;
			param.value			= info.value;
			param.atk			= 0.0f;
			param.work			= info.work;

			m_Requests.Add( param );
		}
	}

	/// <summary>
	/// 指定した条件が発動中かどうか.
	/// </summary>
	public bool HasType( Type type )
	{
		List<Param> paramList = null;

		if ( m_Params.TryGetValue( type, out paramList ) )
		{
			// A key whose list has been emptied counts as not active.
			return paramList.Count > 0;
		}

		return false;
	}

	/// <summary>
	/// 常に合成するタイプかどうか
	/// </summary>
	private bool IsSameType( Type type )
	{
		// Chooses which field GetParam pairs with the sender to find a duplicate; it returns true
		// only for ABILITY.
		if ( type == Type.ABILITY )
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// 指定した条件が格納されているパラメータリストを取得
	/// </summary>
	public List<Param> GetParamList( Type type )
	{
		List<Param> paramList = null;
		
		if ( m_Params.TryGetValue( type, out paramList ) )
		{
			// Returns the live list, so any change the caller makes alters the active set
			// directly.
			return paramList;
		}

		return null;
	}

	/// <summary>
	/// 指定した条件のパラメータを取得
	/// </summary>
	public Param GetParam( Type type )
	{
		List<Param> paramList = null;
		
		if ( m_Params.TryGetValue( type, out paramList ) )
		{
			// Returns the first entry in activation order and ignores any others of the same type.
			if ( paramList.Count > 0 ) return paramList[0];
		}

		return null;
	}

	/// <summary>
	/// 指定した条件のパラメータを取得
	/// </summary>
	public Param GetParam( int sender, AddMode mode, float value, Type type )
	{
		List<Param> paramList = null;
		
		if ( m_Params.TryGetValue( type, out paramList ) )
		{
			int index = -1;
			
			// Most types treat sender plus mode as one slot, so a new effect from the same source
			// and mode replaces the old one. ABILITY matches on sender plus value because value
			// carries the ability id, which lets one sender hold several abilities at once.
			if ( !IsSameType( type ) )
			{
				index = paramList.FindIndex( ( Param p ) => { return p.sender == sender && p.mode == mode; } );
			}
			else
			{	// 送信者、タイプは同じだとしても制御値が異なる場合は別物として扱う場合は別の処理で比較する.
				index = paramList.FindIndex( ( Param p ) => { return p.sender == sender && p.value == value; } );
			}

			if ( index != -1 )
			{
				return paramList[index];
			}
		}

		return null;
	}

	/// <summary>
	/// パラメータを計算した結果の値を取得.
	/// </summary>
	public float CalcValue( Type type, float value )
	{
		CalcParam calc = new CalcParam();
		calc.Clear();
		
		List<Param> paramList = null;

		if ( m_Params.TryGetValue( type, out paramList ) )
		{
			for ( int p = 0; p < paramList.Count; p++ )
			{
				calc.Check( paramList[p] );
			}
		}
		
		// 外部用のイベントがあればここでコール.
		if ( m_CalcCallback != null )
		{
			m_CalcCallback( type, ref calc );
		}
		
		// 結果.
		if ( calc.isValid )
		{
			// The result is floored at 0: an ADD of -150 on a base of 100 gives -50, which becomes
			// 0. With no active entries and no callback term, the input comes back unchanged.
			value = calc.Get( value );
			if ( value < 0.0f )
			{
				value = 0.0f;
			}
		}

		return value;
	}

	/// <summary>
	/// 引数で指定した条件が格納している最大の効果値を取得
	/// </summary>
	public float GetValueMax(Type type)
	{
		List<Param> paramList = null;

		if (m_Params.TryGetValue(type, out paramList))
		{
			// Starts at 0, so only positive values register: an all-negative list and a missing
			// type both yield 0.
			float max = 0.0f;
			for ( int p = 0; p < paramList.Count; p++ )
			{
                if (paramList[p].value > max)
                {
                    max = paramList[p].value;
                }
			}

            return max;
		}

        return 0.0f;
    }
	// ここからイベント.

	/// <summary>
	/// リクエスト(効果発動)イベント.
	/// </summary>
	private bool OnEvent_Request( Param param )
	{
		// With no callback set, every request is allowed.
		if ( m_RequestCallback != null && !(m_RequestCallback( param )) )
		{
			return false;
		}

		return true;
	}

	/// <summary>
	/// 開始前準備イベント.
	/// </summary>
	private void OnEvent_Prepare( Param param )
	{
		if ( m_EventCallback != null )
		{
			m_EventCallback( EventType.PREPARE, param );
		}
	}

	/// <summary>
	/// 開始イベント.
	/// </summary>
	private void OnEvent_Begin( Param param )
	{
		if ( m_EventCallback != null )
		{
			m_EventCallback( EventType.BEGIN, param );
		}

		// Sound is handled first and does not depend on the effect handling below.
		PlaySE( param );

		sysEffect eff = null;
        switch ( param.type )
		{
			case Type.ATK:
				{
					// The effect is chosen from the combined value of all active ATK entries at
					// base 1.0, this one included: for example, MULTIPLE -0.3 gives 0.7 and shows
					// the down effect.
					m_Effects.TryGetValue( param.type, out eff );

					string effectName = null;
					float modifiedValue = CalcValue( param.type, 1.0f );
					if ( modifiedValue >= 1.0f )
					{
						effectName = "eff_buff_attackup";
					}
					else
					{
						effectName = "eff_statedown";
					}

					// A running effect with a different name is stopped and replaced. A matching
					// one is kept and eff is set to null, so the Add at the end does not insert a
					// duplicate key, which Dictionary.Add would throw on.
					if ( eff != null && eff.name != effectName )
					{
						if ( !eff.IsDead() ) eff.Stop();
						eff = null;
						m_Effects.Remove( param.type );
					}

					if ( eff == null )
					{
						eff = appEffectFactory.Create( effectName, m_Owner.gameObject.transform, true );
					}
					else
					{
						eff = null;
					}
				}
            	break;
            
			case Type.DEF:
            	break;

			case Type.MOVE:
				{
					m_Effects.TryGetValue( param.type, out eff );

					string effectName = null;
					float modifiedValue = CalcValue( param.type, 1.0f );
					if ( modifiedValue >= 1.0f )
					{
						effectName = "eff_buff_speedup";
					}
					else
					{
						effectName = "eff_statedown";
					}

					if ( eff != null && eff.name != effectName )
					{
						if ( !eff.IsDead() ) eff.Stop();
						eff = null;
						m_Effects.Remove( param.type );
					}

					if ( eff == null )
					{
						eff = appEffectFactory.Create( effectName, m_Owner.gameObject.transform, true );
					}
					else
					{
						eff = null;
					}
				}
            	break;
            
			case Type.CRT:
            	break;

			case Type.GUARD_ACTION:
				{
					m_Effects.TryGetValue( param.type, out eff );

					string effectName = null;
					// Value 1, 2 or 3 selects the effect level.
					if ( param.value == 1.0f )
					{
						effectName = "Eff_action_justguard_Lv1";
					}
					else if ( param.value == 2.0f )
					{
						effectName = "Eff_action_justguard_Lv2";
					}
					else if ( param.value == 3.0f )
					{
						effectName = "Eff_action_justguard_Lv3";
					}

					if ( eff != null && eff.name != effectName )
					{
						if ( !eff.IsDead() ) eff.Stop();
						eff = null;
						m_Effects.Remove( param.type );
					}

					if ( eff == null )
					{
						eff = appEffectFactory.Create( effectName, m_Owner.gameObject.transform, true );
					}
					else
					{
						eff = null;
					}
				}
				break;
				
			case Type.WEAPON_LV_MAX:
				// Creates the effect only when the type has none yet; later entries share it until
				// the last one ends.
				if ( !m_Effects.ContainsKey( param.type ) )
				{
					eff = appEffectFactory.Create( "eff_buff_weaponmax", m_Owner.gameObject.transform, true );
				}
            	break;

			case Type.ABILITY:
				try
				{
					// Each entry adds its own ability, with value cast to appAbility.Type, and
					// OnEvent_End removes it again per entry. Exceptions are logged, so the rest
					// of OnEvent_Begin still runs.
					m_Owner.ability.Add( ( appAbility.Type )param.value );

					m_Effects.TryGetValue( param.type, out eff );

					string effectName = "eff_buff_attackup";
					if ( eff != null && eff.name != effectName )
					{
						if ( !eff.IsDead() ) eff.Stop();
						eff = null;
						m_Effects.Remove( param.type );
					}
					
					if ( eff == null )
					{
						eff = appEffectFactory.Create( effectName, m_Owner.gameObject.transform, true );
					}
					else
					{
						eff = null;
					}
				}
				catch ( Exception e )
				{
					appDebugMenu.LogError( e.ToString() );
				}
            	break;

			case Type.RAVEN:
				try
				{
					m_Effects.TryGetValue( param.type, out eff );
					
					string effectName = "eff_buff_attackup";
					if ( eff != null && eff.name != effectName )
					{
						if ( !eff.IsDead() ) eff.Stop();
						eff = null;
						m_Effects.Remove( param.type );
					}
					
					if ( eff == null )
					{
						eff = appEffectFactory.Create( effectName, m_Owner.gameObject.transform, true );
					}
					else
					{
						eff = null;
					}
				}
				catch ( Exception e )
				{
					appDebugMenu.LogError( e.ToString() );
				}
				break;

			case Type.BERSERK:
				try
				{
					m_Effects.TryGetValue( param.type, out eff );
					
					string effectName = "Eff_boss_mark_ferocity";
					if ( eff != null && eff.name != effectName )
					{
						if ( !eff.IsDead() ) eff.Stop();
						eff = null;
						m_Effects.Remove( param.type );
					}
					
					if ( eff == null )
					{
                        // This effect is not stored in m_Effects, so nothing in this class stops
                        // it later.
                        appEffectFactory.Create("Eff_boss_ferocity", m_Owner.gameObject.transform, true);
						var parent = m_Owner.gameObject.transform;

						// "b_head" が存在したらそこに装着する
						var bHead = NGUIUtil.FindChildAll(m_Owner.gameObject, "b_head");
						// The mark attaches to a "b_head" child when one exists and to the owner's
						// root otherwise.
						if ( bHead != null )
							parent = bHead.transform;

						eff = appEffectFactory.Create( effectName, parent, true );
						// Every child of the mark effect takes the boss's offset as its local
						// position; owners that are not bosses use zero.
						Vector3 effectOffset = Vector3.zero;
						var boss = m_Owner.elementBase as appBossElement;
						if ( boss != null )
						{
							effectOffset = boss.BerserkEffectOffset;
						}

						// エフェクトの位置を調整する
						for ( int i = 0, count = eff.transform.childCount; i < count; ++i )
						{
							var child = eff.transform.GetChild( i );
							if ( child != null )
							{
								child.transform.localPosition = effectOffset;
							}
						}
					}
					else
					{
						eff = null;
					}
				}
				catch ( Exception e )
				{
					appDebugMenu.LogError( e.ToString() );
				}
				break;

            case Type.DAMAGE_CUT:
            	if ( !m_Effects.ContainsKey( param.type ) )
				{
					eff = appEffectFactory.Create( "eff_buff_damagecut", m_Owner.gameObject.transform, true );
				}
            	break;
            
			case Type.DAMAGE_RATE:
            	break;

			case Type.RECOVER_LIFE:
            	if ( !m_Effects.ContainsKey( param.type ) )
				{
					eff = appEffectFactory.Create( "eff_buff_timeheal", m_Owner.gameObject.transform, true );
				}
            	break;

			case Type.RECOVER_ANGER:
            	if ( !m_Effects.ContainsKey( param.type ) )
				{
					eff = appEffectFactory.Create( "eff_buff_timeheal", m_Owner.gameObject.transform, true );
				}
            	break;
            
			case Type.POISON:
            	break;
            
			case Type.SHOCK:
            	break;
            
			case Type.FREEZE:
            	break;
            
			case Type.DIZZY:
				{
					// On a boss owner, a new dizzy entry pushes the camera state and ends any
					// BERSERK on the boss's condition object. OnEvent_End pops the camera only
					// when the last DIZZY entry ends.
					appCharaBoss boss = m_Owner as appCharaBoss;
					if ( boss != null )
					{
						boss.CameraPushDizzy();

						// 狂暴化を解除
						if ( boss.condition.HasType( Type.BERSERK ) )
						{
							boss.condition.Remove( Type.BERSERK );
						}
					}
				}
            	break;
		}

		// Only newly created effects reach this line, because a kept effect was set to null above.
		if ( eff != null ) m_Effects.Add( param.type, eff );

		// Primes the interval so that the first Update pass fires MAIN immediately.
		if ( param.interval > 0.0f )
		{
			param.elapsedTime = param.interval;
		}
	}

	/// <summary>
	/// 実行中イベント.
	/// </summary>
	private void OnEvent_Main( Param param )
	{
		if ( m_EventCallback != null )
		{
			m_EventCallback(  EventType.MAIN, param );
		}

		switch ( param.type )
		{
			// 回復.
			case Type.RECOVER_LIFE:
				// Each MAIN tick restores value directly, so interval 1.0 with value 20 gives 20
				// per second.
				m_Owner.SendRecover( appObject.RecoverType.LIFE, null, param.value );
				break;

			// 怒り回復.
			case Type.RECOVER_ANGER:
				m_Owner.SendRecover( appObject.RecoverType.ANGER_FIX, null, param.value );
				break;

			// 毒ダメージ.
			case Type.POISON:
				{
					appAttackParam.Damage atk_param = new appAttackParam.Damage( null );
					appObject sender = null;

					atk_param.attr					= appCommonParam.AttrType.NONE;
					atk_param.kind					= appAttackParam.DamageKind.POISON;
					atk_param.dmgSe					= appAttackParam.SeType.DEFAULT;
					atk_param.hitEffect				= appAttackParam.EffectType.ARROW;
					atk_param.hitStop				= 0;
					atk_param.hitStopEn				= 0;
					
					// The damage source is looked up by sender id on every tick; if it cannot be
					// found, the damage is sent with no source.
					if ( param.sender != appObject.INDEX_INVALID )
					{
						appObjectElement element = appObjectUtil.FindElement( param.sender );
						if ( element != null ) sender = element.GetOwner();
					}

					// VALUE_LIFE scales the target's own max life, so 1000 x 0.05 = 50 per tick.
					// Any other mode uses the attack snapshot, so 200 x 0.1 = 20.
					if ( param.mode == AddMode.VALUE_LIFE )
					{
						m_Owner.SendDamage( sender, m_Owner.GetLifeMax() * param.value, atk_param, m_Owner.GetBodyCenter(), Vector3.zero, appObject.DamageType.CONDITION );
					}
					else
					{
						m_Owner.SendDamage( sender, param.atk * param.value, atk_param, m_Owner.GetBodyCenter(), Vector3.zero, appObject.DamageType.CONDITION );
					}

				}
				break;

			// 感電ダメージ.
			case Type.SHOCK:
				break;

			// 凍結ダメージ.
			case Type.FREEZE:
				break;

			// 麻痺ダメージ.
			case Type.DIZZY:
				break;
		}
	}

	/// <summary>
	/// 毎フレームイベント.
	/// </summary>
	private void OnEvent_MainEvery( Param param )
	{
		if ( m_EventCallback != null )
		{
			m_EventCallback(  EventType.EVERY, param );
		}

		switch ( param.type )
		{
			// Calls ClearDebuff on every pass while the entry is active, so ailments added in the
			// meantime are cleared too.
			case Type.RECOVER_COND:
				ClearDebuff();
				break;

			// 毒ダメージ.
			case Type.POISON:
				{
					// The phase runs from 0 to 1 over each 2 seconds of total time, and sin(phase
					// x 180°) rises from 0 to 1 at the 1-second mark and falls back. At 0.5 s it
					// gives about 0.71, which scales the tint added to the base colour.
					float sinValue = (param.totalTime%2.0f)/2.0f;
					sinValue = Mathf.Sin( sinValue * 180.0f * Mathf.Deg2Rad );
					Color color = sysHelper.Color(70,0,128) + sysHelper.Color(70,0,127) * sinValue;
					m_Owner.SetShaderColor( "_condition_color", color );	
				}
				break;

			// 感電ダメージ.
			case Type.SHOCK:
				// Heroes and summons get a CONDITION_DAMAGE action request on every pass while the
				// condition lasts; other characters get none.
				if ( m_Owner.isChara )
				{
					appChara chara = m_Owner as appChara;
					if ( chara.isHero || chara.isSummon )
					{
						m_Owner.RequestAction( appCharaAction.Type.CONDITION_DAMAGE, param.type );
					}
				}
				break;

			// 凍結ダメージ.
			case Type.FREEZE:
				if ( m_Owner.isChara )
				{
					appChara chara = m_Owner as appChara;
					if ( chara.isHero || chara.isSummon )
					{
						m_Owner.RequestAction( appCharaAction.Type.CONDITION_DAMAGE, param.type );
					}
				}
				break;

			// 麻痺ダメージ.
			case Type.DIZZY:
				if ( m_Owner.isChara )
				{
					appChara chara = m_Owner as appChara;
					if ( chara.isHero || chara.isSummon )
					{
						m_Owner.RequestAction( appCharaAction.Type.CONDITION_DAMAGE, param.type );
					}
					else if ( chara.isBoss )
					{
						// Bosses of the appCharaBossActGrp kind take the request through the boss
						// action set instead.
						if ( chara is appCharaBossActGrp )
						{
							m_Owner.RequestAction( appBossAction.Type.CONDITION_DAMAGE, param.type );
						}
						else
						{
							m_Owner.RequestAction( appCharaAction.Type.CONDITION_DAMAGE, param.type );
						}
					}
				}
				break;
		}
	}

	/// <summary>
	/// 終了イベント.
	/// </summary>
	private void OnEvent_End( Param param )
	{
		// The callback receives END for every entry before any cleanup runs.
		if ( m_EventCallback != null )
		{
			m_EventCallback(  EventType.END, param );
		}

		// Shared per-type cleanup waits until no entries of the type remain, so overlapping
		// sources keep the effect, tint and looping sound alive.
		if ( !HasType( param.type ) )
		{
			// エフェクト.
			if ( m_Effects.ContainsKey( param.type ) )
			{
				sysEffect eff = m_Effects[param.type];
				if ( eff != null && !eff.IsDead() ) eff.Stop();
				m_Effects.Remove( param.type );
			}

			// 終了処理.
			switch ( param.type )
			{
				// 毒ダメージ.
				case Type.POISON:
					m_Owner.SetShaderColor( "_condition_color", sysHelper.Color(128,128,128) );
					break;

				// 感電ダメージ.
				case Type.SHOCK:
					break;

				// 凍結ダメージ.
				case Type.FREEZE:
					break;

				// 麻痺ダメージ.
				case Type.DIZZY:
					{
						appCharaBoss boss = m_Owner as appCharaBoss;
						if ( boss != null )
						{
							boss.CameraPopDizzy();
						}
					}
					break;
			}

			// ループSE停止.
			if ( m_LoopSEs.ContainsKey( param.type ) )
			{
				int id = m_LoopSEs[param.type];
				if ( id != -1 )
				{
					appSoundManager.instance.StopChannelSE( id );
				}
				m_LoopSEs.Remove( param.type );
			}
		}

		// These steps run for each entry whether or not others remain, so every ABILITY entry
		// withdraws its own ability.
		switch ( param.type )
		{
			case Type.ABILITY:
				try
				{
					m_Owner.ability.Remove( ( appAbility.Type )param.value );
				}
				catch ( Exception e )
				{
					appDebugMenu.LogError( e.ToString() );
				}
				break;

			case Type.BERSERK:
				appSoundManager.instance.PlaySE( "bBerserkEnd" );
				break;
		}

		param.end = true;
	}

	/// <summary>
	/// SEの再生.
	/// </summary>
	protected void PlaySE( Param param )
	{
		// Sounds play only when the owner reports IsDefaultLayer; with no owner, none play.
		bool isUserController = m_Owner != null ? m_Owner.IsDefaultLayer() : false;

		switch ( param.type )
        {
			// 攻撃上昇.
			case Type.ATK:
				if ( isUserController )
				{
					if ( param.isUp ) appSoundManager.instance.PlaySE( "statusUp2" );
					else appSoundManager.instance.PlaySE( "statusDown2" );
				}
					
				break;

			// 攻撃速度上昇.
			case Type.ATKSPEED:
				if ( isUserController )
				{
					if ( param.isUp ) appSoundManager.instance.PlaySE( "statusUp2" );
					else appSoundManager.instance.PlaySE( "statusDown2" );
				}
				break;
            
			// 防御上昇
			case Type.DEF:
				if ( isUserController )
				{
					if ( param.isUp ) appSoundManager.instance.PlaySE( "statusUp2" );
					else appSoundManager.instance.PlaySE( "statusDown2" );
				}
				break;

			// 移動上昇
			case Type.MOVE:
				if ( isUserController )
				{
					if ( param.isUp ) appSoundManager.instance.PlaySE( "statusUp2" );
					else appSoundManager.instance.PlaySE( "statusDown2" );
				}
				break;
            
			// クリティカル上昇
			case Type.CRT:
				if ( isUserController )
				{
					if ( param.isUp ) appSoundManager.instance.PlaySE( "statusUp2" );
					else appSoundManager.instance.PlaySE( "statusDown2" );
				}
				break;
            
			// ジャンプ力上昇
			case Type.JUMP:
				if ( isUserController )
				{
					if ( param.isUp ) appSoundManager.instance.PlaySE( "statusUp2" );
					else appSoundManager.instance.PlaySE( "statusDown2" );
				}
				break;
            
			// ジャストガードボーナス
			case Type.GUARD_ACTION:
				if ( isUserController )
				{
					// Levels 1 to 3 play the same sound with the last argument rising through 1,
					// 1.5 and 2; any other value plays nothing.
					if ( param.value == 1.0f ) appSoundManager.instance.PlaySE( "statusUp2", 1f, 1f );
					else if ( param.value == 2.0f ) appSoundManager.instance.PlaySE( "statusUp2", 1f, 1.5f );
					else if ( param.value == 3.0f ) appSoundManager.instance.PlaySE( "statusUp2", 1f, 2f );
				}
            	break;

			// 武器レベル最大
			case Type.WEAPON_LV_MAX:
				if ( isUserController )
				{
					appSoundManager.instance.PlaySE( "statusUp2" );
				}
            	break;

			//アビリティ
			case Type.ABILITY:
				if ( isUserController )
				{
					appSoundManager.instance.PlaySE( "statusUp2" );
				}
				break;

			// 任意タイミングのバフ.
			case Type.RAVEN:
				if ( isUserController )
				{

					// The loop starts once per type, and its channel id is kept so that
					// OnEvent_End can stop it when the last RAVEN entry ends. An id of -1 is not
					// stored.
					if ( m_LoopSEs.ContainsKey( param.type ) ) { /* パス */ }
					else
					{
						int id = appSoundManager.instance.PlaySE( "statusUp2", true );
						if ( id != -1 )
						{
							m_LoopSEs.Add( param.type, id );
						}
					}
				}
				break;

			// バーサーク.
			case Type.BERSERK:
				if ( isUserController )
				{
					appSoundManager.instance.PlaySE( "bBerserkStart" );
				}
				break;
            
			// ダメージカット
			case Type.DAMAGE_CUT:
				if ( isUserController )
				{
					if ( param.isUp ) appSoundManager.instance.PlaySE( "statusUp2" );
					else appSoundManager.instance.PlaySE( "statusDown2" );
				}
            	break;
            
			// ダメージ%UP
			case Type.DAMAGE_RATE:
            	break;

			// 状態異常回復.
			case Type.RECOVER_COND:
				if ( isUserController )
				{
					appSoundManager.instance.PlaySE( "recoverLife" );
				}
            	break;
            
			// 毒
			case Type.POISON:
            	break;
            
			// 感電
			case Type.SHOCK:
				if ( isUserController )
				{
					appSoundManager.instance.PlaySE( "hitShock" );
				}
            	break;
            
			// 凍結
			case Type.FREEZE:
            	break;

			// 麻痺.
			case Type.DIZZY:
            	break;
		}
	}
}
