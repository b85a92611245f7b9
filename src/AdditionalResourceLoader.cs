using UnityEngine;

/// <summary>
/// ルートの追加リソース (シナリオ等) のダウンロード.
/// </summary>
public class AdditionalResourceLoader : MonoBehaviour
{
	/// <summary>
	/// 全て読み込んだ.
	/// </summary>
	public System.Action LoadEnd;

	private static AdditionalResourceLoader s_pInstance;

	/// <summary>
	/// ルートのリソースを読み込む. [home]
	/// </summary>
	public void Load( string routeId, bool background )
	{
	}

	/// <summary>
	/// 進捗 (0～1).
	/// </summary>
	public float Progress { get { return 0.0f; } }

	public static AdditionalResourceLoader Instance { get { return s_pInstance; } }
}
