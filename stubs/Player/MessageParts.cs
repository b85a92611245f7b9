// Stand-in for the Unity editor's message contents of the Adventure scene.
using UnityEngine;
using Torsato.Message;

namespace Player {
	public static class MessageParts {
		/// <summary>The message contents (partner list and conversation) under the Adventure scene's root ([messages]).</summary>
		public static MessageContentsCtrl Build(Transform parent) {
			// Player.Build is written out in full because the simple name Build inside
			// MessageParts resolves to this class's own Build method, which hides the helper
			// class.
			MessageContentsCtrl ctrl = Player.Build.Add<MessageContentsCtrl>("MessageContents", parent);

			GameObject list = Player.Build.Obj("PartnerSelectView", ctrl.transform);
			list.SetActive(false);
			PartnerSelectView select = list.AddComponent<PartnerSelectView>();
			select.MessageContentsCtrlCom = ctrl;
			select.ScrollViewCom = Player.Build.Add<UIScrollView>("ScrollView", list.transform);
			GameObject content = Player.Build.Obj("Content", select.ScrollViewCom.transform);
			content.SetActive(false);
			Player.Build.Tex("Thumb", content.transform, 120, 120);
			Player.Build.Label("Name", content.transform);
			Player.Build.Label("Time", content.transform);
			Player.Build.Tex("NewMark", content.transform, 40, 40);
			select.TemplateContents = content;
			ctrl.PartnerSelectViewCom = select;

			GameObject talk = Player.Build.Obj("MessageView", ctrl.transform);
			talk.SetActive(false);
			MessageView view = talk.AddComponent<MessageView>();
			view.MessageContentsCtrlCom = ctrl;
			view.PartnerNameLbl = Player.Build.Label("PartnerName", talk.transform);
			view.ScrollViewCom = Player.Build.Add<UIScrollView>("ScrollView", talk.transform);
			view.TemplatePartnerBalloon = Balloon("PartnerBalloon", view.ScrollViewCom.transform, false);
			view.TemplateUserBalloon = Balloon("UserBalloon", view.ScrollViewCom.transform, true);
			view.ReplyBtnTex = Player.Build.Tex("ReplyBtn", talk.transform, 200, 80);
			view.SelectContentsTra = Player.Build.Obj("SelectContents", talk.transform).transform;
			// The reply choices start at whatever SelectContentsCloseY holds when the view
			// component has just been added, because no value is assigned to it here.
			view.SelectContentsTra.localPosition = new Vector3(0, view.SelectContentsCloseY, 0);
			view.ReplyLbls = new UILabel[] {
				Player.Build.Label("Label", Player.Build.Obj("ReplyBtn1", view.SelectContentsTra).transform),
				Player.Build.Label("Label", Player.Build.Obj("ReplyBtn2", view.SelectContentsTra).transform),
			};
			ctrl.MessageViewCom = view;
			return ctrl;
		}

		/// <summary>A balloon template: background, message and time, and the read mark on the user's.</summary>
		static GameObject Balloon(string name, Transform parent, bool user) {
			GameObject balloon = Player.Build.Obj(name, parent);
			balloon.SetActive(false);
			Player.Build.Tex("Bg", balloon.transform, 300, 80);
			Player.Build.Label("Message", balloon.transform);
			Player.Build.Label("Time", balloon.transform);
			if (user) Player.Build.Tex("Read", balloon.transform, 40, 20);
			return balloon;
		}
	}
}
