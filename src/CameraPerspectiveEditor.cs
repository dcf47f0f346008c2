using UnityEngine;

/// <summary>
/// カメラのパース(ドリーズーム)の調整値を持ちます.
/// </summary>
[AddComponentMenu("Scripts/Camera/CameraPerspectiveEditor")]
public class CameraPerspectiveEditor : MonoBehaviour
{
	/// <summary>
	/// ドリーズーム量(0で標準).
	/// </summary>
	public float dollyZoom = 0.0f;
}
