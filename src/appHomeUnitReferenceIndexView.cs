/*
 * Lists stages as buttons: after the prefab loads, UIReferenceIndex hides a "Btn_Group" template
 * and makes one visible copy for each entry in appStageParam.datas. Each copy shows the stage name
 * and main attribute along with randomly drawn possess counts. BindEvent then binds every numbered
 * copy to ITEM with its zero-based index stored on the message. OnItem reads that index back, logs
 * the stage id and pushes a details view, while the premium, normal and all buttons only play a
 * sound.
 */
using UnityEngine;
using System;
using System.Collections.Generic; // for List

public class appHomeUnitReferenceIndexView : sysViewBase
{
	private enum TouchEvent
	{
		RETURN = 0,
		PREMIUM,
		NORMAL,
		ALL,
		ITEM,
		MAX
	}

	/// <summary>
	/// A Type value picks which of the three filter buttons is shown as the current one.
	/// </summary>
	private enum Type
	{
		PREMIUM = 0,
		NORMAL,
		ALL,
		MAX
	}

	private class UIReferenceIndex
	{
		UIButton m_BtnPremium;
		UIButton m_BtnNormal;
		UIButton m_BtnAll;

		GameObject m_Origin;

		List<UIGroup> m_Groups = new List<UIGroup>();
		UIGrid[] m_Grids = new UIGrid[0];

		public UIReferenceIndex(GameObject root)
		{
			m_BtnPremium = NGUIUtil.FindChildComponentAll<UIButton>(root, "Btn_Premium", true);
			m_BtnNormal = NGUIUtil.FindChildComponentAll<UIButton>(root, "Btn_Normal", true);
			m_BtnAll = NGUIUtil.FindChildComponentAll<UIButton>(root, "Btn_All", true);

			// The template is hidden so that only its clones appear in the list.
			m_Origin = NGUIUtil.FindChildAll(root, "Btn_Group");
			if(m_Origin != null)
			{
				m_Origin.SetActive(false);
			}

			m_Grids = root.GetComponentsInChildren<UIGrid>(true);
		}

		/// <summary>
		/// Add reuses the first inactive group before cloning a new one, so hidden rows are
		/// recycled. It returns null when there is no template or the clone fails.
		/// </summary>
		public UIGroup Add()
		{
			if(m_Origin == null)
			{
				return null;
			}

			UIGroup group = m_Groups.Find(
				delegate (UIGroup g)
				{
					return !g.IsActive;
				});

			if(group != null)
			{
				group.Activate();
			}
			else
			{
				GameObject gameObject = GameObject.Instantiate(m_Origin);
				if(gameObject != null)
				{
					gameObject.SetActive(true);
					// The name comes from the count before adding, so the third clone becomes
					// "Btn_Group03" at list index 2, which matches the index BindEvent stores.
					gameObject.name = "Btn_Group" + (m_Groups.Count + 1).ToString("00");
					gameObject.transform.parent = m_Origin.transform.parent;
					// This spacing is provisional, since Reposition lays the rows out through the
					// grids.
					gameObject.transform.localPosition = Vector3.down * m_Groups.Count;
					gameObject.transform.localScale = Vector3.one;
					gameObject.transform.localRotation = Quaternion.identity;

					group = new UIGroup(gameObject);
					m_Groups.Add(group);
				}
			}
			Reposition();

			return group;
		}

		/// <summary>
		/// Deactive hides a group but keeps it in the list, so the indexes of later groups do not
		/// shift. Out-of-range indexes are ignored, though the grids are still repositioned.
		/// </summary>
		public void Deactive(int index)
		{
			if(index >= 0 && index < m_Groups.Count)
			{
				m_Groups[index].Deactivate();
			}
			Reposition();
		}

		/// <summary>
		/// The chosen type's button is disabled and the other two are enabled, so SetType(NORMAL)
		/// leaves premium and all enabled and normal disabled.
		/// </summary>
		public void SetType(Type type)
		{
			if(m_BtnPremium != null)
			{
				m_BtnPremium.isEnabled = type != Type.PREMIUM;

			}
			if(m_BtnNormal != null)
			{
				m_BtnNormal.isEnabled = type != Type.NORMAL;
			}
			if(m_BtnAll != null)
			{
				m_BtnAll.isEnabled = type != Type.ALL;
			}
		}

		private void Reposition()
		{
			foreach(UIGrid grid in m_Grids)
			{
				grid.Reposition();
			}
		}

		/// <summary>
		/// Each call returns a new array copied from the list.
		/// </summary>
		public UIGroup[] GetGroups()
		{
			return m_Groups.ToArray();
		}
	}

	private class UIGroup
	{
		GameObject m_Root;
		UILabel m_Name;
		UISprite m_Attribute;
		UILabel m_PossessValue;
		UILabel m_PossessMax;
		GameObject m_Complete;

		string m_Id = string.Empty;

		public UIGroup(GameObject root)
		{
			m_Root = root;
			m_Name = NGUIUtil.FindChildComponentAll<UILabel>(root, "Name", true);
			m_Attribute = NGUIUtil.FindChildComponentAll<UISprite>(root, "Attribute", true);
			m_PossessValue = NGUIUtil.FindChildComponentAll<UILabel>(root, "Value", true);
			m_PossessMax = NGUIUtil.FindChildComponentAll<UILabel>(root, "Max", true);
			m_Complete = NGUIUtil.FindChildAll(root, "Complete", true);
		}

		/// <summary>
		/// This reads activeSelf, so a group counts as active even when a parent is hidden, and it
		/// is false when there is no root.
		/// </summary>
		public bool IsActive
		{
			get
			{
				return m_Root != null? m_Root.activeSelf: false;
			}
		}

		public void Activate()
		{
			if(m_Root != null)
			{
				m_Root.SetActive(true);
			}
		}

		public void Deactivate()
		{
			if(m_Root != null)
			{
				m_Root.SetActive(false);
			}
		}

		public void SetName(string name)
		{
			if(m_Name != null)
			{
				m_Name.text = name;
			}
		}

		public void SetAttribute(appCommonParam.AttrType type)
		{
			if(m_Attribute != null)
			{
				m_Attribute.spriteName = appUIUtil.GetAttributeIconName(type);
			}
		}

		public void SetPossessValue(int value)
		{
			if(m_PossessValue != null)
			{
				m_PossessValue.text = value.ToString();
			}
		}

		public void SetPossessMax(int value)
		{
			if(m_PossessMax != null)
			{
				m_PossessMax.text = value.ToString();
			}
		}

		public void SetCompleteActive(bool isActive)
		{
			if(m_Complete  != null)
			{
				m_Complete.SetActive(isActive);
			}
		}

		public void SetId(string id)
		{
			m_Id = id;
		}

		public string GetId()
		{
			return m_Id;
		}
	}

	private appUIButtonContainer m_BtnContainer;
	private appUiOpenCloseController m_OpenClose;
	private UIReferenceIndex m_UI;

	public appHomeUnitReferenceIndexView(string id) : base(id) {}

	static readonly string PREFAB_NAME = "Prefabs/UI/Unit/Panel_ReferenceIndex.prefab";

	override public void Initialize(sysViewController controller)
	{
		base.Initialize(controller);

		touchEvent.Initialize((int)TouchEvent.MAX);
		touchEvent.SetProcess(0, TouchEvent.RETURN, OnTouchReturn);
		touchEvent.SetProcess(0, TouchEvent.PREMIUM, OnPremium);
		touchEvent.SetProcess(0, TouchEvent.NORMAL, OnNormal);
		touchEvent.SetProcess(0, TouchEvent.ALL, OnAll);
		touchEvent.SetProcess(0, TouchEvent.ITEM, OnItem);
	}

	void Setup()
	{
		m_UI = new UIReferenceIndex(m_BtnContainer.RootObject);

		// Buttons are created in the dictionary's enumeration order, and that order fixes each
		// stage's index.
		Dictionary<string, appStageParam.Data> dictionary = appStageParam.datas;
		foreach(var item in dictionary)
		{
			UIGroup group = m_UI.Add();
			if(group != null)
			{
				group.SetId(item.Value.GetId());
				group.SetName(item.Value.GetName());

				// Integer Random.Range excludes its upper bound, so possessMax falls between 1 and
				// 14 and possessValue between 0 and possessMax − 1; a max of 5, for example, gives
				// a value of 0 to 4.
				int possessMax = UnityEngine.Random.Range(1, 15);
				int possessValue = UnityEngine.Random.Range(0, possessMax);
				group.SetPossessValue(possessValue);
				group.SetPossessMax(possessMax);
				group.SetCompleteActive(possessValue >= possessMax);
				group.SetAttribute(item.Value.GetMainAttr());
			}
		}
	}

	void BindEvent()
	{
		m_BtnContainer.BindButtonToEvent("Btn_Return", TouchEvent.RETURN, "btnBack", 1.0f);
		m_BtnContainer.BindButtonToEvent("Btn_Premium", TouchEvent.PREMIUM);
		m_BtnContainer.BindButtonToEvent("Btn_Normal", TouchEvent.NORMAL);
		m_BtnContainer.BindButtonToEvent("Btn_All", TouchEvent.ALL);
		// Buttons are walked from Btn_Group01 until a number is missing, and i − 1 is stored so
		// that Btn_Group01 maps to index 0 in GetGroups.
		int i = 1;
		UIButton buttonItem = NGUIUtil.FindChildComponentAll<UIButton>(m_BtnContainer.RootObject, "Btn_Group" + i.ToString("00"), true);
		while(buttonItem != null)
		{
			UIButtonViewMessage message = m_BtnContainer.BindButtonToEvent(buttonItem, TouchEvent.ITEM);
			if(message != null)
			{
				message.values.SetField("index", i - 1);
			}
			buttonItem = NGUIUtil.FindChildComponentAll<UIButton>(m_BtnContainer.RootObject, "Btn_Group" + (++i).ToString("00"), true);
		}
	}

	protected override void StateLoad_Begin(sysStateMachine state)
	{
		m_Requests.Add(GetId(), appAsset.loader.LoadBuiltin(true, PREFAB_NAME));
	}

	/// <summary>
	/// Everything is built in one step here, and Setup must come before BindEvent because BindEvent
	/// searches for the clones that Setup creates.
	/// </summary>
	protected override void StateLoad_End(sysStateMachine state)
	{
		sysAssetLoader.RequestInfo request = m_Requests.Get(GetId());
		if(request != null)
		{
			m_BtnContainer = appUIUtil.SetupButtonContainer(request, GetId());

			m_OpenClose = new appUiOpenCloseController();
			m_OpenClose.Initialize(m_BtnContainer.RootObject);
			Setup();
			BindEvent();
			m_BtnContainer.RootObject.SetActive(false);
		}
	}

	protected override void StateOpen_Begin(sysStateMachine state)
	{
		m_BtnContainer.RootObject.SetActive(true);
		m_OpenClose.Open();
	}

	protected override void StateOpen_Main(sysStateMachine state)
	{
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
			state.RequestState("idle");
		}
	}

	protected override void StateClose_End(sysStateMachine state)
	{
		m_CloseEnd = true;
		m_BtnContainer.RootObject.SetActive(false);
	}

	/// <summary>
	/// The filter handlers only play the "btnNext" sound.
	/// </summary>
	bool OnPremium(sysEventController.Message msg)
	{
		appSoundManager.instance.PlaySE("btnNext", 1.0f);
		return false;
	}

	bool OnNormal(sysEventController.Message msg)
	{
		appSoundManager.instance.PlaySE("btnNext", 1.0f);
		return false;
	}

	bool OnAll(sysEventController.Message msg)
	{
		appSoundManager.instance.PlaySE("btnNext", 1.0f);
		return false;
	}

	/// <summary>
	/// This reads the "index" field set in BindEvent and checks it against the current groups
	/// before logging that group's stage id. It then pushes a new details view under
	/// "unitRefDetails" and plays the sound after the push.
	/// </summary>
	bool OnItem(sysEventController.Message msg)
	{
		sysValue index = null;
		if(msg.valueList.TryGetField("index", out index))
		{
			int valeu = index.v_int;
			UIGroup[] groups = m_UI.GetGroups();
			if(valeu >= 0 && valeu < groups.Length)
			{
				Debug.Log("stageId -> " + groups[valeu].GetId());
				viewController.ClosePush("unitRefDetails", new appHomeUnitReferenceDetailsView("unitRefDetails"));
				appSoundManager.instance.PlaySE("btnNext", 1.0f);
			}
		}
		return false;
	}
}
