/*
 * Runs a common dialog window in one of four layouts (one, two or three buttons, or a list of
 * character and item icons) and reports which button closed it. Callers build it with a layout,
 * then set texts, icon data and callbacks, which are held in fields because the window prefab does
 * not exist yet. The load state machine waits for the icon atlas, loads the prefab, binds the
 * stored texts to its labels, builds the icons, binds the buttons and then requests idle once
 * every character icon is ready. A choice button records itself in m_EventIndex and calls
 * OnTouchReturn, while the close button sets m_IsCancel instead. When closing ends, StateClose_End
 * runs the callback for the recorded choice unless the window was cancelled.
 */
using System;
using UnityEngine;

/// <summary>
/// Sceneからのイベントを管理するビュー
/// Scene側で持つイベントごとに切り分ける
/// </summary>
public class appCommonWindowView : appUIWindowViewBase
{
	/// <summary>
	/// ウィンドウタイプ
	/// </summary>
	/// タイプ増えたりなくなったりしやすいので
	/// windowに関しては増える可能性がある
	public enum WindowType
	{
		/// <summary>
		/// Each value is also an index into WINDOW_KEYS and m_Labels, so the order here must match
		/// the order of those arrays.
		/// </summary>
		SINGLE = 0,
		DOUBLE,
		TRIPLE,
		ICON,
		/// <summary>
		/// MAX is not a layout: it sizes m_Labels and is only m_Type's value before a constructor
		/// assigns the real one.
		/// </summary>
		MAX
	}

	/// <summary>
	/// SetButtonLabelに渡すボタン位置
	/// </summary>
	public enum ButtonIndex { SINGLE_OK = 0, DOUBLE_YES = 0, DOUBLE_NO = 1 }
	public enum Button { LEFT, RIGHT }
	public enum WindowButtons { LEFT, RIGHT }
	/// <summary>
	/// Set once by a constructor and never changed; it picks the prefab child window, the m_Labels
	/// slot the setters write to, and which OnCloseIn method runs.
	/// </summary>
	WindowType m_Type = WindowType.MAX;

	/// <summary>
	/// 閉じるボタンを表示するか
	/// </summary>
	private bool m_IsDispClose = true;

	/// <summary>
	/// タッチしたボタンを表すenum
	/// </summary>
	private enum TouchEvent
	{
		/// <summary>
		/// These values are the ids that Initialize registers handlers for and that ButtonSetup
		/// binds button names to; MAX (nine) sizes the touch table.
		/// </summary>
		RETURN = 0,		// 閉じるボタンを押した
		SINGLE,			// シングルウィンドウの単一ボタン
		DOUBLE_LEFT,	// ダブルウィンドウの左ボタン
		DOUBLE_RIGHT,	// ダブルウィンドウの右ボタン
		TRIPLE_LEFT,	// トリプルウィンドウの左ボタン
		TRIPLE_CENTER,	// トリプルウィンドウの中央ボタン
		TRIPLE_RIGHT,	// トリプルウィンドウの右ボタン
		ICON_LEFT,		// アイコンウィンドウの左ボタン
		ICON_RIGHT,		// アイコンウィンドウの右ボタン
		MAX,
	}

	/// <summary>
	/// MAX means no choice yet. The first choice handler to run replaces it, every later press is
	/// ignored, and the OnCloseIn methods read it to pick the callback.
	/// </summary>
	private TouchEvent m_EventIndex = TouchEvent.MAX;

	#region 共通ウィンドウ内情報

	/// <summary>
	/// Set by the first close-button press. It makes later close presses return at once and makes
	/// StateClose_End skip every choice callback.
	/// </summary>
	private bool m_IsCancel = false;

	// タイトル表示非表示
	private bool m_TitleVisible = true;
	// 各ウィンドウのラベルのセットを配列にしてまとめる。
	private LabelsInWindow[] m_Labels = new LabelsInWindow[(int)WindowType.MAX];

	// 通常イベント
	private Action m_OnSingle = null;
	/// <summary>
	/// Like m_OnSingle, each of these runs from StateClose_End only when its button is the recorded
	/// choice; a null action means nothing runs.
	/// </summary>
	private Action m_OnDoubleLeft = null;
	private Action m_OnDoubleRight = null;
	private Action m_OnTripleLeft = null;
	private Action m_OnTripleCenter = null;
	private Action m_OnTripleRight = null;
	private Action m_OnIconLeft = null;
	private Action m_OnIconRight = null;

	#endregion

	#region アイコンウィンドウ情報

	// キャラ関連容れ物で管理
	private class CharaIconContainer
	{
		/// <summary>
		/// Both icons are built over the same duplicated object, so one container describes one
		/// character slot.
		/// </summary>
		public appUICharaDataIcon dataIcon;	// キャラアイコン
		public appUILuckIcon luckIcon;		// 運オブジェクト
	}
	/// <summary>
	/// Stored by SetCharaParams and read only once, when the ICON window finishes loading; the
	/// empty default makes InitializeIcon hide the character template.
	/// </summary>
	private appCommonWindowView.CharaParams[] m_CharaParams = new appCommonWindowView.CharaParams[0];
	/// <summary>
	/// Filled by InitializeIcon with one container per duplicated character icon. Update and the
	/// load wait loop walk it, and it stays empty for other layouts, so their wait passes at once.
	/// </summary>
	private CharaIconContainer[] m_CharaIcons = new CharaIconContainer[0];
	/// <summary>
	/// Holds the type passed to SetCharaIconType. InitializeIcon applies it to each new icon and
	/// then calls SetCharaIconType with LEVEL, so after loading this holds LEVEL.
	/// </summary>
	private appUICharaDataIcon.DispType m_CharaDispType = appUICharaDataIcon.DispType.MAX;

	// アイテム関連容れ物で管理
	private appNetworkElement.DataItem[] m_ItemParams = new appNetworkElement.DataItem[0];
	/// <summary>
	/// One icon per entry of m_ItemParams, created in InitializeIcon from the ItemIcon template.
	/// </summary>
	private appUIItemIcon[] m_ItemIcons = new appUIItemIcon[0];

	// ダブル/トリプルにいらない
	private bool m_IsButtonSingle;

	#endregion

	/// <summary>
	/// 各ウィンドウのオブジェクト名
	/// </summary>
	private readonly string[] WINDOW_KEYS = new string[] { "SingleButton", "DoubleButtons", "TripleButtons", "Icon" };

	/// <summary>
	/// 内部で保持するための情報
	/// </summary>
	private class LabelsInWindow
	{
		/// <summary>
		/// タイトルラベル
		/// </summary>
		public LabelExt title = new LabelExt();
		/// <summary>
		/// メッセージラベル
		/// </summary>
		public LabelExt message = new LabelExt();
		/// <summary>
		/// ボタンのラベル
		/// </summary>
		public LabelExt[] buttons;

		public LabelsInWindow() {}
	}

	/// <summary>
	/// 内部で保持するクラス
	/// </summary>
	private class LabelExt
	{
		/// <summary>
		/// The label may stay null until CompornentsSetup binds it, while text keeps the last value
		/// set, so text and label can arrive in either order and the later one shows the text.
		/// </summary>
		private UILabel label;
		private string text = string.Empty;

		public LabelExt() {}
		public LabelExt(UILabel in_label)
		{
			SetLabel(in_label);
		}
		public void SetLabel(UILabel in_label)
		{
			label = in_label;
			_SetText();
		}
		public void SetText(string in_text)
		{
			text = in_text;
			_SetText();
		}
		/// <summary>
		/// Does nothing while unbound. A UILabelExt gets the text through
		/// UILabelExtUtil.SetTagText; any other UILabel gets it assigned directly.
		/// </summary>
		private void _SetText()
		{
			if(label != null)
			{
				if(label is UILabelExt)
				{
					var tmp = label as UILabelExt;
					if(tmp != null)
					{
						UILabelExtUtil.SetTagText(tmp, text);
					}
				}
				else
				{
					label.text = text;
				}
			}
		}
	}

	// アセットID -------------------------------

	private static readonly string RESOURCE_PATH = "Prefabs/UI/Home/Panel_Window.prefab";

	// 関数 ------------------------------------------------

	#region 関数

	/// <summary>
	/// コンストラクタ
	/// </summary>
	/// <param name="id">このビューのID</param>
	/// <param name="type">ウィンドウタイプ</param>
	public appCommonWindowView( string id, WindowType type )
		: base( id )
	{
		// type must be one of the four real layouts, because it is used as an index into
		// WINDOW_KEYS and m_Labels. This overload always shows the close button.
		m_Type = type;
		m_IsDispClose = true;
		// Every slot gets an object, so SetTitle, SetMessage and SetButtonLabel can be called
		// right after construction without a null slot.
		for(int i = 0; i < m_Labels.Length; i++)
		{
			m_Labels[i] = new LabelsInWindow();
		}
	}

	/// <summary>
	/// コンストラクタ
	/// </summary>
	/// <param name="id">このビューのID</param>
	/// <param name="type">ウィンドウタイプ</param>
	/// <param name="isCloseDisp">閉じるボタンを表示するか</param>
	public appCommonWindowView( string id, WindowType type, bool isCloseDisp )
		: base( id )
	{
		m_Type = type;
		// Same as the first constructor, except that the caller decides whether CompornentsSetup
		// shows the close button.
		m_IsDispClose = isCloseDisp;
		for(int i = 0; i < m_Labels.Length; i++)
		{
			m_Labels[i] = new LabelsInWindow();
		}
	}

	// アクティベートを行うクラスはオーバーライドをして
	//      任意のウインドウをアクティベートするしかない。
	protected override NGUIWindowBase ActivateWindow()
	{
		// ウインドウの起動
		return Window.Activate( WINDOW_KEYS[(int)m_Type] );
	}

	/// <summary>
	/// 初期化
	/// </summary>
	/// <param name="controller">このビューを管理するシーンコントローラ</param>
	public override void Initialize( sysViewController controller )
	{
		// After the base setup, one handler is registered for each TouchEvent id; the same ids are
		// bound to button object names in ButtonSetup during loading.
		base.Initialize( controller );

		// タッチイベント初期化
		touchEvent.Initialize( (int)TouchEvent.MAX );

		// 閉じるイベント
		touchEvent.SetProcess( 0, TouchEvent.RETURN, OnTouchClose );
		
		// 各ボタンイベント設定
		touchEvent.SetProcess( 0, TouchEvent.SINGLE, OnSingle );
		
		touchEvent.SetProcess( 0, TouchEvent.DOUBLE_LEFT, OnDoubleLeft );
		touchEvent.SetProcess( 0, TouchEvent.DOUBLE_RIGHT, OnDoubleRight );

		touchEvent.SetProcess( 0, TouchEvent.TRIPLE_LEFT, OnTripleLeft );
		touchEvent.SetProcess( 0, TouchEvent.TRIPLE_CENTER, OnTripleCenter );
		touchEvent.SetProcess( 0, TouchEvent.TRIPLE_RIGHT, OnTripleRight );

		touchEvent.SetProcess( 0, TouchEvent.ICON_LEFT, OnIconLeft );
		touchEvent.SetProcess( 0, TouchEvent.ICON_RIGHT, OnIconRight );
	}
	///  <summary>
	/// 後始末
	/// </summary>
	public override void Release()
	{
		// Only ICON windows reserved the character icon atlas in StateLoad_Begin, so only they
		// release it here, before the base cleanup.
		if(m_Type == WindowType.ICON)
		{
			// アイコンアトラスのアンロードを予約する
			appUIAtlasContainer.instance.Unload("atlas_charactericondivision");
		}

		base.Release();
	}

	/// <summary>
	/// 更新
	/// </summary>
	public override void Update()
	{
		// Each frame is passed on to each character data icon; for non-ICON layouts the array is
		// empty and nothing runs.
		base.Update();

		// アイコンの更新
		if(m_CharaIcons != null && m_CharaIcons.Length > 0)
		{
			foreach(var container in m_CharaIcons)
			{
				var icon = container.dataIcon;
				if(icon != null)
				{
					icon.Update();
				}
			}
		}
	}

	/// <summary>
	/// 表示のコンポーネント準備
	/// </summary>
	private void CompornentsSetup()
	{
		// Called once from StateLoad_Main after the prefab is set up; only the branch for m_Type
		// runs. SetLabel on each LabelExt pushes any text that was stored before loading onto the
		// new label.
		NGUIWindowBase window = null;

		// シングル
		if(m_Type == WindowType.SINGLE)
		{
			window = Window.GetWindow(WINDOW_KEYS[0]);
			if(window != null)
			{
				var labels = m_Labels[0];
				var titleTmp = window.valueList.GetFieldUILabel("Title");
				labels.title.SetLabel(titleTmp);
				// The title background is the TitleBG object under the title label's parent. Its
				// visibility follows m_TitleVisible, which only SetTitle changes, so a title set
				// after this point does not change the background.
				GameObject titlebg = GetTitleBG(titleTmp.gameObject);
				if(titlebg != null
					&& titlebg.activeSelf != m_TitleVisible)
				{
					titlebg.SetActive(m_TitleVisible);
				}
				labels.message.SetLabel(window.valueList.GetFieldUILabel("Msg"));

				string[] keys = new string[]
				{
					"SingleButton"
				};
				// LabelsButtonSetup returns the same LabelsInWindow it was given, so the slot
				// keeps its title and message along with the newly bound buttons.
				m_Labels[0] = LabelsButtonSetup(window, labels, keys);

				// Each layout has its own close button name, and it is shown or hidden according
				// to the constructor's close flag.
				GameObject closeButton = NGUIUtil.FindChildAll(window.gameObject, "SBWindowCloseButton");
				if(closeButton != null)
				{
					closeButton.SetActive(m_IsDispClose);
				}
			}
		}

		// ダブル
		if(m_Type == WindowType.DOUBLE)
		{
			window = Window.GetWindow(WINDOW_KEYS[1]);
			if(window != null)
			{
				var labels = m_Labels[1];
				var titleTmp = window.valueList.GetFieldUILabel("Title");
				labels.title.SetLabel(titleTmp);
				GameObject titlebg = GetTitleBG(titleTmp.gameObject);
				if(titlebg != null
					&& titlebg.activeSelf != m_TitleVisible)
				{
					titlebg.SetActive(m_TitleVisible);
				}
				labels.message.SetLabel(window.valueList.GetFieldUILabel("Msg"));

				string[] keys = new string[]
				{
					"DoubleButtonLeft",
					"DoubleButtonRight"
				};
				m_Labels[1] = LabelsButtonSetup(window, labels, keys);

				GameObject closeButton = NGUIUtil.FindChildAll(window.gameObject, "DBWindowCloseButton");
				if(closeButton != null)
				{
					closeButton.SetActive(m_IsDispClose);
				}
			}
		}

		// トリプル
		if(m_Type == WindowType.TRIPLE)
		{
			window = Window.GetWindow(WINDOW_KEYS[2]);
			if(window != null)
			{
				var labels = m_Labels[2];
				var titleTmp = window.valueList.GetFieldUILabel("Title");
				labels.title.SetLabel(titleTmp);
				GameObject titlebg = GetTitleBG(titleTmp.gameObject);
				if(titlebg != null
					&& titlebg.activeSelf != m_TitleVisible)
				{
					titlebg.SetActive(m_TitleVisible);
				}
				labels.message.SetLabel(window.valueList.GetFieldUILabel("Msg"));

				string[] keys = new string[]
				{
					"TripleButtonLeft",
					"TripleButtonCenter",
					"TripleButtonRight"
				};
				m_Labels[2] = LabelsButtonSetup(window, labels, keys);

				GameObject closeButton = NGUIUtil.FindChildAll(window.gameObject, "TBWindowCloseButton");
				if(closeButton != null)
				{
					closeButton.SetActive(m_IsDispClose);
				}
			}
		}

		// アイコン
		if(m_Type == WindowType.ICON)
		{
			window = Window.GetWindow(WINDOW_KEYS[3]);
			if(window != null)
			{
				var labels = m_Labels[3];
				var titleTmp = window.valueList.GetFieldUILabel("Title");
				labels.title.SetLabel(titleTmp);
				GameObject titlebg = GetTitleBG(titleTmp.gameObject);
				if(titlebg != null
					&& titlebg.activeSelf != m_TitleVisible)
				{
					titlebg.SetActive(m_TitleVisible);
				}
				labels.message.SetLabel(window.valueList.GetFieldUILabel("Msg"));

				string[] keys = new string[]
				{
					"IconButtonLeft",
					"IconButtonRight",
				};
				m_Labels[3] = LabelsButtonSetup(window, labels, keys);

				GameObject closeButton = NGUIUtil.FindChildAll(window.gameObject, "IconWindowCloseButton");
				if(closeButton != null)
				{
					closeButton.SetActive(m_IsDispClose);
				}
			}
		}
	}

	/// <summary>
	/// 親のタイトル背景オブジェクトを取得
	/// </summary>
	/// <param name="target"></param>
	/// <returns></returns>
	private GameObject GetTitleBG(GameObject target)
	{
		// Returns null when the label or its parent is missing, so the caller only toggles a
		// background that was actually found.
		if(target == null)
		{
			return null;
		}
		if(target.transform.parent == null)
		{
			return null;
		}
		return NGUIUtil.FindChildAll(target.transform.parent.gameObject, "TitleBG");
	}

	/// <summary>
	/// Binds one button LabelExt per key, in key order. An existing LabelExt is rebound, which
	/// pushes any text stored by SetButtonLabel, and a missing one is created. A null buttons array
	/// is sized to the key count.
	/// </summary>
	private LabelsInWindow LabelsButtonSetup(NGUIWindowBase window, LabelsInWindow labels, string[] keys)
	{
		if(labels == null)
		{
			return null;
		}

		if(labels.buttons == null)
		{
			labels.buttons = new LabelExt[keys.Length];
		}

		for(int i = 0; i < keys.Length; i++)
		{
			// The array is not grown here. If SetButtonLabel("OK", 0) ran first on a DOUBLE
			// window, buttons has length 1, so only DoubleButtonLeft gets bound and
			// DoubleButtonRight is skipped.
			if(labels.buttons.Length <= i)
			{
				continue;
			}
			var btn = labels.buttons[i];
			var btntmp = window.valueList.GetFieldUILabel(keys[i]);
			if(btn == null)
			{
				btn = new LabelExt(btntmp);
			}
			else
			{
				btn.SetLabel(btntmp);
			}
			labels.buttons[i] = btn;
		}
		return labels;
	}

	/// <summary>
	/// ボタンイベント
	/// </summary>
	private void ButtonSetup()
	{
		// 閉じるボタンは全てのウィンドウに配置されている
		m_BtnContainer.BindButtonToEvent("SBWindowCloseButton", TouchEvent.RETURN);
		// All four close-button names map to RETURN, so whichever layout loaded, its close button
		// reaches OnTouchClose.
		m_BtnContainer.BindButtonToEvent("DBWindowCloseButton", TouchEvent.RETURN);
		m_BtnContainer.BindButtonToEvent("TBWindowCloseButton", TouchEvent.RETURN);
		m_BtnContainer.BindButtonToEvent("IconWindowCloseButton", TouchEvent.RETURN);

		// ウィンドウ毎に存在するイベントのバインド
		m_BtnContainer.BindButtonToEvent("SingleButton", TouchEvent.SINGLE);

		// Names are bound for every layout whatever m_Type is; the handlers themselves do not
		// check the layout.
		m_BtnContainer.BindButtonToEvent("DoubleButtonLeft", TouchEvent.DOUBLE_LEFT);
		m_BtnContainer.BindButtonToEvent("DoubleButtonRight", TouchEvent.DOUBLE_RIGHT);

		m_BtnContainer.BindButtonToEvent("TripleButtonLeft", TouchEvent.TRIPLE_LEFT);
		m_BtnContainer.BindButtonToEvent("TripleButtonCenter", TouchEvent.TRIPLE_CENTER);
		m_BtnContainer.BindButtonToEvent("TripleButtonRight", TouchEvent.TRIPLE_RIGHT);

		m_BtnContainer.BindButtonToEvent("IconButtonLeft", TouchEvent.ICON_LEFT);
		m_BtnContainer.BindButtonToEvent("IconButtonRight", TouchEvent.ICON_RIGHT);
	}

	/// <summary>
	/// アイコン生成
	/// <param name="charParams">キャラクター情報</param>
	/// <param name="itemParams">アイテム情報</param>
	/// <param name="isButtonSingle">ボタン配置が単ボタンかどうか</param>
	/// </summary>
	private void InitializeIcon(appCommonWindowView.CharaParams[] charParams,
								appNetworkElement.DataItem[] itemParams,
								bool isButtonSingle)
	{
		// Needs the Icon child window and a UIGrid named Grid. If either is missing it returns
		// early, leaving m_CharaIcons and m_ItemIcons empty, and the load wait then passes at
		// once.
		NGUIWindowBase window = Window.GetWindow(WINDOW_KEYS[3]);
		if(window == null)
		{
			return;
		}

		UIGrid grid = NGUIUtil.FindChildComponentAll<UIGrid>(window.gameObject, "Grid");
		if(grid == null)
		{
			return;
		}

		// CharaIcon is the template that is copied once per character. With no character data the
		// template is hidden instead, so an empty list shows no blank icon.
		var charIconTmp = NGUIUtil.FindChildAll(grid.gameObject, "CharaIcon");
		if(charIconTmp != null)
		{
			if(charParams != null
				&& charParams.Length > 0)
			{
				// 配置するキャラクター数分複製
				m_CharaIcons = new CharaIconContainer[charParams.Length];
				// m_CharaIcons is sized by charParams, but the loop runs over the returned copies,
				// so containers are filled only for copies that were actually made.
				GameObject[] charIcons = appUIUtil.DuplicateObject(charIconTmp, charParams.Length);
				// 複製したオブジェクトを配置する
				for(int i = 0; i < charIcons.Length; i++)
				{
					var container = new CharaIconContainer();
					// 一応名前分けしておく?
					charIcons[i].name = "CharaIcon" + (i + 1).ToString("00");
					
					// 配置設定(1つ分空ける)
					charIcons[i].transform.localPosition = Vector3.right * i;
					
					// キャラアイコン初期化
					var icon = new appUICharaDataIcon(charIcons[i], appUICharaDataIcon.IconType.LIST);
					if(icon != null)
					{
						var charIcon = icon.charaIcon;
						if(charIcon != null)
						{
							charIcon.SetIconObjects("Chara",
										"BG",
										"Attribute",
										"Weapon",
										"LightBG",
										"Frame",
										"FrameRainbow",
										string.Empty);
						}
						icon.SetLevelLabel("LvLabel");
						icon.SetLvMaxObject("Max");
						icon.SetLvMaxWithTas("MaxRainbow");
						// A null entry gets id 0 instead of causing an error, and the rest of that
						// slot is still built.
						icon.SetCharaDataId(charParams[i] != null ? charParams[i].id : 0);
						// Applies whatever SetCharaIconType stored before loading, which is MAX if
						// it was never called.
						icon.ChangeDispType(m_CharaDispType);

						container.dataIcon = icon;
					}
					
					// 運値更新
					var luck = new appUILuckIcon(charIcons[i], false);
					if(luck != null)
					{
						luck.SetBack("LuckSprite");
						luck.SetBackMax("LuckMaxSprite");
						luck.SetLuckLabel("LuckLabel");
						luck.SetLuckMax("LuckMax");
						luck.SetExtLuckLabel("ExtLuck");
						
						// As with the id above, a null entry in charParams leaves the luck value unset.
						if(charParams[i] != null)
						{
							luck.SetLuckValue(charParams[i].luck,
											charParams[i].bonusLuck,
											charParams[i].extLuck);
						}

						container.luckIcon = luck;
					}

					m_CharaIcons[i] = container;
				}
			}
			else
			{
				// 無効になっている場合がある可能性を考慮
				charIconTmp.SetActive(false);
			}
		}
		// Runs even when no characters were built, and resets every icon and m_CharaDispType to
		// LEVEL; a caller wanting LIST must call SetCharaIconType after loading.
		SetCharaIconType(appUICharaDataIcon.DispType.LEVEL);

		var itemIconTmp = NGUIUtil.FindChildAll(grid.gameObject, "ItemIcon");
		if(itemIconTmp != null)
		{
			// Moves the item template after every other child of the grid, including the character
			// copies made above.
			itemIconTmp.transform.SetSiblingIndex(itemIconTmp.transform.parent.childCount);

			if(itemParams != null
				&& itemParams.Length > 0)
			{
				m_ItemIcons = new appUIItemIcon[itemParams.Length];
				// Sizing by m_ItemIcons.Length keeps the copy count equal to the number of item
				// entries.
				GameObject[] itemIcons = appUIUtil.DuplicateObject(itemIconTmp, m_ItemIcons.Length);
				for(int i = 0; i < itemIcons.Length; i++)
				{
					// 一応名前分けしておく?
					itemIcons[i].name = "ItemIcon" + (i + 1).ToString("00");
					
					// 配置設定(1つ分空ける)
					itemIcons[i].transform.localPosition = Vector3.right;
					
					// アイテムアイコン
					var icon = new appUIItemIcon(itemIcons[i]);
					if(icon != null)
					{
						icon.SetMainSprite("Item");
						icon.SetNumLabel("Num");
						icon.SetNumPrefix("x ");
						icon.SetId(itemParams[i].item_id);
						icon.SetNum(itemParams[i].cnt);
						m_ItemIcons[i] = icon;
					}
				}
			}
			else
			{
				// 無効になっている場合がある可能性を考慮
				itemIconTmp.SetActive(false);
			}
		}
		// Repositions the grid after both icon sets exist, so the layout covers characters and
		// items together.
		grid.Reposition();

		// ウィンドウ更新
		UIWidget iconWindow = grid.gameObject.GetComponent<UIWidget>();
		if(iconWindow != null)
		{
			// Transform.childCount also counts inactive children, so hidden templates are included
			// in the size worked out below.
			int childCount = grid.transform.childCount;
			if(grid.arrangement == UIGrid.Arrangement.Horizontal)
			{
				if(grid.maxPerLine == 0)
				{
					// With no line limit, a horizontal grid is a single row: for example, 5
					// children with cellWidth 100 give a width of 500, and the height is left
					// unchanged.
					iconWindow.width = (int)(childCount * grid.cellWidth);
				}
				else
				{
					// With maxPerLine 4 and 6 children the width is 4 cells (one full row) and the
					// height is 2 rows, counting the partial last row.
					iconWindow.width = (int)(Mathf.Min(childCount, grid.maxPerLine) * grid.cellWidth);
					iconWindow.height = (int)(((childCount + grid.maxPerLine - 1) / grid.maxPerLine) * grid.cellHeight);

				}
			}
			else if(grid.arrangement == UIGrid.Arrangement.Vertical)
			{
				if(grid.maxPerLine == 0)
				{
					iconWindow.height = (int)(childCount * grid.cellHeight);
				}
				else
				{
					// For example, vertical with maxPerLine 3 and 7 children gives (7 + 3 - 1) / 3
					// = 3 columns of width and min(7, 3) = 3 cells of height.
					iconWindow.width = (int)(((childCount + grid.maxPerLine - 1) / grid.maxPerLine) * grid.cellWidth);
					iconWindow.height = (int)(Mathf.Min(childCount, grid.maxPerLine) * grid.cellHeight);
				}
			}
		}

		// ボタン設定
		if(isButtonSingle == true)
		{
			// 単一ボタン
			var buttonTmp = NGUIUtil.FindChildAll(window.gameObject, "IconButtonRight");
			// Hides the right button before the grids are repositioned below, so the button layout
			// is arranged without it.
			if(buttonTmp != null)
			{
				buttonTmp.SetActive(false);
			}
		}

		// 再配置
		UIGrid[] grids = window.gameObject.GetComponentsInChildren<UIGrid>();
		// Repositions every UIGrid in the window, including grids outside the icon grid, after the
		// icons and the button visibility have changed.
		for(int i = 0; grids != null && i < grids.Length; i++)
		{
			grids[i].Reposition();
		}

		// Hides the right button again after the reposition, using the same lookup as before.
		if(isButtonSingle == true)
		{
			// 単一ボタン
			GameObject captionButton = NGUIUtil.FindChildAll(window.gameObject, "IconButtonRight");
			if(captionButton != null)
			{
				captionButton.SetActive(false);
			}
		}
	}

	protected override bool OnTouchClose( sysEventController.Message msg )
	{
		// Only the first press counts: it plays the back sound, marks the window as cancelled so
		// no choice callback runs, and lets the base class close the window.
		if(m_IsCancel == true)
		{
			return false;
		}
		// 音
		appSoundManager.instance.PlaySE("btnBack");
		m_IsCancel = true;
		return base.OnTouchClose(msg);
	}

	private bool OnSingle( sysEventController.Message msg )
	{
		// A choice is accepted only while none is recorded, so a second tap during closing is
		// ignored.
		if(m_EventIndex != TouchEvent.MAX)
		{
			return false;
		}
		// 音
		appSoundManager.instance.PlaySE("btnNext");
		m_EventIndex = TouchEvent.SINGLE;
		// Records the choice first, then calls OnTouchReturn; StateClose_End later reads
		// m_EventIndex to pick the callback.
		OnTouchReturn(null);
		// Returns false even after a choice is accepted.
		return false;
	}

	private bool OnDoubleLeft( sysEventController.Message msg )
	{
		if(m_EventIndex != TouchEvent.MAX)
		{
			return false;
		}
		// 音
		appSoundManager.instance.PlaySE("btnNext");
		// Same flow as OnSingle; OnCloseInDouble later runs m_OnDoubleLeft for this value.
		m_EventIndex = TouchEvent.DOUBLE_LEFT;
		OnTouchReturn(null);
		return false;
	}

	private bool OnDoubleRight( sysEventController.Message msg )
	{
		if(m_EventIndex != TouchEvent.MAX)
		{
			return false;
		}
		// 音
		appSoundManager.instance.PlaySE("btnNext");
		// Same flow as OnSingle; OnCloseInDouble later runs m_OnDoubleRight for this value.
		m_EventIndex = TouchEvent.DOUBLE_RIGHT;
		OnTouchReturn(null);
		return false;
	}

	private bool OnTripleLeft( sysEventController.Message msg )
	{
		if(m_EventIndex != TouchEvent.MAX)
		{
			return false;
		}
		// 音
		appSoundManager.instance.PlaySE("btnNext");
		// Same flow as OnSingle, recording TRIPLE_LEFT for OnCloseInTriple.
		m_EventIndex = TouchEvent.TRIPLE_LEFT;
		OnTouchReturn(null);
		return false;
	}

	private bool OnTripleCenter( sysEventController.Message msg )
	{
		if(m_EventIndex != TouchEvent.MAX)
		{
			return false;
		}
		// 音
		appSoundManager.instance.PlaySE("btnNext");
		// Same flow as OnSingle, recording TRIPLE_CENTER for OnCloseInTriple.
		m_EventIndex = TouchEvent.TRIPLE_CENTER;
		OnTouchReturn(null);
		return false;
	}

	private bool OnTripleRight( sysEventController.Message msg )
	{
		if(m_EventIndex != TouchEvent.MAX)
		{
			return false;
		}
		// 音
		appSoundManager.instance.PlaySE("btnNext");
		// Same flow as OnSingle, recording TRIPLE_RIGHT for OnCloseInTriple.
		m_EventIndex = TouchEvent.TRIPLE_RIGHT;
		OnTouchReturn(null);
		return false;
	}

	private bool OnIconLeft( sysEventController.Message msg )
	{
		if(m_EventIndex != TouchEvent.MAX)
		{
			return false;
		}
		// 音
		appSoundManager.instance.PlaySE("btnNext");
		// Same flow as OnSingle, recording ICON_LEFT for OnCloseInIcon.
		m_EventIndex = TouchEvent.ICON_LEFT;
		OnTouchReturn(null);
		return false;
	}

	private bool OnIconRight( sysEventController.Message msg )
	{
		if(m_EventIndex != TouchEvent.MAX)
		{
			return false;
		}
		// 音
		appSoundManager.instance.PlaySE("btnNext");
		// Same flow as OnSingle, recording ICON_RIGHT for OnCloseInIcon.
		m_EventIndex = TouchEvent.ICON_RIGHT;
		OnTouchReturn(null);
		return false;
	}

	/// <summary>
	/// 読み込み開始
	/// </summary>
	protected override void StateLoad_Begin( sysStateMachine state )
	{
		// Only ICON windows ask for the character icon atlas; Release releases the same atlas
		// name.
		if(m_Type == WindowType.ICON)
		{
			// アイコンアトラスのロードを予約する
			appUIAtlasContainer.instance.AtlasLoad("atlas_charactericondivision", true);
		}
	}
	/// <summary>
	/// 読み込み完了待ち
	/// </summary>
	protected override void StateLoad_Main( sysStateMachine state )
	{
		// Step 0 waits for the atlas container, step 10 waits for the prefab and builds the
		// window, step 20 waits for the character icons, and 100 is set once idle has been
		// requested.
		switch(state.proc)
		{
			case 0:
				// EventWindow
				if(appUIAtlasContainer.instance.IsBusy() == false)
				{
					// The request waits until the atlas container is not busy, so an ICON window's
					// atlas is dealt with before the prefab is requested. The load is stored under
					// the key commonWindow, which step 10 reads back.
					m_Requests.Add("commonWindow", appAsset.loader.LoadBuiltin(true, RESOURCE_PATH, null));
					state.proc = 10;
				}
				break;

			case 10:
				if( m_Requests.IsLoaded() == true )
				{
					sysAssetLoader.RequestInfo iconRequest = m_Requests.Get("commonWindow");
					if( iconRequest != null )
					{
						// The prefab object is set up before CompornentsSetup, because the label
						// and button lookups below search the loaded windows.
						SetupLoadedWindowObject( iconRequest );
					}

					// ユーザーコンポーネント準備
					CompornentsSetup();

					// Character and item data must have been set through SetCharaParams or
					// SetItemParams before this step, since they are read only here.
					if(m_Type == WindowType.ICON)
					{
						// アイコン生成
						InitializeIcon(m_CharaParams, m_ItemParams, m_IsButtonSingle);
					}
					// ボタンの初期化
					ButtonSetup();

					// ButtonSetup has run by this point, so buttons are bound before the wait for
					// icons begins.
					state.proc = 20;
				}
				break;

			case 20:
				// Starts true, so an empty or null list passes at once; any icon not yet set up
				// holds this step until a later frame.
				bool isCharaSetup = true;
				if(m_CharaIcons != null)
				{
					for(int i = 0; i < m_CharaIcons.Length; i++)
					{
						if(m_CharaIcons[i] == null)
						{
							continue;
						}
						// A null container is skipped, but a container must have a dataIcon,
						// because it is read here without a check.
						isCharaSetup &= m_CharaIcons[i].dataIcon.isIconSetuped == true;
					}
				}

				if(isCharaSetup == true)
				{
					// 表示準備完了
					state.RequestState("idle");
					// Moving to 100 stops this switch from matching again, so idle is requested
					// only once.
					state.proc = 100;
				}
				break;
		}
	}

	/// <summary>
	/// 読み込み終了
	/// </summary>
	protected override void StateLoad_End( sysStateMachine state ){}

	protected override void StateClose_End( sysStateMachine state )
	{
		// The base close runs first, and callbacks run only after it has finished.
		base.StateClose_End(state);

		// A close-button press skips every callback, even if a choice button was pressed earlier
		// and OnTouchClose still ran before this point.
		if(m_IsCancel == true)
		{
			return;
		}

		// 終了のイベントの設定
		switch(m_Type)
		{
			case WindowType.SINGLE:
				OnCloseInSingle();
				break;
			case WindowType.DOUBLE:
				OnCloseInDouble();
				break;
			case WindowType.TRIPLE:
				OnCloseInTriple();
				break;
			case WindowType.ICON:
				OnCloseInIcon();
				break;
		}
	}

	/// <summary>
	/// 閉じる際のイベント呼び出し
	/// </summary>
	private void OnCloseInSingle()
	{
		// シングルはそのまま呼ぶ
		if(m_OnSingle != null)
		{
			// m_EventIndex is not checked here, so any close of a single window that was not
			// cancelled runs m_OnSingle.
			m_OnSingle();
		}
	}
	/// <summary>
	/// 閉じる際のイベント呼び出し
	/// </summary>
	private void OnCloseInDouble()
	{
		// Only the recorded choice runs; if the window closed without a choice, m_EventIndex is
		// still MAX and nothing is called.
		switch(m_EventIndex)
		{
			case TouchEvent.DOUBLE_LEFT:
				if(m_OnDoubleLeft != null)
				{
					m_OnDoubleLeft();
				}
				break;
			case TouchEvent.DOUBLE_RIGHT:
				if(m_OnDoubleRight != null)
				{
					m_OnDoubleRight();
				}
				break;
		}
	}
	/// <summary>
	/// 閉じる際のイベント呼び出し
	/// </summary>
	private void OnCloseInTriple()
	{
		// Same rule as OnCloseInDouble, for the three triple-window choices.
		switch(m_EventIndex)
		{
			case TouchEvent.TRIPLE_LEFT:
				if(m_OnTripleLeft != null)
				{
					m_OnTripleLeft();
				}
				break;
			case TouchEvent.TRIPLE_CENTER:
				if(m_OnTripleCenter != null)
				{
					m_OnTripleCenter();
				}
				break;
			case TouchEvent.TRIPLE_RIGHT:
				if(m_OnTripleRight != null)
				{
					m_OnTripleRight();
				}
				break;
		}
	}
	/// <summary>
	/// 閉じる際のイベント呼び出し
	/// </summary>
	private void OnCloseInIcon()
	{
		// Same rule as OnCloseInDouble, for the two icon-window choices.
		switch(m_EventIndex)
		{
			case TouchEvent.ICON_LEFT:
				if(m_OnIconLeft != null)
				{
					m_OnIconLeft();
				}
				break;
			case TouchEvent.ICON_RIGHT:
				if(m_OnIconRight != null)
				{
					m_OnIconRight();
				}
				break;
		}
	}

	/// <summary>
	/// ウィンドウのタイトルを設定
	/// </summary>
	/// <param name="title">表示するタイトル</param>
	public void SetTitle(string title)
	{
		// Writes to the slot of this view's own layout. A null or empty title hides the title
		// background, but only if this runs before CompornentsSetup, which is the one place that
		// reads m_TitleVisible.
		LabelExt labelTitle = m_Labels[(int)m_Type].title;
		if(labelTitle != null)
		{
			m_TitleVisible = true;
			if(string.IsNullOrEmpty(title))
			{
				// 表示しない
				m_TitleVisible = false;
			}
			labelTitle.SetText(title);
		}
	}

	/// <summary>
	/// ウィンドウのメッセージを設定
	/// </summary>
	/// <param name="msg">表示するメッセージ</param>
	public void SetMessage(string msg)
	{
		// The text is kept in the LabelExt, so it shows whether this is called before or after the
		// prefab loads.
		LabelExt labelMessage = m_Labels[(int)m_Type].message;
		if(labelMessage != null)
		{
			labelMessage.SetText(msg);
		}
	}

	/// <summary>
	/// ウィンドウのボタンの文字列を設定
	/// </summary>
	/// <param name="msg">表示するボタンの文字列</param>
	/// <param name="index">対象のボタンの位置</param>
	public void SetButtonLabel(string msg, int index = 0)
	{
		// Grows the button array as needed instead of rejecting large indexes. A LabelExt created
		// here has no UILabel until LabelsButtonSetup binds it, so after loading, new slots do not
		// show their text.
		if(m_Labels[(int)m_Type].buttons == null)
		{
			// The first call sizes the set to index + 1 and puts the text on the given slot.
			m_Labels[(int)m_Type].buttons = new LabelExt[index + 1];
			m_Labels[(int)m_Type].buttons[index] = new LabelExt();
			m_Labels[(int)m_Type].buttons[index].SetText(msg);
			return;
		}

		if(m_Labels[(int)m_Type].buttons.Length <= index)
		{
			// Example: length 1 and index 2 give a new array of length 3 with slot 0 copied, slot
			// 1 null and slot 2 holding the text; LabelsButtonSetup later creates a LabelExt for
			// slot 1.
			var tmp = m_Labels[(int)m_Type].buttons;
			m_Labels[(int)m_Type].buttons = new LabelExt[index + 1];
			for(int i = 0; i < tmp.Length; i++)
			{
				m_Labels[(int)m_Type].buttons[i] = tmp[i];
			}
			m_Labels[(int)m_Type].buttons[index] = new LabelExt();
			m_Labels[(int)m_Type].buttons[index].SetText(msg);
		}
		else
		{
			// An existing slot is reused, so a bound label updates on screen at once.
			LabelExt labelButton = m_Labels[(int)m_Type].buttons[index];
			if(labelButton == null)
			{
				labelButton = new LabelExt();
				m_Labels[(int)m_Type].buttons[index] = labelButton;
			}
			labelButton.SetText(msg);
		}
	}

	/// <summary>
	/// 表示するキャラクター情報
	/// </summary>
	public class CharaParams
	{
		/// <summary>
		/// Only id and the three luck values are read in InitializeIcon; luck, bonusLuck and
		/// extLuck go to SetLuckValue together.
		/// </summary>
		public long id = 0;					// キャラクター固有ID
		public int level = 1;				// 表示レベル
		public int luck = 0;				// 運値
		public int bonusLuck = 0;			// ボーナス
		public int extLuck = 0;				// 覚醒時のプラス

		public CharaParams(long in_id, int in_lv, int in_luck, int in_bonusLuck, int in_extLuck)
		{
			id = in_id;
			level = in_lv;
			luck = in_luck;
			bonusLuck = in_bonusLuck;
			extLuck = in_extLuck;
		}
	}
	/// <summary>
	/// 表示するキャラクター情報を設定
	/// </summary>
	/// <param name="param">配列型でキャラクター情報を設定</param>
	public void SetCharaParams(appCommonWindowView.CharaParams[] param)
	{
		// The one-argument overload resets the single-button flag to false, even if an item setter
		// set it earlier.
		SetCharaParams(param, false);
	}

	/// <summary>
	/// 表示するキャラクター情報を設定
	/// </summary>
	/// <param name="param">配列型でキャラクター情報を設定</param>
	/// <param name="isButtonSingle">ボタン配置が単ボタンかどうか</param>
	public void SetCharaParams(appCommonWindowView.CharaParams[] param, bool isButtonSingle)
	{
		// Keeps a reference to the caller's array until loading. m_IsButtonSingle is shared with
		// SetItemParams, so whichever setter runs last decides it.
		m_CharaParams = param;
		m_IsButtonSingle = isButtonSingle;
	}

	/// <summary>
	/// キャラクターアイコンの表示タイプを変更する
	/// </summary>
	/// <param name="type">LEVEL(Lv付き), LIST(Lv無し)</param>
	public void SetCharaIconType(appUICharaDataIcon.DispType type)
	{
		// Changes icons that already exist and remembers the type for icons built later, though
		// InitializeIcon replaces the remembered type with LEVEL.
		if(m_CharaIcons != null)
		{
			foreach(var container in m_CharaIcons)
			{
				if(container == null)
				{
					continue;
				}
				container.dataIcon.ChangeDispType(type);
			}
		}
		m_CharaDispType = type;
	}

	/// <summary>
	/// 表示するアイテム情報を設定
	/// </summary>
	/// <param name="param">配列型でアイテム情報を設定</param>
	public void SetItemParams(appNetworkElement.DataSendBuildupItem[] param)
	{
		SetItemParams(param, false);
	}

	/// <summary>
	/// 表示するアイテム情報を設定
	/// </summary>
	/// <param name="param">配列型でアイテム情報を設定</param>
	/// <param name="isButtonSingle">ボタン配置が単ボタンかどうか</param>
	public void SetItemParams(appNetworkElement.DataSendBuildupItem[] param, bool isButtonSingle)
	{
		// Copies each entry into a new DataItem with a fixed item_type, so later changes to the
		// caller's array do not reach the window. Only item_id and cnt are read when the icons are
		// built.
		appNetworkElement.DataItem[] convertData = new appNetworkElement.DataItem[param.Length];
		for(int i = 0; i < convertData.Length; i++)
		{
			var data = param[i];
			convertData[i] = new appNetworkElement.DataItem()
			{
				item_id = data.item_id,
				item_type = 5,
				cnt = data.cnt
			};
		}
		m_ItemParams = convertData;
		m_IsButtonSingle = isButtonSingle;
	}

	/// <summary>
	/// 表示するアイテム情報を設定
	/// </summary>
	/// <param name="items">配列型でアイテム情報を設定</param>
	public void SetItemParams(appNetworkElement.DataItem[] items)
	{
		SetItemParams(items, false);
	}

	/// <summary>
	/// 表示するアイテム情報を設定
	/// </summary>
	/// <param name="items">配列型でアイテム情報を設定</param>
	/// <param name="isButtonSingle">ボタン配置が単ボタンかどうか</param>
	public void SetItemParams(appNetworkElement.DataItem[] items, bool isButtonSingle)
	{
		// Stores the caller's array itself, so changes to it before loading do show in the window.
		m_ItemParams = items;
		m_IsButtonSingle = isButtonSingle;
	}

	/// <summary>
	/// 通常イベントの代入
	/// </summary>
	/// <param name="action"></param>
	public void SetOnSingle(Action action)
	{
		// Each setter only stores the action. It runs from StateClose_End after the matching
		// button closes the window, and a later call replaces an earlier one.
		m_OnSingle = action;
	}
	public void SetOnDoubleLeft(Action action)
	{
		m_OnDoubleLeft = action;
	}
	public void SetOnDoubleRight(Action action)
	{
		m_OnDoubleRight = action;
	}
	public void SetOnTripleLeft(Action action)
	{
		m_OnTripleLeft = action;
	}
	public void SetOnTripleCenter(Action action)
	{
		m_OnTripleCenter = action;
	}
	public void SetOnTripleRight(Action action)
	{
		m_OnTripleRight = action;
	}
	public void SetOnIconLeft(Action action)
	{
		m_OnIconLeft = action;
	}
	public void SetOnIconRight(Action action)
	{
		m_OnIconRight = action;
	}
	#endregion
}
