using UnityEngine;
using System.Collections;
using Torsato.Lib;

/// <summary>
/// <para>POP UP</para>
/// 
/// 言語選択.
/// </summary>
public class LanguagePopup : TorsatoBasePopup {

    #region メンバ変数
    /// <summary>
    /// ボタン配置間隔
    /// </summary>
    private const float BTN_OFFSET_Y = 150f;

    /// <summary>
    /// ボタンScrollView
    /// </summary>
    public UIScrollView ScrollViewCom;

    /// <summary>
    /// 言語選択用ボタンテンプレート
    /// </summary>
    public GameObject LangBtnTemplateObj;

    /// <summary>
    /// 言語ボタン情報
    /// </summary>
    private class BtnContents
    {
        public GameObject ContentsObj;
        public UILabel BtnLbl;
        public UIDragScrollView DragScrollView;

        /// <summary>
        /// The template clone must have a child named "Label". Its text is the display name from
        /// available_languages[locale].
        /// </summary>
        public BtnContents(GameObject obj, string locale)
        {
            ContentsObj = obj;
            Transform basicTra = obj.transform;
            DragScrollView = basicTra.GetComponent<UIDragScrollView>();
            BtnLbl = basicTra.FindChild("Label").GetComponent<UILabel>();
            BtnLbl.text = GameDataManager.start_up_json["app"]["available_languages"][locale].str;
            BtnLbl.trueTypeFont = GameDataManager.GetFont(locale);
        }
        /// <summary>
        /// 表示
        /// </summary>
        public bool Visible
        {
            get { return ContentsObj.activeInHierarchy; }
            set { ContentsObj.SetActive(value); }
        }
    }
    #endregion

    #region 一覧処理
    // Use this for initialization
	protected override void Start ()
	{
		base.Start();

        // 言語選択用ボタンの生成
        BtnContents btn = null;
        string name = string.Empty;
        // The order of the keys in "lang" fixes the button order. Button i maps back to keys[i]
        // through its object name.
        JSONObject json = GameDataManager.start_up_json["app"]["lang"];
        for( int i = 0; i < json.list.Count; i++ )
        {
			// オブジェクト生成
            GameObject obj = (GameObject)Instantiate( LangBtnTemplateObj );
            if( obj == null ) continue;
			// 名前登録
            name = i.ToString();
            // OnClickLangBtn parses this name back, so changing the prefix or the format breaks
            // the lookup.
            obj.name = "LangBtn" + name;
			// オブジェクトツリー登録
            obj.transform.parent = ScrollViewCom.transform;
            obj.transform.localScale = Vector2.one;
            // Buttons stack downward 150 apart: i=0 at y=150, i=1 at 0, i=2 at -150.
            obj.transform.localPosition = new Vector2(0, BTN_OFFSET_Y - (i * BTN_OFFSET_Y));
			// 情報登録
			btn = new BtnContents(obj, json.keys[i]);
			// スクロールビューにドラック移動を登録
            btn.DragScrollView.scrollView = ScrollViewCom;
        }

        // Destroyed only after every clone is made, so the template itself never shows as an extra
        // button.
        Destroy(LangBtnTemplateObj);
        ScrollViewCom.ResetPosition();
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
    /// 言語ボタンの押下
    /// </summary>
    public void OnClickLangBtn(GameObject btnObj)
    {
        string objName = btnObj.name;
        if (objName.IndexOf("LangBtn") == -1) return;
        // Strips the 7-character "LangBtn" prefix, so "LangBtn12" becomes "12".
        string localeIndex = objName.Remove(0, 7);
        m_pSoundMng.PlaySe(Torsato.Lib.SoundManager.eSe.Decide);
        string localeName = GameDataManager.start_up_json["app"]["lang"].keys[int.Parse(localeIndex)];

        // 選択している言語のシナリオが存在しない場合は、それを知らせるだけのポップアップを出す
        if (!System.IO.File.Exists(GameDataManager.GameDatas.GetScenarioPath(localeName)))
        {
            Hashtable args = new Hashtable();
            args.Add("message_text", "Transition destination of the scenario could not be found.");
            PopupController.CallPopup(PopupController.ePopup.MessagePopup, args);
            return;
        }
        else
        {
            GameDataManager.SelectLang(localeName);
        }
        Close();
    }
    #endregion
}
