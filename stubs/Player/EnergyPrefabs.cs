// Stand-in for the Unity editor's review and energy-disappeared popup prefabs.
using UnityEngine;

namespace Player {
	public static class EnergyPrefabs {
		public static void Register() {
			Runtime.RegisterPrefab("Prefabs/Popup/ReviewPopup", BuildReviewPopup);
			Runtime.RegisterPrefab("Prefabs/Popup/EnergyDisappearedPopup", BuildEnergyDisappearedPopup);
		}

		/// <summary>The question and the two answer buttons with their labels.</summary>
		public static GameObject BuildReviewPopup() {
			GameObject root = Build.Root("ReviewPopup");
			ReviewPopup popup = root.AddComponent<ReviewPopup>();
			popup.ContentsLbl = Build.Label("Contents", root.transform);
			popup.LeftBtnLbl = Build.Label("Label", Build.Obj("LeftBtn", root.transform).transform);
			popup.RightBtnLbl = Build.Label("Label", Build.Obj("RightBtn", root.transform).transform);
			Build.Obj("CloseBtn", root.transform);
			return root;
		}

		/// <summary>The countdown label, the Go shop and close buttons.</summary>
		public static GameObject BuildEnergyDisappearedPopup() {
			GameObject root = Build.Root("EnergyDisappearedPopup");
			EnergyDisappearedPopup popup = root.AddComponent<EnergyDisappearedPopup>();
			popup.AtTimeLbl = Build.Label("AtTime", root.transform);
			Build.Obj("GoShopBtn", root.transform);
			Build.Obj("CloseBtn", root.transform);
			return root;
		}
	}
}
