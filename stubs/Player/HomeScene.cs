// Stand-in for the Unity editor's "Home" scene and the HomePage, MessagePopup and ConnectingPopup prefabs.
using UnityEngine;
using Torsato.Lib;

namespace Player {
	public static class HomeScene {
		public static void Register() {
			Runtime.RegisterScene("Home", BuildScene);
			Runtime.RegisterPrefab("Prefabs/Page/HomePage", BuildHomePage);
			Runtime.RegisterPrefab("Prefabs/Popup/MessagePopup", BuildMessagePopup);
			Runtime.RegisterPrefab("Prefabs/Popup/ConnectingPopup", () => Build.Root("ConnectingPopup").AddComponent<ConnectingPopup>().gameObject);
		}

		/// <summary>The GameManager with the page and popup controllers, the sound manager and the boot popup.</summary>
		public static void BuildScene() {
			GameObject root = Build.Obj("GameManager");
			root.SetActive(false);
			GameManager gm = root.AddComponent<GameManager>();
			gm.PageControllerCom = Build.Add<PageController>("PageController", root.transform);
			gm.PopupControllerCom = Build.Add<PopupController>("PopupController", root.transform);
			gm.SoundManagerCom = Build.Add<SoundManager>("SoundManager", root.transform);
			gm.SoundManagerCom.SeClips = SeClips();
			gm.BootPopupCom = BuildBootPopup(root.transform);
			root.SetActive(true);
		}

		/// <summary>A placeholder clip per eSe.</summary>
		public static AudioClip[] SeClips() {
			// Each eSe member gets one clip, named after it and in declaration order; Build.Clip
			// gives a clip only its name, so none of them carries any sound.
			string[] names = System.Enum.GetNames(typeof(SoundManager.eSe));
			AudioClip[] clips = new AudioClip[names.Length];
			for (int i = 0; i < names.Length; i++) clips[i] = Build.Clip(names[i]);
			return clips;
		}

		static BootPopup BuildBootPopup(Transform parent) {
			GameObject go = Build.Obj("BootPopup", parent);
			go.AddComponent<UIWidget>();
			GameObject progressBg = Build.Obj("ProgressBg", go.transform);
			BootPopup boot = go.AddComponent<BootPopup>();
			boot.ComNameTex = Build.Tex("ComName", go.transform, 400, 100);
			boot.ProgressBgObj = progressBg;
			boot.ProgressBarTex = Build.Tex("ProgressBar", progressBg.transform, 600, 20);
			boot.GuideLbl = Build.Label("Guide", progressBg.transform);
			boot.DownloadMiniGameMng = Build.Add<DownloadMiniGameManager>("DownloadMiniGame", go.transform);
			boot.DownloadMiniGameMng.MiniGameObj = Build.Tex("TapTarget", boot.DownloadMiniGameMng.transform, 300, 300).gameObject;
			boot.DownloadMiniGameMng.EnergyLbl = Build.Label("Energy", boot.DownloadMiniGameMng.MiniGameObj.transform);
			boot.DownloadMiniGameMng.MiniGameObj.SetActive(false);
			return boot;
		}

		/// <summary>The home page: layers, buttons and the route window with its thumb template.</summary>
		public static GameObject BuildHomePage() {
			GameObject root = Build.Root("HomePage");
			Transform t = root.transform;
			HomePage page = root.AddComponent<HomePage>();
			page.Layer1Tra = Build.Tex("Layer1", t, 750, 1334).transform;
			page.Layer2_RotateBgScalerCom = Layer("Layer2", t, out page.Layer2_BgAccMvCtrlCom);
			page.Layer3_RotateBgScalerCom = Layer("Layer3", t, out page.Layer3_BgAccMvCtrlCom);
			page.Layer4_RotateBgScalerCom = Layer("Layer4", t, out page.Layer4_BgAccMvCtrlCom);
			page.AppName_RotateBgScalerCom = Layer("AppName", t, out page.AppName_BgAccMvCtrlCom);
			page.AppNameTextureSetter = page.AppName_RotateBgScalerCom.gameObject.AddComponent<TextureSetter>();
			page.StartBtnTex = Build.Tex("StartBtn", t, 300, 100);
			page.StartBtnTra = page.StartBtnTex.transform;
			page.CharaSelectBtnTex = Build.Tex("ChoseRouteBtn", t, 300, 100);
			page.ChoseRouteBtnTra = page.CharaSelectBtnTex.transform;

			GameObject contents = Build.Obj("CharaSelectContents", t);
			page.CharaSelectContentsTra = contents.transform;
			page.CharaSelectContentsCol = contents.AddComponent<BoxCollider>();
			page.CharaSelectContentsShowHeight = 0.0f;
			page.CharaSelectContentsMoveSpeed = 4000.0f;
			page.ScrollBGTex = Build.Tex("ScrollBG", contents.transform, 740, 512);
			page.ScrollPanel = Build.Add<UIPanel>("ScrollView", contents.transform);
			page.ScrollViewCom = page.ScrollPanel.gameObject.AddComponent<UIScrollView>();
			page.ScrollContentsParentTra = Build.Obj("Contents", page.ScrollPanel.transform).transform;

			GameObject thumb = Build.Obj("RouteThumb", page.ScrollContentsParentTra);
			thumb.AddComponent<UIDragScrollView>();
			Build.Tex("Bg", thumb.transform, 400, 450);
			Build.Tex("Img", thumb.transform, 380, 380);
			Build.Tex("Frame", thumb.transform, 400, 450);
			Build.Label("Name", thumb.transform);
			Build.Label("NowPlaying", thumb.transform, "Now Playing");
			page.RouteThumbTemplateObj = thumb;
			return root;
		}

		static RotateBgScaler Layer(string name, Transform parent, out BgAccMvCtrl mover) {
			UITexture tex = Build.Tex(name, parent, 750, 1334);
			mover = tex.gameObject.AddComponent<BgAccMvCtrl>();
			return tex.gameObject.AddComponent<RotateBgScaler>();
		}

		public static GameObject BuildMessagePopup() {
			GameObject root = Build.Root("MessagePopup");
			MessagePopup popup = root.AddComponent<MessagePopup>();
			popup.MessageLbl = Build.Label("Message", root.transform);
			popup.OKBtnObj = Build.Obj("OKBtn", root.transform);
			Build.Obj("CloseBtn", root.transform);
			return root;
		}
	}
}
