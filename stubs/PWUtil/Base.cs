// Stand-in for the maker's utility library (PWUtil5): base classes of the plug-in's objects and actions, and frame call helpers.
using System;
using System.Threading;
using PWID.Enumerations;
using PWID.Interfaces;

namespace PWUtil5
{
    public class clsBase : IDisposable
    {
        public bool IsDisposed { get; private set; }

        public void Dispose()
        {
            if (IsDisposed) return;
            Dispose(true);
            IsDisposed = true;
            GC.SuppressFinalize(this);
        }

        protected virtual bool Dispose(bool disposing) => true;

        protected void ShowData(int level, string text) => PWDebug.ShowData(this, level, text);
    }

    // An object the frame knows: a descriptor with an id made once per object.
    public class clsPWBase : clsBase, IPACTwareDescriptor
    {
        private readonly string m_Id = clsGuid.GetGuid();

        protected virtual string IPACTwareDescriptor_id => m_Id;

        protected virtual PACTwareEnumObjectTyp IPACTwareDescriptor_ObjectTyp => default(PACTwareEnumObjectTyp);

        protected virtual string IPACTwareInfomation_Name => GetType().Name;

        public string Id => IPACTwareDescriptor_id;
    }

    public enum enumPWActionState
    {
        Idle = 0,
        Running = 1,
        Done = 2,
        Error = 3,
        Canceled = 4,
    }

    // An action that runs on the thread pool once started and reports its end through SetState.
    public abstract class clsPWBaseAction : clsPWBase
    {
        private int m_State = (int)enumPWActionState.Idle;

        protected clsPWBaseAction(IPACTwareUIKernel uikernel)
        {
            UIKernel = uikernel;
        }

        protected IPACTwareUIKernel UIKernel { get; private set; }

        public string ErrorText { get; private set; } = "";

        public bool StartAction()
        {
            if (Interlocked.CompareExchange(ref m_State, (int)enumPWActionState.Running, (int)enumPWActionState.Idle) != (int)enumPWActionState.Idle)
                return false;
            ThreadPool.QueueUserWorkItem(_ =>
            {
                try
                {
                    DoStartAction();
                }
                catch (Exception ex)
                {
                    PWDebug.ShowException(ex);
                    SetErrorText(ex.Message);
                    SetState(enumPWActionState.Error);
                }
            });
            return true;
        }

        protected abstract void DoStartAction();

        protected void SetErrorText(string text) => ErrorText = text ?? "";

        // A finished action (done, error, canceled) keeps its state.
        protected void SetState(enumPWActionState state)
        {
            int old = m_State;
            if (old == (int)state || old >= (int)enumPWActionState.Done) return;
            if (Interlocked.CompareExchange(ref m_State, (int)state, old) != old) return;
            OnStateChanged(state);
        }

        protected virtual void OnStateChanged(enumPWActionState state)
        {
            if (state == enumPWActionState.Error) PWDebug.ShowData(this, 1, "Action failed: " + ErrorText);
        }

        protected override bool Dispose(bool disposing)
        {
            UIKernel = null;
            return base.Dispose(disposing);
        }
    }

    // Frame calls that wait for their end.
    public static class AsyncActionHelper
    {
        public static PACTwareEnumMessageReturn ShowMessageBox(IPACTwareUIKernel kernel, object owner, string message, string caption, PACTwareEnumMessageTypes types)
        {
            IAsyncResult r = kernel.BeginShowMessageBox(clsGuid.GetGuid(false), owner as IPACTwareDescriptor, message, caption, types, null, null);
            if (r == null) throw new InvalidOperationException("The frame refused to show the message box.");
            return kernel.EndShowMessageBox(r);
        }

        public static bool ShowModalWindow(IPACTwareUIKernel kernel, IPACTwareDescriptor source, PACTwareEnumUserinterfaceType uityp, string typinfo, object owner)
        {
            IAsyncResult r = kernel.BeginShowModalWindow(clsGuid.GetGuid(false), source, uityp, typinfo, null, null);
            return r != null && kernel.EndShowModalWindow(r);
        }

        public static bool UnloadWindow(IPACTwareWindow window)
        {
            IAsyncResult r = window.BeginUnload(clsGuid.GetGuid(false), null, null);
            return r != null && window.EndUnload(r);
        }
    }
}
