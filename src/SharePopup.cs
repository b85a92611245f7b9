/*
 * A share popup. Its share button opens a web view at the SNS URL with the application ID and
 * device ID as query parameters, then grants the share energy bonus and records the share with
 * TimeManager. The web view callback is subscribed but has an empty body.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// <para>POP UP</para>
/// 
/// シェアポップアップ.
/// </summary>
public class SharePopup : TorsatoBasePopup {

    #region クローズ処理

    /// <summary>
    /// クローズボタン
    /// </summary>
	public void OnClickCloseBtn()
	{
		m_pSoundMng.PlaySe( Torsato.Lib.SoundManager.eSe.Cancel );
		Close();
	}

    public void OnClickShareBtn()
    {
        m_pSoundMng.PlaySe(Torsato.Lib.SoundManager.eSe.Decide);
        Hashtable args = new Hashtable();
        // Builds the query as the label URL followed by ?application_id=...&uid=..., so the
        // sns_url label text itself must not already contain a query string.
        args.Add("url", string.Format("{0}?application_id={1}&uid={2}", CommonResourceManager.GetLabelText("sns_url"), WowSystemManager.Instance.ApplicationId, SystemInfo.deviceUniqueIdentifier));
        WebViewPopup p = (WebViewPopup)PopupController.CallPopup(PopupController.ePopup.WebViewPopup, args);
        p.WebViewCallback += OnWebViewCallback;

        // スタミナの回復
        GameDataManager.RecoveryStamina(GameDataManager.ShareRecoveryEnergy, true);
        TimeManager.Instance.SetShare();
    }

    // Webビューの閉じたときに呼ばれる
    private void OnWebViewCallback(string msg)
    {
    }
    #endregion
}
