namespace CloudStairsEndPointConfig.Model.WebService
{
    /// <summary>
    /// Where the endpoint web service is, e.g. https://host/ (the element WebService/Address).
    /// </summary>
    public class WebServiceSettings
    {
        public string Address { get; set; }
    }
}
