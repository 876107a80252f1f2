/*
 * Implements the internal project-node interface for a device node that drives an FDT DTM through
 * a proxy: connect, disconnect, parameter download and upload, window controls, menu commands,
 * child bookkeeping and persistence. Each Begin method packs its arguments into an ActionParameter
 * object around a new async result and hands a worker to AsyncResultFactory.StartAction. The
 * matching End method reads that result back through AsyncResultFactory. Workers take a disposable
 * proxy wrapper for each call and turn DTM request exceptions into PACTware exceptions before
 * completing their result. Pending downloads and uploads are shared, under lock(this), with
 * CancelUpload, ActionDisconnect and TransferFinished, so whichever takes a marker first completes
 * it. Window controls come from a handshake on m_ExecuteFunctionMode, guarded by
 * m_ControlItemLock.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using PWDO_FDT.Classes.Helpers;
using PWDO_FDT.Controls;
using PWDO_FDT.Interfaces;
using PWID.Classes;
using PWID.Enumerations;
using PWID.EventArgs;
using PWID.Exceptions;
using PWID.Interfaces;
using PWID.Intern.Enumerations;
using PWID.Intern.Interfaces;
using PWUtil5;
using OEMFDTContainer.Runtime;
using OEMFDTContainer.Runtime.Exceptions;
using Fdt;
using Fdt.Dtm;
using Fdt.Dtm.Functions;

using ApplicationId = Fdt.ApplicationId;
namespace PWDO_FDT.Classes
{
    /// <summary>
    /// Projektbaum-Knoten des Gerätes.
    /// </summary>
    public partial class clsProjectNode : clsPWBase, IPACTwareProjectNode2, IPACTwareProjectNodeDiagnosis2, IPACTwareProjectNodeDiagnosisInt, IPACTwareProjectNodeInt, IPACTwareControlInformation1, IPropertySupport
    {
        #region IPACTwareProjectNodeInt Members
        /// <summary>
        /// Asks the DTM to cancel its running operation. If the DTM agrees, or the call throws, any
        /// pending upload is completed as cancelled and the progress window is closed. The method
        /// returns true only in those two cases, and false when there is no list item, no proxy or
        /// the DTM refuses.
        /// </summary>
        Boolean IPACTwareProjectNodeInt.CancelUpload(IAsyncResult asyncResult)
        {
            // Starts as false, so a node without m_CCDtmListItem or without a proxy returns false
            // and leaves a pending upload untouched.
            Boolean res = false;

            try
            {
                PWDebug.TraceIn();

                try
                {
                    if (m_CCDtmListItem != null)
                    {
                        // The wrapper is disposed at the end of the using block, so the proxy is
                        // only used inside it and never kept beyond this call.
                        using (clsCCProxyWrapper wrapper = this.GetProxyWrapper())
                        {
                            IDTMProxy proxy = wrapper.GetProxy();

                            if (proxy != null)
                            {
                                try
                                {
                                    res = ((IProxyBaseOnline)proxy).CancelOperation();
                                }
                                catch (Exception e)
                                {
                                    PWDebug.ShowData(this, (int)PACTwareEnumDebugOutputLevel.Error, "IDTMProxy->CancelOperation failed: " + e.Message);

                                    // A throwing CancelOperation still counts as cancelled. The
                                    // pending upload below is then completed and its caller
                                    // released, even though the DTM could not confirm the cancel.
                                    res = true;
                                }
                            }
                        }

                        if (res == true)
                        {
                            AsyncResult<Boolean> uploadresult = null;

                            // The marker is taken and cleared under lock(this), the same lock
                            // ActionUpload, ActionDisconnect and TransferFinished use. Whichever
                            // of them reads it first is the only one that completes it, and the
                            // others then find null.
                            lock (this)
                            {
                                uploadresult = m_UploadResult;
                                m_UploadResult = null;
                            }

                            if (uploadresult != null)
                            {
                                // Completed outside the lock with a
                                // PACTwareExceptionActionCancelled instead of a Boolean value, so
                                // the upload's caller gets an error rather than true or false.
                                uploadresult.SetAsCompleted(new PACTwareExceptionActionCancelled(), false);
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    PWDebug.ShowData(this, (int)PACTwareEnumDebugOutputLevel.Error, "IDTMProxy->CancelOperation failed: " + e.Message);
                }

                // The progress window is closed only after a successful or forced cancel; a
                // refused cancel leaves it open for the running transfer.
                if (res == true)
                {
                    this.CloseProgressWindow();
                }

                PWDebug.TraceOut();
            }
            catch (Exception e)
            {
                PWDebug.ShowException(e);
            }

            return res;
        }
        /// <summary>
        /// Worker for BeginConnect, run through AsyncResultFactory. The state is an
        /// ActionParameterResult1 whose Result1 is the verbose flag. The worker takes the DTM
        /// online in normal mode and completes the AsyncResultNoResult with the error, or with null
        /// on success.
        /// </summary>
        private void ActionConnect(Object state)
        {
            try
            {
                PWDebug.TraceIn();

                ActionParameterResult1<Boolean> parameter = (ActionParameterResult1<Boolean>)state;
                AsyncResultNoResult result = (AsyncResultNoResult)parameter.AsyncResult;

                Exception lerror = null;

                Boolean verbose = parameter.Result1;
                String invokeid = parameter.InvokeId;

                if (lerror == null)
                {
                    try
                    {
                        if (m_CCDtmListItem != null)
                        {
                            using (clsCCProxyWrapper wrapper = this.GetProxyWrapper())
                            {
                                Exception innererror;
                                // The verbose flag is passed on to GetProxy. innererror is only
                                // used below, when no proxy comes back and verbose is false.
                                IDTMProxy proxy = wrapper.GetProxy(verbose, out innererror);

                                if (proxy != null)
                                {
                                    try
                                    {
                                        ((IProxyBaseOnline)proxy).GoOnline(ConnectMode.Normal);
                                    }
                                    catch (DTMOnlineRequestException)
                                    {
                                        // A refused online request becomes
                                        // PACTwareExceptionUserCancel, so the caller sees a user
                                        // cancel rather than the DTM's own exception type. Other
                                        // failures are logged and passed on unchanged.
                                        lerror = new PACTwareExceptionUserCancel();
                                    }
                                    catch (Exception e)
                                    {
                                        lerror = e;

                                        PWDebug.ShowData((int)PACTwareEnumDebugOutputLevel.Error, "IDTMProxy->GoOnline failed: " + e.Message);
                                    }
                                }
                                else
                                {
                                    // With verbose true, a missing proxy is not turned into an
                                    // error and the connect completes as if it had succeeded. With
                                    // verbose false, innererror is passed on as it is, which may
                                    // itself be null.
                                    if (verbose == false)
                                        lerror = innererror;
                                }
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        lerror = e;
                    }
                }

                // A node without m_CCDtmListItem also arrives here with lerror null, so its
                // connect completes without error although nothing went online.
                result.SetAsCompleted(lerror, false);

                PWDebug.TraceOut();
            }
            catch (Exception e)
            {
                PWDebug.ShowException(e);
            }
        }
        /// <summary>
        /// Packs verbose as Result1 next to invokeid, around a new AsyncResultNoResult that carries
        /// the caller's callback and state. ActionConnect unpacks them in this same order.
        /// </summary>
        IAsyncResult IPACTwareProjectNodeInt.BeginConnect(String invokeid, Boolean verbose, AsyncCallback callback, Object state)
        {
            return AsyncResultFactory.StartAction(new ActionParameterResult1<Boolean>(new AsyncResultNoResult(callback, state), invokeid, verbose), new WaitCallback(ActionConnect));
        }
        /// <summary>
        /// No value comes back; EndAction handles the result that ActionConnect completed.
        /// </summary>
        void IPACTwareProjectNodeInt.EndConnect(IAsyncResult asyncResult)
        {
            AsyncResultFactory.EndAction(asyncResult);
        }
        /// <summary>
        /// Exposes the device object held in m_PWDO through the internal interface.
        /// </summary>
        IPACTwareDeviceInt IPACTwareProjectNodeInt.DeviceObject
        {
            get
            {
                return m_PWDO;
            }
        }
        /// <summary>
        /// Worker for BeginDisconnect. Result1 is force and Result2 is verbose, in the order used
        /// in BeginDisconnect. Result1 is passed to GoOffline. Result2 is passed to GetProxy and
        /// decides whether a missing proxy is reported.
        /// </summary>
        private void ActionDisconnect(Object state)
        {
            try
            {
                PWDebug.TraceIn();

                ActionParameterResult2<Boolean, Boolean> parameter = (ActionParameterResult2<Boolean, Boolean>)state;
                AsyncResultNoResult result = (AsyncResultNoResult)parameter.AsyncResult;

                Boolean verbose = parameter.Result2;
                Exception lerror = null;
                String invokeid = parameter.InvokeId;

                if (lerror == null)
                {
                    try
                    {
                        if (m_CCDtmListItem != null)
                        {
                            using (clsCCProxyWrapper wrapper = this.GetProxyWrapper())
                            {
                                Exception innererror;
                                IDTMProxy proxy = wrapper.GetProxy(verbose, out innererror);

                                if (proxy != null)
                                {
                                    try
                                    {
                                        ((IProxyBaseOnline)proxy).GoOffline(parameter.Result1);

                                        // After GoOffline returns, the worker waits while
                                        // m_OnlineState still reads Connecting or Disconnecting.
                                        // SetOnlineState updates that field as the DTM reports its
                                        // state. The loop re-reads the field without sleeping and
                                        // gives up after 5000 ms; after that the disconnect
                                        // completes without error even if the state is still
                                        // Disconnecting.
                                        clsPerformanceTime perf = new clsPerformanceTime();
                                        perf.SetStart();
                                        while (m_OnlineState == PACTwareEnumNodeOnlineState.Connecting || m_OnlineState == PACTwareEnumNodeOnlineState.Disconnecting)
                                        {
                                            if (perf.TimeElapstMS > 5000.0)
                                                break;
                                        }
                                    }
                                    catch (DTMOfflineRequestException)
                                    {
                                        // A refused offline request is reported as a user cancel,
                                        // in the same way ActionConnect handles a refused online
                                        // request.
                                        lerror = new PACTwareExceptionUserCancel();
                                    }
                                    catch (Exception e)
                                    {
                                        lerror = e;

                                        PWDebug.ShowData((int)PACTwareEnumDebugOutputLevel.Error, "IDTMProxy->GoOffline failed: " + e.Message);
                                    }
                                }
                                else
                                {
                                    // Same rule as in ActionConnect: a missing proxy is an error
                                    // only when verbose is false, and then innererror is used as
                                    // it is.
                                    if (verbose == false)
                                        lerror = innererror;
                                }
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        lerror = e;
                    }
                }

                // Pending transfer results are taken only after a disconnect without error, and
                // their callers are completed as cancelled.
                if (lerror != null)
                {
                    result.SetAsCompleted(lerror, false);
                }
                else
                {
                    // Both markers are cleared in one locked step. Afterwards neither
                    // TransferFinished nor the cleanup in ActionDownload or ActionUpload can
                    // complete these results again.
                    AsyncResult<Boolean> download = null;
                    AsyncResult<Boolean> upload = null;
                    lock (this)
                    {
                        download = m_DownloadResult;
                        upload = m_UploadResult;
                        m_DownloadResult = null;
                        m_UploadResult = null;
                    }
                    if (download != null)
                        download.SetAsCompleted(new PACTwareExceptionActionCancelled(), false);
                    if (upload != null)
                        upload.SetAsCompleted(new PACTwareExceptionActionCancelled(), false);

                    // The disconnect result is completed last, after the interrupted transfers
                    // have been released.
                    result.SetAsCompleted(null, false);
                }

                PWDebug.TraceOut();
            }
            catch (Exception e)
            {
                PWDebug.ShowException(e);
            }
        }
        /// <summary>
        /// The AsyncResultNoResult built here carries the caller's callback and state and is the
        /// result ActionDisconnect completes.
        /// </summary>
        IAsyncResult IPACTwareProjectNodeInt.BeginDisconnect(String invokeid, Boolean force, Boolean verbose, AsyncCallback callback, Object state)
        {
            return AsyncResultFactory.StartAction(new ActionParameterResult2<Boolean, Boolean>(new AsyncResultNoResult(callback, state), invokeid, force, verbose), new WaitCallback(ActionDisconnect));
        }
        void IPACTwareProjectNodeInt.EndDisconnect(IAsyncResult asyncResult)
        {
            AsyncResultFactory.EndAction(asyncResult);
        }
        /// <summary>
        /// Worker for BeginDownload. It registers its result as the node's single pending download
        /// and asks the DTM to download the parameters. The result is then either left pending for
        /// TransferFinished, or completed at once when the DTM call did not start a transfer.
        /// Example: a DTM that throws DTMFunctionNotSupportedException gives lres true and breturn
        /// true, so the caller gets true immediately.
        /// </summary>
        private void ActionDownload(Object state)
        {
            try
            {
                PWDebug.TraceIn();

                // This is the same AsyncResult<Boolean> object BeginDownload created and returned
                // to its caller, so storing it in m_DownloadResult lets other threads complete the
                // caller's result.
                AsyncResult<Boolean> result = (AsyncResult<Boolean>)((ActionParameter)state).AsyncResult;

                Exception lerror = null;
                Boolean lres = false;
                Boolean breturn = false;

                lock (this)
                {
                    // A second download while one is active is rejected. breturn stays true, the
                    // later cleanup leaves the other download's marker in place, and this call
                    // completes its own result with lerror null and lres false.
                    if (m_DownloadResult != null)
                    {
                        breturn = true;
                        PWDebug.ShowData(this, (int)PACTwareEnumDebugOutputLevel.Error, "ActionDownload failed: Already active");
                    }
                    else
                        m_DownloadResult = result;
                }

                // Only a successful DownloadParameters call leaves breturn false. The result then
                // stays registered in m_DownloadResult and is not completed here, so completion
                // must happen elsewhere, after the transfer ends.
                if (breturn == false)
                {
                    breturn = true;
                    try
                    {
                        // With no list item or no proxy, breturn stays true and the result is
                        // completed with false below.
                        if (m_CCDtmListItem != null)
                        {
                            using (clsCCProxyWrapper wrapper = this.GetProxyWrapper())
                            {
                                IDTMProxy proxy = wrapper.GetProxy();

                                if (proxy != null)
                                {
                                    try
                                    {
                                        ((IProxyBaseOnline)proxy).DownloadParameters();
                                        lres = true;
                                        breturn = false;
                                    }
                                    catch (DTMFunctionNotSupportedException)
                                    {
                                        // An unsupported download counts as success. It is
                                        // completed at once with true and nothing stays pending.
                                        lres = true;
                                        breturn = true;
                                    }
                                    catch (Exception e)
                                    {
                                        PWDebug.ShowData(this, (int)PACTwareEnumDebugOutputLevel.Error, "IDTMProxy->DownloadParameters failed: " + e.Message);

                                        // Any other DTM failure is logged and reported as the
                                        // value false, not as an exception.
                                        lres = false;
                                        breturn = true;
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // Errors outside the DTM call, for example from obtaining the proxy
                        // wrapper, complete the result with the exception itself instead of a
                        // Boolean value.
                        lerror = e;
                        breturn = true;
                    }
                }

                // Claim the right to complete under the lock. If another thread, such as a cancel
                // or disconnect, already cleared m_DownloadResult, this thread must not complete
                // the result a second time. Another download's marker is left in place.
                if (breturn == true)
                {
                    lock (this)
                    {
                        if (m_DownloadResult == null)
                        {
                            breturn = false;
                        }
                        else if (m_DownloadResult == result)
                            m_DownloadResult = null;
                    }
                }

                if (breturn == true)
                {
                    // An exception takes precedence over lres when both are set.
                    if (lerror != null)
                    {
                        result.SetAsCompleted(lerror, false);
                    }
                    else
                        result.SetAsCompleted(lres, false);
                }

                PWDebug.TraceOut();
            }
            catch (Exception e)
            {
                PWDebug.ShowException(e);
            }
        }

        /// <summary>
        /// Startet Download.
        /// </summary>
        /// <param name="callback">Callback.</param>
        /// <param name="state">Status.</param>
        /// <returns>AsyncResult.</returns>
        IAsyncResult IPACTwareProjectNodeInt.BeginDownload(AsyncCallback callback, Object state)
        {
            // The result is created here so the same object can be returned to the caller, stored
            // in m_DownloadResult by ActionDownload, and completed later by TransferFinished,
            // CancelUpload's counterpart in ActionDisconnect, or the worker itself.
            AsyncResult<Boolean> result = new AsyncResult<Boolean>(callback, state);

            // Downloads carry no invoke id; String.Empty fills that slot of the ActionParameter.
            return AsyncResultFactory.StartAction(new ActionParameter(result, String.Empty), new WaitCallback(ActionDownload));
        }
        /// <summary>
        /// Ende Download.
        /// </summary>
        /// <param name="asyncResult">AsyncResult.</param>
        /// <returns>Ergebnis.</returns>
        Boolean IPACTwareProjectNodeInt.EndDownload(IAsyncResult asyncResult)
        {
            return AsyncResultFactory.EndActionBool(asyncResult);
        }

        /// <summary>
        /// Prüft, ob die Funktion verfügbar ist.
        /// </summary>
        /// <param name="typ">Art der Funktion.</param>
        /// <returns>Ergebnis.</returns>
        Boolean IPACTwareProjectNodeInt.FunctionAvailable(PACTwareEnumNodeFunction typ)
        {
            // Only LoadIP and StoreIP are reported as available. Every other value returns false,
            // and so does an exception thrown while tracing.
            Boolean res = false;

            try
            {
                PWDebug.TraceIn();

                switch (typ)
                {
                    case PACTwareEnumNodeFunction.LoadIP:
                    case PACTwareEnumNodeFunction.StoreIP:
                        {
                            res = true;
                            break;
                        }
                }

                PWDebug.TraceOut();
            }
            catch (Exception e)
            {
                PWDebug.ShowException(e);
            }

            return res;
        }

        /// <summary>
        /// Worker for BeginGetPersistentData. It optionally resets the node's change flags and
        /// saves the frame project. It then returns a clone of the node's persistent item, extended
        /// with this DTM's user data from the frame's DTMTable.
        /// </summary>
        private void ActionGetPersistentDataInt(Object state)
        {
            try
            {
                PWDebug.TraceIn();

                ActionParameterResult1<Boolean> parameter = (ActionParameterResult1<Boolean>)state;
                AsyncResult<IPACTwarePersistentDataItem> result = (AsyncResult<IPACTwarePersistentDataItem>)parameter.AsyncResult;

                Exception lerror = null;
                IPACTwarePersistentDataItem item = null;

                try
                {
                    // Result1 is resetchangedflag. When true, the comment and persistent-data
                    // flags are cleared and m_ChangeState is set to Unchanged by direct
                    // assignment, not through SetChangeState.
                    if (parameter.Result1 == true)
                    {
                        m_CommentChanged = false;
                        m_PersistentDataChanged = false;
                        m_ChangeState = PACTwareEnumNodeChangeState.Unchanged;
                    }

                    // The frame project is saved before the clone is taken, so the clone reflects
                    // m_PersistentDataItem as it stands after that save.
                    m_PWDOInt.SaveFrameProject();

                    // Get Device user information if availabe
                    item = m_PersistentDataItem.Clone();

                    IPACTwarePersistentDataItem dtmtable = this.m_PWDOInt.PWPersistentData.GetItem("DTMTable");
                    if (dtmtable != null)
                    {
                        // The entry name is "DTM_" followed by m_SystemTag; for a system tag "X1"
                        // the lookup is "DTM_X1". A missing table or a missing entry leaves the
                        // clone without user data, and no error is raised.
                        IPACTwarePersistentDataItem dtmuserdata = dtmtable.GetItem("DTM_" + this.m_SystemTag);
                        if (dtmuserdata != null) AddPersistentItem(item, dtmuserdata);
                    }
                }
                catch (Exception e)
                {
                    lerror = e;
                }

                if (lerror != null)
                {
                    result.SetAsCompleted(lerror, false);
                }
                else
                    result.SetAsCompleted(item, false);

                PWDebug.TraceOut();
            }
            catch (Exception e)
            {
                PWDebug.ShowException(e);
            }
        }

        /// <summary>
        /// Startet das Laden der persistenten Daten zu diesem Knoten
        /// </summary>
        /// <param name="resetchangedflag">Zeigt an, ob alle vorhandenen Änderungen an dem Knoten verworfen werden sollen.</param>
        /// <param name="callback">Die Call-Back-Prozedur welche beim Empfang der Daten aufgerufen werden soll</param>
        /// <param name="state">Ein nutzerspezifischer Status, welcher an den IAsyncResult-Parameter der Call-Back-Prozedur übergeben wird</param>
        /// <returns>Ergebnis der asynchron gestarteten Funktion</returns>
        IAsyncResult IPACTwareProjectNodeInt.BeginGetPersistentData(Boolean resetchangedflag, AsyncCallback callback, Object state)
        {
            ActionParameterResult1<Boolean> parameter = new ActionParameterResult1<Boolean>(new AsyncResult<IPACTwarePersistentDataItem>(callback, state), String.Empty, resetchangedflag);

            return AsyncResultFactory.StartAction(parameter, new WaitCallback(ActionGetPersistentDataInt));
        }
        /// <summary>
        /// Beendet das Laden der persistenten Daten zu diesem Knoten
        /// </summary>
        /// <param name="asyncResult">Das Ergebnis des Ladens aus <c>BeginGetPersistentData</c></param>
        /// <returns>Das Ergebnis des Ladens im persistenten Datenobjekt</returns>
        IPACTwarePersistentDataItem IPACTwareProjectNodeInt.EndGetPersistentData(IAsyncResult asyncResult)
        {
            return AsyncResultFactory.EndAction<IPACTwarePersistentDataItem>(asyncResult);
        }

        /// <summary>
        /// Runs on the GUI thread invoker, started by ActionGetWindowControl. It executes the given
        /// function, or the DTM's default function when the item is null. It completes with the
        /// error or with null. The control itself does not come back here; ActionGetWindowControl
        /// waits for it through m_ExecuteFunctionMode.
        /// </summary>
        private void ActionGetDtmControl(Object state)
        {
            try
            {
                PWDebug.TraceIn();

                ActionParameterResult1<FunctionItem> parameter = (ActionParameterResult1<FunctionItem>)state;
                AsyncResultNoResult result = (AsyncResultNoResult)parameter.AsyncResult;

                Exception lerror = null;
                FunctionItem funcitem = parameter.Result1;

                // A null proxy executes nothing and completes without error. The waiting loop in
                // ActionGetWindowControl then gets its answer only from the mode field or from the
                // timeout prompt.
                using (clsCCProxyWrapper wrapper = this.GetProxyWrapper())
                {
                    IDTMProxy proxy = wrapper.GetProxy();
                    if (proxy != null)
                    {
                        try
                        {
                            if (funcitem == null)
                            {
                                ((IProxyBaseFunctions)proxy).ExecuteDefaultFunction();
                            }
                            else
                            {
                                ((IProxyBaseFunctions)proxy).ExecuteFunction(funcitem);
                            }
                        }
                        catch (Exception e)
                        {
                            lerror = e;
                        }
                    }
                }

                if (lerror != null)
                {
                    result.SetAsCompleted(lerror, false);
                }
                else
                    result.SetAsCompleted(null, false);

                PWDebug.TraceOut();
            }
            catch (Exception e)
            {
                PWDebug.ShowException(e);
            }
        }
        /// <summary>
        /// Builds the node's own properties control and completes the result with it.
        /// ActionGetWindowControl starts this worker on the GUI thread invoker when a Properties
        /// request finds no usable DTM function.
        /// </summary>
        private void ActionGetPropertyControl(Object state)
        {
            try
            {
                PWDebug.TraceIn();

                AsyncResult<IPACTwareControl> result = (AsyncResult<IPACTwareControl>)((ActionParameter)state).AsyncResult;

                Exception lerror = null;
                IPACTwareControl item = null;

                try
                {
                    // The WPF control is chosen only when the UI kernel reports WPF support;
                    // otherwise the Windows Forms ctrlProperties is used.
                    if (m_PWDOInt.PWPOUiKernel.WPFUiSupported == true)
                    {
                        item = CreateWpfPropertiesControl();
                    }
                    else
                        item = new ctrlProperties();
                }
                catch (Exception e)
                {
                    lerror = e;
                }

                if (lerror != null)
                {
                    result.SetAsCompleted(lerror, false);
                }
                else
                    result.SetAsCompleted(item, false);

                PWDebug.TraceOut();
            }
            catch (Exception e)
            {
                PWDebug.ShowException(e);
            }
        }

        /// <summary>
        /// Worker for BeginGetWindowControl; it decides which control to return for a UI type and a
        /// type info. The scan list and the user type are built by the node itself on the GUI
        /// thread. Every other type is mapped to a DTM function, which is run on the GUI thread;
        /// the worker then waits for the DTM to supply its user control. Command functions never
        /// become windows. A Properties request with no usable function falls back to the node's
        /// own properties control.
        /// </summary>
        private void ActionGetWindowControl(Object state)
        {
            try
            {
                PWDebug.TraceIn();

                ActionParameterResult2<PACTwareEnumUserinterfaceType, String> parameter = (ActionParameterResult2<PACTwareEnumUserinterfaceType, String>)state;
                AsyncResult<IPACTwareControl> result = (AsyncResult<IPACTwareControl>)parameter.AsyncResult;

                Exception lerror = null;
                IPACTwareControl item = null;

                try
                {
                    // Result1 is the UI type and Result2 the type info, in the order
                    // BeginGetWindowControl packs them.
                    PACTwareEnumUserinterfaceType uityp = parameter.Result1;
                    String typinfo = parameter.Result2;

                    // The scan list is built only for an Rtf request whose type info equals
                    // CSCANLIST. Any other Rtf type info is resolved against the DTM's functions
                    // further down.
                    if ((uityp == PACTwareEnumUserinterfaceType.Rtf) && (typinfo == CSCANLIST))
                    {
                        Func<IPACTwareControl> inv = () =>
                        {
                            return new ctrlScanList();
                        };

                        // The control is constructed through GUIThreadInvoker.Invoke, so it is
                        // created on the thread that owns the UI. The as cast yields null if the
                        // invoker returns something that is not an IPACTwareControl.
                        item = m_PWDOInt.PWPOUiKernel.GUIThreadInvoker.Invoke(inv) as IPACTwareControl;
                    }
                    else if (uityp == PACTwareEnumUserinterfaceType.UserTyp)
                    {
                        // UserTyp is always answered with the node's own properties control and
                        // never with a DTM function, whether or not a DTM is present.
                        Func<IPACTwareControl> inv = () =>
                        {
                            if (m_PWDOInt.PWPOUiKernel.WPFUiSupported == true)
                            {
                                return CreateWpfPropertiesControl();
                            }
                            else
                                return new ctrlProperties();
                        };

                        item = m_PWDOInt.PWPOUiKernel.GUIThreadInvoker.Invoke(inv) as IPACTwareControl;
                    }
                    else if (m_CCDtmListItem != null)
                    {
                        FunctionItem funcitem = null;

                        using (clsCCProxyWrapper wrapper = this.GetProxyWrapper())
                        {
                            IDTMProxy proxy = wrapper.GetProxy();
                            if (proxy != null)
                            {
                                // ldefaultexecute true means the DTM's default function will run,
                                // because funcitem stays null and ActionGetDtmControl executes the
                                // default for a null item.
                                Boolean ldefaultexecute = false;

                                if (uityp == PACTwareEnumUserinterfaceType.Properties)
                                {
                                    // For FDT 1.2 proxies, the default is used only when the FDT
                                    // element of the function XML carries a defaultFunctionId
                                    // attribute. Other proxies are taken to have a default, which
                                    // is checked next.
                                    if (proxy is IFDT12xDTMProxy)
                                    {
                                        IFDT12xDTMProxy fdt12proxy = proxy as IFDT12xDTMProxy;
                                        clsXml xml = new clsXml();
                                        XmlElement xmlele = null;

                                        xml.XmlStream = fdt12proxy.FDTXmlFunctions;
                                        xmlele = xml.SelectSingleNode("x:FDT") as XmlElement;
                                        if (xmlele != null)
                                            ldefaultexecute = xmlele.HasAttribute("defaultFunctionId");
                                    }
                                    else
                                        ldefaultexecute = true;

                                    if (ldefaultexecute == true)
                                    {
                                        // In both cases a null or empty DefaultFunctionId turns
                                        // the default off, and the standard function is searched
                                        // instead.
                                        ldefaultexecute = !String.IsNullOrEmpty(((IProxyBaseFunctions)proxy).DefaultFunctionId);
                                    }

                                    // Without a default, GetStandardFunction picks a function from
                                    // DTMFunctions. A failing read is logged and leaves funcitem
                                    // null.
                                    if (ldefaultexecute == false)
                                    {
                                        FunctionInfo functioninfo = null;

                                        try
                                        {
                                            functioninfo = ((IProxyBaseFunctions)proxy).DTMFunctions;
                                        }
                                        catch (Exception pe)
                                        {
                                            PWDebug.ShowData(this, (int)PACTwareEnumDebugOutputLevel.Error, "IDTMProxy.DTMFunctions Error: " + pe.Message);
                                        }

                                        if (functioninfo != null)
                                        {
                                            funcitem = this.GetStandardFunction(functioninfo);
                                        }
                                    }
                                }
                                else if (uityp == PACTwareEnumUserinterfaceType.Rtf)
                                {
                                    // Any other Rtf type info is taken as a function name or id
                                    // and looked up directly.
                                    funcitem = this.GetFunctionItem(typinfo);
                                }
                                else
                                {
                                    // The remaining UI types are mapped to an FDT ApplicationId. A
                                    // type without a mapping leaves funcitem null. Otherwise the
                                    // first command or UI function with that id wins, in list
                                    // order.
                                    ApplicationId? appid = clsFdtHelpers.GetFdtUserinterfaceType(uityp);
                                    if (appid.HasValue == true)
                                    {
                                        FunctionInfo functioninfo = null;

                                        try
                                        {
                                            functioninfo = ((IProxyBaseFunctions)proxy).DTMFunctions;
                                        }
                                        catch (Exception pe)
                                        {
                                            PWDebug.ShowData(this, (int)PACTwareEnumDebugOutputLevel.Error, "IDTMProxy.DTMFunctions Error: " + pe.Message);
                                        }

                                        if (functioninfo != null)
                                        {
                                            foreach (FunctionItem func in functioninfo.FunctionItems)
                                            {
                                                CommandFunction cfunc = func as CommandFunction;
                                                if (cfunc != null)
                                                {
                                                    if (cfunc.ApplicationId == appid)
                                                    {
                                                        funcitem = func;
                                                        break;
                                                    }
                                                }
                                                else
                                                {
                                                    UiFunction ufunc = func as UiFunction;
                                                    if (ufunc != null)
                                                    {
                                                        if (ufunc.ApplicationId == appid)
                                                        {
                                                            funcitem = func;
                                                            break;
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }

                                // Command functions have no user interface, so they are dropped
                                // here. Example: a Properties request whose standard function is a
                                // CommandFunction arrives below with funcitem null and
                                // ldefaultexecute false, and gets the node's properties control.
                                if (funcitem is CommandFunction)
                                    funcitem = null;

                                // Only Properties has a fallback. For other types with neither a
                                // default nor a function, item stays null and the request
                                // completes with no control and no error.
                                if ((ldefaultexecute == false) && (funcitem == null))
                                {
                                    if (uityp == PACTwareEnumUserinterfaceType.Properties)
                                    {
                                        // ActionGetPropertyControl runs through the GUI thread
                                        // invoker, and this thread waits in EndAction for its
                                        // control. The inner result has no callback and no state.
                                        IAsyncResult propertyresult = AsyncResultFactory.StartAction(new ActionParameter(new AsyncResult<IPACTwareControl>(null, null), String.Empty), new WaitCallback(ActionGetPropertyControl), m_PWDOInt.PWPOUiKernel.GUIThreadInvoker);

                                        try
                                        {
                                            item = AsyncResultFactory.EndAction<IPACTwareControl>(propertyresult);
                                        }
                                        catch (Exception e)
                                        {
                                            lerror = e;
                                        }
                                    }
                                }
                                else
                                {
                                    if (ldefaultexecute == true || funcitem != null)
                                    {
                                        // Only one request per node may be waiting for a DTM
                                        // control. Mode None is claimed as GetControl under
                                        // m_ControlItemLock; a second request arriving meanwhile
                                        // gets PACTwareExceptionFunctionAlreadyRunning.
                                        lock (m_ControlItemLock)
                                        {
                                            if (m_ExecuteFunctionMode != enumExecuteFunctionMode.None)
                                            {
                                                lerror = new PACTwareExceptionFunctionAlreadyRunning();
                                            }
                                            else
                                                m_ExecuteFunctionMode = enumExecuteFunctionMode.GetControl;
                                        }

                                        if (lerror == null)
                                        {
                                            // The function is started on the GUI thread invoker.
                                            // EndAction waits only until ActionGetDtmControl
                                            // returns; the control itself is collected by the
                                            // polling loop below.
                                            IAsyncResult functionresult = AsyncResultFactory.StartAction(new ActionParameterResult1<FunctionItem>(new AsyncResultNoResult(null, null), String.Empty, funcitem), new WaitCallback(ActionGetDtmControl), m_PWDOInt.PWPOUiKernel.GUIThreadInvoker);

                                            try
                                            {
                                                AsyncResultFactory.EndAction(functionresult);
                                            }
                                            catch (Exception e)
                                            {
                                                lerror = e;
                                            }
                                        }

                                        if (lerror == null)
                                        {
                                            // Polling loop under m_ControlItemLock. UIActivated
                                            // hands over m_ControlItemUserControl.
                                            // ActiveUIActivated ends the request as a user cancel.
                                            // UIOpened and ExternalUIOpened hand over whatever
                                            // m_ControlItemUserControl holds, which may be null.
                                            // Each exit resets the mode to None and clears the
                                            // stored control, so the next request starts from a
                                            // clean state.
                                            Boolean lreturn = false;
                                            clsPerformanceTime perf = new clsPerformanceTime();

                                            perf.SetStart();

                                            do
                                            {
                                                lock (m_ControlItemLock)
                                                {
                                                    switch (m_ExecuteFunctionMode)
                                                    {
                                                        case enumExecuteFunctionMode.UIActivated:
                                                            {
                                                                m_ExecuteFunctionMode = enumExecuteFunctionMode.None;
                                                                item = m_ControlItemUserControl;
                                                                m_ControlItemUserControl = null;

                                                                lreturn = true;
                                                                break;
                                                            }
                                                        case enumExecuteFunctionMode.ActiveUIActivated:
                                                            {
                                                                m_ExecuteFunctionMode = enumExecuteFunctionMode.None;
                                                                lerror = new PACTwareExceptionUserCancel();

                                                                lreturn = true;
                                                                break;
                                                            }
                                                        default:
                                                            {
                                                                break;
                                                            }
                                                    }

                                                    if (m_ExecuteFunctionMode == enumExecuteFunctionMode.UIOpened
                                                        || m_ExecuteFunctionMode == enumExecuteFunctionMode.ExternalUIOpened)
                                                    {
                                                        m_ExecuteFunctionMode = enumExecuteFunctionMode.None;
                                                        lreturn = true;
                                                        item = m_ControlItemUserControl;
                                                        m_ControlItemUserControl = null;
                                                    }
                                                }

                                                // Sleep(0) gives up the rest of the time slice to
                                                // other ready threads between polls, without a fixed
                                                // delay.
                                                Thread.Sleep(0);

                                                if (lreturn == false)
                                                {
                                                    // After 10000 ms without an answer the user is asked
                                                    // whether to stop waiting. Yes ends the request with
                                                    // a user-cancel error. No, the default button,
                                                    // restarts the timer, so the next prompt comes after
                                                    // a further 10000 ms.
                                                    if (perf.TimeElapstMS > 10000)
                                                    {
                                                        if (modMessage.ShowMessage(m_PWDOInt.PWMainLanguage, m_PWDOInt.PWPOUiKernel, enumMessage.UserInterfaceRequestTimeout, PACTwareEnumMessageTypes.MB_YESNO | PACTwareEnumMessageTypes.MB_ICONQUESTION | PACTwareEnumMessageTypes.MB_DEFBUTTON2, "") == PACTwareEnumMessageReturn.IDYES)
                                                        {
                                                            lerror = new PACTwareExceptionUserCancel();
                                                            lreturn = true;

                                                            lock (m_ControlItemLock)
                                                            {
                                                                m_ExecuteFunctionMode = enumExecuteFunctionMode.None;
                                                                lreturn = true;
                                                                m_ControlItemUserControl = null;
                                                                // continue jumps to the while test, which is now
                                                                // false, so the loop ends here and the timer reset
                                                                // below is skipped.
                                                                continue;
                                                            }
                                                        }
                                                        perf.SetStart();
                                                    }
                                                }
                                            }
                                            while (lreturn == false);
                                        }
                                        else
                                        {
                                            // Any error from the steps above, including an already
                                            // running function, sets the mode back to None and
                                            // drops a stored control.
                                            lock (m_ControlItemLock)
                                            {
                                                m_ExecuteFunctionMode = enumExecuteFunctionMode.None;
                                                m_ControlItemUserControl = null;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    lerror = e;
                }

                if (lerror != null)
                {
                    result.SetAsCompleted(lerror, false);
                }
                else
                    result.SetAsCompleted(item, false);

                PWDebug.TraceOut();
            }
            catch (Exception e)
            {
                PWDebug.ShowException(e);
            }
        }

        /// <summary>
        /// uityp becomes Result1 and typinfo Result2. The AsyncResult&lt;IPACTwareControl&gt; built
        /// here is the object ActionGetWindowControl completes and EndGetWindowControl reads.
        /// </summary>
        IAsyncResult IPACTwareProjectNodeInt.BeginGetWindowControl(PACTwareEnumUserinterfaceType uityp, String typinfo, AsyncCallback callback, Object state)
        {
            ActionParameterResult2<PACTwareEnumUserinterfaceType, String> parameter = new ActionParameterResult2<PACTwareEnumUserinterfaceType, String>(new AsyncResult<IPACTwareControl>(callback, state), String.Empty, uityp, typinfo);

            return AsyncResultFactory.StartAction(parameter, new WaitCallback(ActionGetWindowControl));
        }
        IPACTwareControl IPACTwareProjectNodeInt.EndGetWindowControl(IAsyncResult asyncResult)
        {
            return AsyncResultFactory.EndAction<IPACTwareControl>(asyncResult);
        }

        /// <summary>
        /// Worker for BeginOnAddChild. It adds the child to m_ChildrenCol and marks the children
        /// list as filled, also for a null node. A disposed node changes nothing and completes with
        /// false.
        /// </summary>
        private void ActionOnAddChild(Object state)
        {
            try
            {
                PWDebug.TraceIn();

                ActionParameterResult1<IPACTwareProjectNode> parameter = (ActionParameterResult1<IPACTwareProjectNode>)state;

                AsyncResult<Boolean> result = (AsyncResult<Boolean>)parameter.AsyncResult;
                IPACTwareProjectNode node = parameter.Result1;

                Exception lerror = null;
                Boolean lres = false;

                try
                {
                    if (IsDisposed == false)
                    {
                        // The collection object itself is the lock, the same one
                        // ActionOnRemoveChild takes, so adding and removing never interleave.
                        lock (m_ChildrenCol)
                        {
                            if (node != null)
                            {
                                m_ChildrenCol.Add(node);
                            }

                            m_ChildrenFilled = true;
                        }

                        lres = true;
                    }
                }
                catch (Exception e)
                {
                    lerror = e;
                }

                if (lerror != null)
                {
                    result.SetAsCompleted(lerror, false);
                }
                else
                    result.SetAsCompleted(lres, false);

                PWDebug.TraceOut();
            }
            catch (Exception e)
            {
                PWDebug.ShowException(e);
            }
        }

        /// <summary>
        /// Wird von der Installation nach dem Erzeugen des Projektbaumknotens aufgerufen. Der Knoten wurde damit
        /// als Kind zu seinem Parent-Knoten hinzugefügt, welcher auch noch dasselbe Gerät verwendet.
        /// </summary>
        /// <param name="node">Projektbaum-Knoten, welcher das Kind des aufgerufenen Projektbaum-Knotens wird.
        /// Der Wert <c>null</c> wird hier für die Root-Installation verwendet.</param>
        /// <param name="callback">Die Call-Back-Prozedur welche beim Empfang der Daten aufgerufen werden soll</param>
        /// <param name="state">Ein nutzerspezifischer Status, welcher an den IAsyncResult-Parameter der Call-Back-Prozedur übergeben wird</param>
        /// <returns>Ergebnis der asynchron gestarteten Funktion</returns>
        IAsyncResult IPACTwareProjectNodeInt.BeginOnAddChild(IPACTwareProjectNode node, AsyncCallback callback, Object state)
        {
            return AsyncResultFactory.StartAction(new ActionParameterResult1<IPACTwareProjectNode>(new AsyncResult<Boolean>(callback, state), String.Empty, node), new WaitCallback(ActionOnAddChild));
        }
        /// <summary>
        /// The Boolean read by EndActionBool is not passed back to the caller.
        /// </summary>
        void IPACTwareProjectNodeInt.EndOnAddChild(IAsyncResult asyncResult)
        {
            AsyncResultFactory.EndActionBool(asyncResult);
        }

        /// <summary>
        /// Worker for BeginOnRemoveChild: the child leaves the children list; an unknown child
        /// changes nothing.
        /// </summary>
        private void ActionOnRemoveChild(Object state)
        {
            try
            {
                PWDebug.TraceIn();
                ActionParameterResult1<IPACTwareProjectNode> parameter = (ActionParameterResult1<IPACTwareProjectNode>)state;
                AsyncResult<Boolean> result = (AsyncResult<Boolean>)parameter.AsyncResult;
                Exception lerror = null;
                Boolean lres = false;
                try
                {
                    // A disposed node leaves the list as it is and completes with false.
                    if (IsDisposed == false)
                    {
                        lock (m_ChildrenCol)
                        {
                            m_ChildrenCol.Remove(parameter.Result1);
                        }
                        lres = true;
                    }
                }
                catch (Exception e)
                {
                    lerror = e;
                }

                if (lerror != null)
                {
                    result.SetAsCompleted(lerror, false);
                }
                else
                    result.SetAsCompleted(lres, false);

                PWDebug.TraceOut();
            }
            catch (Exception e)
            {
                PWDebug.ShowException(e);
            }
        }
        IAsyncResult IPACTwareProjectNodeInt.BeginOnRemoveChild(IPACTwareProjectNode node, AsyncCallback callback, Object state)
        {
            return AsyncResultFactory.StartAction(new ActionParameterResult1<IPACTwareProjectNode>(new AsyncResult<Boolean>(callback, state), String.Empty, node), new WaitCallback(ActionOnRemoveChild));
        }
        void IPACTwareProjectNodeInt.EndOnRemoveChild(IAsyncResult asyncResult)
        {
            AsyncResultFactory.EndActionBool(asyncResult);
        }

        /// <summary>
        /// Every child may be removed from a device node.
        /// </summary>
        IAsyncResult IPACTwareProjectNodeInt.BeginRemoveChildValid(IPACTwareProjectNode node, AsyncCallback callback, Object state)
        {
            // The node argument is ignored. The result is completed before it is returned and is
            // flagged as completed synchronously.
            AsyncResult<Boolean> result = new AsyncResult<Boolean>(callback, state);
            result.SetAsCompleted(true, true);
            return result;
        }
        Boolean IPACTwareProjectNodeInt.EndRemoveChildValid(IAsyncResult asyncResult)
        {
            return AsyncResultFactory.EndActionBool(asyncResult);
        }

        /// <summary>
        /// Runs a menu entry without a window: the hide/show channel entries change the channels'
        /// visibility, a command entry ("FUNCTIONID=" plus the id, or the id as text) runs the
        /// DTM's command function. The DTM runs inside the frame, so there is no application to
        /// start or end and no reference id.
        /// </summary>
        private void ActionStartApplication(Object state)
        {
            try
            {
                PWDebug.TraceIn();
                ActionParameterResult2<PACTwareEnumUserinterfaceType, String> parameter = (ActionParameterResult2<PACTwareEnumUserinterfaceType, String>)state;
                AsyncResult<String> result = (AsyncResult<String>)parameter.AsyncResult;
                Exception lerror = null;
                try
                {
                    // Only Result2 decides the action; the UI type in Result1 is not used. Each
                    // child gets BeginSetVisible with an id from clsGuid.GetGuid(false) and
                    // visible set to true only for CCHANNEL_SHOW. EndSetVisible is awaited for
                    // each child in turn, so children are handled one after another.
                    if (parameter.Result2 == CCHANNEL_HIDE || parameter.Result2 == CCHANNEL_SHOW)
                    {
                        foreach (IPACTwareProjectNode child in ((IPACTwareProjectNode)this).Children)
                            child.EndSetVisible(child.BeginSetVisible(PWUtil5.clsGuid.GetGuid(false), parameter.Result2 == CCHANNEL_SHOW, null, null));
                    }
                    else
                    {
                        int functionid;
                        // Text that parses as an Int32 is looked up by numeric id, anything else
                        // by string. Example: "12" selects the function with id 12, while
                        // "FUNCTIONID=12" goes to the string overload.
                        FunctionItem funcitem = Int32.TryParse(parameter.Result2, out functionid) ? this.GetFunctionItem(functionid) : this.GetFunctionItem(parameter.Result2);
                        // Only command functions run here. A UI function, or no match at all,
                        // completes with String.Empty and does nothing.
                        if (funcitem is CommandFunction)
                        {
                            using (clsCCProxyWrapper wrapper = this.GetProxyWrapper())
                            {
                                IDTMProxy proxy = wrapper.GetProxy();
                                if (proxy != null)
                                    ((IProxyBaseFunctions)proxy).ExecuteFunction(funcitem);
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    lerror = e;
                }
                // Every successful path completes with String.Empty as the reference id.
                if (lerror != null)
                    result.SetAsCompleted(lerror, false);
                else
                    result.SetAsCompleted(String.Empty, false);
                PWDebug.TraceOut();
            }
            catch (Exception e)
            {
                PWDebug.ShowException(e);
            }
        }
        IAsyncResult IPACTwareProjectNodeInt.BeginStartApplication(PACTwareEnumUserinterfaceType typ, String typinfo, AsyncCallback callback, Object state)
        {
            return AsyncResultFactory.StartAction(new ActionParameterResult2<PACTwareEnumUserinterfaceType, String>(new AsyncResult<String>(callback, state), String.Empty, typ, typinfo), new WaitCallback(ActionStartApplication));
        }
        String IPACTwareProjectNodeInt.EndStartApplication(IAsyncResult asyncResult)
        {
            return AsyncResultFactory.EndActionString(asyncResult);
        }
        IAsyncResult IPACTwareProjectNodeInt.BeginTerminateApplication(String refid, AsyncCallback callback, Object state)
        {
            // refid is ignored and the result is completed at once with true; there is nothing for
            // this node to terminate.
            AsyncResult<Boolean> result = new AsyncResult<Boolean>(callback, state);
            result.SetAsCompleted(true, true);
            return result;
        }
        Boolean IPACTwareProjectNodeInt.EndTerminateApplication(IAsyncResult asyncResult)
        {
            return AsyncResultFactory.EndActionBool(asyncResult);
        }

        /// <summary>
        /// Worker for BeginUpload, the counterpart of ActionDownload: one upload per node, marked
        /// by m_UploadResult, which the DTM's OnUploadFinished, CancelUpload or a disconnect clears.
        /// </summary>
        private void ActionUpload(Object state)
        {
            try
            {
                PWDebug.TraceIn();
                AsyncResult<Boolean> result = (AsyncResult<Boolean>)((ActionParameter)state).AsyncResult;
                Exception lerror = null;
                Boolean lres = false;
                Boolean breturn = false;

                // Same single-slot rule as downloads. A second upload while one is pending is
                // logged and completes with false, while the first upload's marker stays in place,
                // because the cleanup below lies inside the branch that registered a marker.
                lock (this)
                {
                    if (m_UploadResult != null)
                    {
                        breturn = true;
                        PWDebug.ShowData(this, (int)PACTwareEnumDebugOutputLevel.Error, "ActionUpload failed: Already active");
                    }
                    else
                        m_UploadResult = result;
                }

                if (breturn == false)
                {
                    breturn = true;
                    try
                    {
                        if (m_CCDtmListItem != null)
                        {
                            using (clsCCProxyWrapper wrapper = this.GetProxyWrapper())
                            {
                                IDTMProxy proxy = wrapper.GetProxy();
                                if (proxy != null)
                                {
                                    try
                                    {
                                        ((IProxyBaseOnline)proxy).UploadParameters();
                                        lres = true;
                                        breturn = false;
                                    }
                                    catch (DTMFunctionNotSupportedException)
                                    {
                                        // An unsupported upload counts as success. breturn stays
                                        // true, so the result is completed at once with true.
                                        lres = true;
                                    }
                                    catch (Exception e)
                                    {
                                        // Any other DTM failure is logged and reported as false,
                                        // not as an exception.
                                        PWDebug.ShowData(this, (int)PACTwareEnumDebugOutputLevel.Error, "IDTMProxy->UploadParameters failed: " + e.Message);
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        lerror = e;
                    }

                    // If the marker is no longer this result, CancelUpload, ActionDisconnect or
                    // TransferFinished has already taken it and completes it, so this thread skips
                    // its own completion.
                    if (breturn == true)
                    {
                        lock (this)
                        {
                            if (m_UploadResult == result)
                                m_UploadResult = null;
                            else
                                breturn = false;
                        }
                    }
                }

                if (breturn == true)
                {
                    if (lerror != null)
                        result.SetAsCompleted(lerror, false);
                    else
                        result.SetAsCompleted(lres, false);
                }
                PWDebug.TraceOut();
            }
            catch (Exception e)
            {
                PWDebug.ShowException(e);
            }
        }
        IAsyncResult IPACTwareProjectNodeInt.BeginUpload(AsyncCallback callback, Object state)
        {
            return AsyncResultFactory.StartAction(new ActionParameter(new AsyncResult<Boolean>(callback, state), String.Empty), new WaitCallback(ActionUpload));
        }
        Boolean IPACTwareProjectNodeInt.EndUpload(IAsyncResult asyncResult)
        {
            return AsyncResultFactory.EndActionBool(asyncResult);
        }

        /// <summary>
        /// Kept apart so the WPF assemblies load only where the frame supports WPF.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static IPACTwareControl CreateWpfPropertiesControl()
        {
            return new ctrlWPFProperties();
        }

        /// <summary>
        /// The DTM reports the end of a transfer (IDtmEvents OnDownloadFinished/OnUploadFinished
        /// through clsFDTContainer): the pending result is taken under the lock and completed.
        /// </summary>
        internal void TransferFinished(Boolean download, Boolean success)
        {
            // The success flag is the DTM's own. A finish that finds no pending result is ignored;
            // for example, an upload cancelled through CancelUpload leaves m_UploadResult null,
            // and a later OnUploadFinished completes nothing.
            AsyncResult<Boolean> result = null;
            lock (this)
            {
                if (download)
                {
                    result = m_DownloadResult;
                    m_DownloadResult = null;
                }
                else
                {
                    result = m_UploadResult;
                    m_UploadResult = null;
                }
            }
            if (result != null)
                result.SetAsCompleted(success, false);
        }

        /// <summary>
        /// The DTM reports its online state; the event is raised on every call, and the channel
        /// nodes follow their device.
        /// </summary>
        internal void SetOnlineState(PACTwareEnumNodeOnlineState onlinestate)
        {
            // The field is written before the event is raised, and without a lock. The wait loop
            // in ActionDisconnect reads this field.
            m_OnlineState = onlinestate;
            EventHandler<PACTwareEventBaseArgs> d = m_OnlineStateEvent;
            if (d != null)
                d(this, new PACTwareEventBaseArgs());
            // Only children that are clsProjectNodeChannel receive the state; every other child is
            // skipped.
            foreach (IPACTwareProjectNode child in ((IPACTwareProjectNode)this).Children)
            {
                clsProjectNodeChannel channel = child as clsProjectNodeChannel;
                if (channel != null)
                    channel.SetOnlineState(onlinestate);
            }
        }

        /// <summary>
        /// The DTM reports changed parameters (IDtmEvents OnParameterChanged through
        /// clsFDTContainer): the node takes the DTM's tag and address, unless the change is the
        /// node's own write of its tag. A changed tag or address marks the node modified.
        /// </summary>
        internal void DtmParameterChanged()
        {
            // The blocking flag is read under its own lock, which is released again before the
            // proxy is queried.
            lock (m_ChangeEventBlockedLockObject)
            {
                if (m_ChangeEventBlocked)
                    return;
            }
            String tagname = null;
            using (clsCCProxyWrapper proxywrapper = this.GetProxyWrapper())
            {
                IDTMProxy dtmproxy = proxywrapper.GetProxy();
                if (dtmproxy != null)
                    tagname = dtmproxy.TAG;
            }
            // Without a proxy, tagname stays null and only the address is compared.
            String address = this.GetAddress();
            Boolean changed = false;
            if (tagname != null && tagname != m_Tagname)
            {
                SetTagname(tagname, false);
                changed = true;
            }
            // Plain string comparison. For example, a stored "1" and a new "2" replace the stored
            // address, raise the address event and mark the node Modified; a null address counts
            // as a change against any stored text.
            if (address != m_Address)
            {
                m_Address = address;
                EventHandler<PACTwareEventBaseArgs> d = m_AddressEvent;
                if (d != null)
                    d(this, new PACTwareEventBaseArgs());
                changed = true;
            }
            if (changed)
                SetChangeState(PACTwareEnumNodeChangeState.Modified);
        }

        /// <summary>
        /// Assigning the same text changes nothing. A different text is stored and goes through
        /// SetChangeFlag.
        /// </summary>
        String IPropertySupport.Comment
        {
            get { return m_Comment; }
            set
            {
                if (m_Comment != value)
                {
                    m_Comment = value;
                    ((IPropertySupport)this).SetChangeFlag();
                }
            }
        }

        /// <summary>
        /// Only the first change since the flag was last cleared, by a save or by
        /// BeginGetPersistentData with reset, calls SetChangeState, and it passes the current
        /// m_ChangeState unchanged.
        /// </summary>
        void IPropertySupport.SetChangeFlag()
        {
            Boolean firstchange = false;
            lock (this)
            {
                if (!m_CommentChanged)
                {
                    m_CommentChanged = true;
                    firstchange = true;
                }
            }
            if (firstchange)
                SetChangeState(m_ChangeState);
        }

        /// <summary>
        /// The database has filed this node: its item carries the catalogue entry's id, so the node
        /// can be restored from it, and an empty "Data" sub-item filled on every save.
        /// </summary>
        private void PWDB_AddPersistentObject(IAsyncResult result)
        {
            try
            {
                PWDebug.TraceIn();
                // Callback of the database add request. EndAddPersistentObject yields the new
                // persistent item, which replaces m_PersistentDataItem.
                m_PersistentDataItem = m_PWDOInt.PWBO.Database.EndAddPersistentObject(result);
                m_PersistentDataItem.Value = m_CatalogueNode.Id;
                // The "Data" sub-item starts empty. PWDB_BeforeSaveEvent looks it up by name and
                // overwrites its value on each save.
                m_PersistentDataItem.AddItem("Data", null);
                PWDebug.TraceOut();
            }
            catch (Exception ex)
            {
                PWDebug.ShowException(ex);
            }
        }

        /// <summary>
        /// Writes the node's fields in the form the restoring constructor reads.
        /// </summary>
        private void PWDB_BeforeSaveEvent(Object sender, PACTwareEventBaseArgs e)
        {
            try
            {
                PWDebug.TraceIn();
                // The field is read once, so the null check and the writes below use the same
                // item.
                IPACTwarePersistentDataItem pdi = m_PersistentDataItem;
                if (pdi != null)
                {
                    using (MemoryStream stream = new MemoryStream())
                    {
                        using (PWDataWriter data = new PWDataWriter(stream, "PROJECTNODE", "50"))
                        {
                            // Fields are written by name. Persistent-data pairs are numbered from
                            // 1; two entries, for example, give DataId1/Data1 and DataId2/Data2.
                            int cnt = 0;
                            data.AddData("CreationDate", m_CreationDate);
                            data.AddData("ChangeDate", m_ChangeDate);
                            data.AddData("Caption", m_Caption);
                            data.AddData("Tagname", m_Tagname);
                            data.AddData("Address", m_Address);
                            data.AddData("Comment", m_Comment);
                            lock (m_PersDataCol)
                            {
                                foreach (KeyValuePair<String, String> entry in m_PersDataCol)
                                {
                                    cnt++;
                                    data.AddData("DataId" + cnt.ToString(), entry.Key);
                                    data.AddData("Data" + cnt.ToString(), entry.Value);
                                }
                            }
                            // The writer is closed before the stream is read, so the bytes taken
                            // from the stream are complete. They are stored as UTF-8 text in the
                            // value of "Data".
                            data.Close();
                            // If the "Data" sub-item is missing, GetItem yields no item, and the
                            // resulting exception is logged by the catch below without saving the
                            // fields.
                            pdi.GetItem("Data").Value = Encoding.UTF8.GetString(stream.ToArray());
                        }
                    }
                }
                PWDebug.TraceOut();
            }
            catch (Exception ex)
            {
                PWDebug.ShowException(ex);
            }
        }

        private void PWDB_AfterSaveEvent(Object sender, PACTwareEventActionProjectArgs e)
        {
            try
            {
                PWDebug.TraceIn();
                // After a project save, both change flags are cleared and the node state is set to
                // OK through SetChangeState.
                m_CommentChanged = false;
                m_PersistentDataChanged = false;
                SetChangeState(PACTwareEnumNodeChangeState.OK);
                PWDebug.TraceOut();
            }
            catch (Exception ex)
            {
                PWDebug.ShowException(ex);
            }
        }

        /// <summary>
        /// The function the node opens when the DTM names no default: the first visible command
        /// or UI function of the parameter group (as the Parameter menu orders it), else the first
        /// visible UI function.
        /// </summary>
        private FunctionItem GetStandardFunction(FunctionInfo functions)
        {
            // The ids are tried in order: CommParam, TagData, Factory. The whole list is scanned
            // for each id, and hidden items are skipped. Example: for [UI A with the Diagnosis id,
            // Command B with the TagData id], the CommParam pass records A as first, and the
            // TagData pass returns B. ActionGetWindowControl then drops B because it is a command.
            // When FunctionItems is null, the result is null.
            UiFunction first = null;
            if (functions.FunctionItems != null)
            {
                foreach (Fdt.ApplicationId appid in new Fdt.ApplicationId[] { OEMFDTContainer.Proxy.Provider.CommParam, OEMFDTContainer.Proxy.Provider.TagData, Fdt.ApplicationId.Factory })
                {
                    foreach (FunctionItem item in functions.FunctionItems)
                    {
                        if (item.Hidden)
                            continue;
                        CommandFunction command = item as CommandFunction;
                        if (command != null && command.ApplicationId == appid)
                            return command;
                        UiFunction ui = item as UiFunction;
                        if (ui == null)
                            continue;
                        if (ui.ApplicationId == appid)
                            return ui;
                        if (first == null)
                            first = ui;
                    }
                }
            }
            return first;
        }

        /// <summary>
        /// The extended device menu: the DTM's functions that the device menu does not already
        /// show under Parameter, Identification, Diagnosis or Maintenance.
        /// </summary>
        private List<PACTwareMenuItem> GetMenuDeviceAdditional()
        {
            // A node with a load exception gets an empty menu, and the proxy is not asked.
            List<PACTwareMenuItem> colitems = new List<PACTwareMenuItem>();
            if (m_LoadException != null)
                return colitems;

            // These six ids are the ones the standard device menus show; any function carrying one
            // of them is left out here.
            List<Fdt.ApplicationId> stdids = new List<Fdt.ApplicationId>() { OEMFDTContainer.Proxy.Provider.CommParam, OEMFDTContainer.Proxy.Provider.TagData, Fdt.ApplicationId.Factory,
                OEMFDTContainer.Proxy.Provider.Identification, OEMFDTContainer.Proxy.Provider.Diagnosis, OEMFDTContainer.Proxy.Provider.Maintenance };
            using (clsCCProxyWrapper proxywrapper = GetProxyWrapper())
            {
                IDTMProxy dtmproxy = proxywrapper.GetProxy();
                if (dtmproxy != null)
                {
                    FunctionInfo functioninfo = null;
                    try
                    {
                        functioninfo = dtmproxy.DTMFunctions;
                    }
                    catch (Exception exc)
                    {
                        PWDebug.ShowData(this, (int)PACTwareEnumDebugOutputLevel.Error, "IDTMProxy.DTMFunctions Error: " + exc.Message);
                    }
                    if ((functioninfo != null) && (functioninfo.FunctionItems != null))
                    {
                        foreach (FunctionItem item in functioninfo.FunctionItems)
                        {
                            // Only command, UI and group items carry an application id. Any other
                            // item type gives no value and is always added to the menu.
                            Fdt.ApplicationId? appid = (item is CommandFunction) ? ((CommandFunction)item).ApplicationId : (item is UiFunction) ? ((UiFunction)item).ApplicationId : (item is FunctionGroup) ? ((FunctionGroup)item).ApplicationId : null;
                            // AddMenu receives a null parent. The proxy is passed as
                            // IFDT12xDTMProxy, which is null for proxies of other kinds.
                            if (appid.HasValue == false || stdids.Contains(appid.Value) == false)
                                AddMenu(colitems, null, item, dtmproxy as IFDT12xDTMProxy);
                        }
                    }
                }
            }
            return colitems;
        }
        #endregion
    }
}
