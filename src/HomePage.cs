/*
 * Runs the home screen. Start reads portrait and landscape positions for the background layers,
 * app name and buttons from the start-up JSON, then builds one route thumbnail per route inside a
 * scroll view and begins downloading their images. Each frame, Update fades in the buttons, slides
 * the route panel between its hidden and shown heights, reapplies the layout when the orientation
 * changes, and closes the panel on taps outside it. Pressing start, or confirming a different
 * route, first checks whether route resources or the scenario must be downloaded. If so, the load
 * runs behind the boot popup; if not, the "Adventure" scene is loaded directly.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Torsato.Lib;

public class HomePage : TorsatoBasePage
{
	public UITexture			StartBtnTex;
	public UITexture			CharaSelectBtnTex;

	public float				ShowSpeed					= 10.0f;

	/// <summary>
	/// Y position of the route panel when hidden; ShowHeight is its open position, and the panel
	/// moves between the two at MoveSpeed units per second.
	/// </summary>
	public float				CharaSelectContentsDefHeight = -1337.0f;
	public float				CharaSelectContentsShowHeight;
	public float				CharaSelectContentsMoveSpeed = 100.0f;

	public Transform			CharaSelectContentsTra;
	public BoxCollider			CharaSelectContentsCol;

	public TextureSetter		AppNameTextureSetter;
				
	public Transform			StartBtnTra;
	public Transform			ChoseRouteBtnTra;
	public Transform			Layer1Tra;

	public RotateBgScaler		AppName_RotateBgScalerCom;
	public RotateBgScaler		Layer2_RotateBgScalerCom;
	public RotateBgScaler		Layer3_RotateBgScalerCom;
	public RotateBgScaler		Layer4_RotateBgScalerCom;
		
	public BgAccMvCtrl			AppName_BgAccMvCtrlCom;
	public BgAccMvCtrl			Layer2_BgAccMvCtrlCom;
	public BgAccMvCtrl			Layer3_BgAccMvCtrlCom;
	public BgAccMvCtrl			Layer4_BgAccMvCtrlCom;

	public GameObject			RouteThumbTemplateObj;
	public UIScrollView			ScrollViewCom;
	public UIPanel				ScrollPanel;
	public Transform			ScrollContentsParentTra;
	public UITexture			ScrollBGTex;

	/// <summary>
	/// Holds the parts of one route thumbnail clone, found by the child names "Bg", "Img", "Frame",
	/// "Name" and "NowPlaying".
	/// </summary>
	private class RouteThumbContents
	{
		public GameObject		ContentsObj;
		public UITexture 		BgTex;
		public UITexture		ImgTex;
		public UITexture 		FrameTex;
		public UILabel			NameLbl;
		public UILabel			NowPlayingLbl;
		public UIDragScrollView	DragScrollView;
		
		public RouteThumbContents( GameObject obj, JSONObject json )
		{
			ContentsObj = obj;
			
			Transform objTra = obj.transform;
			
			DragScrollView = objTra.GetComponent<UIDragScrollView>();

			BgTex = objTra.FindChild( "Bg" ).GetComponent<UITexture>();
			ImgTex = objTra.FindChild( "Img" ).GetComponent<UITexture>();
			FrameTex = objTra.FindChild( "Frame" ).GetComponent<UITexture>();
			NameLbl = objTra.FindChild( "Name" ).GetComponent<UILabel>();
			NowPlayingLbl = objTra.FindChild( "NowPlaying" ).GetComponent<UILabel>();
			NowPlayingLbl.trueTypeFont = NameLbl.trueTypeFont = GameDataManager.GameFont;
		}

		public bool Visible{
			get{
				return ContentsObj.activeInHierarchy;
			}
			
			set{
				ContentsObj.SetActive( value );
			}
		}
	}
	
	private bool 				m_bShowAnim;
	
	/// <summary>
	/// True only until the first Update that has game data, so that setBtnLayout applies a layout
	/// once even if the orientation flag already matches.
	/// </summary>
	private bool				m_bInit					= true;

	/// <summary>
	/// m_bIsMove is set while the panel slides; m_bCharaContents is the direction and open state:
	/// true means opening or open.
	/// </summary>
	private bool				m_bIsMove;
	private bool				m_bCharaContents;
	/// <summary>
	/// Set when a press lands outside the panel, so a release also counts as closing only if that
	/// press started outside.
	/// </summary>
	private bool				m_bWindowOutTap;
	
	private Vector2				m_vCurPos;
	
	private bool				m_bPortrait;
	
	/// <summary>
	/// Route key of the thumbnail being confirmed; it is cleared when the message popup closes.
	/// </summary>
	private string				m_pSelectedRouteIndex = string.Empty;
	
	/// <summary>
	/// m_pChoseRouteList maps route keys "1".."N" to thumbnails; m_pTexLoadList maps each loader's
	/// SeqIndex to the route key, so OnTextureLoadEnd knows which thumbnail a texture belongs to.
	/// </summary>
	private Dictionary<string, RouteThumbContents>	m_pChoseRouteList;
	private Dictionary<int, string>					m_pTexLoadList;
	
	private GameData 			m_pGameData;

	/// <summary>
	/// Set when a download runs behind the boot popup; Update then reports progress, and
	/// OnAdditionalResourceLoadEnd hands the finish to the boot popup.
	/// </summary>
	private bool				m_bLoadAdditionalResource;

	private bool				m_bShowChoseRouteWindow;
	
	private Vector2				m_vStartBtnPortraitPos, m_vChoseRouteBtnPortraitPos, m_vAppNamePortraitPos;
	private Vector2				m_vLayer1PortraitPos, m_vLayer2PortraitPos, m_vLayer3PortraitPos, m_vLayer4PortraitPos;
	
	private Vector2				m_vStartBtnLandscapePos, m_vChoseRouteBtnLandscapePos, m_vAppNameLandscapePos;
	private Vector2				m_vLayer1LandscapePos, m_vLayer2LandscapePos, m_vLayer3LandscapePos, m_vLayer4LandscapePos;
	
	private BootPopup			m_pBootPopup;

	private void OnEnable()
	{
		CommonResourceManager.Instance.ChangeLanguage += OnChangeLanguage;
	}
	
	private void OnDisable()
	{
		CommonResourceManager.Instance.ChangeLanguage -= OnChangeLanguage;
	}
	
	private void OnChangeLanguage()
	{
		foreach( KeyValuePair< string, RouteThumbContents > data in m_pChoseRouteList )
		{
			UILabel nameLbl = data.Value.NameLbl;
			
			// The name is read in the selected language; an empty or missing entry falls back to
			// "Comming Soon", the same text OnClickRouteThumb uses to refuse a selection.
			JSONObject routeName = GameDataManager.RouteList[ data.Key ][ "name" ][ m_pGameData.select_lang ];
			if( routeName != null && routeName.str != string.Empty ){
				nameLbl.text = routeName.str;
			}else{
				nameLbl.text = "Comming Soon";
			}

			data.Value.NowPlayingLbl.trueTypeFont = nameLbl.trueTypeFont = GameDataManager.GameFont;
		}

		AppNameTextureSetter.TextureKeyName = CommonResourceManager.GetLabelText( "img_home_app_name" );
		AppNameTextureSetter.Reload();
	}

	public override void Initialize( Hashtable args )
	{
		// Any non-null value opens the route panel at the end of Start.
		if( args[ "show_choise_route_window" ] != null ){
			m_bShowChoseRouteWindow = true;
		}
	}
	
	protected override void Start()
	{
		base.Start();

		m_pBootPopup = GameManager.Instance.BootPopupCom;
		m_pGameData = GameDataManager.GameDatas;

		JSONObject texData = GameDataManager.start_up_json["app"][ "home_resource"][ "texture" ];

		string[] data = null;
		Vector2 portraitPos, landscapePos;

		foreach( JSONObject texJson in texData.list )
		{
			// Entries are split on '?': part 0 is matched by substring against the element names,
			// part 1 is not read, and parts 2 to 5 carry prefixed coordinates, e.g.
			// "layer2?x?px=10?py=-20?lx=30?ly=40" gives portrait (10, -20) and landscape (30, 40).
			data = texJson.str.Split( '?' );
			
			if( data.Length > 2 ){
				portraitPos = new Vector2( float.Parse( data[2].Replace( "px=", string.Empty ) ), float.Parse( data[3].Replace( "py=", string.Empty ) ) );
				landscapePos = new Vector2( float.Parse( data[4].Replace( "lx=", string.Empty ) ), float.Parse( data[5].Replace( "ly=", string.Empty ) ) );
		
				// Checked in order and by substring, so the first name that matches decides which
				// element receives the positions.
				if( data[0].IndexOf( "layer1" ) != -1 ){
					m_vLayer1PortraitPos = portraitPos;
					m_vLayer1LandscapePos = landscapePos;
				}else if( data[0].IndexOf( "layer2" ) != -1 ){
					m_vLayer2PortraitPos = portraitPos;
					m_vLayer2LandscapePos = landscapePos;
				}else if( data[0].IndexOf( "layer3" ) != -1 ){
					m_vLayer3PortraitPos = portraitPos;
					m_vLayer3LandscapePos = landscapePos;
				}else if( data[0].IndexOf( "layer4" ) != -1 ){
					m_vLayer4PortraitPos = portraitPos;
					m_vLayer4LandscapePos = landscapePos;
				}else if( data[0].IndexOf( "app_name" ) != -1 ){
					m_vAppNamePortraitPos = portraitPos;
					m_vAppNameLandscapePos = landscapePos;
				}else if( data[0].IndexOf( "start_btn_on" ) != -1 ){
					m_vStartBtnPortraitPos = portraitPos;
					m_vStartBtnLandscapePos = landscapePos;
				}else if( data[0].IndexOf( "chose_route_btn_on" ) != -1 ){
					m_vChoseRouteBtnPortraitPos = portraitPos;
					m_vChoseRouteBtnLandscapePos = landscapePos;
				}
			}

		}

		StartBtnTex.alpha = 0.0f;
		CharaSelectBtnTex.alpha = 0.0f;

		m_bShowAnim = false;

		m_bCharaContents = m_bIsMove = false;

		m_vCurPos = CharaSelectContentsTra.localPosition;
		// The panel starts at its hidden height.
		m_vCurPos.y = CharaSelectContentsDefHeight;

		CharaSelectContentsTra.localPosition = m_vCurPos;

		Layer2_BgAccMvCtrlCom.LandscapeMvRate = 1.0f;
		Layer3_BgAccMvCtrlCom.LandscapeMvRate = 1.0f;
		AppName_BgAccMvCtrlCom.LandscapeMvRate = 1.0f;

		Layer2_BgAccMvCtrlCom.Initialize( m_vLayer2PortraitPos, m_vLayer2LandscapePos );
		Layer3_BgAccMvCtrlCom.Initialize( m_vLayer3PortraitPos, m_vLayer3LandscapePos );
		Layer4_BgAccMvCtrlCom.Initialize( m_vLayer4PortraitPos, m_vLayer4LandscapePos );
		AppName_BgAccMvCtrlCom.Initialize( m_vAppNamePortraitPos, m_vAppNameLandscapePos );

		Layer2_RotateBgScalerCom.SetLandscapeScale( 1.5f );
		Layer3_RotateBgScalerCom.SetLandscapeScale( 1.5f );
		Layer4_RotateBgScalerCom.SetLandscapeScale( 1.5f );
		
		m_pChoseRouteList = new Dictionary<string, RouteThumbContents>();
		m_pTexLoadList = new Dictionary<int, string>();
		
		JSONObject json = null;
		string index = string.Empty;
		
		RouteThumbContents routeThumbData = null;
		
		string path = string.Empty;
		int num = -1;
		
		// Route keys are assumed to be the consecutive strings "1" to Count.
		for( int i = 0; i < GameDataManager.RouteList.Count; i++ ){
			GameObject routeThumb = (GameObject) Instantiate( RouteThumbTemplateObj );
			
			if( routeThumb == null ){
				continue;
			}
			
			index = ( i + 1 ).ToString();
			
			json = GameDataManager.RouteList[ index ];
			
			routeThumb.name = "RouteThumb" + index;
			
			routeThumb.transform.parent = ScrollContentsParentTra;

			routeThumb.transform.localScale = Vector2.one;
			
			// One route is centred and two sit at ±210; with more, they are spaced 410 apart
			// starting at -410, so route 3 is at 410.
			if( GameDataManager.RouteList.Count == 1 ){
				routeThumb.transform.localPosition = new Vector2( 0.0f, 0.0f );
			}else if( GameDataManager.RouteList.Count == 2 ){
				if( i == 0 )routeThumb.transform.localPosition = new Vector2( -210.0f, 0.0f );
				else routeThumb.transform.localPosition = new Vector2( 210.0f, 0.0f );
			}else{
				routeThumb.transform.localPosition = new Vector2( ( i - 1 ) * 410.0f, 0.0f );
			}
			
			routeThumbData = new RouteThumbContents( routeThumb, json );

			if( json[ "name" ][ m_pGameData.select_lang ] != null &&
			    json[ "name" ][ m_pGameData.select_lang ].str != string.Empty ){
				routeThumbData.NameLbl.text = json[ "name" ][ m_pGameData.select_lang ].str;
			}else{
				routeThumbData.NameLbl.text = "Comming Soon";
			}
			
			routeThumbData.DragScrollView.scrollView = this.ScrollViewCom;
			
			// Marks the thumbnail of the route currently in play.
			routeThumbData.NowPlayingLbl.enabled = ( index == m_pGameData.route_id );

			if( !m_pChoseRouteList.ContainsKey( index ) ){
				m_pChoseRouteList.Add( index, routeThumbData );
			}
			
			GameObject texLoader = new GameObject( "thumb loader" );
			ResourceLoader loader = texLoader.AddComponent< ResourceLoader >();
			
			loader.TextureLoadEnd += OnTextureLoadEnd;
			
			path = json[ "thumb" ].str;

			// Any query part after '?' is dropped from the thumbnail path before downloading.
			num = path.IndexOf( "?" );

			if( num != -1 ){
				path = path.Substring( 0, num );
			}
			
			loader.DownLoad( ResourceLoader.eResourceType.texture, path );

			// SeqIndex is read right after DownLoad and used as the lookup key for the completion
			// callback.
			m_pTexLoadList.Add( loader.SeqIndex, index );
		}

		// Removed once all clones exist, so only the thumbnails remain under the scroll parent.
		Destroy( RouteThumbTemplateObj );
		
		ScrollViewCom.ResetPosition();

		// Uses the flag from Initialize, which PageController calls right after instantiating the
		// page and therefore before Start.
		if( m_bShowChoseRouteWindow ){
			OnClickChoseRouteBtn();
		}
		
		AppNameTextureSetter.TextureKeyName = CommonResourceManager.GetLabelText( "img_home_app_name" );
		
		m_bWindowOutTap = false;
	}
	
	private void OnTextureLoadEnd( int seqIndex, Texture2D tex )
	{
		if( m_pTexLoadList.ContainsKey( seqIndex ) ){
			// Textures from loaders this page did not register are ignored.
			m_pChoseRouteList[ m_pTexLoadList[ seqIndex ] ].ImgTex.mainTexture = tex;
		}
	}
	
	private void setBtnLayout( bool isPortrait, bool init = false )
	{
		// Runs only when the orientation changes or init is set, so calling it every frame costs
		// nothing otherwise.
		if( m_bPortrait != isPortrait || init ){
			if( isPortrait ){
				Layer1Tra.localPosition = m_vLayer1PortraitPos;

				StartBtnTra.localPosition = m_vStartBtnPortraitPos;
				ChoseRouteBtnTra.localPosition	= m_vChoseRouteBtnPortraitPos;
				
				ScrollPanel.baseClipRegion	= new Vector4( -2.0f, 2.0f, 692.0f, 460.0f );
				
				ScrollBGTex.SetRect( -370.0f, -256.0f, 740.0f, 512.0f );
			}else{
				Layer1Tra.localPosition = m_vLayer1LandscapePos;

				StartBtnTra.localPosition = m_vStartBtnLandscapePos;
				ChoseRouteBtnTra.localPosition = m_vChoseRouteBtnLandscapePos;

				ScrollPanel.baseClipRegion	= new Vector4( -2.0f, 2.0f, 2190.0f, 818.0f );
				
				ScrollBGTex.SetRect( -615.0f, -256.0f, 1230.0f, 512.0f );
			}

			CharaSelectContentsCol.center = new Vector3( 0.0f, 0.0f, -1.0f );
			// The panel's tap collider takes the scroll panel's view size, so outside-tap
			// detection follows the clip region just set.
			CharaSelectContentsCol.size = ScrollPanel.GetViewSize();
	
			m_bPortrait = isPortrait;
		}
	}

	protected override void Update()
	{
		base.Update();

		if( !m_bShowAnim ){
			// Both buttons share one alpha, raised by ShowSpeed per second; with 10 at 60 fps each
			// frame adds about 0.17, reaching 1 in about six frames, where it is clamped and the
			// fade stops.
			CharaSelectBtnTex.alpha = StartBtnTex.alpha = CharaSelectBtnTex.alpha + ShowSpeed * Time.deltaTime;
			
			if( StartBtnTex.alpha >= 1.0f ){
				CharaSelectBtnTex.alpha = StartBtnTex.alpha = 1.0f;
				
				m_bShowAnim = true;
			}
		}

		if( m_bIsMove ){
			m_vCurPos = CharaSelectContentsTra.localPosition;
			
			if( m_bCharaContents ){
				m_vCurPos.y += CharaSelectContentsMoveSpeed * Time.deltaTime;
				
				// Opening moves up until ShowHeight and closing moves down until DefHeight, each
				// clamped exactly; the scroll view hidden in OnClickChoseRouteBtn is shown again
				// on arrival.
				if( m_vCurPos.y > CharaSelectContentsShowHeight ){
					m_vCurPos.y = CharaSelectContentsShowHeight;
					
					m_bIsMove = false;
					
					ScrollViewCom.gameObject.SetActive( true );
				}
			}else{
				m_vCurPos.y -= CharaSelectContentsMoveSpeed * Time.deltaTime;
				
				if( m_vCurPos.y < CharaSelectContentsDefHeight ){
					m_vCurPos.y = CharaSelectContentsDefHeight;
					
					m_bIsMove = false;
					
					ScrollViewCom.gameObject.SetActive( true );
				}
			}
			
			CharaSelectContentsTra.localPosition = m_vCurPos;
		}
		
		// Layout, progress and tap handling all wait until game data exists.
		if( GameDataManager.GameDatas == null ){
			return;
		}

		setBtnLayout( GameDataManager.GameDatas.screen_portrait, m_bInit );

		m_bInit = false;
		
		if( m_bLoadAdditionalResource ){
			m_pBootPopup.SetProgress( AdditionalResourceLoader.Instance.Progress );
		}

		// A press counts as outside when the ray hits nothing or hits any collider other than the
		// panel's.
		if( m_bCharaContents && Input.GetMouseButtonDown( 0 ) )
		{
			Ray ray = Camera.main.ScreenPointToRay( Input.mousePosition );
			RaycastHit hit = new RaycastHit();
			
			if ( Physics.Raycast( ray, out hit ) )
			{
				if( CharaSelectContentsCol != hit.collider ){
					m_bWindowOutTap = true;
				}
			} else {
				m_bWindowOutTap = true;
			}
		}
		// The panel closes only when both press and release are outside; the flag is cleared
		// first, so one outside press closes it at most once.
		if( m_bCharaContents && m_bWindowOutTap && Input.GetMouseButtonUp( 0 ) ){
			Ray ray = Camera.main.ScreenPointToRay( Input.mousePosition );
			RaycastHit hit = new RaycastHit();

			m_bWindowOutTap = false;
			
			if ( Physics.Raycast( ray, out hit ) )
			{
				if( CharaSelectContentsCol != hit.collider ){
					OnClickChoseRouteBtn();
				}
			} else {
				OnClickChoseRouteBtn();
			}
		}
	}

	public void OnClickStartBtn()
	{
		// Start presses are ignored while the boot process runs.
		if( GameManager.BootProcess ){
			return;
		}

		m_pSoundMng.PlaySe( SoundManager.eSe.Decide );

		// Downloads are needed when the route is on the version-up list or when
		// checkScenarioDownload finds the scenario missing; otherwise OnAdditionalResourceLoadEnd
		// runs at once and, with m_bLoadAdditionalResource false, loads "Adventure".
		if( m_pGameData.route_version_up_list.Contains( m_pGameData.route_id ) ||
			checkScenarioDownload() )
		{
			AdditionalResourceLoader.Instance.LoadEnd += OnAdditionalResourceLoadEnd;
			AdditionalResourceLoader.Instance.Load( m_pGameData.route_id, false );

			m_pBootPopup.FinishMiniGame += OnFinishMiniGame;
			m_pBootPopup.Initialize( BootPopup.GuideType.Download );

			m_bLoadAdditionalResource = true;

		}else{
			OnAdditionalResourceLoadEnd();
		}
	}
	
	/// <summary>
	/// Returns true only when the scenario file is missing and the index to play is one of the
	/// route's listed scenarios; it then deletes the route's extracted script folder, so the load
	/// that follows starts without it.
	/// </summary>
	private bool checkScenarioDownload(){
		string path = m_pGameData.GetScenarioPath();
		string indexStr = m_pGameData.scenario_index.ToString();

		// Route "1" always checks scenario "1", whatever the saved index.
		if( m_pGameData.route_id == "1" ){
			indexStr = "1";
		}
		
		if( !File.Exists( path ) ){
			JSONObject scenarioList = GameDataManager.RouteList[ m_pGameData.route_id ][ "scenario" ];
			
			foreach( JSONObject json in scenarioList.list ){
				if( json.str == indexStr ){
					// The folder name is the route's script file name with ".zip" removed, under
					// persistentDataPath.
					path = Application.persistentDataPath + "/" + GameDataManager.RouteList[ m_pGameData.route_id ][ "script" ].str.Replace( ".zip", string.Empty );

					if( Directory.Exists( path ) ){
						Directory.Delete( path, true );
					}

					return true;
				}
			}
		}
		
		return false;
	}

	public void OnClickChoseRouteBtn()
	{
		// Taps during a slide are ignored, so the direction cannot flip mid-move.
		if( m_bIsMove ){
			return;
		}
		
		m_bCharaContents = !m_bCharaContents;
		m_bIsMove = true;

		// The scroll view stays hidden while the panel slides; Update shows it again on arrival.
		ScrollViewCom.gameObject.SetActive( false );

		m_pSoundMng.PlaySe( ( m_bCharaContents ) ? SoundManager.eSe.CharacterWindowOpen : SoundManager.eSe.CharacterWindowClose );
	}
	
	public void OnClickRouteThumb( GameObject obj ){
		string objName = obj.name;
		
		if( objName.IndexOf( "RouteThumb" ) == -1 ){
			return;
		}
		
		// Removes the 10-character "RouteThumb" prefix, leaving the route key, e.g. "RouteThumb2"
		// gives "2".
		m_pSelectedRouteIndex = objName.Remove( 0, 10 );
		
		m_pSoundMng.PlaySe( SoundManager.eSe.Decide );
		
		// Selecting the current route or a "Comming Soon" route plays the sound but does nothing
		// else.
		if( m_pSelectedRouteIndex == m_pGameData.route_id ){
			return;
		}

		if( m_pChoseRouteList[ m_pSelectedRouteIndex ].NameLbl.text == "Comming Soon" ){
			return;
		}

		Hashtable args = new Hashtable();
		
		args.Add( "message_text", CommonResourceManager.GetLabelText( "label_route_chose_confirm" ) );
		
		// Confirming calls OnChangeRoute; closing the popup in any way calls OnCloseMsgPopup,
		// which clears the selection and shows the scroll view again.
		args.Add( "ok_btn_callback", ( Action ) OnChangeRoute );
		
		args.Add( "bg_color", Color.black );
		
		PopupController.CallPopup( PopupController.ePopup.MessagePopup, args, OnCloseMsgPopup );
		
		ScrollViewCom.gameObject.SetActive( false );
	}

	private void OnChangeRoute()
	{
		GameDataManager.ChangeRoute( m_pSelectedRouteIndex, true );

		// Toggles the panel, which is open when a thumbnail was tapped, so this starts it closing.
		OnClickChoseRouteBtn();

		// Reads m_pSelectedRouteIndex before OnAdditionalResourceLoadEnd, whose OnCloseMsgPopup
		// call clears it.
		if( m_pGameData.route_version_up_list.Contains( m_pSelectedRouteIndex ) ||
			checkScenarioDownload() )
		{
			AdditionalResourceLoader.Instance.LoadEnd += OnAdditionalResourceLoadEnd;
			AdditionalResourceLoader.Instance.Load( m_pSelectedRouteIndex, false );

			m_pBootPopup.FinishMiniGame += OnFinishMiniGame;
			m_pBootPopup.Initialize( BootPopup.GuideType.Download );
			
			m_bLoadAdditionalResource = true;
			
		}else{
			OnAdditionalResourceLoadEnd();
		}
	}
	
	private void OnAdditionalResourceLoadEnd()
	{
		// Unsubscribes so later loads do not call this page again.
		AdditionalResourceLoader.Instance.LoadEnd -= OnAdditionalResourceLoadEnd;

		OnCloseMsgPopup();

		// When a download ran, the boot popup is told to finish and the scene change is left to
		// OnFinishMiniGame; otherwise the scene loads at once.
		if( m_bLoadAdditionalResource )
		{
			m_pBootPopup.MiniGameTimeUp();
			
		}else{
			Application.LoadLevel( "Adventure" );
		}
	}

	private void OnFinishMiniGame()
	{
		Application.LoadLevel( "Adventure" );
	}

	private void OnCloseMsgPopup()
	{
		m_pSelectedRouteIndex = string.Empty;
		
		ScrollViewCom.gameObject.SetActive( true );
	}
}
