// Stand-in for the Chartboost plug-in (namespace ChartboostSDK): logs each call.
using UnityEngine;

namespace ChartboostSDK {
	/// <summary>
	/// Chartboost ads, logged
	/// </summary>
	public static class Chartboost {
		/// <summary>
		/// Shows an interstitial ad at that location
		/// </summary>
		public static void showInterstitial(CBLocation location) {
			Debug.Log("Chartboost.showInterstitial " + location);
		}
	}

	/// <summary>
	/// Named place in the game where an ad is shown
	/// </summary>
	public class CBLocation {
		/// <summary>the home screen</summary>
		public static readonly CBLocation HomeScreen = new CBLocation("Home Screen");

		string m_sName;

		CBLocation(string name) {
			m_sName = name;
		}

		public override string ToString() {
			return m_sName;
		}
	}
}
