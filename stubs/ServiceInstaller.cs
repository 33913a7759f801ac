// Stand-in for the Windows service control manager behind xEngine.Framework.ServiceInstaller,
// which Mono on Linux lacks. A service is installed when a file named after it stands in
// <CommonApplicationData>/ServiceStandIn (/usr/share/ServiceStandIn under Mono); the file
// holds its state, Running or Stopped.
using System;
using System.IO;

namespace xEngine.Framework
{
    public static class ServiceInstaller
    {
        private static string StateFile(string serviceName)
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "ServiceStandIn", serviceName);
        }

        public static bool ServiceIsInstalled(string serviceName)
        {
            return File.Exists(StateFile(serviceName));
        }

        public static void StopService(string serviceName)
        {
            File.WriteAllText(StateFile(serviceName), "Stopped");
        }

        public static void StartService(string serviceName)
        {
            File.WriteAllText(StateFile(serviceName), "Running");
        }
    }
}
