using UnityEngine;

/// <summary>
/// キーのテクスチャを UITexture に設定する.
/// </summary>
public class TextureSetter : MonoBehaviour
{
	/// <summary>
	/// CommonResourceManager.GetTexture のキー.
	/// </summary>
	public string TextureKeyName;

	void Start()
	{
		Reload();
	}

	/// <summary>
	/// キーのテクスチャを設定し直す.
	/// </summary>
	public void Reload()
	{
		UITexture tex = GetComponent<UITexture>();
		Texture2D texture = CommonResourceManager.GetTexture( TextureKeyName );
		if( tex != null && texture != null ) tex.mainTexture = texture;
	}
}
