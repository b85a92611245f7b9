/*
 * Opens the message contents from the story menu and drives partner selection and replies,
 * checking balloons, read marks, rewards and the saved message_log. open sets the language and a
 * starting log before the start button, keeps the active menu in s_pMenu, and waits until partner
 * content "1" is shown. content returns a partner entry only while it is active, and talk clicks
 * it as the UI would. answer opens the reply choices, picks one and checks the read mark turns
 * from off to on after ReadTime. It then returns the reward popup.
 */
using System.Collections.Generic;
using LitJson;
using Torsato.Message;
using UnityEngine;
using Xunit;

/// <summary>The message contents: the partner list from message_get and the conversation with its reward and log.</summary>
public class MessageTests {
	/// <summary>
	/// Set by open and read by the tests for the menu's new mark; being static, each open replaces
	/// it.
	/// </summary>
	static MenuContentsCtrl s_pMenu;

	/// <summary>The story started, the message contents opened by the menu's message button.</summary>
	static MessageContentsCtrl open(string log = "", string lang = "en") {
		TestGame.Fresh();
		HomePage home = TestGame.Boot();
		GameDataManager.SelectLang(lang);
		GameDataManager.GameDatas.message_log = log;
		home.OnClickStartBtn();
		Assert.True(Runtime.RunUntil(() => (s_pMenu = menu()) != null, 20));
		Runtime.Wait(1);
		s_pMenu.OnClickMessageBtn();
		MessageContentsCtrl ctrl = s_pMenu.MessageContentsCtrlCom;
		Assert.True(Runtime.RunUntil(() => content(ctrl, "1") != null, 10));
		return ctrl;
	}

	static MenuContentsCtrl menu() {
		// The first active MenuContentsCtrl is taken and inactive ones are skipped.
		foreach (GameObject go in Runtime.Objects) {
			MenuContentsCtrl m = go.GetComponent<MenuContentsCtrl>();
			if (m != null && go.activeInHierarchy) return m;
		}
		return null;
	}

	static Transform content(MessageContentsCtrl ctrl, string name) {
		Transform t = ctrl.PartnerSelectViewCom.ScrollViewCom.transform.Find(name);
		// Inactive entries count as absent, so a wait on content ends only once the entry is
		// really shown.
		return (t != null && t.gameObject.activeInHierarchy) ? t : null;
	}

	/// <summary>The partner's conversation opened as its content's click does.</summary>
	static MessageView talk(MessageContentsCtrl ctrl, string name) {
		ctrl.PartnerSelectViewCom.OnClickContent(content(ctrl, name).gameObject);
		Runtime.Wait(0.2f);
		return ctrl.MessageViewCom;
	}

	/// <summary>"name:text" of each balloon shown.</summary>
	static List<string> balloons(MessageView view) {
		List<string> list = new List<string>();
		foreach (Transform b in view.ScrollViewCom.transform) {
			if (b.gameObject.activeInHierarchy) list.Add(b.gameObject.name + ":" + b.Find("Message").GetComponent<UILabel>().text);
		}
		return list;
	}

	/// <summary>Answers with ReplyBtn{n} and runs until the reward's message; returns it.</summary>
	static MessagePopup answer(MessageView view, int n) {
		view.OnClickReplyBtn();
		Runtime.Wait(2);
		Assert.Equal(view.SelectContentsOpenY, view.SelectContentsTra.localPosition.y);
		view.OnClickReply(GameObject.Find("ReplyBtn" + n));
		Runtime.Wait(0.2f);
		// readMark takes the last user_say balloon, whose Read mark is off just after the reply
		// and on once ReadTime has passed.
		Assert.Equal(CommonResourceManager.GetTexture("resource/texture/message/read_off.png"), readMark(view));
		Runtime.Wait(view.ReadTime);
		Assert.Equal(CommonResourceManager.GetTexture("resource/texture/message/read_on.png"), readMark(view));
		Assert.True(Runtime.RunUntil(() => PopupController.CurrentPopup is MessagePopup, 10));
		Runtime.Frame();
		return (MessagePopup)PopupController.CurrentPopup;
	}

	static Texture readMark(MessageView view) {
		Transform user = null;
		foreach (Transform b in view.ScrollViewCom.transform) if (b.gameObject.name == "user_say") user = b;
		return user.Find("Read").GetComponent<UITexture>().mainTexture;
	}

	static JSONObject savedLog(string partner) {
		// The log is read back from PlayerPrefs rather than from memory, so the asserts prove it
		// was saved, keyed by partner id.
		GameData saved = JsonMapper.ToObject<GameData>(PlayerPrefs.GetString(WowSystemManager.GAME_DATA, string.Empty));
		return new JSONObject(saved.message_log)[partner];
	}

	[Fact]
	public void AWholeConversationGivesItsRewardAndSavesTheLog() {
		MessageContentsCtrl ctrl = open();
		// message_get is fetched once, and reopening later with ShowMessageContents fetches
		// nothing new.
		Assert.Single(TestGame.Received("api/message/get"));
		Assert.Equal("Mika", content(ctrl, "0").Find("Name").GetComponent<UILabel>().text);
		Assert.Equal("Ren", content(ctrl, "1").Find("Name").GetComponent<UILabel>().text);
		Assert.True(content(ctrl, "0").Find("NewMark").GetComponent<UITexture>().enabled);
		Assert.True(s_pMenu.MessageBtnNewMarkTex.enabled);
		Assert.False(content(ctrl, "1").Find("NewMark").GetComponent<UITexture>().enabled);
		// Waits for the partner thumbnail to load, seen as its width reaching 128.
		Assert.True(Runtime.RunUntil(() => content(ctrl, "0").Find("Thumb").GetComponent<UITexture>().width == 128, 5));
		int stamina = GameDataManager.GameDatas.tap_stamina;

		MessageView view = talk(ctrl, "0");
		Assert.False(ctrl.PartnerSelectViewCom.gameObject.activeSelf);
		Assert.Equal("Mika", view.PartnerNameLbl.text);
		Assert.Equal(new[] { "partner_say:Hi! Are you free after work today?" }, balloons(view));
		Assert.Equal("Sure, what's up?", view.ReplyLbls[0].text);
		// Content 0 is partner id "1". Reply 1 adds the user and reply balloons, grants 50 energy
		// and saves one entry with message 1, answer 1 and the current time. CheckTimeRecovery
		// turns false, so the menu's new mark clears.
		MessagePopup popup = answer(view, 1);
		Assert.Equal(new[] { "partner_say:Hi! Are you free after work today?", "user_say:Sure, what's up?",
			"partner_reply:Let's try the new cake together!" }, balloons(view));
		Assert.Equal("You got 50 energy!", popup.MessageLbl.text);
		Assert.Equal(stamina + 50, GameDataManager.GameDatas.tap_stamina);
		JSONObject log = savedLog("1");
		Assert.Equal(1, log.Count);
		Assert.Equal(1, (int)log[0]["message_id"].n);
		Assert.Equal(1, (int)log[0]["answer_id"].n);
		Assert.Equal(TimeManager.Instance.GetNowTimeStr(), log[0]["reply_time"].str);
		Assert.False(TimeManager.Instance.CheckTimeRecovery());
		Runtime.Frame();
		Assert.False(s_pMenu.MessageBtnNewMarkTex.enabled);

		// Closing the reward brings up the partner's follow-up message popup.
		popup.OnClickCloseBtn();
		Runtime.Frame();
		Assert.Equal("Come back to the cafe soon!", ((MessagePopup)PopupController.CurrentPopup).MessageLbl.text);

		view.OnClickHeader();
		Runtime.Frame();
		Assert.False(view.gameObject.activeSelf);
		Assert.False(content(ctrl, "0").Find("NewMark").GetComponent<UITexture>().enabled);
		ctrl.PartnerSelectViewCom.OnClickHeader();
		Runtime.Frame();
		Assert.False(ctrl.PartnerSelectViewCom.gameObject.activeSelf);
		ctrl.ShowMessageContents();
		Runtime.Frame();
		Assert.Equal("Mika", content(ctrl, "0").Find("Name").GetComponent<UILabel>().text);
		Assert.Single(TestGame.Received("api/message/get"));
	}

	[Fact]
	public void TheLogKeepsTheLastThreeOfAPartner() {
		// The doubled braces escape string.Format, so each entry becomes a JSON object with the
		// given message_id.
		string entry = "{{\"message_id\":{0},\"answer_id\":1,\"message_time\":\"10:00\",\"answer_time\":\"10:01\",\"reply_time\":\"10:02\"}}";
		MessageContentsCtrl ctrl = open("{\"1\":[" + string.Format(entry, 1) + "," + string.Format(entry, 2) + "," + string.Format(entry, 3) + "]}", "ja");
		Assert.Equal("レン", content(ctrl, "1").Find("Name").GetComponent<UILabel>().text);
		MessageView view = talk(ctrl, "0");
		List<string> shown = balloons(view);
		// Three logged exchanges of three balloons each plus the current message give 10 balloons.
		// Index 7 is the third exchange's user_say and index 9 the new partner_say.
		Assert.Equal(10, shown.Count);
		Assert.Equal("user_say:今から行くね。", shown[7]);
		Assert.Equal("partner_say:やっほー！今日、仕事のあと空いてる？", shown[9]);
		int feeling = GameDataManager.GameDatas.good_feeling;
		Assert.Equal("好感度が1上がりました！", answer(view, 2).MessageLbl.text);
		Assert.Equal(feeling + 1, GameDataManager.GameDatas.good_feeling);
		JSONObject log = savedLog("1");
		Assert.Equal(3, log.Count);
		// With three entries already saved, the answer drops the oldest (id 1) and appends the new
		// one, giving ids 2, 3, 1. Answer 2 here raised good_feeling by one.
		Assert.Equal(new[] { 2, 3, 1 }, new[] { (int)log[0]["message_id"].n, (int)log[1]["message_id"].n, (int)log[2]["message_id"].n });
		Assert.Equal(2, (int)log[2]["answer_id"].n);
	}

	[Fact]
	public void ReplyingIsClosedWhileTheRecoveryTimeHasNotPassed() {
		MessageContentsCtrl ctrl = open("{\"2\":[{\"message_id\":1,\"answer_id\":2,\"message_time\":\"10:00\",\"answer_time\":\"10:01\",\"reply_time\":\"10:02\"}]}");
		// ResetRecoveryTime makes the recovery time not yet passed, so after CheckReadState
		// partner content 0 shows no new mark.
		TimeManager.Instance.ResetRecoveryTime();
		ctrl.PartnerSelectViewCom.CheckReadState();
		Assert.False(content(ctrl, "0").Find("NewMark").GetComponent<UITexture>().enabled);
		MessageView view = talk(ctrl, "1");
		Assert.Equal(new[] { "partner_say:Did Mika tell you about the new menu?", "user_say:Yes, it sounds great.",
			"partner_reply:I helped make it, you know." }, balloons(view));
		// While replying is closed, the reply button is gray and the choices stay at the closed
		// position. A pick adds no balloon or popup within 8 seconds, and the log is left
		// unchanged.
		Assert.Equal(Color.gray, view.ReplyBtnTex.color);
		view.OnClickReplyBtn();
		Runtime.Wait(2);
		Assert.Equal(view.SelectContentsCloseY, view.SelectContentsTra.localPosition.y);
		view.OnClickReply(GameObject.Find("ReplyBtn1"));
		Runtime.Wait(8);
		Assert.Equal(3, balloons(view).Count);
		Assert.False(PopupController.IsCurrentPopup);
		Assert.Equal("{\"2\":[{\"message_id\":1,\"answer_id\":2,\"message_time\":\"10:00\",\"answer_time\":\"10:01\",\"reply_time\":\"10:02\"}]}",
			GameDataManager.GameDatas.message_log);
	}
}
