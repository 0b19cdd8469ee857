using System;
using System.IO;
using System.Linq;
using LormeDor.Plugins.Front.Ixvania;
using LormeDor.Plugins.Front.Ixvania.Properties;
using LormeDor.Plugins.Front.Ixvania.SendingRequests.DTOs;
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.StandIn;
using Xunit;

namespace Ixvania.Tests
{
	public class DeliveryTests
	{
		/// <summary>
		/// One line of the second product at 520 a portion, so the order's sum is 520 × portions.
		/// </summary>
		private static DeliveryOrder NewDelivery(Pos pos, string phone, int portions)
		{
			var order = new DeliveryOrder { Phone = phone };
			order.Items.Add(new OrderItem { Product = pos.Products[1], Price = 520, Amount = portions });
			return (DeliveryOrder)pos.AddOrder(order);
		}

		[Fact]
		public void DeliveryClientGetsBonusPaymentAndTransactionAndClosedDeliveryIsReported()
		{
			TestHost.SignIn();
			var pos = TestHost.NewPos(deliveryPay: true);
			TestHost.Client("client-1").Bonus = 500;
			// Received is shared by every test, so only entries after this count are looked at.
			var start = TestHost.Service.Received.Count;
			using (new IxvaniaPlugin())
			{
				var order = NewDelivery(pos, "79990000001", 2);
				Assert.Contains("notification: " + Resources.ClientFinded, pos.Messages);

				// Opening the payment screen adds the bonus payment; the tuple's other parts stay
				// null.
				PluginContext.Notifications.NavigatingToPaymentScreen.OnNext((order, null, pos, null, null));
				var bonus = Assert.Single(order.Payments);
				Assert.Equal(AppSettings.Default.DefaultPaymentTypeId, bonus.Type.Id);
				// 312 of the 1040 order (2 × 520), which is 30 percent of it; the balance of 500
				// is larger, so the balance is not what limits the payment here.
				Assert.Equal(312m, bonus.Sum);

				PluginContext.Notifications.BeforeDoCheque.OnNext((order, pos, null));
				Assert.Equal(500m - 312m + 36.4m, TestHost.Client("client-1").Bonus);

				pos.SetStatus(order, OrderStatus.Closed);
				var received = TestHost.ReceivedSince(start, "POST /api/v1/ixvania/deliveryPay");
				// The body shows the bonus paid taken off the order's sum to give sum_check.
				Assert.Contains("POST /api/v1/transactions/ {\"client_id\":\"client-1\",\"crm_id\":\"11\",\"sum_order\":1040.0,\"sum_check\":728.0,\"payed_bonus\":312.0}", received);
				Assert.Contains($"POST /api/v1/ixvania/deliveryPay {{\"key\":\"test-key\",\"order_id\":\"{order.Id}\",\"phone\":\"79990000001\"}}", received);
			}
		}

		[Fact]
		public void UnknownPhoneIsWarnedAndRefusedTransactionLeavesTheBalance()
		{
			TestHost.SignIn();
			var pos = TestHost.NewPos();
			var client = TestHost.Client("client-2");
			client.Bonus = 80;
			using (new IxvaniaPlugin())
			{
				// The service out of reach: the lookup fails, and later deliveries are still handled.
				var url = AppSettings.Default.UrlForRequest;
				AppSettings.Default.UrlForRequest = "http://127.0.0.1:1";
				try
				{
					NewDelivery(pos, "79990000002", 1);
				}
				finally
				{
					AppSettings.Default.UrlForRequest = url;
				}

				var unknown = NewDelivery(pos, "70000000000", 1);
				Assert.Equal("warning: " + Resources.ClientNotFound, pos.Messages.Last());
				PluginContext.Notifications.NavigatingToPaymentScreen.OnNext((unknown, null, pos, null, null));
				// No client was found, so no bonus payment is added.
				Assert.Empty(unknown.Payments);

				var order = NewDelivery(pos, "79990000002", 1);
				PluginContext.Notifications.NavigatingToPaymentScreen.OnNext((order, null, pos, null, null));
				// One portion is 520, so the whole balance of 80 fits and is paid.
				Assert.Equal(80m, order.Payments.Single().Sum);
				client.Bonus = 10;
				PluginContext.Notifications.BeforeDoCheque.OnNext((order, pos, null));
				Assert.Equal(10m, client.Bonus);
			}
		}

		[Fact]
		public void TokensOlderThanAnHourAreRefreshedFirstButNeverForLogin()
		{
			TestHost.SignIn();
			TestHost.NewPos();
			var path = Path.Combine(TestHost.DataFolder, "authData.json");
			var tokens = File.ReadAllText(path);
			// Just over the hour after which stored tokens count as old.
			File.SetLastWriteTime(path, DateTime.Now.AddMinutes(-61));
			var start = TestHost.Service.Received.Count;

			HttpClientIxvania.SendRequest("POST", "/auth/login/stuff", new UserData { login = "cashier", password = "1234" }, "Auth");
			// The login call itself neither refreshes first nor rewrites the stored tokens.
			Assert.Equal(tokens, File.ReadAllText(path));

			Assert.True(HttpClientIxvania.SendRequest("GET", "/api/v1/clients/single?search_value=5000100020003000", null, "Get").IsSuccessStatusCode);
			var received = TestHost.ReceivedSince(start, "GET");
			// The order the service got them in: the refresh goes ahead of the client lookup.
			Assert.StartsWith("POST /auth/login/stuff", received[0]);
			Assert.StartsWith("POST /auth/refresh", received[1]);
			Assert.StartsWith("GET /api/v1/clients/single", received[2]);
			Assert.NotEqual(tokens, File.ReadAllText(path));
			Assert.True(File.GetLastWriteTime(path) > DateTime.Now.AddMinutes(-1));

			// A refresh token the service no longer knows: its error reply leaves the stored tokens.
			File.WriteAllText(path, tokens);
			File.SetLastWriteTime(path, DateTime.Now.AddMinutes(-61));
			Assert.True(HttpClientIxvania.SendRequest("GET", "/api/v1/clients/single?search_value=5000100020003000", null, "Get").IsSuccessStatusCode);
			Assert.Equal(tokens, File.ReadAllText(path));
		}
	}
}
