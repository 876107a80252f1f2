// Stand-in for the frame application (host program): the kernel a host creates to load the device object and run its jobs.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using PWID.Classes;
using PWID.Enumerations;
using PWID.EventArgs;
using PWID.Exceptions;
using PWID.Interfaces;
using PWID.Intern.Interfaces;
using PWUtil5;

namespace FrameStandIn
{
    public sealed class FrameSystemInformation : IPACTwareSystemInformation
    {
        internal FrameSystemInformation(string path)
        {
            Path = System.IO.Path.GetFullPath(path);
            XSLTemplatePath = System.IO.Path.Combine(Path, "XSL");
            XMLSchemaPath = System.IO.Path.Combine(Path, "XMLSchemas") + System.IO.Path.DirectorySeparatorChar;
            CommonAppSettingsPath = System.IO.Path.Combine(Path, "Settings");
            foreach (string dir in new[] { Path, XSLTemplatePath, XMLSchemaPath, CommonAppSettingsPath, System.IO.Path.Combine(Path, "Dtms"), System.IO.Path.Combine(Path, "Fdt3", "DTMs"), System.IO.Path.Combine(Path, "Fdt3", "DtmInstaller") })
                Directory.CreateDirectory(dir);
            try { KeyMain = Registry.LocalMachine.CreateSubKey(LocalMachineRegistryPath.TrimEnd('\\')); }
            catch (Exception) { KeyMain = Registry.LocalMachine.OpenSubKey(LocalMachineRegistryPath.TrimEnd('\\')); }
        }

        public string Path { get; }
        public string XSLTemplatePath { get; }
        public string XMLSchemaPath { get; }
        public string CommonAppSettingsPath { get; }
        public string LocalMachineRegistryPath => "SOFTWARE\\PACTware\\PACTware 6.0\\";
        public string LocalMachineRegistryCorePath => "SOFTWARE\\PACTware\\PACTware 6.0\\Core\\";
        public RegistryKey KeyMain { get; }
        // The project tree the runtime stand-in answers the DTMs' topology requests from.
        internal IPACTwareProject Project { get; set; }
    }

    // A message box the frame was asked to show, and the answer it gave.
    public sealed class FrameMessage
    {
        public string Caption { get; internal set; }
        public string Text { get; internal set; }
        public PACTwareEnumMessageTypes Types { get; internal set; }
        public PACTwareEnumMessageReturn Answer { get; internal set; }
        public bool Suppressed { get; internal set; }

        public override string ToString() => "[" + Caption + "] " + Text + " (" + Types + ") -> " + Answer + (Suppressed ? " (suppressed)" : "");
    }

    public sealed class FrameKernel : IPACTwareKernel, IPACTwareUIKernel, IPACTwareUIKernelInt, IPACTwareAction2,
        IPACTwareDiagnosis, IPACTwareErrorHandler, IDisposable
    {
        private readonly List<FrameWindow> m_Windows = new List<FrameWindow>();
        private readonly List<FrameMessage> m_Messages = new List<FrameMessage>();
        private readonly List<string> m_Errors = new List<string>();
        private readonly FrameProject m_Project;
        private readonly FrameDatabase m_Database;
        private readonly FrameSystemInformation m_SystemInformation;
        private readonly FrameGuiThread m_Gui;

        public FrameKernel(string systemPath)
        {
            m_SystemInformation = new FrameSystemInformation(systemPath);
            m_Gui = FrameGuiThread.Shared;
            m_Project = new FrameProject(this);
            m_SystemInformation.Project = m_Project;
            m_Database = new FrameDatabase(this);
        }

        #region Host helpers
        public IPACTwareDeviceInt DeviceObject { get; private set; }
        public string DeviceItemName { get; private set; } = "";
        public FrameGuiThread Gui => m_Gui;
        public FrameProject FrameProject => m_Project;
        public FrameDatabase FrameDatabase => m_Database;
        public PACTwareEnumMessageReturn MessageBoxAnswer { get; set; } = PACTwareEnumMessageReturn.Yes;
        public int Language { get; set; } = 1033;

        public ReadOnlyCollection<FrameMessage> Messages
        {
            get { lock (m_Messages) return m_Messages.ToList().AsReadOnly(); }
        }

        public ReadOnlyCollection<string> ErrorMessages
        {
            get { lock (m_Errors) return m_Errors.ToList().AsReadOnly(); }
        }

        // The frame's loading: the factory of the plug-in assembly creates the device object.
        public IPACTwareDeviceInt LoadDeviceObject(string pluginAssemblyPath)
        {
            Assembly assembly = Assembly.LoadFrom(pluginAssemblyPath);
            Type type = assembly.GetType("PWDO_FDT.Classes.clsPWDOFactory", false)
                ?? LoadableTypes(assembly).First(t => typeof(IPACTwareFactory).IsAssignableFrom(t) && !t.IsAbstract);
            var factory = (IPACTwareFactory)Activator.CreateInstance(type, true);
            var device = (IPACTwareDeviceInt)factory.FactoryLoadObject();
            DeviceObject = device;
            DeviceItemName = Path.GetFileNameWithoutExtension(pluginAssemblyPath);
            device.Initialize(this);
            device.SetPersistentData(m_Database.GetDeviceItem(DeviceItemName));
            return device;
        }

        private static IEnumerable<Type> LoadableTypes(Assembly assembly)
        {
            try { return assembly.GetTypes(); }
            catch (ReflectionTypeLoadException ex) { return ex.Types.Where(t => t != null); }
        }

        // Updates the catalogue under the device object's progress window; null when cancelled.
        public ReadOnlyCollection<IPACTwareCatalogueNode> UpdateCatalogue()
        {
            IAsyncResult r = DeviceObject.BeginGetCatalogueNodes(clsGuid.GetGuid(), CancellationToken.None, null, null);
            return DeviceObject.EndGetCatalogueNodes(r);
        }

        public string AddNode(string parentid, string catalogueid)
        {
            return m_Project.EndAddProjectNodeFromCatalogue(m_Project.BeginAddProjectNodeFromCatalogue(clsGuid.GetGuid(), parentid, catalogueid, true, null, null));
        }

        public bool RemoveNode(string nodeid)
        {
            return m_Project.EndRemoveProjectNode(m_Project.BeginRemoveProjectNode(clsGuid.GetGuid(), nodeid, null, null));
        }

        // Asks the node for its diagnosis and tells the subscribers of ProjectNodeDiagnosisUpdateEvent.
        public PACTwareDiagnosisDataItem UpdateDiagnosis(string nodeid)
        {
            var node = (IPACTwareProjectNodeDiagnosisInt)m_Project.GetProjectNode(nodeid);
            PACTwareDiagnosisDataItem item = node.EndUpdateDiagnosisData(node.BeginUpdateDiagnosisData(false, null, null));
            if (item != null) ProjectNodeDiagnosisUpdateEvent?.Invoke(this, new PACTwareEventDiagnosisDataItemArgs(item));
            return item;
        }

        // Opens a window with the control of the source; returns once it is initialised and shown (null when refused).
        public IPACTwareWindow OpenWindow(IPACTwareDescriptor source, PACTwareEnumUserinterfaceType uityp, string typinfo)
        {
            var valid = new PACTwareEventShowWindowValidArgs();
            ShowWindowValidEvent?.Invoke(this, valid);
            return valid.Cancel ? null : ShowControl(source, uityp, typinfo);
        }

        public bool CloseWindow(IPACTwareWindow window) => window.EndUnload(window.BeginUnload(clsGuid.GetGuid(), null, null));

        // The form's client area with its child controls drawn one by one (Mono draws no children itself).
        public void SaveScreenshot(IPACTwareWindow window, string pngPath)
        {
            Form form = ((FrameWindow)window).Form;
            m_Gui.Invoke(() =>
            {
                Application.DoEvents();
                using (var bmp = new Bitmap(Math.Max(1, form.ClientSize.Width), Math.Max(1, form.ClientSize.Height)))
                {
                    form.BringToFront();
                    form.Refresh();
                    Application.DoEvents();
                    try
                    {
                        using (Graphics g = Graphics.FromImage(bmp)) g.CopyFromScreen(form.PointToScreen(Point.Empty), Point.Empty, bmp.Size);
                    }
                    catch (Exception ex)
                    {
                        PWDebug.ShowData(2, "Screen copy failed, drawing the controls: " + ex.Message);
                        using (Graphics g = Graphics.FromImage(bmp)) g.Clear(form.BackColor);
                        foreach (Control child in form.Controls.Cast<Control>().Reverse()) Draw(child, bmp, child.Location);
                    }
                    bmp.Save(pngPath, ImageFormat.Png);
                }
            });
        }

        private static void Draw(Control control, Bitmap bmp, Point offset)
        {
            if (!control.Visible || control.Width <= 0 || control.Height <= 0) return;
            control.DrawToBitmap(bmp, new Rectangle(offset, control.Size));
            foreach (Control child in control.Controls.Cast<Control>().Reverse())
                Draw(child, bmp, new Point(offset.X + child.Left, offset.Y + child.Top));
        }

        // Saves the project: the nodes hand over their data (the DTM data sets go into the DTM table), then the item tree is written.
        public void Save(string file)
        {
            foreach (IPACTwareProjectNode node in m_Project.Collection)
            {
                try
                {
                    if (node is IPACTwareProjectNodeInt pint && node.NodeTyp != PACTwareEnumProjectNodeTyp.Channel)
                        pint.EndGetPersistentData(pint.BeginGetPersistentData(true, null, null));
                }
                catch (Exception ex) { AddError(node, ex.Message); }
            }
            m_Database.Save(file);
        }

        // Closes the current project and restores the saved one; a node that fails is reported and skipped.
        public void Load(string file)
        {
            foreach (IPACTwareProjectNode node in m_Project.Collection.Where(n => n.Parents.Count == 0).ToList())
                m_Project.Remove(node);
            m_Database.Load(file);
            FrameDataItem item = m_Database.GetDeviceItem(DeviceItemName);
            DeviceObject.SetPersistentData(item);
            if (DeviceObject.CatalogueNodes.Count == 0)
                UpdateCatalogue();
            Restore(item, null);
        }

        private void Restore(FrameDataItem item, IPACTwareProjectNode parent)
        {
            foreach (FrameDataItem child in item.Items.Cast<FrameDataItem>().Where(i => i.IsObject && (i.Value as string) != "CHANNEL"))
            {
                IPACTwareProjectNode node;
                try
                {
                    node = DeviceObject.RestoreProjectNode(child, parent);
                    if (parent is IPACTwareProjectNodeInt pint)
                        pint.EndOnAddChild(pint.BeginOnAddChild(node, null, null));
                    m_Project.AddTree(node);
                }
                catch (Exception ex)
                {
                    AddError(parent, child.Name + ": " + ex.Message);
                    continue;
                }
                Restore(child, node);
                foreach (IPACTwareProjectNode channel in node.Children)
                {
                    if (child.GetItem(channel.Id) is FrameDataItem chitem)
                        Restore(chitem, channel);
                }
            }
        }

        public void Dispose()
        {
            foreach (FrameWindow window in WindowCollection.Cast<FrameWindow>())
            {
                IAsyncResult r = window.BeginUnload(clsGuid.GetGuid());
                if (!r.AsyncWaitHandle.WaitOne(5000) || !window.EndUnload(r)) window.Close();
            }
            try { DeviceObject?.Terminate(); }
            catch (Exception ex) { PWDebug.ShowException(ex); }
        }
        #endregion

        #region Async helpers
        internal IAsyncResult Run<T>(Func<T> work, AsyncCallback callback, object state)
        {
            var result = new AsyncResult<T>(callback, state);
            ThreadPool.QueueUserWorkItem(_ =>
            {
                try { result.SetAsCompleted(work(), false); }
                catch (Exception ex) { result.SetAsCompleted(ex, false); }
            });
            return result;
        }

        internal IAsyncResult Done<T>(T value, AsyncCallback callback, object state)
        {
            var result = new AsyncResult<T>(callback, state);
            result.SetAsCompleted(value, true);
            return result;
        }

        internal T End<T>(IAsyncResult asyncResult)
        {
            var result = (AsyncResult<T>)asyncResult;
            if (!result.IsCompleted) m_Gui.Wait(result.AsyncWaitHandle);
            return result.EndInvoke();
        }

        internal void RemoveWindow(FrameWindow window)
        {
            lock (m_Windows) m_Windows.Remove(window);
        }

        private void AddError(IPACTwareDescriptor source, string message)
        {
            lock (m_Errors) m_Errors.Add((source != null ? source.Id + ": " : "") + message);
        }
        #endregion

        #region Windows
        // The control for a source: a project node hands it over itself, others name a control type.
        private IPACTwareControl GetControl(IPACTwareDescriptor source, PACTwareEnumUserinterfaceType uityp, string typinfo)
        {
            PACTwareUserInterfaceInformation info = null;
            if (source is IPACTwareControlInformation ci)
                info = ci.EndGetUserInterfaceInfo(ci.BeginGetUserInterfaceInfo(uityp, typinfo, null, null));
            if (source is IPACTwareProjectNodeInt pn)
            {
                bool useinfo = info != null && info.UiTyp != PACTwareEnumUserinterfaceType.Unknown;
                IPACTwareControl control = pn.EndGetWindowControl(pn.BeginGetWindowControl(useinfo ? info.UiTyp : uityp, useinfo ? info.UiTypInfo : typinfo, null, null));
                if (control != null) return control;
            }
            if (string.IsNullOrEmpty(info?.ControlName)) return null;
            Type type = source.GetType().Assembly.GetType(info.ControlName, false, true)
                ?? AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(info.ControlName, false, true)).FirstOrDefault(t => t != null)
                ?? throw new PACTwareException("Control type " + info.ControlName + " not found");
            return m_Gui.Invoke(() => (IPACTwareControl)Activator.CreateInstance(type, true));
        }

        private FrameWindow ShowControl(IPACTwareDescriptor source, PACTwareEnumUserinterfaceType uityp, string typinfo)
        {
            IPACTwareControl control = GetControl(source, uityp, typinfo);
            if (control == null) return null;
            FrameWindow window = m_Gui.Invoke(() => new FrameWindow(this, source, control, ""));
            lock (m_Windows) m_Windows.Add(window);
            IAsyncResult init = m_Gui.Invoke(() => control.BeginInitialize(clsGuid.GetGuid(), window, source, Language, null, null));
            bool ok = false;
            try
            {
                m_Gui.Wait(init.AsyncWaitHandle);
                ok = control.EndInitialize(init);
            }
            finally
            {
                if (!ok) window.Close();
            }
            if (!ok) return null;
            // A status dialog closes when a button of its control sets a dialog result, as a dialog does.
            if (uityp == PACTwareEnumUserinterfaceType.StatusDlg)
                m_Gui.Invoke(() => { foreach (Button b in All(window.Form).OfType<Button>().Where(b => b.DialogResult != DialogResult.None)) b.Click += (s, e) => window.BeginUnload(clsGuid.GetGuid()); });
            m_Gui.Invoke(() => window.Form.Show());
            return window;
        }

        private FrameWindow ShowProgress(IPACTwareDescriptor source, string caption)
        {
            FrameWindow window = m_Gui.Invoke(() =>
            {
                var w = new FrameWindow(this, source, null, caption);
                w.Form.Show();
                return w;
            });
            lock (m_Windows) m_Windows.Add(window);
            return window;
        }

        private static IEnumerable<Control> All(Control c) => c.Controls.Cast<Control>().SelectMany(x => new[] { x }.Concat(All(x)));

        // The user accepts the modal window: the first list entry is selected and an OK button pressed.
        private void AcceptModal(FrameWindow window)
        {
            List<Control> controls = All(window.Form).ToList();
            foreach (ListView list in controls.OfType<ListView>())
                if (list.SelectedItems.Count == 0 && list.Items.Count > 0) list.Items[0].Selected = true;
            Button ok = controls.OfType<Button>().FirstOrDefault(b => b.Text.Trim().ToUpperInvariant() == "OK" || b.Name.ToUpperInvariant().EndsWith("OK"));
            if (ok != null) ok.PerformClick();
            else window.BeginUnload(clsGuid.GetGuid());
        }
        #endregion

        #region IPACTwareKernel
        public IPACTwareProject Project => m_Project;
        public IPACTwareDatabase Database => m_Database;
        public IPACTwareDiagnosis Diagnosis => this;
        public IPACTwareErrorHandler ErrorHandler => this;
        public IPACTwareAction Action => this;
        public IPACTwareUIKernel UserInterface => this;
        /// <summary>
        /// Every caller gets all rights here, whatever user is working; a real frame reports the
        /// role of the user who is logged in.
        /// </summary>
        public emPWUserRole UserRole => emPWUserRole.allRights;
        #endregion

        #region IPACTwareUIKernel
        public IPACTwareKernel PACTwareKernel => this;
        public IPACTwareGUIThreadInvoker GUIThreadInvoker => m_Gui;
        public IPACTwareSystemInformation SystemInformation => m_SystemInformation;
        public bool WPFUiSupported => false;
        public bool SupportsVisibleChannelsInProjectView => true;

        public ReadOnlyCollection<IPACTwareWindow> WindowCollection
        {
            get { lock (m_Windows) return m_Windows.Cast<IPACTwareWindow>().ToList().AsReadOnly(); }
        }

        public IPACTwareWindow GetWindow(string windowid)
        {
            lock (m_Windows) return m_Windows.FirstOrDefault(w => w.Id == windowid);
        }

        public event EventHandler<PACTwareEventShowWindowValidArgs> ShowWindowValidEvent;
        public event EventHandler<PACTwareEventShowWindowValidArgs> ShowModalWindowValidEvent;
        public event EventHandler<PACTwareEventShowMessageBoxValidArgs> ShowMessageBoxValidEvent;

        // The window appears, windowloaded runs on a worker thread, and the result completes when the window is unloaded.
        public IAsyncResult BeginShowProgressWindow(string invokeid, IPACTwareDescriptor source, string caption, EventHandler<PACTwareEventWindowArgs> windowloaded, AsyncCallback callback = null, object state = null)
        {
            var result = new AsyncResult<bool>(callback, state);
            FrameWindow window = ShowProgress(source, caption);
            window.Unloaded += () => result.SetAsCompleted(true, false);
            ThreadPool.QueueUserWorkItem(_ =>
            {
                try { windowloaded?.Invoke(this, new PACTwareEventWindowArgs(window)); }
                catch (Exception ex) { AddError(source, ex.Message); }
            });
            return result;
        }

        public bool EndShowProgressWindow(IAsyncResult asyncResult) => End<bool>(asyncResult);

        public IAsyncResult BeginShowNonModalProgressWindow(string invokeid, IPACTwareDescriptor source, string caption, AsyncCallback callback, object state)
        {
            return Run(() => ShowProgress(source, caption).Id, callback, state);
        }

        public string EndShowNonModalProgressWindow(IAsyncResult asyncResult) => End<string>(asyncResult);

        // Shows the control in a window; completes (true) when it is unloaded, false when not shown.
        public IAsyncResult BeginShowModalWindow(string invokeid, IPACTwareDescriptor source, PACTwareEnumUserinterfaceType uityp, string typinfo, AsyncCallback callback, object state)
        {
            return Run(() =>
            {
                var valid = new PACTwareEventShowWindowValidArgs();
                ShowModalWindowValidEvent?.Invoke(this, valid);
                if (valid.Cancel) return false;
                FrameWindow window = ShowControl(source, uityp, typinfo);
                if (window == null) return false;
                // No user takes part: AcceptModal is posted to press OK on the shown control, so
                // the modal call ends by itself, whereas a real frame waits until the user closes
                // the window.
                m_Gui.BeginInvoke(new MethodInvoker(() => AcceptModal(window)));
                window.UnloadedHandle.WaitOne();
                return true;
            }, callback, state);
        }

        public bool EndShowModalWindow(IAsyncResult asyncResult) => End<bool>(asyncResult);

        // No dialog: the message is recorded and answered with MessageBoxAnswer (OK for an OK-only box,
        // the default button when a ShowMessageBoxValidEvent handler suppresses it).
        public IAsyncResult BeginShowMessageBox(string invokeid, IPACTwareDescriptor source, string message, string caption, PACTwareEnumMessageTypes types, AsyncCallback callback, object state)
        {
            var valid = new PACTwareEventShowMessageBoxValidArgs();
            ShowMessageBoxValidEvent?.Invoke(this, valid);
            bool yesno = (types & PACTwareEnumMessageTypes.YesNo) != 0;
            PACTwareEnumMessageReturn answer;
            if (!yesno) answer = PACTwareEnumMessageReturn.OK;
            else if (valid.Cancel) answer = (types & PACTwareEnumMessageTypes.DefaultNo) != 0 ? PACTwareEnumMessageReturn.No : PACTwareEnumMessageReturn.Yes;
            else answer = MessageBoxAnswer;
            lock (m_Messages) m_Messages.Add(new FrameMessage { Caption = caption, Text = message, Types = types, Answer = answer, Suppressed = valid.Cancel });
            return Done(answer, callback, state);
        }

        public PACTwareEnumMessageReturn EndShowMessageBox(IAsyncResult asyncResult) => End<PACTwareEnumMessageReturn>(asyncResult);
        #endregion

        #region IPACTwareAction2, IPACTwareDiagnosis, IPACTwareErrorHandler
        public IAsyncResult BeginScanDeviceCatalogue(string invokeid, AsyncCallback callback = null, object state = null)
        {
            return Run(() => UpdateCatalogue() != null, callback, state);
        }

        public bool EndScanDeviceCatalogue(IAsyncResult asyncResult) => End<bool>(asyncResult);

        public event EventHandler<PACTwareEventDiagnosisDataItemArgs> ProjectNodeDiagnosisUpdateEvent;

        public IAsyncResult BeginAdd(string invokeid, IPACTwareDescriptor source, string message, AsyncCallback callback, object state)
        {
            AddError(source, message);
            return Done(true, callback, state);
        }
        #endregion
    }
}
