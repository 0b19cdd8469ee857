/*
 * Shows the balance window for an order and the client found earlier, then returns the static
 * BalanceClient.
 */
using System.Net.Http;
using System.Windows;
using LormeDor.Plugins.Front.Ixvania.WPFs.FindClient.DTOs;
using LormeDor.Plugins.Front.Ixvania.WPFs.PointsWindow;
using LormeDor.Plugins.Front.Ixvania.WPFs.PointsWindow.DTOs;
using Newtonsoft.Json;
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.UI;

namespace LormeDor.Plugins.Front.Ixvania.WPFs.PointsWindow
{
    public class ShowBalanceWPF
    {
        public static BalanceClientDTO BalanceClient;

        public static BalanceClientDTO ShowPopup((IOrder order, IViewManager vm) obj, ClientInfo clientInfo)
        {
            UiDispatcher.DispatcherCallback(() =>
            {
                new CheckBalanceWPF(obj, clientInfo)
                {
                    AllowsTransparency = true,
                    Owner = null,
                    Topmost = true
                }.ShowDialog();
            });

            // Unlike ShowCheckClientWPF, the static field is not cleared on read, so a value from
            // an earlier call stays until something overwrites it.
            return BalanceClient;
        }
    }
}
