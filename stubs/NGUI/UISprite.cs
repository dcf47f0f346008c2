// NGUI stand-in: UIBasicSprite and UISprite keep the atlas, sprite name, type and fill.
using UnityEngine;

public abstract class UIBasicSprite : UIWidget
{
	public enum Type { Simple, Sliced, Filled }

	float mFill = 1f;

	public Type type = Type.Simple;
	public float fillAmount { get { return mFill; } set { mFill = Mathf.Clamp01(value); } }
}

public class UISprite : UIBasicSprite
{
	public UIAtlas atlas;
	public string spriteName;

	public UISpriteData GetAtlasSprite() { return atlas != null ? atlas.GetSprite(spriteName) : null; }

	public override int minWidth
	{
		get
		{
			UISpriteData sd = type == Type.Sliced ? GetAtlasSprite() : null;
			return sd == null ? base.minWidth : Mathf.Max(base.minWidth, sd.borderLeft + sd.borderRight + sd.paddingLeft + sd.paddingRight);
		}
	}

	public override int minHeight
	{
		get
		{
			UISpriteData sd = type == Type.Sliced ? GetAtlasSprite() : null;
			return sd == null ? base.minHeight : Mathf.Max(base.minHeight, sd.borderTop + sd.borderBottom + sd.paddingTop + sd.paddingBottom);
		}
	}

	// Sizes a simple or filled sprite to its pixels in the atlas.
	public void MakePixelPerfect()
	{
		UISpriteData sd = GetAtlasSprite();
		if (sd == null || (type != Type.Simple && type != Type.Filled)) return;
		SetDimensions(sd.width + sd.paddingLeft + sd.paddingRight, sd.height + sd.paddingTop + sd.paddingBottom);
	}
}
