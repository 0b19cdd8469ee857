/*
 * Reservation payload carrying its guest, items and payments. Some JSON names differ from the
 * properties: id maps to Guid, tableId to TableID and waiterId to waiter.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace LormeDor.Plugins.Front.Ixvania.ProcessingRequests.DTOs
{
    public class Reserve
    {
        /// <summary>
        /// The nullable Guid ids stay null when their key is absent.
        /// </summary>
        [JsonProperty("terminalGroupId")]
        public Guid? TerminalGroupId { get; set; }

        [JsonProperty("tableId")]
        public string TableID { get; set; }

        [JsonProperty("items")]
        public List<ItemInOrder> Items { get; set; }

        [JsonProperty("id")]
        public Guid? Guid { get; set; }

        [JsonProperty("guest")]
        public Guest Guest { get; set; }

        [JsonProperty("number")]
        public string Number { get; set; }

        [JsonProperty("comment")]
        public string Comment { get; set; }

        [JsonProperty("payments")]
        public List<PaymentItem> Payments { get; set; }

        [JsonProperty("waiterId")]
        public string waiter { get; set; }
    }
}
