/*
 * Runs the mail inbox screen: a scrolling list built from the mail array cached in appPlayerPrefs,
 * and a body panel for the selected mail with delete and receive buttons. StateLoad_End creates
 * the button container, the open/close controller and the UI wrappers, then calls Refresh. Refresh
 * sorts the cached mails and matches the list rows to them by position. Tapping a row runs the
 * "bodyClose" and then the "bodyOpen" states, which swap m_NextMail into m_SelectMail between the
 * two body animations. Delete, delete-all and receive send a status-change request; on success the
 * server's user and mail data replace the cached copy and the list is refreshed. m_IsBusy blocks
 * touch handlers while a transition, dialog or request is under way.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// メール
/// </summary>
public class appHomeMailView : sysViewBase {

	/// <summary>
	/// Caps the ids sent in one delete-all request, the shown count and the shown maximum, and
	/// bounds the row-building loop in Refresh.
	/// </summary>
	private const int MAIL_LIST_MAX = 50;

	/// <summary>
	/// Passed to m_OpenClose.Reset and Open in Refresh when the list gains or loses all its mail.
	/// </summary>
	private const int NONE_ANIM_OPEN = 11;
	private const int NONE_ANIM_CLOSE = 10;

	/// <summary>
	/// タッチイベント
	/// </summary>
	private enum TouchEvent {
		RETURN,
		MAIL,
		ALL_DELETE,
		DELETE,
		RECIEVE,
		/// <summary>
		/// Count of the events above; Initialize sizes the touch table with it, so any new event
		/// must be added before this entry.
		/// </summary>
		MAX
	}

	// リソースパス
	private static readonly string RESOURCE_PATH = "Prefabs/UI/Home/Panel_Mail.prefab";

	/// <summary>
	/// Bundles the list, the body and the possess-count labels found under the prefab root; the
	/// labels are optional and the setters skip them when missing.
	/// </summary>
	private class UIMail {

		private UIMailList m_MailList;
		private UIMailBody m_MailBody;

		private UILabel m_PossessValue;
		private UILabel m_PossessMax;

		public UIMail( GameObject root ) {
			m_MailList = new UIMailList(root);
			// The "Body" child is searched by name; if it is absent, UIMailBody gets null and all
			// of its methods guard against that.
			m_MailBody = new UIMailBody(NGUIUtil.FindChildAll(root, "Body", true));

			GameObject possessRoot = NGUIUtil.FindChildAll(root, "Possess", true );
			if( possessRoot != null ) {
				m_PossessValue = NGUIUtil.FindChildComponentAll<UILabel>(possessRoot, "Now", true );
				m_PossessMax = NGUIUtil.FindChildComponentAll<UILabel>(possessRoot, "Max", true );
			}
		}

		public UIMailList MailList {
			get { return m_MailList; }
		}

		public UIMailBody MailBody {
			get { return m_MailBody; }
		}

		public void SetPossessValue( int value ) {
			if( m_PossessValue != null ) m_PossessValue.text = value.ToString();
		}

		public void SetPossessMax( int value ) {
			if( m_PossessMax != null ) m_PossessMax.text = value.ToString();
		}
	}

	/// <summary>
	/// Wraps the scrolling list: a hidden "Mail" template is cloned once per row, and m_Items keeps
	/// the clones in display order, so a row index matches the position Refresh gave it in the
	/// sorted mail array.
	/// </summary>
	private class UIMailList {

		private GameObject m_Root;
		private GameObject m_Origin;
		private UIScrollView m_ScrollView;
		private UIGrid m_Grid;

		private List<UIItem> m_Items = new List<UIItem>();

		public UIMailList( GameObject root ) {
			m_Root = root;

			// リストスペース
			GameObject view = NGUIUtil.FindChildAll(m_Root, "ScrollView");
			if( view != null ) {
				m_ScrollView = view.GetComponent<UIScrollView>();
				m_Grid = view.GetComponentInChildren<UIGrid>();
			}

			// The template is hidden so that only clones show as rows; Add returns null when no
			// template was found.
			m_Origin = NGUIUtil.FindChildAll(root, "Mail");
			if( m_Origin != null ) {
				m_Origin.SetActive(false);
			}
		}


		public UIItem Add() {
			if( m_Origin == null ) return null;

			GameObject instance = GameObject.Instantiate(m_Origin);
			if( instance != null ) {
				instance.SetActive(true);
				// The number is taken after counting the new row, so with 2 rows already present
				// the clone is named Mail03 and placed at local y -3 until the grids re-lay it
				// out.
				int count = m_Items.Count + 1;
				instance.name = "Mail" + count.ToString("00");
				instance.transform.parent = m_Origin.transform.parent;
				instance.transform.localPosition = Vector3.down*count;
				instance.transform.localScale = Vector3.one;
				instance.transform.localRotation = Quaternion.identity;

				// Repositions every grid under the root, including inactive ones, so the new row
				// is laid out at once; with no root the empty array makes this a no-op.
				UIGrid[] grids = (m_Root != null) ? m_Root.GetComponentsInChildren<UIGrid>(true) : new UIGrid[0];
				foreach( UIGrid grid in grids ) grid.Reposition();

				UIItem item = new UIItem(instance);
				m_Items.Add(item);

				return item;
			}
			return null;
		}

		/// <summary>
		/// Removes the wrapper from tracking and destroys its object at once rather than at the end
		/// of the frame.
		/// </summary>
		public void Delete( UIItem item ) {
			m_Items.Remove(item);
			UnityEngine.GameObject.DestroyImmediate(item.Root);
		}

		public void Delete( int index ) {
			if( index >= 0 && index < m_Items.Count ) {
				Delete(m_Items[index]);
			}
		}

		/// <summary>
		/// Removes from the front until the list is empty, destroying each row's object as it goes.
		/// </summary>
		public void DeleteAll() {
			while( m_Items != null && m_Items.Count > 0 ) {
				UnityEngine.GameObject.DestroyImmediate(m_Items[0].Root);
				m_Items.RemoveAt(0);
			}
		}

		/// <summary>
		/// Trims the list to its first index rows; each pass removes the element at index, so later
		/// rows shift down into it. With 5 rows and index 3, rows 3 and 4 are destroyed.
		/// </summary>
		public void DeleteIndexOrLater( int index ) {
			if( m_Items != null ) {
				while( m_Items.Count > index ) {
					UnityEngine.GameObject.DestroyImmediate(m_Items[index].Root);
					m_Items.RemoveAt(index);
				}
			}
		}

		/// <summary>
		/// Turns on the highlight of the row at index and turns it off on all others; an
		/// out-of-range value such as -1 clears every highlight.
		/// </summary>
		public void Select( int index ) {
			for( int i=0; i<m_Items.Count; i++ ) {
				m_Items[i].SetSelectActive( i == index );
			}
		}

		public void ResetScrollPos() {
			if( m_ScrollView != null ) m_ScrollView.ResetPosition();
		}

		public void Reposition() {
			if( m_Grid != null ) m_Grid.Reposition();
		}
		
		public UIItem[] GetItems() {
			return m_Items.ToArray();
		}

		public UIItem GetItem( int index ) {
			if( 0 <= index && index < m_Items.Count ) {
				return m_Items[index];
			}
			return null;
		}

		/// <summary>
		/// One list row. It caches its child objects by name and remembers the mail id and status
		/// it was last filled from, which Refresh compares against fresh data to detect changes.
		/// </summary>
		public class UIItem {

			private GameObject m_Root;

			private long m_MailId;

			private UILabel m_Title;
			private UILabel m_Date;
			private GameObject m_Unread;
			private GameObject m_Read;

			private GameObject m_Select;

			private UISwitch m_Reward;

			private appNetworkElement.DataMail.Status m_Status;

			public UIItem( GameObject root ) {
				m_Root = root;

				m_Title = NGUIUtil.FindChildComponentAll<UILabel>(root, "Title", true);
				m_Date = NGUIUtil.FindChildComponentAll<UILabel>(root, "Date", true);
				m_Unread = NGUIUtil.FindChildAll(root, "Unread", true);
				m_Read = NGUIUtil.FindChildAll(root, "Read", true);
				m_Select = NGUIUtil.FindChildAll(root, "Select", true);

				m_Reward = new UISwitch(NGUIUtil.FindChildAll(root, "Reward", true));
			}

			public GameObject Root {
				get { return m_Root; }
			}

			public void Activate() {
				if( m_Root != null ) m_Root.SetActive( true );
			}

			public void Deactivate() {
				if( m_Root != null ) m_Root.SetActive( false );
			}

			/// <summary>
			/// The date text comes from the time elapsed since create_at. The reward switch is
			/// shown only for mails that have a reward.
			/// </summary>
			public void SetUIParam( appNetworkElement.DataMail data ) {
				SetMailId(data.id);
				SetTitle(data.title);
				SetDate(appUIUtil.ConvTimeAgoToString(appNetworkUtil.GetDifTime(data.create_at), false));
				if(data.has_reward == false) {
					SetRewardActive(false);
				} else {
					SetRewardActive(true);
					SetRewardOnOff(data.status != appNetworkElement.DataMail.Status.RECEIVED);
				}
				// Both reward calls drive the same switch, so its final state comes from this
				// call: On while the status is SENT and Off otherwise.
				SetRewardState( data.status == appNetworkElement.DataMail.Status.SENT );

				// Only SENT and RECEIVED set the read markers; any other status leaves them as the
				// previous data on this reused row set them.
				switch( data.status ) {
				case appNetworkElement.DataMail.Status.SENT:
					SetUnread();
					break;
				case appNetworkElement.DataMail.Status.RECEIVED:
					SetRead();
					break;
				}

				// The status is kept so that Refresh can notice a status change on a row it
				// reuses.
				m_Status = data.status;
			}

			public void SetMailId( long id ) {
				m_MailId = id;
			}

			public void SetTitle( string title ) {
				if( m_Title != null ) m_Title.text = title;
			}

			public void SetDate( string text ) {
				if( m_Date != null ) m_Date.text = text;
			}

			public void SetUnread() {
				if( m_Unread != null ) m_Unread.SetActive(true);
				if( m_Read != null ) m_Read.SetActive(false);
			}

			public void SetRead() {
				if( m_Unread != null ) m_Unread.SetActive(false);
				if( m_Read != null ) m_Read.SetActive(true);
			}

			public void SetSelectActive( bool isActive ) {
				if( m_Select != null ) m_Select.SetActive( isActive );
			}

			public void SetRewardActive( bool isActive ) {
				if( m_Reward != null ) m_Reward.SetRootActive( isActive );
			}

			public void SetRewardOnOff( bool isOn ) {
				if( m_Reward != null ) {
					if( isOn ) {
						m_Reward.On();
					} else {
						m_Reward.Off();
					}
				}
			}

			public void SetRewardState( bool isEnable ) {
				if( m_Reward != null ) {
					if( isEnable ) {
						m_Reward.On();
					} else {
						m_Reward.Off();
					}
				}
			}

			public long GetId() {
				return m_MailId;
			}

			public appNetworkElement.DataMail.Status GetDataStatus() {
				return m_Status;
			}

			/// <summary>
			/// Shows one of its "On" and "Off" children and hides the other, skipping any that are
			/// missing; SetRootActive shows or hides the whole switch.
			/// </summary>
			private class UISwitch {

				private GameObject root;
				private GameObject on;
				private GameObject off;

				public UISwitch( GameObject in_root ) {
					root = in_root;
					on = NGUIUtil.FindChildAll(in_root, "On", true);
					off = NGUIUtil.FindChildAll(in_root, "Off", true);
				}

				public void SetRootActive( bool isActive ) {
					if( root != null ) root.SetActive( isActive );
				}

				public void On() {
					if( on != null ) on.SetActive(true);
					if( off != null ) off.SetActive(false);
				}

				public void Off() {
					if( on != null ) on.SetActive(false);
					if( off != null ) off.SetActive(true);
				}
			}
		}
	}

	/// <summary>
	/// Body panel for the selected mail. Open and Close play the tween groups found by
	/// NGUITweenList, and IsOpened and IsClosed report done once every tween in the matching group
	/// has disabled itself. m_CurrentId holds the id of the shown mail, which is the id the delete
	/// and receive requests send.
	/// </summary>
	private class UIMailBody {

		private const int TWEEN_GROUP_OPEN = 20;
		private const int TWEEN_GROUP_CLOSE = 21;

		private GameObject m_Root;
		private UIWidget m_RootWidget;

		private UILabel m_Message;
		private GameObject m_BtnDelete;
		private GameObject m_BtnRecieve;

		private NGUITweenList m_Tweens;
		private UIGrid[] m_Grids;

		private long m_CurrentId;

		public UIMailBody( GameObject root ) {
			m_Root = root;
			if( m_Root != null ) {
				m_RootWidget = m_Root.GetComponent<UIWidget>();
				m_Message = NGUIUtil.FindChildComponentAll<UILabel>( m_Root, "Message", true );
				m_BtnDelete = NGUIUtil.FindChildAll( m_Root, "Btn_Delete", true );
				m_BtnRecieve = NGUIUtil.FindChildAll( m_Root, "Btn_Recieve", true );

				m_Tweens = new NGUITweenList();
				m_Tweens.Initialize( m_Root );

				// Grids are cached including inactive ones, so ButtonsReposition can re-lay out
				// the buttons after their visibility changes.
				m_Grids = m_Root.GetComponentsInChildren<UIGrid>(true);
			}
		}

		public void SetActivate( bool isActive ) {
			if( m_Root != null ) m_Root.SetActive( isActive );
		}

		public void SetMessage( string msg ) {
			if( m_Message != null ) m_Message.text = msg;
		}

		public void SetIsDeleteEneble( bool isEnable ) {
			if( m_BtnDelete != null ) m_BtnDelete.SetActive( isEnable );
		}

		public void SetIsRecieveEneble( bool isEnable ) {
			if( m_BtnRecieve != null ) m_BtnRecieve.SetActive( isEnable );
		}

		public void ButtonsReposition() {
			if( m_Grids != null ) {
				foreach( UIGrid grid in m_Grids ) grid.Reposition();
			}
		}

		public void SetId( long id ) {
			m_CurrentId = id;
		}

		public void Open() {
			if( m_Tweens != null ) {
				NGUITweenList.Group group = m_Tweens.GetGroup(TWEEN_GROUP_OPEN);
				if( group != null ) group.Play(true);
			}
		}

		public void Close() {
			if( m_Tweens != null ) {
				NGUITweenList.Group group = m_Tweens.GetGroup(TWEEN_GROUP_CLOSE);
				if( group != null ) group.Play(true);
			}
		}

		/// <summary>
		/// A missing tween list or group counts as already open, so states that wait on it can't
		/// stall; an empty group also returns true.
		/// </summary>
		public bool IsOpened() {
			if( m_Tweens == null ) return true;
			
			NGUITweenList.Group group = m_Tweens.GetGroup(TWEEN_GROUP_OPEN);
			if( group == null ) return true;

			bool ret = true;
			foreach( UITweener tween in group.tweens ) {
				ret &= !tween.enabled;
			}

			return ret;
		}

		public bool IsClosed() {
			if( m_Tweens == null ) return true;
			
			NGUITweenList.Group group = m_Tweens.GetGroup(TWEEN_GROUP_CLOSE);
			if( group == null ) return true;
			
			bool ret = true;
			foreach( UITweener tween in group.tweens ) {
				ret &= !tween.enabled;
			}
			
			return ret;
		}

		/// <summary>
		/// True when the root widget's alpha is zero or below. Used to skip the close animation for
		/// a body that is already invisible; false when there is no widget.
		/// </summary>
		public bool CheckAlphaIsClosed() {
			if( m_RootWidget != null && m_RootWidget.alpha <= 0f ) {
				return true;
			}

			return false;
		}

		public long GetId() {
			return m_CurrentId;
		}
	}

	private appUIButtonContainer m_BtnContainer;

	private appUiOpenCloseController m_OpenClose;

	private UIMail m_UI;

    /// <summary>
    /// Set by OnDeleteAll and OnDeleteOne so that the shared success handler picks the all-deleted
    /// or the one-deleted message.
    /// </summary>
    private bool m_IsAllDelete = false;

	private UIButton m_ButtonAllDelete;

	/// <summary>
	/// Whether the previous Refresh had any rows; the open/close controller is reset only when this
	/// flips from false to true.
	/// </summary>
	private bool m_PrevHasMail = false;

	/// <summary>
	/// Checked by the touch handlers. Set when a transition, dialog or request starts, and cleared
	/// by whichever state, dialog callback or network callback ends it.
	/// </summary>
	private bool m_IsBusy = false;

	/// <summary>
	/// m_SelectMail is the mail shown in the body, and m_NextMail is the one to show after the body
	/// closes. Both start as fresh instances, so their fields can be read before anything is
	/// selected; the code tests their id with IsValidServerId.
	/// </summary>
	private appNetworkElement.DataMail m_SelectMail = new appNetworkElement.DataMail();
	private appNetworkElement.DataMail m_NextMail = new appNetworkElement.DataMail();

	public appHomeMailView( string id ) : base(id) { }

	/// <summary>
	/// 初期化.
	/// </summary>
	public override void Initialize( sysViewController controller ) {
		// Registers the five touch handlers against TouchEvent ids and adds two extra states, each
		// with begin and main callbacks and no end callback.
		base.Initialize(controller);

		this.touchEvent.Initialize( (int)TouchEvent.MAX );
		this.touchEvent.SetProcess( (int)sysEventController.EventType.TOUCH, TouchEvent.RETURN, OnTouchReturn );
		this.touchEvent.SetProcess( (int)sysEventController.EventType.TOUCH, TouchEvent.MAIL, OnMail );
		this.touchEvent.SetProcess( (int)sysEventController.EventType.TOUCH, TouchEvent.ALL_DELETE, OnAllDelete );
		this.touchEvent.SetProcess( (int)sysEventController.EventType.TOUCH, TouchEvent.DELETE, OnDelete );
		this.touchEvent.SetProcess( (int)sysEventController.EventType.TOUCH, TouchEvent.RECIEVE, OnRecieve );

		// Both body states end by requesting "main", which returns control to the base view's main
		// state.
		m_State.AddState( "bodyOpen",	StateBodyOpen_Begin, 	StateBodyOpen_Main, 	null );
		m_State.AddState( "bodyClose",	StateBodyClose_Begin,	StateBodyClose_Main,	null );
	}


	/// <summary>
	/// Called from StateLoad_End once m_BtnContainer exists. It builds the wrappers and the first
	/// list, then binds the fixed buttons.
	/// </summary>
	private void Setup() {
		appNetworkElement.DataMail[] mails = appPlayerPrefs.mailDatas;
		ObjectsSetup(mails);
		BindEvent();
	}

	private void CreateClone(int num) {
		GameObject origin = NGUIUtil.FindChildAll(m_BtnContainer.RootObject, "Mail", true);
		if( origin != null ) {
			GameObject[] clones = appUIUtil.DuplicateObject(origin, num);
			for( int i=0; i<clones.Length; ++i ) {
				clones[i].name = "Mail" + (i+1).ToString("00");
				clones[i].transform.localPosition = Vector3.down * i;
			}
		}
	}

	private void ObjectsSetup( appNetworkElement.DataMail[] mails ) {
		m_UI = new UIMail(m_BtnContainer.RootObject);

		// Passing true builds the rows without running ResetSelectMail; StateOpen_Begin selects
		// the first row later.
		Refresh(true);
	}

	/// <summary>
	/// Only the fixed buttons are bound here; each mail row is bound in Refresh when it is created,
	/// together with its index.
	/// </summary>
	private void BindEvent() {
		m_BtnContainer.BindButtonToEvent( "Btn_Return", TouchEvent.RETURN );
		m_BtnContainer.BindButtonToEvent( "Btn_AllDelete", TouchEvent.ALL_DELETE );
		m_BtnContainer.BindButtonToEvent( "Btn_Delete", TouchEvent.DELETE );
		m_BtnContainer.BindButtonToEvent( "Btn_Recieve", TouchEvent.RECIEVE );
	}

	/// <summary>
	/// 解放.
	/// </summary>
	public override void Release()
	{
		if( m_BtnContainer != null ) {
			m_BtnContainer.Release();
			m_BtnContainer = null;
		}
		
		base.Release();
	}

	/// <summary>
	/// 読込Beginステートの開始イベント.
	/// </summary>
	protected override void StateLoad_Begin( sysStateMachine state ) {
		// IDでリソースを非同期で読み込み開始.
		m_Requests.Add( GetId(), appAsset.loader.LoadBuiltin( true, RESOURCE_PATH ) );
	}

	/// <summary>
	/// 読込Endステートの開始イベント.
	/// </summary>
	protected override void StateLoad_End( sysStateMachine state ) {
		// m_OpenClose and m_ButtonAllDelete must exist before Setup, because Refresh calls the
		// controller and updates the button.
		sysAssetLoader.RequestInfo request = m_Requests.Get(GetId());
		if( request != null ) {
			// リクエストの情報をもとにコンテナを作ります.
			m_BtnContainer = appUIUtil.SetupButtonContainer( request, GetId() );

			m_OpenClose = new appUiOpenCloseController();
			m_OpenClose.Initialize(m_BtnContainer.RootObject);

			m_ButtonAllDelete = NGUIUtil.FindChildComponentAll<UIButton>(m_BtnContainer.RootObject, "Btn_AllDelete", true);

			// オブジェクトのセットアップ開始.
			Setup();

			// 一度閉じる
			m_BtnContainer.RootObject.SetActive( false );
		}
	}

	/// <summary>
	/// 開くBeginステートの開始イベント.
	/// </summary>
	protected override void StateOpen_Begin( sysStateMachine state ) {
		// Each time the view opens, the first row is selected and the body is filled from its
		// cached data; SetMailBody may start an automatic receive for an unread mail without a
		// reward.
		UIMailList.UIItem listMail = (m_UI != null && m_UI.MailList != null) ? m_UI.MailList.GetItem(0) : null;
		if( listMail != null ) {
			appNetworkElement.DataMail mM = FindDataMail(listMail.GetId());
			if( appNetworkUtil.IsValidServerId(mM.id) ) {
				m_UI.MailList.Select(0);
				SetMailBody(mM);
				m_SelectMail = mM;
			}
		}

		// The body animation starts together with the panel animation; m_IsBusy stays true until
		// StateOpen_Main sees both finished.
		if( m_UI.MailBody != null ) m_UI.MailBody.Open();

		// ボタンを開く
		m_BtnContainer.RootObject.SetActive( true );

		// 展開開始
		m_OpenClose.Open();

		m_IsBusy = true;
	}

	/// <summary>
	/// 開くMainステートの開始イベント.
	/// </summary>
	protected override void StateOpen_Main( sysStateMachine state ) {

		if( m_OpenClose.IsOpened ) {

			appHomeMailView.UIMailBody uiMailBody = (m_UI != null) ? m_UI.MailBody : null;
			
			// Moves on once the body has finished its open tweens, doesn't exist, or holds no
			// valid mail id.
			if(uiMailBody == null || uiMailBody.IsOpened() || ( appNetworkUtil.IsValidServerId(uiMailBody.GetId()) == false )) {
				// 展開完了したら操作できるようにしておく.
				m_IsBusy = false;

				// Mainステートへ.
				state.RequestState( "main" );
			}
		}
	}

	/// <summary>
	/// 開くEndステートの開始イベント.
	/// </summary>
	protected override void StateOpen_End( sysStateMachine state ) {
		// オープン終了.
		m_OpenEnd = true;
	}

	/// <summary>
	/// 閉じるBeginステートの開始イベント.
	/// </summary>
	protected override void StateClose_Begin( sysStateMachine state ) {
		// 収縮開始
		m_OpenClose.Close();
	}

	/// <summary>
	/// 閉じるMainステートの開始イベント.
	/// </summary>
	protected override void StateClose_Main( sysStateMachine state ) {
		// Waits for the close animation before going idle; StateClose_End then hides the root.
		if( m_OpenClose.IsClosed ) {
			state.RequestState( "idle" );
		}
	}

	/// <summary>
	/// 閉じるEndステートの開始イベント.
	/// </summary>
	protected override void StateClose_End( sysStateMachine state ) {
		// クローズ終了.
		m_CloseEnd = true;

		// 一度閉じる
		m_BtnContainer.RootObject.SetActive( false );
	}

	private void StateBodyOpen_Begin( sysStateMachine state ) {
		// メール本編を開く
		m_UI.MailBody.Open();
	}

	private void StateBodyOpen_Main( sysStateMachine state ) {
		// Input is unblocked only after the body's open tweens have all finished.
		if( m_UI.MailBody.IsOpened() ) {
			// 操作できるようにしておく
			m_IsBusy = false;

			state.RequestState( "main" );
		}
	}

	private void StateBodyClose_Begin( sysStateMachine state ) {
		// Blocks input before the animation, so no other row tap can replace m_NextMail while the
		// swap is pending.
		m_IsBusy = true;

		// メール本編を閉じる
		if(!(m_UI.MailBody.CheckAlphaIsClosed())) {
			m_UI.MailBody.Close();
		}
	}

	private void StateBodyClose_Main( sysStateMachine state ) {
		// Either test ends the wait, so a body that was already transparent moves on without
		// waiting for tweens that never started.
		if( m_UI.MailBody.CheckAlphaIsClosed() || m_UI.MailBody.IsClosed() ) {
			//メール情報の入れ替え
			m_SelectMail = m_NextMail;
			// With a valid id the body is filled and reopened; an invalid id, as left by
			// ResetSelectMail, goes straight back to "main" with an empty body.
			if( appNetworkUtil.IsValidServerId(m_SelectMail.id) ) {
				// 値適用
				SetMailBody(m_SelectMail);

				// オープンステートに飛ばす
				state.RequestState( "bodyOpen" );
			} else {
				state.RequestState( "main" );
			}
		}
	}

	/// <summary>
	/// 入力イベント処理.
	/// </summary>
	protected override bool OnTouchReturn( sysEventController.Message msg ) {
		// Ignored while busy; this handler and the other touch handlers always return false.
		if( m_IsBusy ) return false;

		appSoundManager.instance.PlaySE("btnBack");

		// 戻る.
		viewController.Pop();

		return false;
	}

	private bool OnMail( sysEventController.Message msg ) {
		if( m_IsBusy ) return false;

		sysValue value;
		// "index" is the value bound to the row in Refresh when the row was created.
		if( msg.valueList.TryGetField( "index", out value ) ) {

			int index = value.v_int;
			// -1 means no row exists at that index; tapping the mail that is already selected does
			// nothing.
			long id = -1;
			UIMailList.UIItem item = m_UI.MailList.GetItem(index);
			if( item != null ) id = item.GetId();

			if( id != -1 ) {
				if( m_SelectMail.id != id ) {
					appSoundManager.instance.PlaySE("btnNext");

					m_IsBusy = true;
					m_NextMail = FindDataMail(id);
					// The highlight moves at once, while the body content changes only after
					// bodyClose finishes.
					m_UI.MailList.Select(index);
					m_State.RequestState("bodyClose");
				}
			}
		}

		return false;
	}

	/// <summary>
	/// Asks for confirmation first: the left callback runs OnDeleteAll, and the right callback only
	/// clears m_IsBusy, which stays set while the dialog is up.
	/// </summary>
	private bool OnAllDelete( sysEventController.Message msg ) {
		if( m_IsBusy ) return false;

		appSoundManager.instance.PlaySE("btnNext");

		m_IsBusy = true;

		appCommonWindowView commonWindow =	new appCommonWindowView( "allDeleteConfirm",
		                                                             appCommonWindowView.WindowType.DOUBLE,
		                                                             false);
		if( commonWindow != null ) {
			appMessageParam.MessageSet paramsUI = appMessageParam.GetMessageSet( appMessageParam.Category.UI, "HomeTop", "Mail" );
			if( paramsUI != null ) {
				commonWindow.SetTitle( paramsUI.GetString("deleteAllTitle") );
				commonWindow.SetMessage( paramsUI.GetString("deleteAllMsg") );
			}
			appMessageParam.MessageSet paramsYesNo = appLocalMessageParam.GetMessageSet( appLocalMessageParam.Category.COMMON, "System", "base" );
			if( paramsYesNo != null ) {

				commonWindow.SetButtonLabel( paramsYesNo.GetString("yes"), 0 );
				commonWindow.SetButtonLabel( paramsYesNo.GetString("no"), 1 );
			}
			commonWindow.SetOnDoubleLeft( OnDeleteAll );
			commonWindow.SetOnDoubleRight( () => { m_IsBusy = false; } );

			viewController.Push( commonWindow.GetId(), commonWindow );
		}

		return false;
	}

	private bool OnDelete( sysEventController.Message msg ) {
		if( m_IsBusy ) return false;

		appSoundManager.instance.PlaySE("btnNext");

		m_IsBusy = true;

		appCommonWindowView commonWindow =	new appCommonWindowView( "oneDeleteConfirm",
		                                                             appCommonWindowView.WindowType.DOUBLE,
		                                                             false);
		if( commonWindow != null ) {

			appMessageParam.MessageSet paramsUI = appMessageParam.GetMessageSet( appMessageParam.Category.UI, "HomeTop", "Mail" );
			if( paramsUI != null ) {
				commonWindow.SetTitle( paramsUI.GetString("deleteOneTitle") );
				commonWindow.SetMessage( paramsUI.GetString("deleteOneMsg") );
			}
			appMessageParam.MessageSet paramsYesNo = appLocalMessageParam.GetMessageSet( appLocalMessageParam.Category.COMMON, "System", "base" );
			if( paramsYesNo != null ) {
				
				commonWindow.SetButtonLabel( paramsYesNo.GetString("yes"), 0 );
				commonWindow.SetButtonLabel( paramsYesNo.GetString("no"), 1 );
			}
			commonWindow.SetOnDoubleLeft( OnDeleteOneCheck );
			commonWindow.SetOnDoubleRight( () => { m_IsBusy = false; } );

			viewController.Push( commonWindow.GetId(), commonWindow );
		}


		return false;
	}

	/// <summary>
	/// Deletes at once when the selected mail has no valid id, has no reward, or its reward was
	/// already received; an unread reward mail gets a second warning dialog before OnDeleteOne.
	/// </summary>
	private void OnDeleteOneCheck() {
		if( !appNetworkUtil.IsValidServerId(m_SelectMail.id) ) { OnDeleteOne(); return; }

		if( !m_SelectMail.has_reward || m_SelectMail.status == appNetworkElement.DataMail.Status.RECEIVED ) {
			OnDeleteOne();
			return;
		}

		//報酬あり・未受け取りの場合
		appCommonWindowView commonWindow =	new appCommonWindowView( "deleteConfirm",
		                                                             appCommonWindowView.WindowType.DOUBLE,
		                                                             false);
		if( commonWindow != null ) {
			string strTitle = string.Empty;
			string strMsg = string.Empty;
			string strYes = string.Empty;
			string strNo = string.Empty;

			appMessageParam.MessageSet paramsUI = appMessageParam.GetMessageSet( appMessageParam.Category.UI, "HomeTop", "Mail" );
			if( paramsUI != null ) {
				strTitle = paramsUI.GetString("deleteAlertTitle");
				strMsg = paramsUI.GetString("deleteAlertMsg");
			}
			appMessageParam.MessageSet paramsYesNo = appLocalMessageParam.GetMessageSet( appLocalMessageParam.Category.COMMON, "System", "base" );
			if( paramsYesNo != null ) {
				strYes = paramsYesNo.GetString("yes");
				strNo = paramsYesNo.GetString("no");
			}
			commonWindow.SetTitle( strTitle );
			commonWindow.SetMessage( strMsg );
			commonWindow.SetButtonLabel( strYes, 0 );
			commonWindow.SetButtonLabel( strNo, 1 );
			commonWindow.SetOnDoubleLeft( OnDeleteOne );
			commonWindow.SetOnDoubleRight( () => { m_IsBusy = false; } );

			viewController.Push( commonWindow.GetId(), commonWindow );
		}
	}

	/// <summary>
	/// Collects only RECEIVED mails, in the current cached order and up to MAIL_LIST_MAX ids; with
	/// 60 received mails the first 50 are sent. With none, it shows the all-deleted message and
	/// sends no request.
	/// </summary>
	private void OnDeleteAll() {
		appNetworkElement.DataMail[] dataMails = appPlayerPrefs.mailDatas;
		if( dataMails == null ) return;

		List<long> statusesIds = new List<long>();
		for( int i=0 ; i<dataMails.Length ; ++i ) {
			if( dataMails[i].status == appNetworkElement.DataMail.Status.RECEIVED ) {
                statusesIds.Add(dataMails[i].id);
                if( statusesIds.Count >= MAIL_LIST_MAX )
                    break;
			}
		}

		if( statusesIds.Count == 0 ) {
			appCommonWindowView commonWindow = new appCommonWindowView("deletedAllMails", appCommonWindowView.WindowType.SINGLE, false);
			if( commonWindow != null ) {
				string title = string.Empty;
				string msg = string.Empty;
				string ok = string.Empty;
				appMessageParam.MessageSet paramsUI = appMessageParam.GetMessageSet( appMessageParam.Category.UI, "HomeTop", "Mail" );
				if( paramsUI != null ) {
					title = paramsUI.GetString("deletedAllTitle");
					msg = paramsUI.GetString("deletedAllMsg");
				}
				ok = appLocalMessageParam.GetString( appLocalMessageParam.Category.COMMON, "System", "base", "ok" );

				commonWindow.SetTitle( title );
				commonWindow.SetMessage( msg );
				commonWindow.SetButtonLabel( ok, 0 );

				viewController.Push( commonWindow.GetId(), commonWindow );
			}
			return;
		}

		// One request marks all the collected mails DELETED; its callbacks are shared with single
		// delete, and m_IsAllDelete picks the text.
		appNetElm_MailSet_Statuses elm =new appNetElm_MailSet_Statuses(
			new appNetElm_MailSet_Statuses.Request {
				status = appNetworkElement.DataMail.Status.DELETED,
                user_mail_ids = statusesIds.ToArray()
			}
        );
		elm.OnSuccess = OnSetStatusSuccess;
		elm.OnErrBegin = OnSetStatusErrorBegin;
		elm.OnError = OnSetStatusError;
		appNetwork.instance.RequestAdd(elm);

		// The loading overlay is created only if none exists; OnInputDisable blocks input until
		// the success or error handler turns it back on.
		if( !NGUILoading.HasInstance() ) NGUILoading.Create("connecting", true);

		OnInputDisable();

		m_IsAllDelete = true;
	}

	private void OnDeleteOne() {
		// The id comes from the body, so this deletes whatever mail the body currently shows.
		long id = m_UI.MailBody.GetId();

		appNetElm_MailSet_Statuses elm = new appNetElm_MailSet_Statuses(
			new appNetElm_MailSet_Statuses.Request {
				user_mail_ids = new long[1]{ id },
				status = appNetworkElement.DataMail.Status.DELETED,
			}
		);
		elm.OnSuccess = OnSetStatusSuccess;
		elm.OnErrBegin = OnSetStatusErrorBegin;
		elm.OnError = OnSetStatusError;
		appNetwork.instance.RequestAdd(elm);

		if( !NGUILoading.HasInstance() ) NGUILoading.Create("connecting", true);

		OnInputDisable();

		m_IsAllDelete = false;
	}

	/// <summary>
	/// Replaces the cached player and mail data with the server response and saves them. Refresh
	/// waits until the result dialog is dismissed, but busy and input are restored right away.
	/// </summary>
	private void OnSetStatusSuccess( appNetworkElement elm ) {
		appNetElm_MailSet_Statuses.Response response = elm.GetResponse<appNetElm_MailSet_Statuses.Response>();
		if( response != null ) {
			//最新メール情報の受け取り
			appPlayerPrefs.playerData = response.user;
			appPlayerPrefs.mailDatas = response.user_mails;
			appPlayerPrefs.SavePlayer();
		}

		string title = string.Empty;
		string msg = string.Empty;
		string ok = appLocalMessageParam.GetString( appLocalMessageParam.Category.COMMON, "System", "base", "ok" );
		appMessageParam.MessageSet paramsUI = appMessageParam.GetMessageSet( appMessageParam.Category.UI, "HomeTop", "Mail" );

		if( paramsUI != null ) {
			if( m_IsAllDelete ) {
				title = paramsUI.GetString("deletedAllTitle");
				msg = paramsUI.GetString("deletedAllMsg");
			} else {
				title = paramsUI.GetString("deletedTitle");
				msg = paramsUI.GetString("deletedMsg");
			}
		}

		appCommonWindowView commonWindow = new appCommonWindowView("deletedMails", appCommonWindowView.WindowType.SINGLE, false);
		if( commonWindow != null ) {
			commonWindow.SetTitle( title );
			commonWindow.SetMessage( msg );
			commonWindow.SetButtonLabel( ok, 0 );
			commonWindow.SetOnSingle( () => { Refresh();} );

			viewController.Push( commonWindow.GetId(), commonWindow );
		}

		if( NGUILoading.HasInstance() ) NGUILoading.Destroy();

		m_IsBusy = false;
		OnInputEnable();

	}

	/// <summary>
	/// Removes the overlay when an error starts; OnSetStatusError then restores busy and input.
	/// </summary>
	private void OnSetStatusErrorBegin() {
		if( NGUILoading.HasInstance() ) NGUILoading.Destroy();
	}

	private void OnSetStatusError( appNetworkElement elm ) {
		m_IsBusy = false;
		OnInputEnable();
	}

	/// <summary>
	/// Returns early whenever a loading overlay exists, so no receive request starts while one is
	/// shown.
	/// </summary>
	private bool OnRecieve( sysEventController.Message msg ) {
		if( NGUILoading.HasInstance() ) return false;

		bool isB = false;
		// A null message marks the internal call from SetMailBody; that path skips the busy check
		// and the sound.
		if( msg == null ) { isB = true; }

		if( m_IsBusy && !isB ) return false;

		if( !isB ) appSoundManager.instance.PlaySE("btnNext");

		m_IsBusy = true;

		long id = m_UI.MailBody.GetId();

		appNetElm_MailSet_Statuses elm = new appNetElm_MailSet_Statuses(
			new appNetElm_MailSet_Statuses.Request {
				user_mail_ids = new long[1]{ id },
				status = appNetworkElement.DataMail.Status.RECEIVED,
			}
		);
		elm.OnSuccess = OnRecieveSuccess;
		elm.OnErrBegin = OnRecieveErrorBegin;
		elm.OnError = OnRecieveError;
		appNetwork.instance.RequestAdd(elm);

		if( !NGUILoading.HasInstance() ) NGUILoading.Create("connecting", true);

		OnInputDisable();

		return false;
	}

	/// <summary>
	/// Saves the server's data as on delete. A reward mail gets a result dialog and refreshes when
	/// it is dismissed; otherwise the list refreshes at once with keepSelects.
	/// </summary>
	private void OnRecieveSuccess( appNetworkElement elm ) {
		appNetElm_MailSet_Statuses.Response response = elm.GetResponse<appNetElm_MailSet_Statuses.Response>();

		if( response != null ) {
			//アプリ内情報の更新
			appPlayerPrefs.playerData = response.user;
			appPlayerPrefs.mailDatas = response.user_mails;
			appPlayerPrefs.SavePlayer();
		}

		if( m_SelectMail.has_reward ) {

			appCommonWindowView commonWindow = new appCommonWindowView("receiveSuccess", appCommonWindowView.WindowType.SINGLE, false);
			if( commonWindow != null ) {
				string title = string.Empty;
				string msg = string.Empty;
				string ok = string.Empty;
				appMessageParam.MessageSet paramsUI = appMessageParam.GetMessageSet( appMessageParam.Category.UI, "HomeTop", "Mail" );
				if( paramsUI != null ) {
					title = paramsUI.GetString("receivedTitle");
					msg = paramsUI.GetString("receivedMsg");
				}
				ok = appLocalMessageParam.GetString( appLocalMessageParam.Category.COMMON, "System", "base", "ok" );

				commonWindow.SetTitle( title );
				commonWindow.SetMessage( msg );
				commonWindow.SetButtonLabel( ok, 0 );
				commonWindow.SetOnSingle( () => { Refresh(); m_IsBusy = false;} );

				viewController.Push( commonWindow.GetId(), commonWindow );
			}
		} else {
			//リスト側の表示を更新する
			Refresh(false, true);
		}

		if( NGUILoading.HasInstance() ) NGUILoading.Destroy();
		OnInputEnable();

		m_IsBusy = false;

	}

	private void OnRecieveErrorBegin() {
		if( NGUILoading.HasInstance() ) NGUILoading.Destroy();
	}

	private void OnRecieveError( appNetworkElement elm ) {
		OnInputEnable();
		m_IsBusy = false;
	}

	/// <summary>
	/// Fills the body from one mail. It is called from StateOpen_Begin and StateBodyClose_Main, so
	/// it can run during an animation.
	/// </summary>
	private void SetMailBody( appNetworkElement.DataMail mail ) {
		bool isMailBody = true;
		appHomeMailView.UIMailBody uiMail = (m_UI != null && m_UI.MailBody != null) ? m_UI.MailBody : null;
		if( uiMail != null ) {
			m_UI.MailBody.SetId( mail.id );
			m_UI.MailBody.SetMessage( mail.message );

			//　受け取れるメールの場合
			bool isReset = ( mail.status == appNetworkElement.DataMail.Status.SENT && mail.has_reward ) ;
			m_UI.MailBody.SetIsRecieveEneble( isReset == isMailBody );
			m_UI.MailBody.SetIsDeleteEneble( !isReset );

			m_UI.MailBody.ButtonsReposition();
		}

		//報酬付きでない未受け取りメールは自動で受け取りに
		bool isRecieve = (!mail.has_reward && mail.status == appNetworkElement.DataMail.Status.SENT);
		if( isRecieve ) { OnRecieve(null); }
	}

	private appNetworkElement.DataMail FindDataMail( long id ) {
		appNetworkElement.DataMail[] mails = appPlayerPrefs.mailDatas;
		// Linear search of the cached array by id; Array.Find returns the type's default when no
		// mail matches.
		return Array.Find(mails, delegate(appNetworkElement.DataMail m) { return ( id == m.id ); } );
	}

	/// <summary>
	/// メールリストを更新する
	/// </summary>
	private void Refresh() { Refresh(false, false); }
	private void Refresh( bool dontSelect ) { Refresh( dontSelect, false ); }
	/// <summary>
	/// メールリストを更新する
	/// </summary>
	private void Refresh( bool dontSelect, bool keepSelects ) {
		// Sorts the fetched array in place by ascending status value, then newest create_at first,
		// then ascending id.
		appNetworkElement.DataMail[] mails = appPlayerPrefs.mailDatas;

		if( ( mails != null ) && ( 1 < mails.Length ) ) {

			Array.Sort(mails, ( x, y ) => {

				int xStatus = (int)x.status;
				int yStatus = (int)y.status;
				if( keepSelects ) {
					// With keepSelects, the selected mail gets status -1, so it sorts ahead of
					// every mail whose status value is above -1.
					if( x.id == m_SelectMail.id ) xStatus = -1;
					if( y.id == m_SelectMail.id ) yStatus = -1;
				}

				int result = xStatus - yStatus;//ステータスのキューのチェックを先にして、その後に日付、それがダメならidで比較　
				
				if( result == 0 ) {

					// With equal status, create_at values 100 and 200 give 200 - 100 = 100 for x =
					// 100, which places x after y, so the newer mail comes first.
					result = (int)( y.create_at - x.create_at );
					if( result == 0 ) result = (int)( x.id - y.id );
				}
				
				return result;
			} );
		}

		// Reuses existing rows by position and rewrites each one from the sorted data. isRefresh
		// records any change of id or status at a position, any added row and any removed row.
		// haveMail records whether any listed mail is RECEIVED.
		UIMailList.UIItem[] oldMails = m_UI.MailList.GetItems();
		bool isRefresh = false;
		bool haveMail = false;

		if( mails != null ) {
			int i = 0;
			for( ; i<mails.Length ; ++i ) {
				if( i > MAIL_LIST_MAX ) break;

				if( ( oldMails != null ) && ( i < oldMails.Length ) ) {
					if( ( mails[i].id != oldMails[i].GetId() ) ||
					   ( mails[i].status != oldMails[i].GetDataStatus() ) ) {
						isRefresh = true;
					}
					if( !haveMail ) {
						if( mails[i].status == appNetworkElement.DataMail.Status.RECEIVED ) {
							haveMail = true;
						}
					}
					oldMails[i].SetUIParam(mails[i]);

					//---選択判定
					bool isSelected = false;
					if( oldMails[i].GetId() == m_SelectMail.id ) {
						isSelected = true;
					}

					oldMails[i].SetSelectActive(isSelected);

				} else {
					isRefresh = true;
					// A new row is bound to the MAIL event with its index only when it is created;
					// reused rows keep their earlier index, which still matches their position.
					UIMailList.UIItem item = m_UI.MailList.Add();
					if( item != null ) {
						item.SetUIParam(mails[i]);

						//---選択判定
						bool isSelected = false;
						if( item.GetId() == m_SelectMail.id ) {
							isSelected = true;
						}

						item.SetSelectActive(isSelected);
						if( !haveMail ) {
							if( item.GetDataStatus() == appNetworkElement.DataMail.Status.RECEIVED ) {
								haveMail = true;
							}
						}
						UIButton uiButton = (item.Root.GetComponent<UIButton>());
						if( uiButton != null ) {
							UIButtonViewMessage uiMessage = m_BtnContainer.BindButtonToEvent( uiButton, TouchEvent.MAIL );
							if( uiMessage != null ) uiMessage.values.SetField("index", i);
						}
					}
				}
			}
			
			// Removes surplus rows: with 8 rows and 5 mails, rows 5 to 7 are destroyed.
			if( ( oldMails != null ) && ( i < oldMails.Length ) ) {
				isRefresh = true;
				m_UI.MailList.DeleteIndexOrLater(i);
			}
		} else {
			// With no mail data, every row is removed.
			m_UI.MailList.DeleteAll();
			isRefresh = true;
		}

		//-----更新があったら選択を外してnextも最新に更新

		// メール最新取得
		oldMails = m_UI.MailList.GetItems();

		int mailCount = 0;
		//最新の総数の取得
		if( oldMails != null ) {
			// The selection is reset only when the caller allows it and either keepSelects is set
			// or the list changed.
			if( !dontSelect ) {
				if( keepSelects || isRefresh ) {
					ResetSelectMail();
				}
			}

			// The shown count is clamped to MAIL_LIST_MAX.
			if( oldMails.Length >= MAIL_LIST_MAX ) {
				mailCount = MAIL_LIST_MAX;
			} else {
				mailCount = oldMails.Length;
			}
		}
		m_UI.SetPossessValue(mailCount);
		m_UI.SetPossessMax(MAIL_LIST_MAX);

		bool isMailHave = (mailCount > 0);
		// The body is hidden whenever there are no rows.
		m_UI.MailBody.SetActivate(isMailHave);

		//全削除できるか

		if( m_ButtonAllDelete != null ) {
			// Delete-all is enabled only when rows exist and at least one listed mail is RECEIVED;
			// the property is written only when the value changes.
			if( m_ButtonAllDelete.isEnabled != (isMailHave && haveMail) ) {
				m_ButtonAllDelete.isEnabled = isMailHave && haveMail;
			}
		}

        //　メールがあるなしで開閉が変わるなら開き方を変える
        if ( isMailHave ) {
			// The controller is reset and reopened only on the change from empty to non-empty; an
			// empty list reopens it on every refresh.
			if( m_PrevHasMail != isMailHave ) {
				m_OpenClose.Reset(NONE_ANIM_OPEN);
				m_OpenClose.Open(NONE_ANIM_CLOSE);
			}
		} else {
			m_OpenClose.Open(NONE_ANIM_OPEN);
		}

		m_PrevHasMail = isMailHave;

		appPlayerPrefs.CheckNewCharaToCollection();
	}

	/// <summary>
	/// 選択メールをリセットする
	/// </summary>
	private void ResetSelectMail() {
		// If the top mail is RECEIVED or has a reward, it is selected and swapped in through
		// bodyClose. Otherwise, which means an unread mail without a reward, the selection is
		// cleared, both mail fields are reset and the body is closed.
		appNetworkElement.DataMail[] mails = appPlayerPrefs.mailDatas;

		if( mails != null && mails.Length > 0 ) {

			if( (mails[0].status == appNetworkElement.DataMail.Status.RECEIVED) || mails[0].has_reward ) {
				m_UI.MailList.Select(0);
				
				//情報入れ替え
				m_NextMail = mails[0];
				m_State.RequestState("bodyClose");
			} else {
				m_UI.MailList.Select(-1);
				m_SelectMail = new appNetworkElement.DataMail();
				m_NextMail = new appNetworkElement.DataMail();
				m_UI.MailBody.Close();
			}
		}

		// The scroll position is reset in every case, including when the data is empty.
		m_UI.MailList.ResetScrollPos();
	}
}
