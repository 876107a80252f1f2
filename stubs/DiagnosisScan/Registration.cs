// Stand-in for the set-up of a diagnosis scan component: its registry entry under <frame key>DiagnosisScan.
using System.IO;
using Microsoft.Win32;

namespace StandInDiagnosisScan
{
    public static class Registration
    {
        public const string KeyName = "StandIn";

        // HKLM\<localMachineRegistryPath>DiagnosisScan\StandIn: Path, Object and Supported\FDTTYPE = FDT_1_2_1.
        // The key path is joined as the plug-in joins it when it reads the entry.
        public static void Register(string localMachineRegistryPath, string assemblyPath)
        {
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(KeyPath(localMachineRegistryPath)))
            {
                key.SetValue("Path", assemblyPath);
                key.SetValue("Object", typeof(DiagnosisScanComponent).Name);
                using (RegistryKey supported = key.CreateSubKey("Supported"))
                    supported.SetValue("FDTTYPE", "FDT_1_2_1");
            }
        }

        private static string KeyPath(string localMachineRegistryPath)
        {
            return Path.Combine(localMachineRegistryPath, "DiagnosisScan") + "\\" + KeyName;
        }
    }
}
