/*
 * Base collision shape that registers itself with a sysHitController and tracks its world
 * position, category and target mask. Each frame Preparation moves the flags and movement
 * requested by Update, Refresh or MoveRequest into m_Update and m_Move and clears result. Update
 * or Calc then recomputes m_Pos from a base position, m_Offset and m_Scl, and requests the next
 * update only when the position changed. Category and mask are kept both as lists and as int bit
 * sets, which IsMask and GetCategoryBit test. The base HitCheck overloads report no hit, and
 * Export and Import move the settings to and from JSON.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/*
	ヒットオブジェクト
*/
public class sysHitObject
{
	//-------------------------------------------------------------
	public enum Category
	{
		/// <summary>
		/// Each value is used as a bit index (1 &lt;&lt; value) in the int mask bits, so indices 0
		/// to 31 each map to one bit.
		/// </summary>
		NONE		= 0,		// なし
		PANE_LAYER1,			// パネル前面１
		PANE_LAYER2,			// パネル前面２
		PANE_LAYER3,			// パネル前面３
		PANE_LAYER4,			// パネル前面４
		PANE_LAYER5,			// パネル前面５
		PROJECTILE,				// 弾
		ITEM,					// アイテム
		EMPTY_08,				// 空き
		EMPTY_09,				// 空き
		EMPTY_10,				// 空き

		PLAYER,					// プレイヤーカテゴリ
		PLAYER_BODY,			// プレイヤー本体
		PLAYER_ATTACK,			// プレイヤー攻撃
		PLAYER_DAMAGE,			// プレイヤーダメージ
		EMPTY_15,				// 空き

		ENEMY,					// 敵カテゴリ
		ENEMY_BODY,				// 敵本体
		ENEMY_ATTACK,			// 敵攻撃
		ENEMY_DAMAGE,			// 敵ダメージ
		EMPTY_20,				// 空き

		GIMMICK,				// ギミックカテゴリ
		GIMMICK_BODY,			// ギミック本体
		GIMMICK_DAMAGE,			// ギミック攻撃
		EMPTY_24,				// 空き
		EMPTY_25,				// 空き

		STAGE,					// ステージカテゴリ
		EMPTY_27,				// 空き
		EMPTY_28,				// 空き
		EMPTY_29,				// 空き
		EMPTY_30,				// 空き
		EMPTY_31,				// 空き
		/// <summary>
		/// MAX is 32, one past the last bit index an int mask can hold.
		/// </summary>
		MAX,					// MAX
		/// <summary>
		/// These aliases share the values 24 and 25 with EMPTY_24 and EMPTY_25, so they occupy the
		/// same mask bits as those entries.
		/// </summary>
		GIMMICK2 = EMPTY_24,	// ギミック攻撃(ボス向け)
		GIMMICK2_BODY = EMPTY_25,	// ギミック本体(ボス向け)
	};

	//-------------------------------------------------------------
	/*!
		@brief	当たり判定結果
	*/
	public struct Result
	{
		/// <summary>
		/// Clear resets only isHit and line; pos and intersection keep their previous values until
		/// a check overwrites them.
		/// </summary>
		public bool isHit;					// ヒットした
		public sysHitObject owner;			// ヒットオブジェクト
		public Vector3 pos;					// 位置
		public Vector3 intersection;		// 交点
		public GeoLine line;				// hitした辺
		
		public void Clear()
		{
			isHit = false;
			line = null;
		}
	};

	//-------------------------------------------------------------
	[System.Serializable]
	public class GeoLine
	{
		/// <summary>
		/// Attr values are bit indices, not masks: AddAttr shifts them, so STOP_MOVE (1) is stored
		/// in attr as the value 2, and an attr of 2 read from JSON means STOP_MOVE is set.
		/// </summary>
		public enum Attr
		{
			STOP_MOVE = 1,
		};

		/// <summary>
		/// Raw bit set tested by IsAttr; filled directly from the "attr" JSON key.
		/// </summary>
		public int attr;					// データ属性
		public Vector3 local_start;			// 始点ローカル座標
		public Vector3 local_end;			// 終点ローカル座標

		/// <summary>
		/// start, end, vct, norm and d are derived values that stay zero until one of the Calc
		/// overloads runs.
		/// </summary>
		[HideInInspector] public Vector3 start;		// 始点座標
		[HideInInspector] public Vector3 end;		// 終点座標
		[HideInInspector] public Vector3 vct;		// 方向ベクトル
		[HideInInspector] public Vector3 norm;		// 法線ベクトル
		/// <summary>
		/// IsCross evaluates Dot(p, norm) + d as a side-of-line test, so d and norm must come from
		/// the same Calc call.
		/// </summary>
		[HideInInspector] public float d;			// 平面係数

		//-------------------------------------------------------------
		//	新規
		public GeoLine(System.Collections.IDictionary json)
		{
			// "st" and "ed" hold the local end points; Calc must run before any crossing or hit
			// test uses this line.
			attr	= MiniJSONUtil.GetSafeInt(json, "attr");
			local_start = MiniJSONUtil.GetSafeVector3(json, "st");
			local_end	= MiniJSONUtil.GetSafeVector3(json, "ed");
		}
		/// <summary>
		/// attr stays 0 here, so no attribute bits are set.
		/// </summary>
		public GeoLine(Vector3 s, Vector3 e)
		{
			local_start = s;
			local_end = e;
		}

		//-------------------------------------------------------------
		public void AddAttr			(Attr n)		{ attr |=   1 << (int)n; }
		public void RemoveAttr		(Attr n)		{ attr &= ~(1 << (int)n); }
		public bool IsAttr			(Attr n)		{ return (attr & (1 << (int)n)) != 0; }

		//-------------------------------------------------------------
		//	計算
		public void Calc()
		{
			// Every Calc overload builds world points as pos + quat * Scale(local, scl), leaving
			// out the parts it has no argument for; this one uses the local points as they are.
			start = local_start;
			end = local_end;
			// Unity's Normalize sets a vector too small to normalize to zero, so a line whose
			// start equals its end gets a zero vct.
			vct = end - start; vct.Normalize();
			// The normal comes back through norm, and the plane coefficient is the return value.
			d = sysMath.CalcNormalLine(out norm, ref start, ref end);
		}
		//-------------------------------------------------------------
		public void Calc(Vector3 pos)
		{
			start = pos + local_start;
			end = pos + local_end;
			vct = end - start; vct.Normalize();
			d = sysMath.CalcNormalLine(out norm, ref start, ref end);
		}
		//-------------------------------------------------------------
		public void Calc(Vector3 pos, Vector3 scl)
		{
			// Per-axis scaling: local_start (1,0,0), scl (2,1,1) and pos (5,0,0) give start
			// (7,0,0).
			start = pos + Vector3.Scale(local_start, scl);
			end = pos + Vector3.Scale(local_end, scl);
			vct = end - start; vct.Normalize();
			d = sysMath.CalcNormalLine(out norm, ref start, ref end);
		}
		//-------------------------------------------------------------
		public void Calc(Vector3 pos, Quaternion quat)
		{
			start = pos + quat*local_start;
			end = pos + quat*local_end;
			vct = end - start; vct.Normalize();
			d = sysMath.CalcNormalLine(out norm, ref start, ref end);
		}
		//-------------------------------------------------------------
		public void Calc(Vector3 pos, Quaternion quat, Vector3 scl)
		{
			// Scaling happens first, then rotation, then translation.
			start	= pos + quat * Vector3.Scale(local_start, scl);
			end		= pos + quat * Vector3.Scale(local_end,   scl);
			vct = end - start; vct.Normalize();
			d = sysMath.CalcNormalLine(out norm, ref start, ref end);
		}

		//-------------------------------------------------------------
		//	内外判定
		public bool IsCross(ref Vector3 pos)
		{
			// True when pos lies on the side norm points to or on the line itself (res >= 0).
			float res = Vector3.Dot( pos, norm ) + d;
			if (res < 0.0f) { return false; }
			return true;
		}

		//-------------------------------------------------------------
		//	内外判定
		public bool IsCross(ref Vector3 pos, ref Vector3 next)
		{
			// True only when pos is on or in front of the line and next is on or behind it, a
			// front-to-back crossing: res_pos 0.5 with res_next -0.2 gives true, res_next 0.1
			// gives false.
			float res_pos = Vector3.Dot( pos, norm ) + d;
			float res_next = Vector3.Dot( next, norm ) + d;
			if (res_pos < 0.0f) {		return false; }
			if (res_next > 0.0f) {		return false; }
			return true;
		}
		//-------------------------------------------------------------
		//	内外判定（２Ｄ
		public bool IsCross(ref Vector2 pos, ref Vector2 next)
		{
			// norm is converted to a Vector2, so its z component is dropped and the test runs in
			// the XY plane with the same d.
			float res_pos = Vector2.Dot( pos, norm ) + d;
			float res_next = Vector2.Dot( next, norm ) + d;
			if (res_pos < 0.0f) {		return false; }
			if (res_next > 0.0f) {		return false; }
			return true;
		}
		/// <summary>
		/// Sphere-versus-line push-out: returns true and writes into intersection a point one
		/// radius from the line along norm when the sphere overlaps the line.
		/// </summary>
		public bool HitCheck(ref Vector3 intersection, ref Vector3 pos, float radius)
		{
			// 線への垂線設定
			Vector3 distance = start - pos;		// 球の中心から線への距離
			// Removes the part of start - pos that runs along vct, which leaves the perpendicular
			// from the sphere centre to the infinite line through the segment.
			Vector3 v = distance - Vector3.Dot(distance, vct)*vct;

			// Squared distance minus squared radius: distance 0.5 with radius 1 gives 0.25 - 1 =
			// -0.75, which counts as an overlap.
			float res = v.sqrMagnitude - radius*radius;
			
			// 距離が半径より短い場合強制押し出し
			// ※拡大縮小を考慮していない
			if(res < -0.01f)
			{
				intersection = Vector3.zero;
				float length = 0;
				// A push-out happens only when sysMath.CalcLineVertical returns true; otherwise
				// the method falls through to false.
				if(sysMath.CalcLineVertical(out intersection, out length, ref pos, ref start, ref end))
				{
					// 線の内側に強制移動
					intersection = intersection + norm * radius;
					return true;
				}
			}

			// Reached when there is no overlap or no perpendicular foot; in the no-overlap case
			// intersection keeps the caller's value.
			return false;
		}
	}

	/// <summary>
	/// Stored by SetHitCallback and carried over by Copy; the code here never calls it.
	/// </summary>
	public delegate bool HitCallback(sysHitObject hitObject);

	
	//-------------------------------------------------------------
	[SerializeField] protected bool m_Enable;					// ヒット処理の有効/無効
	/// <summary>
	/// When true, the non-forced Calc overloads skip Update, so m_Pos stays where it was last
	/// computed.
	/// </summary>
	[SerializeField] protected bool m_Static;					// 動くかどうか
	/// <summary>
	/// When true, each position change found by Update is written into m_MoveReq as the delta since
	/// the previous position.
	/// </summary>
	[SerializeField] protected bool m_MoveHit;					// 移動値も当たり判定計算に含める	
	[SerializeField] protected Category m_Category;				// ヒットカテゴリ
	protected sysHitController m_HitController;					// ヒットコントローラー
	/// <summary>
	/// EqualClass compares against this value, and HitCheck(sysHitObject) uses EqualClass to pick
	/// the concrete shape.
	/// </summary>
	protected int m_ClassNameHash;								// クラス名
	/// <summary>
	/// Set by Refresh and by any Update that finds a moved position; Preparation moves it into
	/// m_Update.
	/// </summary>
	protected bool m_UpdateReq;									// 更新リクエスト
	/// <summary>
	/// Read through isUpdate; the setters also set it directly, so changes made within a frame show
	/// up before the next Preparation.
	/// </summary>
	protected bool m_Update;									// 更新した
	/// <summary>
	/// Only stored and returned through SetSleep and IsSleep.
	/// </summary>
	protected bool m_Sleep;										// 当たり判定を行わないスリープ状態
	
	protected sysElement m_Element;								// 所属エレメント
	
	protected HitCallback m_HitCallback;						// 当たり判定時の処理
	
	/// <summary>
	/// The list of target categories; m_MaskBit mirrors it as bits, and AddMask, RemoveMask and
	/// ClearMask keep the two in step.
	/// </summary>
	[SerializeField] protected List<Category> m_Mask = new List<Category>();	// ヒットマスク

	[SerializeField] protected string m_Name = string.Empty;	// オブジェクト名
	protected int m_NameHash;									// オブジェクト名ハッシュ
	/// <summary>
	/// Bit (1 &lt;&lt; category) is set for each category in m_Mask; IsMask tests against it.
	/// </summary>
	protected int m_MaskBit;									// マスクビット（自分の対象カテゴリ）
	[SerializeField] protected Color m_Color = Color.white;	// デバッグ表示色

	/// <summary>
	/// Child name looked up through m_Element by RefreshAttachObject; when that finds an object,
	/// Update uses its transform instead of the position passed in.
	/// </summary>
	[SerializeField] protected string m_Attach = string.Empty;	// オフセット計算に使う位置を記憶しているオブジェクト
	protected GameObject m_AttachObject;							// オブジェクト
	/// <summary>
	/// Local offset from the base position; every Update multiplies it per component by m_Scl.
	/// </summary>
	[SerializeField] protected Vector3 m_Offset = Vector3.zero;		// 初期化時位置
	[SerializeField] protected Vector3 m_Scl = Vector3.one;			// サイズ調整
	/// <summary>
	/// Read only by Update(pos, quat) when an attach object is set.
	/// </summary>
	protected bool m_Reverse;										// 左右反転
	[SerializeField] protected string m_UserData = string.Empty;	// 文字列ユーザーデータ
	protected object m_UserObject;									// オブジェクトユーザーデータ (参照のみのため増減/破棄には関与しません)

	[System.NonSerialized] protected string m_ClassName = string.Empty;	
	/// <summary>
	/// Consumed by the next Preparation, which copies it into m_Move and clears it.
	/// </summary>
	protected Vector3 m_MoveReq = Vector3.zero;						// 移動量リクエスト
	protected Vector3 m_Move = Vector3.zero;						// 移動量
	/// <summary>
	/// Compared with m_Pos to detect movement; Refresh zeroes it.
	/// </summary>
	protected Vector3 m_PosPrev = Vector3.zero;						// 前回処理の位置
	protected Vector3 m_Pos = Vector3.zero;							// 現在の算出された位置
	
	/// <summary>
	/// Cleared and given this object as owner by Initialize and Preparation.
	/// </summary>
	public Result result = new Result();							// 当たり判定結果
	
	//-------------------------------------------------------------
	public bool isValid { get { return m_Enable; } }			// 有効
	public bool isStatic { get { return m_Static; } set{m_Static = value;} }		// スタティック
	public bool isUpdate { get { return m_Update; } }			// 更新処理実行時にtrue
	/// <summary>
	/// A move smaller than float.Epsilon in squared length counts as no move.
	/// </summary>
	public bool isMove { get { return m_Move.sqrMagnitude > float.Epsilon; } }		// 移動している
	public sysHitController hitController { get { return m_HitController; } }		// ヒットコントローラー

	//-------------------------------------------------------------
	//	デバッグ
	public override string ToString()
	{
		return GetType() +"_"+ GetName();
	}
	
	//-------------------------------------------------------------
	//	初期化
	public virtual void Initialize(sysHitController controller, string name, sysElement element)
	{
		// controller must be non-null here, since registration below calls it without a check.
		// m_Element is assigned directly, so the attach object is resolved only later by
		// SetElement or SetAttach.
		m_HitController = controller;
		m_Element = element;
		
		SetName(name);

		// マスク
		for(int i=0; i<m_Mask.Count; i++)
		{
			// Each listed category is ORed into m_MaskBit without clearing it first; a mask of
			// PLAYER_BODY (12) and ENEMY_BODY (17) gives 4096 | 131072 = 135168.
			m_MaskBit |= (1 << ((int)m_Mask[i] &31));
		}

		// 有効なら登録
		if(m_Enable) { m_HitController.AddHitObject(this); }
		else { m_HitController.RemoveHitObject(this); }
		
		// Clear leaves owner alone, so owner is set here separately.
		result.Clear();
		result.owner = this;
	}
	//-------------------------------------------------------------
	//	初期化
	public virtual void Initialize(sysHitController controller, sysElement element)
	{
		// Reuses the name already held in m_Name, for example one set in the inspector or by
		// Import.
		Initialize(controller, m_Name, element);
	}

	//-------------------------------------------------------------
	//	リセット
	public virtual void Reset() {}
	
	//-------------------------------------------------------------
	//	後始末
	public virtual void Release() 
	{
		// Marks the object as changed and unregisters it, but keeps the controller reference, so
		// SetEnable(true) can register it again.
		m_Update = true;
		if(m_HitController != null) { m_HitController.RemoveHitObject(this); }
	}
	
	//-------------------------------------------------------------
	//	更新リクエスト
	public virtual void Refresh()
	{
		// Only raises the request flag; the change shows in isUpdate after the next Preparation.
		m_UpdateReq = true;
		// A zero m_PosPrev means the next Update at any non-zero position sees a change. With
		// m_MoveHit on, the recorded move is then the whole position, for example (3,0,0).
		m_PosPrev = Vector3.zero;	// 座標系が管理外で変更された場合に備える
	}
	
	//-------------------------------------------------------------
	//	更新前
	public virtual void Preparation()
	{
		// 更新フラグ
		m_Update = m_UpdateReq;
		// Requests made up to this point take effect now; those raised by a later Update wait for
		// the next Preparation.
		m_UpdateReq = false;

		// 移動量初期化
		m_Move = m_MoveReq;
		// Moves set by MoveRequest or found by Update become visible through GetMove and isMove
		// only after this.
		m_MoveReq = Vector3.zero;
		
		// clear result
		result.Clear();
		result.owner = this;
	}
	
	//-------------------------------------------------------------
	//	更新
	public virtual void Update(Vector3 pos)
	{
		// Takes no rotation and ignores the attach object: pos (1,2,0), offset (0,1,0) and m_Scl
		// (1,2,1) give m_Pos (1,4,0).
		Vector3 offset = m_Offset;
		m_Pos.x = pos.x + offset.x * m_Scl.x;
		m_Pos.y = pos.y + offset.y * m_Scl.y;
		m_Pos.z = pos.z + offset.z * m_Scl.z;

		// 今回位置付近まで移動した
		if(m_PosPrev != m_Pos)
		{
			// Unity's Vector3 != treats vectors closer than about 1e-5 as equal, so tiny jitter
			// raises no update request.
			m_UpdateReq = true;		// 更新リクエスト
			if(m_MoveHit)
			{
				// This overwrites any value stored earlier by MoveRequest in the same frame.
				m_MoveReq = m_Pos - m_PosPrev;
			}
			m_PosPrev = m_Pos;
		}
	}
	/// <summary>
	/// With an attach object this passes the attach transform's position and rotation, together
	/// with scl, to the four-argument Update and ignores pos.
	/// </summary>
	public virtual void Update(Vector3 pos, Vector3 scl)
	{
		Vector3 offset = m_Offset;
		if(m_AttachObject != null)	
		{
			Update(m_AttachObject.transform.position, m_AttachObject.transform.rotation, scl);
			return;
		}
		else
		{
			// The offset is scaled twice per axis: offset (1,0,0), m_Scl (2,1,1) and scl (3,1,1)
			// add 6 to x.
			m_Pos.x = pos.x + offset.x * m_Scl.x * scl.x;
			m_Pos.y = pos.y + offset.y * m_Scl.y * scl.y;
			m_Pos.z = pos.z + offset.z * m_Scl.z * scl.z;
		}

		// 今回位置付近まで移動した
		if(m_PosPrev != m_Pos)
		{
			m_UpdateReq = true;		// 更新リクエスト
			if(m_MoveHit)
			{
				m_MoveReq = m_Pos - m_PosPrev;
			}
			m_PosPrev = m_Pos;
		}
	}
	//-------------------------------------------------------------
	//	更新（回転対応
	public virtual void Update(Vector3 pos, Quaternion quat)
	{
		Vector3 offset = m_Offset;
		if(m_AttachObject != null)	
		{
			// The attach transform replaces both arguments.
			pos		= m_AttachObject.transform.position;
			quat	= m_AttachObject.transform.rotation;
			
			if(m_Reverse)
			{
				// Adds a 180° yaw in world space after the attach rotation, which mirrors the
				// offset: offset (1,0,0) with identity rotation ends up near (-1,0,0).
				quat = Quaternion.Euler(0.0f, 180.0f, 0.0f)*quat;
			}
		}

		// Rotation comes before m_Scl, so m_Scl scales along world axes, not along the rotated
		// local axes.
		offset = quat*offset;

		// サイズ調整分計算
		m_Pos.x = pos.x + offset.x * m_Scl.x;
		m_Pos.y = pos.y + offset.y * m_Scl.y;
		m_Pos.z = pos.z + offset.z * m_Scl.z;

		// 今回位置付近まで移動した
		if(m_PosPrev != m_Pos)
		{
			m_UpdateReq = true;		// 更新リクエスト
			if(m_MoveHit)
			{
				m_MoveReq = m_Pos - m_PosPrev;
			}
			m_PosPrev = m_Pos;
		}
	}
	
	//-------------------------------------------------------------
	//	更新（回転、スケーリング対応
	public virtual void Update(Vector3 pos, Quaternion quat, Vector3 scl)
	{
		Vector3 offset = m_Offset;

		// 回転
		if(m_AttachObject != null)	
		{
			// Multiplying the matrix by a Vector3 goes through Vector4 with w 0, so only the
			// attach transform's rotation and scale apply, with no translation; the scl argument
			// is not used on this path.
			offset = m_AttachObject.transform.localToWorldMatrix * offset;
			m_Pos.x = pos.x + offset.x * m_Scl.x;
			m_Pos.y = pos.y + offset.y * m_Scl.y;
			m_Pos.z = pos.z + offset.z * m_Scl.z;
		}
		else
		{
			// Without an attach object the offset is rotated and then scaled per world axis by
			// both m_Scl and scl.
			offset = quat*offset;
			m_Pos.x = pos.x + offset.x * m_Scl.x * scl.x;
			m_Pos.y = pos.y + offset.y * m_Scl.y * scl.y;
			m_Pos.z = pos.z + offset.z * m_Scl.z * scl.z;
		}

		// 今回位置付近まで移動した
		if(m_PosPrev != m_Pos)
		{
			m_UpdateReq = true;		// 更新リクエスト
			if(m_MoveHit)
			{
				m_MoveReq = m_Pos - m_PosPrev;
			}
			m_PosPrev = m_Pos;
		}
	}
	
	//-------------------------------------------------------------
	//	更新（絶対座標系からの変化をそのまま変換）
	public virtual void UpdateFixPos(Matrix4x4 m)
	{
		// Negates the Z translation. Because m is passed by value, the caller's matrix is unchanged.
		m.m23 = -m.m23;		// Z軸反転
		
		// オフセットを変換
		m_Pos = m.MultiplyPoint3x4(m_Offset);
		
		// 今回位置付近まで移動した
		if(m_PosPrev != m_Pos)
		{
			// Here m_Pos is the full matrix transform of m_Offset, and m_Scl is not applied.
			m_UpdateReq = true;		// 更新リクエスト
			if(m_MoveHit)
			{
				m_MoveReq = m_Pos - m_PosPrev;
			}
			m_PosPrev = m_Pos;
		}
	}
	
	
	//-------------------------------------------------------------
	//	計算
	public void Calc(Vector3 pos, bool force)
	{
		// Forcing sets m_Static to false for the call and restores it afterwards. Refresh zeroes
		// m_PosPrev first, so Update always raises a request, and with m_MoveHit on it records a
		// move measured from the origin.
		if(force)
		{
			bool sta = isStatic;
			isStatic = false;	
			Refresh();
			Update(pos);
			isStatic = sta;
		}
		else if(!isStatic)
		{
			Update(pos);
		}
	}
	//-------------------------------------------------------------
	//	計算
	public virtual void Calc(Vector3 pos, Quaternion quat, bool force)
	{
		// The only virtual Calc overload; it goes through Update(pos, quat), so the attach object
		// and m_Reverse apply.
		if(force)
		{
			bool sta = isStatic;
			isStatic = false;
			Refresh();
			Update(pos, quat);
			isStatic = sta;
		}
		else if(!isStatic)
		{
			Update(pos, quat);
		}
	}
	//-------------------------------------------------------------
	//	計算
	public void Calc(Vector3 pos, Vector3 scl, bool force)
	{
		if(force)
		{
			bool sta = isStatic;
			isStatic = false;
			Refresh();
			Update(pos, scl);
			isStatic = sta;
		}
		else if(!isStatic)
		{
			Update(pos, scl);
		}
	}
	//-------------------------------------------------------------
	//	計算
	public void Calc(Transform transform, bool force)
	{
		// Uses the transform's position and rotation but not its scale.
		if(force)
		{
			bool sta = isStatic;
			isStatic = false;
			Refresh();
			Update(transform.position, transform.rotation);
			isStatic = sta;
		}
		else if(!isStatic)
		{
			Update(transform.position, transform.rotation);
		}
	}
	
	//-------------------------------------------------------------
	//	インスタンス生成
	public virtual sysHitObject Instantiate()
	{
		// Duplicate builds its copy through this method.
		return new sysHitObject();
	}
	
	//-------------------------------------------------------------
	//	複製
	public virtual sysHitObject Duplicate()
	{
		sysHitObject hitObject = Instantiate();
		// Copy fills in the settings after creation; with the base Instantiate the new object has
		// no controller yet.
		hitObject.Copy(this);
		return hitObject;
	}

	//-------------------------------------------------------------
	//	コピー	
	protected virtual void Copy(sysHitObject src) 
	{
		// Copies the configuration only. m_MoveHit, the controller, the attach name and object,
		// m_Reverse, m_UserObject, m_PosPrev and the move and update flags are not copied.
		m_ClassName = src.m_ClassName;
		m_Static = src.m_Static;
		m_Enable = src.m_Enable;
		m_Element = src.m_Element;
		m_HitCallback = src.m_HitCallback;
		
		m_Category = src.m_Category;
		// The mask list is copied, so AddMask or RemoveMask on either object changes only its own
		// list and its own m_MaskBit.
		m_Mask = new List<Category>(src.m_Mask);
		m_MaskBit = src.m_MaskBit;
		
		m_Name = src.m_Name;
		m_NameHash = src.m_NameHash;
		m_Color  = src.m_Color;
		
		m_Pos = src.m_Pos;
		m_Offset = src.m_Offset;
		m_Scl = src.m_Scl;
		
		m_UserData = src.m_UserData;
		
		// Registers only when a controller is already set; after the base Instantiate it is null,
		// so the copy needs Initialize before it joins the controller.
		if(m_Enable && m_HitController != null) { m_HitController.AddHitObject(this); }
	}

	//-------------------------------------------------------------
	//	クラス名取得
	public string GetClassName() { return m_ClassName; }

	//-------------------------------------------------------------
	//	当たり判定有効
	public virtual void EnableHit() { SetEnable(true); }

	//-------------------------------------------------------------
	//	当たり判定無効
	public virtual void DisableHit() { SetEnable(false); }

	//-------------------------------------------------------------
	//	当たり判定設定
	public virtual void SetEnable(bool enable) 
	{ 
		// m_Update is set on every call, while registration changes only when the enabled state
		// actually flips.
		m_Update = true;
		if(m_Enable != enable)
		{
			m_Enable = enable;
			if(m_HitController != null) 
			{ 
				if(m_Enable) { m_HitController.AddHitObject(this); }
				else { m_HitController.RemoveHitObject(this); }
			}
		}
	}
	//-------------------------------------------------------------
	//	エレメント設定
	public virtual void SetElement(sysElement element) { m_Element = element; RefreshAttachObject(); }
	public virtual sysElement GetElement() { return m_Element; }
	/// <summary>
	/// The as cast returns null when the element is not a T.
	/// </summary>
	public virtual T GetElement<T>() where T : sysElement { return m_Element as T; }

	//-------------------------------------------------------------
	//	ヒットカテゴリ設定
	public virtual void SetCategory(Category category)
	{
		// Removal runs while m_Category still holds the old value, and the object is added again
		// under the new one only when enabled; without a controller only the field changes.
		m_Update = true;
		if(m_HitController != null)
		{
			m_HitController.RemoveHitObject(this);
			m_Category = category;
			if(m_Enable) 
			{ 
				m_HitController.AddHitObject(this); 
			}
		}
		else
		{
			m_Category = category;
		}
	}
	//-------------------------------------------------------------
	//	カテゴリを取得
	public virtual Category GetCategory() { return m_Category; }
	//-------------------------------------------------------------
	//	カテゴリビットを返す
	public virtual int GetCategoryBit() { return (1<<((int)m_Category)); }

	//-------------------------------------------------------------
	//	当たり判定対象クリア
	public virtual void ClearMask() 
	{ 
		m_Update = true;
		m_Mask.Clear(); 
		// The bits are zeroed together with the list so that IsMask matches the now empty mask.
		m_MaskBit = 0;	// 再構築
	}
	//-------------------------------------------------------------
	//	当たり判定対象設定
	public virtual void AddMask(Category type) 
	{
		// Duplicates are ignored: adding ENEMY_BODY (17) twice leaves one list entry and bit
		// 131072 set once.
		m_Update = true;
		int idx = m_Mask.FindIndex((Category t)=>{ return t == type; });
		if(idx == -1)
		{
			m_Mask.Add(type);
			m_MaskBit |= (1 << ((int)type&31));
		}
	}
	//-------------------------------------------------------------
	//	当たり判定対象設定
	public virtual void AddMask(Category[] types) 
	{
		// A null array is ignored. This overload does not set m_Update, unlike the single-category
		// AddMask.
		if(types == null) { return; }
		for(int n=0; n<types.Length; n++)
		{
			Category type = types[n];
			
			int idx = m_Mask.FindIndex((Category t)=>{ return t == type; });
			if(idx == -1)
			{
				m_Mask.Add(type);
				m_MaskBit |= (1 << ((int)type&31));
			}
		}
	}
	//-------------------------------------------------------------
	//	当たり判定対象解除
	public virtual void RemoveMask(Category type) 
	{ 
		m_Update = true;
		int idx = m_Mask.FindIndex((Category t)=>{ return t == type; });
		if(idx != -1)
		{
			// AddMask keeps the list free of duplicates, so removing the first match clears the
			// category completely and its bit can safely go.
			m_Mask.Remove(type);
			m_MaskBit &= ~(1 << ((int)type&31));
		}
	}
	//-------------------------------------------------------------
	//	カテゴリマスクを返す
	public virtual List<Category> GetMask() { return m_Mask; }

	//-------------------------------------------------------------
	//	アタッチオブジェクト名設定
	public virtual void SetAttach(string attach) { m_Attach = attach; RefreshAttachObject(); }
	//-------------------------------------------------------------
	//	アタッチオブジェクト名取得
	public virtual string GetAttach() { return m_Attach; }
	//-------------------------------------------------------------
	//	アタッチオブジェクト更新
	private void RefreshAttachObject()	
	{
		// Cleared first, so an empty name, a missing element or a failed lookup all leave no
		// attach object and the Update overloads fall back to the position passed in.
		m_AttachObject = null;
		if(m_Element != null && !string.IsNullOrEmpty(m_Attach))
		{ 
			m_AttachObject = m_Element.FindChildAll(m_Attach);
		}
	}
	//-------------------------------------------------------------
	//	名前設定
	public virtual void SetName(string name) 
	{ 
		m_Name = name;
		// Equal compares names through this hash, so SetName is the only way to rename that keeps
		// the two in step; a null name throws here.
		m_NameHash = name.GetHashCode();
	}
	//-------------------------------------------------------------
	//	名前取得
	public virtual string GetName() { return m_Name; }
	//-------------------------------------------------------------
	//	名前ハッシュ取得
	public virtual int GetNameHash() { return m_NameHash; }

	//-------------------------------------------------------------
	//	当たり判定時コールバック設定
	public virtual void SetHitCallback(HitCallback callback) { m_HitCallback = callback; }
	//-------------------------------------------------------------
	//	取得
	public virtual HitCallback GetHitCallback() { return m_HitCallback; }

	//-------------------------------------------------------------
	//	位置取得
	public virtual Vector3 GetPos() { return m_Pos; }

	//-------------------------------------------------------------
	//	デバッグ描画色設定
	public virtual void SetColor(Color color) { m_Color = color; }
	//-------------------------------------------------------------
	//	デバッグ描画色取得
	public virtual Color GetColor() { return m_Color; }

	//-------------------------------------------------------------
	//	オフセット設定
	public virtual void SetOffset(float x, float y, float z) 
	{
		// Only m_Update is set, and m_Pos reflects the new offset after the next Update.
		m_Update = true;
		m_Offset.x = x;
		m_Offset.y = y;
		m_Offset.z = z;
	}
	//-------------------------------------------------------------
	//	オフセット設定
	public virtual void SetOffset(Vector3 offset) 
	{
		m_Update = true;
		m_Offset = offset;
	}
	//-------------------------------------------------------------
	//	オフセット取得
	public virtual Vector3 GetOffset() { return m_Offset; }

	//-------------------------------------------------------------
	//	スケール設定
	public virtual void SetScl(float x, float y, float z) 
	{
		// Takes effect in m_Pos at the next Update or Calc.
		m_Update = true;
		m_Scl.x = x;
		m_Scl.y = y;
		m_Scl.z = z;
	}
	//-------------------------------------------------------------
	//	スケール設定
	public virtual void SetScl(Vector3 scl) { SetScl(scl.x, scl.y, scl.z); }
	//-------------------------------------------------------------
	//	スケール取得
	public virtual Vector3 GetScl() { return m_Scl; }
	
	//-------------------------------------------------------------
	//	設定
	public virtual void SetMoveHit(bool sw) { m_MoveHit = sw; }
	//-------------------------------------------------------------
	//	移動量設定
	public virtual void MoveRequest(Vector3 move) { m_MoveReq = move; }
	//-------------------------------------------------------------
	//	移動量取得
	public virtual Vector3 GetMove() { return m_Move; }
	//-------------------------------------------------------------
	//	移動量クリア
	public virtual void ClearMove() 
	{ 
		// Clears both the pending request and the value already latched by Preparation.
		m_MoveReq = Vector3.zero;
		m_Move = Vector3.zero;
	}

	//-------------------------------------------------------------
	//	スリープ状態設定
	public virtual void SetSleep(bool sleep) { m_Sleep = sleep; }
	/// <summary>
	/// The code here only stores and returns this flag; it does not read it itself.
	/// </summary>
	public virtual bool IsSleep() { return m_Sleep; }

	//-------------------------------------------------------------
	//	ユーザーデータ設定
	public virtual void SetUserData(string userData) { m_UserData = userData; }
	//-------------------------------------------------------------
	//	ユーザーデータ取得
	public virtual string GetUserData() { return m_UserData; }
	
	//-------------------------------------------------------------
	//	ユーザーオブジェクト設定
	public virtual void SetUserObject(object userObject) { m_UserObject = userObject; }
	//-------------------------------------------------------------
	//	ユーザーオブジェクト取得
	public virtual object GetUserObject() { return m_UserObject; }
	//-------------------------------------------------------------
	//	ユーザーオブジェクト取得
	public virtual T GetUserObject<T>() {	return (T)m_UserObject;	}

	//-------------------------------------------------------------
	//	反転設定
	public virtual void SetReverse(bool sw) { m_Reverse = sw; }
	//-------------------------------------------------------------
	//	反転状態
	public virtual bool GetReverse() { return m_Reverse; }

	//-------------------------------------------------------------
	//	同じクラスか
	public virtual bool EqualClass(int hash) { return (m_ClassNameHash == hash); }
	//-------------------------------------------------------------
	//	同じ名前か
	public virtual bool Equal(int hash) { return (m_NameHash == hash); }

	//-------------------------------------------------------------
	//	ヒットの有効無効
	public virtual bool IsHitEnable() { return m_Enable; }

	//-------------------------------------------------------------
	//	マスク対象かどうか
	public virtual bool IsMask(Category target) { return ((m_MaskBit & (1<<((int)target))) != 0); }
	//-------------------------------------------------------------
	//	マスクビットパターンマッチ
	public virtual bool IsMask(int bit) { return ((m_MaskBit & bit) != 0); }

	//-------------------------------------------------------------
	//	当たり判定：カテゴリ
	public virtual int HitCheck(sysHitController.CategoryInfo info) { return (0); }


	//-------------------------------------------------------------
	//	当たり判定：点
	public virtual bool HitCheck(Vector2 pos) { return (false);	}
	//-------------------------------------------------------------
	//	当たり判定：点
	public virtual bool HitCheck(Vector3 pos) { return (false);	}
	
	
	//-------------------------------------------------------------
	//	当たり判定：線
	public virtual bool HitCheck(Ray ray) { return (false); }
	
	
	//-------------------------------------------------------------
	//	当たり判定：ヒットオブジェクト
	public virtual bool HitCheck(sysHitObject hit)  
	{
		     // Dispatch goes by class-name hash to one of four concrete shapes; any other class,
		     // OBB included, falls through to false.
		     if(hit.EqualClass(sysHitObjectAABB.CLASSNAME_HASH)) 		{ return HitCheck((sysHitObjectAABB)hit); }
		else if(hit.EqualClass(sysHitObjectAABB2D.CLASSNAME_HASH)) 		{ return HitCheck((sysHitObjectAABB2D)hit); }
		else if(hit.EqualClass(sysHitObjectSphere.CLASSNAME_HASH)) 		{ return HitCheck((sysHitObjectSphere)hit); }
		else if(hit.EqualClass(sysHitObjectSphere2D.CLASSNAME_HASH)) 	{ return HitCheck((sysHitObjectSphere2D)hit); }
		return false;
	}
	/// <summary>
	/// The base shape hits nothing; subclasses override the pairs they support.
	/// </summary>
	public virtual bool HitCheck(sysHitObjectAABB2D aabb) 	{ return (false);}
	//-------------------------------------------------------------
	//	当たり判定：AABB
	public virtual bool HitCheck(sysHitObjectAABB aabb) 	{ return (false); }
	//-------------------------------------------------------------
	//	当たり判定：OBB
	public virtual bool HitCheck(sysHitObjectOBB aabb) 		{ return (false); }

	//-------------------------------------------------------------
	//	当たり判定：球
	public virtual bool HitCheck(sysHitObjectSphere2D sphere) { return (false); }
	//-------------------------------------------------------------
	//	当たり判定：球
	public virtual bool HitCheck(sysHitObjectSphere sphere) { return (false); }

	//-------------------------------------------------------------
	//	当たり判定：AABB vs AABB
	public virtual bool HitCheck( Vector3 pos, Vector3 size, Vector3 min, Vector3 max) { return (false); }

	//-------------------------------------------------------------
	//	当たり判定：AABB vs OBB
	public virtual bool HitCheck(Vector3 pos, float[] size, Vector3[] axis, Vector3 min, Vector3 max) { return (false); }
	//-------------------------------------------------------------
	//	当たり判定：Sphere vs Sphere
	public virtual bool HitCheck(Vector3 pos, float radius) { return (false); }

	//-------------------------------------------------------------
	//	当たり判定：Geo vs Sphere
	public virtual bool HitCheck(Vector3 pos, Vector3 posNext, float radius) { return (false); }

	//-------------------------------------------------------------
	//	床に当たっているか
	public virtual bool GeoHitCheckFloor(Vector3 pos, Vector3 posNext) { return (false); }
	//-------------------------------------------------------------
	//	壁に当たっているか
	public virtual bool GeoHitCheckWall(Vector3 pos, Vector3 posNext) { return (false); }
	/// <summary>
	/// Radius form of the wall test; the base reports no contact.
	/// </summary>
	public virtual bool GeoHitCheckWall(Vector3 pos, float radius) { return (false); }
	//-------------------------------------------------------------
	//	天井に当たっているか
	public virtual bool GeoHitCheckRoof(Vector3 pos, Vector3 posNext) { return (false); }

	//-------------------------------------------------------------
	//	線分通過判定
	public static bool IsCross(GeoLine line, Vector3 pos, Vector3 posNext)
	{
		// Measures from line.start rather than through d, but still needs Calc to have set start
		// and norm: norm (0,1,0), start at the origin, pos (0,1,0) gives 1 and posNext (0,-1,0)
		// gives -1, so the result is true.
		float res_pos = Vector3.Dot( pos - line.start, line.norm );
		if (res_pos < 0.0f) {		return false; }

		float res_next = Vector3.Dot( posNext - line.start, line.norm );
		if (res_next > 0.0f) {		return false; }

		return true;
	}

	//-------------------------------------------------------------
	//	シリアライズ
	public virtual sysJson Export()
	{
		sysJson json = new sysJson(sysJson.Type.OBJECT);

		json.AddField("enable", m_Enable);
		json.AddField("static", m_Static);
		json.AddField("moveHit", m_MoveHit);
		json.AddField("category", (int)m_Category);
		
		// マスク
		if(m_Mask.Count > 0)
		{
			// The "mask" key is written only when the mask is non-empty; Import treats a missing
			// key as an empty list.
			sysJson maskJson = new sysJson(sysJson.Type.ARRAY);
			for(int i = 0; i < m_Mask.Count; i++)
			{
				maskJson.Add((int)m_Mask[i]);
			}
			json.AddField("mask", maskJson);
		}
		
		json.AddField("name", m_Name);
		json.AddField("color", m_Color);
		json.AddField("attach", m_Attach);
		json.AddField("offset", m_Offset);
		json.AddField("scl", m_Scl);
		
		json.AddField("userData", m_UserData);

		return json;
	}
	public virtual bool Import(System.Collections.IDictionary json)
	{
		// A null or empty dictionary is logged and rejected before any field changes.
		if(json == null || json.Count == 0) { sysDebugMenu.LogError("JSON オブジェクトが不正です"); return false; }

		// Goes through SetEnable so that controller registration follows the new state, and
		// SetCategory then registers the object again under the imported category.
		SetEnable(MiniJSONUtil.GetSafeBool(json, "enable"));
		m_Static = MiniJSONUtil.GetSafeBool(json, "static");
		m_MoveHit = MiniJSONUtil.GetSafeBool(json, "moveHit");
		SetCategory((Category)MiniJSONUtil.GetSafeInt(json, "category"));
		
		System.Collections.IList maskJson = MiniJSONUtil.GetSafeList(json, "mask");
		if(maskJson != null && maskJson.Count > 0)
		{
			for(int i = 0; i < maskJson.Count; i++)
			{
				// Entries are added to the mask already present and not cleared first, and
				// duplicates are skipped by AddMask.
				AddMask((sysHitObject.Category)MiniJSONUtil.GetInt(maskJson, i));
			}
		}
		SetName(MiniJSONUtil.GetSafeString(json, "name"));
		SetColor(MiniJSONUtil.GetSafeColor(json, "color"));
		// The child named here is looked up at once through the current m_Element, so the element
		// should be set before Import.
		SetAttach(MiniJSONUtil.GetSafeString(json, "attach"));
		SetOffset(MiniJSONUtil.GetSafeVector3(json, "offset"));
		SetScl(MiniJSONUtil.GetSafeVector3(json, "scl"));
		SetUserData(MiniJSONUtil.GetSafeString(json, "userData"));
		
		return true;
	}


}
