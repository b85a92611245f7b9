// Stand-in for the F.O.X (Force Operation X) analytics plug-in: logs each call.
using UnityEngine;

/// <summary>
/// F.O.X measurement calls, logged
/// </summary>
public static class FoxPlugin {
	/// <summary>
	/// Adds a parameter to the next LTV report
	/// </summary>
	public static void addParameter(string name, string value) {
		Debug.Log("FoxPlugin.addParameter " + name + " " + value);
	}

	/// <summary>
	/// Reports an LTV point
	/// </summary>
	public static void sendLtv(int ltvId) {
		Debug.Log("FoxPlugin.sendLtv " + ltvId);
	}

	/// <summary>
	/// Reports a purchase event (the four texts after its name are passed as null by the code)
	/// </summary>
	public static void sendEventPurchase(string eventName, string action, string label, string orderId, string sku,
		string itemName, double price, int quantity, string currency) {
		Debug.Log("FoxPlugin.sendEventPurchase " + eventName + " " + itemName + " " + price + " x" + quantity + " " + currency);
	}
}
