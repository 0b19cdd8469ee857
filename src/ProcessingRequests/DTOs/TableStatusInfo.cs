/*
 * Status of one table with its open time and table reference, all kept as strings.
 */
namespace LormeDor.Plugins.Front.Ixvania.ProcessingRequests.DTOs
{
    public class TableStatusInfo
    {
        public string guid { get; set; }
        public string status { get; set; }
        public string openTime { get; set; }
        public string table { get; set; }
    }
}
