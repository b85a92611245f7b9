// Stand-in for NGUI's UIDragScrollView: holds the scroll view that dragging this object would scroll.
using UnityEngine;

/// <summary>
/// Drags a scroll view
/// </summary>
public class UIDragScrollView : MonoBehaviour {
	/// <summary>the scroll view dragged</summary>
	public UIScrollView scrollView;
}
