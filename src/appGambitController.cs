/*
 * Keeps two collections: gambits made through CreateObject and condition objects grouped by their
 * condition type. OnConditionEvent hands an element to each condition under one type and drops
 * those whose Update returns false, while OnConditionReset resets every stored condition without
 * removing any. SetPause forwards a flag to each tracked gambit.
 */
using UnityEngine;
using System.Collections.Generic;

public class appGambitController
{
	List<appGambit> m_List = new List<appGambit>();

	// ガンビット条件とイベント集
	Dictionary<appGambitCondition.Type, List<appGambitCondition>> m_Conditions = new Dictionary<appGambitCondition.Type, List<appGambitCondition>>();

	// コンストラクタ
	public appGambitController( appStageSetting.AreaInfo areaInfo )
	{
	}

	// 初期化
	public void Initialize()
	{
	}

	// 開放
	public void Release()
	{
	}

	// 更新
	public void Update()
	{
	}

	/** ガンビット生成 */
	public appGambit CreateObject( appObjectElement element )
	{
		if( m_List == null ){ m_List = new List<appGambit>(); }
		// The new gambit gets this controller along with the element, and is listed so SetPause
		// reaches it.
		appGambit newObj = new appGambit( this, element );
		if( newObj != null ){ m_List.Add( newObj ); }
		return newObj;
	}

	/** ガンビット開放 */
	public void ReleaseObject( appGambit gambit )
	{
		if( gambit != null ){ gambit.Release(); }
		// Removing a gambit that is not in the list leaves the list unchanged.
		if( m_List != null ){ m_List.Remove( gambit ); }
	}

	/** 条件を追加 */
	public void AddCondition( appGambitCondition cond )
	{
		if( m_Conditions == null ){ m_Conditions = new Dictionary<appGambitCondition.Type, List<appGambitCondition>>(); }
		if( cond == null )
		{
			appDebugMenu.LogError( "ガンビット条件がnull" );
			return;
		}
		List<appGambitCondition> conds = null;
		// Conditions of one type share a list in the order they were added, so events visit them
		// in that order; adding the same condition twice keeps both entries.
		if( m_Conditions.TryGetValue( cond.GetConditionType(), out conds ) )
		{
			// 同じ条件データがあるか.
			conds.Add( cond );
		}else{
			conds = new List<appGambitCondition>();
			conds.Add( cond );
			m_Conditions.Add( cond.GetConditionType(), conds );
		}
	}

	/** 条件を削除 */
	public void RemoveCondition( appGambitCondition cond )
	{
		if( m_Conditions != null )
		{
			List<appGambitCondition> conds = null;
			// An emptied list stays in the dictionary under its type.
			if( m_Conditions.TryGetValue( cond.GetConditionType(), out conds ) )
			{
				// 同じ条件データがあるか.
				conds.Remove( cond );
			}
		}
	}

	// ポーズ状態を指定する
	public void SetPause( bool sw )
	{
		for( int i = 0; i < m_List.Count; i++ )
		{
			m_List[ i ].SetPause( sw );
		}
	}

	/** ガンビットイベント発生 */
	public void OnConditionEvent( appGambitCondition.Type conditionType, appObjectElement element )
	{
		List<appGambitCondition> conds = null;
		// 条件配列を取得.
		if( m_Conditions.TryGetValue( conditionType, out conds ) )
		{
			for( int i = 0; i < conds.Count; i++ )
			{
				if( conds[ i ].Update( element ) == false )
				{
					// 完了.
					conds.RemoveAt( i );
					// Stepping back keeps the shifted next item from being skipped: with [A,B,C],
					// removing A at i=0 sets i to -1, so the loop next checks B at 0.
					i--;
				}
			}
		}
	}

	/** 条件を全て初期化する */
	public void OnConditionReset()
	{
		List<appGambitCondition> conds = null;
		foreach( KeyValuePair<appGambitCondition.Type, List<appGambitCondition>> pair in m_Conditions )
		{
			conds = pair.Value;
			if( conds != null )
			{
				for( int i = 0; i < conds.Count; i++ )
				{
					// Conditions are reset in place; none are removed.
					conds[ i ].Reset();
				}
			}
		}
	}
}
