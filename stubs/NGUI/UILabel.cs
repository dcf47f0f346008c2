// NGUI stand-in: UILabel keeps its text, font size and overflow (nothing is drawn).
using UnityEngine;

public class UILabel : UIWidget
{
	public enum Overflow { ShrinkContent, ResizeFreely }

	[SerializeField] string mText = "";

	public string text { get { return mText; } set { mText = value ?? ""; } }
	public int fontSize = 16;
	public Overflow overflowMethod = Overflow.ShrinkContent;
}
