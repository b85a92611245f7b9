using UnityEngine;
using Xunit;

/// <summary>ServerRequest against the server stand-in.</summary>
public class ServerTests {
	static JSONObject request(ServerRequest.eApi api, ref bool called) {
		JSONObject answer = null;
		bool done = false;
		ServerRequest sr = new GameObject("request").AddComponent<ServerRequest>();
		sr.ApiCallback = (a, json) => { answer = json; done = true; };
		sr.SetParam(api, new WWWForm());
		Assert.True(Runtime.RunUntil(() => done, 10));
		called = done;
		return answer;
	}

	[Fact]
	public void StartUpRequestGetsTheStartUpData() {
		TestGame.Fresh();
		bool called = false;
		JSONObject json = request(ServerRequest.eApi.start_up, ref called);
		Assert.Equal("0", json["status"].str);
		Assert.Equal("500", json["app"]["int_default_energy"].str);
		Assert.Equal(3, json["route"]["routes"].list.Count);
		Assert.Single(TestGame.Received("api/startup"));
		Assert.NotEmpty(TestGame.Received("api/startup")[0]["uid"]);
	}

	[Fact]
	public void StatusOfTheAnswerSetsMaintenanceOrForcedUpdate() {
		TestGame.Fresh();
		bool called = false;
		TestGame.Server.Mode = "maintenance";
		JSONObject json = request(ServerRequest.eApi.user_show, ref called);
		Assert.Equal("99", json["status"].str);
		Assert.True(GameDataManager.MaintenanceNow);
		Assert.NotNull(GameDataManager.MaintenanceInfo["message"].str);
		Assert.False(GameDataManager.ForcedUpdate);

		TestGame.Server.Mode = "forced_update";
		json = request(ServerRequest.eApi.user_show, ref called);
		Assert.Equal("4", json["status"].str);
		Assert.True(GameDataManager.ForcedUpdate);

		TestGame.Fresh();
		TestGame.Server.Mode = "error500";
		json = request(ServerRequest.eApi.user_show, ref called);
		Assert.True(called);
		Assert.Null(json);
		Assert.False(GameDataManager.MaintenanceNow || GameDataManager.ForcedUpdate);
	}
}
