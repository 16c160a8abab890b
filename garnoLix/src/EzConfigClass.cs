namespace garnoLix
{
    /// <summary>
    /// The settings read from EzConfig.json.
    /// </summary>
    public class EzConfigClass
    {
        public string SageDataPath { get; set; }
        public string DownloadFloder { get; set; }
    }
}
