/*
 * Shows rotating tip cards in one of three NGUI window layouts, driven by a named-state machine
 * that Update ticks each frame. Callers use the static Create, CreateAndActive and CloseDeactivate
 * entry points, or Activate, Deactivate, ChangeNext and ChangePrev. These only set request flags
 * and indices or request a state, and the state handlers do the work. The usual path is inactive,
 * load (banner atlas), open, active; for each card change it then goes either straight to
 * changebegin or through reload to changebegin, then change and changeend back to active, and any
 * pending open or close request diverts to close and then inactive. TipsWindow sorts its tweeners
 * by tweenGroup and counts the running ones so states can wait on them, and TipsInUI holds the
 * title, text and banner widgets of one banner or no-banner variant.
 */
using UnityEngine;

using System.Collections.Generic;

[AddComponentMenu("Scripts/Application/UI/appTipsManager")]
public class appTipsManager : MonoBehaviour
{
	// ----------------------------------------
	// [内部定数] Tweener撃破用
	// ※appTipsManager.prefabのTweenerの
	//   tweenGroupの設定値と同じにしてあること

	protected const int TWEENER_GROUP_OPEN			= 0;
	protected const int TWEENER_GROUP_CLOSE			= 1;
	/// <summary>
	/// The change groups: ChangeBegin plays group 11 before the card content is swapped and
	/// ChangeEnd plays group 10 after it; a tweener whose tweenGroup matches none of these four
	/// constants lands in no list and is never played by AnimPlay.
	/// </summary>
	protected const int TWEENER_GROUP_CHANGE_BEGIN	= 11;
	protected const int TWEENER_GROUP_CHANGE_END	= 10;

	// ----------------------------------------
	// [内部定数] 自動変更までの間隔

	protected const float AUTO_CHANGE_INTERVAL = 10.0f;

	// ----------------------------------------
	// [内部クラス] enum

	// TipsWindowTypeのenum
	public enum TipsWindowType
	{
		// [NOTICE] 整数値に意味がある

		NULL = -1,

		/// <summary>
		/// Values index m_TipsWindowList and TIPS_WINDOW_OBJECT_NAME_TABLE, so this order must stay
		/// aligned with TipsBig, TipsMedium, TipsSmall.
		/// </summary>
		BIG_WINDOW = 0,		// バナー画像たっぷり
		MEDIUM_WINDOW,		// ちょっとバナー画像
		SMALL_WINDOW,		// バナー画像無し
		
		/// <summary>
		/// NUM is the entry count used to size arrays; Activate rejects it, like NULL, as a window
		/// choice.
		/// </summary>
		NUM
	}

	// TipsInUITypeのenum
	public enum TipsInUIType
	{
		// [NOTICE] 整数値に意味がある

		NULL = -1,

		/// <summary>
		/// Values index TipsWindow.m_InUIArray; UpdateWindowUI picks NOT_USE_BANNER whenever the
		/// card's banner name is null or empty.
		/// </summary>
		USE_BANNER = 0,		// バナー画像を使う
		NOT_USE_BANNER,		// バナー画像を使わない

		NUM
	}

	// ----------------------------------------
	// [内部クラス] InUI

	// appTipsManager.prefabのPromotionRootの子要素
	public class TipsInUI
	{
		// ----------------------------------------
		// [内部定数]

		// TipsInUI
		protected UnityEngine.GameObject m_ObjectRoot;

		/// <summary>
		/// Child names looked up under the root by the constructor; a missing child leaves its
		/// field null, after which its setter does nothing and its getter returns an empty string
		/// or null.
		/// </summary>
		protected readonly string OBJECT_NAME_LABEL_TITLE		= "LabelTitle";
		protected readonly string OBJECT_NAME_LABEL_TEXT		= "LabelText";
		protected readonly string OBJECT_NAME_SPRITE_BANNER		= "Banner";
		
		// Component(子要素参照用)
		protected UILabel				m_LabelTitle;
		protected UILabel				m_LabelText;
		protected UISprite				m_SpriteBanner;

		// ----------------------------------------
		// コンストラクタ
		public TipsInUI ( UnityEngine.GameObject root ) {
			// Root
			m_ObjectRoot		= root;

			// A null root skips every lookup, so all three widgets stay null; SetActive then does
			// nothing and GetActive reports false.
			if( m_ObjectRoot != null ) {
				m_LabelTitle		= NGUIUtil.FindChildComponentAll<UILabel>( m_ObjectRoot,	OBJECT_NAME_LABEL_TITLE );
				m_LabelText			= NGUIUtil.FindChildComponentAll<UILabel>( m_ObjectRoot,	OBJECT_NAME_LABEL_TEXT );
				m_SpriteBanner		= NGUIUtil.FindChildComponentAll<UISprite>( m_ObjectRoot,	OBJECT_NAME_SPRITE_BANNER );
			}
		}

		// ルートのUnityEngine.GameObjectを取得
		public UnityEngine.GameObject GetRootObject () {
			return m_ObjectRoot;
		}
		/// <summary>
		/// Calls GameObject.SetActive only when activeSelf differs from the wanted flag, so
		/// repeated calls with the same value change nothing.
		/// </summary>
		public void SetActive ( bool flag ) {
			if( m_ObjectRoot == null ) {
				return;
			}

			if( m_ObjectRoot.activeSelf != flag ) {
				m_ObjectRoot.SetActive( flag );
			}
		}
		public bool GetActive () {
			if( m_ObjectRoot == null ) {
				return false;
			}
			
			return m_ObjectRoot.activeSelf;
		}

		/// <summary>
		/// Null is turned into an empty string so the label always receives non-null text; a null
		/// label makes the call a no-op.
		/// </summary>
		public void SetLabel ( UILabel label, string str ) {
			if( string.IsNullOrEmpty( str ) ) {
				str = string.Empty;
			}
			
			if( label != null ) {
				label.text = str;
			}
		}

		public void SetLabelTitle ( string str ) {
			SetLabel( m_LabelTitle, str );
		}

		public string GetLabelTitle () {
			string str = string.Empty;
			
			if( m_LabelTitle != null ) {
				str = m_LabelTitle.text;
			}
			
			return str;
		}

		public void SetLabelText ( string str ) {
			SetLabel( m_LabelText, str );
		}

		public string GetLabelText () {
			string str = string.Empty;
			
			if( m_LabelText != null ) {
				str = m_LabelText.text;
			}
			
			return str;
		}

		// 共用バナー
		public void SetAtlasBanner ( UIAtlas atlas ) {
			if( m_SpriteBanner != null ) {
				m_SpriteBanner.atlas = atlas;
			}
		}

		public UIAtlas GetAtlasBanner () {
			UIAtlas atlas = null;

			if( m_SpriteBanner != null ) {
				atlas = m_SpriteBanner.atlas;
			}

			return atlas;
		}

		/// <summary>
		/// Same null-to-empty rule as SetLabel; after the sprite name changes, NGUIUtil.Snap is
		/// called on the sprite.
		/// </summary>
		public void SetSpriteBanner ( string str ) {
			if( string.IsNullOrEmpty( str ) ) {
				str = string.Empty;
			}
			
			if( m_SpriteBanner != null ) {
				m_SpriteBanner.spriteName = str;
				NGUIUtil.Snap( m_SpriteBanner );
			}
		}

		public string GetSpriteBanner () {
			string str = string.Empty;
			
			if( m_SpriteBanner != null ) {
				str = m_SpriteBanner.spriteName;
			}
			
			return str;
		}
   }

	// ----------------------------------------
	// [内部クラス] Window

	// appTipsManager.prefabのTipsWindowXXX
	public class TipsWindow
	{
		// ----------------------------------------
		// [内部定数]

		// TipsWindowXXX
		protected UnityEngine.GameObject m_ObjectRoot;

		protected readonly string OBJECT_NAME_ROOT_USE_BANNER		= "UseBanner";
		protected readonly string OBJECT_NAME_ROOT_NOTUSE_BANNER	= "NotUseBanner";

		protected readonly string OBJECT_NAME_BUTTON_CLOSE			= "Btn_Close";
		protected readonly string OBJECT_NAME_BUTTON_NEXT			= "Btn_Next";
		protected readonly string OBJECT_NAME_BUTTON_PREV			= "Btn_Prev";
		
		// Component(子要素参照用)
		protected UIButton				m_ButtonClose;
		protected UIButton				m_ButtonNext;
		protected UIButton				m_ButtonPrev;

		/// <summary>
		/// Number of tweeners started by the last AnimPlay that have not yet reported finished;
		/// each finished callback added in the constructor decrements it, and IsPlayingAnimation
		/// reads it.
		/// </summary>
		protected int					m_PlayingAnimationCount;

		// ウィンドウ中に持つ、UITweenerコンポーネントのリスト
		protected TipsInUIType			m_CurrentInUIType = TipsInUIType.NULL;
		/// <summary>
		/// One TipsInUI per TipsInUIType, filled from the UseBanner and NotUseBanner children; an
		/// entry stays null when its child is absent.
		/// </summary>
		protected TipsInUI[] 			m_InUIArray = new TipsInUI[ (int)TipsInUIType.NUM ];

		/// <summary>
		/// Tweeners sorted by tweenGroup in the constructor; Open, Close, ChangeBegin and ChangeEnd
		/// each hand one of these lists to AnimPlay, and the two reset methods hand the change
		/// lists to AnimReset.
		/// </summary>
		protected List<UITweener>		m_TweenerOpenList			= new List<UITweener>();
		protected List<UITweener>		m_TweenerCloseList			= new List<UITweener>();
		protected List<UITweener>		m_TweenerChangeBeginList	= new List<UITweener>();
		protected List<UITweener>		m_TweenerChangeEndList		= new List<UITweener>();

		// ----------------------------------------
		// コンストラクタ
		public TipsWindow ( UnityEngine.GameObject root ) {
			// Root
			m_ObjectRoot = root;

			if( m_ObjectRoot != null ) {
				// InUI
				{
					GameObject obj = null;
					
					// use
					obj = NGUIUtil.FindChildAll( m_ObjectRoot,		OBJECT_NAME_ROOT_USE_BANNER );
					if( obj != null ) {
						m_InUIArray[ (int)TipsInUIType.USE_BANNER ] = new TipsInUI( obj );
					}
					
					// notuse
					obj = NGUIUtil.FindChildAll( m_ObjectRoot,		OBJECT_NAME_ROOT_NOTUSE_BANNER );
					if( obj != null ) {
						m_InUIArray[ (int)TipsInUIType.NOT_USE_BANNER ] = new TipsInUI( obj );
					}
				}

				// button
				m_ButtonClose		= NGUIUtil.FindChildComponentAll<UIButton>( m_ObjectRoot,	OBJECT_NAME_BUTTON_CLOSE );
				m_ButtonNext		= NGUIUtil.FindChildComponentAll<UIButton>( m_ObjectRoot,	OBJECT_NAME_BUTTON_NEXT );
				m_ButtonPrev		= NGUIUtil.FindChildComponentAll<UIButton>( m_ObjectRoot,	OBJECT_NAME_BUTTON_PREV );

				// Passing true includes tweeners on inactive children, so tweeners under the
				// currently hidden InUI variant are collected as well.
				UITweener[] array	= m_ObjectRoot.GetComponentsInChildren<UITweener>(true);

				if( array != null && array.Length > 0 ) {
					for( int i = 0; i < array.Length; i++ ) {
						// Every collected tweener, whatever its group, gets the decrement
						// callback; the lambda captures this window, so the count is kept per
						// window.
						array[i].AddOnFinished( 
							new EventDelegate.Callback(
								() => {
									// アニメ中のカウントを減らす
									m_PlayingAnimationCount--;
								}
							)
						);
						
						// Example: a tweener with tweenGroup 11 goes into m_TweenerChangeBeginList
						// and plays when ChangeBegin is called.
						if( array[i].tweenGroup == TWEENER_GROUP_OPEN ) {
							m_TweenerOpenList.Add( array[i] );

						} else if( array[i].tweenGroup == TWEENER_GROUP_CLOSE ) {
							m_TweenerCloseList.Add( array[i] );
						
						} else if( array[i].tweenGroup == TWEENER_GROUP_CHANGE_BEGIN ) {
							m_TweenerChangeBeginList.Add( array[i] );
						
						} else if( array[i].tweenGroup == TWEENER_GROUP_CHANGE_END ) {
							m_TweenerChangeEndList.Add( array[i] );
						}
					}
				}
			}
		}

		/// <summary>
		/// NULL and NUM are ignored, as is a repeat of the current type, so the variant switch
		/// below runs only when the banner or no-banner choice actually changes.
		/// </summary>
		public void SetInUIType ( TipsInUIType inUIType ) {
			if( inUIType == TipsInUIType.NULL || inUIType == TipsInUIType.NUM ) {
				return;
			}

			// 変更が無ければ処理走らせない
			if( m_CurrentInUIType == inUIType ) {
				return;
			}
			
			m_CurrentInUIType		= inUIType;

			int		index			= (int)m_CurrentInUIType;
			string	title			= string.Empty;
			string	text			= string.Empty;
			UIAtlas	banner			= null;
			string	bannerSpr		= string.Empty;

			// 現在の共通要素を記録
			title		= m_InUIArray[index].GetLabelTitle();
			text		= m_InUIArray[index].GetLabelText();
			banner		= m_InUIArray[index].GetAtlasBanner();
			bannerSpr	= m_InUIArray[index].GetSpriteBanner();

			m_CurrentInUIType		= inUIType;
			
			// 有効化フラグ切り替え
			for( int i = 0; i < (int)TipsInUIType.NUM; i++ ) {
				bool flag = ( (int)m_CurrentInUIType == i );
				
				if( m_InUIArray[i] != null && m_InUIArray[i].GetActive() != flag ) {
					m_InUIArray[i].SetActive( flag );
				}
			}

			index	= (int)m_CurrentInUIType;

			// 共通要素引き継ぎ
			m_InUIArray[index].SetLabelTitle( title );
			m_InUIArray[index].SetLabelText( text );
			m_InUIArray[index].SetAtlasBanner( banner );
			m_InUIArray[index].SetSpriteBanner( bannerSpr );
		}

		public void SetLabelTitle ( string str ) {
			// Until SetInUIType has been given a valid type, m_CurrentInUIType is NULL and these
			// setters silently do nothing, which is why UpdateWindowUI calls SetInUIType before
			// setting labels and sprite.
			if( m_CurrentInUIType == TipsInUIType.NULL || m_CurrentInUIType == TipsInUIType.NUM ) {
				return;
			}
			
			m_InUIArray[ (int)m_CurrentInUIType ].SetLabelTitle( str );
		}

		public void SetLabelText ( string str ) {
			if( m_CurrentInUIType == TipsInUIType.NULL || m_CurrentInUIType == TipsInUIType.NUM ) {
				return;
			}
			
			m_InUIArray[ (int)m_CurrentInUIType ].SetLabelText( str );
		}

		// 共用バナー
		public void SetAtlasBanner ( UIAtlas atlas ) {
			if( m_CurrentInUIType == TipsInUIType.NULL || m_CurrentInUIType == TipsInUIType.NUM ) {
				return;
			}

			m_InUIArray[ (int)m_CurrentInUIType ].SetAtlasBanner( atlas );
		}
		
		/// <summary>
		/// Returns null when no InUI type is set yet; the manager compares this atlas by name to
		/// decide between changebegin and reload.
		/// </summary>
		public UIAtlas GetAtlasBanner () {
			if( m_CurrentInUIType == TipsInUIType.NULL || m_CurrentInUIType == TipsInUIType.NUM ) {
				return null;
			}
			
			return m_InUIArray[ (int)m_CurrentInUIType ].GetAtlasBanner();
		}
		
		public void SetSpriteBanner ( string str ) {
			if( m_CurrentInUIType == TipsInUIType.NULL || m_CurrentInUIType == TipsInUIType.NUM ) {
				return;
			}

			m_InUIArray[ (int)m_CurrentInUIType ].SetSpriteBanner( str );
		}
		
		protected void SetButtonActive ( UIButton button, bool flag ) {
			if( button != null && button.gameObject.activeSelf != flag ) {
				button.gameObject.SetActive( flag );
			}
		}

		/// <summary>
		/// Clears onClick before adding, so each call replaces the button's handlers instead of
		/// stacking another one.
		/// </summary>
		public void SetButtonCallback ( UIButton button, EventDelegate.Callback onClickAction ) {
			if( button != null ) {
				EventDelegate eventDelegate = new EventDelegate( onClickAction );
				
				button.onClick.Clear();
				button.onClick.Add( eventDelegate );
			}
		}
		
		public void SetButtonCloseActive ( bool flag ) {
			SetButtonActive( m_ButtonClose, flag );
		}
		
		public void SetButtonCloseCallback ( EventDelegate.Callback onClickAction ) {
			SetButtonCallback( m_ButtonClose, onClickAction );
		}

		public void SetButtonNextActive ( bool flag ) {
			SetButtonActive( m_ButtonNext, flag );
		}
		
		public void SetButtonNextCallback ( EventDelegate.Callback onClickAction ) {
			SetButtonCallback( m_ButtonNext, onClickAction );
		}

		public void SetButtonPrevActive ( bool flag ) {
			SetButtonActive( m_ButtonPrev, flag );
		}
		
		public void SetButtonPrevCallback ( EventDelegate.Callback onClickAction ) {
			SetButtonCallback( m_ButtonPrev, onClickAction );
		}

		/// <summary>
		/// True while at least one tweener from the last AnimPlay is unfinished; the open,
		/// changebegin, changeend and close states poll this before moving on.
		/// </summary>
		public bool IsPlayingAnimation () {
			if( m_PlayingAnimationCount <= 0 ) {
				return false;
			}
			
			return true;
		}

		/// <summary>
		/// Rewinds the given tweeners without playing them, using the same InUI filter as AnimPlay;
		/// used to clear change animations that may have been left part-way.
		/// </summary>
		protected void AnimReset ( UITweener[] array ) {
			if( array == null || array.Length <= 0 ) {
				return;
			}
			
			for( int i = 0; i < array.Length; i++ ) {
				// [NOTICE] インタースティシャル広告ONと共用の為、処理を入れる
				// インタースティシャル広告はInUIのRootに現在不要なSpriteやLabelが入って参照/部分参照共にフル代替の条件となるため
				// ある意味「穴」状態になってる、UseBanner Type Rootが問題となる
				//  「UseBanner Root → InUI.UseBanner → 画像共に不要、あえてLabelの指定でGetActiveTrueにすれば解決すると思うが無駄過ぎて無理」
				//  8/17現在
				//「Window.UseBanner_OnOpenTweener → 透明 → InUI.UseBanner → 参照全部無い → OnOpenTweener再生を指示するな V2」

				Transform trans = array[i].gameObject.transform.parent;

				// 該当場所がUseBanner用の場所、なおかつ、描画しないUseBannerならスルータグ付加して、次の処理へ
				if( trans != null && trans.gameObject.name.Contains( OBJECT_NAME_ROOT_USE_BANNER ) ) {
					// 描画中のType
					if( m_CurrentInUIType == TipsInUIType.USE_BANNER || m_CurrentInUIType == TipsInUIType.NOT_USE_BANNER ) {
						// このTweenerは描画中のTypeのもの ※UseBanner判定
						UnityEngine.GameObject go = m_InUIArray[ (int)m_CurrentInUIType ].GetRootObject();
						// Tweeners directly under an InUI root are touched only when that root is
						// the current InUI's root; since "NotUseBanner" also contains "UseBanner",
						// this applies to both variants.
						if( array[i].gameObject.transform.parent.gameObject != go ) {
							continue;
						}

					} else {
						continue;
					}
				}

				array[i].ResetToBeginning();
			}
		}

		/// <summary>
		/// Rewinds and plays forward each tweener that passes the InUI filter, counting them in
		/// m_PlayingAnimationCount; returns false only for a null or empty array.
		/// </summary>
		protected bool AnimPlay (UITweener[] array) {
			if( array == null || array.Length <= 0 ) {
				return false;
			}
			
			// The count restarts here, so a new AnimPlay replaces the tally of a previous one; if
			// no tweener passes the filter the count stays 0 and IsPlayingAnimation is false at
			// once.
			m_PlayingAnimationCount = 0;
			
			for( int i = 0; i < array.Length; i++ ) {
				// [NOTICE] インタースティシャル広告ONと共用の為、処理を入れる
				// インタースティシャル広告はInUIのRootに現在不要なSpriteやLabelが入って参照/部分参照共にフル代替の条件となるため
				// ある意味「穴」状態になってる、UseBanner Type Rootが問題となる
				//  「UseBanner Root → InUI.UseBanner → 画像共に不要、あえてLabelの指定でGetActiveTrueにすれば解決すると思うが無駄過ぎて無理」
				//  8/17現在
				//「Window.UseBanner_OnOpenTweener → 透明 → InUI.UseBanner → 参照全部無い → OnOpenTweener再生を指示するな V2」
				
				Transform trans = array[i].gameObject.transform.parent;
				
				// 該当場所がUseBanner用の場所、なおかつ、描画しないUseBannerならスルータグ付加して、次の処理へ
				if( trans != null && trans.gameObject.name.Contains( OBJECT_NAME_ROOT_USE_BANNER ) ) {
					// 描画中のType
					if( m_CurrentInUIType == TipsInUIType.USE_BANNER || m_CurrentInUIType == TipsInUIType.NOT_USE_BANNER ) {
						// このTweenerは描画中のTypeのもの ※UseBanner判定
						UnityEngine.GameObject go = m_InUIArray[ (int)m_CurrentInUIType ].GetRootObject();
						// Example: with the current type USE_BANNER, a tweener whose parent is the
						// NotUseBanner root fails this check and is skipped, while one under the
						// UseBanner root plays; with no current type set, every tweener under
						// either root is skipped.
						if( array[i].gameObject.transform.parent.gameObject != go ) {
							continue;
						}

					} else {
						continue;
					}
				}

				array[i].ResetToBeginning();
				array[i].PlayForward();
				m_PlayingAnimationCount++;
			}

			return true;
		}

		/// <summary>
		/// Plays the open group; the manager's open state waits on IsPlayingAnimation before going
		/// to active.
		/// </summary>
		public bool Open () {
			return AnimPlay( m_TweenerOpenList.ToArray() );
		}
		
		/// <summary>
		/// Plays the close group; the close state waits for it unless the close was flagged as
		/// cancelled during load.
		/// </summary>
		public bool Close () {
			return AnimPlay( m_TweenerCloseList.ToArray() );
		}

		public bool ChangeBegin () {
			return AnimPlay( m_TweenerChangeBeginList.ToArray() );
		}

		// [NOTICE] インタースティシャル広告ONと共用の為、処理を入れる
		// インタースティシャル広告はInUIのRootに現在不要なSpriteやLabelが入って参照/部分参照共にフル代替の条件となるため
		// ある意味「穴」状態になってる、UseBanner Type Rootが問題となる
		//  「UseBanner Root → InUI.UseBanner → 画像共に不要、あえてLabelの指定でGetActiveTrueにすれば解決すると思うが無駄過ぎて無理」
		//  8/17現在
		//「Window.UseBanner_OnOpenTweener → 透明 → InUI.UseBanner → 参照全部無い → OnOpenTweener再生を指示するな V2」

		// アニメリセット(ChangeBeginアニメのリセット)
		public void ChangeBeginAnimReset () {
			// Called by the open state and whenever a change is interrupted, so change-begin
			// tweeners start from their beginning next time.
			AnimReset( m_TweenerChangeBeginList.ToArray() );
		}

		public bool ChangeEnd () {
			return AnimPlay( m_TweenerChangeEndList.ToArray() );
		}

		// [NOTICE] インタースティシャル広告ONと共用の為、処理を入れる
		// インタースティシャル広告はInUIのRootに現在不要なSpriteやLabelが入って参照/部分参照共にフル代替の条件となるため
		// ある意味「穴」状態になってる、UseBanner Type Rootが問題となる
		//  「UseBanner Root → InUI.UseBanner → 画像共に不要、あえてLabelの指定でGetActiveTrueにすれば解決すると思うが無駄過ぎて無理」
		//  8/17現在
		//「Window.UseBanner_OnOpenTweener → 透明 → InUI.UseBanner → 参照全部無い → OnOpenTweener再生を指示するな V2」

		// アニメリセット(ChangeEndアニメのリセット)
		public void ChangeEndAnimReset () {
			// Called from UpdateWindowUI after new content is applied, rewinding the change-end
			// tweeners before ChangeEnd plays them.
			AnimReset( m_TweenerChangeEndList.ToArray() );
		}
   }

	// ----------------------------------------
	// [内部クラス] Collider

	// Tips表示時背景コライダークラス
	public class TipsWindowBG
	{
		// ----------------------------------------
		// [内部定数]

		// TipsWindowBG
		protected UnityEngine.GameObject m_ObjectRoot;

		protected readonly string OBJECT_NAME_COLLIDER_BG	= "BgCollider";
		
		// 背景
		protected UnityEngine.GameObject m_ColliderBG;

		// ----------------------------------------
		// コンストラクタ
		public TipsWindowBG ( UnityEngine.GameObject root ) {
			// Root
			m_ObjectRoot = root;

			// The BgCollider child may be missing; SetColliderActive then does nothing.
			if( m_ObjectRoot != null ) {
				// back
				m_ColliderBG		= NGUIUtil.FindChildAll( m_ObjectRoot,		OBJECT_NAME_COLLIDER_BG );
			}
		}
		
		public void SetColliderActive( bool flag ) {
			if( m_ColliderBG != null && m_ColliderBG.activeSelf != flag ) {
				m_ColliderBG.SetActive( flag );
			}
		}
	}

	// ----------------------------------------
	// [内部クラス] パラメータ

	// パラメータ
	public class ActivateRequestParam
	{
		/// <summary>
		/// Defaults used by the parameterless constructor and by UpdateWindowUI when no parameter
		/// was stored: auto change and flicks on, start at index 0, no buttons and no background
		/// collider.
		/// </summary>
		public bool IsAutoChange			= true;
		public bool IsRandom				= false;
		public int StartIndex				= 0;
		public bool ActiveButtonClose		= false;
		public bool ActiveButtonNext		= false;
		public bool ActiveButtonPrev		= false;
		public bool ActiveCollider			= false;
		
		public ActivateRequestParam () {}
		
		public ActivateRequestParam (
			bool isAutoChange,
			bool isRandom,
			int startIndex,
			bool isActiveButtonClose,
			bool isActiveButtonNext,
			bool isActiveButtonPrev,
			bool isActiveCollider
		) {
			SetField(
				isAutoChange,
				isRandom,
				startIndex,
				isActiveButtonClose,
				isActiveButtonNext,
				isActiveButtonPrev,
				isActiveCollider
			);
		}

		private void SetField(
			bool isAutoChange,
			bool isRandom,
			int startIndex,
			bool isActiveButtonClose,
			bool isActiveButtonNext,
			bool isActiveButtonPrev,
			bool isActiveCollider
		) {
			IsAutoChange			= isAutoChange;
			IsRandom				= isRandom;
			StartIndex				= startIndex;
			ActiveButtonClose		= isActiveButtonClose;
			ActiveButtonNext		= isActiveButtonNext;
			ActiveButtonPrev		= isActiveButtonPrev;
			ActiveCollider			= isActiveCollider;
		}
	}

	// ----------------------------------------
	// [内部変数]

	// 生成済みフラグ/ユニークライン
	protected bool							m_IsInitialized			= false;

	// appTipsManager
	protected sysStateMachine				m_State					= new sysStateMachine();

	// カメラ
	protected Camera						m_Camera = null;

	// TipsWindowXXX
	protected TipsWindow[]					m_TipsWindowList = new TipsWindow[(int)TipsWindowType.NUM];

	// TipsType/TipsWindowType
	protected TipsWindowType				m_CurrentWindowType		= TipsWindowType.NULL;
	/// <summary>
	/// Window layout that the next UpdateWindowUI will apply; Activate sets it only when the
	/// requested window differs from the current one, which also raises m_RequestOpen.
	/// </summary>
	protected TipsWindowType				m_NextWindowType		= TipsWindowType.NULL;
	
	// 現在のライブラリ内要素のVer指定用
	protected appTipsParam.DispType			m_CurrentDispType		= appTipsParam.DispType.FIRST_DOWNLOAD;

	// DispInfo(現在使用するTipsTable)
	protected List<appTipsParam.Data>		m_DispDataList			= new List<appTipsParam.Data>();

	// 単体ロード要求情報
	protected sysAssetLoader.RequestInfo	m_RequestInfo;

	// TipsBG
	protected TipsWindowBG					m_TipsBG;
	
	// 次に使うUIAtlas
	protected UIAtlas						m_NextAtlas;
	
	// 現在の表示位置
	protected int							m_CurrentDispIndex		= 0;
	
	// 間位置の表示位置
	protected int							m_NextDispIndex			= 0;

	// 破棄リクエスト
	protected bool							m_RequestOpen			= false;
	/// <summary>
	/// Set by Deactivate and read by the open, active and change states, which divert to close;
	/// StateClose_End clears it.
	/// </summary>
	protected bool							m_RequestClose			= false;

	// 開くときに参照したパラメータ
	protected ActivateRequestParam			m_RequestParam			= null;

	// Close途中のキャンセル情報
	protected bool							m_IsCancelClose			= false;
	
	// 開くときにバナーも一緒にLoadするかどうか
	protected bool							m_NeedResourcesLoad		= false;
	
	// 仮
	protected UnityEngine.GameObject		m_DownloadingAsset		= null;
	
	// バナーアトラスコンテナ
	protected appUIAtlasContainer			m_AtlasContainer		= null;

	// ----------------------------------------
	// [内部定数]
	
	// TipsObjectName
	protected readonly string[] TIPS_WINDOW_OBJECT_NAME_TABLE = new string[]{
		"TipsBig",
		"TipsMedium",
		"TipsSmall"
	};

	/// <summary>
	/// Name of the child holding the background collider; TIPS_WINDOW_OBJECT_NAME_TABLE above lists
	/// one child name per TipsWindowType in enum order.
	/// </summary>
	protected readonly string TIPS_BG_OBJECT_NAME	= "TipsBG";

	// ----------------------------------------
	// [インスタンス参照/生成]

	private static appTipsManager	m_Instance = null;

	public static bool HasInstance () {
		return m_Instance != null;
	}
	public static appTipsManager Instance {
		get {
			return m_Instance;
		}
	}

	/// <summary>
	/// Builds the singleton from the Resources prefab "Singleton/appTipsManager" only when no
	/// object tagged UITIPSROOT exists; if one exists, nothing is created here and m_Instance is
	/// whatever that object's own Initialize set.
	/// </summary>
	private static void CreateInstance () {
		if( m_Instance == null ) {
			
			// FindWithTagでGameObject取得
			GameObject gameObject = GameObject.FindWithTag( "UITIPSROOT" );
			if( gameObject == null ) {
				// prefabをロードしてインスタンス化
				Object prefab = Resources.Load( "Singleton/appTipsManager" );
				if( prefab != null ) {
					// 生成
					gameObject = ( Instantiate( prefab ) as GameObject );
					if( gameObject != null ) {
						// Tagを持つ親に結びつける時に必要
						GameObject dir = GameObject.FindGameObjectWithTag( "SINGLETON_DIR" );
						if( dir != null ) {
							gameObject.transform.parent = dir.transform;
						}
						// インスタンス参照
						m_Instance = gameObject.GetComponent<appTipsManager>();
						// 初期化
						if( m_Instance != null ) {
							// Awake runs during Instantiate for an active prefab, so this is
							// normally a second call that m_IsInitialized turns into an immediate
							// return.
							m_Instance.Initialize();
						}
					}
				}
			}
		}
	}

	public static void Create () {
		if( !HasInstance() ) {
			CreateInstance();
		}
	}

	// インスタンスを作成し、表示をリクエストする
	public static void CreateAndActive (	appTipsParam.DispType		type,
											appTipsManager.TipsWindowType window,
											appTipsManager.ActivateRequestParam param
	) {
		// Overload that leaves m_NeedResourcesLoad false, so builtin atlases are loaded through
		// appAsset.loader rather than Resources.
		CreateAndActive( type, window, param, false );
	}
	public static void CreateAndActive (	appTipsParam.DispType		type,
											appTipsManager.TipsWindowType window,
											appTipsManager.ActivateRequestParam param,
											bool						needResourcesLoad
	) {
		if( !HasInstance() ) {
			CreateInstance();
		}

		// m_NeedResourcesLoad is set before Activate because the load and reload states, not
		// Activate, read it to choose between Resources.Load and appAsset.loader.LoadBuiltin.
		if( m_Instance != null ) {
			// 読み込みフラグ先出し
			m_Instance.m_NeedResourcesLoad = needResourcesLoad;
			
			m_Instance.Activate( type, window, param );
		}
	}

	// インスタンスを作成し、表示をリクエストする更に、破棄リクエスト
	public static void CloseDeactivate () {
		// Does nothing when no instance exists; otherwise only requests the close, which the state
		// machine carries out on later frames.
		if( m_Instance != null ) {
			m_Instance.Deactivate();
		}
	}
	
	// ----------------------------------------
	// パブリックメソッド
	
	// 稼働情報参照
	public bool IsInactive { get { return ( this.m_State.GetCurrentStateName() == "inactive" ); } }
	/// <summary>
	/// Load counts as opening, so Activate ignores new requests while the banner is loading or the
	/// open animation is playing.
	/// </summary>
	public bool IsOpen { get { return ( this.m_State.GetCurrentStateName() == "open" || this.m_State.GetCurrentStateName() == "load" ); } }
	public bool IsOpened { get { return ( this.m_State.GetCurrentStateName() == "active" ); } }
	public bool IsClose { get { return ( this.m_State.GetCurrentStateName() == "close" ); } }
	/// <summary>
	/// Same test as IsInactive; "active" is the only state reported by IsOpened, so the change and
	/// reload states count as neither opened nor closed.
	/// </summary>
	public bool IsClosed { get { return ( this.m_State.GetCurrentStateName() == "inactive" ); } }


	// ----------------------------------------
	// 生成/破棄

	// Awake
	private void Awake () {
		// Awake and CreateInstance both call Initialize; the m_IsInitialized flag keeps the setup
		// from running twice.
		this.Initialize();
	}

	// 初期化
	private void Initialize () {
		// 生成済み確認
		if( this.m_IsInitialized ) {
			return;
		}

		// Whichever instance initializes first becomes the singleton; later ones are not reachable
		// through Instance.
		if( m_Instance == null ) {
			m_Instance	= this;
		}

		// カメラ参照
		this.m_Camera = this.gameObject.GetComponentInChildren<UnityEngine.Camera>();
		// The UI camera stays off until StateOpen_Begin and is turned off again in StateClose_End.
		this.m_Camera.enabled = false;

		// ステート
		this.m_State.SetChangeCallback( this.StateChange );

		// Each state has begin, main and end handlers; these names must match the strings passed
		// to RequestState and compared in the Is* properties.
		this.m_State.AddState( "inactive",		this.StateInactive_Begin,		this.StateInactive_Main,		this.StateInactive_End );
		this.m_State.AddState( "load",			this.StateLoad_Begin,			this.StateLoad_Main,			this.StateLoad_End );
		this.m_State.AddState( "open",			this.StateOpen_Begin,			this.StateOpen_Main,			this.StateOpen_End );
		this.m_State.AddState( "active",		this.StateActive_Begin,			this.StateActive_Main,			this.StateActive_End );
		this.m_State.AddState( "reload",		this.StateReload_Begin,			this.StateReload_Main,			this.StateReload_End );

		this.m_State.AddState( "changebegin",	this.StateChangeBegin_Begin,	this.StateChangeBegin_Main,		this.StateChangeBegin_End );
		this.m_State.AddState( "change",		this.StateChange_Begin,			this.StateChange_Main,			this.StateChange_End );
		this.m_State.AddState( "changeend",		this.StateChangeEnd_Begin,		this.StateChangeEnd_Main,		this.StateChangeEnd_End );

		this.m_State.AddState( "close",			this.StateClose_Begin,			this.StateClose_Main,			this.StateClose_End );

		// Starts in inactive, whose main handler deactivates the GameObject on the first Update
		// unless an open has already been requested.
		this.m_State.Reset( "inactive" );

		// TipsWindowリストで作成
		for( int i = 0; i < (int)TipsWindowType.NUM; i++ ) {
			// Window i is found by the i-th name in TIPS_WINDOW_OBJECT_NAME_TABLE; a missing child
			// leaves m_TipsWindowList[i] null.
			GameObject gameObject = NGUIUtil.FindChildAll( this.gameObject, TIPS_WINDOW_OBJECT_NAME_TABLE[i] );

			if( gameObject != null ) {
				// 作成
				TipsWindow window = new TipsWindow( gameObject );

				// The close button calls Deactivate, which only raises m_RequestClose; the window
				// closes on a later frame through the state machine.
				this.m_TipsWindowList[i] = window;

				// TipWindowにボタンステートメソッドを渡す

				this.m_TipsWindowList[i].SetButtonCloseCallback(
					() => {
						// ボタンが押された時点でActive false
						Deactivate();
					}
				);
				
				// ChangeNext and ChangePrev act only in the active state, so presses during a
				// change, load or close are ignored.
				this.m_TipsWindowList[i].SetButtonNextCallback(
					() => {
						ChangeNext();
					}
				);
				
				this.m_TipsWindowList[i].SetButtonPrevCallback(
					() => {
						ChangePrev();
					}
				);
			}
		}

		// TipsBG
		GameObject obj = NGUIUtil.FindChildAll( this.gameObject, TIPS_BG_OBJECT_NAME );

		// A missing TipsBG child leaves m_TipsBG null.
		if( obj != null ) {
			// 作成
			this.m_TipsBG = new TipsWindowBG( obj );
		}

		// 完って事で
		this.m_IsInitialized = true;
	}

	// 解放
	private void Release ( int targetIndex ) {
		// Frees the atlas source belonging to the entry at targetIndex: builtin entries unload and
		// drop m_RequestInfo, others unload and drop the whole atlas container; out-of-range
		// indices, including any index when the list is empty, do nothing.
		if( targetIndex < 0 || targetIndex >= m_DispDataList.Count ) {
			return;
		}

		if( m_DispDataList[targetIndex].isBuiltin == true ) {
			// 解放
			if( this.m_RequestInfo != null ) {
				this.m_RequestInfo.Unload();
				this.m_RequestInfo = null;
			}

		} else {
			if( m_AtlasContainer != null ) {
				m_AtlasContainer.UnloadAll();
				m_AtlasContainer = null;
			}
		}
	}

	// ----------------------------------------
	// Updateルーチン

	// アプリケーション
	private void Update () {
		this.m_State.Update();

		// フリック処理を行う
		UpdateCheckTouch();
	}
	
	// フリック系判定ルーチン
	private void UpdateCheckTouch () {
		// 自動変更が有効でなければ実行しない
		if( m_RequestParam != null && m_RequestParam.IsAutoChange == false ) {
			// Flicks are honoured only when auto change is enabled or no parameter has been stored
			// yet.
			return;
		}

		// フリックボタン走らせる
		sysInputManager.TouchInfo[] touchInfo = sysInputManager.touchInfo;

		// Each flicking touch requests a change; ChangeNext and ChangePrev ignore it unless the
		// state is active.
		if( touchInfo != null && touchInfo.Length > 0 ) {
			for (int i = 0; i < touchInfo.Length; i++) {
				if( touchInfo[i].isFlick ) {
					// X方向
					float v = touchInfo[i].flickDirc.x;
					
					// A rightward flick (positive x) goes to the previous card and a leftward one
					// to the next; a flick with x exactly 0 does nothing.
					if( v > 0.0f ) {
						// prevへ変更
						ChangePrev();

					} else if( v < 0.0f ) {
						// nextへ変更
						ChangeNext();
					}
				}
			}
		}
	}
	
	// ----------------------------------------
	// パブリック操作メソッド

	// Tipsを表示する
	public void Activate ( appTipsParam.DispType type, appTipsManager.TipsWindowType window ) {
		// Uses default parameters: auto change on, start index 0, no buttons or collider.
		Activate( type, window, new ActivateRequestParam() );
	}
	
	/// <summary>
	/// Records the request; the state machine does the actual opening, reloading or in-place change
	/// on later frames.
	/// </summary>
	public void Activate ( appTipsParam.DispType type, appTipsManager.TipsWindowType window, ActivateRequestParam param ) {
		// 開いている場合は動作せず
		if( this.IsOpen ) {
			// Ignored while loading or opening; calls during the active, change or close states
			// fall through.
			return;
		}

		// 親に入っている場合はTipsManagerを有効にする
		this.gameObject.SetActive( true );

		// 開くときに使ったパラメータを記録しておく
		// ここでパラメータを更新し、状態の更新がかかると
		// UpdateState系での呼出で使うパラメータが変更されるので
		// 先に記録するようにしておく
		m_RequestParam = param;

		// [NOTICE] 現在未使用のパラメータ処理の為、条件分岐フォローのみ
		// Activateの戻り値を用意しておく事に
		if(type == appTipsParam.DispType.NUM){
			// Parameters are stored before these checks, so a rejected call still replaces
			// m_RequestParam.
			return;
		}

		if(window == TipsWindowType.NULL || window == TipsWindowType.NUM){
			return;
		}

		// 情報取得
		if( m_CurrentDispType != type ) {
			// A new display type means a new data table, so an open is requested; if the window is
			// already showing, the active or change states turn this into close and then reopen
			// from inactive.
			this.m_CurrentDispType		= type;
			this.m_RequestOpen			= true;
		}

		// DispTableの情報みて用意しておく
		m_DispDataList.Clear();
		
		// The list is refilled on every call, even when the type is unchanged; a type not handled
		// in this switch leaves it empty.
		switch( m_CurrentDispType ) {
			case appTipsParam.DispType.FIRST_DOWNLOAD:	m_DispDataList.AddRange( appTipsParam.firstDownload );		break;
			case appTipsParam.DispType.ADD_DOWNLOAD:	m_DispDataList.AddRange( appTipsParam.addDownload );		break;
			case appTipsParam.DispType.MULTI_WAIT:		m_DispDataList.AddRange( appTipsParam.multiWait );			break;
			case appTipsParam.DispType.GAMEOVER:		m_DispDataList.AddRange( appTipsParam.gameover );			break;
		}

		// 情報取得
		if( m_CurrentWindowType != window ) {
			// Only a changed window layout raises the open request here; an unchanged layout with
			// an unchanged type leaves m_RequestOpen as it was.
			this.m_NextWindowType	= window;
			this.m_RequestOpen		= true;
		}

		// 開始位置取得
		this.m_CurrentDispIndex = m_RequestParam.StartIndex;
		
		if( m_RequestParam.IsRandom ) {
			// Example: Millisecond 537 with 4 entries gives 537 % 4 = 1. The list must be
			// non-empty here.
			this.m_CurrentDispIndex = ( System.DateTime.Now.Millisecond % m_DispDataList.Count );
	
			if( this.m_CurrentDispIndex < 0 ) {
				this.m_CurrentDispIndex = 0;
				
			} else if( this.m_CurrentDispIndex >= m_DispDataList.Count ) {
				this.m_CurrentDispIndex = ( m_DispDataList.Count - 1 );
			}
		}

		// With no new type or window: in the active state the requested card is shown in place;
		// otherwise an open is raised, which starts loading from inactive or closes and reopens
		// from the change states.
		if( m_RequestOpen == false ) {
			if( this.IsOpened ) {
				// The change and reload states read the requested card from the next index.
				this.m_NextDispIndex = this.m_CurrentDispIndex;

				// 使いたいAtlas名がカレントと同じなら入れ替え演出走らせる
				{
					UIAtlas atlasCurrent = m_TipsWindowList[ (int)m_CurrentWindowType ].GetAtlasBanner();
					string atlasCheck = m_DispDataList[ m_NextDispIndex ].GetAtlasName();
					
					// Same atlas test as ChangeNext: when both sides mean "no atlas", or the
					// current atlas has the wanted name, loading is skipped and the current atlas
					// is kept.
					if(
						( string.IsNullOrEmpty( atlasCheck ) && atlasCurrent == null )
						||
						( ( atlasCurrent != null ) && ( atlasCurrent.name == atlasCheck ) )
					) {
						// State：ChangeBegin
						m_NextAtlas = atlasCurrent;
						this.m_State.RequestState( "changebegin" );
						return;
					}
				}

				// StateReload
				this.m_State.RequestState( "reload" );

			} else {
				// 既存情報受け渡しの為、セットしておく
				this.m_RequestOpen = true;
			}
		}
	}

	// Tipsの表示終了
	public void Deactivate () {
		// Clearing the open request first cancels an open that the inactive state has not yet
		// picked up.
		if( this.m_RequestOpen ) {
			this.m_RequestOpen = false;
		}
	
		// Nothing more to do when already closed or closing; in every other state, including load,
		// the close flag is raised and handled later, where StateOpen_Begin turns it into a close
		// without animation.
		if( this.IsInactive || this.IsClose || this.IsClosed ) {
			return;
		}
		
		this.m_RequestClose = true;
	}

	// Win/Copy変更
	public void ChangeNext () {
		if( this.IsOpened == false ) {
			return;
		}

		this.m_NextDispIndex = ( this.m_CurrentDispIndex + 1 );
		
		// Wraps forward: with 4 entries, index 3 becomes 4, which resets to 0.
		if( this.m_NextDispIndex >= m_DispDataList.Count ) {
			this.m_NextDispIndex = 0;
		}

		// 使いたいAtlas名がカレントと同じなら入れ替え演出走らせる
		{
			UIAtlas atlasCurrent = m_TipsWindowList[ (int)m_CurrentWindowType ].GetAtlasBanner();
			string atlasCheck = m_DispDataList[ m_NextDispIndex ].GetAtlasName();
			
			if(
				( string.IsNullOrEmpty( atlasCheck ) && atlasCurrent == null )
				||
				( ( atlasCurrent != null ) && ( atlasCurrent.name == atlasCheck ) )
			) {
				// State：ChangeBegin
				m_NextAtlas = atlasCurrent;
				// m_NextAtlas is what StateChange_Begin will attach; on the reload path
				// StateReload_End sets it instead.
				this.m_State.RequestState( "changebegin" );
				return;
			}
		}

		// StateReload
		this.m_State.RequestState( "reload" );
	}

	// Win/Copy変更
	public void ChangePrev () {
		if( this.IsOpened == false ) {
			return;
		}

		this.m_NextDispIndex = ( this.m_CurrentDispIndex - 1 );
		
		// Wraps backward: index 0 becomes -1, which turns into Count - 1, for example 3 with 4
		// entries.
		if( this.m_NextDispIndex < 0 ) {
			this.m_NextDispIndex = m_DispDataList.Count - 1;
		}
		
		// 使いたいAtlas名がカレントと同じなら入れ替え演出走らせる
		{
			UIAtlas atlasCurrent = m_TipsWindowList[ (int)m_CurrentWindowType ].GetAtlasBanner();
			string atlasCheck = m_DispDataList[ m_NextDispIndex ].GetAtlasName();
			
			if(
				( string.IsNullOrEmpty( atlasCheck ) && atlasCurrent == null )
				||
				( ( atlasCurrent != null ) && ( atlasCurrent.name == atlasCheck ) )
			) {
				// State：ChangeBegin
				m_NextAtlas = atlasCurrent;
				this.m_State.RequestState( "changebegin" );
				return;
			}
		}
		
		// StateReload
		this.m_State.RequestState( "reload" );
	}

	// ----------------------------------------
	// [保護メソッド] Control

	// windowの見た目変更
	protected void UpdateWindowUI () {
		// 更新
		this.m_CurrentWindowType	= this.m_NextWindowType;

		// 更新後の参照Index
		int index					= (int)this.m_CurrentWindowType;

		// パラメータが無い場合は既定値を使う
		if( this.m_RequestParam == null ) {
			// [NOTICE] 非表示から戻った際にこちらが走るので注意！
			this.m_RequestParam = new ActivateRequestParam();
		}

		// パラメータにしたがってボタン/Colliderの有効化状態を変更
		if( this.m_RequestParam != null ) {
			// Buttons and collider follow the stored request parameters here; StateClose_End turns
			// them all off again.
			this.m_TipsBG.SetColliderActive(				false );	// 見えないColliderは使わず
			this.m_TipsWindowList[ index ].SetButtonCloseActive(			this.m_RequestParam.ActiveButtonClose );
			this.m_TipsWindowList[ index ].SetButtonNextActive(				this.m_RequestParam.ActiveButtonNext );
			this.m_TipsWindowList[ index ].SetButtonPrevActive(				this.m_RequestParam.ActiveButtonPrev );
			this.m_TipsBG.SetColliderActive(								this.m_RequestParam.ActiveCollider );		// 見えるColliderは有った場合に外側タッチ動作が入る
		}

		// インデクス値補正
		if( this.m_CurrentDispIndex < 0 || this.m_CurrentDispIndex >= m_DispDataList.Count ) {
			// An out-of-range index, for example a StartIndex of 7 with 4 entries, falls back to
			// the first card.
			this.m_CurrentDispIndex = 0;
		}
		
		// データテーブルから表示要素取得
		appTipsParam.Data data = null;

		// Only false when the list is empty, in which case the window content is left unchanged.
		if( this.m_CurrentDispIndex < m_DispDataList.Count ) {
			data = m_DispDataList[ this.m_CurrentDispIndex ];
		}

		// 表示要素取得
		if( data != null ) {
			// バナーを使うか使わないかを判定
			TipsInUIType useInUI = TipsInUIType.USE_BANNER;

			// An entry with no banner name uses the NotUseBanner variant; SetInUIType must run
			// before the label and sprite setters, which write to the current variant.
			if( string.IsNullOrEmpty( data.GetBannerName() ) ) {
				useInUI = TipsInUIType.NOT_USE_BANNER;
			}
			
			// 使用する種類を教える
			this.m_TipsWindowList[ index ].SetInUIType( useInUI );

			// dataからUI情報の取得
			string title	= data.GetTitle();
			string text		= data.GetMessage();
			
			// dataからUI情報をセット
			this.m_TipsWindowList[ index ].SetLabelTitle(		title );
			this.m_TipsWindowList[ index ].SetLabelText(		text );
			// Sets only the sprite name; the atlas is attached separately by StateLoad_End or
			// StateChange_Begin.
			this.m_TipsWindowList[ index ].SetSpriteBanner(		data.GetBannerName() );


			// ここでプレハブ経由じゃない所に参照を持つアニメのリセット実行するよ
			this.m_TipsWindowList[ index ].ChangeEndAnimReset();
		}
	}

	// ----------------------------------------
	// ステート

	// Change
	protected void StateChange ( sysStateMachine state ) {}

	// ----------------------------------------
	// ステート：Inactive

	// Inactive
	protected void StateInactive_Begin ( sysStateMachine state ) {}

	/// <summary>
	/// An open request starts loading; otherwise the whole GameObject is deactivated, which stops
	/// Update until Activate reactivates it.
	/// </summary>
	protected void StateInactive_Main ( sysStateMachine state ) {
		if( this.m_RequestOpen ) {
			this.m_State.RequestState( "load" );
			return;
		}

		// GameObjectの有効化状態を切る
		this.gameObject.SetActive( false );
	}

	protected void StateInactive_End ( sysStateMachine state ) {}
	// ----------------------------------------
	// ステート：Load

	// Load
	protected void StateLoad_Begin ( sysStateMachine state ) {
		// 表示する為の情報更新
		this.UpdateWindowUI();
		
		// 読み込みセット
		if( System.String.IsNullOrEmpty( m_DispDataList[ this.m_CurrentDispIndex ].GetAtlasName() ) ) {
			// Entries with no atlas name start no load; StateLoad_Main then moves on and
			// StateLoad_End clears the banner atlas.
			return;
		}
		
		// Builtin atlases come either from Resources in one call (when m_NeedResourcesLoad is set)
		// or as a request from appAsset.loader; non-builtin entries start nothing here.
		if( m_DispDataList[ this.m_CurrentDispIndex ].isBuiltin == true ) {
			// 解放
			this.m_RequestInfo			= null;
			this.m_DownloadingAsset		= null;
			
			if( this.m_NeedResourcesLoad  ) {
				// Resources配下より
				this.m_DownloadingAsset =  Resources.Load( "FilesBuiltin/Atlas/Texture/" + m_DispDataList[ this.m_CurrentDispIndex ].GetAtlasName() , typeof( GameObject ) ) as GameObject;

			} else {
				// パッケージ内のAssetBundlesより
				this.m_RequestInfo		= appAsset.loader.LoadBuiltin( true, ( "Atlas/Texture/" + m_DispDataList[ this.m_CurrentDispIndex ].GetAtlasName() + ".prefab" ) );
			}

		} else {
			// サーバより
		}
	}

	// Load
	protected void StateLoad_Main ( sysStateMachine state ) {
		// 参照するAssetBundle情報が違います
		if( m_DispDataList[ this.m_CurrentDispIndex ].isBuiltin == true ) {
			// Gives up once state.time passes 15 or on a request error; giving up returns to
			// inactive with both request flags cleared, so nothing is shown.
			bool flag = false;
			
			// 15秒タイムアウト
			if( state.time > 15.0f ) {
				flag = true;
			}
			
			// A Resources load leaves m_RequestInfo null, so it skips this wait and proceeds to
			// open on the first main call.
			if( !flag && this.m_RequestInfo != null ) {
				// エラー時終了
				if( this.m_RequestInfo.isError ){
					flag = true;
					this.m_RequestInfo.Cancel();
				}
				
				// ビジーなら処理走らせない
				if( this.m_RequestInfo.isBusy ) {
					return;
				}
			}

			// endbg指定してるのでできる
			if( flag ) {
				this.m_State.RequestState( "inactive" );
				m_RequestOpen	= false;
				m_RequestClose	= false;
				return;
			}

		}else{
			// パッケージAtlasの場合使わない
			if( m_AtlasContainer != null ) {
				// Non-builtin entries wait only while an atlas container exists and reports busy.
				m_AtlasContainer.Update();
				
				if( m_AtlasContainer.IsBusy() ) {
					return;
				}
			}

		}
		
		// Stateを次に進める
		this.m_State.RequestState( "open" );
	}

	// Load
	protected void StateLoad_End ( sysStateMachine state ) {
		// 指定位置でサイズ指定して切り替え
		if( System.String.IsNullOrEmpty( m_DispDataList[ this.m_CurrentDispIndex ].GetAtlasName() ) ) {
			// Clears the banner atlas for an entry with no atlas name, so a previous card's atlas
			// is not left attached.
			m_TipsWindowList[ (int)this.m_CurrentWindowType ].SetAtlasBanner( null );
			return;
		}
		
		// 参照するAssetBundle情報が違います
		UIAtlas atlas = null;

		if( m_DispDataList[ this.m_CurrentDispIndex ].isBuiltin == true ) {
			// 解放
			if( this.m_RequestInfo != null ) {
				// Takes the UIAtlas from the loaded prefab, then calls
				// Release(m_CurrentDispIndex), which for this builtin entry unloads m_RequestInfo
				// and sets it to null.
				this.m_RequestInfo.info.dontDestroy = true;

				// 取得できる保証はないので自信ないけど、結果はこうだよ、確かにターゲットの関数が無いことが考えると取り方の指定がこうなる
				GameObject prefab	= this.m_RequestInfo.unityObject as GameObject;
				if( prefab != null ) {
					atlas = prefab.GetComponent<UIAtlas>();
				}

				// ベータ
				// ここでバナー放出しないとImportのSize指定打てない
				this.Release( m_CurrentDispIndex );

			} else if( this.m_DownloadingAsset != null ) {
				atlas = this.m_DownloadingAsset.GetComponent<UIAtlas>();
			}

		} else {
			// Importは使わないので現状放置
			// appUIAtlasContainer.TexInfo
			if(m_AtlasContainer != null) {
				appUIAtlasContainer.TexInfo texInfo = m_AtlasContainer.GetTexInfo(m_DispDataList[ this.m_CurrentDispIndex ].GetAtlasName()); 

				if(texInfo != null) {
					atlas = texInfo.atlas;
				}
			}
		}

		// A failed lookup leaves the previously attached atlas in place.
		if( atlas != null ) {
			// 装着＆指定サイズで更新
			m_TipsWindowList[ (int)this.m_CurrentWindowType ].SetAtlasBanner( atlas );
		}
	}

	// ----------------------------------------
	// ステート：Open

	// Open
	protected void StateOpen_Begin ( sysStateMachine state ) {
		// A close requested during load becomes a cancelled close: the close state skips the close
		// animation because nothing was opened.
		if( this.m_RequestClose ) {
			this.m_IsCancelClose = true;
			this.m_State.RequestState( "close" );
			return;
		}
		
		// カメラ有効化(この段階でようやく)
		this.m_Camera.enabled = true;

		// Open時はこちらを初期化
		m_TipsWindowList[ (int)this.m_CurrentWindowType ].ChangeBeginAnimReset();

		// ここでアクティブ色々ができる > AnimPlay
		this.m_TipsWindowList[ (int)this.m_CurrentWindowType ].Open();
	}

	protected void StateOpen_Main ( sysStateMachine state ) {
		// Waits until every open tweener has finished; with none playing it moves to active on the
		// first main call.
		if( this.m_TipsWindowList[ (int)this.m_CurrentWindowType ].IsPlayingAnimation() ) {
			return;
		}

		// Stateを次に進める
		this.m_State.RequestState( "active" );
	}

	protected void StateOpen_End ( sysStateMachine state ) {
		// Leaving open clears the request that started it, so the active state does not
		// immediately close again.
		this.m_RequestOpen		= false;
	}

	// ----------------------------------------
	// ステート：Active

	// Active
	protected void StateActive_Begin ( sysStateMachine state ) {}

	protected void StateActive_Main ( sysStateMachine state ) {
		// A new open request from Activate closes first; the inactive state then reopens because
		// StateClose_End leaves m_RequestOpen set.
		if( this.m_RequestOpen || this.m_RequestClose ) {
			this.m_State.RequestState( "close" );
			return;
		}

		// 自動変更
		if( this.m_RequestParam.IsAutoChange && state.time >= AUTO_CHANGE_INTERVAL ) {
			// With auto change on, reaching a state.time of AUTO_CHANGE_INTERVAL (10) requests the
			// next card, which wraps to the first after the last.
			this.ChangeNext();
		}
	}

	protected void StateActive_End ( sysStateMachine state ) {}

	// ----------------------------------------
	// ステート：Reload

	// 再帰的なLoad
	protected void StateReload_Begin ( sysStateMachine state ) {
		
		// 指定位置でサイズ指定して切り替え
		if( System.String.IsNullOrEmpty( m_DispDataList[ this.m_NextDispIndex ].GetAtlasName() ) ) {
			// Reads the next index because the current card is still the one on screen; with no
			// atlas name nothing is loaded and StateReload_End sets m_NextAtlas to null.
			return;
		}
		
		// Same builtin loading choice as StateLoad_Begin; non-builtin names are queued on the
		// atlas container when one exists.
		if( m_DispDataList[ this.m_NextDispIndex ].isBuiltin == true ) {
			this.m_RequestInfo = null;
			this.m_DownloadingAsset = null;

			if( this.m_NeedResourcesLoad  ) {
				// Resources配下より
				this.m_DownloadingAsset = Resources.Load( "FilesBuiltin/Atlas/Texture/" + m_DispDataList[ this.m_NextDispIndex ].GetAtlasName() , typeof( GameObject ) ) as GameObject;
				
			} else {
				// パッケージ内のAssetBundlesより
				this.m_RequestInfo = appAsset.loader.LoadBuiltin( true, ( "Atlas/Texture/" + m_DispDataList[ this.m_NextDispIndex ].GetAtlasName() + ".prefab" ) );
			}
			
		} else {
			// Importは使わないので現状放置
			if(m_AtlasContainer != null) {
				// Lv1は多少の同期あり、で良い
				// 2:素材文字列, 3:NGUIAtlasPrefab内に配置したTexture情報入り
				m_AtlasContainer.AtlasLoad(m_DispDataList[ this.m_NextDispIndex ].GetAtlasName(), true, true);
			}
		}
	}
	
	protected void StateReload_Main ( sysStateMachine state ) {
		// [FIX] State「reload」中は参照すべき要素がnextにある
		// 参照するAssetBundle情報が違います
		if( m_DispDataList[ this.m_NextDispIndex ].isBuiltin == true ) {
			// A timeout after 15 or a request error abandons the change and returns to inactive
			// with both request flags cleared.
			bool flag = false;
			
			// 15秒タイムアウト
			if( state.time > 15.0f ) {
				flag = true;
			}
			
			if( !flag && this.m_RequestInfo != null ) {
				// エラー時終了
				if( this.m_RequestInfo.isError ){
					flag = true;
					this.m_RequestInfo.Cancel();
				}
				
				// ビジーなら処理走らせない
				if( this.m_RequestInfo.isBusy ) {
					return;
				}
			}

			// endbg指定してるのでできる
			if( flag ) {
				this.m_State.RequestState( "inactive" );
				this.m_RequestOpen	= false;
				this.m_RequestClose	= false;
				return;
			}
		}else{
			// パッケージAtlasの場合使わない
			if( m_AtlasContainer != null && m_AtlasContainer.IsBusy() ) {
				return;
			}
		}

		// Stateを次に進める
		this.m_State.RequestState( "changebegin" );
	}

	protected void StateReload_End ( sysStateMachine state ) {
		// 指定位置でサイズ指定して切り替え
		if( System.String.IsNullOrEmpty( m_DispDataList[ this.m_NextDispIndex ].GetAtlasName() ) ) {
			// No atlas: StateChange_Begin will then attach null, removing the banner atlas.
			this.m_NextAtlas = null;
			return;
		}
		
		// 参照するAssetBundle情報が違います
		if( m_DispDataList[ this.m_NextDispIndex ].isBuiltin == true ) {
			// 解放
			if( this.m_RequestInfo != null ) {
				// Unlike StateLoad_End, the atlas goes into m_NextAtlas and is attached only in
				// StateChange_Begin, after the change-begin animation; the Release call below is
				// keyed to the card still on screen.
				this.m_RequestInfo.info.dontDestroy = true;

				// 取得できる保証はないので自信ないけど、結果はこうだよ、確かにターゲットの関数が無いことが考えると取り方の指定がこうなる
				GameObject prefab	= this.m_RequestInfo.unityObject as GameObject;
				if( prefab != null ) {
					this.m_NextAtlas = prefab.GetComponent<UIAtlas>();
				}

				// ベータ
				// ここでバナー放出しないとImportのSize指定打てない
				this.Release( m_CurrentDispIndex );
				
			} else if( this.m_DownloadingAsset != null ) {
				this.m_NextAtlas = this.m_DownloadingAsset.GetComponent<UIAtlas>();
			}

		} else {
			// Importは使わないので現状放置
			// appUIAtlasContainer.TexInfo
			if(m_AtlasContainer != null) {
				appUIAtlasContainer.TexInfo texInfo = m_AtlasContainer.GetTexInfo(m_DispDataList[ this.m_NextDispIndex ].GetAtlasName()); 

				if(texInfo != null) {
					this.m_NextAtlas = texInfo.atlas;
				}
			}
		}
	}

	// ----------------------------------------
	// ステート：ChangeBegin

	protected void StateChangeBegin_Begin ( sysStateMachine state ) {
		// Any pending open or close aborts the change before it starts and goes to close.
		if( this.m_RequestOpen || this.m_RequestClose ) {
			this.m_State.RequestState( "close" );
			return;
		}

		// 再帰的なTweener動作を記述
		this.m_TipsWindowList[ (int)this.m_CurrentWindowType ].ChangeBegin();
	}
	
	protected void StateChangeBegin_Main ( sysStateMachine state ) {
		// The interrupt check repeats in every change state, so a request made mid-animation
		// diverts to close on the next main call.
		if( this.m_RequestOpen || this.m_RequestClose ) {
			// 残ってるかもだしリセット
			this.m_TipsWindowList[ (int)this.m_CurrentWindowType ].ChangeBeginAnimReset();
			this.m_State.RequestState( "close" );
			return;
		}

		if( this.m_TipsWindowList[ (int)this.m_CurrentWindowType ].IsPlayingAnimation() ) {
			return;
		}

		// Stateを次に進める
		this.m_State.RequestState( "change" );
	}

	protected void StateChangeBegin_End ( sysStateMachine state ) {}
	
	// ----------------------------------------
	// ステート：ChangeJingle

	protected void StateChange_Begin ( sysStateMachine state ) {
		// An interruption here rewinds the change-begin tweeners before the swap. Otherwise the
		// next index is committed, UpdateWindowUI applies the card and chooses the InUI variant,
		// and only then is m_NextAtlas attached, because the atlas setter writes to whichever
		// variant is current.
		if( this.m_RequestOpen || this.m_RequestClose ) {
			// 残ってるかもだしリセット
			this.m_TipsWindowList[ (int)this.m_CurrentWindowType ].ChangeBeginAnimReset();
			this.m_State.RequestState( "close" );
			return;
		}
		
		// ここで反映
		this.m_CurrentDispIndex 	= this.m_NextDispIndex;

		// 見た目変更
		this.UpdateWindowUI();
		
		// 切り替え用の段取り記述
		this.m_TipsWindowList[ (int)this.m_CurrentWindowType ].SetAtlasBanner( this.m_NextAtlas );
	}
	
	protected void StateChange_Main ( sysStateMachine state ) {
		if( this.m_RequestOpen || this.m_RequestClose ) {
			this.m_TipsWindowList[ (int)this.m_CurrentWindowType ].ChangeBeginAnimReset();
			this.m_State.RequestState( "close" );
			return;
		}

		// Change lasts one main call: once the content is swapped it requests changeend.
		this.m_State.RequestState( "changeend" );
	}
	
	protected void StateChange_End ( sysStateMachine state ) {}

	// ----------------------------------------
	// ステート：ChangeEnd

	protected void StateChangeEnd_Begin ( sysStateMachine state ) {
		if( this.m_RequestOpen || this.m_RequestClose ) {
			// 残ってるかもだしリセット
			this.m_TipsWindowList[ (int)this.m_CurrentWindowType ].ChangeBeginAnimReset();
			this.m_State.RequestState( "close" );
			return;
		}
		
		// 再帰的なTweener動作を記述
		this.m_TipsWindowList[ (int)this.m_CurrentWindowType ].ChangeEnd();
	}
	
	protected void StateChangeEnd_Main ( sysStateMachine state ) {
		if( this.m_RequestOpen || this.m_RequestClose ) {
			// 残ってるかもだしリセット
			this.m_TipsWindowList[ (int)this.m_CurrentWindowType ].ChangeEndAnimReset();
			// Both change groups are rewound because the swap has already happened and either
			// group may be part-way.
			this.m_TipsWindowList[ (int)this.m_CurrentWindowType ].ChangeBeginAnimReset();
			this.m_State.RequestState( "close" );
			return;
		}
		
		if( this.m_TipsWindowList[ (int)this.m_CurrentWindowType ].IsPlayingAnimation() ) {
			return;
		}
		
		// Stateを次に進める
		this.m_State.RequestState( "active" );
	}
	
	protected void StateChangeEnd_End ( sysStateMachine state ) {}

	// ----------------------------------------
	// ステート：Close

	// Close
	protected void StateClose_Begin ( sysStateMachine state ) {
		// A cancelled close, set during load, skips the close animation and goes to inactive on
		// the first main call.
		if( m_IsCancelClose == false ) {
			// ここでアクティブ色々ができる > AnimPlay
			this.m_TipsWindowList[ (int)this.m_CurrentWindowType ].Close();
		}
	}

	protected void StateClose_Main ( sysStateMachine state ) {
		if( m_IsCancelClose == false ) {
			// アニメ終了入るまでスルー
			if( this.m_TipsWindowList[ (int)this.m_CurrentWindowType ].IsPlayingAnimation() ) {
				return;
			}
		}
		
		// 最後にInactiveへ
		this.m_State.RequestState( "inactive" );
	}

	/// <summary>
	/// Resets the close flags, hides buttons and collider, frees the current card's atlas source
	/// and turns the camera off; m_RequestOpen is left untouched so a pending reopen still reaches
	/// load.
	/// </summary>
	protected void StateClose_End ( sysStateMachine state ) {
		// 一時取り止め無効化
		m_IsCancelClose			= false;
		
		// 閉じるフラグ無効化
		this.m_RequestClose		= false;

		// ボタン/背景無効化
		this.m_TipsWindowList[ (int)this.m_CurrentWindowType ].SetButtonCloseActive(			false );
		this.m_TipsWindowList[ (int)this.m_CurrentWindowType ].SetButtonNextActive(				false );
		this.m_TipsWindowList[ (int)this.m_CurrentWindowType ].SetButtonPrevActive(				false );
		if( this.m_TipsBG != null ) {
			this.m_TipsBG.SetColliderActive(													false );
		}

		// 領域解放
		this.Release( m_CurrentDispIndex );
		
		// カメラ無効化
		this.m_Camera.enabled = false;
	}
}
