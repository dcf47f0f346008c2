/*
 * Runs a queue of camera shots during play: AddCameraAct queues a camera together with a flag for
 * interpolating into it. While the view is in its main state, each frame hands the next queued
 * camera to the shared appCameraOperator, but only once the current camera has stopped moving and
 * no interpolation is running. The view pops its previous camera before pushing the next, so only
 * one of its own cameras is stacked at a time after a switch. Opening pauses gimmick actions on
 * live elements of the default object layer. Closing resumes them and pops the last camera.
 * Callers poll IsEndCameraAct to learn when the queue has drained and the camera has settled.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/*==========================================================================*/
/*!
@brief	ゲーム
*/
/*==========================================================================*/
public class appGameCameraActView : sysViewBase
{
	/*------------------------------------------------------------------------*/
	/*!
	@brief  フェイズ
	*/
	/*------------------------------------------------------------------------*/
	private enum Phase
	{
		NONE,
		ACT_CAMERA,
	}

	/*----------------------------------------------------------------*/
	/*!
	@brief
	*/
	private enum TouchEvent
	{
		SKIP,
		/// <summary>
		/// MAX is not an event but the slot count passed to touchEvent.Initialize, so one slot is
		/// allocated and SKIP occupies index 0.
		/// </summary>
		MAX,
	}

	/// <summary>
	/// Written only by SetPhase, which also resets the state machine's timer and sub-step counter.
	/// </summary>
	private Phase		m_Phase;
	/// <summary>
	/// True while this view has a camera of its own pushed on appCameraOperator; ChangeCameraAct
	/// pops that camera before pushing the next, and StateClose_Begin clears the flag after its
	/// final pop.
	/// </summary>
	private bool		m_IsInited;
	/// <summary>
	/// Pending shots in arrival order; AddCameraAct appends at the back and ChangeCameraAct takes
	/// one from the front per switch.
	/// </summary>
	private Queue<CameraActInfo>	m_CameraActQueue = new Queue<CameraActInfo>();

	/*------------------------------------------------------------------------*/
	/*!
	@brief  カメラ演出情報クラス
	*/
	/*------------------------------------------------------------------------*/
	private class CameraActInfo
	{
		/// <summary>
		/// Both fields are set only by the constructor and exposed read-only, so an entry captures
		/// the camera and its interpolation flag as they were when AddCameraAct was called.
		/// </summary>
		private sysCameraBase	m_Camera						= null;
		private bool			m_LerpAtStart					= true;

		/*------------------------------------------------------------------------*/
		/*!
		@brief  コンストラクタ
		@param  cam		カメラ
		@param  lerpAtStart		演出開始時に補間を使用するか？
		*/
		/*------------------------------------------------------------------------*/
		public CameraActInfo(sysCameraBase cam, bool lerpAtStart)
		{
			m_Camera = cam;
			m_LerpAtStart = lerpAtStart;
		}

		/*------------------------------------------------------------------------*/
		/*!
		@brief  カメラアクセス
		*/
		/*------------------------------------------------------------------------*/
		public sysCameraBase Camera
		{
			get
			{
				return m_Camera;
			}
		}

		/*------------------------------------------------------------------------*/
		/*!
		@brief  補間を使用するか
		*/
		/*------------------------------------------------------------------------*/
		public bool LerpAtStart
		{
			get
			{
				return m_LerpAtStart;
			}
		}
	}

	/*------------------------------------------------------------------------*/
	/*!
	@brief  コンストラクタ
	*/
	/*------------------------------------------------------------------------*/
	public appGameCameraActView(string id) : base(id)
	{
	}

	/*------------------------------------------------------------------------*/
	/*!
	@brief  初期化
	@param  controller コントローラ
	*/
	/*------------------------------------------------------------------------*/
	public override void Initialize(sysViewController controller)
	{
		base.Initialize(controller);

		// タッチイベント設定
		touchEvent.Initialize((int)TouchEvent.MAX);
		// Binds slot SKIP to OnTouchSkip, which returns false without touching the queue or the
		// camera.
		touchEvent.SetProcess((int)TouchEvent.SKIP, TouchEvent.SKIP, OnTouchSkip);
	}

	/*------------------------------------------------------------------------*/
	/*!
	@brief  解放
	*/
	/*------------------------------------------------------------------------*/
	public override void Release()
	{
		base.Release();
	}

	/*------------------------------------------------------------------------*/
	/*!
	@brief  更新
	*/
	/*------------------------------------------------------------------------*/
	public override void Update()
	{
		base.Update();
	}

	/*------------------------------------------------------------------------*/
	/*!
	@brief  背面での更新
	*/
	/*------------------------------------------------------------------------*/
	public override void UpdateBackground()
	{
		base.UpdateBackground();
	}

	/*------------------------------------------------------------------------*/
	/*!
	@brief  フェイズの設定
	@param  phase フェイズ
	*/
	/*-------------------------------------------------------------------------*/
	private void SetPhase(Phase phase)
	{
		// Changing phase restarts the state machine's time and proc counters, so the new phase
		// starts at proc 0 and time zero.
		m_Phase = phase;
		m_State.time = 0.0f;
		m_State.proc = 0;
	}

	/*------------------------------------------------------------------------*/
	/*!
	@brief  フェイズの取得
	@return フェイズ
	*/
	/*------------------------------------------------------------------------*/
	private Phase GetPhase()
	{
		return m_Phase;
	}

	/*------------------------------------------------------------------------*/
	/*!
	@brief  カメラ演出の追加
	@param  camera          カメラ
	@param  lerpAtStart     演出開始時に補間を使用するか？
	*/
	/*------------------------------------------------------------------------*/
	public void AddCameraAct(sysCameraBase camera,bool lerpAtStart)
	{
		// A null camera is dropped silently, so every queued entry has a camera to push.
		if(camera == null)
		{
			return;
		}
		m_CameraActQueue.Enqueue(new CameraActInfo(camera, lerpAtStart));
	}

	/*------------------------------------------------------------------------*/
	/*!
	@brief  スキップボタン
	*/
	/*------------------------------------------------------------------------*/
	private bool OnTouchSkip(sysEventController.Message msg)
	{
		return false;
	}

	/*------------------------------------------------------------------------*/
	/*!
	@brief  カメラ演出を切り替える
	*/
	/*------------------------------------------------------------------------*/
	private void ChangeCameraAct()
	{
		// Guards Dequeue, which would throw on an empty queue. From StateMain_Main this never
		// triggers, because that caller proceeds only when the camera is still and not
		// interpolating, which leaves a non-empty queue as the only way IsEndCameraAct can be
		// false.
		if(IsEndCameraAct())
		{
			return;
		}

		// カメラ演出移行
		var camAct = m_CameraActQueue.Dequeue();
		if(camAct != null)
		{
			// 現地点をカメラポジションにセットしてから
			// カメラを積む
			Vector3 pos = appCameraOperator.instance.GetPos();
			if(m_IsInited)
			{
				// Skipped on the first switch, when this view has not pushed anything yet; on
				// later switches it removes the previous shot so the view's cameras do not pile up
				// on the operator's stack.
				appCameraOperator.instance.PopCamera(false);
			}
			appCameraOperator.instance.GetCamera().SetPos(pos);
			// Example: queue A (lerp true), then B (lerp false). On the first switch there is no
			// pop, the current camera takes the saved position, and A is pushed with true. Once A
			// stops and interpolation ends, the second switch pops A, moves the camera beneath it
			// to where A left off, and pushes B with false.
			appCameraOperator.instance.PushCamera(camAct.LerpAtStart, camAct.Camera);
			m_IsInited = true;
		}
	}

	/*------------------------------------------------------------------------*/
	/*!
	@brief  カメラ演出が終了しているか
	@return 終了している時true
	*/
	/*------------------------------------------------------------------------*/
	public bool IsEndCameraAct()
	{
		// カメラが動いてないか
		if(appCameraOperator.instance.GetCamera().IsMove())
		{
			// A camera still moving means the current shot is in progress, whatever is queued.
			return false;
		}

		if(appCameraOperator.instance.isInterp)
		{
			// An interpolation running in the operator between cameras also counts as unfinished.
			return false;
		}

		// Reports finished only when the camera is still, no interpolation runs and nothing is
		// queued; an empty queue with a moving camera still returns false.
		return (m_CameraActQueue.Count == 0);
	}

	/*--------------------------------------------------------------------------*/
	/*!
	@brief  状態変更時
	@param  state   ステート管理
	*/
	/*--------------------------------------------------------------------------*/
	protected override void StateChange(sysStateMachine state)
	{
	}

	/*--------------------------------------------------------------------------*/
	/*!
	@brief  読込開始
	@param  state   ステート管理
	*/
	/*--------------------------------------------------------------------------*/
	protected override void StateLoad_Begin(sysStateMachine state)
	{
		base.StateLoad_Begin(state);
	}

	/*--------------------------------------------------------------------------*/
	/*!
	@brief  読込中
	@param  state   ステート管理
	*/
	/*--------------------------------------------------------------------------*/
	protected override void StateLoad_Main(sysStateMachine state)
	{
		base.StateLoad_Main(state);
	}

	/*--------------------------------------------------------------------------*/
	/*!
	@brief  読込終了
	@param  state   ステート管理
	*/
	/*--------------------------------------------------------------------------*/
	protected override void StateLoad_End(sysStateMachine state)
	{
		base.StateLoad_End(state);
	}

	/*--------------------------------------------------------------------------*/
	/*!
	@brief  開始開始
	@param  state   ステート管理
	*/
	/*--------------------------------------------------------------------------*/
	protected override void StateOpen_Begin(sysStateMachine state)
	{
		// Gimmick actions are paused only for objects whose element is alive, for as long as the
		// shots play; StateClose_Begin unpauses using the same predicate.
		appObjectLayer.defaultLayer.SetGimmickActionPause(true, p => p.elementBase.isAlive);
	}

	/*--------------------------------------------------------------------------*/
	/*!
	@brief  開始中
	@param  state   ステート管理
	*/
	/*--------------------------------------------------------------------------*/
	protected override void StateOpen_Main(sysStateMachine state)
	{
		// 演出なしで開始
		state.RequestState("main");
	}

	/*--------------------------------------------------------------------------*/
	/*!
	@brief  開始終了
	@param  state   ステート管理
	*/
	/*--------------------------------------------------------------------------*/
	protected override void StateOpen_End(sysStateMachine state)
	{
		base.StateOpen_End(state);
	}

	/*--------------------------------------------------------------------------*/
	/*!
	@brief  終了開始
	@param  state   ステート管理
	*/
	/*--------------------------------------------------------------------------*/
	protected override void StateClose_Begin(sysStateMachine state)
	{
		appObjectLayer.defaultLayer.SetGimmickActionPause(false, p => p.elementBase.isAlive);

		// Removes the camera pushed by the last switch, and the flag reset then lets a later run
		// start again without an initial pop.
		appCameraOperator.instance.PopCamera(true);
		m_IsInited = false;
	}

	/*--------------------------------------------------------------------------*/
	/*!
	@brief  終了中
	@param  state   ステート管理
	*/
	/*--------------------------------------------------------------------------*/
	protected override void StateClose_Main(sysStateMachine state)
	{
		// 演出なしで終了
		state.RequestState("idle");
	}

	/*--------------------------------------------------------------------------*/
	/*!
	@brief  終了終了
	@param  state   ステート管理
	*/
	/*--------------------------------------------------------------------------*/
	protected override void StateClose_End(sysStateMachine state)
	{
		base.StateClose_End(state);
	}

	/*--------------------------------------------------------------------------*/
	/*!
	@brief  基本動作開始
	@param  state   ステート管理
	*/
	/*--------------------------------------------------------------------------*/
	protected override void StateMain_Begin(sysStateMachine state)
	{
		// 基底処理を呼び出し
		base.StateMain_Begin(state);
	}

	/*--------------------------------------------------------------------------*/
	/*!
	@brief  基本動作中
	@param  state   ステート管理
	*/
	/*--------------------------------------------------------------------------*/
	protected override void StateMain_Main(sysStateMachine state)
	{
		// Switches only while shots remain and the current camera has fully settled, so each shot
		// plays to the end before the next is pushed, and at most one switch happens per frame.
		if(!IsEndCameraAct() &&
			!appCameraOperator.instance.GetCamera().IsMove() &&
			!appCameraOperator.instance.isInterp)
		{
			ChangeCameraAct();
		}
	}

	/*--------------------------------------------------------------------------*/
	/*!
	@brief  基本動作終了
	@param  state   ステート管理
	*/
	/*--------------------------------------------------------------------------*/
	protected override void StateMain_End(sysStateMachine state)
	{
		// 基底処理を呼び出し
		base.StateMain_End(state);
	}
}
