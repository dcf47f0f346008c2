/*
 * Holds fog and ambient-light values set in the inspector and keeps a single registered holder in
 * a static field: enabling a new holder deactivates the previous holder's GameObject, and
 * disabling a holder unregisters it only if it is still the current one. RefreshRenderParam copies
 * the stored values into Unity's scene-wide RenderSettings.
 */
using UnityEngine;

[AddComponentMenu("Scripts/Game/Light/appGameLight")]
public class appGameLight : sysMonoBehaviour
{
	[SerializeField]
	private bool m_Fog;
	[SerializeField]
	private Color m_FogColor = Color.white;
	[SerializeField]
	private FogMode m_FogMode = FogMode.Linear;
	[SerializeField]
	private float m_FogDensity = 0.01f;
	[SerializeField]
	private float m_FogStart = 200f;
	[SerializeField]
	private float m_FogEnd = 400f;
	[SerializeField]
	private Color m_AmbientLight = Color.white;
	/// <summary>
	/// Current holder, set in OnEnable and cleared in OnDisable; null while no holder is enabled.
	/// </summary>
	private static appGameLight m_Instance = null;
	public static appGameLight instance
	{
		get
		{
			return appGameLight.m_Instance;
		}
	}
	private void OnEnable()
	{
		// Deactivating the older holder runs its OnDisable right away, which nulls this field
		// because it still points there; the assignment below then registers this one.
		if (appGameLight.m_Instance != null)
		{
			appGameLight.m_Instance.gameObject.SetActive(false);
		}
		appGameLight.m_Instance = this;
	}
	private void OnDisable()
	{
		// A superseded holder is disabled after the newer one registered, so this check keeps the
		// newer registration intact.
		if (appGameLight.m_Instance == this)
		{
			appGameLight.m_Instance = null;
		}
	}
	protected void Awake()
	{
	}
	public override void Initialize()
	{
		base.Initialize();
	}
	public override void Release()
	{
		base.Release();
	}
	private void Update()
	{
	}
	private void RefreshRenderParam()
	{
		// RenderSettings is global to the scene, so these values stay in effect until something
		// else writes them.
		RenderSettings.fog = this.m_Fog;
		RenderSettings.fogColor = this.m_FogColor;
		RenderSettings.fogMode = this.m_FogMode;
		RenderSettings.fogDensity = this.m_FogDensity;
		RenderSettings.fogStartDistance = this.m_FogStart;
		RenderSettings.fogEndDistance = this.m_FogEnd;
		RenderSettings.ambientLight = this.m_AmbientLight;
	}
}
