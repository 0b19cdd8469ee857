using LormeDor.Plugins.Front.Ixvania.WPFs.InputLogPas;
using Resto.Front.Api.UI;

namespace LormeDor.Plugins.Front.Ixvania.SendingRequests
{
    /// <summary>
    /// Staff sign-in: the menu button opens the sign-in window.
    /// </summary>
    public class AuthInIxvania
    {
        public void AuthIxvania((IViewManager, IReceiptPrinter) obj)
        {
            ShowCheckUserWPF.ShowPopup(obj);
        }
    }
}
