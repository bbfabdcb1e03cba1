namespace DALBELIO.Sdk.Unity
{
    /// <summary>
    /// What the game tells the portal SDK: its merchant and service IDs and the environment, one of
    /// the names in the dalbelio_environment resource.
    /// </summary>
    public class Config
    {
        public string MerchantId { get; set; }
        public string ServiceId { get; set; }
        public string Environment { get; set; }
    }
}
