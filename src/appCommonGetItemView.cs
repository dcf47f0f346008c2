/*
 * Shows a panel for one obtained item: an icon, a text label and a flash effect, and closes it on
 * a tap or, optionally, after a timeout. The constructors store the item, text and auto-close
 * flag. The load states fetch the panel prefab, then build the button container and open/close
 * controller, and Setup fills the icon, label and effect anchor. After the open tween, control
 * runs main → inAnim → getAnim. Each step waits on m_OpenClose.IsOpened for a different tween
 * group. getAnim spawns the effect, plays a sound and pops the view.
 */
using UnityEngine;

public class appCommonGetItemView : sysViewBase
{
	/// <summary>
	/// Compared with state.time only in StateGetAnim_Main and only when m_AutoClose is true.
	/// </summary>
	protected const float AUTO_CLOSE_INTERVAL = 3.0f;		// 自動的に閉じる場合3.0秒
	// 即スクリーンタップ可能な間隔
	protected const float SKIP_ENABLE_INTERVAL = 1.5f; 
	
	// TWEEN_GROUP 1xx = other
	protected const int TWEEN_GROUP_IN_ANIM = 100;
	/// <summary>
	/// Tween group ids passed to m_OpenClose.Open: group 100 plays in inAnim, then group 110 plays
	/// in getAnim.
	/// </summary>
	protected const int TWEEN_GROUP_GET_ITEM = 110;

	/// <summary>
	/// The constructors replace this default instance with the caller's item.
	/// </summary>
	private appNetworkElement.DataItem m_Item = new appNetworkElement.DataItem();
	
	private appUIButtonContainer m_BtnContainer;
	private appUiOpenCloseController m_OpenClose;

	private appUIItemIcon 	m_ItemIcon;
	private string       	m_Text;
	
	private UILabel         m_LabelText;
	
	private GameObject 		m_ObjectEffect;
	
	private sysEffect 		m_EffectGetItem;
	
	/// <summary>
	/// Left false by the three-argument constructor, so that view closes only on a tap.
	/// </summary>
	private bool 			m_AutoClose;

	/// <summary>
	/// Requested in StateLoad_Begin under the key "gachaDir", which StateLoad_End reads back.
	/// </summary>
	private readonly string PREFAB_NAME = "Prefabs/UI/Common/Panel_GetItem.prefab";
	
	/////////////////////////////

	/// <summary>
	/// 取得した物を表示するだけの表示.
	/// </summary>
	public appCommonGetItemView(string id, appNetworkElement.DataItem item, string text)
    : base(id)
	{
		m_Item = item;
		m_Text = text;
	}

	/// <summary>
    /// 取得した物を表示するだけの表示.
	/// </summary>
	public appCommonGetItemView(string id, appNetworkElement.DataItem item, string text, bool autoClose) 
    : base(id)
	{
		m_Item = item;
		m_Text = text;
		m_AutoClose = autoClose;
	}

	/////////////////////////////
	
	/// <summary>
	/// 初期化.
	/// </summary>
	public override void Initialize(sysViewController controller)
	{
		base.Initialize(controller);
		
		// These two states are entered only through StateMain_Begin and StateInAnim_Main, so they
		// run only after the open tween has finished.
		m_State.AddState("inAnim",  new sysStateMachine.StateMethod(StateInAnim_Begin),   new sysStateMachine.StateMethod(StateInAnim_Main),   new sysStateMachine.StateMethod(StateInAnim_End));
		m_State.AddState("getAnim", new sysStateMachine.StateMethod(StateGetAnim_Begin), 	new sysStateMachine.StateMethod(StateGetAnim_Main), new sysStateMachine.StateMethod(StateGetAnim_End));
	}

	/// <summary>
	/// セットアップ.
	/// </summary>
	private void Setup()
	{
		// Runs from StateLoad_End once the container exists; if it was not built, every UI field
		// stays null.
		if (m_BtnContainer != null && m_BtnContainer.RootObject != null)
		{
			GameObject itemIconObject = NGUIUtil.FindChildAll(m_BtnContainer.RootObject, "Item", true);
			m_ItemIcon = new appUIItemIcon(itemIconObject, appUIItemIcon.Type.SIZE_CONST);
			if (m_ItemIcon != null)
			{
				// アイテムアイコンを設定.
				m_ItemIcon.SetMainSprite("SpriteItem");
				m_ItemIcon.SetItemData(m_Item);
			}

			m_LabelText = NGUIUtil.FindChildComponentAll<UILabel>(m_BtnContainer.RootObject, "LabelText");
			if (m_LabelText != null)
			{
				m_LabelText.text = m_Text;
			}
			
			// Anchor for the effect created in StateGetAnim_Begin; if the child is missing, no
			// effect is spawned.
			m_ObjectEffect = (NGUIUtil.FindChildAll(m_BtnContainer.RootObject, "Effect", true));
		}
	}
	
	/// <summary>
	/// リリース.
	/// </summary>
	public override void Release()
	{
		if (m_BtnContainer != null)
		{
			m_BtnContainer.Release();
		}
		
		ReleaseEffect();
		
		base.Release();
	}

	/// <summary>
	/// Stops the effect and clears the reference, so calling this again does nothing.
	/// </summary>
	protected void ReleaseEffect()
	{
		if (m_EffectGetItem != null)
		{
			m_EffectGetItem.Stop();
			m_EffectGetItem = null;
		}
	}

	/// <summary>
	/// ロード.
	/// </summary>
	protected override void StateLoad_Begin(sysStateMachine state)
	{
		// 必要なアセットをリクエスト.
		m_Requests.Add("gachaDir", appAsset.loader.LoadBuiltin(true, PREFAB_NAME));
	}

	protected override void StateLoad_Main(sysStateMachine state)
	{
		if (m_Requests.IsLoaded()) 
		{
			// 全ロード.
			state.RequestState("idle");
		}
	}
	
	protected override void StateLoad_End(sysStateMachine state)
	{
		sysAssetLoader.RequestInfo reqInfo = m_Requests.Get("gachaDir");
		if (reqInfo != null)
		{
			// Instantiates the loaded prefab under the 2D anchor and registers it under this
			// view's id.
			m_BtnContainer = appUIUtil.SetupButtonContainer(reqInfo, GetId());
			
			m_OpenClose = new appUiOpenCloseController();
			m_OpenClose.Initialize(m_BtnContainer.RootObject);
		}

		Setup();
	}

	/// <summary>
	/// オープン.
	/// </summary>
	protected override void StateOpen_Begin(sysStateMachine state)
	{
		// The root is activated here and hidden again in StateClose_End.
		m_BtnContainer.RootObject.SetActive(true);
		
		m_OpenClose.Open();
	}

	protected override void StateOpen_Main(sysStateMachine state)
	{
		// 開き終わってないと動いてはいけない
		if (m_OpenClose.IsOpened)
		{
			state.RequestState("main");
		}
	}

	protected override void StateOpen_End(sysStateMachine state)
	{
		m_OpenEnd = true;
	}
		
	/// <summary>
	/// アニメーション開始.
	/// </summary>
	protected override void StateMain_Begin(sysStateMachine state)
	{		
		// main does no work of its own; it hands straight over to the in animation.
		state.RequestState("inAnim");
	}
	
	/// <summary>
	/// クローズ.
	/// </summary>
	protected override void StateClose_Begin(sysStateMachine state)
	{
		m_OpenClose.Close();
	}

	protected override void StateClose_Main(sysStateMachine state)
	{
		if (m_OpenClose.IsClosed)
		{
			// Back to idle once the close tween ends; StateClose_End then hides the root and sets
			// m_CloseEnd.
			state.RequestState("idle");
		}
	}

	protected override void StateClose_End(sysStateMachine state)
	{
		m_BtnContainer.RootObject.SetActive(false);
		m_CloseEnd = true;
	}

	protected void StateInAnim_Begin(sysStateMachine state)
	{
		m_OpenClose.Open(TWEEN_GROUP_IN_ANIM);
	}
	
	protected void StateInAnim_Main(sysStateMachine state)
	{
		if (m_OpenClose.IsOpened)
		{
			state.RequestState("getAnim");
		}
	}
	
	protected void StateInAnim_End(sysStateMachine state)
	{

	}

	protected void StateGetAnim_Begin(sysStateMachine state)
	{
		// A new effect replaces any earlier one, so re-entering this state leaves only one flash
		// running.
		m_OpenClose.Open(TWEEN_GROUP_GET_ITEM);
		
		if (m_ObjectEffect != null)
		{
			// 既存の演出があれば破棄.
			if (m_EffectGetItem != null)
			{
				ReleaseEffect();
			}
			
			m_EffectGetItem = appUiEffectFactory.Create("UI_icon_powerup_flash", m_ObjectEffect.transform, true, false);
		}

		string se = "genkiSet";
        // Picks the sound: an evolution item of rarity 5 or more plays "sKishingyoku"; a rarity 4
        // evolution item or any other item type plays "genkiSet".
        if ((appCommonParam.ItemType)m_Item.item_type == appCommonParam.ItemType.EVOLUTION)
        {
            appItemParam.EvolutionData param = appItemParam.GetEvolutionData(m_Item.item_id);
            if (param != null && param.GetRarity() >= 5)
            {
                se = "sKishingyoku";
            }
        }
            
		// 再生
		appSoundManager.instance.PlaySE(se);
	}

	protected void StateGetAnim_Main(sysStateMachine state)
	{
		// Taps during the first 1.5 seconds of this state are ignored. After that, a tap plays the
		// next-button sound and pops the view.
		if (sysInputManager.IsTouch() && state.time >= SKIP_ENABLE_INTERVAL)
		{
			appSoundManager.instance.PlaySE(appUIUtil.SE_NEXT);
			viewController.Pop();
			return;
		}
		
		// Example with auto-close on and no tap: the view pops silently at 3.0 seconds. A tap at
		// 2.0 seconds pops it first, through the branch above.
		if (m_AutoClose && state.time >= AUTO_CLOSE_INTERVAL)
		{
			viewController.Pop();
			return;
		}
	}
	
	protected void StateGetAnim_End(sysStateMachine state)
	{
		
	}
}
