/*
 * Wraps a serialized sysAnimationEvent in a component. Initialize disables the component and gives
 * the event its processing callback. Release and Clear empty the event. Import fills the event
 * from the "obj" list, but only after the base import succeeds.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[AddComponentMenu("Scripts/System/Animation/sysAnimationEventBehaviour")]
public class sysAnimationEventBehaviour : sysJsonBehaviour
{
	[SerializeField]
	protected sysAnimationEvent m_Event = new sysAnimationEvent();

	/// <summary>
	/// アニメーションイベント
	/// </summary>
	/// <returns>_Event</returns>
	public sysAnimationEvent animationEvent
	{
		get{ return m_Event; }
	}

	void Start()
	{
	}

	/// <summary>
	/// 初期化.
	/// </summary>
	public virtual void Initialize( sysAnimationEvent.EventProcess process )
	{
		enabled = false;
		m_Event.Initialize( process );
	}

	/// <summary>
	/// 終了処理.
	/// </summary>
	public virtual void Release()
	{
		m_Event.Clear();
	}

	public override void Clear(){	Release();	}

	public override string GetClassKey(){	return "AnimationEvent";	}

	public override bool Import( IDictionary json )
	{
		if( !base.Import( json ) ) return false;
		// A failed base import returns false before the event is touched.
		return m_Event.Import( MiniJSONUtil.GetSafeList( json, "obj" ) );
	}
}
