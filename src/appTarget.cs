/*
 * Holds one target, which may be a GameObject, hit object, chara, gimmick, int or position. The
 * value is stored as an untyped object with a Type tag that says how to cast it. Each SetTarget
 * overload replaces the value and the tag together and clears the auto flag, leaving the manual
 * lock as it is. The getters convert across kinds where they can: hit objects resolve through
 * their element or owner, and GameObjects through components on themselves or their children.
 * Anything that cannot be converted yields null, 0 or Vector3.zero.
 */
using UnityEngine;

//----------------------------------
// ターゲット
//----------------------------------
public class appTarget
{
		//===============================
		// 定数
		//===============================

	public		enum	Type : int 
	{
		NONE = 0,
		GAMEOBJECT,		// ゲームオブジェクト
		HITOBJECT,		// ヒットオブジェクト
		CHARA,			// キャラ
		GIMMICK,		// ギミック
		INT,			// インデックス
		VECTOR3,		// 座標
	}

		//===============================
		// メンバ変数
		//===============================

	bool	m_ManualLock;	// マニュアルロック
	bool	m_Auto;			// オート
	Type	m_Type;			// タイプ
	/// <summary>
	/// Holds the object matching m_Type; int and Vector3 values are boxed here, so they count as
	/// non-null once set.
	/// </summary>
	object	m_Object;		// データ

		//===============================
		// プロパティ
		//===============================

	public	bool				isManualLock			{ get { return m_ManualLock; } }
	public	bool				isAuto					{ get { return m_Auto; } }
	public	bool				isObject				{ get { return m_Object != null; } }
	/// <summary>
	/// Chara and gimmick targets also need a live object, and hit objects need a live element, so a
	/// hit object without an element gives false; every other type only needs a non-null stored
	/// value.
	/// </summary>
	public	bool				isTarget				{ get { if(isBaseObject)	{ 
																	appObject	obj = GetTargetBaseObject();
																	if(obj != null && obj.IsAlive()) {
																		return true;
																	}
																	else {
																		return false;
																	}
																}
															else if(isHitObject)	{ 
																	sysHitObject	hit = GetTargetHitObject();
																	if(hit != null) {
																		appObjectElement	elem = hit.GetElement<appObjectElement>();
																		if(elem != null && elem.isAlive) {
																			return true;
																		}
																		else {
																			return false;
																		}
																	}
																}
															return isObject; } }

	public	bool				isGameObject			{ get { return m_Type == Type.GAMEOBJECT; } }
	public	bool				isHitObject				{ get { return m_Type == Type.HITOBJECT; } }
	public	bool				isBaseObject			{ get { return isChara || isGimmick; } }
	public	bool				isChara					{ get { return m_Type == Type.CHARA; } }
	public	bool				isGimmick				{ get { return m_Type == Type.GIMMICK; } }
	public	bool				isIndex					{ get { return m_Type == Type.INT; } }
	public	bool				isPos					{ get { return m_Type == Type.VECTOR3; } }

	public	GameObject			gameObject				{ get { return GetTarget(); }
														  set { SetTarget(value); } }
	public	sysHitObject		hitObject				{ get { return GetTargetHitObject(); }
														  set { SetTarget(value); } }
	public	appObject			baseObject				{ get { return GetTargetBaseObject(); }
														  // Chooses the overload from the object's own isChara
														  // and isGimmick flags; an object with neither flag
														  // leaves the target unchanged.
														  set { if(value.isChara) { SetTarget(value as appChara); }
																else if(value.isGimmick) { SetTarget(value as appGimmick); } } }
	public	appChara			chara					{ get { return GetTargetChara(); }
														  set { SetTarget(value); } }
	public	appGimmick			gimmick					{ get { return GetTargetGimmick(); }
														  set { SetTarget(value); } }
	public	int					index					{ get { return GetTargetIndex(); }
														  set { SetTarget(value); } }
	public	Vector3				pos						{ get { return GetTargetPos(); }
														  set { SetTarget(value); } }


		//===============================
		// ロジック
		//===============================

		// 初期化
	public		void	Initialize()
	{
		Clear();
	}
		// 破棄
	public		void	Release()
	{
		Clear();
	}
		// クリア
	public		void	Clear()
	{
		// Clear also resets the manual lock, which SetTarget never touches.
		m_ManualLock = false;
		m_Auto = false;
		m_Type = Type.NONE;
		m_Object = null;
	}

		//===============================
		// 設定
		//===============================

		// マニュアルロック
	public		void	SetManualLock(bool sw)
	{
		m_ManualLock = sw;
	}
		// オート
	public		void	SetAuto(bool sw)
	{
		m_Auto = sw;
	}
		// 各種セット
	public		void	SetTarget(GameObject target)
	{
		// Any explicit set clears auto, so SetAuto(true) has to come after SetTarget if auto is
		// wanted.
		m_Auto = false;
		m_Type = Type.GAMEOBJECT;
		m_Object = target;
	}
	public		void	SetTarget(sysHitObject target)
	{
		m_Auto = false;
		m_Type = Type.HITOBJECT;
		m_Object = target;
	}
	public		void	SetTarget(appChara target)
	{
		m_Auto = false;
		m_Type = Type.CHARA;
		m_Object = target;
	}
	public		void	SetTarget(appGimmick target)
	{
		m_Auto = false;
		m_Type = Type.GIMMICK;
		m_Object = target;
	}
	public		void	SetTarget(int target)
	{
		m_Auto = false;
		m_Type = Type.INT;
		m_Object = target;
	}
	public		void	SetTarget(Vector3 target)
	{
		m_Auto = false;
		m_Type = Type.VECTOR3;
		m_Object = target;
	}


		//===============================
		// 取得
		//===============================
	public		object			GetObject()
	{
		return m_Object;
	}

	public		GameObject		GetTarget()
	{
		// INT and VECTOR3 targets have no GameObject and, like missing objects, return null.
		switch(m_Type) { 
		case Type.GAMEOBJECT:
			return (GameObject)m_Object;
		case Type.HITOBJECT:
			{
				sysHitObject	hit = (sysHitObject)m_Object;
				if(hit != null) {
					appObjectElement	elem = hit.GetElement<appObjectElement>();
					if(elem != null) {
						return elem.gameObject;
					}
				}
			}
			break;
		case Type.CHARA:
			{
				appChara	chara = (appChara)m_Object;
				if(chara != null) {
					return chara.gameObject;
				}
			}
			break;
		case Type.GIMMICK:
			{
				appGimmick	gimmick = (appGimmick)m_Object;
				if(gimmick != null) {
					return gimmick.gameObject;
				}
			}
			break;
		}
		return null;
	}
	public		sysHitObject	GetTargetHitObject()
	{
		switch(m_Type) { 
		case Type.HITOBJECT:
			return (sysHitObject)m_Object;
		}
		return null;
	}
	public		appObject		GetTargetBaseObject()
	{
		switch(m_Type) { 
		case Type.GAMEOBJECT:
			{
				GameObject		obj = (GameObject)m_Object;
				if(obj != null) {
					// Searches the GameObject and its children, so a parent of the base object
					// also resolves.
					return obj.GetComponentInChildren<appObject>();
				}
			}
			break;
		case Type.HITOBJECT:
			{
				sysHitObject	hit = (sysHitObject)m_Object;
				if(hit != null) {
					return appObjectUtil.GetOwner(hit);
				}
			}
			break;
		case Type.CHARA:
			// Chara and gimmick are both stored as appObject subclasses, so one direct cast serves
			// both types.
			return (appObject)m_Object;
		case Type.GIMMICK:
			return (appObject)m_Object;
		}
		return null;
	}
	public		appChara		GetTargetChara()
	{
		switch(m_Type) { 
		case Type.GAMEOBJECT:
			{
				GameObject		obj = (GameObject)m_Object;
				if(obj != null) {
					return obj.GetComponentInChildren<appChara>();
				}
			}
			break;
		case Type.HITOBJECT:
			{
				sysHitObject	hit = (sysHitObject)m_Object;
				if(hit != null) {
					// The owner may be a gimmick instead, in which case the as cast yields null.
					return appObjectUtil.GetOwner(hit) as appChara;
				}
			}
			break;
		case Type.CHARA:
			return (appChara)m_Object;
		}
		return null;
	}
	public		appGimmick		GetTargetGimmick()
	{
		switch(m_Type) { 
		case Type.GAMEOBJECT:
			{
				GameObject		obj = (GameObject)m_Object;
				if(obj != null) {
					return obj.GetComponentInChildren<appGimmick>();
				}
			}
			break;
		case Type.HITOBJECT:
			{
				sysHitObject	hit = (sysHitObject)m_Object;
				if(hit != null) {
					return appObjectUtil.GetOwner(hit) as appGimmick;
				}
			}
			break;
		case Type.GIMMICK:
			return (appGimmick)m_Object;
		}
		return null;
	}
	public		int				GetTargetIndex()
	{
		switch(m_Type) { 
		case Type.INT:
			// Every other type returns 0, which reads the same as a real index 0; check isIndex
			// when the difference matters.
			return (int)m_Object;
		}
		return 0;
	}
	public		Vector3			GetTargetPos()
	{
		switch(m_Type) { 
		case Type.GAMEOBJECT:
			{
				GameObject		obj = (GameObject)m_Object;
				if(obj != null) {
					return obj.transform.position;
				}
			}
			break;
		case Type.HITOBJECT:
			{
				sysHitObject	hit = (sysHitObject)m_Object;
				if(hit != null) {
					return hit.GetPos();
				}
			}
			break;
		case Type.CHARA:
			{
				appChara	chara = (appChara)m_Object;
				if(chara != null) {
					return chara.GetPos();
				}
			}
			break;
		case Type.GIMMICK:
			{
				appGimmick	gimmick = (appGimmick)m_Object;
				if(gimmick != null) {
					return gimmick.GetPos();
				}
			}
			break;
		case Type.VECTOR3:
			{
				if(m_Object != null) {
					return (Vector3)m_Object;
				}
			}
			break;
		}
		// Any type without a position, or a null stored object, falls back to the world origin.
		return Vector3.zero;
	}

	//-----------------------------------
	// ターゲットの座標がポジションの右左を判定
	//-----------------------------------

	// 右
	public		bool	IsTargetDircRight(Vector3 pos)
	{
		// True when the target lies at or to the right of pos, e.g. pos.x 2 with target x 5 gives
		// true; at equal x, both this and IsTargetDircLeft return true.
		if(pos.x <= this.pos.x) {
			return true;
		}
		return false;
	}
	// 左
	public		bool	IsTargetDircLeft(Vector3 pos)
	{
		// Mirror of the right-hand test; a target with no position counts as lying at x 0.
		if(pos.x >= this.pos.x) {
			return true;
		}
		return false;
	}
}
