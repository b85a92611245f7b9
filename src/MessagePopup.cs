/*
 * A generic message popup. Initialize takes the text and an optional OK callback from the args
 * table, and Start relies on those values when it shows the text in the game font and hides the OK
 * button if no callback was given. The OK button runs the callback before closing, while the close
 * button only closes.
 */
using UnityEngine;
using Torsato.Lib;
using System.Collections;

/// <summary>
/// <para>POP UP</para>
/// 
/// メッセージポップアップ.
/// </summary>
public class MessagePopup : TorsatoBasePopup {

    #region メンバ変数

    /// <summary>
    /// ラベル
    /// </summary>
    public UILabel MessageLbl;

    /// <summary>
    /// OKボタン
    /// </summary>
    public GameObject OKBtnObj;

    private string m_pMessageText;
    private System.Action m_pOkBtnCallback;
    private Color m_pBgColor;
    #endregion

	#region 初期化処理

    /// <summary>
    /// 初期化
    /// (利用前の準備をする内容)
    /// 基底クラスから呼ばれる
    /// </summary>
    public override void Initialize( Hashtable args )
    {
        m_pMessageText = (string)args["message_text"];
        // A missing "ok_btn_callback" key yields null, and Start then hides the OK button.
        m_pOkBtnCallback = (System.Action)args["ok_btn_callback"];
    }

	protected override void Start()
	{
		base.Start();
		MessageLbl.text = m_pMessageText;
		MessageLbl.trueTypeFont = GameDataManager.GameFont;
        if (m_pOkBtnCallback == null) OKBtnObj.SetActive(false);
	}
	#endregion

	#region ボタンイベント

	/// <summary>
	/// クローズボタン
	/// </summary>
	public void OnClickCloseBtn()
	{
		m_pSoundMng.PlaySe( SoundManager.eSe.Cancel );
		Close();
	}

	/// <summary>
	/// 確認ボタン
	/// </summary>
	public void OnClickOKBtn()
	{
		m_pSoundMng.PlaySe( SoundManager.eSe.Decide );
        // The callback runs before Close, so it executes while this popup still exists.
        if (m_pOkBtnCallback != null) m_pOkBtnCallback();
        Close();
	}
	#endregion
}
