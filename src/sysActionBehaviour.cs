/*
 * Builds actions from a serialized list of class names and argument lists, creating them by
 * reflection and registering them in a sysActionController. One Initialize creates and owns its
 * own controller. The other registers into a controller supplied by the caller and remembers each
 * created action in its obj slot. Release follows whichever path was taken: an owned controller is
 * released whole, while a shared one only has this component's actions removed. The m_Initialize
 * flag makes repeated Initialize calls do nothing until Release runs. Export and Import convert
 * the list to and from JSON, as "type" and "values" entries under "obj".
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

[AddComponentMenu("Scripts/System/Action/sysActionBehaviour")]
public class sysActionBehaviour : sysJsonBehaviour
{
	/// <summary>
	/// アクション構造体
	/// </summary>
	[Serializable]
	public class ActionInfo
	{
		/// <summary>クラス名</summary>
		public string			className	= null;
		/// <summary>引数リスト</summary>
		public sysValueList		valueList	= null;
		/// <summary>データの実体</summary>
		[HideInInspector]
		public sysActionBase	obj			= null;
	}

	[SerializeField]
	private ActionInfo[] m_ActionList = new ActionInfo[0];

	protected bool m_Initialize						= false;			// 初期化済みフラグ.
	protected bool m_Allocate						= false;			// メモリを保持している場合は解放処理を行う
	protected sysActionController m_Controller		= null;				// コントローラ.

	/// <summary>
	/// コントローラの取得.
	/// </summary>
	public virtual sysActionController controller
	{
		get { return m_Controller; }
	}

	/// <summary>
	/// アクションリスト設定.
	/// </summary>
	public ActionInfo[] actionList
	{
		set { m_ActionList = value; }
		get { return m_ActionList; }
	}

	/// <summary>
	/// 初期化.
	/// </summary>
	/// <param name="num">個数.</param>
	/// <param name="owner">オーナー.</param>
	public virtual void Initialize( int num, object owner )
	{
		// 初期化済みチェック.
		if( m_Initialize == true ) return;

		// Disabling the component stops Unity from calling its per-frame callbacks.
		enabled = false;

		m_Allocate = true;

		// コントローラ取得.
		m_Controller = new sysActionController();

		// 初期化.
		m_Controller.Initialize( num );

		for( int i = 0; i < m_ActionList.Length; ++i )
		{
			// The value list is initialized before Add, because the controller hands it to the new
			// action's Parse.
			if( m_ActionList[i].valueList != null ) m_ActionList[i].valueList.Initialize();
			
			// アクションセット.
			Add( m_ActionList[i].className, owner, m_ActionList[i].valueList );
		}

		m_Initialize = true;
	}

	/// <summary>
	/// 初期化.
	/// </summary>
	/// <param name="controller">Controller.</param>
	/// <param name="owner">Owner.</param>
	public virtual void Initialize( sysActionController controller, object owner )
	{
		// 初期化済みチェック.
		if( m_Initialize == true ) return;

		enabled = false;
		// The supplied controller is not owned here, so Release removes only the actions this
		// component added.
		m_Allocate = false;

		// コントローラ取得.
		m_Controller = controller;

		for( int i = 0; i < m_ActionList.Length; ++i )
		{
			if( m_ActionList[i].valueList != null ) m_ActionList[i].valueList.Initialize();
			// アクションセット.
			m_ActionList[i].obj = Add( m_ActionList[i].className, owner, m_ActionList[i].valueList );
		}

		m_Initialize = true;
	}

	/// <summary>
	/// 解放.
	/// </summary>
	public virtual void Release()
	{
		if( m_Allocate == true )
		{
			for( int i = 0; i < m_ActionList.Length; ++i )
			{
				m_ActionList[i].obj = null;
			}

			// 解放.
			m_Controller.Release();
		}
		else
		{
			for( int i = 0; i < m_ActionList.Length; ++i )
			{
				Remove( m_ActionList[i].obj );
			}
		}

		m_Controller	= null;

		m_Initialize	= false;
	}

	public override void Clear(){	Release();	}

	/// <summary>
	/// アクションを追加する.
	/// </summary>
	/// <returns>追加したアクションのインスタンス</returns>
	/// <param name="className">クラス名.</param>
	/// <param name="owner">アクションのオーナー.</param>
	/// <param name="valueList">引数リスト</param>
	public virtual sysActionBase Add( string className, object owner, sysValueList valueList )
	{
		if( m_Controller != null )
		{
			// The class name is looked up only in this component's assembly; a name that does not
			// resolve, or a type that is not an action, returns null and registers nothing.
			Type type = this.GetType().Assembly.GetType( className );
			if( type != null )
			{
				// The action type needs a constructor that accepts the owner as its single
				// argument.
				sysActionBase act = Activator.CreateInstance( type, new object[]{ owner } ) as sysActionBase;
				if( act != null )
				{
					m_Controller.Add( act, valueList );
					return act;
				}
			}
		}
		return null;
	}

	public virtual sysActionBase Add( string className, object owner ){	return Add( className, owner, null );	}

	/// <summary>
	/// アクションを削除する.
	/// </summary>
	/// <param name="action">アクション.</param>
	public virtual void Remove( sysActionBase action )
	{
		if( m_Controller != null ) m_Controller.Remove( action );
	}

	public override string GetClassKey(){	return "Action";	}

	public override sysJson Export()
	{
		sysJson json = base.Export();
		sysJson obj = new sysJson( sysJson.Type.ARRAY );
		for( int i = 0; i < m_ActionList.Length; ++i )
		{
			ActionInfo actionInfo = m_ActionList[i];
			// Entries whose class name Type.GetType cannot resolve are left out of the export.
			if( actionInfo != null && Type.GetType( actionInfo.className ) != null )
			{
				sysJson action = new sysJson( sysJson.Type.OBJECT );
				action.AddField( "type", actionInfo.className );
				// The "values" field is written only when the list is non-empty, which matches
				// Import leaving valueList null when "values" is absent.
				if( actionInfo.valueList != null && actionInfo.valueList.Count > 0 )
					action.AddField( "values", actionInfo.valueList.Export() );
				obj.Add( action );
			}
		}
		json.AddField( "obj", obj );
		return json;
	}

	public override bool Import( IDictionary json )
	{
		if( !base.Import( json ) ) return false;
		IList list = MiniJSONUtil.GetSafeList( json, "obj" );
		if( list != null && list.Count > 0 )
		{
			// The existing list is replaced only when "obj" holds at least one entry; otherwise
			// the serialized list stays as it was.
			m_ActionList = new ActionInfo[list.Count];
			for( int i = 0; i < list.Count; ++i )
			{
				IDictionary dic = ( IDictionary )list[i];
				ActionInfo info = new ActionInfo();
				info.className	= MiniJSONUtil.GetSafeString( dic, "type" );
				IList valueList = MiniJSONUtil.GetSafeList( dic, "values" );
				if( valueList != null && valueList.Count > 0 )
					info.valueList = new sysValueList( valueList );
				m_ActionList[i] = info;
			}
		}
		return true;
	}
}
