using System;
using Resto.Front.Api;

namespace LormeDor.Plugins.Front.Ixvania.SendingRequests
{
    /// <summary>
    /// Sends one list of POS data; a failure is logged and never thrown, so the next list still goes.
    /// </summary>
    internal static class Sender
    {
        /// <summary>
        /// POST to /api/v1/ixvania/{what}.
        /// </summary>
        public static void Post(string what, Func<object> read)
        {
            try
            {
                var response = HttpClientIxvania.SendRequest("POST", "/api/v1/ixvania/" + what, read(), IxvaniaConstans.PostRequest);
                if (response == null || !response.IsSuccessStatusCode)
                {
                    PluginContext.Log.Error($"Не удалось отправить {what}");
                }
            }
            catch (Exception e)
            {
                PluginContext.Log.Error($"Не удалось отправить {what}", e);
            }
        }

        /// <summary>
        /// JSON-RPC request over the websocket.
        /// </summary>
        public static void Send<T>(WebSocketClient webSocket, string method, Func<T> read)
        {
            try
            {
                webSocket.SendAndLog(method, new RpcRequestConstructor<T>(method, read()).ResultRequest);
            }
            catch (Exception e)
            {
                PluginContext.Log.Error($"Не удалось отправить {method}", e);
            }
        }
    }
}
