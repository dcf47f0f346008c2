using UnityEngine;

/// <summary>
/// 高さの違う子を上から順に詰めて並べるグリッド.
/// </summary>
[AddComponentMenu("Scripts/Ui/UIGridArrange")]
public class UIGridArrange : MonoBehaviour
{
	/// <summary>
	/// 表示中の子をウィジェットの高さ分ずつ下へ並べ直します.
	/// </summary>
	public void Reposition()
	{
		float y = 0.0f;
		for( int i = 0; i < transform.childCount; i++ )
		{
			Transform child = transform.GetChild( i );
			// Hidden children take no space and keep their old position.
			if( !child.gameObject.activeSelf ) continue;

			Vector3 pos = child.localPosition;
			pos.y = -y;
			child.localPosition = pos;

			UIWidget widget = child.GetComponent<UIWidget>();
			if( widget != null )
			{
				// A child without a UIWidget adds no height. Heights 40 and 60 give y 0, -40,
				// -100.
				y += widget.height;
			}
		}
	}
}
