/*
 * Implements the control-information, diagnosis and project-node members of the project node. It
 * uses one asynchronous pattern throughout. Each Begin method wraps its arguments and a new
 * AsyncResult in an ActionParameter object and passes it with a worker method to
 * AsyncResultFactory.StartAction. The worker completes that AsyncResult with either a value or an
 * exception, and the matching End method reads it back through AsyncResultFactory.EndAction. A
 * diagnosis update runs in several steps. ActionUpdateDiagnosisData claims the single
 * m_DiagnosisScanResult slot and starts the scan component; DiagnosisDataUpdated and
 * DiagnosisUpdateFinished later free that slot and complete the request, while
 * CancelUpdateDiagnosisData can free it earlier.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;

using Fdt;
using Fdt.Dtm.Functions;
using Fdt.Dtm;
using OEMFDTContainer.Runtime;
using PWID.Interfaces;
using PWID.Enumerations;
using PWID.EventArgs;
using PWID.Exceptions;
using PWID.Intern.Interfaces;
using PWID.Intern.Enumerations;
using PWID.Intern;
using PWID.Classes;
using PWUtil5;

using PWDO_FDT.DiagnosisScan;
using PWDO_FDT.Classes.Helpers;

using PWDO_FDT.Interfaces;

using ApplicationId = Fdt.ApplicationId;
namespace PWDO_FDT.Classes
{
   public partial class clsProjectNode :
      clsPWBase,
      IPACTwareProjectNode2, IPACTwareProjectNode,
      IPACTwareDescriptor, IPACTwareNodePersistentData,
      IPACTwareProjectNodeDiagnosis2, IPACTwareProjectNodeDiagnosis,
      IPACTwareProjectNodeDiagnosisInt, IPACTwareProjectNodeInt,
      IPACTwareControlInformation, IPACTwareControlInformation1,
      IPropertySupport
   {
		#region IPACTwareControlInformation Members
		/// <summary>
		/// Worker for BeginGetUserInterfaceInfo. It receives the requested UI type in Result1 and
		/// its type info in Result2, and picks the name of a control class to host. If no case
		/// matches, the request completes with a null result rather than an exception.
		/// </summary>
		void ActionGetUserInterfaceInfo(Object state)
		{
			try
			{
				PWDebug.TraceIn();
                var actparres2 = (ActionParameterResult2<PACTwareEnumUserinterfaceType, String>)state;
                AsyncResult<PACTwareUserInterfaceInformation> asyncResult = (AsyncResult<PACTwareUserInterfaceInformation>)actparres2.AsyncResult;
                Exception exception = null;
                PACTwareUserInterfaceInformation uiinfo = null;
                // These are copied into locals because the default-show case overwrites both with
                // the values from GetDefaultFunctionInfo.
                var guiTyp = actparres2.Result1;
                var TypInfo = actparres2.Result2;
                try
                {
                    switch (guiTyp)
                    {
                        case PACTwareEnumUserinterfaceType.ebdsiApplication:
                            // The application view uses the WPF properties control when the UI
                            // kernel supports WPF, and the WinForms properties control otherwise.
                            // In both cases the type info is empty.
                            if (m_PWDOInt.PWPOUiKernel.WPFUiSupported)
                                uiinfo = new PACTwareUserInterfaceInformation("PWDO_FDT.Controls.ctrlWPFProperties", PACTwareEnumWindowDisplayTyp.ebdwdtFormUnknown, PACTwareEnumUserinterfaceType.ebdsiApplication, "");
                            else
                                uiinfo = new PACTwareUserInterfaceInformation("PWDO_FDT.Controls.ctrlProperties", PACTwareEnumWindowDisplayTyp.ebdwdtFormUnknown, PACTwareEnumUserinterfaceType.ebdsiApplication, "");
                            break;
                        case PACTwareEnumUserinterfaceType.ebdsiSecondairyInterface:
                            // Only the scan-list secondary interface is resolved here. Any other
                            // type info breaks out with uiinfo still null and does not reach the
                            // default branch.
                            if (actparres2.Result2 == CSCANLIST)
                                uiinfo = new PACTwareUserInterfaceInformation("PWDO_FDT.Controls.ctrlScanList", PACTwareEnumWindowDisplayTyp.ebdwdtFormUnknown, PACTwareEnumUserinterfaceType.ebdsiSecondairyInterface, CSCANLIST);
                            break;
                        case PACTwareEnumUserinterfaceType.ebdsiDefaultShow:
                            {
                                // The requested type is replaced by the node's default function.
                                // An application default gets a properties control. Any other
                                // default type gets the FDT user control, carrying the returned
                                // type and type info.
                                GetDefaultFunctionInfo(out guiTyp, out TypInfo);
                                if (guiTyp == PACTwareEnumUserinterfaceType.ebdsiApplication)
                                {
                                    if (m_PWDOInt.PWPOUiKernel.WPFUiSupported)
                                        uiinfo = new PACTwareUserInterfaceInformation("PWDO_FDT.Controls.ctrlWPFProperties", PACTwareEnumWindowDisplayTyp.ebdwdtFormUnknown, guiTyp, TypInfo);
                                    else
                                        uiinfo = new PACTwareUserInterfaceInformation("PWDO_FDT.Controls.ctrlProperties", PACTwareEnumWindowDisplayTyp.ebdwdtFormUnknown, guiTyp, TypInfo);
                                }
                                else
                                    uiinfo = new PACTwareUserInterfaceInformation("PWDO_FDT.Controls.ctrlFDTUserControl", PACTwareEnumWindowDisplayTyp.ebdwdtFormUnknown, guiTyp, TypInfo);
                            }
                            break;
                        default:
                            // For any other UI type, the DTM is searched for a function only when
                            // a DTM list item is assigned. Otherwise the result stays null.
                            if (m_CCDtmListItem != null)
                            {
                                FunctionItem functionItem = null;
                                // The proxy wrapper is disposed when this block ends, so the whole
                                // function search has to happen inside it.
                                using (clsCCProxyWrapper proxywrap = GetProxyWrapper())
                                {
                                    IDTMProxy dtmProxy = proxywrap.GetProxy();
                                    if (dtmProxy != null)
                                    {
                                        if (guiTyp == PACTwareEnumUserinterfaceType.ebdsiSecondairyInterface)
                                            functionItem = GetFunctionItem(TypInfo);
                                        else
                                        {
                                            // The PACTware UI type is mapped to an FDT
                                            // ApplicationId. If there is no mapping (null), no
                                            // search takes place.
                                            ApplicationId? fdtGuiTyp = clsFdtHelpers.GetFdtUserinterfaceType(guiTyp);
                                            if (fdtGuiTyp != null)
                                            {
                                                FunctionInfo fctinfo = null;
                                                // A failure while reading DTMFunctions is only
                                                // logged. The function list is then treated as
                                                // empty, so the request completes with null instead
                                                // of the exception.
                                                try
                                                {
                                                    fctinfo = dtmProxy.DTMFunctions;
                                                }
                                                catch (Exception ex)
                                                {
                                                    PWDebug.ShowData(this, (int)PACTwareEnumDebugOutputLevel.Error, "IDTMProxy.DTMFunctions Error: " + ex.Message);
                                                }
                                                if (fctinfo != null)
                                                {
                                                    // The first CommandFunction or UiFunction whose
                                                    // ApplicationId matches ends the loop. A
                                                    // CommandFunction match still ends the search, but
                                                    // it yields no uiinfo, because only a UiFunction
                                                    // builds a result below.
                                                    foreach (FunctionItem func in fctinfo.FunctionItems)
                                                    {
                                                        CommandFunction cmdFunc = func as CommandFunction;
                                                        if (cmdFunc != null)
                                                        {
                                                            if (cmdFunc.ApplicationId == fdtGuiTyp)
                                                            {
                                                                functionItem = func;
                                                                break;
                                                            }
                                                        }
                                                        else
                                                        {
                                                            UiFunction uifunc = func as UiFunction;
                                                            if (uifunc != null)
                                                                if (uifunc.ApplicationId == fdtGuiTyp)
                                                                {
                                                                    functionItem = func;
                                                                    break;
                                                                }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                                // The UiFunction is opened in the FDT user control and reported as
                                // a secondary interface, whatever type was requested. The type
                                // info encodes the function id; for example, id 12 gives
                                // "FUNCTIONID=12".
                                if (functionItem is UiFunction)
                                {
                                    UiFunction uiFunc = functionItem as UiFunction;
                                    uiinfo = new PACTwareUserInterfaceInformation("PWDO_FDT.Controls.ctrlFDTUserControl", PACTwareEnumWindowDisplayTyp.ebdwdtFormUnknown, PACTwareEnumUserinterfaceType.ebdsiSecondairyInterface, "FUNCTIONID=" + uiFunc.FunctionId.ToString());
                                }
                            }
                            break;
                    }
				}
				catch (Exception e)
				{
					exception = e;
				}
				// Exactly one completion happens per request: the exception captured from the
				// switch, otherwise uiinfo, which may be null.
				if (exception != null)
					asyncResult.SetAsCompleted(exception, false);
				else
					asyncResult.SetAsCompleted(uiinfo, false);
				PWDebug.TraceOut();
			}
			catch (Exception e)
			{
				// This outer catch only logs. An exception thrown before asyncResult is obtained,
				// such as a wrong state type, does not complete any request.
				PWDebug.ShowException(e);
			}
		}
		/// <summary>
		/// The invoke id is empty. The requested type and its type info travel to
		/// ActionGetUserInterfaceInfo as Result1 and Result2.
		/// </summary>
		IAsyncResult IPACTwareControlInformation.BeginGetUserInterfaceInfo(PACTwareEnumUserinterfaceType typ, String typinfo, AsyncCallback callback, Object state)
		{
			return AsyncResultFactory.StartAction(new ActionParameterResult2<PACTwareEnumUserinterfaceType, String>(new AsyncResult<PACTwareUserInterfaceInformation>(callback, state), "", typ, typinfo), new WaitCallback(ActionGetUserInterfaceInfo));
		}
		/// <summary>
		/// The handle must come from BeginGetUserInterfaceInfo, because its result is read as
		/// PACTwareUserInterfaceInformation.
		/// </summary>
		PACTwareUserInterfaceInformation IPACTwareControlInformation.EndGetUserInterfaceInfo(IAsyncResult asyncResult)
		{
			return
				AsyncResultFactory.EndAction<PACTwareUserInterfaceInformation>(asyncResult);
		}

		/// <summary>
		/// Worker for the edit-mode query. It returns only a UI type and type info, with a null
		/// control name. The default is the application type with empty info.
		/// </summary>
		void ActionGetEditUIInterfaceInfo(object state)
		{
			try
			{
				PWDebug.TraceIn();
				AsyncResult<PACTwareUserInterfaceInformation> asyncResult = (AsyncResult<PACTwareUserInterfaceInformation>)((ActionParameter)state).AsyncResult;
				Exception exception = null;
				PACTwareUserInterfaceInformation uiinfo = null;
				try
				{
					PACTwareEnumUserinterfaceType typ = PACTwareEnumUserinterfaceType.ebdsiApplication;
					String typinfo = "";
					// Without a default function id, the application defaults are kept. With one,
					// the device menu is scanned for that id. The loop does not break, so if
					// several menu items share the id, the last one wins.
					int? defaultFctId = GetDefaultFunctionId();
					if (defaultFctId != null)
					{
						foreach (clsFunctionMenuItem mitem in GetMenuDevice())
						{
							if (mitem.FunctionId == defaultFctId)
							{
								typ = mitem.UiTyp;
								typinfo = mitem.UiTypInfo;
							}
						}
					}
					uiinfo = new PACTwareUserInterfaceInformation(null, PACTwareEnumWindowDisplayTyp.ebdwdtFormUnknown, typ, typinfo);
				}
				catch (Exception e)
				{
					exception = e;
				}
				if (exception != null)
					asyncResult.SetAsCompleted(exception, false);
				else
					asyncResult.SetAsCompleted(uiinfo, false);
				PWDebug.TraceOut();
			}
			catch (Exception e)
			{
				PWDebug.ShowException(e);
			}
		}

		/// <summary>
		/// same as GetUserInterfaceInfo but for Edit Mode
		/// </summary>
		/// <returns>any IAsyncResult, which can be used as an handle in calling EndGetGetEditUIInterfaceInfo</returns>
		IAsyncResult IPACTwareControlInformation1.BeginGetEditUIInterfaceInfo(AsyncCallback callback, object state)
		{
			return AsyncResultFactory.StartAction(new ActionParameter(new AsyncResult<PACTwareUserInterfaceInformation>(callback, state)), new WaitCallback(ActionGetEditUIInterfaceInfo));
		}
		PACTwareUserInterfaceInformation IPACTwareControlInformation1.EndGetGetEditUIInterfaceInfo(IAsyncResult asyncResult)
		{
			return
				AsyncResultFactory.EndAction<PACTwareUserInterfaceInformation>(asyncResult);
		}
		#endregion

		/// <summary>
		/// The descriptor id is the node's system tag.
		/// </summary>
		protected override String IPACTwareDescriptor_id
		{
			get { return m_SystemTag; }
		}

		protected override PACTwareEnumObjectTyp IPACTwareDescriptor_ObjectTyp
		{
			get { return PACTwareEnumObjectTyp.EnumObjectTypProjectNode; }
		}

		#region IPACTwareProjectNodeDiagnosis Members

		/// <summary>
		/// On first use, when no diagnosis has a timestamp yet and the source is still unknown,
		/// GetScanComponent is called before m_DiagnosisSource is read. Whatever that call stores
		/// is therefore returned.
		/// </summary>
		PACTwareEnumProjectNodeDiagnosisSource IPACTwareProjectNodeDiagnosis.DiagnosisSource
		{
			get
			{
				if (m_DiagnosisTimeStamp == DateTime.MinValue && m_DiagnosisSource == PACTwareEnumProjectNodeDiagnosisSource.ebdpndsUnknownSource)
					GetScanComponent();
				return m_DiagnosisSource;
			}
		}

		PACTwareEnumProjectNodeDiagnosisState IPACTwareProjectNodeDiagnosis.State
		{
			get { return m_DiagnosisState; }
		}

		DateTime IPACTwareProjectNodeDiagnosis.TimeStamp
		{
			get { return m_DiagnosisTimeStamp; }
		}

		/// <summary>
		/// AsReadOnly wraps the live list instead of copying it, so later additions and
		/// ClearHistoryList show through. Reads are not taken under the list lock used by
		/// ClearHistoryList.
		/// </summary>
		public ReadOnlyCollection<PACTwareDiagnosisDataItem> HistoryList
		{
			get
			{
				return
					m_DiagnosisHistoryList.AsReadOnly();
			}
		}

		/// <summary>
		/// Subscriptions are changed under lock(this). The raising code reads the delegate field
		/// without this lock.
		/// </summary>
		public event EventHandler<PACTwareEventProjectNodeArgs> HistoryListCleared
		{
			add
			{
				lock (this)
				{
					m_HistoryListClearedEvent += value;
				}
			}

			remove
			{
				lock (this)
				{
					m_HistoryListClearedEvent -= value;
				}
			}
		}

		public event EventHandler<PACTwareEventProjectNodeArgs> HistoryListAdded
		{
			add
			{
				lock (this)
				{
					m_HistoryListAddedEvent += value;
				}
			}

			remove
			{
				lock (this)
				{
					m_HistoryListAddedEvent -= value;
				}
			}
		}
		#endregion

		#region IPACTwareProjectNodeDiagnosisInt Members

		/// <summary>
		/// Cancels only when the given handle is the request currently holding the diagnosis slot.
		/// It returns true whenever that slot was freed, even if the scan component declines to
		/// cancel. Once the slot is null, DiagnosisUpdateFinished later finds nothing to complete,
		/// so the cancelled request is not completed here.
		/// </summary>
		bool IPACTwareProjectNodeDiagnosisInt.CancelUpdateDiagnosisData(IAsyncResult asyncResult)
		{
			bool ret = false;
			try
			{
				PWDebug.TraceIn();

				AsyncResult<DiagnosisDataItem> resultToCancel = null;
				lock (this)
				{
					if (m_DiagnosisScanResult == asyncResult)
					{
						resultToCancel = m_DiagnosisUpdateResult;
						m_DiagnosisScanResult = null;
						ret = true;
					}
				}

				if ((ret == true) && (resultToCancel != null))
				{
					// Only a cancel accepted by the scan component disconnects the project node
					// stored as the inner scan result's AsyncState.
					if (m_DiagnosisScanComponent.CancelDiagnosisUpdate() == true)
					{
						IPACTwareProjectNode pn = resultToCancel.AsyncState as IPACTwareProjectNode;
						if (pn != null)
						{
							m_PWDOInt.PWBO.Project.BeginDisconnectNode(clsGuid.GetGuid(false), pn.Id, false, null, null);
						}
					}
				}

				PWDebug.TraceOut();
			}
			catch (Exception e)
			{
				PWDebug.ShowException(e);
			}
			return ret;
		}

		/// <summary>
		/// The value is either an Exception or a DiagnosisDataItem. The slot is taken and cleared
		/// under the lock, so each request is completed at most once, and nothing happens if a
		/// cancel already cleared it. Data without a DataItem completes as an internal error.
		/// </summary>
		void DiagnosisUpdateFinished(Object value)
		{
			Exception dataException = value as Exception;
			DiagnosisDataItem data = value as DiagnosisDataItem;

			AsyncResult<PACTwareDiagnosisDataItem> asyncResult = null;
			lock (this)
			{
				asyncResult = m_DiagnosisScanResult;
				m_DiagnosisScanResult = null;
			}


			if (asyncResult != null)
			{
				if (dataException != null)
					asyncResult.SetAsCompleted(dataException, false);
				else if ((data != null) && (data.DataItem != null))
					asyncResult.SetAsCompleted(data.DataItem, false);
				else
					asyncResult.SetAsCompleted(new PACTwareExceptionInternalError("DiagnosisUpdateFinished: DataItem not set"), false);
			}
		}

		/// <summary>
		/// Callback after the node disconnect. The AsyncState of the disconnect result is the
		/// exception or data passed in as state by DiagnosisDataUpdated.
		/// </summary>
		void Disconnect_DiagnosisUpdateFinished(Object state)
		{
			try
			{
				PWDebug.TraceIn();

				IAsyncResult ar = state as IAsyncResult;

				DiagnosisUpdateFinished(ar.AsyncState);

				PWDebug.TraceOut();
			}
			catch (Exception e)
			{
				PWDebug.ShowException(e);
			}
		}

		/// <summary>
		/// Finishes a scan. It expects the scan's AsyncResult&lt;DiagnosisDataItem&gt; as state. It
		/// stores the outcome in the node's diagnosis state and then completes the waiting request.
		/// If the scan result carries a project node, the node is disconnected first and the
		/// request completes in the disconnect callback.
		/// </summary>
		void DiagnosisDataUpdated(Object state)
		{
			try
			{
				PWDebug.TraceIn();

				AsyncResult<DiagnosisDataItem> asyncResult = state as AsyncResult<DiagnosisDataItem>;

				DiagnosisDataItem data = null;
				Exception exception = null;
				IPACTwareProjectNode pn = asyncResult.AsyncState as IPACTwareProjectNode;
				Object value = null;
				try
				{
					// EndInvoke rethrows a scan failure. The failure is caught and forwarded as
					// the completion value, so the waiting request completes with that exception.
					data = asyncResult.EndInvoke();
					value = data;
				}
				catch (Exception e)
				{
					exception = e;
					value = exception;
				}

				// A failed or empty readout, also one without a DataItem, is stored as
				// ErrorDuringReadout with the current time, and the cyclic flag is left null.
				if ((exception != null) ||
					 (data == null) || (data.DataItem == null))
				{
					UpdateDiagnosisState(null, PACTwareEnumProjectNodeDiagnosisState.ebdpndsErrorDuringReadout, DateTime.Now);
				}
				else
				{
					// A successful readout takes its state and timestamp from the device data and
					// keeps the cyclic flag reported by the scan.
					UpdateDiagnosisState(data.CyclicUpdate, data.DataItem.State, data.DataItem.TimeStamp);
				}

				if (pn != null)
				{
					// A new GUID is passed on each disconnect. If BeginDisconnectNode returns
					// null, no callback will come, so pn is cleared and the request is completed
					// directly below.
					if (m_PWDOInt.PWBO.Project.BeginDisconnectNode(clsGuid.GetGuid(false), pn.Id, false, 
                        new AsyncCallback(Disconnect_DiagnosisUpdateFinished), value) == null)
					{
						pn = null;
					}
				}
				if (pn == null)
				{
					DiagnosisUpdateFinished(value);
				}

				PWDebug.TraceOut();
			}
			catch (Exception e)
			{
				PWDebug.ShowException(e);
			}
		}

		/// <summary>
		/// Worker for BeginUpdateDiagnosisData. When a scan actually starts, this method does not
		/// complete the request. The request stays in m_DiagnosisScanResult until the scan's
		/// finishing path or a cancel frees it.
		/// </summary>
		void ActionUpdateDiagnosisData(Object state)
		{
			try
			{
				PWDebug.TraceIn();

				ActionParameterResult1<bool> actparres1 = (ActionParameterResult1<bool>)state;
				AsyncResult<PACTwareDiagnosisDataItem> asyncResult = (AsyncResult<PACTwareDiagnosisDataItem>)actparres1.AsyncResult;
				Exception exception = null;
				PACTwareDiagnosisDataItem diagData = null;
				bool cyclicUpd = actparres1.Result1;
				try
				{
					// Only one diagnosis update may run per node. A second request gets
					// PACTwareExceptionFunctionAlreadyRunning, and the first keeps the slot.
					lock (this)
					{
						if (m_DiagnosisScanResult == null)
						{
							m_DiagnosisScanResult = asyncResult;
						}
						else
						{
							exception = new PACTwareExceptionFunctionAlreadyRunning();
						}
					}
					if (exception == null)
					{
						// A node without a scan component gets an immediate ScanNotSupported
						// result stamped with the current time, not an error.
						DiagnosisScanComponentBase scanCmp = GetScanComponent();
						if (scanCmp != null)
						{
							try
							{
								// A scan needs the node to be online in Device or Parameter state.
								// Any other state fails with the not-connected exception.
								if ((m_OnlineState != PACTwareEnumNodeOnlineState.ebdosDevice) &&
									 (m_OnlineState != PACTwareEnumNodeOnlineState.ebdosParameter))
								{
									exception = new PACTwareExceptionProjectNodeNotConncted(this);
								}
								else
								{
									// The inner scan result is kept in m_DiagnosisUpdateResult so
									// that CancelUpdateDiagnosisData can find it. Its completion
									// goes to the m_DiagnosisDataUpdated callback.
									m_DiagnosisUpdateResult = new AsyncResult<DiagnosisDataItem>(m_DiagnosisDataUpdated, null);
									scanCmp.StartDiagnosisUpdate(cyclicUpd, m_DiagnosisUpdateResult);
								}
							}
							catch (Exception e)
							{
								exception = e;
							}
						}
						else
						{
							diagData = new PACTwareDiagnosisDataItem(this, PACTwareEnumProjectNodeDiagnosisState.ebdpndsScanNotSupported, DateTime.Now);
						}
					}

				}
				catch (Exception e)
				{
					exception = e;
				}
				// On an immediate outcome, the state is updated and the slot is freed before
				// completing, so that a new request started from the callback is not rejected. A
				// request rejected as already running leaves the state and the running request's
				// slot alone.
				if ((exception != null) ||
					 (diagData != null))
				{
					// Cyclic flag here is the requested value. Only a rejected duplicate request
					// leaves the stored diagnosis state alone.
					if (diagData != null)
						UpdateDiagnosisState(cyclicUpd, diagData.State, diagData.TimeStamp);
					else if (!(exception is PACTwareExceptionFunctionAlreadyRunning))
						UpdateDiagnosisState(cyclicUpd, PACTwareEnumProjectNodeDiagnosisState.ebdpndsErrorDuringReadout, DateTime.Now);
					lock (this)
					{
						if (m_DiagnosisScanResult == asyncResult)
							m_DiagnosisScanResult = null;
					}
					if (diagData != null)
						asyncResult.SetAsCompleted(diagData, false);
					else
						asyncResult.SetAsCompleted(exception, false);
				}
				PWDebug.TraceOut();
			}
			catch (Exception e)
			{
				PWDebug.ShowException(e);
			}
		}

		/// <summary>
		/// Invoke id is empty; the cyclic flag reaches the worker as Result1.
		/// </summary>
		IAsyncResult IPACTwareProjectNodeDiagnosisInt.BeginUpdateDiagnosisData(bool cyclicupdate, AsyncCallback callback, object state)
		{
			return
				AsyncResultFactory.StartAction(new ActionParameterResult1<bool>(new AsyncResult<PACTwareDiagnosisDataItem>(callback, state), "", cyclicupdate), new WaitCallback(ActionUpdateDiagnosisData));
		}

		/// <summary>
		/// The handle must come from BeginUpdateDiagnosisData. It may complete much later than the
		/// worker runs, because completion waits for the scan.
		/// </summary>
		PACTwareDiagnosisDataItem IPACTwareProjectNodeDiagnosisInt.EndUpdateDiagnosisData(IAsyncResult asyncResult)
		{
			return
				AsyncResultFactory.EndAction<PACTwareDiagnosisDataItem>(asyncResult);
		}

		/// <summary>
		/// The list is cleared under its own lock. The cleared event fires only when at least one
		/// item was removed, and it fires after the lock is released, so handlers can read the list
		/// without deadlock.
		/// </summary>
		public void ClearHistoryList()
		{
			bool cleared = false;
			lock (m_DiagnosisHistoryList)
			{
				if (m_DiagnosisHistoryList.Count > 0)
				{
					m_DiagnosisHistoryList.Clear();
					cleared = true;
				}
			}

			if (cleared == true)
			{
				if (m_HistoryListClearedEvent != null)
				{
					m_HistoryListClearedEvent(
					  this,
					  new PACTwareEventProjectNodeArgs(this));
				}
			}
		}
		#endregion
		protected override String IPACTwareInfomation_Name
		{
			get
			{
				return m_Caption;
			}
		}


		/// <summary>
		/// Registers the observer under the node's system tag. AddObjectCallbackObserverEvent is
		/// raised with the invoke id, the result and any exception before the async result
		/// completes, so event subscribers see the outcome before End callers do.
		/// </summary>
		void ActionAddObjectCallbackObserver(object state)
		{
			try
			{
				PWDebug.TraceIn();
				ActionParameterResult1<object> actParRes1 = (ActionParameterResult1<object>)state;
				AsyncResult<bool> asyncResult = (AsyncResult<bool>)actParRes1.AsyncResult;
				Exception exception = null;
				bool ret = false;
				try
				{
					// An exception from AddObserver is not thrown on. It is reported through the
					// event and then delivered to the End caller.
					ret = m_PWDOInt.AddObserver(m_SystemTag, actParRes1.Result1);
				}
				catch (Exception e)
				{
					exception = e;
				}
				if (m_AddObjectCallbackObserverEvent != null)
					m_AddObjectCallbackObserverEvent(this, new PACTwareEventActionBaseArgs(actParRes1.InvokeId, ret, exception));
				if (exception != null)
					asyncResult.SetAsCompleted(exception, false);
				else
					asyncResult.SetAsCompleted(ret, false);
				PWDebug.TraceOut();
			}
			catch (Exception e)
			{
				PWDebug.ShowException(e);
			}
		}

		#region IPACTwareProjectNode Members

		IAsyncResult IPACTwareProjectNode.BeginAddObjectCallbackObserver(String invokeid, object observer, AsyncCallback callback, object state)
		{
			return AsyncResultFactory.StartAction(new ActionParameterResult1<object>(new AsyncResult<bool>(callback, state), invokeid, observer), new WaitCallback(ActionAddObjectCallbackObserver));
		}

		bool IPACTwareProjectNode.EndAddObjectCallbackObserver(IAsyncResult asyncResult)
		{
			return AsyncResultFactory.EndActionBool(asyncResult);
		}

		event EventHandler<PACTwareEventActionBaseArgs> IPACTwareProjectNode.AddObjectCallbackObserverEvent
		{
			add
			{
				lock (this)
					m_AddObjectCallbackObserverEvent += value;
			}
			remove
			{
				lock (this)
					m_AddObjectCallbackObserverEvent -= value;
			}
		}

		String IPACTwareProjectNode.Address
		{
			get { return m_Address; }
		}

		event EventHandler<PACTwareEventBaseArgs> IPACTwareProjectNode.AddressEvent
		{
			add
			{
				lock (this)
					m_AddressEvent += value;
			}
			remove
			{
				lock (this)
					m_AddressEvent -= value;
			}
		}

		String IPACTwareProjectNode.Caption
		{
			get { return m_Caption; }
		}

		event EventHandler<PACTwareEventBaseArgs> IPACTwareProjectNode.CaptionEvent
		{
			add
			{
				lock (this)
					m_CaptionEvent += value;
			}
			remove
			{
				lock (this)
					m_CaptionEvent -= value;
			}
		}

		IPACTwareCatalogueNode IPACTwareProjectNode.CatalogueObject
		{
			get { return m_CatalogueNode; }
		}

		/// <summary>
		/// The list is copied while the children collection is locked, so callers get a snapshot
		/// that later changes do not affect. When no collection exists, the snapshot is empty.
		/// </summary>
		ReadOnlyCollection<IPACTwareProjectNode> IPACTwareProjectNode.Children
		{
			get
			{
				List<IPACTwareProjectNode> nodes = null;
				if (m_ChildrenCol != null)
				{
					lock (m_ChildrenCol)
					{
						nodes = new List<IPACTwareProjectNode>(m_ChildrenCol);
					}
				}
				else
				{
					nodes = new List<IPACTwareProjectNode>();
				}
				return
					nodes.AsReadOnly();
			}
		}

		DateTime IPACTwareProjectNode.ChangeDate
		{
			get { return m_ChangeDate; }
		}

		PACTwareEnumNodeChangeState IPACTwareProjectNode.ChangeState
		{
			get { return m_ChangeState; }
		}

		event EventHandler<PACTwareEventBaseArgs> IPACTwareProjectNode.ChangeStateEvent
		{
			add
			{
				lock (this)
					m_ChangeStateEvent += value;
			}
			remove
			{
				lock (this)
					m_ChangeStateEvent -= value;
			}
		}

		String IPACTwareProjectNode.Comment
		{
			get { return m_Comment; }
		}

		event EventHandler<PACTwareEventBaseArgs> IPACTwareProjectNode.CommentEvent
		{
			add
			{
				lock (this)
					m_CommentEvent += value;
			}
			remove
			{
				lock (this)
					m_CommentEvent -= value;
			}
		}

		DateTime IPACTwareProjectNode.CreationDate
		{
			get { return m_CreationDate; }
		}

		PACTwareDatasetFormat IPACTwareProjectNode.DataSetFormat
		{
			get { return m_PersistentDatasetFormat; }
		}

		PACTwareEnumDeviceChangeState IPACTwareProjectNode.DeviceChangeState
		{
			get { return m_DeviceChangeState; }
		}

		event EventHandler<PACTwareEventBaseArgs> IPACTwareProjectNode.DeviceChangeStateEvent
		{
			add
			{
				lock (this)
					m_DeviceChangeStateEvent += value;
			}
			remove
			{
				lock (this)
					m_DeviceChangeStateEvent -= value;
			}
		}

		String IPACTwareProjectNode.DeviceName
		{
			get { return m_DeviceName; }
		}

		event EventHandler<PACTwareEventBaseArgs> IPACTwareProjectNode.DeviceNameEvent
		{
			add
			{
				lock (this)
					m_DeviceNameEvent += value;
			}
			remove
			{
				lock (this)
					m_DeviceNameEvent -= value;
			}
		}

		/// <summary>
		/// Worker for BeginForceLoad. The result is always true with no exception. ForceLoadEvent
		/// is raised with the caller's invoke id before the request completes.
		/// </summary>
		void ActionForceLoad(object state)
		{
			try
			{
				PWDebug.TraceIn();
				ActionParameter actPar = (ActionParameter)state;
				AsyncResult<bool> asyncResult = (AsyncResult<bool>)actPar.AsyncResult;
				Exception exception = null;
				bool ret = false;
				try
				{
					ret = true;
				}
				catch (Exception e)
				{
					exception = e;
				}
				if (m_ForceLoadEvent != null)
					m_ForceLoadEvent(this, new PACTwareEventActionBaseArgs(actPar.InvokeId, ret, exception));
				if (exception != null)
					asyncResult.SetAsCompleted(exception, false);
				else
					asyncResult.SetAsCompleted(ret, false);
				PWDebug.TraceOut();
			}
			catch (Exception e)
			{
				PWDebug.ShowException(e);
			}
		}

		/// <summary>
		/// The caller's invoke id is carried in ActionParameter and echoed in ForceLoadEvent.
		/// </summary>
		IAsyncResult IPACTwareProjectNode.BeginForceLoad(String invokeid, AsyncCallback callback, object state)
		{
			return
				AsyncResultFactory.StartAction(new ActionParameter(new AsyncResult<bool>(callback, state), invokeid), new WaitCallback(ActionForceLoad));
		}

		/// <summary>
		/// EndActionBool reads back the result that ActionForceLoad completed.
		/// </summary>
		bool IPACTwareProjectNode.EndForceLoad(IAsyncResult asyncResult)
		{
			return AsyncResultFactory.EndActionBool(asyncResult);
		}

		event EventHandler<PACTwareEventActionBaseArgs> IPACTwareProjectNode.ForceLoadEvent
		{
			add
			{
				lock (this)
					m_ForceLoadEvent += value;
			}
			remove
			{
				lock (this)
					m_ForceLoadEvent -= value;
			}
		}


		#endregion
	}
}
