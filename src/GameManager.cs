/*
 * Runs start-up for the Home scene. The first load reads saved data, sets the resource path, shows
 * the boot popup and sends the start_up request; later loads go straight to the home page. The
 * response handler stops on maintenance, on a failed first connection or on a forced update.
 * Otherwise it selects the language, starts sound, loads the home and common textures and creates
 * the purchase object. A coroutine then waits for both the version check and the textures before
 * opening the home page.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Torsato.Lib;

/// <summary>
/// ゲームの起動 (Home シーンの最初のロードで起動処理、以降はホームページへ).
/// </summary>
public class GameManager : MonoBehaviour
{
	#region メンバ変数
	public PageController	PageControllerCom;
	public PopupController	PopupControllerCom;
	public SoundManager		SoundManagerCom;
	public BootPopup		BootPopupCom;

	/// <summary>
	/// 起動処理中.
	/// </summary>
	public static bool BootProcess;

	private static GameManager s_pInstance;
	/// <summary>
	/// Static, so it outlives this component: once boot has finished, a reloaded scene skips the
	/// start-up sequence.
	/// </summary>
	private static bool s_bBooted;
	private bool m_bTextureLoaded;
	#endregion

	private void Awake()
	{
		// The controllers are set up in Awake so they are ready before Start can call CallPage or
		// CallPopup.
		s_pInstance = this;
		PageControllerCom.Initialize( this );
		PopupControllerCom.Initialize( this );
	}

	private void Start()
	{
		if( s_bBooted ) {
			PageController.CallPage( PageController.ePage.HomePage, new Hashtable() );
			return;
		}
		BootProcess = true;
		GameDataManager.LoadData();
		ResourceLoader.SetResourcePath( Application.persistentDataPath + "/", WowSystemManager.CurrentServerUrl );
		BootPopupCom.Initialize( BootPopup.GuideType.VersionCheck );

		ServerRequest request = new GameObject( "start_up" ).AddComponent<ServerRequest>();
		request.ApiCallback = OnStartUp;
		request.SetParam( ServerRequest.eApi.start_up, new WWWForm() );
	}

	/// <summary>
	/// 起動時通信の応答.
	/// </summary>
	private void OnStartUp( ServerRequest.eApi api, JSONObject json )
	{
		if( GameDataManager.MaintenanceNow ) {
			JSONObject info = GameDataManager.MaintenanceInfo;
			showMessage( ( info != null && info[ "message" ] != null ) ? info[ "message" ].str : "maintenance", null );
			return;
		}
		// A response with an app section replaces the start-up data. With no such response but
		// earlier start-up data present, that data is reused and the version check is skipped.
		// With neither, boot stops with a connection error.
		if( json != null && json[ "app" ] != null ) {
			GameDataManager.SetStartUpJson( json );
		} else if( GameDataManager.start_up_json == null ) {
			showMessage( CommonResourceManager.GetLabelText( "label_Connection_failure" ), null );
			return;
		} else {
			GameDataManager.SkipVersionCheck();
		}

		GameData data = GameDataManager.GameDatas;
		GameDataManager.SelectLang( data.select_lang );
		// A forced update halts boot here; the popup's OK opens the store.
		if( GameDataManager.ForcedUpdate ) {
			showMessage( CommonResourceManager.GetLabelText( "label_forced_update" ), openStore );
			return;
		}
		SoundManagerCom.Initialize();

		JSONObject app = GameDataManager.start_up_json[ "app" ];
		List<string> textures = new List<string>();
		foreach( JSONObject tex in app[ "home_resource" ][ "texture" ].list ) {
			textures.Add( tex.str );
		}
		foreach( JSONObject tex in app[ "common_resource" ][ "texture" ].list ) {
			textures.Add( tex.str );
		}
		// Completion only sets a flag, which waitVersionCheck polls.
		CommonResourceManager.Instance.LoadTextures( textures, delegate {
			m_bTextureLoaded = true;
		} );

		// Created only when no instance exists, and marked DontDestroyOnLoad so it outlives this
		// scene.
		if( AndroidPurchaseMng.Instance == null ) {
			GameObject purchase = new GameObject( "AndroidPurchaseMng" );
			DontDestroyOnLoad( purchase );
			purchase.AddComponent<AndroidPurchaseMng>();
		}
		StartCoroutine( waitVersionCheck() );
	}

	/// <summary>
	/// バージョンチェックとテクスチャの読み込みを待ってホームページへ.
	/// </summary>
	private IEnumerator waitVersionCheck()
	{
		// Loops until both conditions hold, updating the popup with version-check progress each
		// frame.
		while( !GameDataManager.FinichVersionCheck || !m_bTextureLoaded ) {
			BootPopupCom.SetProgress( GameDataManager.VersionCheckProgress );
			yield return null;
		}
		BootPopupCom.SetProgress( 1.0f );
		BootProcess = false;
		// Once set, any later Start on this scene goes straight to the home page.
		s_bBooted = true;
		BootPopupCom.gameObject.SetActive( false );
		PageController.CallPage( PageController.ePage.HomePage, new Hashtable() );
	}

	/// <summary>
	/// ストアを開く (強制アップデート).
	/// </summary>
	private void openStore()
	{
		Application.OpenURL( GameDataManager.StoreUrl );
	}

	/// <summary>
	/// 起動を止めるメッセージ.
	/// </summary>
	private void showMessage( string text, System.Action ok )
	{
		Hashtable args = new Hashtable();
		args.Add( "message_text", text );
		// ok may be null, as for maintenance and connection failure; OnStartUp has already
		// returned in those cases, so boot goes no further.
		args.Add( "ok_btn_callback", ok );
		PopupController.CallPopup( PopupController.ePopup.MessagePopup, args );
	}

	public static GameManager Instance { get { return s_pInstance; } }
}
