// Stand-in for the frame application (host program): its GUI thread and its windows (control windows and progress windows).
using System;
using System.Drawing;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using PWID.EventArgs;
using PWID.Interfaces;
using PWUtil5;

namespace FrameStandIn
{
    // One dedicated STA thread running a WinForms message loop; calls are marshalled to it.
    public sealed class FrameGuiThread : IPACTwareGUIThreadInvoker
    {
        private readonly Thread m_Thread;
        private Control m_Marshal;

        private static FrameGuiThread s_Shared;

        // One GUI thread a process, as a frame has one; every kernel of the process uses it.
        public static FrameGuiThread Shared
        {
            get
            {
                lock (typeof(FrameGuiThread))
                    return s_Shared ?? (s_Shared = new FrameGuiThread());
            }
        }

        private FrameGuiThread()
        {
            var ready = new ManualResetEvent(false);
            m_Thread = new Thread(() =>
            {
                m_Marshal = new Control();
                m_Marshal.CreateControl();
                IntPtr handle = m_Marshal.Handle;
                ready.Set();
                Application.Run();
            });
            m_Thread.Name = "Frame GUI thread";
            m_Thread.IsBackground = true;
            m_Thread.SetApartmentState(ApartmentState.STA);
            m_Thread.Start();
            ready.WaitOne();
        }

        public bool InvokeRequired => Thread.CurrentThread != m_Thread;

        public object Invoke(Delegate method, params object[] args)
        {
            try { return InvokeRequired ? m_Marshal.Invoke(method, args) : method.DynamicInvoke(args); }
            catch (TargetInvocationException ex) when (ex.InnerException != null)
            {
                ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
                throw;
            }
        }

        public IAsyncResult BeginInvoke(Delegate method, params object[] args) => m_Marshal.BeginInvoke(method, args);

        public T Invoke<T>(Func<T> func) => (T)Invoke((Delegate)func);

        public void Invoke(Action action) => Invoke((Delegate)action);

        // Waits for a handle; on the GUI thread the message loop keeps running meanwhile.
        public void Wait(WaitHandle handle)
        {
            if (InvokeRequired)
            {
                handle.WaitOne();
                return;
            }
            while (!handle.WaitOne(10))
                Application.DoEvents();
        }
    }

    // A frame window: a form on the GUI thread showing a plug-in control, or a progress bar.
    public sealed class FrameWindow : IPACTwareWindow1
    {
        private readonly FrameKernel m_Kernel;
        private readonly CancellationTokenSource m_Cancel = new CancellationTokenSource();
        private readonly ManualResetEvent m_Unloaded = new ManualResetEvent(false);
        private readonly object m_Lock = new object();
        private ProgressBar m_Bar;
        private Label m_Text;
        private bool m_Unloading;

        // Created on the GUI thread.
        internal FrameWindow(FrameKernel kernel, IPACTwareDescriptor source, IPACTwareControl control, string caption)
        {
            m_Kernel = kernel;
            Id = clsGuid.GetGuid();
            Source = source;
            Control = control;
            Caption = caption ?? "";
            // Each window is its own top-level form at a fixed position, whereas a real frame
            // shows a plug-in's user interface inside its own main window.
            Form = new Form { Text = Caption, StartPosition = FormStartPosition.Manual, Location = new Point(20, 20) };
            if (control is Control ctl)
            {
                Size size = ctl.Size.Width > 50 && ctl.Size.Height > 50 ? ctl.Size : new Size(640, 480);
                Form.ClientSize = size;
                ctl.Dock = DockStyle.Fill;
                Form.Controls.Add(ctl);
            }
            else
            {
                Form.ClientSize = new Size(400, 90);
                m_Text = new Label { Location = new Point(10, 10), Size = new Size(380, 25) };
                m_Bar = new ProgressBar { Location = new Point(10, 45), Size = new Size(380, 25), Minimum = 0, Maximum = 100 };
                Form.Controls.Add(m_Text);
                Form.Controls.Add(m_Bar);
            }
            Form.FormClosing += (s, e) =>
            {
                if (!IsUnloaded && e.CloseReason == CloseReason.UserClosing)
                {
                    e.Cancel = true;
                    BeginUnload(clsGuid.GetGuid());
                }
            };
        }

        public string Id { get; }
        public IPACTwareDescriptor Source { get; }
        public IPACTwareControl Control { get; }
        public Form Form { get; }
        public string Caption { get; private set; }
        public string ProgressText { get; private set; } = "";
        public bool IsUnloaded { get; private set; }
        public WaitHandle UnloadedHandle => m_Unloaded;
        public CancellationToken ProgressCancellationToken => m_Cancel.Token;

        public event EventHandler<PACTwareEventCancelBaseArgs> UnloadValidEvent;

        internal event Action Unloaded;


        // Asks the window's owner whether it may close; false when a handler cancels.
        internal bool RaiseUnloadValid()
        {
            var e = new PACTwareEventCancelBaseArgs();
            UnloadValidEvent?.Invoke(this, e);
            return !e.Cancel;
        }

        public IAsyncResult BeginShow(string invokeid, AsyncCallback callback, object state)
        {
            return m_Kernel.Run(() =>
            {
                if (IsUnloaded) return false;
                m_Kernel.Gui.Invoke(() => Form.Show());
                return true;
            }, callback, state);
        }

        public bool EndShow(IAsyncResult asyncResult) => m_Kernel.End<bool>(asyncResult);

        public IAsyncResult BeginSetCaption(string invokeid, string caption, AsyncCallback callback = null, object state = null)
        {
            Caption = caption ?? "";
            Post(() => Form.Text = Caption);
            return m_Kernel.Done(true, callback, state);
        }

        public IAsyncResult BeginProgress(double progress, string text, AsyncCallback callback = null, object state = null)
        {
            ProgressText = text ?? "";
            Post(() =>
            {
                if (m_Bar != null) m_Bar.Value = (int)Math.Max(0, Math.Min(100, progress));
                if (m_Text != null) m_Text.Text = ProgressText;
            });
            return m_Kernel.Done(!IsUnloaded, callback, state);
        }

        // Asks UnloadValidEvent (a cancel keeps the window), then unloads the control (a refusal keeps
        // it too), then closes the form. A second call while one runs completes at once.
        public IAsyncResult BeginUnload(string invokeid, AsyncCallback callback = null, object state = null)
        {
            lock (m_Lock)
            {
                if (m_Unloading || IsUnloaded) return m_Kernel.Done(true, callback, state);
                m_Unloading = true;
            }
            return m_Kernel.Run(() =>
            {
                bool ok = false;
                try
                {
                    ok = RaiseUnloadValid();
                    if (ok && Control != null)
                    {
                        IAsyncResult r = m_Kernel.Gui.Invoke(() => Control.BeginUnload(invokeid, null, null));
                        m_Kernel.Gui.Wait(r.AsyncWaitHandle);
                        ok = Control.EndUnload(r);
                    }
                    if (ok) Close();
                    return ok;
                }
                finally { lock (m_Lock) m_Unloading = false; }
            }, callback, state);
        }

        public bool EndUnload(IAsyncResult asyncResult) => m_Kernel.End<bool>(asyncResult);

        // Closes the form without asking anybody.
        internal void Close()
        {
            lock (m_Lock)
            {
                if (IsUnloaded) return;
                IsUnloaded = true;
            }
            try { m_Kernel.Gui.Invoke(() => { Form.Close(); Form.Dispose(); }); }
            catch (Exception ex) { PWDebug.ShowException(ex); }
            m_Kernel.RemoveWindow(this);
            m_Unloaded.Set();
            Unloaded?.Invoke();
        }

        private void Post(Action action)
        {
            if (IsUnloaded) return;
            m_Kernel.Gui.BeginInvoke(new MethodInvoker(() =>
            {
                if (!Form.IsDisposed) action();
            }));
        }
    }
}
