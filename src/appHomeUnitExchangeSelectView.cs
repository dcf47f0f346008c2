/*
 * Builds the home-screen panel that lists each exchange group from appHomeParams.ExchangeParams
 * with its reward characters, and opens an exchange view when an entry is tapped. Loading fetches
 * the panel prefab and clones the "Group" and "Exchange" templates to match the parameter counts.
 * It then binds buttons to those clones by their numbered names, wraps the same objects in the
 * UIExchangeSelect, UIGroup and UIChara helpers, and fills them from the parameters. The view
 * stays in loading until every character icon reports it is set up, then goes idle; opening and
 * closing are animated through appUiOpenCloseController. The "GroupNN" and "ExchangeNN" names link
 * cloning, binding and the helpers, so all three must use the same pattern.
 */
using System.Collections.Generic;
using UnityEngine;

public class appHomeUnitExchangeSelectView : sysViewBase
{
	/// <summary>
	/// Event keys for the button bindings; the 3 passed to touchEvent.Initialize equals the number
	/// of values before MAX.
	/// </summary>
	private enum TouchEvent
	{
		RETURN,
		EXCHANGE,
		SHOW_STATUS,
		MAX
	}

	private appUIButtonContainer m_BtnContainer;

	private appUiOpenCloseController m_OpenClose;

	private UIExchangeSelect m_UI;

	/// <summary>
	/// Loaded as a builtin asset in StateLoad_Begin and stored in m_Requests under this view's id.
	/// </summary>
	private readonly string RESOURCE_PATH = "Prefabs/UI/Unit/Panel_UnitExchangeSelect.prefab";

	public appHomeUnitExchangeSelectView(string id)
		: base(id)
	{
	}

	public override void Initialize(sysViewController controller)
	{
		base.Initialize(controller);
		touchEvent.Initialize(3);
		touchEvent.SetProcess(0, TouchEvent.RETURN, OnTouchReturn);
		touchEvent.SetProcess(0, TouchEvent.EXCHANGE, OnExchange);
		touchEvent.SetProcess(0, TouchEvent.SHOW_STATUS, OnShowStatus);
	}

	/// <summary>
	/// CreateClone must run first so that BindEvent and UIExchangeSelect find the numbered clones.
	/// The helper arrays are then filled in parallel with ExchangeParams, so with two groups of
	/// three params, groups[1].Charas[2] shows ExchangeParams[1].Param[2].
	/// </summary>
	private void Setup()
	{
		CreateClone();
		BindEvent();
		m_UI = new UIExchangeSelect(m_BtnContainer.RootObject);
		UIGroup[] groups = m_UI.Groups;
		for (int i = 0; i < groups.Length; i++)
		{
			appHomeParams.ExchangeGroup exchangeGroup = appHomeParams.ExchangeParams[i];
			UIGroup group = groups[i];
			group.SetCaption(exchangeGroup.NeedLuckSum);
			UIChara[] charas = group.Charas;
			for (int j = 0; j < charas.Length; j++)
			{
				appHomeParams.ExchangeGroup.Params param = exchangeGroup.Param[j];
				UIChara chara = charas[j];
				chara.SetId(param.RewardId);
				chara.SetNum(param.RewardNum);
				chara.SetInfo(param.Message);
			}
		}
	}

	/// <summary>
	/// Each helper is nulled after release, so a second call skips it.
	/// </summary>
	public override void Release()
	{
		base.Release();
		if (m_UI != null)
		{
			m_UI.Release();
			m_UI = null;
		}
		if (m_BtnContainer != null)
		{
			m_BtnContainer.Release();
			m_BtnContainer = null;
		}
	}

	/// <summary>
	/// Returns without cloning or repositioning when the prefab has no "Group" child. Otherwise it
	/// makes one group per ExchangeParams entry and, inside each, one exchange per Param entry.
	/// </summary>
	private void CreateClone()
	{
		GameObject groupTemplate = NGUIUtil.FindChildAll(m_BtnContainer.RootObject, "Group");
		if (!(groupTemplate == null))
		{
			appHomeParams.ExchangeGroup[] exchangeParams = appHomeParams.ExchangeParams;
			GameObject[] groups = appUIUtil.DuplicateObject(groupTemplate, exchangeParams.Length);
			for (int i = 0; i < groups.Length; i++)
			{
				GameObject group = groups[i];
				// Names are one-based and two digits, e.g. i = 0 gives "Group01"; BindEvent and
				// the helper constructors search for exactly these names.
				group.name = "Group" + (i + 1).ToString("00");
				// The final layout comes from the UIGrid.Reposition pass below.
				group.transform.localPosition = Vector3.right * i;
				group.transform.localScale = Vector3.one;
				group.transform.localRotation = Quaternion.identity;
				GameObject exchangeTemplate = NGUIUtil.FindChildAll(group, "Exchange");
				if (!(exchangeTemplate == null))
				{
					GameObject[] exchanges = appUIUtil.DuplicateObject(exchangeTemplate, exchangeParams[i].Param.Length);
					for (int j = 0; j < exchanges.Length; j++)
					{
						GameObject exchange = exchanges[j];
						exchange.name = "Exchange" + (j + 1).ToString("00");
						exchange.transform.localPosition = Vector3.down * j;
						exchange.transform.localScale = Vector3.one;
						exchange.transform.localRotation = Quaternion.identity;
					}
				}
			}
			// Passing true also collects grids on inactive objects, so every cloned level is laid
			// out.
			UIGrid[] componentsInChildren = m_BtnContainer.RootObject.GetComponentsInChildren<UIGrid>(true);
			foreach (UIGrid grid in componentsInChildren)
			{
				grid.Reposition();
			}
		}
	}

	/// <summary>
	/// Walks Group01, Group02, ... and within each Exchange01, Exchange02, ... until a lookup
	/// returns null, so a gap in the numbering ends the walk. An exchange may bind both its own
	/// UIButton and a "Btn_Exchange" child, and both carry the same index.
	/// </summary>
	private void BindEvent()
	{
		m_BtnContainer.BindButtonToEvent("Btn_Return", TouchEvent.RETURN, "btnBack");
		int groupNo = 1;
		for (GameObject group = NGUIUtil.FindChildAll(m_BtnContainer.RootObject, "Group" + groupNo.ToString("00")); group != null; group = NGUIUtil.FindChildAll(m_BtnContainer.RootObject, "Group" + (++groupNo).ToString("00")))
		{
			int exchangeNo = 1;
			for (GameObject exchange = NGUIUtil.FindChildAll(group, "Exchange" + exchangeNo.ToString("00")); exchange != null; exchange = NGUIUtil.FindChildAll(group, "Exchange" + (++exchangeNo).ToString("00")))
			{
				UIButton button = exchange.GetComponent<UIButton>();
				if (button != null)
				{
					UIButtonViewMessage uIButtonViewMessage = m_BtnContainer.BindButtonToEvent(button, TouchEvent.EXCHANGE, "btnNext");
					if (uIButtonViewMessage != null)
					{
						// The index is zero-based "group-exchange", e.g. Group02/Exchange03 gives
						// "1-2", which OnExchange splits back apart.
						uIButtonViewMessage.values.SetField("index", groupNo - 1 + "-" + (exchangeNo - 1));
					}
				}
				button = NGUIUtil.FindChildComponentAll<UIButton>(exchange, "Btn_Exchange");
				if (button != null)
				{
					UIButtonViewMessage uIButtonViewMessage2 = m_BtnContainer.BindButtonToEvent(button, TouchEvent.EXCHANGE, "btnNext");
					if (uIButtonViewMessage2 != null)
					{
						uIButtonViewMessage2.values.SetField("index", groupNo - 1 + "-" + (exchangeNo - 1));
					}
				}
			}
		}
	}

	public override void Update()
	{
		base.Update();
		if (m_UI != null)
		{
			m_UI.Update();
		}
	}

	protected override void StateLoad_Begin(sysStateMachine state)
	{
		m_Requests.Add(GetId(), appAsset.loader.LoadBuiltin(true, RESOURCE_PATH));
	}

	/// <summary>
	/// Proc 0 waits for the prefab, builds the panel and hides it until opening; proc 10 waits for
	/// the icons.
	/// </summary>
	protected override void StateLoad_Main(sysStateMachine state)
	{
		switch (state.proc)
		{
		case 0:
			if (m_Requests.IsLoaded())
			{
				sysAssetLoader.RequestInfo requestInfo = m_Requests.Get(GetId());
				if (requestInfo != null)
				{
					m_BtnContainer = appUIUtil.SetupButtonContainer(requestInfo, GetId());
					m_OpenClose = new appUiOpenCloseController();
					m_OpenClose.Initialize(m_BtnContainer.RootObject);
					Setup();
					m_BtnContainer.RootObject.SetActive(false);
				}
				// Set even when no request info was found, so loading does not stay at proc 0.
				state.proc = 10;
			}
			break;
		case 10:
			// The icons are advanced here so that IsIconsSetuped can become true before the view
			// goes idle.
			m_UI.Update();
			if (m_UI.IsIconsSetuped())
			{
				state.RequestState("idle");
				// 100 matches no case, so this method does nothing more while the state change is
				// pending.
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
		// The root must be active before the open animation starts, since loading left it hidden.
		m_BtnContainer.RootObject.SetActive(true);
		m_OpenClose.Open();
	}

	protected override void StateOpen_Main(sysStateMachine state)
	{
		if (m_OpenClose.IsOpened)
		{
			state.RequestState("main");
		}
	}

	protected override void StateOpen_End(sysStateMachine state)
	{
		// Flag read by the base view to know that opening finished.
		m_OpenEnd = true;
	}

	protected override void StateClose_Begin(sysStateMachine state)
	{
		m_OpenClose.Close();
	}

	protected override void StateClose_Main(sysStateMachine state)
	{
		if (m_OpenClose.IsClosed)
		{
			state.RequestState("idle");
		}
	}

	protected override void StateClose_End(sysStateMachine state)
	{
		m_CloseEnd = true;
		// Hidden only after the close animation has finished, so the animation stays visible.
		m_BtnContainer.RootObject.SetActive(false);
	}

	/// <summary>
	/// Parses the "g-e" index written by BindEvent and checks both parts against ExchangeParams. It
	/// then pushes an "exchangeTop" view with that entry's PatternId, replacing this one through
	/// ClosePush. An index out of range does nothing, and the handler returns false in every case.
	/// </summary>
	private bool OnExchange(sysEventController.Message msg)
	{
		sysValue value;
		if (msg.valueList.TryGetField("index", out value))
		{
			string v_string = value.v_string;
			string[] indices = v_string.Split('-');
			int groupIndex = int.Parse(indices[0]);
			int exchangeIndex = int.Parse(indices[1]);
			if (groupIndex >= 0 && groupIndex < appHomeParams.ExchangeParams.Length)
			{
				appHomeParams.ExchangeGroup exchangeGroup = appHomeParams.ExchangeParams[groupIndex];
				if (exchangeGroup != null && exchangeIndex >= 0 && exchangeIndex < exchangeGroup.Param.Length)
				{
					appHomeParams.ExchangeGroup.Params @params = exchangeGroup.Param[exchangeIndex];
					appHomeUnitExchangeTopView appHomeUnitExchangeTopView = new appHomeUnitExchangeTopView("exchangeTop");
					appHomeUnitExchangeTopView.SetPatternId(@params.PatternId);
					viewController.ClosePush(appHomeUnitExchangeTopView.GetId(), appHomeUnitExchangeTopView);
				}
			}
		}
		return false;
	}

	private bool OnShowStatus(sysEventController.Message msg)
	{
		return false;
	}

	/// <summary>
	/// Builds one UIGroup per Group01, Group02, ... child, in name order, so Groups[i] matches
	/// ExchangeParams[i].
	/// </summary>
	private class UIExchangeSelect
	{
		private UIGroup[] m_Groups = new UIGroup[0];

		public UIGroup[] Groups
		{
			get
			{
				return m_Groups;
			}
		}

		public UIExchangeSelect(GameObject root)
		{
			List<UIGroup> groups = new List<UIGroup>();
			int groupNo = 1;
			GameObject group = NGUIUtil.FindChildAll(root, "Group" + groupNo.ToString("00"));
			while (group != null)
			{
				groups.Add(new UIGroup(group));
				group = NGUIUtil.FindChildAll(root, "Group" + (++groupNo).ToString("00"));
			}
			m_Groups = groups.ToArray();
		}

		public void Update()
		{
			if (m_Groups != null && m_Groups.Length > 0)
			{
				UIGroup[] groups = m_Groups;
				foreach (UIGroup group in groups)
				{
					group.Update();
				}
			}
		}

		public void Release()
		{
			if (m_Groups != null && m_Groups.Length > 0)
			{
				UIGroup[] groups = m_Groups;
				foreach (UIGroup group in groups)
				{
					group.Release();
				}
				m_Groups = null;
			}
		}

		/// <summary>
		/// Returns true only when every group's icons are ready; an empty group list gives true.
		/// </summary>
		public bool IsIconsSetuped()
		{
			for (int i = 0; i < m_Groups.Length; i++)
			{
				if (!m_Groups[i].IsIconsSetuped())
				{
					return false;
				}
			}
			return true;
		}
	}

	private class UIGroup
	{
		private UILabel m_Caption;

		private UIChara[] m_Charas = new UIChara[0];

		public UIChara[] Charas
		{
			get
			{
				return m_Charas;
			}
		}

		/// <summary>
		/// The caption label is looked up under a "Caption" child. The exchanges are collected the
		/// same way as groups, stopping at the first missing "ExchangeNN".
		/// </summary>
		public UIGroup(GameObject root)
		{
			GameObject caption = NGUIUtil.FindChildAll(root, "Caption");
			if (caption != null)
			{
				m_Caption = NGUIUtil.FindChildComponentAll<UILabel>(caption, "Label");
			}
			List<UIChara> charas = new List<UIChara>();
			int exchangeNo = 1;
			GameObject exchange = NGUIUtil.FindChildAll(root, "Exchange" + exchangeNo.ToString("00"));
			while (exchange != null)
			{
				charas.Add(new UIChara(exchange));
				exchange = NGUIUtil.FindChildAll(root, "Exchange" + (++exchangeNo).ToString("00"));
			}
			m_Charas = charas.ToArray();
		}

		public void Update()
		{
			if (m_Charas != null && m_Charas.Length > 0)
			{
				UIChara[] charas = m_Charas;
				foreach (UIChara chara in charas)
				{
					chara.Update();
				}
			}
		}

		public void Release()
		{
			if (m_Charas != null && m_Charas.Length > 0)
			{
				UIChara[] charas = m_Charas;
				foreach (UIChara chara in charas)
				{
					chara.Release();
				}
				m_Charas = null;
			}
		}

		/// <summary>
		/// Replaces "&lt;n&gt;" in the localized "need" message with the value, e.g. 30 gives that
		/// message with "30". It does nothing when no caption label was found.
		/// </summary>
		public void SetCaption(int value)
		{
			if (m_Caption != null)
			{
				string @string = appMessageParam.GetString(appMessageParam.Category.UI, "Unit", "Exchange", "need");
				m_Caption.text = @string.Replace("<n>", value.ToString());
			}
		}

		public bool IsIconsSetuped()
		{
			// An empty character list gives true.
			for (int i = 0; i < m_Charas.Length; i++)
			{
				if (!m_Charas[i].IsIconSetuped())
				{
					return false;
				}
			}
			return true;
		}
	}

	private class UIChara
	{
		private appUICharaDataIcon m_DataIcon;

		private UILabel m_Name;

		private UILabel m_Info;

		private UILabel m_Num;

		public UIChara(GameObject root)
		{
			// The icon uses the "Chara" child in LIST style, and the labels are looked up by their
			// child names; any label may be null, so each setter checks it.
			m_DataIcon = new appUICharaDataIcon(NGUIUtil.FindChildAll(root, "Chara"), appUICharaDataIcon.IconType.LIST);
			m_Name = NGUIUtil.FindChildComponentAll<UILabel>(root, "Name");
			m_Info = NGUIUtil.FindChildComponentAll<UILabel>(root, "Information");
			m_Num = NGUIUtil.FindChildComponentAll<UILabel>(root, "Num");
			appUICharaIcon charaIcon = m_DataIcon.charaIcon;
			if (charaIcon != null)
			{
				charaIcon.SetIconObjects("Chara", "BG", "Attribute", "Weapon");
			}
		}

		public void Update()
		{
			if (m_DataIcon != null)
			{
				m_DataIcon.Update();
			}
		}

		public void Release()
		{
			if (m_DataIcon != null)
			{
				m_DataIcon.Release();
				m_DataIcon = null;
			}
		}

		public void SetId(int id)
		{
			if (m_DataIcon != null)
			{
				m_DataIcon.SetCharaParamId(id, true);
			}
		}

		public void SetName(string name)
		{
			if (m_Name != null)
			{
				m_Name.text = name;
			}
		}

		public void SetInfo(string info)
		{
			if (m_Info != null)
			{
				m_Info.text = info;
			}
		}

		public void SetNum(int value)
		{
			if (m_Num != null)
			{
				m_Num.text = value.ToString();
			}
		}

		public bool IsIconSetuped()
		{
			// Reads m_DataIcon without a null check, and Release nulls it, so this must only be
			// called before Release.
			return m_DataIcon.isIconSetuped;
		}
	}
}
