using System;
using UnityEngine;

/// <summary>
/// サーバー時刻とスタミナ回復時刻の管理.
/// </summary>
public class TimeManager
{
	#region メンバ変数
	private static TimeManager s_pInstance = new TimeManager();

	public static TimeManager Instance { get { return s_pInstance; } }

	/// <summary>
	/// スタミナ回復までにかかる時間（秒）.
	/// </summary>
	public int RecoveryTime = 30 * 60;

	/// <summary>
	/// サーバー時刻とローカル時刻の差（秒）.
	/// </summary>
	private long m_lOffset;

	/// <summary>
	/// タイマーが有効か.
	/// </summary>
	private bool m_bTimerEnable = true;

	private const string RECOVERY_TIME_KEY = "recovery_time";
	private const string SHARE_TIME_KEY = "share_time";
	#endregion

	#region 時刻
	/// <summary>
	/// 現在のサーバー時刻（unix秒）.
	/// </summary>
	private long Now { get { return DateTimeOffset.UtcNow.ToUnixTimeSeconds() + m_lOffset; } }

	/// <summary>
	/// 保存された回復時刻（unix秒、未設定なら0）.
	/// </summary>
	private long SavedRecoveryTime {
		get {
			long t;
			return long.TryParse(PlayerPrefs.GetString(RECOVERY_TIME_KEY, string.Empty), out t) ? t : 0;
		}
	}

	/// <summary>
	/// unix秒をローカル時刻の "HH:mm" に.
	/// </summary>
	private static string toTimeStr( long time )
	{
		return DateTimeOffset.FromUnixTimeSeconds(time).LocalDateTime.ToString("HH:mm");
	}

	/// <summary>
	/// サーバー時刻を受け取りローカル時刻との差を保持.
	/// </summary>
	public void UpdateTime( long serverTime )
	{
		m_lOffset = serverTime - DateTimeOffset.UtcNow.ToUnixTimeSeconds();
	}
	#endregion

	#region スタミナ回復
	/// <summary>
	/// 毎フレーム: 回復時刻を過ぎてスタミナが0なら回復.
	/// </summary>
	public void UpdateTime()
	{
		if (m_bTimerEnable && GameDataManager.GameDatas.tap_stamina == 0 && CheckTimeRecovery())
		{
			GameDataManager.RecoveryStamina(GameDataManager.DefaultEnergy);
		}
	}

	/// <summary>
	/// 回復時刻を今から回復時間後に設定.
	/// </summary>
	public void ResetRecoveryTime()
	{
		PlayerPrefs.SetString(RECOVERY_TIME_KEY, (Now + RecoveryTime).ToString());
	}

	/// <summary>
	/// 回復までの残り秒数.
	/// </summary>
	public int GetAtRecoveryTime()
	{
		return (int)Math.Max(0, SavedRecoveryTime - Now);
	}

	/// <summary>
	/// 回復時刻を過ぎたか.
	/// </summary>
	public bool CheckTimeRecovery()
	{
		return SavedRecoveryTime <= Now;
	}

	/// <summary>
	/// 回復時刻 "HH:mm".
	/// </summary>
	public string GetRecoveryTimeStr()
	{
		return toTimeStr(SavedRecoveryTime);
	}

	/// <summary>
	/// 現在時刻 "HH:mm".
	/// </summary>
	public string GetNowTimeStr()
	{
		return toTimeStr(Now);
	}

	/// <summary>
	/// シェアした時刻を保存.
	/// </summary>
	public void SetShare()
	{
		PlayerPrefs.SetString(SHARE_TIME_KEY, Now.ToString());
	}

	/// <summary>
	/// タイマー停止（アプリ中断）.
	/// </summary>
	public void SetDisableTimer()
	{
		m_bTimerEnable = false;
	}

	/// <summary>
	/// タイマー再開（アプリ復帰）.
	/// </summary>
	public void SetEnableTimer()
	{
		m_bTimerEnable = true;
	}
	#endregion
}
