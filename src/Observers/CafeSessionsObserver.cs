/*
 * Reports cafe-session opening and closing over a WebSocket. The constructor subscribes to both
 * platform notifications, and each one maps to an open or closed flag. The flag is packed with the
 * terminal's main-terminal setting into a GetTerminalStatus RPC request. Both subscriptions last
 * until Dispose.
 */
using LormeDor.Plugins.Front.Ixvania.ProcessingRequests.DTOs;
using Resto.Front.Api;
using Resto.Front.Api.UI;
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;

namespace LormeDor.Plugins.Front.Ixvania.Observers
{
    internal class CafeSessionsObserver : IDisposable
    {
        private readonly CompositeDisposable _subscriptions;

        public CafeSessionsObserver()
        {
            _subscriptions = new CompositeDisposable();
            _subscriptions.Add(PluginContext.Notifications.CafeSessionClosing.Subscribe(CafeSessionClosing));
            _subscriptions.Add(PluginContext.Notifications.CafeSessionOpening.Subscribe(CafeSessionOpening));
            PluginContext.Log.Info("CafeSessionsObserver started");
        }

        /// <summary>
        /// The notification tuple is not used, so opening always reports true and closing always
        /// reports false.
        /// </summary>
        private void CafeSessionOpening((IReceiptPrinter receiptPrinter, IViewManager) obj)
        {
            SendCafeSessionStatus(true);
        }

        private void CafeSessionClosing((IReceiptPrinter receiptPrinter, IViewManager) obj)
        {
            SendCafeSessionStatus(false);
        }

        /// <summary>
        /// IsMain is read from the host terminal settings each time a message is sent, so every
        /// message carries the current setting.
        /// </summary>
        private void SendCafeSessionStatus(bool isOpen)
        {
            var status = new TerminalStatus()
            {
                IsCafeSessionOpen = isOpen,
                IsMain = PluginContext.Operations.GetHostTerminalSettings().IsMainTerminal
            };
            var request = new RpcRequestConstructor<TerminalStatus>("GetTerminalStatus", status);
            WebSocketClient.GetInstance().SendAndLog("GetTerminalStatus", request.ResultRequest);
        }

        public void Dispose()
        {
            PluginContext.Log.Info("CafeSessionsObserver Disposed");
            _subscriptions.Dispose();
        }
    }
}
