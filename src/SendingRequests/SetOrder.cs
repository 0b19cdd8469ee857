/*
 * Collects the host's orders whose status comes before Closed and flattens each into a Reserve
 * with its items and payments. The list goes to the "orders" route through Sender.Post, built only
 * when Sender invokes the lambda.
 */
using System.Linq;
using LormeDor.Plugins.Front.Ixvania.ProcessingRequests.DTOs;
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;

namespace LormeDor.Plugins.Front.Ixvania.SendingRequests
{
    /// <summary>
    /// Sends the open orders with their items and payments.
    /// </summary>
    public class SetOrder
    {
        public void SetOrderMethod()
        {
            // The < compare relies on the numeric order of OrderStatus values: only statuses
            // numbered below Closed are sent.
            Sender.Post("orders", () => PluginContext.Operations.GetOrders()
                .Where(o => o.Status < OrderStatus.Closed)
                .Select(o => new Reserve
                {
                    Guid = o.Id,
                    TableID = o.Tables.FirstOrDefault()?.Id.ToString(),
                    Number = o.Number.ToString(),
                    Comment = o.Comment,
                    waiter = o.Waiter?.Id.ToString(),
                    Items = o.Items.Select(i => new ItemInOrder { ProductId = i.Product.Id, Name = i.Product.Name, Amount = i.Amount, Price = i.Price }).ToList(),
                    Payments = o.Payments.Select(p => new PaymentItem { Guid = p.Type.Id, Kind = p.Type.Kind.ToString(), Sum = p.Sum }).ToList()
                }).ToList());
        }
    }
}
