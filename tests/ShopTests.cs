/*
 * Exercises the shop popup and AndroidPurchaseMng against the Prime31.GoogleIAB class and the test
 * server's api/pay/android endpoint. Prime31.GoogleIAB.Pays decides whether a purchase try is
 * paid, and it is static, so each test resets it in finally. openShop calls the portrait shop and
 * runs a frame, and pays lists the pay requests received.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>The shop and AndroidPurchaseMng through the billing stand-in.</summary>
public class ShopTests {
	static ShopPopup openShop() {
		ShopPopup shop = (ShopPopup)PopupController.CallPopup(PopupController.ePopup.ShopPopup_Portrait);
		Runtime.Frame();
		return shop;
	}

	static List<Dictionary<string, string>> pays() { return TestGame.Received("api/pay/android"); }

	[Fact]
	public void BootListsTheProductsWithSkusAndPaysAnOwnedPurchase() {
		TestGame.Fresh();
		try {
			// bought while the game was not running: the store keeps it until it is consumed
			Prime31.GoogleIAB.Pays = true;
			// A purchase made before boot stays owned. Boot finds it, pays it through
			// api/pay/android with item id "2", and adds 300 energy to the fresh 500.
			Prime31.GoogleIAB.purchaseProduct("energy_potion_middle");
			Runtime.Frame();
		} finally { Prime31.GoogleIAB.Pays = false; }
		TestGame.Boot();
		Dictionary<string, ProductData> list = AndroidPurchaseMng.ProductList;
		// The product list has ProductIds as its keys in the same order, and each entry carries
		// its store sku with price micros and currency.
		Assert.Equal(AndroidPurchaseMng.ProductIds, list.Keys);
		Assert.Equal("1", list["energy_potion_small"].id);
		Assert.Equal("$0.99", list["energy_potion_small"].GetPriceText());
		Assert.Equal(ProductData.ProductType.good_feeling, list["good_feeling_potion"].product_type);
		Assert.Equal(9990000, list["energy_potion_extra_large"].sku.priceAmountMicros);
		Assert.Equal("USD", list["energy_potion_large"].sku.priceCurrencyCode);

		Assert.True(Runtime.RunUntil(() => GameDataManager.GameDatas.tap_stamina == 800, 10), "consumed: energy 500 + 300");
		Assert.Equal("2", Assert.Single(pays())["item_id"]);
		Assert.Equal("Your energy went up by 300!", ((MessagePopup)PopupController.CurrentPopup).MessageLbl.text);
	}

	[Fact]
	public void ShopListsThePotionsAndAnUnpaidTryGivesNoEnergy() {
		TestGame.Fresh();
		TestGame.Boot();
		PopupController.CallPopup(PopupController.ePopup.EnergyDisappearedPopup);
		Runtime.Frame();
		((EnergyDisappearedPopup)PopupController.CurrentPopup).OnClickGoShopBtn();
		ShopPopup shop = (ShopPopup)PopupController.CurrentPopup;
		Runtime.Frame();
		System.Func<int, UITexture> img = i => shop.ItemObjs[i].transform.Find("Img").GetComponent<UITexture>();
		// The item images are recorded before the one-second wait, so the loop below can see that
		// loaded textures replaced them.
		Texture[] placeholders = { img(0).mainTexture, img(1).mainTexture, img(2).mainTexture, img(3).mainTexture };
		Runtime.Wait(1);
		string[] values = { "100", "300", "500", "1000" }, prices = { "$0.99", "$2.99", "$4.99", "$9.99" };
		for (int i = 0; i < 4; i++) {
			Assert.Equal(values[i], shop.ItemObjs[i].transform.Find("NameLbl").GetComponent<UILabel>().text);
			Assert.Equal(prices[i], shop.ItemObjs[i].transform.Find("PriceLbl").GetComponent<UILabel>().text);
			Assert.NotSame(placeholders[i], img(i).mainTexture);
		}
		Assert.False(shop.FreeEnergyBtnObj.activeSelf);
		Assert.False(shop.ConnectingImgObj.activeSelf);

		int energy = GameDataManager.GameDatas.tap_stamina;
		// With Pays false, the press shows the connecting image and clears it within a second.
		// Energy and pay requests stay unchanged, and the shop stays current.
		shop.OnClickPotionBtn(shop.ItemObjs[1]);
		Assert.True(shop.ConnectingImgObj.activeSelf);
		Runtime.Wait(1);
		Assert.False(shop.ConnectingImgObj.activeSelf);
		Assert.Same(shop, PopupController.CurrentPopup);
		Assert.Equal(energy, GameDataManager.GameDatas.tap_stamina);
		Assert.Empty(pays());
	}

	[Fact]
	public void PurchaseBranches() {
		TestGame.Fresh();
		TestGame.Boot();
		AndroidPurchaseMng mng = AndroidPurchaseMng.Instance;
		// PurchaseComplete and PurchaseFailed are counted so each branch is checked by how many
		// times it fired.
		int completed = 0, failed = 0;
		mng.PurchaseComplete += () => completed++;
		mng.PurchaseFailed += () => failed++;
		int energy = GameDataManager.GameDatas.tap_stamina;
		Prime31.GoogleIAB.Pays = true;
		try {
			// paid: item_pay -> status "0" -> consume -> energy, PurchaseComplete, the shop's message
			ShopPopup shop = openShop();
			shop.OnClickPotionBtn(shop.ItemObjs[0]);
			Assert.True(Runtime.RunUntil(() => completed == 1, 10));
			Dictionary<string, string> pay = Assert.Single(pays());
			// The pay request carries the product's server id, the store's signed purchase JSON,
			// the signature, the current route and scenario, and the price 0.99 in USD.
			Assert.Equal("1", pay["item_id"]);
			Assert.Contains("\"productId\":\"energy_potion_small\"", pay["signedData"]);
			Assert.Equal("unsigned", pay["signature"]);
			Assert.Equal(GameDataManager.GameDatas.route_id, pay["route_id"]);
			Assert.Equal(GameDataManager.GameDatas.scenario_index.ToString(), pay["scenario_id"]);
			Assert.Equal(0.99, double.Parse(pay["price"], System.Globalization.CultureInfo.InvariantCulture), 5);
			Assert.Equal("USD", pay["currency_code"]);
			Assert.Equal(energy + 100, GameDataManager.GameDatas.tap_stamina);
			Assert.False(shop.ConnectingImgObj.activeSelf);
			Runtime.Frame();
			Assert.Equal("Your energy went up by 100!", ((MessagePopup)PopupController.CurrentPopup).MessageLbl.text);

			// a failed consume (nothing owned) or query (a product the store does not list)
			mng.Consume();
			Assert.True(Runtime.RunUntil(() => failed == 1, 5));
			mng.QueryInventory(new string[] { "unknown_potion" });
			Assert.True(Runtime.RunUntil(() => failed == 2, 5));

			// the server fails item_pay: the purchase stays owned, then "Item Already Owned" queries again and pays it
			TestGame.Server.Mode = "error500";
			shop = openShop();
			shop.OnClickPotionBtn(shop.ItemObjs[2]);
			Assert.True(Runtime.RunUntil(() => pays().Count == 2 && PopupController.CurrentPopup is MessagePopup, 10));
			TestGame.Server.Mode = string.Empty;
			shop = openShop();
			shop.OnClickPotionBtn(shop.ItemObjs[2]);
			Assert.True(Runtime.RunUntil(() => completed == 2, 10));
			Assert.Equal("3", pays()[2]["item_id"]);
			Assert.Equal(energy + 600, GameDataManager.GameDatas.tap_stamina);
			Assert.Equal(2, failed);
		} finally { Prime31.GoogleIAB.Pays = false; }
	}
}
