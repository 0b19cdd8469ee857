/*
 * Lets the cashier look up a loyalty client by phone, by card number or by a scanned QR code. The
 * phone and card buttons close this window, ask for the value in a view-manager input dialog and
 * query the client endpoint. The found ClientInfo is stored in the static
 * ShowCheckClientWPF.ClientInfo, where ShowPopup picks it up. The QR button only arms the static
 * _checkQr flag and asks for a scan. The scanner later calls OnBarcodeScanned, which uses that
 * flag once and posts the code through CheckSale. Every failed lookup shows the ClientNotFound
 * popup and logs the server reply or the exception.
 */
using System;
using System.Net.Http;
using System.Windows;
using LormeDor.Plugins.Front.Ixvania.WPFs.FindClient.DTOs;
using Resto.Front.Api;
using Newtonsoft.Json;
using LormeDor.Plugins.Front.Ixvania.Properties;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Extensions;
using Resto.Front.Api.UI;

namespace LormeDor.Plugins.Front.Ixvania.WPFs.FindClient
{
    public partial class CheckClientWPF : Window
    {
        /// <summary>
        /// Static so the click handlers reach the pair the latest constructor received; each new
        /// window replaces it.
        /// </summary>
        private static (IOrder order, IViewManager vm) _viewManager { get; set; }
        /// <summary>
        /// Static because the scan arrives in the static OnBarcodeScanned after this window has
        /// closed.
        /// </summary>
        private static bool _checkQr { get; set; } = false;

        public CheckClientWPF((IOrder, IViewManager) obj)
        {
            // If InitializeComponent throws, the error is logged and _viewManager keeps its
            // earlier value, since the assignment comes after it.
            try
            {
                InitializeComponent();
                _viewManager = obj;
            }
            catch (Exception e)
            {
                PluginContext.Log.Error("InitializeComponent er", e);
            }
        }

        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            btnCancel.Background = (System.Windows.Media.Brush)new System.Windows.Media.BrushConverter().ConvertFrom("#bfc15c");
            Close();
        }
        
        private async void BtnCheckClient_phone_Click(object sender, RoutedEventArgs e)
        {
            try
            {   
                Close();

                // Serializing the dialog result and reading it back as PhoneDto picks out its
                // PhoneNumber property by name. The leading "+" is stripped, and a missing phone
                // value makes this chain throw into the catch below.
                var readyString = JsonConvert.DeserializeObject<PhoneDto>(
                    JsonConvert.SerializeObject(_viewManager.vm.ShowExtendedInputDialog(
                        LormeDor.Plugins.Front.Ixvania.Properties.Resources.EnterPhoneNumber, "",
                        new ExtendedInputDialogSettings()
                        {
                            EnablePhone = true,
                            TabTitlePhone = LormeDor.Plugins.Front.Ixvania.Properties.Resources.EnterPhoneNumber
                        }))).PhoneNumber.Replace("+", string.Empty);
                
                // The plus is sent back as its URL escape %2b, so typing "+12345" gives
                // search_value=%2b12345, which the server decodes to +12345.
                var responseMessage = HttpClientIxvania.SendRequest("GET", "/api/v1/clients/single?search_value=%2b" + readyString, null, IxvaniaConstans.GetRequest);
                if (responseMessage.IsSuccessStatusCode)
                {
                    var responseString = responseMessage.Content.ReadAsStringAsync().Result;
                    var clientInfo = JsonConvert.DeserializeObject<ClientInfo>(responseString);
                    PluginContext.Log.Info($"Клиент с номером телефона +{readyString} был успешно найден");
                    // The lookup result reaches the caller only through this static field, which
                    // ShowPopup reads and then clears.
                    ShowCheckClientWPF.ClientInfo = clientInfo;
                }
                else
                {
                    // A non-success status is treated like a missing client; the window is already
                    // closed, so a retry needs a new search.
                    _viewManager.vm.ShowOkPopup(LormeDor.Plugins.Front.Ixvania.Properties.Resources.FindClint, LormeDor.Plugins.Front.Ixvania.Properties.Resources.ClientNotFound);
                    PluginContext.Log.Info("Клиент не найден " + responseMessage.Content.ReadAsStringAsync().Result);
                }
            }
            catch (Exception exception)
            {
                _viewManager.vm.ShowOkPopup(LormeDor.Plugins.Front.Ixvania.Properties.Resources.FindClint, LormeDor.Plugins.Front.Ixvania.Properties.Resources.ClientNotFound);
                PluginContext.Log.Error("Не удалось найти клиента: ", exception);
            }
        }
        
        private async void BtnCheckClient_card_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Close();

                // Same round trip as the phone handler, but here the value comes from
                // NumericString and is appended to the query without escaping.
                var readyString = JsonConvert.DeserializeObject<CardDTO>(JsonConvert.SerializeObject(_viewManager.vm.ShowExtendedInputDialog(
                    LormeDor.Plugins.Front.Ixvania.Properties.Resources.EnterCardNumber, "",
                    new ExtendedInputDialogSettings()
                    {
                        EnableNumericString = true,
                        TabTitleNumericString = LormeDor.Plugins.Front.Ixvania.Properties.Resources.EnterCardNumber
                    }))).NumericString;
                
                var responseMessage = HttpClientIxvania.SendRequest("GET", "/api/v1/clients/single?search_value=" + readyString, null, IxvaniaConstans.GetRequest);
        
                if (responseMessage.IsSuccessStatusCode)
                {
                    var responseString = responseMessage.Content.ReadAsStringAsync().Result;
                    var clientInfo = JsonConvert.DeserializeObject<ClientInfo>(responseString);
                    PluginContext.Log.Info($"Клиент с номером карты {readyString} был успешно найден " + responseMessage.Content.ReadAsStringAsync().Result);
                    ShowCheckClientWPF.ClientInfo = clientInfo;
                }
                else
                {
                    _viewManager.vm.ShowOkPopup(LormeDor.Plugins.Front.Ixvania.Properties.Resources.FindClint, LormeDor.Plugins.Front.Ixvania.Properties.Resources.ClientNotFound);
                    PluginContext.Log.Info($"Клиент с номером карты {readyString} был не найден " + responseMessage.Content.ReadAsStringAsync().Result);
                }
            }
            catch (Exception exception)
            {
                _viewManager.vm.ShowOkPopup(LormeDor.Plugins.Front.Ixvania.Properties.Resources.FindClint, LormeDor.Plugins.Front.Ixvania.Properties.Resources.ClientNotFound);
                PluginContext.Log.Error("CheckUser er ", exception);
            }
        }
        
         /// <summary>
         /// Returns CheckSale's result only while QR mode is armed. Otherwise, and on any
         /// exception, it returns false.
         /// </summary>
         public static bool OnBarcodeScanned((string qr, IOrder order, IOperationService operationService, IViewManager viewManager) arg)
         {
             try
             {
                 PluginContext.Log.Info("Qr scanning in progress");
                 PluginContext.Log.Info("Qr scanned: " + arg.qr);
                 if (_checkQr)
                 {
                     // QR mode serves one scan: it is off again before the lookup.
                     _checkQr = false;
                     // Exceptions from CheckSale, such as scanned text that is not JSON, reach the
                     // catch below with the flag already off.
                     return CheckSale(arg);
                 }
             }
             catch (Exception e)
             {
                 PluginContext.Log.Error(string.Format("{0}", e));
             }
             return false;
         }
         
         private static bool CheckSale((string qr, IOrder order, IOperationService operationService, IViewManager viewManager) arg)
         {
             // The scanned text itself must be JSON in the KeyDTO shape; that object is the body
             // posted to processScan.
             var key = JsonConvert.DeserializeObject<KeyDTO>(arg.qr);
             
             var responseMessage = HttpClientIxvania.SendRequest("POST", "/api/v1/transactions/processScan", key, IxvaniaConstans.PostRequest);
             if (responseMessage.IsSuccessStatusCode)
             {
                 var responseString = responseMessage.Content.ReadAsStringAsync().Result;
                 var clientInfo = JsonConvert.DeserializeObject<ClientInfo>(responseString);
                 PluginContext.Log.Info("Клиент по qr - "+ arg.qr +" был успешно найден");
                 ShowCheckClientWPF.ClientInfo = clientInfo;
                 // Success returns false and failure returns true, after the not-found popup.
                 return false;
             }

             arg.viewManager.ShowOkPopup(LormeDor.Plugins.Front.Ixvania.Properties.Resources.FindClint, LormeDor.Plugins.Front.Ixvania.Properties.Resources.ClientNotFound);
             PluginContext.Log.Error("Клиент с qr кодом " + arg.qr + " не был найден - " + responseMessage.Content.ReadAsStringAsync().Result);
             return true;
         }
         
        private async void BtnCheckClient_qr_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The flag is set before Close and the prompt, so a scan made while the prompt is
                // open is already handled.
                _checkQr = true;
                Close();
                _viewManager.vm.ShowOkPopup("QR", LormeDor.Plugins.Front.Ixvania.Properties.Resources.ScanQR);
            }
            catch (Exception exception)
            {
                // Close runs again here because the exception may come before or after the first
                // Close.
                Close();
                _viewManager.vm.ShowOkPopup("QR", LormeDor.Plugins.Front.Ixvania.Properties.Resources.ScanQrError);
                PluginContext.Log.Error("CheckUser er", exception);
            }
        }
    }
}
