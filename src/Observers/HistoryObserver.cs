/*
 * The constructor registers the button and keeps its handle, which Dispose releases. The handler
 * makes two report requests over the same date range. A Preview report filtered by phone builds
 * the chooser list. A FullData report filtered by the chosen row's UniqOrderId gives the rows that
 * HistoryHelper converts and prints.
 */
using LormeDor.Plugins.Front.Ixvania.DTOs;
using LormeDor.Plugins.Front.Ixvania.Properties;
using Resto.Front.Api;
using Resto.Front.Api.Extensions;
using Resto.Front.Api.UI;
using System;
using System.Linq;

namespace LormeDor.Plugins.Front.Ixvania.Observers
{
    /// <summary>
    /// Adds the order history button: a client's phone, one of their orders from the back office's
    /// sales report of the last DaysForSearch days, and its guest bill printed again.
    /// </summary>
    public class HistoryObserver : IDisposable
    {
        private readonly IDisposable _button;

        public HistoryObserver()
        {
            _button = PluginContext.Operations.AddButtonToPluginsMenu(Resources.GuestBill, ShowHistory);
            PluginContext.Log.Info("HistoryObserver started");
        }

        /// <summary>
        /// A failure is logged and shown, never thrown into the host.
        /// </summary>
        private void ShowHistory((IViewManager, IReceiptPrinter) obj)
        {
            // Taken before the try so the catch can still show its error popup.
            var viewManager = obj.Item1;
            try
            {
                // Pluses are stripped here and from the report's phones below, so a phone typed
                // with or without a leading plus matches one stored either way; a null dialog
                // result or phone ends as null through ?. and stops at the next check.
                var phone = viewManager.ShowExtendedInputDialog(Resources.EnterPhoneNumber, "",
                    new ExtendedInputDialogSettings
                    {
                        EnablePhone = true,
                        TabTitlePhone = Resources.EnterPhoneNumber
                    })?.PhoneNumber?.Replace("+", string.Empty);
                if (string.IsNullOrEmpty(phone))
                {
                    return;
                }

                // Whole days as yyyy-MM-dd strings: DaysForSearch 7 gives the range from seven
                // days before today through today.
                var dateFrom = DateTime.Today.AddDays(-AppSettings.Default.DaysForSearch).ToString("yyyy-MM-dd");
                var dateTo = DateTime.Today.ToString("yyyy-MM-dd");

                // A row without a phone gives null and never matches, since phone is non-empty by
                // this point.
                var orders = ApiServer.GetReport<OLAPResponse>(dateFrom, dateTo, ApiServer.TypeRequest.Preview).Data
                    .Where(row => row.DeliveryCustomerPhone?.Replace("+", string.Empty) == phone).ToList();
                if (orders.Count == 0)
                {
                    viewManager.ShowOkPopup(Resources.GuestBill, Resources.HistoryEmpty);
                    return;
                }

                // Entries are built in the order of orders, so the returned index points straight
                // into that list.
                var chosen = viewManager.ShowChooserPopup(Resources.OrderNumberHeader,
                    orders.Select(o => $"{Resources.Order} {o.OrderNum}  {o.PrechequeTime}  {o.DishDiscountSumInt}").ToList());
                // A negative index means no choice was made.
                if (chosen < 0)
                {
                    return;
                }

                // All rows sharing the chosen row's UniqOrderId are kept, since one order may span
                // several report rows.
                var rows = ApiServer.GetReport<OLAPResponse>(dateFrom, dateTo, ApiServer.TypeRequest.FullData).Data
                    .Where(row => row.UniqOrderId == orders[chosen].UniqOrderId).ToList();
                HistoryHelper.PrintHistory(HistoryHelper.OlapResultToIntermediateData(rows));
            }
            catch (Exception e)
            {
                PluginContext.Log.Error("Ошибка при печати истории заказа", e);
                viewManager.ShowOkPopup(Resources.ErrorPrint, e.Message);
            }
        }

        public void Dispose()
        {
            PluginContext.Log.Info("HistoryObserver Disposed");
            _button.Dispose();
        }
    }
}
