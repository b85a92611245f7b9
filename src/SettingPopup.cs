/*
 * A volume settings popup with sliders for BGM, SE and voice. Start sets each slider from the
 * saved game data. Each change handler stores a value rounded to two decimals and applies the
 * unrounded value to SoundManager at once, while only the close button writes the data to storage.
 */
using UnityEngine;
using Torsato.Lib;

/// <summary>
/// <para>POP UP</para>
/// 
/// <para>初期設定ポップアップ.</para>
/// 
/// ・音量調整(3種類)
/// </summary>
public class SettingPopup : TorsatoBasePopup {

    #region メンバ変数
    /// <summary>
    /// スライダーのUIオブジェクト
    /// </summary>
    public UISlider BgmSlider;
    public UISlider SeSlider;
    public UISlider VoiceSlider;

    private GameData m_pGameData;
    #endregion

    #region 初期化処理
	protected override void Start()
	{
		base.Start();
        m_pGameData = GameDataManager.GameDatas; 
		// The saved volumes are doubles and are cast to float for the slider.
		BgmSlider.value = (float)m_pGameData.bgm_volume;
		SeSlider.value = (float)m_pGameData.se_volume;
		VoiceSlider.value = (float)m_pGameData.voice_volume;
	}
	#endregion

	#region ボタンイベント

	/// <summary>
	/// BGMスライダーの値が変わった時
	/// </summary>
	/// <param name="val">この値は0～1の小数です</param>
	public void OnChangeBgmValue( float val )
	{
        // AwayFromZero rounds a midpoint up in magnitude, so 0.125 becomes 0.13 instead of the
        // 0.12 that banker's rounding would give.
        double roundUp = System.Math.Round(val, 2, System.MidpointRounding.AwayFromZero); //小数値丸め
        m_pGameData.bgm_volume = roundUp;
        // The sound manager receives the raw slider value, not the rounded one stored above.
        m_pSoundMng.SetBgmVolume(val);
	}

	/// <summary>
	/// SEスライダーの値が変わった時
	/// </summary>
	/// <param name="val">この値は0～1の小数です</param>
	public void OnChangeSeValue( float val )
	{
        double roundUp = System.Math.Round(val, 2, System.MidpointRounding.AwayFromZero); //小数値丸め
        m_pGameData.se_volume = roundUp;
        m_pSoundMng.SetSeVolume(val);
	}

	/// <summary>
	/// Voiceスライダーの値が変わった時
	/// </summary>
	/// <param name="val">この値は0～1の小数です</param>
	public void OnChangeVoiceValue( float val )
	{
        double roundUp = System.Math.Round(val, 2, System.MidpointRounding.AwayFromZero); //小数値丸め
        m_pGameData.voice_volume = roundUp;
        m_pSoundMng.SetVoiceVolume(val);
	}

	/// <summary>
	/// クローズボタン
	/// </summary>
	public void OnClickCloseBtn()
	{
		m_pSoundMng.PlaySe( SoundManager.eSe.Cancel );
		// Volume changes are persisted only here, on close.
		GameDataManager.SaveData();
		Close();
	}
	#endregion
}
