/*
 * Sits between the DTMs and an inner FDT container. Each frame call it receives is traced and
 * passed on to the wrapped container held in m_FdtContainer. DTM event callbacks are also fanned
 * out to registered observers, and some of them update the matching project node. A typical event
 * follows one path: look up the project node for the system tag, trace in, call the same method on
 * the inner container cast to that interface, run CallObserverCallback, update the node, then
 * trace out. Observers are registered per system tag through AddObserver and DeleteObserver, in a
 * list guarded by a lock on itself. Each interface method catches and logs its own exceptions;
 * only IFdtTopology.GetParentNodes answers locally instead of forwarding.
 */
using System;
using System.Collections.Generic;
namespace PWDO_FDT.Classes
{
	/// <summary>
	/// Every interface method is an explicit implementation, so it can only be reached through an
	/// interface reference. Each one casts m_FdtContainer to the same interface before calling it.
	/// The wrapped object must therefore implement every interface that is used. If it does not,
	/// the cast throws InvalidCastException, the method's own catch logs it, and the method returns
	/// its default value.
	/// </summary>
	public class clsFDTContainer : PWUtil5.clsBase, Jigfdt.Fdt100.IFdtContainer, Jigfdt.Fdt100.IDtmAuditTrailEvents, Jigfdt.Fdt100.IDtmEvents, Jigfdt.Fdt100.IDtmEvents2, Jigfdt.Fdt100.IDtmRedundancyEvents, Jigfdt.Fdt100.IDtmScanEvents, Jigfdt.Fdt100.IDtmSingleDeviceDataAccessEvents, Jigfdt.Fdt100.IDtmSingleInstanceDataAccessEvents, Jigfdt.Fdt100.IFdtActiveX, Jigfdt.Fdt100.IFdtActiveX2, Jigfdt.Fdt100.IFdtDialog, Jigfdt.Fdt100.IFdtTopology, Jigfdt.Fdt100.IFdtBulkData, Jigfdt.Fdt100.IFdtBtmTopology
	{
		/// <summary>
		/// This is the target every call is forwarded to. The constructor sets it, SetFdtContainer
		/// can replace it, and Dispose sets it to null. While it is null, forwarding methods skip
		/// both the inner call and the observer fan-out and return false, an empty string or null.
		/// </summary>
		private Jigfdt.Fdt100.IFdtContainer m_FdtContainer;
		/// <summary>
		/// Gives access to the project for system-tag lookups and to CurrentCreationParent in
		/// GetParentNodes, and is passed to every trace call. Dispose sets it to null, after which
		/// GetProjectNodeBySystemtag always returns null.
		/// </summary>
		private clsPWDO m_PWDO;
		/// <summary>
		/// Holds registrations as pairs of system tag and observer. Every read and write locks on
		/// this list itself. One observer may be registered under several tags, but AddObserver
		/// rejects a second copy of the same tag and observer pair.
		/// </summary>
		private List<PWDO_FDT.Classes.Helpers.clsObserver> m_ObserverList = new List<PWDO_FDT.Classes.Helpers.clsObserver>();
		/// <summary>
		/// Selects which FDT event interface an observer must implement for a callback to reach it.
		/// CallObserverFunction skips any observer that lacks that interface.
		/// </summary>
		private enum EnumObserverCallbackInterface
		{
			IDtmEvents,
			IDtmEvents2,
			IDtmScanEvents,
			IDtmAuditTrailEvents,
			IDtmRedundancyEvents,
			IDtmSingleDeviceDataAccessEvents,
			IDtmSingleInstanceDataAccessEvents
		}

		/// <summary>
		/// Selects the method to invoke. Each value is prefixed with the interface it belongs to. A
		/// value paired with a different interface in CallObserverFunction logs an
		/// unsupported-function message instead of calling anything. OnScanResponse appears twice
		/// because IDtmEvents and IDtmScanEvents each declare it, and each is routed through its
		/// own interface.
		/// </summary>
		private enum EnumObserverCallback
		{
			IDtmEvents_OnProgress,
			IDtmEvents_OnApplicationClosed,
			IDtmEvents_OnChannelFunctionChanged,
			IDtmEvents_OnDownloadFinished,
			IDtmEvents_OnErrorMessage,
			IDtmEvents_OnFunctionChanged,
			IDtmEvents_OnInvokedFunctionFinished,
			IDtmEvents_OnNavigation,
			IDtmEvents_OnOnlineStateChanged,
			IDtmEvents_OnParameterChanged,
			IDtmEvents_OnPreparedToRelease,
			IDtmEvents_OnPreparedToReleaseCommunication,
			IDtmEvents_OnPrint,
			IDtmEvents_OnScanResponse,
			IDtmEvents_OnUploadFinished,
			IDtmEvents2_OnStateChanged,
			IDtmScanEvents_OnScanHardwareResponse,
			IDtmScanEvents_OnScanResponse,
			IDtmAuditTrailEvents_OnAuditTrailEvent,
			IDtmAuditTrailEvents_OnEndTransaction,
			IDtmAuditTrailEvents_OnStartTransaction,
			IDtmRedundancyEvents_OnRemovedRedundantChild,
			IDtmRedundancyEvents_OnAddedRedundantChild,
			IDtmSingleDeviceDataAccessEvents_OnDeviceItemListChanged,
			IDtmSingleDeviceDataAccessEvents_OnItemListResponse,
			IDtmSingleDeviceDataAccessEvents_OnReadResponse,
			IDtmSingleDeviceDataAccessEvents_OnWriteResponse,
			IDtmSingleInstanceDataAccessEvents_OnInstanceItemListChanged
		}

		/// <summary>
		/// Only stores the two references; the observer list starts empty. A null pwdo makes every
		/// system-tag lookup return null, so no project node is traced or updated.
		/// </summary>
		public clsFDTContainer(clsPWDO pwdo, Jigfdt.Fdt100.IFdtContainer fdtcontainer)
		{
			this.m_PWDO = pwdo;
			this.m_FdtContainer = fdtcontainer;
		}

		/// <summary>
		/// The observer list is cleared only on an explicit dispose, under the same lock that
		/// callbacks use to take their snapshot. A fan-out already running keeps its copy. The
		/// references are dropped on both paths, so any later call takes the null-container and
		/// null-node branches.
		/// </summary>
		protected override bool Dispose(bool disposing)
		{
			if (disposing)
			{
				lock (this.m_ObserverList)
				{
					this.m_ObserverList.Clear();
				}
			}
			this.m_PWDO = null;
			this.m_FdtContainer = null;
			return base.Dispose(disposing);
		}

		/// <summary>
		/// Turns null into an empty string so trace parameters never show a null. Other values use
		/// their own ToString.
		/// </summary>
		private static string ToString(object value)
		{
			return (value ?? string.Empty).ToString();
		}

		/// <summary>
		/// Returns null when the tag is unknown, when no PWDO or project is set, when the node is
		/// not a clsProjectNode, or when the lookup throws. The node attributes trace entries and
		/// takes the DTM's online state, transfer ends and parameter changes; a null skips those.
		/// </summary>
		private clsProjectNode GetProjectNodeBySystemtag(string systemtag)
		{
			clsProjectNode result = null;
			try
			{
				if (this.m_PWDO != null)
				{
					if (this.m_PWDO.PWBO.Project != null)
					{
						PWID.Interfaces.IPACTwareProjectNode projectNode;
						projectNode = this.m_PWDO.PWBO.Project.GetProjectNode(systemtag);
						if (projectNode is clsProjectNode)
						{
							result = (clsProjectNode)projectNode;
						}
					}
				}
			}
			catch
			{
			}
			return result;
		}

		/// <summary>
		/// Writes the entry trace, marked by a leading plus. The parameter is appended directly
		/// after the text, so callers supply their own separator, as GetChildNodes does with " (".
		/// Methods that have no system tag pass null as src.
		/// </summary>
		public void TraceCallbackFDTIn(string text, PWID.Interfaces.IPACTwareDescriptor src = null, string parameter = "")
		{
			PWUtil5.PWDebug.ShowData(src, this.m_PWDO, 2, "+FDT->" + text + parameter);
		}

		/// <summary>
		/// Writes the exit trace, marked by a leading minus. It runs only when the method body
		/// completes. An exception skips it, leaving an entry trace that is followed by the
		/// exception log instead.
		/// </summary>
		public void TraceCallbackFDTOut(string text, PWID.Interfaces.IPACTwareDescriptor src = null)
		{
			PWUtil5.PWDebug.ShowData(src, this.m_PWDO, 2, "-FDT->" + text);
		}

		/// <summary>
		/// Copies the registrations under the lock, then calls the observers outside it. This lets
		/// an observer add or delete registrations during its own callback without deadlocking or
		/// disturbing the loop. A null or empty systemtag broadcasts to every observer. Otherwise
		/// only observers whose registered tag equals systemtag exactly (ordinal, case-sensitive)
		/// are called. Example: with ("A",o1) and ("B",o2), systemtag "A" reaches only o1, while ""
		/// reaches both.
		/// </summary>
		private void CallObserverCallback(clsFDTContainer.EnumObserverCallbackInterface interfacetype, clsFDTContainer.EnumObserverCallback callbacktype, string systemtag, object arg1 = null, object arg2 = null, object arg3 = null, object arg4 = null)
		{
			List<PWDO_FDT.Classes.Helpers.clsObserver> list = null;
			lock (this.m_ObserverList)
			{
				list = new List<PWDO_FDT.Classes.Helpers.clsObserver>(this.m_ObserverList);
			}
			foreach (PWDO_FDT.Classes.Helpers.clsObserver current in list)
			{
				// True when systemtag is empty or equals this observer's Id.
				if ((string.IsNullOrEmpty(systemtag) || !(systemtag != current.Id)))
				{
					// Exceptions are caught inside CallObserverFunction, so one failing observer
					// does not stop delivery to the others in the copy.
					this.CallObserverFunction(interfacetype, callbacktype, current.Observer, arg1, arg2, arg3, arg4);
				}
			}
		}

		/// <summary>
		/// Dispatches in two levels: the interface value chooses the type test and cast, and the
		/// callback value chooses the method. Arguments arrive as objects and are converted with
		/// System.Convert; a null becomes an empty string or false. An observer without the
		/// interface is skipped silently. An exception from the observer or from a conversion is
		/// logged with the callback name and then swallowed.
		/// </summary>
		private void CallObserverFunction(clsFDTContainer.EnumObserverCallbackInterface interfacetype, clsFDTContainer.EnumObserverCallback callbacktype, object Observer, object arg1, object arg2, object arg3, object arg4)
		{
			switch (interfacetype)
			{
			case clsFDTContainer.EnumObserverCallbackInterface.IDtmEvents:
				if (Observer is Jigfdt.Fdt100.IDtmEvents)
				{
					Jigfdt.Fdt100.IDtmEvents dtmEvents;
					dtmEvents = (Jigfdt.Fdt100.IDtmEvents)Observer;
					try
					{
						switch (callbacktype)
						{
						case clsFDTContainer.EnumObserverCallback.IDtmEvents_OnProgress:
							// arg3 carries the boxed short that OnProgress passed in, so ToInt16
							// returns it unchanged. arg4 carries the show flag.
							dtmEvents.OnProgress(System.Convert.ToString(arg1), System.Convert.ToString(arg2), System.Convert.ToInt16(arg3), System.Convert.ToBoolean(arg4));
							break;
						case clsFDTContainer.EnumObserverCallback.IDtmEvents_OnApplicationClosed:
							dtmEvents.OnApplicationClosed(System.Convert.ToString(arg1));
							break;
						case clsFDTContainer.EnumObserverCallback.IDtmEvents_OnChannelFunctionChanged:
							dtmEvents.OnChannelFunctionChanged(System.Convert.ToString(arg1), System.Convert.ToString(arg2));
							break;
						case clsFDTContainer.EnumObserverCallback.IDtmEvents_OnDownloadFinished:
							dtmEvents.OnDownloadFinished(System.Convert.ToString(arg1), System.Convert.ToBoolean(arg2));
							break;
						case clsFDTContainer.EnumObserverCallback.IDtmEvents_OnErrorMessage:
							dtmEvents.OnErrorMessage(System.Convert.ToString(arg1), System.Convert.ToString(arg2));
							break;
						case clsFDTContainer.EnumObserverCallback.IDtmEvents_OnFunctionChanged:
							dtmEvents.OnFunctionChanged(System.Convert.ToString(arg1));
							break;
						case clsFDTContainer.EnumObserverCallback.IDtmEvents_OnInvokedFunctionFinished:
							dtmEvents.OnInvokedFunctionFinished(System.Convert.ToString(arg1), System.Convert.ToBoolean(arg2));
							break;
						case clsFDTContainer.EnumObserverCallback.IDtmEvents_OnNavigation:
							dtmEvents.OnNavigation(System.Convert.ToString(arg1));
							break;
						case clsFDTContainer.EnumObserverCallback.IDtmEvents_OnOnlineStateChanged:
							dtmEvents.OnOnlineStateChanged(System.Convert.ToString(arg1), System.Convert.ToBoolean(arg2));
							break;
						case clsFDTContainer.EnumObserverCallback.IDtmEvents_OnParameterChanged:
							dtmEvents.OnParameterChanged(System.Convert.ToString(arg1), System.Convert.ToString(arg2));
							break;
						case clsFDTContainer.EnumObserverCallback.IDtmEvents_OnPreparedToRelease:
							dtmEvents.OnPreparedToRelease(System.Convert.ToString(arg1));
							break;
						case clsFDTContainer.EnumObserverCallback.IDtmEvents_OnPreparedToReleaseCommunication:
							dtmEvents.OnPreparedToReleaseCommunication(System.Convert.ToString(arg1));
							break;
						case clsFDTContainer.EnumObserverCallback.IDtmEvents_OnPrint:
							dtmEvents.OnPrint(System.Convert.ToString(arg1), System.Convert.ToString(arg2));
							break;
						case clsFDTContainer.EnumObserverCallback.IDtmEvents_OnScanResponse:
							dtmEvents.OnScanResponse(System.Convert.ToString(arg1), System.Convert.ToString(arg2));
							break;
						case clsFDTContainer.EnumObserverCallback.IDtmEvents_OnUploadFinished:
							dtmEvents.OnUploadFinished(System.Convert.ToString(arg1), System.Convert.ToBoolean(arg2));
							break;
						// Reached when the IDtmEvents interface value is paired with a callback
						// that belongs to another interface.
						default:
							PWUtil5.PWDebug.ShowData(1, "Error invoke ObserverObject! Unsupported Function:" + callbacktype);
							break;
						}
					}
					catch (System.Exception ex)
					{
						PWUtil5.PWDebug.ShowData(1, "Error invoke ObserverObject! Function:" + callbacktype + " - " + ex.Message);
					}
				}
				break;
			case clsFDTContainer.EnumObserverCallbackInterface.IDtmEvents2:
				if (Observer is Jigfdt.Fdt100.IDtmEvents2)
				{
					Jigfdt.Fdt100.IDtmEvents2 dtmEvents;
					dtmEvents = (Jigfdt.Fdt100.IDtmEvents2)Observer;
					try
					{
						// IDtmEvents2 maps a single callback, so a plain test replaces the switch,
						// and any other value is logged as unsupported.
						if (callbacktype == clsFDTContainer.EnumObserverCallback.IDtmEvents2_OnStateChanged)
						{
							dtmEvents.OnStateChanged(System.Convert.ToString(arg1), System.Convert.ToString(arg2));
						}
						else
						{
							PWUtil5.PWDebug.ShowData(1, "Error invoke ObserverObject! Unsupported Function:" + callbacktype);
						}
					}
					catch (System.Exception ex)
					{
						PWUtil5.PWDebug.ShowData(1, "Error invoke ObserverObject! Function:" + callbacktype + " - " + ex.Message);
					}
				}
				break;
			case clsFDTContainer.EnumObserverCallbackInterface.IDtmScanEvents:
				if (Observer is Jigfdt.Fdt100.IDtmScanEvents)
				{
					Jigfdt.Fdt100.IDtmScanEvents dtmEvents;
					dtmEvents = (Jigfdt.Fdt100.IDtmScanEvents)Observer;
					try
					{
						switch (callbacktype)
						{
						// Both scan callbacks pass an invoke id and the response text as strings.
						case clsFDTContainer.EnumObserverCallback.IDtmScanEvents_OnScanHardwareResponse:
							dtmEvents.OnScanHardwareResponse(System.Convert.ToString(arg1), System.Convert.ToString(arg2));
							break;
						case clsFDTContainer.EnumObserverCallback.IDtmScanEvents_OnScanResponse:
							dtmEvents.OnScanResponse(System.Convert.ToString(arg1), System.Convert.ToString(arg2));
							break;
						default:
							PWUtil5.PWDebug.ShowData(1, "Error invoke ObserverObject! Unsupported Function:" + callbacktype);
							break;
						}
					}
					catch (System.Exception ex)
					{
						PWUtil5.PWDebug.ShowData(1, "Error invoke ObserverObject! Function:" + callbacktype + " - " + ex.Message);
					}
				}
				break;
			case clsFDTContainer.EnumObserverCallbackInterface.IDtmAuditTrailEvents:
				if (Observer is Jigfdt.Fdt100.IDtmAuditTrailEvents)
				{
					Jigfdt.Fdt100.IDtmAuditTrailEvents dtmEvents;
					dtmEvents = (Jigfdt.Fdt100.IDtmAuditTrailEvents)Observer;
					try
					{
						switch (callbacktype)
						{
						case clsFDTContainer.EnumObserverCallback.IDtmAuditTrailEvents_OnAuditTrailEvent:
							dtmEvents.OnAuditTrailEvent(System.Convert.ToString(arg1), System.Convert.ToString(arg2));
							break;
						// OnEndTransaction and OnStartTransaction return bool on the observer, but
						// that answer is discarded. Only the inner container's answer reaches the
						// DTM.
						case clsFDTContainer.EnumObserverCallback.IDtmAuditTrailEvents_OnEndTransaction:
							dtmEvents.OnEndTransaction(System.Convert.ToString(arg1));
							break;
						case clsFDTContainer.EnumObserverCallback.IDtmAuditTrailEvents_OnStartTransaction:
							dtmEvents.OnStartTransaction(System.Convert.ToString(arg1));
							break;
						default:
							PWUtil5.PWDebug.ShowData(1, "Error invoke ObserverObject! Unsupported Function:" + callbacktype);
							break;
						}
					}
					catch (System.Exception ex)
					{
						PWUtil5.PWDebug.ShowData(1, "Error invoke ObserverObject! Function:" + callbacktype + " - " + ex.Message);
					}
				}
				break;
			case clsFDTContainer.EnumObserverCallbackInterface.IDtmRedundancyEvents:
				if (Observer is Jigfdt.Fdt100.IDtmRedundancyEvents)
				{
					Jigfdt.Fdt100.IDtmRedundancyEvents dtmEvents;
					dtmEvents = (Jigfdt.Fdt100.IDtmRedundancyEvents)Observer;
					try
					{
						// Tests for the removed-child callback first, then the added-child one;
						// any other value is logged as unsupported. The bool each observer method
						// returns is discarded.
						if (callbacktype != clsFDTContainer.EnumObserverCallback.IDtmRedundancyEvents_OnRemovedRedundantChild)
						{
							if (callbacktype != clsFDTContainer.EnumObserverCallback.IDtmRedundancyEvents_OnAddedRedundantChild)
							{
								PWUtil5.PWDebug.ShowData(1, "Error invoke ObserverObject! Unsupported Function:" + callbacktype);
							}
							else
							{
								dtmEvents.OnAddedRedundantChild(System.Convert.ToString(arg1), System.Convert.ToString(arg2));
							}
						}
						else
						{
							dtmEvents.OnRemovedRedundantChild(System.Convert.ToString(arg1), System.Convert.ToString(arg2));
						}
					}
					catch (System.Exception ex)
					{
						PWUtil5.PWDebug.ShowData(1, "Error invoke ObserverObject! Function:" + callbacktype + " - " + ex.Message);
					}
				}
				break;
			case clsFDTContainer.EnumObserverCallbackInterface.IDtmSingleDeviceDataAccessEvents:
				if (Observer is Jigfdt.Fdt100.IDtmSingleDeviceDataAccessEvents)
				{
					Jigfdt.Fdt100.IDtmSingleDeviceDataAccessEvents dtmEvents;
					dtmEvents = (Jigfdt.Fdt100.IDtmSingleDeviceDataAccessEvents)Observer;
					try
					{
						switch (callbacktype)
						{
						// OnDeviceItemListChanged passes only the tag. The three response
						// callbacks pass an invoke id and the response text.
						case clsFDTContainer.EnumObserverCallback.IDtmSingleDeviceDataAccessEvents_OnDeviceItemListChanged:
							dtmEvents.OnDeviceItemListChanged(System.Convert.ToString(arg1));
							break;
						case clsFDTContainer.EnumObserverCallback.IDtmSingleDeviceDataAccessEvents_OnItemListResponse:
							dtmEvents.OnItemListResponse(System.Convert.ToString(arg1), System.Convert.ToString(arg2));
							break;
						case clsFDTContainer.EnumObserverCallback.IDtmSingleDeviceDataAccessEvents_OnReadResponse:
							dtmEvents.OnReadResponse(System.Convert.ToString(arg1), System.Convert.ToString(arg2));
							break;
						case clsFDTContainer.EnumObserverCallback.IDtmSingleDeviceDataAccessEvents_OnWriteResponse:
							dtmEvents.OnWriteResponse(System.Convert.ToString(arg1), System.Convert.ToString(arg2));
							break;
						default:
							PWUtil5.PWDebug.ShowData(1, "Error invoke ObserverObject! Unsupported Function:" + callbacktype);
							break;
						}
					}
					catch (System.Exception ex)
					{
						PWUtil5.PWDebug.ShowData(1, "Error invoke ObserverObject! Function:" + callbacktype + " - " + ex.Message);
					}
				}
				break;
			case clsFDTContainer.EnumObserverCallbackInterface.IDtmSingleInstanceDataAccessEvents:
				if (Observer is Jigfdt.Fdt100.IDtmSingleInstanceDataAccessEvents)
				{
					Jigfdt.Fdt100.IDtmSingleInstanceDataAccessEvents dtmEvents;
					dtmEvents = (Jigfdt.Fdt100.IDtmSingleInstanceDataAccessEvents)Observer;
					try
					{
						// Like IDtmEvents2, this interface maps a single callback.
						if (callbacktype == clsFDTContainer.EnumObserverCallback.IDtmSingleInstanceDataAccessEvents_OnInstanceItemListChanged)
						{
							dtmEvents.OnInstanceItemListChanged(System.Convert.ToString(arg1));
						}
						else
						{
							PWUtil5.PWDebug.ShowData(1, "Error invoke ObserverObject! Unsupported Function:" + callbacktype);
						}
					}
					catch (System.Exception ex)
					{
						PWUtil5.PWDebug.ShowData(1, "Error invoke ObserverObject! Function:" + callbacktype + " - " + ex.Message);
					}
				}
				break;
			// An interface value outside the enum does nothing and logs nothing.
			default:
				return;
			}
		}

		/// <summary>
		/// Replaces the forwarding target and leaves the observers untouched. Each forwarding
		/// method copies the field into a local before testing it, so a call already running keeps
		/// using one reference even if this runs at the same time.
		/// </summary>
		internal void SetFdtContainer(Jigfdt.Fdt100.IFdtContainer container)
		{
			this.m_FdtContainer = container;
		}

		/// <summary>
		/// Returns true when the pair was added. Returns false when the same tag and the same
		/// observer reference are already registered, or when an exception occurs. Observers are
		/// compared by reference, because == on object is used. Example: adding ("A",o1) twice
		/// returns true and then false, while adding ("B",o1) afterwards still succeeds.
		/// </summary>
		internal bool AddObserver(string nodeid, object observer)
		{
			bool result = false;
			try
			{
				PWUtil5.PWDebug.TraceIn();
				PWUtil5.PWDebug.ShowData(0, "SYSTEMTAG=" + nodeid);
				lock (this.m_ObserverList)
				{
					// The pair is treated as new until the loop finds an identical tag and
					// reference.
					result = true;
					foreach (PWDO_FDT.Classes.Helpers.clsObserver current in this.m_ObserverList)
					{
						if (current.Id == nodeid && current.Observer == observer)
						{
							result = false;
							break;
						}
					}
					if (result)
					{
						this.m_ObserverList.Add(new PWDO_FDT.Classes.Helpers.clsObserver(nodeid, observer));
					}
				}
				PWUtil5.PWDebug.TraceOut((PWUtil5.clsTimeMeasure)null);
			}
			catch (System.Exception ex)
			{
				PWUtil5.PWDebug.ShowException(ex);
			}
			return result;
		}

		/// <summary>
		/// Removes the single registration that matches both the tag and the observer reference,
		/// and returns false when none matches. Registrations of the same observer under other tags
		/// stay in place.
		/// </summary>
		internal bool DeleteObserver(string nodeid, object observer)
		{
			bool result = false;
			try
			{
				PWUtil5.PWDebug.TraceIn();
				PWUtil5.PWDebug.ShowData(0, "SYSTEMTAG=" + nodeid);
				lock (this.m_ObserverList)
				{
					foreach (PWDO_FDT.Classes.Helpers.clsObserver current in this.m_ObserverList)
					{
						if (current.Id == nodeid && current.Observer == observer)
						{
							// Removing inside the foreach only works because the loop breaks right
							// after. Continuing to enumerate the modified list would throw
							// InvalidOperationException.
							this.m_ObserverList.Remove(current);
							result = true;
							break;
						}
					}
				}
				PWUtil5.PWDebug.TraceOut((PWUtil5.clsTimeMeasure)null);
			}
			catch (System.Exception ex)
			{
				PWUtil5.PWDebug.ShowException(ex);
			}
			return result;
		}

		/// <summary>
		/// This call has no system tag, so the trace carries no node. Returns "" when no inner
		/// container is set or the call throws.
		/// </summary>
		string Jigfdt.Fdt100.IFdtContainer.GetXmlSchemaPath()
		{
			string result = "";
			try
			{
				clsProjectNode projectNode = null;
				this.TraceCallbackFDTIn("IFdtContainer->GetXmlSchemaPath", projectNode, "");
				Jigfdt.Fdt100.IFdtContainer fdtContainer = this.m_FdtContainer;
				if (fdtContainer != null)
				{
					result = fdtContainer.GetXmlSchemaPath();
				}
				this.TraceCallbackFDTOut("IFdtContainer->GetXmlSchemaPath", projectNode);
			}
			catch (System.Exception ex)
			{
				PWUtil5.PWDebug.ShowException(ex);
			}
			return result;
		}

		/// <summary>
		/// Returns the inner container's answer. It returns false when no container is set or the
		/// call throws, so the DTM sees a refused lock rather than an exception. The node lookup
		/// only feeds the trace.
		/// </summary>
		bool Jigfdt.Fdt100.IFdtContainer.LockDataSet(string systemTag)
		{
			bool result = false;
			try
			{
				clsProjectNode projectNode = null;
				projectNode = this.GetProjectNodeBySystemtag(systemTag);
				this.TraceCallbackFDTIn("IFdtContainer->LockDataSet", projectNode, "");
				Jigfdt.Fdt100.IFdtContainer fdtContainer = this.m_FdtContainer;
				if (fdtContainer != null)
				{
					result = fdtContainer.LockDataSet(systemTag);
				}
				this.TraceCallbackFDTOut("IFdtContainer->LockDataSet", projectNode);
			}
			catch (System.Exception ex)
			{
				PWUtil5.PWDebug.ShowException(ex);
			}
			return result;
		}

		/// <summary>
		/// The project node is used only for tracing. The decision on the save request comes from
		/// the inner container, and is false without one.
		/// </summary>
		bool Jigfdt.Fdt100.IFdtContainer.SaveRequest(string systemTag)
		{
			bool result = false;
			try
			{
				clsProjectNode projectNode = null;
				projectNode = this.GetProjectNodeBySystemtag(systemTag);
				this.TraceCallbackFDTIn("IFdtContainer->SaveRequest", projectNode, "");
				Jigfdt.Fdt100.IFdtContainer fdtContainer = this.m_FdtContainer;
				if (fdtContainer != null)
				{
					result = fdtContainer.SaveRequest(systemTag);
				}
				this.TraceCallbackFDTOut("IFdtContainer->SaveRequest", projectNode);
			}
			catch (System.Exception ex)
			{
				PWUtil5.PWDebug.ShowException(ex);
			}
			return result;
		}

		/// <summary>
		/// Works like LockDataSet: it returns the inner answer, or false when no container is set
		/// or the call throws.
		/// </summary>
		bool Jigfdt.Fdt100.IFdtContainer.UnlockDataSet(string systemTag)
		{
			bool result = false;
			try
			{
				clsProjectNode projectNode = null;
				projectNode = this.GetProjectNodeBySystemtag(systemTag);
				this.TraceCallbackFDTIn("IFdtContainer->UnlockDataSet", projectNode, "");
				Jigfdt.Fdt100.IFdtContainer fdtContainer = this.m_FdtContainer;
				if (fdtContainer != null)
				{
					result = fdtContainer.UnlockDataSet(systemTag);
				}
				this.TraceCallbackFDTOut("IFdtContainer->UnlockDataSet", projectNode);
			}
			catch (System.Exception ex)
			{
				PWUtil5.PWDebug.ShowException(ex);
			}
			return result;
		}

		/// <summary>
		/// Passes "" as the filter because an invoke id is not a system tag, so every registered
		/// observer hears about the close. Observers are notified only after the inner container
		/// returns, and only when one is set.
		/// </summary>
		void Jigfdt.Fdt100.IDtmEvents.OnApplicationClosed(string invokeId)
		{
			try
			{
				clsProjectNode projectNode = null;
				this.TraceCallbackFDTIn("IDtmEvents->OnApplicationClosed", projectNode, "");
				Jigfdt.Fdt100.IFdtContainer fdtContainer = this.m_FdtContainer;
				if (fdtContainer != null)
				{
					((Jigfdt.Fdt100.IDtmEvents)fdtContainer).OnApplicationClosed(invokeId);
					this.CallObserverCallback(clsFDTContainer.EnumObserverCallbackInterface.IDtmEvents, clsFDTContainer.EnumObserverCallback.IDtmEvents_OnApplicationClosed, "", invokeId, null, null, null);
				}
				this.TraceCallbackFDTOut("IDtmEvents->OnApplicationClosed", projectNode);
			}
			catch (System.Exception ex)
			{
				PWUtil5.PWDebug.ShowException(ex);
			}
		}

		/// <summary>
		/// The system tag serves both as the observer filter and as the first argument. Only
		/// observers registered for that tag receive the channel path.
		/// </summary>
		void Jigfdt.Fdt100.IDtmEvents.OnChannelFunctionChanged(string systemTag, string channelPath)
		{
			try
			{
				clsProjectNode projectNode = null;
				projectNode = this.GetProjectNodeBySystemtag(systemTag);
				this.TraceCallbackFDTIn("IDtmEvents->OnChannelFunctionChanged", projectNode, "");
				Jigfdt.Fdt100.IFdtContainer fdtContainer = this.m_FdtContainer;
				if (fdtContainer != null)
				{
					((Jigfdt.Fdt100.IDtmEvents)fdtContainer).OnChannelFunctionChanged(systemTag, channelPath);
					this.CallObserverCallback(clsFDTContainer.EnumObserverCallbackInterface.IDtmEvents, clsFDTContainer.EnumObserverCallback.IDtmEvents_OnChannelFunctionChanged, systemTag, systemTag, channelPath, null, null);
				}
				this.TraceCallbackFDTOut("IDtmEvents->OnChannelFunctionChanged", projectNode);
			}
			catch (System.Exception ex)
			{
				PWUtil5.PWDebug.ShowException(ex);
			}
		}

		/// <summary>
		/// The steps run in order: inner container, observers, then node. An exception from the
		/// inner container skips both later steps. The node update sits outside the container test,
		/// so it still runs when no container is set, unlike the observer fan-out. Observers get ""
		/// as the filter, so all of them are told, not only those for this tag.
		/// </summary>
		void Jigfdt.Fdt100.IDtmEvents.OnDownloadFinished(string invokeId, bool success)
		{
			try
			{
				// The runtime starts transfers with the DTM's system tag as invoke id.
				clsProjectNode projectNode = this.GetProjectNodeBySystemtag(invokeId);
				this.TraceCallbackFDTIn("IDtmEvents->OnDownloadFinished", projectNode, "");
				Jigfdt.Fdt100.IFdtContainer fdtContainer = this.m_FdtContainer;
				if (fdtContainer != null)
				{
					((Jigfdt.Fdt100.IDtmEvents)fdtContainer).OnDownloadFinished(invokeId, success);
					this.CallObserverCallback(clsFDTContainer.EnumObserverCallbackInterface.IDtmEvents, clsFDTContainer.EnumObserverCallback.IDtmEvents_OnDownloadFinished, "", invokeId, success, null, null);
				}
				if (projectNode != null)
				{
					// true marks the download direction. OnUploadFinished passes false together
					// with its own success flag.
					projectNode.TransferFinished(true, success);
				}
				this.TraceCallbackFDTOut("IDtmEvents->OnDownloadFinished", projectNode);
			}
			catch (System.Exception ex)
			{
				PWUtil5.PWDebug.ShowException(ex);
			}
		}

		/// <summary>
		/// The error text reaches only the inner container and the observers for this tag. Nothing
		/// here stores it on the node or shows it.
		/// </summary>
		void Jigfdt.Fdt100.IDtmEvents.OnErrorMessage(string systemTag, string errorMessage)
		{
			try
			{
				clsProjectNode projectNode = null;
				projectNode = this.GetProjectNodeBySystemtag(systemTag);
				this.TraceCallbackFDTIn("IDtmEvents->OnErrorMessage", projectNode, "");
				Jigfdt.Fdt100.IFdtContainer fdtContainer = this.m_FdtContainer;
				if (fdtContainer != null)
				{
					((Jigfdt.Fdt100.IDtmEvents)fdtContainer).OnErrorMessage(systemTag, errorMessage);
					this.CallObserverCallback(clsFDTContainer.EnumObserverCallbackInterface.IDtmEvents, clsFDTContainer.EnumObserverCallback.IDtmEvents_OnErrorMessage, systemTag, systemTag, errorMessage, null, null);
				}
				this.TraceCallbackFDTOut("IDtmEvents->OnErrorMessage", projectNode);
			}
			catch (System.Exception ex)
			{
				PWUtil5.PWDebug.ShowException(ex);
			}
		}

		/// <summary>
		/// Notifies only observers registered for this tag, with the tag as the sole argument.
		/// </summary>
		void Jigfdt.Fdt100.IDtmEvents.OnFunctionChanged(string systemTag)
		{
			try
			{
				clsProjectNode projectNode = null;
				projectNode = this.GetProjectNodeBySystemtag(systemTag);
				this.TraceCallbackFDTIn("IDtmEvents->OnFunctionChanged", projectNode, "");
				Jigfdt.Fdt100.IFdtContainer fdtContainer = this.m_FdtContainer;
				if (fdtContainer != null)
				{
					((Jigfdt.Fdt100.IDtmEvents)fdtContainer).OnFunctionChanged(systemTag);
					this.CallObserverCallback(clsFDTContainer.EnumObserverCallbackInterface.IDtmEvents, clsFDTContainer.EnumObserverCallback.IDtmEvents_OnFunctionChanged, systemTag, systemTag, null, null, null);
				}
				this.TraceCallbackFDTOut("IDtmEvents->OnFunctionChanged", projectNode);
			}
			catch (System.Exception ex)
			{
				PWUtil5.PWDebug.ShowException(ex);
			}
		}

		/// <summary>
		/// No lookup is made for the invoke id, unlike the transfer-finished events, so no node is
		/// traced or updated. Observers receive the event as a broadcast.
		/// </summary>
		void Jigfdt.Fdt100.IDtmEvents.OnInvokedFunctionFinished(string invokeId, bool success)
		{
			try
			{
				clsProjectNode projectNode = null;
				this.TraceCallbackFDTIn("IDtmEvents->OnInvokedFunctionFinished", projectNode, "");
				Jigfdt.Fdt100.IFdtContainer fdtContainer = this.m_FdtContainer;
				if (fdtContainer != null)
				{
					((Jigfdt.Fdt100.IDtmEvents)fdtContainer).OnInvokedFunctionFinished(invokeId, success);
					this.CallObserverCallback(clsFDTContainer.EnumObserverCallbackInterface.IDtmEvents, clsFDTContainer.EnumObserverCallback.IDtmEvents_OnInvokedFunctionFinished, "", invokeId, success, null, null);
				}
				this.TraceCallbackFDTOut("IDtmEvents->OnInvokedFunctionFinished", projectNode);
			}
			catch (System.Exception ex)
			{
				PWUtil5.PWDebug.ShowException(ex);
			}
		}

		/// <summary>
		/// The tag filters the observers and is also their only argument; nothing else is done with
		/// it.
		/// </summary>
		void Jigfdt.Fdt100.IDtmEvents.OnNavigation(string systemTag)
		{
			try
			{
				clsProjectNode projectNode = null;
				projectNode = this.GetProjectNodeBySystemtag(systemTag);
				this.TraceCallbackFDTIn("IDtmEvents->OnNavigation", projectNode, "");
				Jigfdt.Fdt100.IFdtContainer fdtContainer = this.m_FdtContainer;
				if (fdtContainer != null)
				{
					((Jigfdt.Fdt100.IDtmEvents)fdtContainer).OnNavigation(systemTag);
					this.CallObserverCallback(clsFDTContainer.EnumObserverCallbackInterface.IDtmEvents, clsFDTContainer.EnumObserverCallback.IDtmEvents_OnNavigation, systemTag, systemTag, null, null, null);
				}
				this.TraceCallbackFDTOut("IDtmEvents->OnNavigation", projectNode);
			}
			catch (System.Exception ex)
			{
				PWUtil5.PWDebug.ShowException(ex);
			}
		}

		/// <summary>
		/// The node's online state is set after the observers run, and it is set even when no
		/// container is set. If the inner call throws, the node keeps its previous state.
		/// </summary>
		void Jigfdt.Fdt100.IDtmEvents.OnOnlineStateChanged(string systemTag, bool onlineState)
		{
			try
			{
				clsProjectNode projectNode = null;
				projectNode = this.GetProjectNodeBySystemtag(systemTag);
				this.TraceCallbackFDTIn("IDtmEvents->OnOnlineStateChanged", projectNode, "");
				Jigfdt.Fdt100.IFdtContainer fdtContainer = this.m_FdtContainer;
				if (fdtContainer != null)
				{
					((Jigfdt.Fdt100.IDtmEvents)fdtContainer).OnOnlineStateChanged(systemTag, onlineState);
					this.CallObserverCallback(clsFDTContainer.EnumObserverCallbackInterface.IDtmEvents, clsFDTContainer.EnumObserverCallback.IDtmEvents_OnOnlineStateChanged, systemTag, systemTag, onlineState, null, null);
				}
				if (projectNode != null)
				{
					// true maps to Online and false to Offline; this method produces no other node
					// state.
					projectNode.SetOnlineState(onlineState ? PWID.Enumerations.PACTwareEnumNodeOnlineState.Online : PWID.Enumerations.PACTwareEnumNodeOnlineState.Offline);
				}
				this.TraceCallbackFDTOut("IDtmEvents->OnOnlineStateChanged", projectNode);
			}
			catch (System.Exception ex)
			{
				PWUtil5.PWDebug.ShowException(ex);
			}
		}

		/// <summary>
		/// The parameter text goes to the inner container and the observers, but the node is told
		/// only that something changed, since DtmParameterChanged takes no argument. The node is
		/// updated even when no inner container is set.
		/// </summary>
		void Jigfdt.Fdt100.IDtmEvents.OnParameterChanged(string systemTag, string parameter)
		{
			try
			{
				clsProjectNode projectNode = null;
				projectNode = this.GetProjectNodeBySystemtag(systemTag);
				this.TraceCallbackFDTIn("IDtmEvents->OnParameterChanged", projectNode, "");
				Jigfdt.Fdt100.IFdtContainer fdtContainer = this.m_FdtContainer;
				if (fdtContainer != null)
				{
					((Jigfdt.Fdt100.IDtmEvents)fdtContainer).OnParameterChanged(systemTag, parameter);
					this.CallObserverCallback(clsFDTContainer.EnumObserverCallbackInterface.IDtmEvents, clsFDTContainer.EnumObserverCallback.IDtmEvents_OnParameterChanged, systemTag, systemTag, parameter, null, null);
				}
				if (projectNode != null)
				{
					projectNode.DtmParameterChanged();
				}
				this.TraceCallbackFDTOut("IDtmEvents->OnParameterChanged", projectNode);
			}
			catch (System.Exception ex)
			{
				PWUtil5.PWDebug.ShowException(ex);
			}
		}

		/// <summary>
		/// Only passes the notice on. Any release work is left to the inner container and to the
		/// observers registered for this tag.
		/// </summary>
		void Jigfdt.Fdt100.IDtmEvents.OnPreparedToRelease(string systemTag)
		{
			try
			{
				clsProjectNode projectNode = null;
				projectNode = this.GetProjectNodeBySystemtag(systemTag);
				this.TraceCallbackFDTIn("IDtmEvents->OnPreparedToRelease", projectNode, "");
				Jigfdt.Fdt100.IFdtContainer fdtContainer = this.m_FdtContainer;
				if (fdtContainer != null)
				{
					((Jigfdt.Fdt100.IDtmEvents)fdtContainer).OnPreparedToRelease(systemTag);
					this.CallObserverCallback(clsFDTContainer.EnumObserverCallbackInterface.IDtmEvents, clsFDTContainer.EnumObserverCallback.IDtmEvents_OnPreparedToRelease, systemTag, systemTag, null, null, null);
				}
				this.TraceCallbackFDTOut("IDtmEvents->OnPreparedToRelease", projectNode);
			}
			catch (System.Exception ex)
			{
				PWUtil5.PWDebug.ShowException(ex);
			}
		}

		/// <summary>
		/// Same pattern as OnPreparedToRelease, for the communication side; the tag filters the
		/// observers.
		/// </summary>
		void Jigfdt.Fdt100.IDtmEvents.OnPreparedToReleaseCommunication(string systemTag)
		{
			try
			{
				clsProjectNode projectNode = null;
				projectNode = this.GetProjectNodeBySystemtag(systemTag);
				this.TraceCallbackFDTIn("IDtmEvents->OnPreparedToReleaseCommunication", projectNode, "");
				Jigfdt.Fdt100.IFdtContainer fdtContainer = this.m_FdtContainer;
				if (fdtContainer != null)
				{
					((Jigfdt.Fdt100.IDtmEvents)fdtContainer).OnPreparedToReleaseCommunication(systemTag);
					this.CallObserverCallback(clsFDTContainer.EnumObserverCallbackInterface.IDtmEvents, clsFDTContainer.EnumObserverCallback.IDtmEvents_OnPreparedToReleaseCommunication, systemTag, systemTag, null, null, null);
				}
				this.TraceCallbackFDTOut("IDtmEvents->OnPreparedToReleaseCommunication", projectNode);
			}
			catch (System.Exception ex)
			{
				PWUtil5.PWDebug.ShowException(ex);
			}
		}

		/// <summary>
		/// functionCall is passed through unchanged as the observers' second argument.
		/// </summary>
		void Jigfdt.Fdt100.IDtmEvents.OnPrint(string systemTag, string functionCall)
		{
			try
			{
				clsProjectNode projectNode = null;
				projectNode = this.GetProjectNodeBySystemtag(systemTag);
				this.TraceCallbackFDTIn("IDtmEvents->OnPrint", projectNode, "");
				Jigfdt.Fdt100.IFdtContainer fdtContainer = this.m_FdtContainer;
				if (fdtContainer != null)
				{
					((Jigfdt.Fdt100.IDtmEvents)fdtContainer).OnPrint(systemTag, functionCall);
					this.CallObserverCallback(clsFDTContainer.EnumObserverCallbackInterface.IDtmEvents, clsFDTContainer.EnumObserverCallback.IDtmEvents_OnPrint, systemTag, systemTag, functionCall, null, null);
				}
				this.TraceCallbackFDTOut("IDtmEvents->OnPrint", projectNode);
			}
			catch (System.Exception ex)
			{
				PWUtil5.PWDebug.ShowException(ex);
			}
		}

		/// <summary>
		/// percent and show are boxed into arg3 and arg4, and CallObserverFunction converts them
		/// back with ToInt16 and ToBoolean. This runs for every progress step, so each step also
		/// writes an entry and an exit trace.
		/// </summary>
		void Jigfdt.Fdt100.IDtmEvents.OnProgress(string systemTag, string title, short percent, bool show)
		{
			try
			{
				clsProjectNode projectNode = null;
				projectNode = this.GetProjectNodeBySystemtag(systemTag);
				this.TraceCallbackFDTIn("IDtmEvents->OnProgress", projectNode, "");
				Jigfdt.Fdt100.IFdtContainer fdtContainer = this.m_FdtContainer;
				if (fdtContainer != null)
				{
					((Jigfdt.Fdt100.IDtmEvents)fdtContainer).OnProgress(systemTag, title, percent, show);
					this.CallObserverCallback(clsFDTContainer.EnumObserverCallbackInterface.IDtmEvents, clsFDTContainer.EnumObserverCallback.IDtmEvents_OnProgress, systemTag, systemTag, title, percent, show);
				}
				this.TraceCallbackFDTOut("IDtmEvents->OnProgress", projectNode);
			}
			catch (System.Exception ex)
			{
				PWUtil5.PWDebug.ShowException(ex);
			}
		}

		/// <summary>
		/// Fans out under the IDtmEvents interface, so only observers implementing IDtmEvents
		/// receive it. The IDtmScanEvents method of the same name reaches observers of that
		/// interface instead.
		/// </summary>
		void Jigfdt.Fdt100.IDtmEvents.OnScanResponse(string invokeId, string response)
		{
			try
			{
				clsProjectNode projectNode = null;
				this.TraceCallbackFDTIn("IDtmEvents->OnScanResponse", projectNode, "");
				Jigfdt.Fdt100.IFdtContainer fdtContainer = this.m_FdtContainer;
				if (fdtContainer != null)
				{
					((Jigfdt.Fdt100.IDtmEvents)fdtContainer).OnScanResponse(invokeId, response);
					this.CallObserverCallback(clsFDTContainer.EnumObserverCallbackInterface.IDtmEvents, clsFDTContainer.EnumObserverCallback.IDtmEvents_OnScanResponse, "", invokeId, response, null, null);
				}
				this.TraceCallbackFDTOut("IDtmEvents->OnScanResponse", projectNode);
			}
			catch (System.Exception ex)
			{
				PWUtil5.PWDebug.ShowException(ex);
			}
		}

		void Jigfdt.Fdt100.IDtmEvents.OnUploadFinished(string invokeId, bool success)
		{
			try
			{
				// The runtime starts transfers with the DTM's system tag as invoke id.
				clsProjectNode projectNode = this.GetProjectNodeBySystemtag(invokeId);
				this.TraceCallbackFDTIn("IDtmEvents->OnUploadFinished", projectNode, "");
				Jigfdt.Fdt100.IFdtContainer fdtContainer = this.m_FdtContainer;
				if (fdtContainer != null)
				{
					((Jigfdt.Fdt100.IDtmEvents)fdtContainer).OnUploadFinished(invokeId, success);
					this.CallObserverCallback(clsFDTContainer.EnumObserverCallbackInterface.IDtmEvents, clsFDTContainer.EnumObserverCallback.IDtmEvents_OnUploadFinished, "", invokeId, success, null, null);
				}
				if (projectNode != null)
				{
					projectNode.TransferFinished(false, success);
				}
				this.TraceCallbackFDTOut("IDtmEvents->OnUploadFinished", projectNode);
			}
			catch (System.Exception ex)
			{
				PWUtil5.PWDebug.ShowException(ex);
			}
		}

		/// <summary>
		/// xmldoc passes through untouched. To receive it, observers must implement IDtmEvents2,
		/// not IDtmEvents.
		/// </summary>
		void Jigfdt.Fdt100.IDtmEvents2.OnStateChanged(string systemTag, string xmldoc)
		{
			try
			{
				clsProjectNode projectNode = null;
				projectNode = this.GetProjectNodeBySystemtag(systemTag);
				this.TraceCallbackFDTIn("IDtmEvents2->OnStateChanged", projectNode, "");
				Jigfdt.Fdt100.IFdtContainer fdtContainer = this.m_FdtContainer;
				if (fdtContainer != null)
				{
					((Jigfdt.Fdt100.IDtmEvents2)fdtContainer).OnStateChanged(systemTag, xmldoc);
					this.CallObserverCallback(clsFDTContainer.EnumObserverCallbackInterface.IDtmEvents2, clsFDTContainer.EnumObserverCallback.IDtmEvents2_OnStateChanged, systemTag, systemTag, xmldoc, null, null);
				}
				this.TraceCallbackFDTOut("IDtmEvents2->OnStateChanged", projectNode);
			}
			catch (System.Exception ex)
			{
				PWUtil5.PWDebug.ShowException(ex);
			}
		}

		/// <summary>
		/// The return value comes from the inner container alone; observers are told afterwards and
		/// their answers are dropped. Returns false when no container is set.
		/// </summary>
		bool Jigfdt.Fdt100.IDtmRedundancyEvents.OnAddedRedundantChild(string systemTag, string channelPath)
		{
			bool result = false;
			try
			{
				clsProjectNode projectNode = null;
				projectNode = this.GetProjectNodeBySystemtag(systemTag);
				this.TraceCallbackFDTIn("IDtmRedundancyEvents->OnAddedRedundantChild", projectNode, "");
				Jigfdt.Fdt100.IFdtContainer fdtContainer = this.m_FdtContainer;
				if (fdtContainer != null)
				{
					result = ((Jigfdt.Fdt100.IDtmRedundancyEvents)fdtContainer).OnAddedRedundantChild(systemTag, channelPath);
					this.CallObserverCallback(clsFDTContainer.EnumObserverCallbackInterface.IDtmRedundancyEvents, clsFDTContainer.EnumObserverCallback.IDtmRedundancyEvents_OnAddedRedundantChild, systemTag, systemTag, channelPath, null, null);
				}
				this.TraceCallbackFDTOut("IDtmRedundancyEvents->OnAddedRedundantChild", projectNode);
			}
			catch (System.Exception ex)
			{
				PWUtil5.PWDebug.ShowException(ex);
			}
			return result;
		}

		/// <summary>
		/// Mirrors OnAddedRedundantChild; the inner container decides the result, which is false
		/// when no container is set.
		/// </summary>
		bool Jigfdt.Fdt100.IDtmRedundancyEvents.OnRemovedRedundantChild(string systemTag, string channelPath)
		{
			bool result = false;
			try
			{
				clsProjectNode projectNode = null;
				projectNode = this.GetProjectNodeBySystemtag(systemTag);
				this.TraceCallbackFDTIn("IDtmRedundancyEvents->OnRemovedRedundantChild", projectNode, "");
				Jigfdt.Fdt100.IFdtContainer fdtContainer = this.m_FdtContainer;
				if (fdtContainer != null)
				{
					result = ((Jigfdt.Fdt100.IDtmRedundancyEvents)fdtContainer).OnRemovedRedundantChild(systemTag, channelPath);
					this.CallObserverCallback(clsFDTContainer.EnumObserverCallbackInterface.IDtmRedundancyEvents, clsFDTContainer.EnumObserverCallback.IDtmRedundancyEvents_OnRemovedRedundantChild, systemTag, systemTag, channelPath, null, null);
				}
				this.TraceCallbackFDTOut("IDtmRedundancyEvents->OnRemovedRedundantChild", projectNode);
			}
			catch (System.Exception ex)
			{
				PWUtil5.PWDebug.ShowException(ex);
			}
			return result;
		}

		/// <summary>
		/// Keyed by invoke id, so observers get a broadcast with "" as the filter, and no node is
		/// looked up.
		/// </summary>
		void Jigfdt.Fdt100.IDtmScanEvents.OnScanHardwareResponse(string invokeId, string response)
		{
			try
			{
				clsProjectNode projectNode = null;
				this.TraceCallbackFDTIn("IDtmScanEvents->OnScanHardwareResponse", projectNode, "");
				Jigfdt.Fdt100.IFdtContainer fdtContainer = this.m_FdtContainer;
				if (fdtContainer != null)
				{
					((Jigfdt.Fdt100.IDtmScanEvents)fdtContainer).OnScanHardwareResponse(invokeId, response);
					this.CallObserverCallback(clsFDTContainer.EnumObserverCallbackInterface.IDtmScanEvents, clsFDTContainer.EnumObserverCallback.IDtmScanEvents_OnScanHardwareResponse, "", invokeId, response, null, null);
				}
				this.TraceCallbackFDTOut("IDtmScanEvents->OnScanHardwareResponse", projectNode);
			}
			catch (System.Exception ex)
			{
				PWUtil5.PWDebug.ShowException(ex);
			}
		}

		/// <summary>
		/// Fans out under IDtmScanEvents, separate from the IDtmEvents method of the same name.
		/// </summary>
		void Jigfdt.Fdt100.IDtmScanEvents.OnScanResponse(string invokeId, string response)
		{
			try
			{
				clsProjectNode projectNode = null;
				this.TraceCallbackFDTIn("IDtmScanEvents->OnScanResponse", projectNode, "");
				Jigfdt.Fdt100.IFdtContainer fdtContainer = this.m_FdtContainer;
				if (fdtContainer != null)
				{
					((Jigfdt.Fdt100.IDtmScanEvents)fdtContainer).OnScanResponse(invokeId, response);
					this.CallObserverCallback(clsFDTContainer.EnumObserverCallbackInterface.IDtmScanEvents, clsFDTContainer.EnumObserverCallback.IDtmScanEvents_OnScanResponse, "", invokeId, response, null, null);
				}
				this.TraceCallbackFDTOut("IDtmScanEvents->OnScanResponse", projectNode);
			}
			catch (System.Exception ex)
			{
				PWUtil5.PWDebug.ShowException(ex);
			}
		}

		/// <summary>
		/// Unlike most system-tag events, this one does not look up the node, so its trace carries
		/// none. The tag still filters the observers.
		/// </summary>
		void Jigfdt.Fdt100.IDtmSingleDeviceDataAccessEvents.OnDeviceItemListChanged(string systemTag)
		{
			try
			{
				clsProjectNode projectNode = null;
				this.TraceCallbackFDTIn("IDtmSingleDeviceDataAccessEvents->OnDeviceItemListChanged", projectNode, "");
				Jigfdt.Fdt100.IFdtContainer fdtContainer = this.m_FdtContainer;
				if (fdtContainer != null)
				{
					((Jigfdt.Fdt100.IDtmSingleDeviceDataAccessEvents)fdtContainer).OnDeviceItemListChanged(systemTag);
					this.CallObserverCallback(clsFDTContainer.EnumObserverCallbackInterface.IDtmSingleDeviceDataAccessEvents, clsFDTContainer.EnumObserverCallback.IDtmSingleDeviceDataAccessEvents_OnDeviceItemListChanged, systemTag, systemTag, null, null, null);
				}
				this.TraceCallbackFDTOut("IDtmSingleDeviceDataAccessEvents->OnDeviceItemListChanged", projectNode);
			}
			catch (System.Exception ex)
			{
				PWUtil5.PWDebug.ShowException(ex);
			}
		}

		/// <summary>
		/// This is the only response callback that also logs the invoke id and the full response
		/// text, through ShowData with level 0.
		/// </summary>
		void Jigfdt.Fdt100.IDtmSingleDeviceDataAccessEvents.OnItemListResponse(string invokeId, string response)
		{
			try
			{
				clsProjectNode projectNode = null;
				this.TraceCallbackFDTIn("IDtmSingleDeviceDataAccessEvents->OnItemListResponse", projectNode, "");
				PWUtil5.PWDebug.ShowData(0, "INVOKEID=" + invokeId);
				PWUtil5.PWDebug.ShowData(0, "RESPONSE=" + response);
				Jigfdt.Fdt100.IFdtContainer fdtContainer = this.m_FdtContainer;
				if (fdtContainer != null)
				{
					((Jigfdt.Fdt100.IDtmSingleDeviceDataAccessEvents)fdtContainer).OnItemListResponse(invokeId, response);
					this.CallObserverCallback(clsFDTContainer.EnumObserverCallbackInterface.IDtmSingleDeviceDataAccessEvents, clsFDTContainer.EnumObserverCallback.IDtmSingleDeviceDataAccessEvents_OnItemListResponse, "", invokeId, response, null, null);
				}
				this.TraceCallbackFDTOut("IDtmSingleDeviceDataAccessEvents->OnItemListResponse", projectNode);
			}
			catch (System.Exception ex)
			{
				PWUtil5.PWDebug.ShowException(ex);
			}
		}

		/// <summary>
		/// Keyed by invoke id, so every observer implementing IDtmSingleDeviceDataAccessEvents
		/// receives the read response.
		/// </summary>
		void Jigfdt.Fdt100.IDtmSingleDeviceDataAccessEvents.OnReadResponse(string invokeId, string response)
		{
			try
			{
				clsProjectNode projectNode = null;
				this.TraceCallbackFDTIn("IDtmSingleDeviceDataAccessEvents->OnReadResponse", projectNode, "");
				Jigfdt.Fdt100.IFdtContainer fdtContainer = this.m_FdtContainer;
				if (fdtContainer != null)
				{
					((Jigfdt.Fdt100.IDtmSingleDeviceDataAccessEvents)fdtContainer).OnReadResponse(invokeId, response);
					this.CallObserverCallback(clsFDTContainer.EnumObserverCallbackInterface.IDtmSingleDeviceDataAccessEvents, clsFDTContainer.EnumObserverCallback.IDtmSingleDeviceDataAccessEvents_OnReadResponse, "", invokeId, response, null, null);
				}
				this.TraceCallbackFDTOut("IDtmSingleDeviceDataAccessEvents->OnReadResponse", projectNode);
			}
			catch (System.Exception ex)
			{
				PWUtil5.PWDebug.ShowException(ex);
			}
		}

		/// <summary>
		/// Handled the same way as OnReadResponse, for write responses.
		/// </summary>
		void Jigfdt.Fdt100.IDtmSingleDeviceDataAccessEvents.OnWriteResponse(string invokeId, string response)
		{
			try
			{
				clsProjectNode projectNode = null;
				this.TraceCallbackFDTIn("IDtmSingleDeviceDataAccessEvents->OnWriteResponse", projectNode, "");
				Jigfdt.Fdt100.IFdtContainer fdtContainer = this.m_FdtContainer;
				if (fdtContainer != null)
				{
					((Jigfdt.Fdt100.IDtmSingleDeviceDataAccessEvents)fdtContainer).OnWriteResponse(invokeId, response);
					this.CallObserverCallback(clsFDTContainer.EnumObserverCallbackInterface.IDtmSingleDeviceDataAccessEvents, clsFDTContainer.EnumObserverCallback.IDtmSingleDeviceDataAccessEvents_OnWriteResponse, "", invokeId, response, null, null);
				}
				this.TraceCallbackFDTOut("IDtmSingleDeviceDataAccessEvents->OnWriteResponse", projectNode);
			}
			catch (System.Exception ex)
			{
				PWUtil5.PWDebug.ShowException(ex);
			}
		}

		/// <summary>
		/// Looks up the node for the trace, unlike OnDeviceItemListChanged. The tag then filters
		/// the observers.
		/// </summary>
		void Jigfdt.Fdt100.IDtmSingleInstanceDataAccessEvents.OnInstanceItemListChanged(string systemTag)
		{
			try
			{
				clsProjectNode projectNode = null;
				projectNode = this.GetProjectNodeBySystemtag(systemTag);
				this.TraceCallbackFDTIn("IDtmSingleInstanceDataAccessEvents->OnInstanceItemListChanged", projectNode, "");
				Jigfdt.Fdt100.IFdtContainer fdtContainer = this.m_FdtContainer;
				if (fdtContainer != null)
				{
					((Jigfdt.Fdt100.IDtmSingleInstanceDataAccessEvents)fdtContainer).OnInstanceItemListChanged(systemTag);
					this.CallObserverCallback(clsFDTContainer.EnumObserverCallbackInterface.IDtmSingleInstanceDataAccessEvents, clsFDTContainer.EnumObserverCallback.IDtmSingleInstanceDataAccessEvents_OnInstanceItemListChanged, systemTag, systemTag, null, null, null);
				}
				this.TraceCallbackFDTOut("IDtmSingleInstanceDataAccessEvents->OnInstanceItemListChanged", projectNode);
			}
			catch (System.Exception ex)
			{
				PWUtil5.PWDebug.ShowException(ex);
			}
		}

		/// <summary>
		/// Keyed by invoke id, so no node lookup is made. Returns the inner container's answer, or
		/// false. ActiveX requests are never passed to observers.
		/// </summary>
		bool Jigfdt.Fdt100.IFdtActiveX.CloseActiveXControlRequest(string invokeId)
		{
			bool result = false;
			try
			{
				clsProjectNode projectNode = null;
				this.TraceCallbackFDTIn("IFdtActiveX->CloseActiveXControlRequest", projectNode, "");
				Jigfdt.Fdt100.IFdtContainer fdtContainer = this.m_FdtContainer;
				if (fdtContainer != null)
				{
					result = ((Jigfdt.Fdt100.IFdtActiveX)fdtContainer).CloseActiveXControlRequest(invokeId);
				}
				this.TraceCallbackFDTOut("IFdtActiveX->CloseActiveXControlRequest", projectNode);
			}
			catch (System.Exception ex)
			{
				PWUtil5.PWDebug.ShowException(ex);
			}
			return result;
		}

		/// <summary>
		/// The node lookup only feeds the trace. The inner container alone decides whether the
		/// control opens.
		/// </summary>
		bool Jigfdt.Fdt100.IFdtActiveX.OpenActiveXControlRequest(string systemTag, string functionCall)
		{
			bool result = false;
			try
			{
				clsProjectNode projectNode = null;
				projectNode = this.GetProjectNodeBySystemtag(systemTag);
				this.TraceCallbackFDTIn("IFdtActiveX->OpenActiveXControlRequest", projectNode, "");
				Jigfdt.Fdt100.IFdtContainer fdtContainer = this.m_FdtContainer;
				if (fdtContainer != null)
				{
					result = ((Jigfdt.Fdt100.IFdtActiveX)fdtContainer).OpenActiveXControlRequest(systemTag, functionCall);
				}
				this.TraceCallbackFDTOut("IFdtActiveX->OpenActiveXControlRequest", projectNode);
			}
			catch (System.Exception ex)
			{
				PWUtil5.PWDebug.ShowException(ex);
			}
			return result;
		}

		/// <summary>
		/// Keyed by invoke id; no lookup, no observers, and false when no container is set.
		/// </summary>
		bool Jigfdt.Fdt100.IFdtActiveX2.CloseChannelActiveXControlRequest(string invokeId)
		{
			bool result = false;
			try
			{
				clsProjectNode projectNode = null;
				this.TraceCallbackFDTIn("IFdtActiveX2->CloseChannelActiveXControlRequest", projectNode, "");
				Jigfdt.Fdt100.IFdtContainer fdtContainer = this.m_FdtContainer;
				if (fdtContainer != null)
				{
					result = ((Jigfdt.Fdt100.IFdtActiveX2)fdtContainer).CloseChannelActiveXControlRequest(invokeId);
				}
				this.TraceCallbackFDTOut("IFdtActiveX2->CloseChannelActiveXControlRequest", projectNode);
			}
			catch (System.Exception ex)
			{
				PWUtil5.PWDebug.ShowException(ex);
			}
			return result;
		}

		/// <summary>
		/// A channel path is not a system tag, so no lookup is attempted and the trace carries no
		/// node.
		/// </summary>
		bool Jigfdt.Fdt100.IFdtActiveX2.OpenChannelActiveXControlRequest(string channelPath, string functionCall)
		{
			bool result = false;
			try
			{
				clsProjectNode projectNode = null;
				this.TraceCallbackFDTIn("IFdtActiveX2->OpenChannelActiveXControlRequest", projectNode, "");
				Jigfdt.Fdt100.IFdtContainer fdtContainer = this.m_FdtContainer;
				if (fdtContainer != null)
				{
					result = ((Jigfdt.Fdt100.IFdtActiveX2)fdtContainer).OpenChannelActiveXControlRequest(channelPath, functionCall);
				}
				this.TraceCallbackFDTOut("IFdtActiveX2->OpenChannelActiveXControlRequest", projectNode);
			}
			catch (System.Exception ex)
			{
				PWUtil5.PWDebug.ShowException(ex);
			}
			return result;
		}

		/// <summary>
		/// Same flow as OpenActiveXControlRequest, cast to IFdtActiveX2 instead.
		/// </summary>
		bool Jigfdt.Fdt100.IFdtActiveX2.OpenDialogActiveXControlRequest(string systemTag, string functionCall)
		{
			bool result = false;
			try
			{
				clsProjectNode projectNode = null;
				projectNode = this.GetProjectNodeBySystemtag(systemTag);
				this.TraceCallbackFDTIn("IFdtActiveX2->OpenDialogActiveXControlRequest", projectNode, "");
				Jigfdt.Fdt100.IFdtContainer fdtContainer = this.m_FdtContainer;
				if (fdtContainer != null)
				{
					result = ((Jigfdt.Fdt100.IFdtActiveX2)fdtContainer).OpenDialogActiveXControlRequest(systemTag, functionCall);
				}
				this.TraceCallbackFDTOut("IFdtActiveX2->OpenDialogActiveXControlRequest", projectNode);
			}
			catch (System.Exception ex)
			{
				PWUtil5.PWDebug.ShowException(ex);
			}
			return result;
		}

		/// <summary>
		/// Keyed by channel path, so there is no node lookup. Returns false without a container.
		/// </summary>
		bool Jigfdt.Fdt100.IFdtActiveX2.OpenDialogChannelActiveXControlRequest(string channelPath, string functionCall)
		{
			bool result = false;
			try
			{
				clsProjectNode projectNode = null;
				this.TraceCallbackFDTIn("IFdtActiveX2->OpenDialogChannelActiveXControlRequest", projectNode, "");
				Jigfdt.Fdt100.IFdtContainer fdtContainer = this.m_FdtContainer;
				if (fdtContainer != null)
				{
					result = ((Jigfdt.Fdt100.IFdtActiveX2)fdtContainer).OpenDialogChannelActiveXControlRequest(channelPath, functionCall);
				}
				this.TraceCallbackFDTOut("IFdtActiveX2->OpenDialogChannelActiveXControlRequest", projectNode);
			}
			catch (System.Exception ex)
			{
				PWUtil5.PWDebug.ShowException(ex);
			}
			return result;
		}

		/// <summary>
		/// Returns whatever the inner container returns. An empty string stands both for no
		/// container and for a thrown call.
		/// </summary>
		string Jigfdt.Fdt100.IFdtDialog.UserDialog(string systemTag, string userMessage)
		{
			string result = "";
			try
			{
				clsProjectNode projectNode = null;
				projectNode = this.GetProjectNodeBySystemtag(systemTag);
				this.TraceCallbackFDTIn("IFdtDialog->UserDialog", projectNode, "");
				Jigfdt.Fdt100.IFdtContainer fdtContainer = this.m_FdtContainer;
				if (fdtContainer != null)
				{
					result = ((Jigfdt.Fdt100.IFdtDialog)fdtContainer).UserDialog(systemTag, userMessage);
				}
				this.TraceCallbackFDTOut("IFdtDialog->UserDialog", projectNode);
			}
			catch (System.Exception ex)
			{
				PWUtil5.PWDebug.ShowException(ex);
			}
			return result;
		}

		/// <summary>
		/// The device type and channel path are not system tags, so no node is looked up. The
		/// returned string comes from the inner container, or is "" otherwise.
		/// </summary>
		string Jigfdt.Fdt100.IFdtTopology.CreateChild(string deviceType, string channelPath)
		{
			string result = "";
			try
			{
				clsProjectNode projectNode = null;
				this.TraceCallbackFDTIn("IFdtTopology->CreateChild", projectNode, "");
				Jigfdt.Fdt100.IFdtContainer fdtContainer = this.m_FdtContainer;
				if (fdtContainer != null)
				{
					result = ((Jigfdt.Fdt100.IFdtTopology)fdtContainer).CreateChild(deviceType, channelPath);
				}
				this.TraceCallbackFDTOut("IFdtTopology->CreateChild", projectNode);
			}
			catch (System.Exception ex)
			{
				PWUtil5.PWDebug.ShowException(ex);
			}
			return result;
		}

		/// <summary>
		/// The lookup uses the child's system tag and only feeds the trace. The inner container
		/// decides the result.
		/// </summary>
		bool Jigfdt.Fdt100.IFdtTopology.DeleteChild(string systemTag, string channelPath)
		{
			bool result = false;
			try
			{
				clsProjectNode projectNode = null;
				projectNode = this.GetProjectNodeBySystemtag(systemTag);
				this.TraceCallbackFDTIn("IFdtTopology->DeleteChild", projectNode, "");
				Jigfdt.Fdt100.IFdtContainer fdtContainer = this.m_FdtContainer;
				if (fdtContainer != null)
				{
					result = ((Jigfdt.Fdt100.IFdtTopology)fdtContainer).DeleteChild(systemTag, channelPath);
				}
				this.TraceCallbackFDTOut("IFdtTopology->DeleteChild", projectNode);
			}
			catch (System.Exception ex)
			{
				PWUtil5.PWDebug.ShowException(ex);
			}
			return result;
		}

		/// <summary>
		/// This method and GetDtmForSystemTag are the only ones that append their arguments to the
		/// entry trace, formatted as " (tag, path)"; a null argument shows as empty.
		/// </summary>
		string Jigfdt.Fdt100.IFdtTopology.GetChildNodes(string systemTag, string channelPath)
		{
			string result = "";
			try
			{
				clsProjectNode projectNode = null;
				projectNode = this.GetProjectNodeBySystemtag(systemTag);
				this.TraceCallbackFDTIn("IFdtTopology->GetChildNodes", projectNode, " (" + clsFDTContainer.ToString(systemTag) + ", " + clsFDTContainer.ToString(channelPath) + ")");
				Jigfdt.Fdt100.IFdtContainer fdtContainer = this.m_FdtContainer;
				if (fdtContainer != null)
				{
					result = ((Jigfdt.Fdt100.IFdtTopology)fdtContainer).GetChildNodes(systemTag, channelPath);
				}
				this.TraceCallbackFDTOut("IFdtTopology->GetChildNodes", projectNode);
			}
			catch (System.Exception ex)
			{
				PWUtil5.PWDebug.ShowException(ex);
			}
			return result;
		}

		/// <summary>
		/// Returns null when no container is set, when the call throws, or when the inner container
		/// itself returns null. Callers must handle all three the same way.
		/// </summary>
		Jigfdt.Fdt100.IDtm Jigfdt.Fdt100.IFdtTopology.GetDtmForSystemTag(string systemTag)
		{
			Jigfdt.Fdt100.IDtm result = null;
			try
			{
				clsProjectNode projectNode = null;
				projectNode = this.GetProjectNodeBySystemtag(systemTag);
				this.TraceCallbackFDTIn("IFdtTopology->GetDtmForSystemTag", projectNode, " (" + clsFDTContainer.ToString(systemTag) + ")");
				Jigfdt.Fdt100.IFdtContainer fdtContainer = this.m_FdtContainer;
				if (fdtContainer != null)
				{
					result = ((Jigfdt.Fdt100.IFdtTopology)fdtContainer).GetDtmForSystemTag(systemTag);
				}
				this.TraceCallbackFDTOut("IFdtTopology->GetDtmForSystemTag", projectNode);
			}
			catch (System.Exception ex)
			{
				PWUtil5.PWDebug.ShowException(ex);
			}
			return result;
		}

		/// <summary>
		/// This call has no system tag, so there is no lookup. Returns "" when no container is set.
		/// </summary>
		string Jigfdt.Fdt100.IFdtTopology.GetDtmInfoList()
		{
			string result = "";
			try
			{
				clsProjectNode projectNode = null;
				this.TraceCallbackFDTIn("IFdtTopology->GetDtmInfoList", projectNode, "");
				Jigfdt.Fdt100.IFdtContainer fdtContainer = this.m_FdtContainer;
				if (fdtContainer != null)
				{
					result = ((Jigfdt.Fdt100.IFdtTopology)fdtContainer).GetDtmInfoList();
				}
				this.TraceCallbackFDTOut("IFdtTopology->GetDtmInfoList", projectNode);
			}
			catch (System.Exception ex)
			{
				PWUtil5.PWDebug.ShowException(ex);
			}
			return result;
		}

		/// <summary>
		/// Answered here from the project tree; m_FdtContainer is never consulted. The lookup runs
		/// before the try, and GetProjectNodeBySystemtag catches its own exceptions. result stays
		/// "" only if building the string throws.
		/// </summary>
		string Jigfdt.Fdt100.IFdtTopology.GetParentNodes(string systemTag)
		{
			string result = "";
			clsProjectNode projectNode = null;
			projectNode = this.GetProjectNodeBySystemtag(systemTag);
			try
			{
				this.TraceCallbackFDTIn("IFdtTopology->GetParentNodes", projectNode, "");
				string parentTag = null;
				// An unknown system tag falls back to the PWDO's current creation parent. This
				// covers a node being created that is not yet in the project. If no PWDO is set,
				// parentTag stays null.
				if (projectNode == null)
				{
					if (this.m_PWDO != null)
					{
						parentTag = this.m_PWDO.CurrentCreationParent;
					}
				}
				else
				{
					// The path climbs two levels: the node's first parent, then that parent's
					// first parent. Its Id is reported as the primary parent. With fewer than two
					// levels above the node, parentTag stays empty and the XML carries an empty
					// DtmParentList.
					System.Collections.ObjectModel.ReadOnlyCollection<PWID.Interfaces.IPACTwareProjectNode> parents=((PWID.Interfaces.IPACTwareProjectNode)projectNode).Parents;
					parentTag = "";
					if (parents != null && parents.Count > 0)
					{
						System.Collections.ObjectModel.ReadOnlyCollection<PWID.Interfaces.IPACTwareProjectNode> grandparents=parents[0].Parents;
						if (grandparents != null && grandparents.Count > 0)
						{
							parentTag = grandparents[0].Id;
						}
					}
				}
				// A null parentTag gives the bare FDT element with no DtmParentList. An empty parentTag
				// gives the full document with an empty list. Only a non-empty parentTag adds a
				// DtmPrimaryParentSystemTag entry.
				if (parentTag == null)
				{
					result = "<FDT xmlns=\"x-schema:DTMSystemTagListSchema.xml\"/>";
				}
				else
				{
					result = "<?xml version=\"1.0\"?>\n<FDT xmlns=\"x-schema:DTMSystemTagListSchema.xml\">\n  <DtmParentList>\n";
					if (parentTag != "")
					{
						// Example: a parentTag of "Bus1" adds the line with systemTag = "Bus1".
						// The tag is inserted as given through the placeholder replace.
						result += "    <DtmPrimaryParentSystemTag systemTag = \"$(SYSTEMTAG)\"/>\n".Replace("$(SYSTEMTAG)", parentTag);
					}
					result += "  </DtmParentList>\n</FDT>";
				}
				this.TraceCallbackFDTOut("IFdtTopology->GetParentNodes", projectNode);
			}
			catch (System.Exception ex)
			{
				PWUtil5.PWDebug.ShowException(ex);
			}
			return result;
		}

		/// <summary>
		/// The node lookup only feeds the trace. The move itself, and its bool result, come from
		/// the inner container.
		/// </summary>
		bool Jigfdt.Fdt100.IFdtTopology.MoveChild(string systemTag, string destinationchannelPath)
		{
			bool result = false;
			try
			{
				clsProjectNode projectNode = null;
				projectNode = this.GetProjectNodeBySystemtag(systemTag);
				this.TraceCallbackFDTIn("IFdtTopology->MoveChild", projectNode, "");
				Jigfdt.Fdt100.IFdtContainer fdtContainer = this.m_FdtContainer;
				if (fdtContainer != null)
				{
					result = ((Jigfdt.Fdt100.IFdtTopology)fdtContainer).MoveChild(systemTag, destinationchannelPath);
				}
				this.TraceCallbackFDTOut("IFdtTopology->MoveChild", projectNode);
			}
			catch (System.Exception ex)
			{
				PWUtil5.PWDebug.ShowException(ex);
			}
			return result;
		}

		/// <summary>
		/// Returns the inner container's answer, or false when it is missing or throws.
		/// </summary>
		bool Jigfdt.Fdt100.IFdtTopology.ReleaseDtmForSystemTag(string systemTag)
		{
			bool result = false;
			try
			{
				clsProjectNode projectNode = null;
				projectNode = this.GetProjectNodeBySystemtag(systemTag);
				this.TraceCallbackFDTIn("IFdtTopology->ReleaseDtmForSystemTag", projectNode, "");
				Jigfdt.Fdt100.IFdtContainer fdtContainer = this.m_FdtContainer;
				if (fdtContainer != null)
				{
					result = ((Jigfdt.Fdt100.IFdtTopology)fdtContainer).ReleaseDtmForSystemTag(systemTag);
				}
				this.TraceCallbackFDTOut("IFdtTopology->ReleaseDtmForSystemTag", projectNode);
			}
			catch (System.Exception ex)
			{
				PWUtil5.PWDebug.ShowException(ex);
			}
			return result;
		}

		/// <summary>
		/// Forwards the same way as the IFdtTopology version, but the cast targets IFdtBtmTopology,
		/// so the inner container must implement that interface as well.
		/// </summary>
		string Jigfdt.Fdt100.IFdtBtmTopology.CreateChild(string deviceType, string channelPath)
		{
			string result = "";
			try
			{
				clsProjectNode projectNode = null;
				this.TraceCallbackFDTIn("IFdtBtmTopology->CreateChild", projectNode, "");
				Jigfdt.Fdt100.IFdtContainer fdtContainer = this.m_FdtContainer;
				if (fdtContainer != null)
				{
					result = ((Jigfdt.Fdt100.IFdtBtmTopology)fdtContainer).CreateChild(deviceType, channelPath);
				}
				this.TraceCallbackFDTOut("IFdtBtmTopology->CreateChild", projectNode);
			}
			catch (System.Exception ex)
			{
				PWUtil5.PWDebug.ShowException(ex);
			}
			return result;
		}

		/// <summary>
		/// Same flow as IFdtTopology.DeleteChild, cast to IFdtBtmTopology.
		/// </summary>
		bool Jigfdt.Fdt100.IFdtBtmTopology.DeleteChild(string systemTag, string channelPath)
		{
			bool result = false;
			try
			{
				clsProjectNode projectNode = null;
				projectNode = this.GetProjectNodeBySystemtag(systemTag);
				this.TraceCallbackFDTIn("IFdtBtmTopology->DeleteChild", projectNode, "");
				Jigfdt.Fdt100.IFdtContainer fdtContainer = this.m_FdtContainer;
				if (fdtContainer != null)
				{
					result = ((Jigfdt.Fdt100.IFdtBtmTopology)fdtContainer).DeleteChild(systemTag, channelPath);
				}
				this.TraceCallbackFDTOut("IFdtBtmTopology->DeleteChild", projectNode);
			}
			catch (System.Exception ex)
			{
				PWUtil5.PWDebug.ShowException(ex);
			}
			return result;
		}

		/// <summary>
		/// Unlike the IFdtTopology version, its arguments are not appended to the entry trace.
		/// </summary>
		string Jigfdt.Fdt100.IFdtBtmTopology.GetChildNodes(string systemTag, string channelPath)
		{
			string result = "";
			try
			{
				clsProjectNode projectNode = null;
				projectNode = this.GetProjectNodeBySystemtag(systemTag);
				this.TraceCallbackFDTIn("IFdtBtmTopology->GetChildNodes", projectNode, "");
				Jigfdt.Fdt100.IFdtContainer fdtContainer = this.m_FdtContainer;
				if (fdtContainer != null)
				{
					result = ((Jigfdt.Fdt100.IFdtBtmTopology)fdtContainer).GetChildNodes(systemTag, channelPath);
				}
				this.TraceCallbackFDTOut("IFdtBtmTopology->GetChildNodes", projectNode);
			}
			catch (System.Exception ex)
			{
				PWUtil5.PWDebug.ShowException(ex);
			}
			return result;
		}

		/// <summary>
		/// Its trace text reads GetDtmForSystemTag under IFdtBtmTopology. Returns null when no
		/// container is set or the call throws.
		/// </summary>
		Jigfdt.Fdt100.IBtm Jigfdt.Fdt100.IFdtBtmTopology.GetBtmForSystemTag(string systemTag)
		{
			Jigfdt.Fdt100.IBtm result = null;
			try
			{
				clsProjectNode projectNode = null;
				projectNode = this.GetProjectNodeBySystemtag(systemTag);
				this.TraceCallbackFDTIn("IFdtBtmTopology->GetDtmForSystemTag", projectNode, "");
				Jigfdt.Fdt100.IFdtContainer fdtContainer = this.m_FdtContainer;
				if (fdtContainer != null)
				{
					result = ((Jigfdt.Fdt100.IFdtBtmTopology)fdtContainer).GetBtmForSystemTag(systemTag);
				}
				this.TraceCallbackFDTOut("IFdtBtmTopology->GetDtmForSystemTag", projectNode);
			}
			catch (System.Exception ex)
			{
				PWUtil5.PWDebug.ShowException(ex);
			}
			return result;
		}

		/// <summary>
		/// Its trace text reads GetDtmInfoList under IFdtBtmTopology. Returns "" without a
		/// container.
		/// </summary>
		string Jigfdt.Fdt100.IFdtBtmTopology.GetBtmInfoList()
		{
			string result = "";
			try
			{
				clsProjectNode projectNode = null;
				this.TraceCallbackFDTIn("IFdtBtmTopology->GetDtmInfoList", projectNode, "");
				Jigfdt.Fdt100.IFdtContainer fdtContainer = this.m_FdtContainer;
				if (fdtContainer != null)
				{
					result = ((Jigfdt.Fdt100.IFdtBtmTopology)fdtContainer).GetBtmInfoList();
				}
				this.TraceCallbackFDTOut("IFdtBtmTopology->GetDtmInfoList", projectNode);
			}
			catch (System.Exception ex)
			{
				PWUtil5.PWDebug.ShowException(ex);
			}
			return result;
		}

		/// <summary>
		/// Unlike IFdtTopology.GetParentNodes, this forwards to the inner container and builds no
		/// XML itself.
		/// </summary>
		string Jigfdt.Fdt100.IFdtBtmTopology.GetParentNodes(string systemTag)
		{
			string result = "";
			try
			{
				clsProjectNode projectNode = null;
				projectNode = this.GetProjectNodeBySystemtag(systemTag);
				this.TraceCallbackFDTIn("IFdtBtmTopology->GetParentNodes", projectNode, "");
				Jigfdt.Fdt100.IFdtContainer fdtContainer = this.m_FdtContainer;
				if (fdtContainer != null)
				{
					result = ((Jigfdt.Fdt100.IFdtBtmTopology)fdtContainer).GetParentNodes(systemTag);
				}
				this.TraceCallbackFDTOut("IFdtBtmTopology->GetParentNodes", projectNode);
			}
			catch (System.Exception ex)
			{
				PWUtil5.PWDebug.ShowException(ex);
			}
			return result;
		}

		/// <summary>
		/// The node lookup only feeds the trace; the inner container decides the result.
		/// </summary>
		bool Jigfdt.Fdt100.IFdtBtmTopology.MoveChild(string systemTag, string destinationchannelPath)
		{
			bool result = false;
			try
			{
				clsProjectNode projectNode = null;
				projectNode = this.GetProjectNodeBySystemtag(systemTag);
				this.TraceCallbackFDTIn("IFdtBtmTopology->MoveChild", projectNode, "");
				Jigfdt.Fdt100.IFdtContainer fdtContainer = this.m_FdtContainer;
				if (fdtContainer != null)
				{
					result = ((Jigfdt.Fdt100.IFdtBtmTopology)fdtContainer).MoveChild(systemTag, destinationchannelPath);
				}
				this.TraceCallbackFDTOut("IFdtBtmTopology->MoveChild", projectNode);
			}
			catch (System.Exception ex)
			{
				PWUtil5.PWDebug.ShowException(ex);
			}
			return result;
		}

		/// <summary>
		/// Its trace text reads ReleaseDtmForSystemTag. Returns false without a container.
		/// </summary>
		bool Jigfdt.Fdt100.IFdtBtmTopology.ReleaseBtmForSystemTag(string systemTag)
		{
			bool result = false;
			try
			{
				clsProjectNode projectNode = null;
				projectNode = this.GetProjectNodeBySystemtag(systemTag);
				this.TraceCallbackFDTIn("IFdtBtmTopology->ReleaseDtmForSystemTag", projectNode, "");
				Jigfdt.Fdt100.IFdtContainer fdtContainer = this.m_FdtContainer;
				if (fdtContainer != null)
				{
					result = ((Jigfdt.Fdt100.IFdtBtmTopology)fdtContainer).ReleaseBtmForSystemTag(systemTag);
				}
				this.TraceCallbackFDTOut("IFdtBtmTopology->ReleaseDtmForSystemTag", projectNode);
			}
			catch (System.Exception ex)
			{
				PWUtil5.PWDebug.ShowException(ex);
			}
			return result;
		}

		/// <summary>
		/// logEntry is passed on unchanged and reaches the observers for this tag as their second
		/// argument.
		/// </summary>
		void Jigfdt.Fdt100.IDtmAuditTrailEvents.OnAuditTrailEvent(string systemTag, string logEntry)
		{
			try
			{
				clsProjectNode projectNode = null;
				projectNode = this.GetProjectNodeBySystemtag(systemTag);
				this.TraceCallbackFDTIn("IDtmAuditTrailEvents->OnAuditTrailEvent", projectNode, "");
				Jigfdt.Fdt100.IFdtContainer fdtContainer = this.m_FdtContainer;
				if (fdtContainer != null)
				{
					((Jigfdt.Fdt100.IDtmAuditTrailEvents)fdtContainer).OnAuditTrailEvent(systemTag, logEntry);
					this.CallObserverCallback(clsFDTContainer.EnumObserverCallbackInterface.IDtmAuditTrailEvents, clsFDTContainer.EnumObserverCallback.IDtmAuditTrailEvents_OnAuditTrailEvent, systemTag, systemTag, logEntry, null, null);
				}
				this.TraceCallbackFDTOut("IDtmAuditTrailEvents->OnAuditTrailEvent", projectNode);
			}
			catch (System.Exception ex)
			{
				PWUtil5.PWDebug.ShowException(ex);
			}
		}

		/// <summary>
		/// Returns the inner container's bool. Observers are notified afterwards, whatever that
		/// answer was.
		/// </summary>
		bool Jigfdt.Fdt100.IDtmAuditTrailEvents.OnEndTransaction(string systemTag)
		{
			bool result = false;
			try
			{
				clsProjectNode projectNode = null;
				projectNode = this.GetProjectNodeBySystemtag(systemTag);
				this.TraceCallbackFDTIn("IDtmAuditTrailEvents->OnEndTransaction", projectNode, "");
				Jigfdt.Fdt100.IFdtContainer fdtContainer = this.m_FdtContainer;
				if (fdtContainer != null)
				{
					result = ((Jigfdt.Fdt100.IDtmAuditTrailEvents)fdtContainer).OnEndTransaction(systemTag);
					this.CallObserverCallback(clsFDTContainer.EnumObserverCallbackInterface.IDtmAuditTrailEvents, clsFDTContainer.EnumObserverCallback.IDtmAuditTrailEvents_OnEndTransaction, systemTag, systemTag, null, null, null);
				}
				this.TraceCallbackFDTOut("IDtmAuditTrailEvents->OnEndTransaction", projectNode);
			}
			catch (System.Exception ex)
			{
				PWUtil5.PWDebug.ShowException(ex);
			}
			return result;
		}

		/// <summary>
		/// Same flow as OnEndTransaction: the inner answer is returned, and observers for the tag
		/// are told afterwards.
		/// </summary>
		bool Jigfdt.Fdt100.IDtmAuditTrailEvents.OnStartTransaction(string systemTag)
		{
			bool result = false;
			try
			{
				clsProjectNode projectNode = null;
				projectNode = this.GetProjectNodeBySystemtag(systemTag);
				this.TraceCallbackFDTIn("IDtmAuditTrailEvents->OnStartTransaction", projectNode, "");
				Jigfdt.Fdt100.IFdtContainer fdtContainer = this.m_FdtContainer;
				if (fdtContainer != null)
				{
					result = ((Jigfdt.Fdt100.IDtmAuditTrailEvents)fdtContainer).OnStartTransaction(systemTag);
					this.CallObserverCallback(clsFDTContainer.EnumObserverCallbackInterface.IDtmAuditTrailEvents, clsFDTContainer.EnumObserverCallback.IDtmAuditTrailEvents_OnStartTransaction, systemTag, systemTag, null, null, null);
				}
				this.TraceCallbackFDTOut("IDtmAuditTrailEvents->OnStartTransaction", projectNode);
			}
			catch (System.Exception ex)
			{
				PWUtil5.PWDebug.ShowException(ex);
			}
			return result;
		}

		/// <summary>
		/// The path comes from the inner container, or is "" when none is set or the call throws.
		/// </summary>
		string Jigfdt.Fdt100.IFdtBulkData.GetInstanceRelatedPath(string systemTag)
		{
			string result = "";
			try
			{
				clsProjectNode projectNode = null;
				projectNode = this.GetProjectNodeBySystemtag(systemTag);
				this.TraceCallbackFDTIn("IFdtBulkData->GetInstanceRelatedPath", projectNode, "");
				Jigfdt.Fdt100.IFdtContainer fdtContainer = this.m_FdtContainer;
				if (fdtContainer != null)
				{
					result = ((Jigfdt.Fdt100.IFdtBulkData)fdtContainer).GetInstanceRelatedPath(systemTag);
				}
				this.TraceCallbackFDTOut("IFdtBulkData->GetInstanceRelatedPath", projectNode);
			}
			catch (System.Exception ex)
			{
				PWUtil5.PWDebug.ShowException(ex);
			}
			return result;
		}

		/// <summary>
		/// Same flow as GetInstanceRelatedPath; the node lookup only feeds the trace.
		/// </summary>
		string Jigfdt.Fdt100.IFdtBulkData.GetProjectRelatedPath(string systemTag)
		{
			string result = "";
			try
			{
				clsProjectNode projectNode = null;
				projectNode = this.GetProjectNodeBySystemtag(systemTag);
				this.TraceCallbackFDTIn("IFdtBulkData->GetProjectRelatedPath", projectNode, "");
				Jigfdt.Fdt100.IFdtContainer fdtContainer = this.m_FdtContainer;
				if (fdtContainer != null)
				{
					result = ((Jigfdt.Fdt100.IFdtBulkData)fdtContainer).GetProjectRelatedPath(systemTag);
				}
				this.TraceCallbackFDTOut("IFdtBulkData->GetProjectRelatedPath", projectNode);
			}
			catch (System.Exception ex)
			{
				PWUtil5.PWDebug.ShowException(ex);
			}
			return result;
		}
	}
}
