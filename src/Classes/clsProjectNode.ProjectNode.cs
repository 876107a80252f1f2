/*
 * Implements the project-node operations of a device node, most of them in one asynchronous
 * pattern. A Begin method packs its arguments and a new AsyncResult into an action parameter.
 * AsyncResultFactory.StartAction hands that parameter to a private Action worker as a
 * WaitCallback. The worker does its work inside try/catch, raises the matching event and then
 * completes the AsyncResult, and the End method unwraps the value or the exception through
 * AsyncResultFactory. Device work goes through a proxy wrapper from GetProxyWrapper that is
 * disposed after each use, event subscriptions and the object-pointer count are guarded by locking
 * on the node, and persistent data by locking its collection.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Jigfdt.Fdt100;
using PWDebug = PWUtil5.PWDebug;
using PWID.Exceptions;
using PWID.Enumerations;
using PWID.Interfaces;
using PWID.Intern.Interfaces;
using PWUtil5;
using PWDO_FDT.Interfaces;
using OEMFDTContainer.Runtime;
using PWID;
using PWID.EventArgs;

namespace PWDO_FDT.Classes
{
	public partial class clsProjectNode : PWUtil5.clsPWBase, IPACTwareProjectNode2, IPACTwareProjectNode, IPACTwareDescriptor, IPACTwareNodePersistentData, IPACTwareProjectNodeDiagnosis2, IPACTwareProjectNodeDiagnosis, IPACTwareProjectNodeDiagnosisInt, IPACTwareProjectNodeInt, IPACTwareControlInformation, IPACTwareControlInformation1, IPropertySupport
	{
		#region IPACTwareProjectNode
		/// <summary>
		/// Worker for BeginGetPrintStream. It fetches a device report and turns it into a print
		/// document, raises GetPrintStreamEvent, and completes the AsyncResult with either the
		/// document text or the caught exception.
		/// </summary>
		private void ActionGetPrintStream(object state)
		{
			try
			{
				PWDebug.TraceIn();
				// Holds any failure from the inner block so that both the event and the
				// AsyncResult can report it after the work has ended.
				Exception ex = null;

				ActionParameterResult2<PWID.Enumerations.PACTwareEnumUserinterfaceType, string> param = (ActionParameterResult2<PWID.Enumerations.PACTwareEnumUserinterfaceType, string>)state;
				AsyncResult<string> result = (AsyncResult<string>)param.AsyncResult;
				// Stays empty unless a report was actually produced. An unsupported type, a
				// missing prefix or no report therefore completes with an empty string and no
				// exception.
				string printdocument = "";

				try
				{
					string documentationXML = ""; 
					// Only the XML user-interface type is handled; any other type falls through
					// and leaves the document empty.
					if (param.Result1 == PWID.Enumerations.PACTwareEnumUserinterfaceType.XML)
					{
						string reportid = param.Result2;
						// The type info must carry the "REPORTID=" prefix to be treated as a
						// report request, so for example "REPORTID=5" qualifies and "5" alone does
						// not.
						if (reportid.StartsWith("REPORTID=") == true)
						{
							// reportid is passed by ref together with the prefix marker, and what
							// it holds afterwards is used as the report id. An empty remainder, as
							// in "REPORTID=", produces no report.
							clsStringUtil.NextString(ref reportid, "REPORTID=");
							if (reportid != "")
							{
								// The using block disposes the wrapper on every path, including
								// when GetDocumentation, GetReport or the file calls throw.
								using (clsCCProxyWrapper proxywrapper = GetProxyWrapper())
								{
									IDTMProxy dtmProxy = proxywrapper.GetProxy();
									if (dtmProxy != null)
									{
										// An FDT 1.x proxy is asked for documentation through an
										// XML function call on its DTM. Every other proxy goes
										// through the report-file path in the else branch.
										if (dtmProxy is IFDT12xDTMProxy)
										{
											OEMFDTContainer.Runtime.IFDT12xDTMProxy dtmProxyFDT1 = (OEMFDTContainer.Runtime.IFDT12xDTMProxy)dtmProxy;
											IDtmDocumentation documentationFDT1x = dtmProxyFDT1.FDTDTM as IDtmDocumentation;
											if (documentationFDT1x != null)
											{
												// Builds the request document. For id 5 the body
												// becomes <FDTFunctionCall func:functionId="5"/>
												// inside an <FDT> element that carries these schema
												// namespaces.
												string versionX = "<?xml version=\"1.0\"?>\n";
												string attributesX = " xmlns=\"x-schema:DTMFunctionCallSchema.xml\" xmlns:func=\"x-schema:DTMFunctionsSchema.xml\" xmlns:appId=\"x-schema:FDTApplicationIdSchema.xml\" xmlns:ops=\"x-schema:FDTOperationPhaseSchema.xml\" ";
												string xml = versionX +
																"<FDT" + attributesX + ">\n" +
																"  <FDTFunctionCall func:functionId=\"" + reportid + "\"/>\n" +
																"</FDT>";

												// Returns the documentation as XML; only a non-empty
												// reply is handed on to the transformer.
												documentationXML = documentationFDT1x.GetDocumentation(xml);
												if (string.IsNullOrEmpty(documentationXML) == false)
												{
													// The node's XmlTransformer turns the DTM
													// documentation XML into the print document text.
													printdocument = m_PWDOInt.XmlTransformer.TransformPrintDoc(this, documentationXML);
												}
											}
										}
										else
										{
											//IDTMProxy contains IProxyBase therefore a cast is needed to proceed correctly
											documentationXML = ((IProxyBaseFunctions)dtmProxy).GetReport(Convert.ToInt32(reportid), new Uri(System.IO.Path.GetTempPath()));
											// GetReport is asked to write report number
											// Convert.ToInt32(reportid) into the temp directory
											// and returns a file name, or an empty string when no
											// file was written. A non-numeric id such as "abc"
											// throws FormatException, which ends up as the
											// reported exception.
											if (documentationXML != "")
											{
												// The returned name is relative, so it is joined
												// with the same temp path that was passed to
												// GetReport before the file is read.
												documentationXML = System.IO.Path.Combine(System.IO.Path.GetTempPath(), documentationXML);
												printdocument = System.IO.File.ReadAllText(documentationXML);
												// The temp file is deleted only after its whole text
												// has been read into printdocument; if the read
												// throws, the delete is skipped.
												System.IO.File.Delete(documentationXML);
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
					// Any failure in the proxy, transform or file steps is reported instead of
					// thrown, so the caller always receives a completion.
					ex = e;
				}

				// Copying the delegate to a local first means an unsubscribe on another thread
				// between the null check and the call cannot leave a null delegate to invoke.
				EventHandler<PACTwareEventActionPrintStreamArgs> theEvent = m_GetPrintStreamEvent;
				if (theEvent != null)
				{
					// The success flag in the event is true only when a non-empty print document
					// was produced.
					theEvent(this, new PACTwareEventActionPrintStreamArgs(param.InvokeId, string.IsNullOrEmpty(printdocument) == false, ex, printdocument));
				}

				// A caught exception completes the AsyncResult as failed, so EndGetPrintStream
				// receives that exception through AsyncResultFactory.
				if (ex != null)
				{
					result.SetAsCompleted(ex, false);
				}
				else
				{
					result.SetAsCompleted(printdocument, false);
				}

				PWDebug.TraceOut();
			}
			catch (Exception e)
			{
				// This catches failures outside the inner block, such as a wrong state type or a
				// throwing event handler, and only shows them. In that case the AsyncResult may
				// never be completed.
				PWDebug.ShowException(e);
			}
		}

		/// <summary>
		/// Packs the type and type info as Result1 and Result2 for ActionGetPrintStream and returns
		/// the IAsyncResult that EndGetPrintStream later consumes.
		/// </summary>
		IAsyncResult PWID.Interfaces.IPACTwareProjectNode.BeginGetPrintStream(string invokeid, PWID.Enumerations.PACTwareEnumUserinterfaceType type, string typinfo, AsyncCallback callback, object state)
		{
			ActionParameterResult2<PWID.Enumerations.PACTwareEnumUserinterfaceType, string> par = new ActionParameterResult2<PWID.Enumerations.PACTwareEnumUserinterfaceType, string>(new PWUtil5.AsyncResult<string>(callback, state), invokeid, type, typinfo);
			return AsyncResultFactory.StartAction(par, new System.Threading.WaitCallback(ActionGetPrintStream));
		}

		/// <summary>
		/// Returns the print document string or surfaces the worker's exception.
		/// </summary>
		string PWID.Interfaces.IPACTwareProjectNode.EndGetPrintStream(IAsyncResult asyncResult)
		{
			return AsyncResultFactory.EndActionString(asyncResult);
		}

		/// <summary>
		/// implements PWID.Interfaces.IPACTwareProjectNode.GetPrintStreamEvent
		/// </summary>
		event EventHandler<PACTwareEventActionPrintStreamArgs> PWID.Interfaces.IPACTwareProjectNode.GetPrintStreamEvent
		{
			add
			{
				// Every event accessor in this class locks on the node itself, so adding and
				// removing handlers from different threads cannot lose a subscription.
				lock (this)
				{
					m_GetPrintStreamEvent += value;
				}
			}
			remove
			{
				lock (this)
				{
					m_GetPrintStreamEvent -= value;
				}
			}
		}

		// implements PWID.Interfaces.IPACTwareProjectNode.Icon
		Icon PWID.Interfaces.IPACTwareProjectNode.Icon
		{
			// Prefers the node's own icon, falls back to the catalogue node's icon, and returns
			// null when neither is set.
			get
			{
				Icon icon = null;
				
				//PW2 
				if (m_Icon != null)
				{
					icon = m_Icon;
				}
				else if (m_CatalogueNode != null)
				{
					icon = m_CatalogueNode.Icon; 
				}

				return icon;			
			}
		}

		/// <summary>
		/// implements PWID.Interfaces.IPACTwareProjectNode.IconEvent
		/// </summary>
		event EventHandler<PACTwareEventBaseArgs> PWID.Interfaces.IPACTwareProjectNode.IconEvent
		{
			add
			{
				lock (this)
				{
					m_IconEvent += value;
				}				
			}
			remove
			{
				lock (this)
				{
					m_IconEvent -= value;
				}
			}
		}

		/// <summary>
		/// implements PWID.Interfaces.IPACTwareProjectNode.Loaded
		/// </summary>
		bool PWID.Interfaces.IPACTwareProjectNode.Loaded
		{
			get
			{
				// This node always reports itself as loaded.
				return true;
			}
		}

		/// <summary>
		/// implements PWID.Interfaces.IPACTwareProjectNode.LoadedEvent
		/// </summary>
		event EventHandler<PACTwareEventBaseArgs> PWID.Interfaces.IPACTwareProjectNode.LoadedEvent
		{
			add
			{
				lock (this)
				{
					m_LoadedEvent += value;
				}
			}
			remove
			{
				lock (this)
				{
					m_LoadedEvent -= value;
				}
			}
		}

		/// <summary>
		/// implements PWID.Interfaces.IPACTwareProjectNode.LoadException
		/// </summary>
		public System.Exception LoadException
		{
			get
			{
				// Returns the stored load exception, which is null when no load failure has been
				// recorded.
				return this.m_LoadException;
			}
		}

		/// <summary>
		/// implements PWID.Interfaces.IPACTwareProjectNode.NodeTyp
		/// </summary>
		PACTwareEnumProjectNodeTyp PWID.Interfaces.IPACTwareProjectNode.NodeTyp
		{
			get
			{
				// Every node of this class reports the ASSET type.
				return PACTwareEnumProjectNodeTyp.ASSET;
			}
		}

		/// <summary>
		/// implements PWID.Interfaces.IPACTwareProjectNode.OnlineState
		/// </summary>
		PACTwareEnumNodeOnlineState PWID.Interfaces.IPACTwareProjectNode.OnlineState
		{
			get
			{
				return m_OnlineState;
			}
		}

		/// <summary>
		/// implements PWID.Interfaces.IPACTwareProjectNode.OnlineStateEvent
		/// </summary>
		event EventHandler<PACTwareEventBaseArgs> PWID.Interfaces.IPACTwareProjectNode.OnlineStateEvent
		{
			add
			{
				lock (this)
				{
					m_OnlineStateEvent += value;
				}
			}
			remove
			{
				lock (this)
				{
					m_OnlineStateEvent -= value;
				}
			}
		}

		// PW2 PARENTS
		/// <summary>
		/// implements PWID.Interfaces.IPACTwareProjectNode.Parents
		/// </summary>
		System.Collections.ObjectModel.ReadOnlyCollection<PWID.Interfaces.IPACTwareProjectNode> PWID.Interfaces.IPACTwareProjectNode.Parents
		{
			get
			{
				// Returns a read-only snapshot of the parents, which is empty when no parent
				// collection exists.
				System.Collections.Generic.List<PWID.Interfaces.IPACTwareProjectNode> parents = null;

				if (m_ParentCol != null)
				{
					// Copying into a new list means later changes to m_ParentCol do not show
					// through the returned collection, and callers cannot change it.
					parents = new System.Collections.Generic.List<PWID.Interfaces.IPACTwareProjectNode>(m_ParentCol);
				}
				else
				{
					parents = new System.Collections.Generic.List<PWID.Interfaces.IPACTwareProjectNode>();
				}

				return parents.AsReadOnly();
			}
		}
		
		/// <summary>
		/// implements PWID.Interfaces.IPACTwareProjectNode.ProjectNodeState
		/// </summary>
		PACTwareEnumProjectNodeState PWID.Interfaces.IPACTwareProjectNode.ProjectNodeState
		{
			get
			{
				// The project-node state is always reported as UNDEFINED.
				return PACTwareEnumProjectNodeState.UNDEFINED;
			}
		}

		/// <summary>
		/// implements PWID.Interfaces.IPACTwareProjectNode.ProjectNodeStateEvent
		/// </summary>
		event EventHandler<PACTwareEventBaseArgs> PWID.Interfaces.IPACTwareProjectNode.ProjectNodeStateEvent
		{
			add
			{
				lock (this)
				{
					m_ProjectNodeStateEvent += value;
				}
			}
			remove
			{
				lock (this)
				{
					m_ProjectNodeStateEvent -= value;
				}
			}
		}

		// PW2 OLD call
		private void ActionReleaseObjectPointer(object state)
		{
			try
			{
				// Worker for BeginReleaseObjectPointer. It reduces the object-pointer reference
				// count by one and completes with true only when there was a reference to release.
				PWDebug.TraceIn();
				PWUtil5.ActionParameter param = (PWUtil5.ActionParameter)state;
				PWUtil5.AsyncResult<bool> result = (PWUtil5.AsyncResult<bool>)param.AsyncResult;

				Exception exception = null;
				bool bResult = false;
				bool bLast = false;
				try
				{
					// The decrement, the success flag and the last-release test all happen under
					// one lock, so two concurrent releases cannot both see the count reach zero.
					// For example, a count of 1 becomes 0, which sets both bResult and bLast.
					lock (this)
					{
						// When the count is already 0 nothing is changed and the operation
						// completes with false and no exception.
						if (m_ObjectPointerReferenceCount > 0)
						{
							m_ObjectPointerReferenceCount--;
							bResult = true;
							bLast = (m_ObjectPointerReferenceCount == 0);
						}
					}

					// Only the call that released the last object disposes the proxy wrapper; a
					// release with nothing left to release disposes nothing.
					if (bLast)
					{
						m_CCProxyWrapper.Dispose();
					}
				}
				catch (Exception ex)
				{
					exception = ex;
				}

				// The event reports the same flag and exception that the AsyncResult is completed
				// with.
				EventHandler<PACTwareEventActionBaseArgs> theEvent = m_ReleaseObjectPointerEvent;
				if (theEvent != null)
				{
					theEvent(this, new PACTwareEventActionBaseArgs(param.InvokeId, bResult, exception));
				}
				
				// inform callback
				if (exception != null)
				{
					result.SetAsCompleted(exception, false);
				}
				else
				{
					result.SetAsCompleted(bResult, false);
				}
				
				PWDebug.TraceOut();
			}
			catch (Exception e)
			{
				PWDebug.ShowException(e);
			}
		}

		/// <summary>
		/// implements PWID.Interfaces.IPACTwareProjectNode.BeginReleaseObjectPointer
		/// </summary>
		IAsyncResult PWID.Interfaces.IPACTwareProjectNode.BeginReleaseObjectPointer(string invokeid, AsyncCallback callback, object state)
		{
			// Only the invoke id is packed; the worker reads the AsyncResult back from the
			// parameter.
			PWUtil5.ActionParameter par = new PWUtil5.ActionParameter(new PWUtil5.AsyncResult<bool>(callback, state), invokeid);
			return PWUtil5.AsyncResultFactory.StartAction(par, new System.Threading.WaitCallback(ActionReleaseObjectPointer));
		}

		/// <summary>
		/// implements PWID.Interfaces.IPACTwareProjectNode.EndReleaseObjectPointer
		/// </summary>
		bool PWID.Interfaces.IPACTwareProjectNode.EndReleaseObjectPointer(IAsyncResult asyncResult)
		{
			return PWUtil5.AsyncResultFactory.EndActionBool(asyncResult);
		}

		/// <summary>
		/// implements PWID.Interfaces.IPACTwareProjectNode.ReleaseObjectPointerEvent
		/// </summary>
		event EventHandler<PACTwareEventActionBaseArgs> PWID.Interfaces.IPACTwareProjectNode.ReleaseObjectPointerEvent
		{
			add
			{
				lock (this)
				{
					m_ReleaseObjectPointerEvent += value;
				}
			}
			remove
			{
				lock (this)
				{
					m_ReleaseObjectPointerEvent -= value;
				}
			}
		}

		/// <summary>
		/// Worker for BeginRemoveObjectCallbackObserver. It asks the PWDO layer to delete the
		/// observer that is registered under this node's system tag.
		/// </summary>
		private void ActionRemoveObjectCallbackObserver(object state)
		{
			try
			{
				PWDebug.TraceIn();
				ActionParameterResult1<object> param = (ActionParameterResult1<object>)state;
				AsyncResult<bool> result = (AsyncResult<bool>)param.AsyncResult;

				Exception exception = null;
				bool bResult = false;
				try
				{
					if (m_PWDOInt != null)
					{
						// The observer object passed to the Begin call arrives as Result1, and the
						// PWDO layer's return value becomes the reported result.
						bResult = m_PWDOInt.DeleteObserver(m_SystemTag, param.Result1);
					}
					else
					{
						// Without a PWDO layer there is no registration to delete, so the removal
						// counts as successful.
						bResult = true;
					}

				}
				catch (Exception ex)
				{
					exception = ex;
				}

				EventHandler<PACTwareEventActionBaseArgs> theEvent = m_RemoveObjectCallbackObserverEvent;
				if (theEvent != null)
				{
					theEvent(this, new PACTwareEventActionBaseArgs(param.InvokeId, bResult, exception));
				}
				
				// inform callback
				if (exception != null)
				{
					result.SetAsCompleted(exception, false);
				}
				else
				{
					result.SetAsCompleted(bResult, false);
				}
				
				PWDebug.TraceOut();
			}
			catch (Exception e)
			{
				PWDebug.ShowException(e);
			}
		}

		/// <summary>
		/// implements PWID.Interfaces.IPACTwareProjectNode.BeginRemoveObjectCallbackObserver
		/// </summary>
		IAsyncResult PWID.Interfaces.IPACTwareProjectNode.BeginRemoveObjectCallbackObserver(string invokeid, object observer, AsyncCallback callback, object state)
		{
			ActionParameterResult1<object> par = new ActionParameterResult1<object>(new PWUtil5.AsyncResult<bool>(callback, state), invokeid, observer);
			return AsyncResultFactory.StartAction(par, new System.Threading.WaitCallback(ActionRemoveObjectCallbackObserver));
		}

		/// <summary>
		/// implements PWID.Interfaces.IPACTwareProjectNode.EndRemoveObjectCallbackObserver
		/// </summary>
		bool PWID.Interfaces.IPACTwareProjectNode.EndRemoveObjectCallbackObserver(IAsyncResult asyncResult)
		{
			return AsyncResultFactory.EndActionBool(asyncResult);
		}

		/// <summary>
		/// implements PWID.Interfaces.IPACTwareProjectNode.RemoveObjectCallbackObserverEvent
		/// </summary>
		event EventHandler<PACTwareEventActionBaseArgs> PWID.Interfaces.IPACTwareProjectNode.RemoveObjectCallbackObserverEvent
		{
			add
			{
				lock(this)
				{
					m_RemoveObjectCallbackObserverEvent += value;
				}
			}
			remove
			{
				lock (this)
				{
					m_RemoveObjectCallbackObserverEvent -= value;
				}
			}
		}

		// PW2 PERSISTENTDATA
		// stores the data in the persistent data collection of the node
		private void ActionSetPersistentData(object state)
		{
			// Worker for BeginSetPersistentData. It stores the data string under the descriptor's
			// Id and then starts a project-change trigger.
			try
			{
				PWDebug.TraceIn();
				bool bResult = false;
				ActionParameterResult2<PWID.Interfaces.IPACTwareDescriptor, string> param = (ActionParameterResult2<PWID.Interfaces.IPACTwareDescriptor, string>)state;
				AsyncResult<bool> result = (AsyncResult<bool>)param.AsyncResult;
				Exception exception = null;

				try
				{
					// Locks the collection rather than the node, so persistent-data writes are
					// serialised only against other users of m_PersDataCol.
					lock (m_PersDataCol)
					{
						// An existing entry under the same Id is removed first, so Add never meets
						// that key and a second store replaces the earlier data. A null descriptor
						// throws here and is reported as the failure.
						if (m_PersDataCol.ContainsKey(param.Result1.Id) == true)
						{
							m_PersDataCol.Remove(param.Result1.Id);
						}
						m_PersDataCol.Add(param.Result1.Id, param.Result2);
					}

					// inform PWDO that something has changed
					m_PWDOInt.PWBO.Project.BeginTriggerProjectChange(PWUtil5.clsGuid.GetGuid(false), null, null);

					// Success is set only when both the store and the start of the project-change
					// trigger returned without throwing. The trigger is begun with a fresh id and
					// no callback, so its own outcome is not awaited here.
					bResult = true;
				}
				catch (Exception ex)
				{
					exception = ex;
				}

				EventHandler<PACTwareEventActionBaseArgs> theEvent = m_SetPersistentDataEvent;
				if (theEvent != null)
				{
					theEvent(this, new PACTwareEventActionBaseArgs(param.InvokeId, bResult, exception));
				}
				
				// inform callback
				if (exception != null)
				{
					result.SetAsCompleted(exception, false);
				}
				else
				{
					result.SetAsCompleted(bResult, false);
				}
				
				PWDebug.TraceOut();
			}
			catch (Exception e)
			{
				PWDebug.ShowException(e);
			}
		}

		/// <summary>
		/// implements PWID.Interfaces.IPACTwareNodePersistentData.BeginSetPersistentData
		/// </summary>
		IAsyncResult PWID.Interfaces.IPACTwareNodePersistentData.BeginSetPersistentData(string invokeid, PWID.Interfaces.IPACTwareDescriptor Descriptor, string data, AsyncCallback callback, object state)
		{
			// Packs the descriptor as Result1 and the data string as Result2 for
			// ActionSetPersistentData.
			ActionParameterResult2<PWID.Interfaces.IPACTwareDescriptor, string> par = new ActionParameterResult2<PWID.Interfaces.IPACTwareDescriptor, string>(new AsyncResult<bool>(callback, state), invokeid, Descriptor, data);
			return AsyncResultFactory.StartAction(par, new System.Threading.WaitCallback(ActionSetPersistentData));
		}

		/// <summary>
		/// implements PWID.Interfaces.IPACTwareNodePersistentData.EndSetPersistentData
		/// </summary>
		bool PWID.Interfaces.IPACTwareNodePersistentData.EndSetPersistentData(IAsyncResult asyncResult)
		{
			return AsyncResultFactory.EndActionBool(asyncResult);
		}

		/// <summary>
		/// implements PWID.Interfaces.IPACTwareNodePersistentData.SetPersistentDataEvent
		/// </summary>
		event EventHandler<PACTwareEventActionBaseArgs> PWID.Interfaces.IPACTwareNodePersistentData.SetPersistentDataEvent
		{
			add
			{
				lock (this)
				{
					m_SetPersistentDataEvent += value;
				}
			}
			remove
			{
				lock (this)
				{
					m_SetPersistentDataEvent -= value;
				}
			}
		}

		/// <summary>
		/// sets the address for the child asset or the list of child assets id DTMs
		/// </summary>
		private void ActionSetChildAddress(object state)
		{
			try
			{
				PWDebug.TraceIn();
				bool bResult = false;
				ActionParameterResult2<string, object> param = (ActionParameterResult2<string, object>)state;
				AsyncResult<bool> result = (AsyncResult<bool>)param.AsyncResult;
				Exception exception = null;

				try
				{
					// The wrapper is disposed when this block ends, whether the address call
					// succeeds or throws.
					using (clsCCProxyWrapper proxywrapper = GetProxyWrapper())
					{
						OEMFDTContainer.Runtime.IDTMProxy dtmProxy = proxywrapper.GetProxy();
						// Child addresses are passed on only for FDT 2 proxies; with any other
						// proxy, or no proxy, the operation completes with false and no exception.
						if (dtmProxy != null && dtmProxy is OEMFDTContainer.Runtime.IFDT2DTMProxy)
						{
							OEMFDTContainer.Runtime.IFDT2DTMProxy dtmProxyFDT2 = (OEMFDTContainer.Runtime.IFDT2DTMProxy)dtmProxy;

							// The address info must be an FdtList of DeviceAddressInfo. Any other
							// object, or null, leaves bResult false without raising an error.
							Fdt.FdtList<Fdt.Communication.DeviceAddressInfo> addrInfos = param.Result2 as Fdt.FdtList<Fdt.Communication.DeviceAddressInfo>;
							if (addrInfos != null)
							{
								// Hands the whole list to the DTM in one call, using the
								// set-by-device-info method.
								dtmProxyFDT2.SetChildBusAddresses(addrInfos, Fdt.Communication.SetDeviceAddressMethod.SetByDeviceInfo);
								bResult = true;
							}
						}
					}
				}
				catch (Exception ex)
				{
					exception = ex;
				}

				EventHandler<PACTwareEventActionBaseArgs> theEvent = m_SetPersistentDataEvent;
				if (theEvent != null)
				{
					theEvent(this, new PACTwareEventActionBaseArgs(param.InvokeId, bResult, exception));
				}
				
				// inform callback
				if (exception != null)
				{
					result.SetAsCompleted(exception, false);
				}
				else
				{
					result.SetAsCompleted(bResult, false);
				}
				
				PWDebug.TraceOut();
			}
			catch (Exception e)
			{
				PWDebug.ShowException(e);
			}
		}

		/// <summary>
		/// implements PWID.Interfaces.IPACTwareProjectNode.BeginSetChildAddress
		/// </summary>
		IAsyncResult PWID.Interfaces.IPACTwareProjectNode.BeginSetChildAddress(string childsystemtag, object addressinfo, AsyncCallback callback, object state)
		{
			// There is no invoke id on this call, so the parameter carries an empty one. The child
			// system tag is stored as Result1 and the address info as Result2.
			ActionParameterResult2<string, object> par = new ActionParameterResult2<string, object>(new AsyncResult<bool>(callback, state), "" , childsystemtag, addressinfo);
			return AsyncResultFactory.StartAction(par, new System.Threading.WaitCallback(ActionSetChildAddress));
		}

		/// <summary>
		/// implements PWID.Interfaces.IPACTwareProjectNode.EndSetChildAddress
		/// </summary>
		bool PWID.Interfaces.IPACTwareProjectNode.EndSetChildAddress(IAsyncResult asyncResult)
		{
			return AsyncResultFactory.EndActionBool(asyncResult);
		}

		// PW2 Sort
		private void ActionSetSortKey(object state)
		{
			try
			{
				PWDebug.TraceIn();
				bool bResult = false;

				ActionParameterResult1<string> param = (ActionParameterResult1<string>)state;
				AsyncResult<bool> result = (AsyncResult<bool>)param.AsyncResult;
				Exception exception = null;

				EventHandler<PACTwareEventActionBaseArgs> theEvent = m_SetSortKeyEvent;
				if (theEvent != null)
				{
					theEvent(this, new PACTwareEventActionBaseArgs(param.InvokeId, bResult, exception));
				}
				
				// inform callback
				if (exception != null)
				{
					result.SetAsCompleted(exception, false);
				}
				else
				{
					result.SetAsCompleted(bResult, false);
				}

				PWDebug.TraceOut();
			}
			catch (Exception e)
			{
				PWDebug.ShowException(e);
			}
		}

		/// <summary>
		/// implements PWID.Interfaces.IPACTwareProjectNode.BeginSetSortKey
		/// </summary>
		IAsyncResult PWID.Interfaces.IPACTwareProjectNode.BeginSetSortKey(string invokeid, string sortkey, AsyncCallback callback, object state)
		{
			// Packs the sort key with the invoke id and queues ActionSetSortKey.
			ActionParameterResult1<string> par = new ActionParameterResult1<string>(new AsyncResult<bool>(callback, state), invokeid, sortkey);
			return AsyncResultFactory.StartAction(par, new System.Threading.WaitCallback(ActionSetSortKey));
		}
		/// <summary>
		/// implements PWID.Interfaces.IPACTwareProjectNode.EndSetSortKey
		/// </summary>
		bool PWID.Interfaces.IPACTwareProjectNode.EndSetSortKey(IAsyncResult asyncResult)
		{
			return AsyncResultFactory.EndActionBool(asyncResult);
		}

		/// <summary>
		/// implements PWID.Interfaces.IPACTwareProjectNode.SetSortKeyEvent
		/// </summary>
		event EventHandler<PACTwareEventActionBaseArgs> PWID.Interfaces.IPACTwareProjectNode.SetSortKeyEvent
		{
			add
			{
				lock (this)
				{
					m_SetSortKeyEvent += value;
				}
			}
			remove
			{
				lock (this)
				{
					m_SetSortKeyEvent -= value;
				}
			}
		}
		/// <summary>
		/// Worker for BeginSetTagname. It applies the new tag name through SetTagname and reports
		/// success only if that call returns without throwing.
		/// </summary>
		private void ActionSetTagname(object state)
		{
			try
			{
				PWDebug.TraceIn();
				bool bResult = false;

				ActionParameterResult1<string> param = (ActionParameterResult1<string>)state;
				AsyncResult<bool> result = (AsyncResult<bool>)param.AsyncResult;
				Exception exception = null;

				try
				{
					// Any exception from SetTagname becomes the reported failure, both in
					// SetTagnameEvent and in the AsyncResult.
					SetTagname(param.Result1, true);
					bResult = true;
				}
				catch (Exception ex)
				{
					exception = ex;
				}

				EventHandler<PACTwareEventActionBaseArgs> theEvent = m_SetTagnameEvent;
				if (theEvent != null)
				{
					theEvent(this, new PACTwareEventActionBaseArgs(param.InvokeId, bResult, exception));
				}
				
				// inform callback
				if (exception != null)
				{
					result.SetAsCompleted(exception, false);
				}
				else
				{
					result.SetAsCompleted(bResult, false);
				}

				PWDebug.TraceOut();
			}
			catch (Exception e)
			{
				PWDebug.ShowException(e);
			}
		}

		/// <summary>
		/// implements PWID.Interfaces.IPACTwareProjectNode.BeginSetTagname
		/// </summary>
		IAsyncResult PWID.Interfaces.IPACTwareProjectNode.BeginSetTagname(string invokeid, string tagname, AsyncCallback callback, object state)
		{
			// Packs the tag name as Result1 for ActionSetTagname.
			ActionParameterResult1<string> par = new ActionParameterResult1<string>(new AsyncResult<bool>(callback, state), invokeid, tagname);
			return AsyncResultFactory.StartAction(par, new System.Threading.WaitCallback(ActionSetTagname));
		}

		/// <summary>
		/// implements PWID.Interfaces.IPACTwareProjectNode.EndSetTagname
		/// </summary>
		bool PWID.Interfaces.IPACTwareProjectNode.EndSetTagname(IAsyncResult asyncResult)
		{
			return AsyncResultFactory.EndActionBool(asyncResult);
		}

		/// <summary>
		/// implements PWID.Interfaces.IPACTwareProjectNode.SetTagnameEvent
		/// </summary>
		event EventHandler<PACTwareEventActionBaseArgs> PWID.Interfaces.IPACTwareProjectNode.SetTagnameEvent
		{
			add
			{
				lock (this)
				{
					m_SetTagnameEvent += value;
				}
			}
			remove
			{
				lock (this)
				{
					m_SetTagnameEvent -= value;
				}
			}
		}

		private void ActionSetVisible(object state)
		{
			try
			{
				PWDebug.TraceIn();
				bool bResult = false;

				ActionParameterResult1<bool> param = (ActionParameterResult1<bool>)state;
				AsyncResult<bool> result = (AsyncResult<bool>)param.AsyncResult;
				Exception exception = null;

				EventHandler<PACTwareEventActionBaseArgs> theEvent = m_SetVisibleEvent;
				if (theEvent != null)
				{
					theEvent(this, new PACTwareEventActionBaseArgs(param.InvokeId, bResult, exception));
				}
				
				// inform callback
				if (exception != null)
				{
					result.SetAsCompleted(exception, false);
				}
				else
				{
					result.SetAsCompleted(bResult, false);
				}

				PWDebug.TraceOut();
			}
			catch (Exception e)
			{
				PWDebug.ShowException(e);
			}
		}

		/// <summary>
		/// implements PWID.Interfaces.IPACTwareProjectNode.BeginSetVisible
		/// </summary>
		IAsyncResult PWID.Interfaces.IPACTwareProjectNode.BeginSetVisible(string invokeid, bool visible, AsyncCallback callback, object state)
		{
			// Packs the visible flag with the invoke id and queues ActionSetVisible.
			ActionParameterResult1<bool> par = new ActionParameterResult1<bool>(new AsyncResult<bool>(callback, state), invokeid, visible);
			return AsyncResultFactory.StartAction(par, new System.Threading.WaitCallback(ActionSetVisible));
		}

		/// <summary>
		/// implements PWID.Interfaces.IPACTwareProjectNode.EndSetVisible
		/// </summary>
		bool PWID.Interfaces.IPACTwareProjectNode.EndSetVisible(IAsyncResult asyncResult)
		{
			return AsyncResultFactory.EndActionBool(asyncResult);
		}
		/// <summary>
		/// implements PWID.Interfaces.IPACTwareProjectNode.SetVisibleEvent
		/// </summary>
		event EventHandler<PACTwareEventActionBaseArgs> PWID.Interfaces.IPACTwareProjectNode.SetVisibleEvent
		{
			add
			{
				lock (this)
				{
					m_SetVisibleEvent += value;
				}
			}
			remove
			{
				lock (this)
				{
					m_SetVisibleEvent -= value;
				}
			}
		}

		/// <summary>
		/// implements PWID.Interfaces.IPACTwareProjectNode.SortKey
		/// </summary>
		string PWID.Interfaces.IPACTwareProjectNode.SortKey
		{
			get
			{
				// Returns the stored sort key field.
				return m_SortKey;
			}
		}

		/// <summary>
		/// implements PWID.Interfaces.IPACTwareProjectNode.SortKeyEvent
		/// </summary>
		event EventHandler<PACTwareEventBaseArgs> PWID.Interfaces.IPACTwareProjectNode.SortKeyEvent
		{
			add
			{
				lock (this)
				{
					m_SortKeyEvent += value;
				}
			}
			remove
			{
				lock (this)
				{
					m_SortKeyEvent -= value;
				}
			}
		}

		/// <summary>
		/// implements PWID.Interfaces.IPACTwareProjectNode.Tagname
		/// </summary>
		string PWID.Interfaces.IPACTwareProjectNode.Tagname
		{
			get
			{
				// Returns the stored tag name field.
				return m_Tagname;
			}
		}

		/// <summary>
		/// implements PWID.Interfaces.IPACTwareProjectNode.TagnameEvent
		/// </summary>
		event EventHandler<PACTwareEventBaseArgs> PWID.Interfaces.IPACTwareProjectNode.TagnameEvent
		{
			add
			{
				lock (this)
				{
					m_TagnameEvent += value;
				}
			}
			remove
			{
				lock (this)
				{
					m_TagnameEvent -= value;
				}
			}
		}

		/// <summary>
		/// implements PWID.Interfaces.IPACTwareProjectNode.Visible
		/// </summary>
		bool PWID.Interfaces.IPACTwareProjectNode.Visible
		{
			get
			{
				// This node always reports itself as visible.
				return true;
			}
		}

		/// <summary>
		/// implements PWID.Interfaces.IPACTwareProjectNode.VisibleEvent
		/// </summary>
		event EventHandler<PACTwareEventBaseArgs> PWID.Interfaces.IPACTwareProjectNode.VisibleEvent
		{
			add
			{
				lock (this)
				{
					m_VisibleEvent += value;
				}
			}
			remove
			{
				lock (this)
				{
					m_VisibleEvent -= value;
				}
			}
		}
		#endregion

		#region IPACTwareProjectNodeInt
		/// <summary>
		/// checks if the new PWID.Interfaces.IPACTwareCatalogueNode instance is a valid child entry
		/// </summary>
		/// <param name="state">ActionParameterResult1(static, PWID.Interfaces.IPACTwareCatalogueNode) object containing the new child</param>
		private void ActionAddChildValid(object state)
		{
			try
			{
				PWDebug.TraceIn();
				// The state is cast straight to its AsyncResult; the catalogue node carried in the
				// parameter is not read by this worker.
				PWUtil5.AsyncResult<bool> result = (PWUtil5.AsyncResult<bool>)((PWUtil5.ActionParameterResult1<PWID.Interfaces.IPACTwareCatalogueNode>)state).AsyncResult;
				Exception exception = null;
				bool bResult = false;

				try
				{
					// Any catalogue node is accepted as a valid child, so the operation completes
					// with true.
					bResult = true;
				}
				catch (Exception ex)
				{
					exception = ex;
				}
				
				// inform callback
				if (exception != null)
				{
					result.SetAsCompleted(exception, false);
				}
				else
				{
					result.SetAsCompleted(bResult, false);
				}
				PWDebug.TraceOut();
			}
			catch (Exception e)
			{
				PWDebug.ShowException(e);
			}
		}

		/// <summary>
		/// implements PWID.Intern.Interfaces.IPACTwareProjectNodeInt.BeginAddChildValid
		/// </summary>
		IAsyncResult PWID.Intern.Interfaces.IPACTwareProjectNodeInt.BeginAddChildValid(IPACTwareCatalogueNode node, AsyncCallback callback, object state)
		{
			// No invoke id is used for this internal call, so an empty one is packed together with
			// the candidate node.
			return AsyncResultFactory.StartAction(new ActionParameterResult1<IPACTwareCatalogueNode>(new AsyncResult<bool>(callback, state), "", node), new System.Threading.WaitCallback(ActionAddChildValid));
		}

		/// <summary>
		/// implements PWID.Intern.Interfaces.IPACTwareProjectNodeInt.EndAddChildValid
		/// </summary>
		bool PWID.Intern.Interfaces.IPACTwareProjectNodeInt.EndAddChildValid(IAsyncResult asyncResult)
		{
			return AsyncResultFactory.EndActionBool(asyncResult);
		}

		/// <summary>
		/// implements PWID.Intern.Interfaces.IPACTwareProjectNodeInt.CancelDownload
		/// </summary>
		bool PWID.Intern.Interfaces.IPACTwareProjectNodeInt.CancelDownload(IAsyncResult asyncResult)
		{
			// Tries to cancel a running download on the DTM proxy. When cancelling counts as done,
			// it fails the pending download result with a cancellation exception and closes the
			// progress window, then returns whether the cancel was treated as done.
			bool bResult = false;
			try
			{
				PWDebug.TraceIn();
				// Without a DTM list item there is nothing to cancel, and the method returns
				// false.
				if (m_CCDtmListItem != null)
				{
					try
					{
						using (clsCCProxyWrapper proxywrapper = GetProxyWrapper())
						{
							OEMFDTContainer.Runtime.IDTMProxy dtmProxy = proxywrapper.GetProxy();
							if (dtmProxy != null)
							{
								try
								{
									// The proxy is cast to IProxyBaseOnline for CancelOperation,
									// and the proxy's own return value decides whether the pending
									// download is ended.
									bResult = ((IProxyBaseOnline)dtmProxy).CancelOperation();
								}
								catch (Exception ex)
								{
									// A throwing CancelOperation is logged as an error.
									PWUtil5.PWDebug.ShowData(this, (int)PACTwareEnumDebugOutputLevel.Error, "IDTMProxy->CancelOperation failed: " + ex.Message);
									// After such a failure the cancel is still treated as done, so
									// the pending download is ended and the window is closed
									// anyway.
									bResult = true;
								}
							}
						}
						if (bResult)
						{
							AsyncResult<bool> result = null;
							// Taking m_DownloadResult and clearing it under the lock makes sure
							// only one caller can complete the pending download, even when a
							// cancel races with the download's own completion.
							lock (this)
							{
								result = m_DownloadResult;
								m_DownloadResult = null;
							}

							if (result != null)
							{
								// The pending download completes with
								// PACTwareExceptionActionCancelled, so its End call surfaces a
								// cancellation instead of a result.
								result.SetAsCompleted(new PWID.Exceptions.PACTwareExceptionActionCancelled(), false);
							}
						}
					}
					catch (Exception ex)
					{
						PWDebug.ShowData(this, (int)PACTwareEnumDebugOutputLevel.Error, "IDTMProxy->CancelOperation failed: " + ex.Message);
					}
					
					// The progress window is closed only when the cancel was treated as done; it
					// is closed outside the inner try, after the download result has been handled.
					if (bResult)
					{
						CloseProgressWindow();
					}
				}
				PWDebug.TraceOut();
			}
			catch (Exception ex)
			{
				PWDebug.ShowException(ex);
			}

			// Returns false when there was no list item, no proxy, or when CancelOperation itself
			// returned false.
			return bResult;
		}
		#endregion
	}
}
