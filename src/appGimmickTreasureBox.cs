/*
 * Treasure-box gimmick that holds a list of drop items, an upward and a sideways launch force, and
 * an auto-open setting, all for other code to read back. Callers fill the drop list with
 * SetDropParam, which replaces it, or with the Add methods, which append to it, and
 * GetItemDropDatas hands it out as an array. SetAutoPower picks random forces and pushes the
 * sideways one away from whichever screen edge the box is near. The box takes no damage and
 * registers its Nut and Dead actions, and when its state ends without auto-open it plays its
 * generate effect and becomes selectable.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// 宝箱ギミック.
/// </summary>
public class appGimmickTreasureBox : appGimmick
{
	/// <summary>
	/// Stays zero until SetAutoPower or SetUpperPower runs, and is read back through GetUpperPower.
	/// </summary>
	private float m_UpperPower = 0.0f;
	private float m_ForwardPower = 0.0f;
	/// <summary>
	/// When this is false, StateSetup_End plays the generate effect and selects the box.
	/// </summary>
	private bool m_IsAutoOpen;
	
	/// <summary>
	/// 宝箱ドロップリスト.
	/// </summary>
	private List<appObjectData.DropBase.Item> m_DropList = new List<appObjectData.DropBase.Item>();
	
	/// <summary>
	/// Shared by delayOpenTime and SetAutoOpen, and SetAutoOpen(bool) resets it to 0.
	/// </summary>
	private float m_DelayOpenTime;

	private bool m_IsForceDummyCrystal = false;
	
	/// <summary>
	/// 指定時間が経ったら自動で開く.
	/// </summary>
	public float delayOpenTime
	{
		get{return m_DelayOpenTime;}
		set{m_DelayOpenTime = value;}
	}

	public bool IsForceDummyCrystal
	{
		get{return m_IsForceDummyCrystal;}
		set{m_IsForceDummyCrystal = value;}
	}
	
	/// <summary>
	/// 初期化.
	/// </summary>
	public override bool Initialize(appObjectElement element)
	{
		if(!base.Initialize(element)){
			return false;
		}
		
		// Clears any action pause left from the base setup, and IsActionPause below reports false
		// in every case.
		SetActionPause(false);
		return true;
	}

	/// <summary>
	/// 初期ヒット設定.
	/// </summary>
	protected override void SetupHit()
	{
		// 親
		base.SetupHit();

		// 無敵
		SetDamageHitEnable(false);
	}

	/// <summary>
	/// 初期アクション設定.
	/// </summary>
	protected override void SetupAction()
	{
		// Without an action list there is nowhere to register the box's actions, so none are
		// added.
		if(m_Action == null) return;

		// ナット.
		m_Action.Add(new appGimmickTreasureBoxAction_Nut(this));

		// 消去.
		m_Action.Add(new appGimmickTreasureBoxAction_Dead(this));
	}

	/// <summary>
	/// Left empty and without a base call, so the base drop creation does not run and the drops
	/// come only from the list built here.
	/// </summary>
	public override void CreateDropItem(appCommonParam.DropType dropType){}

	/// <summary>
	/// ドロップアイテム追加.
	/// </summary>
	public void SetDropParam(appObjectData.DropBase.Item drop)
	{
		if(drop != null){
			// Replaces rather than appends, and a null argument leaves the current list untouched.
			m_DropList.Clear();
			m_DropList.Add(drop);
		}
	}
	
	/// <summary>
	/// ドロップアイテム追加.
	/// </summary>
	public void SetDropParam(appObjectData.DropBase.Item[] drops)
	{
		if(drops != null){
			m_DropList.Clear();
			m_DropList.AddRange(drops);
		}
	}

	/// <summary>
	/// ドロップアイテム追加.
	/// </summary>
	public void AddDropParam(appObjectData.DropBase.Item drop)
	{
		if(drop != null){
			m_DropList.Add(drop);
		}
	}
	
	/// <summary>
	/// クリスタルの破片.
	/// </summary>
	public void AddDropParamCrystalShared(int sharedNum)
	{
		appObjectData.DropBase.Item item = new appObjectData.DropBase.Item();
		if(item != null){
			// Shards carry item id 0, and the count is the only part that varies.
			item.id   = 0;
			item.type = appCommonParam.ItemType.CRYSTAL_SHARD;
			item.cnt  = sharedNum;
			AddDropParam(item);
		}
	}

	/// <summary>
	/// ドロップアイテム追加.
	/// </summary>
	public void AddDropParamFromItemParam(appNetworkElement.DataItem[] itemParams)
	{
		if(itemParams == null || itemParams.Length == 0) return;

		int count = itemParams.Length;
		for(int i = 0; i < count; ++i){
			appObjectData.DropBase.Item item = new appObjectData.DropBase.Item();
			if(item != null){
				item.id   = itemParams[i].item_id;
				// The numeric item_type from the network data is cast straight to ItemType.
				item.type = (appCommonParam.ItemType)itemParams[i].item_type;
				item.cnt  = itemParams[i].cnt;
				AddDropParam(item);
			}
		}
	}

	/// <summary>
	/// 自動でパワーアップ.
	/// </summary>
	public void SetAutoPower()
	{
		// 上に.
		m_UpperPower = UnityEngine.Random.Range(10, 12);

		// 横に.
		m_ForwardPower = UnityEngine.Random.Range(-4, 4);
		// Without an operator or a camera the draws above stand: integer Random.Range excludes its
		// upper bound, so the upward power is 10 or 11 and the sideways power is -4 to 3.
		if(appCameraOperator.instance != null){
			sysCameraBase camera = appCameraOperator.instance.GetCamera();
			if(camera != null){
				// 位置取得.
				Vector3 pos = GetPosOffset();

				// 右側を調べる.
				Vector3 rpos = camera.GetRightCenterWorldPoint(GetDrawDepth());
				// Negative when the box is left of the right screen edge at its draw depth, so a
				// box 2 units inside that edge gives rxd = -2.
				float rxd = pos.x - rpos.x;

				if(rxd < 0.0f){
					if(rxd > -4.0f){
						if(rxd < -1.0f){
							// Between 1 and 4 units inside the edge the push is a float from -6 up
							// to 0.4 times the distance, so rxd = -2 gives -6 to 0.8, a push that
							// is mostly leftward.
							m_ForwardPower = UnityEngine.Random.Range(-6.0f, rxd * -0.4f);
						}else{
							m_ForwardPower = UnityEngine.Random.Range(-6, -1);
						}
						// Once the right edge decides the push, the left edge is not checked, and
						// boxes 4 or more units inside fall through to it.
						return;
					}
				}else{
					// 右はみ出し.
					m_ForwardPower = UnityEngine.Random.Range(-6, -4);
					return;
				}

				// 左側を調べる.
				Vector3 lpos = camera.GetLeftCenterWorldPoint(GetDrawDepth());
				// Mirrors the right-edge check: this is positive when the box is right of the left
				// screen edge.
				float lxd = pos.x - lpos.x;

				if(lxd > 0.0f){
					if(lxd < 4.0f){
						if(lxd > 1.0f){
							m_ForwardPower = UnityEngine.Random.Range(6.0f, lxd * -0.4f);
						}else{
							m_ForwardPower = UnityEngine.Random.Range(6, 1);
						}
						return;
					}
				}else{
					// 左はみ出し.
					m_ForwardPower = UnityEngine.Random.Range(6, 4);
					return;
				}

				// ランダム.
				m_ForwardPower = UnityEngine.Random.Range(-4, 4);
			}
		}
	}

	public void SetUpperPower(float value)
	{
		m_UpperPower = value;
	}

	public void SetForwardPower(float value)
	{
		m_ForwardPower = value;
	}

	/// <summary>
	/// 自動オープンするかどうか.
	/// </summary>
	public void SetAutoOpen(bool isAutoOpen, float time)
	{
		m_IsAutoOpen = isAutoOpen;
		m_DelayOpenTime = time;
	}
	
	public void SetAutoOpen(bool isAutoOpen)
	{
		SetAutoOpen(isAutoOpen, 0.0f);
	}

	/// <summary>
	/// ドロップアイテムを取得.
	/// </summary>
	public appObjectData.DropBase.Item[] GetItemDropDatas()
	{
		// ToArray builds a new array, so changing the result does not alter the stored list.
		return m_DropList.ToArray();
	}

	/// <summary>
	/// 上部への力を取得.
	/// </summary>
	public float GetUpperPower(){return m_UpperPower;}

	/// <summary>
	/// 前方への力を取得.
	/// </summary>
	public float GetForwardPower(){return m_ForwardPower;}
	
	/// <summary>
	/// 自動オープン取得.
	/// </summary>
	public bool IsAutoOpen(){return m_IsAutoOpen;}

	/// <summary>
	/// 行動停止中か判定.
	/// </summary>
	public override bool IsActionPause(){return false;}
	
	/// <summary>
	/// 行動状態終了時.
	/// </summary>
	protected override void StateSetup_End(sysStateMachine state)
	{
		// 親
		base.StateSetup_End(state);
		// Auto-opening boxes skip the generate effect and are not made selectable here.
		if(!m_IsAutoOpen){
			CreateEffect_Ganerate();
			SelectOn(true);
		}
	}
}
