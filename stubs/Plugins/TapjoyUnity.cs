// Stand-in for the Tapjoy Unity plug-in (namespace TapjoyUnity): never connected, no content ever ready.
using System;

#pragma warning disable 0067 // the placement events are never raised

namespace TapjoyUnity {
	/// <summary>
	/// Tapjoy connection: never connected
	/// </summary>
	public static class Tapjoy {
		/// <summary>whether connected to Tapjoy: never</summary>
		public static bool IsConnected {
			get { return false; }
		}

		/// <summary>
		/// Reports a purchase (not connected: nothing is sent)
		/// </summary>
		public static void TrackPurchase(string productId, string currencyCode, double price, string campaignId) {
		}
	}

	/// <summary>
	/// Ad placement: requests go nowhere, no content is ever ready, the events are never raised
	/// </summary>
	public class TJPlacement {
		public static event Action<TJPlacement> OnRequestSuccess;
		public static event Action<TJPlacement, string> OnRequestFailure;
		public static event Action<TJPlacement> OnContentReady;
		public static event Action<TJPlacement> OnContentShow;
		public static event Action<TJPlacement> OnContentDismiss;

		string m_sName;

		TJPlacement(string name) {
			m_sName = name;
		}

		/// <summary>
		/// Makes the placement of that name
		/// </summary>
		public static TJPlacement CreatePlacement(string name) {
			return new TJPlacement(name);
		}

		/// <summary>
		/// Asks for content (nothing answers)
		/// </summary>
		public void RequestContent() {
		}

		/// <summary>
		/// Whether content is ready: never
		/// </summary>
		public bool IsContentReady() {
			return false;
		}

		/// <summary>
		/// Shows the content (there is none)
		/// </summary>
		public void ShowContent() {
		}
	}
}
