// Stand-in for the E-mote player component (animated character): holds what it is given, draws nothing.
using UnityEngine;

/// <summary>
/// E-mote character player: the data, timeline and color are held
/// </summary>
public class EmotePlayer : MonoBehaviour {
	/// <summary>timeline playing</summary>
	public string mainTimelineLabel;

	/// <summary>tint color</summary>
	public Color mainColor = Color.white;

	/// <summary>the E-mote data files last loaded</summary>
	public byte[][] Data { get; private set; }

	/// <summary>
	/// Loads the character's data files
	/// </summary>
	public void LoadData(byte[][] datas) {
		Data = datas;
	}
}
