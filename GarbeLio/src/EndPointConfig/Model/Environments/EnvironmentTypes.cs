using System;
using System.Xml.Linq;
using CloudStairsEndPointConfig.ApplicationServices;
using CloudStairsEndPointConfig.Model.Environments.Configs;

namespace CloudStairsEndPointConfig.Model.Environments.Types
{
    /// <summary>
    /// A kind of environment the endpoint can be configured with, e.g. MsSqlEnvironment.
    /// </summary>
    public class EnvironmentType
    {
        private readonly EndPointConfig _owner;
        private readonly Func<XElement, IEnvironmentSettings> _readConfig;

        internal EnvironmentType(EndPointConfig owner, string type, Func<XElement, IEnvironmentSettings> readConfig)
        {
            _owner = owner;
            Type = type;
            _readConfig = readConfig;
        }

        public string Type { get; }

        /// <summary>
        /// A new, empty environment of this type on this machine; its Save() adds it to the file.
        /// </summary>
        public EnvironmentConfig NewOnPremisesConfig()
        {
            return Load(new XElement("Environment"));
        }

        internal EnvironmentConfig Load(XElement element)
        {
            return new EnvironmentConfig(_owner, element, Type, _readConfig(element));
        }
    }
}
