/*
 * Login response wrapper {"data":{...}}. Its Data class also serves as the client payload in
 * ClientInfo, so one class carries both token and client fields. Keys absent from a given response
 * keep their defaults, null or 0.
 */
using Newtonsoft.Json;

namespace LormeDor.Plugins.Front.Ixvania.WPFs.InputLogPas.DTOs
{
    public class TokenDTO
    {
        [JsonProperty("data")] 
        public Data Data { get; set; }
    }
    
    public class Data
    {
        [JsonProperty("access_token")]
        public string AccessToken { get; set; }

        [JsonProperty("refresh_token")] 
        public string RefreshToken { get; set; }

        [JsonProperty("company_id")]
        public int CompanyId { get; set; }

        [JsonProperty("stuff_id")]
        public int StuffId { get; set; }

        [JsonProperty("client_id")]
        public string ClientId { get; set; }

        [JsonProperty("bonus")]
        public double Bonus { get; set; }

        [JsonProperty("max_percent")]
        public decimal MaxPercent { get; set; }
    }
}
