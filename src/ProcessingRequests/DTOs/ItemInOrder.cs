using System;
using Newtonsoft.Json;

namespace LormeDor.Plugins.Front.Ixvania.ProcessingRequests.DTOs
{
    /// <summary>
    /// A line of an order: product, amount and price.
    /// </summary>
    public class ItemInOrder
    {
        [JsonProperty("productId")]
        public Guid ProductId { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("amount")]
        public decimal Amount { get; set; }

        [JsonProperty("price")]
        public decimal Price { get; set; }
    }
}
