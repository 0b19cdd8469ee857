using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using LormeDor.Plugins.Front.Ixvania;
using LormeDor.Plugins.Front.Ixvania.Properties;
using LormeDor.Plugins.Front.Ixvania.SendingRequests.DTOs;
using LormeDor.Plugins.Front.Ixvania.WPFs.InputLogPas.DTOs;
using Newtonsoft.Json;
using Resto.Front.Api;
using Resto.Front.Api.StandIn;
using ServiceStub;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Ixvania.Tests
{
	/// <summary>
	/// What the host does before it loads the plug-in: one data folder, settings on 127.0.0.1, and the
	/// service stand-in running in-process with the data of its data file.
	/// </summary>
	internal static class TestHost
	{
		public static readonly string DataFolder = Path.Combine(Path.GetTempPath(), "ixvania-tests-" + Guid.NewGuid().ToString("N"));
		public static readonly LoyaltyService Service;

		static TestHost()
		{
			Directory.CreateDirectory(DataFolder);
			var listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			var port = ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();
			Service = new LoyaltyService(LoyaltyService.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "service.json")), port, "/ixvania/socket/");
			PluginContext.Log = new Log();
			PluginContext.Integration = new Integration { DataStorageDirectoryPath = DataFolder };
			AppSettings.Default.UrlForRequest = $"http://127.0.0.1:{port}";
			AppSettings.Default.QrUrl = "http://127.0.0.1/pay";
			AppSettings.Default.CompanyBranchId = "branch-1";
			AppSettings.Default.Key = "test-key";
			AppSettings.Default.TimeWebSoketSecond = 1;
			AppSettings.Default.DaysForSearch = 36500;
		}

		public static string SocketUrl => AppSettings.Default.UrlForRequest.Replace("http:", "ws:") + "/ixvania/socket/";

		/// <summary>
		/// A new POS from the example host's data file, with new host events; the given features on.
		/// </summary>
		public static Pos NewPos(bool webSocket = false, bool printQr = false, bool history = false, bool deliveryPay = false)
		{
			AppSettings.Default.Url = SocketUrl;
			AppSettings.Default.EnebleWS = webSocket;
			AppSettings.Default.EneblePrintQrBill = printQr;
			AppSettings.Default.EnebleHistory = history;
			AppSettings.Default.EnebleDeliveryPay = deliveryPay;
			var pos = Pos.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "pos.json"));
			PluginContext.Operations = pos;
			PluginContext.Notifications = new Notifications();
			return pos;
		}

		/// <summary>
		/// Signs in as the sign-in window does and saves the tokens to authData.json.
		/// </summary>
		public static void SignIn()
		{
			var response = HttpClientIxvania.SendRequest("POST", "/auth/login/stuff", new UserData { login = "cashier", password = "1234" }, "Auth");
			File.WriteAllText(Path.Combine(DataFolder, "authData.json"),
				JsonConvert.SerializeObject(JsonConvert.DeserializeObject<TokenDTO>(response.Content.ReadAsStringAsync().Result).Data));
		}

		public static ServiceStub.Client Client(string id) => Service.Data.Clients.Find(c => c.ClientId == id);

		/// <summary>
		/// A new hall order on table 1 with the given number of the first product (350 each).
		/// </summary>
		public static Order HallOrder(Pos pos, int portions)
		{
			var order = new Order();
			order.Tables.Add(pos.Sections[0].Tables[0]);
			order.Items.Add(new OrderItem { Product = pos.Products[0], Price = 350, Amount = portions });
			return pos.AddOrder(order);
		}

		/// <summary>
		/// The requests the service got since the given count, waiting up to 10 s for one that starts so.
		/// </summary>
		public static List<string> ReceivedSince(int count, string awaited)
		{
			for (var i = 0; i < 100; i++)
			{
				lock (Service.Received)
				{
					var since = Service.Received.Skip(count).ToList();
					if (since.Any(r => r.StartsWith(awaited)))
						return since;
				}
				Thread.Sleep(100);
			}
			throw new TimeoutException(awaited);
		}
	}
}
