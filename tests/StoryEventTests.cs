/*
 * Tests for story events that drive the game's real popups and scenes frame by frame through
 * Runtime, starting from TestGame.Fresh and a boot or an Adventure load. turningPoint and
 * adventure set up a popup or a scenario file. tapUntil advances the talk until a condition holds.
 * Each test then checks saved game data through TestGame.Saved and the stub server's calls through
 * TestGame.Received.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using LitJson;
using Torsato.Adventure;
using UnityEngine;
using Xunit;

/// <summary>The story's events: turning points, album release, name entry, start-of-story rewards, the debug menu.</summary>
public class StoryEventTests {

	/// <summary>
	/// Two thresholds are set: 0 leads to normal_end and 30 to special_end. The landscape popup is
	/// opened, and each route it picks is recorded in chosen as "point:label".
	/// </summary>
	static TurningPointPopup turningPoint(int goodFeeling, List<string> chosen) {
		GameDataManager.GameDatas.good_feeling = goodFeeling;
		LoveSelectData data = new LoveSelectData();
		data.AddSelect(0, "normal_end");
		data.AddSelect(30, "special_end");
		Hashtable args = new Hashtable();
		args.Add("select_data", data);
		TurningPointPopup tp = (TurningPointPopup)PopupController.CallPopup(PopupController.ePopup.TurningPointPopup_Landscape, args);
		tp.ChoseRoute += (point, select) => chosen.Add(point + ":" + select.jump_label);
		// One frame lets the popup fill its labels before the caller reads them.
		Runtime.Frame();
		return tp;
	}

	[Fact]
	public void TurningPointShortOfGoodFeelingNeedsAPaidPotionForTheSpecialRoute() {
		TestGame.Fresh();
		TestGame.Boot();
		List<string> chosen = new List<string>();
		TurningPointPopup tp = turningPoint(10, chosen);
		// Good feeling is 10, below the 30 threshold, so the special button offers a raise instead
		// of the route.
		Assert.Equal("Raise good feeling", tp.SpecialRouteBtnLbl.text);
		// Without a successful purchase the click picks no route, leaves good feeling at 10 and
		// keeps the popup open.
		tp.OnClickSpcialRouteBtn();
		Runtime.Wait(1);
		Assert.Empty(chosen);
		Assert.Equal(10, GameDataManager.GameDatas.good_feeling);
		Assert.Same(tp, PopupController.CurrentPopup);

		// Pays makes the stub billing succeed. It is reset in finally so later tests still see
		// purchases fail.
		Prime31.GoogleIAB.Pays = true;
		try {
			tp.OnClickSpcialRouteBtn();
			Assert.True(Runtime.RunUntil(() => chosen.Count > 0, 10));
		} finally {
			Prime31.GoogleIAB.Pays = false;
		}
		// The paid raise lifts good feeling from 10 to the special threshold of 30 and saves it.
		Assert.Equal(30, TestGame.Saved().good_feeling);
		// A second popup at 30 is advanced, so chosen ends with the special pick followed by the
		// normal one.
		turningPoint(30, chosen).OnClickToAdvanceBtn();
		Assert.Equal(new[] { "SpecialRoute:special_end", "ToAdvance:normal_end" }, chosen);
	}

	[Fact]
	public void AlbumReleaseShowsTheStillAndTellsTheServer() {
		TestGame.Fresh();
		TestGame.Boot();
		// The cache is emptied so the still has to come from the file written below.
		CommonResourceManager.AlbumDataList.Clear();
		string file = Path.Combine(Application.persistentDataPath, "resource", "texture", "album", "2.png");
		Directory.CreateDirectory(Path.GetDirectoryName(file));
		// The file goes to resource/texture/album/2.png under persistentDataPath. The assertion on
		// the popup's texture expects it to arrive as 7 by 9.
		File.WriteAllBytes(file, new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10, 0, 0, 0, 13, (byte)'I', (byte)'H', (byte)'D', (byte)'R', 0, 0, 0, 7, 0, 0, 0, 9 });
		new AlbumReleaseData("2").Execute();
		Assert.True(Runtime.RunUntil(() => PopupController.CurrentPopup is StillPopup, 10));
		Runtime.Frame();
		Texture still = ((StillPopup)PopupController.CurrentPopup).StillTex.mainTexture;
		Assert.Equal(new[] { 7, 9 }, new[] { still.width, still.height });
		Assert.Equal(new[] { "2" }, GameDataManager.GameDatas.release_album_list);
		// The server call runs apart from the popup, so the test waits for it.
		Assert.True(Runtime.RunUntil(() => TestGame.Received("api/album/open").Count == 1, 10));
		Assert.Equal("2", TestGame.Received("api/album/open")[0]["album_id"]);
	}

	[Fact]
	public void AlbumAlreadyReleasedIsShownButNotReleasedAgain() {
		TestGame.Fresh();
		TestGame.Boot();
		Texture2D image = new Texture2D(10, 10);
		CommonResourceManager.AlbumDataList["1"] = new AlbumImageData { id = "1", album_image = image };
		GameDataManager.GameDatas.release_album_list.Add("1");
		new AlbumReleaseData("1").Execute();
		// The cache is cleared right after Execute, so the image asserted below must have been
		// taken while Execute ran.
		CommonResourceManager.AlbumDataList.Clear();
		Runtime.Wait(1);
		Assert.Same(image, ((StillPopup)PopupController.CurrentPopup).StillTex.mainTexture);
		Assert.Equal(new[] { "1" }, GameDataManager.GameDatas.release_album_list);
		// An id already in release_album_list makes no server call.
		Assert.Empty(TestGame.Received("api/album/open"));
	}

	/// <summary>Boots, writes the scenario where the story reads it and loads Adventure.</summary>
	static TalkSystem adventure(string scenario) {
		// Fresh is not called here, so each caller runs it first.
		TestGame.Boot();
		string path = GameDataManager.GameDatas.GetScenarioPath();
		Directory.CreateDirectory(Path.GetDirectoryName(path));
		File.WriteAllText(path, scenario);
		Application.LoadLevel("Adventure");
		Runtime.Frame();
		return talk();
	}

	static TalkSystem talk() { return GameObject.Find("TalkSystem").GetComponent<TalkSystem>(); }

	/// <summary>Taps the screen each frame until the condition holds.</summary>
	static bool tapUntil(TalkSystem talk, Func<bool> cond) {
		// Returns false if the condition still fails when RunUntil's limit of 10 runs out.
		return Runtime.RunUntil(() => { if (cond()) return true; talk.TouchScreenCtrlCom.OnClickScreen(); return false; }, 10);
	}

	static string text(TalkSystem talk) { return talk.TextControllerCom.TextLbl.text; }

	/// <summary>
	/// The thresholds 0 and 30 name the labels that the selection jumps to.
	/// </summary>
	const string LOVE_SELECT = "<text:Well?><love_select_start><0:normal_end><30:special_end><love_select_end><label:normal_end><text:Normal><label:special_end><text:Special>";

	[Fact]
	public void LoveSelectOpensTheTurningPointAndJumpsToTheChosenLabel() {
		TestGame.Fresh();
		TalkSystem talk = adventure(LOVE_SELECT);
		// Good feeling is set after the load but before the selection is reached, so the special
		// route opens without payment.
		GameDataManager.GameDatas.good_feeling = 30;
		Assert.True(tapUntil(talk, () => PopupController.CurrentPopup is TurningPointPopup));
		Runtime.Frame();
		// Inside the Adventure scene the portrait variant of the popup is opened.
		Assert.Equal("TurningPointPopup_Portrait(Clone)", PopupController.CurrentPopup.name);
		Player.Program.Click("TurningPointPopup", "OnClickSpcialRouteBtn", null);
		Assert.True(tapUntil(talk, () => text(talk) == "Special"));
	}

	[Fact]
	public void NameEditSavesAndSendsTheNamesThatTheNextTextsUse() {
		TestGame.Fresh();
		TalkSystem talk = adventure("<name_edit><text:%last_name% %first_name%, welcome.>");
		Assert.True(tapUntil(talk, () => PopupController.CurrentPopup is NameInputPopup));
		Runtime.Frame();
		Player.Program.Type("LastNameInput", "Sato");
		Player.Program.Type("FirstNameInput", "Ken");
		Player.Program.Click("NameInputPopup", "OnClickDecideBtn", null);
		Assert.Equal("Sato", TestGame.Saved().user_last_name);
		Assert.Equal("Ken", TestGame.Saved().user_first_name);
		Assert.True(tapUntil(talk, () => text(talk) == "Sato Ken, welcome."));
		// The update endpoint may be called more than once, so only the call carrying last_name is
		// checked.
		Assert.True(Runtime.RunUntil(() => TestGame.Received("api/user/update").Exists(f => f.ContainsKey("last_name")), 10));
		Dictionary<string, string> form = TestGame.Received("api/user/update").Find(f => f.ContainsKey("last_name"));
		Assert.Equal("Sato", form["last_name"]);
		Assert.Equal("Ken", form["first_name"]);
	}

	/// <summary>The message shown at the story's start with those shares and invites pending on the server.</summary>
	static string storyStart(int shares, int invites) {
		TestGame.Fresh();
		TestGame.Server.PendingShares = shares;
		TestGame.Server.PendingInvites = invites;
		adventure("<text:Hello.>");
		// Both show calls are waited for, then one more second lets any reward popup appear. Null
		// is returned when the top popup is not a MessagePopup.
		Runtime.RunUntil(() => TestGame.Received("api/share/show").Count + TestGame.Received("api/invite/show").Count == 2, 10);
		Runtime.Wait(1);
		MessagePopup popup = PopupController.CurrentPopup as MessagePopup;
		return popup == null ? null : popup.MessageLbl.text;
	}

	[Fact]
	public void StoryStartGivesEnergyForPendingSharesAndInvites() {
		// From a base of 500, two shares add 40, giving 540. A single invite alone adds 100,
		// giving 600.
		Assert.Equal("Thanks for sharing 2 time(s)!\nYour energy went up by 40!", storyStart(2, 0));
		Assert.Equal(540, TestGame.Saved().tap_stamina);
		Assert.Single(TestGame.Received("api/share/received"));
		Assert.Empty(TestGame.Received("api/invite/received"));

		Assert.Equal("1 friend(s) accepted your invitation!\nYour energy went up by 100!", storyStart(0, 1));
		Assert.Equal(600, TestGame.Saved().tap_stamina);
		Assert.Single(TestGame.Received("api/invite/received"));

		// With nothing pending there is no message, energy stays at 500 and no received call is
		// sent.
		Assert.Null(storyStart(0, 0));
		Assert.Equal(500, TestGame.Saved().tap_stamina);
		Assert.Empty(TestGame.Received("api/share/received"));
		Assert.Empty(TestGame.Received("api/invite/received"));
	}

	[Fact]
	public void DebugMenuShowsTheStateAndItsButtonsChangeIt() {
		// The ADVENTURE debug flag is reached through reflection on the settings object and turned
		// off again in finally.
		object settings = typeof(WowSystemManager).GetField("m_pSettings", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(WowSystemManager.Instance);
		Dictionary<string, bool> flags = (Dictionary<string, bool>)settings.GetType().GetField("DebugFlags").GetValue(settings);
		flags["ADVENTURE"] = true;
		try {
			TestGame.Fresh();
			adventure("<text:One.><text:Two.><text:Three.>");
			Runtime.Wait(1);
			GUI.Press("skip on");
			Runtime.Frame();
			Assert.True(talk().DEBUG_SKIP);
			GUI.Press("debug popup");
			Runtime.Frame();
			DebugPopup popup = (DebugPopup)PopupController.CurrentPopup;
			// With the debug popup open, pressing skip off leaves DEBUG_SKIP on.
			GUI.Press("skip off");
			Runtime.Frame();
			Assert.True(talk().DEBUG_SKIP);
			Assert.Equal("route id : 1", popup.RouteIdLbl.text);
			Assert.Equal("energy : 500", popup.EnergyLbl.text);
			// After zeroing, two adds reach 600, so each add gives 300.
			popup.OnClickZeroEnergyBtn();
			Assert.Equal(0, TestGame.Saved().tap_stamina);
			popup.OnClickAddEnergyBtn();
			popup.OnClickAddEnergyBtn();
			Assert.Equal("energy : 600", popup.EnergyLbl.text);
			popup.OnClickAddGoodFeelingBtn();
			Assert.Equal(1, TestGame.Saved().good_feeling);
			popup.OnClickZeroGoodFeelingBtn();
			Assert.Equal("good feeling : 0", popup.GoodFeelingLbl.text);
			// Line id 2 reloads Adventure at action index 2, from which tapping reaches "Three.".
			Player.Program.Type("InputLineId", "2");
			popup.OnClickUpdateBtn();
			Runtime.Frame();
			Assert.Equal("Adventure", Runtime.LoadedLevel);
			Assert.Equal(2, TestGame.Saved().action_index);
			Assert.True(tapUntil(talk(), () => text(talk()) == "Three."));

			GUI.Press("debug popup");
			Runtime.Frame();
			((DebugPopup)PopupController.CurrentPopup).OnClickDeleteUserData();
			Assert.True(Application.QuitRequested);
			// The default "x" is returned only for a missing key, so the empty string shows the
			// game data key was kept with no content.
			Assert.Equal(string.Empty, PlayerPrefs.GetString(WowSystemManager.GAME_DATA, "x"));
			((DebugPopup)PopupController.CurrentPopup).OnClickDeleteResourceData();
			// Deleting resource data removes the whole persistentDataPath folder.
			Assert.False(Directory.Exists(Application.persistentDataPath));
		} finally {
			flags["ADVENTURE"] = false;
		}
	}
}
