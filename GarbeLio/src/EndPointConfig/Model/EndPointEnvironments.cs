using System.Collections.Generic;
using System.Linq;
using CloudStairsEndPointConfig.ApplicationServices;
using CloudStairsEndPointConfig.Model.Environments.Configs;
using CloudStairsEndPointConfig.Model.Environments.Types;

namespace CloudStairsEndPointConfig.Model
{
    /// <summary>
    /// The environment types the endpoint knows and the configured environments (the Environment
    /// elements of the file). Elements of an unknown type are left out.
    /// </summary>
    public class EndPointEnvironments
    {
        internal EndPointEnvironments(EndPointConfig owner)
        {
            Types = new[]
            {
                new EnvironmentType(owner, "MsSqlEnvironment", element => new MsSqlEnvironmentConfig(element)),
                new EnvironmentType(owner, "VBScriptEnvironment", element => new VBScriptEnvironmentConfig(element))
            };
            Configs = (from element in owner.Root.Elements("Environment")
                       join type in Types on (string)element.Attribute("Type") equals type.Type
                       select type.Load(element)).ToList();
        }

        public IList<EnvironmentConfig> Configs { get; }

        public IList<EnvironmentType> Types { get; }
    }
}
