namespace SolvaRia.Headsets.Headsets
{
    /// <summary>
    /// A connected headset or handset, as reported for usage tracking.
    /// </summary>
    public class ConnectedHeadset
    {
        public string ManufacturerName { get; set; } = string.Empty;
        public string ProductName { get; set; } = string.Empty;
    }
}
