/*
 * Holds the player's saved state (screen and sound settings, name, energy, current route and
 * reading position, last shown assets, chosen language, the cached startup JSON and message log)
 * as public fields. GameDataManager serializes the whole object with LitJson's JsonMapper. The
 * constructor sets first-run defaults, including a language code picked from the device language.
 * GetScenarioPath builds the local path of the scenario file for the current route.
 */
using System.Collections.Generic;
using UnityEngine;
using LitJson;

using WowSystemSpace;


/// <summary>
/// ゲームデータ
/// </summary>
public class GameData {
	public bool screen_portrait;
	public bool read_prologue;
	public bool sound_mute;
	public double bgm_volume;
	public double se_volume;
	public double voice_volume;
	public string user_last_name;
	public string user_first_name;
	/// <summary>
	/// -1 marks a save that has never received startup data. SetStartUpJson replaces it with the
	/// server's default energy the first time it runs.
	/// </summary>
	public int tap_stamina;
	public string start_up_json_str;
	public List<string> release_album_list;
	/// <summary>
	/// Counts how often energy has run out. ConsumeStamina uses it to decide when to raise the
	/// review popup flag, and resets it after the 30th time.
	/// </summary>
	public int energy_shortage_count;
	public int app_build_version;
	public int route_build_version;
	public List<string> route_version_up_list;

	public int good_feeling;
	public int max_good_feeling;

	/// <summary>
	/// 現在再生中ルート
	/// </summary>
	public string route_id;

	/// <summary>
	/// シナリオの位置
	/// </summary>
	public int scenario_index;

	/// <summary>
	/// テキストの位置
	/// </summary>
	public int action_index;

	public string prev_bg_file_name;
	public string prev_bgm_file_name;
	/// <summary>
	/// One slot per character position; ChangeRoute replaces it with a fresh three-slot array.
	/// </summary>
	public string[] prev_chara_file_names;
	public string select_lang;

	public int chartboost_timing_cnt;

	public string message_log;

	public GameData() {
		screen_portrait = WowSystemManager.Instance.DefaultScreenOrientation == WowSystemManager.eDefaultScreenOrientation.PORTRAIT ? true : false;
		sound_mute = false;
		bgm_volume = se_volume = voice_volume = 0.5d;
		user_last_name = user_first_name = string.Empty;
		tap_stamina = -1;
		release_album_list = new List<string>();
		// Route "1" is the trial route. ConsumeStamina spends no energy on it, and both
		// GetScenarioPath overloads always read scenario 1 for it.
		route_id = "1";
		action_index = 0;
		scenario_index = 1;
		prev_bg_file_name = prev_bgm_file_name = string.Empty;
		prev_chara_file_names = new string[3];
		start_up_json_str = string.Empty;

		// Any system language not matched below keeps "en".
		string s = "en";
		switch (Application.systemLanguage) {
		case SystemLanguage.Japanese:
			s = "ja";
			break;
		case SystemLanguage.English:
			s = "en";
			break;
		case SystemLanguage.Spanish:
			s = "es";
			break;
		case SystemLanguage.Portuguese:
			s = "pt";
			break;
		case SystemLanguage.ChineseSimplified:
			s = "zh-cn";
			break;
		case SystemLanguage.ChineseTraditional:
			s = "zh-tw";
			break;
		case SystemLanguage.Korean:
			s = "ko";
			break;
		case SystemLanguage.Italian:
			s = "it";
			break;
		case SystemLanguage.French:
			s = "fr";
			break;
		case SystemLanguage.German:
			s = "de";
			break;
		case SystemLanguage.Russian:
			s = "ru";
			break;
		case SystemLanguage.Greek:
			s = "el";
			break;
		case SystemLanguage.Arabic:
			s = "ar";
			break;
		}
		select_lang = s;

		energy_shortage_count = 0;
		app_build_version = 0;
		route_build_version = 0;
		route_version_up_list = new List<string>();

		message_log = string.Empty;
	}
	/// <summary>
	/// シナリオファイルのパスを取得
	/// </summary>
	/// <returns>パス</returns>
	public string GetScenarioPath() {
		// Route "1" ignores scenario_index. For example, route "3", scenario_index 4 and
		// select_lang "ja" give {persistentDataPath}/route/3/scenario/ja/4.
		int num = route_id == "1" ? 1 : scenario_index;
		return string.Format("{0}/route/{1}/scenario/{2}/{3}", UnityEngine.Application.persistentDataPath, route_id, select_lang, num);
	}

	/// <summary>
	/// Builds the same path as the overload above but uses the caller's language code instead of
	/// select_lang.
	/// </summary>
	public string GetScenarioPath(string lang) {
		int num = route_id == "1" ? 1 : scenario_index;
		return string.Format("{0}/route/{1}/scenario/{2}/{3}", UnityEngine.Application.persistentDataPath, route_id, lang, num);
	}
}
