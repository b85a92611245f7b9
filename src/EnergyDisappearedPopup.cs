/*
 * A popup shown when energy runs out that counts down to the next recovery and offers a way to the
 * shop. Start reads the remaining seconds from TimeManager, may request a Tapjoy placement, and
 * shows a Chartboost interstitial on a rolling counter kept in the game data. Update shows the
 * placement once its content is ready, decreases the countdown every frame and redraws the
 * HH:MM:SS label only when the whole-second value changes. When the app returns from the
 * background, the remaining time is read again so the countdown includes the time spent paused.
 */
using UnityEngine;
using System.Collections;
using TapjoyUnity;
using Torsato.Lib;

/// <summary>
/// <para>POP UP</para>
/// 
/// エナジー消失ポップアップ.
/// </summary>
public class EnergyDisappearedPopup : TorsatoBasePopup {

    #region メンバ変数

    /// <summary>
    /// 時間ゲームオブジェクト
    /// </summary>
    public UILabel AtTimeLbl;

    /// <summary>
    /// タイマー開始フラグ
    /// </summary>
    private bool m_bIsTimer = false;

    /// <summary>
    /// スタミナ回復までにかかる時間
    /// </summary>
    private float m_fAtTimer;

    /// <summary>
    /// 前回の描画タイム
    /// </summary>
    private int m_sPrefTime;

    private int m_sHour;
    private int m_sMinute;
    private int m_sSecond;

    /// <summary>
    /// Created only when GameDataManager.TapjoyFlag is set; m_bTJPlacement makes ShowContent run at
    /// most once per popup.
    /// </summary>
    private TJPlacement m_pTJPlacement = null;
    private bool m_bTJPlacement = false;

	#endregion

	#region 初期化処理

	protected override void Start()
	{
		base.Start();

        m_fAtTimer = TimeManager.Instance.GetAtRecoveryTime();
        m_bIsTimer = true;
        AtTimeLbl.trueTypeFont = GameDataManager.GameFont;

        if (GameDataManager.TapjoyFlag)
        {
            m_pTJPlacement = TJPlacement.CreatePlacement("NoEnergy");
            // Content is requested only if Tapjoy is already connected; otherwise IsContentReady
            // is never expected to turn true here.
            if (Tapjoy.IsConnected) m_pTJPlacement.RequestContent(); 
        }

        if (GameDataManager.ChartBoostFlag)
        {
            // タイミングが0だった場合は確実に描画する
            int cnt = GameDataManager.GameDatas.chartboost_timing_cnt;
            // The counter cycles from 0 to ChartBoostTiming-1 and the ad shows only at 0, so with
            // a timing of 3 it appears on the 1st, 4th and 7th opening; a timing of 1 or less
            // shows it every time.
            if (cnt == 0) ChartboostSDK.Chartboost.showInterstitial(ChartboostSDK.CBLocation.HomeScreen);
            cnt++;
            if (cnt >= GameDataManager.ChartBoostTiming) cnt = 0;
            GameDataManager.GameDatas.chartboost_timing_cnt = cnt;
            GameDataManager.SaveData();
        }
	}

    /// <summary>
    /// バックグラウンドから復帰
    /// </summary>
    private void OnApplicationPause(bool isPause)
    {
        if( !isPause ) m_fAtTimer = TimeManager.Instance.GetAtRecoveryTime();
    }

	/// <summary>
	/// 毎フレーム実行.
	/// </summary>
	protected override void Update()
	{
		base.Update();
        if (!m_bTJPlacement && m_pTJPlacement != null && m_pTJPlacement.IsContentReady()) 
        {
            m_bTJPlacement = true;
            m_pTJPlacement.ShowContent();
        }
		//タイマーが有効なら
        if (m_bIsTimer)
        {
            m_fAtTimer -= Time.deltaTime;
            // Truncates toward zero: 3725.4 becomes 3725, which is drawn as 01:02:05 (1 hour, 125
            // left, 2 minutes, 5 seconds).
            int time = (int)(m_fAtTimer);
            // Values between -1 and 0 already truncate to 0, so the timer stops only after
            // dropping below -1, leaving the label at 00:00:00.
            if (time < 0) 
            {
                time = 0;
                m_bIsTimer = false;
            }
            // Comparing against the last drawn second rebuilds the string about once per second
            // instead of every frame.
            if (time != m_sPrefTime)
            {
                m_sPrefTime = time;

                // 時間に変換
                m_sHour = (time / 3600);
                time %= 3600;
                m_sMinute = time / 60;
                m_sSecond = time % 60;
                AtTimeLbl.text = string.Format("{0:00}:{1:00}:{2:00}", m_sHour, m_sMinute, m_sSecond);
            }
        }
    }
	#endregion

	#region ボタン

	/// <summary>
	/// クローズボタン
	/// </summary>
	public void OnClickCloseBtn()
	{
		m_pSoundMng.PlaySe( SoundManager.eSe.Cancel );
		Close();
	}

	/// <summary>
	/// ショップご案内へボタン
	/// </summary>
	public void OnClickGoShopBtn()
	{
		m_pSoundMng.PlaySe( SoundManager.eSe.Decide );
        // The shop popup variant follows the saved screen orientation, and this popup then closes
        // itself.
        PopupController.CallPopup(GameDataManager.GameDatas.screen_portrait ? PopupController.ePopup.ShopPopup_Portrait : PopupController.ePopup.ShopPopup_Landscape, null, null);
        Close();
	}
	#endregion
}
