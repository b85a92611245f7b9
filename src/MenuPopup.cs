/*
 * A system menu popup. Awake sets up the orientation switch, the language label and the news and
 * recommend buttons, and each button then leads to another popup or a setting. The orientation
 * buttons stay visible only in PORTRAIT_AND_LANDSCAPE mode; their textures mark the active
 * orientation and come from helpers that fall back to a shared common texture when a specific key
 * has none. Link buttons open WebViewPopup with a URL read from label text, other buttons open the
 * name, setting or language popups, and choosing the other orientation saves it through
 * GameDataManager.SetScreenOrientation and closes the menu.
 */
using UnityEngine;
using System.Collections;
using Torsato.Adventure;
using Torsato.Lib;

/// <summary>
/// <para>POP UP</para>
/// 
/// システムメニュー.
/// </summary>
public class MenuPopup : TorsatoBasePopup {

    #region メンバ変数

    public UITexture PortraitBtnTex;
    public UITexture LandscapeBtnTex;
    public UILabel LanguageBtnLbl;
    public GameObject ScreenOrientationContents;
    public Transform NewsBtnTra;
    public Transform RecommendBtnTra;

    /// <summary>
    /// Resource keys looked up in CommonResourceManager; as public serialized fields, their values
    /// can be overridden in the Unity inspector.
    /// </summary>
    public string portrait_btn_enable_key = "button/portrait_btn_enable.png";
    public string portrait_btn_disable_key = "button/portrait_btn_disable.png";
    public string landscape_btn_enable_key = "button/landscape_btn_enable.png";
    public string landscape_btn_disable_key = "button/landscale_btn_disable.png";

    /// <summary>
    /// Fallback keys used by the two helpers when the specific button texture is not found.
    /// </summary>
    public string btn_enable_key = "button/common_btn_off.png";
    public string btn_disable_key = "button/common_btn_disable.png";
	#endregion

	#region 初期化処理
	protected override void Awake()
	{
		base.Awake();

        // In any single-orientation mode the whole orientation switch is hidden and its textures
        // are never set.
        if (WowSystemManager.Instance.OrientationMode != WowSystemManager.eOrientationMode.PORTRAIT_AND_LANDSCAPE)
        {
			// 決められた縦横しかない場合
            ScreenOrientationContents.SetActive(false);
        }
        else
        {
			// 画像変更
            if (GameDataManager.GameDatas.screen_portrait)
            {
                // The enabled texture marks the orientation saved in the game data, and the
                // disabled texture marks the other one.
                PortraitBtnTex.mainTexture = getEnableBtnTex(portrait_btn_enable_key);
                LandscapeBtnTex.mainTexture = getDisableBtnTex(landscape_btn_disable_key);
            }
            else
            {
                PortraitBtnTex.mainTexture = getDisableBtnTex(portrait_btn_disable_key);
                LandscapeBtnTex.mainTexture = getEnableBtnTex(landscape_btn_enable_key);
            }
        }

            // The button label shows the entry of the start-up JSON's app.available_languages
            // array that is selected by the saved select_lang.
            LanguageBtnLbl.text = GameDataManager.start_up_json["app"]["available_languages"][GameDataManager.GameDatas.select_lang].str;
            LanguageBtnLbl.trueTypeFont = GameDataManager.GameFont;

            if (!GameDataManager.RecommendFlag)
            {
                // Without the recommend button, the news button moves into its slot so no gap is
                // left.
                NewsBtnTra.localPosition = RecommendBtnTra.localPosition;
                RecommendBtnTra.gameObject.SetActive(false);
            }
    }

    private Texture2D getEnableBtnTex(string key)
    {
        // Returns the texture for key, or the btn_enable_key texture when that lookup gives null;
        // the result is still null if both lookups fail.
        Texture2D tex = CommonResourceManager.GetTexture(key);
        if (tex == null) tex = CommonResourceManager.GetTexture(btn_enable_key);
        return tex;
    }

    private Texture2D getDisableBtnTex(string key)
    {
        // Same fallback as getEnableBtnTex, using btn_disable_key.
        Texture2D tex = CommonResourceManager.GetTexture(key);
        if (tex == null) tex = CommonResourceManager.GetTexture(btn_disable_key);
        return tex;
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
	/// ニュースボタン
	/// </summary>
	public void OnClickNewsBtn()
	{
		m_pSoundMng.PlaySe( SoundManager.eSe.Decide );
        Hashtable args = new Hashtable();
        // The URL comes from the "news_url" label text, so it can differ per label set.
        args.Add("url", CommonResourceManager.GetLabelText("news_url"));
        PopupController.CallPopup(PopupController.ePopup.WebViewPopup, args);
	}

    /// <summary>
    /// おすすめアプリボタン
    /// </summary>
    public void OnClickRecommendBtn()
    {
		m_pSoundMng.PlaySe( SoundManager.eSe.Decide );
        Hashtable args = new Hashtable();
        args.Add("url", CommonResourceManager.GetLabelText("recommend_url"));
        PopupController.CallPopup( PopupController.ePopup.WebViewPopup, args );
    }

	/// <summary>
	/// ヘルプボタン
	/// </summary>
	public void OnClickHelpBtn()
	{
		m_pSoundMng.PlaySe( SoundManager.eSe.Decide );
        Hashtable args = new Hashtable();
        args.Add("url", CommonResourceManager.GetLabelText("help_url"));
        PopupController.CallPopup( PopupController.ePopup.WebViewPopup, args );
	}

	/// <summary>
	/// プレイヤーの名前変更ボタン
	/// </summary>
	public void OnClickdNameEditBtn()
	{
		m_pSoundMng.PlaySe( SoundManager.eSe.Decide );
		// 名前入力画面
		PopupController.CallPopup( PopupController.ePopup.NameInputPopup );
	}

	/// <summary>
	/// アカウント連携ボタン
	/// </summary>
	public void OnClickAccountBtn()
	{
		m_pSoundMng.PlaySe( SoundManager.eSe.Decide );
	}

	/// <summary>
	/// ゲーム内設定ボタン
	/// </summary>
	public void OnClickSettingBtn()
	{
		m_pSoundMng.PlaySe( SoundManager.eSe.Decide );
        // The portrait or landscape variant of the settings popup is picked from the saved
        // orientation.
        PopupController.CallPopup(GameDataManager.GameDatas.screen_portrait ? PopupController.ePopup.SettingPopup_Portrait : PopupController.ePopup.SettingPopup_Landscape);
	}

    /// <summary>
    /// 言語選択ボタン
    /// </summary>
    public void OnClickAppInfoBtn()
    {
        m_pSoundMng.PlaySe(Torsato.Lib.SoundManager.eSe.Decide);
        // Opens the language selection popup.
        PopupController.CallPopup(PopupController.ePopup.LanguagePopup);
    }

    public void OnClickSO_PortraitBtn()
    {
        m_pSoundMng.PlaySe(Torsato.Lib.SoundManager.eSe.Decide);
        // 画面描画の方向へ移る
        if (!GameDataManager.GameDatas.screen_portrait)
        {
            PortraitBtnTex.mainTexture = getEnableBtnTex(portrait_btn_enable_key);
            LandscapeBtnTex.mainTexture = getDisableBtnTex(landscape_btn_disable_key);
            GameDataManager.SetScreenOrientation(true);
            Close();
        }
        
    }

    /// <summary>
    /// 押下ボタン
    /// </summary>
    public void OnClickSO_LandscapeBtn()
    {
        m_pSoundMng.PlaySe(Torsato.Lib.SoundManager.eSe.Decide);
        // 画面描画の方向へ移る
        if (GameDataManager.GameDatas.screen_portrait)
        {
            PortraitBtnTex.mainTexture = getDisableBtnTex(portrait_btn_disable_key);
            LandscapeBtnTex.mainTexture = getEnableBtnTex(landscape_btn_enable_key);
            GameDataManager.SetScreenOrientation(false);
            Close();
        }
    }
	#endregion
}
