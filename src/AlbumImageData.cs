using UnityEngine;

/// <summary>
/// アルバム画像のデータ.
/// </summary>
public class AlbumImageData
{
	/// <summary>
	/// アルバムID.
	/// </summary>
	public string id;
	/// <summary>
	/// アルバム画像.
	/// </summary>
	public Texture2D album_image;
}
