// Stand-in for NGUI's UIWidget: a widget that holds its size, color and anchors and draws nothing.
using UnityEngine;

/// <summary>
/// Base widget: size, color (alpha is color.a), aspect-ratio mode and anchors, held as set
/// </summary>
public class UIWidget : MonoBehaviour {
	/// <summary>pivot point of a widget or a scroll view's content</summary>
	public enum Pivot { TopLeft, Bottom }

	/// <summary>which side keeps the size when the aspect ratio is kept</summary>
	public enum AspectRatioSource { Free, BasedOnWidth, BasedOnHeight }

	/// <summary>one side's anchor: its offset in pixels</summary>
	[System.Serializable]
	public class AnchorPoint {
		public int absolute;
	}

	/// <summary>left side anchor</summary>
	public AnchorPoint leftAnchor = new AnchorPoint();
	/// <summary>right side anchor</summary>
	public AnchorPoint rightAnchor = new AnchorPoint();
	/// <summary>bottom side anchor</summary>
	public AnchorPoint bottomAnchor = new AnchorPoint();

	/// <summary>aspect-ratio mode (held only)</summary>
	public AspectRatioSource keepAspectRatio = AspectRatioSource.Free;

	/// <summary>tint color</summary>
	public Color color = Color.white;

	/// <summary>width in pixels</summary>
	public int width = 100;
	/// <summary>height in pixels</summary>
	public int height = 100;

	/// <summary>opacity: the color's alpha</summary>
	public float alpha {
		get { return color.a; }
		set { color.a = value; }
	}

	/// <summary>
	/// Sets the size from a rectangle (x, y: its lower left corner; not kept)
	/// </summary>
	public void SetRect(float x, float y, float width, float height) {
		this.width = (int)System.Math.Round(width);
		this.height = (int)System.Math.Round(height);
	}
}
