/*
 * Offers a choice at a story branch: continue on the normal select, or take the special route,
 * which needs enough good feeling. Initialize compares the saved good feeling with the good
 * select's requirement, and Start sets the message and button text for that result. When the
 * requirement is met, the special route button reports the good select through ChoseRoute and
 * closes. Otherwise it starts a purchase whose completion raises good feeling, saves, and then
 * takes the special route. Continuing reports the normal select and may first show a Tapjoy
 * placement.
 */
using Torsato.Adventure;
using Torsato.Lib;
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// 分岐点のポップアップ.
/// </summary>
public class TurningPointPopup : TorsatoBasePopup {
	/// <summary>
	/// 分岐点のタイプ.
	/// </summary>
	public enum eTurningPoint {
		/// <summary>
		/// 前へすすむ.
		/// </summary>
		ToAdvance,
		/// <summary>
		/// 特別ルートへ進む.
		/// </summary>
		SpecialRoute
	}

	/// <summary>
	/// シーンに戻った時のコールバック.
	/// </summary>
	public System.Action<TurningPointPopup.eTurningPoint, Torsato.Adventure.Select>	ChoseRoute		= null;

	/// <summary>
	/// 接続中画像.
	/// </summary>
	public GameObject	ConnectingImgObj	= null;
	/// <summary>
	/// メッセージラベル.
	/// </summary>
	public UILabel		MessageLbl			= null;
	/// <summary>
	/// 特別ルートボタンの文章ラベル.
	/// </summary>
	public UILabel		SpecialRouteBtnLbl	= null;

	/// <summary>
	/// 恋愛セレクトデータ.
	/// </summary>
	private LoveSelectData m_pLoveSelectData = null;
	/// <summary>
	/// 好感度が足りているかどうか.
	/// </summary>
	private bool m_bHaveEnoughGoodFeeling = false;
	
	/// <summary>
	/// タップジョイプレースメント.
	/// </summary>
	private TapjoyUnity.TJPlacement	m_pTJPlacement = null;
	/// <summary>
	/// Set when the placement is shown, so it is shown at most once per popup instance.
	/// </summary>
	private bool					m_bTJPlacement = false;

	/// <summary>
	/// While this popup is enabled, a completed purchase takes it to the special route.
	/// </summary>
	private void OnEnable() {
		AndroidPurchaseMng.Instance.PurchaseComplete += OnPurchaseComplete;
		AndroidPurchaseMng.Instance.PurchaseFailed += OnPurchaseFailed;
	}
	
	private void OnDisable() {
		AndroidPurchaseMng.Instance.PurchaseComplete -= OnPurchaseComplete;
		AndroidPurchaseMng.Instance.PurchaseFailed -= OnPurchaseFailed;
	}

	/// <summary>
	/// 初期化.
	/// </summary>
	/// <param name="args">引数.</param>
	public override void Initialize(Hashtable args) {
		// 恋愛セレクトデータ取得.
		m_pLoveSelectData = (LoveSelectData)args ["select_data"];
		// 好感度が足りているかどうか.
		m_bHaveEnoughGoodFeeling = GameDataManager.GameDatas.good_feeling >= m_pLoveSelectData.GetGoodSelect().good_feeling;
		// The flag is computed once here, e.g. good_feeling 30 against a requirement of 50 gives
		// false, and Start's choice of text follows it.
		Debug.Log ("have enough good feeling = " + m_bHaveEnoughGoodFeeling);
	}

	protected override void Start() {
		base.Start();

		if( m_bHaveEnoughGoodFeeling ) {
			// 好感度が足りている場合.
			// メッセージ変更.
			MessageLbl.text = CommonResourceManager.GetLabelText ("label_good_feeling_is_enough");
			// ボタンの文章変更.
			SpecialRouteBtnLbl.text = CommonResourceManager.GetLabelText ("label_move_special_route");
		} else {
			// 好感度が不足している場合.
			// メッセージ変更.
			MessageLbl.text = CommonResourceManager.GetLabelText ("label_good_feeling_is_in_short_supply");
			// ボタンの文章変更.
			SpecialRouteBtnLbl.text = CommonResourceManager.GetLabelText ("label_to_supply_good_feeling");

			//tapjoy
			if (GameDataManager.TapjoyFlag) {
				// The placement is created whenever the flag is set, but content is requested only
				// when connected, so the continue button checks IsContentReady before showing it.
				this.m_pTJPlacement = TapjoyUnity.TJPlacement.CreatePlacement ("MoreGoodfeeling");
				if (TapjoyUnity.Tapjoy.IsConnected == true) {
					this.m_pTJPlacement.RequestContent ();
				}
			}
		}
		MessageLbl.trueTypeFont = SpecialRouteBtnLbl.trueTypeFont = GameDataManager.GameFont;

		// The connecting image is optional and is null-checked wherever it is used.
		if (ConnectingImgObj != null) {
			ConnectingImgObj.SetActive (false);
		}
	}

	/// <summary>
	/// 特別ルートボタンを押した時.
	/// </summary>
	public void OnClickSpcialRouteBtn() {
		// Taps are ignored while the connecting image is shown.
		if (ConnectingImgObj != null && ConnectingImgObj.activeInHierarchy == true)return;
		m_pSoundMng.PlaySe ( SoundManager.eSe.Decide );
		// シーンクローバー画面へ.
		if (m_bHaveEnoughGoodFeeling) {
			// 好感度が足りている場合はそのまま特別ルートに進む.
			goSpecialRoute ();
		} else {
			// When purchasing is unavailable, the failure handler runs directly so the screen ends
			// in the same state as a failed purchase.
			if (AndroidPurchaseMng.Instance != null && AndroidPurchaseMng.ProductIds != null) {
				// 好感度が足りていない場合は課金する.
				AndroidPurchaseMng.Instance.BuyItem ("good_feeling_potion");
			} else {
				Debug.Log ("purchase unavailable");
				OnPurchaseFailed ();
			}
		}
	}

	/// <summary>
	/// 購入完了した時.
	/// </summary>
	private void OnPurchaseComplete() {
		Debug.Log ("OnPurchaseComplete");
		if (ConnectingImgObj != null) {
			ConnectingImgObj.SetActive (false);
		}
		// 購入したら好感度を増やす.
		GameDataManager.GameDatas.good_feeling = m_pLoveSelectData.GetGoodSelect ().good_feeling;
		// Good feeling is set to exactly the requirement, not added to, and saved before the route
		// change.
		GameDataManager.SaveData();
		// 特別ルートに移行.
		goSpecialRoute ();
	}

	/// <summary>
	/// 購入に失敗した時.
	/// </summary>
	private void OnPurchaseFailed(){
		if (ConnectingImgObj != null) {
			ConnectingImgObj.SetActive (false);
		}
	}

	/// <summary>
	/// 特別ルートに進む.
	/// </summary>
	private void goSpecialRoute() {
		// The route is reported before closing; with no callback the popup just closes.
		if (ChoseRoute != null) {
			ChoseRoute (eTurningPoint.SpecialRoute, m_pLoveSelectData.GetGoodSelect());
		}
		Close ();
	}

	/// <summary>
	/// 前に進むを押した時.
	/// </summary>
	public void OnClickToAdvanceBtn() {
		m_pSoundMng.PlaySe ( SoundManager.eSe.Decide );
		// シーンクローバー画面へ.
		if (ChoseRoute != null) {
			ChoseRoute(eTurningPoint.ToAdvance, m_pLoveSelectData.GetNormalSelect());
		}

		//Tapjoy関連
		if (this.m_bTJPlacement == false && this.m_pTJPlacement != null && this.m_pTJPlacement.IsContentReady()) {
			this.m_bTJPlacement = true;
			this.m_pTJPlacement.ShowContent ();
		}
		Close();
	}

	/// <summary>
	/// ポップアップを閉じる.
	/// </summary>
	public void OnClickCloseBtn() {
		m_pSoundMng.PlaySe ( SoundManager.eSe.Cancel );
		Close ();
	}
}
