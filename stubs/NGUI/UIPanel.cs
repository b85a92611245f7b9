// Stand-in for NGUI's UIPanel: holds its clip region.
using UnityEngine;

/// <summary>
/// Panel that clips its widgets: the clip region is held
/// </summary>
public class UIPanel : MonoBehaviour {
	/// <summary>clip region: center x, y and size z (width), w (height)</summary>
	public Vector4 baseClipRegion;

	/// <summary>
	/// Size of the visible area: the clip region's size
	/// </summary>
	public Vector2 GetViewSize() {
		return new Vector2(baseClipRegion.z, baseClipRegion.w);
	}
}
