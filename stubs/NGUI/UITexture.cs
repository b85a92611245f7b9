// Stand-in for NGUI's UITexture: a widget showing a texture, held only.
using UnityEngine;

/// <summary>
/// Widget showing one texture
/// </summary>
public class UITexture : UIBasicSprite {
	/// <summary>the texture shown</summary>
	public Texture mainTexture;

	/// <summary>whether the texture's own aspect ratio is kept (held only)</summary>
	public bool fixedAspect;
}
