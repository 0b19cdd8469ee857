using Newtonsoft.Json;

namespace LormeDor.Plugins.Front.Ixvania.ProcessingRequests.DTOs
{
    /// <summary>
    /// Whether the cafe session is open, and whether this is the main terminal.
    /// </summary>
    public class TerminalStatus
    {
        [JsonProperty("isCafeSessionOpen")]
        public bool IsCafeSessionOpen { get; set; }

        [JsonProperty("isMain")]
        public bool IsMain { get; set; }
    }
}
