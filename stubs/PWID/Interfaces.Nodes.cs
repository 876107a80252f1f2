// Stand-in for the frame's interface library (PWID): interfaces the plug-in's objects implement.
using System;
using System.Collections.ObjectModel;
using System.Drawing;
using PWID.Classes;
using PWID.Enumerations;
using PWID.EventArgs;

namespace PWID.Interfaces
{
    // Every object the frame knows has an id.
    public interface IPACTwareDescriptor
    {
        string Id { get; }
    }

    public interface IPACTwareFactory
    {
        IPACTwareDescriptor FactoryLoadObject();
    }

    public interface IPACTwareControlInformation
    {
        IAsyncResult BeginGetUserInterfaceInfo(PACTwareEnumUserinterfaceType typ, string typinfo, AsyncCallback callback, object state);
        PACTwareUserInterfaceInformation EndGetUserInterfaceInfo(IAsyncResult asyncResult);
    }

    public interface IPACTwareControlInformation1
    {
        IAsyncResult BeginGetEditUIInterfaceInfo(AsyncCallback callback, object state);
        PACTwareUserInterfaceInformation EndGetGetEditUIInterfaceInfo(IAsyncResult asyncResult);
    }

    // Persistent data other objects keep at a node, keyed by the id of the storing descriptor.
    public interface IPACTwareNodePersistentData
    {
        IAsyncResult BeginGetPersistentData(string invokeid, IPACTwareDescriptor Descriptor, AsyncCallback callback, object state);
        string EndGetPersistentData(IAsyncResult asyncResult);
        event EventHandler<PACTwareEventActionPersistentDataArgs> GetPersistentDataEvent;
        IAsyncResult BeginSetPersistentData(string invokeid, IPACTwareDescriptor Descriptor, string data, AsyncCallback callback, object state);
        bool EndSetPersistentData(IAsyncResult asyncResult);
        event EventHandler<PACTwareEventActionBaseArgs> SetPersistentDataEvent;
    }

    public interface IPACTwareCatalogueNode : IPACTwareDescriptor
    {
        bool Changed { get; }
        event EventHandler<PACTwareEventBaseArgs> ChangedEvent;
        string Description { get; }
        Bitmap DeviceBitmap { get; }
        IPACTwareDescriptor DeviceObject { get; }
        string DeviceTypeId { get; }
        string DeviceTypeVersion { get; }
        string DeviceTypeVersionDate { get; }
        string DtmRootPath { get; }
        string DTMId { get; }
        string DTMVersion { get; }
        string DTMVersionDate { get; }
        string FDTDeviceType { get; }
        string Group { get; }
        Icon Icon { get; }
        string Name { get; }
        bool PrivateNode { get; }
        string ProgId { get; }
        ReadOnlyCollection<PACTwareProtocol> RequiredProtocols { get; }
        ReadOnlyCollection<PACTwareProtocol> SupportedProtocols { get; }
        string SpecVersion { get; }
        bool UseCaseSupported(PACTwareEnumDeviceUseCase usecase);
        string Vendor { get; }
        bool Visible { get; }
        event EventHandler<PACTwareEventBaseArgs> VisibleEvent;
        IAsyncResult BeginSetVisible(string invokeid, bool visible, AsyncCallback callback, object state);
        bool EndSetVisible(IAsyncResult asyncResult);
        event EventHandler<PACTwareEventActionBaseArgs> SetVisibleEvent;
    }

    public interface IPACTwareCatalogueNode2 : IPACTwareCatalogueNode
    {
        bool Available { get; }
        DateTime? LastAdded { get; }
    }

    public interface IPACTwareCatalogueNodeInfo
    {
        string ClassificationDomain { get; }
        ReadOnlyCollection<PACTwareClassification> Classifications { get; }
        PACTwareDatasetFormat CurrentDatasetFormat { get; }
        ReadOnlyCollection<PACTwareDatasetFormat> DataSetFormats { get; }
        ReadOnlyCollection<PACTwareDeviceVariant> DeviceVariants { get; }
        ReadOnlyCollection<PACTwareDocument> Documents { get; }
        ReadOnlyCollection<PACTwareProtocol> SupportedScanProtocols { get; }
        IAsyncResult BeginGetIdentificationInformation(string invokeid, string protocollid, AsyncCallback callback, object state);
        object EndGetIdentificationInformation(IAsyncResult asyncResult);
        event EventHandler<PACTwareEventActionIdentificationInformationArgs> GetIdentificationInformationEvent;
    }

    public interface IPACTwareProjectNode : IPACTwareDescriptor
    {
        string Address { get; }
        event EventHandler<PACTwareEventBaseArgs> AddressEvent;
        string Caption { get; }
        event EventHandler<PACTwareEventBaseArgs> CaptionEvent;
        IPACTwareCatalogueNode CatalogueObject { get; }
        ReadOnlyCollection<IPACTwareProjectNode> Children { get; }
        ReadOnlyCollection<IPACTwareProjectNode> Parents { get; }
        DateTime ChangeDate { get; }
        PACTwareEnumNodeChangeState ChangeState { get; }
        event EventHandler<PACTwareEventBaseArgs> ChangeStateEvent;
        string Comment { get; }
        event EventHandler<PACTwareEventBaseArgs> CommentEvent;
        DateTime CreationDate { get; }
        PACTwareDatasetFormat DataSetFormat { get; }
        PACTwareEnumDeviceChangeState DeviceChangeState { get; }
        event EventHandler<PACTwareEventBaseArgs> DeviceChangeStateEvent;
        string DeviceName { get; }
        event EventHandler<PACTwareEventBaseArgs> DeviceNameEvent;
        Icon Icon { get; }
        event EventHandler<PACTwareEventBaseArgs> IconEvent;
        bool Loaded { get; }
        event EventHandler<PACTwareEventBaseArgs> LoadedEvent;
        PACTwareEnumProjectNodeTyp NodeTyp { get; }
        PACTwareEnumNodeOnlineState OnlineState { get; }
        event EventHandler<PACTwareEventBaseArgs> OnlineStateEvent;
        PACTwareEnumProjectNodeState ProjectNodeState { get; }
        event EventHandler<PACTwareEventBaseArgs> ProjectNodeStateEvent;
        string SortKey { get; }
        event EventHandler<PACTwareEventBaseArgs> SortKeyEvent;
        string Tagname { get; }
        event EventHandler<PACTwareEventBaseArgs> TagnameEvent;
        bool Visible { get; }
        event EventHandler<PACTwareEventBaseArgs> VisibleEvent;
        event EventHandler<PACTwareEventBaseArgs> MenuChangedEvent;

        IAsyncResult BeginAddObjectCallbackObserver(string invokeid, object observer, AsyncCallback callback, object state);
        bool EndAddObjectCallbackObserver(IAsyncResult asyncResult);
        event EventHandler<PACTwareEventActionBaseArgs> AddObjectCallbackObserverEvent;
        IAsyncResult BeginRemoveObjectCallbackObserver(string invokeid, object observer, AsyncCallback callback, object state);
        bool EndRemoveObjectCallbackObserver(IAsyncResult asyncResult);
        event EventHandler<PACTwareEventActionBaseArgs> RemoveObjectCallbackObserverEvent;
        IAsyncResult BeginForceLoad(string invokeid, AsyncCallback callback, object state);
        bool EndForceLoad(IAsyncResult asyncResult);
        event EventHandler<PACTwareEventActionBaseArgs> ForceLoadEvent;
        IAsyncResult BeginGetMenu(PACTwareEnumMenuTyp type, AsyncCallback callback, object state);
        ReadOnlyCollection<PACTwareMenuItem> EndGetMenu(IAsyncResult asyncResult);
        IAsyncResult BeginGetObjectPointer(string invokeid, AsyncCallback callback, object state);
        object EndGetObjectPointer(IAsyncResult asyncResult);
        event EventHandler<PACTwareEventActionObjectArgs> GetObjectPointerEvent;
        IAsyncResult BeginReleaseObjectPointer(string invokeid, AsyncCallback callback, object state);
        bool EndReleaseObjectPointer(IAsyncResult asyncResult);
        event EventHandler<PACTwareEventActionBaseArgs> ReleaseObjectPointerEvent;
        IAsyncResult BeginGetPrintStream(string invokeid, PACTwareEnumUserinterfaceType type, string typinfo, AsyncCallback callback, object state);
        string EndGetPrintStream(IAsyncResult asyncResult);
        event EventHandler<PACTwareEventActionPrintStreamArgs> GetPrintStreamEvent;
        IAsyncResult BeginSetChildAddress(string childsystemtag, object addressinfo, AsyncCallback callback, object state);
        bool EndSetChildAddress(IAsyncResult asyncResult);
        IAsyncResult BeginSetSortKey(string invokeid, string sortkey, AsyncCallback callback, object state);
        bool EndSetSortKey(IAsyncResult asyncResult);
        event EventHandler<PACTwareEventActionBaseArgs> SetSortKeyEvent;
        IAsyncResult BeginSetTagname(string invokeid, string tagname, AsyncCallback callback, object state);
        bool EndSetTagname(IAsyncResult asyncResult);
        event EventHandler<PACTwareEventActionBaseArgs> SetTagnameEvent;
        IAsyncResult BeginSetVisible(string invokeid, bool visible, AsyncCallback callback, object state);
        bool EndSetVisible(IAsyncResult asyncResult);
        event EventHandler<PACTwareEventActionBaseArgs> SetVisibleEvent;
    }

    public interface IPACTwareProjectNode2 : IPACTwareProjectNode
    {
        Exception LoadException { get; }
    }

    public interface IPACTwareProjectNodeDiagnosis
    {
        PACTwareEnumProjectNodeDiagnosisSource DiagnosisSource { get; }
        PACTwareEnumProjectNodeDiagnosisState State { get; }
        DateTime TimeStamp { get; }
    }

    public interface IPACTwareProjectNodeDiagnosis2 : IPACTwareProjectNodeDiagnosis
    {
        ReadOnlyCollection<PACTwareDiagnosisDataItem> HistoryList { get; }
        event EventHandler<PACTwareEventProjectNodeArgs> HistoryListCleared;
        event EventHandler<PACTwareEventProjectNodeArgs> HistoryListAdded;
        void ClearHistoryList();
    }

    // A control the plug-in hands to the frame; the frame initialises it with its window, source
    // object and language (LCID) and unloads it when the window closes.
    public interface IPACTwareControl
    {
        int Language { get; }
        IAsyncResult BeginInitialize(string invokeid, IPACTwareWindow window, IPACTwareDescriptor source, int language, AsyncCallback callback, object state);
        bool EndInitialize(IAsyncResult asyncResult);
        IAsyncResult BeginUnload(string invokeid, AsyncCallback callback, object state);
        bool EndUnload(IAsyncResult asyncResult);
    }
}
