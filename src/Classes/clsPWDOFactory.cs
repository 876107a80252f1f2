/*
 * Creates device objects on FactoryLoadObject; its static constructor reads a machine-wide
 * registry value once per process to set FDT3Support and, when that is enabled, initializes the
 * FDT3 runtime.
 */
using System;
using PWID.Interfaces;
using PWUtil5;

namespace PWDO_FDT.Classes
{
    internal class clsPWDOFactory : clsPWBase, IPACTwareFactory
    {
        #region IPACTwareFactory Member
        public static bool FDT3Support { get; private set; }

        static clsPWDOFactory()
        {
            // The default is YES, and ToUpper lets "yes" count too.
            FDT3Support = (clsRegistry.GetRegValueString(Microsoft.Win32.Registry.LocalMachine, @"SOFTWARE\PACTware\PACTware 6.0\PWDO\{D9E8F758-745C-4729-B2A4-27BB838FA48D}", "", "FDT3SUPPORT", "YES").ToUpper() == "YES");
            if (FDT3Support)
            {
                OEMFDTContainer.Runtime.RuntimeFrameFdt3Initializer.Initialize(false);
            }
        }
        public IPACTwareDescriptor FactoryLoadObject()
        {
            return new clsPWDO();
        }

        #endregion
    }
}
