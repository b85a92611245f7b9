// Stand-in for NGUI's UIScrollView: holds its content pivot; nothing is scrolled.
using UnityEngine;

/// <summary>
/// Scrolling area
/// </summary>
public class UIScrollView : MonoBehaviour {
	/// <summary>where the content is aligned</summary>
	public UIWidget.Pivot contentPivot = UIWidget.Pivot.TopLeft;

	/// <summary>
	/// Moves back to the start (nothing is scrolled here)
	/// </summary>
	public void ResetPosition() {
	}
}
