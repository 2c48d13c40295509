// Stand-in for NGUI's UILabel: a text widget. Holds its text and wrap settings and measures the text with its
// font (a plain one when none is set); draws nothing.
using UnityEngine;

public class UILabel : UIWidget
{
	static readonly UIFont g_plainFont = new UIFont();

	UIFont mFont;
	string mText = "";

	public int lineWidth;
	public int maxLineCount;
	public bool supportEncoding = true;
	public UIFont.SymbolStyle symbolStyle = UIFont.SymbolStyle.Uncolored;

	public string text
	{
		get { return mText; }
		set { mText = value ?? ""; }
	}

	public UIFont font
	{
		get { return mFont ?? g_plainFont; }
		set { mFont = value; }
	}

	// The text as printed: wrapped to lineWidth, which is in the parent's units, so divided by the label's scale.
	public override Vector2 relativeSize
	{
		get
		{
			float scale = transform.localScale.x;
			float width = (lineWidth > 0 && scale > 0f) ? lineWidth / scale : 0f;
			string printed = font.WrapText(mText, width, maxLineCount, supportEncoding, symbolStyle);
			return font.CalculatePrintedSize(printed, supportEncoding, symbolStyle);
		}
	}
}
