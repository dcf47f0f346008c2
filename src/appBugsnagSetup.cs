using UnityEngine;

/// <summary>
/// エラー通知(Bugsnag)の設定.
/// </summary>
public static class appBugsnagSetup
{
	private static GameObject m_Object = null;

	/// <summary>
	/// 通知用のオブジェクトを作成します. シーンをまたいで残ります.
	/// </summary>
	public static void CreateInstance()
	{
		// Only one notifier object is ever created. Later calls do nothing.
		if( m_Object != null ) return;

		m_Object = new GameObject( "Bugsnag" );
		m_Object.AddComponent<Bugsnag>();
		// Kept across scene loads, so reporting goes on after scene changes.
		Object.DontDestroyOnLoad( m_Object );
	}

	/// <summary>
	/// 通知に付けるユーザー情報を更新します.
	/// </summary>
	public static void RefreshCustomTag( long userId, string userName )
	{
		Debug.Log( "Bugsnag user > " + userId + " " + userName );
	}
}
