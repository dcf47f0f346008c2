// NGUI stand-in: UIGrid places its active children in cells, in their order, row by row or column by column.
using System.Collections.Generic;
using UnityEngine;

public class UIGrid : UIWidgetContainer
{
	public enum Arrangement { Horizontal, Vertical }

	public Arrangement arrangement = Arrangement.Horizontal;
	public int maxPerLine;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public bool animateSmoothly;
	public bool repositionNow;

	void Start() { Reposition(); }

	void Update() { if (repositionNow) Reposition(); }

	public void Reposition()
	{
		repositionNow = false;
		List<Transform> children = new List<Transform>();
		for (int i = 0; i < transform.childCount; ++i)
		{
			Transform t = transform.GetChild(i);
			if (t.gameObject.activeSelf) children.Add(t);
		}
		int x = 0, y = 0;
		foreach (Transform t in children)
		{
			float z = t.localPosition.z;
			// animateSmoothly is ignored here; NGUI glides children with SpringPosition.
			t.localPosition = arrangement == Arrangement.Horizontal
				? new Vector3(cellWidth * x, -cellHeight * y, z)
				: new Vector3(cellWidth * y, -cellHeight * x, z);
			if (++x >= maxPerLine && maxPerLine > 0) { x = 0; ++y; }
		}
	}
}
