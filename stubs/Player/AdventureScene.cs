// Stand-in for the Unity editor's "Adventure" scene: TalkSystem and its parts, the menu and the message contents.
using UnityEngine;
using Torsato.Adventure;
using Torsato.Lib;

namespace Player {
	public static class AdventureScene {
		public static void Register() {
			Runtime.RegisterScene("Adventure", BuildScene);
		}

		/// <summary>TalkSystem with every part it reads, the popup controller, the sound manager, the menu and the messages.</summary>
		public static void BuildScene() {
			GameObject root = Build.Obj("Adventure");
			root.SetActive(false);
			Transform t = root.transform;
			TalkSystem talk = Build.Add<TalkSystem>("TalkSystem", t);

			GameObject camera = Build.Obj("Camera", t);
			talk.CameraAnim = camera.AddComponent<Animator>();
			talk.BackgourndTex = Build.Tex("Background", camera.transform, 750, 1334);
			talk.TransformScreenMt = new Material { name = "TransformScreen" };
			talk.CharaImgCtrls = new CharaImgCtrl[3];
			talk.CharaAnimatorComs = new Animator[3];
			string[] places = { "Center", "Left", "Right" };
			for (int i = 0; i < 3; i++) {
				GameObject chara = Build.Obj("Chara", Build.Obj("Chara" + places[i], camera.transform).transform);
				CharaImgCtrl ctrl = chara.AddComponent<CharaImgCtrl>();
				ctrl.Widget = chara.AddComponent<UIWidget>();
				ctrl.ImgTex = Build.Tex("Img", chara.transform, 600, 1000);
				ctrl.EmotePlayerCom = Build.Add<EmotePlayer>("Emote", chara.transform);
				talk.CharaImgCtrls[i] = ctrl;
				talk.CharaAnimatorComs[i] = chara.AddComponent<Animator>();
			}

			talk.TouchScreenCtrlCom = Build.Add<TouchScreenCtrl>("TouchScreen", t);
			GameObject field = Build.Obj("TextField", t);
			talk.TextFieldAnim = field.AddComponent<Animator>();
			talk.TextWindowWidget = field.AddComponent<UIWidget>();
			TextController text = field.AddComponent<TextController>();
			text.NameWindowObj = Build.Obj("NameWindow", field.transform);
			text.NameLbl = Build.Label("Name", text.NameWindowObj.transform);
			text.TextWindowObj = Build.Obj("TextWindow", field.transform);
			text.TextLbl = Build.Label("Text", text.TextWindowObj.transform);
			talk.TextControllerCom = text;
			talk.ArrowMarkObj = Build.Tex("ArrowMark", text.TextWindowObj.transform, 40, 40).gameObject;
			talk.AutoMarkObj = Build.Tex("AutoMark", field.transform, 40, 40).gameObject;

			SelectWindowCtrl select = Build.Add<SelectWindowCtrl>("SelectWindow", t);
			select.SelectBtnObj_1 = Build.Tex("SelectBtn1", select.transform, 600, 100).gameObject;
			select.SelectBtnObj_2 = Build.Tex("SelectBtn2", select.transform, 600, 100).gameObject;
			select.SelectBtnObj_3 = Build.Tex("SelectBtn3", select.transform, 600, 100).gameObject;
			select.SelectBtnPos_1 = new Vector2(0, 200);
			select.SelectBtnPos_3 = new Vector2(0, -200);
			talk.SelectWindowCtrlCom = select;

			talk.CommandPnl = Build.Obj("CommandPanel", t);
			talk.HeaderContents = Build.Obj("Header", t);
			talk.NextStoryEffectCtrlCom = BuildNextStoryEffect(t);

			talk.SoundMngCom = Build.Add<SoundManager>("SoundManager", t);
			talk.SoundMngCom.SeClips = HomeScene.SeClips();
			string[] bgms = System.Enum.GetNames(typeof(SoundManager.eBgm));
			talk.SoundMngCom.BgmClips = new AudioClip[bgms.Length];
			for (int i = 0; i < bgms.Length; i++) talk.SoundMngCom.BgmClips[i] = Build.Clip(bgms[i]);
			talk.PopupControllerCom = Build.Add<PopupController>("PopupController", t);
			talk.PopupControllerCom.SoundManager = talk.SoundMngCom;

			MenuContentsCtrl menu = MenuParts.Build(root.transform);
			if (menu != null) menu.MessageContentsCtrlCom = MessageParts.Build(root.transform);
			root.SetActive(true);
		}

		/// <summary>The out-of-energy effect: screens, the next story's characters and lines, and its animation.</summary>
		static NextStoryEffectCtrl BuildNextStoryEffect(Transform parent) {
			GameObject go = Build.Obj("NextStoryEffect", parent);
			Transform t = go.transform;
			NextStoryEffectCtrl effect = go.AddComponent<NextStoryEffectCtrl>();
			effect.BlackScreenTex = Build.Tex("BlackScreen", t, 750, 1334);
			effect.SepiaScreenTex = Build.Tex("SepiaScreen", t, 750, 1334);
			effect.NextTextTex = Build.Tex("NextText", t, 600, 100);
			effect.CharaTex1 = Build.Tex("Chara1", t, 600, 1000);
			effect.CharaTex2 = Build.Tex("Chara2", t, 600, 1000);
			effect.TextLbl1 = Build.Label("Text1", t);
			effect.TextLbl2 = Build.Label("Text2", t);
			effect.TextLbl3 = Build.Label("Text3", t);
			go.AddComponent<Animation>().clip = new AnimationClip { name = "NextStory", length = 4.0f };
			return effect;
		}
	}
}
