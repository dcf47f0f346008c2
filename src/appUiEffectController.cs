//---------------------------------------------------------------------------
// エフェクトコントローラー
//---------------------------------------------------------------------------
using UnityEngine;

//---------------------------------------------------------------------------
// メインエフェクトコントローラー
//---------------------------------------------------------------------------
[AddComponentMenu("Scripts/Game/Object/Effect/appUiEffectController")]
public class appUiEffectController : sysEffectController
{
	/// <summary>
	/// This static field is declared here and hides the inherited m_Instance, so HasInstance and
	/// instance refer only to this UI controller. It is set in Awake and cleared in Release.
	/// </summary>
	protected static appUiEffectController m_Instance = null;
	// インスタンスあるかどうか
	// @param	なし
	// @return	インスタンスあるかどうか
	public static bool HasInstance()
	{
		return m_Instance != null;
	}
	// インスタンス取得
	// @param	なし
	// @return	インスタンス
	public static appUiEffectController instance
	{
		get { return m_Instance; }
	}

	// ギズモ描画
	// @param	なし
	// @return	なし
	protected override void OnDrawGizmos() 
	{
		base.OnDrawGizmos();
	}

	// 起動
	// @param	なし
	// @return	なし
	void Awake () 
	{
		m_Instance = this;
	}
    // 初期化
    // @param	なし
    // @return	なし
    public override void Initialize()
    {
        base.Initialize();
        m_Root = gameObject;
        m_RootTransform = m_Root.transform;
    }

    // 終了
    // @param	なし
    // @return	なし
    public override void Release()
    {
        // Release does not call base.Release. It clears the effects, resets the initialized flag
        // and drops the instance, so HasInstance returns false afterward.
        Clear();

        m_Initialize = false;
        m_Instance = null;
    }

	// エフェクトファイルをロード
	// @param	effectName	エフェクト名
	// @return	エフェクトクラス
	protected override sysEffect LoadEffect(string effectName)
	{
		// The prefab is loaded directly from Resources under Prefabs/Effect/, and failures are
		// reported through appDebugMenu.LogError.
		Object effect = Resources.Load("Prefabs/Effect/" + effectName);
		if (effect == null)
		{
			appDebugMenu.LogError("failed resource load -> " + effectName);
			return null;
		}
		GameObject obj = Object.Instantiate(effect) as GameObject;
		if (obj == null)
		{
			appDebugMenu.LogError(string.Format("failed instantiate object -> {0}", effectName));
			return null;
		}
		sysEffect effect_result = obj.GetComponent<sysEffect>();
		if (effect_result == null)
		{
			appDebugMenu.LogError(string.Format("failed get effect commponent -> {0}", effectName));
			Destroy(obj);
			return null;
		}
		// Unlike appEffectController, this method does not rename the object, so it keeps the name
		// Instantiate gave it.
		effect_result.Initialize(effectName);
		return effect_result;
	}
}
