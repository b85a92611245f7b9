using UnityEngine;

namespace Torsato.Adventure
{
	/// <summary>
	/// 名前とテキストの表示.
	/// </summary>
	public class TextController : MonoBehaviour
	{
		/// <summary>
		/// テキスト表示が終わった.
		/// </summary>
		public System.Action TextActionFnish;

		// [adventure] のボディ.
		public void Initialize( TalkSystem talkSystem ) { }
		public void PlayText( TextData data, bool allDisplay, int fontSize ) { }
		public void Enter() { }
		public void FontChange() { }
		public bool IsPlay { get { return false; } }
		public string CurText { get { return string.Empty; } }
	}
}
