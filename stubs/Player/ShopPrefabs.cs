// Stand-in for the Unity editor's shop popup prefabs (ShopPopup_Portrait and ShopPopup_Landscape).
using UnityEngine;

namespace Player {
	public static class ShopPrefabs {
		public static void Register() {
			Runtime.RegisterPrefab("Prefabs/Popup/ShopPopup_Portrait", () => BuildShopPopup("ShopPopup_Portrait"));
			Runtime.RegisterPrefab("Prefabs/Popup/ShopPopup_Landscape", () => BuildShopPopup("ShopPopup_Landscape"));
		}

		/// <summary>The shop: free-energy button, connecting image, guide character and four potion buttons.</summary>
		public static GameObject BuildShopPopup(string name) {
			GameObject root = Build.Root(name);
			Transform t = root.transform;
			ShopPopup popup = root.AddComponent<ShopPopup>();
			popup.FreeEnergyBtnObj = Build.Obj("FreeEnergyBtn", t);
			popup.ConnectingImgObj = Build.Tex("ConnectingImg", t, 200, 200).gameObject;
			popup.GuideCharaTex = Build.Tex("GuideChara", t, 300, 600);
			popup.ItemObjs = new GameObject[4];
			for (int i = 0; i < 4; i++) {
				GameObject item = Build.Obj("PotionBtn" + (i + 1), t);
				Build.Tex("Img", item.transform, 128, 128);
				Build.Label("NameLbl", item.transform);
				Build.Label("PriceLbl", item.transform);
				popup.ItemObjs[i] = item;
			}
			return root;
		}
	}
}
