using UnityEngine;

namespace Torsato.Adventure
{
	/// <summary>
	/// 画面タップ.
	/// </summary>
	public class TouchScreenCtrl : MonoBehaviour
	{
		/// <summary>
		/// タップされた (TalkSystem が消す).
		/// </summary>
		public bool IsTouch;

		/// <summary>
		/// 画面のタップ.
		/// </summary>
		public void OnClickScreen()
		{
			IsTouch = true;
		}
	}
}
