// Stand-in for the FDT container runtime (OEMFDTContainer.Runtime): the runtime frame that owns the DTM catalogue, creates and loads DTM instances and holds the frame's FDT container.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Jigfdt.Fdt100;
using OEMFDTContainer.Runtime.Callbacks;
using PWID.Interfaces;

namespace OEMFDTContainer.Runtime
{
    public interface IRuntimeFactory
    {
        ITypeInfoProvider CreateTypeInfoProvider(IDeviceTypeInfoEntry entry);
    }

    public interface IRuntimeFrame
    {
        IRuntimeFactory RuntimeFactory { get; }
        IDtmCatalog DtmCatalog { get; }
        IFdtContainer FdtContainer { get; }
        void SetFdtContainer(IFdtContainer container);
        void SetEnvironment(IEnvironment environment);
        IDTMListItem CreateDtm(IDeviceTypeInfoEntry entry);
        IDTMListItem LoadDtm(IDeviceTypeInfoEntry entry, string systemTag, string data);
    }

    public class RuntimeFactory : IRuntimeFactory
    {
        public ITypeInfoProvider CreateTypeInfoProvider(IDeviceTypeInfoEntry entry)
        {
            if (entry != null && entry.FdtVersion != null && entry.FdtVersion.Major == 1)
                return new TypeInfoProviderFdt1(entry);
            return new TypeInfoProvider(entry);
        }
    }

    // The runtime's own FDT container: the frame's container forwards every DTM callback here.
    // It keeps the data set locks of each DTM, hands out the DTM objects it hosts by system tag, lists a
    // channel's children from the frame's project tree, and leaves the rest of the topology, dialogs and
    // ActiveX to the frame.
    public class RuntimeFdtContainer : IFdtContainer, IDtmEvents, IDtmEvents2, IDtmScanEvents, IDtmAuditTrailEvents,
        IDtmRedundancyEvents, IDtmSingleDeviceDataAccessEvents, IDtmSingleInstanceDataAccessEvents, IFdtActiveX, IFdtActiveX2,
        IFdtDialog, IFdtTopology, IFdtBulkData, IFdtBtmTopology
    {
        private readonly string m_SchemaPath;
        private readonly string m_DataPath;
        private readonly IPACTwareSystemInformation m_SystemInformation;
        private readonly HashSet<string> m_Locked = new HashSet<string>();

        public RuntimeFdtContainer(string schemaPath, string dataPath, IPACTwareSystemInformation systemInformation)
        {
            m_SchemaPath = schemaPath;
            m_DataPath = dataPath;
            m_SystemInformation = systemInformation;
        }

        internal DtmRuntimeFrame Frame { get; set; }

        public string GetXmlSchemaPath() { return m_SchemaPath; }
        public bool LockDataSet(string systemTag) { lock (m_Locked) { return m_Locked.Add(systemTag); } }
        public bool UnlockDataSet(string systemTag) { lock (m_Locked) { return m_Locked.Remove(systemTag); } }
        public bool SaveRequest(string systemTag) { lock (m_Locked) { return !m_Locked.Contains(systemTag); } }

        public void OnOnlineStateChanged(string systemTag, bool onlineState) { }
        public void OnApplicationClosed(string invokeId) { }
        public void OnChannelFunctionChanged(string systemTag, string channelPath) { }
        public void OnDownloadFinished(string invokeId, bool success) { }
        public void OnErrorMessage(string systemTag, string errorMessage) { }
        public void OnFunctionChanged(string systemTag) { }
        public void OnInvokedFunctionFinished(string invokeId, bool success) { }
        public void OnNavigation(string systemTag) { }
        public void OnParameterChanged(string systemTag, string parameter) { }
        public void OnPreparedToRelease(string systemTag) { }
        public void OnPreparedToReleaseCommunication(string systemTag) { }
        public void OnPrint(string systemTag, string functionCall) { }
        public void OnProgress(string systemTag, string title, short percent, bool show) { }
        public void OnScanResponse(string invokeId, string response) { }
        public void OnUploadFinished(string invokeId, bool success) { }
        public void OnStateChanged(string systemTag, string xmlDocument) { }
        public void OnScanHardwareResponse(string invokeId, string response) { }
        public void OnAuditTrailEvent(string systemTag, string logEntry) { }
        public bool OnEndTransaction(string systemTag) { return true; }
        public bool OnStartTransaction(string systemTag) { return true; }
        public bool OnAddedRedundantChild(string systemTag, string channelPath) { return false; }
        public bool OnRemovedRedundantChild(string systemTag, string channelPath) { return false; }
        public void OnDeviceItemListChanged(string systemTag) { }
        public void OnItemListResponse(string invokeId, string response) { }
        public void OnReadResponse(string invokeId, string response) { }
        public void OnWriteResponse(string invokeId, string response) { }
        public void OnInstanceItemListChanged(string systemTag) { }
        public bool CloseActiveXControlRequest(string invokeId) { return false; }
        public bool OpenActiveXControlRequest(string systemTag, string functionCall) { return false; }
        public bool CloseChannelActiveXControlRequest(string invokeId) { return false; }
        public bool OpenChannelActiveXControlRequest(string channelPath, string functionCall) { return false; }
        public bool OpenDialogActiveXControlRequest(string systemTag, string functionCall) { return false; }
        public bool OpenDialogChannelActiveXControlRequest(string channelPath, string functionCall) { return false; }
        public string UserDialog(string systemTag, string userMessage) { return ""; }

        // The project topology belongs to the frame; the runtime only knows its DTM instances.
        public string CreateChild(string deviceType, string channelPath) { return null; }
        public bool DeleteChild(string systemTag, string channelPath) { return false; }
        /// <summary>
        /// This stub always returns an empty string for GetParentNodes. In the FDT 1.2 IFdtTopology
        /// interface, this call lists the parent DTMs of the given system tag.
        /// </summary>
        public string GetParentNodes(string systemTag) { return ""; }
        public bool MoveChild(string systemTag, string destinationChannelPath) { return false; }
        public bool ReleaseDtmForSystemTag(string systemTag) { return true; }
        public IBtm GetBtmForSystemTag(string systemTag) { return null; }
        public string GetBtmInfoList() { return "<FDT/>"; }
        /// <summary>
        /// This stub always returns an empty FDT document for both info lists. In the FDT 1.2
        /// topology interfaces, GetDtmInfoList and GetBtmInfoList describe the DTMs and BTMs that
        /// are installed.
        /// </summary>
        public string GetDtmInfoList() { return "<FDT/>"; }
        public bool ReleaseBtmForSystemTag(string systemTag) { return true; }

        // The DTMs under a channel of a DTM, read from the frame's project tree.
        public string GetChildNodes(string systemTag, string channelPath)
        {
            StringBuilder sb = new StringBuilder("<FDT xmlns=\"x-schema:DTMSystemTagListSchema.xml\"><DtmChildList>");
            IPACTwareProjectNode node = (m_SystemInformation as FrameStandIn.FrameSystemInformation)?.Project?.GetProjectNode(systemTag);
            if (node != null)
                foreach (IPACTwareProjectNode channel in node.Children)
                    if (channel.DeviceName == channelPath)
                        foreach (IPACTwareProjectNode child in channel.Children)
                            sb.Append("<DtmSystemTag systemTag=\"" + DescriptionEntry.Escape(child.Id) + "\"/>");
            return sb.Append("</DtmChildList></FDT>").ToString();
        }

        public IDtm GetDtmForSystemTag(string systemTag)
        {
            DtmRuntimeFrame frame = Frame;
            return frame == null ? null : frame.FindDtm(systemTag) as IDtm;
        }

        public string GetInstanceRelatedPath(string systemTag) { return Path.Combine(m_DataPath, "Instances", (systemTag ?? "").Trim('{', '}')); }
        public string GetProjectRelatedPath(string systemTag) { return Path.Combine(m_DataPath, "Project"); }
    }

    // DTM instances are created from the implementation type named by their catalogue entry; without
    // one (or when the type does not exist) a DTM counts as not installed.
    public class DtmRuntimeFrame : IRuntimeFrame
    {
        private readonly IRuntimeFactory m_Factory = new RuntimeFactory();
        private readonly IDtmCatalog m_Catalog;
        private readonly RuntimeFdtContainer m_OwnContainer;
        private readonly Dictionary<string, DtmListItem> m_Items = new Dictionary<string, DtmListItem>(StringComparer.OrdinalIgnoreCase);

        public DtmRuntimeFrame(IDtmCatalog catalog, RuntimeFdtContainer ownContainer, string systemPath)
        {
            m_Catalog = catalog;
            m_OwnContainer = ownContainer;
            m_OwnContainer.Frame = this;
            SystemPath = systemPath;
        }

        public string SystemPath { get; private set; }
        public IRuntimeFactory RuntimeFactory { get { return m_Factory; } }
        public IDtmCatalog DtmCatalog { get { return m_Catalog; } }
        public IFdtContainer FdtContainer { get { return m_OwnContainer; } }

        // The frame's container, which the DTMs call back (the runtime's own one until the frame sets its own).
        public IFdtContainer FrameContainer { get; private set; }
        public IEnvironment Environment { get; private set; }

        public void SetFdtContainer(IFdtContainer container)
        {
            FrameContainer = container;
        }

        public void SetEnvironment(IEnvironment environment)
        {
            Environment = environment;
        }

        public IDTMListItem CreateDtm(IDeviceTypeInfoEntry entry)
        {
            return LoadDtm(entry, Guid.NewGuid().ToString("B").ToUpperInvariant(), null);
        }

        public IDTMListItem LoadDtm(IDeviceTypeInfoEntry entry, string systemTag, string data)
        {
            DtmListItem item = new DtmListItem(systemTag, entry, data, CreateInstance);
            lock (m_Items) { m_Items[systemTag] = item; }
            return item;
        }

        // The DTM object of a system tag (created when not yet in use); null when unknown.
        public IHostedDtm FindDtm(string systemTag)
        {
            DtmListItem item;
            lock (m_Items) { m_Items.TryGetValue(systemTag ?? "", out item); }
            return item == null ? null : item.Instance;
        }

        private IHostedDtm CreateInstance(DtmListItem item)
        {
            DescriptionEntry d = item.Entry as DescriptionEntry;
            Type type = d == null ? null : typeof(DtmRuntimeFrame).Assembly.GetType(d.ImplementationType, false);
            if (type == null || !typeof(IHostedDtm).IsAssignableFrom(type))
                return null;
            IHostedDtm dtm = (IHostedDtm)Activator.CreateInstance(type);
            dtm.Attach(this, item.Entry, item.DTMID, item.Data);
            return dtm;
        }
    }

    public static class RuntimeFrameFactory
    {
        // The catalogue lists <Path>\Dtms\*.xml and the FDT 3 packages installed under <Path>\Fdt3\DTMs\<package>\.
        public static IRuntimeFrame CreateRuntimeFrame(IPACTwareSystemInformation systemInformation)
        {
            string root = systemInformation.Path ?? "";
            string settings = systemInformation.CommonAppSettingsPath ?? Path.Combine(root, "Settings");
            Directory.CreateDirectory(settings);
            Func<IEnumerable<IDeviceTypeInfoEntry>> source = () =>
            {
                List<IDeviceTypeInfoEntry> list = new List<IDeviceTypeInfoEntry>();
                list.AddRange(DescriptionEntry.ReadFolder(Path.Combine(root, "Dtms"), false));
                string fdt3 = Path.Combine(Path.Combine(root, "Fdt3"), "DTMs");
                if (Directory.Exists(fdt3))
                {
                    string[] packages = Directory.GetDirectories(fdt3);
                    Array.Sort(packages, StringComparer.OrdinalIgnoreCase);
                    foreach (string package in packages)
                        list.AddRange(DescriptionEntry.ReadFolder(package, true));
                }
                return list;
            };
            IDtmCatalog catalog = new DtmCatalog(source, Path.Combine(settings, "DtmCatalog.txt"));
            return new DtmRuntimeFrame(catalog, new RuntimeFdtContainer(systemInformation.XMLSchemaPath, Path.Combine(settings, "DtmData"), systemInformation), root);
        }
    }

    // Start-up of the FDT 3 part of the runtime; the stand-in has nothing to start.
    public static class RuntimeFrameFdt3Initializer
    {
        public static void Initialize(bool reinitialize) { }
    }
}
