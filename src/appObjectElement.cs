/*
 * Holds the data-side state of one stage object (chara, gimmick or stage layer) apart from the
 * runtime appObject that owns it: identity (guid, its hash and a packed index), side,
 * team/player/member links, level and life, position, scale and facing, option bits, a gambit and
 * a list of damage-sharing partners. Initialize fixes the guid, layer, side, level and id and
 * builds the index from a shared static counter. Setup then pulls stage, area and team from the
 * area info and resets life to its maximum. WorkDecode restores stored settings, and
 * SetupDamageShare and SetupGambit later turn the stored guid list and gambit data into live
 * objects. With OPTION_MULTILIFE set and a shared record found for this area and guid, life reads
 * and writes go to that record instead of the local obscured value.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// アプリ内で使われる各オブジェクトの要素クラスです.
/// </summary>
public class appObjectElement : sysElement
{
	//--------------------------------------------------
	// define
	//--------------------------------------------------
	/// <summary>
	/// インデックスの初期値.
	/// </summary>
	public static int INDEX_INVALID = -1;
	
	/// <summary>
	/// 中間地点としての属性.
	/// </summary>
	public static int OPTION_CHECKPOINT		= 0x00000001;

	/// <summary>
	/// 重力を無視する属性.
	/// </summary>
	public static int OPTION_IGNOREGRV		= 0x00000002;

	/// <summary>
	/// ダメージ判定を停止する属性.
	/// </summary>
	public static int OPTION_DAMAGEHIT_DISABLE = 0x00000004;

	/// <summary>
	/// 眠っている属性.
	/// </summary>
	public static int OPTION_SLEEP			= 0x00000008;

	/// <summary>
	/// ダメージ表示が有効な属性.
	/// </summary>
	public static int OPTION_DAMAGEDISP_ENABLE = 0x00000010;

	/// <summary>
	/// ダメージの共有設定.
	/// </summary>
	public static int OPTION_DAMAGESHARE	= 0x00000020;
	/// <summary>
	/// マルチ設定.
	/// </summary>
	public static int OPTION_MULTILIFE		= 0x00000040;

	/// <summary>
	/// ステージクリア用の属性.
	/// </summary>
	public static int OPTION_STAGECLEAR		= 0x00000080;

	/// <summary>
	/// 画面にデフォルトでは非表示.
	/// </summary>
	public static int OPTION_DEFAULTDISPOFF = 0x00000100;

	/// <summary>
	/// 死亡時にステージから逃げる属性.
	/// </summary>
	public static int OPTION_ESCAPE			= 0x00000400;

	/// <summary>
	/// ボスではない.
	/// </summary>
	public static int OPTION_NOT_BOSS		= 0x00000800;

	/// <summary>
	/// デフォルトで空中戦.
	/// </summary>
	public static int OPTION_DEFAULTAIRMODE	= 0x00001000;

	/// <summary>
	/// デフォルトで奥にいる.
	/// </summary>
	public static int OPTION_BACK_DEPTH		= 0x00002000;

	///<summary>
	///ドロップ固定属性.
	///</summary>
	public static int OPTION_DROPFIX        = 0x00004000;

    /// <summary>
    /// 全部変わるよ
    /// </summary>
    public static int OPTION_CHANGE_ALL     = 0x00008000;

	/// <summary>
	/// ライフゲージ非表示
	/// </summary>
	public static int OPTION_LIFEGUAGE_DISPOFF = 0x00010000;

	/// <summary>
	/// B型時優先
	/// </summary>
	public static int OPTION_BB_HIGH_PRIORITY = 0x00020000;

	/// <summary>
	/// 壁判定無効
	/// </summary>
	public static int OPTION_WALLHIT_DISABLE = 0x00040000;

	/// <summary>
	/// 気絶蓄積無効
	/// </summary>
	public static int OPTION_WEAKAUTO_DISABLE = 0x00080000;

	/// <summary>
	/// 召喚キャラの参照アセットを使用する
	/// </summary>
	public static int OPTION_REF_SUMMON_CHARA = 0x00100000;

	/// <summary>
	/// エフェクト生成無効
	/// </summary>
	public static int OPTION_DISABLE_CREATE_EFF = 0x00200000;

	/// <summary>
	/// 非表示
	/// </summary>
	public static int OPTION_HIDE			= 0x01000000;

	/// <summary>
	/// ドロップ無効
	/// </summary>
	public static int OPTION_DROPDISABLE	= 0x02000000;

	/// <summary>
	/// Together with OPTION_STATE_MASK these are the bits WorkEncode leaves out of "opt" and
	/// ResetDynamicOption clears.
	/// </summary>
	public static int OPTION_FLAG_MASK		= OPTION_HIDE|OPTION_DROPDISABLE; //!< フラグマスク.

	/// <summary>
	/// 状態変更指定 1.
	/// </summary>
	public static int OPTION_STATE_1		= 0x10000000;

	/// <summary>
	/// 状態変更指定 2.
	/// </summary>
	public static int OPTION_STATE_2		= 0x20000000;

	/// <summary>
	/// 状態変更指定 3.
	/// </summary>
	public static int OPTION_STATE_3		= 0x40000000;

	/// <summary>
	/// 状態変更指定 4.
	/// </summary>
	public static int OPTION_STATE_4		= unchecked((int)0x80000000);

	/// <summary>
	/// OPTION_STATE_4 is 0x80000000 cast unchecked, so it is the sign bit: an m_Option with it set
	/// reads as negative, and this mask is negative too.
	/// </summary>
	public static int OPTION_STATE_MASK		= OPTION_STATE_1|OPTION_STATE_2|OPTION_STATE_3|OPTION_STATE_4; //!< ステイタスマスク.

	/// <summary>
	/// Union of every option bit defined above.
	/// </summary>
	public static int OPTION_ALL	= OPTION_CHECKPOINT
									| OPTION_IGNOREGRV
									| OPTION_DAMAGEHIT_DISABLE
									| OPTION_SLEEP
									| OPTION_DAMAGEDISP_ENABLE
									| OPTION_DAMAGESHARE
									| OPTION_MULTILIFE
									| OPTION_STAGECLEAR
									| OPTION_DEFAULTDISPOFF
									| OPTION_ESCAPE
									| OPTION_NOT_BOSS
									| OPTION_DEFAULTAIRMODE
									| OPTION_BACK_DEPTH
									| OPTION_DROPFIX
                                    | OPTION_CHANGE_ALL
									| OPTION_LIFEGUAGE_DISPOFF
									| OPTION_BB_HIGH_PRIORITY
									| OPTION_WALLHIT_DISABLE
									| OPTION_WEAKAUTO_DISABLE
									| OPTION_REF_SUMMON_CHARA
									| OPTION_DISABLE_CREATE_EFF
									| OPTION_FLAG_MASK
									| OPTION_STATE_MASK;

	/// <summary>
	/// Counter shared by every element; Initialize pre-increments it, so after ResetGlobalUniq(0)
	/// the first initialized element gets uniq 1, the next 2, and so on.
	/// </summary>
	private static int g_Uniq = 0;

	/// <summary>
	/// MoveMode.
	/// </summary>
	public enum MoveMode : int
	{
		GROUND	= 0,	//!< 通常モード
		AIR		= 1,	//!< 空中戦モード
	};

	/// <summary>
	/// DamageShare.
	/// </summary>
	public class DamageShare
	{
		/// <summary>
		/// The guid is kept even when no element is resolved for it, so WorkEncode can still write
		/// it back and SendDamage skips the entry while element is null.
		/// </summary>
		public string guid;
		public appObjectElement element;
	};

	//--------------------------------------------------
	//--------------------------------------------------
	protected int m_GuidHash;
	protected appObjectLayer m_ObjectLayer;
	protected appStageSetting m_StageSetting;
	protected appStageSetting.AreaInfo	m_AreaInfo;
	protected appObject.Type m_Type;
	protected appObject.Side m_Side;
	protected appObject m_Owner;
	protected appTeam m_Team;
	protected appTeamPlayer m_Player;
	protected appTeamPlayer.Member m_Member;
	protected appObjectData m_DataBase;
	protected appObjectData.ParamBase m_ParamBase;
	protected appObjectData.DropBase m_DropBase;
	protected bool m_Activate;
	protected bool m_Ctrl;
	protected bool m_GenObject;
	protected appObjectElement.MoveMode m_MoveMode;
	protected float m_MoveAirHeight;
	/// <summary>
	/// When above zero it replaces the parameter life as the maximum in GetLifeMax, and WorkEncode
	/// stores it under "life".
	/// </summary>
	protected float m_OverwriteLife;	
	/// <summary>
	/// Added to the render depth in GetDepth; stored under "depth" when non-zero.
	/// </summary>
	protected float m_DepthOffset;
	protected appObject.MoveType m_MoveType;
	/// <summary>
	/// Bit set of the OPTION_ values; SetOption only ORs bits in and ResetOption only clears the
	/// given ones.
	/// </summary>
	protected int m_Option;
	/// <summary>
	/// True only while SendDamage is passing a hit on to sharing partners; partners that are
	/// mid-forward are skipped, which stops a loop between elements that share with each other.
	/// </summary>
	private bool m_DamageSharing;

	/// <summary>
	/// Raw gambit data held until SetupGambit decodes it, after which it is set to null.
	/// </summary>
	protected System.Collections.IDictionary m_GambitRes;
	protected appGambit m_Gambit;
	/// <summary>
	/// Guid list read by WorkDecode; SetupDamageShare turns it into m_DamageShares.
	/// </summary>
	protected System.Collections.IList m_DamageShareRes;
	protected appObjectElement.DamageShare[] m_DamageShares;

	protected string m_Guid = string.Empty;
	/// <summary>
	/// Stays INDEX_INVALID (-1) until Initialize builds the packed index.
	/// </summary>
	protected int m_Index = INDEX_INVALID;
	protected bool m_Disp = true;
	protected appObject.OperationType m_OperationType = appObject.OperationType.STOP;
	protected string m_Id = string.Empty;
	/// <summary>
	/// Obscured types from the CodeStage anti-cheat library keep the value masked in memory; the
	/// level starts at 1.
	/// </summary>
	protected CodeStage.AntiCheat.ObscuredTypes.ObscuredInt m_Level = (CodeStage.AntiCheat.ObscuredTypes.ObscuredInt)1;	// レベル.
	protected CodeStage.AntiCheat.ObscuredTypes.ObscuredFloat m_Life = (CodeStage.AntiCheat.ObscuredTypes.ObscuredFloat)0.0f;	// ライフ. appObject.Paramは初期化用に使う. 実際の値はここに入る.

	//! 計算前の位置.
	protected Vector3 m_BasePos = Vector3.zero;
	/// <summary>
	/// SetPos and SetBasePos zero z; SetPosX and SetPosY leave it as it was.
	/// </summary>
	protected Vector3 m_Pos = Vector3.zero;

	/// <summary>
	/// Added to m_Pos only in GetPosOffset.
	/// </summary>
	protected Vector3 m_Offset = Vector3.zero;
	protected Vector3 m_Scl = Vector3.one;
	/// <summary>
	/// Only the sign of x is read for facing: x &gt;= 0 counts as right.
	/// </summary>
	protected Vector3 m_DispDirc = Vector3.right;

	protected string m_AttackId = appObject.ATTACKID;	//!< ATTACKID.
	/// <summary>
	/// These two defaults are also the values WorkEncode treats as unchanged and leaves out.
	/// </summary>
	protected float m_AirHeight  = 2.0f;		//!< 高度.
	protected float m_AirRange   = 1.0f;		//!< 高度範囲.

	/// <summary>
	/// Each element has its own generator; SetMoveAirHeight draws from it through the Random
	/// property.
	/// </summary>
	protected sysRandom m_Random = new sysRandom();
	public    sysRandom Random { get{ return m_Random; } }

	public bool isEditFreeze { get; set; }

	/// <summry>
	/// 文字列に変換
	/// </summry>
	public override string ToString()
	{
		// Also the fallback for GetName when the data base gives an empty name, e.g. "element_"
		// followed by the id.
		return "element_" + GetId();
	}

	//--------------------------------------------------
	//--------------------------------------------------
	public appObjectData dataBase		{ get{ return m_DataBase; } }
	public appObjectData.ParamBase paramBase { get{ return m_ParamBase; } }
	public appObjectData.DropBase dropBase { get{ return m_DropBase; } }
	public appGambit gambit				{ get{ return m_Gambit; } }

	public bool isChara					{ get{ return m_Type == appObject.Type.CHARA; } }
	public bool isGimmick				{ get{ return m_Type == appObject.Type.GIMMICK; } }
	public bool isStage					{ get{ return m_Type == appObject.Type.STAGE; } }
	public bool isStageFar				{ get{ return m_Type == appObject.Type.STAGE_FAR; } }
	public bool hasOwner				{ get{ return m_Owner != null; } }
	/// <summary>
	/// Both go through GetLife, so with a multi-life record they follow the shared life, not
	/// m_Life.
	/// </summary>
	public bool isAlive					{ get{ return GetLife() > 0.0f; } }
	public bool isDead					{ get{ return GetLife() <= 0.0f; } }
	public bool isAlly					{ get{ return m_Side == appObject.Side.ALLY; } }
	public bool isEnemy					{ get{ return m_Side == appObject.Side.ENEMY; } }
	public bool isGenObject				{ get{ return m_GenObject; } }

	public bool isGroundMode			{ get { return m_MoveMode == appObjectElement.MoveMode.GROUND; } }
	public bool isAirMode				{ get { return m_MoveMode == appObjectElement.MoveMode.AIR; } }

	/// <summary>
	/// エレメント参照ID.
	/// </summary>
	public string RefId
	{
		set { m_RefId = value; }
		get { return m_RefId; }
	}
	/// <summary>
	/// Written by WorkEncode under "refId" only when non-empty.
	/// </summary>
	protected string m_RefId = string.Empty;

	/// <summary>
	/// The next Initialize uses id+1 as its uniq value.
	/// </summary>
	public static void ResetGlobalUniq(int id){ g_Uniq = id; }
	public static int GetGlobalUniq(){ return g_Uniq; }

	/// <summary>
	/// Initialize外から変更禁止.
	/// ローカルではランダム、リモートでは通信プレイヤーのguid.
	/// </summary>
	public virtual void Initialize(string localGuid, appObjectLayer objectLayer, appObject.Side side, int lv, string id)
	{
		// A null or empty localGuid gets a fresh 32-hex-digit GUID ("N" format); SetGuid also
		// caches its hash. objectLayer must not be null, because its index goes into the packed
		// index below. m_Type is not assigned here, so the index takes whatever value it already
		// holds.
		SetGuid(string.IsNullOrEmpty(localGuid)? System.Guid.NewGuid().ToString("N"): localGuid);
		m_ObjectLayer = objectLayer;
		m_Side		= side;
		m_Level		=  lv;
		m_Id		= id;
		//! 最後にインデックス作成.
		m_Index = appObjectUtil.ConvIndex(m_ObjectLayer.index, m_Side, m_Type, g_Uniq = g_Uniq+1);
	}

	/// <summary>
	/// 別セットアップ通過後に使用可.
	/// </summary>
	public virtual void Setup(appStageSetting.AreaInfo areaInfo)
	{
		// With null area info the stage setting, area and team keep their earlier values.
		if(areaInfo != null){
			m_StageSetting = areaInfo.setting;
			m_AreaInfo = areaInfo;
			//! 敵は必ず部隊に入れるとは限らないのでここ.
			m_Team = areaInfo.setting.GetTeam();
		}
		// GetLifeMax looks at options, overwrite life and the param base, so those should be set
		// before Setup. This writes m_Life directly, so a multi-life record is not refilled here.
		m_Life = (CodeStage.AntiCheat.ObscuredTypes.ObscuredFloat)GetLifeMax();
		//! ゲーム上のサイズ修正.
		if(m_DataBase != null){
			// SetScl forces z to 1, whatever the asset scale's z is.
			appObjectData.AssetBase asset = m_DataBase.GetAsset();
			if(asset != null){
				SetScl(asset.GetScl());
			}
		}
	}

	/// <summary>
	/// 解放.
	/// オブジェクト解放前に呼ばれます.
	/// </summary>
	public virtual void Release()
	{
		// Only pauses the gambit; it stays referenced and can be resumed with
		// SetGambitPause(false).
		if(m_Gambit != null){
			m_Gambit.SetPause(true);
		}
	}

	/// <summary>
	/// 更新.
	/// </summary>
	public virtual void Update()
	{
	}

	/// <summary>
	/// 生成.
	/// </summary>
	public virtual appObject Instantiate(bool ctrl)
	{
		// The base class creates nothing; types that have a runtime object return it from an
		// override.
		return null;
	}

	public appObject Instantiate()
	{
		// Short form that passes ctrl = true.
		return Instantiate(true);
	}

	/// <summary>
	/// 削除.
	/// </summary>
	public virtual void Destroy()
	{
		// No owner means nothing happens. Otherwise the owner is destroyed through its layer, and
		// the owner link and game object are both cleared so the element can be instantiated
		// again.
		if(m_Owner != null){
			m_ObjectLayer.Destroy(m_Owner);
			m_Owner = null;
			SetGameObject(null);
		}
	}

	/// <summary>
	/// メモリ保存情報エンコード.
	/// </summary>
	public virtual sysJson WorkEncode()
	{
		// Writes only fields that differ from their defaults, so the result is sparse. For example
		// GROUND move type, air height 2.0 and air range 1.0 are all left out. Life is written as
		// a long, so 150.7 is stored as 150.
		sysJson json = new sysJson(sysJson.Type.OBJECT);

		if(m_OverwriteLife > 0){
			json.AddField("life", (long)m_OverwriteLife);
		}
		if (Mathf.Abs(m_DepthOffset) > 0.0f){
			json.AddField("depth", m_DepthOffset);
		}
		if(m_MoveType != appObject.MoveType.GROUND){
			json.AddField("movai", (int)m_MoveType);
		}
		if(m_AirHeight != 2.0f){
			json.AddField("airht", m_AirHeight);
		}
		if(m_AirRange != 1.0f){
			json.AddField("airrange", m_AirRange);
		}
		// Written whenever any persistent bit is set, whatever the state bits hold.
		if((m_Option & ~(appObjectElement.OPTION_FLAG_MASK | appObjectElement.OPTION_STATE_MASK)) != 0){
			json.AddField("opt", m_Option & ~(appObjectElement.OPTION_FLAG_MASK | appObjectElement.OPTION_STATE_MASK));
		}
		// Only guids are written; the element links are rebuilt by SetupDamageShare after
		// decoding.
		if(m_DamageShares != null && m_DamageShares.Length > 0){
			sysJson json_dmgsh = new sysJson(sysJson.Type.ARRAY);
			for(int i = 0; i < m_DamageShares.Length; i++){
				DamageShare share = m_DamageShares[i];
				json_dmgsh.Add(share.guid);
			}
			json.AddField("dmgsh", json_dmgsh);
		}
		if (!string.IsNullOrEmpty(m_RefId)){
			json.AddField("refId", m_RefId);
		}				
		return json;
	}

	/// <summary>
	/// メモリ保存情報デコード.
	/// </summary>
	public virtual void WorkDecode(IDictionary json)
	{
		// Null or empty input changes nothing. Otherwise each field is read through the GetSafe
		// helpers, so keys missing from a non-empty object take the helpers' default values
		// instead of keeping the current ones.
		if(json == null || json.Count == 0){
			return;
		}
		this.m_OverwriteLife	= MiniJSONUtil.GetSafeFloat(json, "life");
		this.m_DepthOffset		= MiniJSONUtil.GetSafeFloat(json, "depth");
		this.m_MoveType			= (appObject.MoveType)MiniJSONUtil.GetSafeInt(json, "movai");
		this.m_AirHeight		= MiniJSONUtil.GetSafeFloat(json, "airht",2.0f);
		this.m_AirRange			= MiniJSONUtil.GetSafeFloat(json, "airrange",2.0f);
		this.m_Option			= MiniJSONUtil.GetSafeInt(json, "opt");
		// Stored as raw data; entries become DamageShare objects only when SetupDamageShare runs.
		this.m_DamageShareRes	= MiniJSONUtil.GetSafeList(json, "dmgsh");
		// Height and range must be restored first, because the random move height is drawn from
		// both.
		SetMoveAirHeight(m_AirRange);
		m_RefId = MiniJSONUtil.GetSafeString(json, "refId");
	}

	/// <summary>
	/// メモリ保存情報デコード.
	/// </summary>
	public virtual void WorkDecode(sysJson json)
	{
		// Same fields as the IDictionary overload. The difference is that "dmgsh" replaces
		// m_DamageShareRes only when present, so without it the earlier list is kept.
		if(json == null || json.count == 0){
			return;
		}
		this.m_OverwriteLife	= json.GetFieldFloat("life");
		this.m_DepthOffset		= json.GetFieldFloat("depth");
		this.m_MoveType			= (appObject.MoveType)json.GetFieldInt("movai");
		this.m_AirHeight		= json.GetFieldFloat("airht",2.0f);
		this.m_AirRange			= json.GetFieldFloat("airrange",2.0f);
		this.m_Option			= json.GetFieldInt("opt");
		sysJson jsonDamageShare = json.GetField("dmgsh");
		if(jsonDamageShare != null){
			this.m_DamageShareRes	= new List<string>();
			// Each value of the array's dict is taken as a guid string.
			foreach(var pair in jsonDamageShare.dict){
				m_DamageShareRes.Add(pair.Value.str);
			}
		}
		SetMoveAirHeight(m_AirRange);		
		sysJson jsonRefId = json.GetField("refId");
		// A missing "refId" resets the reference id to empty.
		m_RefId = (jsonRefId != null)? jsonRefId.str: string.Empty;
	}
	/// <summary>
	/// ライフオーバーライト.
	/// </summary>
	public void SetOverwriteLife(float life)
	{
		// With a multi-life record, both the record's life and its maximum are set to the new
		// value, so it also refills the shared life.
		m_OverwriteLife = life;
		if(IsOption(appObjectElement.OPTION_MULTILIFE)){
			//! マルチの場合.
			appGameParam.MultiLife.Param param = appCommon.instance.battleInfo.GetMultiLife(GetAreaIndex(), GetGuid());
			if(param != null){
				param.lifeMax = param.life = m_OverwriteLife;
			}
		}
	}
	public float GetOverwriteLife(){ return m_OverwriteLife; }

	/// <summary>
	/// 深度オフセット.
	/// </summary>
	public void SetDepthOffset(float depth){ m_DepthOffset = depth; }
	public float GetDepthOffset(){ return m_DepthOffset; }

	/// <summary>
	/// 移動タイプ設定.
	/// </summary>
	public void SetMoveType(appObject.MoveType moveType){ m_MoveType = moveType; }
	public appObject.MoveType GetMoveType(){ return m_MoveType; }

	/// <summary>
	/// 攻撃IDセット.
	/// </summary>
	public string GetAttackId(){ return m_AttackId; }
	public void   SetAttackId(string name){ m_AttackId = name; }

	/// <summary>
	/// 高度.
	/// </summary>
	public void SetAirHeight(float height)
	{
		// Draws a new random move height at once, using the current range.
		m_AirHeight = height;
		SetMoveAirHeight(m_AirRange);
	}
	public float GetAirHeight(){ return m_AirHeight; }

	/// <summary>
	/// 高度範囲.
	/// </summary>
	public void SetAirRange(float range)
	{
		m_AirRange = range;
		// Same as SetAirHeight: draws a new random move height around the current height.
		SetMoveAirHeight(range);
	}
	public float GetAirRange(){ return m_AirRange; }

	/// <summary>
	/// オプションビット設定.
	/// </summary>
	public void SetOption(int optionBit)
	{ 
		// Only adds bits; bits already set stay set.
		m_Option |= optionBit;

		// Setting SLEEP or DAMAGEHIT_DISABLE also tells the owner's damage hit to ignore hits;
		// with no owner only the bit changes. 0+0 is just 0.
		if((optionBit & (appObjectElement.OPTION_SLEEP | appObjectElement.OPTION_DAMAGEHIT_DISABLE)) != 0+0){
			//! 他からもセットされるのでオーナーに必要.
			if(m_Owner != null){
				m_Owner.damageHit.SetIgnore(true);
			}
		}
	}
	/// <summary>
	/// Returns the set bits within the mask, not a bool; e.g. mask SLEEP|HIDE with only HIDE set
	/// returns 0x01000000.
	/// </summary>
	public int GetOption(int optionMask){ return m_Option&optionMask; }

	/// <summary>
	/// オプションビットリセット.
	/// </summary>
	public void ResetOption(int optionBit)
	{
		m_Option &= ~optionBit;
		
		// Clearing either bit re-enables the owner's damage hit only when the other bit is not
		// set.
		if((optionBit & (appObjectElement.OPTION_SLEEP | appObjectElement.OPTION_DAMAGEHIT_DISABLE)) != 0+0){
			//! 他からもセットされるのでオーナーに必要.
			if(m_Owner != null && !IsOption(appObjectElement.OPTION_SLEEP | appObjectElement.OPTION_DAMAGEHIT_DISABLE)){
				m_Owner.damageHit.SetIgnore(false);
			}
		}
	}
	public void ResetDynamicOption()
	{
		// Clears the hide, drop-disable and state bits, the same ones WorkEncode leaves out; the
		// owner's damage hit is left as it is.
		m_Option &= ~(appObjectElement.OPTION_FLAG_MASK | appObjectElement.OPTION_STATE_MASK);
	}

	/// <summary>
	/// オプションビットチェック.
	/// </summary>
	public bool IsOption(int optionBit){ return (m_Option&optionBit) != 0+0; }

	/// <summary>
	/// 操作タイプセット.
	/// </summary>
	public void SetOperationType(appObject.OperationType type)
	{ 
		m_OperationType = type;
	}
	public appObject.OperationType GetOperationType()
	{ 
		return m_OperationType;
	}

	/// <summary>
	/// 攻撃種別カテゴリセット.
	/// </summary>
	public virtual sysHitObject.Category GetHitCategoryAttack(){ return sysHitObject.Category.NONE; }
	
	/// <summary>
	/// 攻撃種別カテゴリリスト取得.
	/// </summary>
	public virtual sysHitObject.Category[] GetHitMaskAttack(){ return new sysHitObject.Category[1]; }

	/// <summary>
	/// 被攻撃種別カテゴリセット.
	/// </summary>
	public virtual sysHitObject.Category GetHitCategoryDamage(){ return sysHitObject.Category.NONE; }
	
	/// <summary>
	/// 被攻撃種別カテゴリリスト取得.
	/// </summary>
	public virtual sysHitObject.Category[] GetHitMaskDamage(){ return new sysHitObject.Category[1]; }
	
	/// <summary>
	/// 本体種別カテゴリセット.
	/// </summary>
	public virtual sysHitObject.Category GetHitCategoryBody(){ return sysHitObject.Category.NONE; }

	/// <summary>
	/// Does nothing in the base class; the level argument is unused here.
	/// </summary>
	public virtual void SetData(appObjectData data, int lv){}

	/// <summary>
	/// データベースの名前を取得.
	/// </summary>
	public virtual string GetName()
	{
		// Needs m_DataBase to be set, since it is read without a null check.
		string name = m_DataBase.GetName();
		if(string.IsNullOrEmpty(name)){
			return this.ToString();
		}else{
			return name;
		}
	}
	/// <summary>
	/// データベースの説明を取得.
	/// </summary>
	public virtual string GetDesc(){ return m_DataBase.GetDesc(); }

	/// <summary>
	/// クラスタイプ取得.
	/// </summary>
	public virtual System.Type GetClassType()
	{
		// Null in the base class.
		return null;
	}

	/// <summary>
	/// 所有者のオブジェクトレイヤー取得.
	/// </summary>
	public appObjectLayer GetObjectLayer(){ return m_ObjectLayer; }
	/// <summary>
	/// Needs the object layer set by Initialize.
	/// </summary>
	public Vector3 GetObjectLayerOffset(){ return m_ObjectLayer.offset; }

	/// <summary>
	/// ステージ設定.
	/// </summary>
	public appStageSetting GetStageSetting(){ return this.m_StageSetting; }

	/// <summary>
	/// エリア情報取得.
	/// </summary>
	public appStageSetting.AreaInfo GetAreaInfo(){ return m_AreaInfo; }
	public int GetAreaIndex()
	{
		// -1 when no area is set. This index and the guid are the key for the multi-life record
		// lookups below.
		return m_AreaInfo != null? m_AreaInfo.index: -1;
	}
	public bool IsLastArea()
	{
		// True when the area index is at or past the last area: with 3 areas, index 2 returns
		// true. False when there is no area info.
		return m_AreaInfo != null? (m_AreaInfo.index >= (m_StageSetting.GetAreaNum()-1)): false;
	}

	/// <summary>
	/// 部隊設定.
	/// </summary>
	public void SetTeam(appTeam team){ m_Team = team; }
	public appTeam GetTeam(){ return m_Team; }

	/// <summary>
	/// プレイヤー設定.
	/// </summary>
	public void SetPlayer(appTeamPlayer player)
	{
		// player must not be null; the team always becomes the player's team, replacing any team
		// set by Setup or SetTeam.
		m_Player = player;
		m_Team = m_Player.GetTeam();
	}
	public appTeamPlayer GetPlayer(){ return m_Player; }
	public appTeamPlayer.Operation GetPlayerOperation()
	{
		if(m_Player != null){
			return m_Player.operation;
		}
		return null;
	}

	/// <summary>
	/// メンバー設定.
	/// </summary>
	public void SetMember(appTeamPlayer.Member member)
	{
		// Follows member to player to team to stage setting and replaces all three, so none of
		// these links may be null.
		m_Member = member;
		m_Player = member.GetPlayer();
		m_Team = m_Player.GetTeam();
		m_StageSetting = m_Team.stageSetting;
	}
	public appTeamPlayer.Member GetMember(){ return m_Member; }

	/// <summary>
	/// タイプ取得.
	/// </summary>
	public appObject.Type GetType(){ return m_Type; }

	/// <summary>
	/// サイド取得.
	/// </summary>
	public appObject.Side GetSide(){ return m_Side; }

	/// <summary>
	/// 反対側サイド取得.
	/// </summary>
	public appObject.Side GetReverseSide(){ return m_Side == appObject.Side.ALLY? appObject.Side.ENEMY: appObject.Side.ALLY; }

	/// <summary>
	/// インデックス取得.
	/// </summary>
	public int GetIndex(){ return m_Index; }

	/// <summary>
	/// GUID設定取得.
	/// </summary>
	public void   SetGuid(string guid)
	{
		// guid must not be null, because its hash is taken right away.
		m_Guid = guid;
		m_GuidHash = guid.GetHashCode();
	}
	public string GetGuid(){ return m_Guid; }

	/// <summary>
	/// GUIDのハッシュ値.
	/// </summary>
	public int    GetGuidHash(){ return m_GuidHash; }

	/// <summary>
	/// レベル設定/取得.
	/// </summary>
	public virtual void SetLevel(int level)
	{
		// Levels of 0 or below become 1. Setup runs again when there is no param base or its level
		// differs, which also resets life to the maximum.
		if(level <= 0){
			level = 1;
		}
		m_Level =  level;
		if(m_ParamBase != null){
			if(m_ParamBase.GetLv() != level){
				Setup(this.m_AreaInfo);
			}
		}else{
			Setup(this.m_AreaInfo);
		}
	}
	public virtual int GetLevel(){ return m_Level; }
	public virtual int GetLevelMax()
	{
		if(m_ParamBase != null){
			return m_ParamBase.GetLvMax();
		}
		// Falls back to 1 when there is no param base.
		return 1;
	}
	/// <summary>
	/// Same as GetLevel in the base class.
	/// </summary>
	public virtual int GetTotalLevel(){ return m_Level; }

	/// <summary>
	/// ID取得.
	/// </summary>
	public string GetId(){ return m_Id; }

	/// <summary>
	/// ダメージ
	/// </summary>
	public void SendDamage(appObject.DamageMessageRegister msgReg, float damage)
	{
		// The sender element comes from the message's sender, if any. Life is lowered through
		// SetLife with force off, so a guest in multi-life play cannot bring the shared life below
		// 1. A negative damage raises life, up to the maximum.
		appObjectElement senderElement = null;
		if(msgReg != null && msgReg.sender != null){
			senderElement = msgReg.sender.elementBase;
		}
		SetLife(senderElement, this.GetLife() - damage, false);
		sysMonoSingleton<sysSecurityLog>.instance.SetDamage(msgReg, damage);
		// ダメージ共有.
		if(IsOption(appObjectElement.OPTION_DAMAGESHARE)){
			var damageShares = GetDamageShares();
			if(damageShares != null && damageShares.Length > 0){
				// The flag stays up while partners are visited. For example, if A shares with B
				// and B with A, B's forward back to A finds A flagged and skips it. The finally
				// block lowers it even if a partner throws.
				m_DamageSharing = true;
				try{
				for(int i = 0; i < damageShares.Length; i++){
					appObjectElement element = damageShares[i].element;
					// Dead partners and partners with no resolved element are skipped. Partners
					// that have a runtime owner are damaged through that owner, not directly.
					if(element != null && element.isAlive && !element.m_DamageSharing){
						if(element.hasOwner){
							element.GetOwner().OnDamageLifeDown(msgReg, damage);
						}else{
							// Elements already passing on this hit are skipped, so each one
							// takes it once.
							element.SendDamage(msgReg, damage);
						}
					}
				}
				}finally{
					m_DamageSharing = false;
				}
			}
		}
		//! イベントトリガー生成.
		if(IsOption(appObjectElement.OPTION_MULTILIFE) && damage > 0.0f && this.IsDefaultLayer()){
			appBattleEvent.instance.ObjectDamage(appBattleEvent.ReceiverGroup.OTHERS, this, senderElement, damage);
		}
	}

	/// <summary>
	/// ライフ設定/取得.
	/// </summary>
	public virtual void SetLife(int playerId, float life, bool force)
	{
		// With a multi-life record only the record changes. A non-host without force is clamped to
		// at least 1 (0.4 becomes 1.0). Reaching 0 calls Dead with the player id. Once the record
		// is dead, life stays 0.
		if(IsOption(appObjectElement.OPTION_MULTILIFE)){
			//! マルチの場合.
			appGameParam.MultiLife.Param param = appCommon.instance.battleInfo.GetMultiLife(GetAreaIndex(), GetGuid());
			if(param != null){
				if(!param.dead){
					if(!force && !appCommon.instance.battleInfo.isHostPlayer && life < 1.0f){
						//! ゲスト側が先に勝手に死亡しないように.
						life = 1.0f;
					}
					param.life = life;
					if(param.life <= 0.0f){
						param.Dead(playerId, this);
					}
				}else{
					//! 生存トリガーが走った後に死亡するとまずいので.
					param.life = 0.0f;
				}
				return;
			}
			//! わざとマルチだがマルチに登録されてないのは参照ライフを使用する設定.
		}

		// Without a record the local value is clamped to [0, max]: with max 100, 120 becomes 100
		// and -5 becomes 0.
		m_Life = life;
		if(GetLife() < 0.0f){
			m_Life = 0.0f;
		}else if(GetLife() >= GetLifeMax()){
			m_Life = GetLifeMax();
		}
	}
	public void SetLife(appObjectElement sender, float life, bool force)
	{
		// The player id is -1 when there is no sender or the sender has no player.
		int id = -1;
		if(sender != null){
			appTeamPlayer player = sender.GetPlayer();
			if(player != null){
				id = player.GetId();
			}
		}
		SetLife(id, life, force);
	}
	public void SetLife(float life, bool force)
	{
		SetLife(-1, life, force);
	}
	public virtual float GetLife()
	{
		if(IsOption(appObjectElement.OPTION_MULTILIFE)){
			appGameParam.MultiLife.Param param = appCommon.instance.battleInfo.GetMultiLife(GetAreaIndex(), GetGuid());
			if(param != null){
				return param.life;
			}
		}
		return m_Life;
	}

	public virtual void SetLifeMax(float life)
	{
		// Changes only a multi-life record; without one the maximum comes from the overwrite life
		// or the param base and this call has no effect.
		if(IsOption(appObjectElement.OPTION_MULTILIFE)){
			appGameParam.MultiLife.Param param = appCommon.instance.battleInfo.GetMultiLife(GetAreaIndex(), GetGuid());
			if(param != null){
				param.lifeMax = life;
			}
		}
	}
	public virtual float GetLifeMax()
	{
		if(IsOption(appObjectElement.OPTION_MULTILIFE)){
			appGameParam.MultiLife.Param param = appCommon.instance.battleInfo.GetMultiLife(GetAreaIndex(), GetGuid());
			if(param != null){
				return param.lifeMax;
			}
		}

		// Priority order: multi-life record, then overwrite life above 0, then param base life,
		// then 0.
		if(m_OverwriteLife > 0.0f){
			return m_OverwriteLife;
		}else if(m_ParamBase != null){
			return m_ParamBase.GetLife();
		}
		return 0.0f;
	}

	/// <summary>
	/// アンガーゲージ設定/取得.
	/// </summary>
	public virtual float GetAngerMax(){ return 0.0f; }
	public virtual void SetAnger(float value){}
	public virtual float GetAnger(){ return 0.0f; }

	/// <summary>
	/// 攻撃タイプ取得.
	/// </summary>
	public virtual appCommonParam.AttackType GetAttackType()
	{
		// Sword weapons give barrage attacks; every other weapon type, NONE included, gives
		// charge.
		appCommonParam.WeaponType wt = GetWeaponType();
		if(wt == appCommonParam.WeaponType.SWORD){
			return appCommonParam.AttackType.BARRAGE;
		}
		return appCommonParam.AttackType.CHARGE;
	}

	/// <summary>
	/// 種族取得.
	/// </summary>
	public virtual appCommonParam.SpeciesType GetSpeciesType()
	{
		if(m_ParamBase != null){
			return m_ParamBase.GetSpeciesType();
		}
		return appCommonParam.SpeciesType.NONE;
	}

	/// <summary>
	/// 属性取得.
	/// </summary>
	public virtual appCommonParam.AttrType GetAttrType()
	{
		if(m_ParamBase != null){
			return m_ParamBase.GetAttrType();
		}
		return appCommonParam.AttrType.NONE;
	}

	/// <summary>
	/// 武器カテゴリ取得.
	/// </summary>
	public virtual appCommonParam.WeaponType GetWeaponType()
	{		
		if(m_ParamBase != null){
			return m_ParamBase.GetWeaponType();
		}
		return appCommonParam.WeaponType.NONE;
	}

	/// <summary>
	/// リーチカテゴリ取得.
	/// </summary>
	public virtual appCommonParam.RangeType GetRangeType()
	{		
		if(m_ParamBase != null){
			return appCommonParam.GetRangeType(m_ParamBase.GetWeaponType());
		}
		return appCommonParam.RangeType.NONE;
	}

	/// <summary>
	/// 攻撃力取得.
	/// </summary>
	public virtual float GetAtk()
	{
		// Member bonus plus base attack: a member bonus of 20 on a base of 100 gives 120. Either
		// part counts as 0 when missing.
		float atk = (m_Member != null)? m_Member.GetRealExtendAtk(): 0.0f;
		if(m_ParamBase != null){
			atk += m_ParamBase.GetAtk();
		}
		return atk;
		}

	public virtual float GetAtkGimmick()
	{
		float atk = (m_Member != null)? m_Member.GetRealExtendAtk(): 0.0f;
		
		if(m_ParamBase != null)
		{
			atk += m_ParamBase.GetAtkGimmick();
		}
		
		return atk;
	}
	
	/// <summary>
	/// 防御力取得.
	/// </summary>
	public float GetDef()
	{
		if(m_ParamBase != null){
			// 現在固定.
			return m_ParamBase.GetDef();
		}
		return 0.0f;
	}

	public virtual float GetHeal()
	{
		if(m_ParamBase != null){
			// 現在固定.
			return m_ParamBase.GetHeal();
		}
		return 0.0f;
	}
	
	/// <summary>
	/// 攻撃速度取得.
	/// </summary>
	public virtual float GetAtkSpeed()
	{
		if(m_ParamBase != null){
			return m_ParamBase.GetAtkSpeed() ;
		}
		return 0.0f;
	}

	/// <summary>
	/// 移動速度取得.
	/// </summary>
	public virtual float GetMoveSpeed()
	{
		if(m_ParamBase != null){
			float speed = m_ParamBase.GetMoveSpeed();
			if(m_Member != null){
				appTeamPlayer.Group grp = m_Member.GetGroup();
				if(grp != null){
					// A member's group speed replaces the parameter speed. The result is scaled by
					// MOV_SPEED_BASE; without a param base 5000 is used as the speed.
					speed = grp.GetMoveSpeed();
				}
			}
			return speed * appCommonParam.MOV_SPEED_BASE;
		}
		return 5000.0f * appCommonParam.MOV_SPEED_BASE;
	}

	/// <summary>
	/// 描画深度取得.
	/// </summary>
	public virtual appCommonParam.RenderDepth GetRenderDepth()
	{
		if(m_ParamBase != null){
			return m_ParamBase.GetRenderDepth();
		}
		return appCommonParam.RenderDepth.NONE;
	}

	/// <summary>
	/// 視界取得.
	/// </summary>
	public virtual float GetView()
	{
		if(m_ParamBase != null){
			return m_ParamBase.GetView();
		}
		return 0.0f;
	}

	/// <summary>
	/// チャージ攻撃情報取得.
	/// </summary>
	public appAttackParam.ChargeInfo GetChargeInfo()
	{
		if(m_ParamBase != null){
			return m_ParamBase.GetChargeInfo();
		}
		return null;
	}

	/// <summary>
	/// スペシャルパラメータ取得.
	/// </summary>
	public appSpecialParam GetSpecialParam()
	{
		if(m_ParamBase != null){
			return m_ParamBase.GetSpecialParam();
		}
		return null;
	}

	/// <summary>
	/// アクティベート設定.
	/// </summary>
	public virtual void SetActive(bool sw){ m_Activate = sw; }

	/// <summary>
	/// 操作系統設定.
	/// </summary>
	public virtual void SetCtrl(bool sw){ m_Ctrl = sw; }

	/// <summary>
	/// 表示設定.
	/// </summary>
	public virtual void SetDisp(bool sw){ m_Disp = sw; }

	/// <summary>
	/// オーナー設定.
	/// </summary>
	public void SetOwner(appObject owner)
	{
		m_Owner = owner;
		if(m_Owner != null){
			SetGameObject(m_Owner.gameObject);
		}
	}

	/// <summary>
	/// オーナー取得.
	/// </summary>
	public appObject GetOwner(){ return m_Owner; }

	/// <summary>
	/// 移動モード設定 / 取得.
	/// </summary>
	public void SetMoveMode(MoveMode move){ m_MoveMode = move; }
	public MoveMode GetMoveMode(){ return m_MoveMode; }

	/// <summary>
	/// 指定した範囲の高度をランダムで割り振ります.
	/// </summary>
	public void SetMoveAirHeight(float range)
	{
		// The range is halved, so height 2 and range 1 give a value drawn from about 1.5 to 2.5.
		// Random here is this element's own sysRandom property.
		range *= 0.5f;
		m_MoveAirHeight = m_AirHeight + Random.Range(-range, range);
	}
	public float GetMoveAirHeight(){ return this.m_MoveAirHeight; }

	/// <summary>
	/// 位置設定 / 取得.
	/// </summary>
	public void SetBasePos(Vector3 pos)
	{
		// z is always zeroed; positions live in the x/y plane.
		m_BasePos.x = pos.x;
		m_BasePos.y = pos.y;
		m_BasePos.z = 0.0f;
	}
	public Vector3 GetBasePos(){ return m_BasePos; }

	public void SetPos(Vector3 pos)
	{
		m_Pos.x = pos.x;
		m_Pos.y = pos.y;
		m_Pos.z = 0.0f;
	}
	public void SetPos(Vector2 pos)
	{
		m_Pos.x = pos.x;
		m_Pos.y = pos.y;
		m_Pos.z = 0.0f;
	}

	/// <summary>
	/// These change one axis only and keep the current z.
	/// </summary>
	public void SetPosX(float x){ m_Pos.x = x; }
	public void SetPosY(float y){ m_Pos.y = y; }

	public Vector3 GetPos()
	{
		return m_Pos;
	}

	public Vector3 GetPosOffset()
	{
		return m_Pos + m_Offset;
	}

	public Vector3 GetBaseObjectLayerPos()
	{
		//! 原点設定を取り除いた位置.
		Vector3 pos = m_Pos;
		// Only x and y have the layer offset taken away; z stays as it was.
		Vector3 olp = m_ObjectLayer.offset;
		pos.x -= olp.x;
		pos.y -= olp.y;
		return pos;
	}

	/// <summary>
	/// Same as the overload above, but for a given position.
	/// </summary>
	public Vector3 GetBaseObjectLayerPos(Vector3 pos)
	{
		//! 原点設定を取り除いた位置.
		Vector3 olp = m_ObjectLayer.offset;
		pos.x -= olp.x;
		pos.y -= olp.y;
		return pos;
	}

	/// <summary>
	/// オフセット位置設定 / 取得.
	/// </summary>
	public virtual void SetOffset(Vector3 offset){ m_Offset = offset; }
	public Vector3 GetOffset(){ return m_Offset; }

	/// <summary>
	/// スケール設定 / 取得.
	/// </summary>
	public virtual void SetScl(Vector3 scl)
	{
		// z is forced to 1; the three-float overload keeps z as given.
		m_Scl = scl;
		m_Scl.z = 1.0f;
	}

	public virtual void SetScl(float x, float y, float z)
	{
		m_Scl.x = x;
		m_Scl.y = y;
		m_Scl.z = z;
	}
	public Vector3 GetScl(){ return m_Scl; }

	public virtual float GetDepth()
	{
		// Render depth for the param's RenderDepth plus the offset, with the BACK_OFFSET depth
		// added when OPTION_BACK_DEPTH is set.
		float depth = appCommonParam.GetDepth(GetRenderDepth()) + m_DepthOffset;
		// RenderDepth.BACK.
		if(IsOption(appObjectElement.OPTION_BACK_DEPTH)){
			depth += appCommonParam.GetDepth(appCommonParam.RenderDepth.BACK_OFFSET);
		}
		return depth;
	}

	/// <summary>
	/// 表示方向設定 / 取得.
	/// </summary>
	public void SetDispDirc(Vector3 dirc){ m_DispDirc = dirc; }
	/// <summary>
	/// Both reset y and z to 0 and set x to ±1; ReverseDispDirc flips only the sign of x.
	/// </summary>
	public void SetDispDircRight(){ m_DispDirc.x = 1.0f; m_DispDirc.y = m_DispDirc.z = 0.0f; }
	public void SetDispDircLeft(){ m_DispDirc.x = -1.0f; m_DispDirc.y = m_DispDirc.z = 0.0f; }
	public void ReverseDispDirc(){ m_DispDirc.x *= -1.0f; }
	public Vector3 GetDispDirc(){ return m_DispDirc; }

	/// <summary>
	/// 動的生成されたオブジェクトに付加する.
	/// </summary>
	public void SetGenObject(bool sw){ m_GenObject = sw; }

	/// <summary>
	/// 部隊登録エレメント検索.
	/// </summary>
	public appObjectElement FindTeamElement(string guid)
	{
		// Searches the whole stage setting of the team; null without a team.
		if(m_Team != null){
			return m_Team.stageSetting.FindElement(guid);
		}
		return null;
	}
	public appObjectElement FindTeamElement(int index)
	{
		if(m_Team != null){
			return m_Team.stageSetting.FindElement(index);
		}
		return null;
	}

	/// <summary>
	/// 地域限定エレメント検索.
	/// </summary>
	public appObjectElement FindAreaElement(string guid)
	{
		// Searches only the current area; null without area info.
		if(m_AreaInfo != null){
			return m_AreaInfo.FindElement(guid);
		}
		return null;
	}
	public appObjectElement FindAreaElement(int index)
	{
		if(m_AreaInfo != null){
			return m_AreaInfo.FindElement(index);
		}
		return null;
	}
	
	/// <summary>
	/// 同じインデックスであるかどうか判断する.
	/// </summary>
	public bool IsEqual(int index)
	{
		return index == m_Index;
	}

	/// <summary>
	/// オブジェクトレイヤーが標準かどうか.
	/// </summary>
	public bool IsDefaultLayer()
	{
		// Compares by reference against the shared default layer.
		return m_ObjectLayer == appObjectLayer.defaultLayer;
	}
	
	/// <summary>
	/// ローカルチームかどうか.
	/// </summary>
	public bool IsLocalTeam()
	{
		// With no team or player set, the element counts as local.
		return m_Team != null? m_Team.isLocal: true;
	}

	/// <summary>
	/// ローカル操作プレイヤーかどうか.
	/// </summary>
	public bool IsLocalPlayer()
	{
		return m_Player != null? m_Player.isLocal: true;
	}

	/// <summary>
	/// アクティベートされているかどうか.
	/// </summary>
	public bool IsActive(){ return m_Activate; }

	/// <summary>
	/// 操作系統が外部から来ているかどうか.
	/// </summary>
	public bool IsCtrl(){ return m_Ctrl; }

	/// <summary>
	/// 表示中かどうか.
	/// </summary>
	public bool IsDisp(){ return m_Disp; }

	/// <summary>
	/// 表示向きが右向きかどうか.
	/// </summary>
	public bool IsDispDircRight(){ return m_DispDirc.x >= 0.0f; }

	/// <summary>
	/// 表示向きが左向きかどうか.
	/// </summary>
	public bool IsDispDircLeft(){ return m_DispDirc.x < 0.0f; }

	////////////////////////////////////////////////////////////
	// ドロップ情報.
	////////////////////////////////////////////////////////////
	
	/// <summary>
	/// ドロップ情報.
	/// </summary>
	public appObjectData.DropBase CreateDropBase()
	{
		// Created once, on first use, and reused after that; the decoding overloads decode into
		// the existing instance instead of making a new one.
		if(m_DropBase == null){
			m_DropBase = new appObjectData.DropBase(null);
		}
		return m_DropBase;
	}

	public appObjectData.DropBase CreateDropBase(IList json)
	{
		if(m_DropBase == null){
			m_DropBase = new appObjectData.DropBase(null);
		}
		m_DropBase.Decode(json);
		return m_DropBase;
	}

	public appObjectData.DropBase CreateDropBase(sysJson json)
	{
		if(m_DropBase == null){
			m_DropBase = new appObjectData.DropBase(null);
		}
		m_DropBase.Decode(json);
		return m_DropBase;
	}

	////////////////////////////////////////////////////////////
	// ギミック情報.
	////////////////////////////////////////////////////////////
	
	/// <summary>
	/// ギミック情報(CreateGambitが呼ばれるまで生成されない)
	/// </summary>
	public void SetGambitRes(IDictionary json){ m_GambitRes = json; }
	public IDictionary GetGambitRes(){ return m_GambitRes; }

	/// <summary>
	/// 生成ギミック情報.
	/// </summary>
	public appGambit CreateGambit(IDictionary json)
	{
		// Needs area info, since the new gambit is tied to the area's gambit. A gambit starts
		// paused and runs only after SetGambitPause(false).
		if(m_Gambit == null){
			m_Gambit = new appGambit(m_AreaInfo.gambit, this);
			m_Gambit.SetPause(true);
		}
		m_Gambit.Decode(json);
		return m_Gambit;
	}

	public void SetupGambit()
	{
		if(m_GambitRes == null){
			return;
		}
		// Same lazy creation as CreateGambit.
		if(m_Gambit == null){
			m_Gambit = new appGambit(m_AreaInfo.gambit, this);
			m_Gambit.SetPause(true);
		}
		m_Gambit.Decode(m_GambitRes);
		// Cleared so a second call returns early and does not decode again.
		m_GambitRes = null;
	}

	public void SetupGambitLink()
	{
		if(m_Gambit != null){
			// Links are decoded in a step apart from Decode, and only if a gambit exists.
			m_Gambit.DecodeLink();
		}
	}

	/// <summary>
	/// ギミックへ転送.
	/// </summary>
	public void SetGambitPause(bool sw)
	{ 
		if(m_Gambit != null){
			m_Gambit.SetPause(sw);
		}
	}
	/// <summary>
	/// Both overloads return null when there is no gambit.
	/// </summary>
	public System.Collections.Generic.List<appGambitCommand> UpdateGambit(bool force){ if(m_Gambit != null){ return m_Gambit.Update(force); } return null; }
	public System.Collections.Generic.List<appGambitCommand> UpdateGambit(bool force, appGambitCondition.Type conditionType){ if(m_Gambit != null){ return m_Gambit.Update(force, conditionType); } return null; }

	/// <summary>
	/// エリアのギミックへ条件イベントを転送.
	/// </summary>
	public void OnGambitEvent(appGambitCondition.Type conditionType)
	{
		// Sends the event to the area's gambit, not to this element's own.
		if(m_AreaInfo != null && m_AreaInfo.gambit != null){
			m_AreaInfo.gambit.OnConditionEvent(conditionType, this);
		}
	}

	/// <summary>
	/// DamageShareのセットアップ.カテゴリ違いのエレメントが全て登録されているので確認してやる.
	/// </summary>
	public void SetupDamageShare()
	{
		// Each guid is looked up in the current area, so the area's elements must already be
		// registered. Unfound guids keep their guid with a null element. An empty list is set to
		// null, and any existing m_DamageShares is left as it is.
		if((m_DamageShareRes != null) && (m_DamageShareRes.Count > 0)){
			m_DamageShares = new DamageShare[m_DamageShareRes.Count];
			for(int i = 0; i < m_DamageShareRes.Count; i++){
				string guid = MiniJSONUtil.GetString(m_DamageShareRes, i);
				m_DamageShares[i] = new DamageShare();
				m_DamageShares[i].guid = guid;
				m_DamageShares[i].element = FindAreaElement(guid);
			}
		}else{
			m_DamageShareRes = null;
		}
	}

	public appObjectElement.DamageShare[] GetDamageShares()
	{
		return m_DamageShares;
	}

	public void AddDamageShare(appObjectElement element)
	{
		// The array grows by one per call with no duplicate check, so adding the same element
		// twice gives two entries.
		if(m_DamageShares == null || m_DamageShares.Length == 0){
			m_DamageShares = new DamageShare[1];
		}else{
			System.Array.Resize(ref m_DamageShares, m_DamageShares.Length+1);
		}
		int newIndex = m_DamageShares.Length-1;
		m_DamageShares[newIndex] = new DamageShare();
		m_DamageShares[newIndex].guid = element.GetGuid();
		m_DamageShares[newIndex].element = element;
		
	}

	public void RemoveDamageShare(appObjectElement element)
	{
		if(m_DamageShares != null){
			for(int i = 0; i < m_DamageShares.Length; i++){
				// Matches by reference and removes only the first match: later entries shift down
				// one place and the array shrinks by one. Removing the last entry leaves an empty
				// array, not null.
				if(m_DamageShares[i].element == element){
					for(int j = i; j < (m_DamageShares.Length-1); j++){
						m_DamageShares[j] = m_DamageShares[j+1];
					}
					System.Array.Resize(ref m_DamageShares, m_DamageShares.Length-1);
					break;
				}
			}
		}
	}

	/// <summary>
	/// 状態保存.
	/// </summary>
	public virtual sysJson OnSuspend()
	{
		// Keys "0", "1" and "2" hold guid, life and max life; the owner adds its own fields to the
		// same object.
		sysJson json = new sysJson(sysJson.Type.OBJECT);
		json.AddField("0", GetGuid());
		json.AddField("1", GetLife());
		json.AddField("2", GetLifeMax());
		if(m_Owner != null){
			m_Owner.OnSuspend(json);
		}
		return json;
	}

	/// <summary>
	/// 状態復帰.
	/// </summary>
	public virtual void OnResume(sysJson json)
	{
		if(json == null){
			return;
		}
		// In the multi-life case the record's maximum is restored before life. Force is on, so a
		// guest is not clamped up to 1.
		SetLifeMax(json.GetFieldFloat("2"));
		SetLife(json.GetFieldFloat("1"), true);
		if(m_Owner != null){
			m_Owner.OnResume(json);
		}
	}
}
