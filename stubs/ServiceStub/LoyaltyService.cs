// Stand-in for the loyalty and remote-payment service that the Ixvania plug-in talks to (REST and
// a JSON-RPC websocket), and for the POS back office's OLAP report API. It works from its JSON
// data file (staff, clients, OLAP login, sales rows), keeps its state in memory and prints each
// request it gets. Not the service's code: written from the plug-in's calls.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WebSocketSharp;
using WebSocketSharp.Server;

namespace ServiceStub
{
	public class Staff
	{
		public string Login { get; set; }
		public string Password { get; set; }
		public int CompanyId { get; set; }
		public int StuffId { get; set; }
	}

	public class Client
	{
		public string ClientId { get; set; }
		public string Phone { get; set; }
		public string Card { get; set; }
		public string QrKey { get; set; }
		public decimal Bonus { get; set; }
		public decimal MaxPercent { get; set; }
		public decimal CashbackPercent { get; set; }
	}

	public class ServiceData
	{
		public List<Staff> Staff { get; set; } = new List<Staff>();
		public List<Client> Clients { get; set; } = new List<Client>();
		public Staff Olap { get; set; }
		/// <summary>Sales report rows: report field name to value; "OpenDate.Typed" is the row's date (yyyy-MM-dd).</summary>
		public List<JObject> Sales { get; set; } = new List<JObject>();
	}

	public class LoyaltyService : IDisposable
	{
		private readonly HttpServer _server;
		private readonly ConcurrentDictionary<string, Staff> _accessTokens = new ConcurrentDictionary<string, Staff>();
		private readonly ConcurrentDictionary<string, Staff> _refreshTokens = new ConcurrentDictionary<string, Staff>();
		private readonly ConcurrentDictionary<string, bool> _olapKeys = new ConcurrentDictionary<string, bool>();
		private readonly ConcurrentDictionary<string, BlockingCollection<JObject>> _pendingCalls = new ConcurrentDictionary<string, BlockingCollection<JObject>>();
		private readonly string _socketPath;

		public ServiceData Data { get; }

		/// <summary>How long a back office logout takes: a slow server.</summary>
		public TimeSpan LogoutDelay { get; set; }

		/// <summary>Every request as "METHOD path body", websocket texts as "WS text".</summary>
		public List<string> Received { get; } = new List<string>();

		public LoyaltyService(ServiceData data, int port, string socketPath)
		{
			Data = data;
			_socketPath = socketPath;
			_server = new HttpServer(IPAddress.Loopback, port);
			_server.Log.Output = (d, f) => { };
			_server.OnGet += (s, e) => Handle(e.Request, e.Response, "GET");
			_server.OnPost += (s, e) => Handle(e.Request, e.Response, "POST");
			_server.AddWebSocketService<PluginSocket>(socketPath, socket => socket.Service = this);
			_server.Start();
		}

		public static ServiceData Load(string path) => JsonConvert.DeserializeObject<ServiceData>(File.ReadAllText(path));

		private void Record(string line)
		{
			lock (Received)
				Received.Add(line);
			Console.WriteLine("[service] " + line);
		}

		private void Handle(WebSocketSharp.Net.HttpListenerRequest request, WebSocketSharp.Net.HttpListenerResponse response, string method)
		{
			string body;
			using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
				body = reader.ReadToEnd();
			var path = request.Url.AbsolutePath;
			Record(method + " " + request.Url.PathAndQuery + " " + body);
			int status;
			string reply;
			try
			{
				(status, reply) = Route(method, path, request.QueryString, request.Headers["Authorization"], body);
			}
			catch (Exception e) when (e is JsonException || e is FormatException)
			{
				(status, reply) = (400, Message("bad request: " + e.Message));
			}
			response.StatusCode = status;
			response.ContentType = "application/json";
			response.KeepAlive = false;
			var bytes = Encoding.UTF8.GetBytes(reply);
			response.ContentLength64 = bytes.Length;
			response.OutputStream.Write(bytes, 0, bytes.Length);
			response.Close();
		}

		private static string Message(string text) => new JObject { ["message"] = text }.ToString(Formatting.None);

		private (int, string) Route(string method, string path, System.Collections.Specialized.NameValueCollection query, string authorization, string body)
		{
			if (path.StartsWith("/resto/api/"))
				return BackOffice(path, query, body);
			if (method == "POST" && path == "/auth/login/stuff")
			{
				var login = JObject.Parse(body);
				var staff = Data.Staff.FirstOrDefault(s => s.Login == (string)login["login"] && s.Password == (string)login["password"]);
				return staff == null ? (401, Message("wrong login or password")) : (200, IssueTokens(staff));
			}
			if (method == "POST" && path == "/auth/refresh")
			{
				var token = (string)JObject.Parse(body)["RefreshToken"];
				return token != null && _refreshTokens.TryRemove(token, out var staff) ? (200, IssueTokens(staff)) : (401, Message("wrong refresh token"));
			}
			if (!path.StartsWith("/api/"))
				return (404, Message("not found"));
			if (authorization == null || !authorization.StartsWith("Bearer ") || !_accessTokens.ContainsKey(authorization.Substring(7)))
				return (401, Message("unauthorized"));

			if (method == "GET" && path == "/api/v1/clients/single")
			{
				var value = query["search_value"];
				return ClientReply(Data.Clients.FirstOrDefault(c => c.Phone == value || c.Card == value));
			}
			if (method == "POST" && path == "/api/v1/transactions/processScan")
			{
				var key = (string)JObject.Parse(body)["key"];
				return ClientReply(Data.Clients.FirstOrDefault(c => c.QrKey == key));
			}
			if (method == "POST" && path == "/api/v1/transactions/")
				return Transaction(JObject.Parse(body));
			if (method == "POST" && path.StartsWith("/api/v1/ixvania/"))
			{
				JToken.Parse(body);
				return (200, Message("ok"));
			}
			return (404, Message("not found"));
		}

		private string IssueTokens(Staff staff)
		{
			var access = Guid.NewGuid().ToString("N");
			var refresh = Guid.NewGuid().ToString("N");
			_accessTokens[access] = staff;
			_refreshTokens[refresh] = staff;
			return new JObject
			{
				["data"] = new JObject
				{
					["access_token"] = access,
					["refresh_token"] = refresh,
					["company_id"] = staff.CompanyId,
					["stuff_id"] = staff.StuffId
				}
			}.ToString(Formatting.None);
		}

		private static (int, string) ClientReply(Client client)
		{
			if (client == null)
				return (404, Message("client not found"));
			return (200, new JObject
			{
				["message"] = "ok",
				["data"] = new JObject { ["client_id"] = client.ClientId, ["bonus"] = client.Bonus, ["max_percent"] = client.MaxPercent }
			}.ToString(Formatting.None));
		}

		/// <summary>Takes payed_bonus off the balance and adds the cashback on sum_check.</summary>
		private (int, string) Transaction(JObject balance)
		{
			lock (Data)
			{
				var client = Data.Clients.FirstOrDefault(c => c.ClientId == (string)balance["client_id"]);
				if (client == null)
					return (404, Message("client not found"));
				var payed = (decimal)balance["payed_bonus"];
				if (payed > client.Bonus)
					return (400, Message("not enough bonus: " + client.Bonus));
				client.Bonus = client.Bonus - payed + Math.Round((decimal)balance["sum_check"] * client.CashbackPercent / 100, 2);
				return ClientReply(client);
			}
		}

		private (int, string) BackOffice(string path, System.Collections.Specialized.NameValueCollection query, string body)
		{
			if (path == "/resto/api/auth")
			{
				if (query["login"] != Data.Olap.Login || query["pass"] != Sha1(Data.Olap.Password))
					return (401, "wrong login or password");
				var key = Guid.NewGuid().ToString();
				_olapKeys[key] = true;
				return (200, key);
			}
			var keyGiven = query["key"];
			if (keyGiven == null || !_olapKeys.ContainsKey(keyGiven))
				return (401, "wrong key");
			if (path == "/resto/api/logout")
			{
				Thread.Sleep(LogoutDelay);
				_olapKeys.TryRemove(keyGiven, out _);
				return (200, "");
			}
			if (path == "/resto/api/v2/reports/olap")
				return (200, new JObject { ["data"] = Report(JObject.Parse(body)) }.ToString(Formatting.None));
			return (404, "not found");
		}

		private static string Sha1(string text)
		{
			using (var sha1 = SHA1.Create())
				return string.Concat(sha1.ComputeHash(Encoding.UTF8.GetBytes(text)).Select(b => b.ToString("x2")));
		}

		/// <summary>The sales rows inside the date filter, grouped by the row fields, with the aggregate fields summed.</summary>
		private JArray Report(JObject request)
		{
			// The report reads only groupByRowFields, aggregateFields and the from and to dates of
			// OpenDate.Typed. It ignores reportType, groupByColFields, filterType, periodType,
			// includeLow and includeHigh, and always includes both end dates. The back office OLAP
			// API applies all of these fields, so a request that depends on any of them gets
			// different rows from the real server.
			var groupBy = request["groupByRowFields"].Select(f => (string)f).ToList();
			var aggregate = request["aggregateFields"].Select(f => (string)f).ToList();
			var filter = request["filters"]?["OpenDate.Typed"];
			var from = (string)filter?["from"];
			var to = (string)filter?["to"];
			var rows = Data.Sales.Where(row =>
			{
				var date = (string)row["OpenDate.Typed"];
				return (from == null || string.CompareOrdinal(date, from) >= 0) && (to == null || string.CompareOrdinal(date, to) <= 0);
			});
			var result = new JArray();
			foreach (var group in rows.GroupBy(row => string.Join("\u0001", groupBy.Select(f => row[f]?.ToString(Formatting.None) ?? "null"))))
			{
				var line = new JObject();
				foreach (var field in groupBy)
					line[field] = group.First()[field]?.DeepClone() ?? JValue.CreateNull();
				foreach (var field in aggregate)
					line[field] = group.Sum(row => (decimal?)row[field] ?? 0);
				result.Add(line);
			}
			return result;
		}

		/// <summary>Sends a JSON-RPC request to the connected plug-in and waits for its reply (null on time-out).</summary>
		public JObject Call(string method, JToken parameters, TimeSpan timeout)
		{
			var id = Guid.NewGuid().ToString();
			var replies = new BlockingCollection<JObject>();
			_pendingCalls[id] = replies;
			try
			{
				var request = new JObject { ["jsonrpc"] = "2.0", ["method"] = method, ["params"] = parameters, ["id"] = id }.ToString(Formatting.None);
				// A plug-in's session is taken a moment after its handshake; sent before that, the request reaches no one.
				var sessions = _server.WebSocketServices[_socketPath].Sessions;
				var until = DateTime.Now + timeout;
				while (!sessions.ActiveIDs.Any() && DateTime.Now < until)
					Thread.Sleep(50);
				Console.WriteLine("[service] WS send " + request);
				sessions.Broadcast(request);
				return replies.TryTake(out var reply, until > DateTime.Now ? until - DateTime.Now : TimeSpan.Zero) ? reply : null;
			}
			finally
			{
				_pendingCalls.TryRemove(id, out _);
			}
		}

		private void OnSocketText(string text)
		{
			Record("WS " + text);
			var message = JObject.Parse(text);
			if (message["method"] == null && _pendingCalls.TryGetValue((string)message["id"] ?? "", out var replies))
				replies.Add(message);
		}

		public void Dispose() => _server.Stop();

		private class PluginSocket : WebSocketBehavior
		{
			public LoyaltyService Service { get; set; }

			protected override void OnMessage(MessageEventArgs e)
			{
				try
				{
					Service.OnSocketText(e.Data);
				}
				catch (JsonException ex)
				{
					Console.WriteLine("[service] WS bad text: " + ex.Message);
				}
			}
		}
	}
}
