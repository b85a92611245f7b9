// Stand-in for NGUI's UILabel: a text widget; its printed size is estimated from the text.
using UnityEngine;

/// <summary>
/// Text widget
/// </summary>
public class UILabel : UIWidget {
	/// <summary>text shown</summary>
	public string text = "";

	/// <summary>font</summary>
	public Font trueTypeFont;

	/// <summary>font size in pixels</summary>
	public int fontSize = 16;

	/// <summary>shadow or outline offset</summary>
	public Vector2 effectDistance;

	/// <summary>
	/// Size of the printed text: fontSize * 0.6 per character of the longest line, fontSize per line
	/// </summary>
	public Vector2 printedSize {
		get {
			if(string.IsNullOrEmpty(text)) {
				return Vector2.zero;
			}
			string[] lines = text.Split('\n');
			int longest = 0;
			foreach(string line in lines) {
				if(line.Length > longest) {
					longest = line.Length;
				}
			}
			return new Vector2(fontSize * 0.6f * longest, fontSize * lines.Length);
		}
	}
}
