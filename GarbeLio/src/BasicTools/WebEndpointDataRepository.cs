using System;
using System.Net;
using System.Text;
using System.Xml.Linq;
using CloudStairsEndPointConfig.ApplicationServices;

namespace GaltaNorBasicTools.Domain.Web
{
    /// <summary>
    /// Reads an endpoint's data from the endpoint web service named in the endpoint config:
    /// GET {address}endpoints/{id}/siteconfig and GET {address}endpoints/{id}/scopedcustomerid.
    /// An unknown endpoint, or any other HTTP failure, throws WebException.
    /// </summary>
    public class WebEndpointDataRepository
    {
        private readonly string _address = new EndPointConfig().WebService.Address;

        public XDocument GetSiteConfigXml(string endpointId, bool preserveWhitespace)
        {
            return XDocument.Parse(Download(endpointId, "siteconfig"), preserveWhitespace ? LoadOptions.PreserveWhitespace : LoadOptions.None);
        }

        public string GetScopedCustomerId(string endpointId)
        {
            return Download(endpointId, "scopedcustomerid");
        }

        private string Download(string endpointId, string item)
        {
            using (var client = new WebClient { Encoding = Encoding.UTF8 })
            {
                return client.DownloadString(new Uri(new Uri(_address), "endpoints/" + Uri.EscapeDataString(endpointId) + "/" + item));
            }
        }
    }
}
