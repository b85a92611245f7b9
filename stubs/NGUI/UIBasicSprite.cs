// Stand-in for NGUI's UIBasicSprite: the sprite type and fill amount of a widget, held.
/// <summary>
/// Widget drawn from an image: draw type and fill amount
/// </summary>
public class UIBasicSprite : UIWidget {
	/// <summary>how the image is laid out</summary>
	public enum Type { Simple, Tiled }

	/// <summary>draw type</summary>
	public Type type = Type.Simple;

	/// <summary>filled part, 0 to 1</summary>
	public float fillAmount = 1.0f;
}
