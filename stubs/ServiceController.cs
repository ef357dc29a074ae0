// Stand-in for the Windows service control manager under Mono, whose
// ServiceController.GetServices() is not implemented: the services are the subkeys of
// HKLM\SYSTEM\CurrentControlSet\Services in the registry, where Windows keeps them. Mono's
// registry keeps key names in lower case, so the names listed here are lower case.
using System.Linq;
using Microsoft.Win32;

namespace System.ServiceProcess
{
    public class ServiceController
    {
        public string ServiceName { get; private set; }

        public static ServiceController[] GetServices()
        {
            using (RegistryKey services = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Services"))
            {
                if (services == null)
                {
                    return new ServiceController[0];
                }
                return services.GetSubKeyNames().Select(name => new ServiceController { ServiceName = name }).ToArray();
            }
        }
    }
}
