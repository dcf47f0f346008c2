using UnityEngine;

/// <summary>
/// UIの自動開放.
/// </summary>
[AddComponentMenu("Scripts/Ui/appAutoReleaseUI")]
public class appAutoReleaseUI
{
	private bool m_IsReleaseOk;
	public bool IsReleaseOk { get { return m_IsReleaseOk; } }
	
	void Awake()
	{
		// Starts unreleasable; only SetReleaseFlag turns it on, and nothing here turns it back
		// off.
		m_IsReleaseOk = false;
	}
	
	/// <summary>
	/// Sets the release flag.解放するフラグをセットする.
	/// </summary>
	public void SetReleaseFlag()
	{
		m_IsReleaseOk = true;
	}
}
