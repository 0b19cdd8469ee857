namespace LormeDor.Plugins.Front.Ixvania.SendingRequests.DTOs
{
    /// <summary>
    /// Body of the staff login request.
    /// </summary>
    public class UserData
    {
        public string login { get; set; }
        public string password { get; set; }
    }
}
