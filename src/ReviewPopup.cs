/*
 * A review prompt driven by a three-state sequence in m_sState. From state 0 the left button moves
 * to state 1 (offer to send feedback) and the right button moves to state 2 (request for a store
 * rating). In state 1 the right button opens a support e-mail prefilled with app and device
 * details, and in state 2 it opens the store page. In states 1 and 2 the left button closes, as
 * the close button always does.
 */
using UnityEngine;
using System;

/// <summary>
/// <para>POP UP</para>
/// 
/// レビューポップアップ.
/// </summary>
public class ReviewPopup : TorsatoBasePopup {

    /// <summary>
    /// UI
    /// </summary>
    public UILabel ContentsLbl;
    public UILabel LeftBtnLbl;
    public UILabel RightBtnLbl;

    /// <summary>
    /// シーケンス
    /// </summary>
    private int m_sState;

    private string m_pEmailSubject = string.Empty;
    /// <summary>
    /// Template with eight placeholders, {0} to {7}, filled in order in OnClickRightBtn.
    /// </summary>
    private string m_pEmailBody = "Please write...\n\n\nInformation\naid:{0}\nuid:{1}\nos:{2}\nmodel:{3}\nlang:{4}\nc_ver:{5}\na_ver:{6}\nr_ver:{7}";


    /// <summary>
    /// 初期化
    /// </summary>
	protected override void Start ()
	{
        base.Start();
        ContentsLbl.text = CommonResourceManager.GetLabelText("label_review_enjoy");
        LeftBtnLbl.text = CommonResourceManager.GetLabelText("label_review_btn_not_really");
        RightBtnLbl.text = CommonResourceManager.GetLabelText("label_review_btn_yes");
        ContentsLbl.trueTypeFont = LeftBtnLbl.trueTypeFont = RightBtnLbl.trueTypeFont = GameDataManager.GameFont;
	}

	public void OnClickCloseBtn()
	{
		m_pSoundMng.PlaySe( Torsato.Lib.SoundManager.eSe.Cancel );
		Close();
	}

    public void OnClickLeftBtn()
    {
        m_pSoundMng.PlaySe(Torsato.Lib.SoundManager.eSe.Decide);
        if (m_sState == 0)
        {
            m_sState = 1;
            ContentsLbl.text = CommonResourceManager.GetLabelText("label_review_feedback");
            LeftBtnLbl.text = CommonResourceManager.GetLabelText("label_review_btn_no_thanks");
            RightBtnLbl.text = CommonResourceManager.GetLabelText("label_review_btn_ok_sure");
        }
        else Close();
    }

    public void OnClickRightBtn()
    {
        m_pSoundMng.PlaySe(Torsato.Lib.SoundManager.eSe.Decide);
        switch (m_sState)
        {
            case 0:
                m_sState = 2;
                ContentsLbl.text = CommonResourceManager.GetLabelText("label_review_please_star");
                LeftBtnLbl.text = CommonResourceManager.GetLabelText("label_review_btn_no_thanks");
                RightBtnLbl.text = CommonResourceManager.GetLabelText("label_review_btn_ok_sure");
                break;
            case 1:
                // Subject and body are percent-escaped so that they fit into the mailto query
                // string.
                m_pEmailSubject = Uri.EscapeDataString(m_pEmailSubject);
                
                string bv = BundleVersionCheck.BundleVersion;
                string appbv = string.Empty;
                string routebv = string.Empty;
                // Without start-up JSON, the app and route build versions stay empty in the mail.
                if (GameDataManager.start_up_json != null)
                {
                    appbv = GameDataManager.start_up_json["app"]["build_version"].n.ToString();
                    routebv = GameDataManager.start_up_json["route"]["route_build_version"].n.ToString();
                }
                // Replaces the template with its filled text; the popup closes right after
                // sending.
                m_pEmailBody = string.Format(m_pEmailBody, WowSystemManager.Instance.ApplicationId, SystemInfo.deviceUniqueIdentifier, SystemInfo.operatingSystem, SystemInfo.deviceModel, GameDataManager.GameDatas.select_lang, bv, appbv, routebv);
                m_pEmailBody = Uri.EscapeDataString(m_pEmailBody);
                Application.OpenURL("mailto:"+WowSystemManager.Instance.SupportMailAddress+"?subject=" + m_pEmailSubject + "&body=" + m_pEmailBody);
                Close();
                break;
            case 2:
                // Opens GameDataManager.StoreUrl directly and then closes.
                Application.OpenURL(GameDataManager.StoreUrl);
                Close();
                break;
        }
    }
}
