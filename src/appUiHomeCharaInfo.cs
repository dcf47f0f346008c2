using UnityEngine;

[AddComponentMenu("Scripts/Ui/Home/appUiHomeCharaInfo")]
public class appUiHomeCharaInfo
{
	private const int TWEEN_LEVEL_MAX = 3;

	/** レベルのトゥイーングGroupID */
    /** Level of tween group ID */
	public const int TWEEN_TAS_OVER = 100;
	public const int TWEEN_TAS_ADD  = 110;
	public const int TWEEN_LEVEL_UP = 120;

	/** ゲージ最大値 */
    /** Gauge maximum value */
	private const int GAUGE_VALUE_MAX = 40000;

	/** キャラのステータス画像 */
    /** Character status image */
	private enum TAS_TYPE
	{
		HP = 0,
		Attack = 1,
		Speed = 2,
	};

	/** ゲージ */
    /** Gauge */
	private appUIDoubleGauge m_GaugeHp = null;
	private appUIDoubleGauge m_GaugeAtk = null;
	private appUIDoubleGauge m_GaugeSpd = null;
	private appUIDoubleGauge m_GaugeHpMax = null;
	private appUIDoubleGauge m_GaugeAtkMax = null;
	private appUIDoubleGauge m_GaugeSpdMax = null;
	
	//! 名前 */ 
    //! Name
	UILabel m_LabelName = null;
	
    //! Level value
	UILabel m_LabelLv = null;
	
    //! Job label
	UILabel m_LabelJob = null;

	//! Lv.Maxの表示 */
    //: Lv.Max display
	GameObject m_LvMax = null;

	//! Lv.Max(TAS込み)の表示 */
    //: Lv.Max (including TAS) display
	GameObject m_LvMaxWithTas = null;

	//! 幸運 */
    //: Luck
	appUILuckIcon m_LuckIcon = null;

	// レベルのトゥイーンに必要な情報
    // Level necessary for tween info
	appCharaParam.Data m_Data = null;
	int m_Luck = 0;
	int m_BonusLuck = 0;
	int m_ExtLuck = 0;

	//! 拡張ステータスに加算する値（サムネのような表示を想定） */
    //: Value to add to the extended status (assuming a display such as thumb)
	private float m_ExtHp = 0f;
	private float m_ExtAtk = 0f;
	private float m_ExtSpd = 0f;
	private float m_ExtAddHp = 0f;
	private float m_ExtAddAtk = 0f;
	private float m_ExtAddSpd = 0f;

	/** ゲージ */
    /** Gauge */
	private appUIDoubleGauge m_GaugeHpPlus = null;
	private appUIDoubleGauge m_GaugeAtkPlus = null;
	private appUIDoubleGauge m_GaugeSpdPlus = null;

	//! プラスで加算した数字 */
    //: A number that was added plus
	private UILabel m_LabelHpPlus = null;
	private UILabel m_LabelAtkPlus = null;
	private UILabel m_LabelSpdPlus = null;

	//! プラスで加算できる最大値の数字 */
    //: The maximum number that can be added to the plus
	private UILabel m_LabelHpPlusMax = null;
	private UILabel m_LabelAtkPlusMax = null;
	private UILabel m_LabelSpdPlusMax = null;

	//! プラスで加算する前の数字 */
    //: The number before adding plus
	private UILabel m_LabelHpPlusUp = null;
	private UILabel m_LabelAtkPlusUp = null;
	private UILabel m_LabelSpdPlusUp = null;

	//! ("n/a"点灯表示制御) */
    //: ("N / A" lit display control)
	private appFadeSwitchWidgetController m_HpFadeCtrl = null;
	private appFadeSwitchWidgetController m_AtkFadeCtrl = null;
	private appFadeSwitchWidgetController m_SpdFadeCtrl = null;

	//! 登録されたTAS値 */
    //: Registered TAS value
	private float m_RegBaseHpVal = 0f;		//: HPのTAS基本値
	private float m_RegHpUpVal = 0f;			//: HPに加算されるTAS値
	private float m_RegFinalHpVal = 0f;		//: (TAS基本値＋TAS値)の計算結果値
	private float m_RegBaseAtkVal = 0f;		//: ATKのTAS基本値
	private float m_RegAtkUpVal = 0f;			//: ATKに加算されるTAS値
	private float m_RegFinalAtkVal = 0f;		//: (TAS基本値＋TAS値)の計算結果値
	private float m_RegBaseSpdVal = 0f;		//: SPDのTAS基本値
	private float m_RegSpdUpVal = 0f;			//: SPDに加算されるTAS値
	private float m_RegFinalSpdVal = 0f;		//: (TAS基本値＋TAS値)の計算結果値

	/** 強さゲージ */
    /** Strength gauge */
	private readonly Color MAX_TAS_COLOR = new Color(1.00f, 0.32941177f, 0.00f);	// 最大値になったことを明示する色
	private GameObject[] m_StarObjects = null;

	//! ルートGameObject */
    //: Root game object
	private GameObject m_RootObject = null;

	/** トゥイーン用 */
    /** For tween */
	private NGUITweenList m_TweenList = null;
	
	public appUiHomeCharaInfo(GameObject root)
	{
		m_RootObject = root;

		// HP
		_SetupTasObject(TAS_TYPE.HP, ref m_GaugeHp, ref m_GaugeHpPlus, ref m_GaugeHpMax, ref m_LabelHpPlus, ref m_LabelHpPlusMax, ref m_LabelHpPlusUp, ref m_HpFadeCtrl);

		// ATK
		_SetupTasObject(TAS_TYPE.Attack, ref m_GaugeAtk, ref m_GaugeAtkPlus, ref m_GaugeAtkMax, ref m_LabelAtkPlus, ref m_LabelAtkPlusMax, ref m_LabelAtkPlusUp, ref m_AtkFadeCtrl);

		// SPD
		_SetupTasObject(TAS_TYPE.Speed, ref m_GaugeSpd, ref m_GaugeSpdPlus, ref m_GaugeSpdMax, ref m_LabelSpdPlus, ref m_LabelSpdPlusMax, ref m_LabelSpdPlusUp, ref m_SpdFadeCtrl);


		// 名前 
        // Name
		m_LabelName = NGUIUtil.FindChildComponentAll<UILabel>(m_RootObject, "CharaName");
		
        // Level value
		m_LabelLv = NGUIUtil.FindChildComponentAll<UILabel>(m_RootObject, "LevelValue");
		
        // Job label
		m_LabelJob = NGUIUtil.FindChildComponentAll<UILabel>(m_RootObject, "CharacterJobLabel");

		// LvMaxの表示 
        // Lv. Max display
		m_LvMax = NGUIUtil.FindChildAll(m_RootObject, "LevelMax");

		// LvMax(TAS込み)の表示
        // LvMax (with TAS) display
		m_LvMaxWithTas = NGUIUtil.FindChildAll(m_RootObject, "MaxRainbow");

		// 幸運 
        // Luck
		m_LuckIcon = new appUILuckIcon(NGUIUtil.FindChildAll(m_RootObject, "Luck"), true);
		if(m_LuckIcon != null)
		{
			m_LuckIcon.SetBack("LuckSpr");
			m_LuckIcon.SetBackMax("LuckMaxSpr");
			m_LuckIcon.SetLuckLabel("LuckLabel");
			m_LuckIcon.SetLuckMax("LuckMax");
			m_LuckIcon.SetBonusLuckLabel("BonusLuck");
			m_LuckIcon.SetExtLuckLabel("ExtLuck");
		}

		// 強さゲージ
        // Strength gauge
		GameObject starRoot = NGUIUtil.FindChildAll(m_RootObject, "Star");
		if(starRoot != null)
		{
			Transform t = starRoot.transform;
			// Every child of "Star" is counted as a star, in hierarchy order.
			m_StarObjects = new GameObject[t.childCount];
			for(int i = 0;i < t.childCount;++i)
			{
				m_StarObjects[i] = t.GetChild(i).gameObject;
			}
		}
	}

	//==========================================================================
	/* The function which contains setup the objects for TAS. */
	private void _SetupTasObject
	(
		TAS_TYPE tasType,
		ref appUIDoubleGauge paramGauge,
		ref appUIDoubleGauge plusGauge,
		ref appUIDoubleGauge maxGauge,
		ref UILabel plusLabel,
		ref UILabel plusMaxLabel,
		ref UILabel plusUpLabel,
		ref appFadeSwitchWidgetController fadeCtrl
	)
	{
		// Child objects are looked up by the enum name, for example "HP", "HPGauges",
		// "HPGaugePlus". Renaming an enum member breaks these lookups.
		GameObject typeRoot = NGUIUtil.FindChildAll(m_RootObject, tasType.ToString());
		if(typeRoot != null)
		{
			GameObject graphRoot = NGUIUtil.FindChildAll(typeRoot, tasType.ToString() + "Gauges");
			if(graphRoot == null)
			{
				// When there is no dedicated gauge container, the three gauges go on the type root
				// itself.
				graphRoot = typeRoot;
			}

			// Three gauge components are added to the same GameObject, each driving its own front
			// sprite. They share the 0..GAUGE_VALUE_MAX range.
			paramGauge = graphRoot.AddComponent<appUIDoubleGauge>();
			paramGauge.SetFrontSprite(tasType.ToString() + "Gauge");
			paramGauge.AddLabel(tasType.ToString() + "Label", appUIDoubleGauge.LABEL_TYPE.NOW_ONLY);
			paramGauge.InitValue(0f, 0f, GAUGE_VALUE_MAX);
			paramGauge.Open();

			plusGauge = graphRoot.AddComponent<appUIDoubleGauge>();
			plusGauge.SetFrontSprite(tasType.ToString() + "GaugePlus");
			plusGauge.InitValue(0f, 0f, GAUGE_VALUE_MAX);
			plusGauge.Open();

			maxGauge = graphRoot.AddComponent<appUIDoubleGauge>();
			maxGauge.SetFrontSprite(tasType.ToString() + "GaugeMax");
			maxGauge.InitValue(0f, 0f, GAUGE_VALUE_MAX);
			maxGauge.Open();

			plusLabel = NGUIUtil.FindChildComponentAll<UILabel>(typeRoot, tasType.ToString() + "PlusLabel");
			plusMaxLabel = NGUIUtil.FindChildComponentAll<UILabel>(typeRoot, tasType.ToString() + "PlusMaxLabel");
			plusUpLabel = NGUIUtil.FindChildComponentAll<UILabel>(typeRoot, tasType.ToString() + "PlusUpLabel");
			GameObject plusMaxRoot = NGUIUtil.FindChildAll(typeRoot, tasType.ToString() + "PlusMax");
			if(plusMaxRoot != null)
			{
				// The fade alternates between the max label and the "PlusUp" widget. Without the
				// PlusMax root, no blink controller exists, and every call that uses it skips the
				// blink.
				fadeCtrl = new appFadeSwitchWidgetController(plusMaxRoot, tasType.ToString() + "PlusMaxLabel", tasType.ToString() + "PlusUp");
				fadeCtrl.Setup();
			}
		}
	}

	//==========================================================================
	public void Release()
	{
		if(m_HpFadeCtrl != null)
		{
			m_HpFadeCtrl.Release();
			m_HpFadeCtrl = null;
		}
		if(m_AtkFadeCtrl != null)
		{
			m_AtkFadeCtrl.Release();
			m_AtkFadeCtrl = null;
		}
		if(m_SpdFadeCtrl != null)
		{
			m_SpdFadeCtrl.Release();
			m_SpdFadeCtrl = null;
		}
	}

	//==========================================================================
	public void Setup(long charaDataId)
	{
		appNetworkElement.DataChara data;
		// If the character is not in local data, the whole panel is hidden instead of showing
		// stale values; a known one shows it again.
		if(appPlayerPrefs.TryGetCharaData(charaDataId, out data))
		{
			SetActive(true);
			Setup(data);
		}
		else
		{
			SetActive(false);
		}
	}

	//==========================================================================
	// キャラのIDとレベルで情報を更新する
    // Update information with the IDs and levels of characters
	public void Setup(int charaId, int lv, int luck, int bonus, int ext)
	{
		Setup(appCharaParam.GetData(charaId), lv, luck, bonus, ext);
	}

	//==========================================================================
	// キャラの所持データで情報を更新する
    // Update your character possession data
	public void Setup(appNetworkElement.DataChara chara)
	{
		appCharaParam.Data paramData = appCharaParam.GetData(chara.char_id);
		if(paramData != null)
		{
			m_ExtHp = chara.realExtHp;
			m_ExtAtk = chara.realExtAtk;
			m_ExtSpd = chara.realExtSpd;

			this.Setup(paramData, (int)chara.level, chara.luck, chara.bonus_luck, chara.extend_luck);
			// Setup must run before SetupExt. Setup sets m_Data, and the label code in SetupExt
			// reads it.
			this.SetupExt(paramData, (int)chara.level, chara.realExtHp, chara.realExtAtk, chara.realExtSpd);
		}
	}

	//--------------------------------------------------------------------------
	// キャラ情報のパラメータで情報を更新する
    // Update the character information parameters
	public void Setup(appCharaParam.Data paramData, int lv, int luck, int bonus, int ext)
	{
		bool isMax = true;
		string charaName = "ファイター";
		string charaJob  = "剣士";
		// These placeholder values are used only when paramData is null. Stars and gauges then
		// show random values.
		int starNum = UnityEngine.Random.Range(1, 5+1);
		float charaHp = UnityEngine.Random.Range(1, GAUGE_VALUE_MAX);
		float charaAtk = UnityEngine.Random.Range(1, GAUGE_VALUE_MAX);
		float charaSpd = UnityEngine.Random.Range(1, GAUGE_VALUE_MAX);
		int charaMaxLv = TWEEN_TAS_OVER;
		bool isTasMax = false;

		m_Data = paramData;
		m_Luck = luck;
		m_BonusLuck = bonus;
		m_ExtLuck = ext;

		if(paramData != null)
		{
			charaName = paramData.GetName();
			starNum = paramData.GetRarity();

			appMessageParam.Message message = appMessageParam.GetMessage(appMessageParam.Category.UI, "Unit", "Job", paramData.GetJobType().ToString());
			if(message != null)
			{
				charaJob = message.GetString();
			}

			appCharaParam.Data.Param param = paramData.GetParam(lv);
			if(param != null)
			{
				charaHp = param.GetLife();
				charaAtk = param.GetAtk();
				charaSpd = param.GetMoveSpeed();
			}

			charaMaxLv = paramData.GetLvMax();

			// ゲージバーの数値を決定する際に使用する数値が五角形CGのレアリティ表示と一致しないためここでゲージを操作する
            // For use in determining the value of a gauge pentagonal CG rarity should not be consistent because in order to operate the gauge here
			float tasValMax_HP = (param != null) ? Mathf.Floor(param.GetExtLifeMax() * 0.001f) : 0f;
			float tasValMax_ATK = (param != null) ? Mathf.Floor(param.GetExtAtkMax() * 0.001f) : 0f;
			float tasValMax_SPD = (param != null) ? Mathf.Floor(param.GetExtSpdMax() * 0.001f) : 0f;
			isTasMax = true;
			// This reads m_ExtHp etc. from the previous call, because the Setup(DataChara)
			// overload stores them before calling here. Other Setup overloads leave the values
			// from the last character in place.
			isTasMax = isTasMax && (m_ExtHp >= tasValMax_HP && tasValMax_HP >= 1f );
			isTasMax = isTasMax && (m_ExtAtk >= tasValMax_ATK && tasValMax_ATK >= 1f );
			isTasMax = isTasMax && (m_ExtSpd >= tasValMax_SPD && tasValMax_SPD >= 1f );

			if(m_GaugeHp != null)
			{
				m_GaugeHp.SetValue(charaHp, true);
			}
			if(m_GaugeAtk != null)
			{
				m_GaugeAtk.SetValue(charaAtk, true);
			}
			if(m_GaugeSpd != null)
			{
				m_GaugeSpd.SetValue(charaSpd, true);
			}

			appCharaParam.Data.Param param2 = paramData.GetParam(paramData.GetLvMax());
			if(param2 != null)
			{
				if(m_GaugeHpMax != null)
				{
					// The max gauge shows the stat at the top level plus the full extended
					// maximum, on the same 0..GAUGE_VALUE_MAX scale as the current gauge.
					float maxLife = param2.GetLife() + param2.GetExtLifeMax() * 0.001f;
					m_GaugeHpMax.SetValue(maxLife, true);
				}
				if(m_GaugeAtkMax != null)
				{
					float maxAtk = param2.GetAtk() + param2.GetExtAtkMax() * 0.001f;
					m_GaugeAtkMax.SetValue(maxAtk, true);
				}
				if(m_GaugeSpdMax != null)
				{
					float maxSpd = param2.GetMoveSpeed() + param2.GetExtSpdMax() * 0.001f;
					m_GaugeSpdMax.SetValue(maxSpd, true);
				}
			}
		}

		// At or above the level cap, the numeric level is hidden and one of the two max badges is
		// shown instead. Which badge appears depends on isTasMax.
		bool bMax = (lv >= charaMaxLv);
		if(m_LabelLv != null)
		{
			m_LabelLv.text = lv.ToString();
			m_LabelLv.gameObject.SetActive(!bMax);
		}
		if(m_LvMax != null)
		{
			m_LvMax.SetActive(bMax && !isTasMax);
		}
		if(m_LvMaxWithTas != null)
		{
			m_LvMaxWithTas.SetActive(bMax && isTasMax == isMax);
		}

		if(m_LabelName != null)
		{
			m_LabelName.text = charaName;
		}

		if(m_LuckIcon != null)
		{
			m_LuckIcon.SetLuckValue(luck, bonus, ext);
		}
		if(m_LabelJob != null)
		{
			m_LabelJob.text = charaJob;
		}
		if(m_StarObjects != null)
		{
			for(int i = 0;i < m_StarObjects.Length;++i)
			{
				// One star child is shown for each rarity point. Rarity above the number of
				// children shows all of them.
				m_StarObjects[i].SetActive(i < starNum);
			}
		}

		// A tween list supplied through SetTweenList is kept. Otherwise one is built once from the
		// root and reused on later calls.
		if(m_TweenList == null)
		{
			m_TweenList = new NGUITweenList();
			m_TweenList.Initialize(m_RootObject, true);
		}
		if(m_TweenList != null)
		{
			NGUITweenList.Group group = null;
			group = m_TweenList.GetGroup(TWEEN_LEVEL_MAX);
			if(group != null)
			{
				group.Play(true);
			}
			group = m_TweenList.GetGroup(TWEEN_TAS_OVER);
			if(group != null)
			{
				group.Play(true);
			}
		}
	}

	//==========================================================================
	// case: 拡張ステータスを設定する (拡張ステータスは対象キャラの所持データを参照する)
    // Case: To set the extended statistical (extended statistics will refer to currently held data of the character)
	public void SetupExt(appCharaParam.Data data, int lv, float in_extHp, float in_extAtk, float in_extSpd)
	{
		if(m_Data != null)
		{	// 異なるステータスを設定した場合はチェック
            // To check If you set a different status
			if(data.GetIdToLong() != m_Data.GetIdToLong())
			{
				m_Data = data;
				appDebugMenu.LogError("appUiHomeCharaInfo change charaParam");
			}
		}
		else
		{	// データが無い場合
            // If you do not have data
			m_Data = data;
		}

		// 現在の拡張ステータスを元に、valueにセットする値を計算する
        // Based on the current extended status, to calculate the value to be set to value
		float extHp, extAtk, extSpd;
		_CalcFinalExtendValue(out extHp, out extAtk, out extSpd, in_extHp, in_extAtk, in_extSpd);

		// 拡張ステータス(プラス部分)
        // Extended status (plus part)
		SetupExtendLabel(in_extHp, in_extAtk, in_extSpd);

		// ゲージのプラス部分
        // Plus part of the gauge
		appCharaParam.Data.Param param = data.GetParam(lv);
		if(param != null)
		{
			if(m_GaugeHpPlus != null)
			{
				float val = param.GetLife();
				m_GaugeHpPlus.SetValue(val + extHp, true);
			}
			if(m_GaugeAtkPlus != null)
			{
				float val = param.GetAtk();
				m_GaugeAtkPlus.SetValue(val + extAtk, true);
			}
			if(m_GaugeSpdPlus != null)
			{
				float val = param.GetMoveSpeed();
				m_GaugeSpdPlus.SetValue(val + extSpd, true);
			}
		}

		// 拡張ステータス(プラスMax部分)
        // Extended status (plus Max portion)
		if(m_Data != null)
		{
			float tasVal = 0;
			string text_plusMax = appMessageParam.GetString(appMessageParam.Category.UI, "Unit", "Params", "tas_missing");
			string numText = string.Empty;

			if(m_LabelHpPlusMax != null)
			{
				tasVal = m_Data.GetExtLifeMax() * 0.001f;
				// Remaining headroom is floored at 0, so a value over the cap never shows a
				// negative count. It is formatted as a whole number into the "<n>" placeholder.
				tasVal = Mathf.Max(tasVal - extHp, 0);
				numText = text_plusMax.Replace("<n>", tasVal.ToString("0"));
				m_LabelHpPlusMax.text = numText;
			}
			if(m_LabelAtkPlusMax != null)
			{
				tasVal = m_Data.GetExtAtkMax() * 0.001f;
				tasVal = Mathf.Max(tasVal - extAtk, 0);
				numText = text_plusMax.Replace("<n>", tasVal.ToString("0"));
				m_LabelAtkPlusMax.text = numText;
			}
			if(m_LabelSpdPlusMax != null)
			{
				tasVal = m_Data.GetExtSpdMax() * 0.001f;
				tasVal = Mathf.Max(tasVal - extSpd, 0);
				numText = text_plusMax.Replace("<n>", tasVal.ToString("0"));
				m_LabelSpdPlusMax.text = numText;
			}
		}
	}

	//==========================================================================
	// レベルアップの可視化
    // Visualization of the level up
	public void SetUpperDisp()
	{
		if(m_Data == null)
			return;

		// TAS値のレベルアップ表示
        // Level-up display of TAS value
		bool bMax = Mathf.Approximately(m_RegFinalHpVal, m_Data.GetExtLifeMax() * 0.001f);
		SetExtendLabelUpperDisp(m_LabelHpPlus, m_LabelHpPlusUp, m_RegHpUpVal, m_HpFadeCtrl, bMax);

		bMax = Mathf.Approximately(m_RegFinalAtkVal, m_Data.GetExtAtkMax() * 0.001f);
		SetExtendLabelUpperDisp(m_LabelAtkPlus, m_LabelAtkPlusUp, m_RegAtkUpVal, m_AtkFadeCtrl, bMax);

		bMax = Mathf.Approximately(m_RegFinalSpdVal, m_Data.GetExtSpdMax() * 0.001f);
		SetExtendLabelUpperDisp(m_LabelSpdPlus, m_LabelSpdPlusUp, m_RegSpdUpVal, m_SpdFadeCtrl, bMax);
	}

	// 引数のchara情報でレベルアップの可視化
    // Visualization of the level-up in the argument of chara information
	public void SetUpperDisp(appNetworkElement.DataChara chara)
	{
		if(m_Data == null)
			return;

		// TAS値のレベルアップ表示
        // Level-up display of TAS value
		float max = m_Data.GetExtLifeMax() * 0.001f;
		// The gain is measured against the base stored by RegistExtBase and clamped to 0..max. If
		// RegistExtBase was never called, the base is 0 and the whole extended value counts as
		// gain.
		float diff = Mathf.Clamp(chara.realExtHp - m_RegBaseHpVal, 0, max);
		// The cap is compared with Approximately because both sides are floats scaled by 0.001 and
		// may differ in the last bits.
		bool isMax = Mathf.Approximately(chara.realExtHp, max);
		SetExtendLabelUpperDisp(m_LabelHpPlus, m_LabelHpPlusUp, diff, m_HpFadeCtrl, isMax);

		max = m_Data.GetExtAtkMax() * 0.001f;
		diff = Mathf.Clamp(chara.realExtAtk - m_RegBaseAtkVal, 0, max);
		isMax = Mathf.Approximately(chara.realExtAtk, max);
		SetExtendLabelUpperDisp(m_LabelAtkPlus, m_LabelAtkPlusUp, diff, m_AtkFadeCtrl, isMax);

		max = m_Data.GetExtSpdMax() * 0.001f;
		diff = Mathf.Clamp(chara.realExtSpd - m_RegBaseSpdVal, 0, max);
		isMax = Mathf.Approximately(chara.realExtSpd, max);
		SetExtendLabelUpperDisp(m_LabelSpdPlus, m_LabelSpdPlusUp, diff, m_SpdFadeCtrl, isMax);
	}

	//==========================================================================
	// 更新
    // Update
	public void Update()
	{
		// The fade controllers advance only when this is called, so the owner must call it every
		// frame.
		float elapse = sysTimerManager.DeltaTime;

		// ("n/a"の点灯表示制御)
        // ("N / A" of the lit display control)
		if(m_HpFadeCtrl != null) m_HpFadeCtrl.Update(elapse);
		if(m_AtkFadeCtrl != null) m_AtkFadeCtrl.Update(elapse);
		if(m_SpdFadeCtrl != null) m_SpdFadeCtrl.Update(elapse);
	}

	//==========================================================================
	/* The function which sets the controller of tween */
	public void SetTweenList(NGUITweenList twList)
	{
		m_TweenList = twList;
	}
	// レベルアップ時のアニメ開始
    // Animation starts at the time of the level up
	public void SetLevel(int lv)
	{
		if(m_Data == null)
			return;
		Setup(m_Data, lv, m_Luck, m_BonusLuck, m_ExtLuck);
	}

	/* The function which changes that level which are already opened */
	public void ChangeLevel(int lv, bool isAnim)
	{
		SetLevel(lv);

		// m_TweenList is used without a null check, so a prior Setup or SetTweenList is required.
		NGUITweenList.Group levelUp = m_TweenList.GetGroup(TWEEN_LEVEL_UP);
		if(levelUp != null && levelUp.tweens.Length > 0)
		{
			if(isAnim)
			{
				levelUp.Play(true);
			}
			else
			{
				// Without animation, each level-up tween is rewound to its first frame and
				// disabled, so the badge appears in its start state.
				foreach(UITweener tween in levelUp.tweens)
				{
					tween.ResetToBeginning();
					tween.Sample(0, false);
					tween.enabled = false;
				}
			}
		}
	}
	
	//! 拡張ステータスに加算する値（サムネのような表示を想定） */
    //! Value to add to the extended status (assuming a display such as thumb)
	public void SetExtAdd(float hp, float atk, float spd)
	{
		m_ExtAddHp = hp;
		m_ExtAddAtk = atk;
		m_ExtAddSpd = spd;
	}

	//! 加算値を初期化する */
    //! To initialize the addition value
	public void ClearExtAdd()
	{
		m_ExtAddHp = 0f;
		m_ExtAddAtk = 0f;
		m_ExtAddSpd = 0f;
	}

	//! アクティブ状態設定 */
    //! Set the active state
	public void SetActive(bool isActive)
	{
		if(m_RootObject != null)
		{
			m_RootObject.SetActive(isActive);
		}
	}

	//! 拡張ステータスの値に加算する値と、上限値で補正した値を計算 */
    //! To calculate the value of added and, corrected by the upper limit value to the value of the extended status
	private void _CalcFinalExtendValue(out float extHp, out float extAtk, out float extSpd, float in_extHp, float in_extAtk, float in_extSpd)
	{
		extHp = in_extHp;
        extAtk = in_extAtk;
        extSpd = in_extSpd;

		m_ExtHp = extHp;
		m_ExtAtk = extAtk;
		m_ExtSpd = extSpd;
		// The stored extended values (m_ExtHp etc.) keep the raw input, before the pending add
		// from SetExtAdd. Only the returned values include the add.
		extHp += m_ExtAddHp;
		extAtk += m_ExtAddAtk;
		extSpd += m_ExtAddSpd;

		if(m_Data != null)
		{
			// Each cap is the master maximum scaled by 0.001. For example, a GetExtLifeMax of
			// 50000 caps HP at 50. Without m_Data, the sum is returned unclamped.
			extHp = Mathf.Clamp(extHp, 0, m_Data.GetExtLifeMax() * 0.001f);
			extAtk = Mathf.Clamp(extAtk, 0, m_Data.GetExtAtkMax() * 0.001f);
			extSpd = Mathf.Clamp(extSpd, 0, m_Data.GetExtSpdMax() * 0.001f);
		}
	}

	/* The function which sets the value as registed Detain value */
	public void RegistExtBase(float extHp, float extAtk, float extSpd)
	{
		m_RegBaseHpVal = extHp;
		m_RegBaseAtkVal = extAtk;
		m_RegBaseSpdVal = extSpd;
	}

	/* The function which calculates the how much have increased TAS value */
	public void RegistExtAdd(appCharaParam.Data data, float in_extHp, float in_extAtk, float in_extSpd)
	{
		// 実際の拡張ステータス値を得る
        // Obtain the actual extended status value
		float extHp, extAtk, extSpd;
		_CalcFinalExtendValue(out extHp, out extAtk, out extSpd, in_extHp, in_extAtk, in_extSpd);

		// 加算値計算
        // Calculation value calculation
		m_RegFinalHpVal = extHp;
		// The gain is the clamped total minus the input. It is zero or more, so an input already
		// over the cap records no gain.
		m_RegHpUpVal = extHp - in_extHp;
		if(m_RegHpUpVal < 0) m_RegHpUpVal = 0;

		m_RegFinalAtkVal = extAtk;
		m_RegAtkUpVal = extAtk - in_extAtk;
		if(m_RegAtkUpVal < 0) m_RegAtkUpVal = 0;
		
		m_RegFinalSpdVal = extSpd;
		m_RegSpdUpVal = extSpd - in_extSpd;
		if(m_RegSpdUpVal < 0) m_RegSpdUpVal = 0;
	}

	/* Function of initializing the result which calculated how much increases the TAS point */
	public void ResetRegistedExtAdd()
	{
		m_RegHpUpVal = 0f;
		m_RegAtkUpVal = 0f;
		m_RegSpdUpVal = 0f;
	}

	/* Function of setting the TAS */
	public void SetupExtendLabel(float in_extHp, float in_extAtk, float in_extSpd)
	{
		// 実際の拡張ステータス値を得る(補正含む)
        // You get the actual extended status value (including the correction)
		float extHp, extAtk, extSpd;
		_CalcFinalExtendValue(out extHp, out extAtk, out extSpd, in_extHp, in_extAtk, in_extSpd);

		// TAS値の表示（補正含む）
        // TAS values (including correction) of the display
		bool bMax = Mathf.Approximately(extHp, m_Data.GetExtLifeMax() * 0.001f);
		SetExtendLabel(m_LabelHpPlus, m_LabelHpPlusUp, extHp, in_extHp, m_ExtAddHp, m_HpFadeCtrl, bMax);

		bMax = Mathf.Approximately(extAtk, m_Data.GetExtAtkMax() * 0.001f);
		SetExtendLabel(m_LabelAtkPlus, m_LabelAtkPlusUp, extAtk, in_extAtk, m_ExtAddAtk, m_AtkFadeCtrl, bMax);

		bMax = Mathf.Approximately(extSpd, m_Data.GetExtSpdMax() * 0.001f);
		SetExtendLabel(m_LabelSpdPlus, m_LabelSpdPlusUp, extSpd, in_extSpd, m_ExtAddSpd, m_SpdFadeCtrl, bMax);
	}

	/* Function of setting the extended status */
	private void SetExtendLabel(UILabel label, UILabel upperLabel, float realVal, float calcVal, float addVal, appFadeSwitchWidgetController fadeCtrl, bool isMax)
	{
		if(label == null)
			return;

		// 拡張ステータス(プラス部分)
        // Extended status (plus part)
		label.text = "+" + realVal.ToString("0");

		// プラス分の加算値
        // Plus value of the plus component
		float diff = 0f;
		if(upperLabel != null)
		{
			// calcVal is the value before adding, and realVal is the clamped value after adding.
			// Their difference is the gain that actually fit under the cap.
			diff = realVal - calcVal;
			if(diff < 0) diff = 0;

			// A gain of more than one point overrides the cap flag. The label then shows the
			// rising colour instead of the max colour, even when the value has just reached its
			// limit.
			if(diff > 1) isMax = false;	// MAXの場合は例外発生時のみコチラ
            // In the case of "MAX" is here only when you exception occurs

			bool upVal = Mathf.FloorToInt(diff) < Mathf.FloorToInt(addVal);	// もっと上げられそうで上げられてない
            // I do not feel like can be raised more can be raised

			if(upVal)
			{
				upperLabel.text = "([ff0000]" + diff.ToString("0") + "[-])";
			}
			else
			{
				upperLabel.text = diff.ToString("(0)");
			}
		}

		// "n/a"点灯表示する
        //! "N / A" be displayed penlight
		_SwitchExtendAnimation(label, diff, fadeCtrl, isMax);
	}

	//! 拡張ステータス(プラス部分)のレベルアップ表示 */
    //! Extended status (plus part) Level-up display of
	private void SetExtendLabelUpperDisp(UILabel label, UILabel upperLabel, float regVal, appFadeSwitchWidgetController fadeCtrl, bool isMax)
	{
		if(label == null)
			return;
		
		if(upperLabel != null)
		{
			upperLabel.text = regVal.ToString("(0)");
		}

		// ※デバッグ中にTAS値がマスターの設定値よりも超えた場合はMAX扱い
        // ※ When the TAS value exceeds the set value of the master during the debugging is MAX concerned
		if(regVal > 1) isMax = false;

		_SwitchExtendAnimation(label, regVal, fadeCtrl, isMax);
	}

	//! アニメーション開始 */
    //! Start the animation
	private void _SwitchExtendAnimation(UILabel label, float regVal, appFadeSwitchWidgetController fadeCtrl, bool isMax)
	{
		// "n/a"から強制変更するなら(TAS値が0のときはn/aー＞0、TAS値があるときは0－＞n/aに戻す演出)
        // If you forcibly change from "N / A" (when the TAS value is 0 is n / a over> 0, when there is a TAS value of 0-> n / a performance to return to)
		bool isPlus = regVal > 1;
		if(label != null)
		{
			UITweener[] tweens = label.gameObject.GetComponentsInChildren<UITweener>(true);
			for(int i=0; tweens != null && i<tweens.Length; ++i)
			{
				TweenColor colorTw = tweens[i] as TweenColor;
				if(colorTw != null)
				{
					// At the cap the colour tween is turned off and the fixed max colour is
					// painted directly. The continue skips PlayForward, so a tween running from an
					// earlier call would otherwise fight the fixed colour.
					if(isMax)
					{
						colorTw.enabled = false;
						label.color = MAX_TAS_COLOR;
						continue;
					}
					else
					{
						colorTw.enabled = true;
						if(isPlus)
						{
							colorTw.to = Color.green;
						}
						else
						{
							colorTw.to = Color.red;
						}
					}
				}
				// Non-colour tweens always play forward, whether or not the value is at the cap.
				tweens[i].PlayForward();
			}
		}

		if(fadeCtrl != null)
		{
			if(isPlus)
			{
				fadeCtrl.StartSwitch();
			}
			else
			{
				fadeCtrl.Reset();
			}
		}
	}
}	// end class /////////////////////////////////////////////////////////
#region Information Graphic Blend Set

	public class appFadeSwitchWidgetController
	{
		//-------------------------------------------------- variable declarations

		private float m_FadeTime = 0.3f;
		private float m_Interval = 1f;
		private UIWidget m_MainWidget;
		private UIWidget m_SubWidget;

		private float m_Elapse;
		private bool m_IsStart;
		private Phase m_Phase;

		enum Phase : int
		{
			Interval = 0,
			FadeInMain,
			FadeInSub,
		}

		//----------------------------------------------

		public appFadeSwitchWidgetController(GameObject root, string mainWidget, string subWidget)
		{
			// When the root or the main name is missing, both widgets stay null, and Update and
			// the fade do nothing.
			if(root == null)
				return;

			if(string.IsNullOrEmpty(mainWidget))
				return;

			m_MainWidget = NGUIUtil.FindChildComponentAll<UIWidget>(root, mainWidget);
			m_SubWidget = NGUIUtil.FindChildComponentAll<UIWidget>(root, subWidget);
		}

		public void Release()
		{
			m_MainWidget = null;
			m_SubWidget = null;
		}

		public void Setup()
		{
			Reset();
		}

		public void Reset()
		{
			m_Elapse = 0f;
			m_IsStart = false;
			if(m_MainWidget != null)
			{
				// Reset shows main fully and hides sub. This is the rest state that Setup applies
				// and that a non-positive gain returns to.
				m_MainWidget.gameObject.SetActive(true);
				m_MainWidget.alpha = 1f;
			}
			if(m_SubWidget != null)
			{
				m_SubWidget.gameObject.SetActive(false);
				m_SubWidget.alpha = 1f;
			}
		}

		public void StartSwitch()
		{
			m_Elapse = 0f;
			m_Phase = Phase.Interval;
			m_IsStart = true;
			if(m_MainWidget != null)
			{
				m_MainWidget.gameObject.SetActive(true);
				m_MainWidget.alpha = 1f;
			}
			if(m_SubWidget != null)
			{
				// Sub starts active but transparent, so the first fade can bring it in after the
				// interval.
				m_SubWidget.gameObject.SetActive(true);
				m_SubWidget.alpha = 0f;
			}
		}

		public void StartSwitch(float interval, float fadeTime)
		{
			// The new timings replace the defaults for this and every later switch.
			m_Interval = interval;
			m_FadeTime = fadeTime;
			StartSwitch();
		}
		
		// 更新 
        // Update
		public void Update(float elapse)
		{
			if(!m_IsStart)
				return;
			if(m_MainWidget == null)
				return;

			m_Elapse += elapse;
			if(m_Phase == Phase.Interval)
			{
				if(m_Elapse >= m_Interval)
				{
					// The next direction is chosen from where the last fade left main. At 0 main
					// fades back in, otherwise sub fades in. This makes the two widgets swap back
					// and forth for as long as the switch runs.
					if(m_MainWidget.alpha == 0f)
					{
						m_Phase = Phase.FadeInMain;
					}
					else
					{
						m_Phase = Phase.FadeInSub;
					}
					m_Elapse = 0f;
				}
			}
			else
			{
				_UpdateFade();
				// At the end of a fade the phase returns to Interval with the timer reset. Each
				// swap is then held for m_Interval before the next fade starts.
				if(m_Elapse >= m_FadeTime)
				{
					m_Phase = Phase.Interval;
					m_Elapse = 0f;
				}
			}
		}

		// フェード更新 
        // Fade update
		private void _UpdateFade()
		{
			if(m_MainWidget == null)
				return;
			
			// Fraction of the fade done, held to 0..1 so an overrun frame still lands on full
			// alpha. For example, 0.15 s into a 0.3 s fade gives 0.5.
			float rate = Mathf.Clamp01(m_Elapse / m_FadeTime);
			if(m_Phase == Phase.FadeInSub)
			{
				// Reversing the rate makes FadeInSub run main alpha from 1 to 0 and sub alpha from
				// 0 to 1. FadeInMain runs the other way. The two alphas always sum to 1.
				rate = 1f - rate;
			}

			if(m_MainWidget != null)
			{
				m_MainWidget.alpha = rate;
			}
			if(m_SubWidget != null)
			{
				m_SubWidget.alpha = 1f - rate;
			}
		}
	};

#endregion	// Information Graphic Blend Set
