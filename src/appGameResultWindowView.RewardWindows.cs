/*
 * Runs the reward part of the game result screen. The score panel plays its crystal-challenge
 * tweens, and a contribution gauge fills toward a target through a small state machine. A detail
 * panel builds one UIItem cell per reward and lists evolution items, and a rank-up panel shows
 * before and after values. Each controller finds its child objects by name when it is built and
 * guards most lookups with null checks. The owner calls Update every frame and polls the tween and
 * state queries to order the steps. Coins that finish gathering in a UIItem report their amount
 * through a callback to UIRewardDetailWindow.AddGold, which adds it to the gold label.
 */
using UnityEngine;

using System;

public partial class appGameResultWindowView : appUIWindowViewBase {

	/*====================================================================================================*/
	/*-- Result Ctrl
	/*----------------------------------------------------------------------------------------------------*/
	private partial class UIScoreWindow
	{
		/*====================================================================================================*/
		/*--  root
		/*----------------------------------------------------------------------------------------------------*/
		public GameObject SpeedClearRoot { get { return m_SpeedClearRoot; } }

		//========================================================================================================

		public void InCrystalChallenge()
		{
			// The challenge root is made visible before its entry tween group is started; poll
			// IsChallengeInEnd to learn when that group has finished.
			if (m_ChallengeRoot != null) m_ChallengeRoot.SetActive(true);
			PlayTween(TWEEN_CHALLENGE_IN);
		}

		/// <summary>
		/// Starts only the start tween group; call it after the entry tween reports finished.
		/// </summary>
		public void StartCrystalChallenge()
		{
			PlayTween(TWEEN_CHALLENGE_START);
		}

		/// <summary>
		/// Does nothing if the tween list or the requested group is absent, so missing prefab
		/// pieces do not throw.
		/// </summary>
		private void PlayTween(int twGrp)
		{
			if (m_ChallengeTween == null) return;
			var group = m_ChallengeTween.GetGroup(twGrp);
			if (group != null) group.Play(true);
		}

		public void SetButtonEnable(bool isEnable)
		{
			if (m_BtnChallenge != null) m_BtnChallenge.isEnabled = isEnable;
		}

		/// <summary>
		/// Each of these three queries returns true when the named tween group has finished.
		/// </summary>
		public bool IsChallengeInEnd()
		{
			return IsPlayTween(TWEEN_CHALLENGE_IN);
		}
		public bool IsChallengeStartEnd()
		{
			return IsPlayTween(TWEEN_CHALLENGE_START);
		}
		public bool IsChallengeResultEnd()
		{
			return IsPlayTween(TWEEN_CHALLENGE_RESULT);
		}

		/// <summary>
		/// Returns true when the group is disabled, when it is missing, or when there is no tween
		/// list at all, so a caller waiting on a missing tween moves on at once. This is the
		/// reverse of UIItem.IsPlayTween, which returns true while a group is still running.
		/// </summary>
		private bool IsPlayTween(int twGrp)
		{
			if (m_ChallengeTween == null) return true;
			var group = m_ChallengeTween.GetGroup(twGrp);
			if (group == null || group.IsDisable()) return true;
			return false;
		}
	}

	/*====================================================================================================*/
	/*-- Reward Ctrl --*/
	/*----------------------------------------------------------------------------------------------------*/

	private class UIRewardShineWindow
	{
		/// <summary>
		/// Fill added per unit of sysTimerManager.DeltaTime while extending; going from 0 to a
		/// target of 1.0 takes 2 such units.
		/// </summary>
		const float GRAPH_DELTA = 0.5f;
		const int TWEEN_SUCCESS = 40;
		const int TWEEN_CHALLENGE = 41;

		public UIRewardShineWindow(GameObject root)
		{
			m_Graph = NGUIUtil.FindChildComponentAll<UISprite>(root, "Gauge", true);
			m_Success = NGUIUtil.FindChildAll( root, "Success", true );

			// Digit sprites are looked up as Contribution100, Contribution010 and Contribution001,
			// so m_Value[0] is the hundreds digit and m_Value[2] the ones digit.
			var count = 100;
			for( int i=0; i<m_Value.Length; ++i )
			{
				m_Value[i] = NGUIUtil.FindChildComponentAll<UISprite>(root, "Contribution" + count.ToString("000"), true);
				count /= 10;
			}
			if (m_Success != null)	{ m_Success.SetActive(false); }

			// The init and idle states have no handlers. Start requests extend, which fills the
			// gauge and falls back to idle. Election requests election, which shows the success
			// object and returns to idle once its tween group is disabled.
			m_State = new sysStateMachine();
			m_State.AddState("init");
			m_State.AddState("idle");
			m_State.AddState("extend", StateExtend_Begin, StateExtend_Main);
			m_State.AddState( "election", StateElection_Begin, StateElection_Main);

			m_State.Reset("init");

			m_Tweens = new NGUITweenList();
			m_Tweens.Initialize(root, true);
		}

		public void Update()
		{
			if( m_State != null ) m_State.Update();
		}

		void StateExtend_Begin( sysStateMachine state )
		{
			if( m_Tweens != null )
			{
				var group = m_Tweens.GetGroup( TWEEN_CHALLENGE );
				if( group != null ) group.Play( true );
			}
		}

		/// <summary>
		/// Adds GRAPH_DELTA times the frame delta on each update. Once the rate passes the target
		/// it snaps to the exact target and requests idle. For example, with a target of 0.3 and
		/// steps of 0.25, the rate goes 0.25, then 0.5, then is set back to 0.3.
		/// </summary>
		void StateExtend_Main( sysStateMachine state ) 
		{
			SetNowRate( m_NowRate + GRAPH_DELTA * sysTimerManager.DeltaTime );
			if( m_NowRate > m_TagRate )
			{
				SetNowRate( m_TagRate );
				state.RequestState("idle");
			}
		}

		void StateElection_Begin( sysStateMachine state ) 
		{
			if (m_Success != null)	{ m_Success.SetActive(true); }

			if( m_Tweens != null )
			{
				var group = m_Tweens.GetGroup( TWEEN_SUCCESS );
				if( group != null ) group.Play( true );
			}
		}

		void StateElection_Main( sysStateMachine state )
		{
			if( m_Tweens != null )
			{
				var group = m_Tweens.GetGroup( TWEEN_SUCCESS );
				// The return to idle waits only on the success tween; IsIdle becomes true after
				// this request is handled.
				if( group != null && group.IsDisable() ) state.RequestState( "idle" );
			}
		}

		public void Start()
		{
			m_State.RequestState("extend");
		}

		public void Election()
		{
			m_State.RequestState("election");
		}

		/// <summary>
		/// The rate is not clamped here; it drives both the gauge fillAmount and the three
		/// percentage digits.
		/// </summary>
		public void SetNowRate( float rate )
		{
			var p = rate;

			if (null != m_Graph) { m_Graph.fillAmount = p; }

			m_NowRate = p;
			SetValue(m_NowRate);
		}

		public void SetTargetRate( float rate )
		{
			// The target is clamped to 0..1, so the gauge's final rate shows at most 100 on the
			// digits.
			rate = Mathf.Clamp01(rate);
			m_TagRate = rate;
		}

		/// <summary>
		/// Only the stored rate changes here. While in extend, the next update adds a delta,
		/// exceeds the target, redraws at the target and requests idle.
		/// </summary>
		public void ForceEnd()
		{
			m_NowRate = m_TagRate;
		}

		/// <summary>
		/// The rate is converted to a whole percent by truncation, then printed with three digits.
		/// For example, 0.456 becomes 45 and "045", giving the sprites _0, _4 and _5. The second
		/// pass hides leading zeros by comparing slot positions with the unpadded length: "45" has
		/// length 2, so only slots 1 and 2 stay visible; 0 leaves only the ones digit; 100 shows
		/// all three.
		/// </summary>
		public void SetValue( float value )
		{
			var icount = (int)(value*100f);
			var strcount = icount.ToString("000");

			for( int i=0; i<strcount.Length; ++i )
			{
				if( m_Value[i] != null )
				{
					m_Value[i].spriteName = "Result_kagayaki_num_" + strcount[i];
				}
			}

			icount = Mathf.Clamp( icount, 0, 100 );
			var strabsolute = icount.ToString();

			for( int i=0; i<strcount.Length; ++i )
			{
				if( i < m_Value.Length && m_Value[i] != null )
				{
					m_Value[i].gameObject.SetActive( ( m_Value.Length - i ) <= strabsolute.Length );
				}
			}
		}

		public bool IsIdle()
		{
			return m_State.GetCurrentStateName() == "idle";
		}

		public bool IsExtend()
		{
			return m_State.GetCurrentStateName() == "extend";
		}

		UISprite 		m_Graph;
		float 			m_NowRate;
		float 			m_TagRate;
		GameObject		m_Success;
		sysStateMachine	m_State;
		NGUITweenList   m_Tweens;
		UISprite[] 	m_Value = new UISprite[3];
	}
	
	private class UIRewardDetailWindow
	{
		const int TWEEN_CRYSTAL_CHALLENGE = 50;
		const int TWEEN_NEW_RECORD = 30;
		/// <summary>
		/// Needs initParams.rewards to be non-null, because its length sets how many reward cells
		/// are created.
		/// </summary>
		public UIRewardDetailWindow(GameObject root, UIGameResultWindow.InitParams initParams)
		{
			UIGameResultWindow.InitParams.Reward[] param_rewards = initParams.rewards;
			UIGameResultWindow.InitParams.EvolutionItem[] param_evols = initParams.evolutions;
			m_Mission = NGUIUtil.FindChildComponentAll<UILabel>( root, "MissionLabel", true );
			m_Exp = NGUIUtil.FindChildComponentAll<UILabel>( root, "EXPNumberLabel", true );
			m_Gold = NGUIUtil.FindChildComponentAll<UILabel>( root, "GoldNumberLabel", true );
			m_ClearTime = NGUIUtil.FindChildComponentAll<UILabel>( root, "ClearTimeValueLabel", true );
			m_NewRecord = NGUIUtil.FindChildAll(root, "NewTimeRecod", true);
			m_CoinsRoot = NGUIUtil.FindChildAll(root, "Coins", true);
			m_CoinGather = (m_Gold != null) ? m_Gold.gameObject : null;

			if (m_ClearTime != null)
			{
				// The clear time is floored to hundredths, padded and shown with a colon. For
				// example, 12.345 becomes 1234, then 12.34, then "012.34", then "012:34".
				var floorTime = ((Mathf.FloorToInt((initParams.clearTime * 100f))) * 0.01f);
				var timeStr = floorTime.ToString("000.00");
				m_ClearTime.text = timeStr.Replace(".", ":");
			}

			// evolutionItems アイテム一覧のUI生成
			// reward では　隠しステータスの為、 evolutionItems にて　描画物を分別する
			var title = NGUIUtil.FindChildAll(root, "RewardTitle", true);
			if (title != null)
			{
				// Scans the children Item01, Item02 and so on under RewardTitle until a name is
				// not found. With no evolutions every slot is hidden. Otherwise every slot is
				// shown, and only slots whose index is within the evolution array get a thumbnail,
				// name and count.
				int cnt = 1;
				var obj = NGUIUtil.FindChildAll(title, "Item" + cnt.ToString("00"), true);

				while (obj != null)
				{
					if (param_evols == null || param_evols.Length <= 0)
					{
						obj.SetActive(false);
					}
					else
					{
						obj.SetActive(true);

						if ((cnt - 1) < param_evols.Length )
						{
							var data = appItemParam.GetEvolutionData(param_evols[(cnt - 1)].id);

							if (data != null)
							{
								// アイテム画像差し替え
								var sprite = NGUIUtil.FindChildComponentAll<UISprite>(obj, "Sprite", true);
								if( sprite != null )
								{
									sprite.spriteName = data.GetUiThumbnail();
								}
							}

							var label = NGUIUtil.FindChildComponentAll<UILabel>(obj, "ItemName", true);
							if( label != null )
							{
								label.text = appMessageParam.GetString( appMessageParam.Category.ITEM, param_evols[(cnt - 1)].id.ToString(), "base", "name" );
							}

							var nameLabel = NGUIUtil.FindChildComponentAll<UILabel>(obj, "Label", true);
							if (nameLabel != null)
							{
								nameLabel.text = param_evols[(cnt - 1)].num.ToString();
							}
						}
					}

					obj = NGUIUtil.FindChildAll(title, "Item" + ( ++cnt ).ToString("00"), true);
				}
			}


			GameObject origin = null;
			GameObject[] items = null;

			// Each duplicate of the Items template is paired with the reward at the same index,
			// renamed Items01, Items02 and so on, and given AddGold as its coin-gathered callback.
			m_Items = new UIItem[param_rewards.Length];
			origin = NGUIUtil.FindChildAll( root, "Items", true );
			if( origin != null )
			{
				items = appUIUtil.DuplicateObject( origin, param_rewards.Length );
				for( int i=0; items != null && i<items.Length; ++i )
				{
					items[i].name = "Items" + ( i + 1 ).ToString("00");
					var item = new UIItem( items[i], param_rewards[i], m_CoinsRoot, m_CoinGather, (value) => this.AddGold(value) );
					m_Items[i] = item;
				}
			}

			m_EvolutionRoot = NGUIUtil.FindChildAll(root, "EvolutionRoot", true);
			// ScrollView
			m_ScrollView = NGUIUtil.FindChildComponentAll<UIScrollView>( root, "ScrollView", true );
			m_ScrollCollider = NGUIUtil.FindChildComponentAll<Collider2D>( root, "ScrollCollider", true );

			if (m_ScrollView != null)
			{
				m_RewardsGrid = NGUIUtil.FindChildComponentAll<UIGrid>(m_ScrollView, "GridReards", true);
			}

			// Dragging stays off through the reward presentation until EndDirection enables the
			// collider again.
			if (m_ScrollCollider != null ) { m_ScrollCollider.enabled = false; }

			// 進化アイテム一覧の描画
			SetupEvolutionItems(param_evols);

			// 再配置
			var grid = root.GetComponentsInChildren<UIGrid>();
			// All grids are repositioned after the reward cells and evolution entries have been
			// activated or hidden, so the layout matches what is visible.
			if( grid != null )
			{
				foreach( var g in grid )
				{
					g.Reposition();
				}
			}

			m_Tweens = new NGUITweenList();
			m_Tweens.Initialize(root, true);
		}

		public NGUITweenList TweenList{ get { return m_Tweens; } }

		public void Release()
		{
			if( m_Items != null )
			{
				foreach( var item in m_Items ) item.Release();
			}
		}

		/// <summary>
		/// Passes the speed flag down to each cell, where only coin controllers use it.
		/// </summary>
		public void Update( bool isAnimHighSpeed )
		{
			if( m_Items != null )
			{
				foreach( var item in m_Items ) item.Update(isAnimHighSpeed);
			}
		}

		public void SetMission( string value )
		{
			if( m_Mission != null )
			{
				m_Mission.text = value;
			}
		}

		public void SetExp( int value )
		{
			if( m_Exp != null )
			{
				m_Exp.text = value.ToString();
			}
		}

		public void SetGold( int value )
		{
			m_GoldValue = value;
			if( m_Gold != null )
			{
				m_Gold.text = value.ToString();
			}
		}


		/// <summary>
		/// Adds to the last value given to SetGold, so the base must be set first. For example,
		/// SetGold(100) and then two coin callbacks of 50 show 200.
		/// </summary>
		public void AddGold( int value )
		{
			value += m_GoldValue;
			SetGold(value);
		}

		/// <summary>
		/// Checks every known evolution definition against a child of m_EvolutionRoot named by its
		/// thumbnail. A definition is shown only if the reward list has a matching id, and index
		/// counts the shown entries. The root widget height is set from that count: 0 gives 40;
		/// otherwise it is lines times cellHeight plus 10. For example, maxPerLine 4 and 5 entries
		/// give 2 lines, and with cellHeight 50 that is 110.
		/// </summary>
		public void SetupEvolutionItems( UIGameResultWindow.InitParams.EvolutionItem[] evols )
		{
			if( m_EvolutionRoot == null ) { return ; }

			var datas = appItemParam.evolutionDatas;
			if( datas == null ) { return ; }

			int index = 0;
			foreach( var pair in datas )
			{
				if( pair.Value == null ) { continue; }
				var thumb = pair.Value.GetUiThumbnail();

				var js = NGUIUtil.FindChildAll( m_EvolutionRoot, thumb, true );
				if(js== null )
				{
					continue;
				}


				if( evols == null || evols.Length <= 0 )
				{
					js.SetActive( false );
				}
				else
				{
					js.SetActive( true );

					var evol = System.Array.Find( evols, (o)=>{ return o.id == pair.Value.GetIdToInt(); } );

					if( evol == null )
					{
						js.SetActive(false);
					}
					else
					{
						// アイテム名を書きかえ
						var itemLabel = NGUIUtil.FindChildComponentAll<UILabel>( js, "ItemName", true );
						var itemNum = NGUIUtil.FindChildComponentAll<UILabel>( js, thumb + "_cnt", true );


						if (itemLabel != null ) { itemLabel.text = pair.Value.GetName(); }
						if (itemNum != null ) { itemNum.text = "x " + evol.num.ToString() ; }

						index++;
					}
				}
			}


			// グリッドの再配置
			UIGrid itemGrid = NGUIUtil.FindChildComponentAll<UIGrid>( m_EvolutionRoot, "GridItems", true );
			var widget = m_EvolutionRoot.GetComponent<UIWidget>();

			if (itemGrid != null && widget != null)
			{
				if (index <= 0)
				{
					widget.height = 40;
				}
				else
				{
					int line = (index / itemGrid.maxPerLine) + 1;
					widget.height = (int)itemGrid.cellHeight * line + 10;
				}
			}
		}

		/// <summary>
		/// Scrolls by -5 only when num is at least maxPerLine and an exact multiple of it. For
		/// example, with 5 per line, num 5 and 10 scroll, while 3 and 7 do not.
		/// </summary>
		public void OpenCristal( int num, int max )
		{
			if (m_RewardsGrid == null) { return; }
			
			int lineMax = m_RewardsGrid.maxPerLine;
			if (num < lineMax) { return; }

			int res = num % lineMax;

			if (res == 0)
			{
				SetScroll(-5f);
			}
		}


		public void SetScroll( float delta )
		{
			if( m_ScrollView != null )
			{
				m_ScrollView.Scroll( delta );
			}
		}

		/// <summary>
		/// Used while the rewards play out automatically: spring-back is turned off and the scroll
		/// collider disabled. EndDirection restores MomentumAndSpring and enables the collider.
		/// </summary>
		public void BeginDirection()
		{
			if( m_ScrollView != null )
			{
				m_ScrollView.dragEffect = UIScrollView.DragEffect.Momentum;
			}

			if( m_ScrollCollider != null )
			{
				m_ScrollCollider.enabled = false;
			}
		}

		public void EndDirection()
		{
			if( m_ScrollView != null )
			{
				m_ScrollView.dragEffect = UIScrollView.DragEffect.MomentumAndSpring;
			}

			if( m_ScrollCollider != null )
			{
				m_ScrollCollider.enabled = true;
			}
		}

		/// <summary>
		/// The new-record tween group is played only when the marker is shown.
		/// </summary>
		public void SetupNewRecord(bool isActive)
		{
			if (m_NewRecord == null) { return; }
			m_NewRecord.SetActive(isActive);

			if (isActive)
			{
				var group = m_Tweens.GetGroup(TWEEN_NEW_RECORD);
				if (group != null) { group.Play(true); }
			}
		}

		public UIItem[] GetItems()
		{
			return m_Items;
		}

		UILabel 			m_Mission;
		UILabel 			m_Exp;
		UILabel 			m_Gold;
		UILabel				m_ClearTime;
		UIItem[]			m_Items;

		int m_GoldValue;

		// 進化アイテム一覧ルート
		GameObject m_EvolutionRoot;

		// スクロールビューの2D　collider情報
		UIScrollView m_ScrollView;
		Collider2D m_ScrollCollider;

		UIGrid m_RewardsGrid;   // UIGridコンポーネント

		GameObject m_NewRecord;

		GameObject m_CoinsRoot;
		GameObject m_CoinGather;
		private NGUITweenList   m_Tweens;
	}

	private class UIItem
	{
		/// <summary>
		/// The phase decides which single display is active: the crystal, the character icon or the
		/// item icon.
		/// </summary>
		public enum Phase
		{
			CRYSTAL,
			CHARA,
			ITEM,
		}

		/// <summary>
		/// Tween group ids that callers pass to PlayTween and IsPlayTween.
		/// </summary>
		public static int		TWEEN_CRYSTAL_CRUSH	= 7;
		public static int		TWEEN_DROP			= 8;

		public UIItem( GameObject in_root, UIGameResultWindow.InitParams.Reward reward, GameObject in_coinsRoot, GameObject in_coinGather, System.Action<int> in_onCoinGatherFinished )
		{
			root = in_root;
			coinsRoot = in_coinsRoot;
			coinGather = in_coinGather;
			onCoinGatherOnFinished = in_onCoinGatherFinished;

			crystal = new UICrystal(NGUIUtil.FindChildAll(root, "Crystal", true), reward.rarity);
			dataIcon = new appUICharaDataIcon(NGUIUtil.FindChildAll(root, "Chara", true), appUICharaDataIcon.IconType.BATTLE);	// リザルトでのキャラ描画
			itemIcon = new appUIItemIcon(NGUIUtil.FindChildAll(root, "Item", true));

			var chara = dataIcon.charaIcon;
			if(chara != null)	{ chara.SetIconObjects( "Chara", "BG", "Attribute", "Weapon", "LightBG", "Frame", "FrameRainbow", string.Empty); }
			dataIcon.SetLevelLabel("LvLabel");
			dataIcon.SetLvMaxWithTas("MaxRainbow");
			dataIcon.SetLvMaxObject("Max");
			itemIcon.SetMainSprite( "Sprite" );
			itemIcon.SetNumLabel( "NumLabel" );
			itemIcon.SetNumPrefix( "x " );

			windowRoot = NGUIUtil.FindChildAll( root, "Window", true );
			ribbon = NGUIUtil.FindChildAll( root, "Ribbon", true );
			
			tweens = new NGUITweenList();
			if( tweens != null ) tweens.Initialize( root, true );

			// Every cell starts covered by its crystal; the reward content below is filled in now
			// but revealed later by SetPhase.
			SetPhase( Phase.CRYSTAL );
			switch (reward.rewardType)
			{
			case UIGameResultWindow.RewardType.CHARA:
			{
				SetCharaId(reward.id);
				//カードはカウントを表示させない
				itemIcon.SetNum(reward.cnt, false);
			}
			break;
			case UIGameResultWindow.RewardType.ITEM:
				{
					SetItemData(reward);
					//アイテムはカウントを表示させない
					itemIcon.SetNum(reward.cnt, false);
				}
				break;
			// Only coin rewards show their count and get a coin controller. That controller starts
			// disabled and is enabled when the cell reaches the ITEM phase.
			case UIGameResultWindow.RewardType.COIN:
				{
					SetItemData(reward);
					CreateCoinController(reward);
					itemIcon.SetNum(reward.cnt, true);
				}
				break;
			}
			// The drop type and value pick the rank or luck-bonus window and the ribbon text.
			DropType drop_type = reward.dropType;
			int drop_value = reward.value;
			SetWindow( drop_type, drop_value );
			SetRibbon( drop_type );

			var go = NGUIUtil.FindChildAll(root, "Coin", true);
			if (go != null)
			{
				// The standalone Coin child starts hidden.
				go.SetActive(false);
			}
		}

		public bool IsActive { get { return root != null ? root.activeSelf : false; } }
		public GameObject Root { get { return root; } }
		public Transform Trans { get { return root != null ? root.transform : null; } }
		public bool IsCrystalTweenStarted { get { return isCrystalTweenStarted; } set { isCrystalTweenStarted = value; } }

		public bool IsChara { get { return dataIcon != null ? dataIcon.isValid : false; } }
		public bool IsItem { get { return itemIcon != null ? itemIcon.isValid : false; } }
		/// <summary>
		/// True only for cells built from a coin reward, since only they create a controller.
		/// </summary>
		public bool IsCoin { get { return (coinController != null); } }
		public int CharaParamId { get { return dataIcon != null ? dataIcon.paramId : 0; } }
		public int ItemId	{ get { return itemIcon != null ? itemIcon.GetId() : 0; } }

		public void Release()
		{
			if( dataIcon != null ) dataIcon.Release();
		}

		public void Update(bool isAnimHighSpeed)
		{
			if( dataIcon != null ) dataIcon.Update();
			if (coinController != null)
			{
				coinController.Update(isAnimHighSpeed);
			}
		}

		public void Activate()
		{
			if( root != null ) root.SetActive(true);
		}

		public void Deactivate()
		{
			if( root != null ) root.SetActive(false);
		}

		/// <summary>
		/// Exactly one of the three displays is active after this call. Entering ITEM also enables
		/// the coin controller, so the coin shower starts only once the item is revealed.
		/// </summary>
		public void SetPhase( Phase value )
		{
			switch( value )
			{
			case Phase.CRYSTAL:
				crystal.Activate();
				dataIcon.Deactivate();
				itemIcon.Deactivate();
				break;
			case Phase.CHARA:
				crystal.Deactivate();
				dataIcon.Activate();
				itemIcon.Deactivate();
				break;
			case Phase.ITEM:
				crystal.Deactivate();
				dataIcon.Deactivate();
				itemIcon.Activate();
				if (coinController != null) coinController.isEnable = true;
				break;
			}
			phase = value;
		}

		/// <summary>
		/// Skips the crush animation for revealed phases by sampling each crush tween at its end
		/// and disabling it, so the cell shows its final state without playing.
		/// </summary>
		public void SetPhaseForce( Phase phase )
		{
			SetPhase( phase );
			if( phase == Phase.CHARA || phase == Phase.ITEM )
			{
				var group = tweens != null ? tweens.GetGroup( TWEEN_CRYSTAL_CRUSH ) : null;
				if( group != null && group.tweens != null )
				{
					foreach( var tween in group.tweens )
					{
						tween.Sample( 1f, false );
						tween.enabled=false;
					}
				}
			}
		}

		public void SetCharaId( int id )
		{
			if( dataIcon != null ) dataIcon.SetCharaParamId(id, true);
		}

		public void SetItemData( UIGameResultWindow.InitParams.Reward reward )
		{
			if (itemIcon != null)
			{
				switch (reward.rewardType)
				{
				case UIGameResultWindow.RewardType.CHARA:
				case UIGameResultWindow.RewardType.ITEM:
					itemIcon.SetId(reward.id);
					break;
				case UIGameResultWindow.RewardType.COIN:
					// Coin rewards are passed to the icon as a built data item carrying the reward
					// id, type code and count.
					appNetworkElement.DataItem item = new appNetworkElement.DataItem();
					item.item_id = reward.id;
					item.item_type = 2;
					item.cnt = reward.cnt;
					itemIcon.SetItemData(item);
					break;
				}
			}
		}

		public void SetWindow( DropType type, int value )
		{
			if( windowRoot != null )
			{
				// Only CONTRIBUTE and LUCK_BONUS drops use the window; any other type hides it.
				if( type != DropType.CONTRIBUTE && type != DropType.LUCK_BONUS )
				{
					windowRoot.SetActive(false);
					return ;
				}
				// The value is clamped to 0..3. A value of 0 hides the window, so
				// RANK_SPRITE[value - 1] is only reached with 1..3. A Rank child that is active
				// while the window is hidden is not looked up when value is 0.
				value = Mathf.Clamp( value, 0, 3 );
				windowRoot.SetActive( value > 0 );

				var js = NGUIUtil.FindChildAll(windowRoot, "Rank", true);
				if( js != null )
				{
					// Only contribution drops show the rank badge, with the sprite taken from
					// RANK_SPRITE by value minus one.
					js.SetActive(type == DropType.CONTRIBUTE);
					if( js.activeSelf && value > 0 )
					{
						var sprite = NGUIUtil.FindChildComponentAll<UISprite>( js, "RankSprite", true );
						if( sprite != null ) sprite.spriteName = RANK_SPRITE[value - 1];
					}
				}

				js = NGUIUtil.FindChildAll(windowRoot, "LuckBonus", true);
				if( js != null )
				{
					// The luck-bonus sprite name comes from the clamped value; for example, 2
					// gives "Result_2P".
					js.SetActive(type == DropType.LUCK_BONUS);
					if( js.activeSelf )
					{
						var sprite = NGUIUtil.FindChildComponentAll<UISprite>( js, "LuckBonusPlayer", true );
						if( sprite != null ) sprite.spriteName = "Result_" + value + "P";
					}
				}
			}
		}

		/// <summary>
		/// INVALID and OTHER drops get no ribbon. Other types look up their label in the message
		/// table by enum name and fall back to that name when the lookup is empty.
		/// </summary>
		public void SetRibbon( DropType type )
		{
			if( ribbon != null )
			{
				if( type == DropType.INVALID || type == DropType.OTHER )
				{
					ribbon.SetActive( false );
				}
				else
				{
					ribbon.SetActive( true );
					var js = NGUIUtil.FindChildComponentAll<UILabel>( ribbon, "RibbonLabel", true );
					if( js != null )
					{
						var na = appMessageParam.GetString(appMessageParam.Category.UI, "GameResult", "RewardType", type.ToString() );
						if (string.IsNullOrEmpty(na)) { na = type.ToString(); }
						js.text = na;
					}
				}
			}
		}

		public void PlayTween( int tweenGroup )
		{
			// Playing is skipped for a hidden cell, so a hidden cell never starts its tweens.
			if( !root.activeSelf ) return ;
			if( tweens != null )
			{
				var group = tweens.GetGroup( tweenGroup );
				if( group != null ) group.Play( true );
			}
		}

		public Phase GetPhase()
		{
			return phase;
		}

		/// <summary>
		/// Returns true only while the group is enabled, meaning running. A hidden cell or a
		/// missing group counts as not playing.
		/// </summary>
		public bool IsPlayTween( int tweenGroup )
		{
			if( !root.activeSelf ) return false; // 始めから非表示端末はtrue　→　falseに修正
			var group = tweens.GetGroup( tweenGroup );
			if( group != null ) return group.IsEnable();
			return false;
		}

		public bool IsCoinEnd()
		{
			// Cells without coins report done at once, so a caller waiting on all cells does not
			// wait on them.
			if (!IsCoin) { return true; }
			return (coinController != null) ? coinController.IsEnd() : true;
		}

		/// <summary>
		/// Uses the shared coins root when one was passed in; otherwise it falls back to this
		/// cell's own Coins child.
		/// </summary>
		private bool CreateCoinController(UIGameResultWindow.InitParams.Reward reward)
		{
			if (coinsRoot == null)
			{
				coinsRoot = NGUIUtil.FindChildAll(root, "Coins", true);
			}
			coinController = new UIDropCoinController(root, coinsRoot, coinGather, reward.cnt, onCoinGatherOnFinished);
			if (coinController != null) { coinController.isEnable = false; }
			return (coinController != null);
		}

		GameObject 	root;

		UICrystal 				crystal;
		appUICharaDataIcon 		dataIcon;
		appUIItemIcon 			itemIcon;

		GameObject 			windowRoot;
		GameObject 			ribbon;

		Phase phase;
		NGUITweenList 		tweens;

		// コインシャワー
		private UIDropCoinController coinController = null;
		private GameObject coinsRoot;   // 配置されている全コインオブジェクトの親
		private GameObject coinGather;  // コインが集まる先
		
		private System.Action<int> onCoinGatherOnFinished;  // コインが集まりきったとき実行される

		// エキスパートコインモーション制御
		private bool isCrystalTweenStarted = false;
	}

	/// <summary>
	/// Three before/after rows. Each row is hidden when its value did not change; the stamina and
	/// friend rows are also hidden when either side is 0, so a change such as 0 to 50 is not shown.
	/// </summary>
	private class UIRankupWindow
	{
		private BeforeAfter rank;
		private BeforeAfter stamina;
		private BeforeAfter friend;

		public UIRankupWindow( GameObject root )
		{
			rank = new BeforeAfter( NGUIUtil.FindChildAll( root, "RankUp", true)
				, "RankUpNumberBeforeLabel", "RankUpNumberAfterLabel" );
			stamina = new BeforeAfter( NGUIUtil.FindChildAll(root, "Stamina", true)
				, "StaminaBeforeLabel", "StaminaAfterLabel" );
			friend = new BeforeAfter( NGUIUtil.FindChildAll(root, "Friend", true)
				, "FriendBeforeLabel", "FriendAfterLabel" );
		}

		public void SetRankValue( int before, int after )
		{
			if (rank == null) { return; }
			rank.SetValue(before, after);

			if (before == after) { rank.Disactivate(); }
		}

		public void SetStaminaValue( int before, int after )
		{
			if (stamina == null) { return; }
			stamina.SetValue(before, after);

			if (before == after || before ==0 || after == 0) { stamina.Disactivate(); }
		}

		public void SetFriendValue( int before, int after )
		{
			if (friend == null) { return; }
			friend.SetValue(before, after);

			if (before == after || before == 0 || after == 0) { friend.Disactivate(); }
		}

		private class BeforeAfter
		{
			public BeforeAfter( GameObject in_root, string beforeName, string afterName )
			{
				// With a missing root the labels stay null, so SetValue writes nothing.
				if (in_root == null) { return ; }
				root = in_root;
				before = NGUIUtil.FindChildComponentAll<UILabel>( in_root, beforeName, true );
				after = NGUIUtil.FindChildComponentAll<UILabel>( in_root, afterName, true );
			}

			public void SetValue( int in_before, int in_after )
			{
				if( before != null )
				{
					before.text = in_before.ToString();
				}

				if( after != null )
				{
					after.text = in_after.ToString();
				}
			}

			public void Activate() { root.SetActive( true ); }
			public void Disactivate() { root.SetActive( false ); }

			GameObject root;
			UILabel before;
			UILabel after;
		}
	}

	private partial class UIFriendWindow
	{
		const int TWEEN_ACHIEVEMENT = 70;

		UIPlayer 			m_Helper;
	}
}
