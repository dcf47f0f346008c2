/*
 * Lets the player evolve or mutate one owned character. It loads the evolve panel prefab, then
 * builds a UIUnitEvolve that turns the base character's evolve and mutate parameters into one page
 * each, plus tabs when there is more than one option. Buttons are then bound by the numbered child
 * names those pages received. The state machine loads, waits for the base and material icons to
 * report set up, and goes idle; open and close run the open-close controller and toggle the root
 * object. Tabs call PageChange, which records the current index that the evolve button, the
 * confirmation window and the network callbacks all read back. Confirming sends a CharEvolve or
 * CharMutate request, stores the returned player and character data, then shows the direction view
 * or the unit status view.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class appHomeUnitEvolveView : sysViewBase
{
	/// <summary>
	/// Handler slots for touchEvent. MAX is not a handler but the slot count passed to
	/// touchEvent.Initialize, so new events belong above it.
	/// </summary>
	private enum TouchEvent : int
	{
		RETURN=0,

		CHANGE_TAB,

		SHOW_STATUS,

		EVOLVE,

		MAX,
	}

	/// <summary>
	/// Wraps the loaded prefab. Every lookup in this view searches its RootObject, and it is only
	/// assigned in StateLoad_Main, so the open and close states assume loading has finished.
	/// </summary>
	private appUIButtonContainer m_BtnContainer;

	private appUiOpenCloseController	m_OpenClose;

	private UIUnitEvolve				m_UI;

	/// <summary>
	/// User character id given to the constructor. It becomes the base icon's data id and the
	/// user_char_id sent with both evolve and mutate requests.
	/// </summary>
	private long m_SelectedId;

	private readonly string	RESOURCE_PATH="Prefabs/UI/Unit/Panel_UnitEvolve.prefab";

	/// <summary>
	/// Only stores the id; nothing is loaded until the load state begins.
	/// </summary>
	public appHomeUnitEvolveView(string viewId, long charId) : base(viewId)
	{
		m_SelectedId = charId;
	}


	public override void Initialize (sysViewController controller)
	{
		base.Initialize(controller);


		// Allocates one slot per TouchEvent value below MAX, four here, before the four processes
		// are registered into them.
		touchEvent.Initialize((int)TouchEvent.MAX);

		touchEvent.SetProcess(0, TouchEvent.RETURN, OnTouchReturn);

		touchEvent.SetProcess(0, TouchEvent.CHANGE_TAB, OnChangeTab);

		touchEvent.SetProcess(0, TouchEvent.SHOW_STATUS, OnShowStatus);
	
		touchEvent.SetProcess(0, TouchEvent.EVOLVE, OnEvolve);

	}


	/// <summary>
	/// Walks the numbered children that UIUnitEvolve created and renamed, so it must run after m_UI
	/// is constructed; StateLoad_Main keeps that order. Each scan counts up from 01 and stops at
	/// the first missing number, so a gap in the numbering ends it.
	/// </summary>
	private void BindEvent(GameObject root)
	{
		m_BtnContainer.BindButtonToEvent("Btn_Return", TouchEvent.RETURN, "btnBack", 1f);


		UIButton btn0=m_BtnContainer.GetSearchButton("BaseCharaButton");


		// A held base icon marks its message with isBase, so OnShowStatus opens the base
		// character's own data.
		if(btn0!=null)
		{
			NGUIButtonHoldExtention hold=m_BtnContainer.BindHoldButtonToEvent(btn0, TouchEvent.SHOW_STATUS);

			if(hold!=null)
			{
				hold.SetHoldEvent(GetId(), TouchEvent.SHOW_STATUS);
				hold.values.SetField("isBase", true);
			}
		}
		

		// Page names are one-based and padded to two digits (Page_01), while the index stored in
		// each message is zero-based to match m_Pages.
		int pageIndex=1;

		GameObject page = NGUIUtil.FindChildAll(root, "Page_" + pageIndex.ToString("00"), /*includeInactive*/true);

		while(page != null)
		{
			btn0 = NGUIUtil.FindChildComponentAll<UIButton>(page, "EvolvedCharaButton", /*includeInactive*/true);

			if(btn0!=null)
			{
				NGUIButtonHoldExtention hold=m_BtnContainer.BindHoldButtonToEvent(btn0, TouchEvent.SHOW_STATUS);

				if(hold!=null)
				{
					hold.SetHoldEvent(GetId(), TouchEvent.SHOW_STATUS);
					hold.values.SetField("isEvolved", true);
					// Evolved buttons carry a plain int page index, read back with v_int in
					// OnShowStatus.
					hold.values.SetField("index", (pageIndex-1));
				}
			}


			int materialIndex=1;

			btn0 = NGUIUtil.FindChildComponentAll<UIButton>(page, "MaterialCharaButton_" + materialIndex.ToString("00"), /*includeInactive*/true);
	
			while(btn0!=null)
			{
				NGUIButtonHoldExtention hold=m_BtnContainer.BindHoldButtonToEvent(btn0, TouchEvent.SHOW_STATUS);

				if(hold!=null)
				{
					hold.SetHoldEvent(GetId(), TouchEvent.SHOW_STATUS);
					hold.values.SetField("isMaterial", true);
					// Material buttons pack both zero-based indices into one string, page first:
					// the second material on Page_03 gives "2,1", which OnShowStatus splits apart
					// again.
					hold.values.SetField("index", (pageIndex-1).ToString()+","+(materialIndex-1).ToString());
				}

				// Pre-increment tries the next padded name; the loop ends when no button with that
				// number exists.
				btn0 = NGUIUtil.FindChildComponentAll<UIButton>(page, "MaterialCharaButton_" + (++materialIndex).ToString("00"), /*includeInactive*/true);
			}


			// Same count-until-missing rule for pages. After the loop pageIndex is one past the
			// last page, which is why it is reset before the tab scan.
			page = NGUIUtil.FindChildAll(root, "Page_" + (++pageIndex).ToString("00"), /*includeInactive*/true);
		}
		


		pageIndex=1;
			
		// Unlike the page and material lookups above, the tab lookups pass no includeInactive
		// flag. UIUnitEvolve gives tabs their numbered names only when there is more than one
		// option.
		btn0 = NGUIUtil.FindChildComponentAll<UIButton>(root, "Btn_Tab_" + pageIndex.ToString("00"));

		while(btn0!=null)
		{
			// The tab's zero-based index is what OnChangeTab hands to PageChange.
			UIButtonViewMessage btn=m_BtnContainer.BindButtonToEvent(btn0, TouchEvent.CHANGE_TAB, "btnNext", 1f);

			if(btn!=null)
			{
				btn.values.SetField("index", (pageIndex-1));
			}
		
			btn0 = NGUIUtil.FindChildComponentAll<UIButton>(root, "Btn_Tab_" + (++pageIndex).ToString("00"));
		}
		

		// The evolve button carries no index; OnEvolve reads the current page from m_UI instead.
		m_BtnContainer.BindButtonToEvent("Btn_Evolve", TouchEvent.EVOLVE);
	}



	public override void Update ()
	{
		base.Update ();
		
		// m_UI is null before loading completes and after Release, so the per-frame forward is
		// skipped then.
		if(m_UI!=null)
		{
			m_UI.Update();
		}
	}
	
	
	/// <summary>
	/// Releases the button bindings first, then resets the shared home selection in appHomeParams,
	/// then the page icons. Each field is nulled after release, so a repeated call skips them.
	/// </summary>
	public override void Release ()
	{
		if(m_BtnContainer!=null)
		{
			m_BtnContainer.Release();
			
			m_BtnContainer = null;
		}
		
		appHomeParams.Instance.ResetSelected();
		
		if(m_UI!=null)
		{
			m_UI.Release();
			m_UI = null;
		}
		
		base.Release ();
	}
	
	
	
	// =============================================
	// StateBase methods
	// =============================================
	// state: load
	protected override void StateLoad_Begin(sysStateMachine state)
	{
		// Queues the builtin panel prefab under the key "unitEvolve", the same key StateLoad_Main
		// reads back, with caching requested.
		m_Requests.Add("unitEvolve", appAsset.loader.LoadBuiltin(/*useCache*/true, RESOURCE_PATH));
	}
	
	protected override void StateLoad_Main(sysStateMachine state)
	{
		// proc 0 waits for the prefab and builds the screen, proc 10 waits for icons, and proc 100
		// parks the machine so "idle" is requested only once.
		switch(state.proc)
		{
			case 0 :

				if(m_Requests.IsLoaded())
				{
					sysAssetLoader.RequestInfo request;

					request = m_Requests.Get("unitEvolve");

					// If the request is missing, proc stays 0 and the check repeats on later
					// frames.
					if(request != null)
					{
						m_BtnContainer = appUIUtil.SetupButtonContainer(request, "unitEvolve");

		
						m_OpenClose = new appUiOpenCloseController();
						m_OpenClose.Initialize(m_BtnContainer.RootObject);

						// Building m_UI duplicates and renames the pages, tabs and material
						// buttons that BindEvent then finds by name.
						m_UI = new appHomeUnitEvolveView.UIUnitEvolve(m_BtnContainer.RootObject, m_SelectedId);

						BindEvent(m_BtnContainer.RootObject);

						// Showing the first option also sets the evolve button's enabled state and
						// alert text before the panel is ever visible.
						m_UI.PageChange(0);

						// Kept hidden through the rest of loading; StateOpen_Begin reactivates it.
						m_BtnContainer.RootObject.SetActive(false);

						state.proc = 10;
					}
				}				

				break;
				
				
			case 10:
				// Holds the load state until the base icon and every page's material character
				// icons report set up.
				if(m_UI.IsIconsSetuped())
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
	
	
	// state: open
	protected override void StateOpen_Begin(sysStateMachine state)
	{
		// Reactivated before Open because both StateLoad_Main and StateClose_End leave the root
		// inactive.
		m_BtnContainer.RootObject.SetActive(true);

		m_OpenClose.Open();
	}
	
	
	protected override void StateOpen_Main(sysStateMachine state)
	{
		// Polled each frame; "main" is requested once the open animation reports done.
		if(m_OpenClose.IsOpened == true)
		{
			state.RequestState("main");
		}
	}
	
	
	protected override void StateOpen_End(sysStateMachine state)
	{
		// Marks the open as finished on the flag inherited from sysViewBase.
		m_OpenEnd = true;
	}

	
	
	// state: close
	
	protected override void StateClose_Begin(sysStateMachine state)
	{
		m_OpenClose.Close();	
	}
	
	
	
	protected override void StateClose_Main(sysStateMachine state)
	{
		// Goes back to "idle" once the close animation reports done; the loaded panel and its
		// bindings stay in memory until Release.
		if(m_OpenClose.IsClosed == true)
		{
			state.RequestState("idle");
		}
	}
	
	
	protected override void StateClose_End(sysStateMachine state)
	{
		m_CloseEnd = true;	
		
		// Hidden only after the close animation has finished, mirroring the activation in
		// StateOpen_Begin.
		m_BtnContainer.RootObject.SetActive(false);
	}

	/// <summary>
	/// Tab messages without an index field are ignored, and PageChange itself ignores indices
	/// outside the page range.
	/// </summary>
	private bool OnChangeTab(sysEventController.Message msg)
	{
		sysValue index;

		if(msg.valueList.TryGetField("index", out index) == true)
		{
			int idx = index.v_int;

			m_UI.PageChange(idx);
		}

		return false;
	}

	/// <summary>
	/// Chooses a target from the flags set in BindEvent. A message no branch consumes, or whose
	/// index cannot be read, falls through to the DATA push at the end, with selected still 0
	/// unless isBase set it.
	/// </summary>
	private bool OnShowStatus(sysEventController.Message msg)
	{
		bool success=true;

		long selected=0/*invalidId*/;
		
		bool isBase=msg.valueList.GetFieldBool("isBase");

		if(isBase==true)
		{
			// Base id here is the base icon's user character id (0 if there is no icon), which
			// DATA mode expects.
			selected = m_UI.GetBaseId();
		}	
	

		bool isEvolved=msg.valueList.GetFieldBool("isEvolved");

		sysValue index;


		if(isEvolved==true && msg.valueList.TryGetField("index", out index) == true)
		{
			// Evolved and material targets open in PARAM mode using the param id; the base
			// character opens in DATA mode further down.
			int id = m_UI.GetEvolvedId(index.v_int);

			viewController.ClosePush("unitStatus", new appHomeUnitStatusView("unitStatus", id, appHomeUnitStatusView.ViewMode.PARAM));

			return false;
		}
		

	

		bool isMaterial=msg.valueList.GetFieldBool("isMaterial");

		if(isMaterial==true && msg.valueList.TryGetField("index", out index) == true)
		{
			// Material indices arrive as "page,material". Anything that does not split into
			// exactly two parts falls through to the DATA push.
			string[] parts = index.v_string.Split(',');
			
			if(parts.Length == 2)
			{
				int iPage;
				
				int iMat;
				
				// success starts true, so after both lines it stays true only when both parts
				// parse as integers; "1,0" gives iPage 1 and iMat 0.
				success &= int.TryParse(parts[0], out iPage) == success;
				
				success &= int.TryParse(parts[1], out iMat) == success;
			
				if(success == true)
				{
					// GetCharMaterialId indexes the page's combined list, characters first then
					// items, so iMat counts from the first character material.
					selected = m_UI.GetCharMaterialId(iPage, iMat);

					viewController.ClosePush("unitStatus", new appHomeUnitStatusView("unitStatus", (int)selected, appHomeUnitStatusView.ViewMode.PARAM));

					return false;
				}
			}
		}
		
		// Reached for the base button and for any message none of the branches above consumed.
		viewController.ClosePush("unitStatus", new appHomeUnitStatusView("unitStatus", selected, appHomeUnitStatusView.ViewMode.DATA));



		return false;
	}


	/// <summary>
	/// Builds and pushes a confirmation window for the current page. The actual request is sent
	/// only from the callback chosen near the end.
	/// </summary>
	private bool OnEvolve(sysEventController.Message msg)
	{
		int index = m_UI.GetCurrentIndex();

		// GetEvolveType returns NORMAL for an out-of-range index, which then selects the evolve
		// path.
		EvolveType type = m_UI.GetEvolveType(index);

		appCommonWindowView.WindowType iconType = appCommonWindowView.WindowType.ICON;
		
		appCommonWindowView confirm = new appCommonWindowView("warning", iconType);

		if(confirm != null)
		{
			appMessageParam.MessageSet messageParam = appMessageParam.GetMessageSet(appMessageParam.Category.UI, "Unit", "EvolveWarning");
			if (messageParam != null) {
				// Message keys are built from the lower-case enum name, such as "title_normal" or
				// "message_mutate".
				confirm.SetTitle(messageParam.GetString("title_" + type.ToString().ToLower()));
				confirm.SetMessage(messageParam.GetString("message_" + type.ToString().ToLower()));
			}
			
			appMessageParam.MessageSet buttonParam = appLocalMessageParam.GetMessageSet(appLocalMessageParam.Category.COMMON, "System", "base");
			if (buttonParam != null) {
				// Button slot 0 is labelled yes and slot 1 no.
				confirm.SetButtonLabel(buttonParam.GetString("yes"), 0);
				confirm.SetButtonLabel(buttonParam.GetString("no"), 1);
			}
			
			
			// Item materials become DataSendBuildupItem entries pairing each item id with its
			// required count.
			UIMaterial.EvolveMaterials materials = m_UI.GetItemMaterialParams(index);
			
			
			UIMaterial.MaterialParam[] infoMats = materials.GetMaterial(MaterialType.ITEM);
		
			appNetworkElement.DataSendBuildupItem[] sendItems = new appNetworkElement.DataSendBuildupItem[infoMats.Length];
			
			for(int i = 0; i < sendItems.Length; i ++)
			{
				UIMaterial.MaterialParam mat = infoMats[i];
				sendItems[i] = new appNetworkElement.DataSendBuildupItem((int)mat.id, mat.num);
			}
			

		

			UIMaterial.MaterialParam[] charMats = materials.GetMaterial(MaterialType.CHAR);
			
			appCommonWindowView.CharaParams[] sendCharas = new appCommonWindowView.CharaParams[charMats.Length];
		
			appNetworkElement.DataChara[] charas=appPlayerPrefs.charaDatas;
				
			for(int i = 0; i < sendCharas.Length; i++)
			{
				UIMaterial.MaterialParam mat = charMats[i];
				
				// Picks the first owned character with the material's char_id whose luck, bonus
				// luck and extend luck add up to at least the requirement. With a requirement of
				// 5, a copy at 3+1+1 qualifies and one at 3+1+0 does not.
				appNetworkElement.DataChara foundChara = System.Array.Find<appNetworkElement.DataChara>(charas, o=>{
				
					if(o.char_id != mat.id)
					{
						return false;
					}
				
					if(o.luck + o.bonus_luck + o.extend_luck < mat.num)
					{ 
						return false;
					}
					
					return true;
				});
					
				// A material with no character holding a valid server id keeps its default slot in
				// sendCharas.
				if(appNetworkUtil.IsValidServerId(foundChara.id) == false)
				{
					continue;
				}
				
				// Level is narrowed to int for the window's character parameters.
				sendCharas[i] = new appCommonWindowView.CharaParams(foundChara.id, (int)foundChara.level, foundChara.luck, foundChara.bonus_luck, foundChara.extend_luck);
			}
		
			
			
			confirm.SetItemParams(sendItems);
			confirm.SetCharaParams(sendCharas);
			

			// 親クラスでセットした容量タイプを再指定する
			confirm.SetCharaIconType(appUICharaDataIcon.DispType.LUCK);


			System.Action onSelect;

			// Both callbacks are parameterless, so new System.Action(OnEvolve) binds the
			// OnEvolve() overload, not this message handler. MUTATE selects OnMutate.
			onSelect = type == EvolveType.NORMAL ? new System.Action(OnEvolve) : new System.Action(OnMutate);

			
			// The left icon button confirms; no callback is attached to the other button here.
			confirm.SetOnIconLeft(onSelect);
			
			viewController.Push("warning", confirm);

			// 決定音を(今は進化音)を鳴らす
			appSoundManager.instance.PlaySE("btnNext", 1f);
		}

		return false;
	}

	/// <summary>
	/// Sends the evolve request for the page that was current when the window was confirmed. Input
	/// is disabled here and re-enabled by OnEvolveSuccess or OnError, while OnErrBegin removes the
	/// loading overlay.
	/// </summary>
	private void OnEvolve()
	{
		long id = m_SelectedId;

		int index = m_UI.GetCurrentIndex();
		
		// next_char_id is the target's parameter id, read from the page's evolved icon, not a user
		// character id.
		int next = m_UI.GetEvolvedId(index);
		
		int pattern = m_UI.GetPatternId(index);
		
		appNetElm_CharEvolve	elm=new appNetElm_CharEvolve(new appNetElm_CharEvolve.Request(){
			user_char_id=id,
			next_char_id=next,
			pattern_id=pattern
		});
		
		if(elm!=null)
		{
			elm.OnSuccess = OnEvolveSuccess;
			elm.OnErrBegin = OnErrorBegin;
			elm.OnError = OnError;
		}
		
		appNetwork.instance.RequestAdd(elm);


		// Reuses an overlay that already exists instead of creating a second one.
		if(NGUILoading.HasInstance()==false)
		{
			NGUILoading.Create("connecting", true);
		}

		OnInputDisable();
	}

	/// <summary>
	/// Mutate differs from evolve by also sending the user character ids spent as materials. Every
	/// required material must resolve to an owned character before anything is sent.
	/// </summary>
	private void OnMutate()
	{
		long id = m_SelectedId;


		int index = m_UI.GetCurrentIndex();
		
		int next = m_UI.GetEvolvedId(index);
		
		int pattern = m_UI.GetPatternId(index);


		UIMaterial.EvolveMaterials material = m_UI.GetCharMaterialParams(index);
		
		
		UIMaterial.MaterialParam[] mats = material.GetMaterial(MaterialType.CHAR);
		
		long[] materials = new long[mats.Length];

		for(int i = 0; i < mats.Length; i++)
		{
			appNetworkElement.DataChara data;
			
			
			
			// Uses the same luck-sum rule as the confirmation window and PageChange; the id of the
			// match found is the user character id stored for the request.
			if(appPlayerPrefs.TrySearchCharaData(mats[i].id, out data, o=>{return o.luck + o.bonus_luck + o.extend_luck >= mats[i].num; }) == true)
			{
				materials[i] = data.id;
			}
			else
			{
				// A single unresolved material abandons the whole mutate: no request is sent, no
				// overlay is shown and input is never disabled.
				return;
			}
				
		}


		appNetElm_CharMutate	elm=new appNetElm_CharMutate(new appNetElm_CharMutate.Request(){
			user_char_id=id,
			next_char_id=next,
			pattern_id=pattern,
			material_user_char_ids=materials
		});
		
		if(elm!=null)
		{
			elm.OnSuccess = OnMutateSuccess;
			elm.OnErrBegin = OnErrorBegin;
			elm.OnError = OnError;
		}
		
		appNetwork.instance.RequestAdd(elm);
		
		
		if(NGUILoading.HasInstance()==false)
		{
			NGUILoading.Create("connecting", true);
		}
		
		OnInputDisable();

	}


	/// <summary>
	/// Runs on a successful evolve response. It replaces and saves the stored player and character
	/// data before choosing what to show next.
	/// </summary>
	private void OnEvolveSuccess(appNetworkElement elm)
	{
		appNetElm_CharEvolve.Response response=elm.GetResponse<appNetElm_CharEvolve.Response>();

		if(response!=null)
		{
			appPlayerPrefs.playerData = response.user;
			appPlayerPrefs.SetCharaData(response.user_chars);
			appPlayerPrefs.SavePlayer();

			// 進化でキャラクターが増えた場合
			if (m_UI != null) {
				// The new form's parameter id is read from the still-current page and added to the
				// collection.
				int index = m_UI.GetCurrentIndex();
				int next = m_UI.GetEvolvedId(index);
				appPlayerPrefs.AddGetDataToCollection(next);
			}
		}

		// Checked whether or not a response was parsed. With cut direction on, the evolve view is
		// popped and the base character's data opens in the status view instead of the animation.
		if(appPlayerPrefs.isCutDirection == true)
		{
			long id = m_UI.GetBaseId();

			viewController.Pop();
			
			viewController.ClosePush("unitStatus", new appHomeUnitStatusView("unitStatus", id, appHomeUnitStatusView.ViewMode.DATA));
		}
		else
		{
			int baseParamId = m_UI.GetBaseParamId();

			int index = m_UI.GetCurrentIndex();
		
			int nextParamId = m_UI.GetEvolvedId(index);

			// The direction view receives the base and target parameter ids and the EVOLUTION
			// type.
			appHomeEvolveDirectionView view = new appHomeEvolveDirectionView("evolveDir", baseParamId, nextParamId, appHomeEvolveDirectionView.Type.EVOLUTION);

			if(view!=null)
			{
				int matIndex = m_UI.GetCurrentIndex();

				long[] charMats = m_UI.GetCharMaterialsId(matIndex);

				long[] itemMats = m_UI.GetItemMaterialsId(matIndex);

				// The material list puts every character material first, then items. With 2
				// character and 1 item material the array is [chara, chara, item], and the item at
				// i=2 reads itemMats[0].
				appHomeEvolveDirectionView.MaterialParam[] mats = new appHomeEvolveDirectionView.MaterialParam[charMats.Length + itemMats.Length];


				for(int i = 0; i < mats.Length; i++)
				{
					appHomeEvolveDirectionView.MaterialParam mat = new appHomeEvolveDirectionView.MaterialParam();

					if(i < charMats.Length)
					{
						// Ids are narrowed from long to int for the direction view.
						mat.id = (int)charMats[i];

						mat.type = appHomeEvolveDirectionView.MaterialParam.Type.CHARA;
					}
					else if(i < charMats.Length + itemMats.Length)
					{
						mat.id = (int)itemMats[i - charMats.Length];

						mat.type = appHomeEvolveDirectionView.MaterialParam.Type.ITEM;
					}

					mats[i] = mat;
				}

				view.SetMaterials(mats);


				// OnCloseDirection runs when the animation ends and moves on to the status screen.
				view.SetOnEnd(OnCloseDirection);

				viewController.ClosePush(view.GetId(), view);
			}
		}





		// On both branches the overlay is cleared and input re-enabled after the next view has
		// been pushed.
		if(NGUILoading.HasInstance()==true)
		{
			NGUILoading.Destroy();
		}


		OnInputEnable();


	}

	/// <summary>
	/// Follows OnEvolveSuccess with the MUTATE direction type. Here cut direction goes through
	/// OnCloseDirection, both branches sit inside the response check, and no collection entry is
	/// added.
	/// </summary>
	private void OnMutateSuccess(appNetworkElement elm)
	{
		appNetElm_CharMutate.Response response=elm.GetResponse<appNetElm_CharMutate.Response>();

		if(response!=null)
		{
			appPlayerPrefs.playerData = response.user;
			appPlayerPrefs.SetCharaData(response.user_chars);
			appPlayerPrefs.SavePlayer();

			if(appPlayerPrefs.isCutDirection == true)
			{
				OnCloseDirection();
			}
			else
			{
				int baseParamId = m_UI.GetBaseParamId();

				int index = m_UI.GetCurrentIndex();
			
				int nextParamId = m_UI.GetEvolvedId(index);

				appHomeEvolveDirectionView view = new appHomeEvolveDirectionView("evolveDir", baseParamId, nextParamId, appHomeEvolveDirectionView.Type.MUTATE);
				
				if(view!=null)
				{
					int matIndex = m_UI.GetCurrentIndex();
					
					long[] charMats = m_UI.GetCharMaterialsId(matIndex);
					
					long[] itemMats = m_UI.GetItemMaterialsId(matIndex);
					
					appHomeEvolveDirectionView.MaterialParam[] mats = new appHomeEvolveDirectionView.MaterialParam[charMats.Length + itemMats.Length];
					
					
					for(int i = 0; i < mats.Length; i++)
					{
						appHomeEvolveDirectionView.MaterialParam mat = new appHomeEvolveDirectionView.MaterialParam();
						
						if(i < charMats.Length)
						{
							mat.id = (int)charMats[i];
							
							mat.type = appHomeEvolveDirectionView.MaterialParam.Type.CHARA;
						}
						else if(i < charMats.Length + itemMats.Length)
						{
							mat.id = (int)itemMats[i - charMats.Length];
							
							mat.type = appHomeEvolveDirectionView.MaterialParam.Type.ITEM;
						}
						
						mats[i] = mat;
					}
					
					view.SetMaterials(mats);

					view.SetOnEnd(OnCloseDirection);
					
					viewController.ClosePush(view.GetId(), view);
				}
			}
		}

	
		if(NGUILoading.HasInstance()==true)
		{
			NGUILoading.Destroy();
		}

		OnInputEnable();
	}


	/// <summary>
	/// Runs at the start of error handling. It clears the overlay but leaves input disabled until
	/// OnError.
	/// </summary>
	private void OnErrorBegin()
	{
		if(NGUILoading.HasInstance()==true)
		{
			NGUILoading.Destroy();
		}
	}

	
	/// <summary>
	/// Restores the input that OnEvolve or OnMutate disabled; the panel otherwise stays as it was.
	/// </summary>
	private void OnError(appNetworkElement elm)
	{
		OnInputEnable();
	}


	/// <summary>
	/// Final step after an evolve or mutate. It refreshes the home deck if the base character is in
	/// the current deck, then pops the top view and pushes the status view for that character in
	/// DATA mode.
	/// </summary>
	private void OnCloseDirection()
	{
		long id = m_UI != null ? m_UI.GetBaseId() : 0;

		bool isInDeck = false;

		if(appPlayerPrefs.CurrentDeck != null && appPlayerPrefs.CurrentDeck.list != null)
		{
			foreach(appPlayerPrefs.UserDeckParam.MemberParam member in appPlayerPrefs.CurrentDeck.list)
			{
				if(member == null)
				{
					continue;
				}

				// Members without a valid server id are skipped before their ids are compared.
				if(appNetworkUtil.IsValidServerId(member.id) == false)
				{
					continue;
				}

				if(m_UI.GetBaseId() == member.id)
				{
					isInDeck = true;
					break;
				}
			}
		}

		if(isInDeck == true)
		{
			appHomeMainView home = appHomeMainView.GetHomeMainView();

			if(home != null)
			{
				// Reloads the deck's character display on the home view, since SetCharaData has
				// just replaced that member's data.
				home.RefreshCurrentDeckCharaLoad(appPlayerPrefs.CurrentDeck);
			}
		}

		viewController.Pop();

		viewController.Push("unitStatus", new appHomeUnitStatusView("unitStatus", id, appHomeUnitStatusView.ViewMode.DATA));
	}
	
	
	



	/// <summary>
	/// Panel model built once from the root: the base icon, one UIPage per evolve or mutate option,
	/// optional tabs, the type label and the alert label. m_CurrentIndex is the page last accepted
	/// by PageChange and is the index every outer handler uses.
	/// </summary>
	private class UIUnitEvolve
	{
		private GameObject			m_Root;
		
		private appUICharaDataIcon	m_Base;
		
		private UIPage[]			m_Pages;

		/// <summary>
		/// Starts at 0, PageChange(0) in StateLoad_Main confirms it, and rejected indices leave it
		/// unchanged.
		/// </summary>
		private int					m_CurrentIndex;
		
		private UITab[]				m_Tabs;

		private UILabel				m_EvolveLabel;

		private UILabel				m_AlertMessage;

		/// <summary>
		/// The base icon is set up first because its param data supplies the option lists. Options
		/// are then collected, pages and tabs duplicated and numbered, and grids repositioned last.
		/// </summary>
		public UIUnitEvolve(GameObject root, long id)
		{
			m_Root = root;
			
			appNetworkElement.DataChara data;
			
			// The return value is not checked; data is handed to every page for its luck and
			// extension stats.
			appPlayerPrefs.TryGetCharaData(id, out data);
			
			
			GameObject object0 = null;
			
			object0 = NGUIUtil.FindChildAll(root, "BaseCharaButton", true);
			
			if(object0!=null)
			{
				appUICharaDataIcon icon=new appUICharaDataIcon(object0, appUICharaDataIcon.IconType.LIST);
	
				appUICharaIcon chara=icon.charaIcon;
				
				if(chara!=null)
				{
					chara.SetIconObjects("Chara", "BG", "Attribute", "Weapon", "LightBG", "Frame", "FrameRainbow", string.Empty);
				}
				
				// Level label and max markers are configured before SetCharaDataId, and the
				// display is then switched to LEVEL.
				icon.SetLevelLabel("LvLabel");
				
				icon.SetLvMaxObject("Max");

				icon.SetLvMaxWithTas("MaxRainbow");
				
				
				icon.SetCharaDataId(id);
				
				
				icon.ChangeDispType(appUICharaDataIcon.DispType.LEVEL);
			

				m_Base = icon;
			}
		

			// Without a base icon or its param data both option arrays stay null, no pages are
			// built and m_Pages stays null.
			appCharaParam.Data param = m_Base != null ? m_Base.charaIcon.paramData : null;

			appCharaParam.Data.EvolveParam[] evolves = param != null ? param.GetEvolves() : null;

			appCharaParam.Data.MutateParam[]	mutates = param != null ? param.GetMutates() : null;

			List<UIMaterial.EvolveMaterials> materials = new List<UIMaterial.EvolveMaterials>();

			// Normal evolutions come first and carry only item materials, so page indices below
			// evolves.Length are NORMAL and the rest MUTATE. One evolve and two mutates give
			// Page_01 normal and Page_02, Page_03 mutate.
			for(int i = 0; evolves != null && i < evolves.Length; i++)
			{
				int charId = evolves[i].CharaId;

				int cost = evolves[i].Coin;

				int patternId = evolves[i].PatternId;

				appCharaParam.Data.EvolveParam.Material[] mats = evolves[i].Materials;

				UIMaterial.MaterialParam[] itemMats = new UIMaterial.MaterialParam[mats.Length];

				for(int j = 0; j < mats.Length; j++)
				{
					appCharaParam.Data.EvolveParam.Material mat = mats[j];

					// A null source entry leaves a null slot in the array.
					if(mat != null)
					{
						itemMats[j] = new UIMaterial.MaterialParam(MaterialType.ITEM, mat.ItemId, mat.Count);
					}
				}

				UIMaterial.MaterialParam[] charMats = new UIMaterial.MaterialParam[0];

				materials.Add(new UIMaterial.EvolveMaterials(EvolveType.NORMAL, charMats, itemMats, cost, charId, patternId));
			}

			for(int i = 0; mutates != null && i < mutates.Length; i++)
			{
				int charId = mutates[i].CharaId;
				
				int cost = mutates[i].Coin;
				
				int patternId = mutates[i].PatternId;

				appCharaParam.Data.MutateParam.CharMaterial[] charMat = mutates[i].CharMaterials;

				appCharaParam.Data.MutateParam.ItemMaterial[] itemMat = mutates[i].ItemMaterials;

				UIMaterial.MaterialParam[] charMats = new UIMaterial.MaterialParam[charMat.Length];

				UIMaterial.MaterialParam[] itemMats = new UIMaterial.MaterialParam[itemMat.Length];

				for(int j = 0; j < charMat.Length; j++)
				{
					appCharaParam.Data.MutateParam.CharMaterial mat = charMat[j];

					if(mat != null)
					{
						// For character materials, num holds the required luck rather than a
						// count.
						charMats[j] = new UIMaterial.MaterialParam(MaterialType.CHAR, mat.CharaId, mat.Luck);
					}
				}

				for(int j = 0; j < itemMat.Length; j++)
				{
					appCharaParam.Data.MutateParam.ItemMaterial mat = itemMat[j];
					
					if(mat != null)
					{
						itemMats[j] = new UIMaterial.MaterialParam(MaterialType.ITEM, mat.ItemId, mat.Count);
					}
				}
				
				materials.Add(new UIMaterial.EvolveMaterials(EvolveType.MUTATE, charMats, itemMats, cost, charId, patternId));
			}
			
			if(materials.Count > 0)
			{
				GameObject object1 = NGUIUtil.FindChildAll(root, "Page", true);

				if(object1 != null)
				{
					// The template is duplicated per option. Pages are sized from the returned
					// array, and page i is paired with materials[i].
					GameObject[] object2 = appUIUtil.DuplicateObject(object1, materials.Count);

					m_Pages = new UIPage[object2.Length];
					
					for(int i = 0; i < object2.Length; i++)
					{
						// These numbered names are what BindEvent searches for.
						object2[i].name = "Page_" + (i + 1).ToString("00");
						
						m_Pages[i] = new UIPage(object2[i], data, materials[i]);
					}
				}


				object1 = NGUIUtil.FindChildAll(root, "Btn_Tab", true);
				
				if(object1 != null)
				{
					// A single option needs no tabs: the template is hidden and m_Tabs stays null,
					// which PageChange tolerates.
					if(materials.Count <= 1)
					{
						object1.SetActive(false);
					}
					else
					{
						GameObject[] object2 = appUIUtil.DuplicateObject(object1, materials.Count);
						
						m_Tabs = new UITab[object2.Length];
						
						for(int i = 0; i < object2.Length; i++)
						{
							object2[i].name = "Btn_Tab_" + (i + 1).ToString("00");

							// Copies get distinct x offsets before the grid pass at the end of the
							// constructor.
							object2[i].transform.localPosition = Vector3.right * i;

							// The first tab starts highlighted, matching the PageChange(0) done
							// after construction.
							m_Tabs[i] = new UITab(object2[i], i == 0, materials[i].Type);
						}
					}
				}
			}

			m_EvolveLabel = NGUIUtil.FindChildComponentAll<UILabel>(root, "EvolveLabel", true);

			m_AlertMessage = NGUIUtil.FindChildComponentAll<UILabel>(root, "Alert", true);

			// Repositions every UIGrid under root, inactive ones included, after all duplication
			// so the copies are laid out.
			UIGrid[] grids = root.GetComponentsInChildren<UIGrid>(true);

			foreach(UIGrid grid in grids)
			{
				grid.Reposition();
			}
		}
		
		
		/// <summary>
		/// Forwards frame updates to the base icon and every page.
		/// </summary>
		public void Update()
		{
			if(m_Base != null)
			{
				m_Base.Update();
			}

			if(m_Pages != null && m_Pages.Length > 0)
			{
				foreach(UIPage page in m_Pages)
				{
					page.Update();
				}
			}
		}
		
		
		/// <summary>
		/// Releases only the base icon and pages; tabs and labels hold nothing to release.
		/// </summary>
		public void Release()
		{	
			if(m_Base != null)
			{
				m_Base.Release();
				m_Base = null;
			}


			if(m_Pages != null && m_Pages.Length > 0)
			{
				foreach(UIPage page in m_Pages)
				{
					page.Release();
				}
			
				m_Pages = null;
			}
		}


		/// <summary>
		/// Shows one page and decides whether evolving is allowed: the base must be at max level,
		/// coins must cover the cost and every material must be satisfied. The first failing check
		/// sets the alert, and the evolve button's enabled state follows the result.
		/// </summary>
		public void PageChange(int index)
		{
			if(m_Pages == null)
			{
				return;
			}

			// An out-of-range index changes nothing, m_CurrentIndex included.
			if(index >= 0 && index < m_Pages.Length)
			{
				for(int i = 0; i < m_Pages.Length; i++)
				{
					if(i == index)
					{
						m_Pages[i].Activate();

						if(m_EvolveLabel != null)
						{
							// The label key comes from the lower-case type, "evolve_normal" or
							// "evolve_mutate".
							string evolveType="evolve_" + m_Pages[i].GetEvolveType().ToString().ToLower();

							m_EvolveLabel.text = appMessageParam.GetString(appMessageParam.Category.UI, "Unit", "Evolve", evolveType);
						}
					}
					else
					{
						m_Pages[i].Disactivate();
					}
				}
		

				for(int i = 0; m_Tabs != null && i < m_Tabs.Length; i++)
				{
					m_Tabs[i].SetActive(i == index);
				}
				
				
				
				
				// Level is checked first. A base below max level disables the button with the
				// LEVEL alert and skips the coin and material checks.
				bool interactable = m_Base.isLevelMax;
				
				if(interactable == false)
				{
					SetAlertMessage(AlertMsgType.LEVEL);
				}
				
				if(interactable == true)
				{
					// Both entries hold the same EvolveMaterials, because UIPage gives one object
					// to both its character and item views, so each pass sees the same cost and
					// list. The loop stops as soon as one check fails.
					UIMaterial[] materials=new UIMaterial[]{
						m_Pages[index].GetCharMaterials(),
						m_Pages[index].GetItemMaterials(),
					};
				
					
					foreach(var material in materials)
					{
						if(interactable==false)
						{
							break;
						}
					
					
						UIMaterial.EvolveMaterials param=material!=null ? material.GetMaterials() : null;
						
						if(param  != null)
						{
							// With 500 coins and a cost of 800, interactable becomes false and the
							// COIN alert is set.
							interactable &= appPlayerPrefs.playerData.coin >= param.Cost;
							
							if(interactable == true)
							{
								// Combined list, characters then items.
								UIMaterial.MaterialParam[] matrs = param.GetAllMaterial();
								
								foreach(UIMaterial.MaterialParam mat in matrs)
								{
									switch(mat.type)
									{
									case MaterialType.CHAR:
									
										// A character material needs an owned character with that
										// id whose total luck reaches num.
										interactable &= appPlayerPrefs.SearchCharaData(mat.id, o=>{return o.luck + o.bonus_luck + o.extend_luck >= mat.num; }) == true;
									
										break;
										
									case MaterialType.ITEM:
									
										appNetworkElement.DataItem dataItem;
									
										if(appPlayerPrefs.TryGetItemData(mat.id, out dataItem) == true)
										{
											interactable &= dataItem.cnt >= mat.num;
										}
										else
										{
											// An item that is not owned at all fails the check.
											interactable = false;
										}
										
										break;
									}
								}
			
								if(interactable ==false)
								{
									SetAlertMessage(AlertMsgType.MATERIAL);
								}
							}
							else
							{
								SetAlertMessage(AlertMsgType.COIN);
							}
						}
					}
				}





				UIButton evolve = NGUIUtil.FindChildComponentAll<UIButton>(m_Root, "Btn_Evolve", true);
	
				if(evolve != null)
				{
					// The alert is cleared only when evolving is allowed and the button was found.
					evolve.isEnabled = interactable;

					if(interactable == true)
					{
						SetAlertMessage(AlertMsgType.NONE);
					}
				}
				
				// Stored only after a successful page change.
				m_CurrentIndex = index;
			}
		}

		private void SetAlertMessage(AlertMsgType type)
		{
			if(m_AlertMessage != null)
			{
				if(type == AlertMsgType.NONE)
				{
					m_AlertMessage.text = string.Empty;
				}
				else
				{
					// The message key is the enum name, for example "COIN".
					m_AlertMessage.text = appMessageParam.GetString(appMessageParam.Category.UI, "Unit", "EvolveAlert", type.ToString());
				}
			}
		}


		/// <summary>
		/// User character id of the base icon, or 0 without one; used for DATA-mode status and for
		/// the deck check.
		/// </summary>
		public long GetBaseId()
		{
			return m_Base != null ? m_Base.dataId : 0;
		}
		
		
		
		/// <summary>
		/// Parameter id of the base form, passed to the direction view.
		/// </summary>
		public int GetBaseParamId()
		{
			return m_Base != null ? m_Base.paramId : 0;
		}
		
		
	
		/// <summary>
		/// Target parameter id of the given page, or 0 when out of range.
		/// </summary>
		public int GetEvolvedId(int index)
		{
			if(index >= 0 && index < m_Pages.Length)
			{
				return m_Pages[index].GetEvolvedId();
			}
			
			return 0;
		}
		


		
		/// <summary>
		/// matIndex counts across the page's combined list, characters first then items.
		/// </summary>
		public long GetCharMaterialId(int pageIndex, int matIndex)
		{
			if(pageIndex >= 0 && pageIndex < m_Pages.Length)
			{
				return m_Pages[pageIndex].GetCharMaterialId(matIndex);
			}
			
			return 0;
		}
		
		public long GetItemMaterialId(int pageIndex, int matIndex)
		{
			if(pageIndex >= 0 && pageIndex < m_Pages.Length)
			{
				return m_Pages[pageIndex].GetItemMaterialId(matIndex);
			}
			
			return 0;
		}




		/// <summary>
		/// Collects the CHAR material ids. The result is an empty array when the index is out of
		/// range or the page has no material data, so callers can size arrays from it.
		/// </summary>
		public long[] GetCharMaterialsId(int index)
		{
			long[] evolved = new long[0];

			if(index >= 0 && index < m_Pages.Length)
			{
				UIMaterial material = m_Pages[index].GetCharMaterials();

				if(material == null)
				{
					return evolved;
				}

				UIMaterial.EvolveMaterials mats = material.GetMaterials();

				if(mats == null)
				{
					return evolved;	
				}
				
				UIMaterial.MaterialParam[] param = mats.GetMaterial(MaterialType.CHAR);
				
				evolved = new long[param.Length];
				
				for(int i = 0; i < evolved.Length; i++)
				{
					evolved[i] = param[i].id;
				}
			
				return evolved;
			}
			
			return evolved;
		}

		/// <summary>
		/// Same as GetCharMaterialsId, for ITEM materials.
		/// </summary>
		public long[] GetItemMaterialsId(int index)
		{
			long[] evolved = new long[0];
			
			if(index >= 0 && index < m_Pages.Length)
			{
				UIMaterial material = m_Pages[index].GetItemMaterials();
				
				if(material == null)
				{
					return evolved;
				}
				
				UIMaterial.EvolveMaterials mats = material.GetMaterials();
				
				if(mats == null)
				{
					return evolved;	
				}
				
				UIMaterial.MaterialParam[] param = mats.GetMaterial(MaterialType.ITEM);
				
				evolved = new long[param.Length];
				
				for(int i = 0; i < evolved.Length; i++)
				{
					evolved[i] = param[i].id;
				}

				return evolved;
			}
			
			return evolved;
		}

		public int GetCurrentIndex()
		{
			return m_CurrentIndex;
		}

		/// <summary>
		/// Defaults to NORMAL when the index is out of range.
		/// </summary>
		public EvolveType GetEvolveType(int index)
		{
			if(index >= 0 && index < m_Pages.Length)
			{
				return m_Pages[index].GetEvolveType();
			}

			return EvolveType.NORMAL;
		}






		public UIMaterial.EvolveMaterials GetCharMaterialParams(int index)
		{
			if(index >= 0 && index < m_Pages.Length)
			{
				UIMaterial material = m_Pages[index].GetCharMaterials();

				if(material != null)
				{
					return material.GetMaterials();
				}
			}
			
			return null;
		}
		
		public UIMaterial.EvolveMaterials GetItemMaterialParams(int index)
		{
			if(index >= 0 && index < m_Pages.Length)
			{
				UIMaterial material = m_Pages[index].GetItemMaterials();
				
				if(material != null)
				{
					return material.GetMaterials();
				}
			}
			
			return null;
		}





		/// <summary>
		/// Returns -1 when the index is out of range.
		/// </summary>
		public int GetPatternId(int index)
		{
			if(index >= 0 && index < m_Pages.Length)
			{
				return m_Pages[index].GetPatternId();
			}

			return -1;
		}


		


		/// <summary>
		/// True once the base icon is set up and every page reports ready; polled by StateLoad_Main
		/// at proc 10.
		/// </summary>
		public bool IsIconsSetuped()
		{
			if(m_Base.isIconSetuped == false)
			{
				return false;
			}

			for(int i = 0; m_Pages != null && i < m_Pages.Length; i++)
			{
				if(m_Pages[i].IsIconsSetuped() == false)
				{
					return false;
				}
			}

			return true;
		}
	}


	/// <summary>
	/// One option's subtree: material views, target info and the option type. PageChange shows or
	/// hides it.
	/// </summary>
	private class UIPage
	{
		private GameObject	m_Root;
		
		private UIMaterial	m_CharMaterial;
		
		private UIMaterial	m_ItemMaterial;
		
		private UIEvolvedInfo	m_Evolved;

		private EvolveType m_Type;


		public UIPage(GameObject root, appNetworkElement.DataChara chara, UIMaterial.EvolveMaterials matrs)
		{
			GameObject object0=null;

			m_Root = root;

			object0 = NGUIUtil.FindChildAll(root, "Materials", true);


			if(object0 != null)
			{
				// Both views are built on the same Materials node with the same EvolveMaterials;
				// each duplicates only its own template and reads only its own material type.
				m_CharMaterial = new UICharaMaterial(object0, matrs);

				m_ItemMaterial = new UIItemMaterial(object0, matrs);
			}


			object0 = NGUIUtil.FindChildAll(root, "Evolved", true);

			if(object0 != null)
			{
				m_Evolved = new UIEvolvedInfo(object0, chara, matrs.Evolved);				
			}
		

			// -------------------------------
			// N'のため重なりを制御
			object0 = NGUIUtil.FindChildAll(root, "Items", true);

			if(object0 != null)
			{
				// Passing childCount moves Items to the end of its parent's child order.
				object0.transform.SetSiblingIndex(object0.transform.parent.childCount);
			}
			// ------------------------------


			m_Type = matrs.Type;
		}
		
		
		/// <summary>
		/// The item view has no per-frame work, so only the target icon and the character view are
		/// updated.
		/// </summary>
		public void Update()
		{
			if(m_Evolved != null)
			{
				m_Evolved.Update();
			}
		
			if(m_CharMaterial != null)
			{
				m_CharMaterial.Update();
			}
		}
		
		
		/// <summary>
		/// Releases the target icon only.
		/// </summary>
		public void Release()
		{
			if(m_Evolved != null)
			{
				m_Evolved.Release();
				m_Evolved = null;
			}
		}


		public void Activate()
		{
			if(m_Root != null)
			{
				m_Root.SetActive(true);
			}
		}

		public void Disactivate()
		{
			if(m_Root != null)
			{
				m_Root.SetActive(false);
			}
		}




		public int GetEvolvedId()
		{
			return m_Evolved.GetId();
		}



		public long GetCharMaterialId(int index)
		{
			return m_CharMaterial.GetId(index);
		}
		
		public long GetItemMaterialId(int index)
		{
			return m_ItemMaterial.GetId(index);
		}



		public UIMaterial GetCharMaterials()
		{
			return m_CharMaterial;
		}

		public UIMaterial GetItemMaterials()
		{
			return m_ItemMaterial;
		}




		public EvolveType GetEvolveType()
		{
			return m_Type;
		}


		/// <summary>
		/// Prefers the character view; both views share the same data, so either gives the same
		/// pattern id. Returns -1 when neither exists.
		/// </summary>
		public int GetPatternId()
		{
			UIMaterial mat = m_CharMaterial != null ? m_CharMaterial : m_ItemMaterial;

			if(mat != null)
			{
				UIMaterial.EvolveMaterials mats = mat.GetMaterials();

				if(mats != null)
				{
					return mats.PatternId;
				}
			}

			return -1;
		}


		/// <summary>
		/// == binds tighter than &amp;&amp;, so this is true only when both views report set up;
		/// UIItemMaterial always reports true.
		/// </summary>
		public bool IsIconsSetuped()
		{
			bool isNull = true;

			return m_CharMaterial.IsIconSetuped() && m_ItemMaterial.IsIconSetuped() == isNull;
		}
	}



	/// <summary>
	/// Active and Deactive visuals for one tab button, labelled by option type.
	/// </summary>
	private class UITab
	{
		private GameObject	m_Active;

		private GameObject	m_Deactive;

		private UILabel		m_Label;

		public UITab(GameObject root, bool isActive, EvolveType type)
		{
			m_Active = NGUIUtil.FindChildAll(root, "Active", true);

			m_Deactive = NGUIUtil.FindChildAll(root, "Deactive", true);

			m_Label = NGUIUtil.FindChildComponentAll<UILabel>(root, "Label", true);

			SetActive(isActive);

			if(m_Label != null)
			{
				switch(type)
				{
				case EvolveType.NORMAL:
					m_Label.text = appMessageParam.GetString(appMessageParam.Category.UI, "Unit", "Evolve", "normal");
					break;

				case EvolveType.MUTATE:
					// MUTATE tabs use the "god" text key.
					m_Label.text = appMessageParam.GetString(appMessageParam.Category.UI, "Unit", "Evolve", "god");
					break;
				}
			}
		}

		/// <summary>
		/// Exactly one of the two children is visible, Active when isActive and Deactive otherwise;
		/// missing children are skipped.
		/// </summary>
		public void SetActive(bool isActive)
		{
			bool active = true;

			if(m_Active != null)
			{
				m_Active.SetActive(isActive == active);
			}

			if(m_Deactive != null)
			{
				m_Deactive.SetActive(isActive != active);
			}
		}
	}



	/// <summary>
	/// Enum names double as message keys in SetAlertMessage; NONE clears the label instead.
	/// </summary>
	private enum AlertMsgType : int
	{
		NONE=0,

		LEVEL,

		MATERIAL,

		COIN,
	}


	/// <summary>
	/// NORMAL is the fallback GetEvolveType returns; names are lower-cased into message keys.
	/// </summary>
	public enum EvolveType : int
	{
		NORMAL=0,

		MUTATE,
	}

	/// <summary>
	/// Base for both material views. It holds the shared EvolveMaterials and writes the cost label
	/// on construction; both subclasses on one root find the same CostValue label, so it is written
	/// twice with the same value.
	/// </summary>
	private abstract class UIMaterial
	{
		protected GameObject		m_Root;

		protected EvolveMaterials	m_Materials;

		protected UILabel	m_Cost;


		public UIMaterial(GameObject root, EvolveMaterials param)
		{
			m_Root = root;

			m_Materials = param;

			m_Cost = NGUIUtil.FindChildComponentAll<UILabel>(root, "CostValue", true);

			SetCost(param.Cost);
		}
		
		
		public virtual void Update()
		{
		}
		


		public void SetCost(int value)
		{
			if(m_Cost != null)
			{
				m_Cost.text = value.ToString();
			}
		}

		public EvolveMaterials GetMaterials()
		{
			return m_Materials;
		}

		/// <summary>
		/// The index counts over the combined list: with 2 character and 3 item materials, index 2
		/// is the first item. Out of range returns 0.
		/// </summary>
		public long GetId(int index)
		{
			if(m_Materials != null)
			{
				MaterialParam[] mats = m_Materials.GetAllMaterial();
				
				if(index >= 0 && index < mats.Length)
				{
					return mats[index].id;
				}
			}

			return 0;
		}
		
		/// <summary>
		/// Reports not set up by default; each subclass overrides it.
		/// </summary>
		public virtual bool IsIconSetuped()
		{
			return false;
		}



		/// <summary>
		/// One option's fixed description: type, character and item materials, coin cost, target
		/// parameter id (Evolved) and pattern id.
		/// </summary>
		public class EvolveMaterials
		{
			public EvolveMaterials(EvolveType type, MaterialParam[] charMats, MaterialParam[] itemMats,  int cost, int evolved, int patternId)
			{
				m_Type = type;

				// Null arrays become empty ones, so no getter here returns null.
				m_CharMats = charMats != null ? charMats : new MaterialParam[0];

				m_ItemMats = itemMats != null ? itemMats : new MaterialParam[0];
				
				m_Cost = cost;
				
				m_Evolved = evolved;
				
				m_PatternId = patternId;
			}
			
			public EvolveType Type
			{
				get
				{
					return m_Type;
				}
			}

			public MaterialParam[] CharMats
			{
				get
				{
					return m_CharMats;
				}
			}
			
			public MaterialParam[] ItemMats
			{
				get
				{
					return m_ItemMats;
				}
			}
			
			public int Cost
			{
				get
				{
					return m_Cost;
				}
			}
			
			public int Evolved
			{
				get
				{
					return m_Evolved;
				}
			}
			
			public int PatternId
			{
				get
				{
					return m_PatternId;
				}
			}

			/// <summary>
			/// Returns the stored array itself, not a copy, so a caller changing it changes this
			/// option. Other types get a new empty array.
			/// </summary>
			public MaterialParam[] GetMaterial(MaterialType type)
			{
				switch(type)
				{
				case MaterialType.CHAR:
					return m_CharMats;
					
				case MaterialType.ITEM:
					return m_ItemMats;
				}
				
				return new MaterialParam[0];
			}
			
			/// <summary>
			/// Builds a new array on each call, characters first.
			/// </summary>
			public MaterialParam[] GetAllMaterial()
			{
				List<MaterialParam> mats = new List<MaterialParam>();
			
				mats.AddRange(m_CharMats);
				mats.AddRange(m_ItemMats);
				
				return mats.ToArray();
			}
			

			

			
			
			private EvolveType			m_Type;

			private MaterialParam[]		m_CharMats = new MaterialParam[0];
			
			private MaterialParam[]		m_ItemMats = new MaterialParam[0];
			
			private int					m_Cost;
			
			private int					m_Evolved;
			
			private int					m_PatternId;
		}

		/// <summary>
		/// id is an item id or a character parameter id, and num is an item count or a required
		/// luck. type stays MAX until the constructor sets it.
		/// </summary>
		public class MaterialParam
		{
			public long id;

			public int num;

			public MaterialType type = MaterialType.MAX;


			public MaterialParam(MaterialType in_type, long in_id, int in_num)
			{
				type = in_type;

				id = in_id;
			
				num = in_num;
			}
		}
	}

	/// <summary>
	/// Duplicates the Item template per item material, shows owned and needed counts, and starts
	/// the tween group that matches whether the player has enough.
	/// </summary>
	private class UIItemMaterial : UIMaterial
	{
		private const int ANIMATION_GROUP_STANDBY=20;
		
		private const int ANIMATION_GROUP_MISSING=21;
	

		private ItemMaterial[]		m_Items;


		public UIItemMaterial(GameObject root, UIMaterial.EvolveMaterials param) : base(root, param)
		{
			GameObject object0 = NGUIUtil.FindChildAll(root, "Item", true);
			
			if(object0 != null)
			{
				MaterialParam[] itemMats = param.GetMaterial(MaterialType.ITEM);
				
				if(itemMats != null)
				{
					GameObject[] object1 = appUIUtil.DuplicateObject(object0, itemMats.Length);
					
					if(object1 != null && object1.Length > 0)
					{
						m_Items = new ItemMaterial[object1.Length];
					}
					
					for(int i = 0; object1 != null && i < object1.Length; i++)
					{
						// Item names are unpadded (Item_1), unlike the other numbered names;
						// BindEvent does not search for them.
						object1[i].name = "Item_" + (i + 1).ToString();

						object1[i].transform.localPosition = Vector3.down * i;



						appNetworkElement.DataItem item;
						
						// Owned count, 0 when the item is not in the inventory.
						int num = appPlayerPrefs.TryGetItemData(itemMats[i].id, out item) == true ? item.cnt : 0;
						
						bool isMissing = true;
						
						// Missing only when owned is below needed; equal counts suffice.
						if(itemMats[i].num <= num)
						{
							isMissing = false;
						}


						List<UITweener> tweener=new List<UITweener>();
						
						UITweener[] anim = object1[i].GetComponentsInChildren<UITweener>(/*includeInactive*/true);
						
						foreach(UITweener tween in anim)
						{
							// Every tween is reset, and then only the matching group plays:
							// standby when there is enough, missing otherwise.
							tween.ResetToBeginning();
							
							if((isMissing == false && tween.tweenGroup == ANIMATION_GROUP_STANDBY) ||
							   (isMissing == true && tween.tweenGroup == ANIMATION_GROUP_MISSING))
							{
								tweener.Add(tween);
							}
						}

						foreach(UITweener tween in tweener)
						{
							tween.PlayForward();
						}




						UILabel needLabel = NGUIUtil.FindChildComponentAll<UILabel>(object1[i], "NeedLabel", true);
						
						if(needLabel != null)
						{
							string text = string.Empty;
							
							int needed = itemMats[i].num;
							
							appMessageParam.MessageSet param2 = appMessageParam.GetMessageSet(appMessageParam.Category.UI, "Unit", "Evolve");
							
							if(param2 != null)
							{
								text = param2.GetString("evolve_mat_need");
							}
							
							if(string.IsNullOrEmpty(text) == false)
							{
								// The <n> placeholder is replaced with the required count.
								text = text.Replace("<n>", needed.ToString());
							}
							
							
							needLabel.text = text;
						}
						
						
						UILabel beforeLabel = NGUIUtil.FindChildComponentAll<UILabel>(object1[i], "BeforeLabel", true);
						
						if(beforeLabel != null)
						{
							beforeLabel.text = num.ToString();
						}
						
						UILabel afterLabel = NGUIUtil.FindChildComponentAll<UILabel>(object1[i], "AfterLabel", true);
						
						if(afterLabel != null)
						{
							string text = string.Empty;
							
							// Owning 3 with 5 needed gives -2, shown as 2 with the missing text.
							// Owning 7 with 5 needed gives 2 with the after text.
							int need = num - itemMats[i].num;
							
							appMessageParam.MessageSet param2 = appMessageParam.GetMessageSet(appMessageParam.Category.UI, "Unit", "Evolve");
							
							if(param2 != null)
							{
								if(isMissing == true)
								{
									need = Mathf.Abs(need);
									text = param2.GetString("evolve_mat_missing");
								}
								else
								{
									text = param2.GetString("evolve_mat_after");
								}
							}
							
							// If the message set is missing, the label is set to an empty string.
							if(string.IsNullOrEmpty(text) == false)
							{
								text = text.Replace("<n>", need.ToString());
							}
							
							
							afterLabel.text = text;
						}


						ItemMaterial item2= new ItemMaterial(object1[i], beforeLabel, afterLabel);

						if(item2!=null)
						{
							item2.SetId((int)itemMats[i].id);
						}


						m_Items[i] = item2;
					}

				}
				
			}
			
		}



		public override bool IsIconSetuped()
		{
			return true;
		}


		/// <summary>
		/// Holds one row's item icon and its two count labels.
		/// </summary>
		private class ItemMaterial
		{
			public appUIItemIcon	icon;

			public UILabel		before;

			public UILabel		after;

			public ItemMaterial(GameObject in_icon, UILabel in_before, UILabel in_after)
			{
				icon = new appUIItemIcon(in_icon, appUIItemIcon.Type.SIZE_CONST); 
			
				icon.SetMainSprite("Sprite");
			
				before = in_before;
				
				after = in_after;
			}

			public void SetId(int id)
			{
				if(icon!=null)
				{
					icon.SetId(id);
				}
			}
		}
	}

	/// <summary>
	/// Duplicates MaterialCharaButton per character material. The padded names it assigns are the
	/// ones BindEvent searches for.
	/// </summary>
	private class UICharaMaterial : UIMaterial
	{
		private appUICharaDataIcon[]	m_Charas;

		public UICharaMaterial(GameObject root, UIMaterial.EvolveMaterials param) : base(root, param)
		{
			GameObject object0 = NGUIUtil.FindChildAll(root, "MaterialCharaButton", true);
			
			if(object0 != null)
			{
				MaterialParam[] charMats = param.GetMaterial(MaterialType.CHAR);
				
				if(charMats != null)
				{
					GameObject[] object1 = appUIUtil.DuplicateObject(object0, charMats.Length);
					
					if(object1 != null && object1.Length > 0)
					{
						m_Charas = new appUICharaDataIcon[object1.Length];
					}
					
					for(int i = 0; object1 != null && i < object1.Length; i++)
					{
						object1[i].name = "MaterialCharaButton_" + (i + 1).ToString("00");

						object1[i].transform.localPosition = Vector3.right * i;
					
						appUICharaDataIcon icon = new appUICharaDataIcon(object1[i], appUICharaDataIcon.IconType.LIST);

						appUICharaIcon chara=icon.charaIcon;
						
						if(chara!=null)
						{
							chara.SetIconObjects("Chara", "BG", "Attribute", "Weapon", "Flash", "Frame", "FrameRainbow", string.Empty);
						}	
				

						// Shows the required form by parameter id, with the required luck as luck
						// and 0 bonus and extend luck, in LUCK display.
						icon.SetCharaParamId((int)charMats[i].id, true);
						icon.SetLuck(charMats[i].num, 0, 0);

						icon.ChangeDispType(appUICharaDataIcon.DispType.LUCK);


						m_Charas[i] = icon;
					}
				}
				
			}
		}


		public override void Update ()
		{
			if(m_Charas != null && m_Charas.Length > 0)
			{
				foreach(appUICharaDataIcon icon in m_Charas)
				{
					icon.Update();
				}
			}	
		}
		
		
		/// <summary>
		/// A null array counts as ready. An icon blocks only when it is not set up and its data is
		/// not empty.
		/// </summary>
		public override bool IsIconSetuped ()
		{
			if(m_Charas == null)
			{
				return true;
			}
			
			for(int i = 0; i < m_Charas.Length; i++)
			{
				if(m_Charas[i].isIconSetuped == false)
				if(m_Charas[i].charaIcon.IsDataEmpty == false)
				{
					return false;
				}
			}
			
			return true;
		}
	}

	/// <summary>
	/// Fills the target side of a page: icon, stats built from the owned character's luck with
	/// clamped extension stats, ability names, name and weapon sprite.
	/// </summary>
	private class UIEvolvedInfo
	{
		private appUICharaIcon			m_Icon;

		private appUiHomeCharaInfo		m_CharaInfo;



		/// <summary>
		/// id is the target parameter id; chara is the owned base character's data.
		/// </summary>
		public UIEvolvedInfo(GameObject root, appNetworkElement.DataChara chara, int id)
		{
			appCharaParam.Data param = appCharaParam.GetData(id);

			GameObject root0=null;

			root0 = NGUIUtil.FindChildAll(root, "EvolvedCharaButton", true);

			if(root0!=null)
			{
				appUICharaListIcon icon=new appUICharaListIcon(root0);

				if(icon!=null)
				{
					icon.SetIconObjects("Chara", "BG", "Attribute", "Weapon", "Flash", "Frame", "FrameRainbow", string.Empty);
					icon.SetCharaParamId(appCharaParam.GetData(id), true);
					
					m_Icon = icon;
				}
			}
		
		
			root0 = NGUIUtil.FindChildAll(root, "Unit_Status", true);
			
			if(root0 != null)
			{
				m_CharaInfo = new appUiHomeCharaInfo(root);
				
				if(m_CharaInfo != null)
				{
					// Shows the target at level 1 carrying the base character's luck values.
					m_CharaInfo.Setup(id, 1, chara.luck, chara.bonus_luck, chara.extend_luck);
					
					// Clamped to the range from 0 to the target's maximum, so 120 with a maximum
					// of 100 gives 100. Without param the upper bound is the value itself.
					float extHp = Mathf.Clamp(chara.realExtHp, 0, param != null ? param.GetExtLifeMax() : chara.realExtHp);
					
					float extAtk = Mathf.Clamp(chara.realExtAtk, 0, param != null ? param.GetExtAtkMax() : chara.realExtAtk);
					
					float extSpd = Mathf.Clamp(chara.realExtSpd, 0, param != null ? param.GetExtSpdMax() : chara.realExtSpd);
					
					m_CharaInfo.SetupExt(param, 1, extHp, extAtk, extSpd);
				}
			}
		
			
			
			
			
		
			if(param != null)
			{
				List<appAbility.Type> abilitys = new List<appAbility.Type>();

				appAbility.Type[] abils = param.GetAbilitys();

				if(abils != null)
				{
					abilitys.AddRange(abils);
				}

				appAbility.Type leader = appAbility.Type.NONE;

				// The first leader ability is removed from the list and shown separately.
				int findIndex = abilitys.FindIndex(o=>appAbility.IsLeaderAbility(o));
				
				if(findIndex >= 0)
				{
					leader = abilitys[findIndex];

					abilitys.RemoveAt(findIndex);
				}
				

				
				UILabel label = null;

				// Two ability slots; a slot with no remaining ability shows "-".
				for(int i = 0; i < 2; i++)
				{
					label = NGUIUtil.FindChildComponentAll<UILabel>(root, "Ability" + (i + 1).ToString("00"), true);
				
					if(abilitys != null && i < abilitys.Count)
					{
						label.text = appMessageParam.GetString(appMessageParam.Category.ABILITY, abilitys[i].ToString(), "base", "name");
					}
					else
					{
						label.text = "-";
					}
				}


				label = NGUIUtil.FindChildComponentAll<UILabel>(root, "ActionDescLabel", true);
				
				if(label != null)
				{
					// With no leader ability, leader stays NONE and the name for NONE is
					// requested.
					label.text = appMessageParam.GetString(appMessageParam.Category.ABILITY, leader.ToString(), "base", "name");
				}
				
				label = NGUIUtil.FindChildComponentAll<UILabel>(root, "AngerAttackName", true);
				
				if(label != null)
				{
					label.text = appMessageParam.GetString(appMessageParam.Category.CHARA, id.ToString(), "anger", "name");
				}
				
				
				
				label = NGUIUtil.FindChildComponentAll<UILabel>(root, "Name", true);
				
				if(label != null)
				{
					label.text = param.GetName();
				}


				UISprite job = NGUIUtil.FindChildComponentAll<UISprite>(root, "CharacterJobSpr", true);
				if (job != null) {
					job.spriteName = appUIUtil.GetWeaponIconNameWithoutAttribute(param.GetWeaponType());
				}
			}			
		}
		
				
		public void Update()
		{	
			if (m_Icon != null) {
				m_Icon.Update();
			}
		}
		
		
		public void Release()
		{
			if(m_Icon != null)
			{
				m_Icon.Release();
				m_Icon = null;
			}
		}


		/// <summary>
		/// Target parameter id, 0 when the icon is missing; this becomes next_char_id in requests.
		/// </summary>
		public int GetId()
		{
			return m_Icon != null ? m_Icon.paramId : 0;
		}
	}



	/// <summary>
	/// MAX is the unset default of MaterialParam.type.
	/// </summary>
	private enum MaterialType : int
	{
		CHAR=0,
		
		ITEM,

		MAX,
	}
}
