using UnityEngine;
using System.Collections.Generic;
using LitJson;

using WowSystemSpace;

/// <summary>
/// アプリの設定 (Wow > Settings). src/Resources/WowSystemSettings.json から一度だけ読む
/// </summary>
public class WowSystemManager {
	#region 定義

	/// <summary>
	/// 画面の向きの設定
	/// </summary>
	public enum eOrientationMode {
		PORTRAIT_AND_LANDSCAPE,	// プレイヤーが選ぶ
		PORTRAIT_ONLY,			// 縦のみ
		LANDSCAPE_ONLY,			// 横のみ
	}

	/// <summary>
	/// 初回起動時の画面の向き
	/// </summary>
	public enum eDefaultScreenOrientation {
		PORTRAIT,
		LANDSCAPE,
	}

	/// <summary>
	/// デバッグフラグの種類
	/// </summary>
	public enum FlagType {
		ADVENTURE,
	}

	/// <summary>
	/// ゲームデータの PlayerPrefs キー
	/// </summary>
	public const string GAME_DATA = "game_data";

	/// <summary>
	/// 設定ファイル (Resources)
	/// </summary>
	const string SETTINGS_PATH = "WowSystemSettings";
	#endregion

	#region メンバ変数

	static WowSystemManager s_pInstance;

	WowSystemSettings m_pSettings;

	/// <summary>
	/// サーバーのアプリケーションID
	/// </summary>
	public string ApplicationId;

	/// <summary>
	/// Google Play の公開鍵
	/// </summary>
	public string PublicKey;

	/// <summary>
	/// 問い合わせ先メールアドレス
	/// </summary>
	public string SupportMailAddress;

	/// <summary>
	/// タップミニゲームの有無 (起動時データで設定される)
	/// </summary>
	public bool TapMiniGameFlag;

	/// <summary>
	/// 画面の向きの設定
	/// </summary>
	public eOrientationMode OrientationMode;

	/// <summary>
	/// 初回起動時の画面の向き
	/// </summary>
	public eDefaultScreenOrientation DefaultScreenOrientation;

	/// <summary>
	/// F.O.X LTV 地点ID: 購入 (-1 で送らない)
	/// </summary>
	public int FoxLtvPurchase_Android;

	/// <summary>
	/// F.O.X LTV 地点ID: シナリオ1終了 (-1 で送らない)
	/// </summary>
	public int FoxLtvScenario1End_Android;

	/// <summary>
	/// F.O.X LTV 地点ID: プロローグ終了 (-1 で送らない)
	/// </summary>
	public int FoxLtvPrologueEnd_Android;

	/// <summary>
	/// キャラ位置: 中央 (縦 x,y / 横 z,w)
	/// </summary>
	public Vector4 CharaCenterPosition;

	/// <summary>
	/// キャラ位置: 左 (縦 x,y / 横 z,w)
	/// </summary>
	public Vector4 CharaLeftPosition;

	/// <summary>
	/// キャラ位置: 右 (縦 x,y / 横 z,w)
	/// </summary>
	public Vector4 CharaRightPosition;

	/// <summary>
	/// テキストウインドウを画面端に合わせる
	/// </summary>
	public bool TextWindowAnchorFit;

	/// <summary>
	/// デバッグフラグが変わった時
	/// </summary>
	public System.Action ChangeMode;
	#endregion

	#region 取得

	/// <summary>
	/// インスタンス (初回に設定ファイルを読む)
	/// </summary>
	public static WowSystemManager Instance {
		get {
			if (s_pInstance == null) {
				s_pInstance = load();
			}
			return s_pInstance;
		}
	}

	/// <summary>
	/// 接続先サーバーのURL
	/// </summary>
	public static string CurrentServerUrl {
		get { return Instance.m_pSettings.ServerUrl; }
	}

	/// <summary>
	/// 設定ファイルのデバッグフラグ
	/// </summary>
	public static bool GetDebugFlag(FlagType type) {
		bool flag;
		Dictionary<string, bool> flags = Instance.m_pSettings.DebugFlags;
		return flags != null && flags.TryGetValue(type.ToString(), out flag) && flag;
	}
	#endregion

	#region 初期化

	/// <summary>
	/// 設定ファイルを読み込む
	/// </summary>
	static WowSystemManager load() {
		TextAsset asset = Resources.Load(SETTINGS_PATH) as TextAsset;
		WowSystemManager manager = JsonMapper.ToObject<WowSystemManager>(asset.text);
		manager.m_pSettings = JsonMapper.ToObject<WowSystemSettings>(asset.text);
		return manager;
	}
	#endregion
}

namespace WowSystemSpace {
	/// <summary>
	/// 設定ファイルのうち WowSystemManager の公開メンバーにない値
	/// </summary>
	internal class WowSystemSettings {
		public string ServerUrl = string.Empty;
		/// <summary>FlagType の名前ごとのデバッグフラグ</summary>
		public Dictionary<string, bool> DebugFlags;
	}
}
