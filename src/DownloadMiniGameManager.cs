using UnityEngine;

/// <summary>
/// ダウンロード中のタップミニゲーム.
/// </summary>
public class DownloadMiniGameManager : MonoBehaviour
{
	#region メンバ変数
	/// <summary>
	/// ゲーム終了.
	/// </summary>
	public System.Action FinishGame;

	/// <summary>
	/// ミニゲームの表示物.
	/// </summary>
	public GameObject MiniGameObj;
	/// <summary>
	/// 獲得エナジーの表示.
	/// </summary>
	public UILabel EnergyLbl;

	private bool m_bPlay;
	private int m_sTapCnt;
	private int m_sEnergy;
	#endregion

	/// <summary>
	/// ゲーム開始.
	/// </summary>
	public void Initialize()
	{
		m_bPlay = WowSystemManager.Instance.TapMiniGameFlag;
		m_sTapCnt = m_sEnergy = 0;
		EnergyLbl.text = "0";
		MiniGameObj.SetActive( m_bPlay );
	}

	/// <summary>
	/// タップ: TapMaxNum 回ごとに GetEnergy (1ゲーム EnergyMax まで).
	/// </summary>
	public void OnClickTap()
	{
		if( !m_bPlay ) return;
		++m_sTapCnt;
		if( m_sTapCnt % GameDataManager.TapMaxNum == 0 ) {
			m_sEnergy = System.Math.Min( m_sEnergy + GameDataManager.GetEnergy, GameDataManager.EnergyMax );
			EnergyLbl.text = m_sEnergy.ToString();
		}
	}

	/// <summary>
	/// 時間切れ: 獲得分を回復して終了.
	/// </summary>
	public void TimeUp()
	{
		m_bPlay = false;
		MiniGameObj.SetActive( false );
		GameDataManager.RecoveryStamina( m_sEnergy, false );
		if( FinishGame != null ) FinishGame();
	}
}
