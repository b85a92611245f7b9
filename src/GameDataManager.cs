/*
 * Owns the single GameData instance and the state tied to the server's startup JSON. LoadData
 * reads the save from PlayerPrefs, or creates defaults, and replays any cached startup JSON
 * through SetStartUpJson. Each later startup JSON copies server flags and energy settings into
 * static fields. It is compared with the previous one, and coroutines on temporary GameObjects
 * delete local route folders and files whose version changed. ChangeRoute swaps reading progress
 * between routes inside the JSON's user section. The stamina methods spend or add energy, save,
 * and report to the server.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

using LitJson;

using WowSystemSpace;


/// <summary>
/// ゲームデータ管理
/// </summary>
public class GameDataManager {
	/// <summary>言語</summary>
	public enum Locale
	{
		/// <summary>
		/// GetSelectedLocale parses these by exact name, so a code converts only if it is spelled
		/// like one of these members.
		/// </summary>
		ja,	//日本
		en,	//英語
		es,	//スペイン語
		pt,	//ポルトガル語
		tw,	//繁体字
		ko,	//韓国語
		it,	//イタリア
		fr,	//フランス
		de,	//ドイツ
		ru,	//ロシア
		ms,	//マレー
		ar,	//アラビア
	}
	public static float LanscapeRate = 1.78f;
	public static float PortraitScreenWidth = 750;
	public static float LandscapeScreenWidth = 2374;

	public bool IS_DEBUG;
	/// <summary>
	/// Each is invoked at the end of load or save with the current GameData. SaveEnd is still
	/// called when there was nothing to save and the GameData is null.
	/// </summary>
	public static System.Action<GameData> LoadEnd, SaveEnd;

	/// <summary>
	/// The last applied startup JSON, or null until one arrives. Whether it is null decides if
	/// SetStartUpJson compares versions or just caches the new JSON.
	/// </summary>
	public static JSONObject start_up_json;
	public static bool ReviewFlag;
	public static bool InviteFlag;
	public static bool TapjoyFlag;
	public static bool FoxFlag;
	public static bool ChartBoostFlag;
	public static int ChartBoostTiming;
	public static bool RecommendFlag;
	public static bool IOSFlag;
	public static bool MaintenanceNow;
	public static JSONObject MaintenanceInfo;
	public static bool ForcedUpdate;
	/// <summary>
	/// An empty value disables the forced-update comparison in SetStartUpJson.
	/// </summary>
	public static string ForcedUpdateBundleVersion = string.Empty;

	public static bool ReviewPopupFlag = false;
	public static bool MessageFlag = false;
	public static bool GoodFeelingGaugeFlag = false;
	/// <summary>
	/// These energy values are defaults until SetStartUpJson overwrites most of them from the
	/// server's app section.
	/// </summary>
	public static int ShareRecoveryEnergy = 20;
	public static int DefaultEnergy = 500;
	public static int TapConsumeEnergy = 1;
	public static int InviteRecoveryEnergy = 100;
	public static int ShareAgainEffectiveTime = 3600;
	public static int TapMaxNum = 3;
	public static int GetEnergy = 1;
	public static int EnergyMax = 3;
	public static string StoreUrl = string.Empty;
	public static string SocialConnectUrl = "https://github.com/anchan828/social-connector";

	public static System.Action ChangeScreenOrientaion;
	/// <summary>
	/// True only after a version check has been marked started and every coroutine it launched has
	/// decremented s_sVersionCheckNum back to zero.
	/// </summary>
	public static bool FinichVersionCheck {
		get {
			return s_bCheckVersion && s_sVersionCheckNum == 0;
		}
	}
	/// <summary>
	/// Marks the version check as finished with nothing pending, so FinichVersionCheck becomes true
	/// immediately.
	/// </summary>
	public static void SkipVersionCheck() {
		s_bCheckVersion = true;
		s_sVersionCheckNum = 0;
	}

	/// <summary>
	/// Created by the static initializer, so the private constructor runs once per process. Its
	/// GameData stays null until LoadData.
	/// </summary>
	static GameDataManager s_pInstance = new GameDataManager();
	public static GameData GameDatas
	{
		get
		{
			if (s_pInstance == null)
			{
				return null;
			}
			return s_pInstance.m_pGameData;
		}
	}
	public static bool IsGameData
	{
		get
		{
			// False until LoadData has created or restored the GameData.
			return (s_pInstance.m_pGameData != null) ? true : false;
		}
	}

	GameData m_pGameData = null;

	static PageController.ePage s_eBootPage = PageController.ePage.NONE;
	public static PageController.ePage BootPage {
		get {
			return s_eBootPage;
		}
		set {
			s_eBootPage = value;
		}
	}

	/// <summary>
	/// Allocates the route dictionary and RouteVersionList here because SetStartUpJson and the
	/// route coroutine write to them.
	/// </summary>
	private GameDataManager() {
		m_pGameData = null;

		s_pRouteList = new Dictionary<string, JSONObject>();
		RouteVersionList = new List<string>();

		if (TapjoyFlag) {
			m_pTJPlacement = TapjoyUnity.TJPlacement.CreatePlacement("Recovery Energy");
			if (TapjoyUnity.Tapjoy.IsConnected) {
				m_pTJPlacement.RequestContent();
			}
		}
		if (IS_DEBUG) {
			Debug.Log(string.Format("*******width={0},height={1}", Screen.width, Screen.height));
		}
	}

	/// <summary>
	/// 言語文字列から言語を取得
	/// </summary>
	public static Locale GetSelectedLocale(string localeText) {
		// Enum.Parse throws ArgumentException when the text matches no Locale name.
		return (Locale)System.Enum.Parse(typeof(Locale), localeText);
	}

	public static List<string> RouteVersionList {
		get;
		private set;
	}

	/// <summary>
	/// 起動時の情報
	/// </summary>
	public static void SetStartUpJson(JSONObject json, bool firstLoad = false) {
		// Expects "app" and "route" sections. Flags arrive as strings, and any value other than
		// "0" turns a flag on.
		JSONObject app = json["app"];
		JSONObject route = json["route"];

		// Only the Android-keyed fields of the app section are read.
		IOSFlag = false;

		StoreUrl = app["google_url"].str;
		ReviewFlag = app["flag_review_android"].str != "0";
		InviteFlag = app["flag_invitation_android"].str != "0";
		TapjoyFlag = app["flag_ad_tapjoy_android"].str != "0";
		FoxFlag = app["flag_ad_fox_android"].str != "0";
		ChartBoostFlag = app["flag_ad_chartboost_android"].str != "0";
		ChartBoostTiming = int.Parse(app["int_chartboost_timing_android"].str);
		RecommendFlag = app["flag_recommend_android"].str != "0";
		// When the key is absent, the previously stored forced-update version is kept.
		if (app["forced_update_bundle_version_android"] != null) {
			ForcedUpdateBundleVersion = app["forced_update_bundle_version_android"].str;
		}
		// The three optional flags below reset to false when their key is missing, unlike
		// ForcedUpdateBundleVersion.
		if (app["flag_message_android"] != null) {
			MessageFlag = app["flag_message_android"].str != "0";
		} else {
			MessageFlag = false;
		}
		if (app["flag_tap_minigame_android"] != null) {
			WowSystemManager.Instance.TapMiniGameFlag = app["flag_tap_minigame_android"].str != "0";
		} else {
			WowSystemManager.Instance.TapMiniGameFlag = false;
		}
		if (app["flag_good_feeling_gauge"] != null) {
			GoodFeelingGaugeFlag = app["flag_good_feeling_gauge"].str != "0";
		} else {
			GoodFeelingGaugeFlag = false;
		}

		InviteRecoveryEnergy = int.Parse(app["int_invite_recovery_energy"].str);
		DefaultEnergy = int.Parse(app["int_default_energy"].str);
		TapConsumeEnergy = int.Parse(app["int_tap_consume_energy"].str);
		ShareAgainEffectiveTime = int.Parse(app["int_share_again_effective_time"].str);
		// The minigame limits are read only while the minigame is enabled; otherwise the earlier
		// values remain.
		if (WowSystemManager.Instance.TapMiniGameFlag) {
			TapMaxNum = int.Parse(app["int_minigame_tap_max_num"].str);
			GetEnergy = int.Parse(app["int_minigame_get_energy"].str);
			EnergyMax = int.Parse(app["int_minigame_energy_max"].str);
		}

		// Requires LoadData to have run first, since GameData is dereferenced right away.
		GameData gameData = s_pInstance.m_pGameData;
		// On a fresh save there are no local files to invalidate, so the player gets the default
		// energy and the version check is marked done with nothing pending.
		if (gameData.tap_stamina == -1) {
			gameData.tap_stamina = DefaultEnergy;
			s_bCheckVersion = true;
			s_sVersionCheckNum = 0;
		}

		// Versions are compared only for a live response with an earlier JSON to compare against.
		// A replay from load (firstLoad) skips this block entirely.
		if (!firstLoad && start_up_json != null) {
			s_bCheckVersion = true;
			s_sVersionCheckNum = 0;
			int num = (int)app["build_version"].n;
			bool bSaveFlag = false;
			// A higher app build sets the pending count to 5, one for each coroutine started
			// below: album, item, lang, home texture and common texture.
			if (num > gameData.app_build_version) {
				gameData.app_build_version = num;
				bSaveFlag = true;
				s_sVersionCheckNum = 5;
				GameObject parentAlbum = new GameObject("VersionCheck_album");
				MonoBehaviour mbAlbum = parentAlbum.AddComponent<VersionCheckBehaviour>();
				// Each coroutine gets the old and new copies of one section. The third argument
				// names the field holding a "path?ver=x" string; an empty name means each entry is
				// that string itself.
				mbAlbum.StartCoroutine(resource_version_check_and_delete_file(start_up_json["app"]["album"], json["app"]["album"], "resource", parentAlbum, string.Empty));
				GameObject parentItem = new GameObject("VersionCheck_item");
				MonoBehaviour mbItem = parentItem.AddComponent<VersionCheckBehaviour>();
				mbItem.StartCoroutine(resource_version_check_and_delete_file(start_up_json["app"]["item"], json["app"]["item"], "thumb", parentItem, string.Empty));
				GameObject parentLang = new GameObject("VersionCheck_item");
				MonoBehaviour mbLang = parentLang.AddComponent<VersionCheckBehaviour>();
				mbLang.StartCoroutine(resource_version_check_and_delete_file(start_up_json["app"]["lang"], json["app"]["lang"], "img_home_app_name", parentLang, string.Empty));
				GameObject parentHome = new GameObject("VersionCheck_home");
				MonoBehaviour mbHome = parentHome.AddComponent<VersionCheckBehaviour>();
				mbHome.StartCoroutine(resource_version_check_and_delete_file(start_up_json["app"]["home_resource"]["texture"], json["app"]["home_resource"]["texture"], string.Empty, parentHome, string.Empty));
				GameObject parentCommon = new GameObject("VersionCheck_common");
				MonoBehaviour mbCommon = parentCommon.AddComponent<VersionCheckBehaviour>();
				mbCommon.StartCoroutine(resource_version_check_and_delete_file(start_up_json["app"]["common_resource"]["texture"], json["app"]["common_resource"]["texture"], string.Empty, parentCommon, string.Empty));
			}
			// A higher route build adds one pending coroutine for the route folders, plus one per
			// additional-resource key and one per emote key.
			num = (int)route["route_build_version"].n;
			if (num > gameData.route_build_version) {
				gameData.route_build_version = num;
				bSaveFlag = true;
                s_sVersionCheckNum++;
				GameObject parent = new GameObject("VersionCheck_route");
				MonoBehaviour mb = parent.AddComponent<VersionCheckBehaviour>();
				mb.StartCoroutine(route_version_check_and_delete_dir(start_up_json["route"]["routes"], json["route"]["routes"], parent));
				if (start_up_json["route"]["additional_resources"]["routes"] != null) {
					// Keys come from the old JSON and are looked up under the same key in the new
					// JSON.
					foreach (string key in start_up_json["route"]["additional_resources"]["routes"].keys) {
						s_sVersionCheckNum++;
						GameObject parentR = new GameObject("VersionCheck_additional_" + key);
						MonoBehaviour mbR = parentR.AddComponent<VersionCheckBehaviour>();
						mbR.StartCoroutine(resource_version_check_and_delete_file(start_up_json["route"]["additional_resources"]["routes"][key], json["route"]["additional_resources"]["routes"][key], string.Empty, parentR, key));
					}
				}
				if (start_up_json["route"].HasField("emote")) {
					if (start_up_json["route"]["emote"].Count > 0) {
						foreach (string key in start_up_json["route"]["emote"].keys) {
							s_sVersionCheckNum++;
							GameObject parentEmote = new GameObject("VersionCheck_emote_" + key);
							MonoBehaviour mbEmote = parentEmote.AddComponent<VersionCheckBehaviour>();
							mbEmote.StartCoroutine(resource_version_check_and_delete_file(start_up_json["route"]["emote"][key], json["route"]["emote"][key], string.Empty, parentEmote, key));
						}
					}
				}
			}
			// Caches the new JSON so the next launch replays it and the next comparison uses it as
			// the old side.
			gameData.start_up_json_str = json.ToString();
			if (bSaveFlag) {
				SaveData();
			}

			string currentBundleVersion = BundleVersionCheck.BundleVersion;
			if (currentBundleVersion != string.Empty && ForcedUpdateBundleVersion != string.Empty) {
				string[] buf = currentBundleVersion.Split(new char[]{'.'});
				// For example, "1.2.3" becomes 1*1000000 + 2*1000 + 3 = 1002003, and is compared
				// numerically with the server's version encoded the same way.
				int currentB = int.Parse(buf[0]) * 1000000 + int.Parse(buf[1]) * 1000 + int.Parse(buf[2]);
				buf = ForcedUpdateBundleVersion.Split(new char[]{'.'});
				int serverB = int.Parse(buf[0]) * 1000000 + int.Parse(buf[1]) * 1000 + int.Parse(buf[2]);
				if (currentB < serverB) {
					ForcedUpdate = true;
					Debug.Log("ForcedUpdate !!!");
				}
			}
		} else if (!firstLoad && start_up_json == null) {
			gameData.start_up_json_str = json.ToString();
			SaveData();
		}

		// Replaced only after the coroutines have received references to the old JSON sections.
		start_up_json = json;

		string id;
		// Rebuilds the route table from scratch. An id stored as a number is turned into a string,
		// and for a repeated id the first entry wins.
		s_pRouteList.Clear();
		foreach (JSONObject r in start_up_json["route"]["routes"].list) {
			id = r["id"].str;
			if (id == null) {
				id = r["id"].n.ToString();
			}
			if (!s_pRouteList.ContainsKey(id)) {
				s_pRouteList.Add(id, r);
			}
			// For the saved route, ChangeRoute takes its early branch and only refreshes
			// s_pSelectRouteData.
			if (id == gameData.route_id) {
				ChangeRoute(id);
			}
		}
	}

	/// <summary>
	/// Appends a separator to the normalized base so that a base of /data/app accepts /data/app/x
	/// but not /data/app2/x. Any exception while resolving the paths yields false.
	/// </summary>
	static bool IsInsideFolder(string baseDir, string path) {
		try {
			string root = System.IO.Path.GetFullPath(string.IsNullOrEmpty(baseDir) ? "." : baseDir);
			root = root.TrimEnd(System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar) + System.IO.Path.DirectorySeparatorChar;
			string full = System.IO.Path.GetFullPath(path);
			return full.StartsWith(root, StringComparison.Ordinal);
		} catch (Exception) {
			return false;
		}
	}

	/// <summary>
	/// バージョンアップしたルートフォルダーを削除
	/// ついでにバージョンアップしたルートIDを収集
	/// </summary>
	static IEnumerator route_version_check_and_delete_dir(JSONObject oldJson, JSONObject newJson, GameObject parent) {
		// The first yield defers work to the next frame, and the yield per entry spreads both
		// passes across frames.
		yield return null;
		string pLocalRoot = Application.persistentDataPath;
		Dictionary<string, string> pOldResourceList = new Dictionary<string, string>();
		string[] pSplitStr = new string[]{"?ver="};
		string pRouteId = string.Empty;
		string pVersion = string.Empty;
		string pThumb = string.Empty;
		// Adds twice the old list length to the progress total and restarts the running count,
		// which both passes below advance.
		s_fVerCheckNum += oldJson.list.Count * 2;
		s_fCurVerCheckNum = 0f;
		string[] pTmpDatas;
		foreach (JSONObject data in oldJson.list) {
			yield return null;
			pRouteId = data["id"].str;
			if (pRouteId == null) {
				pRouteId = data["id"].n.ToString();
			}
			pVersion = data["version"].str;
			if (pVersion == null) {
				pVersion = data["version"].n.ToString();
			}
			// The old map holds route id → version and, in the same dictionary, thumb path → ver
			// value.
			pOldResourceList.Add(pRouteId, pVersion);
			pThumb = data["thumb"].str;
			// A thumb such as "img/a.png?ver=3" splits into key "img/a.png" and value "3". Only
			// the first occurrence of a key is kept.
			if (pThumb != null && pThumb.IndexOf(pSplitStr[0]) != -1) {
				pTmpDatas = pThumb.Split(pSplitStr, StringSplitOptions.None);
				if (pOldResourceList.ContainsKey(pTmpDatas[0])) {
					Debug.Log("daburi ! " + pTmpDatas[0]);
				} else {
					pOldResourceList.Add(pTmpDatas[0], pTmpDatas[1]);
				}
			}
			s_fCurVerCheckNum++;
		}
		foreach (JSONObject data in newJson.list) {
			yield return null;
			pRouteId = data["id"].str;
			if (pRouteId == null) {
				pRouteId = data["id"].n.ToString();
			}
			pVersion = data["version"].str;
			if (pVersion == null) {
				pVersion = data["version"].n.ToString();
			}
			// Only routes present in both lists with different versions count. New routes are left
			// alone. The route goes into RouteVersionList whether or not its folder exists, but
			// into the saved route_version_up_list only when a folder was actually deleted.
			if (pOldResourceList.ContainsKey(pRouteId) && pOldResourceList[pRouteId] != pVersion) {
				RouteVersionList.Add(pRouteId);	// バージョンアップした物のルートIDを記録
				string pDelDirPath = string.Format("{0}/route/{1}", pLocalRoot, pRouteId);
				if (IsInsideFolder(pLocalRoot, pDelDirPath) && System.IO.Directory.Exists(pDelDirPath)) {
					if (s_pInstance.IS_DEBUG) {
						Debug.Log("version up !!! delete route dir. " + pDelDirPath);
					}
					System.IO.Directory.Delete(pDelDirPath, true);
					if (!GameDataManager.GameDatas.route_version_up_list.Contains(pRouteId)) {
						GameDataManager.GameDatas.route_version_up_list.Add(pRouteId);
					}
				}
			}
			pThumb = data["thumb"].str;
			if (pThumb != null && pThumb.IndexOf(pSplitStr[0]) != -1) {
				pTmpDatas = pThumb.Split(pSplitStr, StringSplitOptions.None);
				// The thumb path is relative to persistentDataPath and is deleted when its ver
				// value changed since the old list.
				if (pOldResourceList.ContainsKey(pTmpDatas[0]) && pOldResourceList[pTmpDatas[0]] != pTmpDatas[1] && IsInsideFolder(pLocalRoot, pLocalRoot + "/" + pTmpDatas[0])) {
					if (s_pInstance.IS_DEBUG) {
						Debug.Log("version up !!! delete file = " + pTmpDatas[0]);
					}
					System.IO.File.Delete(pLocalRoot + "/" + pTmpDatas[0]);
					if (!GameDataManager.GameDatas.route_version_up_list.Contains(pRouteId)) {
						GameDataManager.GameDatas.route_version_up_list.Add(pRouteId);
					}
				}
			}
			s_fCurVerCheckNum++;
		}
		// Signals completion to FinichVersionCheck, then removes the temporary host object.
		s_sVersionCheckNum--;
		UnityEngine.Object.Destroy(parent);
	}

	/// <summary>
	/// Uses the same two-pass old/new comparison as the route coroutine, for flat resource lists
	/// keyed by file path.
	/// </summary>
	static IEnumerator resource_version_check_and_delete_file(JSONObject oldJson, JSONObject newJson, string targetParamName, GameObject parent, string route_id = "") {
		yield return null;
		string pLocalRoot = Application.persistentDataPath;
		Dictionary<string, string> pOldResourceList = new Dictionary<string, string>();
		string[] pSplitStr = new string[]{"?ver="};
		string pValue = string.Empty;
		s_fVerCheckNum += oldJson.list.Count * 2;
		s_fCurVerCheckNum = 0f;
		string[] pTmpDatas;
		foreach (JSONObject data in oldJson.list) {
			yield return null;
			// With an empty parameter name, each entry is read as a plain string; a missing named
			// field is treated as no value.
			if (targetParamName == string.Empty) {
				pValue = data.str;
			} else {
				if (data[targetParamName] == null) {
					pValue = null;
				} else {
					pValue = data[targetParamName].str;
				}
			}
			if (pValue != null && pValue.IndexOf(pSplitStr[0]) != -1) {
				pTmpDatas = pValue.Split(pSplitStr, StringSplitOptions.None);
				if (pOldResourceList.ContainsKey(pTmpDatas[0])) {
					Debug.Log("daburi ! " + pTmpDatas[0]);
				} else {
					pOldResourceList.Add(pTmpDatas[0], pTmpDatas[1]);
				}
			}
			s_fCurVerCheckNum++;
		}
		bool bVersionUpdate = false;
		foreach (JSONObject data in newJson.list) {
			yield return null;
			if (targetParamName == string.Empty) {
				pValue = data.str;
			} else {
				if (data[targetParamName] == null) {
					pValue = null;
				} else {
					pValue = data[targetParamName].str;
				}
			}
			if (pValue != null && pValue.IndexOf(pSplitStr[0]) != -1) {
				pTmpDatas = pValue.Split(pSplitStr, StringSplitOptions.None);
				// Deletes a file only when its path existed in the old list with a different ver.
				// Paths that are new in the latest list are skipped.
				if (pOldResourceList.ContainsKey(pTmpDatas[0]) && pOldResourceList[pTmpDatas[0]] != pTmpDatas[1] && IsInsideFolder(pLocalRoot, pLocalRoot + "/" + pTmpDatas[0])) {
					if (s_pInstance.IS_DEBUG) {
						Debug.Log("version up !!! delete file = " + pTmpDatas[0]);
					}
					System.IO.File.Delete(pLocalRoot + "/" + pTmpDatas[0]);
					bVersionUpdate = true;
				}
			}
			s_fCurVerCheckNum++;
		}
		s_sVersionCheckNum--;

		// route_id is non-empty only for additional route resources and emotes. Such a route is
		// marked as updated when at least one of its files was deleted.
		if (bVersionUpdate && route_id != string.Empty && !GameDataManager.GameDatas.route_version_up_list.Contains(route_id)) {
			GameDataManager.GameDatas.route_version_up_list.Add(route_id);
		}

		UnityEngine.Object.Destroy(parent);
	}

	/// <summary>
	/// ルートを切り替え
	/// </summary>
	public static void ChangeRoute(string route_id, bool server_request = false) {
		GameData gameData = s_pInstance.m_pGameData;
		// Reselecting the current route only refreshes the selected route data, with no save or
		// position change.
		if (gameData.route_id == route_id) {
			s_pSelectRouteData = s_pRouteList[route_id];
			return;
		}

		// 切り替え前のデータを保存
		foreach (JSONObject r in start_up_json["user"]["route"].list) {
			// Stores the outgoing route's position in its user.route entry as strings, so it
			// persists inside start_up_json_str.
			if (r["route_id"].str == gameData.route_id) {
				r["scenario_id"].str = gameData.scenario_index.ToString();
				r["line"].str = gameData.action_index.ToString();
				r["good_feeling"].str = gameData.good_feeling.ToString();
				break;
			}
		}
		// Expects the target id to exist in s_pRouteList, which SetStartUpJson builds.
		JSONObject jRouteData = s_pRouteList[route_id];
		s_pSelectRouteData = jRouteData;
		foreach (JSONObject r in start_up_json["user"]["route"].list) {
			if (r["route_id"].str == route_id) {
				string scenario_id = r["scenario_id"].str;
				// A missing or "0" scenario is normalized to "1" in both the JSON and GameData.
				if (scenario_id != null && scenario_id != "0") {
					gameData.scenario_index = int.Parse(scenario_id);
				} else {
					r["scenario_id"].str = "1";
					gameData.scenario_index = 1;
				}
				// A missing line or good_feeling value restores as 0.
				gameData.action_index = r["line"].str == null ? 0 : int.Parse(r["line"].str);
				gameData.good_feeling = r["good_feeling"].str == null ? 0 : int.Parse(r["good_feeling"].str);
				if (jRouteData["max_good_feeling"] != null) {
					gameData.max_good_feeling = jRouteData["max_good_feeling"].str == null ? 0 : int.Parse(jRouteData["max_good_feeling"].str);
				} else {
					gameData.max_good_feeling = 0;
				}
				break;
			}
		}

		// Serializes the JSON after both routes' entries were touched, so the saved progress
		// survives. The previous-asset fields are cleared so the new route starts drawing without
		// them.
		gameData.start_up_json_str = start_up_json.ToString();
		gameData.route_id = route_id;
		gameData.prev_bg_file_name = string.Empty;
		gameData.prev_bgm_file_name = string.Empty;
		gameData.prev_chara_file_names = new string[3];
		SaveData();

		// The server is told about the selection only when the caller asks.
		if (server_request) {
			GameObject go = new GameObject("user_update");
			ServerRequest server_request_sc = go.AddComponent<ServerRequest>();
			WWWForm w = new WWWForm();
			w.AddField("select_route_id", route_id);
			server_request_sc.SetParam(ServerRequest.eApi.user_update, w, true, true, false, false, 0);
		}
	}

	public static Font GameFont {
		get {
			return s_pFont;
		}
	}
	static Font s_pFont;

	public static Font GetFont(string localeText) {
		// Falls back to Font/en when no font exists for the code.
		Font f = UnityEngine.Resources.Load(string.Format("Font/{0}", localeText)) as Font;
		if (f == null) {
			f = UnityEngine.Resources.Load("Font/en") as Font;
		}
		return f;
	}

	/// <summary>
	/// 表示言語を変更
	/// </summary>
	public static void SelectLang(string localeText) {
		// The font is chosen from the requested code before any fallback. A requested "xx" missing
		// from app.lang therefore still loads Font/xx if it exists, while labels use app.language.
		s_pFont = GetFont(localeText);
		if (start_up_json != null && start_up_json["app"]["lang"][localeText] == null) {
			string select_lange = start_up_json["app"]["language"].str;
			Debug.Log(string.Format("lang not support = {0}. select = {1}.", localeText, select_lange));
			localeText = select_lange;
		}
		// The code is stored even when no startup JSON exists yet, but labels load only once one
		// is available.
		s_pInstance.m_pGameData.select_lang = localeText;
		if (start_up_json == null) {
			Debug.Log("start_up_json is null...");
			return;
		}
		CommonResourceManager.Instance.LoadLabelList(start_up_json["app"]["lang"][localeText]);
	}


	/// <summary>
	/// ロード
	/// </summary>
	void load() {
		// An empty stored string means no save yet, so defaults are created.
		string local_data = PlayerPrefs.GetString(WowSystemManager.GAME_DATA, string.Empty);
		if (local_data == string.Empty)
		{
			m_pGameData = new GameData();
		}
		else
		{
			m_pGameData = JsonMapper.ToObject<GameData>(local_data);
			if (IS_DEBUG)
			{
				Debug.Log("load data = " + local_data);
			}
		}
		// Replays the cached JSON with firstLoad true, which restores flags and the route table
		// without version checks or saving.
		if (m_pGameData.start_up_json_str == string.Empty)
		{
			start_up_json = null;
		}
		else
		{
			SetStartUpJson(new JSONObject(m_pGameData.start_up_json_str), true);
		}
		if (LoadEnd != null)
		{
			LoadEnd(m_pGameData);
		}
	}

	/// <summary>
	/// セーブ
	/// </summary>
	void save() {
		// Writes the whole GameData as one JSON string under a single PlayerPrefs key.
		if (m_pGameData != null)
		{
			string save_data = JsonMapper.ToJson(m_pGameData);

			if (save_data != string.Empty)
			{
				if (IS_DEBUG)
				{
					Debug.Log("save data = " + save_data);
				}
				PlayerPrefs.SetString(WowSystemManager.GAME_DATA, save_data);
			}
		}
		if (SaveEnd != null)
		{
			SaveEnd(m_pGameData);
		}
	}

	/// <summary>
	/// 外部からロードを呼
	/// </summary>
	public static void LoadData() {
		s_pInstance.load();
	}

	/// <summary>
	/// 外部からセーブを呼
	/// </summary>
	public static void SaveData() {
		s_pInstance.save();
	}

	/// <summary>
	/// スタミナを消費
	/// </summary>
	/// <param name="action_index">テキストの位置</param>
	/// <param name="text">表示中のテキスト</param>
	public static void ConsumeStamina(int action_index, string text) {
		if (s_pInstance == null) {
			return;
		}
		GameData gameData = s_pInstance.m_pGameData;
		gameData.action_index = action_index;

		// The trial route skips the deduction but still goes through the clamp and save below.
		if (gameData.route_id != "1") {
			// おためし以外ならスタミナ消費
			gameData.tap_stamina -= GameDataManager.TapConsumeEnergy;
		}
		// At zero or below, energy is clamped to 0, the shortage is counted and the recovery timer
		// restarts.
		if (gameData.tap_stamina <= 0)
		{
			gameData.tap_stamina = 0;
			gameData.energy_shortage_count++;
			TimeManager.Instance.ResetRecoveryTime();

			ReviewPopupFlag = false;
			if (ReviewFlag) {
				// The review popup is raised on shortages 1, 2, 5, 15 and 30. At 30 the counter
				// resets to 0, so the next shortage counts as 1 again.
				switch (gameData.energy_shortage_count) {
				case 1:
				case 2:
				case 5:
				case 15:
					ReviewPopupFlag = true;
					break;
				case 30:
					ReviewPopupFlag = true;
					gameData.energy_shortage_count = 0;
					break;
				}
			}
		}
		if (s_pInstance.IS_DEBUG)
		{
			Debug.Log("stamina @"+gameData.tap_stamina);
		}

		SaveData();
		// After clamping, this runs every time energy ends at zero, and reports the reading
		// position and text to the server.
		if (gameData.tap_stamina == 0) {
			GameObject go = new GameObject("user_route_update");
			ServerRequest server_request = go.AddComponent<ServerRequest>();
			WWWForm w = new WWWForm();
			w.AddField("route_id", gameData.route_id);
			w.AddField("scenario_id", gameData.scenario_index.ToString());
			w.AddField("line", gameData.action_index.ToString());
			w.AddField("line_text", text);
			w.AddField("energy", gameData.tap_stamina);
			server_request.SetParam(ServerRequest.eApi.user_route_update, w, true, true, false, false, 0);
		}
	}

	/// <summary>
	/// 回復しました
	/// </summary>
	public static void RecoveryStamina(int recovery_num, bool show_message = true) {
		// A zero amount returns before the popup, save and server call. Negative amounts are not
		// filtered.
		if (recovery_num == 0) {
			return;
		}
		if (s_pInstance == null) {
			return;
		}

		GameData gameData = s_pInstance.m_pGameData;
		if (show_message) {
			Hashtable ht = new Hashtable();
			ht.Add("message_text", string.Format(CommonResourceManager.GetLabelText("label_stamina_recovery"), recovery_num));
			PopupController.CallPopup(PopupController.ePopup.MessagePopup, ht);
		}

		gameData.tap_stamina += recovery_num;
		SaveData();

		GameObject go = new GameObject("user_update");
		ServerRequest server_request = go.AddComponent<ServerRequest>();
		WWWForm w = new WWWForm();
		w.AddField("energy", gameData.tap_stamina.ToString());
		server_request.SetParam(ServerRequest.eApi.user_update, w, true, true, false, false, 0);

		// The placement content is shown at most once per run, and only if it is ready.
		if (!m_bTJPlacement && m_pTJPlacement != null && m_pTJPlacement.IsContentReady()) {
			m_bTJPlacement = true;
			m_pTJPlacement.ShowContent();
		}
	}

	/// <summary>
	/// 始めから見る場合のシナリオIDを取得
	/// </summary>
	public static int SelectedRouteScenarioCount {
		get {
			// Returns 0 before any route has been selected.
			if (s_pSelectRouteData == null) {
				return 0;
			}
			return s_pSelectRouteData["scenario"].list.Count;
		}
	}

	/// <summary>
	/// 画面の向きを変更する
	/// </summary>
	public static void SetScreenOrientation(bool portrait) {
		if (GameDatas == null) {
			return;
		}
		// The orientation mode overrides the request: a portrait-only app stays portrait even for
		// portrait=false.
		switch (WowSystemManager.Instance.OrientationMode) {
		case WowSystemManager.eOrientationMode.PORTRAIT_AND_LANDSCAPE:
			if (portrait) {
				Screen.orientation = ScreenOrientation.Portrait;
			} else {
				Screen.orientation = ScreenOrientation.Landscape;
			}
			GameDatas.screen_portrait = portrait;
			break;
		case WowSystemManager.eOrientationMode.PORTRAIT_ONLY:
			Screen.orientation = ScreenOrientation.Portrait;
			GameDatas.screen_portrait = true;
			break;
		case WowSystemManager.eOrientationMode.LANDSCAPE_ONLY:
			Screen.orientation = ScreenOrientation.Landscape;
			GameDatas.screen_portrait = false;
			break;
		}
		// Saves and fires the callback for every mode, including one not handled above.
		SaveData();
		if (ChangeScreenOrientaion != null) {
			ChangeScreenOrientaion();
		}
	}

	/// <summary>
	/// Set by ChangeRoute and read by SelectedRouteScenarioCount.
	/// </summary>
	static JSONObject s_pSelectRouteData;
	static Dictionary<string, JSONObject> s_pRouteList;
	public static Dictionary<string, JSONObject> RouteList {
		get {
			return s_pRouteList;
		}
	}

	/// <summary>
	/// Advanced and reset by the version coroutines; the ratio below is their progress.
	/// </summary>
	static float s_fCurVerCheckNum;
	static float s_fVerCheckNum;
	public static float VersionCheckProgress {
		get {
			return s_fCurVerCheckNum / s_fVerCheckNum;
		}
	}

	static TapjoyUnity.TJPlacement m_pTJPlacement;
	static bool m_bTJPlacement = false;

	/// <summary>
	/// Set when a version check begins or is skipped; together with s_sVersionCheckNum it drives
	/// FinichVersionCheck.
	/// </summary>
	static bool s_bCheckVersion = false;
	static int s_sVersionCheckNum;
}

/// <summary>
/// バージョンチェックのコルーチンを動かすコンポーネント.
/// </summary>
public class VersionCheckBehaviour : MonoBehaviour {
}
