/*
 * Reads a machine-wide registry flag and, only when it equals YES, initializes the FDT3 runtime
 * frame early.
 */
using System;
using OEMFDTContainer.Runtime;

namespace PWDO_FDT
{
    public static class CCStaticHelper
    {
        public static void InitializeCC()
        {
            var earlyInitialize = PWUtil5.clsRegistry.GetRegValueString(Microsoft.Win32.Registry.LocalMachine, "SOFTWARE\\WOW6432Node\\PACTware\\PACTware 6.0\\PWDO\\{D9E8F758-745C-4729-B2A4-27BB838FA48D}", "", "FDT3EarlyInitalize", "NO");
            // Any casing of YES passes because of ToUpper, and every other value skips
            // initialization.
            if (earlyInitialize.ToUpper() != "YES")
                return;

            RuntimeFrameFdt3Initializer.Initialize(false);
        }
    }
}
