/*
 * Holds named parameter sets, one per animation clip, each with timed actions and with actions run
 * when that clip begins or ends. Actions are handed to an EventProcess delegate supplied to
 * Initialize; this class never interprets their values. sysAnimation calls SetAnim on every clip
 * change, which runs the old set's end actions and the new set's begin actions. It then calls
 * Update with a time window, and every timed action whose frame falls inside that window is
 * dispatched. Sets are found by the string hash of their name and can be built from two JSON forms
 * or written back out.
 */
using System;
using System.Collections;


using UnityEngine;
using System.Collections.Generic;

[Serializable]
public class 
sysAnimationEvent
{
    //-----------------------
    // パラメータ
    //-----------------------
    [SerializeField]
    private	Param[]		            m_Params	= null;				

    // 現在利用しているパラメータ
    private Param                   m_Current       = null;

    /// <summary>
    /// The receiver of each fired action; all side effects happen there.
    /// </summary>
    public delegate void EventProcess(Action action);
    private EventProcess            m_Process       = null;




	public sysAnimationEvent(){}

	//---------------------------------------------
	/// <summary>
	/// パラメータ情報を配列化して返す
	/// </summary>
	/// <returns>The array.</returns>
	public sysAnimationEvent.Param[]
	ToArray()
	{
		// Returns the stored array itself, not a copy, or null when nothing is loaded.
		return m_Params;
	}

	//-------------------------
	//-------------------------
	public virtual void
	Initialize( EventProcess process )
	{
		m_Process = process;
		// Reset also recomputes each set's name hash, which imported sets need before GetParam can
		// find them.
		Reset();
	}

	//-------------------------
	//-------------------------
	public void
	Reset()
	{
		if( m_Params == null ){ return; }

		for( int n = 0;n < m_Params.Length;n ++ )
		{
			m_Params[n].Reset();
		}
	}

	//-------------------------
	//-------------------------
	public void
	Clear()
	{
		// After Clear, Update returns early until Initialize supplies a new delegate.
		m_Params	= null;
		m_Current	= null;
		m_Process	= null;
	}

	//-------------------------
	//-------------------------
	public void
	Update( float fps, float prevTime, float nowTime, float maxTime, bool reverse )
	{
		if( m_Current == null ){ return; }
		if( m_Process == null ){ return; }
		// An unchanged time, for example while a clip is clamped at its end, fires nothing.
		if( prevTime == nowTime ){ return; }

		int i = 0;
		for( i = 0;i < m_Current.actions.Count;i ++ )
		{
			Action action = m_Current.actions[i];

			// Converts the action's frame to seconds. For example, 1/30 s per frame times frame 15
			// gives 0.5 s.
			float actionTime = action.GetTime(fps);

			bool callEvent = false;

			// 通常再生
			if( !reverse )
			{
				// 時間が戻っている場合は、ループ処理のためリセットを行う
				if( nowTime < prevTime )
				{ 
					// Time went backward during forward play, which means a loop wrapped; the
					// set's actions are reinitialized for the new lap.
					m_Current.Reset();

					// Fires actions after prevTime up to the clip end, and actions up to nowTime.
					// For example, with prev 1.9, now 0.05 and max 2, actions at 1.95 and 0.0 fire
					// but one at 1.0 does not.
					if( prevTime < actionTime && actionTime <= maxTime
					||  actionTime <= nowTime )
					{
						callEvent = true;
					}
				}
				else if( nowTime == actionTime 
				||       prevTime < actionTime && actionTime <= nowTime )
				{
					// Without a wrap, fires actions in the half-open window after prevTime up to
					// and including nowTime.
					callEvent = true;
				}
			}
			// リバース再生
			else
			{
				// 再生中にリバース状態
				if( prevTime < nowTime )
				{
					// Time went up during reverse play, which means the reverse loop wrapped from
					// zero back to the end.
					m_Current.Reset();

					if( prevTime > actionTime && actionTime >= 0f
					||  actionTime >= nowTime )
					{
						callEvent = true;
					}
				}
				else if( nowTime == actionTime 
				||       prevTime > actionTime && actionTime >= nowTime )
				{
					// Reverse without a wrap fires actions from nowTime up to, but not including,
					// prevTime.
					callEvent = true;
				}
			}

			// 時間が経過したのでイベントを実行する
			if( callEvent )
			{
				// FUNCはイベントなし
				if( action.type == ActionType.FUNC )
				{
					// FUNC actions are never dispatched on a timed basis, although they still
					// reach the delegate through begin or end lists.
					continue;
				}
				else
				{
					m_Process( action );
				}
			}
		}
	}

	//-------------------------
	//-------------------------
	public void
	AddParam( string animName )
	{
		// 既に存在している場合は追加しない
		var param = GetParam(animName);
		// Names already present, compared by hash, are not added twice.
		if( param != null ){ return; }

		// データを追加する
		if( m_Params == null )
		{
			m_Params		= new Param[1];
			m_Params[0]		= new Param(animName);
		}
		else
		{
			// The array grows by one slot and the new set goes last.
			Array.Resize( ref m_Params, m_Params.Length + 1 );
			m_Params[m_Params.Length - 1]	= new Param(animName);
		}
	}

	//-------------------------
	//-------------------------
	public void
	RemoveParam( string animName )
	{
		if( m_Params == null ){ return; }

		// 合致したものを削除する
		var hash = animName.GetHashCode();
		
		for( int n = 0;n < m_Params.Length;n ++ )
		{
			// A matching entry is removed by shifting later entries left and shrinking the array
			// by one.
			if( m_Params[n].Equal(hash) )
			{ 
				// 前に詰める
				for( int m = n;m < m_Params.Length - 1;m ++ )
				{
					m_Params[m] = m_Params[m + 1];
				}

				// 1つ減らす
				Array.Resize( ref m_Params, m_Params.Length - 1 );
			}
		}
	}

	//-------------------------
	//-------------------------
	public Param
	GetParam( string animName )
	{
		if( m_Params == null ){ return null; }

		var hash = animName.GetHashCode();
		
		for( int n = 0;n < m_Params.Length;n ++ )
		{
			// Compares hashes only, so the stored nameHash must be current.
			if( m_Params[n].Equal(hash) ){ return m_Params[n]; }
		}

		return null;
	}


	//-------------------------
	//-------------------------
	public void
	SetAnim( AnimationState state )
	{
		if( m_Current != null )
		{
			// The outgoing set's end actions run before the switch.
			m_Current.OnEnd( m_Process );
		}

		// A clip with no matching set leaves m_Current null, and Update then fires nothing.
		m_Current = GetParam( state.name );

		if( m_Current != null )
		{
			m_Current.Reset();
			m_Current.OnBegin( m_Process );
		}
	}



    //--------------------------
    //--------------------------
	public bool
	Import( IList json )
    {
        if( json == null || json.Count == 0 )
        {
            return false;
        }

        // Replaces all existing sets. Null or empty input returns false and leaves the old sets in
        // place.
        m_Params = new Param[json.Count];

        for( int n = 0;n < json.Count;n ++ )
        {
            m_Params[n] = new Param((IDictionary)json[n]);
        }

		return true;
    }

	//--------------------------
	//--------------------------
	public bool
	Import( sysJson json )
    {
        if( json == null || json.count == 0 )
        {
            return false;
        }

        m_Params = new Param[json.count];
		sysJson[] nodes = json.ToArray();

        for( int n = 0;n < nodes.Length;n ++ )
        {
            m_Params[n] = new Param(nodes[n]);
        }

		return true;
    }




	//-----------------------------------
	// アクション種別
	//-----------------------------------
	public enum ActionType
	{
		NONE,

		ATTACK,
		EFFECT,
		SE,
		/// <summary>
		/// Skipped by timed Update dispatch.
		/// </summary>
		FUNC,
		OTHER,
		VOICE,
	}


	//-----------------------
	// アクション
	//-----------------------
	[Serializable]
	public class
	Action
	{
		/// <summary>
		/// Converted to seconds in GetTime as seconds-per-frame times frame.
		/// </summary>
		public int					frame		= 0;
		public ActionType			type		= ActionType.NONE;
		public sysValueList			valueList	= null;


		public Action(){}
		public Action(IDictionary json) { Import(json); }
		public Action(sysJson json) { Import(json); }


		public bool
		isValid
		{
			get { return type != ActionType.NONE; }
		}

		public float
		GetTime( float fps )
		{
			return fps * frame;
		}

		public void
		Initialize()
		{
			if( valueList != null )
			{
				valueList.Initialize();
			}
		}

		public sysJson
		Export()
		{
			sysJson json = new sysJson(sysJson.Type.OBJECT);
			json.AddField( "frame", frame );
			json.AddField( "type", type.ToString() );

			// The "values" key is written only when the list has entries.
			if( valueList != null && valueList.Count > 0 )
			{
				json.AddField( "values", valueList.Export() );
			}

			return json;
		}

		public bool
		Import( IDictionary json )
		{
			if( json == null || json.Count == 0 )
			{
				return false;
			}

			frame		= MiniJSONUtil.GetSafeInt( json, "frame" );
			// Enum.Parse throws when the name matches no ActionType member.
			type		= (ActionType)Enum.Parse( typeof(ActionType), MiniJSONUtil.GetSafeString( json, "type" ) );

			IList values = MiniJSONUtil.GetSafeList( json, "values" );
			if( values != null )
			{
				valueList = new sysValueList(values);
			}
			
			return true;
		}

		public bool
		Import( sysJson json )
		{
			if( json == null || json.count == 0 )
			{
				return false;
			}

			frame	= json.GetFieldInt( "frame" );
			type	= (ActionType)Enum.Parse( typeof(ActionType), json.GetFieldString( "type" ) );

			sysJson values = json.GetField("values");
			if( values != null )
			{
				valueList = new sysValueList(values);
			}

			return true;
		}
	}


	//-----------------------
	// パラメータ情報
	//-----------------------
	[Serializable]
	public class
	Param
	{
		[SerializeField]
		private string		___name		= string.Empty;

		/// <summary>
		/// Kept in step with ___name by the name setter, Initialize and Reset.
		/// </summary>
		public int							nameHash		= 0;

		/// <summary>
		/// Timed actions checked in Update. The begin and end lists run in full on clip switches.
		/// </summary>
		public List<Action>					actions			= new List<Action>();
		public List<Action>					actions_begin	= new List<Action>();
		public List<Action>					actions_end		= new List<Action>();


		public
		Param( IDictionary json )
		{
			Import(json);
		}

		public
		Param( sysJson json )
		{
			Import(json);
		}

		public
		Param( string _name )
		{
			this.name = _name;
		}

		public string
		name
		{
			get
			{
				return ___name;
			}

			set
			{
				___name = value;
				// Setting the name also refreshes the hash used by GetParam and RemoveParam.
				nameHash = value.GetHashCode();
			}
		}

		public bool
		Equal( int hashCode )
		{
			return nameHash == hashCode;
		}

		public void
		Initialize()
		{
			nameHash = ___name.GetHashCode();

			for( int n = 0;n < actions.Count;n ++ )
			{
				actions[n].Initialize();
			}
			
			for( int n = 0;n < actions_begin.Count;n ++ )
			{
				actions_begin[n].Initialize();
			}
			
			for( int n = 0;n < actions_end.Count;n ++ )
			{
				actions_end[n].Initialize();
			}
		}

		public void
		Reset()
		{
			// Recomputes the hash from the stored name, so lookups use a hash calculated in the
			// running process.
			nameHash = ___name.GetHashCode();
			
			for( int n = 0;n < actions.Count;n ++ )
			{
				actions[n].Initialize();
			}
			
			for( int n = 0;n < actions_begin.Count;n ++ )
			{
				actions_begin[n].Initialize();
			}
			
			for( int n = 0;n < actions_end.Count;n ++ )
			{
				actions_end[n].Initialize();
			}
		}

		public void
		OnBegin( EventProcess process )
		{
			// Every begin action is dispatched regardless of type, FUNC included.
			for( int n = 0;n < actions_begin.Count;n ++ )
			{
				process( actions_begin[n] );
			}
		}

		public void
		OnEnd( EventProcess process )
		{
			for( int n = 0;n < actions_end.Count;n ++ )
			{
				process( actions_end[n] );
			}
		}

		public sysJson
		Export()
		{
			sysJson json = new sysJson(sysJson.Type.OBJECT);
			json.AddField( "name", ___name );

			if( actions.Count > 0 )
			{
				sysJson actionArray = new sysJson(sysJson.Type.ARRAY);
				for( int n = 0;n < actions.Count;n ++ )
				{
					actionArray.Add( actions[n].Export() );
				}
				json.AddField( "actions", actionArray );
			}

			if( actions_begin.Count > 0 )
			{
				sysJson bActionArray = new sysJson(sysJson.Type.ARRAY);
				for( int n = 0;n < actions_begin.Count;n ++ )
				{
					bActionArray.Add( actions_begin[n].Export() );
				}
				// Begin and end lists are written under "bactions" and "eactions"; Import reads
				// the same keys.
				json.AddField( "bactions", bActionArray );
			}
			
			if( actions_end.Count > 0 )
			{
				sysJson eActionArray = new sysJson(sysJson.Type.ARRAY);
				for( int n = 0;n < actions_end.Count;n ++ )
				{
					eActionArray.Add( actions_end[n].Export() );
				}
				json.AddField( "eactions", eActionArray );
			}
		
			return json;
		}

		public bool
		Import( IDictionary json )
		{
			if( json == null || json.Count == 0 )
			{
				return false;
			}
			
			// Writes the field directly, so nameHash stays stale until Reset or Initialize runs.
			___name = MiniJSONUtil.GetSafeString( json, "name" );

			IList actionArray = MiniJSONUtil.GetSafeList( json, "actions" );
			if( actionArray != null && actionArray.Count > 0 )
			{
				for( int n = 0;n < actionArray.Count;n ++ )
				{
					// Appends to the existing list rather than replacing it.
					actions.Add( new Action( (IDictionary)actionArray[n] ) );
				}
			}
			
			actionArray = MiniJSONUtil.GetSafeList( json, "bactions" );
			if( actionArray != null && actionArray.Count > 0 )
			{
				for( int n = 0;n < actionArray.Count;n ++ )
				{
					actions_begin.Add( new Action( (IDictionary)actionArray[n] ) );
				}
			}
			
			actionArray = MiniJSONUtil.GetSafeList( json, "eactions" );
			if( actionArray != null && actionArray.Count > 0 )
			{
				for( int n = 0;n < actionArray.Count;n ++ )
				{
					actions_end.Add( new Action( (IDictionary)actionArray[n] ) );
				}
			}

			return true;
		}

		public bool
		Import( sysJson json )
		{
			if( json == null || json.count == 0 )
			{
				return false;
			}
			
			___name = json.GetFieldString( "name" );
			
			sysJson actionArray = json.GetField("actions");
			if( actionArray != null && actionArray.count > 0 )
			{
				sysJson[] nodes = actionArray.ToArray();
				for( int n = 0;n < nodes.Length;n ++ )
				{
					actions.Add( new Action( nodes[n] ) );
				}
			}

			actionArray = json.GetField("bactions");
			if( actionArray != null && actionArray.count > 0 )
			{
				sysJson[] nodes = actionArray.ToArray();
				for( int n = 0;n < nodes.Length;n ++ )
				{
					actions_begin.Add( new Action( nodes[n] ) );
				}
			}

			actionArray = json.GetField("eactions");
			if( actionArray != null && actionArray.count > 0 )
			{
				sysJson[] nodes = actionArray.ToArray();
				for( int n = 0;n < nodes.Length;n ++ )
				{
					actions_end.Add( new Action( nodes[n] ) );
				}
			}
			
			return true;
		}
	}
}
