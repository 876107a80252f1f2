using System;
using PWID.Classes;
using PWID.Interfaces;
using PWUtil5;

namespace PWDO_FDT.DiagnosisScan
{
    /// <summary>
    /// Result of one diagnosis readout: the state item and whether it belongs to a cyclic update.
    /// </summary>
    public class DiagnosisDataItem
    {
        public DiagnosisDataItem(PACTwareDiagnosisDataItem dataitem, bool? cyclicupdate)
        {
            DataItem = dataitem;
            CyclicUpdate = cyclicupdate;
        }

        public PACTwareDiagnosisDataItem DataItem { get; private set; }
        public bool? CyclicUpdate { get; private set; }
    }

    /// <summary>
    /// Base of the diagnosis scan components named in the registry (key DiagnosisScan). The project
    /// node creates a component by reflection with itself as the only argument; the component reads
    /// the device's state and completes the result it was handed.
    /// </summary>
    public abstract class DiagnosisScanComponentBase : IDisposable
    {
        protected DiagnosisScanComponentBase(IPACTwareProjectNode projectnode)
        {
            ProjectNode = projectnode;
        }

        protected IPACTwareProjectNode ProjectNode { get; private set; }

        /// <summary>
        /// Starts a readout; the component completes result with a DiagnosisDataItem or an exception.
        /// </summary>
        public abstract void StartDiagnosisUpdate(bool cyclicupdate, AsyncResult<DiagnosisDataItem> result);

        /// <summary>
        /// Stops a running readout; true when one was stopped.
        /// </summary>
        public abstract bool CancelDiagnosisUpdate();

        public virtual void Dispose()
        {
            ProjectNode = null;
        }
    }
}
