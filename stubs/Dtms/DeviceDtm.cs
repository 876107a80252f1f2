// Stand-in for FDT 1.2 device DTMs: a device driver that connects to its simulated field device through the parent communication DTM,
// transfers its data set to and from it, and reads its status.
using System;
using System.Text.RegularExpressions;
using System.Threading;
using Fdt.Dtm.Functions;
using Jigfdt.Fdt100;
using OEMFDTContainer.Runtime;
using OEMFDTContainer.Runtime.Exceptions;

namespace DtmStandIn
{
    public class DeviceDtm : StandInDtm, IDtmOnlineParameter, IDtmSingleDeviceDataAccess
    {
        public const int FunctionFactoryReset = 4;
        private readonly object m_TransferLock = new object();
        private string m_TransferId;
        private bool m_TransferCancelled;

        public string LastStatus { get; private set; }

        public override IDTMProxy OpenProxy()
        {
            return Entry.FdtVersion.Major == 1 ? (IDTMProxy)new Fdt12Proxy(this) : new Fdt3Proxy(this);
        }

        public override FunctionInfo Functions
        {
            get
            {
                FunctionInfo info = base.Functions;
                info.FunctionItems.Add(new UiFunction { FunctionId = FunctionDiagnosis, Label = "Diagnosis", ApplicationId = OEMFDTContainer.Proxy.Provider.Diagnosis });
                info.FunctionItems.Add(new CommandFunction { FunctionId = FunctionFactoryReset, Label = "Factory reset" });
                return info;
            }
        }

        public override Fdt.Dtm.Network.BusAddress[] BusAddresses
        {
            get { return new[] { new Fdt.Dtm.Network.BusAddress(Address, null) }; }
        }

        // The communication DTM above this device: the frame names the parent (IFdtTopology.GetParentNodes) and hands out its DTM.
        public CommunicationDtm FindParent()
        {
            string parentTag = null;
            Raise<IFdtTopology>(c =>
            {
                Match m = Regex.Match(c.GetParentNodes(SystemTag) ?? "", "DtmPrimaryParentSystemTag\\s+systemTag\\s*=\\s*\"([^\"]*)\"");
                parentTag = m.Success ? m.Groups[1].Value : null;
            });
            if (string.IsNullOrEmpty(parentTag))
                return null;
            IDtm parent = null;
            Raise<IFdtTopology>(c => parent = c.GetDtmForSystemTag(parentTag));
            return (parent ?? Frame.FindDtm(parentTag) as IDtm) as CommunicationDtm;
        }

        // The simulated device this DTM is configured for; DTMException when it cannot be reached or is of another type.
        public SimulatedDevice FindDevice()
        {
            CommunicationDtm parent = FindParent();
            if (parent == null)
                throw new DTMException("<" + Tag + "> has no communication DTM above it; the device cannot be reached.");
            string channel;
            SimulatedDevice device = parent.FindDevice(SystemTag, Address, out channel);
            if (device == null)
                throw new DTMException("No device answers at address " + Address + " on " + channel + ".");
            if (!string.Equals(device.DeviceType, Entry.DeviceType, StringComparison.OrdinalIgnoreCase))
                throw new DTMException("The device at address " + Address + " is a " + device.DeviceType + ", not a " + Entry.DeviceType + ".");
            return device;
        }

        public string ReadDeviceStatus()
        {
            LastStatus = FindDevice().Status;
            return LastStatus;
        }

        // Factory reset: the connected device takes the type's default values of the description file.
        public override void ExecuteCommand(int functionId)
        {
            if (functionId != FunctionFactoryReset)
                base.ExecuteCommand(functionId);
            else if (!IsOnline)
                throw new DTMException(Entry.Name + " <" + Tag + "> is not connected.");
            else
            {
                SimulatedDevice device = FindDevice();
                lock (device.Parameters)
                {
                    foreach (System.Xml.XmlElement p in Entry.Document.SelectNodes("Parameter"))
                        device.Parameters[p.GetAttribute("name")] = p.GetAttribute("value");
                }
                FindParent().Bus.Save();
            }
        }

        protected override void Connect()
        {
            // Going online only checks that the simulated device can be found and is of the
            // configured type. No connection is opened on the parent's communication channel,
            // which a real FDT 1.2 device DTM does before it talks to its device.
            FindDevice();
        }

        public override void GoOffline(bool force)
        {
            CancelOperation();
            base.GoOffline(force);
        }

        public override void DownloadParameters()
        {
            if (!IsOnline)
                throw new DTMException(Entry.Name + " <" + Tag + "> is not connected.");
            if (!DownloadRequest(SystemTag, ""))
                throw new DTMException(Entry.Name + " <" + Tag + "> is busy with another transfer.");
        }

        public override void UploadParameters()
        {
            if (!IsOnline)
                throw new DTMException(Entry.Name + " <" + Tag + "> is not connected.");
            if (!UploadRequest(SystemTag, ""))
                throw new DTMException(Entry.Name + " <" + Tag + "> is busy with another transfer.");
        }

        public override bool CancelOperation()
        {
            lock (m_TransferLock)
            {
                if (m_TransferId == null)
                    return false;
                m_TransferCancelled = true;
                return true;
            }
        }

        public bool DownloadRequest(string invokeId, string parameterPath) { return StartTransfer(invokeId, true); }
        public bool UploadRequest(string invokeId, string parameterPath) { return StartTransfer(invokeId, false); }

        // Copies the data set to the device (download) or from it (upload) on a worker thread, then reports the end.
        private bool StartTransfer(string invokeId, bool download)
        {
            lock (m_TransferLock)
            {
                if (!IsOnline || m_TransferId != null)
                    return false;
                m_TransferId = invokeId;
                m_TransferCancelled = false;
            }
            ThreadPool.QueueUserWorkItem(_ =>
            {
                bool success = false;
                try
                {
                    // The transfer is only simulated: a wait of at most five 60 ms steps, checked
                    // for cancellation, after which the values are copied directly between the DTM
                    // and the shared simulated device object, and a download also rewrites
                    // Bus.xml. A real FDT 1.2 device DTM instead exchanges the data with its
                    // device as communication requests through its parent communication DTM.
                    for (int i = 0; i < 5 && !m_TransferCancelled; i++)
                        Thread.Sleep(60);
                    if (!m_TransferCancelled)
                    {
                        SimulatedDevice device = FindDevice();
                        lock (device.Parameters)
                        {
                            foreach (DtmParameter p in m_Parameters)
                            {
                                string value;
                                if (download)
                                    device.Parameters[p.Name] = p.Value;
                                else if (device.Parameters.TryGetValue(p.Name, out value))
                                    SetValue(p.Name, value);
                            }
                        }
                        if (download)
                        {
                            device.Tag = Tag;
                            CommunicationDtm parent = FindParent();
                            parent.Bus.Save();
                        }
                        else
                            NotifyParametersChanged();
                        success = true;
                    }
                }
                catch (Exception ex)
                {
                    Raise<IDtmEvents>(c => c.OnErrorMessage(SystemTag, ex.Message));
                }
                lock (m_TransferLock) { m_TransferId = null; }
                if (download)
                    Raise<IDtmEvents>(c => c.OnDownloadFinished(invokeId, success));
                else
                    Raise<IDtmEvents>(c => c.OnUploadFinished(invokeId, success));
            });
            return true;
        }
    }
}
