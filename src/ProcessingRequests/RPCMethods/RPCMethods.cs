using System;
using System.Collections.Generic;
using JsonRpc;
using LormeDor.Plugins.Front.Ixvania.ProcessingRequests.DTOs;
using Resto.Front.Api;

namespace LormeDor.Plugins.Front.Ixvania.ProcessingRequests.RPCMethods
{
    /// <summary>
    /// Methods the service calls over the websocket; constructing the instance registers them.
    /// </summary>
    public class RPCMethods : JsonRpcService
    {
        [JsonRpcMethod]
        public bool PayOrder(Guid reserveId, List<PaymentItem> payments, List<Surcharge> surcharges = null)
        {
            PluginContext.Log.Info($"PayOrder {reserveId}");
            return Helpers.PayOrder(reserveId, PluginContext.Operations.AuthenticateByPin("<USER_PIN>"), payments, surcharges);
        }
    }
}
