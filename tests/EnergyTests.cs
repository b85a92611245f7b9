/*
 * Tests energy and its recovery through TimeManager, and the energy, shop and review popups. It
 * also covers what happens in route 2 when a tap spends the last energy. shift moves the server
 * clock relative to the real one, so the 30-minute recovery can be reached at once. route2 and tap
 * take a scene from the home page to its first line and then on, one line per tap.
 */
using System;
using Torsato.Adventure;
using UnityEngine;
using Xunit;

/// <summary>Energy: its use per tap, the teaser, the review and energy popups, the recovery (TimeManager).</summary>
public class EnergyTests {
	/// <summary>Moves the server clock that far from the local one.</summary>
	static void shift(long seconds) { TimeManager.Instance.UpdateTime(DateTimeOffset.UtcNow.ToUnixTimeSeconds() + seconds); }

	static T open<T>(PopupController.ePopup type) where T : TorsatoBasePopup {
		T popup = (T)PopupController.CallPopup(type);
		// One frame lets the popup set its labels before the test reads them.
		Runtime.Frame();
		return popup;
	}

	[Fact]
	public void RecoveryComesAtTheMomentOnlyWithZeroEnergy() {
		TestGame.Fresh();
		TestGame.Boot();
		TimeManager tm = TimeManager.Instance;
		GameData data = GameDataManager.GameDatas;
		shift(0);
		Assert.True(tm.CheckTimeRecovery());
		tm.ResetRecoveryTime();
		data.tap_stamina = 0;
		// After a reset with zero energy, the wait is 1800 seconds, or 1799 if a second has
		// passed. The clock string accepts either of two minutes in case the count crosses a
		// minute boundary.
		Assert.InRange(tm.GetAtRecoveryTime(), 1799, 1800);
		Assert.Contains(tm.GetRecoveryTimeStr(), new[] { DateTime.Now.AddSeconds(1795).ToString("HH:mm"), DateTime.Now.AddSeconds(1800).ToString("HH:mm") });
		shift(1790);
		tm.UpdateTime();
		// At 10 seconds short of the wait, nothing recovers.
		Assert.False(tm.CheckTimeRecovery());
		Assert.Equal(0, data.tap_stamina);

		shift(1800);
		Assert.Equal(0, tm.GetAtRecoveryTime());
		// With the wait over, non-zero energy is left as it is: UpdateTime keeps 3 rather than
		// refilling.
		data.tap_stamina = 3;
		tm.UpdateTime();
		Assert.Equal(3, data.tap_stamina);
	}

	[Fact]
	public void EnergyPopupCountsDownAndGoesToTheShopForTheOrientation() {
		TestGame.Fresh();
		TestGame.Boot();
		TimeManager.Instance.ResetRecoveryTime();
		EnergyDisappearedPopup popup = open<EnergyDisappearedPopup>(PopupController.ePopup.EnergyDisappearedPopup);
		// The label counts down from 00:29:5x and shows 00:28:5x after a 65-second Wait. Resuming
		// the app sets it back to 00:29:5x.
		Assert.StartsWith("00:29:5", popup.AtTimeLbl.text);
		Runtime.Wait(65);
		Assert.StartsWith("00:28:5", popup.AtTimeLbl.text);
		Runtime.SendApplicationPause(false);
		Runtime.Frame();
		Assert.StartsWith("00:29:5", popup.AtTimeLbl.text);

		popup.OnClickGoShopBtn();
		Runtime.Frame();
		// The shop popup's prefab follows screen_portrait.
		Assert.Equal("ShopPopup_Portrait(Clone)", PopupController.CurrentPopup.name);
		GameDataManager.GameDatas.screen_portrait = false;
		open<EnergyDisappearedPopup>(PopupController.ePopup.EnergyDisappearedPopup).OnClickGoShopBtn();
		Runtime.Frame();
		Assert.Equal("ShopPopup_Landscape(Clone)", PopupController.CurrentPopup.name);
	}

	[Fact]
	public void ReviewPopupLeadsToTheMailTheStoreOrAway() {
		TestGame.Fresh();
		TestGame.Boot();
		ReviewPopup popup = open<ReviewPopup>(PopupController.ePopup.ReviewPopup);
		Assert.Equal(new[] { "Are you enjoying the story?", "Not really", "Yes!" }, new[] { popup.ContentsLbl.text, popup.LeftBtnLbl.text, popup.RightBtnLbl.text });
		// Not really, then No, thanks, closes the popup without opening a link.
		popup.OnClickLeftBtn();
		Assert.Equal(new[] { "Would you tell us what to make better?", "No, thanks", "OK, sure" }, new[] { popup.ContentsLbl.text, popup.LeftBtnLbl.text, popup.RightBtnLbl.text });
		popup.OnClickLeftBtn();
		Runtime.Frame();
		Assert.False(PopupController.IsCurrentPopup);
		Assert.Empty(Application.OpenedUrls);

		popup = open<ReviewPopup>(PopupController.ePopup.ReviewPopup);
		popup.OnClickLeftBtn();
		// Not really, then OK, sure, opens a mailto link whose body ends with the device and
		// version lines.
		popup.OnClickRightBtn();
		string mail = Uri.UnescapeDataString(Application.OpenedUrls[0]);
		Assert.StartsWith("mailto:support@example.com?subject=&body=Please write...", mail);
		Assert.Contains("\nuid:" + SystemInfo.deviceUniqueIdentifier + "\nos:Android OS 6.0\nmodel:Stand-in Device\nlang:en\nc_ver:", mail);
		Assert.EndsWith("\na_ver:1\nr_ver:1", mail);

		popup = open<ReviewPopup>(PopupController.ePopup.ReviewPopup);
		// Yes! leads to the store question, whose right button opens StoreUrl and whose left
		// button closes. Close opens nothing, so only two links are opened in all.
		popup.OnClickRightBtn();
		Assert.Equal("Would you rate us on the store?", popup.ContentsLbl.text);
		popup.OnClickRightBtn();
		Assert.Equal(GameDataManager.StoreUrl, Application.OpenedUrls[1]);
		popup = open<ReviewPopup>(PopupController.ePopup.ReviewPopup);
		popup.OnClickRightBtn();
		popup.OnClickLeftBtn();
		popup = open<ReviewPopup>(PopupController.ePopup.ReviewPopup);
		popup.OnClickCloseBtn();
		Runtime.Frame();
		Assert.False(PopupController.IsCurrentPopup);
		Assert.Equal(2, Application.OpenedUrls.Count);
	}

	/// <summary>Route 2 entered from the home page with that energy after that many shortages.</summary>
	static TalkSystem route2(int energy, int shortages) {
		TestGame.Fresh();
		HomePage page = TestGame.Boot();
		GameDataManager.GameDatas.tap_stamina = energy;
		GameDataManager.GameDatas.energy_shortage_count = shortages;
		page.OnClickRouteThumb(page.ScrollContentsParentTra.Find("RouteThumb2").gameObject);
		((MessagePopup)PopupController.CurrentPopup).OnClickOKBtn();
		TalkSystem talk = null;
		Assert.True(Runtime.RunUntil(() => (talk = TestGame.Find<TalkSystem>()) != null && talk.TextControllerCom.CurText != string.Empty, 30));
		return talk;
	}


	/// <summary>Taps once the line is shown.</summary>
	static void tap(TalkSystem talk) {
		// Three seconds let the line finish typing, so the tap moves on instead of completing it.
		Runtime.Wait(3);
		talk.TouchScreenCtrlCom.OnClickScreen();
		Runtime.Frame();
	}

	[Fact]
	public void EnergyToZeroPlaysTheTeaserThenCountsDownToTheRecovery() {
		// Energy 1 with two earlier shortages: the first tap spends the last point and makes this
		// the third shortage.
		TalkSystem talk = route2(1, 2);
		tap(talk);
		Assert.Equal(0, GameDataManager.GameDatas.tap_stamina);
		Assert.Equal(3, GameDataManager.GameDatas.energy_shortage_count);
		Assert.InRange(TimeManager.Instance.GetAtRecoveryTime(), 1795, 1800);
		Assert.True(Runtime.RunUntil(() => TestGame.Received("api/route/update").Count > 0, 5));
		Assert.Equal("Welcome back! I knew you would come today.", TestGame.Received("api/route/update")[0]["line_text"]);
		Assert.Equal("0", TestGame.Received("api/route/update")[0]["energy"]);

		NextStoryEffectCtrl fx = talk.NextStoryEffectCtrlCom;
		Texture[] placeholders = { fx.CharaTex1.mainTexture, fx.CharaTex2.mainTexture };
		// The next tap plays the next-story teaser with the command panel and header hidden. Then
		// the energy popup opens and both come back.
		tap(talk);
		Runtime.Wait(1);
		Assert.True(fx.gameObject.activeSelf);
		Assert.False(talk.CommandPnl.activeSelf || talk.HeaderContents.activeSelf);
		Assert.Equal(new[] { " ... I like the sound of that.", "Hear that bell? The oven is ready.", "Wait here a moment." }, new[] { fx.TextLbl1.text, fx.TextLbl2.text, fx.TextLbl3.text });
		Assert.True(fx.CharaTex1.mainTexture != placeholders[0] || fx.CharaTex2.mainTexture != placeholders[1]);
		Assert.True(Runtime.RunUntil(() => PopupController.CurrentPopup is EnergyDisappearedPopup, 10));
		Runtime.Frame();
		Assert.StartsWith("00:29:", ((EnergyDisappearedPopup)PopupController.CurrentPopup).AtTimeLbl.text);
		Assert.True(talk.CommandPnl.activeSelf && talk.HeaderContents.activeSelf);
		Assert.Equal(0, GameDataManager.GameDatas.tap_stamina);

		Assert.True(Runtime.RunUntil(() => TestGame.Find<ServerRequest>() == null, 5));
		shift(1800);
		// Pausing after the wait gives nothing. Resuming refills energy to 500, then a frame later
		// shows a message and sends the new energy.
		Runtime.SendApplicationPause(true);
		Runtime.Frame();
		Assert.Equal(0, GameDataManager.GameDatas.tap_stamina);
		Runtime.SendApplicationPause(false);
		Runtime.Frame();
		Assert.Equal(500, GameDataManager.GameDatas.tap_stamina);
		Runtime.Frame();
		Assert.Equal("Your energy went up by 500!", ((MessagePopup)PopupController.CurrentPopup).MessageLbl.text);
		Assert.True(Runtime.RunUntil(() => TestGame.Received("api/user/update").Exists(f => f.ContainsKey("energy") && f["energy"] == "500"), 5));
	}

	[Fact]
	public void ReviewPopupComesBeforeTheEnergyPopupOnTheFirstShortage() {
		// With no earlier shortage, the review popup comes first. Closing it shows the energy
		// popup and clears ReviewPopupFlag.
		TalkSystem talk = route2(1, 0);
		tap(talk);
		tap(talk);
		Assert.True(Runtime.RunUntil(() => PopupController.CurrentPopup is ReviewPopup, 10));
		((ReviewPopup)PopupController.CurrentPopup).OnClickCloseBtn();
		Runtime.Frame();
		Assert.IsType<EnergyDisappearedPopup>(PopupController.CurrentPopup);
		Assert.False(GameDataManager.ReviewPopupFlag);
	}
}
