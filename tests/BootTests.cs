/*
 * Checks how loading the Home scene boots the game. A first start ends on the home page with route
 * thumbnails and data saved to PlayerPrefs. A maintenance or forced-update answer stops the boot
 * on a message. Saved startup data decides what happens when a route's version changes or the
 * server fails. stoppedOn is the shared path for the stopping cases.
 */
using System.Collections;
using LitJson;
using UnityEngine;
using Xunit;

/// <summary>GameManager's boot of the Home scene.</summary>
public class BootTests {
	[Fact]
	public void FirstStartEndsOnTheHomePageWithTheRoutesAndSavedData() {
		TestGame.Fresh();
		HomePage page = TestGame.Boot();
		Assert.False(GameManager.BootProcess);
		Assert.False(GameManager.Instance.BootPopupCom.gameObject.activeSelf);
		Transform contents = page.ScrollContentsParentTra;
		Assert.Equal("Prologue", contents.Find("RouteThumb1/Name").GetComponent<UILabel>().text);
		// Only the route being played shows NowPlaying, and on a first start that is route 1.
		Assert.True(contents.Find("RouteThumb1/NowPlaying").GetComponent<UILabel>().enabled);
		Assert.False(contents.Find("RouteThumb2/NowPlaying").GetComponent<UILabel>().enabled);
		Assert.NotNull(contents.Find("RouteThumb3"));
		GameData saved = JsonMapper.ToObject<GameData>(PlayerPrefs.GetString(WowSystemManager.GAME_DATA, string.Empty));
		Assert.Equal(500, saved.tap_stamina);
		Assert.NotEqual(string.Empty, saved.start_up_json_str);
		Assert.NotNull(AndroidPurchaseMng.Instance);
		Assert.Equal(GameDataManager.RouteList["1"]["scenario"].list.Count, GameDataManager.SelectedRouteScenarioCount);
		// The startup request carries the device id, application id, language and OS.
		System.Collections.Generic.Dictionary<string, string> form = TestGame.Received("api/startup")[0];
		Assert.Equal(new[] { SystemInfo.deviceUniqueIdentifier, WowSystemManager.Instance.ApplicationId, "en", SystemInfo.operatingSystem }, new[] { form["uid"], form["application_id"], form["language"], form["os"] });
	}

	static MessagePopup stoppedOn(string mode) {
		TestGame.Fresh();
		TestGame.Server.Mode = mode;
		Application.LoadLevel("Home");
		Runtime.RunUntil(() => PopupController.CurrentPopup is MessagePopup, 10);
		// The extra second shows the boot stays stopped: no home page appears and BootProcess is
		// still set.
		Runtime.Wait(1);
		Assert.Null(TestGame.Page<HomePage>());
		Assert.True(GameManager.BootProcess);
		return (MessagePopup)PopupController.CurrentPopup;
	}

	[Fact]
	public void MaintenanceOrForcedUpdateStopsTheBootOnAMessage() {
		MessagePopup popup = stoppedOn("maintenance");
		Assert.Contains("maintenance", popup.MessageLbl.text);
		// Maintenance offers no OK button. Forced update offers one, and it opens the store link
		// from startup.json.
		Assert.False(popup.OKBtnObj.activeSelf);

		JSONObject app = new JSONObject(System.IO.File.ReadAllText(System.IO.Path.Combine(System.AppContext.BaseDirectory, "Server", "data", "startup.json")))["app"];
		popup = stoppedOn("forced_update");
		Assert.Equal(app["lang"]["en"]["label_forced_update"].str, popup.MessageLbl.text);
		Assert.True(popup.OKBtnObj.activeSelf);
		popup.OnClickOKBtn();
		Assert.Equal(new[] { app["google_url"].str }, Application.OpenedUrls);
	}

	[Fact]
	public void ANewerRouteVersionOnTheNextStartDeletesTheOldRoute() {
		string dir = TestGame.Fresh();
		TestGame.Boot();
		string route = System.IO.Path.Combine(dir, "route", "1");
		System.IO.Directory.CreateDirectory(route);
		// Saves route 1 as version 0, so the next start sees the server's version as newer.
		GameDataManager.start_up_json["route"]["routes"].list[0]["version"].str = "0";
		GameDataManager.GameDatas.start_up_json_str = GameDataManager.start_up_json.ToString();
		GameDataManager.SaveData();

		TestGame.Fresh();
		// Fresh made a new data folder. Deleting it and pointing persistentDataPath back at the
		// first one lets the second boot find the saved route folder.
		System.IO.Directory.Delete(Application.persistentDataPath, true);
		Application.persistentDataPath = dir;
		TestGame.Boot();
		Assert.False(System.IO.Directory.Exists(route));
		Assert.Equal(new[] { "1" }, GameDataManager.GameDatas.route_version_up_list);
	}

	[Fact]
	public void WithoutAnAnswerSavedStartUpDataStillReachesHome() {
		string dir = TestGame.Fresh();
		TestGame.Boot();
		GameDataManager.GameDatas.tap_stamina = 123;
		GameDataManager.SaveData();

		TestGame.Fresh();
		System.IO.Directory.Delete(UnityEngine.Application.persistentDataPath, true);
		Application.persistentDataPath = dir;
		// With the server failing, the boot still reaches home on the startup data saved earlier,
		// and the saved energy of 123 survives.
		TestGame.Server.Mode = "error500";
		TestGame.Boot();
		Assert.Equal(123, GameDataManager.GameDatas.tap_stamina);

		// Without saved data, the same error ends on a message and the home page never opens.
		TestGame.Fresh();
		TestGame.Server.Mode = "error500";
		Application.LoadLevel("Home");
		Assert.True(Runtime.RunUntil(() => PopupController.CurrentPopup is MessagePopup, 10));
		Assert.Null(TestGame.Page<HomePage>());
	}
}
