/*
 * Drives the Adventure scene from start to finish. Each test boots a fresh game, writes one
 * route's scenario scripts where the story reads them, loads the scene and keeps its TalkSystem in
 * a static field that every helper shares. tapUntil and tap act as the player, tapping the screen
 * one frame at a time. s_pSeen records each line shown, so later asserts can prove that a line was
 * jumped over. The tests cover text windows, backgrounds, sound, characters, selects, scenario
 * jumps and language changes. The last test parses a tag script through AdventureData with no
 * scene at all.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using LitJson;
using Torsato.Adventure;
using UnityEngine;
using Xunit;

/// <summary>TalkSystem playing a scenario written into the test's data folder, through the Adventure scene.</summary>
public class AdventureTests {
	/// <summary>
	/// Set by play, or by hand after a reload. The text property and both tap helpers read it, so
	/// play must run first.
	/// </summary>
	static TalkSystem s_pTalk;
	/// <summary>
	/// Holds each distinct text seen while tapUntil polls, in order of first appearance. play
	/// clears it, and tap() records nothing.
	/// </summary>
	static List<string> s_pSeen = new List<string>();

	/// <summary>Boots, writes the route's scenarios (en) where the story reads them and loads Adventure.</summary>
	static TalkSystem play(string route, params string[] scenarios) {
		TestGame.Fresh();
		TestGame.Boot();
		GameDataManager.ChangeRoute(route);
		write(scenarios);
		Application.LoadLevel("Adventure");
		Runtime.Frame();
		s_pSeen.Clear();
		// GameObject.Find returns only active objects, so this throws if TalkSystem is not active
		// one frame after the load.
		return s_pTalk = GameObject.Find("TalkSystem").GetComponent<TalkSystem>();
	}

	/// <summary>
	/// Writes the scripts last to first, setting scenario_index to each 1-based number so
	/// GetScenarioPath names that scenario's file. With two scripts it writes number 2, then number
	/// 1, which leaves scenario_index at 1 so the story starts at the first scenario. The folder is
	/// created first because File.WriteAllText does not create folders.
	/// </summary>
	static void write(string[] scenarios, string lang = "en") {
		GameData data = GameDataManager.GameDatas;
		for (int i = scenarios.Length; i > 0; i--) {
			data.scenario_index = i;
			Directory.CreateDirectory(Path.GetDirectoryName(data.GetScenarioPath(lang)));
			File.WriteAllText(data.GetScenarioPath(lang), scenarios[i - 1]);
		}
	}

	static TextController text { get { return s_pTalk.TextControllerCom; } }

	/// <summary>Taps the screen a frame at a time until the condition holds, noting each text shown.</summary>
	static void tapUntil(System.Func<bool> cond) {
		// On each frame it notes the current text if it is new, stops once the condition holds,
		// and otherwise taps. The condition is checked before the tap, so a state that already
		// holds costs no tap. The test fails if RunUntil reaches its limit of 10.
		Assert.True(Runtime.RunUntil(() => {
			// Recording stops once another scene is loaded, such as Home at a route's end.
			if (Runtime.LoadedLevel == "Adventure" && !s_pSeen.Contains(text.CurText)) s_pSeen.Add(text.CurText);
			if (cond()) return true;
			s_pTalk.TouchScreenCtrlCom.OnClickScreen();
			return false;
		}, 10));
	}
	/// <summary>
	/// Also waits for typing to finish: CurText holds the whole line while IsPlay is still true.
	/// </summary>
	static void tapUntil(string shown) { tapUntil(() => text.CurText == shown && !text.IsPlay); }
	static void tap() { s_pTalk.TouchScreenCtrlCom.OnClickScreen(); Runtime.Frame(); }

	[Fact]
	public void ThePrologueTappedThroughCompletesAdvancesAndEndsHome() {
		play("1", "<name:Mika><text:Rain again. I ran for the awning of a small cafe on the corner.><text:Second.>");
		// _Cutoff reaching 1 ends the opening transition. The first line is then still typing, so
		// the label shows less than CurText.
		Assert.True(Runtime.RunUntil(() => s_pTalk.TransformScreenMt.GetFloat("_Cutoff") >= 1, 10));
		Assert.True(text.IsPlay);
		Assert.NotEqual(text.CurText, text.TextLbl.text);
		// The first tap only completes the typing. The second tap moves to the next line.
		tap();
		Assert.False(text.IsPlay);
		Assert.Equal("Rain again. I ran for the awning of a small cafe on the corner.", text.TextLbl.text);
		tap();
		Assert.Equal("Second.", text.CurText);
		tapUntil(() => Runtime.LoadedLevel == "Home");
		// After the prologue, the saved energy is still 500, read_prologue is set and action_index
		// is back at 0.
		Assert.Equal(500, TestGame.Saved().tap_stamina);
		Assert.True(TestGame.Saved().read_prologue);
		Assert.Equal(0, TestGame.Saved().action_index);
	}

	[Fact]
	public void NamesAndTextsShowInTheirWindows() {
		play("1", "<name:Mika><text:Hi %last_name% %first_name%!><name_close><text:Rain.><text_close><text:End.>");
		// The names are set after the scene loads yet still appear. So %last_name% and
		// %first_name% are filled in when the line is shown, not when the script is read.
		GameDataManager.GameDatas.user_last_name = "Sato";
		GameDataManager.GameDatas.user_first_name = "Yui";
		tapUntil("Hi Sato Yui!");
		Assert.Equal("Mika", text.NameLbl.text);
		Assert.True(text.NameWindowObj.activeSelf);
		Assert.Equal(s_pTalk.TextFontSize, text.TextLbl.fontSize);
		tapUntil("Rain.");
		// name_close hides only the name window. The later text_close hides the text window, which
		// the next tapUntil waits for.
		Assert.False(text.NameWindowObj.activeSelf);
		Assert.True(text.TextWindowObj.activeSelf);
		tapUntil(() => !text.TextWindowObj.activeSelf);
		Assert.Equal(GameDataManager.GameFont, text.TextLbl.trueTypeFont);
	}

	[Fact]
	public void ABackgroundChangesThroughTheMaterialsCutOff() {
		play("2", "<bg:texture/bg/street.png><text:Street.>");
		// The texture changes first, while _Cutoff is 0 and no text is shown. The cutoff then
		// rises to 1 before the line appears.
		Texture before = s_pTalk.BackgourndTex.mainTexture;
		Assert.True(Runtime.RunUntil(() => s_pTalk.BackgourndTex.mainTexture != before, 10));
		Assert.Equal(0.0f, s_pTalk.TransformScreenMt.GetFloat("_Cutoff"));
		Assert.Equal(string.Empty, text.CurText);
		Assert.True(Runtime.RunUntil(() => s_pTalk.TransformScreenMt.GetFloat("_Cutoff") >= 1, 10));
		tapUntil("Street.");
		// The saved name is not the tag's path: texture/bg/street.png is kept as
		// background/street.png.
		Assert.Equal("background/street.png", GameDataManager.GameDatas.prev_bg_file_name);
	}

	[Fact]
	public void SoundTagsPlayPauseRestartAndStop() {
		play("2", "<bgm:audio/bgm_cafe.wav><text:One.><bgm_pause><text:Two.><bgm_restart><se:audio/se_bell.wav,loop:1,time:3><text:Three.>" +
			"<se_pause><text:Four.><se_restart><se_stop:audio/se_bell.wav><voice_start:audio/voice_mika_01.wav><text:Five.>" +
			"<bgm_stop><se:audio/se_door.wav><se_stop><text:Six.><se:audio/se_bell.wav,loop:1,time:3><text:Seven.><se:audio/se_bell.wav,loop:1,time:3><text:Eight.>");
		AudioSource[] s = null;
		// Reads the variable s when called, so refetching the array below also changes what this
		// checks. In this scenario, index 0 is the BGM, 2 the voice and 3 the bell.
		System.Func<int, string, bool> plays = (i, file) => s[i].isPlaying && s[i].clip.name.EndsWith(file);
		tapUntil("One.");
		// Fetches inactive sources too. The array is fetched again after Three. and Six. because
		// the set of sources can change by then.
		s = s_pTalk.SoundMngCom.GetComponentsInChildren<AudioSource>(true);
		Assert.True(Runtime.RunUntil(() => plays(0, "bgm_cafe.wav"), 5));
		Assert.True(s[0].loop);
		Assert.Equal(0.5f, s[0].volume);
		Assert.Equal("bgm_cafe.wav", GameDataManager.GameDatas.prev_bgm_file_name);
		tapUntil("Two.");
		// bgm_pause stops the BGM, and bgm_restart at Three. starts it again.
		Assert.False(s[0].isPlaying);
		tapUntil("Three.");
		s = s_pTalk.SoundMngCom.GetComponentsInChildren<AudioSource>(true);
		Assert.True(s[0].isPlaying);
		Assert.True(Runtime.RunUntil(() => plays(3, "se_bell.wav"), 5));
		Assert.True(s[3].loop);
		tapUntil("Four.");
		Assert.False(s[3].isPlaying);
		tapUntil("Five.");
		// se_stop with the bell's file keeps it stopped after se_restart.
		Assert.False(s[3].isPlaying);
		Assert.True(Runtime.RunUntil(() => plays(2, "voice_mika_01.wav"), 5));
		Assert.False(s[2].loop);
		tapUntil("Six.");
		s = s_pTalk.SoundMngCom.GetComponentsInChildren<AudioSource>(true);
		// After half a second, bgm_stop has stopped the BGM and cleared its saved name. The
		// se_stop with no file has stopped the door sound started just before it.
		Runtime.Wait(0.5f);
		Assert.False(s[0].isPlaying || s[4].isPlaying);
		Assert.Equal(string.Empty, GameDataManager.GameDatas.prev_bgm_file_name);
		tapUntil("Seven.");
		Assert.True(Runtime.RunUntil(() => plays(3, "se_bell.wav"), 5));
		Torsato.Lib.SoundManager.Mute = true;
		// SoundManager.Mute mutes every source at once. It is turned off again before the timing
		// check.
		Assert.True(s.All(a => a.mute));
		Torsato.Lib.SoundManager.Mute = false;
		Runtime.Wait(2);
		tapUntil("Eight.");
		// time:3 cuts the looping bell to about three seconds: it still plays 1.5 seconds after
		// Eight. and has stopped by 3.5 seconds.
		Runtime.Wait(1.5f);
		Assert.True(s[3].isPlaying);
		Runtime.Wait(2);
		Assert.False(s[3].isPlaying);
	}

	[Fact]
	public void CharactersEmotesAndEffectsReachTheirTargets() {
		play("2", "<chara_in:texture/chara/ren_normal,target:left><chara_in:texture/chara/mika_normal.png,anim:slidein_right,target:right><text:One.><chara_out,anim:slideout_right,target:right><text:Two.>" +
			"<emote_chara_in,file:mika,body:body_a,state:smile,anim:pop,target:center><effect:camera_h_shake><text:Three.><chara_out><text:Four.>");
		// target:right lands in slot 2, whose texture the scene replaces. Slots 0 and 1 get no
		// trigger because the left character has no anim.
		Texture placeholder = s_pTalk.CharaImgCtrls[2].ImgTex.mainTexture;
		string emoteDir = Path.Combine(Application.persistentDataPath, "resource", "emote");
		Directory.CreateDirectory(emoteDir);
		// The emote reads its third part from this saved timeline file. Its first part comes from
		// the server's folder, as asserted below.
		File.WriteAllText(Path.Combine(emoteDir, "mika_timeline.bytes"), "saved timeline");
		Assert.True(Runtime.RunUntil(() => s_pTalk.CharaAnimatorComs[2].Triggers.Contains("slidein_right"), 10));
		Assert.NotEqual(placeholder, s_pTalk.CharaImgCtrls[2].ImgTex.mainTexture);
		Assert.Empty(s_pTalk.CharaAnimatorComs[0].Triggers.Concat(s_pTalk.CharaAnimatorComs[1].Triggers));
		// The saved name maps texture/chara/mika_normal.png to animation/mika_normal.png.
		// chara_out with target:right clears it again.
		Assert.Equal("animation/mika_normal.png", GameDataManager.GameDatas.prev_chara_file_names[2]);
		tapUntil("Two.");
		Assert.Contains("slideout_right", s_pTalk.CharaAnimatorComs[2].Triggers);
		Assert.Equal(string.Empty, GameDataManager.GameDatas.prev_chara_file_names[2]);
		tapUntil(() => s_pTalk.CameraAnim.Values.ContainsKey("DoShakeH"));
		// effect:camera_h_shake sets DoShakeH to 1, and it is back at 0 once Four. shows.
		Assert.Equal(1.0f, s_pTalk.CameraAnim.Values["DoShakeH"]);
		// target:center puts the emote in slot 0, whose animator then gets the pop trigger.
		EmotePlayer emote = s_pTalk.CharaImgCtrls[0].EmotePlayerCom;
		Assert.True(Runtime.RunUntil(() => emote.Data != null, 10));
		Assert.Equal(3, emote.Data.Length);
		Assert.Equal(File.ReadAllBytes(Path.Combine(System.AppContext.BaseDirectory, "Server", "data", "www", "resource", "emote", "mika_head.bytes")), emote.Data[0]);
		Assert.Equal("saved timeline", System.Text.Encoding.UTF8.GetString(emote.Data[2]));
		Assert.Equal("smile", emote.mainTimelineLabel);
		Assert.True(emote.gameObject.activeSelf);
		Assert.Contains("pop", s_pTalk.CharaAnimatorComs[0].Triggers);
		tapUntil("Four.");
		Assert.Equal(0.0f, s_pTalk.CameraAnim.Values["DoShakeH"]);
		// chara_out with no target sends hide to every character animator.
		Assert.All(s_pTalk.CharaAnimatorComs, a => Assert.Contains("hide", a.Triggers));
	}

	[Fact]
	public void ASelectJumpsToItsLabelAndAddsItsGoodFeeling() {
		play("2", "<text:Pick.><select_start><0:a,text:Coffee><10:b,text:Special><select_end><label:a><text:A.><go_label:end>" +
			"<label:b><text:B.><go_label:end><text:Skipped.><label:end><text:End.>");
		tapUntil(() => s_pTalk.SelectWindowCtrlCom.gameObject.activeSelf && !text.IsPlay);
		Assert.Equal("[1] Coffee\n[2] Special", text.TextLbl.text);
		Assert.False(s_pTalk.SelectWindowCtrlCom.SelectBtnObj_3.activeSelf);
		// Screen taps do not move the story on while the select window is open.
		tap();
		tap();
		Assert.True(s_pTalk.SelectWindowCtrlCom.gameObject.activeSelf);
		// The second button adds its 10 to good_feeling, closes the window and jumps to label b.
		s_pTalk.OnClickSelectBtn(s_pTalk.SelectWindowCtrlCom.SelectBtnObj_2);
		Assert.False(s_pTalk.SelectWindowCtrlCom.gameObject.activeSelf);
		Assert.Equal(10, GameDataManager.GameDatas.good_feeling);
		tapUntil("End.");
		// B. was shown, while A. and the line after b's go_label:end were jumped over.
		Assert.Contains("B.", s_pSeen);
		Assert.DoesNotContain("A.", s_pSeen);
		Assert.DoesNotContain("Skipped.", s_pSeen);
	}

	[Fact]
	public void ScenariosFollowOneAnotherAndTheRouteEndsHome() {
		play("2", "<text:One.>", "<text:Two.><route_end>");
		tapUntil("Two.");
		// Entering scenario 2 saves its number with action_index reset to 0.
		Assert.Equal(2, TestGame.Saved().scenario_index);
		Assert.Equal(0, TestGame.Saved().action_index);
		// route_end stops on a message popup, and closing the popup leads to the home page.
		tapUntil(() => PopupController.CurrentPopup is MessagePopup);
		Runtime.Frame();
		Assert.Equal("next scenario\ncomming soon !!", ((MessagePopup)PopupController.CurrentPopup).MessageLbl.text);
		((MessagePopup)PopupController.CurrentPopup).OnClickCloseBtn();
		Assert.True(Runtime.RunUntil(() => TestGame.Page<HomePage>() != null, 10));

		// Rewrites the route without Fresh. write leaves scenario_index at 1, and with
		// action_index reset the reload starts at scenario 1's first line.
		write(new[] { "<text:One.><text:Pad.><go_scenario:2,label:x><text:Never.>", "<text:Skipped.><label:x><text:Two.>" });
		GameDataManager.GameDatas.action_index = 0;
		Application.LoadLevel("Adventure");
		Runtime.Frame();
		// play is not used here, so s_pTalk is refreshed by hand and s_pSeen keeps its earlier
		// lines.
		s_pTalk = GameObject.Find("TalkSystem").GetComponent<TalkSystem>();
		// go_scenario:2,label:x enters scenario 2 at label x, skipping the rest of scenario 1 and
		// the line before x.
		tapUntil("Two.");
		Assert.DoesNotContain("Never.", s_pSeen);
		Assert.DoesNotContain("Skipped.", s_pSeen);
		Assert.Equal(2, GameDataManager.GameDatas.scenario_index);
		tapUntil(() => Runtime.LoadedLevel == "Home");
		// Once the route ends at Home, the saved scenario_index is back at 1.
		Assert.Equal(1, TestGame.Saved().scenario_index);
	}

	[Fact]
	public void AChangeOfLanguageRereadsTheScenarioInThatLanguage() {
		play("1", "<text:Hello.><text:Bye.>");
		write(new[] { "<text:こんにちは。><text:さようなら。>" }, "ja");
		tapUntil("Bye.");
		// The scenario is read again in the new language, and the view resumes at the same place:
		// the second line of the ja file.
		GameDataManager.SelectLang("ja");
		Assert.True(Runtime.RunUntil(() => text.CurText == "さようなら。", 10));
	}

	[Fact]
	public void AdventureDataReadsEveryTagSelectsAndLoveSelects() {
		AdventureData ad = new AdventureData();
		ad.script = "<name:Mika><text:Hi.><name_close><text:Rain.><text_close><bg:texture/bg/street.png><bgm:audio/bgm_cafe.wav><bgm_pause><bgm_restart><bgm_stop>" +
			"<se:audio/se_bell.wav,loop:1,time:3><se_pause><se_restart:audio/se_bell.wav><se_stop><voice_start:audio/voice_mika_01.wav>" +
			"<emote_chara_in,file:mika,body:body_a,state:smile,anim:pop,target:left><chara_in:texture/chara/ren_normal.png,anim:slidein_left,target:right><chara_out>" +
			"<select_start><0:a,text:Coffee><10:b,text:Special><select_end><love_select_start><5:n><30:s><love_select_end>" +
			"<go_scenario:2,label:x><go_label:y><label:z><album:1><effect:camera_h_shake><name_edit><route_end>";
		ad.ScriptConvert_NewFormat();
		List<ScriptData> d = ad.ScriptDatas;
		// Tags fold into fewer entries. name:Mika joins the text after it, each sound tag is one
		// Audio entry, and each select block becomes a single entry.
		Assert.Equal("Text Text Text Bg Audio Audio Audio Audio Audio Audio Audio Audio Audio EmoteChara Chara Chara Select LoveSelect GoScenario GoLabel Label AlbumRelease Effect NameEdit RouteEnd",
			string.Join(" ", d.Select(x => x.GetType().Name.Replace("Data", string.Empty))));
		// name_close and text_close each give a text entry with an empty name.
		Assert.Equal(new[] { "Mika", "", "" }, d.Take(3).Select(x => ((TextData)x).name));
		Assert.Equal("background/street.png", ((BgData)d[3]).file_name);
		// loop:1 reads as true. se_restart keeps its file, while se_stop with no file gives an
		// empty name.
		Assert.Equal("bgm_cafe.wav pause restart stop se_bell.wav:True:3 pause se_bell.wav:restart :stop voice_mika_01.wav:voice",
			((AudioData)d[4]).file_name + " " + ((AudioData)d[5]).audio_state + " " + ((AudioData)d[6]).audio_state + " " + ((AudioData)d[7]).audio_state + " " +
			((AudioData)d[8]).file_name + ":" + ((AudioData)d[8]).loop + ":" + ((AudioData)d[8]).time + " " + ((AudioData)d[9]).audio_state + " " +
			((AudioData)d[10]).file_name + ":" + ((AudioData)d[10]).audio_state + " " + ((AudioData)d[11]).file_name + ":" + ((AudioData)d[11]).audio_state + " " +
			((AudioData)d[12]).file_name + ":" + ((AudioData)d[12]).audio_type);
		EmoteCharaData emote = (EmoteCharaData)d[13];
		Assert.Equal("mika body_a smile pop left", string.Join(" ", emote.anim_name, emote.body_name, emote.state, emote.anim_type, emote.target_chara));
		Assert.Equal("texture/chara/ren_normal.png slidein_left right", string.Join(" ", ((CharaData)d[14]).anim_name, ((CharaData)d[14]).anim_type, ((CharaData)d[14]).target_chara));
		// chara_out with no target means all characters.
		Assert.Equal(CharaData.TargetChara.all, ((CharaData)d[15]).target_chara);
		SelectData select = (SelectData)d[16];
		Assert.Equal("a b 0 10", string.Join(" ", select.GetLabel(0), select.GetLabel(1), select.GetGoodFeeling(0), select.GetGoodFeeling(1)));
		Assert.Equal("[1] Coffee\n[2] Special", select.GetTextData().text);
		LoveSelectData love = (LoveSelectData)d[17];
		// The option worth 30 is the good select, and the one worth 5 is the normal one.
		Assert.Equal("s n", love.GetGoodSelect().jump_label + " " + love.GetNormalSelect().jump_label);
		Assert.Equal("2 x y z 1 camera_h_shake", string.Join(" ", ((GoScenarioData)d[18]).scenario_index, ((GoScenarioData)d[18]).label_name,
			((GoLabelData)d[19]).label_name, ((LabelData)d[20]).label_name, ((AlbumReleaseData)d[21]).album_id, ((EffectData)d[22]).effect_name));
	}
}
