// Stand-in for the frame's interface library (PWID): interfaces of the frame (kernel, project, database, UI) the plug-in calls.
using System;
using System.Collections.ObjectModel;
using System.Threading;
using Microsoft.Win32;
using PWID.Classes;
using PWID.Enumerations;
using PWID.EventArgs;

namespace PWID.Interfaces
{
    public enum emPWUserRole
    {
        allRights = 0,
    }

    public interface IPACTwareKernel
    {
        IPACTwareProject Project { get; }
        IPACTwareDatabase Database { get; }
        IPACTwareDiagnosis Diagnosis { get; }
        IPACTwareErrorHandler ErrorHandler { get; }
        IPACTwareAction Action { get; }
        IPACTwareUIKernel UserInterface { get; }
        emPWUserRole UserRole { get; }
    }

    // The project tree the frame keeps; nodes are addressed by their id (system tag).
    public interface IPACTwareProject
    {
        ReadOnlyCollection<IPACTwareProjectNode> Collection { get; }
        IPACTwareProjectNode GetProjectNode(string id);
        IAsyncResult BeginAddProjectNodeFromCatalogue(string invokeid, string parentid, string catalogueid, bool verbose, AsyncCallback callback, object state);
        string EndAddProjectNodeFromCatalogue(IAsyncResult asyncResult);
        IAsyncResult BeginRemoveProjectNode(string invokeid, string nodeid, AsyncCallback callback, object state);
        bool EndRemoveProjectNode(IAsyncResult asyncResult);
        IAsyncResult BeginConnectNode(string invokeid, string nodeid, bool withchildren, bool verbose, AsyncCallback callback, object state);
        bool EndConnectNode(IAsyncResult asyncResult);
        IAsyncResult BeginDisconnectNode(string invokeid, string nodeid, bool force, AsyncCallback callback, object state);
        IAsyncResult BeginTriggerProjectChange(string invokeid, AsyncCallback callback, object state);
    }

    public interface IPACTwareDatabase
    {
        IAsyncResult BeginAddPersistentObject(IPACTwareDescriptor obj, IPACTwareDescriptor parent, AsyncCallback callback, object state);
        IPACTwarePersistentDataItem EndAddPersistentObject(IAsyncResult asyncResult);
        IAsyncResult BeginRemovePersistentObject(IPACTwareDescriptor obj, AsyncCallback callback, object state);
        bool EndRemovePersistentObject(IAsyncResult asyncResult);
        event EventHandler<PACTwareEventBaseArgs> BeforeSaveEvent;
        event EventHandler<PACTwareEventActionProjectArgs> AfterSaveEvent;
    }

    // One named entry of the project database, with a value and child entries.
    public interface IPACTwarePersistentDataItem
    {
        string Name { get; }
        object Value { get; set; }
        ReadOnlyCollection<IPACTwarePersistentDataItem> Items { get; }
        IPACTwarePersistentDataItem GetItem(string name);
        IPACTwarePersistentDataItem AddItem(string name, object value);
        IPACTwarePersistentDataItem Clone();
    }

    public interface IPACTwareDiagnosis
    {
        event EventHandler<PACTwareEventDiagnosisDataItemArgs> ProjectNodeDiagnosisUpdateEvent;
    }

    public interface IPACTwareErrorHandler
    {
        IAsyncResult BeginAdd(string invokeid, IPACTwareDescriptor source, string message, AsyncCallback callback, object state);
    }

    // Frame actions; newer frames also offer IPACTwareAction2.
    public interface IPACTwareAction
    {
    }

    public interface IPACTwareAction2 : IPACTwareAction
    {
        IAsyncResult BeginScanDeviceCatalogue(string invokeid, AsyncCallback callback = null, object state = null);
        bool EndScanDeviceCatalogue(IAsyncResult asyncResult);
    }

    public interface IPACTwareSystemInformation
    {
        string Path { get; }
        string XSLTemplatePath { get; }
        string XMLSchemaPath { get; }
        string CommonAppSettingsPath { get; }
        string LocalMachineRegistryPath { get; }
        string LocalMachineRegistryCorePath { get; }
        RegistryKey KeyMain { get; }
    }

    public interface IPACTwareGUIThreadInvoker
    {
        bool InvokeRequired { get; }
        object Invoke(Delegate method, params object[] args);
        IAsyncResult BeginInvoke(Delegate method, params object[] args);
    }

    public interface IPACTwareUIKernel
    {
        IPACTwareKernel PACTwareKernel { get; }
        IPACTwareGUIThreadInvoker GUIThreadInvoker { get; }
        IPACTwareSystemInformation SystemInformation { get; }
        bool WPFUiSupported { get; }
        ReadOnlyCollection<IPACTwareWindow> WindowCollection { get; }
        IPACTwareWindow GetWindow(string windowid);

        IAsyncResult BeginShowProgressWindow(string invokeid, IPACTwareDescriptor source, string caption, EventHandler<PACTwareEventWindowArgs> windowloaded, AsyncCallback callback = null, object state = null);
        bool EndShowProgressWindow(IAsyncResult asyncResult);
        IAsyncResult BeginShowNonModalProgressWindow(string invokeid, IPACTwareDescriptor source, string caption, AsyncCallback callback, object state);
        string EndShowNonModalProgressWindow(IAsyncResult asyncResult);
        IAsyncResult BeginShowModalWindow(string invokeid, IPACTwareDescriptor source, PACTwareEnumUserinterfaceType uityp, string typinfo, AsyncCallback callback, object state);
        bool EndShowModalWindow(IAsyncResult asyncResult);
        IAsyncResult BeginShowMessageBox(string invokeid, IPACTwareDescriptor source, string message, string caption, PACTwareEnumMessageTypes types, AsyncCallback callback, object state);
        PACTwareEnumMessageReturn EndShowMessageBox(IAsyncResult asyncResult);

        event EventHandler<PACTwareEventShowWindowValidArgs> ShowWindowValidEvent;
        event EventHandler<PACTwareEventShowWindowValidArgs> ShowModalWindowValidEvent;
        event EventHandler<PACTwareEventShowMessageBoxValidArgs> ShowMessageBoxValidEvent;
    }

    // A frame window showing a control or a progress bar for a source object.
    public interface IPACTwareWindow
    {
        IPACTwareDescriptor Source { get; }
        IAsyncResult BeginShow(string invokeid, AsyncCallback callback, object state);
        bool EndShow(IAsyncResult asyncResult);
        IAsyncResult BeginSetCaption(string invokeid, string caption, AsyncCallback callback = null, object state = null);
        IAsyncResult BeginProgress(double progress, string text, AsyncCallback callback = null, object state = null);
        IAsyncResult BeginUnload(string invokeid, AsyncCallback callback = null, object state = null);
        bool EndUnload(IAsyncResult asyncResult);
        event EventHandler<PACTwareEventCancelBaseArgs> UnloadValidEvent;
    }

    public interface IPACTwareWindow1 : IPACTwareWindow
    {
        CancellationToken ProgressCancellationToken { get; }
    }
}
