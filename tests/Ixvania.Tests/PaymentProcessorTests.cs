/*
 * Checks PaymentProcessor.Pay for bonus write-offs in one run: a write-off that lowers the
 * client's stored bonus, a write-off the service refuses, a cancel when no balance was chosen, and
 * a failure when no client is found. The cases share the order, the processor and the TestHost
 * client, so their order matters. The refused sum relies on the balance left by the first call.
 */
using System;
using LormeDor.Plugins.Front.Ixvania;
using LormeDor.Plugins.Front.Ixvania.Properties;
using LormeDor.Plugins.Front.Ixvania.WPFs.FindClient;
using LormeDor.Plugins.Front.Ixvania.WPFs.FindClient.DTOs;
using LormeDor.Plugins.Front.Ixvania.WPFs.InputLogPas.DTOs;
using LormeDor.Plugins.Front.Ixvania.WPFs.PointsWindow;
using LormeDor.Plugins.Front.Ixvania.WPFs.PointsWindow.DTOs;
using Resto.Front.Api;
using Xunit;

namespace Ixvania.Tests
{
	/// <summary>
	/// The windows can't load here: the client and the choice stand in the static fields that they set.
	/// </summary>
	public class PaymentProcessorTests
	{
		[Fact]
		public void PayPostsTheWriteOffAndFailsWhenRefusedCancelledOrNoClient()
		{
			TestHost.SignIn();
			var pos = TestHost.NewPos();
			// The service-side balance starts at 500, and the asserts read it back through the
			// same TestHost.Client entry.
			TestHost.Client("client-1").Bonus = 500;
			var order = TestHost.HallOrder(pos, 2);
			var bonusType = pos.TryGetPaymentTypeById(AppSettings.Default.DefaultPaymentTypeId);
			var processor = new PaymentProcessor();
			var client = new ClientInfo { Data = new Data { ClientId = "client-1", Bonus = 500, MaxPercent = 30 } };
			ShowCheckClientWPF.ClientInfo = client;
			ShowBalanceWPF.BalanceClient = new BalanceClientDTO { ClientId = "client-1", CrmId = "11", SumOrder = 700, SumCheck = 600, PayedBonus = 100 };

			processor.Pay(100, order, bonusType, null);
			// After the first call the balance is 500 − 100 + 30 = 430, which is the figure the
			// refusal below reports.
			Assert.Equal(500m - 100m + 30m, TestHost.Client("client-1").Bonus);

			ShowBalanceWPF.BalanceClient.PayedBonus = 1000;
			// ClientInfo is set again before each call. The last call skips this and ends in
			// ClientNotFound.
			ShowCheckClientWPF.ClientInfo = client;
			// Asking for 1000 against a balance of 430 is refused. The message formats
			// ErrorPaymentPay with the sum and the service's raw JSON reply.
			var refused = Assert.Throws<PaymentActionFailedException>(() => processor.Pay(1000, order, bonusType, null));
			Assert.Equal(string.Format(Resources.ErrorPaymentPay, 1000, "{\"message\":\"not enough bonus: 430\"}"), refused.Message);

			// With no balance chosen, Pay ends as cancelled rather than failed.
			ShowBalanceWPF.BalanceClient = null;
			ShowCheckClientWPF.ClientInfo = client;
			Assert.Throws<PaymentActionCancelledException>(() => processor.Pay(100, order, bonusType, null));

			// A search that finds no one after one that did.
			Assert.Equal(Resources.ClientNotFound, Assert.Throws<PaymentActionFailedException>(() => processor.Pay(100, order, bonusType, null)).Message);
		}
	}
}
