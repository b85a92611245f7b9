/*
 * Creates popups from prefabs and tracks two at a time: a general current popup and a separate
 * connecting popup, each replaced when a new one of the same kind is created. Initialize stores
 * the component as a static instance, and every static method checks that instance first, logging
 * a warning and returning null or doing nothing when it is missing. Creation turns the enum value
 * into a Resources path and instantiates the prefab under this transform. It then hands the popup
 * its controller, close callback and arguments, and only after that disposes and destroys the
 * popup it replaces.
 */
using Torsato.Lib;
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// ポップアップコントローラー.
/// </summary>
public class PopupController : MonoBehaviour {
	
	/// <summary>
	/// 生成するポップアップのタイプ.
	/// </summary>
	public enum ePopup {
		/// <summary>
		/// Each member's name is used as the prefab file name by string.Format in CallPopup, so a
		/// renamed member needs a renamed prefab; for example ShopPopup_Portrait loads
		/// Prefabs/Popup/ShopPopup_Portrait.
		/// </summary>
		NONE,		/// なし.
		AlbumPopup_Portrait,			/// アルバムポップアップ（縦）.
		AlbumPopup_Landscape,			/// アルバムポップアップ（横）.
		ShopPopup_Portrait,				/// ショップポップアップ（縦）.
		ShopPopup_Landscape,			/// ショップポップアップ（横）.
		MessagePopup,					/// メッセージポップアップ.
		NameInputPopup,					/// 名前入力ポップアップ.
		MenuPopup_Portrait,				/// メニューポップアップ（縦）.
		MenuPopup_Landscape,			/// メニューポップアップ（横）.
		SettingPopup_Portrait,			/// 設定ポップアップ（縦）.
		SettingPopup_Landscape,			/// 設定ポップアップ（横）.
		WebViewPopup,					/// Web表示用ポップアップ.
		EnergyDisappearedPopup,			/// スタミナがなくなった時のポップアップ.
		ConnectingPopup,				/// 接続中ポップアップ
		TurningPointPopup_Portrait,		/// 分岐点ポップアップ（縦）.
		TurningPointPopup_Landscape,	/// 分岐点ポップアップ（横）.
		StillPopup,						/// スチル画像用ポップアップ.
		SharePopup,						/// スクリーンショットシェア用ポップアップ.
		ReviewPopup,					/// レビュー依頼用ポップアップ.
		LanguagePopup,					/// 言語切替用.
		DebugPopup,						/// デバッグ.
	}

	/// <summary>
	/// サウンドマネージャー.
	/// </summary>
	public Torsato.Lib.SoundManager SoundManager = null;

	/// <summary>
	/// 静的なインスタンス.
	/// </summary>
	private static PopupController s_pInstance = null;
	/// <summary>
	/// ポップアップの親.
	/// </summary>
	private Transform m_pPopupParent = null;
	/// <summary>
	/// 現在のポップアップ.
	/// </summary>
	private TorsatoBasePopup m_pCurPopup = null;
	/// <summary>
	/// 接続中ポップアップ.
	/// </summary>
	private TorsatoBasePopup m_pConnectintPopup = null;
	/// <summary>
	/// プレハブが保存されているディレクトリパスのフォーマット.
	/// </summary>
	public string PrefabDirPathFormat	= "Prefabs/Popup/{0}";
	
	/// <summary>
	/// 初期化.
	/// </summary>
	/// <param name="gameMng">ゲームマネージャーのインスタンス.</param>
	public void Initialize(GameManager gameMng = null) {
		// With no manager, the SoundManager already assigned to the field is kept.
		if( gameMng != null) {
			SoundManager = gameMng.SoundManagerCom;
		}
		// The last component to call this becomes the one all static calls use, and its transform
		// becomes the parent of every new popup.
		s_pInstance = this;
		m_pPopupParent = transform;
	}
	
	/// <summary>
	/// ポップアップを呼ぶ.
	/// </summary>
	/// <param name="popupType">ポップアップのタイプ.</param>
	/// <param name="args">引数.</param>
	/// <param name="closeCallback">閉じる時のコールバック.</param>
	/// <returns>生成したポップアップのスクリプト.</returns>
	static public TorsatoBasePopup CallPopup(PopupController.ePopup popupType, Hashtable args = null, System.Action closeCallback = null) {
		if( s_pInstance == null ) {
			Debug.LogWarning( "PopupController is null." );
			return null;
		}
		
		string prefabPath = string.Format (s_pInstance.PrefabDirPathFormat, popupType);
		GameObject prefab = Resources.Load (prefabPath) as GameObject;
		if( prefab == null ) {
			Debug.LogWarning( String.Format ( "popup is undefind... path={0}", prefabPath) );
			return null;
		}
		
		// ポップアップアブジェクト生成.
		GameObject popupObj = GameObject.Instantiate( prefab ) as GameObject;
		// Assigning transform.parent keeps the world position, so the prefab's own local position
		// and scale are copied back onto the instance afterwards.
		popupObj.transform.parent = s_pInstance.m_pPopupParent;
		popupObj.transform.localPosition = prefab.transform.localPosition;
		popupObj.transform.localScale = prefab.transform.localScale;
		
		// 初期化.
		TorsatoBasePopup popup = popupObj.GetComponent<TorsatoBasePopup>();
		// Without a TorsatoBasePopup on the prefab, the object stays in the scene, null is stored
		// and returned, and the previous popup is still destroyed below.
		if( popup != null ) {
			popup.SetParentScript( s_pInstance, closeCallback );
			// Instantiate has already run the new object's OnEnable, but its Start runs later, so
			// popups read args here and build their display in Start.
			popup.Initialize( args );
		}
		
		// 前のポップアップがあれば破壊.
		if( s_pInstance.m_pCurPopup != null ) {
			// The previous popup is removed only after the new one is set up; PopupDispose runs
			// first so subclasses can release their own objects before the GameObject is
			// destroyed.
			s_pInstance.m_pCurPopup.PopupDispose();
			GameObject.Destroy( s_pInstance.m_pCurPopup.gameObject );
		}
		
		// 現在のポップアップを保存.
		s_pInstance.m_pCurPopup = popup;
		
		return popup;
	}
	
	/// <summary>
	/// ポップアップを閉じる.
	/// </summary>
	static public void ClosePopup() {
		// Only the reference is dropped here; what happens to the object is left to the popup's
		// Close.
		if( s_pInstance == null ) return;
		if( s_pInstance.m_pCurPopup != null ) {
			s_pInstance.m_pCurPopup.Close();
			s_pInstance.m_pCurPopup = null;
		}
	}

	/// <summary>
	/// 接続中ポップアップを生成する.
	/// </summary>
	/// <param name="args">引数.</param>
	/// <param name="closeCallback">閉じる時のコールバック.</param>
	/// <returns>生成した接続中ポップアップのスクリプト.</returns>
	static public TorsatoBasePopup CreateConnectingPopup(Hashtable args = null, System.Action closeCallback = null) {
		if( s_pInstance == null ) {
			Debug.LogWarning( "PopupController is null." );
			return null;
		}
		
		string prefabPath = string.Format (s_pInstance.PrefabDirPathFormat, PopupController.ePopup.ConnectingPopup);
		GameObject prefab = Resources.Load (prefabPath) as GameObject;
		if( prefab == null ) {
			Debug.LogWarning( String.Format ( "popup is undefind... path={0}", prefabPath) );
			return null;
		}
		
		// ポップアップアブジェクト生成.
		GameObject popupObj = GameObject.Instantiate( prefab ) as GameObject;
		popupObj.transform.parent = s_pInstance.m_pPopupParent;
		popupObj.transform.localPosition = prefab.transform.localPosition;
		popupObj.transform.localScale = prefab.transform.localScale;
		
		// 初期化.
		TorsatoBasePopup popup = popupObj.GetComponent<TorsatoBasePopup>();
		if( popup != null ) {
			popup.SetParentScript( s_pInstance, closeCallback );
			popup.Initialize( args );
		}
		
		// 前の接続中ポップアップがあれば破壊.
		if( s_pInstance.m_pConnectintPopup != null ) {
			s_pInstance.m_pConnectintPopup.PopupDispose();
			GameObject.Destroy( s_pInstance.m_pConnectintPopup.gameObject );
		}
		
		// 現在のポップアップを保存.
		s_pInstance.m_pConnectintPopup = popup;
		
		return popup;
	}

	/// <summary>
	/// 接続中ポップアップを閉じる.
	/// </summary>
	static public void CloseConnectingPopup() {
		if( s_pInstance == null ) return;
		if( s_pInstance.m_pConnectintPopup != null ) {
			s_pInstance.m_pConnectintPopup.Close();
			s_pInstance.m_pConnectintPopup = null;
		}
	}
	
	/// <summary>
	/// サウンドマネージャーを取得.
	/// </summary>
	/// <value>サウンドマネージャー.</value>
	public Torsato.Lib.SoundManager SoundMng {
		get {
			// Both branches return the field's value, so a missing manager gives null.
			if( SoundManager == null ) {
				return null;
			} else {
				return this.SoundManager;
			}
		}
	}
		
	/// <summary>
	/// 現在ポップアップ生成中かどうか.
	/// </summary>
	/// <value>現在ポップアップ生成中かどうか.</value>
	static public bool IsCurrentPopup {
		get {
			// False before Initialize and after ClosePopup has cleared the reference.
			return (s_pInstance != null && s_pInstance.m_pCurPopup != null);
		}
	}

	/// <summary>
	/// 現在のポップアップ.
	/// </summary>
	/// <value>現在のポップアップ.</value>
	static public TorsatoBasePopup CurrentPopup {
		get {
			if (s_pInstance == null || s_pInstance.m_pCurPopup == null) return null;
			return s_pInstance.m_pCurPopup;
		}
	}
}
