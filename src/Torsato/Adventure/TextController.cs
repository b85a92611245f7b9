/*
 * Shows a speaker name and a line of text in two windows, revealing the text in Update at one
 * character per CharDelay seconds. PlayText sets up a line, Enter completes it at once and fires
 * TextActionFnish, and IsPlay reports whether a reveal is in progress.
 */
using UnityEngine;

namespace Torsato.Adventure
{
	/// <summary>
	/// 名前とテキストの表示.
	/// </summary>
	public class TextController : MonoBehaviour
	{
		#region メンバ変数
		/// <summary>
		/// テキスト表示が終わった.
		/// </summary>
		public System.Action TextActionFnish;

		/// <summary>
		/// 名前ウインドウ.
		/// </summary>
		public GameObject NameWindowObj;
		/// <summary>
		/// 名前ラベル.
		/// </summary>
		public UILabel NameLbl;
		/// <summary>
		/// テキストウインドウ.
		/// </summary>
		public GameObject TextWindowObj;
		/// <summary>
		/// テキストラベル.
		/// </summary>
		public UILabel TextLbl;
		/// <summary>
		/// 1文字を表示する秒数.
		/// </summary>
		public float CharDelay = 0.02f;

		private string m_pText = string.Empty;
		private float m_fShowCount;
		private bool m_bPlay;
		#endregion

		/// <summary>
		/// 初期化.
		/// </summary>
		public void Initialize( TalkSystem talkSystem )
		{
			NameLbl.text = TextLbl.text = string.Empty;
			FontChange();
		}

		/// <summary>
		/// 名前を表示し、テキストを1文字ずつ (allDisplay なら一度に) 表示する.
		/// </summary>
		public void PlayText( TextData data, bool allDisplay, int fontSize )
		{
			// Name placeholders are replaced first, so the reveal counts characters of the
			// substituted text.
			m_pText = data.text.Replace( "%first_name%", GameDataManager.GameDatas.user_first_name ).Replace( "%last_name%", GameDataManager.GameDatas.user_last_name );
			NameLbl.text = data.name;
			// Each window is hidden when its text is empty.
			NameWindowObj.SetActive( data.name != string.Empty );
			TextWindowObj.SetActive( m_pText != string.Empty );
			TextLbl.fontSize = fontSize;
			m_fShowCount = 0.0f;
			m_bPlay = true;
			// An empty line finishes at once, so TextActionFnish still fires for it.
			if( allDisplay || m_pText == string.Empty ) Enter();
			else TextLbl.text = string.Empty;
		}

		/// <summary>
		/// 残りを一度に表示する.
		/// </summary>
		public void Enter()
		{
			// The guard means TextActionFnish fires at most once per PlayText, even if Enter is
			// called again.
			if( !m_bPlay ) return;
			m_bPlay = false;
			TextLbl.text = m_pText;
			if( TextActionFnish != null ) TextActionFnish();
		}

		/// <summary>
		/// フォントを切り替える.
		/// </summary>
		public void FontChange()
		{
			NameLbl.trueTypeFont = TextLbl.trueTypeFont = GameDataManager.GameFont;
		}

		private void Update()
		{
			if( !m_bPlay ) return;
			// m_fShowCount counts the characters shown. Example: CharDelay 0.02 and a 0.05 s frame
			// add 2.5, showing 2 characters; when the count reaches the text length, Enter
			// finishes the line.
			m_fShowCount += Time.deltaTime / CharDelay;
			if( m_fShowCount >= m_pText.Length ) Enter();
			else TextLbl.text = m_pText.Substring( 0, (int)m_fShowCount );
		}

		/// <summary>
		/// 表示中か.
		/// </summary>
		public bool IsPlay { get { return m_bPlay; } }

		/// <summary>
		/// 表示しているテキスト.
		/// </summary>
		public string CurText { get { return m_pText; } }
	}
}
