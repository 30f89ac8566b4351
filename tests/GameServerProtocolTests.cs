using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text.Json;
using Xunit;

// The protocol rules of the stand-in game server that the jobs rest on, checked over HTTP.
public class GameServerProtocolTests : IDisposable {
	readonly GameServer server;
	readonly HttpClient http = new HttpClient();

	public GameServerProtocolTests() {
		server = TestGame.Server;
	}

	public void Dispose() {
		http.Dispose();
	}

	JsonElement post(params string[] fields) {
		List<KeyValuePair<string, string>> form = new List<KeyValuePair<string, string>>();
		// Arguments alternate between field name and value, so the count must be even.
		for (int i = 0; i < fields.Length; i += 2) {
			form.Add(new KeyValuePair<string, string>(fields[i], fields[i + 1]));
		}
		HttpResponseMessage resp = http.PostAsync(server.Url, new FormUrlEncodedContent(form)).Result;
		Assert.Equal(HttpStatusCode.OK, resp.StatusCode);
		return JsonDocument.Parse(resp.Content.ReadAsStringAsync().Result).RootElement;
	}

	// A sync that must succeed: P comes back every time, whatever was requested.
	JsonElement sync(string kode, string id, params string[] fields) {
		List<string> all = new List<string> { "id", id, "k", kode };
		all.AddRange(fields);
		JsonElement ans = post(all.ToArray());
		// The full answer is the failure message, so a failed assertion shows what the server
		// said.
		Assert.False(ans.TryGetProperty("error", out _), ans.ToString());
		Assert.True(ans.GetProperty("t_s").GetInt64() > 0);
		return ans;
	}

	static string players(JsonElement ans) {
		List<string> pids = new List<string>();
		foreach (JsonProperty p in ans.GetProperty("P").EnumerateObject()) {
			foreach (JsonElement pid in p.Value.EnumerateArray()) {
				pids.Add(pid.GetString());
			}
			break; // the game reads the first entry
		}
		return string.Join(",", pids);
	}

	// Host plus two joiners: Player1, Player2, Player3.
	string newGame() {
		// "new" makes the host Player1, and each "j" adds the next free PlayerN name.
		string kode = post("new", "{\"RC\":2,\"TO\":30,\"ST\":1,\"DM\":1,\"KP\":\"a:b@@c:d\"}").GetProperty("kode").GetString();
		post("j", kode);
		Assert.Equal("Player1,Player2,Player3", players(post("j", kode)));
		return kode;
	}

	[Fact]
	public void RenameToATakenNameIsRefusedAndAFreeOneKeepsThePlace() {
		string kode = newGame();
		// An id of "old,new" asks for a rename. Renaming Player2 to the taken Player3 leaves the
		// list unchanged, while the free name Bob takes Player2's place. A later joiner then gets
		// the freed name Player2.
		Assert.Equal("Player1,Player2,Player3", players(sync(kode, "Player2,Player3", "dst", "S")));
		Assert.Equal("Player1,Bob,Player3", players(sync(kode, "Player2,Bob")));
		Assert.Equal("Player1,Bob,Player3", players(sync(kode, "Bob", "dst", "O")));
		Assert.Equal("Player1,Bob,Player3,Player2", players(post("j", kode)));
	}

	[Fact]
	public void BootAndQuitRemoveThePlayerWhoIsThenRejected() {
		string kode = newGame();
		// "Player1,,Player2" has the host boot Player2; "Player3," is Player3 quitting. From then
		// on, either one gets REJECT, and so does an unknown kode.
		Assert.Equal("Player1,Player3", players(sync(kode, "Player1,,Player2")));
		Assert.StartsWith("REJECT", post("id", "Player2", "k", kode, "dst", "S").GetProperty("error").GetString());
		Assert.Equal("Player1", players(sync(kode, "Player3,")));
		Assert.StartsWith("REJECT", post("id", "Player3", "k", kode).GetProperty("error").GetString());
		Assert.StartsWith("REJECT", post("id", "Player1", "k", "ZZZZ").GetProperty("error").GetString());
	}

	[Fact]
	public void PostedDatasetsReplaceTheStoredOnesSoEmptyClearsAChannel() {
		string kode = newGame();
		sync(kode, "Player2", "M1", "{\"pid\":\"Player2\",\"ix\":1,\"d\":{\"m\":\"hi\"}}");
		JsonElement ans = sync(kode, "Player1", "S", "{\"TS\":1}", "dst", "M1,S,D");
		Assert.Equal("hi", ans.GetProperty("M1").GetProperty("d").GetProperty("m").GetString());
		// D was never posted, so it is left out of the answer, not sent empty.
		Assert.False(ans.TryGetProperty("D", out _));
		// Posting "{}" replaces M1 outright, and every later reader sees the cleared channel.
		ans = sync(kode, "Player1", "M1", "{}", "dst", "M1,S");
		Assert.Equal("{}", ans.GetProperty("M1").GetRawText());
		Assert.Equal("{\"TS\":1}", sync(kode, "Player3", "dst", "M1,S").GetProperty("S").GetRawText());
		Assert.Equal("{}", sync(kode, "Player3", "dst", "M1").GetProperty("M1").GetRawText());
	}
}
