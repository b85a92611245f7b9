// Stand-in for the SocialConnector plug-in (the OS share sheet): logs each call.
using UnityEngine;

/// <summary>
/// Share sheet, logged
/// </summary>
public static class SocialConnector {
	/// <summary>
	/// Shares a text, a URL and an image file
	/// </summary>
	public static void Share(string text, string url, string textureUrl) {
		Debug.Log("SocialConnector.Share " + text + " " + url + " " + textureUrl);
	}
}
