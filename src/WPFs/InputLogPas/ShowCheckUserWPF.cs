/*
 * Opens the staff login window through UiDispatcher.DispatcherCallback as a transparent, topmost,
 * ownerless modal dialog. It passes along the view manager and receipt printer pair.
 */
using LormeDor.Plugins.Front.Ixvania.WPFs.InputLogPas;
using Resto.Front.Api;
using Resto.Front.Api.UI;

namespace LormeDor.Plugins.Front.Ixvania.WPFs.InputLogPas
{
    public class ShowCheckUserWPF
    {
        public static void ShowPopup((IViewManager vm, IReceiptPrinter printer) obj)
        {
            UiDispatcher.DispatcherCallback(() =>
            {
                new CheckUserWPF(obj) 
                {  
                    AllowsTransparency = true, 
                    Owner = null,
                    Topmost = true,
                }.ShowDialog();
            });
        }
    }
}
