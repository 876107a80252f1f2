// Stand-in for a diagnosis scan component named in the registry: reads a device's state through its FDT 1.2 DTM (stand-in DTMs, stubs/Dtms).
using System;
using System.Threading;
using DtmStandIn;
using PWDO_FDT.DiagnosisScan;
using PWID.Classes;
using PWID.Enumerations;
using PWID.Exceptions;
using PWID.Interfaces;
using PWUtil5;

namespace StandInDiagnosisScan
{
    // Created by the project node (clsProjectNode.LoadScanComponent) with the node as its only argument.
    public class DiagnosisScanComponent : DiagnosisScanComponentBase
    {
        private readonly object m_Lock = new object();
        private AsyncResult<DiagnosisDataItem> m_Running;

        public DiagnosisScanComponent(IPACTwareProjectNode projectnode) : base(projectnode) { }

        // One readout at a time; it runs on a worker thread and completes result with the state read.
        public override void StartDiagnosisUpdate(bool cyclicupdate, AsyncResult<DiagnosisDataItem> result)
        {
            IPACTwareProjectNode node = ProjectNode;
            if (node == null)
                throw new ObjectDisposedException(GetType().Name);
            lock (m_Lock)
            {
                if (m_Running != null)
                    throw new PACTwareExceptionFunctionAlreadyRunning();
                m_Running = result;
            }
            ThreadPool.QueueUserWorkItem(delegate { Run(node, cyclicupdate, result); });
        }

        // A cancelled readout is dropped: its result is not completed any more.
        public override bool CancelDiagnosisUpdate()
        {
            lock (m_Lock)
            {
                if (m_Running == null)
                    return false;
                m_Running = null;
                return true;
            }
        }

        public override void Dispose()
        {
            CancelDiagnosisUpdate();
            base.Dispose();
        }

        private void Run(IPACTwareProjectNode node, bool cyclicupdate, AsyncResult<DiagnosisDataItem> result)
        {
            DiagnosisDataItem data = null;
            Exception error = null;
            try
            {
                PACTwareEnumProjectNodeDiagnosisState state = ReadState(node);
                data = new DiagnosisDataItem(new PACTwareDiagnosisDataItem(node, state, DateTime.Now), cyclicupdate);
            }
            catch (Exception ex)
            {
                error = ex;
            }
            lock (m_Lock)
            {
                if (m_Running != result)
                    return;
                m_Running = null;
            }
            if (error != null)
                result.SetAsCompleted(error, false);
            else
                result.SetAsCompleted(data, false);
        }

        // The node hands out its DTM object (GetObjectPointer) for the time of the readout.
        private static PACTwareEnumProjectNodeDiagnosisState ReadState(IPACTwareProjectNode node)
        {
            object dtm = node.EndGetObjectPointer(node.BeginGetObjectPointer(Guid.NewGuid().ToString(), null, null));
            if (dtm == null)
                throw new PACTwareExceptionInternalError("The node has no DTM to read the diagnosis from");
            try
            {
                return StateOf(dtm);
            }
            finally
            {
                node.EndReleaseObjectPointer(node.BeginReleaseObjectPointer(Guid.NewGuid().ToString(), null, null));
            }
        }

        // The stand-in device DTM asks its simulated device for its status (e.g. OK, MaintenanceRequired, Failure);
        // it becomes the diagnosis state of the same name (also with the ebdpnds prefix), else Unknown.
        private static PACTwareEnumProjectNodeDiagnosisState StateOf(object dtm)
        {
            DeviceDtm device = dtm as DeviceDtm;
            if (device == null)
                throw new PACTwareExceptionInternalError("The DTM offers no device status: " + dtm.GetType().Name);
            string status = (device.ReadDeviceStatus() ?? "").Trim();
            PACTwareEnumProjectNodeDiagnosisState state;
            if (status.Length > 0 && !char.IsDigit(status[0]) &&
                (Enum.TryParse(status, true, out state) || Enum.TryParse("ebdpnds" + status, true, out state)))
                return state;
            return PACTwareEnumProjectNodeDiagnosisState.Unknown;
        }
    }
}
