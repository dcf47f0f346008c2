/*
 * Runs a static pool of power-up flashes that fly from a world position to a fixed UI target.
 * Initialize clears any old flashes, hides the template object, and stores the target and the
 * arrival callback. Add converts the position to NGUI space and then either reuses an idle flash
 * or clones the template. Each flash moves through a state machine from idle to appear, move,
 * flash, out and back to idle, and the callback receives the weapon type and level on arrival. The
 * owner must call Update every frame, because this is the only place the flashes advance.
 */
using System.Collections.Generic;

using UnityEngine;


public static class appUIPowerUpFlashController
{
	/*
	-------------------------------------------------------------------
		Public method
	-------------------------------------------------------------------
	*/
	public static void Initialize(GameObject origin, Vector3 targetPos, System.Action<appCommonParam.WeaponType, int> onFlashed)
	{
		// Clearing first destroys the clones of any previous template before the new template is
		// stored.
		Clear();

		m_Origin = origin;
		// The template stays hidden, and only its clones are shown.
		origin.SetActive(false);

		m_TargetPos = targetPos;

		m_OnFlashed = onFlashed;
	}
	
	public static void Clear()
	{
		while( m_List.Count > 0 )
		{
			// Each flash's root is destroyed immediately before the flash is removed from the
			// list.
			m_List[0].Destroy();
			m_List.RemoveAt(0);
		}
		m_List.Clear();

		m_Origin = null;
	}
	
	public static void Update()
	{
		foreach( UIFlash flash in m_List )
		{
			flash.Update();
		}
	}
	
	public static bool Add(Vector3 pos, appCommonParam.WeaponType type, int lv)
	{
		pos = NGUIUtil.Get3DPosToNGUI(pos);

		// Returns the first flash in the idle state, if any. Reusing it avoids instantiating a new
		// object.
		UIFlash unused = m_List.Find(delegate(UIFlash o)
		{
			bool condition = true;
			return o.IsIdle == condition;
		});
		
		if( unused != null )
		{
			unused.RequestMove(pos, m_TargetPos);
			unused.SetValue(type, lv);
			unused.SetOnFlashed(m_OnFlashed);
			return true;
		}
		
		GameObject go = GameObject.Instantiate(m_Origin); 
		if( go == null ) return false;
		
		go.SetActive(true);
		// The name uses the count before the add, so with three flashes already pooled the new one
		// is named "Flash04".
		go.name = "Flash"+(m_List.Count+1).ToString("00");
		// The clone shares the template's parent, so its local position uses the same NGUI space
		// as the target.
		go.transform.parent = m_Origin.transform.parent;
		
		go.transform.localPosition = Vector3.zero;
		go.transform.localRotation = Quaternion.identity;
		go.transform.localScale = Vector3.one;
		
		unused = new UIFlash(go);

		unused.RequestMove(pos, m_TargetPos);
		unused.SetValue(type, lv);
		unused.SetOnFlashed(m_OnFlashed);
		
		m_List.Add(unused);
		
		return true;
	}

	/*
	-------------------------------------------------------------------
		Private valiable
	-------------------------------------------------------------------
	*/
	private static GameObject m_Origin = null;
	private static Vector3 m_TargetPos = Vector3.zero;
	private static List<UIFlash> m_List = new List<UIFlash>();
	private static System.Action<appCommonParam.WeaponType,int> m_OnFlashed = null;


	/*
	-------------------------------------------------------------------
		Local class UIFlash
	-------------------------------------------------------------------
	*/
	private class UIFlash
	{
		private GameObject m_Root;
        private sysStateMachine m_State;
        
		private Vector3 m_Pos = Vector3.zero;
		private Vector3 m_PosStart = Vector3.zero;
		private Vector3 m_PosEnd = Vector3.zero;
		private Vector3 m_Dir = Vector3.one;
		
		/// <summary>
		/// Speeds are in units per second, and the current speed grows by m_Accel every second of
		/// flight.
		/// </summary>
		private float m_SpeedBase = 1000f;
		private float m_CurrentSpeed = 1000f;
		private float m_Accel = 100f;
		
		private sysEffect m_Effect;
		
		/// <summary>
		/// After three seconds the flight counts as finished even if the flash is far from the
		/// target.
		/// </summary>
		private float m_TimeMax = 3f;
		private float m_ElapsedTime = 0f;
		
		private appCommonParam.WeaponType m_Type;
		private int m_Lv;

		private System.Action<appCommonParam.WeaponType, int> m_OnFlashed;
	
		public UIFlash(GameObject root)
		{
			// 自身を生成する
			// とりあえず最初は隠しておいて、表示命令がきたら表示する
			
			m_Root = root;
			
			m_State = new sysStateMachine();
			m_State.AddState("idle", new sysStateMachine.StateMethod(StateIdle_Begin), null, null);
			m_State.AddState("appear", new sysStateMachine.StateMethod(StateAppear_Begin), new sysStateMachine.StateMethod(StateAppear_Main), null);
			m_State.AddState("move", null, new sysStateMachine.StateMethod(StateMove_Main), null);
			m_State.AddState("flash", new sysStateMachine.StateMethod(StateFlash_Begin), new sysStateMachine.StateMethod(StateFlash_Main), null);
			m_State.AddState("out", new sysStateMachine.StateMethod(StateOut_Begin), new sysStateMachine.StateMethod(StateOut_Main), null);
			
			// Reset runs the idle begin handler, which hides the root until RequestMove is called.
			m_State.Reset("idle");
		}
		
		public bool IsIdle
		{ get { return ( m_State.GetCurrentStateName() == "idle" ); } }
		
		public appCommonParam.WeaponType Type { get { return m_Type; } }
		public int Lv { get { return m_Lv; } }
		
		public void Update()
		{
			// Time accumulates in every state, and RequestMove resets it at the start of each
			// flight.
			m_ElapsedTime += sysTimerManager.DeltaTime;

			m_State.Update();
		}
		
		public void Destroy()
		{
			if( m_Root != null )
			{
				GameObject.DestroyImmediate(m_Root);
			}
		}
		
		public void SetValue(appCommonParam.WeaponType type, int lv)
		{
			m_Type = type;
			m_Lv = lv;
		}
		
		public void RequestMove(Vector3 start, Vector3 end)
		{
			m_ElapsedTime = 0f;
			
			m_PosStart = start;
			m_PosEnd = end;
			SetPos(start);
			
			// Each flight starts heading left and then curves toward the target.
			m_Dir = Vector3.left;
			m_CurrentSpeed = m_SpeedBase;

			m_State.RequestState("appear");
		}
		
		private void SetPos(Vector3 pos)
		{
			if( m_Root != null )
			{
				m_Root.transform.localPosition = pos;
			}
			m_Pos = pos;
		}
		
		public void SetOnFlashed(System.Action<appCommonParam.WeaponType, int> method)
		{
			m_OnFlashed = method;
		}
	
		private Vector3 LerpPosition(Vector3 start, Vector3 end)
		{
			// Each frame the direction moves 10% of the way toward the target direction before
			// stepping. For example, at a speed of 1000 with a deltaTime of 0.016, the step is
			// about 16 units.
			Vector3 diff = end - m_Pos;
			diff.Normalize();
			m_Dir = Vector3.Lerp(m_Dir, diff, 0.1f);
			
			float deltaTime = sysTimerManager.DeltaTime;
			m_CurrentSpeed += m_Accel * deltaTime;
			
			return m_Pos + m_Dir * (m_CurrentSpeed * deltaTime);
		}
		
		private bool IsEnd()
		{
			Vector3 diff = m_PosEnd - m_Pos;
			float distance = diff.sqrMagnitude;
			// The distance is compared squared, so any point within 30 units (900 squared) counts
			// as arrived.
			if( distance < 30f*30f ) return true;
			
			return ( m_ElapsedTime >= m_TimeMax );
		}
	
        private void StateIdle_Begin(sysStateMachine state)
        {
			if( m_Root != null )
			{
				m_Root.SetActive(false);
			}
        }
	
        private void StateAppear_Begin(sysStateMachine state)
        {
			if( m_Root != null )
			{
				m_Root.SetActive(true);
				m_Effect = appUiEffectFactory.Create("UI_icon_powerup_light", m_Root.transform, true, false);
			}
        }

        private void StateAppear_Main(sysStateMachine state)
        {
			state.RequestState("move");
        }
	
        private void StateMove_Main(sysStateMachine state)
        {
			m_Pos = LerpPosition(m_PosStart, m_PosEnd);

			if( IsEnd() )
			{
				state.RequestState("flash");
				// Snapping to the end removes any overshoot or remaining gap before the final
				// position is applied.
				m_Pos = m_PosEnd;
			}

			SetPos(m_Pos);
			
        }
        
        private void StateFlash_Begin(sysStateMachine state)
        {
        	// 停止
			if( m_Effect != null )
			{
				m_Effect.Stop();
			}

			if( m_Root != null )
			{
				// The flash effect is created as a separate effect at the arrival position and is
				// not parented to the root.
				appUiEffectFactory.Create("UI_icon_powerup_flash", m_Pos);
			}
        }
	
        private void StateFlash_Main(sysStateMachine state)
        {
			// The callback runs and the state changes right away, so each flight reports its
			// arrival once.
			if( m_OnFlashed != null ) m_OnFlashed(m_Type, m_Lv);
			state.RequestState("out");
        }
	
        private void StateOut_Begin(sysStateMachine state)
        {
        }
	
        private void StateOut_Main(sysStateMachine state)
        {
        	// Returning to idle hides the root and makes this flash available for Add again.
        	state.RequestState("idle");
        }
	}
}
