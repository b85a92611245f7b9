/*
 * Shows up to four energy potion products for in-app purchase, plus optional Tapjoy offer content.
 * Start builds one ShopItemContents per display slot from AndroidPurchaseMng.ProductList, hides
 * slots whose product is missing, and starts a thumbnail download per product. Each download's
 * sequence index is later matched in OnItemImgLoadEnd. A potion tap starts a purchase and shows
 * the connecting image, which blocks further taps until the purchase complete or failed event
 * hides it. Purchase and Tapjoy events are hooked in OnEnable and removed in OnDisable.
 */
using Torsato.Lib;
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

// ショップ用ポップアップ.
public class ShopPopup : TorsatoBasePopup {
	/** フリーエナジーボタン. */
	public GameObject					FreeEnergyBtnObj		= null;
	/** 接続中画像. */
	public GameObject					ConnectingImgObj		= null;
	/** 案内キャライメージ. */
	public UITexture					GuideCharaTex			= null;
	/** アイテム表示用リスト. */
	public GameObject[]					ItemObjs				= null;
	/** アイテムリスト. */
	private Dictionary<string, ShopItemContents> m_pShopItemContentsList;

	/** キーリスト. */
	private string[] m_pKeys = new string[] { "energy_potion_small", "energy_potion_middle", "energy_potion_large", "energy_potion_extra_large" };
	/** 購入中アイテムの回復量. */
	private string m_pBuyRecoveryValue = string.Empty;


	/** 足りない時に起動するタップジョイ. */
	private TapjoyUnity.TJPlacement		m_pInsufficientCurrency	= null;
	/** 画面を閉じる時のポップアップ広告用タップジョイ. */
	private TapjoyUnity.TJPlacement		m_pPopupAdTapJoy		= null;
	/** フリーエナジーボタン起動用 */ 
	private TapjoyUnity.TJPlacement		m_pOfferWallPlacement	= null;

	/// <summary>
	/// Instantiate runs this before Initialize and Start, so purchase events are already hooked
	/// while the shop is being set up.
	/// </summary>
	private void OnEnable() {
		AndroidPurchaseMng.Instance.PurchaseComplete += OnPurchaseComplete;
		AndroidPurchaseMng.Instance.PurchaseFailed += OnPurchaseFailed;
		
		// Tapjoy.
		if( GameDataManager.TapjoyFlag ) {
			// These static events reach this popup for every placement; the handlers only write to
			// the log.
			TapjoyUnity.TJPlacement.OnRequestSuccess += this.HandlePlacementRequestSuccess;
			TapjoyUnity.TJPlacement.OnRequestFailure += this.HandlePlacementRequestFailure;
			TapjoyUnity.TJPlacement.OnContentReady += this.HandlePlacementContentReady;
			TapjoyUnity.TJPlacement.OnContentShow += this.HandlePlacementContentShow;
			TapjoyUnity.TJPlacement.OnContentDismiss += this.HandlePlacementContentDismiss;
		}
	}

	private void OnDisable() {
		AndroidPurchaseMng.Instance.PurchaseComplete -= OnPurchaseComplete;
		AndroidPurchaseMng.Instance.PurchaseFailed -= OnPurchaseFailed;
		
		// Tapjoy.
		if( GameDataManager.TapjoyFlag ) {
			TapjoyUnity.TJPlacement.OnRequestSuccess -= this.HandlePlacementRequestSuccess;
			TapjoyUnity.TJPlacement.OnRequestFailure -= this.HandlePlacementRequestFailure;
			TapjoyUnity.TJPlacement.OnContentReady -= this.HandlePlacementContentReady;
			TapjoyUnity.TJPlacement.OnContentShow -= this.HandlePlacementContentShow;
			TapjoyUnity.TJPlacement.OnContentDismiss -= this.HandlePlacementContentDismiss;
		}
	}

	/// <summary>
	/// Hiding the connecting image first matters because its active state is the lock checked by
	/// OnClickPotionBtn.
	/// </summary>
	protected override void Start() {
		base.Start();

		// 接続中画像を非表示にしておく.
		ConnectingImgObj.SetActive(false);

		// アイテムコンテンツリスト初期化.
		m_pShopItemContentsList = new Dictionary<string, ShopItemContents>();

		// The free energy button is shown only when the flag is set and Tapjoy is connected, the
		// same condition under which the placements are created.
		if( GameDataManager.TapjoyFlag ) {
			if(TapjoyUnity.Tapjoy.IsConnected == true) {
				// 画面を閉じる時のポップアップ広告用タップジョイ.
				this.m_pPopupAdTapJoy = TapjoyUnity.TJPlacement.CreatePlacement ("PopupAdTapJoy");
				// Content is requested now so IsContentReady can be true by the time the close or
				// free energy button is pressed.
				this.m_pPopupAdTapJoy.RequestContent ();

				// 「回復量」が不足している時用のタップジョイ.
				this.m_pInsufficientCurrency = TapjoyUnity.TJPlacement.CreatePlacement ("InsufficientCurrency");
				this.m_pInsufficientCurrency.RequestContent ();

				// フリーエナジーボタン起動用.
				this.m_pOfferWallPlacement = TapjoyUnity.TJPlacement.CreatePlacement ("free_energy_banner");
				this.m_pOfferWallPlacement.RequestContent ();

				FreeEnergyBtnObj.SetActive (true);
			} else {
				FreeEnergyBtnObj.SetActive (false);
			}
		} else {
			FreeEnergyBtnObj.SetActive (false);
		}

		// スマートフォン用.
		Dictionary<string, ProductData> product_list = null;
		// ProductList must be non-null here, since ContainsKey is called on it without a check.
		product_list = AndroidPurchaseMng.ProductList;
		
		ShopItemContents itemContents = null;
		string key = string.Empty;
		ProductData productData = null;
		
		// ItemObjs needs at least as many entries as m_pKeys, four, because slot i is paired with
		// key i.
		for( int i = 0; i < m_pKeys.Length; ++i ) {
			itemContents = new ShopItemContents (ItemObjs[i]);
			key = m_pKeys [i];

			if( product_list.ContainsKey (key) ) {
				productData = product_list [key];
				itemContents.SetInfo (key, productData.recovery_value, productData.GetPriceText ());

				// Each product gets its own loader object; the SeqIndex it reports is stored on
				// the slot so the texture callback can find that slot.
				GameObject imgLoaderObj = new GameObject ("item img loader");
				ResourceLoader resLoadCom = imgLoaderObj.AddComponent<ResourceLoader> ();
				resLoadCom.TextureLoadEnd += OnItemImgLoadEnd;
				// The thumbnail path uses the product data's id, e.g. an id of abc gives
				// resource/texture/shop/abc_thumb.png.
				string path = string.Format ("resource/texture/shop/{0}_thumb.png", productData.id);
				resLoadCom.DownLoad (ResourceLoader.eResourceType.texture, path);
				itemContents.SeqIndex = resLoadCom.SeqIndex;
			} else {
				ItemObjs[i].SetActive (false);
			}
			
			// Every slot is added, hidden ones included with SeqIndex left at 0, under 1-based
			// string keys "1" to "4" that match the numbers in the potion button names.
			m_pShopItemContentsList.Add ((i + 1).ToString (), itemContents);
		}
	}

	/// <summary>
	/// アイテム用画像のロードが終わった時.
	/// </summary>
	/// <param name="seqIndex">シーケンスタグ.</param>
	/// <param name="tex">テクスチャ.</param>
	private void OnItemImgLoadEnd(int seqIndex, Texture2D tex) {
		// The first slot with the matching SeqIndex gets the texture.
		foreach( KeyValuePair<string, ShopItemContents> pair in m_pShopItemContentsList ) {
			if( pair.Value.SeqIndex == seqIndex ) {
				pair.Value.ItemImgTex.mainTexture = tex;
				break;
			}
		}
	}

	/// <summary>
	/// 閉じるボタンを押した時.
	/// </summary>
	public void OnClickCloseBtn() {
		m_pSoundMng.PlaySe( SoundManager.eSe.Cancel );

		if( GameDataManager.TapjoyFlag ) {
			// The closing ad plays only when its content has loaded; the popup closes in every
			// case.
			if( this.m_pPopupAdTapJoy != null && this.m_pPopupAdTapJoy.IsContentReady() ) {
				this.m_pPopupAdTapJoy.ShowContent();
			} else {
				Debug.Log( "tapjoy PopupAdTapJoy is not content ready..." );
			}
		}

		Close();
	}

	/// <summary>
	/// 回復量ボタンを押した時.
	/// </summary>
	/// <param name="obj">押されたゲームオブジェクト.</param>
	public void OnClickPotionBtn(GameObject obj) {
		// While the connecting image is active a purchase is in progress, so further taps are
		// ignored.
		if( ConnectingImgObj.activeInHierarchy ) return;

		string objName = obj.name;
		if( objName.IndexOf ("PotionBtn") == -1 ) return;

		// Drops the first nine characters, the length of "PotionBtn", so "PotionBtn3" yields "3";
		// the name must start with that prefix and the remainder must parse as an integer.
		string strIndex = objName.Remove (0, 9);
		int selectIndex = int.Parse (strIndex);

		m_pSoundMng.PlaySe ( SoundManager.eSe.Decide );

		if( m_pShopItemContentsList.Count <= 0 ) {
			Debug.Log( "shop contents is undefind..." );
			return;
		}

		// The button number becomes a zero-based index into m_pKeys, e.g. PotionBtn3 gives 2 and
		// energy_potion_large; its recovery value is kept for the completion message.
		selectIndex--;
		m_pBuyRecoveryValue = AndroidPurchaseMng.ProductList [m_pKeys[selectIndex]].recovery_value;
		AndroidPurchaseMng.Instance.BuyItem (m_pKeys[selectIndex]) ;
		// Shown after BuyItem and hidden again only by the complete or failed handler.
		ConnectingImgObj.SetActive(true);
	}

	/// <summary>
	/// 購入が完了した時.
	/// </summary>
	private void OnPurchaseComplete() {
		// ポップアップ.
		Hashtable param = new Hashtable ();
		// The label text is a format string whose {0} receives the stored recovery value.
		param ["message_text"] = string.Format (CommonResourceManager.GetLabelText ("label_stamina_recovery"), m_pBuyRecoveryValue);
		// If this shop is PopupController's current popup, CallPopup disposes and destroys it in
		// favor of the message; Destroy takes effect at the end of the frame, so the next line
		// still runs.
		PopupController.CallPopup (PopupController.ePopup.MessagePopup, param, null);

		ConnectingImgObj.SetActive(false);
	}

	/// <summary>
	/// 購入に失敗した時.
	/// </summary>
	private void OnPurchaseFailed() {
		ConnectingImgObj.SetActive(false);
	}

	/// <summary>
	/// フリーエナジーを押した時.
	/// </summary>
	public void OnClickFreeEnergyBtn() {
		m_pSoundMng.PlaySe( SoundManager.eSe.Decide );

		if( GameDataManager.TapjoyFlag ) {
			// If the offer wall is not ready, only the sound plays; after it is shown, a fresh
			// placement is created and requested so a later tap has content again.
			if( this.m_pOfferWallPlacement != null && this.m_pOfferWallPlacement.IsContentReady() ) {
				this.m_pOfferWallPlacement.ShowContent();

				// banner requestをrefreshする.
				if(TapjoyUnity.Tapjoy.IsConnected == true) {
					this.m_pOfferWallPlacement = TapjoyUnity.TJPlacement.CreatePlacement ("free_energy_banner");
					this.m_pOfferWallPlacement.RequestContent ();
				}
			}
		}
	}

	/// <summary>
	/// プレースメントリクエストに成功した時.
	/// </summary>
	/// <param name="placement">プレースメント.</param>
	public void HandlePlacementRequestSuccess(TapjoyUnity.TJPlacement placement)
	{
		UnityEngine.Debug.Log("*********************HandlePlacementRequestSuccess");
	}
	
	/// <summary>
	/// プレースメントリクエストに失敗した時.
	/// </summary>
	/// <param name="placement">プレースメント.</param>
	public void HandlePlacementRequestFailure(TapjoyUnity.TJPlacement placement, string error)
	{
		UnityEngine.Debug.Log("*********************HandlePlacementRequestFailure");
	}
	
	/// <summary>
	/// プレースメントコンテンツの準備が出来た時.
	/// </summary>
	/// <param name="placement">プレースメント.</param>
	public void HandlePlacementContentReady(TapjoyUnity.TJPlacement placement)
	{
		UnityEngine.Debug.Log("*********************HandlePlacementContentReady");
	}

	/// <summary>
	/// プレースメントコンテンツが表示された時.
	/// </summary>
	/// <param name="placement">プレースメント.</param>
	public void HandlePlacementContentShow(TapjoyUnity.TJPlacement placement)
	{
		UnityEngine.Debug.Log("*********************HandlePlacementContentShow");
	}
	
	/// <summary>
	/// プレースメントコンテンツが非表示になった時.
	/// </summary>
	/// <param name="placement">プレースメント.</param>
	public void HandlePlacementContentDismiss(TapjoyUnity.TJPlacement placement)
	{
		UnityEngine.Debug.Log("*********************HandlePlacementContentDismiss");
	}

	/// <summary>
	/// アイテムコンテンツクラス.
	/// </summary>
	private class ShopItemContents {
		/// <summary>
		/// アイテム表示用コンテンツ.
		/// </summary>
		public GameObject						ContentsObj		= null;
		/** アイテムの画像. */
		public UITexture 						ItemImgTex		= null;
		/** アイテムの名前ラベル. */
		public UILabel							ItemNameLbl		= null;
		/** アイテムの価格ラベル. */
		public UILabel							ItemPriceLbl	= null;

		/** プロダクトID. */
		public string							ProductId		= null;

		/** シーケンスタグ. */
		public int SeqIndex = 0;
		
		/// <summary>
		/// The slot object must have children named Img, NameLbl and PriceLbl with the matching
		/// components, or construction fails.
		/// </summary>
		public ShopItemContents(GameObject obj) {
			// コンテンツのオブジェクトを保存.
			ContentsObj = obj;
			// Transformを取得.
			Transform transform = obj.transform;
			// 上から, アイテム画像, アイテム名ラベル, アイテム価格ラベルの順で取得.
			ItemImgTex = transform.FindChild ("Img").GetComponent<UITexture> ();
			ItemNameLbl = transform.FindChild ("NameLbl").GetComponent<UILabel> ();
			ItemPriceLbl = transform.FindChild ("PriceLbl").GetComponent<UILabel> ();
			ItemPriceLbl.trueTypeFont = ItemNameLbl.trueTypeFont = GameDataManager.GameFont;
			
		}
		
		/// <summary>
		/// コンテンツ情報設定.
		/// </summary>
		/// <param name="productId">プロダクトID.</param>
		/// <param name="recoveryVal">回復量.</param>
		/// <param name="price">価格.</param>
		public void SetInfo(string productId, string recoveryVal, string price) {
			// プロダクトID設定.
			ProductId = productId;
			// アイテム名ラベルに回復量を設定.
			ItemNameLbl.text = recoveryVal;
			// 価格ラベルに価格を設定.
			ItemPriceLbl.text = price;
		}
	}
}
