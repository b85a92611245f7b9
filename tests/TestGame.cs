using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using StubServer;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>The game as the player joins it: a fresh data folder, the server stand-in, the scenes.</summary>
public static class TestGame {
	public static GameServer Server;

	/// <summary>A new empty persistentDataPath, every engine object gone and the statics of a new start.</summary>
	public static string Fresh() {
		// Engine objects go first, so nothing left over from an earlier game runs against the
		// statics reset below.
		Runtime.Reset();
		// Each call gets its own folder ("N" gives 32 hex digits with no dashes), so no saved data
		// carries over between tests.
		string dir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		Application.persistentDataPath = dir;
		Application.OpenedUrls.Clear();
		Application.QuitRequested = false;
		SetStatic(typeof(GameManager), "s_bBooted", false);
		GameManager.BootProcess = false;
		GameDataManager.MaintenanceNow = false;
		GameDataManager.MaintenanceInfo = null;
		GameDataManager.ForcedUpdate = false;
		GameDataManager.ForcedUpdateBundleVersion = string.Empty;
		GameDataManager.start_up_json = null;
		GameDataManager.StoreUrl = string.Empty;
		SetStatic(typeof(CommonResourceManager), "s_pLabels", new Dictionary<string, string>());
		SetStatic(typeof(GameDataManager), "s_bCheckVersion", false);
		SetStatic(typeof(GameDataManager), "s_sVersionCheckNum", 0);
		SetStatic(typeof(GameDataManager), "s_pSelectRouteData", null);
		SetStatic(typeof(TimeManager), "s_pInstance", new TimeManager());
		GameDataManager.ReviewPopupFlag = false;
		SetStatic(typeof(AndroidPurchaseMng), "s_pInstance", null);
		((List<Prime31.GooglePurchase>)typeof(Prime31.GoogleIAB).GetField("s_pOwned", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null)).Clear();
		Server = GameServer.Start(WowSystemManager.CurrentServerUrl);
		Server.Mode = string.Empty;
		Server.PendingShares = Server.PendingInvites = 0;
		// The same lock as in Received(path), so the log is never read while it is being cleared.
		lock (Server.Received) Server.Received.Clear();
		Player.Program.RegisterAll();
		return dir;
	}

	/// <summary>Loads Home and runs frames until the home page is up.</summary>
	public static HomePage Boot() {
		Application.LoadLevel("Home");
		Assert.True(Runtime.RunUntil(() => Page<HomePage>() != null, 30), "the boot reaches the home page");
		Runtime.Frame();
		return Page<HomePage>();
	}

	/// <summary>
	/// Gives the current page of the first PageController whose page is a T, or null if there is
	/// none.
	/// </summary>
	public static T Page<T>() where T : TorsatoBasePage {
		foreach (GameObject go in Runtime.Objects) {
			PageController pc = go.GetComponent<PageController>();
			if (pc != null && pc.CurrentPage is T) return (T)pc.CurrentPage;
		}
		return null;
	}

	/// <summary>The API calls the server stand-in received on that path.</summary>
	public static List<Dictionary<string, string>> Received(string path) {
		List<Dictionary<string, string>> list = new List<Dictionary<string, string>>();
		lock (Server.Received) {
			// Calls stay in the order they were logged, and repeats are kept.
			foreach (KeyValuePair<string, Dictionary<string, string>> r in Server.Received) if (r.Key == path) list.Add(r.Value);
		}
		return list;
	}

	/// <summary>The game data saved in PlayerPrefs.</summary>
	public static GameData Saved() { return LitJson.JsonMapper.ToObject<GameData>(PlayerPrefs.GetString(WowSystemManager.GAME_DATA, string.Empty)); }

	/// <summary>The first component of that type on an active object.</summary>
	public static T Find<T>() where T : Component {
		foreach (GameObject go in Runtime.Objects) if (go.GetComponent<T>() != null && go.activeInHierarchy) return go.GetComponent<T>();
		return null;
	}

	public static void SetStatic(Type type, string name, object value) {
		// A wrong name makes GetField return null, so SetValue throws.
		type.GetField(name, BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public).SetValue(null, value);
	}
}
