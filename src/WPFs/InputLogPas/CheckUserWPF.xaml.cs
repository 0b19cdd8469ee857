/*
 * Staff login window. It posts the typed login and password to the auth endpoint. On success it
 * writes the returned token data to authData.json in the plugin data storage directory, then
 * offers to refresh the transport settings. Cancel skips the login but still offers that refresh.
 * The view manager and receipt printer pair is passed on to ShowRefreshTRNDataWPF.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Windows;
using System.Windows.Controls;
using LormeDor.Plugins.Front.Ixvania.SendingRequests.DTOs;
using Resto.Front.Api;
using LormeDor.Plugins.Front.Ixvania.WPFs.InputLogPas.DTOs;
using Newtonsoft.Json;
using LormeDor.Plugins.Front.Ixvania.Properties;
using Resto.Front.Api.UI;

namespace LormeDor.Plugins.Front.Ixvania.WPFs.InputLogPas
{
    public partial class CheckUserWPF : Window
    {
        public (IViewManager ViewManager, IReceiptPrinter ReceiptPrinter) vm {get; set;}
        public CheckUserWPF((IViewManager, IReceiptPrinter) obj)
        {
            InitializeComponent();
            vm = obj;
        }

        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
            // The refresh offer is shown after this window closes, so the transport window opens
            // on its own.
            if (vm.ViewManager.ShowOkCancelPopup("ApiTransport", LormeDor.Plugins.Front.Ixvania.Properties.Resources.IikoTrnRefresh))
            {
                ShowRefreshTRNDataWPF.ShowPopup(vm);
            }
            PluginContext.Log.Info("Данные транспорта не были обновлены");
        }

        private async void BtnCheckUser_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var userInfo = new UserData
                {
                    login = login.Text,
                    password = password.Text
                };
        
                var responseMessage = HttpClientIxvania.SendRequest("POST", "/auth/login/stuff", userInfo, IxvaniaConstans.AuthRequest);

                if (responseMessage.IsSuccessStatusCode)
                {
                    var tokenResponseDto = JsonConvert.DeserializeObject<TokenDTO>(responseMessage.Content.ReadAsStringAsync().Result);
        
                    // The file is overwritten on each successful login. Only the inner data object
                    // is stored, so for {"data":{"access_token":...}} the file holds just
                    // {"access_token":...}.
                    var savedSettingsPath = System.IO.Path.Combine(
                        Resto.Front.Api.PluginContext.Integration.GetDataStorageDirectoryPath(), 
                        "authData.json");
                    var save = JsonConvert.SerializeObject(tokenResponseDto.Data);
                    using (StreamWriter sw = new StreamWriter(savedSettingsPath, false))
                    {
                        sw.WriteLine(save);
                    }
        
                    // Order: close, confirm success, then offer the transport refresh, so the
                    // prompts follow one another.
                    Close();
                    vm.ViewManager.ShowOkPopup(LormeDor.Plugins.Front.Ixvania.Properties.Resources.Authorization, LormeDor.Plugins.Front.Ixvania.Properties.Resources.AuthorizationSuccessful);
                    if (vm.ViewManager.ShowOkCancelPopup("ApiTransport", LormeDor.Plugins.Front.Ixvania.Properties.Resources.IikoTrnRefresh))
                    {
                        ShowRefreshTRNDataWPF.ShowPopup(vm);
                    }
                    PluginContext.Log.Info("Авторизация прошла успешно, данные сохранены в EntityStorage");
                }
                else
                {
                    // Rejected credentials leave the window open for another attempt; only the
                    // exception path below closes it.
                    vm.ViewManager.ShowOkPopup(LormeDor.Plugins.Front.Ixvania.Properties.Resources.Authorization, LormeDor.Plugins.Front.Ixvania.Properties.Resources.AuthorizationWrongData);
                    PluginContext.Log.Error("Возникла ошибка при авторизации " + responseMessage.Content.ReadAsStringAsync().Result);
                }
            }
            catch (Exception exception)
            {
                Close();
                vm.ViewManager.ShowOkPopup(LormeDor.Plugins.Front.Ixvania.Properties.Resources.Authorization, LormeDor.Plugins.Front.Ixvania.Properties.Resources.AuthorizationWrongData);
                PluginContext.Log.Error("Возникла ошибка при авторизации", exception);
            }
        }
    }
}
