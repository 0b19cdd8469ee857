using System.Windows;
using LormeDor.Plugins.Front.Ixvania.WPFs.FindClient.DTOs;
using Resto.Front.Api;
using LormeDor.Plugins.Front.Ixvania.WPFs.FindClient;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.UI;
using Application = System.Windows.Application;

namespace LormeDor.Plugins.Front.Ixvania.WPFs.FindClient
{
    /// <summary>
    /// Shows the client search window and returns the client found by the last lookup.
    /// </summary>
    public class ShowCheckClientWPF
    {
        public static ClientInfo ClientInfo;

        /// <summary>
        /// Returns the client that the window's lookup stored in the static ClientInfo, or null when
        /// it found none; the field is cleared as it is read, so a later failed search gets null.
        /// </summary>
        public static ClientInfo ShowPopup((IOrder order, IViewManager vm) obj)
        {
            UiDispatcher.DispatcherCallback(() =>
            {
                new CheckClientWPF(obj) 
                {  
                    AllowsTransparency = true, 
                    Owner = null,
                    Topmost = true,
                }.ShowDialog();
            });
            
            var clientInfo = ClientInfo;
            ClientInfo = null;
            return clientInfo;
        }
    }
}
