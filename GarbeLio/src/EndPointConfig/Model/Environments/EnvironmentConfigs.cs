using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Xml.Linq;
using CloudStairsEndPointConfig.ApplicationServices;

namespace CloudStairsEndPointConfig.Model.Environments.Configs
{
    /// <summary>
    /// One configured environment: &lt;Environment Id="" Name="" Type=""&gt; with its type's
    /// settings inside.
    /// </summary>
    public class EnvironmentConfig
    {
        private readonly EndPointConfig _owner;
        private readonly XElement _element;

        internal EnvironmentConfig(EndPointConfig owner, XElement element, string type, IEnvironmentSettings config)
        {
            _owner = owner;
            _element = element;
            Type = type;
            Config = config;
            Id = (string)element.Attribute("Id");
            Name = (string)element.Attribute("Name");
        }

        public string Id { get; set; }

        public string Name { get; set; }

        public string Type { get; }

        /// <summary>
        /// The type's settings: MsSqlEnvironmentConfig or VBScriptEnvironmentConfig.
        /// </summary>
        public dynamic Config { get; }

        /// <summary>
        /// Writes this environment into its element, adding a new one to the file, and saves the
        /// file.
        /// </summary>
        public void Save()
        {
            _element.RemoveAll();
            _element.Add(new XAttribute("Id", Id), new XAttribute("Name", Name), new XAttribute("Type", Type));
            ((IEnvironmentSettings)Config).Store(_element);
            if (_element.Parent == null)
            {
                _owner.Root.Add(_element);
            }
            _owner.Save();
        }
    }

    internal interface IEnvironmentSettings
    {
        void Store(XElement element);
    }

    /// <summary>
    /// A SQL Server database, kept as its connection string.
    /// </summary>
    public class MsSqlEnvironmentConfig : IEnvironmentSettings
    {
        internal MsSqlEnvironmentConfig(XElement element)
        {
            ConnectionStringBuilder = new SqlConnectionStringBuilder((string)element.Element("ConnectionString") ?? "");
        }

        public SqlConnectionStringBuilder ConnectionStringBuilder { get; }

        void IEnvironmentSettings.Store(XElement element)
        {
            element.Add(new XElement("ConnectionString", ConnectionStringBuilder.ConnectionString));
        }
    }

    /// <summary>
    /// The scripts' runtime, with named values kept as text: &lt;Data Key=""&gt;value&lt;/Data&gt;.
    /// </summary>
    public class VBScriptEnvironmentConfig : IEnvironmentSettings
    {
        internal VBScriptEnvironmentConfig(XElement element)
        {
            Data = element.Elements("Data").ToDictionary(data => (string)data.Attribute("Key"), data => (object)data.Value);
        }

        public Dictionary<string, object> Data { get; }

        void IEnvironmentSettings.Store(XElement element)
        {
            element.Add(Data.Select(pair => new XElement("Data", new XAttribute("Key", pair.Key), pair.Value)));
        }
    }
}
