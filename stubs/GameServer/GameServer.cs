// Stand-in for the game's HTTP game server (d.php): games in memory, form POSTs in, JSON out.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;

public class GameServer {
	const string KodeChars = "ABCDEFGHKLMNPQRSTUVWXYZ23456789"; // no O 0 I J 1
	static readonly DateTime Epoch = new DateTime(2000, 1, 1, 0, 0, 0, DateTimeKind.Utc);
	static readonly JsonSerializerOptions JsonOpts = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

	class Game {
		public List<string> Players = new List<string>();
		public Dictionary<string, JsonNode> Data = new Dictionary<string, JsonNode>();
	}

	readonly object gate = new object();
	readonly Dictionary<string, Game> games = new Dictionary<string, Game>();
	readonly List<string> komments = new List<string>();
	readonly Random rnd = new Random();
	HttpListener listener;

	public int Port { get; private set; }
	public string Url { get { return "http://127.0.0.1:" + Port + "/d.php"; } }

	public GameServer(int port) {
		Port = port;
	}

	public string[] Komments {
		get { lock (gate) { return komments.ToArray(); } }
	}

	public void Start() {
		listener = new HttpListener();
		listener.Prefixes.Add("http://127.0.0.1:" + Port + "/");
		listener.Start();
		new Thread(listen) { IsBackground = true, Name = "GameServer" }.Start();
	}

	public void Stop() {
		if (listener != null) {
			listener.Close();
			listener = null;
		}
	}

	static void Main(string[] args) {
		GameServer server = new GameServer(args.Length > 0 ? int.Parse(args[0]) : 8040);
		server.Start();
		Console.WriteLine("GameServer listening on " + server.Url);
		Thread.Sleep(Timeout.Infinite);
	}

	void listen() {
		HttpListener l = listener;
		while (l.IsListening) {
			HttpListenerContext ctx;
			try {
				ctx = l.GetContext();
			} catch {
				return; // stopped
			}
			ThreadPool.QueueUserWorkItem(_ => serve(ctx));
		}
	}

	void serve(HttpListenerContext ctx) {
		string answer, type = "application/json";
		try {
			if (ctx.Request.Url.AbsolutePath != "/d.php") {
				ctx.Response.StatusCode = 404;
				answer = error("not found: " + ctx.Request.Url.AbsolutePath);
			} else {
				string body;
				using (StreamReader r = new StreamReader(ctx.Request.InputStream, Encoding.UTF8)) {
					body = r.ReadToEnd();
				}
				answer = Handle(parseForm(body));
				if (answer == "ok") {
					type = "text/plain";
				}
			}
		} catch (Exception e) {
			answer = error("server: " + e.Message);
		}
		try {
			byte[] bytes = Encoding.UTF8.GetBytes(answer);
			ctx.Response.ContentType = type + "; charset=utf-8";
			ctx.Response.ContentLength64 = bytes.Length;
			ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
			ctx.Response.Close();
		} catch {
			// the client went away
		}
	}

	static Dictionary<string, string> parseForm(string body) {
		Dictionary<string, string> form = new Dictionary<string, string>();
		foreach (string pair in body.Split('&')) {
			if (pair.Length == 0) {
				continue;
			}
			int eq = pair.IndexOf('=');
			string key = WebUtility.UrlDecode(eq < 0 ? pair : pair.Substring(0, eq));
			form[key] = eq < 0 ? string.Empty : WebUtility.UrlDecode(pair.Substring(eq + 1));
		}
		return form;
	}

	// Answers one request, given its form fields.
	public string Handle(Dictionary<string, string> form) {
		string value;
		lock (gate) {
			if (form.TryGetValue("new", out value)) {
				return newGame(value);
			}
			if (form.TryGetValue("j", out value)) {
				return join(value);
			}
			if (form.TryGetValue("txt", out value)) {
				komments.Add(value);
				Console.WriteLine("komment: " + value);
				return "ok";
			}
			if (form.TryGetValue("id", out value)) {
				return sync(value, form);
			}
		}
		return error("unknown request");
	}

	string newGame(string opts) {
		JsonNode o;
		try {
			o = JsonNode.Parse(opts);
		} catch (JsonException) {
			return error("bad options: " + opts);
		}
		string kode;
		do {
			kode = string.Empty;
			for (int i = 0; i < 4; i++) {
				kode += KodeChars[rnd.Next(KodeChars.Length)];
			}
		} while (games.ContainsKey(kode));

		Game g = new Game();
		g.Data["O"] = o;
		string pid = freePid(g);
		g.Players.Add(pid);
		games[kode] = g;
		Console.WriteLine("new game " + kode + " hosted by " + pid);

		JsonObject ans = answer(g);
		ans["kode"] = kode;
		return ans.ToJsonString(JsonOpts);
	}

	string join(string kode) {
		Game g;
		if (!games.TryGetValue(kode, out g)) {
			return error("No game with kode " + kode);
		}
		string pid = freePid(g);
		g.Players.Add(pid);
		Console.WriteLine(kode + ": " + pid + " joined");

		JsonObject ans = answer(g);
		foreach (KeyValuePair<string, JsonNode> kv in g.Data) {
			ans[kv.Key] = kv.Value == null ? null : kv.Value.DeepClone();
		}
		return ans.ToJsonString(JsonOpts);
	}

	string sync(string id, Dictionary<string, string> form) {
		string kode;
		Game g;
		form.TryGetValue("k", out kode);
		if (kode == null || !games.TryGetValue(kode, out g)) {
			return error("REJECT unknown kode " + kode);
		}
		int comma = id.IndexOf(',');
		string pid = comma < 0 ? id : id.Substring(0, comma);
		int ix = g.Players.IndexOf(pid);
		if (ix < 0) {
			return error("REJECT unknown player " + pid);
		}

		// parse every dataset before changing anything
		Dictionary<string, JsonNode> sent = new Dictionary<string, JsonNode>();
		foreach (KeyValuePair<string, string> kv in form) {
			if (kv.Key == "id" || kv.Key == "k" || kv.Key == "dst" || kv.Key == "P") {
				continue;
			}
			try {
				sent[kv.Key] = JsonNode.Parse(kv.Value);
			} catch (JsonException) {
				return error("bad dataset " + kv.Key + ": " + kv.Value);
			}
		}

		if (comma >= 0) {
			string rest = id.Substring(comma + 1);
			if (rest.Length == 0) {
				g.Players.RemoveAt(ix);
				Console.WriteLine(kode + ": " + pid + " quit");
			} else if (rest[0] == ',') {
				if (g.Players.Remove(rest.Substring(1))) {
					Console.WriteLine(kode + ": " + pid + " booted " + rest.Substring(1));
				}
			} else if (!g.Players.Contains(rest)) {
				g.Players[ix] = rest;
				Console.WriteLine(kode + ": " + pid + " is now " + rest);
			}
		}

		foreach (KeyValuePair<string, JsonNode> kv in sent) {
			g.Data[kv.Key] = kv.Value;
		}

		JsonObject ans = answer(g);
		string dst;
		if (form.TryGetValue("dst", out dst)) {
			foreach (string key in dst.Split(',')) {
				JsonNode node;
				if (key != "P" && g.Data.TryGetValue(key, out node)) {
					ans[key] = node == null ? null : node.DeepClone();
				}
			}
		}
		if (g.Players.Count == 0) {
			games.Remove(kode);
			Console.WriteLine("game " + kode + " ended");
		}
		return ans.ToJsonString(JsonOpts);
	}

	// "Player" + the lowest number no player of this game has.
	static string freePid(Game g) {
		int n = 1;
		while (g.Players.Contains("Player" + n)) {
			n++;
		}
		return "Player" + n;
	}

	static long now() {
		return (long)Math.Round((DateTime.UtcNow - Epoch).TotalMilliseconds);
	}

	// The part of every game answer: t_s and the player list.
	static JsonObject answer(Game g) {
		JsonArray pids = new JsonArray();
		foreach (string p in g.Players) {
			pids.Add(p);
		}
		JsonObject ans = new JsonObject();
		ans["t_s"] = now();
		ans["P"] = new JsonObject { [" "] = pids };
		return ans;
	}

	static string error(string msg) {
		JsonObject ans = new JsonObject();
		ans["error"] = msg;
		ans["t_s"] = now();
		return ans.ToJsonString(JsonOpts);
	}
}
