/*
 * Drives the home page from boot through its start and route-choice buttons, and checks what
 * reaches disk, saved data and the server. scenario gives the local path of a route's English
 * scenario file 1. served reads the copy the test server holds, so comparing the two shows that a
 * download replaced the local file. reachAdventure waits up to 10 for the TalkSystem object, which
 * marks arrival in Adventure. A return home is done by loading the Home level and booting again.
 */
using System.IO;
using LitJson;
using Torsato.Adventure;
using UnityEngine;
using Xunit;

/// <summary>The home page's start and change of route: the scenario download, the boot popup's mini game, Adventure.</summary>
public class HomeTests {
	static string scenario(string route) { return Path.Combine(Application.persistentDataPath, "route", route, "scenario", "en", "1"); }
	static string served(string route) { return File.ReadAllText(Path.Combine(System.AppContext.BaseDirectory, "Server", "data", "www", "route", route, "scenario", "en", "1")); }
	static void reachAdventure() { Assert.True(Runtime.RunUntil(() => GameObject.Find("TalkSystem") != null, 10)); }

	[Fact]
	public void FreshInstallStartDownloadsThePrologueAndReachesAdventure() {
		TestGame.Fresh();
		HomePage page = TestGame.Boot();
		BootPopup boot = GameManager.Instance.BootPopupCom;
		page.OnClickStartBtn();
		Assert.True(boot.gameObject.activeSelf);
		Assert.Equal("Download", boot.GuideLbl.text);
		Assert.Equal(0.0f, boot.ProgressBarTex.fillAmount);
		Assert.True(boot.DownloadMiniGameMng.MiniGameObj.activeSelf);
		reachAdventure();
		// After the download the progress reads 1 and the route's zip is gone from disk, so the
		// archive does not outlive its extraction.
		Assert.Equal(1.0f, AdditionalResourceLoader.Instance.Progress);
		Assert.Equal(served("1"), File.ReadAllText(scenario("1")));
		Assert.False(File.Exists(Path.Combine(Application.persistentDataPath, "route", "1.zip")));
		Assert.True(Runtime.RunUntil(() => GameObject.Find("TalkSystem").GetComponent<TalkSystem>().TextControllerCom.CurText.Length > 0, 10));
	}

	[Fact]
	public void ARouteWithANewVersionIsDownloadedAgainAndLeavesTheList() {
		TestGame.Fresh();
		TestGame.Boot().OnClickStartBtn();
		reachAdventure();
		Application.LoadLevel("Home");
		HomePage page = TestGame.Boot();
		// The local scenario is overwritten with a marker. With no version-up entry, the start
		// skips the boot popup and the marker survives, showing that nothing was downloaded.
		File.WriteAllText(scenario("1"), "<text:old>");
		page.OnClickStartBtn();
		Assert.False(GameManager.Instance.BootPopupCom.gameObject.activeSelf);
		reachAdventure();
		Assert.Equal("<text:old>", File.ReadAllText(scenario("1")));

		Application.LoadLevel("Home");
		page = TestGame.Boot();
		// Listing route 1 as versioned up forces the download again, and on success the entry
		// leaves both the live list and the saved data.
		GameDataManager.GameDatas.route_version_up_list.Add("1");
		page.OnClickStartBtn();
		Assert.True(GameManager.Instance.BootPopupCom.gameObject.activeSelf);
		reachAdventure();
		Assert.Equal(served("1"), File.ReadAllText(scenario("1")));
		Assert.Empty(GameDataManager.GameDatas.route_version_up_list);
		Assert.Empty(TestGame.Saved().route_version_up_list);

		Application.LoadLevel("Home");
		page = TestGame.Boot();
		GameDataManager.GameDatas.route_version_up_list.Add("1");
		// Pointing the route's script at a zip the server lacks makes the download fail. Adventure
		// is still reached, but the saved list keeps "1".
		GameDataManager.RouteList["1"]["script"].str = "route/missing.zip";
		page.OnClickStartBtn();
		reachAdventure();
		Assert.Equal(new[] { "1" }, TestGame.Saved().route_version_up_list);
	}

	[Fact]
	public void TheChangeOfRouteSavesAndLoadsProgress() {
		TestGame.Fresh();
		TestGame.Boot();
		GameDataManager.RouteList["3"]["name"]["en"].str = string.Empty;
		GameDataManager.start_up_json["user"]["route"].list[1]["line"].str = "4";
		GameDataManager.start_up_json["user"]["route"].list[1]["good_feeling"].str = "7";
		Application.LoadLevel("Home");
		Runtime.Frame();
		HomePage page = TestGame.Boot();
		// The current progress of 6 is expected back as the first route entry's saved line "6"
		// after the switch.
		GameDataManager.GameDatas.action_index = 6;
		GameDataManager.SelectLang("en");
		Runtime.Wait(1);
		page.OnClickChoseRouteBtn();
		page.OnClickRouteThumb(page.ScrollContentsParentTra.Find("RouteThumb1").gameObject);
		page.OnClickRouteThumb(page.ScrollContentsParentTra.Find("RouteThumb3").gameObject);
		Assert.Null(PopupController.CurrentPopup);
		page.OnClickRouteThumb(page.ScrollContentsParentTra.Find("RouteThumb2").gameObject);
		((MessagePopup)PopupController.CurrentPopup).OnClickOKBtn();

		GameData data = TestGame.Saved();
		JSONObject routes = new JSONObject(data.start_up_json_str)["user"]["route"];
		Assert.Equal("6", routes.list[0]["line"].str);
		Assert.Equal("2", data.route_id);
		Assert.Equal(4, data.action_index);
		Assert.Equal(7, data.good_feeling);
		Assert.Equal(50, data.max_good_feeling);
		Assert.True(Runtime.RunUntil(() => TestGame.Received("api/user/update").Count > 0, 5));
		Assert.Equal("2", TestGame.Received("api/user/update")[0]["select_route_id"]);
		Assert.Equal("Download", GameManager.Instance.BootPopupCom.GuideLbl.text);
		reachAdventure();
		Assert.Equal(served("2"), File.ReadAllText(scenario("2")));
		Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "resource", "emote", "mika_head.bytes")));
	}

	[Fact]
	public void TheMiniGameGrantsGetEnergyPerTapMaxNumTapsUpToEnergyMax() {
		TestGame.Fresh();
		TestGame.Boot();
		DownloadMiniGameManager game = GameManager.Instance.BootPopupCom.DownloadMiniGameMng;
		int finished = 0;
		game.FinishGame += () => finished++;
		// Each round starts with Initialize and ends with TimeUp. The expected grants for 2, 7 and
		// 20 taps are 0, 2 and 3. Each round also saves the total and fires FinishGame once.
		int[] taps = { 2, 7, 20 };
		int[] granted = { 0, 2, 3 };
		for (int i = 0; i < taps.Length; i++) {
			int before = GameDataManager.GameDatas.tap_stamina;
			game.Initialize();
			for (int t = 0; t < taps[i]; t++) game.OnClickTap();
			game.TimeUp();
			Assert.Equal(before + granted[i], GameDataManager.GameDatas.tap_stamina);
			Assert.Equal(before + granted[i], TestGame.Saved().tap_stamina);
			Assert.Equal(i + 1, finished);
		}
		// A tap after the last TimeUp adds nothing: 500 + 0 + 2 + 3 = 505.
		game.OnClickTap();
		Assert.Equal(505, GameDataManager.GameDatas.tap_stamina);
	}
}
