/*
 * Extension and static helpers for NGUI: reparenting a transform without disturbing its local
 * layout, converting between world, screen and NGUI root coordinates, searching a hierarchy by
 * name, setting button and sprite images, and filling an atlas sprite list from parsed JSON. The
 * coordinate converters share one scale, the pixel size adjustment of the first UIRoot in
 * UIRoot.list at the current screen height, and measure NGUI positions from the screen centre, so
 * at least one UIRoot must exist. The FindChildComponentAll overloads route through FindChildAll,
 * and the shorter forms pass includeInactive as false.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml.Serialization;


public static class NGUIUtil
{
    public static void ChangeParentNGUI(
		this Transform trans,
		Transform dest)
	{
		// Assigning transform.parent keeps the world transform and rewrites the local values, so
		// the locals are saved here and restored after the reparent; the object keeps the same
		// local offset, scale and rotation under dest.
		Vector3 pos = trans.localPosition;
		Vector3 scale = trans.localScale;
		Quaternion rotate = trans.localRotation;

		trans.parent = dest;
		// The object takes dest's layer, the value camera culling masks filter by.
		trans.gameObject.layer = dest.gameObject.layer;

		UIWidget w = trans.GetComponent<UIWidget>();
		if (w != null)
		{
			// The widget re-resolves its UIPanel within the new hierarchy before the saved locals
			// are put back.
			w.CreatePanel();
		}

		trans.localScale = scale;
		trans.localPosition = pos;
		trans.localRotation = rotate;
	}

	//	UI Rootの最初の子オブジェクトを取得
	public static GameObject GetUIRoot ()
	{
		GameObject obj = GameObject.FindGameObjectWithTag ("UIROOT");

		if (obj == null) {
			Debug.LogWarning ("UI Rootがありません");
			return null;
		}

		// Returns the first child rather than the tagged object itself, so the tagged object needs
		// at least one child for GetChild(0).
		return obj.transform.GetChild (0).gameObject;
	}
	
	//	３Ｄの座標(workPartsの担当範囲)をNGUIの座標に変換
	public static void Set3DPosToNGUI (
			this Transform trans,
			Vector3 pos)
	{
		trans.localPosition = Get3DPosToNGUI (pos);
	}
	
	//	スクリーンの座標をNGUIの座標に変換
	public static void SetScrPosToNGUI (
			this Transform trans,
			Vector3 pos)
	{
		trans.localPosition = GetScrPosToNGUI (pos);
	}
	
	//	３Ｄの座標(workPartsの担当範囲)をNGUIの座標に変換
	public static Vector3 Get3DPosToNGUI (
			Vector3 pos)
	{
		// The world point is projected by the main camera, moved so the screen centre is the
		// origin, then scaled. Example: a 1280x720 screen, projected point (1000, 500) and
		// adjustment 1.5 give (360, 140) and then (540, 210). z becomes 0, and with no main camera
		// the zero vector is returned.
		float activeHeight = UIRoot.list[0].GetPixelSizeAdjustment(Screen.height);

		Camera cam = Camera.main;

		if (cam != null)
		{

			Vector3 p = Camera.main.WorldToScreenPoint (pos);
			// The centered screen position
			Vector3 centeredPos = new Vector3 (p.x - Screen.width * .5f, p.y - Screen.height * .5f, 0);

			centeredPos.x *= activeHeight;
			centeredPos.y *= activeHeight;

			return centeredPos;
		}

		return Vector3.zero;
	}
	
	//	NGUIの座標を３Dの世界の座標に変換
	public static Vector3 GetNGUITo3DPos (
			Vector3 pos)
	{
		// Always fit the active size to the screen's height ... so that
		// when the screen changes sizes, the active height does not.
		float activeHeight = UIRoot.list[0].GetPixelSizeAdjustment(Screen.height);

		// The root transform is expected to have a uniform scale 
		// pos positions are actually supposed to be defined as if the 
		// screen and the root transform have the same size.

		Camera cam = Camera.main;

		if (cam != null)
		{
			Vector3 tpos = pos;
			// Reverses Get3DPosToNGUI: divide out the scale, move the origin back to the
			// bottom-left corner, then unproject at depth -z of the camera position. Example:
			// (540, 210) with adjustment 1.5 on 1280x720 becomes screen (1000, 500).
			tpos.x /= activeHeight;
			tpos.y /= activeHeight;
		
			// The not normalized and centered screen position 
			Vector3 cPos = new Vector3 (tpos.x + Screen.width * .5f, tpos.y + Screen.height * .5f, -cam.transform.position.z);

		   
			return Camera.main.ScreenToWorldPoint (cPos);
		}

		return Vector3.zero;
	}
	
	//	スクリーンの座標をNGUIの座標に変換
	public static Vector3 GetScrPosToNGUI (
			Vector3 pos)
	{
		// Always fit the active size to the screen's height ... so that
		// when the screen changes sizes, the active height does not.
		//	スクリーンの高さが可変なので、主にスクリーンの高さを基準に計算する

		float activeHeight = UIRoot.list[0].GetPixelSizeAdjustment(Screen.height);
	
		// The not normalized and centered screen position 
		Vector3 cPos = new Vector3 (pos.x - Screen.width * .5f, pos.y - Screen.height * .5f, 0);
	
		// Same centring and scaling as Get3DPosToNGUI but starts from a screen point, so no camera
		// is needed; the input z is ignored.
		cPos.x *= activeHeight;
		cPos.y *= activeHeight;

		return cPos;
	}


	///<summary>
	/// 子オブジェクトを探して返す。
	///</summary>
	public static GameObject FindChildAll(this GameObject parent, string targetName)
	{
		return FindChildAll(parent, targetName, false);

	}

	///<summary>
	/// 子オブジェクトを探して返す。
	///</summary>
	public static GameObject FindChildAll(this GameObject parent, string targetName, bool includeInactive)
	{
		// GetComponentsInChildren returns the parent's own Transform along with its descendants,
		// so the parent is excluded by comparison; the first name match in the returned order
		// wins, and null means no match.
		Transform[] transforms = parent.GetComponentsInChildren<Transform>(includeInactive);

		foreach (Transform transform in transforms)
		{

			if (transform.name == targetName && parent != transform.gameObject)
			{
				return transform.gameObject;
			}
		}

		return null;
	}



	///<summary>
	/// 子オブジェクトを探して返す。
	///</summary>
	public static GameObject FindChildAll(this Component parent, string targetName)
	{
		return FindChildAll(parent, targetName, false);
	}

	///<summary>
	/// 子オブジェクトを探して返す。
	///</summary>
	public static GameObject FindChildAll(this Component parent, string targetName, bool includeInactive)
	{
		// Same search starting from the component's GameObject; the exclusion compares the passed
		// component with each Transform.
		Transform[] transforms = parent.GetComponentsInChildren<Transform>(includeInactive);

		foreach (Transform transform in transforms)
		{

			if (transform.name == targetName && parent != transform)
			{
				return transform.gameObject;
			}
		}

		return null;
	}



	///<summary>
	/// 再帰的に子オブジェクトを検索し、指定コンポーネントを取得する。
	///</summary>
	public static T FindChildComponentAll<T>(this GameObject parent, string targetName)
		where T : Component
	{
		return FindChildComponentAll<T>(parent, targetName, false);

	}

	///<summary>
	/// 再帰的に子オブジェクトを検索し、指定コンポーネントを取得する。
	///</summary>
	public static T FindChildComponentAll<T>(this GameObject parent, string targetName, bool includeInactive)
		where T : Component
	{

		GameObject obj = FindChildAll(parent, targetName, includeInactive);
		if (obj != null)
		{
			// Only the first child with the name is checked, so null comes back when it lacks a T
			// even if a later same-named child has one.
			return obj.GetComponent(typeof(T)) as T;
		}
		else
		{
			return null;
		}
	}




	///<summary>
	/// 再帰的に子オブジェクトを検索し、指定コンポーネントを取得する。
	///</summary>
	public static T FindChildComponentAll<T>(this Component parent, string targetName)
		where T : Component
	{
		return FindChildComponentAll<T>(parent, targetName, false);
	}

	///<summary>
	/// 再帰的に子オブジェクトを検索し、指定コンポーネントを取得する。
	///</summary>
	public static T FindChildComponentAll<T>(this Component parent, string targetName, bool includeInactive)
		where T : Component
	{

		GameObject obj = FindChildAll(parent, targetName, includeInactive);
		if (obj != null)
		{
			// Same first-match rule as the GameObject overload.
			return obj.GetComponent(typeof(T)) as T;
		}
		else
		{
			return null;
		}
	}


	
	public static void ChangeSprite(
		this UIButton self,
		string spriteName)
	{
		// Every state shows the same sprite; SetState with the current state and immediate true
		// redraws the button now instead of at its next state change.
		self.normalSprite   = spriteName;
		self.hoverSprite    = spriteName;
		self.pressedSprite  = spriteName;
		self.disabledSprite = spriteName;
		self.SetState(self.state, true);
	}
	
	public static void ChangeSprite(
		this UIButton self,
		string spriteName,
		UISprite[] targetSprites)
	{
		// Writes the name straight into each given UISprite before updating the state sprites; a
		// null or empty array skips that step, and unlike the two-argument form SetState is not
		// called.
		if( targetSprites != null && targetSprites.Length > 0 ) {
			foreach( UISprite  s  in  targetSprites ){
				s.spriteName =spriteName;
			}
		}
		self.normalSprite   = spriteName;
		self.hoverSprite    = spriteName;
		self.pressedSprite  = spriteName;
		self.disabledSprite = spriteName;
	}
	
	public static void Snap(
		this UISprite self)
	{
	    if (self.atlas != null)
	    {
	       	// Sizes the widget to the atlas entry's pixel width and height; nothing changes when
	       	// there is no atlas or the name is not in it.
	       	UISpriteData sprite = self.atlas.GetSprite(self.spriteName);
	       	if (sprite != null)
	       	{
				self.width  = sprite.width;
				self.height = sprite.height;
			}
		}
	}

	public static void SetNumToText(this UILabel label, int value)
	{
		label.text = value.ToString();
	}

	public static void SetNumToText(this UILabel label, long value)
	{
		label.text = value.ToString();
	}

	public static void LoadSpriteData(UIAtlas atlas, sysJson json)
    {
		// The atlas's whole sprite list is replaced with one entry per key of json.dict, each key
		// being a sprite name; with null json or atlas the atlas is left unchanged.
		if (json == null || atlas == null)
		{
			return;
		}

		atlas.spriteList = new List<UISpriteData>();

		foreach (KeyValuePair<string, sysJson> item in json.dict)
		{
			UISpriteData sprite = new UISpriteData();
			sprite.name = item.Key.ToString();

			sysJson ss = item.Value;

			sysJson frame = ss["frame"];

			// frame holds the rectangle in the atlas texture plus the nine-slice borders under bl,
			// br, bb and bt.
			int sw = frame.GetFieldInt("w");
			int sh = frame.GetFieldInt("h");

			sprite.x = frame.GetFieldInt("x");
			sprite.y = frame.GetFieldInt("y");
			sprite.width = sw;
			sprite.height = sh;

			sprite.borderLeft = frame.GetFieldInt("bl");
			sprite.borderRight = frame.GetFieldInt("br");
			sprite.borderBottom = frame.GetFieldInt("bb");
			sprite.borderTop = frame.GetFieldInt("bt");

			sysJson original = ss["sourceSize"];
			sysJson source = ss["spriteSourceSize"];
			if (source != null && original != null)
			{
				// Padding on an axis is set only when the frame's size on that axis is positive;
				// otherwise the new UISpriteData keeps its default padding.
				if (sw > 0)
				{
					// Left and top padding come from spriteSourceSize x and y; right and bottom
					// padding are what remains of sourceSize after the trimmed rectangle.
					int leftPadding = source.GetFieldInt("x");
					// Example: sourceSize w 100 with spriteSourceSize x 10 and w 70 gives left
					// padding 10 and right padding 100 - (10 + 70) = 20.
					int rightPadding = original.GetFieldInt("w") - (source.GetFieldInt("x") + source.GetFieldInt("w"));
					sprite.paddingLeft = leftPadding;
					sprite.paddingRight = rightPadding;
				}

				if (sh > 0)
				{
					int topPadding = source.GetFieldInt("y");
					// Example: sourceSize h 64 with spriteSourceSize y 4 and h 50 gives top 4 and
					// bottom 64 - 54 = 10.
					int bottomPadding = original.GetFieldInt("h") - (source.GetFieldInt("y") + source.GetFieldInt("h"));
					sprite.paddingTop = topPadding;
					sprite.paddingBottom = bottomPadding;
				}
			}

			atlas.spriteList.Add(sprite);
		}

		// Ordering follows string.CompareTo on the names, which compares using the current
		// culture.
		atlas.spriteList.Sort(CompareSprites);
	}

	static int CompareSprites(UISpriteData a, UISpriteData b)
	{
		return a.name.CompareTo(b.name);
	}


}
