// Stand-in for the frame's interface library (PWID): the frame-internal interfaces (PWID.Intern).
using System;
using System.Collections.ObjectModel;
using System.Threading;
using PWID.Classes;
using PWID.Enumerations;
using PWID.Interfaces;
using PWID.Intern.Enumerations;

namespace PWID.Intern.Interfaces
{
    // The device object (plug-in) as the frame sees it.
    public interface IPACTwareDeviceInt : IPACTwareDescriptor
    {
        void Initialize(IPACTwareKernel kernel);
        void Terminate();
        // The device object's own database item (new project or loaded one); it holds the DTM table.
        void SetPersistentData(IPACTwarePersistentDataItem item);
        IAsyncResult BeginGetCatalogueNodes(string invokeid, CancellationToken canceltoken, AsyncCallback callback, object state);
        ReadOnlyCollection<IPACTwareCatalogueNode> EndGetCatalogueNodes(IAsyncResult asyncResult);
        ReadOnlyCollection<IPACTwareCatalogueNode> CatalogueNodes { get; }
        IPACTwareProjectNode CreateProjectNode(IPACTwareCatalogueNode catnode, IPACTwareProjectNode parent);
        IPACTwareProjectNode RestoreProjectNode(IPACTwarePersistentDataItem item, IPACTwareProjectNode parent);
        bool DeleteProjectNode(IPACTwareProjectNode node);
        IAsyncResult BeginExchangeDevice(IPACTwareProjectNode node, IPACTwareCatalogueNode catnode, AsyncCallback callback, object state);
        IPACTwareProjectNode EndExchangeDevice(IAsyncResult asyncResult);
        ReadOnlyCollection<PACTwareMenuItem> GetMenu();
        IAsyncResult BeginExecuteMenu(string typinfo, AsyncCallback callback, object state);
        string EndExecuteMenu(IAsyncResult asyncResult);
    }

    // Calls the frame makes on a project node.
    public interface IPACTwareProjectNodeInt
    {
        IPACTwareDeviceInt DeviceObject { get; }
        bool FunctionAvailable(PACTwareEnumNodeFunction typ);
        IAsyncResult BeginAddChildValid(IPACTwareCatalogueNode node, AsyncCallback callback, object state);
        bool EndAddChildValid(IAsyncResult asyncResult);
        IAsyncResult BeginRemoveChildValid(IPACTwareProjectNode node, AsyncCallback callback, object state);
        bool EndRemoveChildValid(IAsyncResult asyncResult);
        IAsyncResult BeginOnAddChild(IPACTwareProjectNode node, AsyncCallback callback, object state);
        void EndOnAddChild(IAsyncResult asyncResult);
        IAsyncResult BeginOnRemoveChild(IPACTwareProjectNode node, AsyncCallback callback, object state);
        void EndOnRemoveChild(IAsyncResult asyncResult);
        IAsyncResult BeginConnect(string invokeid, bool verbose, AsyncCallback callback, object state);
        void EndConnect(IAsyncResult asyncResult);
        IAsyncResult BeginDisconnect(string invokeid, bool force, bool verbose, AsyncCallback callback, object state);
        void EndDisconnect(IAsyncResult asyncResult);
        IAsyncResult BeginDownload(AsyncCallback callback, object state);
        bool EndDownload(IAsyncResult asyncResult);
        bool CancelDownload(IAsyncResult asyncResult);
        IAsyncResult BeginUpload(AsyncCallback callback, object state);
        bool EndUpload(IAsyncResult asyncResult);
        bool CancelUpload(IAsyncResult asyncResult);
        IAsyncResult BeginGetPersistentData(bool resetchangedflag, AsyncCallback callback, object state);
        IPACTwarePersistentDataItem EndGetPersistentData(IAsyncResult asyncResult);
        IAsyncResult BeginGetWindowControl(PACTwareEnumUserinterfaceType uityp, string typinfo, AsyncCallback callback, object state);
        IPACTwareControl EndGetWindowControl(IAsyncResult asyncResult);
        IAsyncResult BeginStartApplication(PACTwareEnumUserinterfaceType typ, string typinfo, AsyncCallback callback, object state);
        string EndStartApplication(IAsyncResult asyncResult);
        IAsyncResult BeginTerminateApplication(string refid, AsyncCallback callback, object state);
        bool EndTerminateApplication(IAsyncResult asyncResult);
    }

    public interface IPACTwareCatalogueNodeInt
    {
        IAsyncResult BeginGetPersistentData(AsyncCallback callback, object state);
        string EndGetPersistentData(IAsyncResult asyncResult);
    }

    public interface IPACTwareProjectNodeDiagnosisInt
    {
        IAsyncResult BeginUpdateDiagnosisData(bool cyclicupdate, AsyncCallback callback, object state);
        PACTwareDiagnosisDataItem EndUpdateDiagnosisData(IAsyncResult asyncResult);
        bool CancelUpdateDiagnosisData(IAsyncResult asyncResult);
    }

    public interface IPACTwareUIKernelInt
    {
        bool SupportsVisibleChannelsInProjectView { get; }
    }
}
