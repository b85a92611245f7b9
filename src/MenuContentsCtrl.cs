/*
 * Drives a slide-out in-game menu and its status widgets. Start parks the window at its closed
 * height, lays out optional buttons from the GameDataManager flags, and fills the stamina label,
 * mute icon and good-feeling gauge. Update animates the slide, auto-closes the menu after a while,
 * and polls game data for stamina, message and good-feeling changes. OnClickMenuBtn is the single
 * open/close toggle that the other button handlers route through. Most handlers ignore clicks
 * while the window is sliding.
 */
using UnityEngine;
using System.Collections;
using TapjoyUnity;

public class MenuContentsCtrl : MonoBehaviour
{
		/// <summary>
		/// Slide speed in local units per second.
		/// </summary>
		public float MoveSpeed = 100.0f;
		/// <summary>
		/// Seconds the menu stays open, once stopped, before it closes itself.
		/// </summary>
		public float MenuOpenTime = 5.0f;

		public Transform MenuWindowTra;
		/// <summary>
		/// Local Y of the closed window; the open height is reached by moving downward from it.
		/// </summary>
		public float MenuWindowDefHeight;
		public float MenuWindowOpenHeight;

		public UITexture MenuBtnNewMarkTex;
		
		public UILabel StaminaLbl;

		public UITexture MuteBtnTex;
		public string MuteBtnOnKey = "resource/texture/button/mute_icon_btn_on.png";
		public string MuteBtnOffKey = "resource/texture/button/mute_icon_btn_off.png";

		public GameObject InviteBtnObj;

		public UITexture MenuBgTex;

		public Torsato.Message.MessageContentsCtrl MessageContentsCtrlCom;
		public GameObject MessageBtnObj;
		public UITexture MessageBtnNewMarkTex;


		public GameObject GoodFeelingGaugeObj;
		public UITexture GoodFeelingGaugeTex;
		
		/// <summary>
		/// Target state of the menu; it flips at the start of a slide, not at the end.
		/// </summary>
		private bool m_bIsOpen;
		/// <summary>
		/// True while the window is sliding; it blocks most button handlers.
		/// </summary>
		private bool m_bIsMove;
		
		private Vector2 m_vCurPos;
		
		private Torsato.Lib.SoundManager m_pSoundMng;
		
		private float m_fCurMenuCloseTimer;

		/// <summary>
		/// Last stamina value shown, used to redraw the label only when the value changes.
		/// </summary>
		private int m_sPrevStamina;
		private Texture2D m_pMuteBtnOffImg;
		private Texture2D m_pMuteBtnOnImg;
		private string     m_pShopBtnText;

		/// <summary>
		/// Last good-feeling value drawn on the gauge; a mismatch triggers a redraw.
		/// </summary>
		private float m_fPrevGoodFeeling;
		private float m_fGoodFeelingMax;

		private GameData m_pGameData;
		
		private TJPlacement m_pTJPlacement;
		/// <summary>
		/// Set once a Tapjoy placement has been shown and never cleared here, so content is shown
		/// at most once for this component.
		/// </summary>
		private bool m_bTJPlacement;
		
		void OnEnable()
		{
				// Subscribed only while enabled and removed in OnDisable, so a disabled or
				// destroyed menu gets no language callbacks.
				CommonResourceManager.Instance.ChangeLanguage += this.OnChangeLanguage;
		}
		
		void OnDisable()
		{
				CommonResourceManager.Instance.ChangeLanguage -= this.OnChangeLanguage;
		}
		
		private void OnChangeLanguage()
		{
				// Rebuilds the shop/stamina label in the new language and font, keeping the
				// current stamina number.
				m_pShopBtnText = CommonResourceManager.GetLabelText("label_shop_btn");
				this.StaminaLbl.text = string.Format("{0}\n{1}", m_pShopBtnText, m_sPrevStamina);
				this.StaminaLbl.trueTypeFont = GameDataManager.GameFont;
		}
		
		private void Start()
		{
				m_bIsOpen = false;
				m_vCurPos = MenuWindowTra.localPosition;
				// Always starts closed at the default height, whatever the scene had.
				m_vCurPos.y = MenuWindowDefHeight;
				MenuWindowTra.localPosition = m_vCurPos;

				m_pSoundMng = Torsato.Lib.SoundManager.Instance;

				this.m_pGameData = GameDataManager.GameDatas;
				m_sPrevStamina = this.m_pGameData.tap_stamina;
				m_pShopBtnText = CommonResourceManager.GetLabelText("label_shop_btn");
				this.StaminaLbl.text = string.Format("{0}\n{1}", m_pShopBtnText, m_sPrevStamina);
				this.StaminaLbl.trueTypeFont = GameDataManager.GameFont;

				this.m_pMuteBtnOffImg = CommonResourceManager.GetTexture(this.MuteBtnOffKey);
				this.m_pMuteBtnOnImg = CommonResourceManager.GetTexture(this.MuteBtnOnKey);
				this.MuteBtnTex.mainTexture =  m_pGameData.sound_mute ? m_pMuteBtnOnImg : m_pMuteBtnOffImg;
				
				if(GameDataManager.MessageFlag)
				{
					this.MessageBtnObj.SetActive(true);
					// Each optional button adds 88 to the background height. Without messages, the
					// invite button moves up 100 to fill the gap.
					this.MenuBgTex.height += 88;
					this.MessageBtnNewMarkTex.enabled = this.MenuBtnNewMarkTex.enabled = TimeManager.Instance.CheckTimeRecovery();
				}
				else
				{
					this.MessageBtnObj.SetActive(false);
					this.MenuBtnNewMarkTex.enabled = false;
					Vector2 pos = this.InviteBtnObj.transform.localPosition;
					pos.y += 100;
					this.InviteBtnObj.transform.localPosition = pos;
				}
				
				if(GameDataManager.InviteFlag)
				{
					this.MenuBgTex.height += 88;
					InviteBtnObj.SetActive(true);
				}
				else
				{
					InviteBtnObj.SetActive(false);
				}

				if(GameDataManager.GoodFeelingGaugeFlag)
				{
					this.m_fGoodFeelingMax = m_pGameData.max_good_feeling;
					// A zero maximum hides the gauge, which also keeps updateGoodFeelingGauge from
					// dividing by zero.
					if(m_fGoodFeelingMax != 0)
					{
						this.GoodFeelingGaugeObj.SetActive(true);
						this.updateGoodFeelingGauge();
					}
					else
					{
						this.GoodFeelingGaugeObj.SetActive(false);
					}
				}
				else
				{
					this.GoodFeelingGaugeObj.SetActive(false);
				}

				if(GameDataManager.TapjoyFlag)
				{
					this.m_pTJPlacement = TJPlacement.CreatePlacement("PushMenu");
					// Content is requested only when Tapjoy is already connected; otherwise the
					// placement exists but OnClickMenuBtn will find nothing ready.
					if(Tapjoy.IsConnected) this.m_pTJPlacement.RequestContent();
				}
		}
		
		private void Update()
		{
				// With the adventure debug flag set, the G key adds one good-feeling point to
				// exercise the gauge.
				if(WowSystemManager.GetDebugFlag(WowSystemManager.FlagType.ADVENTURE) && Input.GetKeyDown(KeyCode.G))
				{
						this.m_pGameData.good_feeling += 1;
				}

				if(this.m_bIsMove)
				{
						m_vCurPos = MenuWindowTra.localPosition;

						if(this.m_bIsOpen)
						{
								// Opening moves the window down, closing moves it up. Both are
								// clamped at the target, which also ends the slide.
								m_vCurPos.y -= this.MoveSpeed * Time.deltaTime;
								if(m_vCurPos.y < MenuWindowOpenHeight)
								{
										m_vCurPos.y = MenuWindowOpenHeight;
										m_bIsMove = false;
								}
						}
						else
						{
								m_vCurPos.y += this.MoveSpeed * Time.deltaTime;
								if(m_vCurPos.y > MenuWindowDefHeight)
								{
										m_vCurPos.y = MenuWindowDefHeight;
										m_bIsMove = false;
								}
						}
						
						MenuWindowTra.localPosition = m_vCurPos;
				}
				else
				{
						if(this.m_bIsOpen)
						{
								// The close timer runs only while the menu is open and stationary.
								// OnClickMenuBtn resets it, so each toggle restarts the countdown.
								this.m_fCurMenuCloseTimer += Time.deltaTime;
								if(m_fCurMenuCloseTimer >= this.MenuOpenTime) this.OnClickMenuBtn();
						}
				}

				if(this.m_sPrevStamina != this.m_pGameData.tap_stamina)
				{
						this.m_sPrevStamina = this.m_pGameData.tap_stamina;
						this.StaminaLbl.text = string.Format("{0}\n{1}", m_pShopBtnText, m_sPrevStamina);
				}

				if(GameDataManager.MessageFlag)
				{
					// Both new-marks follow TimeManager's recovery check every frame.
					this.MessageBtnNewMarkTex.enabled = this.MenuBtnNewMarkTex.enabled = TimeManager.Instance.CheckTimeRecovery();
				}

				if(GameDataManager.GoodFeelingGaugeFlag && m_fGoodFeelingMax != 0 && m_pGameData.good_feeling != m_fPrevGoodFeeling)
				{
					this.updateGoodFeelingGauge();
				}
		}

		private void updateGoodFeelingGauge()
		{
			this.m_fPrevGoodFeeling = m_pGameData.good_feeling;
			// Fill is current over maximum, for example 30 of 100 gives 0.3.
			this.GoodFeelingGaugeTex.fillAmount = m_fPrevGoodFeeling / m_fGoodFeelingMax;
		}
		
		public void OnClickMenuBtn()
		{
				// Ignored mid-slide, so a slide always finishes before it can reverse.
				if(m_bIsMove) return;
		
				this.m_bIsOpen = !this.m_bIsOpen;
				this.m_bIsMove = true;
		
				this.m_fCurMenuCloseTimer = 0;

				// Decide sound when opening, cancel sound when closing.
				this.m_pSoundMng.PlaySe(this.m_bIsOpen ? Torsato.Lib.SoundManager.eSe.Decide_01 : Torsato.Lib.SoundManager.eSe.Cancel_01);

				// On the first toggle with ready content, the placement is shown. If connected, a
				// fresh placement is created and requested.
				if(!m_bTJPlacement && m_pTJPlacement != null && m_pTJPlacement.IsContentReady() )
				{
					this.m_bTJPlacement = true;
					this.m_pTJPlacement.ShowContent();
					if(Tapjoy.IsConnected)
					{
						this.m_pTJPlacement = TJPlacement.CreatePlacement("PushMenu");
						this.m_pTJPlacement.RequestContent();
					}
				}
		}
		
		public void OnClickHomeBtn()
		{
				if(m_bIsMove) return;

				this.m_pSoundMng.PlaySe (Torsato.Lib.SoundManager.eSe.Decide);

				// On route "1", going home marks the prologue as read and saves before the scene
				// changes.
				if(m_pGameData.route_id == "1")
				{
					if(m_pGameData.read_prologue == false)
					{
						m_pGameData.read_prologue = true;
						GameDataManager.SaveData();
					}
				}

				Application.LoadLevel("Home");
		}
		
		public void OnClickAlbumBtn()
		{
				if(m_bIsMove) return;

				this.m_pSoundMng.PlaySe (Torsato.Lib.SoundManager.eSe.Decide);

				PopupController.CallPopup(m_pGameData.screen_portrait ? PopupController.ePopup.AlbumPopup_Portrait : PopupController.ePopup.AlbumPopup_Landscape);
				// Toggles the menu unconditionally, so an open menu starts closing.
				this.OnClickMenuBtn();
		}

		public void OnClickShopBtn()
		{
				if(m_bIsMove) return;
				
				this.m_pSoundMng.PlaySe (Torsato.Lib.SoundManager.eSe.Decide);

				PopupController.CallPopup(m_pGameData.screen_portrait ? PopupController.ePopup.ShopPopup_Portrait : PopupController.ePopup.ShopPopup_Landscape);
				this.OnClickMenuBtn();
		}

		public void OnClickCameraBtn()
		{
				if(m_bIsMove) return;

				this.m_pSoundMng.PlaySe (Torsato.Lib.SoundManager.eSe.Decide);

				SocialConnector.Share("Social Connector", "https://github.com/anchan828/social-connector", null);
				if(m_bIsOpen) this.OnClickMenuBtn();
		}
		
		public void OnClickMuteBtn()
		{
				// Closes first, without checking m_bIsMove. If a slide is running, OnClickMenuBtn
				// returns early and the menu stays as it is.
				if(m_bIsOpen) this.OnClickMenuBtn();

				bool is_mute = !m_pGameData.sound_mute;
				m_pGameData.sound_mute = is_mute;
				// The mute choice is saved before it is applied to the sound manager and icon. The
				// confirm sound plays after muting is applied.
				GameDataManager.SaveData();
				
				Torsato.Lib.SoundManager.Mute = is_mute;
				this.MuteBtnTex.mainTexture = is_mute ? m_pMuteBtnOnImg : m_pMuteBtnOffImg;
				this.m_pSoundMng.PlaySe (Torsato.Lib.SoundManager.eSe.Decide);
		}

		public void OnClickHomeMenuBtn()
		{
				if(m_bIsMove) return;

				this.m_pSoundMng.PlaySe (Torsato.Lib.SoundManager.eSe.Decide);

				PopupController.CallPopup(m_pGameData.screen_portrait ? PopupController.ePopup.MenuPopup_Portrait : PopupController.ePopup.MenuPopup_Landscape);
				if(m_bIsOpen) this.OnClickMenuBtn();
		}

		public void OnClickMessageBtn()
		{
				if(m_bIsMove) return;

				this.m_pSoundMng.PlaySe (Torsato.Lib.SoundManager.eSe.Decide);

				this.MessageContentsCtrlCom.ShowMessageContents();
				if(m_bIsOpen) this.OnClickMenuBtn();
		}

		public void OnClickInviteBtn()
		{
				if(m_bIsMove) return;

				this.m_pSoundMng.PlaySe (Torsato.Lib.SoundManager.eSe.Decide);

				// The invite link comes from the localized label table and is passed to the web
				// view popup under the "url" key.
				Hashtable data = new Hashtable();
				data.Add("url", CommonResourceManager.GetLabelText("invite_url"));
				PopupController.CallPopup(PopupController.ePopup.WebViewPopup, data);
				if(m_bIsOpen) this.OnClickMenuBtn();
		}
}
