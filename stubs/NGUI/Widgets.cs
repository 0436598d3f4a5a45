// Replacement for NGUI's widgets (not NGUI): UIWidget, UILabel, the sprites, UITexture, UIFont and UIAtlas,
// written from Mantra's calls. Nothing is drawn; a label holds its text, and UIFont has monospace metrics (one
// width per glyph, one height per line) for the caret and selection arithmetic of the text controls.
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

	public Color color = Color.white;
	public int depth;
	public Pivot pivot = Pivot.Center;

	public float alpha
	{
		get { return color.a; }
		set { color.a = value; }
	}

	public Transform cachedTransform { get { return transform; } }

	public virtual Material material { get; set; }

	public void MakePixelPerfect () { }
}

public class UILabel : UIWidget
{
	[SerializeField] string mText = string.Empty;
	public UIFont font;
	public bool multiLine = true;
	public int lineWidth;
	public int maxLineCount;
	public bool supportEncoding = true;
	public UIFont.SymbolStyle symbolStyle;

	public string text
	{
		get { return mText; }
		set { mText = value ?? string.Empty; }
	}

	/// <summary>The text as it is laid out: wrapped at lineWidth (in pixels, against the label's scale).</summary>
	public string processedText
	{
		get
		{
			if (font == null || lineWidth <= 0) return mText;
			return font.WrapText (mText, lineWidth / Mathf.Max (transform.localScale.x, 1e-5f), multiLine ? maxLineCount : 1);
		}
	}
}

public class UISprite : UIWidget
{
	public UIAtlas atlas;
	public string spriteName;
}

public class UISlicedSprite : UISprite
{
}

public class UIFilledSprite : UISprite
{
}

public class UITexture : UIWidget
{
	public Texture2D mainTexture;
}

public class UIAtlas : MonoBehaviour
{
}

public class UIFont : MonoBehaviour
{
	public enum SymbolStyle { None, Uncolored, Colored }

	/// <summary>The width of every glyph and the height of a line, as a share of the font's size.</summary>
	public float glyphWidth = 0.5f, lineHeight = 1f;

	public Vector2 CalculatePrintedSize (string text, bool encoding, SymbolStyle symbolStyle)
	{
		string[] lines = text.Split ('\n');
		int longest = 0;
		foreach (string line in lines) longest = Mathf.Max (longest, line.Length);
		return new Vector2 (longest * glyphWidth, lines.Length * lineHeight);
	}

	/// <summary>Breaks the text at spaces so that no line is wider than width (in the font's size); 0 lines is no limit.</summary>
	public string WrapText (string text, float width, int maxLines)
	{
		int perLine = Mathf.Max (1, Mathf.FloorToInt (width / glyphWidth));
		var lines = new List<string> ();
		foreach (string paragraph in text.Split ('\n'))
		{
			var line = new StringBuilder ();
			foreach (string word in paragraph.Split (' '))
			{
				if (line.Length > 0 && line.Length + 1 + word.Length > perLine)
				{
					lines.Add (line.ToString ());
					line.Clear ();
				}
				else if (line.Length > 0) line.Append (' ');
				line.Append (word);
			}
			lines.Add (line.ToString ());
		}
		if (maxLines > 0 && lines.Count > maxLines) lines.RemoveRange (maxLines, lines.Count - maxLines);
		return string.Join ("\n", lines);
	}
}
