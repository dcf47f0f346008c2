/*
 * A selection screen for picking a buddy (a helper player) before a quest. Loading runs as a
 * staged state machine: it optionally refreshes the friend list from the server, loads the panel
 * prefab, and builds or refetches the static buddy list through GetBuddyList and CallBuddyApi. It
 * then clones one "FriendNN" slot per buddy, fills each slot, and binds tap and hold events. The
 * open and close states drive tweens. Tapping a slot stores the chosen buddy in appHomeParams and
 * pops the view. Holding a slot, or tapping its character icon, pushes a status view. The static
 * list persists between openings until UpdateBuddyDispCount marks it as displayed and clears it.
 */
using UnityEngine;
using System.Collections.Generic;

public class appHomeQuestFriendSelectView : sysViewBase
{
	/// <summary>
	/// Prefab loaded in StateLoad_Begin and fetched again in StateLoad_Main case 5 under this
	/// view's id.
	/// </summary>
	private readonly string RESOURCE_PATH = "Prefabs/UI/Quest/Panel_QuestFriendSelect.prefab";

	private enum TouchEvent
	{
		RETURN = 0,
		SHOW_STATUS,
		SELECT_FRIEND,
		/// <summary>
		/// MAX sizes the touch event table in Initialize, so new events must be added before it.
		/// </summary>
		MAX
	}

	private appUIButtonContainer m_BtnContainer;

	private appUiOpenCloseController m_OpenClose;

	private UIFriendSelect	m_UI;
	/// <summary>
	/// Static, so the chosen buddies stay shared between openings of this view. A null value here
	/// means the list must be rebuilt. Slot i on screen, "Friend" + (i + 1) formatted as two
	/// digits, always corresponds to entry i.
	/// </summary>
	private static appPlayerPrefs.BuddyInfo[] m_BuddyList = null;
	private UIPanel m_Panel;
	//=========================================================================
	// Member Method
	//=========================================================================
	/*
	 * @brief コンストラクタ
	 */
	public appHomeQuestFriendSelectView(string id)
		: base (id)
	{
	}
	/// <summary>
	/// 初期化.
	/// </summary>
	/// <param name="controller">コントローラー.</param>
	public override void Initialize(sysViewController controller)
	{
		base.Initialize (controller);
		// The table must be sized before SetProcess registers handlers by event index.
		this.touchEvent.Initialize ((int)TouchEvent.MAX);

		this.touchEvent.SetProcess (0, TouchEvent.RETURN, this.OnTouchReturn);
		this.touchEvent.SetProcess (0, TouchEvent.SHOW_STATUS, this.OnShowStatus);
		this.touchEvent.SetProcess (0, TouchEvent.SELECT_FRIEND, this.OnSelectFriend);
	}

	/// <summary>
	/// 初期化.
	/// </summary>
	/// <param name="root">ルート.</param>
	private void ObjectsInitialize(GameObject root)
	{
		//==========================================
		// 複製.
		//------------------------------------------
		CloneObjects(root);

		//==========================================
		// UI.
		//------------------------------------------
		this.m_UI = new UIFriendSelect(root);

		// Kept so that StateOpen_End can invalidate the panel after the open tweens finish.
		this.m_Panel = root.GetComponent<UIPanel>();

		//==========================================
		// 設定.
		//------------------------------------------
		for(int i = 0; m_BuddyList != null && i < m_BuddyList.Length; ++i)
		{
			var friendInfo = this.m_UI.GetFriendInfo( i );
			if( friendInfo == null )
			{
				// There are fewer slots than buddies, so entries without a slot are skipped.
				continue;
			}
			var buddyInfo = m_BuddyList[i];
			if( buddyInfo == null )
			{
				continue;
			}
			if(!appNetworkUtil.IsValidServerId(buddyInfo.data.friend_user.leader_user_char.char_id))
			{
				// The slot is hidden when the leader character id is not a valid server id. The
				// grids repositioned below then close the gap it leaves.
				friendInfo.SetActive( false );
				continue;
			}

			friendInfo.Setup( buddyInfo );
		}

		//==========================================
		// リポジション.
		//------------------------------------------
		UIGrid[] grids = root.GetComponentsInChildren<UIGrid>(true);
		// Runs a second time, after slots may have been hidden, so the layout reflects only the
		// visible ones.
		foreach(var grid in grids) {
			grid.Reposition();
		}

		//==========================================
		// イベント登録.
		//------------------------------------------
		this.BindEvent(m_BtnContainer.RootObject);
	}

	/// <summary>
	/// オブジェクトの複製
	/// </summary>
	/// <param name="root">ルート.</param>
	private void CloneObjects(GameObject root)
	{
		//==========================================
		// キャラアイコン.
		//------------------------------------------
		int num = m_BuddyList != null ? m_BuddyList.Length : 0;
		// "Friend" is the template slot. The copies are named Friend01, Friend02 and so on, which
		// is the name pattern UIFriendSelect and BindEvent search for. For example, i = 0 gives
		// "Friend01" and i = 9 gives "Friend10".
		GameObject chara = NGUIUtil.FindChildAll(root, "Friend", true);
		if(chara != null)
		{
			GameObject[] charaClone = appUIUtil.DuplicateObject(chara, num);
			for(int i = 0; charaClone != null && i < charaClone.Length; i++)
			{
				charaClone[i].name = "Friend" + (i + 1).ToString("00");
				// This gives each copy a distinct starting position. The grid Reposition below
				// then sets the actual layout.
				charaClone[i].transform.localPosition = Vector3.down * i;
			}
		}

		UIGrid[] grids = root.GetComponentsInChildren<UIGrid>(true);
		foreach(var grid in grids) {
			grid.Reposition();
		}
	}

	private void BindEvent(GameObject root)
	{
		// Entries whose slot button cannot be found are skipped silently, so they get no events.
		this.m_BtnContainer.BindButtonToEvent("Btn_Return", TouchEvent.RETURN);

		for(int i = 0; m_BuddyList != null && i < m_BuddyList.Length; ++i)
		{
			appPlayerPrefs.BuddyInfo buddyInfo = m_BuddyList[i];
			if( buddyInfo == null )
			{
				continue;
			}
			UIButton uiButton = NGUIUtil.FindChildComponentAll<UIButton>(root, "Friend" + (i + 1).ToString("00"), true);
			if(uiButton == null)
			{
				continue;
			}

			// A tap on the whole slot selects the buddy, and a hold opens the status view. The
			// friend id travels as a string under "id", which OnSelectFriend and OnShowStatus
			// parse back with long.TryParse.
			NGUIButtonHoldExtention param = m_BtnContainer.BindHoldButtonToEvent(uiButton, TouchEvent.SELECT_FRIEND);
			if(param != null)
			{
				param.values.SetField( "id", buddyInfo.data.friend_user.id.ToString() );
				param.SetHoldEvent(GetId(), TouchEvent.SHOW_STATUS);
			}

			UIButton charaIcon = NGUIUtil.FindChildComponentAll<UIButton>(uiButton.gameObject, "CharaButton", true);
			if(charaIcon != null)
			{
				// The character icon inside the slot opens the status view on both tap and hold,
				// so it never selects the buddy.
				param = m_BtnContainer.BindHoldButtonToEvent(charaIcon, TouchEvent.SHOW_STATUS);
				if(param != null)
				{
					param.values.SetField( "id", buddyInfo.data.friend_user.id.ToString());
					param.SetHoldEvent(GetId(), TouchEvent.SHOW_STATUS);
				}
			}
		}
	}
	/// <summary>
	/// 開放
	/// </summary>
	public override void Release()
	{
		//==========================================
		// UIの破棄
		//------------------------------------------
		if(this.m_BtnContainer != null) {
			// Only the button container is released here; the UI wrappers are dropped along with
			// the view.
			this.m_BtnContainer.Release();
			this.m_BtnContainer = null;
		}

		base.Release();
	}

	/*
	 * @brief 更新
	 */
	public override void Update()
	{
		base.Update();

		// UIの更新
		if(this.m_UI != null) {
			// Forwards to every slot, which lets the character data icons finish their
			// asynchronous setup that case 40 waits for.
			this.m_UI.Update();
		}
		
	}

	protected override void StateLoad_Begin( sysStateMachine state )
	{
		// Queues the prefab load under this view's id; completion is polled in StateLoad_Main case
		// 5.
		m_Requests.Add(GetId(), appAsset.loader.LoadBuiltin(this.RESOURCE_PATH, null));
	}
	protected override void StateLoad_Main( sysStateMachine state )
	{
		switch(state.proc)
		{
			case 0:
				// Case 1 only waits. Both the success and error callbacks of CallFriendListApi
				// move proc to 5, so loading continues even when the request fails. Clearing the
				// flag stops the next opening from calling the API again.
				if(appPlayerPrefs.callFriendApi)
				{
					CallFriendListApi();
					appPlayerPrefs.callFriendApi = false;
					state.proc = 1;
				}
				else
				{
					state.proc = 5;
				}
				break;
			case 1:
				break;
			case 5:
				if(!m_Requests.IsLoaded())
				{
					break;
				}

				sysAssetLoader.RequestInfo info = m_Requests.Get(GetId());
				if(info != null)
				{
					this.m_BtnContainer = appUIUtil.SetupButtonContainer(info, GetId());
					this.m_OpenClose = new appUiOpenCloseController();
					this.m_OpenClose.Initialize(this.m_BtnContainer.RootObject);
					// Group 0 tweens are disabled and sampled at time 0, so the panel sits in its
					// starting pose until StateOpen plays the open animation.
					NGUITweenList.Group group = this.m_OpenClose.TweenList.GetGroup(0);
					if(group != null && group.tweens != null)
					{
						for(int i = 0; i < group.tweens.Length; i++)
						{
							group.tweens[i].enabled = false;
							group.tweens[i].ResetToBeginning();
							group.tweens[i].Sample(0f, false);
						}
					}
				}
				state.proc = 10;
				break;
			case 10:
				// A true result means the cached data is missing, a refresh was requested, or a
				// chosen non-friend buddy is still within its played-with interval. The list is
				// cleared so that case 20 can detect when the buddy API's success callback
				// rebuilds it.
				if(GetBuddyList())
				{
					m_BuddyList = null;
					CallBuddyApi();
					state.proc = 20;
					state.time = 0;
				}
				else
				{
					state.proc = 30;
				}
				break;
			case 20:
				if(m_BuddyList != null)
				{
					state.proc = 30;
				}
				// If the buddy API never succeeds, loading still moves on after 5 seconds. In that
				// case m_BuddyList stays null and no slots are cloned.
				if(state.time > 5)
				{
					// 5秒経過.
					state.proc = 30;
				}
				break;
			case 30:
				// 初期化.
				this.ObjectsInitialize(m_BtnContainer.RootObject);
				state.proc = 40;
				break;
			case 40:
				// Waits until every slot's character icon reports that it has been set up, so the
				// panel is not shown with blank icons.
				if(!m_UI.IsIconsSetuped())
				{
					break;
				}
				state.RequestState("idle");
				state.proc = 100;
				break;
		}
	}
	protected override void StateLoad_End( sysStateMachine state )
	{

	}
	private void CallFriendListApi()
	{
		appNetElm_FriendList api = new appNetElm_FriendList();
		api.OnCnctEnd = () => {
			if( NGUILoading.HasInstance() )
			{
				NGUILoading.Destroy();
			}
		};
		api.OnError = (elm) => {
			// Moves the load state machine past its waiting step at case 1, so loading resumes on
			// failure as well.
			state.proc = 5;
		};
		api.OnSuccess = (elm) => {
			var res = api.GetResponse<appNetElm_FriendList.Response>();
			if(res != null)
			{
				appPlayerPrefs.SetBuddyFriend( res.friend_list );
				// Besides the friend list, this response also stores the received friend requests
				// in appPlayerPrefs.
				appPlayerPrefs.receivedFriendDatas = res.receiverd_friend_request_list;
			}
			state.proc = 5;
		};

		if( !NGUILoading.HasInstance() )
		{
			// The "connecting" overlay is shared. It is created only if one is not already
			// showing, and OnCnctEnd removes it whatever the result.
			NGUILoading.Create( "connecting", true );
		}
		appNetwork.instance.RequestAdd(api);
	}

	protected override void StateOpen_Begin( sysStateMachine state )
	{
	}
	protected override void StateOpen_Main( sysStateMachine state )
	{
		switch(state.proc)
		{
			case 0:
				// A delay of 0.1 s before opening. Along with the open controller, every tweener
				// in group 3 is played forward.
				if(state.time > 0.1f)
				{
					this.m_OpenClose.Open();
					UITweener[] tweeners = m_BtnContainer.RootObject.GetComponentsInChildren<UITweener>(true);
					for(int i = 0; tweeners != null && i < tweeners.Length; i++)
					{
						if(tweeners[i] == null)
						{
							continue;
						}

						if(tweeners[i].tweenGroup != 3)
						{
							continue;
						}

						tweeners[i].PlayForward();
					}
					state.proc = 10;
				}
				break;
			case 10:
				if(!this.m_OpenClose.IsOpened)
				{
					break;
				}
				state.RequestState("main");
				state.proc = 100;
				break;
		}
	}
	protected override void StateOpen_End( sysStateMachine state )
	{
		// The panel is invalidated after opening so that NGUI rebuilds its geometry once the
		// tweens have moved the widgets.
		this.m_OpenEnd = true;
		if( this.m_Panel != null )
		{
			this.m_Panel.Invalidate( true );
		}
	}
	protected override void StateClose_Begin( sysStateMachine state )
	{
		this.m_OpenClose.Close();
	}
	protected override void StateClose_Main( sysStateMachine state )
	{
		if(!this.m_OpenClose.IsClosed)
		{
			return;
		}
		state.RequestState("idle");
	}
	protected override void StateClose_End( sysStateMachine state )
	{
		this.m_OpenEnd = true;
	}

	/*
	 * @brief 戻る
	 */
	protected override bool OnTouchReturn(sysEventController.Message msg)
	{
		appSoundManager.instance.PlaySE("btnBack");
		this.viewController.Pop();

		return false;
	}
	/*
	 * @brief ステータスを表示
	 */
	private bool OnShowStatus(sysEventController.Message msg)
	{
		sysValue param;
		// The id comes from the value bound in BindEvent. A missing or unparsable id, or a friend
		// not found in the buddy data, makes the touch do nothing.
		if(!msg.valueList.TryGetField("id", out param))
		{
			return false;
		}
		long id = 0;
		if(!long.TryParse(param.v_string, out id))
		{
			return false;
		}

		appNetworkElement.DataFriend friend;
		if(appPlayerPrefs.TryGetBuddyData( id, out friend ))
		{
			appSoundManager.instance.PlaySE("btnNext");
			appHomeUnitStatusView view = new appHomeUnitStatusView("unitStatus", id, appHomeUnitStatusView.ViewMode.BUDDY );
			this.viewController.Push(view.GetId(), view);
		}

		return false;
	}

	private bool OnSelectFriend(sysEventController.Message msg)
	{
		sysValue param;
		if(msg.valueList.TryGetField("id", out param))
		{
			long id = 0;
			if(!long.TryParse(param.v_string, out id))
			{
				return false;
			}
			// Looks the friend up by friend_user.id in the displayed list, not in appPlayerPrefs,
			// so only buddies shown on this screen can be picked.
			appPlayerPrefs.BuddyInfo info = System.Array.Find(m_BuddyList, (o) => {
				return o.data.friend_user.id == id;
			});
			if(info != null)
			{
				appSoundManager.instance.PlaySE("btnNext");
				// The selection is returned through appHomeParams, and the previous view reads it
				// after the Pop.
				appHomeParams.Instance.BuddyData = info;
				this.viewController.Pop();
			}
		}

		return false;
	}

	public void CallBuddyApi()
	{
		//==========================================
		// バディAPI
		//------------------------------------------
		appNetElm_FriendBuddyList api = new appNetElm_FriendBuddyList();
		api.OnCnctEnd = () => {
			if( NGUILoading.HasInstance() )
			{
				NGUILoading.Destroy();
			}
		};
		api.OnSuccess = (elm) => {
			appNetElm_FriendBuddyList.Response res_buddy = api.GetResponse<appNetElm_FriendBuddyList.Response>();
			if(res_buddy != null)
			{
				appPlayerPrefs.SetBuddyFriend( res_buddy.friend_list );
				appPlayerPrefs.SetBuddyOther( res_buddy.buddy_list );
				// Rebuilds m_BuddyList from the newly stored data; that non-null list is what
				// releases StateLoad_Main case 20.
				GetBuddyList();
			}
		};
		appNetwork.instance.RequestAdd(api);
		if( !NGUILoading.HasInstance() )
		{
			NGUILoading.Create( "connecting", true );
		}
	}

	/// <summary>
	/// Marks each listed buddy as displayed, using its record in appPlayerPrefs looked up by friend
	/// id, and then clears the static list so the next opening rebuilds it. If no list exists, one
	/// is built first. When GetBuddyList returns true, nothing is marked.
	/// </summary>
	public static void UpdateBuddyDispCount()
	{
		if( m_BuddyList == null || m_BuddyList.Length == 0  )
		{
			if(GetBuddyList())
			{
				return;
			}
		}

		for(int i = 0; i < m_BuddyList.Length; ++i)
		{
			var buddyInfo = m_BuddyList[i];
			if( buddyInfo == null )
			{
				continue;
			}

			// buddyInfo is overwritten with the record stored in appPlayerPrefs, so SetDisplayed
			// acts on that record rather than on the array entry.
			if(appPlayerPrefs.TryGetBuddyData( buddyInfo.data.friend_user.id, out buddyInfo ))
			{
				buddyInfo.SetDisplayed();
			}
		}

		m_BuddyList = null;
	}

	private static bool GetBuddyList()
	{
		// When no cached data exists, true is returned with m_BuddyList left unchanged, which
		// tells the caller to fetch data from the server.
		if( appPlayerPrefs.buddyFriend == null && appPlayerPrefs.buddyOther == null )
		{
			return true;
		}
		if (appPlayerPrefs.callBuddyApi)
		{
			// This is a one-shot request to refetch. The flag is cleared here so the next call
			// builds the list from the cache.
			appPlayerPrefs.callBuddyApi = false;
			return true;
		}

		int FRIEND_NUM = 15; // 友達最大数.
		int OTHER_NUM = 5; // フレンド以外最大数.
		int RARITY_NUM = 4;

		List<appPlayerPrefs.BuddyInfo> friendBuddy = new List<appPlayerPrefs.BuddyInfo>();
		List<appPlayerPrefs.BuddyInfo> otherBuddy = new List<appPlayerPrefs.BuddyInfo>();

		// 現在時刻.
		long now = appNetworkElement.GetCurrentTime();

		// 表示対象の友達.
		List<appPlayerPrefs.BuddyInfo> friendList = new List<appPlayerPrefs.BuddyInfo>();
		{
			appPlayerPrefs.BuddyInfo[] buddyList = appPlayerPrefs.buddyFriend;
			for(int i = 0; buddyList != null && i < buddyList.Length; i++)
			{
				friendList.Add(buddyList[i]);
			}
			// Sorted in ascending order by usedNum, then dispNum, then user_rank, then user_id.
			// The least-used and least-shown friends come first, and the order is deterministic
			// when all else ties.
			friendList.Sort((a ,b) => {
				if(a.usedNum != b.usedNum)
				{
					return a.usedNum - b.usedNum;
				}
				if(a.dispNum != b.dispNum)
				{
					return a.dispNum - b.dispNum;
				}
				if(a.user_rank != b.user_rank)
				{
					return a.user_rank - b.user_rank;
				}
				return a.data.user_id.CompareTo(b.data.user_id);
			});

			int num = friendList.Count;
			for(int i = 0; i < num; ++i)
			{
				// Takes at most 15 friends in sorted order. A friend is skipped if the played-with
				// interval has not yet elapsed, or if their last login is older than the allowed
				// period.
				if(friendBuddy.Count >= FRIEND_NUM)
				{
					break;
				}
				var info = friendList[i];
				// 前回プレイ日時から一定時間経過.
				if( !info.CheckElapsedLastPlayedWith(now) )
				{
					continue;
				}
				// 最終ログイン時間から一定期間経過.
				if( info.CheckElapsedLastLoginAt(now) )
				{
					continue;
				}
				friendBuddy.Add(info);
			}
		}

		// 表示対象の友達以外.
		List<appPlayerPrefs.BuddyInfo> otherList = new List<appPlayerPrefs.BuddyInfo>();
		{
			appPlayerPrefs.BuddyInfo[] buddyList = appPlayerPrefs.buddyOther;
			for(int i = 0; buddyList != null && i < buddyList.Length; i++)
			{
				otherList.Add(buddyList[i]);
			}
			otherList.Sort((a ,b) => {
				if(a.usedNum != b.usedNum)
				{
					return a.usedNum - b.usedNum;
				}
				if(a.dispNum != b.dispNum)
				{
					return a.dispNum - b.dispNum;
				}
				if(a.user_rank != b.user_rank)
				{
					return a.user_rank - b.user_rank;
				}
				return a.data.user_id.CompareTo(b.data.user_id);
			});

			int num = otherList.Count;
			// レアリティが基準以下のキャラを1体選出する.
			for(int i = 0; i < num; i++)
			{
				var info = otherList[i];
				if(info.chara_rarity > RARITY_NUM)
				{
					continue;
				}
				otherBuddy.Add(info);
				break;
			}

			// Unlike the friend loop, non-friends are not filtered by play or login time here.
			for(int i = 0; i < num; ++i)
			{
				if(otherBuddy.Count >= OTHER_NUM)
				{
					break;
				}
				var info = otherList[i];
				if( otherBuddy.Contains(info) )
				{
					continue;
				}
				otherBuddy.Add(info);
			}
		}

		bool ret = false;
		// The result is true if any chosen non-friend is still inside its played-with interval.
		// StateLoad_Main treats this as a reason to refetch from the buddy API.
		foreach( var info in otherBuddy)
		{
			// 前回プレイ日時から一定時間経過していない.
			if( !info.CheckElapsedLastPlayedWith(now) ) {
				ret = true;
				break;
			}
		}

		List<appPlayerPrefs.BuddyInfo> list = new List<appPlayerPrefs.BuddyInfo>();
		if(friendBuddy != null && friendBuddy.Count > 0)
		{
			foreach(var info in friendBuddy)
			{
				list.Add(info);
			}
		}
		if(otherBuddy != null && otherBuddy.Count > 0)
		{
			foreach(var info in otherBuddy)
			{
				list.Add(info);
			}
		}

		// Friends come first and non-friends after them. This order defines both the slot indices
		// and the number of slots cloned.
		m_BuddyList = list.ToArray();

		return ret;
	}
	//=========================================================================
	// Sub Class
	//=========================================================================
	private class UIFriendSelect
	{
		private UIFriendInfo[] m_Friends;
		public UIFriendSelect(GameObject root)
		{
			// Collects Friend01, Friend02 and so on until the first missing name, so index i here
			// matches entry i in m_BuddyList.
			int num = 1;
			GameObject obj = NGUIUtil.FindChildAll(root, "Friend" + num.ToString("00"), true);
			List<UIFriendInfo> list = new List<UIFriendInfo>();
			while(obj != null)
			{
				list.Add(new UIFriendInfo(obj));
				obj = NGUIUtil.FindChildAll(root, "Friend" + (++num).ToString("00"), true);
			}
			this.m_Friends = list.ToArray();
		}

		public void Update()
		{
			if(this.m_Friends != null && this.m_Friends.Length > 0)
			{
				foreach(var friend in this.m_Friends)
				{
					friend.Update();
				}
			}
		}

		public int GetFriendNum()
		{
			return this.m_Friends.Length;
		}

		public UIFriendInfo GetFriendInfo(int index)
		{
			if(index >= 0 && index < this.m_Friends.Length)
			{
				return this.m_Friends[index];
			}
			return null;
		}

		/// <summary>
		/// Hidden slots are included in this check, so every slot's icon must report ready before
		/// loading ends.
		/// </summary>
		public bool IsIconsSetuped()
		{
			for(int i = 0; i < this.m_Friends.Length; i++)
			{
				if(!this.m_Friends[i].IsIconSetuped())
				{
					return false;
				}
			}
			return true;
		}
	}

//=========================================================================
// Sub Class
//=========================================================================
	private class UIFriendInfo
	{
		private GameObject m_Root;
		private appUICharaDataIcon m_DataIcon;
		private appUILuckIcon m_LuckIcon;
		private appUiHomeCharaInfo m_Info;
		private UILabel m_PlayerName;
		private UILabel m_Rank;
		private UILabel[] m_Abilities;
		private UILabel m_Anger;

		private UILabel m_FriendPoint;

		private GameObject m_FriendMark;

		public UIFriendInfo(GameObject root)
		{
			this.m_Root = root;
			GameObject iconRoot = null;

			iconRoot = NGUIUtil.FindChildAll(root, "CharaButton", true);
			if(iconRoot != null)
			{
				this.m_DataIcon = new appUICharaDataIcon(iconRoot, appUICharaDataIcon.IconType.LIST);
				if(this.m_DataIcon != null){
					appUICharaIcon charaIcon = this.m_DataIcon.charaIcon;
					if(charaIcon != null)
					{
						// Child object names inside the icon prefab; the last slot is passed
						// string.Empty.
						charaIcon.SetIconObjects(
							"Chara","BG","Attribute","Weapon","LightBG","Frame","FrameRainbow", string.Empty
						);
					}
					this.m_DataIcon.SetLevelLabel("LvLabel");
					this.m_DataIcon.SetLvMaxObject("Max");
					this.m_DataIcon.SetLvMaxWithTas("MaxRainbow");
				}
			}

			iconRoot = NGUIUtil.FindChildAll(root, "Luck", true);
			if(iconRoot != null)
			{
				this.m_LuckIcon = new appUILuckIcon(iconRoot, false);
				if(this.m_LuckIcon != null)
				{
					this.m_LuckIcon.SetBack("LuckSprite");
					this.m_LuckIcon.SetBackMax("LuckMaxSprite");
					this.m_LuckIcon.SetLuckLabel("LuckLabel");
					this.m_LuckIcon.SetLuckMax("LuckMax");
					this.m_LuckIcon.SetExtLuckLabel("ExtLuck");
				}
			}

			iconRoot = NGUIUtil.FindChildAll(root, "Status", true);
			if(iconRoot != null)
			{
				this.m_Info = new appUiHomeCharaInfo(iconRoot);
			}

			this.m_PlayerName = NGUIUtil.FindChildComponentAll<UILabel>(root, "PlayerName", true);
			this.m_Rank = NGUIUtil.FindChildComponentAll<UILabel>(root, "RankValue", true);
			this.m_Abilities = new UILabel[]{
				NGUIUtil.FindChildComponentAll<UILabel>(root, "Ability01Label", true),
				NGUIUtil.FindChildComponentAll<UILabel>(root, "Ability02Label", true),
			};
			this.m_Anger = NGUIUtil.FindChildComponentAll<UILabel>(root, "AngerDetail", true);
			iconRoot = NGUIUtil.FindChildAll(root, "FriendPoint", true);
			if(iconRoot != null)
			{
				this.m_FriendPoint = NGUIUtil.FindChildComponentAll<UILabel>(iconRoot, "Value", true);
			}
			this.m_FriendMark = NGUIUtil.FindChildAll(root, "FriendMark", true);
		}

		public void Update()
		{
			if(this.m_DataIcon != null)
			{
				this.m_DataIcon.Update();
			}
		}

		public void Setup(appPlayerPrefs.BuddyInfo info)
		{
			if( info == null )
			{
				return;
			}

			appNetworkElement.DataFriend data = info.data;
			appNetworkElement.DataChara charaData = data.friend_user.leader_user_char;
			appCharaParam.Data param = charaData.param.root as appCharaParam.Data;
			

			if(this.m_DataIcon != null)
			{
				// The level display mode is used. The extra "MaxRainbow" marker is activated based
				// on the character's extend_hp, extend_attack and extend_speed values.
				this.m_DataIcon.SetCharaParamId(charaData.char_id, (int)charaData.level, true);
				this.m_DataIcon.ChangeDispType(appUICharaDataIcon.DispType.LEVEL);
				this.m_DataIcon.CheckAndActivateLvMaxWithTas((int)charaData.extend_hp, (int)charaData.extend_attack, (int)charaData.extend_speed );
			}


			if(this.m_Info != null)
			{
				this.m_Info.Setup(charaData);
			}

			if(this.m_PlayerName != null)
			{
				this.m_PlayerName.text = data.friend_user.name;
			}
			if(this.m_Rank != null)
			{
				this.m_Rank.text = info.user_rank.ToString();
			}
			if(this.m_LuckIcon != null)
			{
				this.m_LuckIcon.SetLuckValue(charaData.luck, charaData.bonus_luck, charaData.extend_luck);
			}

			if(param != null)
			{
				appAbility.Type[] abilityTypes = param.GetAbilitys();
				if(abilityTypes != null)
				{
					// Only abilities that are open are shown. The two labels are filled in order,
					// and a label with no ability left shows "-".
					abilityTypes = System.Array.FindAll(abilityTypes, (o) =>{
						return appAbility.IsOpenAbility(o);
					});
				}
				for(int i = 0; i < this.m_Abilities.Length; i++)
				{
					string labelName = (abilityTypes != null && i < abilityTypes.Length) ? 
						appMessageParam.GetString(appMessageParam.Category.ABILITY, abilityTypes[i].ToString(), "base", "name") :
						"-";
						this.m_Abilities[i].text = labelName;
				}
				if(this.m_Anger != null)
				{
					this.m_Anger.text = appMessageParam.GetString(appMessageParam.Category.CHARA, param.GetId(), "anger", "desc");
				}
			}
			
			appNetworkElement.DataFriend friendData;
			bool isFriend = appPlayerPrefs.TryGetFriendData(data.friend_user.id, out friendData);
			if(this.m_FriendPoint != null)
			{
				appCommonParam.Category category = appCommonParam.Category.SYSTEM; 
				// The reward shown depends on friend status: the "friend_pt" constant for friends
				// and "other_pt" for others, shown with a "+" prefix. The color tween is played
				// only for friends.
				int pt = isFriend ? appCommonParam.GetConstInt(category, "friend_pt") :appCommonParam.GetConstInt(category, "other_pt");
				this.m_FriendPoint.text = "+" + pt.ToString();
				TweenColor tween = this.m_FriendPoint.GetComponent<TweenColor>();
				if(tween != null && isFriend)
				{
					tween.PlayForward();
				}
			}
			
			if(this.m_FriendMark != null)
			{
				this.m_FriendMark.SetActive(isFriend);
			}
		}

		public void SetActive( bool isActive )
		{
			if( this.m_Root != null )
			{
				this.m_Root.SetActive( isActive );
			}
		}

		public bool IsIconSetuped()
		{
			if(this.m_DataIcon != null)
			{
				return this.m_DataIcon.isIconSetuped;
			}
			// A slot without a data icon counts as ready, so it cannot hold up StateLoad_Main case
			// 40.
			return true;
		}
	}
}
