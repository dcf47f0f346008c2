// NGUI stand-in: UIButtonColor and UIButton (state colors and sprites, isEnabled, onClick).
using System.Collections.Generic;
using UnityEngine;

public class UIButtonColor : UIWidgetContainer
{
	public enum State { Normal, Hover, Pressed, Disabled }

	public GameObject tweenTarget;
	public Color hover = new Color(225f / 255f, 200f / 255f, 150f / 255f, 1f);
	public Color pressed = new Color(183f / 255f, 163f / 255f, 123f / 255f, 1f);

	Color mDefaultColor = Color.white;
	bool mDefaultSet;
	State mState = State.Normal;

	internal UIWidget targetWidget { get { return (tweenTarget != null ? tweenTarget : gameObject).GetComponent<UIWidget>(); } }

	public Color defaultColor
	{
		get { InitDefault(); return mDefaultColor; }
		set { mDefaultColor = value; mDefaultSet = true; }
	}

	public State state { get { return mState; } set { SetState(value, false); } }

	void InitDefault()
	{
		if (mDefaultSet) return;
		mDefaultSet = true;
		UIWidget w = targetWidget;
		if (w != null) mDefaultColor = w.color;
	}

	public virtual void SetState(State state, bool instant)
	{
		InitDefault();
		mState = state;
		UIWidget w = targetWidget;
		// Set at once, Disabled fixed grey; NGUI tweens there and uses disabledColor.
		if (w != null) w.color = state == State.Hover ? hover : state == State.Pressed ? pressed : state == State.Disabled ? Color.grey : mDefaultColor;
	}

	internal virtual void OnPress(bool isPressed) { if (enabled) SetState(isPressed ? State.Pressed : State.Normal, false); }
}

public class UIButton : UIButtonColor
{
	public List<EventDelegate> onClick = new List<EventDelegate>();
	public string normalSprite, hoverSprite, pressedSprite, disabledSprite;

	bool mEnabled = true;

	// As in NGUI, a button with a 2D collider is enabled while that collider is.
	public bool isEnabled
	{
		get
		{
			if (!enabled) return false;
			// NGUI also checks a 3D collider; this stub reads only Collider2D.
			Collider2D col = GetComponent<Collider2D>();
			return col != null ? col.enabled : mEnabled;
		}
		set
		{
			if (isEnabled == value) return;
			mEnabled = value;
			Collider2D col = GetComponent<Collider2D>();
			if (col != null) col.enabled = value;
			SetState(value ? State.Normal : State.Disabled, false);
		}
	}

	public override void SetState(State state, bool instant)
	{
		UISprite sp = targetWidget as UISprite;
		if (sp != null && string.IsNullOrEmpty(normalSprite)) normalSprite = sp.spriteName;
		base.SetState(state, instant);
		string name = state == State.Hover ? hoverSprite : state == State.Pressed ? pressedSprite : state == State.Disabled ? disabledSprite : normalSprite;
		if (sp != null && !string.IsNullOrEmpty(name)) sp.spriteName = name;
	}

	internal override void OnPress(bool isPressed) { if (isEnabled) base.OnPress(isPressed); }

	void OnClick() { if (isEnabled) EventDelegate.Execute(onClick); }
}
