using UnityEngine;
using System.Collections;
using Torsato.Lib;

/// <summary>
/// ポップアップの基底クラス.
/// </summary>
public class TorsatoBasePopup : MonoBehaviour
{
	#region メンバ変数
	/// <summary>
	/// 親のポップアップコントローラー.
	/// </summary>
	protected PopupController m_pParent;
	/// <summary>
	/// 閉じる時のコールバック.
	/// </summary>
	protected System.Action m_pCloseCallback;
	#endregion

	/// <summary>
	/// 親のスクリプトを設定.
	/// </summary>
	public void SetParentScript( PopupController parent, System.Action closeCallback )
	{
		m_pParent = parent;
		m_pCloseCallback = closeCallback;
	}

	/// <summary>
	/// 初期化.
	/// </summary>
	public virtual void Initialize( Hashtable args )
	{
	}

	protected virtual void Awake()
	{
	}

	protected virtual void Start()
	{
	}

	protected virtual void Update()
	{
	}

	/// <summary>
	/// ポップアップ破棄前の処理.
	/// </summary>
	public virtual void PopupDispose()
	{
	}

	/// <summary>
	/// 閉じる.
	/// </summary>
	public void Close()
	{
		PopupDispose();
		Destroy( gameObject );
		if( m_pCloseCallback != null ) m_pCloseCallback();
	}

	/// <summary>
	/// サウンドマネージャー.
	/// </summary>
	protected SoundManager m_pSoundMng
	{
		get { return ( m_pParent != null && m_pParent.SoundMng != null ) ? m_pParent.SoundMng : SoundManager.Instance; }
	}
}
