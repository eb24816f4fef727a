using System;
using System.IO;
using System.Xml.Linq;
using CloudStairsEndPointConfig.Model;
using CloudStairsEndPointConfig.Model.WebService;

namespace CloudStairsEndPointConfig.ApplicationServices
{
    /// <summary>
    /// The endpoint's configuration, read from Config\EndPointConfig.xml under the current
    /// directory when this is made. A missing file throws.
    /// </summary>
    public class EndPointConfig
    {
        private readonly string _filePath = Environment.CurrentDirectory + @"\Config\EndPointConfig.xml";
        private readonly XDocument _document;

        public EndPointConfig()
        {
            using (var reader = new StreamReader(_filePath))
            {
                _document = XDocument.Load(reader);
            }
            WebService = new WebServiceSettings { Address = (string)Root.Element("WebService")?.Element("Address") };
            Environments = new EndPointEnvironments(this);
        }

        public string EndPointId
        {
            get { return (string)Root.Element("EndPointId"); }
        }

        public string EndPointCertificate
        {
            get { return (string)Root.Element("EndPointCertificate"); }
        }

        public WebServiceSettings WebService { get; }

        public EndPointEnvironments Environments { get; }

        internal XElement Root
        {
            get { return _document.Root; }
        }

        /// <summary>
        /// Writes the whole document, with every change made through this instance, to the file.
        /// </summary>
        internal void Save()
        {
            using (var writer = new StreamWriter(_filePath))
            {
                _document.Save(writer);
            }
        }
    }
}
