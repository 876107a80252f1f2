// Stand-in for the maker's utility library (PWUtil5): debug and trace output, written to System.Diagnostics.Trace.
using System;
using System.Diagnostics;

namespace PWUtil5
{
    public enum enumPWDebugLevel
    {
        Error = 1,
    }

    public enum enumPWIDDebugArea
    {
        GUID_Interface = 1,
    }

    public class clsFdtBase
    {
        public enum enumInterpretError
        {
            InterpretError = 1,
            InterpretTrace = 4,
        }
    }

    public class clsTimeMeasure
    {
        private readonly Stopwatch m_Watch = Stopwatch.StartNew();

        public double ElapsedMilliseconds => m_Watch.Elapsed.TotalMilliseconds;
    }

    public class clsPerformanceTime
    {
        private readonly Stopwatch m_Watch = new Stopwatch();

        public void SetStart() => m_Watch.Restart();

        public double TimeElapstMS => m_Watch.Elapsed.TotalMilliseconds;
    }

    public static class PWDebug
    {
        // Method entry/exit tracing is off unless the "PWDebug" switch is raised in the app config.
        private static readonly TraceSwitch m_Switch = new TraceSwitch("PWDebug", "PWDO trace output", "Warning");

        private static string Caller(int skip)
        {
            var method = new StackFrame(skip + 1, false).GetMethod();
            return method == null ? "?" : method.DeclaringType?.Name + "." + method.Name;
        }

        private static void Write(int level, string text)
        {
            if (level == 1) Trace.TraceError(text);
            else Trace.WriteLine(text, "PWDO");
        }

        private static string Source(object src) => src == null ? "" : (src is string s ? s : src.GetType().Name) + ": ";

        public static void TraceIn()
        {
            if (m_Switch.TraceVerbose) Trace.WriteLine("> " + Caller(1), "PWDO");
        }

        public static void TraceOut()
        {
            if (m_Switch.TraceVerbose) Trace.WriteLine("< " + Caller(1), "PWDO");
        }

        public static void TraceOut(clsTimeMeasure tm)
        {
            if (m_Switch.TraceVerbose)
                Trace.WriteLine("< " + Caller(1) + (tm == null ? "" : " (" + tm.ElapsedMilliseconds.ToString("0.0") + " ms)"), "PWDO");
        }

        public static void TraceFdtIn(string text, object node)
        {
            if (m_Switch.TraceInfo) Trace.WriteLine("FDT > " + Source(node) + text, "PWDO");
        }

        public static void TraceFdtOut(string text, object node)
        {
            if (m_Switch.TraceInfo) Trace.WriteLine("FDT < " + Source(node) + text, "PWDO");
        }

        public static void ShowData(int level, string text) => Write(level, text);

        public static void ShowData(Enum level, string text) => Write(Convert.ToInt32(level), text);

        public static void ShowData(object src, int level, string text) => Write(level, Source(src) + text);

        public static void ShowData(object src, Enum level, string text) => Write(Convert.ToInt32(level), Source(src) + text);

        public static void ShowData(object src, object node, int level, string text) => Write(level, Source(src) + Source(node) + text);

        public static void ShowError(object src, string text) => Write(1, Source(src) + text);

        public static void ShowException(Exception ex) => Write(1, Caller(1) + ": " + ex);

        public static void ShowException(Exception ex, string text) => Write(1, Caller(1) + ": " + text + ": " + ex);
    }
}
