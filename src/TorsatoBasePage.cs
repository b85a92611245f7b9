using UnityEngine;
using System.Collections;
using Torsato.Lib;

/// <summary>
/// ページの基底クラス.
/// </summary>
public class TorsatoBasePage : MonoBehaviour
{
	#region メンバ変数
	/// <summary>
	/// 親のページコントローラー.
	/// </summary>
	protected PageController m_pParent;
	#endregion

	/// <summary>
	/// 親のスクリプトを設定.
	/// </summary>
	public void SetParentScript( PageController parent )
	{
		m_pParent = parent;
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
	/// ページ破棄前の処理.
	/// </summary>
	public virtual void PageDispose()
	{
	}

	/// <summary>
	/// サウンドマネージャー.
	/// </summary>
	protected SoundManager m_pSoundMng
	{
		get { return ( m_pParent != null && m_pParent.SoundMng != null ) ? m_pParent.SoundMng : SoundManager.Instance; }
	}
}
