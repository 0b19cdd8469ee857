using System;
using Newtonsoft.Json;

namespace LormeDor.Plugins.Front.Ixvania.ProcessingRequests.DTOs
{
    /// <summary>
    /// A surcharge to put on an order: its discount type and the sum.
    /// </summary>
    public class Surcharge
    {
        [JsonProperty("surchargesTypeId")]
        public Guid SurchargesTypeId { get; set; }

        [JsonProperty("sum")]
        public decimal Sum { get; set; }
    }
}
