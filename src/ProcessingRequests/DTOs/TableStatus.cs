/*
 * Table status paired with the GUID of a reserve, all kept as strings.
 */
namespace LormeDor.Plugins.Front.Ixvania.ProcessingRequests.DTOs
{
    internal class TableStatus
    {
        public string guid { get; set; }
        public string status { get; set; }
        public string reserveGUID { get; set; }
    }
}
