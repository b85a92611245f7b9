/*
 * A debug panel that displays and edits the saved progress held in GameDataManager.GameDatas.
 * Start reads the route, scenario, line, energy and good feeling values into labels and seeds the
 * two input boxes. Each button changes one field, saves through GameDataManager.SaveData and
 * refreshes its label. The update button jumps to a chosen scenario and line by saving and then
 * loading scenes, while the two delete buttons wipe the saved user data or the downloaded files
 * and quit.
 */
using UnityEngine;
using System.Collections;
using Torsato.Adventure;
using Torsato.Lib;

/// <summary>
/// <para>POP UP</para>
/// 
/// デバッグメニュー.
/// </summary>
public class DebugPopup : TorsatoBasePopup {

    #region メンバ変数
    /// <summary>
    /// UIラベル
    /// </summary>
    public UILabel RouteIdLbl;
    public UILabel ScenarioIdLbl;
    public UILabel LineIdLbl;
    public UILabel EnergyLbl;
    public UILabel GoodFeelingLbl;

    /// <summary>
    /// 入力Box
    /// </summary>
    public UILabel InputScenarioIdLbl;
    public UILabel InputLineIdLbl;

    /// <summary>
    /// Cached from GameDataManager.GameDatas in Start; the good feeling and update handlers write
    /// through it, while setEnergy goes through GameDataManager.GameDatas directly.
    /// </summary>
    private GameData m_pGameData;

    /// <summary>
    /// 会話システムのポインタ
    /// </summary>
    private TalkSystem m_pTalkSystem;
    #endregion

    #region デバッグパネル
    /// <summary>
    /// 初期化
    /// </summary>
    public override void Initialize(Hashtable args)
    {
        // Casts the "talk_system" entry of the args table; a missing key gives null, and an entry
        // of another type throws InvalidCastException.
        m_pTalkSystem = (TalkSystem)args["talk_system"];
    }

    /// <summary>
    /// 初期化
    /// </summary>
    protected override void Start ()
	{
        base.Start();
        m_pGameData = GameDataManager.GameDatas;
        RouteIdLbl.text = string.Format("route id : {0}", m_pGameData.route_id);
        ScenarioIdLbl.text = string.Format("scenario id : {0}", m_pGameData.scenario_index);
        LineIdLbl.text = string.Format("line index : {0}", m_pGameData.action_index);
        EnergyLbl.text = string.Format("energy : {0}", m_pGameData.tap_stamina);
        GoodFeelingLbl.text = string.Format("good feeling : {0}", m_pGameData.good_feeling);

        // The input boxes start out holding the current indices, so pressing update without edits
        // saves the same values.
        InputScenarioIdLbl.text = m_pGameData.scenario_index.ToString();
        InputLineIdLbl.text = m_pGameData.action_index.ToString();
    }

    /// <summary>
    /// クローズボタン
    /// </summary>
    public void OnClickCloseBtn()
    {
        m_pSoundMng.PlaySe(SoundManager.eSe.Cancel);
        Close();
    }

    /// <summary>
    /// エナジー0ボタン
    /// </summary>
    public void OnClickZeroEnergyBtn()
    {
        m_pSoundMng.PlaySe(SoundManager.eSe.Decide);
        // Passing 0 clears the energy instead of adding to it.
        setEnergy(0);
    }

    /// <summary>
    /// エナジー + 300ボタン
    /// </summary>
    public void OnClickAddEnergyBtn()
    {
        m_pSoundMng.PlaySe(SoundManager.eSe.Decide);
        // Adds 300 to the current energy rather than setting it.
        setEnergy(300);
    }

    /// <summary>
    /// ゴッドフィーリング 0ボタン
    /// </summary>
    public void OnClickZeroGoodFeelingBtn()
    {
        m_pSoundMng.PlaySe(SoundManager.eSe.Decide);
        m_pGameData.good_feeling = 0;
        GameDataManager.SaveData();
        GoodFeelingLbl.text = string.Format("good feeling : {0}", m_pGameData.good_feeling);
    }

    /// <summary>
    /// ゴッドフィーリング +1ボタン
    /// </summary>
    public void OnClickAddGoodFeelingBtn()
    {
        m_pSoundMng.PlaySe(SoundManager.eSe.Decide);
        m_pGameData.good_feeling++;
        GameDataManager.SaveData();
        GoodFeelingLbl.text = string.Format("good feeling : {0}", m_pGameData.good_feeling);
    }

    /// <summary>
    /// エナジー設定
    /// </summary>
    private void setEnergy( int energy )
    {
        // Zero is treated as a reset and any other value is added, so 300 on a stamina of 50 gives
        // 350.
        if( energy == 0 ) GameDataManager.GameDatas.tap_stamina = 0;
        else GameDataManager.GameDatas.tap_stamina += energy;
        GameDataManager.SaveData();
        EnergyLbl.text = string.Format("energy : {0}", GameDataManager.GameDatas.tap_stamina);
    }

    /// <summary>
    /// 更新ボタン押下
    /// </summary>
    public void OnClickUpdateBtn()
    {
        m_pSoundMng.PlaySe(SoundManager.eSe.Decide);
        // If either box is empty, only the sound plays; text that is not a number makes int.Parse
        // throw a FormatException before anything is assigned or saved.
        if (InputScenarioIdLbl.text == string.Empty || InputLineIdLbl.text == string.Empty) return;
        m_pGameData.scenario_index = int.Parse(InputScenarioIdLbl.text);
        m_pGameData.action_index = int.Parse(InputLineIdLbl.text);

        // The new indices are saved before any scene load is requested.
        GameDataManager.SaveData();

        Application.LoadLevel("Home");
        Application.LoadLevel("Adventure");
    }

    /// <summary>
    /// ユーザー情報削除
    /// </summary>
    public void OnClickDeleteUserData()
    {
        m_pSoundMng.PlaySe(SoundManager.eSe.Decide);
        // Overwrites the saved game data entry stored under WowSystemManager.GAME_DATA with an
        // empty string instead of deleting the key, then quits the app.
        PlayerPrefs.SetString(WowSystemManager.GAME_DATA, string.Empty);
        Application.Quit();
    }

    /// <summary>
    /// リソース削除
    /// </summary>
    public void OnClickDeleteResourceData()
    {
        m_pSoundMng.PlaySe(SoundManager.eSe.Decide);
        // Deletes the whole persistentDataPath folder recursively, including anything else stored
        // there; the Exists check lets a missing folder skip straight to quitting.
        if (System.IO.Directory.Exists(Application.persistentDataPath))
            System.IO.Directory.Delete(Application.persistentDataPath, true);
        Application.Quit();
    }
    #endregion
}
