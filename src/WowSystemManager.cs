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
	public event System.Action ChangeMode;
	#endregion

	#region 取得

	/// <summary>
	/// インスタンス (初回に設定ファイルを読む)
	/// </summary>
	public static WowSystemManager Instance {
		get {
			if (s_pInstance == null) {
				s_pInstance = new WowSystemManager();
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
	WowSystemManager() {
		TextAsset asset = Resources.Load(SETTINGS_PATH) as TextAsset;
		m_pSettings = JsonMapper.ToObject<WowSystemSettings>(asset.text);

		ApplicationId = m_pSettings.ApplicationId;
		PublicKey = m_pSettings.PublicKey;
		SupportMailAddress = m_pSettings.SupportMailAddress;
		OrientationMode = m_pSettings.OrientationMode;
		DefaultScreenOrientation = m_pSettings.DefaultScreenOrientation;
		FoxLtvPurchase_Android = m_pSettings.FoxLtvPurchase_Android;
		FoxLtvScenario1End_Android = m_pSettings.FoxLtvScenario1End_Android;
		FoxLtvPrologueEnd_Android = m_pSettings.FoxLtvPrologueEnd_Android;
		CharaCenterPosition = m_pSettings.CharaCenterPosition;
		CharaLeftPosition = m_pSettings.CharaLeftPosition;
		CharaRightPosition = m_pSettings.CharaRightPosition;
		TextWindowAnchorFit = m_pSettings.TextWindowAnchorFit;
	}
	#endregion
}

namespace WowSystemSpace {
	/// <summary>
	/// 設定ファイルの内容
	/// </summary>
	internal class WowSystemSettings {
		public string ApplicationId = string.Empty;
		public string PublicKey = string.Empty;
		public string SupportMailAddress = string.Empty;
		public string ServerUrl = string.Empty;
		public WowSystemManager.eOrientationMode OrientationMode;
		public WowSystemManager.eDefaultScreenOrientation DefaultScreenOrientation;
		public int FoxLtvPurchase_Android = -1;
		public int FoxLtvScenario1End_Android = -1;
		public int FoxLtvPrologueEnd_Android = -1;
		public Vector4 CharaCenterPosition;
		public Vector4 CharaLeftPosition;
		public Vector4 CharaRightPosition;
		public bool TextWindowAnchorFit;
		/// <summary>FlagType の名前ごとのデバッグフラグ</summary>
		public Dictionary<string, bool> DebugFlags;
	}
}
