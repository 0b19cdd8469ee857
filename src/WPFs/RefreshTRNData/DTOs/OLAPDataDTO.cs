namespace LormeDor.Plugins.Front.Ixvania.WPFs.RefreshTRNData.DTOs
{
    /// <summary>
    /// Contents of TRNData.json: the back office's address and the login for its reports.
    /// </summary>
    public class OLAPDataDTO
    {
        public string login { get; set; }
        public string password { get; set; }
        public string URL { get; set; }
    }
}
