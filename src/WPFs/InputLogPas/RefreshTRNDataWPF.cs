/*
 * Form for the transport settings: login, password and URL. Confirming serializes them as
 * OLAPDataDTO and overwrites TRNData.json in the plugin data storage directory. It then shows a
 * success popup; any exception closes the window and shows the wrong-data popup. Nothing here
 * contacts a server, so the values are stored exactly as typed.
 */
using System;
using System.IO;
using System.Windows;
using LormeDor.Plugins.Front.Ixvania.Properties;
using LormeDor.Plugins.Front.Ixvania.WPFs.RefreshTRNData.DTOs;
using Resto.Front.Api;
using Newtonsoft.Json;
using Resto.Front.Api.UI;

namespace LormeDor.Plugins.Front.Ixvania.WPFs.InputLogPas
{
    public partial class RefreshTRNDataWPF : Window
    {
        /// <summary>
        /// The same view manager and receipt printer pair CheckUserWPF hands on; only ViewManager
        /// is used here.
        /// </summary>
        public (IViewManager ViewManager, IReceiptPrinter ReceiptPrinter) vm { get; set; }

        public RefreshTRNDataWPF((IViewManager, IReceiptPrinter) obj)
        {
            InitializeComponent();
            vm = obj;
        }

        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private async void BtnCheckUser_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var transportInfo = new OLAPDataDTO
                {
                    login = login.Text,
                    password = password.Text,
                    URL = textBoxURL.Text
                };

                var value = JsonConvert.SerializeObject(transportInfo);
                // Passing false to StreamWriter replaces any earlier file, so TRNData.json holds
                // only the latest entry.
                using (var sw = new StreamWriter(Path.Combine(Resto.Front.Api.PluginContext.Integration.GetDataStorageDirectoryPath(), "TRNData.json"), false))
                {
                    sw.WriteLine(value);
                }
                Close();
                vm.ViewManager.ShowOkPopup("ApiTransport", LormeDor.Plugins.Front.Ixvania.Properties.Resources.ApiTransportSuccessfulRefresh);
                PluginContext.Log.Info("Новые данные записаны в TRNData.json");
            }
            catch (Exception exception)
            {
                // A failed write, for example if the storage directory cannot be opened, ends up
                // here; the window closes and no settings are saved.
                Close();
                vm.ViewManager.ShowOkPopup("ApiTransport", LormeDor.Plugins.Front.Ixvania.Properties.Resources.ApiTransportWrongData);
                PluginContext.Log.Error("CheckUser er", exception);
            }
        }
    }
}
