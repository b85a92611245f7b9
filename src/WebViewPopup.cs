/*
 * Shows a URL in a native web view drawn over the popup, adding device, language and version
 * details as query parameters. Initialize builds the final URL. Start creates the WebViewObject,
 * loads the URL and sets its margins. On some platforms it also injects a script that lets the
 * page send messages back, which are forwarded to WebViewCallback. PopupDispose hides the web view
 * and destroys its object.
 */
using Torsato.Lib;
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Webビュー用ポップアップ.
/// </summary>
public class WebViewPopup : TorsatoBasePopup {

	/// <summary>
	/// WebViewからのコールバックデリゲート.
	/// </summary>
	public System.Action<string> WebViewCallback = null;
	
	/// <summary>
	/// 閉じるボタンのワイジェット.
	/// </summary>
	public UIWidget	CloseBtnWdt	= null;
	/// <summary>
	/// URL.
	/// </summary>
	private string	m_pUrl		= null;

	/// <summary>
	/// WebViewObject
	/// </summary>
	private GameObject		m_pWebViewObj		= null;
	/// <summary>
	/// Webviewコンポーネント
	/// </summary>
	private WebViewObject	m_pWebViewObjCom	= null;

	/// <summary>
	/// 初期化.
	/// </summary>
	/// <param name="args">引数.</param>
	public override void Initialize(Hashtable args) {
		// URL.
		m_pUrl = args["url"] as string;
		string build_version = BundleVersionCheck.BundleVersion;	// バンドルバージョン.
		string app_build_version = string.Empty;					// アプリケーションのバンドルバージョン.
		string route_build_version = string.Empty;					// ルートのバンドルバージョン.

		// スタート時まで遡ってデータを取得.
		if (GameDataManager.start_up_json != null) {
			// Both versions are read as numbers and turned into strings; without start_up_json
			// they stay empty.
			app_build_version = GameDataManager.start_up_json["app"]["build_version"].n.ToString();
			route_build_version = GameDataManager.start_up_json["route"]["route_build_version"].n.ToString();
		}

		// 最後にデバイスIDを入れる.
		m_pUrl = string.Format("{0}?uid={1}&application_id={2}&language={3}&os={4}&model={5}&c_ver={6}&a_ver={7}&r_ver={8}",
		                       m_pUrl,
		                       SystemInfo.deviceUniqueIdentifier,
		                       WowSystemManager.Instance.ApplicationId,
		                       GameDataManager.GameDatas == null ? "ja" : GameDataManager.GameDatas.select_lang,
		                       WWW.EscapeURL(SystemInfo.operatingSystem),
		                       WWW.EscapeURL(SystemInfo.deviceModel),
		                       WWW.EscapeURL(build_version),
		                       WWW.EscapeURL(app_build_version),
                               WWW.EscapeURL(route_build_version));
	}

	protected override void Start() {
		base.Start();

		// WebViewObjを作成.
		m_pWebViewObj = new GameObject ("WebViewObject");
		m_pWebViewObjCom = m_pWebViewObj.AddComponent<WebViewObject> ();
		m_pWebViewObjCom.Init (OnInitWebViewCallback);
		m_pWebViewObjCom.LoadURL (m_pUrl);

		// webviewのサイズを決める.
		int topMargin = CloseBtnWdt.height + 50;
		// Left, right and bottom margins are 50, and the top margin grows with the close button,
		// e.g. a height of 80 gives 130.
		m_pWebViewObjCom.SetMargins (50, topMargin, 50, 50);
		// 表示する.
		m_pWebViewObjCom.SetVisibility (true);

		// WebViewからのコールバックを追加するJSを別途記述.
		switch (Application.platform) {
		// Android shares this case but is excluded by the check below, so the iframe bridge is
		// injected only in the OSX editor, OSX player and on iPhone.
		case RuntimePlatform.OSXEditor:
		case RuntimePlatform.OSXPlayer:
		case RuntimePlatform.IPhonePlayer:
		case RuntimePlatform.Android:	// Androidの場合は追加しない.
			if (Application.platform != RuntimePlatform.Android) {
				// The script defines window.Unity.call, which briefly adds an iframe whose src is
				// unity: followed by the message.
				m_pWebViewObjCom.EvaluateJS (
					"window.addEventListener('load', function() {" +
					"\twindow.Unity = {" +
						"\t\tcall:function(msg) {" +
						"\t\t\tvar iframe = document.createElement('IFRAME');" +
						"\t\t\tiframe.setAttribute('src', 'unity:' + msg);" +
						"\t\t\tdocument.documentElement.appendChild(iframe);" +
						"\t\t\tiframe.parentNode.removeChild(iframe);" +
						"\t\t\tiframe = null;" +
						"\t\t}" +
					"\t}}, false);");
			}
			break;

		case RuntimePlatform.OSXWebPlayer:		// WebPlayer用.
		case RuntimePlatform.WindowsWebPlayer:
			// The target name WebViewObject must match the name of the GameObject created in
			// Start.
			m_pWebViewObjCom.EvaluateJS (
				"parent.$(function() {" +
				"\twindow.Unity = {" +
				"\t\tcall:function(msg) {" +
				"\t\t\tparent.unityWebView.sendMessage('WebViewObject', msg)" +
				"\t\t}" +
				"\t};});");
			break;
		}
	}

	private void OnInitWebViewCallback(string msg) {
		if (WebViewCallback != null) {
			WebViewCallback (msg);
		}
	}

	/// <summary>
	/// 閉じるボタンを押した時.
	/// </summary>
	public void OnClickCloseBtn() {
		m_pSoundMng.PlaySe (SoundManager.eSe.Cancel);
		Close ();
	}

	/// <summary>
	/// ポップアップを閉じた時.
	/// </summary>
	public override void PopupDispose() {
		// PopupController calls this before destroying a replaced popup, so the separately created
		// web view object is removed along with it.
		if (m_pWebViewObjCom != null) {
			// webviewを非表示にして捨てる
			m_pWebViewObjCom.SetVisibility (false);
			m_pWebViewObjCom = null;
		}
		GameObject.Destroy (this.m_pWebViewObj);
	}
}
