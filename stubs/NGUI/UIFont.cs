// Stand-in for NGUI's UIFont: a bitmap font. With no art every glyph is one unit wide and a line one unit high,
// so text is measured and wrapped by its printed characters.
using System.Text;
using UnityEngine;

public class UIFont
{
	public enum SymbolStyle { None, Uncolored, Colored }

	public Vector2 CalculatePrintedSize(string text, bool encoding, SymbolStyle symbolStyle)
	{
		if (string.IsNullOrEmpty(text))
			return Vector2.zero;
		string[] lines = text.Split('\n');
		int longest = 0;
		foreach (string line in lines)
			longest = Mathf.Max(longest, PrintedLength(line, encoding));
		return new Vector2(longest, lines.Length);
	}

	// Breaks lines between words so none is wider than maxWidth (0 or less: no limit); a word wider than a
	// line keeps a line to itself. maxLineCount above 0 drops the lines past it.
	public string WrapText(string text, float maxWidth, int maxLineCount, bool encoding, SymbolStyle symbolStyle)
	{
		if (string.IsNullOrEmpty(text))
			return text;
		StringBuilder sb = new StringBuilder();
		int lines = 1;
		string[] paragraphs = text.Split('\n');
		for (int p = 0; p < paragraphs.Length; ++p)
		{
			if (p > 0)
			{
				if (maxLineCount > 0 && lines == maxLineCount)
					break;
				sb.Append('\n');
				++lines;
			}
			int lineLength = 0;
			bool first = true;
			foreach (string word in paragraphs[p].Split(' '))
			{
				int length = PrintedLength(word, encoding);
				if (!first && maxWidth > 0f && lineLength + 1 + length > maxWidth)
				{
					if (maxLineCount > 0 && lines == maxLineCount)
						return sb.ToString();
					sb.Append('\n');
					++lines;
					lineLength = 0;
				}
				else if (!first)
				{
					sb.Append(' ');
					++lineLength;
				}
				sb.Append(word);
				lineLength += length;
				first = false;
			}
		}
		return sb.ToString();
	}

	// Colour codes, [rrggbb] and [-], print nothing when encoding is on.
	static int PrintedLength(string text, bool encoding)
	{
		if (!encoding)
			return text.Length;
		int length = 0;
		for (int i = 0; i < text.Length; ++i)
		{
			int skip = CodeLength(text, i);
			if (skip > 0)
				i += skip - 1;
			else
				++length;
		}
		return length;
	}

	static int CodeLength(string text, int i)
	{
		if (text[i] != '[')
			return 0;
		if (i + 2 < text.Length && text[i + 1] == '-' && text[i + 2] == ']')
			return 3;
		if (i + 7 < text.Length && text[i + 7] == ']')
		{
			for (int k = 1; k <= 6; ++k)
				if (!System.Uri.IsHexDigit(text[i + k]))
					return 0;
			return 8;
		}
		return 0;
	}
}
