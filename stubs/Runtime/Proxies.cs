// Stand-in for the FDT container runtime (OEMFDTContainer.Runtime): DTM list items and DTM proxies for FDT 1.2, FDT 2 and FDT 3 DTMs.
using System;
using System.Drawing;
using OEMFDTContainer.Runtime.Exceptions;
using OEMFDTContainer.Runtime.Xml;

namespace OEMFDTContainer.Runtime
{
    public enum ConnectMode
    {
        Normal = 0
    }

    public class BusProtocol
    {
        public BusProtocol(Guid protocolId, string protocolName)
        {
            ProtocolId = protocolId;
            ProtocolName = protocolName;
        }

        public Guid ProtocolId { get; private set; }
        public string ProtocolName { get; private set; }
    }

    public class CommChannelInfo
    {
        public CommChannelInfo(string id, BusProtocol[] supportedProtocols)
        {
            Id = id;
            SupportedProtocols = supportedProtocols ?? new BusProtocol[0];
        }

        public string Id { get; private set; }
        public BusProtocol[] SupportedProtocols { get; private set; }
    }

    public interface IDTMProxyBase : IDisposable
    {
        string TAG { get; set; }
        CommChannelInfo[] CommChannelInfos { get; }
        Fdt.Dtm.Reporting.ReportInfo AvailableReports { get; }
    }

    public interface IProxyBaseFunctions
    {
        string DefaultFunctionId { get; }
        Fdt.Dtm.Functions.FunctionInfo DTMFunctions { get; }
        void ExecuteDefaultFunction();
        void ExecuteFunction(Fdt.Dtm.Functions.FunctionItem function);
        string GetReport(int reportId, Uri targetFolder);
    }

    public interface IProxyBaseOnline
    {
        void GoOnline(ConnectMode mode);
        void GoOffline(bool force);
        void DownloadParameters();
        void UploadParameters();
        bool CancelOperation();
    }

    public interface IDTMProxy : IDTMProxyBase, IProxyBaseFunctions
    {
    }

    public interface IFDT12xDTMProxy : IDTMProxy
    {
        Jigfdt.Fdt100.IDtm FDTDTM { get; }
        string FDTXmlFunctions { get; }
        FDTXmlDocument DTMParameters { get; }
        Fdt.Dtm.Network.BusAddress[] BusAddress { get; }
        void SetBusAddress(bool notify, Fdt.Dtm.Network.BusAddress address);
        bool GetFunctionStatusChecked(int functionId);
    }

    public interface IFDT2DTMProxy : IDTMProxy
    {
        Fdt.Dtm.IDtm FDTDTM { get; }
        Fdt.Dtm.Network.AddressInfo GetAddressInfo(Guid protocolId);
        void SetDeviceAddress(Guid protocolId, Fdt.Dtm.Network.DeviceAddress address);
        void SetChildBusAddresses(Fdt.FdtList<Fdt.Communication.DeviceAddressInfo> addresses, Fdt.Communication.SetDeviceAddressMethod method);
    }

    public interface IDTMListItem
    {
        string DTMID { get; }
        Icon DeviceIcon { get; }
        IDTMProxy OpenDTM();
        string SaveData();
    }

    // A DTM implementation the stand-in runtime hosts. The runtime creates it by the type name the
    // catalogue entry gives (DescriptionEntry.ImplementationType), attaches it once, then opens proxies on it.
    public interface IHostedDtm
    {
        void Attach(DtmRuntimeFrame frame, IDeviceTypeInfoEntry entry, string systemTag, string data);
        IDTMProxy OpenProxy();
        string SaveData();
    }

    // One DTM instance (system tag, type and data set). The DTM object is created on first use and
    // lives as long as the item; proxies opened on it may be disposed at any time.
    public class DtmListItem : IDTMListItem
    {
        private readonly Func<DtmListItem, IHostedDtm> m_Create;
        private IHostedDtm m_Instance;

        public DtmListItem(string systemTag, IDeviceTypeInfoEntry entry, string data, Func<DtmListItem, IHostedDtm> create)
        {
            DTMID = systemTag;
            Entry = entry;
            Data = data;
            m_Create = create;
        }

        public string DTMID { get; private set; }
        public IDeviceTypeInfoEntry Entry { get; private set; }
        public string Data { get; private set; }

        public Icon DeviceIcon
        {
            get { return Entry == null ? null : Entry.DeviceIcon; }
        }

        public IHostedDtm Instance
        {
            get
            {
                lock (this)
                {
                    if (m_Instance == null && m_Create != null)
                        m_Instance = m_Create(this);
                    return m_Instance;
                }
            }
        }

        public IDTMProxy OpenDTM()
        {
            IHostedDtm dtm = Instance;
            IDTMProxy proxy = dtm == null ? null : dtm.OpenProxy();
            if (proxy == null)
                throw new DTMNotInstalledException("DTM <" + (Entry == null ? DTMID : Entry.Name) + "> is not installed.");
            return proxy;
        }

        public string SaveData()
        {
            IHostedDtm dtm;
            lock (this) { dtm = m_Instance; }
            return dtm == null ? Data : dtm.SaveData();
        }
    }
}

namespace OEMFDTContainer.Runtime.Xml
{
    public class FDTXmlDocument
    {
        public FDTXmlDocument(string fdtXml)
        {
            FdtXml = fdtXml;
        }

        public string FdtXml { get; private set; }
    }
}

namespace OEMFDTContainer.Proxy
{
    // Application ids of the FDT 1.2 standard menu entries, expressed in FDT 2 application ids.
    public static class Provider
    {
        public static readonly Fdt.ApplicationId CommParam = Fdt.ApplicationId.OfflineParameterize;
        public static readonly Fdt.ApplicationId TagData = Fdt.ApplicationId.OnlineParameterize;
        public static readonly Fdt.ApplicationId Identification = Fdt.ApplicationId.Identify;
        public static readonly Fdt.ApplicationId Diagnosis = Fdt.ApplicationId.Diagnosis;
        public static readonly Fdt.ApplicationId Maintenance = Fdt.ApplicationId.AssetManagement;
    }
}

namespace RuntimeFrame.Interfaces.Fdt3
{
    public interface IFdt3DtmProxy : OEMFDTContainer.Runtime.IDTMProxy
    {
        object FDTDTM { get; }
    }
}
