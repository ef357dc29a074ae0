/*
 * ServiceExists checks the installed service list for an exact, case-sensitive ServiceName match,
 * unlike WinOS.OSRole, which ignores case.
 */
using System;
using System.Linq;
using System.ServiceProcess;

namespace Common
{
    public class Service
    {
        public Boolean ServiceExists(String ServiceName)
        {
            return ServiceController.GetServices().Any(serviceController => serviceController.ServiceName.Equals(ServiceName));
        }
    }
}
