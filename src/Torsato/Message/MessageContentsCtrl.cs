/*
 * Switches the message screen between a partner list and a conversation view. The first open
 * fetches the partner data with message_get and caches it, so later opens reuse it without a
 * request. A reply without a message field closes both views.
 */
using UnityEngine;

namespace Torsato.GameApp.Port
{
}

namespace Torsato.Message
{
	/// <summary>
	/// メッセージ画面 (相手一覧と会話).
	/// </summary>
	public class MessageContentsCtrl : MonoBehaviour
	{
		#region Exported_Editor_Values

		// パートナー一覧
		public PartnerSelectView PartnerSelectViewCom;

		// 会話
		public MessageView MessageViewCom;

		#endregion Exported_Editor_Values

		#region Private_Editor_values

		// サーバーから受け取ったパートナーリスト
		private JSONObject m_pMessageData;

		#endregion Private_Editor_values

		/**
		 * メッセージ画面を開く (初回はサーバーから取得)
		 */
		public void ShowMessageContents()
		{
			PartnerSelectViewCom.gameObject.SetActive(true);

			// Data cached from an earlier reply skips the request.
			if (null != m_pMessageData)
			{
				PartnerSelectViewCom.Initialize(m_pMessageData);
				return;
			}

			ServerRequest request = new GameObject("message_get").AddComponent<ServerRequest>();
			request.ApiCallback = OnMessageGet;
			request.SetParam(ServerRequest.eApi.message_get, new WWWForm(), true, true, true, true);
		}

		/**
		 * message_get の応答
		 */
		private void OnMessageGet(ServerRequest.eApi api, JSONObject json)
		{
			// A null reply, or one without message, closes the screen. Nothing is cached, so the
			// next open sends the request again.
			if (null == json || null == json["message"])
			{
				CloseMessageContents();
				return;
			}

			m_pMessageData = json["message"];

			PartnerSelectViewCom.Initialize(m_pMessageData);
		}

		/**
		 * 会話を隠してパートナー一覧に戻る
		 */
		public void ShowPartnerSelectView()
		{
			MessageViewCom.gameObject.SetActive(false);

			PartnerSelectViewCom.gameObject.SetActive(true);

			// Read state is refreshed on every return to the list.
			PartnerSelectViewCom.CheckReadState();
		}

		/**
		 * パートナー一覧を隠して会話を始める
		 */
		public void ShowMessageView( int partnerId, JSONObject data )
		{
			// Only one view is active at a time: the list is hidden before the conversation is
			// initialized with the partner's id and data.
			PartnerSelectViewCom.gameObject.SetActive(false);

			MessageViewCom.gameObject.SetActive(true);

			MessageViewCom.Initialize(partnerId, data);
		}

		/**
		 * メッセージ画面を閉じる
		 */
		public void CloseMessageContents()
		{
			PartnerSelectViewCom.gameObject.SetActive(false);

			MessageViewCom.gameObject.SetActive(false);
		}
	}
}
