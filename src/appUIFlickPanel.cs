/*
 * Turns touch input into a bitmask of gesture flags (direction flicks, tap, long press, swipe),
 * which other code reads through the IsXxxOn properties. Update gathers the live touches from
 * sysInputManager and keeps one TouchData per touch id. Each TouchData reports snap bits from its
 * recent position history, Update ORs them into m_NowSnap, and then it calls PostUpdate for
 * subclasses. Separately, OnPress, OnDragStart and OnDrag track a single press through
 * UICamera.currentTouch and fire a registered OnOperateFunc for the triggers chosen in
 * SetOperateDelegate. On release they call UpdateSnapshot unless that delegate handled the touch.
 */
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("Scripts/Ui/appUIFlickPanel")]
public class appUIFlickPanel : sysMonoBehaviour {
	/// <summary>
	/// 描き用方向ID
	/// </summary>
	public enum DIR_ID
	{
		/// <summary>
		/// Values double as bit positions, since each flag constant is 1 &lt;&lt; id: RIGHT is 1,
		/// CLICK is 16 and SWIPE is 64. NONE has no matching bit constant.
		/// </summary>
		RIGHT = 0,
		LEFT = 1,
		TOP = 2,
		BOTTOM = 3,
		CLICK = 4,
		PRESS = 5,
		SWIPE = 6,
		NONE = 7,
	}

	/// <summary>
	/// ビットの種類
	/// </summary>
	protected const int RIGHT_BIT	= (1 << (int)DIR_ID.RIGHT);		// 右
	protected const int LEFT_BIT	= (1 << (int)DIR_ID.LEFT);		// 左
	protected const int TOP_BIT		= (1 << (int)DIR_ID.TOP);		// 上
	protected const int BOTTOM_BIT	= (1 << (int)DIR_ID.BOTTOM);	// 下
	protected const int CLICK_BIT	= (1 << (int)DIR_ID.CLICK);		// タップ
	protected const int PRESS_BIT	= (1 << (int)DIR_ID.PRESS);		// 長押し
	protected const int SWIPE_BIT	= (1 << (int)DIR_ID.SWIPE);		// スワイプ

	/// <summary>
	/// 処理実行のきっかけの種類
	/// </summary>
	public enum OperateTrigger
	{
		TouchBegin,
		TouchEnd,
		Click,
		DragBegin,
		Dragging,
	}


	/// <summary>
	/// 汎用タッチ情報
	/// </summary>
	protected class TouchData {
		/// <summary>
		/// A bottom snap stays reported for this many seconds after it was detected, even after the
		/// finger lifts.
		/// </summary>
		protected const float CONTINUE_SNAP_TIME = 0.15f;
		/// <summary>
		/// Minimum distance along one axis between the current point and a recorded point for a
		/// flick to register.
		/// </summary>
		protected const float SNAP_DISTANCE = 50.0f;
		/// <summary>
		/// Length of the position history. UpdateBuffer only records points at least 30 units from
		/// the newest entry, so the history spans up to six spaced samples rather than six frames.
		/// </summary>
		private const int POS_RECORD_NUM = 6;

		private int m_Id = -1;
		private bool m_EndFlag = false;
		private Vector2 m_StartPos = Vector2.zero;
		private float m_ElapseTime = 0.0f;
		private Vector2 m_MoveDelta = Vector2.zero;

		private Vector2[] m_PosRecord = new Vector2[POS_RECORD_NUM];

		public int m_SnapPrev = 0;
		public float m_ContinueTime = 0.0f;
		public int m_ContinueSnap = 0;
		private bool m_IsFlick =false;

		public float CLICK_THRESHOLD = 0.3f;

		public TouchData() {
		}

		public int ID
		{
			get { return m_Id; }
			set { m_Id = value; }
		}

		public Vector2 StartPos
		{
			get { return m_StartPos; }
			set { m_StartPos = value; }
		}

		public float ElapseTime
		{
			get { return m_ElapseTime; }
			set { m_ElapseTime = value; }
		}

		public bool EndFlag
		{
			get { return m_EndFlag; }
			set { m_EndFlag = value; }
		}

		public Vector2 MoveDelta
		{
			get { return m_MoveDelta; }
			set { m_MoveDelta = value; }
		}

		public int ContinueSnap
		{
			get { return m_ContinueSnap; }
		}

		public bool isFlick
		{
			get { return m_IsFlick; }
		}

		public int Update(Vector2 pos)
		{
			m_MoveDelta = pos - m_StartPos;

			UpdateBuffer(pos);

			// Carries last frame's bits except LEFT and TOP (6 is LEFT_BIT | TOP_BIT), so SWIPE,
			// BOTTOM and PRESS persist until a new flick overwrites the value.
			int snap = m_SnapPrev & (~6);
			// Compares the current point with each recorded point, newest first, and stops at the
			// first one far enough away. E.g. record (100,100) and pos (100,40) give a dominant y
			// change of -60, and 100 - 50 > 40 selects BOTTOM.
			for (int i = 0; i < POS_RECORD_NUM; i++) {
				Vector2 diff = pos - m_PosRecord[i];
				// The dominant axis decides which axis is tested first, so a diagonal move reports
				// the axis it moved most along. A rightward flick reports SWIPE_BIT, not
				// RIGHT_BIT.
				if (Mathf.Abs(diff.y) > Mathf.Abs(diff.x)) {
					if (m_PosRecord[i].y + SNAP_DISTANCE < pos.y) {
						snap = TOP_BIT;
						m_ContinueSnap = 0;
						m_IsFlick = true;
						break;
					}
					else if (m_PosRecord[i].y - SNAP_DISTANCE > pos.y) {
						// Only a downward flick starts the continue window, stamping the current
						// elapsed time so the bit outlives the gesture for CONTINUE_SNAP_TIME.
						snap = BOTTOM_BIT;
						m_IsFlick = true;

						m_ContinueTime = m_ElapseTime;
						m_ContinueSnap = BOTTOM_BIT;
						break;
					}
					else if (pos.x < m_PosRecord[i].x - SNAP_DISTANCE) {
						snap = LEFT_BIT;
						m_ContinueSnap = 0;
						m_IsFlick = true;
						break;
					}
					else if (pos.x > m_PosRecord[i].x + SNAP_DISTANCE) {
						snap = SWIPE_BIT;
						m_ContinueSnap = 0;
						m_IsFlick = true;
						break;
					}
				}
				else {
					if (pos.x < m_PosRecord[i].x - SNAP_DISTANCE) {
						snap = LEFT_BIT;
						m_ContinueSnap = 0;
						m_IsFlick = true;
						break;
					}
					else if (pos.x > m_PosRecord[i].x + SNAP_DISTANCE) {
						snap = SWIPE_BIT;
						m_ContinueSnap = 0;
						m_IsFlick = true;
						break;
					}
					else if (m_PosRecord[i].y + SNAP_DISTANCE < pos.y) {
						snap = TOP_BIT;
						m_ContinueSnap = 0;
						m_IsFlick = true;
						break;
					}
					else if (m_PosRecord[i].y - SNAP_DISTANCE > pos.y) {
						snap = BOTTOM_BIT;
						m_ContinueTime = m_ElapseTime;
						m_ContinueSnap = BOTTOM_BIT;
						m_IsFlick = true;
						break;
					}
				}
			}

			// Touch age grows by sysTimerManager.DeltaTime per processed frame. Once it reaches
			// CLICK_THRESHOLD (0.3 by default), the touch counts as a long press.
			m_ElapseTime += sysTimerManager.DeltaTime;
			if (m_ElapseTime >= CLICK_THRESHOLD) {
				snap |= PRESS_BIT;
			}
			else {
				snap &= (~PRESS_BIT);
			}

			// Any detected or carried bit also forces PRESS. The history is then reset to the
			// current point, so any further flick is measured from here.
			if (snap != 0) {		// 方向スナップ成功
				snap |= PRESS_BIT;
				ClearBuffer(pos);
			} 
			// Remembered so the next call can carry bits forward.
			m_SnapPrev = snap;

			// Expires the bottom snap once CONTINUE_SNAP_TIME has passed since it was set. E.g.
			// set at 0.40 s, it is still returned at 0.55 s and dropped on the first frame past
			// that.
			if (0 != m_ContinueSnap) {
				if (m_ContinueTime + CONTINUE_SNAP_TIME < m_ElapseTime) {
					m_ContinueSnap = 0;
				}
			}

			return snap | m_ContinueSnap;
		}

		/// <summary>
		/// Called after the finger has lifted. It keeps ageing the entry so a pending bottom snap
		/// can expire, and it sets ID back to -1, the value a new TouchData starts with.
		/// </summary>
		public int UpdateContinue() {
			m_ElapseTime += sysTimerManager.DeltaTime;
			if (0 != m_ContinueSnap) {
				if (m_ContinueTime + CONTINUE_SNAP_TIME < m_ElapseTime) {
					m_ContinueSnap = 0;
				}
			}
			ID = -1;
			return m_ContinueSnap;
		}

		/// <summary>
		/// Fills the whole history with the start point, so the first flick is measured from where
		/// the finger landed.
		/// </summary>
		public virtual void Initialize(int id, Vector2 pos) {
			m_Id = id;
			m_StartPos = pos;
			ClearBuffer(pos);
		}

		/// <summary>
		/// バッファクリア
		/// </summary>
		protected virtual void ClearBuffer(Vector2 pos)
		{
			for (int i = 0; i < POS_RECORD_NUM; i++) {
				m_PosRecord[i] = pos;
			}
		}

		/// <summary>
		/// バッファクリア
		/// </summary>
		protected virtual void ClearBuffer()
		{
			for (int i = 0; i < POS_RECORD_NUM; i++) {
				m_PosRecord[i] = Vector2.zero;
			}
		}

		/// <summary>
		/// The newest sample is at index 0. Moves under 30 units from it are ignored; larger ones
		/// shift the history one slot and drop the oldest.
		/// </summary>
		protected virtual void UpdateBuffer(Vector2 pos) {
			float dist = Vector2.Distance(m_PosRecord[0], pos);
			if (dist < 30.0f) {
				return;
			}

			for (int i = POS_RECORD_NUM - 1; i > 0; i--) {
				m_PosRecord[i] = m_PosRecord[i - 1];
			}
			m_PosRecord[0] = pos;
		}
	}

	#region フリック判定用データ
	protected bool	m_IsDragging = false;
	protected bool	m_IsClicked = false;
	protected bool	m_IsOperated = false;

	protected Vector2 m_TouchStartPos = Vector2.zero;
	protected Vector2 m_TouchMoveDelta = Vector2.zero;
	/// <summary>
	/// Elapsed time when the drag started. float.MaxValue means no drag yet, which makes the
	/// drag-window test in IsFlick fail.
	/// </summary>
	protected float	m_StartDragTime = float.MaxValue;

	protected bool	m_IsTouched = false;
	protected bool	m_IsTouchedPrev = false;
	protected float	m_TouchElapse = 0.0f;

	/// <summary>
	/// Both masks hold gesture bits built from the *_BIT constants, and the IsXxxOn properties read
	/// m_NowSnap.
	/// </summary>
	protected int m_PrevSnap = 0;
	protected int m_NowSnap = 0;

	/// <summary>
	/// One entry per touch id seen by Update. An entry leaves the list only when its touch has
	/// ended and no bottom snap is pending.
	/// </summary>
	protected List<TouchData> m_TouchData = new List<TouchData>();

	/// <summary>
	/// Distance along the dominant axis that a flick in the Home subclass must exceed to yield a
	/// direction.
	/// </summary>
	public float	m_MoveLimit = 2.0f;
	/// <summary>
	/// For IsFlick to succeed, the press-to-now distance must reach m_FlickDist within m_FlickTime
	/// seconds of the press or of the drag start.
	/// </summary>
	public float	m_FlickDist = 40.0f;
	public float	m_FlickTime = 0.3f;

	/// <summary>
	/// Distinct from TouchData.CLICK_THRESHOLD. This one limits release taps in Update and clicks
	/// in OnClicked.
	/// </summary>
	public float CLICK_THRESHOLD = 0.3f;

	protected Vector2	m_CurrentTouchPos = Vector2.zero;
	#endregion

	#region 処理実行判定追加用データ

	public delegate bool OnOperateFunc(Vector2 pos);
	/// <summary>
	/// Set by SetOperateDelegate. CheckOperate calls it with the current touch position.
	/// </summary>
	private OnOperateFunc m_OperateFunc;


	// 処理の実行のきっかけとなるトリガー
	private int m_OperateTrigger;

	// 外部から -- OperateTrigger型の配列で登録
	public OperateTrigger[] setOperateTrigger
	{
		set
		{
			// Each trigger becomes bit (int)trigger, masked with 31 to keep the shift inside an
			// int; e.g. {TouchBegin, Click} gives 1 | 4 = 5. Null or empty clears the mask, so
			// CheckOperate never fires.
			if(value!=null && value.Length>0){
				m_OperateTrigger = 0;
				for(int i=0,l=value.Length;i<l;i++)
				{
					m_OperateTrigger |= (1 << ((int)(value[i]) & 31) );
				}
			}else{
				m_OperateTrigger = 0;
			}
		}
	}
	#endregion

	#region プロパティ

	public bool IsRightOn
	{
		get { return ((m_NowSnap & RIGHT_BIT) != 0); }
	}

	public bool IsLeftOn
	{
		get { return ((m_NowSnap & LEFT_BIT) != 0); }
	}

	public bool IsTopOn
	{
		get { return ((m_NowSnap & TOP_BIT) != 0); }
	}

	public bool IsBottomOn
	{
		get { return ((m_NowSnap & BOTTOM_BIT) != 0); }
	}

	public bool IsClickOn
	{
		get { return ((m_NowSnap & CLICK_BIT) != 0); }
	}

	public bool IsPressOn
	{
		get { return ((m_NowSnap & PRESS_BIT) != 0); }
	}

	public bool IsSwipeOn
	{
		get { return ((m_NowSnap & SWIPE_BIT) != 0); }
	}

	public bool IsChanged 
	{
		// True when the bits differ from m_PrevSnap or when no bit is set. Update resets
		// m_PrevSnap to 0, and Clear copies m_NowSnap into it.
		get { return (((m_PrevSnap != m_NowSnap) || (0 == m_NowSnap))); }
	}

	public bool IsTouched 
	{
		get { return m_IsTouched; }
	}

	public Vector2 CurrentTouchPos 
	{
		get { return m_CurrentTouchPos; }
	}

	public Vector2 TouchStartPos 
	{
		get { return m_TouchStartPos; }
	}

	protected Vector2 TouchMoveDelta 
	{
		get { return m_TouchMoveDelta; }
	}

	#endregion

	public void Clear()
	{
		m_PrevSnap = m_NowSnap;
	}

	/// <summary>
	/// Static, so shared by all panels. While it is on, Update reports SWIPE on otherwise empty
	/// frames outside multiplayer battles.
	/// </summary>
	static private bool m_AutoMode = false;

	static public bool IsAutoMode()
	{
		return m_AutoMode;
	}

	static public void OnAutoMode()
	{
		m_AutoMode = true;
	}

	static public void OffAutoMode()
	{
		m_AutoMode = false;
	}

	void Awake()
	{
	}

	void Start()
	{
	}

	protected virtual void Update()
	{
		if (isPaused) return;

		// Both masks start empty every frame, so bits from TouchData last only as long as each
		// entry keeps reporting them.
		m_PrevSnap = 0;
		m_NowSnap  = 0;

		// タッチ追加処理
		sysInputManager.TouchInfo[] touchInfo = sysInputManager.touchInfo;
		int count = sysInputManager.touchCount;
		// Registers each new touch id on its first frame. Existing entries are updated in the loop
		// below.
		for(int i=0 ; i < count ; ++i) {
			TouchData data = null;
			foreach (TouchData tempData in m_TouchData) {
				if (tempData.ID == touchInfo[i].uniqid) {
					data = tempData;
					break;
				}
			}

			if (null == data) {
				data = new TouchData();
				data.Initialize(touchInfo[i].uniqid, touchInfo[i].pos);
				m_TouchData.Add(data);
			}
		}

		// タッチ削除処理
		for (int i = m_TouchData.Count - 1; i >= 0; --i) {
			// The loop walks backwards so removing an entry does not skip the next one. A null
			// lookup means that touch has ended.
			sysInputManager.TouchInfo temp = sysInputManager.GetTouchInfoFromUniqid(m_TouchData[i].ID);
			if( temp == null) {		
				// クリック判定
				if (0 == m_TouchData[i].ContinueSnap) {
					// 終了時の判定
					if (m_TouchData[i].isFlick == false && m_TouchData[i].ElapseTime < CLICK_THRESHOLD) {
						// A lift counts as a tap only if the touch never flicked and lasted under
						// CLICK_THRESHOLD, e.g. 0.2 s with no 50-unit move.
						m_NowSnap |= CLICK_BIT;
						m_IsOperated = true;
					}
					// Removed only when no bottom snap is pending; otherwise the entry lingers so
					// that bit keeps being reported.
					m_TouchData.Remove(m_TouchData[i]);
				}
				else {
					m_NowSnap |= m_TouchData[i].UpdateContinue();
				}
			}
			else {
				// For a live touch, its snap bits, including any pending bottom snap, join this
				// frame's mask.
				m_NowSnap |= m_TouchData[i].Update(temp.pos);
			}
		}

		if (!(appCommon.instance.battleInfo.isMultiPlay)) {
			if (m_NowSnap == 0 && IsAutoMode()) {// auto
				m_NowSnap |= SWIPE_BIT;
			}
		}

		// 下フリック時はスワイプを無効
		if ((m_NowSnap & BOTTOM_BIT) != 0) {
			// BOTTOM and SWIPE can arrive together from different touches or from carried bits,
			// and BOTTOM wins.
			m_NowSnap &= ~SWIPE_BIT;
		}


		// Runs once m_NowSnap is final for the frame, so subclasses see this frame's touches.
		PostUpdate();
	}

	protected virtual void PostUpdate(){
		// do nothing
	}

	public void Intialize()
	{
		Initialize(appUIFlickPanel.DIR_ID.RIGHT);
	}

	public void Initialize(appUIFlickPanel.DIR_ID initDir)
	{
		// ORs the chosen direction's bit into m_NowSnap, masked to 31 like the triggers. Update
		// clears the mask when it next runs, so the bit is visible only until then.
		m_NowSnap |= (1 << ((int)initDir & 31) );
	}

	public override void Release()
	{
		// Drops the operate delegate and clears the trigger mask after the base release.
		base.Release();
		m_OperateFunc = null;
		setOperateTrigger = null;
	}

	protected bool IsFlick()
	{
		#region フリック判定用データ

		// Reads the touch UICamera is currently handling. With no current touch, IsFlick returns
		// false.
		UICamera.MouseOrTouch currentTouch = UICamera.currentTouch;

		if(currentTouch!=null)
		{
			m_TouchMoveDelta = currentTouch.pos - m_TouchStartPos;
			
			bool isLimit = m_TouchMoveDelta.magnitude >= m_FlickDist;

			// The first window counts from the press. The second counts from the drag start and
			// cannot pass until OnDragStart sets m_StartDragTime. E.g. a delta of (30,30) has
			// length about 42.4, which reaches the default 40.
			if(m_TouchElapse <= m_FlickTime)
				return isLimit;
			else if (m_TouchElapse > m_StartDragTime && m_TouchElapse - m_StartDragTime <= m_FlickTime)
				return isLimit;
		}

		#endregion
		return false;
	}

	protected virtual void UpdateSnapshot()
	{
		// Only records the release position. The subclasses turn the release into gesture bits.
		m_CurrentTouchPos = UICamera.currentTouch.pos;
	}

	#region  タッチによる処理の実行 
	/// <summary>
	/// レイキャストのための情報を登録
	/// </summary>
	/// <param name="func">レイキャストを実行する先のクラスの関数each.</param>
	/// <param name="triggers">レイキャストの実行のきっかけ</param>
	public void SetOperateDelegate(OnOperateFunc func , OperateTrigger[] triggers)
	{
		// Replaces both the delegate and the trigger set in one call.
		m_OperateFunc = func;
		this.setOperateTrigger = triggers;
	}

	/// <summary>
	/// レイキャストの実行条件をチェック
	/// </summary>
	/// <param name="trigger">実行のきっかけ</param>
	protected void CheckOperate(OperateTrigger trigger)
	{
		if(m_OperateFunc != null && m_OperateTrigger!=0){
			// Fires only for triggers whose bit was registered. A true result marks the press as
			// handled, which suppresses UpdateSnapshot on release.
			if( (m_OperateTrigger & (1<<((int)trigger))) != 0){
				if(m_OperateFunc(UICamera.currentTouch.pos ))
				{
					m_IsOperated = true;
				}
			}
		}
	}

	protected virtual void OnTouchBegin()
	{
		CheckOperate(OperateTrigger.TouchBegin);
	}

	protected virtual void OnTouchEnd()
	{
		CheckOperate(OperateTrigger.TouchEnd);
	}

	protected virtual void OnDragBegin()
	{
		CheckOperate(OperateTrigger.DragBegin);
	}

	protected virtual void OnDragging()
	{
		CheckOperate(OperateTrigger.Dragging);
	}

	protected virtual void OnClicked()
	{
		// Only presses released within CLICK_THRESHOLD of their start count as clicks.
		if(m_TouchElapse <= CLICK_THRESHOLD)
		{
			m_IsClicked = true;
			CheckOperate(OperateTrigger.Click);
		} 
	}

	/// <summary>
	/// タッチイベント
	/// </summary>
	protected virtual void OnPress(bool isPress)
	{
		if (isPress)
		{
			// A new press resets all per-press state before the TouchBegin trigger runs.
			m_TouchStartPos = UICamera.currentTouch.pos;
			m_TouchMoveDelta = Vector2.zero;
	
			m_IsDragging = false;
			m_TouchElapse = 0.0f;
			m_StartDragTime = float.MaxValue;

			m_IsOperated = false;
			
			OnTouchBegin();
		}
		else
		{
			// The click check and the TouchEnd delegate run first. Their result in m_IsOperated
			// decides whether the snapshot is taken.
			if(!m_IsDragging) {OnClicked();}
			
			OnTouchEnd();
			
			if(!m_IsOperated) {
				UpdateSnapshot();
			}
		}

		// Set last, so UpdateSnapshot during a release still sees m_IsTouched as true.
		m_IsTouched = isPress;
	}

	/// <summary>
	/// ドラッグ開始
	/// </summary>
	void OnDragStart()
	{
		m_IsDragging = true;
		// Stamps the drag start on the same clock as m_TouchElapse, for the second window in
		// IsFlick.
		m_StartDragTime = m_TouchElapse;

		OnDragBegin();
	}

	/// <summary>
	/// ドラッグ中 -- delta は使われていない
	/// </summary>
	void OnDrag(Vector2 delta)
	{
		// Drag callbacks that arrive before OnDragStart are ignored.
		if(!m_IsDragging) return;

		OnDragging();
	}
	#endregion
}
