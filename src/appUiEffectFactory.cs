//---------------------------------------------------------------------------
// エフェクトオブジェクトファクトリ
//---------------------------------------------------------------------------
using UnityEngine;

//---------------------------------------------------------------------------
// メインエフェクトファクトリ
//---------------------------------------------------------------------------
public static class appUiEffectFactory
{
    static Transform m_RootTransform;
    static GameObject m_Root = null;

    // ルートオブジェクト参照
    // @param	なし
    // @return	ルートオブジェクト
    public static GameObject root
    {
        get { return m_Root; }
    }

    // ルートオブジェクトのtransform参照
    // @param	なし
    // @return	ルートオブジェクトのtransform
    public static Transform rootTransform
    {
        get { return m_RootTransform; }
    }

    // 初期化
    // @param	なし
    // @return	なし
    public static void Initialize()
    {
        // Clears any previous root first, so the root stays null when no controller exists.
        Clear();
        appUiEffectController controller = appUiEffectController.instance;
        if (controller != null)
        {
            m_Root = controller.root;
            m_RootTransform = controller.rootTransform;
        }
    }

    // クリア
    // @param	なし
    // @return	なし
    public static void Clear()
    {
        // Clearing also drops every effect the controller holds, not only the cached root.
        if (appUiEffectController.instance != null)
        {
            appUiEffectController.instance.Clear();
        }
        m_Root = null;
        m_RootTransform = null;
    }

    // エフェクト生成
    // @param	effectName	エフェクト名
    // @return	エフェクトクラス
    public static sysEffect Instantiate(string effectName)
    {
        // Empty names and a missing controller both return null, so callers have to check the
        // result.
        if (!string.IsNullOrEmpty(effectName))
        {
            appUiEffectController controller = appUiEffectController.instance;
            if (controller != null)
            {
                return controller.AllocEffect(effectName);
            }
        }
        return null;
    }

    // エフェクト生成
    // @param	effectName	エフェクト名
    // @param	scrPos	生成場所
    // @param	dirc	方向
    // @return	エフェクトクラス
    public static sysEffect Create(string effectName, Vector3 scrPos, Vector3 dirc)
    {
        if (!string.IsNullOrEmpty(effectName))
        {
            sysEffect effect = Instantiate(effectName);
            if (effect != null)
            {
                effect.SetPos(scrPos);
                // The direction is turned into a Z angle in degrees, so (0,1,0) gives 90 and
                // (-1,0,0) gives 180; z is ignored.
                effect.SetRotZ(Mathf.Atan2(dirc.y, dirc.x) * Mathf.Rad2Deg);
                effect.Play();
                return effect;
            }
        }
        return null;
    }

    // エフェクト生成
    // @param	effectName	エフェクト名
    // @param	scrPos	生成場所
    // @return	エフェクトクラス
    public static sysEffect Create(string effectName, Vector3 scrPos)
    {
        if (!string.IsNullOrEmpty(effectName))
        {
            sysEffect effect = Instantiate(effectName);
            if (effect != null)
            {
                effect.SetPos(scrPos);
                effect.Play();
                return effect;
            }
        }
        return null;
    }

    // エフェクト生成
    // @param	effectName	エフェクト名
    // @param	target	ターゲットトランスフォーム
    // @param	z	Z方向ライン
    // @return	エフェクトクラス
    public static sysEffect Create(string effectName, Transform target, float z)
    {
        if (target != null)
        {
            // MultiplyVector applies only the rotation and scale of the target's world-to-local
            // matrix and ignores its translation.
            Vector3 pos = target.worldToLocalMatrix.MultiplyVector(target.position);
            // The given z overrides the depth, which sets the layer the effect is drawn on.
            pos.z = z;
            return Create(effectName, pos);
        }
        return null;
    }

    // エフェクト生成
    // @param	effectName	エフェクト名
    // @param	attach	エフェクトを追加するトランスフォーム
    // @param	syncPos	åº§æ¨™ãé£å 
    // @param	syncRot	åº§æ¨™ãé£å 
    // @return	エフェクトクラス
    public static sysEffect Create(string effectName, Transform attach, bool syncPos, bool syncRot)
    {
        if (!string.IsNullOrEmpty(effectName))
        {
            sysEffect effect = Instantiate(effectName);
            if (effect != null)
            {
                // With attach null, what happens is up to sysEffect.Attach.
                effect.Attach(attach, syncPos, syncRot);
                effect.Play();
                return effect;
            }
        }
        return null;
    }
}
