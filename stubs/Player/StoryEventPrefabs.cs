// Stand-in for the Unity editor's turning point, still, name input and debug popup prefabs.
using UnityEngine;

namespace Player {
	public static class StoryEventPrefabs {
		public static void Register() {
			Runtime.RegisterPrefab("Prefabs/Popup/TurningPointPopup_Portrait", () => BuildTurningPointPopup("TurningPointPopup_Portrait"));
			Runtime.RegisterPrefab("Prefabs/Popup/TurningPointPopup_Landscape", () => BuildTurningPointPopup("TurningPointPopup_Landscape"));
			Runtime.RegisterPrefab("Prefabs/Popup/StillPopup", BuildStillPopup);
			Runtime.RegisterPrefab("Prefabs/Popup/NameInputPopup", BuildNameInputPopup);
			Runtime.RegisterPrefab("Prefabs/Popup/DebugPopup", BuildDebugPopup);
		}

		/// <summary>The message, the special route button's label, the connecting image and the buttons.</summary>
		public static GameObject BuildTurningPointPopup(string name) {
			GameObject root = Build.Root(name);
			TurningPointPopup popup = root.AddComponent<TurningPointPopup>();
			popup.MessageLbl = Build.Label("Message", root.transform);
			popup.SpecialRouteBtnLbl = Build.Label("Label", Build.Obj("SpecialRouteBtn", root.transform).transform);
			Build.Label("Label", Build.Obj("ToAdvanceBtn", root.transform).transform, "Go on");
			Build.Obj("CloseBtn", root.transform);
			popup.ConnectingImgObj = Build.Tex("ConnectingImg", root.transform).gameObject;
			return root;
		}

		/// <summary>The still's texture and the close button.</summary>
		public static GameObject BuildStillPopup() {
			GameObject root = Build.Root("StillPopup");
			StillPopup popup = root.AddComponent<StillPopup>();
			popup.StillTex = Build.Tex("Still", root.transform, 750, 1334);
			Build.Obj("CloseBtn", root.transform);
			return root;
		}

		/// <summary>The two name input fields and the decide button.</summary>
		public static GameObject BuildNameInputPopup() {
			GameObject root = Build.Root("NameInputPopup");
			NameInputPopup popup = root.AddComponent<NameInputPopup>();
			popup.LastNameLbl = Build.Label("LastNameInput", root.transform);
			popup.FirstNameLbl = Build.Label("FirstNameInput", root.transform);
			Build.Obj("DecideBtn", root.transform);
			return root;
		}

		/// <summary>The state labels, the scenario and line input fields and the buttons.</summary>
		public static GameObject BuildDebugPopup() {
			GameObject root = Build.Root("DebugPopup");
			Transform t = root.transform;
			DebugPopup popup = root.AddComponent<DebugPopup>();
			popup.RouteIdLbl = Build.Label("RouteId", t);
			popup.ScenarioIdLbl = Build.Label("ScenarioId", t);
			popup.LineIdLbl = Build.Label("LineId", t);
			popup.EnergyLbl = Build.Label("Energy", t);
			popup.GoodFeelingLbl = Build.Label("GoodFeeling", t);
			popup.InputScenarioIdLbl = Build.Label("InputScenarioId", t);
			popup.InputLineIdLbl = Build.Label("InputLineId", t);
			return root;
		}
	}
}
