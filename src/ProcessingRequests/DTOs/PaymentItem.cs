using System;
using Newtonsoft.Json;

namespace LormeDor.Plugins.Front.Ixvania.ProcessingRequests.DTOs
{
    /// <summary>
    /// A payment of an order: its payment type, the type's kind and the sum.
    /// </summary>
    public class PaymentItem
    {
        [JsonProperty("guid")]
        public Guid Guid { get; set; }

        [JsonProperty("kind")]
        public string Kind { get; set; }

        [JsonProperty("sum")]
        public decimal Sum { get; set; }
    }
}
