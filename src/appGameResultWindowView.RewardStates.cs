/*
 * Runs the later stages of the game result screen as state handlers: the reward detail sequence
 * that cracks each reward crystal in turn, the rank-up and friend bond gauge sequences, and the
 * final move to the home or title scene. Each Main handler switches on the shared m_Phase and
 * moves it on with SetPhase, usually after a tween group stops or a pushed view layer goes away.
 * The button handlers close the current window through DisactivateWindow and request the next
 * named state from its closed event, or at once when no window comes back. After the reward
 * details, rank growth and IsChangePhaseFriend choose between the rankup, friend and end states.
 */
using UnityEngine;

//! ゲームリザルト
public partial class appGameResultWindowView : appUIWindowViewBase
{
	//! ステートマシン
	private void StateRewardDetail_Main(sysStateMachine state)
	{
		// An exception in any step is logged and swallowed, so the machine carries on with
		// whatever phase was last set.
		try
		{
			// Shared by the two new-unit wait cases, which each search m_TopTweens for a
			// still-enabled tween of one group.
			UITweener tw;
			
			UIRewardDetailWindow Win = m_UI.RewardDetailWindow;

			// ボタン押下で倍速に.
			if(sysInputManager.IsTouchDown()){
				// A touch switches the reward tweens to high speed; while m_IsAnimHighSpeed is
				// set, later touches do not call ChangeAnimationHighSpeed again.
				if(!m_IsAnimHighSpeed){
					ChangeAnimationHighSpeed(Win.TweenList);
				}
			}

			switch(m_Phase){
				case Phase.REWARD_DETAILS_START:
					// Crystals start only once the current window reports it is fully opened.
					if( Window.current != null && Window.current.IsOpened() ){
						SetPhase(Phase.REWARD_DETAILS_OPEN);
					}
					break;

				case Phase.REWARD_DETAILS_OPEN:
				{
					// m_CurrentIndex is the cursor over the reward items; e.g. with 3 items, index
					// 3 means every item is done and the case moves to the end wait.
					UIItem[] items = Win.GetItems();
					if(items==null || items.Length <= m_CurrentIndex){
						SetPhase(Phase.REWARD_DETAILS_OPEN_END_WAIT);
						break;
					}
					// A first-time character gets the new unit view instead of the crystal crush.
					// Any other item first starts its crush tween, then on later frames waits for
					// that tween to finish before revealing its contents.
					UIItem item = items[m_CurrentIndex];
					// An empty slot is skipped by moving the cursor only; the next item is handled
					// on the next call.
					if(item==null){
						m_CurrentIndex++;
						break;
					}

					// クリスタル砕くフェイズでない.
					if(!item.IsCrystalTweenStarted){
						// 新キャラ判定.
						bool Sw = item.IsChara && (appPlayerPrefs.IsFirstGet(item.CharaParamId) == true);

						// 新キャラに.
						if(Sw){
							// エフェクト停止.
							if(m_Effects!=null){
								// Every effect created so far is stopped and hidden before the new
								// unit view is pushed.
								foreach(sysEffect effect in m_Effects){
									effect.Stop();
									effect.DrawDisable();
								}
							}

							// The view is keyed by the character's param id and opened in RESULT
							// mode.
							appNewUnitView newUnitView = new appNewUnitView(
								"newUnit",
								item.CharaParamId,
								appNewUnitView.ViewType.RESULT
							);
							if(newUnitView != null){
								{
									// ウインドウクローズ演出の再生
									UITweener[] tws = System.Array.FindAll( m_TopTweens, (UITweener o) =>
									{
										return o.tweenGroup == TWEEN_WINDOW_CLOSE;
									} );
									// Plays the close group of the top tweens from the start;
									// REWARD_DETAILS_NEW_UNIT_OPEN_WAIT waits until none of that
									// group is still enabled.
									foreach( UITweener o in tws )
									{
										o.ResetToBeginning();
										o.PlayForward();
									}
								}
								
								//新キャラビューに「メンバーの確認へ」ボタンを渡す
								newUnitView.SetCloseCallback(delegate()
								{
									// リワードのテクスチャをキャラに再描画
									if(m_CurrentItem != null){
										// Forcing the CHARA phase shows the character directly,
										// because this item never went through the crystal crush
										// branch.
										m_CurrentItem.SetPhaseForce(UIItem.Phase.CHARA);
									}
									m_CurrentItem = null;
									
									// ウインドウオープン演出の再生
									UITweener[] tws = System.Array.FindAll( m_TopTweens, (UITweener o) =>
									{
										return o.tweenGroup == TWEEN_WINDOW_OPEN;
									} );
									foreach( UITweener o in tws )
									{
										o.ResetToBeginning();
										o.PlayForward();
									}
									// Runs when the new unit view closes, and it is the only way
									// out of REWARD_DETAILS_NEW_UNIT_WAIT.
									SetPhase(Phase.REWARD_DETAILS_NEW_UNIT_CLOSE_WAIT);
								});
								
								// m_CurrentItem keeps the item until the close callback redraws
								// it. The cursor moves on now, so returning to REWARD_DETAILS_OPEN
								// continues with the next item.
								m_CurrentItem = item;
								m_CurrentIndex++;
								
								//新キャラ演出待ち
								SetPhase(Phase.REWARD_DETAILS_NEW_UNIT_OPEN_WAIT);
								
								// SE再生.
								appSoundManager.instance.PlaySE("btnNext");

								//新キャラ演出を開始
								viewController.Push(newUnitView.GetId(), newUnitView);
							}
						}
						else{
							// クリスタル砕きエフェクトのトリガ(Dirアニメーション開始)
							item.PlayTween(UIItem.TWEEN_CRYSTAL_CRUSH);
							
							// クリスタル砕きフェイズ開始時刻をセットした.
							item.IsCrystalTweenStarted = true;
							
							// クリスタルの振動.
							m_UI.RewardDetailWindow.OpenCristal(m_CurrentIndex,items.Length);
						}
					}
					else{
						// クリスタル砕きエフェクトを待つ(Dirアニメーションが終わったかどうか)
						if(!item.IsPlayTween(UIItem.TWEEN_CRYSTAL_CRUSH)){
							// UIエフェクトを生成する.
							sysEffect pEffect = appUiEffectFactory.Create("UI_Crystal_crush", item.Trans, 0.0f);
							if(pEffect!=null){
								m_Effects.Add( pEffect );
							}

							// SE再生.
							appSoundManager.instance.PlaySE("crystalOpen");

							// コンテンツの切替.
							UIItem.Phase cn = (item.IsChara) ? UIItem.Phase.CHARA : UIItem.Phase.ITEM;
							// Reveals the item's real content once the crush tween has finished,
							// using CHARA for characters and ITEM otherwise.
							item.SetPhase(cn);

							// Only plain items can be rare. Characters and items without evolution
							// data always advance the cursor here.
							bool rare_sw = false;
							// アイテムの場合、レアの可能性がある.
							if( item.IsItem )
							{
								// アイテム情報.
								appItemParam.EvolutionData itData = appItemParam.GetEvolutionData(item.ItemId);
								if(itData != null){
									// The threshold is inclusive: rarity 4 advances the cursor at
									// once, while rarity 5 or higher keeps the cursor on this item
									// for the rare item view.
									rare_sw = itData.GetRarity() >= 5;
								}

								// 次フェイズへ.
								if(rare_sw){
									// The id is kept for REWARD_DETAILS_RARE_ITEM_START, and
									// REWARD_DETAILS_RARE_ITEM_CLOSE_WAIT advances the cursor and
									// clears the id.
									m_DirRareItemId = item.ItemId;
									SetPhase(Phase.REWARD_DETAILS_RARE_ITEM_START);
								}
							}

							// レアアイテムウインドウを表示しなかった場合.
							if(!rare_sw)
							{
								// 目標個数に達していなく.
								m_CurrentIndex++;
							}
						}
					}
					break;
				}

				case Phase.REWARD_DETAILS_OPEN_END_WAIT:
				{
					UIItem[] items = Win.GetItems();
					if(items!=null){
						// Waits while any item still reports that its coin animation has not
						// ended. Checking happens again on each call.
						UIItem item = System.Array.Find( items,
							delegate(UIItem o)
							{
								return (o.IsCoinEnd()==false);
							}
						);
						if(item!=null)break;
					}

					// Queued first-clear rewards are shown before the sequence ends.
					if(m_StageCompletes!=null && m_StageCompletes.Count > 0){
						// ステージ初回クリアに遷移.
						SetPhase(Phase.REWARD_DETAILS_STAGE_COMPLETE_START);
					}
					else{
						// 終了.
						SetPhase(Phase.REWARD_DETAILS_END);
					}

					break;
				}

				case Phase.REWARD_DETAILS_END:
				{
					//ボタンタッチ可能
					UIButton nextBtn = m_BtnContainer.GetSearchButton("Btn_RewardDetailNext");
					// The next button becomes usable only here. No case handles
					// REWARD_DETAILS_END_WAIT, so the handler idles until OnRewardDetailNext runs.
					if(nextBtn!=null){
						nextBtn.isEnabled = true;
					}

					// コインのOutキック.
					if(m_UI!=null && m_UI.RewardDetailWindow!=null){
						// Starts the coins' exit animation.
						m_UI.RewardDetailWindow.EndDirection();
					}

					//演出終了
					SetPhase(Phase.REWARD_DETAILS_END_WAIT);
				}
				break;
					
					//新キャラが開いた時の判定
				case Phase.REWARD_DETAILS_NEW_UNIT_OPEN_WAIT:
					// 演出が終わった
					tw = System.Array.Find( m_TopTweens, (UITweener o) =>
					{
						return o.tweenGroup==TWEEN_WINDOW_CLOSE && o.enabled==true;
					} );
					// Null means no close-group tween is still enabled, so the window has finished
					// hiding.
					if( tw==null )
					{
						//新キャラ演出
						SetPhase(Phase.REWARD_DETAILS_NEW_UNIT_WAIT);
					}
					break;
					
					//新キャラ表示中
				case Phase.REWARD_DETAILS_NEW_UNIT_WAIT:
					// Idle. Only the new unit view's close callback moves the phase on.
					break;
					
					//新キャラが閉じた時の判定
				case Phase.REWARD_DETAILS_NEW_UNIT_CLOSE_WAIT:
					// 演出が終わった
					tw = System.Array.Find( m_TopTweens, (UITweener o) =>
					{
						return o.tweenGroup==TWEEN_WINDOW_OPEN && o.enabled==true;
					} );
					// Null means the reopen tweens have all finished.
					if( tw==null )
					{
						SetPhase(Phase.REWARD_DETAILS_NEW_UNIT_AFTER_WAIT);
					}
					break;

					// 新キャラ開閉後待機.
				case Phase.REWARD_DETAILS_NEW_UNIT_AFTER_WAIT:
					// Pauses for more than 1.0 of state time after the window reopens. state.time
					// is set after SetPhase, so REWARD_DETAILS_OPEN resumes with the time saved in
					// m_LastOpenTime.
					if(state.time > 1.0f){
						SetPhase(Phase.REWARD_DETAILS_OPEN);
						state.time = m_LastOpenTime;
					}
					break;

					/// レアアイテム開始.
				case Phase.REWARD_DETAILS_RARE_ITEM_START:
				{
					// Builds a request-style item from the stored rare id with the evolution item
					// type, used both for IsValidItem and for the common get-item view.
					appNetworkElement.DataItem item = new appNetworkElement.DataItem();
					item.item_id = m_DirRareItemId;
					item.item_type = (int)appDefinitions.REWARD_DETAILS.ITEM_TYPE.ITEM_EVOLUTION;

					// レアアイテム表示可能.
					if(IsValidItem(item)){
						// アイテム情報.
						appItemParam.EvolutionData itData = appItemParam.GetEvolutionData(item.item_id);
						// With no evolution data the name part is empty and the title is only the
						// localized suffix.
						string param_name = (itData!=null)? itData.GetName() : string.Empty;

						string title = param_name + appMessageParam.GetString(
							appMessageParam.Category.UI,
							"GameResult",	// ゲームリザルト	appGameResultWindowView
							"ItemGet",		// アイテム取得演出
							"title"
						);
						
						// コモンアイテムビューへ.
						sysViewBase view = new appCommonGetItemView(
							"rareItemGet",
							item,
							title
						);
						// The layer id "rareItemGet" must match the one
						// REWARD_DETAILS_RARE_ITEM_CLOSE_WAIT polls.
						viewController.Push("rareItemGet", view);

						// レアアイテム閉じ待ち.
						SetPhase(Phase.REWARD_DETAILS_RARE_ITEM_CLOSE_WAIT);
					}
					// レアアイテム表示不可(仕様外).
					else{
						// レアアイテムウインドウへ遷移.
						SetPhase(Phase.REWARD_DETAILS_OPEN);
					}
					break;
				}

				// レアアイテム演出終了待ち.
				case Phase.REWARD_DETAILS_RARE_ITEM_CLOSE_WAIT:
				{
					sysViewLayer view = viewController.GetLayer("rareItemGet");
					// The layer is polled on each call and stays non-null while the view is up.
					if(view!=null)break;

					// レアアイテムウインドウに遷移.
					SetPhase(Phase.REWARD_DETAILS_OPEN);
					// The rare id is cleared and the cursor moves past the rare item only after
					// its view has gone.
					m_DirRareItemId = 0;

					// 目標個数に達していなく.
					m_CurrentIndex++;
					break;
				}

				// ステージ初回クリア開始.
				case Phase.REWARD_DETAILS_STAGE_COMPLETE_START:
				{
					// 存在チェック.
					if(m_StageCompletes==null || m_StageCompletes.Count <= 0){
						// リザルト終了.
						SetPhase(Phase.REWARD_DETAILS_END);
						break;
					}

					// The queue is processed front first. Plain items are shown without the
					// IsValidItem check, while other types must pass it.
					appNetworkElement.DataItem item = m_StageCompletes[0];
					
					// 通常アイテム or アイテム表示可能.
					if( item.item_type==(int)appDefinitions.REWARD_DETAILS.ITEM_TYPE.ITEM ||
						IsValidItem(item) )
					{
						// アイテム情報.
						// アイテム一覧.
						string title = appMessageParam.GetString(
							appMessageParam.Category.UI,
							"GameResult",	// ゲームリザルト	appGameResultWindowView
							"FirstClear",	// ステージ初回クリア
							"title"
						);
						
						// コモンアイテムビューへ.
						sysViewBase view = new appCommonGetItemView(
							"stageComplete",
							item,
							title
						);
						viewController.Push("stageComplete", view);
						// The head is removed only after its view is pushed. With 2 entries the
						// cycle START→WAIT→START→WAIT runs twice before REWARD_DETAILS_END.
						m_StageCompletes.RemoveAt(0);
						SetPhase(Phase.REWARD_DETAILS_STAGE_COMPLETE_WAIT);
						
						break;
					}
					// レアアイテム表示不可(仕様外).
					else{
						// レアアイテムウインドウへ遷移.
						SetPhase(Phase.REWARD_DETAILS_END);
					}
					// An entry that fails both checks ends the sequence even if more entries are
					// still queued.
					break;
				}

				// ステージ初回クリア演出終了待ち.
				case Phase.REWARD_DETAILS_STAGE_COMPLETE_WAIT:
				{
					sysViewLayer view = viewController.GetLayer("stageComplete");
					// Same layer id as the push above. The case waits until that view has been
					// popped.
					if(view!=null)break;

					// ステージ初回クリア.
					if(m_StageCompletes!=null && m_StageCompletes.Count > 0){
						SetPhase(Phase.REWARD_DETAILS_STAGE_COMPLETE_START);
					}
					// 終了.
					else{
						SetPhase(Phase.REWARD_DETAILS_END);
					}
					break;
				}
			}
		}
		catch(System.Exception e){

			appDebugMenu.LogError(e.ToString());
		}
	}

	//! ステートマシン
	private void StateRewardDetail_End(sysStateMachine state)
	{
		// Leaving the reward detail state turns input off and stops and hides every crystal effect
		// it created.
		OnInputDisable();

		// エフェクト終わり.
		if(m_Effects!=null){
			foreach(sysEffect effect in m_Effects){
				effect.Stop();
				effect.DrawDisable();
			}
		}
	}

	//! ステートマシン
	private void StateRankUp_Begin(sysStateMachine state)
	{
		// Input is turned on immediately if the rank-up window is already open, otherwise from its
		// opened event.
		ResetButtonSE();
		// ウィンドウ有効化.
		NGUIWindowBase window = Window.Activate (WINDOW_KEYS[(int)WindowType.RANK_UP]);
		if (window != null) {
			if (window.IsOpened ()) {
				OnInputEnable ();
			} else {
				window.AddEvent (NGUIWindowBase.EVENT_OPENED, delegate(NGUIWindowBase.EventDesc desc) {
					OnInputEnable ();
				});
			}

			// 演出再生.
			NGUITweenList.Group tw_gr = window.tweenList.GetGroup(3);
			// Group 3 is played here and again by RANK_UP_START in StateRankUp_Main. Group 10 is
			// played only here.
			if( tw_gr != null ){
				tw_gr.Play(true);
			}
			tw_gr = window.tweenList.GetGroup(10);
			if( tw_gr != null ){
				tw_gr.Play(true);
			}
		}

		// タッチ不能.
		UIButton Btn = m_BtnContainer.GetSearchButton("Btn_RankUpBg");
		if(Btn!=null){
			// The background button stays disabled until RANK_UP_END turns it back on.
			Btn.isEnabled = false;
		}

		appSoundManager.instance.PlaySE("statusUp5");

		// 開始.
		SetPhase(Phase.RANK_UP_START);

		// Set on every rank-up, regardless of how the sequence goes afterwards.
		appPlayerPrefs.callFriendApi = true;
	}

	//! ステートマシン
	private void StateRankUp_Main(sysStateMachine state)
	{
		try
		{
			NGUIWindowBase window = Window.GetWindow(WINDOW_KEYS[(int)WindowType.RANK_UP]);
			// Without the window the phase stays put and the same step is retried on the next
			// call.
			if (window == null) {
				return;
			}
			NGUITweenList tw_li = window.tweenList;
			NGUITweenList.Group tw_gr = null;

			// Read once per call. A touch in any wait phase skips the rest of the current group,
			// e.g. a touch during RANK_UP_RANK_WAIT starts group 4 at once.
			bool input = sysInputManager.IsTouchUp();

			switch(m_Phase){
				case Phase.RANK_UP_START:
					tw_gr = tw_li.GetGroup(3);
					if( tw_gr != null ){
						tw_gr.Play(true);
					}
					SetPhase(Phase.RANK_UP_RANK_WAIT);
					break;

				case Phase.RANK_UP_RANK_WAIT:
					tw_gr = tw_li.GetGroup(3);
					// Advances when touched, or when group 3 exists and is no longer enabled. If
					// group 3 is missing, only a touch moves on.
					if( input || (tw_gr != null && !tw_gr.IsEnable())) {
						tw_gr = tw_li.GetGroup(4);
						if( tw_gr != null ){
							tw_gr.Play(true);
						}
						SetPhase(Phase.RANK_UP_STAMINA_WAIT);
					}
					break;

				case Phase.RANK_UP_STAMINA_WAIT:
					tw_gr = tw_li.GetGroup(4);
					// Same rule for group 4, which starts group 5.
					if( input || (tw_gr != null && !tw_gr.IsEnable())) {
						tw_gr = tw_li.GetGroup(5);
						if( tw_gr != null ){
							tw_gr.Play(true);
						}
						SetPhase(Phase.RANK_UP_FRIEND_WAIT);
					}
					break;

				case Phase.RANK_UP_FRIEND_WAIT:
					tw_gr = tw_li.GetGroup(5);
					// Same rule for group 5, the last group in the chain.
					if( input || (tw_gr != null && !tw_gr.IsEnable())) {
						SetPhase(Phase.RANK_UP_END);
					}
					break;

				case Phase.RANK_UP_END:
				{
					//ボタンタッチ可能
					UIButton rank_up_bg = m_BtnContainer.GetSearchButton("Btn_RankUpBg");
					// Re-enables the background button that StateRankUp_Begin disabled.
					if(rank_up_bg!=null){
						rank_up_bg.isEnabled = true;
					}

					// 終了.
					SetPhase(Phase.RANK_UP_END_WAIT);
					break;
				}
				
				// 終了を待つ.
				case Phase.RANK_UP_END_WAIT:
					break;
			}
		}
		catch(System.Exception e){

			appDebugMenu.LogError(e.ToString());
		}
	}

	//! ステートマシン
	private void StateRankUp_End(sysStateMachine state)
	{
		// Input is turned off whenever the rank-up state is left.
		OnInputDisable();
	}

	//! ステートマシン
	private void StateFriend_Begin(sysStateMachine state)
	{
		// Sets up the friend window. Each visible gauge animates from the stored pre-game bond
		// point to the current one, and any gauge that cannot be set up is hidden.
		try
		{
			ResetButtonSE();
			// ウィンドウ有効化.
			NGUIWindowBase window = Window.Activate (WINDOW_KEYS[(int)WindowType.FRIEND_REQUEST]);
			if (window != null) {
				if (window.IsOpened ()) {
					OnInputEnable ();
				} else {
					window.AddEvent (NGUIWindowBase.EVENT_OPENED, delegate(NGUIWindowBase.EventDesc desc) {
						OnInputEnable ();
					});
				}
				// 演出再生.
				NGUITweenList.Group tw_gr = window.tweenList.GetGroup(3);
				if( tw_gr != null ){
					tw_gr.Play(true);
				}
			}

			// ボーナス袋ゲージ.
			int length = m_UI.FriendWindow.GetLength();
			for(int i = 0; i < length; i++) {

				appNetworkElement.DataKizunaPoint[] data = appPlayerPrefs.buddyPoints;
				// A null buddyPoints array ends the loop, leaving the remaining slots' gauges as
				// they were.
				if(data == null)break;
				
				UIFriendWindow.UIPlayer ply = m_UI.FriendWindow.GetPlayer(i);
				if(ply==null || !ply.IsActive)continue;

				appUIDoubleGauge gauge = ply.Gauge;
				if(gauge!=null){
					bool sw = false;
					
					// Slot i pairs with m_FriendDatas[i]. Slots past the list's end are skipped
					// before the hide step below.
					if( i >= m_FriendDatas.Count ){
						continue;
					}
					long FriendId = m_FriendDatas[i].user_id;
					
					appNetworkElement.DataFriend sDat = new appNetworkElement.DataFriend();
					if(appPlayerPrefs.TryGetFriendData(FriendId,out sDat)==true){
						// Animates only when both the friend data and a pre-game point for this
						// friend exist.
						if(appPlayerPrefs.preBuddyPoint.ContainsKey(FriendId)==true){
							int pre_buddyValue = appPlayerPrefs.preBuddyPoint[FriendId];
							
							// フレンド情報.
							appNetworkElement.DataKizunaPoint played_datak = System.Array.Find(
								appPlayerPrefs.buddyPoints,
								delegate(appNetworkElement.DataKizunaPoint o)
								{
									return o.friend_user_id == FriendId;
								}
							);
							
							if(appNetworkUtil.IsValidServerId(played_datak.friend_user_id)){
								int buddyValue = played_datak.point;
								// Example: a pre-game point of 40 and a current point of 55 start
								// the gauge at 40 and move it to 55 over 2.0 seconds, capped by
								// the kizuna_max constant.
								gauge.InitValue( pre_buddyValue , 0f , appCommonParam.GetConstInt( appCommonParam.Category.SYSTEM, "kizuna_max" ) );
								gauge.SetLerpType(appUIDoubleGauge.LERP_TYPE.TIME);
								gauge.LerpTime = 2.0f;
								gauge.SetValue( buddyValue , true );
								sw = true;
							}
						}
					}
					if(sw==false){
						// Hidden gauges are ignored by FRIEND_BONUS_WAIT, because it checks only
						// active gauges.
						ply.Gauge.gameObject.SetActive(false);
					}
				}
			}
			
			// ボタン非押下に.
			UIButton friendRequestNextBtn = m_BtnContainer.GetSearchButton("Btn_FriendRequestNext");
			if(friendRequestNextBtn!=null){
				// The next button stays disabled until FRIEND_END.
				friendRequestNextBtn.isEnabled = false;
			}

			// 開始.
			SetPhase(Phase.FRIEND_BONUS_WAIT);

			// SE再生.
			appSoundManager.instance.PlaySE("resultGauge",1.0f,true);
		}
		catch(System.Exception e){

			// The gauge sound is stopped in FRIEND_BONUS_WAIT, FRIEND_END and StateFriend_End.
			appDebugMenu.LogError(e.ToString());
		}
	}

	//! ステートマシン
	private void StateFriend_Main(sysStateMachine state)
	{
		try
		{
			// Any visible gauge that is still moving clears this flag for this call.
			bool isAnimationsFinished = true;

			switch(m_Phase)
			{
				case Phase.FRIEND_BONUS_WAIT:
				{
					int length = m_UI.FriendWindow.GetLength();
					for(int i = 0; i < length; i++) {
						
						UIFriendWindow.UIPlayer ply = m_UI.FriendWindow.GetPlayer(i);
						if(ply==null || !ply.IsActive)continue;
						
						appUIDoubleGauge gauge = ply.Gauge;
						if(gauge != null && gauge.gameObject.activeSelf == true){
							// 絆メーター.
							if(gauge.IsLerping){
								isAnimationsFinished = false;
							}
							// 絆達成.
							else{
								// Runs each call once a gauge has stopped. The achievement check
								// keeps a player from being rewarded twice, and Contains keeps
								// duplicate items out of m_Achievements.
								if(!ply.IsActiveAchievment() && m_KizunaRewards!=null){
									// フレンド情報.
									appNetworkElement.DataGotBonusKizuna Rw = m_KizunaRewards.Find(
										delegate(appNetworkElement.DataGotBonusKizuna o)
										{
											return o.friend_user_id == ply.FriendId;
										}
									);
									
									// A valid server id means a bond reward exists for this
									// friend.
									if(appNetworkUtil.IsValidServerId(Rw.friend_user_id)){
										ply.ActivateAchievment(true);
										
										// アイテム情報.
										if(!m_Achievements.Contains(Rw.item)){
											m_Achievements.Add( Rw.item );
										}
									}
								}
							}
						}
					}

					// Moves on only when no visible gauge is still moving.
					if(isAnimationsFinished){
						appSoundManager.instance.StopSE("resultGauge");

						// アイテム取得演出へ遷移.
						SetPhase(Phase.FRIEND_ACHIEVEMENT);
					}
					break;
				}

				// This case does not poll the "achievement" layer. Each run pushes the head and
				// removes it, so the list drains one entry per call and FRIEND_END follows the
				// first run that finds it empty.
				case Phase.FRIEND_ACHIEVEMENT:
				{
					// 絆達成情報がある.
					if(m_Achievements.Count>0){
						string title = appMessageParam.GetString(
							appMessageParam.Category.UI,
							"GameResult",	// ゲームリザルト	appGameResultWindowView
							"Kizuna",		// フレンド絆
							"title"
						);
						
						// コモンアイテムビューへ.
						sysViewBase view = new appCommonGetItemView(
							"achievement",
							m_Achievements[0],
							title
						);
						viewController.Push("achievement", view);
						m_Achievements.RemoveAt(0);
					}
					// 全てのアイテム取得演出終了待ち.
					else{
						// それ以外は終了.
						SetPhase(Phase.FRIEND_END);
					}
					break;
				}

				case Phase.FRIEND_END:
				{
					// Stopped again in case the phase was reached without passing the gauge wait.
					appSoundManager.instance.StopSE("resultGauge");

					//ボタンタッチ可能
					UIButton friendRequestNextBtn = m_BtnContainer.GetSearchButton("Btn_FriendRequestNext");
					if(friendRequestNextBtn!=null){
						// The next button becomes usable here. FRIEND_END_WAIT idles until that
						// button is pressed.
						friendRequestNextBtn.isEnabled = true;
					}
					//演出終了
					SetPhase(Phase.FRIEND_END_WAIT);
					break;
				}
				case Phase.FRIEND_END_WAIT:
					break;
			}

		}
		catch(System.Exception e){

			appDebugMenu.LogError(e.ToString());
		}
	}

	//! ステートマシン
	private void StateFriend_End(sysStateMachine state)
	{
		OnInputDisable();
		// Also stops the looping gauge sound if the state is left before the gauges finish.
		appSoundManager.instance.StopSE("resultGauge");
	}

	//! ステートマシン
	private void StateEnd_Begin(sysStateMachine state)
	{
		// StateEnd_Main moves END to TO_HOME on its first call.
		SetPhase(Phase.END);
	}

	//! ステートマシン
	private void StateEnd_Main(sysStateMachine state)
	{
		switch(m_Phase){
			case Phase.END:
				SetPhase(Phase.TO_HOME);
				break;
			case Phase.TO_HOME:
				if (appPlayerPrefs.IsInvited()) {
					// A pending invitation friend code is deleted before leaving the result
					// screen.
					appPlayerPrefs.DeleteInvitatePlayerFriendCode();
				}

				// When the maintenance flag is set, the scene change comes from that window's
				// events, and TO_HOME_WAIT idles.
				if (m_IsReceivedMaintenance) {
					OpenSystemWindowOnMaintenance();
					SetPhase(Phase.TO_HOME_WAIT);
				} else {
					SetPhase(Phase.TO_HOME_NOTIFY);
				}
				break;

			case Phase.TO_HOME_WAIT:
				break;

			// 新着通知有無、バージョンアップ、日跨ぎ判定.
			case Phase.TO_HOME_NOTIFY:
				// Sends one notify request, then parks in TO_HOME_NOTIFY_WAIT, so the request is
				// never repeated. The callbacks perform the scene change.
				appNetElm_CheckNotify netelm 
					= new appNetElm_CheckNotify();
				netelm.OnSuccess = delegate(appNetworkElement elm) {
					if (elm != null) {
						appNetElm_CheckNotify.Response response = elm.GetResponse<appNetElm_CheckNotify.Response>();
						if (response != null) {
							// An Update status opens the version-up window. Otherwise a new day
							// goes to the title scene and the same day goes home. A null response
							// changes nothing.
							if (response.status == appNetElm_Version.Response.StatusCode.Update) {
								OpenSystemWindowOnVersionup();
							} else if (appPlayerPrefs.IsPassNewDay(true)) {
								PushSceneTitle();
							} else {
								PushSceneHome();
							}
						}
					}
				};
				// On error the version check is skipped and only the new-day test chooses between
				// title and home.
				netelm.OnError = delegate(appNetworkElement elm) {
					if (appPlayerPrefs.IsPassNewDay(true)) {
						PushSceneTitle();
					} else {
						PushSceneHome();
					}
				};
				// Removes the loading indicator created below once the connection ends.
				netelm.OnCnctEnd = delegate() {
					if (NGUILoading.HasInstance()) {
						NGUILoading.Destroy();
					}
				};
				
				// Created only if absent, so an existing indicator is reused.
				if (!NGUILoading.HasInstance()) {
					NGUILoading.Create ("connecting", true);
				}
				appNetwork.instance.RequestAdd (netelm);

				SetPhase(Phase.TO_HOME_NOTIFY_WAIT);
				break;

			case Phase.TO_HOME_NOTIFY_WAIT:
				break;
		}

	}

	/// 通知の受信に失敗した場合のサーバメンテナンス通知ウィンドウ
	private void OpenSystemWindowOnMaintenance()
	{
		// Uses the localized OK label when local messages are valid, and the "exist_new_data"
		// title and description when that set exists; otherwise the built-in defaults stay.
		NGUIWindowBase window = appSystemWindow.Create(appSystemWindow.TYPE.HAVE_OK);
		if (window != null) {
			// 「OK」
			string okName = "OK";
			if (appLocalMessageParam.isValid) {
				okName = appLocalMessageParam.GetString(
					appLocalMessageParam.Category.COMMON, //@LocalBinary共通
					"System",		//システムメッセージ sys 
					"base",			//	ベースメッセージ	
					"ok"			//	■ No.430 - 「OK」
				);
			}
			
			string defTitle = "";
			string defMsg = "新しいデータの更新があります";
			
			appMessageParam.MessageSet msg_set = appLocalMessageParam.GetMessageSet(
				appLocalMessageParam.Category.ERROR, 	///オブジェクト毎の独自ローカルメッセージ
				"System",	//システムエラーSYS
				"exist_new_data"		//メンテナンスが開始されました。	
			);
			
			if(msg_set!=null){
				defTitle = msg_set.GetString("title");
				defMsg   = msg_set.GetString("desc");
			}
			
			appSystemWindow.SetTitleText(defTitle);
			appSystemWindow.SetMessageText(defMsg);
			
			window.valueList.SetField("ok", okName);
			
			window.AddEvent(NGUIWindowBase.EVENT_CLOSED, delegate(NGUIWindowBase.EventDesc desc){
				viewController.Pop();
				PushSceneTitle();
				appSystemWindow.Destroy();
			});
			// The close child is hidden. Both the closed and enter events pop the view and push
			// the title scene.
			window.SetChildActive("Close", false);
			window.AddEvent(NGUIWindowBase.EVENT_ENTER, delegate(NGUIWindowBase.EventDesc desc){
				// The enter event deactivates the system window, while the closed event destroys
				// it.
				viewController.Pop();
				PushSceneTitle();
				appSystemWindow.instance.Disactivate();
			});
		}
	}

	/// <summary>
	/// Same window as the maintenance case with the "exist_new_app" texts, but its events push the
	/// title scene without popping the current view.
	/// </summary>
	private void OpenSystemWindowOnVersionup()
	{
		NGUIWindowBase window = appSystemWindow.Create(appSystemWindow.TYPE.HAVE_OK);
		if (window != null) {
			// 「OK」
			string okName = "OK";
			if (appLocalMessageParam.isValid) {
				okName = appLocalMessageParam.GetString(
					appLocalMessageParam.Category.COMMON, //@LocalBinary共通
					"System",		//システムメッセージ sys 
					"base",			//	ベースメッセージ	
					"ok"			//	■ No.430 - 「OK」
					);
			}
			
			string defTitle = "バージョンアップ";
			string defMsg = "新しいバージョンが公開されました。\nタイトルに戻ります";
			
			appMessageParam.MessageSet msg_set = appLocalMessageParam.GetMessageSet(
				appLocalMessageParam.Category.ERROR, 	///オブジェクト毎の独自ローカルメッセージ
				"System",	//システムエラーSYS
				"exist_new_app"
				);
			
			if(msg_set!=null){
				defTitle = msg_set.GetString("title");
				defMsg   = msg_set.GetString("desc");
			}
			
			appSystemWindow.SetTitleText(defTitle);
			appSystemWindow.SetMessageText(defMsg);
			
			window.valueList.SetField("ok", okName);
			
			window.AddEvent(NGUIWindowBase.EVENT_CLOSED, delegate(NGUIWindowBase.EventDesc desc){
				PushSceneTitle();
				appSystemWindow.Destroy();
			});
			window.SetChildActive("Close", false);
			window.AddEvent(NGUIWindowBase.EVENT_ENTER, delegate(NGUIWindowBase.EventDesc desc){
				PushSceneTitle();
				appSystemWindow.instance.Disactivate();
			});
		}
	}

	// スコア詳細.
	private bool OnScoreDetails(sysEventController.Message msg)
	{
		// マルチスコア表示中のみ.
		string state = m_State.GetCurrentStateName();
		// Acts only in the "multiScore" state once MULTI_SCORE_END_WAIT is reached. Every path
		// returns false.
		if(state != "multiScore"){
			return false;
		}

		// multi score window.
		if(m_Phase != Phase.MULTI_SCORE_END_WAIT)return false;

		UIMultiScoreWindow win = m_UI.MultiScoreWindow;
		if(win != null){
			// Toggles the details panel, playing the back sound on close and the next sound on
			// open.
			if(win.IsDetailsOpen){
				// SE再生.
				PlayButtonSE( "btnBack" , true );

				// 詳細閉じる.
				win.CloseDetails();
			}
			else{
				// SE再生.
				PlayButtonSE( "btnNext" , true );

				// 詳細開く.
				win.OpenDetails();
			}
		}
		return false;
	}

	// マルチスコア.
	private bool OnMultiScoreNext(sysEventController.Message msg)
	{
		// マルチスコア表示中のみ.
		string state = m_State.GetCurrentStateName();
		// Same state and phase gate as OnScoreDetails.
		if(state != "multiScore"){
			return false;
		}

		// multi score window.
		if(m_Phase != Phase.MULTI_SCORE_END_WAIT)return false;
		
		// SE再生.
		PlayButtonSE( "btnNext" );
		
		NGUIWindowBase win;
		
		// Requests "score" from the closed event so the next state starts after the window has
		// closed, or at once when no window is returned.
		win = DisactivateWindow();
		if(win != null){
			win.AddEvent(
				NGUIWindowBase.EVENT_CLOSED,
				delegate(NGUIWindowBase.EventDesc desc){
					m_State.RequestState("score");
				}
			);
		}
		else{
			m_State.RequestState("score");
		}
		
		// This handler checks msg for null, while the other button handlers read msg.valueList
		// directly.
		if(msg != null){
			GameObject btnObj = msg.valueList.GetFieldGameObject("sender");
			// The pressing button is disabled when the message carries one.
			UIButton nextBtn = (btnObj != null) ? btnObj.GetComponent<UIButton>() : null;
			if(nextBtn!=null){
				// ボタン不能.
				nextBtn.isEnabled = false;
			}
		}
		return false;
	}

	//ゲームリザルトの戻るボタンを押した時の処理
	private bool OnScoreNext(sysEventController.Message msg)
	{
		// SE再生.
		PlayButtonSE( "btnNext" );
		
		NGUIWindowBase win;
		
		// Goes on to "rewardDetail" once the window closes, or at once when no window is returned.
		win = DisactivateWindow();
		if(win != null){
			win.AddEvent(
				NGUIWindowBase.EVENT_CLOSED,
				delegate(NGUIWindowBase.EventDesc desc){
					m_State.RequestState("rewardDetail");
				}
			);
		}
		else{
			m_State.RequestState("rewardDetail");
		}
		
		GameObject btnObj = msg.valueList.GetFieldGameObject("sender");
		UIButton nextBtn = (btnObj != null) ? btnObj.GetComponent<UIButton>() : null;
		if(nextBtn!=null){
			// ボタン不能.
			nextBtn.isEnabled = false;
		}
		return false;
	}

	//挑戦シャインのボタンを押下した時の処理
	private bool OnChallengeShine(sysEventController.Message msg)
	{
		// SE再生.
		PlayButtonSE( "btnNext" );

		// 挑戦シャインウィンドウ表示.
		UIRewardShineWindow win = m_UI.RewardShineWindow;
		if(win != null){
			// Starts the shine window in place. No state change is requested.
			win.Start();
		}
		
		GameObject btnObj = msg.valueList.GetFieldGameObject("sender");
		UIButton nextBtn = (btnObj != null) ? btnObj.GetComponent<UIButton>() : null;
		if(nextBtn!=null){
			// ボタン不能.
			nextBtn.isEnabled = false;
		}
		return false;
	}

	//ゲームリザルトの戻るボタンを押した時の処理
	private bool OnRewardShineNext(sysEventController.Message msg)
	{
		// SE再生.
		PlayButtonSE( "btnNext" );

		NGUIWindowBase win;

		// Also goes on to "rewardDetail", using the same deferred-request pattern.
		win = DisactivateWindow();
		if(win != null){
			win.AddEvent(
				NGUIWindowBase.EVENT_CLOSED,
				delegate(NGUIWindowBase.EventDesc desc){
					m_State.RequestState("rewardDetail");
				}
			);
		}
		else{
			m_State.RequestState("rewardDetail");
		}
		
		GameObject btnObj = msg.valueList.GetFieldGameObject("sender");
		UIButton nextBtn = (btnObj != null) ? btnObj.GetComponent<UIButton>() : null;
		if(nextBtn!=null){
			// ボタン不能.
			nextBtn.isEnabled = false;
		}
		return false;
	}

	//リワード詳細
	private bool OnRewardDetailNext(sysEventController.Message msg)
	{
		// SE再生.
		PlayButtonSE( "btnNext" );

		NGUIWindowBase win;
		
		// With a window, the choice of next state is deferred to OnRewardDetailNextOnCloseWindow.
		win = DisactivateWindow();
		if(win != null){
			win.AddEvent(
				NGUIWindowBase.EVENT_CLOSED,
				OnRewardDetailNextOnCloseWindow
			);
		}
		else{
			// Example: stored rank 12 and current rank 13 go to "rankup". Equal ranks fall through
			// to the friend check. This logic must stay in step with
			// OnRewardDetailNextOnCloseWindow.
			bool rank_up_sw = appPlayerPrefs.prePlayerRank < appPlayerPrefs.playerData.rank;

			if(rank_up_sw){
				m_State.RequestState("rankup");
			}
			else if(IsChangePhaseFriend()){
				m_State.RequestState("friend");
			}
			else{
				m_State.RequestState("end");
			}
		}
		
		GameObject btnObj = msg.valueList.GetFieldGameObject("sender");
		UIButton nextBtn = (btnObj != null) ? btnObj.GetComponent<UIButton>() : null;
		if(nextBtn!=null){
			// ボタン不能.
			nextBtn.isEnabled = false;
		}
		return false;
	}

	// Change state of friend notification
	private bool IsChangePhaseFriend()
	{
		// Also sets m_FriendDispType as a side effect, defaulting to RENTAL.
		m_FriendDispType = FriendType.RENTAL;

		// multi
		bool isMulti = appCommon.instance.valueList.GetFieldBool("multi");
		// Multiplayer always shows the friend state, in MULTI mode.
		if(isMulti){
			m_FriendDispType = FriendType.MULTI;
			return true;
		}

		// rental.
		if (appTeamManager.localTeam != null) {
			appTeamPlayer.Desc team_desc = appTeamManager.localPlayer.desc;
			if( team_desc != null ){
				if (team_desc.list != null) {
					for(int i = 0; i < team_desc.list.Length; i++) {
						appTeamPlayer.Desc.Param param = team_desc.list[i];
						appNetworkElement.DataFriend friend;
						// A valid friend slot on the local team whose friend cannot be found in
						// the stored friend data means the friend screen is needed in rental mode.
						if(param != null && param.isValid && param.isFriend
						   && !appPlayerPrefs.TryGetFriendData(param.friend, out friend)) {
							m_FriendDispType = FriendType.RENTAL;
							return true;
						}
					}
				}
			}
		}
		// No multiplayer and no unregistered friend slot means the friend state is skipped.
		return false;
	}

	// Rewards close.
	private void OnRewardDetailNextOnCloseWindow(NGUIWindowBase.EventDesc desc)
	{
		// Runs from the closed event of the reward detail window and applies the same
		// rank-then-friend choice as the immediate path.
		bool rank_up_sw = appPlayerPrefs.prePlayerRank < appPlayerPrefs.playerData.rank;
		
		if(rank_up_sw){
			m_State.RequestState("rankup");
		}
		else if(IsChangePhaseFriend()){
			m_State.RequestState("friend");
		}
		else{
			m_State.RequestState("end");
		}
	}
}
