/*
 * Downloads a route's scenario zip and any extra files listed for that route in the startup JSON,
 * then extracts the zip into persistent storage. Load puts the zip first in the file list and
 * hands the list to one ResourceLoader on a child object. It counts the loader's BytesLoadEnd
 * calls, and when the count reaches the list length it destroys the loader, saves game data and,
 * for foreground loads, raises LoadEnd. Progress reads counters that only foreground loads set,
 * and Instance lazily creates one object that survives scene loads.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// ルートの追加リソース (シナリオ等) のダウンロード.
/// </summary>
public class AdditionalResourceLoader : MonoBehaviour
{
	#region メンバ変数
	/// <summary>
	/// 全て読み込んだ.
	/// </summary>
	public System.Action LoadEnd;

	private static AdditionalResourceLoader s_pInstance;
	private int m_sFileNum;
	private int m_sLoadedNum;
	#endregion

	/// <summary>
	/// ルートのシナリオ zip と追加リソースを読み込み、zip を展開する.
	/// </summary>
	public void Load( string routeId, bool background )
	{
		string script = GameDataManager.RouteList[ routeId ][ "script" ].str;
		List<string> files = new List<string>();
		files.Add( script );
		JSONObject additional = GameDataManager.start_up_json[ "route" ][ "additional_resources" ][ "routes" ];
		if( additional != null && additional[ routeId ] != null ) {
			foreach( JSONObject file in additional[ routeId ].list ) {
				// Any query string is dropped, so "img/a.png?v=3" is requested as "img/a.png".
				files.Add( file.str.Split( '?' )[ 0 ] );
			}
		}
		// Background loads leave the counters alone, so Progress keeps describing the last
		// foreground load.
		if( !background ) {
			m_sFileNum = files.Count;
			m_sLoadedNum = 0;
		}
		GameObject obj = new GameObject( "additional loader" );
		obj.transform.parent = transform;
		ResourceLoader loader = obj.AddComponent<ResourceLoader>();
		int loaded = 0;
		bool extracted = false;
		loader.BytesLoadEnd += delegate( int seq, byte[] bytes ) {
			// 先頭がシナリオの zip.
			if( loaded++ == 0 && bytes != null ) {
				// The zip is extracted beside itself without the extension, so "route1.zip"
				// becomes the folder "route1", and the zip file is then deleted.
				string path = Application.persistentDataPath + "/" + script;
				System.IO.Compression.ZipFile.ExtractToDirectory( new System.IO.MemoryStream( bytes ), path.Replace( ".zip", string.Empty ), true );
				System.IO.File.Delete( path );
				extracted = true;
			}
			if( !background ) m_sLoadedNum = loaded;
			// Every call is counted, including those with null bytes, so completion depends only
			// on the number of calls and not on success.
			if( loaded < files.Count ) return;
			Destroy( obj );
			// 展開できなかったルートは次回もう一度読み込む.
			if( extracted ) GameDataManager.GameDatas.route_version_up_list.Remove( routeId );
			GameDataManager.SaveData();
			if( !background && LoadEnd != null ) LoadEnd();
		};
		loader.DownLoad( ResourceLoader.eResourceType.bytes, files, false );
	}

	/// <summary>
	/// 進捗 (0～1).
	/// </summary>
	public float Progress { get { return m_sFileNum == 0 ? 0.0f : (float)m_sLoadedNum / m_sFileNum; } }

	/// <summary>
	/// シーンをまたいで残るインスタンス (初回に作る).
	/// </summary>
	public static AdditionalResourceLoader Instance
	{
		get {
			if( s_pInstance == null ) {
				GameObject obj = new GameObject( "AdditionalResourceLoader" );
				DontDestroyOnLoad( obj );
				s_pInstance = obj.AddComponent<AdditionalResourceLoader>();
			}
			return s_pInstance;
		}
	}
}
