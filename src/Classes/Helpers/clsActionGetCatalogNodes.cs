/*
 * Runs a DTM catalogue update inside a cancellable progress window and completes an async result
 * with the refreshed catalogue nodes. The constructor subscribes to the catalogue's Updated and
 * Progress events. The base class calls RunAction once the window has loaded, and RunAction starts
 * the update. The run ends along one of three paths: the Updated event, a cancellation request
 * seen while handling Progress, or the user confirming a stop when the window is closed. Each path
 * goes through CatalogueUpdateDone, which completes the result and disposes, so the window is
 * unloaded and both catalogue handlers are removed.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading;
using PWUtil5;
using PWID.Interfaces;
using OEMFDTContainer.Runtime;

namespace PWDO_FDT.Classes.Helpers
{
    /// <summary>
    /// Holt DTM-Dateien in den Katalog
    /// </summary>
    internal class clsActionGetCatalogNodes : clsProgressAction
    {
        private CancellationToken m_CancelToken;
        private clsPWDO m_PWDO;
        /// <summary>
        /// Dispose sets this to null, so any later call to CatalogueUpdateDone does nothing and the
        /// result is completed only once.
        /// </summary>
        private AsyncResult<ReadOnlyCollection<IPACTwareCatalogueNode>> m_Result;

        public clsActionGetCatalogNodes(clsPWDO pwdo, AsyncResult<ReadOnlyCollection<IPACTwareCatalogueNode>> result, CancellationToken canceltoken, string title) : base(pwdo.PWPOUiKernel, title)
        {
            m_Result = result;
            m_PWDO = pwdo;
            m_CancelToken = canceltoken;
            // Both handlers are attached before RunAction starts the update, and Dispose removes
            // them again.
            m_PWDO.CCDtmCatalog.Events.Updated += CommonComponent_DtmCatalog_Updated;
            m_PWDO.CCDtmCatalog.Events.Progress += CommonComponent_DtmCatalog_Progress;
        }

        protected override bool Dispose(bool disposing)
        {
            if (disposing && m_PWDO != null) {
                m_PWDO.CCDtmCatalog.Events.Updated -= CommonComponent_DtmCatalog_Updated;
                m_PWDO.CCDtmCatalog.Events.Progress -= CommonComponent_DtmCatalog_Progress;
            }
            m_PWDO = null;
            m_Result = null;

            return base.Dispose(disposing);
        }

        /// <summary>
        /// With success true the result gets the filled nodes or the fill/save error. With success
        /// false it gets null nodes and no error.
        /// </summary>
        private void CatalogueUpdateDone(bool success)
        {
            if (m_Result != null) {
                ReadOnlyCollection<IPACTwareCatalogueNode> cataloguenodes = null;
                Exception error = null;
                if (success) {
                    // The catalogue is saved only after a successful update, and a cancelled
                    // update saves nothing. A failure to fill or save completes the result with
                    // that error.
                    try {
                        cataloguenodes = m_PWDO.FillCatalogueEntries();
                        m_PWDO.CCDtmCatalog.Save();
                    } catch (Exception ex) {
                        error = ex;
                    }
                }
                if (error != null) {
                    m_Result.SetAsCompleted(error, false);
                } else {
                    m_Result.SetAsCompleted(cataloguenodes, false);
                }
                // Gibts hier nicht wie sonst üblich ein Dispose, daher hier einfach auch das eigentlich Dispose
                Dispose();
            }
        }

        protected override void RunAction()
        {
            m_PWDO.CCDtmCatalog.Update();
        }

        protected override bool StopActionRequest()
        {
            // Stays false if anything below throws, so the window is kept open after an exception.
            bool retval = false;
            try {
                PWDebug.TraceIn();
                retval = base.StopActionRequest();
                // The user is asked only when the base allows the stop. Answering No keeps the
                // window open and the update running.
                if (retval && modMessage.ShowMessage(m_PWDO.PWMainLanguage, m_PWDO.PWPOUiKernel, enumMessage.CancelScanDtms, PWID.Enumerations.PACTwareEnumMessageTypes.YesNo | PWID.Enumerations.PACTwareEnumMessageTypes.Question | PWID.Enumerations.PACTwareEnumMessageTypes.DefaultNo, "") == PWID.Enumerations.PACTwareEnumMessageReturn.No) {
                    retval = false;
                }
                if (retval) {
                    m_PWDO.CCDtmCatalog.StopUpdate();
                    // A confirmed stop completes the result with null nodes and then disposes,
                    // which unloads the window.
                    CatalogueUpdateDone(false);
                }
                PWDebug.TraceOut();
            } catch (Exception ex) {
                PWDebug.ShowException(ex);
            }
            return retval;
        }

        private void CommonComponent_DtmCatalog_Updated(object sender, string resultMessage)
        {
            try {
                PWDebug.TraceIn();
                CatalogueUpdateDone(true);
                PWDebug.TraceOut();
            } catch (Exception ex) {
                PWDebug.ShowException(ex);
            }
        }

        private void CommonComponent_DtmCatalog_Progress(object sender, ProgressEventArgs args)
        {
            try {
                PWDebug.TraceIn();
                // The token is checked only when a progress event arrives, so cancellation takes
                // effect at the next progress report rather than immediately.
                if (m_CancelToken.IsCancellationRequested) {
                    m_PWDO.CCDtmCatalog.StopUpdate();
                    CatalogueUpdateDone(false);
                } else {
                    SetProgress(args.Progress, args.Message);
                }
                PWDebug.TraceOut();
            } catch (Exception ex) {
                PWDebug.ShowException(ex);
            }
        }
    }
}
