/*
 * Shows the album as a scrolling list of cards, one per album image, with a mosaic cover over each
 * album that is not in the saved release list. Start builds the cards at once when
 * CommonResourceManager already holds album data, or else waits for its AlbumLoadEnd event first.
 * The card pictures stay hidden until a coroutine enables them one second later. Tapping an
 * unlocked card's scale-up button opens the still-image popup, and closing that popup calls the
 * album popup again for the current orientation.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Torsato.Lib;

public class AlbumPopup : TorsatoBasePopup
{
	public UILabel			LoadingTextLbl;
	public GameObject		AlbumContainerTemplateObj;
	public UIScrollView		ScrollViewCom;

	/// <summary>
	/// Holds the parts of one cloned card; the clone must have children named "ScaleUpBtn", "Img"
	/// and "Mosaic".
	/// </summary>
	private class AlbumContents
	{
		public GameObject	ContentsObj;
		public UIDragScrollView	DragScrollView;

		public UIButton ScaleUpBtn;
		public UITexture ImgTex;
		public UITexture MosaicTex;
		
		public string 	Album_id;
		
		public AlbumContents( GameObject obj, AlbumImageData album_data )
		{
			ContentsObj = obj;
			
			DragScrollView = obj.GetComponent< UIDragScrollView >();
			
			Transform objTra = obj.transform;
			
			ScaleUpBtn = objTra.FindChild( "ScaleUpBtn" ).GetComponent< UIButton >();
			ImgTex = objTra.FindChild( "Img" ).GetComponent< UITexture >();
			MosaicTex = obj.transform.FindChild( "Mosaic" ).GetComponent< UITexture >();
			
			ImgTex.mainTexture = album_data.album_image;
			// Both textures take the image's pixel size, so the mosaic matches the picture's size.
			MosaicTex.width = ImgTex.width = album_data.album_image.width;
			MosaicTex.height = ImgTex.height = album_data.album_image.height;

			ImgTex.enabled = false;

			Album_id = album_data.id;
		}

		/// <summary>
		/// A card counts as locked while its mosaic exists; DisableMosaic clears the field, so
		/// unlocking cannot be undone.
		/// </summary>
		public bool IsLock{
			get{
				return MosaicTex != null;
			}
		}
		
		public void DisableMosaic()
		{
			Destroy( MosaicTex.gameObject );
			MosaicTex = null;
		}
	}

	private bool IS_DEBUG = false;

	private AlbumContents[] m_pAlbumContents;

	protected override void Start()
	{
		base.Start();

		// Kept inactive so the bare template does not show while album data is loading.
		AlbumContainerTemplateObj.SetActive( false );
		
		if( CommonResourceManager.AlbumDataList.Count > 0 ){
			createContents();
		}else{
			// OnResourceLoadEnd unsubscribes again, so the handler runs once per load request.
			CommonResourceManager.Instance.AlbumLoadEnd += OnResourceLoadEnd;
			CommonResourceManager.Instance.LoadAlbumResource();
		}
	}

	private void OnResourceLoadEnd()
	{
		CommonResourceManager.Instance.AlbumLoadEnd -= OnResourceLoadEnd;

		createContents();
	}

	private void createContents()
	{
		// Activated before cloning so each clone starts active; the template itself is destroyed
		// once all cards exist.
		AlbumContainerTemplateObj.SetActive( true );
		
		bool screenPortrait = GameDataManager.GameDatas.screen_portrait;
		
		Dictionary< string, AlbumImageData > albumList = CommonResourceManager.AlbumDataList;
		
		int num = albumList.Count;
		
		// Sized to every album, but cnt only advances for cards actually created, so skipped
		// albums leave null slots at the end, which loadAlbumImgs skips.
		m_pAlbumContents = new AlbumContents[ num ];
		
		AlbumImageData data = null;
		
		List< string > list = GameDataManager.GameDatas.release_album_list;
		
		int cnt = 0;
		foreach( KeyValuePair< string, AlbumImageData > dict in albumList )
		{
			data = dict.Value;
			
			if( data.album_image == null ){
				continue;
			}
			
			GameObject container = (GameObject) Instantiate( AlbumContainerTemplateObj );
			
			if( container == null ){
				continue;
			}
			
			// The number in the name equals the array index, and OnClickScaleUpBtn parses it back:
			// "AlbumContents3" gives index 3.
			container.name = "AlbumContents" + cnt;
			
			container.transform.parent = ScrollViewCom.transform;
			
			container.transform.localScale = Vector2.one * ( ( screenPortrait ) ? 1.0f : 1.25f );
			
			// Portrait stacks cards downward 822 units apart, so card 2 sits at y = 122 - 1644 =
			// -1522; landscape lines them up 864 units apart at 1.25 scale.
			if( screenPortrait ){
				container.transform.localPosition = new Vector2( 0.0f, 122.0f - 822.0f * cnt );
			}else{
				container.transform.localPosition = new Vector2( 864.0f * cnt, -88.0f );
			}
			
			m_pAlbumContents[ cnt ] = new AlbumContents( container, data );
			m_pAlbumContents[ cnt ].DragScrollView.scrollView = this.ScrollViewCom;
			
			// An album is unlocked when its id appears in the saved release list.
			foreach( string album_id in list )
			{
				if( album_id == data.id ){
					m_pAlbumContents[ cnt ].DisableMosaic();
					break;
				}
			}
			
			cnt++;
		}
		
		Destroy( AlbumContainerTemplateObj );
		
		// Called after every card is parented so the scroll view starts at the beginning of the
		// full list.
		ScrollViewCom.ResetPosition();

		LoadingTextLbl.enabled = false;

		StartCoroutine( loadAlbumImgs() );
	}
	
	private IEnumerator loadAlbumImgs()
	{
		yield return new WaitForSeconds( 1.0f );
		
		foreach( AlbumContents contents in m_pAlbumContents )
		{
			if( contents == null ){
				continue;
			}

			contents.ImgTex.enabled = true;
		}
	}
	
	public void OnClickCloseBtn()
	{
		m_pSoundMng.PlaySe( SoundManager.eSe.Cancel );
		
		Close();
	}
	
	public void OnClickScaleUpBtn( GameObject albumContents )
	{
		string objName = albumContents.name;
		
		// Ignores any caller whose name lacks the card prefix.
		if( objName.IndexOf( "AlbumContents" ) == -1 ){
			return;
		}
		
		string name = objName.Remove( 0, "AlbumContents".Length );
		
		int index = int.Parse( name );
		
		if( IS_DEBUG ){
			Debug.Log( "click scale up : selected album = " + name );
		}
		
		if( m_pAlbumContents[ index ].IsLock ){
			return;
		}
		
		m_pSoundMng.PlaySe( SoundManager.eSe.Decide );
	
		Texture2D still_image = null;
		
		string album_id = m_pAlbumContents[ index ].Album_id;
		
		// The cached image is used when present; otherwise a ResourceLoader downloads it from this
		// album's resource path in the start-up JSON.
		if( CommonResourceManager.AlbumDataList.ContainsKey( album_id ) ){
			still_image = CommonResourceManager.AlbumDataList[ album_id ].album_image;
		}		
		
		if( still_image == null ){
			GameObject loader = new GameObject( "album loader" );
			ResourceLoader rLoader = loader.AddComponent< ResourceLoader >();
			
			rLoader.TextureLoadEnd += OnLoadEndAlbumImage;
			
			rLoader.DownLoad( ResourceLoader.eResourceType.texture,
							 GameDataManager.start_up_json[ "app" ][ "album" ][ album_id ][ "resource" ].str );
		}else{
			// OnLoadEndAlbumImage does not read seqIndex, so 0 is passed.
			OnLoadEndAlbumImage( 0, still_image );
		}
	}

	private void OnLoadEndAlbumImage( int seqIndex, Texture2D tex )
	{	
		Hashtable args = new Hashtable();	
		
		args.Add( "still_image", tex );
			
		PopupController.CallPopup( PopupController.ePopup.StillPopup, args, OnCloseStillPopup );
	}
	
	private void OnCloseStillPopup()
	{
		// Reopens the album popup in the variant that matches the current screen orientation.
		PopupController.CallPopup( ( ( GameDataManager.GameDatas.screen_portrait ) ? PopupController.ePopup.AlbumPopup_Portrait : PopupController.ePopup.AlbumPopup_Landscape ), null, null );
	}
}
