/*
 * Client lookup response: a message plus a data object, reusing the Data class from the login
 * token DTOs.
 */
using LormeDor.Plugins.Front.Ixvania.WPFs.InputLogPas.DTOs;
using Newtonsoft.Json;

namespace LormeDor.Plugins.Front.Ixvania.WPFs.FindClient.DTOs
{
    public class ClientInfo
    {
        [JsonProperty("message")]
        public string Message { get; set; }
        
        [JsonProperty("data")]
        public Data Data { get; set; }
    }
}
