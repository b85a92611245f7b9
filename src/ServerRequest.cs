/*
 * Sends one POST to a server API and reports the parsed JSON through ApiCallback and
 * ApiCallbackEx. A caller adds this component to a new GameObject and calls SetParam before Start
 * runs; Start appends the common device and app fields and starts the request coroutine. The
 * request gets 60 seconds, HTTP errors can raise a message popup, and a successful body is
 * unescaped, parsed and used to update the server time. The status field decides whether callbacks
 * fire and whether maintenance or forced-update flags are set, after which the GameObject is
 * destroyed.
 */
using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// サーバーリクエスト
/// </summary>
public class ServerRequest : MonoBehaviour {
    /// <summary>
    /// api
    /// </summary>
    public enum eApi {
        start_up = 0,       // 起動時通信
        user_show,          // ユーザー情報取得
        user_update,        // ユーザー情報更新
        user_route_show,    // ゲーム情報取得
        user_route_update,  // ゲーム情報更新
        user_route_open,    // ルート解放
        user_album_open,    // アルバム解放
        user_album_show,    // アルバム情報取得
        invite_show,        // 招待状態取得
        invite_received,    // 招待受け取り
        share_show,         // シェア状態取得
        share_received,     // シェア報酬を受け取り
        item_list,          // 商品リスト
        message_get,        // お知らせ情報
        item_pay,           // 購入時のサーバー処理
        MAX,
    };
    /// <summary>
    /// Receives null after an HTTP error or timeout; ApiCallbackEx also receives the index given to
    /// SetParam, so one handler can tell requests apart.
    /// </summary>
    public System.Action<eApi, JSONObject> ApiCallback;
    public System.Action<eApi, JSONObject, int> ApiCallbackEx;

    bool IS_DEBUG;
    /// <summary>
    /// Indexed by eApi, so the order must match the enum: item_pay, value 14, resolves to
    /// "api/pay/android", and the entry at 15, the value of MAX, is "api/pay/ios".
    /// </summary>
    static string[] API_PATHS = new string[] {
        "api/startup",
        "api/user/show",
        "api/user/update",
        "api/route/show",
        "api/route/update",
        "api/route/open",
        "api/album/open",
        "api/album/show",
        "api/invite/show",
        "api/invite/received",
        "api/share/show",
        "api/share/received",
        "api/item/list",
        "api/message/get",
        "api/pay/android",
        "api/pay/ios",
    };

    eApi m_eCurApi;
    WWWForm m_pParam;
    bool m_bCommonInfo = true;
    bool m_bUnescape = true;
    bool m_bUseConnectingPopup = false;
    bool m_bCatchError = false;
    int m_sSendIndex = 0;

    /// <summary>
    /// パラメータ設定
    /// </summary>
    /// <param name="api">api</param>
    /// <param name="param">通信パラメータ</param>
    /// <param name="commonInfo">共通情報追加フラグ</param>
    public void SetParam(eApi api, WWWForm param, bool commonInfo = true, bool unescape = true, bool useConnectingPopup = false, bool catchError = false, int index = 0) {
        // Start reads these fields, and it runs before the component's first update, so calling
        // SetParam right after AddComponent is in time.
        m_eCurApi = api;
        m_pParam = param;
        m_bCommonInfo = commonInfo;
        m_bUnescape = unescape;
        m_bUseConnectingPopup = useConnectingPopup;
        m_bCatchError = catchError;
        m_sSendIndex = index;
    }

	// http通信
	void Start()
	{
        // Without SetParam nothing is sent, no callback fires and the GameObject stays.
        if(m_pParam == null) {
            Debug.LogWarning("server request param is null...");
            return;
        }

        if(m_bCommonInfo) {
            // 共通情報の追加
            m_pParam.AddField("uid", SystemInfo.deviceUniqueIdentifier);
            m_pParam.AddField("application_id", WowSystemManager.Instance.ApplicationId);
            // Checked after uid and application_id were added; an empty id stops here with no
            // request, no callback and no Destroy.
            if(WowSystemManager.Instance.ApplicationId == string.Empty) {
                Debug.LogError("************ Application Id has not been set !! *****************\n" +
                               "please check [ Wow > Settings... ]");
                return;
            }

            m_pParam.AddField("language", (GameDataManager.GameDatas == null) ? "ja" : GameDataManager.GameDatas.select_lang);
            m_pParam.AddField("os", SystemInfo.operatingSystem);
        }

        if(m_bUseConnectingPopup) {
            PopupController.CreateConnectingPopup();
        }

        StartCoroutine(requestWWW());
	}

    /// <summary>
    /// http通信
    /// </summary>
    /// <returns></returns>
    IEnumerator requestWWW() {
        // server apiのパスを取得
        int sApiIndex = (int)m_eCurApi;
        // No separator is inserted, so CurrentServerUrl needs a trailing slash.
        string url = WowSystemManager.CurrentServerUrl + API_PATHS[sApiIndex];

        if(IS_DEBUG) {
            Debug.Log(string.Format("url = {0}\npost param = {1}", url, System.Text.Encoding.UTF8.GetString(m_pParam.data)));
        }
        // API呼び出し
        WWW request = new WWW(url, m_pParam);
		// Waits until the request finishes or 60 seconds pass; after a timeout neither branch
		// below builds a JSON, so callers get null.
		yield return StartCoroutine(responceCheckForTimeOutWWW(request, 60.0f));
        JSONObject ret = null;

		// レスポンスリターンチェック
		if(request.error != null) {
            int sErrorCode = 0;
            string error = request.error;
            // Found by searching the error text: "500 Internal Server Error" yields 500 and
            // label_server_error_1, while 403 or any other error falls to label_server_error_2.
            if(error.IndexOf("403") != -1) {
                sErrorCode = 403;
            }
            if(error.IndexOf("500") != -1) {
                sErrorCode = 500;
            }
            Debug.Log(error);

			switch(sErrorCode) {
                case 500:
                    if(m_bCatchError || IS_DEBUG) {
                        // エラーポップアップ
                        var args = new Hashtable();
                        string message = string.Format("server error\n\n{0}\n{1}", CommonResourceManager.GetLabelText("label_server_error_1"), error);
                        args.Add("message_text", message);
                        Debug.Log(message);
                        PopupController.CallPopup(PopupController.ePopup.MessagePopup, args);
                    }
					break;

				default:
                    if(m_bCatchError || IS_DEBUG) {
                        // エラーポップアップ
                        var args = new Hashtable();
                        string message = string.Format("server error\n\n{0}\n{1}", CommonResourceManager.GetLabelText("label_server_error_2"), error);
                        args.Add("message_text", message);
                        Debug.Log(message);
                        PopupController.CallPopup(PopupController.ePopup.MessagePopup, args);
                    }
					break;
			}
		}
		else if(request.isDone) {
			if(IS_DEBUG) { 
			    Debug.Log("request success!!" + request.text);
			}
            string json = request.text;
            if(m_bUnescape) {
                json = System.Text.RegularExpressions.Regex.Unescape(json);
            }
			ret = new JSONObject(json, -2, false, false);

            // タイムスタンプ更新
            try {
                var timestamp = ret["timestamp"].str;
                TimeManager.Instance.UpdateTime(long.Parse(timestamp));
            }
            catch {}
		}
        request.Dispose();
        StopCoroutine("responceCheckForTimeOutWWW");

        if(m_bUseConnectingPopup) {
            // 通信中ポップアップを閉じる
            PopupController.CloseConnectingPopup();
        }

		// コールバック
        if(ret != null) {
            var status = ret["status"].str;
            // Statuses "error", "2", "5", "8" and "9" end with no callback at all; "4" and "99"
            // set the forced-update or maintenance flags first, and any other status, such as "0",
            // just calls back.
            switch(status) {
                case "error":
                case "2":
                case "5":
                case "8":
                case "9":
                    break;

                case "4":
                    GameDataManager.ForcedUpdate = true;
                    if(ApiCallback != null) { ApiCallback(m_eCurApi, ret); }
                    if(ApiCallbackEx != null) { ApiCallbackEx(m_eCurApi, ret, m_sSendIndex); }
                    break;

                case "99":  // メンテナンス中
                    GameDataManager.MaintenanceNow = true;
                    GameDataManager.MaintenanceInfo = ret["maintenance"];
                    if(ApiCallback != null) { ApiCallback(m_eCurApi, ret); }
                    if(ApiCallbackEx != null) { ApiCallbackEx(m_eCurApi, ret, m_sSendIndex); }
                    break;

                default:
                    if(ApiCallback != null) { ApiCallback(m_eCurApi, ret); }
                    if(ApiCallbackEx != null) { ApiCallbackEx(m_eCurApi, ret, m_sSendIndex); }
                    break;
            }
        }
        else {
            if(ApiCallback != null) { ApiCallback(m_eCurApi, null); }
            if(ApiCallbackEx != null) { ApiCallbackEx(m_eCurApi, null, m_sSendIndex); }
        }

		// Each request owns its GameObject, so one component serves one request.
		Destroy(gameObject);
	}

    /// <summary>
    ///　WWWタイムアウトチェック用コルーチン
    /// </summary>
    /// <param name="www">チェックする WWWを渡してください。</param>
    /// <param name="timeOut">タイムアウトする時間</param>
    /// <returns>IEnumerator</returns>
    private IEnumerator responceCheckForTimeOutWWW(WWW www, float timeOut) {
        // Time.time is scaled game time, so a lower timeScale stretches the 60-second limit in
        // real time.
        var requestTime = Time.time;

        while (!www.isDone) {
            float fWaitTimer = Time.time - requestTime;
            if (fWaitTimer < timeOut) {
                yield return null;
            }
            else {
                if (IS_DEBUG) { Debug.Log("TimeOut!!"); }
                // Only requests that showed the connecting popup get the failure popup, and
                // closing it loads the Home scene.
                if(m_bUseConnectingPopup) {
                    PopupController.CloseConnectingPopup();

                    // 通信障害ポップアップ
                    var args = new Hashtable();
                    args.Add("message_text", CommonResourceManager.GetLabelText("label_Connection_failure"));
                    PopupController.CallPopup(PopupController.ePopup.MessagePopup, args, OnCloseTimeoutMessagePopup);
                }
                break;
            }
        }
        if (IS_DEBUG) { Debug.Log("request done..."); }
        yield return null;
    }

    void OnCloseTimeoutMessagePopup()
    {
        Application.LoadLevel("Home");
    }
}
