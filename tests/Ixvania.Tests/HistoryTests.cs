using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using LormeDor.Plugins.Front.Ixvania;
using LormeDor.Plugins.Front.Ixvania.DTOs;
using LormeDor.Plugins.Front.Ixvania.Properties;
using Resto.Front.Api.StandIn;
using Xunit;

namespace Ixvania.Tests
{
	public class HistoryTests
	{
		/// <summary>
		/// Presses the history button and answers its dialogs; returns what was printed.
		/// </summary>
		private static List<string> PressHistory(ConsoleViewManager viewManager, string answers, string backOffice = null)
		{
			File.WriteAllText(Path.Combine(TestHost.DataFolder, "TRNData.json"),
				"{\"login\":\"olap\",\"password\":\"olap-secret\",\"URL\":\"" + (backOffice ?? AppSettings.Default.UrlForRequest) + "\"}");
			var pos = TestHost.NewPos(history: true);
			using (new IxvaniaPlugin())
			{
				// Set before the press, because every dialog the handler opens reads its answer
				// from here. A missing answer reads as null, which the input dialog turns into a
				// null result and the chooser into -1.
				Console.SetIn(new StringReader(answers));
				pos.Buttons.Single(b => b.Caption == Resources.GuestBill).Handler((viewManager, pos.Printer));
			}
			// DisableFormatting keeps each document on one line, the form the Contains checks
			// below are written in.
			return pos.Printed.Select(d => d.ToString(SaveOptions.DisableFormatting)).ToList();
		}

		[Fact]
		public void HistoryButtonPrintsTheChosenOrdersGuestBill()
		{
			var bill = Assert.Single(PressHistory(new ConsoleViewManager(), "+79990000001\n1\n"));

			Assert.Contains("<pair left=\"Кассир: Анна Кассир\" right=\"Заказ 501\" /><left>клиент: </left><left>+79990000001</left><left>Иван</left><left>Адрес: ул. Липовая, 5</left>", bill);
			Assert.Contains("<line /><pair left=\"Борщ\" right=\"2   350\" /><pair left=\"Сметана\" right=\"1   40\" /><line />", bill);
			Assert.Contains("<pair left=\"ВЕСЬ КОШЕЛЕК:\" right=\"700.0\" /><left>СКИДКА: Скидка гостя</left><pair left=\"Cумма заказа: \" right=\"630.0\" />", bill);

			// The report gives an order's only discount type as one id, not a list.
			bill = Assert.Single(PressHistory(new ConsoleViewManager(), "+79990000002\n1\n"));
			Assert.Contains("<left>СКИДКА: Скидка гостя</left>", bill);

			// A logout slower than its timeout leaves the report as received. It goes under another host
			// name: Mono never frees the connection of a request that timed out, and the other tests keep
			// the default two connections.
			TestHost.Service.LogoutDelay = TimeSpan.FromSeconds(2);
			try
			{
				Assert.Single(PressHistory(new ConsoleViewManager(), "+79990000002\n1\n", AppSettings.Default.UrlForRequest.Replace("127.0.0.1", "localhost")));
			}
			finally
			{
				// LogoutDelay is on the service that all tests share, so it is reset even when the
				// check fails.
				TestHost.Service.LogoutDelay = TimeSpan.Zero;
			}
		}

		[Fact]
		public void OrderWithoutDiscountsPrintsNoDiscountLineAndUnknownPhoneHasNoHistory()
		{
			// A phone without the plus still finds the history, and 2 picks the second order
			// offered.
			var bill = Assert.Single(PressHistory(new ConsoleViewManager(), "79990000001\n2\n"));
			Assert.Contains("<pair left=\"Котлета по-киевски\" right=\"1   520\" /><pair left=\"Морс\" right=\"2   150\" />", bill);
			Assert.DoesNotContain(Resources.Discount, bill);

			var viewManager = new ConsoleViewManager();
			Assert.Empty(PressHistory(viewManager, "+70000000000\n"));
			// ShowOkPopup records popups as "title: message", hence the expected text.
			Assert.Equal(Resources.GuestBill + ": " + Resources.HistoryEmpty, viewManager.Popups.Single());
		}

		[Fact]
		public void OrderRowsCollapseWithVatSummed()
		{
			// Three rows of one order: a dish, a modifier tied to that dish by SoldWithDish, and a
			// lower-case modifier with no dish.
			var rows = new List<OrderResult>
			{
				new OrderResult { UniqOrderId = "o", OrderNum = 9, DishType = "DISH", DishName = "Борщ", DishAmountInt = 1, VATSum = 10.5m },
				new OrderResult { UniqOrderId = "o", DishType = "Modifier", DishName = "Сметана", SoldWithDish = "Борщ", VATSum = 1 },
				new OrderResult { UniqOrderId = "o", DishType = "modifier", DishName = "Хлеб", VATSum = 2 }
			};

			var order = HistoryHelper.OlapResultToIntermediateData(rows);

			// VAT adds up over every row, modifiers included: 10.5 + 1 + 2.
			Assert.Equal(13.5m, order.VATSum);
			// Only the first row has an order number; the others leave it at 0.
			Assert.Equal(9, order.OrderNumber);
			// No row gives an address, so the field holds the text Empty.
			Assert.Equal("Empty", order.DeliveryAdress);
			Assert.Equal("Борщ", order.Items.Single().DishName);
			// Only the modifier without SoldWithDish is listed among the order's modifiers; the
			// one sold with Борщ is not, and neither modifier becomes an item.
			Assert.Equal("Хлеб", order.Modifiers.Single().ModifierName);
		}
	}
}
