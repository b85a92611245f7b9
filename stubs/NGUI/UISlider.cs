// Stand-in for NGUI's UISlider: holds its value (the player calls the OnChange methods).
using UnityEngine;

/// <summary>
/// Slider
/// </summary>
public class UISlider : MonoBehaviour {
	/// <summary>position, 0 to 1</summary>
	public float value;
}
