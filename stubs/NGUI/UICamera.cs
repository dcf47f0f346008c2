// NGUI stand-in: UICamera, which turns a tap into NGUI's messages (OnPress, OnClick) sent to the tapped object.
using UnityEngine;

public class UICamera : MonoBehaviour
{
	public class MouseOrTouch
	{
		public Vector2 pos;
	}

	public static BetterList<UICamera> list = new BetterList<UICamera>();
	public bool allowMultiTouch = true;
	public static Camera currentCamera;
	public static MouseOrTouch currentTouch;

	static GameObject sHovered;

	public Camera cachedCamera { get { return GetComponent<Camera>(); } }

	public static bool IsHighlighted(GameObject go) { return go != null && go == sHovered; }

	void Awake() { list.Add(this); if (currentCamera == null) currentCamera = cachedCamera; }
	void OnDestroy() { list.Remove(this); }

	// Host entry point (not NGUI's): a finger goes down on go and up again, as NGUI reports it.
	public static void Tap(GameObject go)
	{
		if (go == null || !go.activeInHierarchy) return;
		Collider2D col = go.GetComponent<Collider2D>();
		if (col != null && !col.enabled) return;
		foreach (UIButton b in go.GetComponents<UIButton>()) if (!b.isEnabled) return;
		if (currentTouch == null) currentTouch = new MouseOrTouch();
		currentTouch.pos = new Vector2(Screen.width * 0.5f, Screen.height * 0.5f);
		if (list.size > 0) currentCamera = list[0].cachedCamera;
		sHovered = go;
		go.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
		go.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
		go.SendMessage("OnClick", null, SendMessageOptions.DontRequireReceiver);
		sHovered = null;
	}
}

// NGUI's list type, as UICamera.list is read.
public class BetterList<T>
{
	readonly System.Collections.Generic.List<T> mList = new System.Collections.Generic.List<T>();

	public int size { get { return mList.Count; } }
	public T this[int i] { get { return mList[i]; } }

	internal void Add(T item) { mList.Add(item); }
	internal void Remove(T item) { mList.Remove(item); }
}
