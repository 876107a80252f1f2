// Stand-in for the frame's interface library (PWID): event argument classes.
using System;
using PWID.Classes;
using PWID.Interfaces;

namespace PWID.EventArgs
{
    public class PACTwareEventBaseArgs : System.EventArgs
    {
    }

    public class PACTwareEventCancelBaseArgs : PACTwareEventBaseArgs
    {
        public bool Cancel { get; set; }
    }

    public class PACTwareEventShowWindowValidArgs : PACTwareEventCancelBaseArgs
    {
    }

    public class PACTwareEventShowMessageBoxValidArgs : PACTwareEventCancelBaseArgs
    {
    }

    public class PACTwareEventWindowArgs : PACTwareEventBaseArgs
    {
        public PACTwareEventWindowArgs(IPACTwareWindow window)
        {
            Window = window;
        }

        public IPACTwareWindow Window { get; }
    }

    public class PACTwareEventProjectNodeArgs : PACTwareEventBaseArgs
    {
        public PACTwareEventProjectNodeArgs(IPACTwareProjectNode node)
        {
            ProjectNode = node;
        }

        public IPACTwareProjectNode ProjectNode { get; }
    }

    public class PACTwareEventDiagnosisDataItemArgs : PACTwareEventBaseArgs
    {
        public PACTwareEventDiagnosisDataItemArgs(PACTwareDiagnosisDataItem dataitem)
        {
            DataItem = dataitem;
        }

        public PACTwareDiagnosisDataItem DataItem { get; }
    }

    // Raised when an asynchronous action of a node has finished.
    public class PACTwareEventActionBaseArgs : PACTwareEventBaseArgs
    {
        public PACTwareEventActionBaseArgs(string invokeid, bool result, Exception exception)
        {
            InvokeId = invokeid;
            Result = result;
            Exception = exception;
        }

        public string InvokeId { get; }
        public bool Result { get; }
        public Exception Exception { get; }
    }

    public class PACTwareEventActionObjectArgs : PACTwareEventActionBaseArgs
    {
        public PACTwareEventActionObjectArgs(string invokeid, bool result, Exception exception, object obj)
            : base(invokeid, result, exception)
        {
            Object = obj;
        }

        public object Object { get; }
    }

    public class PACTwareEventActionPersistentDataArgs : PACTwareEventActionBaseArgs
    {
        public PACTwareEventActionPersistentDataArgs(string invokeid, bool result, Exception exception, string data)
            : base(invokeid, result, exception)
        {
            Data = data;
        }

        public string Data { get; }
    }

    public class PACTwareEventActionPrintStreamArgs : PACTwareEventActionBaseArgs
    {
        public PACTwareEventActionPrintStreamArgs(string invokeid, bool result, Exception exception, string printstream)
            : base(invokeid, result, exception)
        {
            PrintStream = printstream;
        }

        public string PrintStream { get; }
    }

    public class PACTwareEventActionIdentificationInformationArgs : PACTwareEventActionBaseArgs
    {
        public PACTwareEventActionIdentificationInformationArgs(string invokeid, bool result, Exception exception, object information)
            : base(invokeid, result, exception)
        {
            Information = information;
        }

        public object Information { get; }
    }

    // Raised by the project database around saving the project.
    public class PACTwareEventActionProjectArgs : PACTwareEventActionBaseArgs
    {
        public PACTwareEventActionProjectArgs(string invokeid, bool result, Exception exception)
            : base(invokeid, result, exception)
        {
        }
    }
}
