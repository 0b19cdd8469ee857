/*
 * Checks start-up and shutdown of IxvaniaPlugin against the settings. With QR printing and history
 * on, start registers the PaymentProcessor, the authorization and guest-bill buttons, order and
 * cheque handlers and one bill-cheque hook. Dispose removes all but the authorization button. An
 * empty Url makes start report WrongAdress. The last test shows that cheque text and the QR block
 * come from ChequeContent.json in the data folder, read at print time.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using LormeDor.Plugins.Front.Ixvania;
using LormeDor.Plugins.Front.Ixvania.Properties;
using Resto.Front.Api;
using Xunit;

namespace Ixvania.Tests
{
	public class StartTests
	{
		[Fact]
		public void StartRegistersEverythingPerSettingsAndStopTakesItAway()
		{
			var pos = TestHost.NewPos(printQr: true, history: true);
			var notifications = PluginContext.Notifications;

			var plugin = new IxvaniaPlugin();

			Assert.IsType<PaymentProcessor>(Assert.Single(pos.PaymentSystems));
			Assert.Equal(new[] { Resources.IxvaniaAuthorization, Resources.GuestBill }, pos.Buttons.Select(b => b.Caption));
			Assert.True(notifications.DeliveryOrderChanged.HasObservers);
			Assert.True(notifications.BeforeDoCheque.HasObservers);
			// With the socket off, the session notification has no observer.
			Assert.False(notifications.CafeSessionOpening.HasObservers);
			Assert.Single(notifications.BillChequePrinting.Invoke(Guid.NewGuid()));
			Assert.Equal("notification: Plugin started", pos.Messages.Last());

			plugin.Dispose();

			Assert.Empty(pos.PaymentSystems);
			// The authorization button outlives Dispose.
			Assert.Equal(new[] { Resources.IxvaniaAuthorization }, pos.Buttons.Select(b => b.Caption));
			Assert.False(notifications.DeliveryOrderChanged.HasObservers);
			Assert.Empty(notifications.BillChequePrinting.Invoke(Guid.NewGuid()));
		}

		[Fact]
		public void EmptyUrlGivesWrongAdressError()
		{
			var pos = TestHost.NewPos(webSocket: true);
			// Url is emptied after NewPos, so the plugin starts with it blank.
			AppSettings.Default.Url = "";

			new IxvaniaPlugin().Dispose();

			Assert.Contains("error: " + Resources.WrongAdress, pos.Messages);
			// With the bad address, the authorization button is never added.
			Assert.DoesNotContain(pos.Buttons, b => b.Caption == Resources.IxvaniaAuthorization);
		}

		[Fact]
		public void BillAndCashChequeGetTextLinesAndQrOfTheOrder()
		{
			var path = Path.Combine(TestHost.DataFolder, "ChequeContent.json");
			// Deleting the file makes the first print use the built-in lines.
			File.Delete(path);
			TestHost.NewPos(printQr: true);
			var order = Guid.NewGuid();
			using (new IxvaniaPlugin())
			{
				var lines = PluginContext.Notifications.BillChequePrinting.Invoke(order).Single().AfterFooter.Elements().ToList();
				Assert.Equal("<center><f2>Оплатить счёт</f2></center>", lines[0].ToString(SaveOptions.DisableFormatting));
				// The seventh built-in line is a bare newline.
				Assert.Equal("\n", lines[6].Value);

				// The file is written while the plugin runs and the next print uses it. The
				// FontSize 3 line is left out of the printed doc.
				File.WriteAllText(path, "{\"ChequeLinesBefore\":[{\"Text\":\"Оплата\",\"FontSize\":1},{\"Text\":\"big\",\"FontSize\":3}],"
					+ "\"ChequeLineAfter\":[{\"Text\":\"Спасибо\",\"FontSize\":0}]}");
				var bill = PluginContext.Notifications.BillChequePrinting.Invoke(order).Single().AfterFooter;
				var cash = PluginContext.Notifications.CashChequePrinting.Invoke(order).Single().AfterCheque;

				// The QR link is built from the service address, the branch and the order id.
				Assert.Equal($"<doc><center><f1>Оплата</f1></center><qrcode>http://127.0.0.1/pay/branch-1/{order}</qrcode><center><f0>Спасибо</f0></center></doc>",
					bill.ToString(SaveOptions.DisableFormatting));
				// The cash cheque gets the same content as the bill.
				Assert.Equal(bill.ToString(), cash.ToString());
			}
		}
	}
}
