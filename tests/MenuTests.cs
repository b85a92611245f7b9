/*
 * Starts the story from the home page and drives the Adventure menu, the popups it opens and the
 * web pages they lead to. Along the way it checks labels, textures, saved settings and requests to
 * the test server. start boots a fresh game, sets max_good_feeling before the start button, waits
 * up to 20 for the menu and then one more second. popup runs one frame so a call or close takes
 * effect, then asserts the type of the current popup. page waits for the web view's fetched text,
 * checks it, closes the popup and runs a frame. query builds the expected start of a page URL from
 * a label and the device and application ids.
 */
using System.Collections.Generic;
using System.IO;
using LitJson;
using Torsato.Adventure;
using Torsato.Lib;
using UnityEngine;
using Xunit;

/// <summary>The story's menu and the popups it opens: album, mute, system menu, settings, language, orientation, invite, share.</summary>
public class MenuTests {


	/// <summary>The story started from the home page, its menu up.</summary>
	static MenuContentsCtrl start(int maxGoodFeeling = 0) {
		TestGame.Fresh();
		HomePage home = TestGame.Boot();
		GameDataManager.GameDatas.max_good_feeling = maxGoodFeeling;
		home.OnClickStartBtn();
		MenuContentsCtrl menu = null;
		Assert.True(Runtime.RunUntil(() => (menu = TestGame.Find<MenuContentsCtrl>()) != null, 20));
		Runtime.Wait(1);
		return menu;
	}

	static T popup<T>() where T : TorsatoBasePopup {
		// The frame lets a popup just called or closed become current, as EngineTests shows for
		// closing.
		Runtime.Frame();
		return Assert.IsType<T>(PopupController.CurrentPopup);
	}

	/// <summary>The page the web view popup opened, once fetched.</summary>
	static WebViewObject page(string text) {
		WebViewObject web = null;
		Assert.True(Runtime.RunUntil(() => (web = TestGame.Find<WebViewObject>()) != null && web.Text != null, 10));
		Assert.Contains(text, web.Text);
		((WebViewPopup)PopupController.CurrentPopup).OnClickCloseBtn();
		Runtime.Frame();
		return web;
	}

	static string query(string label) {
		// The language is fixed to en and os is left empty, so the tests compare only the start of
		// each URL.
		return CommonResourceManager.GetLabelText(label) + "?uid=" + SystemInfo.deviceUniqueIdentifier + "&application_id=" + WowSystemManager.Instance.ApplicationId + "&language=en&os=";
	}

	[Fact]
	public void MenuOpensAndClosesItselfFollowsEnergyFlagsAndGoodFeelingAndGoesHome() {
		MenuContentsCtrl menu = start(50);
		// The window starts at its default height, moves to the open height on the menu button,
		// and returns by itself once MenuOpenTime has passed.
		Assert.Equal(menu.MenuWindowDefHeight, menu.MenuWindowTra.localPosition.y);
		menu.OnClickMenuBtn();
		Runtime.Wait(1);
		Assert.Equal(menu.MenuWindowOpenHeight, menu.MenuWindowTra.localPosition.y);
		Runtime.Wait(menu.MenuOpenTime + 0.5f);
		Assert.Equal(menu.MenuWindowDefHeight, menu.MenuWindowTra.localPosition.y);

		// A fresh game has 500 energy, and the label follows tap_stamina on the next frame.
		Assert.Equal("Energy\n500", menu.StaminaLbl.text);
		GameDataManager.GameDatas.tap_stamina = 480;
		GameDataManager.GameDatas.good_feeling = 10;
		Runtime.Frame();
		Assert.Equal("Energy\n480", menu.StaminaLbl.text);
		Assert.True(menu.MessageBtnObj.activeSelf && menu.InviteBtnObj.activeSelf && menu.GoodFeelingGaugeObj.activeSelf);
		Assert.Equal(TimeManager.Instance.CheckTimeRecovery(), menu.MessageBtnNewMarkTex.enabled);
		Assert.Equal(TimeManager.Instance.CheckTimeRecovery(), menu.MenuBtnNewMarkTex.enabled);
		// The expected fills match good_feeling over max_good_feeling: 10 of 50 gives 0.2 and 25
		// of 50 gives 0.5, compared to three decimals.
		Assert.Equal(0.2f, menu.GoodFeelingGaugeTex.fillAmount, 3);
		GameDataManager.GameDatas.good_feeling = 25;
		Runtime.Frame();
		Assert.Equal(0.5f, menu.GoodFeelingGaugeTex.fillAmount, 3);

		// The flags are cleared and the Adventure level reloaded; the reloaded menu hides the
		// message, invite and gauge objects and the menu new mark.
		GameDataManager.MessageFlag = GameDataManager.InviteFlag = GameDataManager.GoodFeelingGaugeFlag = false;
		Application.LoadLevel("Adventure");
		Runtime.Wait(1);
		menu = TestGame.Find<MenuContentsCtrl>();
		Assert.False(menu.MessageBtnObj.activeSelf || menu.InviteBtnObj.activeSelf || menu.GoodFeelingGaugeObj.activeSelf || menu.MenuBtnNewMarkTex.enabled);

		menu.OnClickHomeBtn();
		Assert.True(Runtime.RunUntil(() => TestGame.Page<HomePage>() != null, 10));
		// Going home from the menu saves read_prologue as true.
		Assert.True(TestGame.Saved().read_prologue);
	}

	[Fact]
	public void AlbumMosaicsTheLockedOnesAndOpensTheReleasedOnesInAStill() {
		MenuContentsCtrl menu = start();
		// With album 2 released, contents 0 and 2 keep a Mosaic child and content 1 does not, so
		// content 1 holds album "2".
		GameDataManager.GameDatas.release_album_list.Add("2");
		menu.OnClickAlbumBtn();
		AlbumPopup album = popup<AlbumPopup>();
		Assert.Equal("AlbumPopup_Portrait(Clone)", album.gameObject.name);
		Assert.True(Runtime.RunUntil(() => !album.LoadingTextLbl.enabled, 10));
		Transform scroll = album.ScrollViewCom.transform;
		Assert.NotNull(scroll.Find("AlbumContents0/Mosaic"));
		Assert.Null(scroll.Find("AlbumContents1/Mosaic"));
		Assert.NotNull(scroll.Find("AlbumContents2/Mosaic"));
		// After 1.2 seconds the released content's image is enabled.
		Runtime.Wait(1.2f);
		UITexture img = scroll.Find("AlbumContents1/Img").GetComponent<UITexture>();
		Assert.True(img.enabled);

		// A locked content's scale-up leaves the album current. The released one opens a
		// StillPopup with the same texture as the album entry and its thumbnail.
		album.OnClickScaleUpBtn(scroll.Find("AlbumContents0").gameObject);
		Assert.Same(album, PopupController.CurrentPopup);
		album.OnClickScaleUpBtn(scroll.Find("AlbumContents1").gameObject);
		StillPopup still = popup<StillPopup>();
		Runtime.Frame();
		Assert.Same(CommonResourceManager.AlbumDataList["2"].album_image, still.StillTex.mainTexture);
		Assert.Same(img.mainTexture, still.StillTex.mainTexture);

		// Clearing screen_portrait before closing the still makes the album come back as its
		// landscape prefab.
		GameDataManager.GameDatas.screen_portrait = false;
		still.OnClickCloseBtn();
		Assert.Equal("AlbumPopup_Landscape(Clone)", popup<AlbumPopup>().gameObject.name);
	}

	[Fact]
	public void CameraSharesMuteIsSavedAndMuteActiveCtrlSwitchesTheMuteButton() {
		MenuContentsCtrl menu = start();
		// Console output is captured around the camera button so the share call can be checked by
		// the line it writes. The previous writer is restored in finally even if the call throws.
		StringWriter log = new StringWriter();
		TextWriter console = System.Console.Out;
		System.Console.SetOut(log);
		try { menu.OnClickCameraBtn(); } finally { System.Console.SetOut(console); }
		Assert.Contains("SocialConnector.Share Social Connector https://github.com/anchan828/social-connector", log.ToString());

		// Each mute press flips both the saved flag and SoundManager.Mute, and swaps the button
		// texture between the on and off keys.
		menu.OnClickMuteBtn();
		Assert.True(TestGame.Saved().sound_mute);
		Assert.True(SoundManager.Mute);
		Assert.Same(CommonResourceManager.GetTexture(menu.MuteBtnOnKey), menu.MuteBtnTex.mainTexture);
		menu.OnClickMuteBtn();
		Assert.False(TestGame.Saved().sound_mute || SoundManager.Mute);
		Assert.Same(CommonResourceManager.GetTexture(menu.MuteBtnOffKey), menu.MuteBtnTex.mainTexture);

		MuteActiveCtrl ctrl = TestGame.Find<MuteActiveCtrl>();
		UIButton btn = GameObject.Find("MuteBtn").GetComponent<UIButton>();
		// CloseBtnPush disables the mute button and its texture, and SettingBtnPush enables both
		// again.
		ctrl.CloseBtnPush();
		Assert.False(btn.enabled || menu.MuteBtnTex.enabled);
		ctrl.SettingBtnPush();
		Assert.True(btn.enabled && menu.MuteBtnTex.enabled);
	}

	[Fact]
	public void SystemMenuOpensPagesNameEntryAndSettingsThatSetAndSaveTheVolumes() {
		MenuContentsCtrl menu = start();
		menu.OnClickHomeMenuBtn();
		MenuPopup mp = popup<MenuPopup>();
		Assert.Equal("MenuPopup_Portrait(Clone)", mp.gameObject.name);
		Assert.Equal("English", mp.LanguageBtnLbl.text);
		Assert.True(mp.RecommendBtnTra.gameObject.activeSelf);
		mp.OnClickNewsBtn();
		Assert.StartsWith(query("news_url"), page("The spring menu is here").Url);
		// Each of these pages is reached from a newly opened menu popup, since page closes the web
		// view popup it checked.
		foreach (string name in new[] { "recommend", "help" }) {
			menu.OnClickHomeMenuBtn();
			mp = popup<MenuPopup>();
			if (name == "help") mp.OnClickHelpBtn(); else mp.OnClickRecommendBtn();
			Assert.StartsWith(query(name + "_url"), page("<h1>").Url);
		}

		menu.OnClickHomeMenuBtn();
		popup<MenuPopup>().OnClickdNameEditBtn();
		popup<NameInputPopup>();
		menu.OnClickHomeMenuBtn();
		popup<MenuPopup>().OnClickSettingBtn();
		SettingPopup sp = popup<SettingPopup>();
		Assert.Equal("SettingPopup_Portrait(Clone)", sp.gameObject.name);
		Runtime.Frame();
		// A fresh game's bgm volume is 0.5. The sliders set the three AudioSources at once, in
		// bgm, se, voice order. The save still holds 0.5 until the popup closes, and then stores
		// the values rounded to two places: 0.333 to 0.33, 0.805 to 0.81.
		Assert.Equal(0.5f, sp.BgmSlider.value);
		sp.OnChangeBgmValue(0.333f);
		sp.OnChangeSeValue(0.805f);
		sp.OnChangeVoiceValue(0.1f);
		List<AudioSource> sources = new List<AudioSource>();
		foreach (Component c in Runtime.Components(SoundManager.Instance.gameObject)) if (c is AudioSource) sources.Add((AudioSource)c);
		Assert.Equal(new[] { 0.333f, 0.805f, 0.1f }, new[] { sources[0].volume, sources[1].volume, sources[2].volume });
		Assert.Equal(0.5, TestGame.Saved().bgm_volume);
		sp.OnClickCloseBtn();
		GameData data = TestGame.Saved();
		Assert.Equal(new[] { 0.33, 0.81, 0.1 }, new[] { data.bgm_volume, data.se_volume, data.voice_volume });

		// With RecommendFlag false, the recommend button is hidden and news moves to its position.
		GameDataManager.RecommendFlag = false;
		menu.OnClickHomeMenuBtn();
		mp = popup<MenuPopup>();
		Assert.False(mp.RecommendBtnTra.gameObject.activeSelf);
		Assert.Equal(mp.RecommendBtnTra.localPosition, mp.NewsBtnTra.localPosition);
	}

	[Fact]
	public void LanguageSwitchesLabelsFontAndStoryOnlyWhereItsScenarioExists() {
		MenuContentsCtrl menu = start();
		TalkSystem talk = TestGame.Find<TalkSystem>();
		// Moving the ja scenario away makes the ja button show a message and keep en; moving it
		// back lets the switch go through.
		string ja = GameDataManager.GameDatas.GetScenarioPath("ja");
		File.Move(ja, ja + ".away");
		menu.OnClickHomeMenuBtn();
		popup<MenuPopup>().OnClickAppInfoBtn();
		LanguagePopup lp = popup<LanguagePopup>();
		Transform btn = lp.ScrollViewCom.transform.Find("LangBtn1");
		Assert.Equal("日本語", btn.Find("Label").GetComponent<UILabel>().text);
		Assert.Equal("ja", btn.Find("Label").GetComponent<UILabel>().trueTypeFont.name);
		lp.OnClickLangBtn(btn.gameObject);
		Assert.Equal("Transition destination of the scenario could not be found.", popup<MessagePopup>().MessageLbl.text);
		Assert.Equal("en", GameDataManager.GameDatas.select_lang);

		File.Move(ja + ".away", ja);
		menu.OnClickHomeMenuBtn();
		popup<MenuPopup>().OnClickAppInfoBtn();
		lp = popup<LanguagePopup>();
		lp.OnClickLangBtn(lp.ScrollViewCom.transform.Find("LangBtn1").gameObject);
		// The switch relabels the menu in ja, changes its font, closes the popup and, after a few
		// seconds, shows the story text in ja too.
		Assert.True(Runtime.RunUntil(() => menu.StaminaLbl.text == "エナジー\n500", 10));
		Assert.Null(PopupController.CurrentPopup);
		Assert.Equal("ja", GameDataManager.GameDatas.select_lang);
		Assert.Equal("ja", menu.StaminaLbl.trueTypeFont.name);
		Runtime.Wait(3);
		Assert.Equal("また雨だ。小さなカフェの軒先に駆けこんだ。", talk.TextControllerCom.TextLbl.text);
		Assert.Equal("ja", talk.TextControllerCom.TextLbl.trueTypeFont.name);
	}

	[Fact]
	public void OrientationButtonsSwitchTheScreenCharactersAndPopups() {
		MenuContentsCtrl menu = start();
		TalkSystem talk = TestGame.Find<TalkSystem>();
		menu.OnClickHomeMenuBtn();
		MenuPopup mp = popup<MenuPopup>();
		Assert.Same(CommonResourceManager.GetTexture(mp.portrait_btn_enable_key), mp.PortraitBtnTex.mainTexture);
		// Pressing the orientation already in use leaves the menu open. The other one closes it,
		// saves screen_portrait and turns the screen.
		mp.OnClickSO_PortraitBtn();
		Assert.Same(mp, PopupController.CurrentPopup);
		mp.OnClickSO_LandscapeBtn();
		Runtime.Frame();
		Assert.Null(PopupController.CurrentPopup);
		Assert.False(TestGame.Saved().screen_portrait);
		Assert.Equal(ScreenOrientation.Landscape, Screen.orientation);
		// The second character's parent sits at (-520,-60,0) in landscape and (-220,-120,0) in
		// portrait. Every RotateBgScaler object takes LanscapeRate as its x scale.
		Assert.Equal(new Vector3(-520, -60, 0), talk.CharaImgCtrls[1].transform.parent.localPosition);
		foreach (GameObject go in Runtime.Objects) if (go.GetComponent<RotateBgScaler>() != null) Assert.Equal(GameDataManager.LanscapeRate, go.transform.localScale.x, 3);

		menu.OnClickHomeMenuBtn();
		mp = popup<MenuPopup>();
		Assert.Equal("MenuPopup_Landscape(Clone)", mp.gameObject.name);
		Assert.Same(CommonResourceManager.GetTexture(mp.landscape_btn_enable_key), mp.LandscapeBtnTex.mainTexture);
		mp.OnClickSettingBtn();
		Assert.Equal("SettingPopup_Landscape(Clone)", popup<SettingPopup>().gameObject.name);
		menu.OnClickHomeMenuBtn();
		popup<MenuPopup>().OnClickSO_PortraitBtn();
		Runtime.Frame();
		Assert.True(TestGame.Saved().screen_portrait);
		Assert.Equal(ScreenOrientation.Portrait, Screen.orientation);
		Assert.Equal(new Vector3(-220, -120, 0), talk.CharaImgCtrls[1].transform.parent.localPosition);

		// OrientationMode is a setting on the shared singleton, so it is put back in finally for
		// the tests that follow.
		WowSystemManager.Instance.OrientationMode = WowSystemManager.eOrientationMode.PORTRAIT_ONLY;
		try {
			menu.OnClickHomeMenuBtn();
			Assert.False(popup<MenuPopup>().ScreenOrientationContents.activeSelf);
		} finally { WowSystemManager.Instance.OrientationMode = WowSystemManager.eOrientationMode.PORTRAIT_AND_LANDSCAPE; }
	}

	[Fact]
	public void InviteAndShareOpenTheirPagesAndShareRestoresEnergy() {
		MenuContentsCtrl menu = start();
		menu.OnClickInviteBtn();
		Assert.StartsWith(query("invite_url"), page("<h1>").Url);

		// Sharing adds 20 to the fresh 500 energy, records share_time in PlayerPrefs and sends
		// energy 520 to api/user/update. It also opens the sns page, whose query starts with
		// application_id before uid.
		PopupController.CallPopup(PopupController.ePopup.SharePopup);
		SharePopup share = popup<SharePopup>();
		share.OnClickShareBtn();
		Assert.Equal(520, GameDataManager.GameDatas.tap_stamina);
		Assert.Equal("Your energy went up by 20!", popup<MessagePopup>().MessageLbl.text);
		Assert.NotEqual(string.Empty, PlayerPrefs.GetString("share_time", string.Empty));
		Assert.True(Runtime.RunUntil(() => TestGame.Received("api/user/update").Exists(r => r["energy"] == "520"), 10));
		WebViewObject web = null;
		Assert.True(Runtime.RunUntil(() => (web = TestGame.Find<WebViewObject>()) != null && web.Text != null, 10));
		Assert.StartsWith(CommonResourceManager.GetLabelText("sns_url") + "?application_id=" + WowSystemManager.Instance.ApplicationId + "&uid=" + SystemInfo.deviceUniqueIdentifier, web.Url);
	}
}
