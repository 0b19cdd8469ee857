/*
 * Acts as the plugin's entry point. The constructor sets the resource culture, sends the payment
 * settings and registers the payment processor. If the URL setting is empty, it stops there.
 * Otherwise it adds the menu buttons, the barcode subscription and the observers chosen by the
 * settings, and starts the websocket client when that is enabled. Everything registered goes into
 * _subscriptions, which Dispose releases. The static websocket field is shared with the menu
 * handlers.
 */
using System;
using System.Reactive.Disposables;
using LormeDor.Plugins.Front.Ixvania.Observers;
using LormeDor.Plugins.Front.Ixvania.ProcessingRequests.RPCMethods;
using LormeDor.Plugins.Front.Ixvania.SendingRequests;
using LormeDor.Plugins.Front.Ixvania.WPFs.FindClient;
using Resto.Front.Api;
using Resto.Front.Api.Attributes;
using Resto.Front.Api.UI;
using AuthInIxvania = LormeDor.Plugins.Front.Ixvania.SendingRequests.AuthInIxvania;
using Resources = LormeDor.Plugins.Front.Ixvania.Properties.Resources;

namespace LormeDor.Plugins.Front.Ixvania
{
	[PluginLicenseModuleId(21016318)]
	public class IxvaniaPlugin : IFrontPlugin
	{
		private static WebSocketClient _webSocket;
		private static WebSocketClient _webSocketDisconnect;

		public static DateTime _guestsComingTime = new DateTime(0);

		private static readonly object[] services = new[]
        {
			new RPCMethods()
		};

		/// <summary>
		/// Set only when the URL setting is empty.
		/// </summary>
		private bool _needShutDown;

		private readonly CompositeDisposable _subscriptions;

		public IxvaniaPlugin()
		{
			// This runs first, so every Resources string used below is already in the terminal's
			// language.
			Resources.Culture = PluginContext.Operations.GetHostTerminalSettings().Culture;

			#region Подугружаем плагин

			_subscriptions = new CompositeDisposable();

			var setPayments = new SendingRequests.SetPayments();

			// This call is outside the try, so an exception here escapes the constructor instead
			// of being logged.
			setPayments.SetPaymentsMethod();

			try
			{
				var processor = new PaymentProcessor();

				_subscriptions.Add(PluginContext.Operations.RegisterPaymentSystem(processor, false));

				// Without a URL the plugin disposes its subscriptions and stops its setup here.
				if (string.IsNullOrEmpty(Properties.AppSettings.Default.Url))
				{
					PluginContext.Operations.AddErrorMessage(Resources.WrongAdress, "Ixvania Plugin");
					_needShutDown = true;
				}

				if (_needShutDown)
				{
					Dispose();
					return;
				}

				#endregion

				#region Авторизация в Пейбо

				var authInIxvania = new AuthInIxvania();

				PluginContext.Operations.AddButtonToPluginsMenu(Resources.IxvaniaAuthorization, authInIxvania.AuthIxvania);

				#endregion

				#region Подписка на работу плагина по считываню баркода

				// Every barcode scanned while editing an order is passed to
				// CheckClientWPF.OnBarcodeScanned.
				_subscriptions.Add(PluginContext.Notifications.OrderEditBarcodeScanned.Subscribe(arg => CheckClientWPF.OnBarcodeScanned(arg)));

				#endregion

				#region Попытка запуска веб сокета

				// The websocket client, its two menu buttons and the cafe session observer exist
				// only when this setting is on.
				if (Properties.AppSettings.Default.EnebleWS)
				{
					PluginContext.Operations.AddButtonToPluginsMenu(Resources.RestartWebSocketClient, StartWsHand);

					PluginContext.Operations.AddButtonToPluginsMenu("SetInfo", SetInfo);

					_subscriptions.Add(new CafeSessionsObserver());

					StartWs();
				}

				if (Properties.AppSettings.Default.EneblePrintQrBill)
				{
					_subscriptions.Add(new PrintingObserver());
				}

				if (Properties.AppSettings.Default.EnebleHistory)
				{
					_subscriptions.Add(new HistoryObserver());
				}

				// Added without any setting check, unlike the printing and history observers.
				_subscriptions.Add(new DeliveryObserver());

				PluginContext.Operations.AddNotificationMessage("Plugin started", "Ixvania Plugin");

				#endregion
			}
			catch (Exception er)
			{
				// Setup stops at the first exception. Whatever was registered up to that point
				// stays active.
				PluginContext.Log.Error(string.Format("Error in WebSocket logic {0}", er));
			}
		}

		/// <summary>
		/// Disconnects the current client and then stores whatever GetInstance returns afterwards.
		/// The result of Disconnect is kept in _webSocketDisconnect.
		/// </summary>
		public static void StartWsHand((IViewManager, IReceiptPrinter) obj)
		{
			_webSocketDisconnect = WebSocketClient.GetInstance().Disconnect();

			_webSocket = WebSocketClient.GetInstance();

			PluginContext.Log.Info("Переподключение к вебсокету...");
		}

		public static void StartWs()
		{
			_webSocket = WebSocketClient.GetInstance();
		}

		/// <summary>
		/// Sends users, tables, products, halls, active tables and orders in this fixed order. The
		/// table and hall senders get the current websocket client.
		/// </summary>
		public static void SetInfo((IViewManager, IReceiptPrinter) obj)
		{
			#region Пользователи

			var setUsers = new SetUsers();

			setUsers.SetUsersMethod();

			#endregion

			#region Столы

			var setTables = new SetTables(_webSocket);

			setTables.SetTablesMethod();

			#endregion

			#region Блюда

			var setProducts = new SetAllProducts();

			setProducts.SetAllProductsMethod();

			#endregion

			#region Халлы

			var setHalls = new SetHalls(_webSocket);

			setHalls.SetHallsMethod();

			#endregion

			#region Активные столы

			var setActiveTables = new SetActiveTables();

			setActiveTables.SetActiveTablesMethod();

			#endregion

			var setOrder = new SetOrder();

			setOrder.SetOrderMethod();
		}

		public void Dispose()
		{
			// This releases the payment system registration, the barcode subscription and the
			// observers together.
			_subscriptions.Dispose();

			if (Properties.AppSettings.Default.EnebleWS)
			{
				// Only touched when the websocket was enabled, because _webSocket stays null
				// otherwise; it is null here too when the start disposes before StartWs.
				_webSocket?.Disconnect();
			}
			PluginContext.Log.Info("Ixvania Plugin stopped");
		}
	}
}
