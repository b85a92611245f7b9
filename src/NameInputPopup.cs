/*
 * Lets the player edit their last and first names. Start fills both labels from the saved game
 * data. The decide button stores the label text locally, saves it, and sends it to the server
 * through a new ServerRequest object for the user_update API before closing.
 */
using UnityEngine;

/// <summary>
/// <para>POP UP</para>
/// 
/// プレイヤー名前入力.
/// </summary>
public class NameInputPopup : TorsatoBasePopup {

    #region メンバ変数
    /// <summary>
    /// UIラベル
    /// </summary>
    public UILabel LastNameLbl;
    public UILabel FirstNameLbl;

    private GameData m_pGameData;
    #endregion

    #region プレイヤー名前入力
    /// <summary>
    /// 初期化
    /// </summary>
	protected override void Start ()
	{
        base.Start();
        m_pGameData = GameDataManager.GameDatas;
        LastNameLbl.text = m_pGameData.user_last_name;
        FirstNameLbl.text = m_pGameData.user_first_name;
        FirstNameLbl.trueTypeFont = LastNameLbl.trueTypeFont = GameDataManager.GameFont;
	}

    /// <summary>
    /// 決定ボタン
    /// </summary>
    public void OnClickDecideBtn()
    {
        m_pSoundMng.PlaySe(Torsato.Lib.SoundManager.eSe.Decide);

        // The label text is used as is, so empty or unchanged names are saved and sent unchanged.
        string lastName = LastNameLbl.text;
        string firstName = FirstNameLbl.text;

        m_pGameData.user_last_name = lastName;
        m_pGameData.user_first_name = firstName;
        GameDataManager.SaveData();

        // A new GameObject is created to host the ServerRequest component; its form carries only
        // the two name fields.
        GameObject obj = new GameObject("user_up_date_request");
        ServerRequest script = obj.AddComponent<ServerRequest>();
        WWWForm param = new WWWForm();
        param.AddField("last_name", lastName);
        param.AddField("first_name", firstName);

        // ここはユーザーIDだけで通信する
        script.SetParam(ServerRequest.eApi.user_update, param, true, true, false, false, 0);
        Close();
    }
    #endregion
}
