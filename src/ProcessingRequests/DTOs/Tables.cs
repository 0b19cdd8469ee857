/*
 * A table with its name and the GUID of its hall.
 */
namespace LormeDor.Plugins.Front.Ixvania.ProcessingRequests.DTOs
{
    internal class Tables
    {
        public string guid { get; set; }

        public string name { get; set; }

        public string hallGuid { get; set; }
    }
}
