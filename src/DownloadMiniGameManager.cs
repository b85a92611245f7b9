using UnityEngine;

/// <summary>
/// ダウンロード中のタップミニゲーム.
/// </summary>
public class DownloadMiniGameManager : MonoBehaviour
{
	/// <summary>
	/// ゲーム終了.
	/// </summary>
	public System.Action FinishGame;

	/// <summary>
	/// ゲーム開始. [home]
	/// </summary>
	public void Initialize()
	{
	}

	/// <summary>
	/// 時間切れ. [home]
	/// </summary>
	public void TimeUp()
	{
	}
}
