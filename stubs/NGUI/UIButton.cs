// Stand-in for NGUI's UIButton: a component only switched on and off (the player calls the OnClick methods).
using UnityEngine;

/// <summary>
/// Button
/// </summary>
public class UIButton : MonoBehaviour {
}
