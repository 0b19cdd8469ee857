using LormeDor.Plugins.Front.Ixvania.WPFs.FindClient;
using LormeDor.Plugins.Front.Ixvania.WPFs.PointsWindow;
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Payments;
using Resto.Front.Api.UI;
using Resources = LormeDor.Plugins.Front.Ixvania.Properties.Resources;

namespace LormeDor.Plugins.Front.Ixvania
{
	/// <summary>
	/// The Ixvania bonus payment system: finds the client, lets the cashier choose the bonus to
	/// write off and posts the transaction.
	/// </summary>
	public class PaymentProcessor : IPaymentProcessor
	{
		public string PaymentSystemKey => "Ixvania";

		public string PaymentSystemName => "Ixvania";

		/// <summary>
		/// Fails the payment when no client is found or the service refuses the transaction, and
		/// cancels it when the cashier chooses nothing.
		/// </summary>
		public void Pay(decimal sum, IOrder order, IPaymentType paymentType, IViewManager viewManager)
		{
			var clientInfo = ShowCheckClientWPF.ShowPopup((order, viewManager));
			if (clientInfo == null)
			{
				throw new PaymentActionFailedException(Resources.ClientNotFound);
			}

			var balance = ShowBalanceWPF.ShowPopup((order, viewManager), clientInfo);
			if (balance == null)
			{
				throw new PaymentActionCancelledException();
			}

			var response = HttpClientIxvania.SendRequest("POST", "/api/v1/transactions/", balance, IxvaniaConstans.PostRequest);
			if (response == null || !response.IsSuccessStatusCode)
			{
				throw new PaymentActionFailedException(string.Format(Resources.ErrorPaymentPay, balance.PayedBonus,
					response?.Content.ReadAsStringAsync().Result));
			}
			PluginContext.Log.Info("Списание - " + response.Content.ReadAsStringAsync().Result);
		}
	}
}
