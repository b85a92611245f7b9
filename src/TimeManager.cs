using UnityEngine;

/// <summary>
/// サーバー時刻とスタミナ回復時刻の管理.
/// </summary>
public class TimeManager
{
	private static TimeManager s_pInstance = new TimeManager();

	public static TimeManager Instance { get { return s_pInstance; } }

	// [energy] のボディ.
	public void UpdateTime( long serverTime ) { }
	public void UpdateTime() { }
	public void ResetRecoveryTime() { }
	public int GetAtRecoveryTime() { return 0; }
	public bool CheckTimeRecovery() { return true; }
	public string GetRecoveryTimeStr() { return string.Empty; }
	public string GetNowTimeStr() { return string.Empty; }
	public void SetShare() { }
	public void SetDisableTimer() { }
	public void SetEnableTimer() { }
}
