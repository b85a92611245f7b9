/*
 * Keeps the current language's labels and the loaded textures in static dictionaries behind one
 * shared instance. Loading a language stores every label, fetches the labels whose text starts
 * with the texture prefix, and then raises ChangeLanguage. Album loading reads the start-up JSON's
 * app.album entries, fetches their resources, builds one AlbumImageData per key and then raises
 * AlbumLoadEnd. Textures are stored and found under a key with the prefix and any query string
 * removed.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 共通リソース (ラベル・テクスチャ・アルバム画像) の管理.
/// </summary>
public class CommonResourceManager
{
	#region メンバ変数
	/// <summary>
	/// 言語が切り替わった.
	/// </summary>
	public System.Action ChangeLanguage;
	/// <summary>
	/// アルバム画像の読み込みが終わった.
	/// </summary>
	public System.Action AlbumLoadEnd;

	private static CommonResourceManager s_pInstance = new CommonResourceManager();
	private static Dictionary<string, string> s_pLabels = new Dictionary<string, string>();
	private static Dictionary<string, Texture2D> s_pTextures = new Dictionary<string, Texture2D>();
	private static Dictionary<string, AlbumImageData> s_pAlbumDataList = new Dictionary<string, AlbumImageData>();

	private const string TEXTURE_HEAD = "resource/texture/";
	#endregion

	/// <summary>
	/// 言語のラベルを保持し、その中のテクスチャを読み込んでから ChangeLanguage を呼ぶ.
	/// </summary>
	public void LoadLabelList( JSONObject lang )
	{
		// The previous language's labels are dropped first, so a key missing from the new list
		// falls back to the key itself in GetLabelText.
		s_pLabels.Clear();
		List<string> textures = new List<string>();
		for( int i = 0; i < lang.list.Count; i++ ) {
			string text = lang.list[ i ].str;
			s_pLabels[ lang.keys[ i ] ] = text;
			if( text != null && text.StartsWith( TEXTURE_HEAD ) ) textures.Add( text );
		}
		LoadTextures( textures, delegate {
			if( ChangeLanguage != null ) ChangeLanguage();
		} );
	}

	/// <summary>
	/// テクスチャのパス (?ver= 付きも可) を読み込んで保持する.
	/// </summary>
	public void LoadTextures( List<string> paths, System.Action loadEnd )
	{
		// rest counts the loaders still pending. Each callback decrements it, and the last one
		// calls loadEnd whether or not its texture arrived. An empty list calls loadEnd at once,
		// before this method returns.
		int rest = paths.Count;
		if( rest == 0 ) {
			loadEnd();
			return;
		}
		foreach( string path in paths ) {
			string key = textureKey( path );
			GameObject go = new GameObject( "texture loader" );
			ResourceLoader loader = go.AddComponent<ResourceLoader>();
			loader.TextureLoadEnd += delegate( int seq, Texture2D tex ) {
				// A failed load leaves any texture already stored under the key in place.
				if( tex != null ) s_pTextures[ key ] = tex;
				if( --rest == 0 ) loadEnd();
			};
			loader.DownLoad( ResourceLoader.eResourceType.texture, TEXTURE_HEAD + key );
		}
	}

	/// <summary>
	/// アルバム画像 (app.album) を読み込む.
	/// </summary>
	public void LoadAlbumResource()
	{
		JSONObject albums = GameDataManager.start_up_json[ "app" ][ "album" ];
		List<string> paths = new List<string>();
		for( int i = 0; i < albums.list.Count; i++ ) {
			paths.Add( albums.list[ i ][ "resource" ].str );
		}
		LoadTextures( paths, delegate {
			for( int i = 0; i < albums.list.Count; i++ ) {
				AlbumImageData data = new AlbumImageData();
				data.id = albums.keys[ i ];
				// paths and albums.list share indices, so entry i finds its texture by its own
				// resource path; a failed load gives a null album_image.
				data.album_image = GetTexture( paths[ i ] );
				s_pAlbumDataList[ data.id ] = data;
			}
			if( AlbumLoadEnd != null ) AlbumLoadEnd();
		} );
	}

	/// <summary>
	/// "resource/texture/" と "?ver=" を除いたキー.
	/// </summary>
	private static string textureKey( string path )
	{
		// Example: "resource/texture/bg.png?ver=3" loses "?ver=3" and then the prefix, giving
		// "bg.png"; a path without the prefix keeps the rest of its text unchanged.
		int num = path.IndexOf( "?" );
		if( num != -1 ) path = path.Substring( 0, num );
		return path.StartsWith( TEXTURE_HEAD ) ? path.Substring( TEXTURE_HEAD.Length ) : path;
	}

	/// <summary>
	/// 現在の言語のラベル.
	/// </summary>
	public static string GetLabelText( string key )
	{
		string text;
		// A missing key returns the key itself rather than null.
		return s_pLabels.TryGetValue( key, out text ) ? text : key;
	}

	/// <summary>
	/// 読み込み済みのテクスチャ.
	/// </summary>
	public static Texture2D GetTexture( string path )
	{
		Texture2D tex;
		return ( path != null && s_pTextures.TryGetValue( textureKey( path ), out tex ) ) ? tex : null;
	}

	public static CommonResourceManager Instance { get { return s_pInstance; } }
	public static Dictionary<string, AlbumImageData> AlbumDataList { get { return s_pAlbumDataList; } }
}
