/*
 * Static front end for spawning effects through appEffectController.instance. Initialize caches
 * the controller's root objects, and Clear clears the controller and drops that cache. Each Create
 * variant allocates an effect by name, places it or attaches it, then plays it. Every entry point
 * returns null when the name is null or empty, when no controller exists, or when allocation
 * fails.
 */
using UnityEngine;

// エフェクト生成用クラス
public static class appEffectFactory
{
	private static Transform m_RootTransform;
	private static GameObject m_Root = null;

	public static GameObject root
	{
		get { return m_Root; }
	}

	public static Transform rootTransform
	{
		get { return m_RootTransform; }
	}

	// 初期化
	public static void Initialize()
	{
		// Clear runs first, so root and rootTransform stay null when no controller exists.
		Clear();
		appEffectController controller = appEffectController.instance;
		if (controller != null)
		{
			m_Root = controller.root;
			m_RootTransform = controller.rootTransform;
		}
	}

	// クリア
	public static void Clear()
	{
		if (appEffectController.instance != null)
		{
			appEffectController.instance.Clear();
		}
		m_Root = null;
		m_RootTransform = null;
	}

	// エフェクト生成
	public static sysEffect Instantiate(string effectName)
	{
		if (!string.IsNullOrEmpty(effectName))
		{
			appEffectController controller = appEffectController.instance;
			if (controller != null)
            {
                return controller.AllocEffect(effectName);
			}
		}
		return null;
	}

	// エフェクト生成
	public static sysEffect Create(string effectName, Vector3 pos, Vector3 dirc)
	{
		if (!string.IsNullOrEmpty(effectName))
		{
			sysEffect effect = Instantiate(effectName);
			if (effect != null)
			{
				effect.SetPos(pos);
                // Atan2(y, x) turns the direction into a Z rotation in degrees. For example, dirc
                // (0, 1) gives 90 and (-1, 0) gives 180.
                effect.SetRotZ(Mathf.Atan2(dirc.y, dirc.x) * Mathf.Rad2Deg);
                effect.Play();
				return effect;
			}
		}
		return null;
	}

	// エフェクト生成
	public static sysEffect Create(string effectName, Vector3 pos)
	{
		if (!string.IsNullOrEmpty(effectName))
		{
			sysEffect effect = Instantiate(effectName);
			if (effect != null)
			{
				effect.SetPos(pos);
				effect.Play();
				return effect;
			}
		}
		return null;
	}

	// 何かの子供
	public static sysEffect Create(string effectName, Transform attach, bool syncPos, bool syncRot = false)
	{
		if (!string.IsNullOrEmpty(effectName))
		{
			sysEffect effect = Instantiate(effectName);
			if (effect != null)
			{
				// syncPos and syncRot are passed to Attach unchanged, and syncRot is false when it
				// is omitted.
				effect.Attach(attach, syncPos, syncRot);
				effect.Play();
				return effect;
			}
		}
		return null;
	}

    // 追従型エフェクトの生成（オフセット＆回転対応）
    public static sysEffect CreateChild(string effectName, Transform attach, Vector3 offset, float rot)
    {
        if (!string.IsNullOrEmpty(effectName))
        {
            sysEffect effect = Instantiate(effectName);
            if (effect != null)
            {
                effect.AttachChild(attach, offset, rot);
                effect.Play();
                return effect;
            }
        }
        return null;
    }
}
