/*
 * Drives the PayOrder JSON-RPC method, both from the fake service over a live socket and straight
 * through JsonRpcProcessor.Process. A payable order is closed with the card payment and surcharge
 * from the request. Locked, unknown-surcharge and missing orders get false, and a closed order
 * gets true, and none of them are changed. It also checks three other behaviours. Unknown methods
 * get error -32601 with the request id echoed. The restart button swaps the WebSocketClient
 * instance for one that still answers. Opening a cafe session sends GetTerminalStatus.
 */
using System;
using System.Linq;
using JsonRpc;
using LormeDor.Plugins.Front.Ixvania;
using LormeDor.Plugins.Front.Ixvania.Properties;
using Newtonsoft.Json.Linq;
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.StandIn;
using Xunit;

namespace Ixvania.Tests
{
	public class SocketTests
	{
		/// <summary>
		/// This payment type id is expected on the payment left on the paid order.
		/// </summary>
		private const string Card = "0e000000-0000-4000-8000-000000000002";
		/// <summary>
		/// This surcharge type is accepted. The tests pass a random guid to get a refusal.
		/// </summary>
		private const string Service = "0f000000-0000-4000-8000-000000000001";

		/// <summary>
		/// Params are the order id, one card payment of 770 and one surcharge of 70, so each test
		/// varies only the order and the surcharge type.
		/// </summary>
		private static string PayOrder(Guid order, string surchargeType) =>
			$"{{\"jsonrpc\":\"2.0\",\"method\":\"PayOrder\",\"params\":[\"{order}\",[{{\"guid\":\"{Card}\",\"kind\":\"Card\",\"sum\":770}}],"
			+ $"[{{\"surchargesTypeId\":\"{surchargeType}\",\"sum\":70}}]],\"id\":1}}";

		[Fact]
		public void ServicePaysAnOrderWithABillOverTheSocket()
		{
			var pos = TestHost.NewPos(webSocket: true);
			using (new IxvaniaPlugin())
			{
				var order = TestHost.HallOrder(pos, 2);
				// A payment of 700 and a discount of 35 are already on the order. The asserts show
				// them replaced by the request's single card payment of 770 and a single discount
				// of 70.
				order.Payments.Add(new PaymentItem { Type = pos.PaymentTypes[0], Sum = 700 });
				order.Discounts.Add(new DiscountItem { DiscountType = pos.DiscountTypes[0], Sum = 35 });
				pos.SetStatus(order, OrderStatus.Bill);

				// The call goes through the service and back over the socket, so the reply is
				// awaited with a timeout.
				var reply = TestHost.Service.Call("PayOrder", JObject.Parse(PayOrder(order.Id, Service))["params"], TimeSpan.FromSeconds(20));

				Assert.True((bool)reply["result"]);
				Assert.Equal(OrderStatus.Closed, order.Status);
				var payment = Assert.Single(order.Payments);
				Assert.Equal((Card, 770m), (payment.Type.Id.ToString(), payment.Sum));
				Assert.Equal(70m, Assert.Single(order.Discounts).Sum);
				// The notification names the order's table number.
				Assert.Equal("notification: Стол №1 оплачен.", pos.Messages.Last());
			}
		}

		[Fact]
		public void ClosedLockedAndUnknownSurchargeOrdersAreLeftAsTheyAre()
		{
			var pos = TestHost.NewPos();
			using (new IxvaniaPlugin())
			{
				var closed = TestHost.HallOrder(pos, 1);
				pos.SetStatus(closed, OrderStatus.Closed);
				var locked = TestHost.HallOrder(pos, 1);
				locked.Locked = true;
				var unknown = TestHost.HallOrder(pos, 1);

				// An already closed order answers true, yet gets no payment.
				Assert.True((bool)JObject.Parse(JsonRpcProcessor.Process(PayOrder(closed.Id, Service)))["result"]);
				Assert.False((bool)JObject.Parse(JsonRpcProcessor.Process(PayOrder(locked.Id, Service)))["result"]);
				Assert.False((bool)JObject.Parse(JsonRpcProcessor.Process(PayOrder(unknown.Id, Guid.NewGuid().ToString())))["result"]);
				// The warning carries the table number. For an order id that doesn't exist, the
				// number is left blank.
				Assert.Equal("warning: Стол №1 не оплачен", pos.Messages.Last());
				Assert.False((bool)JObject.Parse(JsonRpcProcessor.Process(PayOrder(Guid.NewGuid(), Service)))["result"]);
				Assert.Equal("warning: Стол № не оплачен", pos.Messages.Last());
				Assert.All(new[] { closed, locked, unknown }, o => Assert.Empty(o.Payments));
				Assert.Equal(OrderStatus.New, unknown.Status);

				// Refund has no handler, so the reply is error -32601 with the request id 7 kept.
				var error = JObject.Parse(JsonRpcProcessor.Process("{\"jsonrpc\":\"2.0\",\"method\":\"Refund\",\"params\":{},\"id\":7}"));
				Assert.Equal(-32601, (int)error["error"]["code"]);
				Assert.Equal(7, (int)error["id"]);
			}
		}

		[Fact]
		public void OrderWithoutTableIsPaid()
		{
			var pos = TestHost.NewPos();
			using (new IxvaniaPlugin())
			{
				// The order has no table, which shows in the blank number of the notification.
				var order = new Order();
				order.Items.Add(new OrderItem { Product = pos.Products[0], Price = 350, Amount = 2 });
				pos.AddOrder(order);

				Assert.True((bool)JObject.Parse(JsonRpcProcessor.Process(PayOrder(order.Id, Service)))["result"]);
				Assert.Equal(OrderStatus.Closed, order.Status);
				Assert.Equal("notification: Стол № оплачен.", pos.Messages.Last());
			}
		}

		[Fact]
		public void RestartButtonOpensANewSocketThatAnswersTheService()
		{
			var pos = TestHost.NewPos(webSocket: true);
			using (new IxvaniaPlugin())
			{
				// The instance is kept to prove that the restart really made a new one.
				var before = WebSocketClient.GetInstance();
				pos.Buttons.Single(b => b.Caption == Resources.RestartWebSocketClient).Handler((new ConsoleViewManager(), pos.Printer));

				// A -32601 error for the unhandled Refund still shows that the new socket reads
				// calls and answers them.
				var reply = TestHost.Service.Call("Refund", new JObject(), TimeSpan.FromSeconds(10));
				Assert.NotNull(reply);
				Assert.Equal(-32601, (int)reply["error"]["code"]);
				Assert.NotSame(before, WebSocketClient.GetInstance());
			}
		}

		[Fact]
		public void CafeSessionStatusGoesOverTheSocket()
		{
			var pos = TestHost.NewPos(webSocket: true);
			var start = TestHost.Service.Received.Count;
			using (new IxvaniaPlugin())
			{
				// The session-opening notification is raised by hand.
				PluginContext.Notifications.CafeSessionOpening.OnNext((pos.Printer, null));
				// Substring(3) drops the "WS " prefix that the fake service puts on socket
				// messages.
				var sent = JObject.Parse(TestHost.ReceivedSince(start, "WS").First(r => r.StartsWith("WS")).Substring(3));
				Assert.Equal("GetTerminalStatus", (string)sent["method"]);
				Assert.Equal("{\"isCafeSessionOpen\":true,\"isMain\":true}", sent["params"].ToString(Newtonsoft.Json.Formatting.None));
			}
		}
	}
}
