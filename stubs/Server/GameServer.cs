// Stand-in for the game's server: answers the API paths of ServerRequest and serves the files of Server/data/www over HTTP (HttpListener).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Threading;

namespace StubServer {
	/// <summary>
	/// Local HTTP server with the game's API and resource files
	/// </summary>
	public class GameServer {
		#region Definitions
		/// <summary>
		/// Servers started, by url
		/// </summary>
		static readonly Dictionary<string, GameServer> s_pServers = new Dictionary<string, GameServer>();
		#endregion

		#region Members

		/// <summary>
		/// Shares not yet received (api/share/show count)
		/// </summary>
		public int PendingShares;

		/// <summary>
		/// Invites not yet received (api/invite/show count)
		/// </summary>
		public int PendingInvites;

		/// <summary>
		/// "" normal, "maintenance" status 99, "forced_update" status 4, "error500" HTTP 500 (API paths)
		/// </summary>
		public string Mode = string.Empty;

		/// <summary>
		/// Path and url-decoded form of every API request, in order (lock it to read while running)
		/// </summary>
		public List<KeyValuePair<string, Dictionary<string, string>>> Received = new List<KeyValuePair<string, Dictionary<string, string>>>();

		string m_pDataDir;
		HttpListener m_pListener;
		#endregion

		#region Start and stop

		/// <summary>
		/// Starts listening on url (the one already started there is returned)
		/// </summary>
		public static GameServer Start(string url) {
			lock (s_pServers) {
				GameServer server;
				if (s_pServers.TryGetValue(url, out server)) {
					return server;
				}
				server = new GameServer();
				server.m_pDataDir = Path.Combine(AppContext.BaseDirectory, "Server", "data");
				server.m_pListener = new HttpListener();
				server.m_pListener.Prefixes.Add(url);
				server.m_pListener.Start();
				Thread thread = new Thread(server.listen);
				thread.IsBackground = true;
				thread.Start();
				s_pServers.Add(url, server);
				return server;
			}
		}
		#endregion

		#region Requests

		/// <summary>
		/// Accepts requests until stopped
		/// </summary>
		void listen() {
			while (true) {
				HttpListenerContext context;
				try {
					context = m_pListener.GetContext();
				} catch (Exception) {
					return;
				}
				ThreadPool.QueueUserWorkItem(delegate { answer(context); });
			}
		}

		/// <summary>
		/// Answers one request: an API path, a www file, a www folder as .zip, else 404
		/// </summary>
		void answer(HttpListenerContext context) {
			HttpListenerResponse response = context.Response;
			try {
				string path = Uri.UnescapeDataString(context.Request.Url.AbsolutePath.TrimStart('/'));
				if (path.StartsWith("api/")) {
					answerApi(path, context.Request, response);
					return;
				}
				string file = Path.Combine(m_pDataDir, "www", path);
				if (File.Exists(file)) {
					write(response, 200, contentType(file), File.ReadAllBytes(file));
				} else if (file.EndsWith(".zip") && Directory.Exists(file.Substring(0, file.Length - 4))) {
					write(response, 200, "application/zip", zip(file.Substring(0, file.Length - 4)));
				} else {
					write(response, 404, "text/plain", Encoding.UTF8.GetBytes("not found: " + path));
				}
			} catch (Exception e) {
				Console.WriteLine("GameServer: " + e.Message);
				response.Abort();
			}
		}

		/// <summary>
		/// Records the form and answers the API path as the mode says
		/// </summary>
		void answerApi(string path, HttpListenerRequest request, HttpListenerResponse response) {
			string body;
			using (StreamReader reader = new StreamReader(request.InputStream, Encoding.UTF8)) {
				body = reader.ReadToEnd();
			}
			Dictionary<string, string> form = parseForm(body);
			lock (Received) {
				Received.Add(new KeyValuePair<string, Dictionary<string, string>>(path, form));
			}

			string timestamp = DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString();
			string mode = Mode;
			if (mode == "error500") {
				write(response, 500, "text/plain", Encoding.UTF8.GetBytes("500 Internal Server Error"));
				return;
			}
			if (mode == "maintenance") {
				writeJson(response, "{\"status\":\"99\",\"timestamp\":\"" + timestamp + "\",\"maintenance\":{\"message\":\"The server is under maintenance. Please come back later.\"}}");
				return;
			}

			string head = "{\"status\":\"" + (mode == "forced_update" ? "4" : "0") + "\",\"timestamp\":\"" + timestamp + "\"";
			switch (path) {
			case "api/startup":
				writeJson(response, join(head, File.ReadAllText(Path.Combine(m_pDataDir, "startup.json"))));
				break;
			case "api/message/get":
				writeJson(response, join(head, File.ReadAllText(Path.Combine(m_pDataDir, "message.json"))));
				break;
			case "api/share/show":
				writeJson(response, head + ",\"count\":" + PendingShares + "}");
				break;
			case "api/invite/show":
				writeJson(response, head + ",\"count\":" + PendingInvites + "}");
				break;
			case "api/share/received":
				PendingShares = 0;
				writeJson(response, head + "}");
				break;
			case "api/invite/received":
				PendingInvites = 0;
				writeJson(response, head + "}");
				break;
			case "api/pay/android":
				if (!isPaid(form)) {
					head = "{\"status\":\"error\",\"timestamp\":\"" + timestamp + "\"";
				}
				writeJson(response, head + "}");
				break;
			default:
				writeJson(response, head + "}");
				break;
			}
		}
		#endregion

		#region Helpers

		/// <summary>
		/// Whether the form's item_id is an item of the start-up data and its signedData the billing stand-in's record of a purchase of that item's product
		/// </summary>
		bool isPaid(Dictionary<string, string> form) {
			string itemId, signedData;
			if (!form.TryGetValue("item_id", out itemId) || !form.TryGetValue("signedData", out signedData)) {
				return false;
			}
			using (JsonDocument startup = JsonDocument.Parse(File.ReadAllText(Path.Combine(m_pDataDir, "startup.json")))) {
				foreach (JsonElement item in startup.RootElement.GetProperty("app").GetProperty("item").EnumerateArray()) {
					if (item.GetProperty("id").GetString() == itemId) {
						return Prime31.GoogleIAB.IsOwned(signedData, item.GetProperty("product_id").GetString());
					}
				}
			}
			return false;
		}

		/// <summary>
		/// The head's fields followed by the fields of a JSON object text
		/// </summary>
		static string join(string head, string json) {
			string rest = json.Trim().Substring(1).TrimStart();
			return rest.StartsWith("}") ? head + rest : head + "," + rest;
		}

		/// <summary>
		/// Url-encoded form fields (the last of a repeated name wins)
		/// </summary>
		static Dictionary<string, string> parseForm(string body) {
			Dictionary<string, string> form = new Dictionary<string, string>();
			foreach (string pair in body.Split('&', StringSplitOptions.RemoveEmptyEntries)) {
				int index = pair.IndexOf('=');
				string name = index == -1 ? pair : pair.Substring(0, index);
				string value = index == -1 ? string.Empty : pair.Substring(index + 1);
				form[WebUtility.UrlDecode(name)] = WebUtility.UrlDecode(value);
			}
			return form;
		}

		/// <summary>
		/// Zip of a folder, entries relative to it
		/// </summary>
		static byte[] zip(string dir) {
			using (MemoryStream ms = new MemoryStream()) {
				using (ZipArchive archive = new ZipArchive(ms, ZipArchiveMode.Create, true)) {
					foreach (string file in Directory.GetFiles(dir, "*", SearchOption.AllDirectories)) {
						string name = Path.GetRelativePath(dir, file).Replace(Path.DirectorySeparatorChar, '/');
						archive.CreateEntryFromFile(file, name);
					}
				}
				return ms.ToArray();
			}
		}

		/// <summary>
		/// Content type by file extension
		/// </summary>
		static string contentType(string file) {
			switch (Path.GetExtension(file)) {
			case ".png": return "image/png";
			case ".wav": return "audio/wav";
			case ".html": return "text/html; charset=utf-8";
			case ".json": return "application/json; charset=utf-8";
			default: return "application/octet-stream";
			}
		}

		/// <summary>
		/// Writes a JSON answer
		/// </summary>
		static void writeJson(HttpListenerResponse response, string json) {
			write(response, 200, "application/json; charset=utf-8", Encoding.UTF8.GetBytes(json));
		}

		/// <summary>
		/// Writes the answer and closes it
		/// </summary>
		static void write(HttpListenerResponse response, int status, string type, byte[] data) {
			response.StatusCode = status;
			response.ContentType = type;
			response.ContentLength64 = data.Length;
			response.OutputStream.Write(data, 0, data.Length);
			response.Close();
		}
		#endregion
	}
}
