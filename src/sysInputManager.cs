/*
 * Tracks finger touches each frame in a fixed pool of eight TouchInfo records that move between an
 * active list and a free list. Update binds each Unity Touch to a record by fingerId, advances
 * each record's phase, position and flick state, and recycles records that reached END on an
 * earlier call. When no finger or mouse button is held, all records are released. Initialize must
 * run before Update so the free pool exists, and the queries report no touches while the manager
 * is disabled.
 */
using UnityEngine;
using System.Collections.Generic;

/*----------------------------------------------------------------------------------------
 *	@file		InputManager.cs
 *	@brief		入力管理
 *--------------------------------------------------------------------------------------*/
//━━━━━━━━━━━━━━━━━━━━━━━━━━━━━ 
// sysInputManager class
//━━━━━━━━━━━━━━━━━━━━━━━━━━━━━ 
public static class sysInputManager
{
	//---------------------------
	// タッチフェーズ
	//---------------------------
	public enum Phase
	{
		/// <summary>
		/// NONE marks a record that was just initialized and has no position yet; BEGIN then lasts
		/// for exactly one Update.
		/// </summary>
		NONE = 0,
		BEGIN,
		STATIONARY,
		MOVE,
		END,
	};

	//---------------------------
	// タッチ情報
	//---------------------------
	public class TouchInfo
	{
		//-----------------------
		public	int				frame = 0;
		public	float			time = 0f;
		public	int				waitFrame = 0;
		public	int				touchFrame = 0;
		public	bool			flick = false;
		public	Touch			touch = new Touch();
		/// <summary>
		/// uniqid holds the bound fingerId, or -1 once released; mouseId -1 makes Update read
		/// positions from touch instead of the mouse.
		/// </summary>
		public	int				uniqid = -1;
		public	int				mouseId = -1;
		public	Phase			phase = Phase.END;
		public	Vector2			startpos = Vector2.zero;
		public	Vector2			pos = Vector2.zero;
		public	Vector2			prevpos = Vector2.zero;
		public	Vector2			flickDirc = Vector2.zero;

		//-----------------------
		// ゲッタ・セッタ
		//-----------------------
		public bool isBegin
		{
			get { return phase == Phase.BEGIN; }
		}

		public bool isStationary
		{
			get { return phase == Phase.STATIONARY; }
		}

		public bool isMove
		{
			get { return phase == Phase.MOVE; }
		}

		public bool isEnd
		{
			get { return phase == Phase.END; }
		}

		public bool isFlick
		{
			get { return flick; }
		}

		public Vector2 moveAmtTotal
		{
			get{ return pos-startpos; }
		}

		public Vector2 moveAmtFrame
		{
			get{ return pos-prevpos; }
		}

		/// <summary>
		/// Prepares a record for a new finger; phase NONE makes the next Update capture the start
		/// position.
		/// </summary>
		public void Initialize(int _uniqid)
		{
			mouseId = -1;
			uniqid = _uniqid;
			phase = Phase.NONE;
			frame = 0;
			time = 0f;
			waitFrame = 0;
			touchFrame = 0;
			startpos = Vector2.zero;
			pos = Vector2.zero;
			flick = false;
			flickDirc = Vector2.zero;
		}

		public void Release()
		{
			uniqid = -1;
			phase = Phase.END;
		}

		/// <summary>
		/// The first call after Initialize sets startpos, pos and prevpos to one point, so
		/// moveAmtTotal and moveAmtFrame both start at zero. Later calls compare pos with prevpos,
		/// and a squared distance of 4 or more (2 pixels) counts as MOVE.
		/// </summary>
		public void Update()
		{
			if ( phase == Phase.NONE )
			{
				Vector2 pos = Input.mousePosition;
				if ( mouseId == -1 )
				{
					pos = touch.position;
				}
				startpos = this.pos = prevpos = pos;
				phase = Phase.BEGIN;
			}
			else
			{
				this.frame ++;
				this.time += sysTimerManager.DeltaTime;

				// The previous frame's move is applied here so callers could read it as moveAmtFrame.
				if ( phase == Phase.MOVE )
				{
					// prevpos only advances after a MOVE frame, so while STATIONARY small drifts
					// add up against the last moving position until they reach 2 pixels.
					prevpos = this.pos;
				}
					
				// マウスで動いているかどうか
				this.pos = Input.mousePosition;
				if ( mouseId == -1 )
				{
					this.pos = touch.position;
				}

				Vector2 diff = this.pos-prevpos;

				float sqrMag = diff.sqrMagnitude;
				if ( sqrMag >= 4 )
				{
					waitFrame = 0;
					phase = Phase.MOVE;

					//---------------------------
					// フリック判定
					//---------------------------
					if (sqrMag < 20*20)
					{
						touchFrame = 0;
					}
					touchFrame++;
				}
				else
				{
					waitFrame ++;
					phase = Phase.STATIONARY;
					touchFrame = 0;
					flick = false;
				}

				// マウスを離した
				bool bFlag = false;
				if ( mouseId == -1 )
				{
					bFlag = ( touch.phase == TouchPhase.Ended );
				}
				else
				{
					bFlag = Input.GetMouseButtonUp(mouseId);
				}
				if ( bFlag )
				{
					// On release a flick needs touchFrame between 1 and 19 and a final step longer
					// than 5 pixels; flickDirc keeps that last step. A release on a stationary
					// frame has touchFrame 0, so it never flicks.
					if ( touchFrame>0 && touchFrame<20 && diff.magnitude>5.0f )
					{
						flick = true;
						flickDirc = diff;
					}
					phase = Phase.END;
				}
			}
		}
	}

	//---------------------------
	// フリック判定用
	// ※マウス対応
	//---------------------------
	public enum FlickMode
	{
		NONE = 0,		//フリックなし
		LEFT,			//左方向
		RIGHT,			//右方向
		UP,				//上方向
		DOWN,			//下方向
	};

	// スワイプ用(フリックとちょい動きが違います)
	public enum SwipMode
	{			
		NONE = 0,
		LEFT,
		RIGHT,
		UP,
		DOWN,
	};

	//---------------------------
	// メンバ変数
	//---------------------------
	private static	bool	m_Enable	= false;
	private static	bool	m_EnableWheel	= true;
	
	//---------------------------
	// タッチ情報
	//---------------------------
	private static List<TouchInfo> m_Touches = new List<TouchInfo>();
	private static List<TouchInfo> m_TouchesFree = new List<TouchInfo>();

	//---------------------------
	// ジャイロ
	//---------------------------
	private static sysGyroController		m_GyroController = new sysGyroController();

	//---------------------------
	// ゲッタセッタ
	//---------------------------
	public static bool isEnable{ get { return m_Enable; } }
	public static int touchCount{ get { return (m_Enable==true) ? (m_Touches.Count) : (0); } }
	/// <summary>
	/// ToArray returns a new array on each read.
	/// </summary>
	public static TouchInfo[] touchInfo{ get { return (m_Enable==true) ? (m_Touches.ToArray()) : (null); } }
	public static sysGyroController gyroCtrl{ get { return m_GyroController; } }

	//-------------------------------------
	// 初期化
	//-------------------------------------
	public static void Initialize()
	{
		// Eight records are the maximum; Update ignores extra fingers once the free list is empty.
		for ( int i=0; i<8; i++ )
		{
			TouchInfo touch = new TouchInfo();
			m_TouchesFree.Add( touch );
		}
		m_GyroController.Initialize();
	}

	//-------------------------------------
	// 入力クリア
	//-------------------------------------
	public static void ResetAllInput()
	{
		if ( m_Touches==null || m_Touches.Count<=0 )
		{
			return;
		}
		if ( m_TouchesFree == null )
		{
			m_TouchesFree = new List<TouchInfo>();
			for ( int i=0; i<8; i++ )
			{
				TouchInfo tt = new TouchInfo();
				m_TouchesFree.Add( tt );
			}
		}
		// Because i++ and i-- cancel out, i stays 0 and the loop keeps removing the first record
		// until the list is empty.
		for ( int i=0; i<m_Touches.Count; i++,i-- )
		{
			TouchInfo t = m_Touches[i];
			t.Release ();
			m_Touches.RemoveAt( i );
			m_TouchesFree.Add( t );
		}
	}

	//-------------------------------------
	// 更新
	//-------------------------------------
	public static void Update()
	{
		int touchCount = Input.touchCount;
		for ( int i=0; i<touchCount; i++ )
		{
			Touch touch = Input.GetTouch(i);
				
			// A finger with no record takes the head of the free list and is updated in the same
			// call, so it shows BEGIN right away.
			TouchInfo t = GetTouchInfoFromUniqid( touch.fingerId  );
			if ( t == null )
			{
				if ( m_TouchesFree.Count == 0 )
				{
					continue;
				}
				t = m_TouchesFree[0];
				m_TouchesFree.RemoveAt(0);
				t.Initialize( touch.fingerId );
				m_Touches.Add( t );
			}
			t.mouseId = -1;
			t.touch = touch;
		}
			
		for ( int i=0; i<m_Touches.Count; i++ )
		{
			TouchInfo t = m_Touches[i];
			// A record that reached END in the previous call is recycled here, which keeps isEnd
			// visible to callers for one frame. The i-- makes up for the removed element.
			if ( t.phase == Phase.END )
			{
				t.Release();
				m_Touches.RemoveAt(i);
				m_TouchesFree.Add( t );
				i--;
			}
			else
			{
				t.Update();
			}
		}
			
		// 何も指が触れていない場合（またはマウスの左ボタンが押されていない場合）
		if (Input.touchCount <= 0
			&& !Input.GetMouseButton(0) && !Input.GetMouseButton(1) && !Input.GetMouseButton(2))
		{
			ResetAllInput();
		}
			
		m_GyroController.Update ();
			
	}

	public static void Enable()
	{
		m_Enable = true;
	}

	public static void Disable()
	{
		m_Enable = false;
	}

	public static void EnableWheel()
	{
		m_EnableWheel = true;
	}

	public static void DisableWheel()
	{
		m_EnableWheel = false;
	}

	public static void EnableGyro()
	{
		m_GyroController.Enable();
	}

	public static void DisableGyro()
	{
		m_GyroController.Disable();
	}

	public static TouchInfo GetTouchInfoFromUniqid( int uniqid )
	{
		for ( int i=0; i<m_Touches.Count; i++ )
		{
			if ( m_Touches[i].uniqid == uniqid )
			{
				return m_Touches[i];
			}
		}
		return null;
	}

	/// <summary>
	/// The index follows the active list, ordered by when each finger first appeared.
	/// </summary>
	public static TouchInfo GetTouchInfo( int idx )
	{
		if (m_Enable == true && idx >= 0 && idx < m_Touches.Count)
		{
			return m_Touches[idx];
		}
		return null;
	}

	//---------------------------
	// ゲッタ・セッタ
	//---------------------------
	public static void SetShakeThreshold( float value )
	{
		m_GyroController.SetShakeDetectionThreshold( value );
		// The gyro controller is initialized again after the threshold changes.
		m_GyroController.Initialize();
	}

	// タッチ情報取得
	public static bool IsTouch()
	{
		if ( m_Enable == true && m_Touches.Count>0 )
		{
			return true;
		}
		return false;
	}

	// タッチ開始
	public static bool IsTouchDown()
	{
		if ( m_Enable == true && m_Touches.Count>0 )
		{
			// Only the first active record is checked here.
			return m_Touches[0].isBegin;
		}
		return false;
	}

	// タッチ終了
	public static bool IsTouchUp()
	{
		if ( m_Enable == true && m_Touches.Count>0 )
		{
			return m_Touches[0].isEnd;
		}
		return false;
	}

	// マウスホイール情報取得
	public static float GetMouseWheel()
	{
		if ( m_Enable==true && m_EnableWheel == true )
		{
			// A wheel value is returned only when both the manager and the wheel are enabled.
			return Input.GetAxis ("Mouse ScrollWheel");
		}
		return 0.0f;
	}

	// ジャイロ情報取得
	public static bool IsShake()
	{
		return m_GyroController.IsTrigger;
	}
}
