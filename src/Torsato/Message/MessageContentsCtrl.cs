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
		// [messages] のボディ.
		public void ShowMessageContents() { }
		public void ShowPartnerSelectView() { }
		public void ShowMessageView( int partnerId, JSONObject data ) { }
		public void CloseMessageContents() { }
	}
}
