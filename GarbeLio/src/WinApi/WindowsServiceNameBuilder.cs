using GaltaNorEndPointRuntime.Infrastructure;

namespace GarbeLio.WinApi
{
    /// <summary>
    /// Names the service after the product and the integrated systems, with the hash of the
    /// program's path, so each installed copy has its own service.
    /// </summary>
    public class WindowsServiceNameBuilder : IWindowsServiceNameProvider
    {
        public WindowsServiceNameBuilder(string productName, string exePath, string[] domainSystemNames)
        {
            ServiceName = productName + "_" + string.Join("_", domainSystemNames) + "_" + MD5HashCreator.CalculateHash(exePath);
        }

        public string ServiceName { get; }
    }
}
