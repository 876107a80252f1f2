// Stand-in for the FDT container runtime (OEMFDTContainer.Runtime.Exceptions): errors of the runtime and of the DTMs it drives.
using System;

namespace OEMFDTContainer.Runtime.Exceptions
{
    public class RuntimeFrameException : Exception
    {
        public RuntimeFrameException(object source, string message) : this(source, message, null) { }

        public RuntimeFrameException(object source, string message, Exception innerException) : base(message, innerException) { }
    }

    public class DTMException : Exception
    {
        public DTMException(string message) : base(message) { }
    }

    public class DTMNotInstalledException : DTMException
    {
        public DTMNotInstalledException(string message) : base(message) { }
    }

    public class DTMOnlineRequestException : DTMException
    {
        public DTMOnlineRequestException(string message) : base(message) { }
    }

    public class DTMOfflineRequestException : DTMException
    {
        public DTMOfflineRequestException(string message) : base(message) { }
    }

    public class DTMFunctionNotSupportedException : DTMException
    {
        public DTMFunctionNotSupportedException(string message) : base(message) { }
    }
}
