// Stand-in for the maker's utility library (PWUtil5): asynchronous actions on the thread pool and their results.
using System;
using System.Runtime.ExceptionServices;
using System.Threading;
using PWID.Interfaces;

namespace PWUtil5
{
    public class AsyncResultNoResult : IAsyncResult
    {
        private readonly AsyncCallback m_Callback;
        private readonly object m_State;
        private readonly object m_Lock = new object();
        private ManualResetEvent m_Event;
        private int m_Claimed;
        private volatile int m_Completed;
        private Exception m_Exception;

        public AsyncResultNoResult(AsyncCallback callback, object state)
        {
            m_Callback = callback;
            m_State = state;
        }

        public object AsyncState => m_State;
        public bool CompletedSynchronously => m_Completed == 1;
        public bool IsCompleted => m_Completed != 0;

        public WaitHandle AsyncWaitHandle
        {
            get
            {
                lock (m_Lock)
                {
                    if (m_Event == null) m_Event = new ManualResetEvent(IsCompleted);
                    return m_Event;
                }
            }
        }

        internal virtual object ResultValue => null;

        public void SetAsCompleted(Exception exception) => SetAsCompleted(exception, false);

        public void SetAsCompleted(Exception exception, bool completedSynchronously) => Complete(exception, completedSynchronously, null);

        // Only the first completion counts; later ones are traced and dropped.
        protected void Complete(Exception exception, bool completedSynchronously, Action storeResult)
        {
            if (Interlocked.Exchange(ref m_Claimed, 1) != 0)
            {
                PWDebug.ShowData(1, "AsyncResult completed twice; the later result is ignored");
                return;
            }
            storeResult?.Invoke();
            m_Exception = exception;
            m_Completed = completedSynchronously ? 1 : 2;
            lock (m_Lock)
            {
                m_Event?.Set();
            }
            m_Callback?.Invoke(this);
        }

        public void EndInvoke()
        {
            if (!IsCompleted) AsyncWaitHandle.WaitOne();
            if (m_Exception != null) ExceptionDispatchInfo.Capture(m_Exception).Throw();
        }
    }

    public class AsyncResult<TResult> : AsyncResultNoResult
    {
        private TResult m_Result;

        public AsyncResult(AsyncCallback callback, object state) : base(callback, state) { }

        internal override object ResultValue => m_Result;

        public void SetAsCompleted(TResult result) => SetAsCompleted(result, false);

        public void SetAsCompleted(TResult result, bool completedSynchronously) => Complete(null, completedSynchronously, () => m_Result = result);

        public new TResult EndInvoke()
        {
            base.EndInvoke();
            return m_Result;
        }
    }

    public class ActionParameter
    {
        public ActionParameter(AsyncResultNoResult asyncresult) : this(asyncresult, "") { }

        public ActionParameter(AsyncResultNoResult asyncresult, string invokeid)
        {
            AsyncResult = asyncresult;
            InvokeId = invokeid ?? "";
        }

        public AsyncResultNoResult AsyncResult { get; }
        public string InvokeId { get; }
    }

    public class ActionParameterResult1<T1> : ActionParameter
    {
        public ActionParameterResult1(AsyncResultNoResult asyncresult, string invokeid, T1 result1) : base(asyncresult, invokeid)
        {
            Result1 = result1;
        }

        public T1 Result1 { get; }
    }

    public class ActionParameterResult2<T1, T2> : ActionParameterResult1<T1>
    {
        public ActionParameterResult2(AsyncResultNoResult asyncresult, string invokeid, T1 result1, T2 result2) : base(asyncresult, invokeid, result1)
        {
            Result2 = result2;
        }

        public T2 Result2 { get; }
    }

    public static class AsyncResultFactory
    {
        public static IAsyncResult StartAction(ActionParameter par, WaitCallback threadcallback) => StartAction(par, threadcallback, null);

        // Without an invoker the work runs on the thread pool. With one it runs on the GUI thread:
        // at once when the caller is already there (so a following End cannot dead-lock), else posted.
        public static IAsyncResult StartAction(ActionParameter par, WaitCallback threadcallback, IPACTwareGUIThreadInvoker guithreadinvoker)
        {
            if (par == null) throw new ArgumentNullException(nameof(par));
            WaitCallback run = state => Run(par, threadcallback);
            if (guithreadinvoker == null)
                ThreadPool.QueueUserWorkItem(run);
            else if (!guithreadinvoker.InvokeRequired)
                run(null);
            else
                guithreadinvoker.BeginInvoke(run, new object[] { null });
            return par.AsyncResult;
        }

        private static void Run(ActionParameter par, WaitCallback threadcallback)
        {
            try
            {
                threadcallback(par);
            }
            catch (Exception ex)
            {
                PWDebug.ShowException(ex);
                if (par.AsyncResult != null && !par.AsyncResult.IsCompleted) par.AsyncResult.SetAsCompleted(ex, false);
            }
        }

        private static AsyncResultNoResult Wait(IAsyncResult result)
        {
            var ar = result as AsyncResultNoResult;
            if (ar == null) throw new ArgumentException("Not a result of AsyncResultFactory.StartAction", nameof(result));
            ar.EndInvoke();
            return ar;
        }

        public static void EndAction(IAsyncResult result) => Wait(result);

        public static T EndAction<T>(IAsyncResult result) where T : class => Wait(result).ResultValue as T;

        public static bool EndActionBool(IAsyncResult result) => Wait(result).ResultValue is bool b && b;

        public static string EndActionString(IAsyncResult result) => Wait(result).ResultValue as string;
    }
}
