/*
 * Effect controller that loads an effect prefab by the path Prefabs/Effect/ plus the effect name,
 * instantiates it, and returns its initialized sysEffect component, using its own GameObject as
 * the effect root.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("Scripts/Effect/appEffectController")]
public class appEffectController : sysEffectController
{
    private static string EFFECT_PATH = "Prefabs/Effect/";

    /// <summary>
    /// The `as` cast yields null when the shared base instance is some other sysEffectController
    /// subtype.
    /// </summary>
    public static appEffectController instance
    {
        get { return m_Instance as appEffectController; }
    }

    public override void Initialize()
    {
        base.Initialize();
        m_Root = gameObject;
        m_RootTransform = m_Root.transform;
    }

    public override void Release()
    {
        base.Release();
    }

    public IEnumerator CacheLoad()
	{
        yield break;
    }

	protected override sysEffect LoadEffect(string effectName)
	{
		Object effect = LoadResource(EFFECT_PATH + effectName);
		if (effect == null)
		{
			Debug.LogError("failed resource load -> " + effectName);
			return null;
		}
		GameObject obj = Object.Instantiate(effect) as GameObject;
		if (obj == null)
		{
            Debug.LogError(string.Format("failed instantiate object -> {0}", effectName));
			return null;
		}
		// An instantiated object that lacks a sysEffect is destroyed before returning null, so
		// nothing is left in the scene.
		sysEffect effect_result = obj.GetComponent<sysEffect>();
		if (effect_result == null)
		{
			Debug.LogError(string.Format("failed get effect commponent -> {0}", effectName));
			Destroy(obj);
			return null;
		}
        obj.name = effectName;
		effect_result.Initialize(effectName);
		return effect_result;
	}
}
