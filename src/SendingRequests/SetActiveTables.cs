using System.Linq;
using LormeDor.Plugins.Front.Ixvania.ProcessingRequests.DTOs;
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;

namespace LormeDor.Plugins.Front.Ixvania.SendingRequests
{
    /// <summary>
    /// Sends each table that has an open order, with the order's status and open time.
    /// </summary>
    public class SetActiveTables
    {
        public void SetActiveTablesMethod()
        {
            Sender.Post("activeTables", () => PluginContext.Operations.GetOrders()
                .Where(o => o.Status < OrderStatus.Closed)
                .SelectMany(o => o.Tables.Select(t => new TableStatusInfo
                {
                    guid = t.Id.ToString(),
                    status = o.Status.ToString(),
                    openTime = o.OpenTime.ToString("yyyy-MM-ddTHH:mm:ss"),
                    table = t.Number.ToString()
                })).ToList());
        }
    }
}
