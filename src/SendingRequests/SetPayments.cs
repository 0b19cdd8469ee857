/*
 * Posts each payment type to the "payments" route as an anonymous {guid, name, kind} object, with
 * kind as the enum member's name.
 */
using System.Linq;
using Resto.Front.Api;

namespace LormeDor.Plugins.Front.Ixvania.SendingRequests
{
    /// <summary>
    /// Sends the host's payment types.
    /// </summary>
    public class SetPayments
    {
        public void SetPaymentsMethod()
        {
            Sender.Post("payments", () => PluginContext.Operations.GetPaymentTypes()
                .Select(p => new { guid = p.Id.ToString(), name = p.Name, kind = p.Kind.ToString() }).ToList());
        }
    }
}
