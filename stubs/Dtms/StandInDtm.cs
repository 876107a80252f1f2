// Stand-in for FDT 1.2 DTMs (device drivers): the common part of the stand-in DTMs — data set, parameters, functions, user interfaces, documentation.
//
// Public API (for the diagnosis scan stand-in and tests):
//   StandInDtm.Find(systemTag)   the DTM object of a project node (the node's Id is its system tag), null when none is loaded
//   dtm.SystemTag, Tag, Address, IsOnline, Entry (catalogue entry: Name, DeviceType), GetValue(name), SetValue(name, value)
//   DeviceDtm.ReadDeviceStatus() reads the status of the simulated device ("OK", "MaintenanceRequired", "OffSpecification",
//                                "CheckFunction", "Failure") through the parent communication DTM; DTMException when it cannot be reached
//   DeviceDtm.LastStatus         the status last read (null before the first read)
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml;
using Fdt.Dtm.Functions;
using Jigfdt.Fdt100;
using OEMFDTContainer.Runtime;
using OEMFDTContainer.Runtime.Callbacks;
using OEMFDTContainer.Runtime.Exceptions;

namespace DtmStandIn
{
    public class DtmParameter
    {
        public string Name { get; set; }
        public string Value { get; set; }
        public string Unit { get; set; }
        public bool Numeric { get; set; }
    }

    public abstract class StandInDtm : IHostedDtm, IDtm, IDtmParameter, IDtmDocumentation
    {
        public const int FunctionParameter = 1, FunctionIdentification = 2, FunctionDiagnosis = 3, ReportParameters = 1;
        private static readonly Dictionary<string, StandInDtm> s_Instances = new Dictionary<string, StandInDtm>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<int, DtmUiSession> m_Sessions = new Dictionary<int, DtmUiSession>();
        protected readonly List<DtmParameter> m_Parameters = new List<DtmParameter>();
        private IFdtContainer m_Container;

        protected DtmRuntimeFrame Frame { get; private set; }
        public DescriptionEntry Entry { get; private set; }
        public string SystemTag { get; private set; }
        public string Tag { get; set; }
        public string Address { get; set; }
        public bool IsOnline { get; protected set; }
        public DtmParameter[] ParameterList { get { return m_Parameters.ToArray(); } }

        public static StandInDtm Find(string systemTag)
        {
            lock (s_Instances) { StandInDtm dtm; return s_Instances.TryGetValue(systemTag ?? "", out dtm) ? dtm : null; }
        }

        public void Attach(DtmRuntimeFrame frame, IDeviceTypeInfoEntry entry, string systemTag, string data)
        {
            Frame = frame;
            Entry = (DescriptionEntry)entry;
            Environment(systemTag, frame.FrameContainer ?? frame.FdtContainer);
            InitNew(Entry.DeviceType);
            if (!string.IsNullOrEmpty(data))
                LoadData(data);
            lock (s_Instances) { s_Instances[systemTag] = this; }
        }

        public abstract IDTMProxy OpenProxy();

        // The container the DTM calls back (the frame's, or the runtime's own before the frame set one).
        protected void Raise<T>(Action<T> call) where T : class
        {
            T target = (m_Container ?? Frame.FrameContainer) as T;
            if (target != null)
                call(target);
        }

        #region Data set
        public string GetValue(string name)
        {
            DtmParameter p = m_Parameters.Find(x => string.Equals(x.Name, name, StringComparison.OrdinalIgnoreCase));
            return p == null ? null : p.Value;
        }

        // A numeric parameter takes only numbers; false for an unknown name or a rejected value.
        public bool SetValue(string name, string value)
        {
            DtmParameter p = m_Parameters.Find(x => string.Equals(x.Name, name, StringComparison.OrdinalIgnoreCase));
            double number;
            if (p == null || value == null || (p.Numeric && !double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out number)))
                return false;
            p.Value = value.Trim();
            return true;
        }

        public string SaveData()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("<DtmDataSet type=\"" + Esc(Entry.Id) + "\" tag=\"" + Esc(Tag) + "\" address=\"" + Esc(Address) + "\">");
            foreach (DtmParameter p in m_Parameters)
                sb.Append("<Parameter name=\"" + Esc(p.Name) + "\" value=\"" + Esc(p.Value) + "\"/>");
            return sb.Append("</DtmDataSet>").ToString();
        }

        private void LoadData(string data)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(data);
            XmlElement root = doc.DocumentElement;
            Tag = root.GetAttribute("tag");
            Address = root.GetAttribute("address");
            foreach (XmlElement p in root.SelectNodes("Parameter"))
                SetValue(p.GetAttribute("name"), p.GetAttribute("value"));
        }

        protected static string Esc(string text)
        {
            return DescriptionEntry.Escape(text);
        }
        #endregion

        #region IDtm
        public bool Environment(string systemTag, IFdtContainer container)
        {
            SystemTag = systemTag;
            m_Container = container;
            return true;
        }

        // Default data set of the type: tag, address and parameter values from the description file.
        public bool InitNew(string deviceType)
        {
            XmlElement d = Entry.Document;
            Tag = DescriptionEntry.Attr(d, "tag", "");
            Address = DescriptionEntry.Attr(d, "address", "");
            m_Parameters.Clear();
            foreach (XmlElement p in d.SelectNodes("Parameter"))
                m_Parameters.Add(new DtmParameter { Name = p.GetAttribute("name"), Value = p.GetAttribute("value"), Unit = p.GetAttribute("unit"), Numeric = p.GetAttribute("type") == "number" });
            return true;
        }

        public string GetFunctions(string operationState)
        {
            StringBuilder sb = new StringBuilder("<FDT xmlns=\"x-schema:DTMFunctionsSchema.xml\" defaultFunctionId=\"" + FunctionParameter + "\"><Functions>");
            foreach (FunctionItem f in Functions.FunctionItems)
                sb.Append("<Function functionId=\"" + ((ExecutableFunction)f).FunctionId + "\" name=\"" + Esc(f.Label) + "\"/>");
            return sb.Append("</Functions></FDT>").ToString();
        }
        #endregion

        #region IDtmParameter, IDtmDocumentation
        public string GetParameters(string parameterPath)
        {
            StringBuilder sb = new StringBuilder("<FDT xmlns=\"x-schema:DTMParameterSchema.xml\"><DtmDevice tag=\"" + Esc(Tag) + "\" address=\"" + Esc(Address) + "\">");
            foreach (DtmParameter p in m_Parameters)
                if (string.IsNullOrEmpty(parameterPath) || string.Equals(parameterPath, p.Name, StringComparison.OrdinalIgnoreCase))
                    sb.Append("<Parameter name=\"" + Esc(p.Name) + "\" value=\"" + Esc(p.Value) + "\" unit=\"" + Esc(p.Unit) + "\"/>");
            return sb.Append("</DtmDevice></FDT>").ToString();
        }

        // Takes every element with name and value attributes (and tag/address of DtmDevice); false when one is rejected.
        public bool SetParameters(string parameterPath, string xmlDocument)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xmlDocument);
            bool ok = true;
            foreach (XmlElement e in doc.SelectNodes("//*[@name and @value]"))
                ok &= SetValue(e.GetAttribute("name"), e.GetAttribute("value"));
            foreach (XmlElement e in doc.SelectNodes("//*[local-name()='DtmDevice']"))
            {
                if (e.HasAttribute("tag")) Tag = e.GetAttribute("tag");
                if (e.HasAttribute("address")) Address = e.GetAttribute("address");
            }
            Raise<IDtmEvents>(c => c.OnParameterChanged(SystemTag, parameterPath ?? ""));
            return ok;
        }

        public string GetDocumentation(string functionCall)
        {
            StringBuilder sb = new StringBuilder("<?xml version=\"1.0\"?>\n<FDT xmlns=\"x-schema:DTMDocumentationSchema.xml\">");
            sb.Append("<Device name=\"" + Esc(Entry.Name) + "\" vendor=\"" + Esc(Entry.Vendor.Name) + "\" deviceType=\"" + Esc(Entry.DeviceType)
                + "\" tag=\"" + Esc(Tag) + "\" address=\"" + Esc(Address) + "\" version=\"" + Esc(Entry.Version) + "\"/><Parameters>");
            foreach (DtmParameter p in m_Parameters)
                sb.Append("<Parameter name=\"" + Esc(p.Name) + "\" value=\"" + Esc(p.Value) + "\" unit=\"" + Esc(p.Unit) + "\" state=\"" + (IsOnline ? "online" : "offline") + "\"/>");
            return sb.Append("</Parameters></FDT>").ToString();
        }

        // The report file (HTML) of the FDT 2/3 path; returns its name relative to folder.
        public string WriteReport(int reportId, string folder)
        {
            if (reportId != ReportParameters)
                throw new DTMFunctionNotSupportedException("Report " + reportId + " is not offered by " + Entry.Name + ".");
            StringBuilder sb = new StringBuilder("<html><head><title>" + Esc(Entry.Name) + "</title></head><body><h1>" + Esc(Entry.Name) + "</h1>");
            sb.Append("<p>Tag: " + Esc(Tag) + "<br/>Address: " + Esc(Address) + "<br/>Vendor: " + Esc(Entry.Vendor.Name) + "</p><table border=\"1\">");
            foreach (DtmParameter p in m_Parameters)
                sb.Append("<tr><td>" + Esc(p.Name) + "</td><td>" + Esc(p.Value) + "</td><td>" + Esc(p.Unit) + "</td></tr>");
            string name = "Report_" + SystemTag.Trim('{', '}') + "_" + reportId + ".html";
            File.WriteAllText(Path.Combine(folder, name), sb.Append("</table></body></html>").ToString());
            return name;
        }
        #endregion

        #region Functions and user interfaces
        public virtual FunctionInfo Functions
        {
            get
            {
                FunctionInfo info = new FunctionInfo();
                info.FunctionItems.Add(new UiFunction { FunctionId = FunctionParameter, Label = "Parameter", ApplicationId = OEMFDTContainer.Proxy.Provider.CommParam });
                info.FunctionItems.Add(new UiFunction { FunctionId = FunctionIdentification, Label = "Identification", ApplicationId = OEMFDTContainer.Proxy.Provider.Identification });
                return info;
            }
        }

        public bool IsFunctionOpen(int functionId)
        {
            lock (m_Sessions) { return m_Sessions.ContainsKey(functionId); }
        }

        // Opens the function's window through the frame's environment (on the GUI thread) and adds the DTM's control to it.
        public void OpenUserInterface(int functionId)
        {
            if (!Functions.FunctionItems.Exists(f => f is ExecutableFunction && ((ExecutableFunction)f).FunctionId == functionId))
                throw new DTMFunctionNotSupportedException("Function " + functionId + " is not offered by " + Entry.Name + ".");
            IEnvironment env = Frame.Environment;
            if (env == null)
                throw new DTMException("The frame offers no windows for DTM user interfaces.");
            DtmUiSession session;
            lock (m_Sessions)
            {
                if (m_Sessions.TryGetValue(functionId, out session))
                {
                    session.Window.RequestFocus();
                    return;
                }
            }
            OnGuiThread(() =>
            {
                session = new DtmUiSession(this, functionId, env);
                IEnvironmentWindow window = env.OpenWindow(SystemTag, functionId.ToString(), true, session);
                IEnvironmentDtmUiHostFdt1UserControl host = window as IEnvironmentDtmUiHostFdt1UserControl;
                if (host == null)
                    throw new DTMException("The frame gave no window for the user interface of " + Entry.Name + ".");
                session.Window = window;
                lock (m_Sessions) { m_Sessions[functionId] = session; }
                host.AddControl(session.Control = new DtmUserControl(this, functionId));
            });
        }

        // Runs a command function (no window) on the device.
        public virtual void ExecuteCommand(int functionId)
        {
            throw new DTMFunctionNotSupportedException("Command " + functionId + " is not offered by " + Entry.Name + ".");
        }

        internal void SessionClosed(int functionId)
        {
            lock (m_Sessions) { m_Sessions.Remove(functionId); }
        }

        internal static void OnGuiThread(Action action)
        {
            Form form = Application.OpenForms.Count > 0 ? Application.OpenForms[0] : null;
            if (form != null && form.InvokeRequired)
                form.Invoke(action);
            else
                action();
        }

        // The user applied edits in a DTM window.
        internal void NotifyParametersChanged()
        {
            Raise<IDtmEvents>(c => c.OnParameterChanged(SystemTag, ""));
        }
        #endregion

        #region Online
        public void GoOnline()
        {
            Connect();
            IsOnline = true;
            Raise<IDtmEvents>(c => c.OnOnlineStateChanged(SystemTag, true));
        }

        public virtual void GoOffline(bool force)
        {
            IsOnline = false;
            Raise<IDtmEvents>(c => c.OnOnlineStateChanged(SystemTag, false));
        }

        protected virtual void Connect() { }
        public virtual void DownloadParameters() { throw new DTMFunctionNotSupportedException(Entry.Name + " has no device data to download."); }
        public virtual void UploadParameters() { throw new DTMFunctionNotSupportedException(Entry.Name + " has no device data to upload."); }
        public virtual bool CancelOperation() { return false; }
        public virtual CommChannelInfo[] ChannelInfos { get { return new CommChannelInfo[0]; } }
        public virtual Fdt.Dtm.Network.BusAddress[] BusAddresses { get { return new Fdt.Dtm.Network.BusAddress[0]; } }
        #endregion
    }

    // The communication DTM: channels from the description file (<Channel name=".." protocol=".."/>), each scanning the simulated bus.
    public class CommunicationDtm : StandInDtm, IDtmChannel, IFdtChannelCollection
    {
        private List<StandInChannel> m_Channels;

        public override IDTMProxy OpenProxy()
        {
            return Entry.FdtVersion.Major == 1 ? (IDTMProxy)new Fdt12Proxy(this) : new Fdt3Proxy(this);
        }

        public List<StandInChannel> Channels
        {
            get
            {
                if (m_Channels == null)
                {
                    List<StandInChannel> list = new List<StandInChannel>();
                    foreach (XmlElement c in Entry.Document.SelectNodes("Channel"))
                    {
                        Guid id = new Guid(c.GetAttribute("protocol"));
                        IProtocolEntry p = Array.Find(Entry.SupportedProtocols, x => x.ProtocolId == id);
                        list.Add(new StandInChannel(this, c.GetAttribute("name"), new BusProtocol(id, p == null ? "" : p.Name)));
                    }
                    m_Channels = list;
                }
                return m_Channels;
            }
        }

        public SimulatedBus Bus
        {
            get { return SimulatedBus.Open(Frame.SystemPath); }
        }

        public IFdtChannelCollection GetChannels() { return this; }
        public int Count { get { return Channels.Count; } }
        public IFdtChannel Item(int index) { return Channels[index - 1]; }

        public override CommChannelInfo[] ChannelInfos
        {
            get { return Channels.ConvertAll(c => new CommChannelInfo(c.Name, new[] { c.Protocol })).ToArray(); }
        }

        // The simulated device at address on the channel the frame lists the child DTM under (null when none answers).
        public SimulatedDevice FindDevice(string systemTag, string address, out string channel)
        {
            string child = "\"" + DescriptionEntry.Escape(systemTag) + "\"", list = "";
            StandInChannel own = Channels.Find(c => { Raise<IFdtTopology>(t => list = t.GetChildNodes(SystemTag, c.Name) ?? ""); return list.Contains(child); });
            channel = own == null ? "" : own.Name;
            return Bus.Find(channel, address);
        }

        internal void SendScanResponse(string invokeId, string response)
        {
            Raise<IDtmScanEvents>(c => c.OnScanResponse(invokeId, response));
        }
    }

    // One channel of the communication DTM; a scan answers asynchronously with the devices on the bus.
    public class StandInChannel : IFdtChannel, IFdtChannelScan
    {
        private readonly CommunicationDtm m_Dtm;
        private readonly HashSet<string> m_Cancelled = new HashSet<string>();

        public StandInChannel(CommunicationDtm dtm, string name, BusProtocol protocol)
        {
            m_Dtm = dtm;
            Name = name;
            Protocol = protocol;
        }

        public string Name { get; private set; }
        public BusProtocol Protocol { get; private set; }

        public string GetChannelPath() { return Name; }

        public bool ScanRequest(string invokeId, string request)
        {
            Match m = Regex.Match(request ?? "", "busCategory\\s*=\\s*\"\\{?([0-9A-Fa-f-]{36})\\}?\"");
            bool ours = !m.Success || new Guid(m.Groups[1].Value) == Protocol.ProtocolId;
            System.Threading.ThreadPool.QueueUserWorkItem(_ =>
            {
                // A provisional answer first, as the response envelope allows, then the result.
                m_Dtm.SendScanResponse(invokeId, "<FDT xmlns=\"x-schema:FDTResponseEnvelopeSchema.xml\" resultState=\"provisional\"><BusRequested/></FDT>");
                System.Threading.Thread.Sleep(200);
                lock (m_Cancelled) { if (m_Cancelled.Remove(invokeId)) return; }
                m_Dtm.SendScanResponse(invokeId, BuildScanResponse(ours ? m_Dtm.Bus.OnChannel(Name) : new SimulatedDevice[0]));
            });
            return true;
        }

        public bool CancelAction(string invokeId)
        {
            lock (m_Cancelled) { return m_Cancelled.Add(invokeId); }
        }

        private string BuildScanResponse(SimulatedDevice[] devices)
        {
            StringBuilder sb = new StringBuilder("<?xml version=\"1.0\"?>\n<FDT xmlns=\"x-schema:DTMScanIdentSchema.xml\" xmlns:ident=\"x-schema:DTMIdentSchema.xml\"><ScanIdentifications>");
            foreach (SimulatedDevice d in devices)
            {
                sb.Append("<ScanIdentification>");
                Ident(sb, "IdBusProtocol", "Protocol", Protocol.ProtocolName);
                Ident(sb, "IdAddress", "Address", d.Address);
                Ident(sb, "IdManufacturer", "Manufacturer", d.Manufacturer);
                Ident(sb, "IdType", "Device type", d.DeviceType);
                Ident(sb, "IdDeviceTag", "Tag", d.Tag);
                Ident(sb, "IdSerialNumber", "Serial number", d.SerialNumber);
                sb.Append("</ScanIdentification>");
            }
            return sb.Append("</ScanIdentifications></FDT>").ToString();
        }

        private static void Ident(StringBuilder sb, string element, string name, string value)
        {
            sb.Append("<" + element + " ident:protocolSpecificName=\"" + DescriptionEntry.Escape(name) + "\" ident:value=\"" + DescriptionEntry.Escape(value) + "\"/>");
        }
    }
}
