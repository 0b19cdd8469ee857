/*
 * The constructor works out the write-off cap once from the order's ResultSum and the client's
 * data, then fills the labels and captions from Resources. One button puts the cap into the amount
 * box. Cancel clears the static ShowBalanceWPF.BalanceClient and closes. Write-off parses the box
 * and stores a BalanceClientDTO there before closing, so that static is the window's only result.
 */
using System;
using System.Windows;
using LormeDor.Plugins.Front.Ixvania.WPFs.FindClient.DTOs;
using LormeDor.Plugins.Front.Ixvania.WPFs.PointsWindow.DTOs;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.UI;

namespace LormeDor.Plugins.Front.Ixvania.WPFs.PointsWindow
{
    /// <summary>
    /// Shows the client's bonus and the most that can be written off; the choice goes to
    /// ShowBalanceWPF.BalanceClient.
    /// </summary>
    public partial class CheckBalanceWPF : Window
    {
        /// <summary>
        /// Read for the cap and again for the sums in the result.
        /// </summary>
        private readonly IOrder _order;

        private readonly ClientInfo _clientInfo;

        /// <summary>
        /// As DeliveryObserver computes it: MaxPercent of the order's sum, capped at the bonus.
        /// </summary>
        private readonly decimal _maxToWriteOff;

        public CheckBalanceWPF((IOrder order, IViewManager vm) obj, ClientInfo clientInfo)
        {
            InitializeComponent();
            _order = obj.order;
            _clientInfo = clientInfo;
            // Fixed at construction; a later change to the order's sum moves neither the cap nor
            // the labels.
            _maxToWriteOff = Math.Min(_order.ResultSum * (clientInfo.Data.MaxPercent / 100), (decimal)clientInfo.Data.Bonus);

            balanceLabel.Content = $"{LormeDor.Plugins.Front.Ixvania.Properties.Resources.Balance}: {clientInfo.Data.Bonus}";
            toPayLabel.Content = $"{LormeDor.Plugins.Front.Ixvania.Properties.Resources.TotalToPay}: {_maxToWriteOff}";
            calculateLabel.Content = LormeDor.Plugins.Front.Ixvania.Properties.Resources.Calculate;
            btnFullAmount.Content = LormeDor.Plugins.Front.Ixvania.Properties.Resources.FullAmount;
            btnCancel.Content = LormeDor.Plugins.Front.Ixvania.Properties.Resources.CancelButton;
            btnWriteOff.Content = LormeDor.Plugins.Front.Ixvania.Properties.Resources.WriteOffButton;
        }

        private void FullAmount_Click(object sender, RoutedEventArgs e)
        {
            // Formatted with the current culture, which the TryParse in WriteOffButton_Click also
            // uses, so the text parses back to the same value.
            amount.Text = _maxToWriteOff.ToString();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            // Null is the cancel result; it also drops any value an earlier window left there.
            ShowBalanceWPF.BalanceClient = null;
            Close();
        }

        /// <summary>
        /// An empty or unreadable amount shows WriteSumToPay and keeps the window open.
        /// </summary>
        private void WriteOffButton_Click(object sender, RoutedEventArgs e)
        {
            if (!decimal.TryParse(amount.Text, out var payedBonus))
            {
                error_message.Content = LormeDor.Plugins.Front.Ixvania.Properties.Resources.WriteSumToPay;
                return;
            }

            // SumCheck is what remains after the bonus: a ResultSum of 500 with 120 typed gives
            // SumCheck 380 and PayedBonus 120.
            ShowBalanceWPF.BalanceClient = new BalanceClientDTO
            {
                ClientId = _clientInfo.Data.ClientId,
                CrmId = "11",
                SumOrder = _order.ResultSum,
                SumCheck = _order.ResultSum - payedBonus,
                PayedBonus = payedBonus
            };
            Close();
        }
    }
}
