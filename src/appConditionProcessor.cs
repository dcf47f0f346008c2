/*
 * Collects condition entries from JSON or direct calls and groups them by category. Each roll
 * turns them into a Result that applies conditions to objects. Add stores each entry with a
 * numeric probability as a new Param in its category's list, while an entry with a string
 * probability joins that category's latest Param so they fire together. Update, UpdateImmidiate
 * and UpdateDamage roll each category's Params in list order, keep only the first that passes and
 * sort its entries by timing into the Result. The caller then runs Result.UpdateImmidiate or
 * Result.UpdateDamage, which hands each entry to the owner, an enemy or the owner's team through
 * condition.Add.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class appConditionProcessor
{
	/// <summary>
	/// Decides which Result list an entry lands in. The JSON int maps by position: 0 is IMMIDIATE
	/// and goes to listImmidiate, 1 is DAMAGE and goes to list.
	/// </summary>
	public enum Timing : int
	{
		IMMIDIATE,	// 即時
		DAMAGE,		// ダメージ発動
	}

	/// <summary>
	/// Who receives an entry, read from JSON by position: 0 SELF, 1 ENEMY, 2 TEAM. Only
	/// Result.UpdateDamage applies ENEMY entries.
	/// </summary>
	public enum Target : int
	{
		SELF,	// 自分
		ENEMY,	// 敵
		TEAM,	// チーム
	}

	/// <summary>
	/// Extends the base condition parameters with timing and target, read as ints from the "timing"
	/// and "target" keys and cast straight to the enums.
	/// </summary>
	public class ParamInfo : appCondition.ParamInfo
	{
		public Timing timing;
		public Target target;

		public ParamInfo(){}
		public ParamInfo( IDictionary json ) : base( json ){}
		public ParamInfo( sysJson json ) : base( json ){}

		public override void Decode( IDictionary json )
		{
			base.Decode( json );
			
			timing = (Timing)MiniJSONUtil.GetSafeInt( json, "timing" );
			target = (Target)MiniJSONUtil.GetSafeInt( json, "target" );
		}

		/// <summary>
		/// Reads the same two keys as the IDictionary form through sysJson, so either JSON source
		/// yields the same fields after the base decode.
		/// </summary>
		public override void Decode( sysJson json )
		{
			base.Decode( json );
			
			timing = (Timing)json.GetFieldInt( "timing" );
			target = (Target)json.GetFieldInt( "target" );
		}
	}

	/// <summary>
	/// One probability roll and every entry it triggers together. prob is a percentage, so a JSON
	/// value of 0.25 is stored as 25.
	/// </summary>
	public class Param
	{
		public float prob;
		public ParamInfo[] array;
	}

	/// <summary>
	/// Outcome of one roll pass for one element. A Result exists as soon as any Param passes, so
	/// list or listImmidiate can still be null when none of that Param's entries had the matching
	/// timing.
	/// </summary>
	public class Result
	{
		public appObjectElement element;
		public ParamInfo[] list;
		public ParamInfo[] listImmidiate;

		/// <summary>
		/// Applies each DAMAGE-timing entry. SELF goes to the element's owner when there is one,
		/// ENEMY to the given enemy only when it is a character, and TEAM to each player object of
		/// the owner's team through CallPlayerObject.
		/// </summary>
		public void UpdateDamage( appObject enemy )
		{
			if( list == null ) return;

			for( int i = 0; i < list.Length; i++ )
			{
				if( list[i].target == Target.SELF )
				{
					appObject self = element.GetOwner();
					if( self != null )
					{
						self.condition.Add( element, list[i] );
					}
				}
				else if( list[i].target == Target.ENEMY )
				{
					if( enemy.isChara )
					{
						enemy.condition.Add( element, list[i] );
					}
				}
				else if( list[i].target == Target.TEAM )
				{
					appObject self = element.GetOwner();
					if( self != null )
					{
						appTeam team = self.GetTeam();
						if( team != null )
						{
							team.CallPlayerObject(
								( appObject o ) =>
								{
									o.condition.Add( element, list[i] );
								}
							);
						}
					}
				}
			}
		}

		/// <summary>
		/// Runs only when the element has an owner. SELF and TEAM entries are applied; ENEMY
		/// entries in this list match no branch and are not applied.
		/// </summary>
		public void UpdateImmidiate()
		{
			if( listImmidiate == null ) return;

			if( element.hasOwner )
			{
				appObject self = element.GetOwner();
				for( int i = 0; i < listImmidiate.Length; i++ )
				{
					if( listImmidiate[i].target == Target.SELF )
					{
						self.condition.Add( element, listImmidiate[i] );
					}
					else if( listImmidiate[i].target == Target.TEAM )
					{
						appTeam team = self.GetTeam();
						if( team != null )
						{
							team.CallPlayerObject(
								( appObject o ) =>
								{
									o.condition.Add( element, listImmidiate[i] );
								}
							);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Maps each category key to its Params in insertion order. The order matters because each roll
	/// pass stops at the first Param of a category that passes.
	/// </summary>
	private Dictionary<int,List<Param>> m_Dict = new Dictionary<int, List<Param>>();

	public appConditionProcessor()
	{
		
	}

	public void Clear()
	{
		m_Dict.Clear();
	}

	// 毎フレーム呼ぶ
	public Result Update( appObjectElement element )
	{
		// Each Param draws a fresh roll from element.Random.Range(0, 100) and passes when prob is
		// at least the roll. For example, prob 25 against a roll of 18.3 passes. After a pass the
		// break skips the rest of that category, so at most one Param per category contributes,
		// while later categories still roll. Returns null when nothing is stored or nothing
		// passes.
		if( m_Dict.Count == 0 ) return null;

		Result result = null;
	
		foreach( KeyValuePair<int,List<Param>> pair in m_Dict )
		{
			var paramList = pair.Value;
			if( paramList != null )
			{
				foreach( Param p in paramList )
				{
					if( p.prob >= element.Random.Range( 0.0f, 100.0f ) )
					{
						if( result == null )
						{
							result = new Result();
							result.element = element;
						}

						// Splits the chosen Param's entries by timing. Each append grows the
						// target array by one with Array.Resize, which keeps the Param's entry
						// order.
						for( int i = 0; i < p.array.Length; i++ )
						{
							if( p.array[i].timing == Timing.DAMAGE )
							{
								if( result.list == null )
								{
									result.list = new ParamInfo[1];
								}
								else
								{
									Array.Resize( ref result.list, result.list.Length+1 );
								}

								result.list[result.list.Length-1] = p.array[i];
							}
							else if( p.array[i].timing == Timing.IMMIDIATE )
							{
								if( result.listImmidiate == null )
								{
									result.listImmidiate = new ParamInfo[1];
								}
								else
								{
									Array.Resize( ref result.listImmidiate, result.listImmidiate.Length+1 );
								}

								result.listImmidiate[result.listImmidiate.Length-1] = p.array[i];
							}
						}

						break;
					}
				}
			}
		}

		return result;
	}

	// 毎フレーム呼ぶ
	public Result UpdateImmidiate( appObjectElement element )
	{
		// Uses the same rolls as Update but collects only IMMIDIATE entries. A passing Param whose
		// entries are all DAMAGE still uses up its category's pass and yields a Result with a null
		// listImmidiate.
		if( m_Dict.Count == 0 ) return null;

		Result result = null;
	
		foreach( KeyValuePair<int,List<Param>> pair in m_Dict )
		{
			var paramList = pair.Value;
			if( paramList != null )
			{
				foreach( Param p in paramList )
				{
					if( p.prob >= element.Random.Range( 0.0f, 100.0f ) )
					{
						if( result == null )
						{
							result = new Result();
							result.element = element;
						}

						for( int i = 0; i < p.array.Length; i++ )
						{
							if( p.array[i].timing == Timing.IMMIDIATE )
							{
								if( result.listImmidiate == null )
								{
									result.listImmidiate = new ParamInfo[1];
								}
								else
								{
									Array.Resize( ref result.listImmidiate, result.listImmidiate.Length+1 );
								}

								result.listImmidiate[result.listImmidiate.Length-1] = p.array[i];
							}
						}

						break;
					}
				}
			}
		}

		return result;
	}

	// ダメージ発動時の判定
	public Result UpdateDamage( appObjectElement element )
	{
		// Uses the same rolls as Update but keeps only DAMAGE entries. The chosen Param still uses
		// up its category's pass even when it has no DAMAGE entry.
		if( m_Dict.Count == 0 ) return null;

		Result result = null;
	
		foreach( KeyValuePair<int,List<Param>> pair in m_Dict )
		{
			var paramList = pair.Value;
			if( paramList != null )
			{
				foreach( Param p in paramList )
				{
					if( p.prob >= element.Random.Range( 0.0f, 100.0f ) )
					{
						if( result == null )
						{
							result = new Result();
							result.element = element;
						}

						for( int i = 0; i < p.array.Length; i++ )
						{
							if( p.array[i].timing == Timing.DAMAGE )
							{
								if( result.list == null )
								{
									result.list = new ParamInfo[1];
								}
								else
								{
									Array.Resize( ref result.list, result.list.Length+1 );
								}

								result.list[result.list.Length-1] = p.array[i];
							}
						}

						break;
					}
				}
			}
		}

		return result;
	}

	// json
	public void Add( IDictionary json )
	{
		// 確率がないならカスタムパラメータ
		if( !json.Contains( "prob" ) )
		{
			return;
		}

		List<Param> paramList = null;

		// The category list is created before the prob type is checked. So a string-prob entry for
		// a new category leaves an empty list behind, and m_Dict.Count becomes nonzero.
		int cat = MiniJSONUtil.GetSafeInt( json, "cat" );
		if( !m_Dict.TryGetValue( cat, out paramList ) )
		{
			paramList = new List<Param>();
			m_Dict.Add( cat, paramList );
		}

		Param param = null;

		// 確率がstringならカスタムパラメータ
		object o = json["prob"];
		// A string prob appends this entry to the category's most recent Param so it fires on the
		// same roll. When the category has no Param yet, the entry is dropped.
		if( o.GetType() == typeof( string ) )
		{
			if( paramList.Count > 0 )
			{
				// 直前の応用
				param = paramList[paramList.Count-1];
				Array.Resize( ref param.array, param.array.Length+1 );
				param.array[param.array.Length-1] = new ParamInfo( json );
			}
		}
		else
		{
			param = new Param();
			// Stores the value as a percentage: 0.4 becomes 40 for the comparison with the 0 to
			// 100 roll.
			param.prob = MiniJSONUtil.GetSafeFloat( json, "prob" ) * 100.0f;
			param.array = new ParamInfo[1];
			param.array[0] = new ParamInfo( json );
			paramList.Add( param );
		}
	}

	public void Add( sysJson json )
	{
		// 確率がないならカスタムパラメータ
		sysJson prob = json.GetField( "prob" );
		if( prob == null )
		{
			return;
		}

		List<Param> paramList = null;

		// Mirrors the IDictionary overload: prob.isString chooses the attach path and prob.f
		// supplies the numeric value.
		int cat = json.GetFieldInt( "cat" );
		if( !m_Dict.TryGetValue( cat, out paramList ) )
		{
			paramList = new List<Param>();
			m_Dict.Add( cat, paramList );
		}

		Param param = null;

		// 確率がstringならカスタムパラメータ
		if( prob.isString )
		{
			if( paramList.Count > 0 )
			{
				// 直前の応用
				param = paramList[paramList.Count-1];
				Array.Resize( ref param.array, param.array.Length+1 );
				param.array[param.array.Length-1] = new ParamInfo( json );
			}
		}
		else
		{
			param = new Param();
			param.prob = prob.f * 100.0f;
			param.array = new ParamInfo[1];
			param.array[0] = new ParamInfo( json );
			paramList.Add( param );
		}
	}

	/// <summary>
	/// Adds a standalone Param without JSON. prob uses the same 0 to 1 scale and is multiplied by
	/// 100, so 1.0 becomes 100.
	/// </summary>
	public void Add( int category, float prob, ParamInfo paramInfo )
	{
		List<Param> paramList = null;

		if( !m_Dict.TryGetValue( category, out paramList ) )
		{
			paramList = new List<Param>();
			m_Dict.Add( category, paramList );
		}

		Param param = new Param();
		param.prob = prob * 100.0f;
		param.array = new ParamInfo[1];
		param.array[0] = paramInfo;
		paramList.Add( param );
	}
}
