/*
 * Shows an exchange screen where the player trades selected material characters for a reward
 * character under one exchange pattern. After the panel prefab loads, the first pattern whose
 * PatternId equals m_PatternId fills the reward side ("Take") and the material side ("Give").
 * Materials are picked in a separate unit list view and shared through
 * appHomeParams.Instance.Materials. When this view becomes active again, it rebuilds the slots
 * from that list, sums their luck and enables the exchange button only when the sum reaches the
 * needed luck. Confirming sends a network request; on success the returned player data is saved
 * and the view controller rolls back to the "unitExchange" layer.
 */
using System.Collections.Generic;
using UnityEngine;

public class appHomeUnitExchangeTopView : sysViewBase
{
	/// <summary>
	/// Indices into the touch handler table; MAX gives the table size passed to
	/// touchEvent.Initialize.
	/// </summary>
	private enum TouchEvent {
		RETURN,
		EXCHANGE,
		SELECT,
		SHOW_STATUS,
		MAX
	};

	private appUIButtonContainer		m_BtnContainer;
	private appUiOpenCloseController	m_OpenClose;
	private UIExchangeTop				m_UI;
	/// <summary>
	/// Set through SetPatternId before the load state runs Setup, because ObjectsSetup, OnSelect
	/// and OnDoneExchange all read it.
	/// </summary>
	private int							m_PatternId;

	private readonly string RESOURCE_PATH = "Prefabs/UI/Unit/Panel_UnitExchangeTop.prefab";

	public appHomeUnitExchangeTopView(string id)
	: base(id)
	{
	}

	public override void Initialize(sysViewController controller)
	{
		base.Initialize(controller);

		// Only the MAIN state gets handlers, so taps during load, open or close are not routed to
		// these methods.
		touchEvent.Initialize((int)TouchEvent.MAX);
		touchEvent.SetProcess((int)sysViewBase.State.MAIN, TouchEvent.RETURN, OnTouchReturn);
		touchEvent.SetProcess((int)sysViewBase.State.MAIN, TouchEvent.EXCHANGE, OnExchange);
		touchEvent.SetProcess((int)sysViewBase.State.MAIN, TouchEvent.SELECT, OnSelect);
		touchEvent.SetProcess((int)sysViewBase.State.MAIN, TouchEvent.SHOW_STATUS, OnShowStatus);
	}

	/// <summary>
	/// Both steps need m_BtnContainer, which exists only after the prefab load in StateLoad_Main.
	/// </summary>
	private void Setup()
	{
		ObjectsSetup();
		BindEvent();
	}

	/// <summary>
	/// Selected luck starts at 0 and the exchange button starts disabled; OnActiveEnable later
	/// updates both from the chosen materials. If no pattern matches, the reward and caption labels
	/// keep their prefab contents.
	/// </summary>
	private void ObjectsSetup()
	{
		m_UI = new UIExchangeTop(m_BtnContainer.RootObject);

		appHomeParams.ExchangeGroup.Params param = null;
		// Groups are searched in order and the first group holding a matching pattern wins.
		foreach(appHomeParams.ExchangeGroup params_ in appHomeParams.ExchangeParams) {
			param = System.Array.Find(params_.Param, (p) => { return (p.PatternId == m_PatternId); });
			if (param != null) { break; }
		}
		if (param != null)
		{
			m_UI.Exchange.SetId(param.RewardId);
			m_UI.Exchange.SetRewardNum(param.RewardNum);
			m_UI.Exchange.SetSelectedLuck(0);
			m_UI.Exchange.SetNeedLuck(param.NeedLuckSum);
			m_UI.Material.SetCaption(param.NeedRarity, param.ExcLimit);
			// Hides material slots past ExcLimit, for example five slots with a limit of 3 leave
			// only the first three active.
			m_UI.Material.SetLimit(param.ExcLimit);
		}

		UIButton btn_exc = m_BtnContainer.GetSearchButton("Btn_Exchange");
		if (btn_exc != null) {
			btn_exc.isEnabled = false;
		}
	}

	private void BindEvent()
	{
		m_BtnContainer.BindButtonToEvent("Btn_Return", TouchEvent.RETURN, "btnBack", 1f);

		m_BtnContainer.BindButtonToEvent("Btn_SelectMaterial", TouchEvent.SELECT);

		m_BtnContainer.BindButtonToEvent("Btn_Exchange", TouchEvent.EXCHANGE);
		
		// Buttons are found as CharaButton01, CharaButton02 and so on. The loop stops at the first
		// missing number, so with 01, 02 and 04 only the first two are bound. A tap selects, and a
		// hold raises SHOW_STATUS.
		int i = 1;
		UIButton btn = NGUIUtil.FindChildComponentAll<UIButton>(m_BtnContainer.RootObject, "CharaButton" + i.ToString("00"));
		while(btn != null)
		{
			NGUIButtonHoldExtention hold = m_BtnContainer.BindHoldButtonToEvent(btn, TouchEvent.SELECT);
			if( hold != null )
			{
				hold.SetHoldEvent(GetId(), TouchEvent.SHOW_STATUS);
				hold.SetSESettingDefault("btnNext");
				hold.SetSESettingHoldStart("btnNext");
			}
			btn = NGUIUtil.FindChildComponentAll<UIButton>(m_BtnContainer.RootObject, "CharaButton" + (++i).ToString("00"));
		}
	}

	public override void Update()
	{
		base.Update();

		if(m_UI != null)
		{
			m_UI.Update();
		}
	}

	public override void Release()
	{
		// Clears the shared material selection so the next exchange screen starts with no
		// materials.
		appHomeParams.Instance.Materials.Clear();

		if(m_BtnContainer != null)
		{
			m_BtnContainer.Release();
			m_BtnContainer = null;
		}

		if(m_UI != null)
		{
			m_UI.Release();
			m_UI = null;
		}

		base.Release();
	}

	protected override void StateLoad_Begin(sysStateMachine state)
	{
		// Queues the built-in prefab load under this view's id; StateLoad_Main polls m_Requests
		// for it.
		m_Requests.Add(this.GetId(), appAsset.loader.LoadBuiltin(true, this.RESOURCE_PATH));
	}

	protected override void StateLoad_Main(sysStateMachine state)
	{
		// proc 0 waits for the asset, builds the UI and hides it until opening. proc 10 keeps
		// updating the icons until they report set up, then requests "idle".
		switch(state.proc)
		{
		case 0:
			if(m_Requests.IsLoaded())
			{
				sysAssetLoader.RequestInfo request = m_Requests.Get(this.GetId());
				if(request != null)
				{
					m_BtnContainer = appUIUtil.SetupButtonContainer(request, GetId());
					m_OpenClose = new appUiOpenCloseController();
					m_OpenClose.Initialize(m_BtnContainer.RootObject);

					Setup();

					m_BtnContainer.RootObject.SetActive(false);
				}
				state.proc = 10;
			}
			break;
		case 10:
			// The icons are updated here each pass so that their setup can finish during loading.
			m_UI.Update();
			if( m_UI.IsIconsSetuped() )
			{
				state.RequestState("idle");
				state.proc = 100;
			}

			break;
		}
	}

	protected override void StateLoad_End(sysStateMachine state)
	{
	}

	protected override void StateOpen_Begin(sysStateMachine state)
	{
		// The root is shown before the open animation starts, and StateOpen_Main moves to "main"
		// once IsOpened is true.
		m_BtnContainer.RootObject.SetActive(true);

		m_OpenClose.Open();
	}

	protected override void StateOpen_Main(sysStateMachine state)
	{
		if(m_OpenClose.IsOpened) {
			state.RequestState("main");
		}
	}

	protected override void StateOpen_End(sysStateMachine state)
	{
		m_OpenEnd = true;
	}

	protected override void StateClose_Begin(sysStateMachine state)
	{
		m_OpenClose.Close();
	}

	protected override void StateClose_Main(sysStateMachine state)
	{
		if(m_OpenClose.IsClosed) {
			state.RequestState("idle");
		}
	}

	protected override void StateClose_End(sysStateMachine state)
	{
		m_CloseEnd = true;
		// The root is hidden only after the close animation has finished.
		m_BtnContainer.RootObject.SetActive(false);
	}

	/// <summary>
	/// Rebuilds the material slots in list order and sums each character's luck as luck plus
	/// bonus_luck plus extend_luck. For example, materials with totals 10 and 15 give 25, so the
	/// button stays disabled when 30 is needed. Ids beyond the slot count are ignored, and slots
	/// past the list length are emptied.
	/// </summary>
	public override void OnActiveEnable()
	{
		base.OnActiveEnable();

		if(m_UI == null){ return; }

		long[]	m_long = appHomeParams.Instance.Materials.ToArray();

		int selectedLuck = 0;
		for(int i=0; i<m_UI.Material.Length; i++)
		{
			if( i < m_long.Length )
			{
				appNetworkElement.DataChara prefsChar;
				// An id with no stored chara data adds no luck, and its slot is not changed.
				if( appPlayerPrefs.TryGetCharaData(m_long[i], out prefsChar) )
				{
					m_UI.Material.SetId(i, m_long[i],(int)prefsChar.level, prefsChar.luck + prefsChar.bonus_luck + prefsChar.extend_luck);
					selectedLuck += prefsChar.luck + prefsChar.bonus_luck + prefsChar.extend_luck;
				}
			}
			else
			{
				m_UI.Material.SetEmpty(i);
			}
		}

		m_UI.Exchange.SetSelectedLuck(selectedLuck);

		UIButton btn_exc = m_BtnContainer.GetSearchButton("Btn_Exchange");
		if(btn_exc != null) {
			// A need of 0 enables the button even with no materials, because 0 >= 0.
			btn_exc.isEnabled = (selectedLuck >= m_UI.Exchange.GetNeedLuck());
		}
	}

	/// <summary>
	/// Builds a yes/no confirm window that lists the selected materials with their luck. The title
	/// and message come from the UI message set, and the button labels come from the local common
	/// set, with yes at index 0 and no at index 1.
	/// </summary>
	private bool OnExchange(sysEventController.Message msg) {
		appCommonWindowView window = new appCommonWindowView("exchangeConfirm", appCommonWindowView.WindowType.ICON);
		if(window != null) {

			appMessageParam.MessageSet message = appMessageParam.GetMessageSet(
				appMessageParam.Category.UI,
				"Unit",
				"ExchangeConfirm"
			);
			if(message != null) {
				window.SetTitle(message.GetString("title"));
				window.SetMessage(message.GetString("message"));
			}

			appMessageParam.MessageSet btnmsg = appLocalMessageParam.GetMessageSet(
				appLocalMessageParam.Category.COMMON,
				"System",
				"base"
			);
			if(btnmsg != null) {
				window.SetButtonLabel(btnmsg.GetString("yes"), 0);
				window.SetButtonLabel(btnmsg.GetString("no"), 1);
			}

			long[]	m_long = appHomeParams.Instance.Materials.ToArray();
			// An entry stays null when its character data lookup fails.
			appCommonWindowView.CharaParams[] m_CharaParams = new appCommonWindowView.CharaParams[m_long.Length];
			for(int i=0; i<m_CharaParams.Length; i++)
			{
				appNetworkElement.DataChara prefsChar;
				if( appPlayerPrefs.TryGetCharaData(m_long[i], out prefsChar) )
				{
					m_CharaParams[i] = new appCommonWindowView.CharaParams(prefsChar.id, (int)prefsChar.level, prefsChar.luck, prefsChar.bonus_luck, prefsChar.extend_luck);
				}
			}
			window.SetCharaParams(m_CharaParams);
			window.SetCharaIconType(appUICharaDataIcon.DispType.LUCK);

			// The left icon is wired to OnDoneExchange, which starts the server request.
			window.SetOnIconLeft(OnDoneExchange);

			this.viewController.Push(window.GetId(), window);

			appSoundManager.instance.PlaySE("btnNext", 1f);
		}

		return false;
	}

	/// <summary>
	/// Opens the unit list for material selection, filtered to the pattern's NeedRarity and sorted
	/// by luck, using the same first-match pattern lookup as ObjectsSetup.
	/// </summary>
	private bool OnSelect(sysEventController.Message msg) {
		appHomeUnitListView window = new appHomeUnitListView("exchangeSelect", appHomeUnitListView.WindowType.SELECT_MATERIAL);
		if(window != null) {

			appHomeParams.ExchangeGroup.Params param = null;
			foreach(appHomeParams.ExchangeGroup params_ in appHomeParams.ExchangeParams) {
				param = System.Array.Find(params_.Param, (p) => { return (p.PatternId == m_PatternId); });
				if (param != null) { break; }
			}
			window.SetFilter(appHomeUnitListView.FILTER.RARITY, param.NeedRarity);
			window.SetSortType(appHomeUnitListView.SORT.LUCK);
			window.SetIconType(appUICharaDataIcon.DispType.LUCK);

			this.viewController.ClosePush(window.GetId(), window);

			appSoundManager.instance.PlaySE("btnNext", 1f);
		}

		return false;
	}

	private bool OnShowStatus(sysEventController.Message msg) {
		return false;
	}

	/// <summary>
	/// Sends the exchange with the ids from the UI slots rather than from the shared list, so only
	/// active, non-empty slots count. Input stays disabled and a "connecting" overlay is shown
	/// until a success or error callback runs.
	/// </summary>
	private void OnDoneExchange()
	{
		appNetElm_CharExchange netElm = new appNetElm_CharExchange(
			new appNetElm_CharExchange.Request() {
				char_exchange_id = m_PatternId,
				material_user_char_ids = m_UI.Material.GetMaterials()
			}
		);
		if(netElm != null) {
			netElm.OnSuccess = OnExchangeSuccess;

			netElm.OnErrBegin = OnExchangeErrorBegin;
			netElm.OnError = OnExchangeError;
		}
		appNetwork.instance.RequestAdd(netElm);

		if( NGUILoading.HasInstance() == false )
		{
			NGUILoading.Create("connecting", true);
		}

		OnInputDisable();
	}

	/// <summary>
	/// Stores the returned user and characters and saves them before rolling back, then removes the
	/// overlay and re-enables input.
	/// </summary>
	private void OnExchangeSuccess(appNetworkElement elm)
	{
		appNetElm_CharExchange.Response res = elm.GetResponse<appNetElm_CharExchange.Response>();
		if(res != null) {
			appPlayerPrefs.playerData = res.user;
			appPlayerPrefs.SetCharaData(res.user_chars);
			appPlayerPrefs.SavePlayer();
		}
		if(this.viewController.HasLayer("unitExchange")) {
			this.viewController.Rollback("unitExchange");
		}
		if(NGUILoading.HasInstance()) {
			NGUILoading.Destroy();
		}
		this.OnInputEnable();
	}

	/// <summary>
	/// The error flow is split: this removes the overlay at the start, and OnExchangeError
	/// re-enables input.
	/// </summary>
	private void OnExchangeErrorBegin()
	{
		if(NGUILoading.HasInstance()) {
			NGUILoading.Destroy();
		}
	}

	private void OnExchangeError(appNetworkElement elm)
	{
		this.OnInputEnable();
	}

	public void SetPatternId(int id)
	{
		m_PatternId = id;
	}

	/// <summary>
	/// True when the count is within the limit, for example 3 items with a limit of 3.
	/// </summary>
	private bool IsInLimit(appCharaParam.Data[] datas, int limit)
	{
		return (datas.Length <= limit);
	}

	/// <summary>
	/// Pairs the reward half found under "Take" with the material half found under "Give".
	/// </summary>
	private class UIExchangeTop
	{
		private UIExchange	m_Exchange;
		private UIMaterial	m_Material;

		public UIExchangeTop(GameObject root)
		{
			m_Exchange = new UIExchange(NGUIUtil.FindChildAll(root, "Take"));
			m_Material = new UIMaterial(NGUIUtil.FindChildAll(root, "Give"));
		}

		public UIExchange Exchange { get { return m_Exchange; } }
		public UIMaterial Material { get { return m_Material; } }

		public void Update(){
			if( m_Exchange != null ){ m_Exchange.Update(); }
			if( m_Material != null ){ m_Material.Update(); }
		}
		public void Release(){
			if( m_Exchange != null ){ m_Exchange.Release(); m_Exchange = null; }
			if( m_Material != null ){ m_Material.Release(); m_Material = null; }
		}

		/// <summary>
		/// Ready only when the reward icon is set up and every non-empty material slot is set up.
		/// </summary>
		public bool IsIconsSetuped()
		{
			bool retVal = true;
			return ( (m_Exchange.IsIconSetuped()) && (m_Material.IsIconsSetuped() == retVal) );
		}
	}

	/// <summary>
	/// Reward side. If root is null, every field stays null, the setters do nothing, and
	/// GetNeedLuck returns 0.
	/// </summary>
	private class UIExchange
	{
		private appUICharaIcon	m_Icon;
		private UILabel			m_RewardNum;
		private UILabel			m_SelectedLuck;
		private UILabel			m_NeedLuck;
		/// <summary>
		/// Keeps the needed luck as a number so that OnActiveEnable can compare it without reading
		/// the label.
		/// </summary>
		private int				m_NeedLuckValue;

		public UIExchange(GameObject root)
		{
			if(root == null) {
				return;
			}

			appUICharaIcon icon = new appUICharaListIcon(NGUIUtil.FindChildAll(root, "ExchangeCharaIcon"));
			if(icon != null) {
				icon.SetMainSprite("Chara");
				icon.SetBackSprite("BG");
				icon.SetWeaponSprite("Weapon");
				icon.SetAttrSprite("Attribute");
				m_Icon = icon;
			}
			m_RewardNum    = NGUIUtil.FindChildComponentAll<UILabel>(root, "Num");
			m_SelectedLuck = NGUIUtil.FindChildComponentAll<UILabel>(root, "Now");
			m_NeedLuck     = NGUIUtil.FindChildComponentAll<UILabel>(root, "Max");
		}

		public void Update()
		{
			if(m_Icon != null) {
				m_Icon.Update();
			}
		}
		public void Release()
		{
			if(m_Icon != null) {
				m_Icon.Release();
				m_Icon = null;
			}
		}

		public void SetId(int id)
		{
			if(m_Icon != null)
			{
				m_Icon.SetCharaParamId(appCharaParam.GetData(id), true);
			}
		}

		public void SetRewardNum(int value)
		{
			if( m_RewardNum != null )
			{
				m_RewardNum.text = value.ToString();
			}
		}

		public void SetSelectedLuck(int value)
		{
			if( m_SelectedLuck != null )
			{
				m_SelectedLuck.text = value.ToString();
			}
		}

		public void SetNeedLuck(int value)
		{
			if( m_NeedLuck != null )
			{
				m_NeedLuck.text = value.ToString();
			}
			m_NeedLuckValue = value;
		}

		public int GetId()
		{
			return (m_Icon != null) ? m_Icon.paramId : 0;
		}

		public int GetNeedLuck()
		{
			return m_NeedLuckValue;
		}

		public bool IsIconSetuped()
		{
			if( (m_Icon != null) && (m_Icon.isSetuped) ) { return true; }
			return false;
		}
	}

	/// <summary>
	/// Material slots use the same CharaButton numbering as BindEvent, so slot i matches button
	/// i+1. A null root leaves m_DataIcons null.
	/// </summary>
	private class UIMaterial
	{
		private appUICharaDataIcon[]	m_DataIcons;
		private UILabel					m_Caption;

		public UIMaterial(GameObject root)
		{
			if(root == null) {
				return;
			}

			int footNum = 1;
			List<appUICharaDataIcon> dataIcons = new List<appUICharaDataIcon>();

			GameObject obj = NGUIUtil.FindChildAll(root, "CharaButton" + footNum.ToString("00"));
			while(obj != null)
			{
				appUICharaDataIcon dataIcon = new appUICharaDataIcon(obj, appUICharaDataIcon.IconType.LIST);
				appUICharaIcon     icon     = dataIcon.charaIcon;
				if(icon != null) {
					icon.SetIconObjects("Chara", "BG", "Attribute", "Weapon", "LightBG", "Frame", "FrameRainbow", "BGOff");
				}
				dataIcon.SetLvMaxObject("Max");
				dataIcon.SetLevelLabel("LvLabel");
				dataIcon.SetLvMaxWithTas("MaxRainbow");

				dataIcons.Add(dataIcon);

				obj = NGUIUtil.FindChildAll(root, "CharaButton" + (++footNum).ToString("00"));
			}

			// Every slot starts empty until OnActiveEnable fills it.
			m_DataIcons = dataIcons.ToArray();
			foreach(appUICharaDataIcon dataIcon in m_DataIcons) {
				dataIcon.SetEmpty();
			}

			m_Caption = NGUIUtil.FindChildComponentAll<UILabel>(root, "InfoLabel");
		}

		public int Length { get { return m_DataIcons.Length; } }
		
		public void Update() {
			if(m_DataIcons != null && m_DataIcons.Length > 0) {
				foreach(appUICharaDataIcon dataIcon in m_DataIcons) {
					dataIcon.Update();
				}
			}
		}

		public void Release()
		{
			if(m_DataIcons != null && m_DataIcons.Length > 0) {
				foreach(appUICharaDataIcon dataIcon in m_DataIcons) {
					dataIcon.Release();
				}
				m_DataIcons = null;
			}
		}

		/// <summary>
		/// An index out of range is ignored. The passed luck is already the total, so the other two
		/// luck parts are given as 0.
		/// </summary>
		public void SetId(int index, long id, int lv, int luck)
		{
			if(index >= 0 && index < m_DataIcons.Length)
			{
				m_DataIcons[index].SetCharaDataId(id);
				m_DataIcons[index].SetLevel(lv);
				m_DataIcons[index].SetLuck(luck, 0, 0);
				m_DataIcons[index].ChangeDispType(appUICharaDataIcon.DispType.LUCK);
			}
		}

		public appCharaParam.Data GetParamData(int index) {
			if(index >= 0 && index < m_DataIcons.Length) {
				return m_DataIcons[index].paramData;
			}
			return null;
		}

		public void SetEmpty(int index) {
			if(index >= 0 && index < m_DataIcons.Length) {
				m_DataIcons[index].SetEmpty();
			}
		}

		public void SetLimit(int limit)
		{
			int cnt = 0;
			foreach(appUICharaDataIcon dataIcon in m_DataIcons) {
				dataIcon.SetActive((cnt++ < limit));
			}
		}

		/// <summary>
		/// Fills the &lt;rarity&gt; and &lt;num&gt; placeholders of the message template, for
		/// example rarity 4 and limit 3.
		/// </summary>
		public void SetCaption(int rarity, int limit)
		{
			if(m_Caption != null) {
				string lebel = appMessageParam.GetString(
					appMessageParam.Category.UI,
					"Unit",
					"Exchange",
					"material"
				);
				lebel = lebel.Replace("<rarity>", rarity.ToString());
				lebel = lebel.Replace("<num>", limit.ToString());
				m_Caption.text = lebel;
			}
		}

		/// <summary>
		/// Skips slots with no icon, slots made inactive by SetLimit, and empty slots, and keeps
		/// slot order.
		/// </summary>
		public long[] GetMaterials() {
			List<long> datas = new List<long>();
			for(int i=0; i<m_DataIcons.Length; i++) {
				appUICharaIcon icon = m_DataIcons[i].charaIcon;
				if(icon == null)       { continue; }
				if(icon.IsActive != true) { continue; }
				if(icon.IsEmpty  == true) { continue; }
				datas.Add(m_DataIcons[i].dataId);
			}
			return datas.ToArray();
		}

		/// <summary>
		/// Null and empty slots are skipped, so the result is true when no slots exist.
		/// </summary>
		public bool IsIconsSetuped()
		{
			for (int i = 0; i < m_DataIcons.Length; i++)
			{
				if (m_DataIcons[i] == null) { continue; }
				if (m_DataIcons[i].charaIcon.IsEmpty) { continue; }
				if (m_DataIcons[i].isIconSetuped == false) { return false; }
			}

			return true;
		}
	}
}
