// Stand-in for unity-webview's WebViewObject: fetches the page over HTTP and keeps its text; shows nothing.
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Web view: the page is fetched and its text kept, margins and visibility held
/// </summary>
public class WebViewObject : MonoBehaviour {
	/// <summary>text of the page last loaded (null until it arrives or when it fails)</summary>
	public string Text { get; private set; }
	/// <summary>URL last loaded</summary>
	public string Url { get; private set; }
	/// <summary>whether shown</summary>
	public bool Visible { get; private set; }
	/// <summary>margins: left, top, right, bottom</summary>
	public int[] Margins { get; private set; }

	Action<string> m_pCallback;

	/// <summary>
	/// Sets the callback for messages from the page (no page sends any here)
	/// </summary>
	public void Init(Action<string> cb) {
		m_pCallback = cb;
	}

	/// <summary>
	/// Fetches the page
	/// </summary>
	public void LoadURL(string url) {
		Url = url;
		Text = null;
		StartCoroutine(load(url));
	}

	IEnumerator load(string url) {
		WWW www = new WWW(url);
		yield return www;
		if(www.error != null) {
			Debug.Log("WebViewObject: " + url + " " + www.error);
			yield break;
		}
		if(Url == url) {
			Text = www.text;
			Debug.Log("WebViewObject: " + url + " loaded (" + Text.Length + " chars)");
		}
	}

	/// <summary>
	/// Runs script in the page (no script runs here)
	/// </summary>
	public void EvaluateJS(string js) {
	}

	/// <summary>
	/// Sets the margins around the view
	/// </summary>
	public void SetMargins(int left, int top, int right, int bottom) {
		Margins = new int[] { left, top, right, bottom };
	}

	/// <summary>
	/// Shows or hides the view
	/// </summary>
	public void SetVisibility(bool v) {
		Visible = v;
	}
}
