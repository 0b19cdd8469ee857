/*
 * Checks that starting the plugin posts its payment type to the service. It also checks that the
 * SetInfo button sends users, products, active tables and orders as four POSTs in that order, and
 * then sends halls and tables over the web socket. Each step reads only what the fake service
 * received after a saved count, so earlier traffic in the shared log can't satisfy the asserts.
 */
using System.Linq;
using LormeDor.Plugins.Front.Ixvania;
using Resto.Front.Api.StandIn;
using Xunit;

namespace Ixvania.Tests
{
	public class SetInfoTests
	{
		[Fact]
		public void StartSendsPaymentTypesAndSetInfoSendsEachListInOrder()
		{
			TestHost.SignIn();
			var pos = TestHost.NewPos(webSocket: true);
			// The count is taken before the plugin starts, so the payment-type POST sent at
			// start-up falls after it.
			var start = TestHost.Service.Received.Count;
			using (new IxvaniaPlugin())
			{
				Assert.Contains(TestHost.ReceivedSince(start, "POST /api/v1/ixvania/payments"), r => r.StartsWith("POST /api/v1/ixvania/payments")
					&& r.Contains("{\"guid\":\"72c2277f-8e38-4a4a-ab5c-a8b6bed1c89d\",\"name\":\"Бонусы Ixvania\",\"kind\":\"External\"}"));
				var order = TestHost.HallOrder(pos, 3);
				// The count moves past the start-up traffic, so only SetInfo's messages are
				// checked below.
				start = TestHost.Service.Received.Count;

				pos.Buttons.Single(b => b.Caption == "SetInfo").Handler((new ConsoleViewManager(), pos.Printer));

				var received = TestHost.ReceivedSince(start, "POST /api/v1/ixvania/orders");
				var posts = received.Where(r => r.StartsWith("POST")).ToList();
				// Split(' ')[1] is the path, and Substring(16) drops "/api/v1/ixvania/", which is
				// 16 characters. So "/api/v1/ixvania/users" gives "users".
				Assert.Equal(new[] { "users", "products", "activeTables", "orders" }, posts.Select(r => r.Split(' ')[1].Substring(16)));
				Assert.Contains("{\"guid\":\"0a000000-0000-4000-8000-000000000001\",\"name\":\"Анна Кассир\"}", posts[0]);
				Assert.Contains("\"price\":\"350\",\"name\":\"Борщ\",\"category\":\"Супы\",\"foodValueCaloricity\":120.0", posts[1]);
				Assert.Contains("{\"guid\":\"0c000000-0000-4000-8000-000000000001\",\"status\":\"New\"", posts[2]);
				// The order body carries its items, with amount 3 from the order made above, and
				// ends with the order's own id.
				Assert.Contains($"\"items\":[{{\"productId\":\"0d000000-0000-4000-8000-000000000001\",\"name\":\"Борщ\",\"amount\":3.0,\"price\":350.0}}],\"id\":\"{order.Id}\"", posts[3]);
				received = TestHost.ReceivedSince(start, "WS {\"jsonrpc\":\"2.0\",\"method\":\"SetHalls\"");
				// Each table entry carries the guid of its hall.
				Assert.Contains(received, r => r.StartsWith("WS {\"jsonrpc\":\"2.0\",\"method\":\"SetTables\",\"params\":[{\"guid\":\"0c000000-0000-4000-8000-000000000001\",\"name\":\"Стол 1\",\"hallGuid\":\"0b000000-0000-4000-8000-000000000001\"}"));
				Assert.Contains(received, r => r.Contains("{\"guid\":\"0b000000-0000-4000-8000-000000000002\",\"name\":\"Веранда\"}"));
			}
		}
	}
}
