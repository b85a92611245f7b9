/*
 * Checks two engine timings through the project's own classes. A closed popup stays current until
 * the next frame has run, and a local bytes download calls back only after a frame and then
 * destroys its loader object.
 */
using System.Collections;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>The engine behaviours that the jobs rest on, through the project's own classes.</summary>
public class EngineTests {
	[Fact]
	public void ClosedPopupIsNoLongerCurrentAfterTheFrame() {
		TestGame.Fresh();
		new GameObject("PopupController").AddComponent<PopupController>().Initialize();
		Hashtable args = new Hashtable();
		args.Add("message_text", "hello");
		TorsatoBasePopup popup = PopupController.CallPopup(PopupController.ePopup.MessagePopup, args);
		Runtime.Frame();
		Assert.True(PopupController.IsCurrentPopup);
		popup.Close();
		// Close does not take effect at once, so the popup is still current until Runtime.Frame
		// runs.
		Assert.True(PopupController.IsCurrentPopup);
		Runtime.Frame();
		Assert.False(PopupController.IsCurrentPopup);
		Assert.True(popup == null);
	}

	[Fact]
	public void DownloadOfALocalBytesFileCallsBackAfterTheWait() {
		string dir = TestGame.Fresh();
		ResourceLoader.SetResourcePath(dir + "/", WowSystemManager.CurrentServerUrl);
		File.WriteAllBytes(Path.Combine(dir, "data.bytes"), new byte[] { 1, 2, 3 });
		byte[] got = null;
		ResourceLoader loader = new GameObject("loader").AddComponent<ResourceLoader>();
		loader.BytesLoadEnd += (seq, bytes) => got = bytes;
		loader.DownLoad(ResourceLoader.eResourceType.bytes, "data.bytes");
		// The callback does not fire inside DownLoad, so got is still null before the frame.
		Assert.Null(got);
		Runtime.Frame();
		Assert.Equal(new byte[] { 1, 2, 3 }, got);
		Assert.True(loader == null || loader.gameObject == null);
	}
}
