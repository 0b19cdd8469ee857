/*
 * A user reference with only an id and a name.
 */
namespace LormeDor.Plugins.Front.Ixvania.ProcessingRequests.DTOs
{
    public class Users
    {
        public string guid { get; set; }
        public string name { get; set; }
    }
}
