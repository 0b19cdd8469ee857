/*
 * Guest data with lowercase JSON names; a missing guid stays null.
 */
using System;
using Newtonsoft.Json;

namespace LormeDor.Plugins.Front.Ixvania.ProcessingRequests.DTOs
{
    public class Guest
    {
        [JsonProperty("guid")]
        public Guid? Guid { get; set; }

        [JsonProperty("coins")]
        public int Coins { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }
    }
}
