/*
 * Shows reference details: once the prefab is loaded, a template "Group" object is cloned, and
 * inside each clone a template "CharaButton" is copied iconMax times. The numbered copies are
 * wrapped in UIGroup and icon helpers and filled from character parameter data. The load state
 * keeps pumping the helpers' Update until every icon reports it is set up, and only then moves to
 * "idle". Opening and closing follow the same show, animate and hide pattern as the other unit
 * views, and Update keeps forwarding to the helpers afterwards.
 */
using UnityEngine;
using System.Collections.Generic;

public class appHomeUnitReferenceDetailsView : sysViewBase
{
	/// <summary>
	/// This serves both as the number of icon copies made per group and as the value shown for both
	/// possess labels.
	/// </summary>
	const int iconMax = 20;
	private enum TouchEvent
	{
		RETURN = 0,

		MAX
	}

	/// <summary>
	/// Collects children named Group01, Group02 and so on, stopping at the first missing number, so
	/// the numbering must have no gaps, which is what CreateClone produces.
	/// </summary>
	private class UIReferenceDetails
	{
		UIGroup[] m_Groups = new UIGroup[0];

		public UIReferenceDetails(GameObject root)
		{
			List<UIGroup> tmp = new List<UIGroup>();

			int i = 1;
			// The "00" format pads to two digits: i = 1 gives "Group01" and i = 12 gives
			// "Group12".
			GameObject elem = NGUIUtil.FindChildAll(root, "Group" + i.ToString("00"), true);
			while(elem != null)
			{
				tmp.Add(new UIGroup(elem));
				elem = NGUIUtil.FindChildAll(root, "Group" + (++i).ToString("00"), true);
			}

			m_Groups = tmp.ToArray();
		}

		public void Release()
		{
			if(m_Groups != null)
			{
				foreach(UIGroup elem in m_Groups)
				{
					if(elem != null)
					{
						elem.Release();
					}
				}
				m_Groups = null;
			}
		}

		public void Update()
		{
			foreach(UIGroup elem in m_Groups)
			{
				elem.Update();
			}
		}

		public UIGroup[] GetGroups()
		{
			return m_Groups;
		}

		/// <summary>
		/// This is true only when every icon in every group is ready, and with no groups it returns
		/// true at once.
		/// </summary>
		public bool IsIconSetuped()
		{
			foreach(UIGroup elem in m_Groups)
			{
				if(!elem.IsIconSetuped())
				{
					return false;
				}
			}
			return true;
		}
	}

	private class UIGroup
	{
		UILabel m_Name;
		GameObject m_Complete;
		UILabel m_PossessValue;
		UILabel m_PossessMax;

		appUICharaDataIcon[] m_Icons = new appUICharaDataIcon[0];

		public UIGroup(GameObject root)
		{
			GameObject node = null;

			// Each part is optional, and the name label is looked up only when a "Title" node
			// exists.
			m_Complete = NGUIUtil.FindChildAll(root, "Complete", true);

			node = NGUIUtil.FindChildAll(root, "Title", true);
			if(node != null)
			{
				m_Name = NGUIUtil.FindChildComponentAll<UILabel>(node, "Label", true);
			}

			node = NGUIUtil.FindChildAll(root, "Possess", true);
			m_PossessValue = NGUIUtil.FindChildComponentAll<UILabel>(node, "Value", true);
			m_PossessMax = NGUIUtil.FindChildComponentAll<UILabel>(node, "Max", true);

			List<appUICharaDataIcon> tmp = new List<appUICharaDataIcon>();
			int i = 1;
			// Icons are found by the same gap-free numbering, CharaButton01 upward, and each is
			// wrapped as a LIST icon.
			GameObject elem = NGUIUtil.FindChildAll(root, "CharaButton" + i.ToString("00"), true);
			while(elem != null)
			{// キャラアイコンを必要なだけ探して設定する
				appUICharaDataIcon icon = new appUICharaDataIcon(elem, appUICharaDataIcon.IconType.LIST);
				if(icon != null)
				{
					appUICharaIcon charaIcon = icon.charaIcon;
					if(charaIcon != null)
					{// パーツ構成は一般的なものを採用している
						charaIcon.SetIconObjects(
							"Chara",			// palette path of texture type parts.
							"BG",				// palette path of texture type parts.
							"Attribute",		// palette path of texture type parts.
							"Weapon",			// palette path of texture type parts.
							string.Empty,		// palette path of texture type parts.
							"Frame",			// palette path of texture type parts.
							"FrameRainbow",		// palette path of texture type parts.
							"Off");				// child object name of off model parts.
					}
					tmp.Add(icon);
				}

				elem = NGUIUtil.FindChildAll(root, "CharaButton" + (++i).ToString("00"), true);
			}
			m_Icons = tmp.ToArray();
		}

		public void Update()
		{
			foreach(appUICharaDataIcon icon in m_Icons)
			{
				icon.Update();
			}
		}

		public void Release()
		{
			foreach(appUICharaDataIcon icon in m_Icons)
			{
				if(icon != null)
				{
					icon.Release();
				}
			}
			m_Icons = null;
		}

		public void SetName(string name)
		{
			if(m_Name != null)
			{
				m_Name.text = name;
			}
		}

		public void SetCompleteActive(bool isActive)
		{
			if(m_Complete != null)
			{
				m_Complete.SetActive(isActive);
			}
		}

		public void SetPossessValue(int value)
		{
			if(m_PossessValue != null)
			{
				m_PossessValue.text = value.ToString();
			}
		}

		public void SetPossessMax(int max)
		{
			if(m_PossessMax != null)
			{
				m_PossessMax.text = max.ToString();
			}
		}

		public appUICharaDataIcon[] GetIcons()
		{
			return m_Icons;
		}

		/// <summary>
		/// This is true once every icon's isIconSetuped flag is set, and an empty icon array counts
		/// as ready.
		/// </summary>
		public bool IsIconSetuped()
		{
			foreach(appUICharaDataIcon elem in m_Icons)
			{
				if(!elem.isIconSetuped)
				{
					return false;
				}
			}
			return true;
		}
	}

	private appUIButtonContainer m_BtnContainer;
	private appUiOpenCloseController m_OpenClose;
	private UIReferenceDetails m_UI;

	public appHomeUnitReferenceDetailsView(string id) : base(id) {}

	static readonly string PREFAB_NAME = "Prefabs/UI/Unit/Panel_ReferenceDetails.prefab";

	override public void Initialize(sysViewController controller)
	{
		base.Initialize(controller);

		touchEvent.Initialize((int)TouchEvent.MAX);
		touchEvent.SetProcess(0, TouchEvent.RETURN, OnTouchReturn);
	}

	public override void Release()
	{
		// The base view is released first here, then the helpers, then the container.
		base.Release();

		if(m_UI != null)
		{
			m_UI.Release();
		}

		if(m_BtnContainer != null)
		{
			m_BtnContainer.Release();
			m_BtnContainer = null;
		}
	}

	void CreateClone()
	{
		// The template keeps its plain name "Group", so only the numbered copies are picked up
		// later by UIReferenceDetails.
		GameObject groupOrigin = NGUIUtil.FindChildAll(m_BtnContainer.RootObject, "Group", true);
		if(groupOrigin != null)
		{
			GameObject[] cloneGroup = appUIUtil.DuplicateObject(groupOrigin, 1);
			for(int i = 0; i < cloneGroup.Length; i++)
			{
				GameObject obj = cloneGroup[i];
				// The copies are named from 01 by their index in the returned array, so i = 0
				// gives "Group01".
				obj.name = "Group" + (i + 1).ToString("00");
				obj.transform.parent = groupOrigin.transform.parent;
				// These positions are only provisional, because the UIGrid repositioning at the
				// end of this method lays the copies out.
				obj.transform.localPosition = Vector3.right * i;
				obj.transform.localScale = Vector3.one;
				obj.transform.localRotation = Quaternion.identity;

				GameObject iconOrigin = NGUIUtil.FindChildAll(obj, "CharaButton", true);
				if(iconOrigin != null)
				{
					// Each group copy gets its own iconMax copies of its CharaButton, named
					// CharaButton01 through CharaButton20 when 20 are returned.
					GameObject[] cloneIcon = appUIUtil.DuplicateObject(iconOrigin, iconMax);
					for(int j = 0; j < cloneIcon.Length; j++)
					{
						GameObject icon = cloneIcon[j];
						icon.name = "CharaButton" + (j + 1).ToString("00");
						icon.transform.parent = iconOrigin.transform.parent;
						icon.transform.localPosition = Vector3.right * j;
						icon.transform.localScale = Vector3.one;
						icon.transform.localRotation = Quaternion.identity;
					}
				}
			}
		}

		// Passing true includes inactive grids, since the root may still be hidden at this point.
		UIGrid[] grids = m_BtnContainer.RootObject.GetComponentsInChildren<UIGrid>(true);
		foreach(UIGrid grid in grids)
		{// UIGridの再配置。
			grid.Reposition();
		}
	}

	/// <summary>
	/// This must run after CreateClone, because the helpers only find the numbered copies. Group i
	/// is labelled "グループ" plus i + 1, so the first is "グループ1". Possess value and max are both
	/// iconMax and the complete mark is shown. Icon j of every group takes datas[j], so the data
	/// array needs at least as many entries as icons per group.
	/// </summary>
	void Setup()
	{
		m_UI = new UIReferenceDetails(m_BtnContainer.RootObject);

		appCharaParam.Data[] datas = appCharaParam.GetDatas();

		UIGroup[] groups = m_UI.GetGroups();
		for(int i = 0; i < groups.Length; i++)
		{
			groups[i].SetName("グループ" + (i + 1).ToString());
			groups[i].SetPossessValue(iconMax);
			groups[i].SetPossessMax(iconMax);
			groups[i].SetCompleteActive(true);

			appUICharaDataIcon[] icons = groups[i].GetIcons();
			for(int j = 0; j < icons.Length; j++)
			{
				icons[j].SetCharaParamId(datas[j].GetIdToInt(), true);
			}
		}
	}

	void BindEvent()
	{
		m_BtnContainer.BindButtonToEvent("Btn_Return", TouchEvent.RETURN, "btnBack", 1.0f);
	}

	public override void Update()
	{
		base.Update();

		if(m_UI != null)
		{
			m_UI.Update();
		}
	}

	protected override void StateLoad_Begin(sysStateMachine state)
	{
		m_Requests.Add(GetId(), appAsset.loader.LoadBuiltin(true, PREFAB_NAME));
	}

	/// <summary>
	/// proc 0 waits for the asset, builds the UI in the order clone, fill, bind, then hide, and
	/// moves to proc 10. proc 10 updates the icons each frame until all are set up, then asks for
	/// "idle" and sets proc 100, which matches no case, so nothing runs after that.
	/// </summary>
	protected override void StateLoad_Main(sysStateMachine state)
	{
		switch(state.proc)
		{
			case 0:
				if(m_Requests.IsLoaded())
				{
					sysAssetLoader.RequestInfo request = m_Requests.Get(GetId());
					if(request != null)
					{
						m_BtnContainer = appUIUtil.SetupButtonContainer(request, GetId());

						m_OpenClose = new appUiOpenCloseController();
						m_OpenClose.Initialize(m_BtnContainer.RootObject);
						CreateClone();
						Setup();
						BindEvent();
						m_BtnContainer.RootObject.SetActive(false);
					}
					state.proc = 10;
				}
				break;

			case 10:
				m_UI.Update();

				if(m_UI.IsIconSetuped())
				{
					state.RequestState("idle");
					state.proc = 100;
				}
				break;
		}
	}

	/// <summary>
	/// All loading work happens in StateLoad_Main, so nothing is left to do here.
	/// </summary>
	protected override void StateLoad_End(sysStateMachine state)
	{}

	protected override void StateOpen_Begin(sysStateMachine state)
	{
		m_BtnContainer.RootObject.SetActive(true);
		m_OpenClose.Open();
	}

	protected override void StateOpen_Main(sysStateMachine state)
	{
		// Polled while opening, and the state moves to "main" once open.
		if(m_OpenClose.IsOpened)
		{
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
		if(m_OpenClose.IsClosed)
		{
			// Polled while closing, and the state returns to "idle" once closed.
			state.RequestState("idle");
		}
	}

	protected override void StateClose_End(sysStateMachine state)
	{
		m_CloseEnd = true;
		m_BtnContainer.RootObject.SetActive(false);
	}
}
