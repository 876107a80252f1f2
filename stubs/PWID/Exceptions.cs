// Stand-in for the frame's interface library (PWID): exceptions the frame and plug-in exchange.
using System;
using PWID.Interfaces;

namespace PWID.Exceptions
{
    public class PACTwareException : Exception
    {
        public PACTwareException(string message) : base(message) { }
    }

    public class PACTwareExceptionUserCancel : PACTwareException
    {
        public PACTwareExceptionUserCancel() : base("The action was cancelled by the user.") { }
    }

    public class PACTwareExceptionActionCancelled : PACTwareException
    {
        public PACTwareExceptionActionCancelled() : base("The action was cancelled.") { }
    }

    public class PACTwareExceptionFunctionAlreadyRunning : PACTwareException
    {
        public PACTwareExceptionFunctionAlreadyRunning() : base("A function of this node is already running.") { }
    }

    public class PACTwareExceptionInternalError : PACTwareException
    {
        public PACTwareExceptionInternalError(string message) : base(message) { }
    }

    // The message is meant to be shown to the user as it is.
    public class PACTwareExceptionUserMessage : PACTwareException
    {
        public PACTwareExceptionUserMessage(string message) : base(message) { }
    }

    public class PACTwareExceptionProjectNodeNotConncted : PACTwareException
    {
        public PACTwareExceptionProjectNodeNotConncted(IPACTwareDescriptor node)
            : base("The project node " + (node != null ? node.Id : "") + " is not connected.")
        {
            Node = node;
        }

        public IPACTwareDescriptor Node { get; }
    }
}
