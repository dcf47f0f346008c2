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
		UILabel label = GetComponentInChildren<UILabel>();
		if( label != null )
		{
			label.text = value;
		}
	}
}
