/*
 * Age-check panel for the shop. It loads the shop atlas when no shopTop layer exists, loads its
 * own prefab, and opens and closes through an open/close controller. Each age button stores an age
 * bracket, saves it and asks the server for the remaining spend amount. If maintenance is near, a
 * notice is shown instead, and its OK rolls back to the target given at construction. The server
 * reply replaces this view either with the orb selection view or with a yes/no dialog that shows
 * the remaining amount. On entering the main state, a dontBuy notice is pushed that rolls back the
 * same way.
 */
using System;
using UnityEngine;

public class appShopAgeVeificationView : sysViewBase
{
	private enum TouchEvent
	{
		RETURN,
		UNDER_16,
		FROM_16_TO_19,
		OVER_20,
		MAX
	}
	private readonly string RESOURCE_PATH = "Prefabs/UI/Shop/Panel_ShopAgeVeification.prefab";
	private appUIButtonContainer m_BtnContainer;
	private appUiOpenCloseController m_OpenClose;
	/// <summary>
	/// Controls whether the HomeBG background object is shown.
	/// </summary>
	private bool m_IsDispBack;
	/// <summary>
	/// Set only by the back button; Release unloads the shop atlas only when this is true.
	/// </summary>
	private bool m_IsReturn;
	private bool m_IsConnecting;
	/// <summary>
	/// View id passed to Rollback by the notice windows.
	/// </summary>
	private string m_rollbackTarget = string.Empty;
	public appShopAgeVeificationView(string id, bool isDispBack, string rollBack) : base(id)
	{
		this.m_IsDispBack = isDispBack;
		this.m_rollbackTarget = rollBack;
	}
	public override void Initialize(sysViewController controller)
	{
		base.Initialize(controller);
		this.touchEvent.Initialize(4);
		this.touchEvent.SetProcess(0, appShopAgeVeificationView.TouchEvent.RETURN, new sysEventController.EventProcess(this.OnTouchReturn));
		this.touchEvent.SetProcess(0, appShopAgeVeificationView.TouchEvent.UNDER_16, new sysEventController.EventProcess(this.OnUnder16));
		this.touchEvent.SetProcess(0, appShopAgeVeificationView.TouchEvent.FROM_16_TO_19, new sysEventController.EventProcess(this.OnFrom16to19));
		this.touchEvent.SetProcess(0, appShopAgeVeificationView.TouchEvent.OVER_20, new sysEventController.EventProcess(this.OnOver20));
	}
	private void Setup()
	{
		GameObject gameObject = NGUIUtil.FindChildAll(this.m_BtnContainer.RootObject, "HomeBG", true);
		if (gameObject != null)
		{
			gameObject.SetActive(this.m_IsDispBack);
		}
		this.BindEvent();
	}
	private void BindEvent()
	{
		this.m_BtnContainer.BindButtonToEvent("Btn_Return", appShopAgeVeificationView.TouchEvent.RETURN, "btnBack", 1f, false);
		this.m_BtnContainer.BindButtonToEvent("Btn_Under16", appShopAgeVeificationView.TouchEvent.UNDER_16, false);
		this.m_BtnContainer.BindButtonToEvent("Btn_16to19", appShopAgeVeificationView.TouchEvent.FROM_16_TO_19, false);
		this.m_BtnContainer.BindButtonToEvent("Btn_Over20", appShopAgeVeificationView.TouchEvent.OVER_20, false);
	}
	public override void Release()
	{
		if (this.m_BtnContainer != null)
		{
			this.m_BtnContainer.Release();
			this.m_BtnContainer = null;
		}
		sysViewLayer layer = this.viewController.GetLayer("shopTop");
		// The atlas is unloaded only on a back-out with no shopTop layer, the same condition under
		// which StateLoad_Begin loaded it.
		if (layer == null && this.m_IsReturn)
		{
			appUIAtlasContainer.instance.Unload("atlas_shop");
		}
		base.Release();
	}
	protected override void StateLoad_Begin(sysStateMachine state)
	{
		sysViewLayer layer = this.viewController.GetLayer("shopTop");
		if (layer == null)
		{
			appUIAtlasContainer.instance.AtlasLoad("atlas_shop", true);
		}
	}
	protected override void StateLoad_Main(sysStateMachine state)
	{
		// Step 0 waits until the atlas container is idle, then starts the prefab load under this
		// view's id and moves to step 10. At step 10 the base load step runs on each call.
		switch (state.proc)
		{
		case 0:
			if (!appUIAtlasContainer.instance.IsBusy())
			{
				this.m_Requests.Add(this.GetId(), appAsset.loader.LoadBuiltin(true, this.RESOURCE_PATH, null));
				state.proc = 10;
			}
			break;
		case 10:
			base.StateLoad_Main(state);
			break;
		}
	}
	protected override void StateLoad_End(sysStateMachine state)
	{
		// Looks up the prefab load by this view's id; when no request is found, the view is left
		// without a button container.
		sysAssetLoader.RequestInfo requestInfo = this.m_Requests.Get(this.GetId());
		if (requestInfo != null)
		{
			this.m_BtnContainer = appUIUtil.SetupButtonContainer(requestInfo, this.GetId());
			this.m_OpenClose = new appUiOpenCloseController();
			this.m_OpenClose.Initialize(this.m_BtnContainer.RootObject);
			this.Setup();
			// The panel stays hidden until StateOpen_Begin shows it and starts the open animation.
			this.m_BtnContainer.RootObject.SetActive(false);
		}
	}
	protected override void StateOpen_Begin(sysStateMachine state)
	{
		this.m_BtnContainer.RootObject.SetActive(true);
		this.m_OpenClose.Open();
	}
	protected override void StateOpen_Main(sysStateMachine state)
	{
		// Stays in the open state until the open animation reports done.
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
		// Likewise waits for the close animation before moving to idle.
		if (this.m_OpenClose.IsClosed)
		{
			state.RequestState("idle");
		}
	}
	protected override void StateClose_End(sysStateMachine state)
	{
		this.m_CloseEnd = true;
		// Guarded because Release sets the container to null.
		if (this.m_BtnContainer != null)
		{
			this.m_BtnContainer.RootObject.SetActive(false);
		}
	}
	protected override void StateMain_Begin(sysStateMachine state)
	{
		// Entering the main state immediately pushes the dontBuy notice over this panel.
		this.OpenDontBuy();
	}
	/// <summary>
	/// Single-button notice shown instead of the request when maintenance is near; its OK rolls
	/// back to m_rollbackTarget. If the message set is missing, the window is still pushed, but
	/// without texts or the rollback callback.
	/// </summary>
	private void OpenNearMaintenace()
	{
		appCommonWindowView appCommonWindowView = new appCommonWindowView("nearMainte", appCommonWindowView.WindowType.SINGLE, false);
		if (appCommonWindowView != null)
		{
			appMessageParam.MessageSet messageSet = appLocalMessageParam.GetMessageSet(appLocalMessageParam.Category.ERROR, new string[]
			{
				"System",
				"cant_go_shop"
			});
			if (messageSet != null)
			{
				appCommonWindowView.SetTitle(messageSet.GetString("title"));
				appCommonWindowView.SetMessage(messageSet.GetString("desc"));
				appCommonWindowView.SetButtonLabel(appLocalMessageParam.GetString(appLocalMessageParam.Category.COMMON, new string[]
				{
					"System",
					"base",
					"ok"
				}), 0);
				appCommonWindowView.SetOnSingle(delegate
				{
					this.viewController.Rollback(this.m_rollbackTarget);
				});
			}
			this.viewController.Push(appCommonWindowView.GetId(), appCommonWindowView);
			appSoundManager.instance.PlaySE("btnNext", 1f);
		}
	}
	/// <summary>
	/// Same shape as OpenNearMaintenace but uses the Constraint/DontBuy texts, whose body key is
	/// message rather than desc.
	/// </summary>
	private void OpenDontBuy()
	{
		appCommonWindowView appCommonWindowView = new appCommonWindowView("dontBuy", appCommonWindowView.WindowType.SINGLE, false);
		if (appCommonWindowView != null)
		{
			appMessageParam.MessageSet messageSet = appLocalMessageParam.GetMessageSet(appLocalMessageParam.Category.UI, new string[]
			{
				"Constraint",
				"DontBuy"
			});
			if (messageSet != null)
			{
				appCommonWindowView.SetTitle(messageSet.GetString("title"));
				appCommonWindowView.SetMessage(messageSet.GetString("message"));
				appCommonWindowView.SetButtonLabel(appLocalMessageParam.GetString(appLocalMessageParam.Category.COMMON, new string[]
				{
					"System",
					"base",
					"ok"
				}), 0);
				appCommonWindowView.SetOnSingle(delegate
				{
					this.viewController.Rollback(this.m_rollbackTarget);
				});
			}
			this.viewController.Push(appCommonWindowView.GetId(), appCommonWindowView);
			appSoundManager.instance.PlaySE("btnNext", 1f);
		}
	}
	protected override bool OnTouchReturn(sysEventController.Message msg)
	{
		// Marks a back-out so Release knows to unload the shop atlas.
		this.m_IsReturn = true;
		return base.OnTouchReturn(msg);
	}
	/// <summary>
	/// The three age handlers differ only in the bracket they store. The bracket is saved before
	/// the request because StartAPIRemainingAmount reads it back through GetMoneyLimitAge.
	/// </summary>
	private bool OnUnder16(sysEventController.Message msg)
	{
		if (appPlayerPrefs.IsNearMaintenanceTime())
		{
			this.OpenNearMaintenace();
		}
		else
		{
			appPlayerPrefs.SetMoneyLimitAge(appPlayerPrefs.MoneyLimitAge.LESS_16);
			appPlayerPrefs.SavePlayer();
			this.StartAPIRemainingAmount();
			appSoundManager.instance.PlaySE("btnNext", 1f);
		}
		return false;
	}
	private bool OnFrom16to19(sysEventController.Message msg)
	{
		if (appPlayerPrefs.IsNearMaintenanceTime())
		{
			this.OpenNearMaintenace();
		}
		else
		{
			appPlayerPrefs.SetMoneyLimitAge(appPlayerPrefs.MoneyLimitAge.OVER_16_LESS_20);
			appPlayerPrefs.SavePlayer();
			this.StartAPIRemainingAmount();
			appSoundManager.instance.PlaySE("btnNext", 1f);
		}
		return false;
	}
	private bool OnOver20(sysEventController.Message msg)
	{
		if (appPlayerPrefs.IsNearMaintenanceTime())
		{
			this.OpenNearMaintenace();
		}
		else
		{
			appPlayerPrefs.SetMoneyLimitAge(appPlayerPrefs.MoneyLimitAge.OVER_20);
			appPlayerPrefs.SavePlayer();
			this.StartAPIRemainingAmount();
			appSoundManager.instance.PlaySE("btnNext", 1f);
		}
		return false;
	}
	/// <summary>
	/// m_IsConnecting blocks repeated taps from sending duplicate requests. It is set only after
	/// RequestAdd, and it is cleared on error, on a null response, on the non-limited path, or by
	/// either button of the limited dialog.
	/// </summary>
	private void StartAPIRemainingAmount()
	{
		if (this.m_IsConnecting)
		{
			return;
		}
		// A single loading overlay is used; it is created only if none exists, and every callback
		// path below destroys it.
		if (!NGUILoading.HasInstance())
		{
			NGUILoading.Create("loading", false);
		}
		appNetElm_MoneyRemainingAmount appNetElm_MoneyRemainingAmount = new appNetElm_MoneyRemainingAmount(new appNetElm_MoneyRemainingAmount.Request
		{
			age = appPlayerPrefs.GetMoneyLimitAge()
		});
		appNetElm_MoneyRemainingAmount.OnError = delegate(appNetworkElement elm)
		{
			if (NGUILoading.HasInstance())
			{
				NGUILoading.Destroy();
			}
			this.m_IsConnecting = false;
		};
		appNetElm_MoneyRemainingAmount.OnSuccess = delegate(appNetworkElement elm)
		{
			// When response.limited is set, the remaining amount is saved and a yes/no dialog is
			// shown. Otherwise this view is replaced by the orb selection view.
			appNetElm_MoneyRemainingAmount.Response response = elm.GetResponse<appNetElm_MoneyRemainingAmount.Response>();
			if (response != null)
			{
				if (response.limited)
				{
					appPlayerPrefs.SetMoneyRemainAmount(response.remaining);
					appCommonWindowView appCommonWindowView = new appCommonWindowView("ageLimited", appCommonWindowView.WindowType.DOUBLE, false);
					if (appCommonWindowView != null)
					{
						appMessageParam.MessageSet messageSet = appMessageParam.GetMessageSet(appMessageParam.Category.UI, new string[]
						{
							"Shop",
							"AgeLimited"
						});
						if (messageSet != null)
						{
							appCommonWindowView.SetTitle(messageSet.GetString("title"));
							string @string = messageSet.GetString("message");
							// Every <n> in the text is replaced; for example, remaining 3000 turns
							// <n> into 3000.
							appCommonWindowView.SetMessage(@string.Replace("<n>", response.remaining.ToString()));
						}
						appMessageParam.MessageSet messageSet2 = appLocalMessageParam.GetMessageSet(appLocalMessageParam.Category.COMMON, new string[]
						{
							"System",
							"base"
						});
						if (messageSet2 != null)
						{
							appCommonWindowView.SetButtonLabel(messageSet2.GetString("yes"), 0);
							appCommonWindowView.SetButtonLabel(messageSet2.GetString("no"), 1);
						}
						// Yes pushes the orb selection view; No only clears the connecting flag.
						appCommonWindowView.SetOnDoubleLeft(delegate
						{
							this.m_IsConnecting = false;
							this.viewController.Push("orbSelect", new appShopOrbSelectView("orbSelect", false));
						});
						appCommonWindowView.SetOnDoubleRight(delegate
						{
							this.m_IsConnecting = false;
						});
						// The dialog replaces this panel only when the panel is the current view.
						this.ViewPopPush(appCommonWindowView);
					}
				}
				else
				{
					this.m_IsConnecting = false;
					this.ViewPopPush(new appShopOrbSelectView("orbSelect", false));
				}
				// The loading overlay is removed once the response has been handled.
				if (NGUILoading.HasInstance())
				{
					NGUILoading.Destroy();
				}
			}
			else
			{
				if (NGUILoading.HasInstance())
				{
					NGUILoading.Destroy();
				}
				this.m_IsConnecting = false;
			}
		};
		appNetwork.instance.RequestAdd(appNetElm_MoneyRemainingAmount);
		this.m_IsConnecting = true;
	}
	/// <summary>
	/// Swaps this view for the given one only when this view is on top; otherwise the new view is
	/// never pushed and the stack is unchanged.
	/// </summary>
	private void ViewPopPush(sysViewBase view)
	{
		sysViewBase currentView = this.viewController.GetCurrentView();
		if (currentView == this)
		{
			this.viewController.Pop();
			this.viewController.Push(view.GetId(), view);
		}
	}
}
