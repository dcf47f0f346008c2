/*
 * Builds and runs the player-title screen: it loads a panel prefab, wraps its front and rear title
 * pages and its two tab buttons in small helper classes, and switches pages when a tab is tapped.
 * StateLoad_End creates the button container and open/close controller, then Setup builds the
 * helper tree (ObjectsSetup) and binds the buttons (BindEvent), and the panel stays hidden until
 * the open state shows it. Title entries on each page are found by the names Title01, Title02, ...
 * until one is missing, both when labelling and when binding taps, so an item's position in its
 * page matches the "index" value its tap message carries. Tapping an entry pushes a single-button
 * window over the view.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class appHomePlayerTitleView : sysViewBase
{
	/// <summary>
	/// Touch event ids; MAX equals 4, the count passed to touchEvent.Initialize, and the other four
	/// are each registered there.
	/// </summary>
	private enum TouchEvent
	{
		RETURN,
		FRONT,
		REAR,
		TITLE,
		MAX
	}

	/// <summary>
	/// Wraps the whole panel: the tab strip holding the current-title buttons plus the front and
	/// rear pages, and remembers which page is shown.
	/// </summary>
	private class UIPlayerTitle
	{
		public enum ActiveType
		{
			FRONT,
			REAR,
			NONE
		}

		private appHomePlayerTitleView.UICurrentTitle m_Current;

		private appHomePlayerTitleView.UIPage m_Front;

		private appHomePlayerTitleView.UIPage m_Rear;

		/// <summary>
		/// Stays NONE until the first SetType; ObjectsSetup sets FRONT right after construction.
		/// </summary>
		private appHomePlayerTitleView.UIPlayerTitle.ActiveType m_Type = appHomePlayerTitleView.UIPlayerTitle.ActiveType.NONE;

		public appHomePlayerTitleView.UIPlayerTitle.ActiveType Type
		{
			get
			{
				return this.m_Type;
			}
		}

		public appHomePlayerTitleView.UICurrentTitle Current
		{
			get
			{
				return this.m_Current;
			}
		}

		public appHomePlayerTitleView.UIPage Front
		{
			get
			{
				return this.m_Front;
			}
		}

		public appHomePlayerTitleView.UIPage Rear
		{
			get
			{
				return this.m_Rear;
			}
		}

		/// <summary>
		/// The pages are built only when a ScrollView child exists; otherwise Front and Rear stay
		/// null and SetType skips them.
		/// </summary>
		public UIPlayerTitle(GameObject root)
		{
			// UICurrentTitle checks for a null root, so a missing "Title" child leaves its buttons
			// and arrows unset instead of throwing.
			this.m_Current = new appHomePlayerTitleView.UICurrentTitle(NGUIUtil.FindChildAll(root, "Title", true));
			GameObject scrollView = NGUIUtil.FindChildAll(root, "ScrollView", true);
			if (scrollView != null)
			{
				this.m_Front = new appHomePlayerTitleView.UIPage(NGUIUtil.FindChildAll(root, "Front", true));
				this.m_Rear = new appHomePlayerTitleView.UIPage(NGUIUtil.FindChildAll(root, "Rear", true));
			}
		}

		/// <summary>
		/// Shows one page and hides the other, then updates the tab arrows; NONE leaves both pages
		/// as they are but turns both arrows off, and the stored type is updated last.
		/// </summary>
		public void SetType(appHomePlayerTitleView.UIPlayerTitle.ActiveType type)
		{
			switch (type)
			{
			case appHomePlayerTitleView.UIPlayerTitle.ActiveType.FRONT:
				if (this.m_Front != null)
				{
					this.m_Front.Activate();
				}
				if (this.m_Rear != null)
				{
					this.m_Rear.Deactivate();
				}
				break;
			case appHomePlayerTitleView.UIPlayerTitle.ActiveType.REAR:
				if (this.m_Front != null)
				{
					this.m_Front.Deactivate();
				}
				if (this.m_Rear != null)
				{
					this.m_Rear.Activate();
				}
				break;
			}
			if (this.m_Current != null)
			{
				this.m_Current.SetType(type);
			}
			this.m_Type = type;
		}
	}

	/// <summary>
	/// Holds the Btn_Front and Btn_Rear tab buttons; each button's "Arrow" child marks the selected
	/// tab.
	/// </summary>
	private class UICurrentTitle
	{
		private appHomePlayerTitleView.UIItem m_Front;

		private appHomePlayerTitleView.UIItem m_Rear;

		private GameObject m_FrontArrow;

		private GameObject m_RearArrow;

		public appHomePlayerTitleView.UIItem Front
		{
			get
			{
				return this.m_Front;
			}
		}

		public appHomePlayerTitleView.UIItem Rear
		{
			get
			{
				return this.m_Rear;
			}
		}

		public UICurrentTitle(GameObject root)
		{
			if (root != null)
			{
				GameObject button = NGUIUtil.FindChildAll(root, "Btn_Front", true);
				if (button != null)
				{
					this.m_Front = new appHomePlayerTitleView.UIItem(button);
					this.m_FrontArrow = NGUIUtil.FindChildAll(button, "Arrow", true);
				}
				button = NGUIUtil.FindChildAll(root, "Btn_Rear", true);
				if (button != null)
				{
					this.m_Rear = new appHomePlayerTitleView.UIItem(button);
					this.m_RearArrow = NGUIUtil.FindChildAll(button, "Arrow", true);
				}
			}
		}

		/// <summary>
		/// Arrow visibility follows the active page, and NONE turns both arrows off.
		/// </summary>
		public void SetType(appHomePlayerTitleView.UIPlayerTitle.ActiveType type)
		{
			switch (type)
			{
			case appHomePlayerTitleView.UIPlayerTitle.ActiveType.FRONT:
				if (this.m_FrontArrow != null)
				{
					this.m_FrontArrow.SetActive(true);
				}
				if (this.m_RearArrow != null)
				{
					this.m_RearArrow.SetActive(false);
				}
				return;
			case appHomePlayerTitleView.UIPlayerTitle.ActiveType.REAR:
				if (this.m_FrontArrow != null)
				{
					this.m_FrontArrow.SetActive(false);
				}
				if (this.m_RearArrow != null)
				{
					this.m_RearArrow.SetActive(true);
				}
				return;
			case appHomePlayerTitleView.UIPlayerTitle.ActiveType.NONE:
				if (this.m_FrontArrow != null)
				{
					this.m_FrontArrow.SetActive(false);
				}
				if (this.m_RearArrow != null)
				{
					this.m_RearArrow.SetActive(false);
				}
				return;
			default:
				return;
			}
		}
	}

	/// <summary>
	/// One page of titles; its root is shown or hidden as a whole, and its items are collected from
	/// Title01 upward.
	/// </summary>
	private class UIPage
	{
		private GameObject m_Root;

		private appHomePlayerTitleView.UIItem[] m_Items;

		public UIPage(GameObject root)
		{
			this.m_Root = root;
			List<appHomePlayerTitleView.UIItem> list = new List<appHomePlayerTitleView.UIItem>();
			// Probes Title01, Title02, ... and stops at the first missing name, so with Title01,
			// Title02 and Title04 present only two items are wrapped. The "00" format pads to two
			// digits, and from 100 on it gives three.
			int number = 1;
			GameObject title = NGUIUtil.FindChildAll(root, "Title" + number.ToString("00"), true);
			while (title != null)
			{
				list.Add(new appHomePlayerTitleView.UIItem(title));
				number++;
				title = NGUIUtil.FindChildAll(root, "Title" + number.ToString("00"), true);
			}
			// The item array is fixed at construction; a page with no Title01 gives an empty
			// array, not null.
			this.m_Items = list.ToArray();
		}

		public void Activate()
		{
			if (this.m_Root != null)
			{
				this.m_Root.SetActive(true);
			}
		}

		public void Deactivate()
		{
			if (this.m_Root != null)
			{
				this.m_Root.SetActive(false);
			}
		}

		public appHomePlayerTitleView.UIItem[] GetItems()
		{
			return this.m_Items;
		}
	}

	/// <summary>
	/// Wraps one entry's "Label" child; with no label, SetText does nothing and GetText returns an
	/// empty string.
	/// </summary>
	private class UIItem
	{
		private UILabel m_Label;

		public UIItem(GameObject root)
		{
			if (root != null)
			{
				this.m_Label = NGUIUtil.FindChildComponentAll<UILabel>(root, "Label", true);
			}
		}

		public void SetText(string text)
		{
			if (this.m_Label != null)
			{
				this.m_Label.text = text;
			}
		}

		public string GetText()
		{
			return (this.m_Label != null) ? this.m_Label.text : string.Empty;
		}
	}

	private static readonly string RESOURCE_PATH = "Prefabs/UI/Other/Panel_PlayerTitle.prefab";

	private appUIButtonContainer m_BtnContainer;

	private appUiOpenCloseController m_OpenClose;

	/// <summary>
	/// Built in ObjectsSetup, so it is null until loading has finished.
	/// </summary>
	private appHomePlayerTitleView.UIPlayerTitle m_UI;

	public appHomePlayerTitleView(string id) : base(id)
	{
	}

	/// <summary>
	/// Registers handlers under the same TouchEvent ids that BindEvent later attaches to buttons.
	/// </summary>
	public override void Initialize(sysViewController controller)
	{
		base.Initialize(controller);
		this.touchEvent.Initialize(4);
		this.touchEvent.SetProcess(0, appHomePlayerTitleView.TouchEvent.RETURN, new sysEventController.EventProcess(this.OnTouchReturn));
		this.touchEvent.SetProcess(0, appHomePlayerTitleView.TouchEvent.FRONT, new sysEventController.EventProcess(this.OnFront));
		this.touchEvent.SetProcess(0, appHomePlayerTitleView.TouchEvent.REAR, new sysEventController.EventProcess(this.OnRear));
		this.touchEvent.SetProcess(0, appHomePlayerTitleView.TouchEvent.TITLE, new sysEventController.EventProcess(this.OnTitle));
	}

	/// <summary>
	/// Runs from StateLoad_End after the button container exists, because both steps search its
	/// root object.
	/// </summary>
	private void Setup()
	{
		this.ObjectsSetup();
		this.BindEvent();
	}

	private void ObjectsSetup()
	{
		this.m_UI = new appHomePlayerTitleView.UIPlayerTitle(this.m_BtnContainer.RootObject);
		this.m_UI.SetType(appHomePlayerTitleView.UIPlayerTitle.ActiveType.FRONT);
		// Each entry gets a fixed prefix plus its one-based two-digit number, so the third front
		// entry ends in "03" and the first rear entry in "01".
		appHomePlayerTitleView.UIItem[] items = this.m_UI.Front.GetItems();
		for (int i = 0; i < items.Length; i++)
		{
			items[i].SetText("前称号" + (i + 1).ToString("00"));
		}
		items = this.m_UI.Rear.GetItems();
		for (int j = 0; j < items.Length; j++)
		{
			items[j].SetText("後称号" + (j + 1).ToString("00"));
		}
	}

	private void BindEvent()
	{
		// Only the Return and title-entry bindings pass a sound name; the tab handlers play their
		// sound in code instead.
		this.m_BtnContainer.BindButtonToEvent("Btn_Return", appHomePlayerTitleView.TouchEvent.RETURN, "btnBack", 1f);
		this.m_BtnContainer.BindButtonToEvent("Btn_Front", appHomePlayerTitleView.TouchEvent.FRONT);
		this.m_BtnContainer.BindButtonToEvent("Btn_Rear", appHomePlayerTitleView.TouchEvent.REAR);
		// Scans the same Title01.. names as UIPage but for a UIButton component, so the loop ends
		// at the first name that is missing or has no UIButton.
		GameObject page = NGUIUtil.FindChildAll(this.m_BtnContainer.RootObject, "Front", true);
		int i = 1;
		UIButton button = NGUIUtil.FindChildComponentAll<UIButton>(page, "Title" + i.ToString("00"), true);
		while (button != null)
		{
			UIButtonViewMessage message = this.m_BtnContainer.BindButtonToEvent(button, appHomePlayerTitleView.TouchEvent.TITLE, "btnNext", 1f);
			if (message != null)
			{
				// "type" 0 marks the front page and 1 the rear; "index" is zero-based, so Title03
				// carries 2, matching its slot in UIPage.GetItems.
				message.values.SetField("type", 0);
				message.values.SetField("index", i - 1);
			}
			i++;
			button = NGUIUtil.FindChildComponentAll<UIButton>(page, "Title" + i.ToString("00"), true);
		}
		page = NGUIUtil.FindChildAll(this.m_BtnContainer.RootObject, "Rear", true);
		i = 1;
		button = NGUIUtil.FindChildComponentAll<UIButton>(page, "Title" + i.ToString("00"), true);
		while (button != null)
		{
			UIButtonViewMessage message = this.m_BtnContainer.BindButtonToEvent(button, appHomePlayerTitleView.TouchEvent.TITLE, "btnNext", 1f);
			if (message != null)
			{
				message.values.SetField("type", 1);
				message.values.SetField("index", i - 1);
			}
			i++;
			button = NGUIUtil.FindChildComponentAll<UIButton>(page, "Title" + i.ToString("00"), true);
		}
	}

	/// <summary>
	/// The container is nulled after release, so a second Release call skips it.
	/// </summary>
	public override void Release()
	{
		if (this.m_BtnContainer != null)
		{
			this.m_BtnContainer.Release();
			this.m_BtnContainer = null;
		}
		base.Release();
	}

	protected override void StateLoad_Begin(sysStateMachine state)
	{
		// The request is stored under this view's id, and StateLoad_End reads it back with the
		// same key.
		this.m_Requests.Add(this.GetId(), appAsset.loader.LoadBuiltin(true, appHomePlayerTitleView.RESOURCE_PATH, null));
	}

	protected override void StateLoad_End(sysStateMachine state)
	{
		// If no request is stored under the id, the container, controller and helpers all stay
		// unset.
		sysAssetLoader.RequestInfo request = this.m_Requests.Get(this.GetId());
		if (request != null)
		{
			this.m_BtnContainer = appUIUtil.SetupButtonContainer(request, this.GetId());
			this.m_OpenClose = new appUiOpenCloseController();
			this.m_OpenClose.Initialize(this.m_BtnContainer.RootObject);
			this.Setup();
			// Hidden after setup, so the panel appears only when StateOpen_Begin activates it.
			this.m_BtnContainer.RootObject.SetActive(false);
		}
	}

	protected override void StateOpen_Begin(sysStateMachine state)
	{
		this.m_BtnContainer.RootObject.SetActive(true);
		this.m_OpenClose.Open();
	}

	/// <summary>
	/// Stays in the open state until the controller reports IsOpened, then requests "main".
	/// </summary>
	protected override void StateOpen_Main(sysStateMachine state)
	{
		if (this.m_OpenClose.IsOpened)
		{
			state.RequestState("main");
		}
	}

	protected override void StateOpen_End(sysStateMachine state)
	{
		this.m_OpenEnd = true;
	}

	protected override void StateClose_Begin(sysStateMachine state)
	{
		this.m_OpenClose.Close();
	}

	protected override void StateClose_Main(sysStateMachine state)
	{
		if (this.m_OpenClose.IsClosed)
		{
			state.RequestState("idle");
		}
	}

	/// <summary>
	/// The panel is deactivated only here, after StateClose_Main has seen IsClosed.
	/// </summary>
	protected override void StateClose_End(sysStateMachine state)
	{
		this.m_CloseEnd = true;
		this.m_BtnContainer.RootObject.SetActive(false);
	}

	private bool OnFront(sysEventController.Message msg)
	{
		this.m_UI.SetType(appHomePlayerTitleView.UIPlayerTitle.ActiveType.FRONT);
		appSoundManager.instance.PlaySE("btnNext", 1f);
		return false;
	}

	private bool OnRear(sysEventController.Message msg)
	{
		this.m_UI.SetType(appHomePlayerTitleView.UIPlayerTitle.ActiveType.REAR);
		appSoundManager.instance.PlaySE("btnNext", 1f);
		return false;
	}

	/// <summary>
	/// Only a message with an "index" field opens the window, which is pushed under the id
	/// "titleInfo"; its title and message text are the same for every entry.
	/// </summary>
	private bool OnTitle(sysEventController.Message msg)
	{
		sysValue index;
		if (msg.valueList.TryGetField("index", out index))
		{
			appCommonWindowView window = new appCommonWindowView("titleInfo", appCommonWindowView.WindowType.SINGLE, false);
			if (window != null)
			{
				window.SetTitle("称号獲得条件");
				window.SetMessage("称号の獲得条件の詳細");
				window.SetButtonLabel("OK", 0);
				this.viewController.Push(window.GetId(), window);
			}
		}
		return false;
	}
}
