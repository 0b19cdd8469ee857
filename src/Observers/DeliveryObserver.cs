/*
 * Links delivery orders to a bonus programme on a remote HTTP service. When a delivery order
 * appears with New status, the customer is looked up by phone and the ClientInfo is kept in a
 * dictionary keyed by order id. On the payment screen a bonus payment is added automatically, and
 * just before the cheque the transaction is posted and the entry is dropped. If the setting is
 * enabled, every delivery order that becomes Closed also triggers a deliveryPay request. The bonus
 * steps run only when the configured payment type resolves at construction.
 */
using LormeDor.Plugins.Front.Ixvania.DTOs;
using LormeDor.Plugins.Front.Ixvania.Properties;
using LormeDor.Plugins.Front.Ixvania.WPFs.FindClient.DTOs;
using LormeDor.Plugins.Front.Ixvania.WPFs.PointsWindow.DTOs;
using Newtonsoft.Json;
using Resto.Front.Api;
using Resto.Front.Api.Data.Common;
using Resto.Front.Api.Data.Organization;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Payments;
using Resto.Front.Api.Editors;
using Resto.Front.Api.Editors.Stubs;
using Resto.Front.Api.OperationContexts;
using Resto.Front.Api.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Reactive.Disposables;
using System.Reactive.Linq;

namespace LormeDor.Plugins.Front.Ixvania.Observers
{
    public class DeliveryObserver : IDisposable
    {
        private readonly CompositeDisposable _subscriptions;
        /// <summary>
        /// This is the payment type used for spending bonuses. Every bonus handler compares
        /// payments against its Id, so those handlers are subscribed only when it resolves.
        /// </summary>
        private IPaymentType _bonusPaymentType;
        /// <summary>
        /// Holds the customers found per delivery order id. It is filled on New orders, read on the
        /// payment screen, and cleared per order only in BeforeDoCheque, so an order that never
        /// reaches a cheque keeps its entry.
        /// </summary>
        private readonly Dictionary<Guid, ClientInfo> _bonusDelivery = new Dictionary<Guid, ClientInfo>();

        public DeliveryObserver()
        {
            _subscriptions = new CompositeDisposable();

            // The closed-order hook does not depend on the bonus payment type; only this setting
            // controls it.
            if (AppSettings.Default.EnebleDeliveryPay)
            {
                _subscriptions.Add(PluginContext.Notifications.DeliveryOrderChanged
                .Where(e => e.Entity.Status == OrderStatus.Closed)
                .Subscribe(DeliveryOrderClosed));
            }

            _bonusPaymentType = PluginContext.Operations.TryGetPaymentTypeById(AppSettings.Default.DefaultPaymentTypeId);

            if (_bonusPaymentType != null)
            {
                _subscriptions.Add(PluginContext.Notifications.DeliveryOrderChanged
                .Where(e => e.Entity.Status == OrderStatus.New)
                .Subscribe(DeliveryOrderCreated));

                _subscriptions.Add(PluginContext.Notifications.NavigatingToPaymentScreen
                .Subscribe(NavigatingToPaymentScreen));

                _subscriptions.Add(PluginContext.Notifications.BeforeDoCheque
                .Subscribe(BeforeDoCheque));
            }
            else
            {
                // Without the payment type no bonus handler runs, so the cashier is warned once at
                // startup.
                PluginContext.Operations.AddWarningMessage("DefaultPaymentTypeId not configurated", "Ixvania", null);
                PluginContext.Log.Info("DefaultPaymentTypeId not configurated");
            }


            PluginContext.Log.Info("DeliveryObserver started");
        }

        private void BeforeDoCheque((IOrder, IOperationService, IViewManager) obj)
        {
            try
            {
                // Orders with no looked-up customer are ignored.
                if (_bonusDelivery.TryGetValue(obj.Item1.Id, out ClientInfo clientInfo))
                {
                    var balance = new BalanceClientDTO() { ClientId = clientInfo.Data.ClientId, CrmId = "11", SumOrder = obj.Item1.ResultSum };
                    // A bonus payment on the order means bonuses were spent. For example,
                    // ResultSum 1000 with a 200 bonus payment posts SumCheck 800 and PayedBonus
                    // 200. Without such a payment the whole sum is posted with PayedBonus 0.
                    var paiment = obj.Item1.Payments.FirstOrDefault(item => item.Type.Id == _bonusPaymentType.Id);
                    if (paiment != null)
                    {
                        balance.SumCheck = obj.Item1.ResultSum - paiment.Sum;
                        balance.PayedBonus = paiment.Sum;
                        var response = HttpClientIxvania.SendRequest("POST", "/api/v1/transactions/", balance, IxvaniaConstans.PostRequest);
                        PluginContext.Log.Info("Спсание - " + response.Content.ReadAsStringAsync().Result);
                    }
                    else
                    {
                        balance.SumCheck = obj.Item1.ResultSum;
                        balance.PayedBonus = 0;

                        var response = HttpClientIxvania.SendRequest("POST", "/api/v1/transactions/", balance, IxvaniaConstans.PostRequest);
                        PluginContext.Log.Info("Накопление - " + response.Content.ReadAsStringAsync().Result);
                    }
                    // Because the entry is removed after posting, a later cheque for the same
                    // order id posts nothing.
                    _bonusDelivery.Remove(obj.Item1.Id);
                }
            }
            catch (Exception ex)
            {
                PluginContext.Log.Error("DeliveryObserver BeforeDoCheque ex", ex);
            }
        }

        private void NavigatingToPaymentScreen((IOrder, IPointOfSale, IOperationService, IViewManager, INavigatingToPaymentScreenOperationContext) obj)
        {
            try
            {
                // Runs only for tracked orders that have no bonus payment yet, so coming back to
                // the payment screen does not add a second one.
                if (_bonusDelivery.TryGetValue(obj.Item1.Id, out ClientInfo clientInfo) &&
                    !obj.Item1.Payments.Any(item => item.Type.Id == _bonusPaymentType.Id))
                {
                    IOrder order = obj.Item1;
                    // The cap is ResultSum scaled by MaxPercent/100. The smaller of this cap and
                    // the customer's Bonus balance becomes the payment amount.
                    decimal bonusesToApply = order.ResultSum * (clientInfo.Data.MaxPercent / 100);

                    decimal bonusAvailable;
                    if (bonusesToApply > (decimal)clientInfo.Data.Bonus)
                    {
                        bonusAvailable = decimal.Parse(clientInfo.Data.Bonus.ToString());
                    }
                    else
                    {
                        bonusAvailable = bonusesToApply;
                    }

                    // A zero amount adds no payment line.
                    if (bonusAvailable != 0)
                    {
                        // The payment item is added in a new edit session and committed with the
                        // credentials returned by AuthenticateByPin.
                        IEditSession editSession = PluginContext.Operations.CreateEditSession();
                        editSession.AddPaymentItem(bonusAvailable, null, _bonusPaymentType, order);
                        PluginContext.Operations.SubmitChanges(
                            PluginContext.Operations.AuthenticateByPin("<USER_PIN>"),
                            editSession);
                    }
                }
            }
            catch (Exception ex)
            {
                PluginContext.Log.Error("DeliveryObserver NavigatingToPaymentScreen ex", ex);
            }
        }

        private void DeliveryOrderCreated(EntityChangedEventArgs<IDeliveryOrder> obj)
        {
            try
            {
                IDeliveryOrder order = obj.Entity;
                // The leading plus is sent URL-encoded as %2b before the stored phone. The lookup
                // runs before the duplicate check, so repeated New notifications each query the
                // service, but only the first stored result is kept.
                var response = HttpClientIxvania.SendRequest("GET", "/api/v1/clients/single?search_value=%2b" + order.Phone, null, IxvaniaConstans.GetRequest);
                if (_bonusDelivery.ContainsKey(order.Id))
                    return;

                // Only a success status stores the customer. Any other status shows a not-found
                // warning and logs the response body.
                if (response.IsSuccessStatusCode)
                {
                    ClientInfo clientInfo = JsonConvert.DeserializeObject<ClientInfo>(response.Content.ReadAsStringAsync().Result);
                    _bonusDelivery.Add(order.Id, clientInfo);
                    PluginContext.Operations.AddNotificationMessage(Resources.ClientFinded, "Ixvania", null);
                    PluginContext.Log.Info("Клиент с номером телефона +" + order.Phone + " был успешно найден");
                }
                else
                {
                    PluginContext.Operations.AddWarningMessage(Resources.ClientNotFound, "Ixvania", null);
                    PluginContext.Log.Info(response.Content.ReadAsStringAsync().Result);
                }
            }
            catch (Exception ex)
            {
                PluginContext.Log.Error("DeliveryObserver DeliveryOrderCreated ex", ex);
            }
        }

        private void DeliveryOrderClosed(EntityChangedEventArgs<IDeliveryOrder> obj)
        {
            IDeliveryOrder order = obj.Entity;

            // The configured key is sent together with the order id and phone.
            DeliveryPayRequest deliveryPayRequest = new DeliveryPayRequest(AppSettings.Default.Key, order.Id, order.Phone);

            HttpClientIxvania.SendRequest("POST", "/api/v1/ixvania/deliveryPay", deliveryPayRequest, IxvaniaConstans.PostRequest);
        }

        public void Dispose()
        {
            PluginContext.Log.Info("DeliveryObserver Disposed");
            _subscriptions.Dispose();
        }
    }
}
