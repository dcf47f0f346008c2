using UnityEngine;

/// <summary>
/// 文字数制限付きの入力欄.
/// </summary>
[AddComponentMenu("Scripts/Ui/UIInputExt")]
public class UIInputExt : UIInput
{
	/// <summary>
	/// 入力値を表示ラベルへ反映します.
	/// </summary>
	public void UpdateLabel()
	{
		// The label is found while the window is still hidden, as the input's own label reference would be.
		UILabel[] labels = GetComponentsInChildren<UILabel>( true );
		if( labels.Length > 0 )
		{
			labels[0].text = value;
		}
	}
}
