// Stand-in for the FDT container runtime's DTM proxies: the runtime's view of a stand-in DTM (FDT 1.2 proxy, or FDT 3 proxy for packaged DTMs).
// A proxy holds no state of its own; disposing it leaves the DTM as it is.
using System;
using Fdt.Dtm.Functions;
using Fdt.Dtm.Reporting;
using OEMFDTContainer.Runtime;
using OEMFDTContainer.Runtime.Exceptions;
using OEMFDTContainer.Runtime.Xml;

namespace DtmStandIn
{
    public class DtmProxy : IDTMProxy, IProxyBaseOnline
    {
        protected readonly StandInDtm m_Dtm;

        public DtmProxy(StandInDtm dtm)
        {
            m_Dtm = dtm;
        }

        public string TAG
        {
            get { return m_Dtm.Tag; }
            set { m_Dtm.Tag = value ?? ""; m_Dtm.NotifyParametersChanged(); }
        }

        public CommChannelInfo[] CommChannelInfos { get { return m_Dtm.ChannelInfos; } }

        public ReportInfo AvailableReports
        {
            get
            {
                ReportInfo info = new ReportInfo();
                info.AvailableReports.Add(new ExecutableReport { ReportId = StandInDtm.ReportParameters, Label = "Parameter report" });
                return info;
            }
        }

        public string DefaultFunctionId { get { return StandInDtm.FunctionParameter.ToString(); } }
        public FunctionInfo DTMFunctions { get { return m_Dtm.Functions; } }

        public void ExecuteDefaultFunction()
        {
            m_Dtm.OpenUserInterface(StandInDtm.FunctionParameter);
        }

        public void ExecuteFunction(FunctionItem function)
        {
            ExecutableFunction f = function as ExecutableFunction;
            if (f == null)
                throw new DTMFunctionNotSupportedException("Only executable functions can be started.");
            if (f is CommandFunction)
                m_Dtm.ExecuteCommand(f.FunctionId);
            else
                m_Dtm.OpenUserInterface(f.FunctionId);
        }

        public string GetReport(int reportId, Uri targetFolder)
        {
            return m_Dtm.WriteReport(reportId, targetFolder.LocalPath);
        }

        public void GoOnline(ConnectMode mode) { m_Dtm.GoOnline(); }
        public void GoOffline(bool force) { m_Dtm.GoOffline(force); }
        public void DownloadParameters() { m_Dtm.DownloadParameters(); }
        public void UploadParameters() { m_Dtm.UploadParameters(); }
        public bool CancelOperation() { return m_Dtm.CancelOperation(); }

        public void Dispose() { }
    }

    public class Fdt12Proxy : DtmProxy, IFDT12xDTMProxy
    {
        public Fdt12Proxy(StandInDtm dtm) : base(dtm) { }

        public Jigfdt.Fdt100.IDtm FDTDTM { get { return m_Dtm; } }
        public string FDTXmlFunctions { get { return m_Dtm.GetFunctions(""); } }
        public FDTXmlDocument DTMParameters { get { return new FDTXmlDocument(m_Dtm.GetParameters("")); } }
        public Fdt.Dtm.Network.BusAddress[] BusAddress { get { return m_Dtm.BusAddresses; } }
        public bool GetFunctionStatusChecked(int functionId) { return m_Dtm.IsFunctionOpen(functionId); }

        public void SetBusAddress(bool notify, Fdt.Dtm.Network.BusAddress address)
        {
            // The DTM reports the change of its data set as after any other edit.
            m_Dtm.Address = address == null ? "" : address.BusAddressString;
            m_Dtm.NotifyParametersChanged();
        }
    }

    public class Fdt3Proxy : DtmProxy, RuntimeFrame.Interfaces.Fdt3.IFdt3DtmProxy
    {
        public Fdt3Proxy(StandInDtm dtm) : base(dtm) { }

        public object FDTDTM { get { return m_Dtm; } }
    }
}
