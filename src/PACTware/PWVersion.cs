using System;
using System.Runtime.CompilerServices;

namespace PACTware
{
    static class PWVersion
    {
        /// <summary>
        /// Version and product strings kept as constants so that they are compiled into every use.
        /// </summary>
        public const String CVERSION = "6.1.0.15";
        public const String CCOMPANY = "Example Tools Association";
        public const String CPRODUCT = "PACTware";
        public const String CCOPYRIGHT = "Copyright © Example Tools Association";
    }
}
