using UnityEngine;

/// <summary>
/// ビューワーシーンの定義です。
/// </summary>
[AddComponentMenu("Scripts/Scene/appViewerScene")]
public class appViewerScene : appScene
{
	// Unity標準実装
}
