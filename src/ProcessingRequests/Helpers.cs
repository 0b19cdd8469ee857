using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Payments;
using Resto.Front.Api.Editors.Stubs;
using System;
using System.Collections.Generic;
using System.Linq;
using Resto.Front.Api.Data.Common;

namespace LormeDor.Plugins.Front.Ixvania.ProcessingRequests
{
    /// <summary>
    /// Settles an order paid remotely: swaps non-prepaid payments for the incoming ones, reapplies
    /// surcharges, then closes the order.
    /// </summary>
    public static class Helpers
    {
        /// <summary>
        /// Оплата заказа
        /// </summary>
        /// <param name="reserveId">ID Заказа</param>
        /// <param name="credentials">Данные авторизации для выполнения операций</param>
        /// <param name="payments">Список оплат начиная с первой которая пойдет в кредит, список меняет входную переменную со списком платежей</param>
        /// <returns>Статус оплаты</returns>
        public static bool PayOrder(Guid reserveId, Resto.Front.Api.Data.Security.ICredentials credentials, List<DTOs.PaymentItem> payments, List<DTOs.Surcharge> surcharges )
        {
            try
            {
                var response = PluginContext.Operations.TryGetOrderById(reserveId);

                // Relies on the enum order, where every status from Closed onward counts as
                // finished. Already finished is reported as success, so a repeated request does
                // nothing.
                if ( response.Status >= OrderStatus.Closed )
                {
                    PluginContext.Log.Info($"Заказ {response.Id} закрыт или удален.");
                    return true;
                }

                //сумма необходимая внести к оплате ОТ СЕРВЕРА БЕЗ УЧЕТА СКИДКИ
                var expectedSum = payments.Sum(s => s.Sum); // payments.Sum(s => s.Sum) - пришедший сумма от сервера 
                // Amount still owed: the order's result sum minus prepaid payments, which are
                // kept. Example: 1500 total with 500 prepaid gives 1000. This figure is only
                // logged.
                var resultSum = response.ResultSum - response.Payments.Where(w => w.IsPrepay)
                    .Sum(s => s.Sum);

                if (surcharges != null)
                {
                    // Surcharge sums are subtracted from the incoming total so the logged figure
                    // can be set against the amount owed. Example: 1100 received with a 100
                    // surcharge logs 1000.
                    expectedSum = expectedSum - (surcharges.Sum(s => s.Sum));
                    PluginContext.Log.Info(
                        $"Нужно оплатить с учетом предоплат - {resultSum} , поступило на оплату от сервера - {expectedSum} ||  + надбавки = {surcharges.Sum(s => s.Sum)}");
                }
                else
                {
                    PluginContext.Log.Info(
                        $"Нужно оплатить с учетом предоплат - {resultSum} , поступило на оплату от сервера - {expectedSum}");
                }

                // Refuses without any change when the order is locked; false leaves the table
                // marked unpaid so the caller can retry.
                if (!PluginContext.Operations.CheckCanEditOrder(credentials, response))
                {
                    PluginContext.Log.Info($"В данный момент нельзя изменить заказ № {response.Number}. Повторите попытку позже.");
                    return false;
                }

                var order = PluginContext.Operations.GetOrderById(reserveId);

                // A printed bill is cancelled before editing, and the order is then fetched again
                // so the session edits the post-cancel state.
                if (order.Status == OrderStatus.Bill)
                {
                    PluginContext.Operations.CancelBill(credentials, order);
                }

                order = PluginContext.Operations.GetOrderById(reserveId);

                var session = PluginContext.Operations.CreateEditSession();

                if (order.Payments.Count != 0)
                {
                    // Removes only non-prepaid items, which are taken from the first snapshot, so
                    // prepayments stay and are not counted twice.
                    foreach (var p in response.Payments.Where(w => !w.IsPrepay))
                    {
                        session.DeletePaymentItem(p, order);
                        PluginContext.Log.Info($"Delete type = {p.Type.Kind}, sum = {p.Sum}");
                    }
                }

                foreach (var payment in payments)
                {
                    // An unknown payment Guid gives a null type here, and the failure appears only
                    // when the session is submitted or added to.
                    session.AddPaymentItem(payment.Sum, null, GetPaymentType(payment), order);
                    PluginContext.Log.Info($"Added type = {payment.Kind}, sum = {payment.Sum}");
                }
                
                //если в api сервера есть поле SurchargesTypeId - значит у нас есть надбавки и мы их можем проставить , а главное удалить перед тем как удалять нам нелез бы знать все про существующие  надбавки
                if (surcharges != null)
                {
                    // ReSharper disable once LocalizableElement
                    foreach (var surcharge in surcharges)
                    {
                        //Скидки и надбавки - DiscountType
                        var discountType = PluginContext.Operations.TryGetDiscountTypeById(surcharge.SurchargesTypeId);
                        
                        // An unknown surcharge type stops the whole edit before anything is
                        // submitted, so nothing is half-applied.
                        if (discountType == null)
                        {
                            //надбавка на которую мы ссылаемся не существует , мы про нее ничего не знаем
                            throw new Exception($"Could't find SurchargesTypeId with id - {surcharge.SurchargesTypeId}");
                        }

                        //ищем есть ли у на данный вид скидки
                        var itemToDelete = order.Discounts?.FirstOrDefault(o => surcharge.SurchargesTypeId == o.DiscountType.Id);
                        
                        // An existing discount of the same type is dropped first, so a repeat run
                        // replaces the surcharge instead of stacking it.
                        if (itemToDelete != null)
                        {
                            session.DeleteDiscount(itemToDelete, order);
                            PluginContext.Log.Info("Delete type = " + itemToDelete.DiscountType.Name);
                        }
                        session.AddFlexibleSumDiscount(surcharge.Sum, discountType, order);
                        PluginContext.Log.Info($"Added SurchargesType  {discountType.Name}, sum = {surcharge.Sum}");
                    }
                }
                PluginContext.Operations.SubmitChanges(credentials, session);

                // A fixed pause between submitting the edit and paying; the order is then read
                // again so PayOrder works on the state after the submit.
                System.Threading.Thread.Sleep(1000);

                order = PluginContext.Operations.GetOrderById(reserveId);
                PluginContext.Operations.PayOrder(credentials, order, null);
                
                // Names the first table; an order with no table is named without a number.
                PluginContext.Operations.AddNotificationMessage($"{Properties.Resources.Table} №{response.Tables.FirstOrDefault()?.Number} {Properties.Resources.TablePayed}.", "Ixvania");
                PluginContext.Log.Info("Дистанционная оплата проведенна успешно. ");

                return true;
            }
            catch (Exception e)
            {
                // An unknown order or one with no table is named without a number.
                PluginContext.Operations.AddWarningMessage($"Стол №{PluginContext.Operations.TryGetOrderById(reserveId)?.Tables.FirstOrDefault()?.Number} {Properties.Resources.TableNorPayed}", "Ixvania");
                PluginContext.Log.Error($"Error in AddPayOrder method {e}");

                return false;
            }
        }
        
        /// <summary>
        /// Запрашиваем параметры вида оплаты
        /// </summary>
        /// <param name="payment">Iniit PaymentItemd</param>
        /// <returns>Ссылка на внутренние параметры вида препечатки с собранными данными</returns>
        public static IPaymentType GetPaymentType(DTOs.PaymentItem payment)
        {
            return PluginContext.Operations.TryGetPaymentTypeById(payment.Guid);
        }
    }
}
