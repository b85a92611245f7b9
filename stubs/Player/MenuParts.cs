// Stand-in for the Unity editor's menu objects of the Adventure scene and the menu's popup prefabs.
using UnityEngine;

namespace Player {
	public static class MenuParts {
		public static void Register() {
			// Each pass declares its own album, menu and setting strings, so every registered
			// lambda keeps the names of its own orientation rather than those of the last pass.
			foreach (string o in new[] { "_Portrait", "_Landscape" }) {
				string album = "AlbumPopup" + o, menu = "MenuPopup" + o, setting = "SettingPopup" + o;
				Runtime.RegisterPrefab("Prefabs/Popup/" + album, () => BuildAlbumPopup(album));
				Runtime.RegisterPrefab("Prefabs/Popup/" + menu, () => BuildMenuPopup(menu));
				Runtime.RegisterPrefab("Prefabs/Popup/" + setting, () => BuildSettingPopup(setting));
			}
			Runtime.RegisterPrefab("Prefabs/Popup/WebViewPopup", BuildWebViewPopup);
			Runtime.RegisterPrefab("Prefabs/Popup/LanguagePopup", BuildLanguagePopup);
			Runtime.RegisterPrefab("Prefabs/Popup/SharePopup", () => Player.Build.Root("SharePopup").AddComponent<SharePopup>().gameObject);
		}

		/// <summary>The story's menu under the Adventure scene's root ([menu]).</summary>
		public static MenuContentsCtrl Build(Transform parent) {
			// Player.Build is written out in full because the simple name Build inside MenuParts
			// resolves to this class's own Build method, which hides the helper class.
			GameObject root = Player.Build.Obj("MenuContents", parent);
			MenuContentsCtrl menu = root.AddComponent<MenuContentsCtrl>();
			menu.MoveSpeed = 2000.0f;
			menu.MenuWindowDefHeight = 800.0f;
			menu.MenuWindowOpenHeight = 200.0f;
			Player.Build.Add<UIButton>("MenuBtn", root.transform);
			menu.MenuBtnNewMarkTex = Player.Build.Tex("NewMark", root.transform.FindChild("MenuBtn"), 40, 40);
			Transform window = Player.Build.Obj("MenuWindow", root.transform).transform;
			menu.MenuWindowTra = window;
			menu.MenuBgTex = Player.Build.Tex("MenuBg", window, 200, 600);
			menu.StaminaLbl = Player.Build.Label("StaminaLbl", Player.Build.Obj("ShopBtn", window).transform);
			menu.MessageBtnObj = Player.Build.Obj("MessageBtn", window);
			menu.MessageBtnNewMarkTex = Player.Build.Tex("NewMark", menu.MessageBtnObj.transform, 40, 40);
			Player.Build.Label("Label", menu.MessageBtnObj.transform, "Message");
			menu.InviteBtnObj = Player.Build.Obj("InviteBtn", window);
			Player.Build.Label("Label", menu.InviteBtnObj.transform, "Invite");
			UIButton mute = Player.Build.Add<UIButton>("MuteBtn", root.transform);
			menu.MuteBtnTex = Player.Build.Tex("Texture", mute.transform, 80, 80);
			menu.GoodFeelingGaugeObj = Player.Build.Obj("GoodFeelingGauge", root.transform);
			menu.GoodFeelingGaugeTex = Player.Build.Tex("Gauge", menu.GoodFeelingGaugeObj.transform, 300, 30);
			root.AddComponent<MuteActiveCtrl>();
			return menu;
		}

		/// <summary>The album: loading label, scroll view and the container template (scale-up button, image, mosaic).</summary>
		static GameObject BuildAlbumPopup(string name) {
			GameObject root = Player.Build.Root(name);
			AlbumPopup popup = root.AddComponent<AlbumPopup>();
			Player.Build.Label("Title", root.transform, "Album");
			popup.LoadingTextLbl = Player.Build.Label("LoadingText", root.transform, "Loading...");
			popup.ScrollViewCom = Player.Build.Add<UIPanel>("ScrollView", root.transform).gameObject.AddComponent<UIScrollView>();
			GameObject container = Player.Build.Obj("AlbumContainer", popup.ScrollViewCom.transform);
			container.AddComponent<UIDragScrollView>();
			Player.Build.Add<UIButton>("ScaleUpBtn", container.transform);
			Player.Build.Tex("Img", container.transform, 640, 800);
			Player.Build.Tex("Mosaic", container.transform, 640, 800);
			popup.AlbumContainerTemplateObj = container;
			return root;
		}

		/// <summary>The system menu: orientation buttons, language button label, news and recommend buttons.</summary>
		static GameObject BuildMenuPopup(string name) {
			GameObject root = Player.Build.Root(name);
			MenuPopup popup = root.AddComponent<MenuPopup>();
			popup.ScreenOrientationContents = Player.Build.Obj("ScreenOrientation", root.transform);
			popup.PortraitBtnTex = Player.Build.Tex("PortraitBtn", popup.ScreenOrientationContents.transform, 200, 80);
			popup.LandscapeBtnTex = Player.Build.Tex("LandscapeBtn", popup.ScreenOrientationContents.transform, 200, 80);
			popup.LanguageBtnLbl = Player.Build.Label("Label", Player.Build.Obj("LanguageBtn", root.transform).transform);
			popup.NewsBtnTra = Player.Build.Obj("NewsBtn", root.transform).transform;
			popup.NewsBtnTra.localPosition = new Vector2(0, 200);
			popup.RecommendBtnTra = Player.Build.Obj("RecommendBtn", root.transform).transform;
			popup.RecommendBtnTra.localPosition = new Vector2(0, 100);
			return root;
		}

		/// <summary>The settings: BGM, SE and voice sliders.</summary>
		static GameObject BuildSettingPopup(string name) {
			GameObject root = Player.Build.Root(name);
			SettingPopup popup = root.AddComponent<SettingPopup>();
			Player.Build.Label("Title", root.transform, "Settings");
			popup.BgmSlider = Player.Build.Add<UISlider>("BgmSlider", root.transform);
			popup.SeSlider = Player.Build.Add<UISlider>("SeSlider", root.transform);
			popup.VoiceSlider = Player.Build.Add<UISlider>("VoiceSlider", root.transform);
			return root;
		}

		static GameObject BuildWebViewPopup() {
			GameObject root = Player.Build.Root("WebViewPopup");
			WebViewPopup popup = root.AddComponent<WebViewPopup>();
			popup.CloseBtnWdt = Player.Build.Add<UIWidget>("CloseBtn", root.transform);
			popup.CloseBtnWdt.height = 80;
			return root;
		}

		/// <summary>The language list: scroll view and the button template with its Label.</summary>
		static GameObject BuildLanguagePopup() {
			GameObject root = Player.Build.Root("LanguagePopup");
			LanguagePopup popup = root.AddComponent<LanguagePopup>();
			popup.ScrollViewCom = Player.Build.Add<UIPanel>("ScrollView", root.transform).gameObject.AddComponent<UIScrollView>();
			popup.LangBtnTemplateObj = Player.Build.Obj("LangBtn", popup.ScrollViewCom.transform);
			popup.LangBtnTemplateObj.AddComponent<UIDragScrollView>();
			Player.Build.Label("Label", popup.LangBtnTemplateObj.transform);
			return root;
		}
	}
}
