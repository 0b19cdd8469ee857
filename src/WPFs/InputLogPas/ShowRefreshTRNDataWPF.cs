/*
 * Opens the transport settings window through UiDispatcher.DispatcherCallback as a transparent,
 * topmost, ownerless modal dialog. It is the step CheckUserWPF offers after login or cancel.
 */
using LormeDor.Plugins.Front.Ixvania.WPFs.InputLogPas;
using Resto.Front.Api;
using Resto.Front.Api.UI;

namespace LormeDor.Plugins.Front.Ixvania.WPFs.InputLogPas
{
    public class ShowRefreshTRNDataWPF
    {
        public static void ShowPopup((IViewManager vm, IReceiptPrinter printer) obj)
        {
            UiDispatcher.DispatcherCallback(() =>
            {
                new RefreshTRNDataWPF(obj) 
                {  
                    AllowsTransparency = true, 
                    Owner = null,
                    Topmost = true,
                }.ShowDialog();
            });
        }
    }
}
