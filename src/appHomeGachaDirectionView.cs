/*
 * Drives the home-screen gacha reveal as a chain of state-machine states: a large crystal falls
 * into place, orbs gather, the player taps or shakes, a ball flies into the crystal, and pieces
 * burst out before control passes to the result view. Initialize reads the pulled results and
 * randomly sets FixDirection flags, which fix the crystal colour, the ball effect level and
 * whether a voice line plays. StateLoad_End instantiates the loaded models and calls Setup, which
 * builds one hidden piece per result and places the ball. Later states use these objects in the
 * order fall, camRet, gather, operation, shot, dirStart, dirRun, dirEnd. Update advances the
 * piece, ball and idle animations every frame in every state, and Release destroys the instances
 * and resets the home camera.
 */
using System.Collections.Generic;
using UnityEngine;

// 演出:Gacha.
public class appHomeGachaDirectionView : sysViewBase 
{
	//==========================================
	// 定数.
	//==========================================
	// クリスタルを降らせ始める高さ.
	private const float FALL_START_HEIGHT = 5.0f;

	// ロードするパス.
	private readonly string PATH = "prefabs/gacha";

	// メインモデルのプレハブ名.
	private readonly string[] MAIN_MODEL = new string[] {"gacha_crystal", "gacha_crystal_gold", "gacha_crystal_rainbow" };

	// クリスタルにつけるエフェクトの名前.
	private readonly string[] CRYSTAL_EFFECT = new string[]{"UI_Gacha_crystallight_loop_blue", "UI_Gacha_crystallight_loop_gold", "UI_Gacha_crystallight_loop"};

	// エフェクトプレハブ名.
	private readonly string GATHER_EFFECT = "UI_genki_enter_orb";

	// クリスタルのピースのプレハブ名.
	private readonly string PIECE_MODEL = "crystalpiece";

	// リソースの名前.
	private readonly string UI_PREFAB = "Panel_GachaDirection.prefab";

	// 集まるオーブモデルのプレハブ名.
	private readonly string[] GATHER_MODEL = new string[]{"item_orb_fbx", "item_friendorb_fbx"};

	// クリスタルのピースにつくエフェクトのプレハブ名.
	private readonly string[] PIECE_EFFECT = new string[]{"UI_Gacha_crystallight_blue", "UI_Gacha_crystallight_gold", "UI_Gacha_crystallight"};

	// 集まるオーブにつくエフェクトの名前.
	private readonly string ORB_EFFECT = "UI_Gacha_orblight";

	// 衝突した時のオブジェクトのオフセット.
	private readonly Vector3 STRIKE_OFFSET = new Vector3(0.0f, 1.0f, -1.0f) * 1.2f;

	// 声のキー.
	private readonly string VOICE_KEY = "gacha_ss";
	//--------------------------------

	//~List

	// ブレイブボールにつけるエフェクトのリスト.
	private static readonly string[] BRAVE_EFFECT = new string[]{"Eff_genki_gacha_blue", "Eff_genki_gacha_gold", "Eff_genki_gacha"};

	//--------------------------------

	//~DirectionFlag

	private enum FixDirection
	{
		/// <summary>
		/// Bit values, so several choices can be OR-ed into m_FixDirFlg; for example
		/// CRYSTAL_RAINBOW | VOICE is 1 | 16 = 17.
		/// </summary>
		NONE			= 0,
		CRYSTAL_RAINBOW = 1 << 0,
		CRYSTAL_GOLD	= 1 << 1,
		BRAVE_GOLD		= 1 << 2,
		BRAVE_RAINBOW	= 1 << 3,
		VOICE			= 1 << 4,
	}

	//~DirectionFlag_Table

	// 順番を固定化するフラグテーブル.
	private readonly FixDirection[] FIX_DIRECTION_TABLE = new FixDirection[]
	{
		FixDirection.CRYSTAL_RAINBOW,
		FixDirection.BRAVE_RAINBOW,
		FixDirection.VOICE,
	};

	//~DirectionFlag_Group

	// まとめて立てるフラググループ.
	private readonly FixDirection[] FIX_DIRECTION_GROUP = new FixDirection[]
	{
		FixDirection.CRYSTAL_GOLD,
		FixDirection.BRAVE_GOLD,
	};

	//--------------------------------

	// 演出のステップ.
	private enum DirectionType
	{
		// クリスタルが落ちてきて出来る.
		DROP_ANIM = 0,

		// 待機.
		WAIT,

		// 終了.
		END,
	}

	// クリスタルの種類.
	private enum Type
	{
		/// <summary>
		/// The values double as indexes into MAIN_MODEL, CRYSTAL_EFFECT and PIECE_EFFECT, and the
		/// S_Crystal child names use the value plus 1.
		/// </summary>
		NORMAL = 0,
		GOLD,

		// 虹.
		RAINBOW,

		/// <summary>
		/// MAX bounds the loop in Setup that toggles the S_Crystal1..S_Crystal3 children.
		/// </summary>
		MAX,
	}

	// ガチャタイプ.
	public enum GachaType
	{
		// オーブ.
		ORB = 0,

		// フレンドポイント.
		FRIEND_POINT,
	}

	// タッチイベント.
	private enum TouchEvent
	{
		/// <summary>
		/// There are zero entries, so touchEvent is initialised with no touch events.
		/// </summary>
		MAX = 0,
	}

	// 実体のあるオブジェクト.
	private class EffectiveObject
	{
		//~メンべ

		protected GameObject m_Root = null;
		/// <summary>
		/// Wraps the first Animation found under the root. It stays null when the root has none,
		/// and Update then does nothing.
		/// </summary>
		protected sysAnimation m_Anim = null;
		protected sysEffect m_Effect = null;

		/// <summary>
		/// For crystal pieces this holds the Type index chosen in Setup, which later picks the
		/// PIECE_EFFECT entry.
		/// </summary>
		protected int m_Value = 0;

		// コンストラクタ.
		public EffectiveObject(GameObject root)
		{
			m_Root = root;

			// GetComponentInChildren checks the root object itself before its children.
			Animation anim = root.GetComponentInChildren<Animation>();
			if(anim != null)
			{
				m_Anim = new sysAnimation(anim);
			}
		}

		// 作成したエフェクトのリスト.
		private static List<string> m_CreatedEffectList = new List<string>();

		//--------------------------------

		// オブジェクトを取得する.
		public GameObject Root
		{
			get { return m_Root; }
		}

		public Vector3 Position
		{
			// Reading is guarded against a null root; writing is not.
			get{ return m_Root != null ? m_Root.transform.position : Vector3.zero; }
			set{ m_Root.transform.position = value; }
		}

		// 値を設定.
		public int Value
		{
			get{ return m_Value; }
			set{ m_Value = value; }
		}

		//--------------------------------

		// 更新.
		public void Update()
		{
			if(m_Anim != null)
			{
				// 更新.
				m_Anim.Update();
			}
		}

		// エフェクトを作成.
		public void CreateEffect(string effectName)
		{
			// 作成したことがないかどうか.
			bool isNew = this.CheckNewEffect(effectName);

			// The effect is parented under the root transform. Each call replaces the stored
			// reference, so Release stops only the most recent effect.
			m_Effect = appEffectFactory.Create(effectName, m_Root.transform, true, false);

			// The name list is static, so this check covers every EffectiveObject in the process,
			// not just this one. The first time a BRAVE_EFFECT name is created, its effect is
			// stopped at once; later creations with the same name keep running. That is why the
			// StateLoad_End call leaves the ball still, while the StateGather_Begin call shows a
			// running effect.
			if(isNew)
			{
				for(int i = 0; i < BRAVE_EFFECT.Length; ++i)
				{
					// ブレイブボールのエフェクトだという都合上、
					// このままループすると画面上でボールがくるくるするので、
					// とりあえずここで再生をストップさせておく.
					if(effectName == BRAVE_EFFECT[i])
					{
						m_Effect.Stop();
						break;
					}
				}

				m_CreatedEffectList.Add(effectName);
			}
		}

		// 新しいエフェクトかどうか.
		public bool CheckNewEffect(string effectName)
		{
			// A linear search over the names recorded so far. Names are only appended when new, so
			// the list holds no duplicates.
			for(int i = 0; i < m_CreatedEffectList.Count; ++i)
			{
				if(m_CreatedEffectList[i] == effectName)
				{
					return false;
				}
			}

			return true;
		}

		// 解放.
		public void Release()
		{
			if(m_Root != null)
			{
				// Destroying the root also destroys its child objects, including any effect
				// parented under it.
				GameObject.DestroyImmediate(m_Root);
			}

			if(m_Effect != null)
			{
				// The effect is hidden first, then stopped.
				m_Effect.DrawDisable();
				m_Effect.Stop();
			}
		}
	}

	//==========================================
	// 変数.
	//==========================================
	// 仮.
	private GachaType m_Type = GachaType.ORB;

	// 中心にせり出て来るクリスタル.
	private GameObject m_LargeCrystal = null;

	// 作る方のクリスタル.
	private GameObject m_Crystal = null;

	// シェイカー.
	private sysShaker m_Shaker = null;

	//--------------------------------
	private Type m_CrystalType = Type.NORMAL;
	//--------------------------------

	private appUIButtonContainer m_BtnContainer = null;
	/// <summary>
	/// Drives the panel's open and close animations. Group 3 of its tween list is replayed in the
	/// operation step.
	/// </summary>
	private appUiOpenCloseController m_OpenClose = null;

	/// <summary>
	/// The idle animation on the large crystal root, advanced every frame by Update.
	/// </summary>
	private sysAnimation m_StayAnim = null;

	// クリスタルが落ちてくるアニメ再生用.
	private sysAnimation m_DropAnim = null;

	//--------------------------------

	private GameObject m_GatherOrbs = null;
	/// <summary>
	/// The gather step moves on only once this animation reports its end.
	/// </summary>
	private sysAnimation m_GatherAnim = null;

	//--------------------------------

	private sysEffect[] m_GatherEffects = new sysEffect[0];

	//--------------------------------

	// ブレイブボール用.
	private EffectiveObject m_BraveBall = null;
	/// <summary>
	/// Index into BRAVE_EFFECT: 0 by default, 1 when BRAVE_GOLD is set, 2 when BRAVE_RAINBOW is
	/// set.
	/// </summary>
	private int m_BraveBallLv = 0;

	//--------------------------------

	// 中心クリスタル用のエフェクト.
	private sysEffect m_LargeCrystalEffect = null;

	//--------------------------------

	// ピースの数.
	private int m_CrystalPieceNum = 0;
	/// <summary>
	/// Counts the crystal-appear sound effects already played during the drop animation. It never
	/// exceeds m_CrystalPieceNum.
	/// </summary>
	private int m_CrystalPieceSeCnt = 0;

	//--------------------------------

	// ピース用のオブジェクト.
	private EffectiveObject[] m_Pieces = new EffectiveObject[0];

	//--------------------------------

	// 操作を促すメッセージ.
	private GameObject m_Operation = null;

	/// <summary>
	/// Pulled results, captured in the constructor. When null, no flags are rolled and no pieces
	/// are created.
	/// </summary>
	private appPlayerPrefs.GachaResult m_Gets = null;
	/// <summary>
	/// OR of the FixDirection bits rolled in Initialize. It is read there to pick the crystal type
	/// and ball level, and again in StateShot_Begin to decide the voice.
	/// </summary>
	private int m_FixDirFlg = 0;

	//--------------------------------

	//~移動
	private Vector3 m_StartPos = Vector3.zero;

	// LargeCrystal用のスケールの速度.
	private float LerpRateCrystal
	{
		// The per-frame fraction used in the fall step. It is multiplied by a 0–1 time ramp, so
		// the crystal starts slowly.
		get{ return 0.06f; }
	}

	//~Camera

	private appHomeCamera m_Camera = null;
	private GameObject m_CameraTarget = null;

	// カメラ移動用のスケールの速度.
	private float LerpRateCamera
	{
		// Used for the camera in the shot step, where it is multiplied by elapsed seconds without
		// clamping.
		get{ return 0.06f; }
	}

	//~Brave

	// ブレイブボール用のスケールの速度.
	private float LerpRateBraveBall
	{
		// In the shot step, this times the elapsed seconds gives the Lerp factor, e.g. 0.5 after 5
		// s. Vector3.Lerp clamps the factor at 1, so after 10 s the ball lands on the target in
		// one frame.
		get{ return 0.1f; }
	}

	// カメラやオブジェクトを移動し終える位置にしておくもの.
	private Vector3 m_AnimFinishPoint = Vector3.zero;

	// カメラやオブジェクトを移動し終える距離.
	private float m_AnimFinishDistance = 0;

	//--------------------------------

	private sysAssetLoader.LoadedInfo m_LoadedInfo = null;

	/// <summary>
	/// Set by SetMaintenance and forwarded to the result view when this view ends.
	/// </summary>
	private bool m_IsReceivedMaintenance = false;

	//==========================================
	// メソッド.
	//==========================================
	/*
	 * コンストラクタ.
	 * @param	isDebug		デバッグかどうか.
	 */
	public appHomeGachaDirectionView(string id, GachaType type, bool isDebug)
		: base(id) 
	{
		// The gacha type indexes GATHER_MODEL: ORB uses item_orb_fbx and FRIEND_POINT uses
		// item_friendorb_fbx.
		m_Type = type;

		// Captured here; both Initialize and Setup read this field.
		m_Gets = appPlayerPrefs.gachaGets;
	}

	//--------------------------------

	// 初期化.
	public override void Initialize(sysViewController controller)
	{
		// The base is initialised first because m_State and touchEvent are used right after.
		base.Initialize(controller);

		//--------------------------------

		touchEvent.Initialize((int)TouchEvent.MAX);

		//--------------------------------

		// 通常状態.
		m_State.AddState(
			"fall", 
			new sysStateMachine.StateMethod(this.StateFall_Begin), 
			new sysStateMachine.StateMethod(this.StateFall_Main), 
			new sysStateMachine.StateMethod(this.StateFall_End));

		// States without an end method pass null. States are registered by name so RequestState
		// can chain them, e.g. fall → camRet → gather.
		m_State.AddState(
			"camRet", 
			new sysStateMachine.StateMethod(this.StateCameraReturn_Begin), 
			new sysStateMachine.StateMethod(this.StateCameraReturn_Main), 
			null);

		m_State.AddState(
			"gather", 
			new sysStateMachine.StateMethod(this.StateGather_Begin), 
			new sysStateMachine.StateMethod(this.StateGather_Main), 
			null);

		m_State.AddState(
			"operation", 
			new sysStateMachine.StateMethod(this.StateOperation_Begin), 
			new sysStateMachine.StateMethod(this.StateOperation_Main), 
			null);

		m_State.AddState(
			"shot", 
			new sysStateMachine.StateMethod(this.StateShot_Begin), 
			new sysStateMachine.StateMethod(this.StateShot_Main), 
			null);


		// dirStart needs only a begin method because it requests dirRun immediately.
		m_State.AddState(
			"dirStart", 
			new sysStateMachine.StateMethod(this.StateDirectionStart_Begin), 
			null,
			null);

		m_State.AddState(
			"dirRun", 
			new sysStateMachine.StateMethod(this.StateDirectionRun_Begin), 
			new sysStateMachine.StateMethod(this.StateDirectionRun_Main), 
			null);

		m_State.AddState(
			"dirEnd", 
			new sysStateMachine.StateMethod(this.StateDirectionEnd_Begin), 
			null,
			null);

		//--------------------------------

		if(m_Gets != null)
		{
			// 結果の中身.
			appPlayerPrefs.GachaResult.Data[] gets = m_Gets.getDatas;

			// The flags are rolled fresh on each Initialize. Only character results whose
			// character data can be found take part; items never set flags.
			m_FixDirFlg = 0;

			for(int i = 0; gets != null && i < gets.Length; ++i)
			{
				// 初期化.
				appNetworkElement.DataChara dataChara;

				// キャラデータがあるかどうか.
				if(gets[i].IsChar && appPlayerPrefs.TryGetCharaData(gets[i].charDataId, out dataChara))
				{
					// レアリティを取得.
					int rarity = dataChara.param.GetRarity();

					// 確率.
					if(rarity >= 5)
					{
						// 50%.
						bool f = (UnityEngine.Random.Range(0, 100) < 50);

						// Each rarity-5 character has a 50% chance to OR in one random entry of
						// FIX_DIRECTION_TABLE. Random.Range with int bounds excludes the maximum,
						// so the index is 0..2. For example, two successful rarity-5 rolls could
						// set CRYSTAL_RAINBOW and VOICE, giving 17.
						if(f)
						{
							// 順番を固定化するフラグテーブルからランダムに選ぶ.
							FixDirection value = FIX_DIRECTION_TABLE[UnityEngine.Random.Range(0, FIX_DIRECTION_TABLE.Length)];

							// フラグを立てておく.
							m_FixDirFlg |= (int)value;
						}
					}

					else if(rarity >= 4)
					{
						// フラググループが空ならスキップ.
						if(FIX_DIRECTION_GROUP == null || FIX_DIRECTION_GROUP.Length <= 0)
						{
							// With an empty group, rarity-4 results do nothing.
							continue;
						}

						// 1番目の要素フラグが立っていればスキップ.
						if((m_FixDirFlg & (int)FIX_DIRECTION_GROUP[0]) == (int)FIX_DIRECTION_GROUP[0])
						{
							// Once CRYSTAL_GOLD is set, further rarity-4 characters do not roll,
							// so the group keeps rolling only until it first succeeds.
							continue;
						}

						// 50%.
						bool f = UnityEngine.Random.Range(0, 100) < 50;

						// On success every flag in the group is set together, so the gold crystal
						// and the gold ball always appear as a pair.
						if(f)
						{
							// フラググループをすべて立てておく.
							for(int j = 0; FIX_DIRECTION_GROUP != null && j < FIX_DIRECTION_GROUP.Length; ++j)
							{
								// フラグを立てておく.
								m_FixDirFlg |= (int)(FIX_DIRECTION_GROUP[j]);
							}
						}
					}
				}
			}
		}

		//--------------------------------

		// 虹.
		if((m_FixDirFlg & (int)(FixDirection.CRYSTAL_RAINBOW)) == (int)(FixDirection.CRYSTAL_RAINBOW))
		{
			// Rainbow takes precedence when both crystal flags are set.
			m_CrystalType = Type.RAINBOW;
		}
		// 金.
		else if((m_FixDirFlg & (int)(FixDirection.CRYSTAL_GOLD)) == (int)(FixDirection.CRYSTAL_GOLD))
		{
			m_CrystalType = Type.GOLD;
		}
	
		// ブレイブボール:虹.
		if((m_FixDirFlg & (int)(FixDirection.BRAVE_RAINBOW)) == (int)(FixDirection.BRAVE_RAINBOW))
		{
			// Without either brave flag the level stays 0.
			m_BraveBallLv = 2;
		}
		// ブレイブボール:金.
		else if((m_FixDirFlg & (int)(FixDirection.BRAVE_GOLD)) == (int)(FixDirection.BRAVE_GOLD))
		{
			m_BraveBallLv = 1;
		}
	}

	/* セットアップ.
	*/
	private void Setup()
	{
		// ガチャルートオブジェクトを探す.
		GameObject root = GameObject.Find("gacha");

		// 引数のオーブが有効か.
		if(m_LargeCrystal != null && m_Crystal != null && m_Gets != null) 
		{
			// 引いた時に出るもの.
			appPlayerPrefs.GachaResult.Data[] gets = m_Gets.getDatas;

			// ピース用を複製.
			m_Pieces = new EffectiveObject[gets.Length];
			// The piece count equals the result count and also caps the appear sounds; gets must
			// be non-null at this point.
			m_CrystalPieceNum = gets.Length;

			// ピース１枚の場合.
			if(gets.Length == 1)
			{
				// A single result uses the Slot06 connector rather than Slot01.
				GameObject piece = GameObject.Instantiate(m_Crystal);

				if(piece != null)
				{
					// ルートオブジェクトを探す.
					GameObject slotRoot = NGUIUtil.FindChildAll(m_LargeCrystal, "Slot06" ,true);
					if(slotRoot != null)
					{
						// スロットに接続.
						piece.name = "CrystalPiece" + (1).ToString("00");
							
						// 親子付け.
						piece.transform.parent = slotRoot.transform;

						// 値をクリア.
						piece.transform.localPosition = Vector3.zero;
						piece.transform.localRotation = Quaternion.identity;
						piece.transform.localScale = Vector3.one;
					}

					// ピースにするのを決めたカラーを持つオブジェクトを取得.
					Type type = this.GetCrystalType(gets[0]);

					// 全部解析して情報が一致するディスプレイを表示.
					for(int j = 0; j < (int)Type.MAX; j++)
					{
						// 子要素を取得.
						GameObject obj = NGUIUtil.FindChildAll(piece, "S_Crystal" + (j + 1).ToString());

						// 取得したオブジェクトの表示状態を一致するかどうかで変更する.
						if(obj != null)
						{
							// Only the S_Crystal child whose index matches the type stays visible;
							// e.g. GOLD (1) leaves S_Crystal2 on.
							obj.SetActive(j == (int)type);
						}
					}

					// Pieces stay hidden until StateDirectionStart_Begin activates them.
					piece.SetActive(false);

					// リストにコピー先を格納.
					m_Pieces[0] = new EffectiveObject(piece);
					// Stored so the burst step can pick PIECE_EFFECT by the same type.
					m_Pieces[0].Value = (int)type;
				}
			}
			// 複数の場合.
			else
			{
				// Results map to Slot01, Slot02 and so on; e.g. ten results fill Slot01..Slot10
				// with pieces named CrystalPiece01..CrystalPiece10.
				for(int i = 0; i < gets.Length; i++)
				{
					GameObject piece = GameObject.Instantiate(m_Crystal);

					if(piece == null)
					{
						// A failed Instantiate leaves that m_Pieces entry null.
						continue;
					}

					// ルートオブジェクトを探す.
					GameObject slotRoot = NGUIUtil.FindChildAll(m_LargeCrystal, "Slot" + (i + 1).ToString("00") ,true);
					// When the slot is missing, the piece keeps its instantiated transform and
					// stays unparented.
					if(slotRoot != null)
					{
						// スロットに接続.
						piece.name = "CrystalPiece" + (i + 1).ToString("00");
							
						// 親子付け.
						piece.transform.parent = slotRoot.transform;

						// 値をクリア.
						piece.transform.localPosition = Vector3.zero;
						piece.transform.localRotation = Quaternion.identity;
						piece.transform.localScale = Vector3.one;
					}

					// ピースにするのを決めたカラーを持つオブジェクトを取得.
					Type type = this.GetCrystalType(gets[i]);

					// 全部解析して情報が一致するディスプレイを表示.
					for(int j = 0; j < (int)Type.MAX; j++)
					{
						// 子要素を取得.
						GameObject obj = NGUIUtil.FindChildAll(piece, "S_Crystal" + (j + 1).ToString());

						// 取得したオブジェクトの表示状態を一致するかどうかで変更する.
						if(obj != null)
						{
							obj.SetActive(j == (int)type);
						}
					}

					piece.SetActive(false);

					// リストにコピー先を格納.
					m_Pieces[i] = new EffectiveObject(piece);
					m_Pieces[i].Value = (int)type;
				}
			}

		} 

		//~Brave.

		// ブレイブボールを生成する.
		GameObject braveBall = new GameObject();
		// The ball is an empty holder; its visuals come from the BRAVE_EFFECT created under it.
		if(braveBall != null)
		{
			// ブレイブボールを作る基準となるもの.
			GameObject baseObj = NGUIUtil.FindChildAll(root, "shotCrystal" ,true);

			// Without shotCrystal, the ball stays at the scene root with its default transform.
			if(baseObj != null)
			{
				// ルートオブジェクトを探す.
				GameObject slotRoot = NGUIUtil.FindChildAll(m_BtnContainer.RootObject, "ShotStartPoint" ,true);

				// スロットに接続.
				if(slotRoot != null)
				{
					// 表示座標を取得.
					Vector3 pos = baseObj.transform.position;
					// Moves the UI ShotStartPoint to the left edge of the base screen width, e.g.
					// -640 for a width of 1280.
					Vector3 pos2 = slotRoot.transform.localPosition;

					// NGUI座標を変換.
					pos2.x = -(UIScreenSizeAdjust.baseScreenSize.x * 0.5f);
					slotRoot.transform.localPosition = pos2;

					//--------------------------------

					// 初期値設定.
					float orthographicSize = 1.0f;
					// Fallback values used when either camera is missing: a scale of 1 and no
					// vertical camera offset.
					float gameObjBaseCameraY = 0;

					// カメラオブジェクトが取得できたら.
					Camera gameObjBaseCamera = m_BtnContainer.RootObject.GetComponentInParent<Camera>();
					// The UI camera is looked up above the UI root, and Camera.main supplies the
					// home camera's size and height.
					if(gameObjBaseCamera != null && Camera.main != null)
					{
						// ワールド座標を取得.
						pos2 = slotRoot.transform.position;

						//--------------------------------

						// NGUIのカメラの設定値を取得.
						orthographicSize = Camera.main.orthographicSize * (UIScreenSizeAdjust.sclRatio * 0.08f) / gameObjBaseCamera.orthographicSize;

						// ホームのカメラの座標を取得.
						gameObjBaseCameraY = Camera.main.transform.position.y;
					}

					// イコール処理.
					pos.x = pos2.x * orthographicSize * UIScreenSizeAdjust.sclRatio * UIScreenSizeAdjust.sclRatio;
					// Converts the UI point into world space using the ratio and scale factors
					// above, then moves shotCrystal there so the ball starts from that point.
					pos.y = pos2.y * orthographicSize + gameObjBaseCameraY * (UIScreenSizeAdjust.sclRatio * 0.9f);

					// 表示座標の更新.
					baseObj.transform.position = pos;
				}

				//--------------------------------

				// 名前を変更.
				braveBall.transform.name = "BraveBall";

				// 親の子に設定.
				braveBall.transform.parent = baseObj.transform;

				// 値をクリア.
				braveBall.transform.localPosition = Vector3.zero;
				braveBall.transform.localRotation = Quaternion.identity;
				// Parenting with zeroed local values places the ball exactly on shotCrystal.
				braveBall.transform.localScale = Vector3.one;
			}

			m_BraveBall = new EffectiveObject(braveBall);
		}

		//--------------------------------

		// クリスタルルートが有効か.
		if(m_LargeCrystal != null)
		{
			// 演出
			Animation animation = m_LargeCrystal.GetComponent<Animation>();
			if (animation != null) {
				// The idle animation sits on the crystal root itself; the drop animation below
				// lives on a separate child named Synthesis.
				m_StayAnim = new sysAnimation(animation);
			}


			// クリスタルの降りてくるアニメを探す.
			animation = NGUIUtil.FindChildComponentAll<Animation>(m_LargeCrystal, "Synthesis", true);
			if(animation != null)
			{
				m_DropAnim = new sysAnimation(animation);
			}

			// シェイカーを作成する.
			m_Shaker = new sysShaker();
			// The shaker is created only when a large crystal exists, and the dirRun step uses it.
			m_Shaker.Initialize();
		}

		// Searched inside the UI container, so m_BtnContainer must be set before Setup runs.
		m_Operation = NGUIUtil.FindChildAll(m_BtnContainer.RootObject, "OperationMessage",true);

		//--------------------------------

		m_Camera = appHomeParams.Instance.HomeCamera;
		// The camera target comes from the gacha scene root; the fall and shot steps move the
		// camera toward it.
		m_CameraTarget = NGUIUtil.FindChildAll(root, "cameraTarget", true);

		//--------------------------------

		// オペレーションメッセージは非表示にしておく.
		if(m_Operation != null)
		{
			m_Operation.SetActive(false);
		}
	}

	/* イベントを紐付ける */
	private void BindEvents()
	{
	}

	// 解放.
	public override void Release()
	{
		// ピースを開放.
		for(int i = 0; m_Pieces != null && i < m_Pieces.Length; ++i)
		{
			if(m_Pieces[i] != null)
			{
				// Piece roots are destroyed here, before the large crystal whose slots they are
				// parented to.
				m_Pieces[i].Release();
			}
		}

		if(m_LargeCrystal != null)
		{
			// 解放する.
			GameObject.DestroyImmediate(m_LargeCrystal);
			m_LargeCrystal = null;
		}

		// エフェクトを解放.
		if(m_LargeCrystalEffect != null)
		{
			// エフェクトを停止させる.
			m_LargeCrystalEffect.Stop();
			m_LargeCrystalEffect = null;
		}

		// ピースのテンプレートへの参照を外す.
		if(m_Crystal != null)
		{
			// m_Crystal is the loaded template, not an instance, so the reference is only cleared,
			// not destroyed.
			m_Crystal = null;
		}

		// 集まる方のクリスタルを開放.
		if(m_GatherOrbs != null)
		{
			GameObject.DestroyImmediate(m_GatherOrbs);
			m_GatherOrbs = null;
		}

		// 集まるエフェクトを解放.
		if(m_GatherEffects != null)
		{
			// Entries are null where a connector "item_orb_N" was not found, and this loop skips
			// those entries.
			foreach(sysEffect effect in m_GatherEffects)
			{
				if(effect == null)
				{
					continue;
				}

				// 描画しなくする.
				effect.DrawDisable();

				// 停止する.
				effect.Stop();
			}
		}

		if(m_BraveBall != null)
		{
			// 解放する.
			m_BraveBall.Release();
		}

		// 解放する.
		if(m_BtnContainer != null)
		{
			m_BtnContainer.Release();
		}

		if(m_Camera != null)
		{
			// Restores the home camera that the fall and shot steps moved.
			m_Camera.Reset();
		}

		base.Release();
	}

	//============================================================
	//-------------------------------------
	// 毎フレームの更新処理.
	//-------------------------------------
	public override void Update()
	{
		// Runs every frame in every state, so piece and ball animations advance even while the
		// pieces are hidden.
		base.Update();

		// ピースを更新する.
		for(int i = 0; m_Pieces != null && i < m_Pieces.Length; ++i)
		{
			m_Pieces[i].Update();
		}

		if(m_BraveBall != null)
		{
			// 常に回る.
			m_BraveBall.Update();
		}

		if(m_StayAnim != null)
		{
			// 更新.
			m_StayAnim.Update();
		}
	}

	//============================================================
	// メンテナンスを通知.
	public void SetMaintenance()
	{
		// Only records the flag; it takes effect when dirEnd builds the result view.
		m_IsReceivedMaintenance = true;
	}

	//============================================================
	// ステート.
	//============================================================
	//-------------------------------------
	// 通常シーンのロード.
	//-------------------------------------
	protected override void StateLoad_Begin(sysStateMachine state)
	{
		// 開く直前に閉じる入力取っている所を閉じる.
		{
			// appCommonMenuを取得.
			appCommonMenuView commonMenu = appCommonMenuView.GetCommonMenuView();

			// The common menu, home background and home characters are hidden before loading; the
			// end step reopens the menu and the background.
			if(commonMenu != null)
			{
				// 閉じる.
				commonMenu.CloseUI();
			}

			// 開く直前に閉じる入力取っている所を閉じる.
			{
				// ホームを取得.
				appHomeMainView homeMain = appHomeMainView.GetHomeMainView();

				if(homeMain != null)
				{
					// 表示を解除.
					homeMain.SetBackgroundActive(false);
				}
			}
			// 非表示にする.
			if(appHomeCharaManager.HasInstance)
			{
				appHomeChara[] objAry = appHomeCharaManager.instance.GetList().ToArray();
				for(int i = 0; objAry != null && i < objAry.Length; i++)
				{
					objAry[i].SetDisp(false);
				}
			}
		}

		// ロードするものを設定.
		m_Requests.Add("gacha", appAsset.loader.Load(true, this.PATH));
		// Two requests: the gacha bundle path and the built-in UI prefab. StateLoad_End reads them
		// back by these keys.
		m_Requests.Add("gachaDir", appAsset.loader.LoadBuiltin(true, "Prefabs/UI/Gacha/" + UI_PREFAB));
	}

	//-------------------------------------
	// ロード.
	//-------------------------------------
	protected override void StateLoad_Main(sysStateMachine state)
	{
		// ロードが完了したかどうか.
		if(m_Requests.IsLoaded()) 
		{
			// 次のステートへ.
			state.RequestState("idle");
		}
	}

	//-------------------------------------
	// 参照の取得.
	//-------------------------------------
	protected override void StateLoad_End(sysStateMachine state)
	{
		// キャッシュを作る.
		m_LoadedInfo = m_Requests.GetLoadedInfo("gacha");

		// Without the bundle there is no large crystal and no piece template, so Setup creates no
		// pieces and the fall step jumps to gather.
		if (m_LoadedInfo != null) {
			// メインモデルを作成する.
			{
				// リソースを取得.
				GameObject template = appAsset.loader.LoadObject<GameObject>(m_LoadedInfo, this.MAIN_MODEL[(int)m_CrystalType]);

				if(template != null)
				{
					// The model follows m_CrystalType from Initialize, so the flag roll must
					// finish before loading ends.
					GameObject model = GameObject.Instantiate(template); 

					// クリスタルルート.
					if(model != null)
					{
						GameObject root = GameObject.Find("largeCrystal");

						if(root != null)
						{
							// Parented under the scene's largeCrystal object and started
							// FALL_START_HEIGHT (5) units up; the fall step sets this height
							// again.
							model.transform.parent = root.transform;

							// クリスタルを少し上から降らせる.
							model.transform.localPosition = Vector3.up * FALL_START_HEIGHT;

							// 値をクリア.
							model.transform.localScale = Vector3.one;
							model.transform.localRotation = Quaternion.identity;
						}

						// クリスタルにエフェクトをつける.
						m_LargeCrystalEffect = appEffectFactory.Create(CRYSTAL_EFFECT[(int)m_CrystalType], model.transform, true, false);

						// The effect is attached even when no largeCrystal object exists; the
						// model then stays at the scene root.
						m_LargeCrystal = model;
					}
				}

				// ガチャクリスタルのピース用も取得しておく.
				template = appAsset.loader.LoadObject<GameObject>(m_LoadedInfo, this.PIECE_MODEL);

				if(template != null)
				{
					// Kept as a template; Setup clones it once per result.
					m_Crystal = template;
				}
			}
		}

		// UIコンテナ取得.
		{
			// リクエスト情報.
			sysAssetLoader.RequestInfo info = m_Requests.Get("gachaDir");

			if(info != null)
			{
				// The container is named by this view's id.
				m_BtnContainer = appUIUtil.SetupButtonContainer(info, this.GetId());

				// オープン・クローズ制御.
				m_OpenClose = new appUiOpenCloseController();
				m_OpenClose.Initialize(m_BtnContainer.RootObject);
			}
		}
		// 初期化.
		Setup();

		// イベント紐付け.
		BindEvents();
		
		// エフェクトを作成.
		if(m_BraveBall != null && m_BraveBall.CheckNewEffect(BRAVE_EFFECT[m_BraveBallLv]))
		{
			// Runs only when this effect name has never been created. On the first gacha the ball
			// gets its effect here and it is stopped at once; in later runs the effect appears
			// only in the gather step.
			m_BraveBall.CreateEffect(BRAVE_EFFECT[m_BraveBallLv]);
		}
	}

	//-------------------------------------
	// 通常状態への遷移開始.
	//-------------------------------------
	protected override void StateOpen_Begin(sysStateMachine state)
	{
		// UIの有効化.
		m_BtnContainer.RootObject.SetActive(true);
		// The open state waits for m_OpenClose.IsOpened before requesting main.
		m_OpenClose.Open();
		
		// ライトの設定に対応.
		appHomeScene homeScene = sysSceneManager.instance.current as appHomeScene;
		if(homeScene != null)
		{
			homeScene.SettingCamera();
		}
	}

	//-------------------------------------
	// 通常状態への遷移更新.
	//-------------------------------------
	protected override void StateOpen_Main(sysStateMachine state)
	{
		if(m_OpenClose.IsOpened)
		{
			state.RequestState("main");
		}
	}

	//-------------------------------------
	// 通常状態への遷移終了.
	//-------------------------------------
	protected override void StateOpen_End(sysStateMachine state)
	{
		m_OpenEnd = true;
	}

	//-------------------------------------
	// スタート開始.
	//-------------------------------------
	protected override void StateMain_Begin(sysStateMachine state)
	{
		// The main state only forwards to the fall step.
		state.RequestState("fall");
	}

	//-------------------------------------
	// 通常状態からの終了開始.
	//-------------------------------------
	protected override void StateClose_Begin(sysStateMachine state)
	{
		// Window閉じ始める.
		m_OpenClose.Close();
	}

	//-------------------------------------
	// 通常状態からの終了更新.
	//-------------------------------------
	protected override void StateClose_Main(sysStateMachine state)
	{
		// 閉じアニメが終了したタイミングで次へ.
		if(m_OpenClose.IsClosed)
		{
			state.RequestState("idle");
		}
	}

	//-------------------------------------
	// 通常状態からの終了終了.
	//-------------------------------------
	protected override void StateClose_End(sysStateMachine state)
	{
		// UIの非表示化.
		m_BtnContainer.RootObject.SetActive(false);

		m_CloseEnd = true;

		//---

		// appCommonMenuを取得.
		appCommonMenuView commonMenu = appCommonMenuView.GetCommonMenuView();

		if(commonMenu != null)
		{
			// ホームの背景を設定.
			commonMenu.SetHomeMainBg();
		}
	}

	//============================================================
	// クリスタルが降りてくる演出.
	//============================================================
	// 開始.
	private void StateFall_Begin(sysStateMachine state)
	{
		// クリスタルがない場合.
		if(m_LargeCrystal == null)
		{
			// 集まる演出に飛ばす.
			state.RequestState("gather");
			// With no large crystal, the fall and camera-return steps are skipped.
			return;
		}

		// SE
		appSoundManager.instance.PlaySE("gachaCrstlPillar");

		// クリスタルを少し上から降らせる.
		m_LargeCrystal.transform.localPosition = Vector3.up * FALL_START_HEIGHT;

		// The finish point is 98% of the way down, 0.1 above the rest position, so the finish
		// distance is 0.1.
		m_AnimFinishPoint = Vector3.Lerp(Vector3.up * FALL_START_HEIGHT, Vector3.zero, 0.98f);
		m_AnimFinishDistance = Mathf.Abs(Vector3.Distance(m_AnimFinishPoint, Vector3.zero));

		// カメラをターゲットの位置へ移動.
		m_Camera.RequestMoveLerp(m_CameraTarget.transform.position, this.LerpRateCamera, m_AnimFinishDistance);
	}

	// 更新.
	private void StateFall_Main(sysStateMachine state)
	{
		// クリスタルがない場合.
		if(m_LargeCrystal == null)
		{
			// 集まる演出に飛ばす.
			state.RequestState("gather");
			return;
		}

		// Lerpの値を調整する.
		float pos = Mathf.Clamp01(state.time / 1.0f);

		// 終了しているかどうか.
		bool isEnd = false;

		//--------------------------------

		// 指定場所へ線形補間で移動し終わるまで.
		#region 移動

		// ワールド座標系.
		Vector3 p1 = m_LargeCrystal.transform.localPosition;
		// Each frame covers LerpRateCrystal × min(time, 1) of the remaining distance. After the
		// first second that is 6% per frame, so from 5 units it takes about 64 frames to get
		// within 0.1.
		Vector3 t = Vector3.Lerp(p1, Vector3.zero, this.LerpRateCrystal * pos);
		// 座標を変更.
		m_LargeCrystal.transform.localPosition = t;

		// 座標と目標値の距離を求める.
		float dis = Mathf.Abs(Vector3.Distance(m_LargeCrystal.transform.localPosition, Vector3.zero));

		// 指定時間に達したら目標値固定する.
		if(dis <= m_AnimFinishDistance)
		{
			isEnd = true;
		}

		#endregion

		//--------------------------------

		// ステップ0の終了条件から最低限の秒数.
		if(isEnd && state.time >= 3.0f)
		{
			// Also requires 3 seconds in this state, so a fast approach still waits.
			state.RequestState("camRet");
		}
	}

	// 終了.
	private void StateFall_End(sysStateMachine state)
	{
	}

	//============================================================
	// カメラを戻す演出.
	//============================================================
	// 開始.
	private void StateCameraReturn_Begin(sysStateMachine state)
	{
		// Moves the camera back to its initial position, passing 1.0 as the second argument.
		if(m_Camera != null)
		{
			// 目標値へ移動.
			m_Camera.RequestMoveStreight(m_Camera.InitPos, 1.0f);
		}
	}

	// 更新.
	private void StateCameraReturn_Main(sysStateMachine state)
	{
		if(m_Camera == null || m_CameraTarget == null)
		{
			// 処理を中断し、次へ.
			state.RequestState("gather");
			// A missing camera or target skips straight to gather.
			return;
		}

		// カメラが停止状態かどうか.
		if(m_Camera != null && m_Camera.IsMoveState == false)
		{
			// 次の演出へ.
			state.RequestState("gather");
			// Advances once the camera reports it has stopped moving.
			return;
		}
	}

	//============================================================
	// ガチャオーブが集まる演出.
	//============================================================
	// 開始.
	private void StateGather_Begin(sysStateMachine state)
	{
		//--------------------------------
		// ガチャオーブを作成(演出用専用のアニメーションが入ったオーブ).
		{
			// The gather model and its orb effects depend on the bundle; the ball effect below is
			// created either way.
			if (m_LoadedInfo != null) {
				// 引数のオーブに応じて演出が変わる.
				GameObject template = appAsset.loader.LoadObject<GameObject>(m_LoadedInfo, this.GATHER_MODEL[(int)m_Type]);

				if(template != null)
				{
					GameObject model = GameObject.Instantiate(template); 
						
					// メインオーブ.
					if(model != null)
					{
						// 中心球を探す.
						GameObject root = GameObject.Find("shotCrystal");

						if(root != null)
						{
							model.transform.parent = root.transform;

							// 値をクリア.
							model.transform.localPosition = Vector3.zero;
							model.transform.localScale = Vector3.one;
							model.transform.localRotation = Quaternion.identity;
						}

						// アニメ
						{
							Animation animation = model.GetComponent<Animation>();
							if (animation != null) {
								m_GatherAnim = new sysAnimation(animation);
							}
						}
						m_GatherOrbs = model;

						//--------------------------------

						if(m_GatherOrbs != null && m_Crystal != null)
						{
							// エフェクトを作成.
							{
								// Fixed five slots for connectors item_orb_1..item_orb_5; a
								// missing connector leaves its entry null.
								m_GatherEffects = new sysEffect[5];

								for(int i = 0; i < m_GatherEffects.Length; ++i)
								{
									// オーブ用の接続オブジェクトの名前を構成.
									string name = "item_orb_" + (i + 1).ToString();

									// オーブ用の接続オブジェクトを取得.
									GameObject connector = NGUIUtil.FindChildAll(m_GatherOrbs, name);

									if(connector != null)
									{
										// あつまるオーブにつけるエフェクト.
										m_GatherEffects[i] = appEffectFactory.Create(this.ORB_EFFECT, connector.transform, true, true);
									}
								}
							}
						}
					}
				}
			}

			//----------
			// エフェクトを作成.
			{
				// Creates the ball's effect again under the same root. The name is already
				// recorded, so this effect is not stopped and the ball shows it running.
				m_BraveBall.CreateEffect(BRAVE_EFFECT[m_BraveBallLv]);
			}
		}
	}

	// 更新.
	private void StateGather_Main(sysStateMachine state)
	{
		// 集まっていく.
		if(m_GatherAnim != null)
		{
			// The gather animation is advanced here rather than in Update.
			m_GatherAnim.Update();

			// アニメが終了したら.
			if(m_GatherAnim.IsEnd())
			{
				// エフェクトを消す処理.
				{
					for(int i = 0; m_GatherEffects != null && i < m_GatherEffects.Length; ++i)
					{
						// Null entries from missing connectors are skipped here.
						if(m_GatherEffects[i] != null)
						{
							// The orb lights stop, a burst plays at the orb position, and the
							// operation step starts.
							m_GatherEffects[i].Stop();
						}
					}

					// エフェクトを作成.
					appEffectFactory.Create(this.GATHER_EFFECT, m_GatherOrbs.transform.position);
					appSoundManager.instance.PlaySE("gachaOrbSet");
				}

				// 操作を促す演出へ.
				state.RequestState("operation");
			}
		}
	}

	//============================================================
	// オペレーション開始.
	//============================================================
	// 開始.
	private void StateOperation_Begin(sysStateMachine state)
	{
		// トゥイーングループを再生.
		NGUITweenList.Group group =  m_OpenClose.TweenList.GetGroup(3);
		if(group != null)
		{
			// Plays tween group 3 forward.
			group.Play(true);
		}

		// 操作を促すメッセージを表示.
		if(m_Operation != null)
		{
			// The message and gyro input are both switched off again once the shot begins.
			m_Operation.SetActive(true);
		}

		// 入力取得可能化.
		sysInputManager.EnableGyro();
	}

	// 更新.
	/* ガチャの決定入力を促す演出. */
	private void StateOperation_Main(sysStateMachine state)
	{
		// 押されたら中断する.
		if(sysInputManager.IsTouch() || sysInputManager.IsShake())
		{
			// Either a touch or a shake ends the wait: the orb effects stop, the orbs are
			// destroyed, and gyro input is disabled.
			for(int i = 0; i < m_GatherEffects.Length; ++i)
			{
				if(m_GatherEffects[i] != null)
				{
					m_GatherEffects[i].Stop();
				}
			}
	
			// 集まったオーブを破棄.
			GameObject.Destroy(m_GatherOrbs);

			// 打ち出す演出へ.
			state.RequestState("shot");
		
			// 入力取得を不可能化.
			sysInputManager.DisableGyro();
		}
	}
	
	//============================================================
	// オーブを打ち出す演出のスタート.
	//============================================================
	private void StateShot_Begin(sysStateMachine state)
	{
		if(m_Operation != null)
		{
			m_Operation.SetActive(false);
		}

		// ブレイブボールが無かったら.
		if(m_BraveBall == null || m_LargeCrystal == null)
		{
			// Without the ball or the crystal, the flight is skipped and the pieces burst
			// immediately.
			state.RequestState("dirStart");
			return;
		}

		// 初期値を記録しておく.
		m_StartPos = m_BraveBall.Position;

		// SE
		appSoundManager.instance.PlaySE("genkiFall");

		// 声.
		if((m_FixDirFlg & (int)(FixDirection.VOICE)) == (int)(FixDirection.VOICE))
		{
			appSoundManager.instance.PlayVOICE(this.VOICE_KEY);
		}

		// 指定場所へ線形補間で移動し終わるまで.
		{
			// The finish point lies 93% along the path from the ball's start to the strike point,
			// so the finish distance is 7% of the start distance, e.g. 0.7 for a 10-unit path.
			m_AnimFinishPoint = Vector3.Lerp(m_StartPos, m_LargeCrystal.transform.position + this.STRIKE_OFFSET, 0.93f);
			m_AnimFinishDistance = Mathf.Abs(Vector3.Distance(m_AnimFinishPoint, m_LargeCrystal.transform.position + this.STRIKE_OFFSET));
		}
	}

	/// <summary>
	/// Moves the ball and camera toward their targets each frame until the ball is within the
	/// finish distance, then plays the hit sound and moves to dirStart.
	/// </summary>
	private void StateShot_Main(sysStateMachine state)
	{
		// Lerpの値を調整する.
		float pos = state.time / (1.0f);

		// The factor is the elapsed seconds, unclamped, so the motion speeds up over time.
		Vector3 t = Vector3.zero;

		// ブレイブボール移動.
		if(m_BraveBall != null && m_LargeCrystal != null)
		{
			Vector3 p1 = m_BraveBall.Position;
			// 座標を変更.
			t = Vector3.Lerp(p1, m_LargeCrystal.transform.position + this.STRIKE_OFFSET, this.LerpRateBraveBall * pos);
			m_BraveBall.Position = t;
		}

		// カメラ移動.
		if(m_Camera != null && m_CameraTarget != null)
		{
			// ワールド座標系.
			Vector3 p1 = m_Camera.transform.position;
			// Camera position and rotation move by 0.06 × elapsed seconds of the remaining gap,
			// reaching a full step at about 16.7 s.
			t = Vector3.Lerp(p1, m_CameraTarget.transform.position, this.LerpRateCamera * pos);
			m_Camera.transform.position = t;

			//----------

			// ワールド座標系.
			Quaternion q1 = m_Camera.transform.localRotation;
			Quaternion q = Quaternion.Lerp(q1, m_CameraTarget.transform.localRotation, this.LerpRateCamera * pos);
			m_Camera.transform.localRotation = q;
		}

		// 座標と目標値の距離を求める.
		float dis = Mathf.Abs(Vector3.Distance(m_BraveBall.Position, m_LargeCrystal.transform.position + this.STRIKE_OFFSET));
		
		// 指定時間に達したら目標値固定する.
		if(dis <= m_AnimFinishDistance)
		{
			// SE
			appSoundManager.instance.PlaySE("genkiHitExplo");

			// 次の演出へ.
			state.RequestState("dirStart");
		}
	}

	//============================================================
	// クリスタル割れ演出.
	//============================================================
	private void StateDirectionStart_Begin(sysStateMachine state)
	{
		// クリスタル割れエフェクト.
		if(m_LargeCrystal != null)
		{
			// Both effects spawn at the strike point pushed 3 units back, i.e. the crystal
			// position plus (0, 1.2, -4.2).
			appEffectFactory.Create("UI_Gatha_crystalcrush", m_LargeCrystal.transform.position + STRIKE_OFFSET + Vector3.back * 3.0f);
			appEffectFactory.Create("UI_Gacha_enter_crystal", m_LargeCrystal.transform.position + STRIKE_OFFSET + Vector3.back * 3.0f);
		}

		if(m_BraveBall != null)
		{
			m_BraveBall.Release();
			// The ball is released and cleared; Update and Release both skip a null ball.
			m_BraveBall = null;
		}

		// ピースを出す.
		for(int i = 0; m_Pieces != null && i < m_Pieces.Length; ++i)
		{
			m_Pieces[i].Root.SetActive(true);
			// Each piece appears with the effect for its stored type, e.g. Value 2 uses
			// UI_Gacha_crystallight.
			m_Pieces[i].CreateEffect(this.PIECE_EFFECT[m_Pieces[i].Value]);
		}
		
		// 次のステップ.
		state.RequestState("dirRun");

		// 入力を可能化.
		this.OnInputEnable();
	}

	// クリスタルが降りてくる演出.
	private void StateDirectionRun_Begin(sysStateMachine state)
	{
		// スキップボタンを非活性にしておく演出.
		{
			UIButton btnSkip = m_BtnContainer.GetSearchButton("Btn_Skip");
			// Skip stays disabled until the drop animation ends.
			if(btnSkip != null)
			{
				btnSkip.isEnabled = false;
			}
		}
		
		//--------------------------------

		// 範囲、周期、ランダムの種.
		{
			// シェイクを作成する.
			m_Shaker.Shake(sysShaker.Type.RANDOM, Random.Range(-65535, 65535), 1.0f, new Vector3(0.2f, 0.2f, 0.0f), Vector3.up, 0.995f);
			// Two random shakes, one vertical and one horizontal, each with its own random seed;
			// int Random.Range yields -65535..65534.
			m_Shaker.Shake(sysShaker.Type.RANDOM, Random.Range(-65535, 65535), 1.0f, new Vector3(0.2f, 0.2f, 0.0f), Vector3.left, 0.995f);
		}
	}

	// クリスタルが降りてくる演出.
	private void StateDirectionRun_Main(sysStateMachine state)
	{
		//--------------------------------

		// 設定した値に応じてステップを行う.
		switch((DirectionType)state.proc)
		{
			// state.proc selects the sub-step. The drop and wait steps set it to 1 and 2 and reset
			// state.time, so each sub-step times from zero.
			case DirectionType.DROP_ANIM:
			{
				// 演出を行う処理のステップ.
				StateDirection_DropAnim(state);

				break;
			}
			case DirectionType.WAIT:
			{
				StateDirection_Wait(state);
				break;
			}
			case DirectionType.END:
			{
				// Only the END sub-step leaves this state.
				state.RequestState("dirEnd");
				break;
			}
		}

		// シェイカーを更新する.
		m_Shaker.Update();

		// 変化させる.
		if(m_LargeCrystal != null){
			// 変化させる.
			m_LargeCrystal.transform.localPosition = m_Shaker.offset;
		}
	}

	// 演出を行う処理のステップ.
	private void StateDirection_DropAnim(sysStateMachine state)
	{
		// 演出.
		if(m_DropAnim != null)
		{
			m_DropAnim.Update();

			// SEを再生.
			if(state.time > 0.6f && m_CrystalPieceSeCnt < m_CrystalPieceNum)
			{
				// 擬似コルーチン.
				float time = 0.15f;

				// Plays one sound whenever the elapsed time passes 0.15 × the count. After 0.6 s,
				// counts 0..4 fire on consecutive frames, then one more follows every 0.15 s; with
				// ten pieces the last fires after 1.35 s, provided the animation is still running.
				if(state.time > time * m_CrystalPieceSeCnt)
				{
					// SE
					appSoundManager.instance.PlaySE("gachaCrstlAppear");

					// インクリメント.
					m_CrystalPieceSeCnt ++;
				}
			}

			// 終了したら次へ.
			if(m_DropAnim.IsEnd())
			{
				// インデックスを次へ.
				state.proc = 1;
				// Resetting the time gives the wait step its own 1.5 s.
				state.time = 0.0f;

				// スキップボタンを活性にしておく演出.
				{
					UIButton btnSkip = m_BtnContainer.GetSearchButton("Btn_Skip");
					if(btnSkip != null)
					{
						// Skip becomes available only once the drop animation has ended.
						btnSkip.isEnabled = true;
					}
				}
			}
		}
	}

	// 待機.
	private void StateDirection_Wait(sysStateMachine state)
	{
		if(state.time > 1.5f)
		{
			// インデックスを次へ.
			state.proc = 2;
			// 1.5 s after the drop ends, END requests dirEnd on the next frame.
			state.time = 0.0f;
		}
	}

	// 終了.
	private void StateDirectionEnd_Begin(sysStateMachine state)
	{
		// 入力を不可能化.
		this.OnInputDisable();

		//--------------------------------

		// appCommonMenuを取得.
		appCommonMenuView commonMenu = appCommonMenuView.GetCommonMenuView();

		if(commonMenu != null)
		{
			// 演出中とか演出終了後に必要なUIあり.
			commonMenu.BadgeRefresh();
			// Refreshes badges and reopens the common menu closed during loading.
			commonMenu.OpenUI();
		}

		// 開く直前に開く入力取っている所を開く.
		{
			// ホームを取得.
			appHomeMainView homeMain = appHomeMainView.GetHomeMainView();

			// Restores the home background hidden during loading.
			if(homeMain != null)
			{
				// 表示を戻す.
				homeMain.SetBackgroundActive(true);
			}
		}

		// このビューを取り除く.
		viewController.Pop();

		// GachaResultに変更.
		appHomeGachaResultView resultView = new appHomeGachaResultView("gachaResult");
		if(m_IsReceivedMaintenance)
		{
			resultView.SetMaintenance();
		}
		// This view is popped before the result view is pushed, and the maintenance flag carries
		// over.
		viewController.ClosePush("gachaResult", resultView);
	}

	// 終了.
	private void StateDirectionEnd_Main(sysStateMachine state)
	{
	}

	/*
	 *	クリスタルカラーの取得.
	 * @param	data		結果データ.
	 */
	private Type GetCrystalType(appPlayerPrefs.GachaResult.Data data)
	{
		// 取得できなかった時.
		if(data == null)
		{
			// Any missing data falls back to NORMAL.
			return Type.NORMAL;
		}

		// Stays 0 for results that are neither characters nor items, which maps to NORMAL.
		int rarity = 0;

		// キャラだった時.
		if(data.IsChar)
		{
			// 初期化.
			appNetworkElement.DataChara dataChara;

			// キャラデータが取れなかった時.
			if(appPlayerPrefs.TryGetCharaData(data.charDataId, out dataChara) == false)
			{
				return Type.NORMAL;
			}

			// キャラパラメータ.
			appCharaParam.Data charaData = appCharaParam.GetData(dataChara.char_id);
			// Rarity here comes from appCharaParam by char_id.
			if(charaData == null)
			{
				return Type.NORMAL;
			}

			// レアリティ.
			rarity = charaData.GetRarity();
		}
		// アイテムだった時.
		else if(data.IsItem)
		{
			// アイテムパラメータ.
			appItemParam.BuildupData itemData = appItemParam.GetBuildupData(data.item.item_id);
			if(itemData == null)
			{
				return Type.NORMAL;
			}

			// レアリティ.
			rarity = itemData.GetRarity();
		}

		//----------------------------
		// 普通.
		if(rarity <= 3)
		{
			// Thresholds: 3 or below is normal, exactly 4 is gold, 5 or above is rainbow; e.g.
			// rarity 4 gives GOLD and PIECE_EFFECT index 1.
			return Type.NORMAL;
		}
		// 豪華.
		else if(rarity <= 4)
		{
			return Type.GOLD;
		}
		
		// 虹.
		return Type.RAINBOW;
	}
}
