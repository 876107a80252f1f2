/*
 * Represents one device channel as a node in the project tree. It keeps the channel's name,
 * visibility, comment, dates, change state and a string map of persistent data keyed by descriptor
 * id. The constructor either rebuilds this state from a stored data item, parsing its "Data" text
 * with PWDataReader, or registers a new persistent object with the project database; in both cases
 * it then subscribes to the database save events. Before each save the fields and the map are
 * written back into the item's "Data" text, and after a save the change flags are cleared and the
 * state returns to OK. Interface calls come in Begin/End pairs: Begin packs the arguments and an
 * AsyncResult into an action parameter for AsyncResultFactory.StartAction, the private Action
 * method completes that result (often raising the matching event first), and End reads the result
 * back.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows;
using PWID;
using PWID.Interfaces;
using PWID.Enumerations;
using PWID.Intern.Enumerations;
using PWID.Intern.Interfaces;
using PWID.Classes;
using PWID.EventArgs;
using PWUtil5;
using PWUtil5.Resources;
using PWUtil5.WinControls;
using PWDO_FDT.Classes;
namespace PWDO_FDT.Classes
{
///<summary>
/// PWID project node to represent the device channel
///</summary>
public class clsProjectNodeChannel : clsPWBase, IPACTwareProjectNode2, IPACTwareControlInformation, IPACTwareNodePersistentData, IPACTwareProjectNodeInt, Interfaces.IPropertySupport
{
	//FIELDS

	private static readonly Icon m_Icon = PWUtil5.DtmIcons.GetIcon(enumDtmIconType.ModuleIcon);
	/// <summary>
	/// Name persisted under "Name"; at the end of construction it also seeds the caption, tag name
	/// and device name.
	/// </summary>
	private string m_ChannelName = "";
	private string m_Address = "";
	/// <summary>
	/// The change date is restamped by SetChangeState whenever the node enters Changed or New. On
	/// restore, both dates are overwritten by the stored values.
	/// </summary>
	private DateTime m_ChangeDate = DateTime.Now;
	private DateTime m_CreationDate = DateTime.Now;
	private string m_Tagname = "";
	private PACTwareEnumNodeOnlineState m_OnlineState = PACTwareEnumNodeOnlineState.Offline;
	/// <summary>
	/// The initial value is replaced by the constructor's visibility rules and, on restore, by the
	/// stored value; afterwards it changes only through SetVisible.
	/// </summary>
	private bool m_Visible = true;
	private string m_Comment = "";
	private string m_Caption = "";
	/// <summary>
	/// Identifier returned by IPACTwareDescriptor_id. Empty means not yet assigned, in which case
	/// the getter adopts the base id; a restored node takes the stored item's name instead.
	/// </summary>
	private string m_SystemTag = "";
	private string m_SortKey = "";
	private string m_DeviceName = "";

	/// <summary>
	/// Backing delegates for the explicit interface events. Their add and remove accessors lock on
	/// this instance. Raisers copy the field to a local before the null check, so a handler removed
	/// on another thread between the check and the call cannot cause a null invoke.
	/// </summary>
	private EventHandler<PACTwareEventActionBaseArgs> m_AddObjectCallbackObserverEvent;
	private EventHandler<PACTwareEventBaseArgs> m_AddressEvent;
	private EventHandler<PACTwareEventBaseArgs> m_CaptionEvent;
	private EventHandler<PACTwareEventBaseArgs> m_ChangeStateEvent;
	private EventHandler<PACTwareEventBaseArgs> m_CommentEvent;
	private EventHandler<PACTwareEventBaseArgs> m_DeviceChangeStateEvent;
	private EventHandler<PACTwareEventBaseArgs> m_DeviceNameEvent;
	private EventHandler<PACTwareEventActionBaseArgs> m_ForceLoadEvent;
	private EventHandler<PACTwareEventBaseArgs> m_IconEvent;
	private EventHandler<PACTwareEventActionObjectArgs> m_GetObjectPointerEvent;
	private EventHandler<PACTwareEventActionPersistentDataArgs> m_GetPersistentDataEvent;
	private EventHandler<PACTwareEventActionPrintStreamArgs> m_GetPrintStreamEvent;
	private EventHandler<PACTwareEventBaseArgs> m_LoadedEvent;
	private EventHandler<PACTwareEventBaseArgs> m_MenuChangedEvent;
	private EventHandler<PACTwareEventBaseArgs> m_OnlineStateEvent;
	private EventHandler<PACTwareEventBaseArgs> m_ProjectNodeStateEvent;
	private EventHandler<PACTwareEventActionBaseArgs> m_ReleaseObjectPointerEvent;
	private EventHandler<PACTwareEventActionBaseArgs> m_RemoveObjectCallbackObserverEvent;
	private EventHandler<PACTwareEventActionBaseArgs> m_SetPersistentDataEvent;
	private EventHandler<PACTwareEventActionBaseArgs> m_SetSortKeyEvent;
	private EventHandler<PACTwareEventActionBaseArgs> m_SetTagnameEvent;
	private EventHandler<PACTwareEventActionBaseArgs> m_SetVisibleEvent;
	private EventHandler<PACTwareEventBaseArgs> m_SortKeyEvent;
	private EventHandler<PACTwareEventBaseArgs> m_TagnameEvent;
	private EventHandler<PACTwareEventBaseArgs> m_VisibleEvent;

	/// <summary>
	/// Channel catalogue entry built in the constructor, exposed as CatalogueObject and cleared by
	/// Dispose.
	/// </summary>
	private IPACTwareCatalogueNode m_CatalogueNode;
	/// <summary>
	/// The same device object under two types: the interface is returned by DeviceObject, and the
	/// concrete clsPWDO cast below is used to reach the PWBO database, the project and the UI
	/// kernel.
	/// </summary>
	private IPACTwareDeviceInt m_PWDO;
	private clsPWDO m_PWDOInt;
	/// <summary>
	/// Persistent data strings keyed by descriptor id. They are saved as numbered DataIdN/DataN
	/// pairs, and the map is locked wherever it is filled, changed or written out.
	/// </summary>
	private Dictionary<string, string> m_PersDataCol;
	/// <summary>
	/// Holds the parent passed to the constructor, if there is one; Dispose notifies only the first
	/// entry.
	/// </summary>
	private List<IPACTwareProjectNode> m_ParentCol;
	/// <summary>
	/// Child nodes added and removed through OnAddChild and OnRemoveChild; the Children property
	/// hands out a copy taken under this list's lock.
	/// </summary>
	private List<IPACTwareProjectNode> m_ChildrenCol;
	/// <summary>
	/// Works with m_CommentChanged and m_PersistentDataChanged in SetChangeState: while either flag
	/// is set, any requested state is forced to Changed.
	/// </summary>
	private PACTwareEnumNodeChangeState m_ChangeState;
	private bool m_PersistentDataChanged;
	private bool m_CommentChanged;
	private PACTwareEnumDeviceChangeState m_DeviceChangeState;
	private List<PACTwareProtocol> m_SupportedProtocollCol;
	private List<PACTwareProtocol> m_RequiredProtocollCol;
	private PACTwareDatasetFormat m_PersistentDatasetFormat;
	/// <summary>
	/// Persisted under "SingleChannel". In the constructor it lets DisplaySingleChannel make an
	/// otherwise hidden node visible.
	/// </summary>
	private bool m_SingleChannelFlag;
	/// <summary>
	/// Database item that carries this node's serialized data in its "Data" sub-item. It comes from
	/// the constructor argument or from the AddPersistentObject callback.
	/// </summary>
	private IPACTwarePersistentDataItem m_PersistentDataItem;

	//FUNCTIONS

	///<summary>
	/// Constructor for ChannelProjectNode class.
	///</summary>

	internal clsProjectNodeChannel(clsProjectNode parentnode, IPACTwareDeviceInt pwdo, string channelname, ReadOnlyCollection<PACTwareProtocol> supportedprots, bool singlechannelflag, bool forcechannelvisible, IPACTwarePersistentDataItem persistentdata)
	{
		// The parent's catalogue node supplies the vendor for the channel catalogue node and,
		// through its DtmBehavior, the initial visibility.
		IPACTwareCatalogueNode catnode = ((IPACTwareProjectNode)parentnode).CatalogueObject;
		// m_SystemTag is still empty at this point, so the getter fills it with the base id; a
		// restored node replaces it below with the stored item name.
		m_SystemTag = IPACTwareDescriptor_id;
		m_ChannelName = channelname;
		m_PWDO = pwdo;
		m_PWDOInt = (clsPWDO)pwdo;
		m_PersDataCol = new Dictionary<string, string>();
		m_ParentCol = new List<IPACTwareProjectNode>();
		if (parentnode != null)
		{
			m_ParentCol.Add(parentnode);
		}
		m_ChildrenCol = new List<IPACTwareProjectNode>();
		m_SupportedProtocollCol = new List<PACTwareProtocol>();
		m_RequiredProtocollCol = new List<PACTwareProtocol>();
		m_SingleChannelFlag = singlechannelflag;
		// Visibility rules, applied in order. First, the node is visible if the device shows
		// channels on creation or the caller forces it. Unless forced, a hidden single channel may
		// then become visible through DisplaySingleChannel, and with a parent the catalogue
		// behaviour overrides both. Example: not forced, ChannelVisibleOnCreation false, single
		// channel with DisplaySingleChannel true gives true, but a ChannelInitialVisible other
		// than Yes then sets it back to false.
		m_Visible = m_PWDOInt.ChannelVisibleOnCreation || forcechannelvisible;
		if (!forcechannelvisible)
		{
			if (m_SingleChannelFlag && !m_Visible)
			{
				// The |= can only switch visibility on, and this branch is reached only while the
				// node is still hidden.
				m_Visible |= m_PWDOInt.DisplaySingleChannel;
			}
			if (parentnode != null)
			{
				enumYesNoDynamic initialvisible = ((clsCatalogueNode)catnode).DtmBehavior.ChannelInitialVisible;
				// Assigns outright, so it replaces the outcome of both earlier rules.
				m_Visible = (initialvisible == enumYesNoDynamic.Yes);
			}
		}
		// A non-null item means the node is being rebuilt from the stored project. Null means a
		// new channel that must first be registered with the database.
		if (persistentdata != null)
		{
			//create from database
			m_PersistentDataItem = persistentdata;
			m_SystemTag = m_PersistentDataItem.Name;
			MemoryStream stream = null;
			PWDataReader data = null;
			// The stored "Data" value is the text written by PWDB_BeforeSaveEvent; it is turned
			// back into UTF-8 bytes so PWDataReader can parse it.
			stream = new MemoryStream(Encoding.UTF8.GetBytes(m_PersistentDataItem.GetItem("Data").Value as string));
			data = new PWDataReader(stream, true);
			// If the data does not parse, the node keeps the constructor's values and the change
			// state is not set here. It still gets its catalogue node and its save-event
			// subscriptions.
			if (data.IsValid())
			{
				// Missing entries fall back to the given defaults, so absent dates become the time
				// of loading.
				data.GetValue("CreationDate", out m_CreationDate, DateTime.Now);
				data.GetValue("ChangeDate", out m_ChangeDate, DateTime.Now);
				// Freshly loaded data matches the stored project, so the node starts as OK with no
				// pending persistent-data change.
				m_ChangeState = PACTwareEnumNodeChangeState.OK;
				m_PersistentDataChanged = false;
				data.GetValue("Name", out m_ChannelName, "");
				// Stored values replace the constructor's channel name, single-channel flag and
				// visibility.
				data.GetValue("SingleChannel", out m_SingleChannelFlag, false);
				data.GetValue("Visible", out m_Visible, false);
				data.GetValue("Comment", out m_Comment, "");
				// Reads the pairs DataId1/Data1, DataId2/Data2 and so on until the first missing
				// or empty id. With two stored pairs, the read of DataId3 yields "" and ends the
				// loop. Numbering starts at 1 to match PWDB_BeforeSaveEvent, and a repeated id
				// makes Dictionary.Add throw.
				int cnt = 1;
				string key = "";
				lock (m_PersDataCol)
				{
					string value = "";
					// Cleared first so the map holds only the stored pairs.
					m_PersDataCol.Clear();
					do
					{
						data.GetValue("DataId" + cnt.ToString(), out key, "");
						if (!string.IsNullOrEmpty(key))
						{
							data.GetValue("Data" + cnt.ToString(), out value, "");
							m_PersDataCol.Add(key, value);
							cnt++;
						}
					} while (!string.IsNullOrEmpty(key));
				}
			}
			stream.Close();
			// A restored channel's catalogue node is linked to the parent; a new channel (below)
			// passes null for the parent argument.
			m_CatalogueNode = new clsCatalogueNodeChannel(pwdo, parentnode, m_ChannelName, catnode.Vendor, supportedprots);
		}
		else
		{
			//add to database
			m_CatalogueNode = new clsCatalogueNodeChannel(pwdo, null, m_ChannelName, catnode.Vendor, supportedprots);
			// Registers the node under its parent. PWDB_AddPersistentObject receives the
			// completion and stores the new item; the constructor then calls
			// EndAddPersistentObject on any result returned.
			IAsyncResult result = m_PWDOInt.PWBO.Database.BeginAddPersistentObject(this, parentnode, PWDB_AddPersistentObject, null);
			if (result != null)
			{
				m_PWDOInt.PWBO.Database.EndAddPersistentObject(result);
			}
		}
		// These subscriptions let the node write its state into the item before each save and
		// reset its change flags after it. Dispose removes them again.
		m_PWDOInt.PWBO.Database.BeforeSaveEvent += new EventHandler<PACTwareEventBaseArgs>(PWDB_BeforeSaveEvent);
		m_PWDOInt.PWBO.Database.AfterSaveEvent += new EventHandler<PACTwareEventActionProjectArgs>(PWDB_AfterSaveEvent);
		// Caption, tag name and device name all start as the channel name, which for a restored
		// node is the stored "Name".
		m_Caption = m_ChannelName;
		m_Tagname = m_ChannelName;
		m_DeviceName = m_ChannelName;
	}

	///<summary>
	/// Detaches the node from its parent and removes it from the project database.
	///</summary>
	protected override bool Dispose(bool disposing)
	{
		// Returns true when cleanup runs to the end; any exception is shown through PWDebug and
		// leaves false.
		bool ret = false;
		try
		{
			PWDebug.TraceIn();
			if (disposing)
			{
				// Only with disposing true does the node ask its first parent to drop it and
				// remove itself from the database. Errors from the parent's EndOnRemoveChild are
				// ignored so the database cleanup still runs.
				if (m_ParentCol != null && m_ParentCol.Count > 0)
				{
					IPACTwareProjectNodeInt pn = m_ParentCol[0] as IPACTwareProjectNodeInt;
					if (pn != null)
					{
						IAsyncResult result = pn.BeginOnRemoveChild(this, null, null);
						if (result != null)
						{
							try
							{
								pn.EndOnRemoveChild(result);
							}
							catch { }
						}
					}
				}
				if (m_PWDOInt != null && m_PWDOInt.PWBO != null && m_PWDOInt.PWBO.Database != null)
				{
					IPACTwareDatabase database = m_PWDOInt.PWBO.Database;
					// Removing a freshly created delegate works because delegate equality compares
					// target and method, so these match the handlers added in the constructor.
					database.BeforeSaveEvent -= new EventHandler<PACTwareEventBaseArgs>(PWDB_BeforeSaveEvent);
					database.AfterSaveEvent -= new EventHandler<PACTwareEventActionProjectArgs>(PWDB_AfterSaveEvent);
					IAsyncResult result = database.BeginRemovePersistentObject(this, null, null);
					if (result != null)
					{
						database.EndRemovePersistentObject(result);
					}
				}
			}
			// Fields are cleared in both modes. Children and Parents check for null, and the child
			// add/remove actions check IsDisposed before using them.
			m_PersDataCol = null;
			m_ParentCol = null;
			m_ChildrenCol = null;
			m_PersistentDataItem = null;
			m_SupportedProtocollCol = null;
			m_RequiredProtocollCol = null;
			m_CatalogueNode = null;
			m_PWDO = null;
			m_PWDOInt = null;
			ret = true;
			PWDebug.TraceOut();
		}
		catch (Exception ex)
		{
			PWDebug.ShowException(ex);
		}
		return ret;
	}

	/// <summary>
	/// Sets the change state and raises ChangeStateEvent only when the state actually differs.
	/// Because the flags force Changed, a request for OK stays Changed until both flags are
	/// cleared, which is why PWDB_AfterSaveEvent clears them first. Example: state OK,
	/// m_CommentChanged true and value OK gives Changed; the state moves to Changed,
	/// m_PersistentDataChanged becomes true and ChangeDate is set to now.
	/// </summary>
	private void SetChangeState(PACTwareEnumNodeChangeState value)
	{
		if (m_CommentChanged || m_PersistentDataChanged)
		{	//wenn sich im Kommentarfeld bzw. den Persistent Daten der Projektknoten geaendert hat wird dies im Changezustand vermerkt
			value = PACTwareEnumNodeChangeState.Changed;
		}
		if (value != m_ChangeState)
		{
			m_ChangeState = value;
			// Entering Changed or New marks the persistent data as changed. This keeps the forced
			// Changed in place on later calls, and the change date records the transition.
			if (value == PACTwareEnumNodeChangeState.Changed || value == PACTwareEnumNodeChangeState.New)
			{
				m_PersistentDataChanged = true;
				m_ChangeDate = DateTime.Now;
			}
			EventHandler<PACTwareEventBaseArgs> d = m_ChangeStateEvent;
			if (d != null)
			{
				d(this, new PACTwareEventBaseArgs());
			}
		}
	}

	//INTERNAL FUNCTIONS

	///<summary>
	/// Prepares the deletion of a channel.
	///</summary>
	///<returns>Returns true, if no UI of the selfsame project node is shown. For every shown UI the dialog to confirm the unload of the UI is shown.
	///If a dialog is cancelled, the deletion is aborted and the functions returns with false.
	/// If the deletion process may be continued, the function returns with true.</returns>
	internal bool PrepareDeleteNode()
	{
		// Starts as true, so a disposed node, or one with no open windows, can be deleted without
		// any prompt.
		bool ret = true;
		if (!IsDisposed)
		{
			// Only windows whose Source is this node are unloaded. The loop stops at the first
			// refused unload, leaving any later windows open.
			foreach (IPACTwareWindow w in m_PWDOInt.PWPOUiKernel.WindowCollection)
			{
				if (w.Source == this)
				{
					ret = AsyncActionHelper.UnloadWindow(w);
					if (!ret)
					{
						break;
					}
				}
			}
		}
		return ret;
	}

	/// <summary>
	/// Stores the state and raises OnlineStateEvent on every call, even when the value has not
	/// changed.
	/// </summary>
	internal void SetOnlineState(PACTwareEnumNodeOnlineState onlinestate)
	{
		m_OnlineState = onlinestate;
		EventHandler<PACTwareEventBaseArgs> d = m_OnlineStateEvent;
		if (d != null)
		{
			d(this, new PACTwareEventBaseArgs());
		}
	}

	/// <summary>
	/// Only the Properties type yields information, naming the properties control by its type name;
	/// any other type completes with null. Exceptions inside the inner block become the completion
	/// result, while the outer catch reports anything else, such as a failed cast of the state,
	/// through PWDebug.
	/// </summary>
	private void ActionGetUserInterfaceInfo(object state)
	{
		try
		{
			PWDebug.TraceIn();
			ActionParameterResult2<PACTwareEnumUserinterfaceType, string> ap = (ActionParameterResult2<PACTwareEnumUserinterfaceType, string>)state;
			AsyncResult<PACTwareUserInterfaceInformation> result = (AsyncResult<PACTwareUserInterfaceInformation>)ap.AsyncResult;
			Exception ex = null;
			PACTwareUserInterfaceInformation info = null;
			try
			{
				if (ap.Result1 == PACTwareEnumUserinterfaceType.Properties)
				{
					info = new PACTwareUserInterfaceInformation("PWDO_FDT.Controls.ctrlProperties");
				}
			}
			catch (Exception e)
			{
				ex = e;
			}
			if (ex != null)
			{
				result.SetAsCompleted(ex, false);
			}
			else
			{
				result.SetAsCompleted(info, false);
			}
			PWDebug.TraceOut();
		}
		catch (Exception ex)
		{
			PWDebug.ShowException(ex);
		}
	}

	/// <summary>
	/// The invoke id is empty because this interface call carries none.
	/// </summary>
	IAsyncResult IPACTwareControlInformation.BeginGetUserInterfaceInfo(PACTwareEnumUserinterfaceType typ, string typinfo, AsyncCallback callback, object state)
	{
		return AsyncResultFactory.StartAction(new ActionParameterResult2<PACTwareEnumUserinterfaceType, string>(new AsyncResult<PACTwareUserInterfaceInformation>(callback, state), "", typ, typinfo), ActionGetUserInterfaceInfo);
	}

	PACTwareUserInterfaceInformation IPACTwareControlInformation.EndGetUserInterfaceInfo(IAsyncResult asyncResult)
	{
		return AsyncResultFactory.EndAction<PACTwareUserInterfaceInformation>(asyncResult);
	}

	/// <summary>
	/// Adopts the base id the first time it is read while no tag is set; after that the stored tag
	/// is returned unchanged.
	/// </summary>
	protected override string IPACTwareDescriptor_id
	{
		get
		{
			if (m_SystemTag == "")
			{
				m_SystemTag = base.IPACTwareDescriptor_id;
			}
			return m_SystemTag;
		}
	}

	/// <summary>
	/// Fixed object type that marks this descriptor as a channel node.
	/// </summary>
	protected override PACTwareEnumObjectTyp IPACTwareDescriptor_ObjectTyp
	{
		get { return PACTwareEnumObjectTyp.Channelnode; }
	}

	private void ActionAddObjectCallbackObserver(object state)
	{
		// Does not record the observer. It raises AddObjectCallbackObserverEvent with the invoke
		// id and a false result, then completes the caller's result with that same false.
		try
		{
			PWDebug.TraceIn();
			ActionParameterResult1<object> ap = (ActionParameterResult1<object>)state;
			AsyncResult<bool> result = (AsyncResult<bool>)ap.AsyncResult;
			Exception ex = null;
			bool blRes = false;
			EventHandler<PACTwareEventActionBaseArgs> d = m_AddObjectCallbackObserverEvent;
			if (d != null)
			{
				d(this, new PACTwareEventActionBaseArgs(ap.InvokeId, blRes, ex));
			}
			if (ex != null)
			{
				result.SetAsCompleted(ex, false);
			}
			else
			{
				result.SetAsCompleted(blRes, false);
			}
			PWDebug.TraceOut();
		}
		catch (Exception ex)
		{
			PWDebug.ShowException(ex);
		}
	}

	IAsyncResult IPACTwareProjectNode.BeginAddObjectCallbackObserver(string invokeid, object observer, AsyncCallback callback, object state)
	{
		// Packs the invoke id and the observer with a fresh AsyncResult<bool>; the action receives
		// them as its state object.
		return AsyncResultFactory.StartAction(new ActionParameterResult1<object>(new AsyncResult<bool>(callback, state), invokeid, observer), ActionAddObjectCallbackObserver);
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
			{
				m_AddObjectCallbackObserverEvent += value;
			}
		}
		remove
		{
			lock (this)
			{
				m_AddObjectCallbackObserverEvent -= value;
			}
		}
	}

	string IPACTwareProjectNode.Address
	{
		get { return m_Address; }
	}

	event EventHandler<PACTwareEventBaseArgs> IPACTwareProjectNode.AddressEvent
	{
		add
		{
			lock (this)
			{
				m_AddressEvent += value;
			}
		}
		remove
		{
			lock (this)
			{
				m_AddressEvent -= value;
			}
		}
	}

	string IPACTwareProjectNode.Caption
	{
		get { return m_Caption; }
	}

	event EventHandler<PACTwareEventBaseArgs> IPACTwareProjectNode.CaptionEvent
	{
		add
		{
			lock (this)
			{
				m_CaptionEvent += value;
			}
		}
		remove
		{
			lock (this)
			{
				m_CaptionEvent -= value;
			}
		}
	}

	IPACTwareCatalogueNode IPACTwareProjectNode.CatalogueObject
	{
		get { return m_CatalogueNode; }
	}

	ReadOnlyCollection<IPACTwareProjectNode> IPACTwareProjectNode.Children
	{
		// Returns a read-only copy taken under the list lock, so callers can iterate it while
		// children are added or removed. After Dispose it returns an empty collection.
		get
		{
			List<IPACTwareProjectNode> children = null;
			if (m_ChildrenCol != null)
			{
				lock (m_ChildrenCol)
				{
					children = new List<IPACTwareProjectNode>(m_ChildrenCol);
				}
			}
			else
			{
				children = new List<IPACTwareProjectNode>();
			}
			return children.AsReadOnly();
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
			{
				m_ChangeStateEvent += value;
			}
		}
		remove
		{
			lock (this)
			{
				m_ChangeStateEvent -= value;
			}
		}
	}

	string IPACTwareProjectNode.Comment
	{
		get { return m_Comment; }
	}

	event EventHandler<PACTwareEventBaseArgs> IPACTwareProjectNode.CommentEvent
	{
		add
		{
			lock (this)
			{
				m_CommentEvent += value;
			}
		}
		remove
		{
			lock (this)
			{
				m_CommentEvent -= value;
			}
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
			{
				m_DeviceChangeStateEvent += value;
			}
		}
		remove
		{
			lock (this)
			{
				m_DeviceChangeStateEvent -= value;
			}
		}
	}

	string IPACTwareProjectNode.DeviceName
	{
		get { return m_DeviceName; }
	}

	event EventHandler<PACTwareEventBaseArgs> IPACTwareProjectNode.DeviceNameEvent
	{
		add
		{
			lock (this)
			{
				m_DeviceNameEvent += value;
			}
		}
		remove
		{
			lock (this)
			{
				m_DeviceNameEvent -= value;
			}
		}
	}

	private void ActionForceLoad(object state)
	{
		// Consistent with Loaded always returning true, the action reports success: ForceLoadEvent
		// is raised with true and the caller's result completes with true.
		try
		{
			PWDebug.TraceIn();
			ActionParameter ap = (ActionParameter)state;
			AsyncResult<bool> result = (AsyncResult<bool>)ap.AsyncResult;
			Exception ex = null;
			bool blRes = false;
			try
			{
				blRes = true;
			}
			catch (Exception e)
			{
				ex = e;
			}
			EventHandler<PACTwareEventActionBaseArgs> d = m_ForceLoadEvent;
			if (d != null)
			{
				d(this, new PACTwareEventActionBaseArgs(ap.InvokeId, blRes, ex));
			}
			if (ex != null)
			{
				result.SetAsCompleted(ex, false);
			}
			else
			{
				result.SetAsCompleted(blRes, false);
			}
			PWDebug.TraceOut();
		}
		catch (Exception ex)
		{
			PWDebug.ShowException(ex);
		}
	}

	IAsyncResult IPACTwareProjectNode.BeginForceLoad(string invokeid, AsyncCallback callback, object state)
	{
		return AsyncResultFactory.StartAction(new ActionParameter(new AsyncResult<bool>(callback, state), invokeid), ActionForceLoad);
	}


	bool IPACTwareProjectNode.EndForceLoad(IAsyncResult asyncResult)
	{
		return AsyncResultFactory.EndActionBool(asyncResult);
	}

	event EventHandler<PACTwareEventActionBaseArgs> IPACTwareProjectNode.ForceLoadEvent
	{
		add
		{
			lock (this)
			{
				m_ForceLoadEvent += value;
			}
		}
		remove
		{
			lock (this)
			{
				m_ForceLoadEvent -= value;
			}
		}
	}

	private void ActionGetMenu(object state)
	{
		// Builds no menu items, so the result completes with a null collection, which EndGetMenu
		// passes on to the caller.
		try
		{
			PWDebug.TraceIn();
			ActionParameterResult1<PACTwareEnumMenuTyp> ap = (ActionParameterResult1<PACTwareEnumMenuTyp>)state;
			AsyncResult<ReadOnlyCollection<PACTwareMenuItem>> result = (AsyncResult<ReadOnlyCollection<PACTwareMenuItem>>)ap.AsyncResult;
			Exception ex = null;
			List<PACTwareMenuItem> lst = null;
			if (ex != null)
			{
				result.SetAsCompleted(ex, false);
			}
			else if (lst != null)
			{
				result.SetAsCompleted(lst.AsReadOnly(), false);
			}
			else
			{
				result.SetAsCompleted((ReadOnlyCollection<PACTwareMenuItem>)null, false);
			}
			PWDebug.TraceOut();
		}
		catch (Exception ex)
		{
			PWDebug.ShowException(ex);
		}
	}

	IAsyncResult IPACTwareProjectNode.BeginGetMenu(PACTwareEnumMenuTyp type, AsyncCallback callback, object state)
	{
		return AsyncResultFactory.StartAction(new ActionParameterResult1<PACTwareEnumMenuTyp>(new AsyncResult<ReadOnlyCollection<PACTwareMenuItem>>(callback, state), "", type), ActionGetMenu);
	}

	ReadOnlyCollection<PACTwareMenuItem> IPACTwareProjectNode.EndGetMenu(IAsyncResult asyncResult)
	{
		return AsyncResultFactory.EndAction<ReadOnlyCollection<PACTwareMenuItem>>(asyncResult);
	}

	event EventHandler<PACTwareEventBaseArgs> IPACTwareProjectNode.MenuChangedEvent
	{
		add
		{
			lock (this)
			{
				m_MenuChangedEvent += value;
			}
		}
		remove
		{
			lock (this)
			{
				m_MenuChangedEvent -= value;
			}
		}
	}

	private void ActionGetObjectPointer(object state)
	{
		// Completes with a null pointer. GetObjectPointerEvent is raised with a success flag
		// derived from the pointer being non-null, which here is false.
		try
		{
			PWDebug.TraceIn();
			ActionParameter ap = (ActionParameter)state;
			AsyncResult<object> result = (AsyncResult<object>)ap.AsyncResult;
			Exception ex = null;
			object objectpointer = null;
			EventHandler<PACTwareEventActionObjectArgs> d = m_GetObjectPointerEvent;
			if (d != null)
			{
				d(this, new PACTwareEventActionObjectArgs(ap.InvokeId, (objectpointer != null), ex, objectpointer));
			}
			if (ex != null)
			{
				result.SetAsCompleted((object)ex, false);
			}
			else
			{
				result.SetAsCompleted(objectpointer, false);
			}
			PWDebug.TraceOut();
		}
		catch (Exception ex)
		{
			PWDebug.ShowException(ex);
		}
	}

	IAsyncResult IPACTwareProjectNode.BeginGetObjectPointer(string invokeid, AsyncCallback callback, object state)
	{
		return AsyncResultFactory.StartAction(new ActionParameter(new AsyncResult<object>(callback, state), invokeid), ActionGetObjectPointer);
	}

	object IPACTwareProjectNode.EndGetObjectPointer(IAsyncResult asyncResult)
	{
		return AsyncResultFactory.EndAction<object>(asyncResult);
	}

	event EventHandler<PACTwareEventActionObjectArgs> IPACTwareProjectNode.GetObjectPointerEvent
	{
		add
		{
			lock (this)
			{
				m_GetObjectPointerEvent += value;
			}
		}
		remove
		{
			lock (this)
			{
				m_GetObjectPointerEvent -= value;
			}
		}
	}

	private void ActionGetPersistentData(object state)
	{
		// Looks up the stored string for the descriptor's Id; an unknown id gives an empty string
		// rather than an error. The event's success flag is true only for a non-empty value, so an
		// entry stored as "" reports false. After Dispose the map is null, and the lookup's
		// exception becomes the completion result.
		try
		{
			PWDebug.TraceIn();
			ActionParameterResult1<IPACTwareDescriptor> ap = (ActionParameterResult1<IPACTwareDescriptor>)state;
			AsyncResult<string> result = (AsyncResult<string>)ap.AsyncResult;
			Exception ex = null;
			string res = "";
			try
			{
				if (!m_PersDataCol.TryGetValue(ap.Result1.Id, out res))
				{
					res = "";
				}
			}
			catch (Exception e)
			{
				ex = e;
			}
			EventHandler<PACTwareEventActionPersistentDataArgs> d = m_GetPersistentDataEvent;
			if (d != null)
			{
				d(this, new PACTwareEventActionPersistentDataArgs(ap.InvokeId, (!string.IsNullOrEmpty(res)), ex, res));
			}
			if (ex != null)
			{
				result.SetAsCompleted(ex, false);
			}
			else
			{
				result.SetAsCompleted(res, false);
			}
			PWDebug.TraceOut();
		}
		catch (Exception ex)
		{
			PWDebug.ShowException(ex);
		}
	}

	IAsyncResult IPACTwareNodePersistentData.BeginGetPersistentData(string invokeid, IPACTwareDescriptor Descriptor, AsyncCallback callback, object state)
	{
		// The descriptor selects the map entry by its Id. The value was stored through
		// BeginSetPersistentData or loaded by the constructor.
		return AsyncResultFactory.StartAction(new ActionParameterResult1<IPACTwareDescriptor>(new AsyncResult<string>(callback, state), invokeid, Descriptor), ActionGetPersistentData);
	}

	string IPACTwareNodePersistentData.EndGetPersistentData(IAsyncResult asyncResult)
	{
		return AsyncResultFactory.EndActionString(asyncResult);
	}

	event EventHandler<PACTwareEventActionPersistentDataArgs> IPACTwareNodePersistentData.GetPersistentDataEvent
	{
		add
		{
			lock (this)
			{
				m_GetPersistentDataEvent += value;
			}
		}
		remove
		{
			lock (this)
			{
				m_GetPersistentDataEvent -= value;
			}
		}
	}

	private void ActionGetPrintStream(object state)
	{
		// Produces an empty print document, so the event's success flag is false and the caller
		// receives an empty string.
		try
		{
			PWDebug.TraceIn();
			ActionParameterResult2<PACTwareEnumUserinterfaceType, string> ap = (ActionParameterResult2<PACTwareEnumUserinterfaceType, string>)state;
			AsyncResult<string> result = (AsyncResult<string>)ap.AsyncResult;
			Exception ex = null;
			string printdocument = "";
			EventHandler<PACTwareEventActionPrintStreamArgs> d = m_GetPrintStreamEvent;
			if (d != null)
			{
				d(this, new PACTwareEventActionPrintStreamArgs(ap.InvokeId, (!string.IsNullOrEmpty(printdocument)), ex, printdocument));
			}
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
		catch (Exception ex)
		{
			PWDebug.ShowException(ex);
		}
	}

	IAsyncResult IPACTwareProjectNode.BeginGetPrintStream(string invokeid, PACTwareEnumUserinterfaceType type, string typinfo, AsyncCallback callback, object state)
	{
		return AsyncResultFactory.StartAction(new ActionParameterResult2<PACTwareEnumUserinterfaceType, string>(new AsyncResult<string>(callback, state), invokeid, type, typinfo), ActionGetPrintStream);
	}

	string IPACTwareProjectNode.EndGetPrintStream(IAsyncResult asyncResult)
	{
		return AsyncResultFactory.EndActionString(asyncResult);
	}

	event EventHandler<PACTwareEventActionPrintStreamArgs> IPACTwareProjectNode.GetPrintStreamEvent
	{
		add
		{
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

	System.Drawing.Icon IPACTwareProjectNode.Icon
	{
		// The same shared icon instance for every channel node.
		get { return m_Icon; }
	}

	event EventHandler<PACTwareEventBaseArgs> IPACTwareProjectNode.IconEvent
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

	bool IPACTwareProjectNode.Loaded
	{
		// Always true, and LoadException below is always null, so hosts see a channel as loaded
		// without a load step.
		get { return true; }
	}

	event EventHandler<PACTwareEventBaseArgs> IPACTwareProjectNode.LoadedEvent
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

	Exception IPACTwareProjectNode2.LoadException
	{
		get { return null; }
	}

	PACTwareEnumProjectNodeTyp IPACTwareProjectNode.NodeTyp
	{
		get { return PACTwareEnumProjectNodeTyp.Channel; }
	}

	PACTwareEnumNodeOnlineState IPACTwareProjectNode.OnlineState
	{
		get { return m_OnlineState; }
	}

	event EventHandler<PACTwareEventBaseArgs> IPACTwareProjectNode.OnlineStateEvent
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

	ReadOnlyCollection<IPACTwareProjectNode> IPACTwareProjectNode.Parents
	{
		get
		{
			List<IPACTwareProjectNode> parents = null;
			if (m_ParentCol != null)
			{
				parents = new List<IPACTwareProjectNode>(m_ParentCol);
			}
			else
			{
				parents = new List<IPACTwareProjectNode>();
			}
			return parents.AsReadOnly();
		}
	}

	PACTwareEnumProjectNodeState IPACTwareProjectNode.ProjectNodeState
	{
		// Always State_OK.
		get { return PACTwareEnumProjectNodeState.State_OK; }
	}

	event EventHandler<PACTwareEventBaseArgs> IPACTwareProjectNode.ProjectNodeStateEvent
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

	private void ActionReleaseObjectPointer(object state)
	{
		// Reports success: ReleaseObjectPointerEvent is raised with true and the result completes
		// with true. GetObjectPointer hands out null, so there is no pointer to release.
		try
		{
			PWDebug.TraceIn();
			ActionParameter ap = (ActionParameter)state;
			AsyncResult<bool> result = (AsyncResult<bool>)ap.AsyncResult;
			Exception ex = null;
			bool blRes = false;
			try
			{
				blRes = true;
			}
			catch (Exception e)
			{
				ex = e;
			}
			EventHandler<PACTwareEventActionBaseArgs> d = m_ReleaseObjectPointerEvent;
			if (d != null)
			{
				d(this, new PACTwareEventActionBaseArgs(ap.InvokeId, blRes, ex));
			}
			if (ex != null)
			{
				result.SetAsCompleted(ex, false);
			}
			else
			{
				result.SetAsCompleted(blRes, false);
			}
			PWDebug.TraceOut();
		}
		catch (Exception ex)
		{
			PWDebug.ShowException(ex);
		}
	}

	IAsyncResult IPACTwareProjectNode.BeginReleaseObjectPointer(string invokeid, AsyncCallback callback, object state)
	{
		return AsyncResultFactory.StartAction(new ActionParameter(new AsyncResult<bool>(callback, state), invokeid), ActionReleaseObjectPointer);
	}

	bool IPACTwareProjectNode.EndReleaseObjectPointer(IAsyncResult asyncResult)
	{
		return AsyncResultFactory.EndActionBool(asyncResult);
	}

	event EventHandler<PACTwareEventActionBaseArgs> IPACTwareProjectNode.ReleaseObjectPointerEvent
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

	private void ActionRemoveObjectCallbackObserver(object state)
	{
		// Like adding an observer, removal reports false through both the event and the completed
		// result.
		try
		{
			PWDebug.TraceIn();
			ActionParameterResult1<object> ap = (ActionParameterResult1<object>)state;
			AsyncResult<bool> result = (AsyncResult<bool>)ap.AsyncResult;
			Exception ex = null;
			bool blRes = false;
			EventHandler<PACTwareEventActionBaseArgs> d = m_RemoveObjectCallbackObserverEvent;
			if (d != null)
			{
				d(this, new PACTwareEventActionBaseArgs(ap.InvokeId, blRes, ex));
			}
			if (ex != null)
			{
				result.SetAsCompleted(ex, false);
			}
			else
			{
				result.SetAsCompleted(blRes, false);
			}
			PWDebug.TraceOut();
		}
		catch (Exception ex)
		{
			PWDebug.ShowException(ex);
		}
	}

	IAsyncResult IPACTwareProjectNode.BeginRemoveObjectCallbackObserver(string invokeid, object observer, AsyncCallback callback, object state)
	{
		return AsyncResultFactory.StartAction(new ActionParameterResult1<object>(new AsyncResult<bool>(callback, state), invokeid, observer), ActionRemoveObjectCallbackObserver);
	}

	bool IPACTwareProjectNode.EndRemoveObjectCallbackObserver(IAsyncResult asyncResult)
	{
		return AsyncResultFactory.EndActionBool(asyncResult);
	}

	event EventHandler<PACTwareEventActionBaseArgs> IPACTwareProjectNode.RemoveObjectCallbackObserverEvent
	{
		add
		{
			lock (this)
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

	private void ActionSetPersistentData(object state)
	{
		// Replaces any existing entry for the descriptor's Id under the map lock, so a second set
		// with the same id overwrites instead of throwing from Add. It then starts a project
		// change and reports success through SetPersistentDataEvent and the completion. Example:
		// setting id X to "a" and then "b" leaves one entry "b", which is written as one
		// DataIdN/DataN pair at the next save.
		try
		{
			PWDebug.TraceIn();
			bool blRes = false;
			ActionParameterResult2<IPACTwareDescriptor, string> ap = (ActionParameterResult2<IPACTwareDescriptor, string>)state;
			AsyncResult<bool> result = (AsyncResult<bool>)ap.AsyncResult;
			Exception ex = null;
			try
			{
				lock (m_PersDataCol)
				{
					if (m_PersDataCol.ContainsKey(ap.Result1.Id))
					{
						m_PersDataCol.Remove(ap.Result1.Id);
					}
					m_PersDataCol.Add(ap.Result1.Id, ap.Result2);
				}
				// Starts the project change with a new GUID and does not wait on the returned
				// result; only an exception thrown synchronously here becomes the completion
				// result.
				m_PWDOInt.PWBO.Project.BeginTriggerProjectChange(clsGuid.GetGuid(false), null, null);
				blRes = true;
			}
			catch (Exception e)
			{
				ex = e;
			}
			EventHandler<PACTwareEventActionBaseArgs> d = m_SetPersistentDataEvent;
			if (d != null)
			{
				d(this, new PACTwareEventActionBaseArgs(ap.InvokeId, blRes, ex));
			}
			if (ex != null)
			{
				result.SetAsCompleted(ex, false);
			}
			else
			{
				result.SetAsCompleted(blRes, false);
			}
			PWDebug.TraceOut();
		}
		catch (Exception ex)
		{
			PWDebug.ShowException(ex);
		}
	}

	IAsyncResult IPACTwareNodePersistentData.BeginSetPersistentData(string invokeid, IPACTwareDescriptor Descriptor, string data, AsyncCallback callback, object state)
	{
		return AsyncResultFactory.StartAction(new ActionParameterResult2<IPACTwareDescriptor, string>(new AsyncResult<bool>(callback, state), invokeid, Descriptor, data), ActionSetPersistentData);
	}

	bool IPACTwareNodePersistentData.EndSetPersistentData(IAsyncResult asyncResult)
	{
		return AsyncResultFactory.EndActionBool(asyncResult);
	}

	event EventHandler<PACTwareEventActionBaseArgs> IPACTwareNodePersistentData.SetPersistentDataEvent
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

	IAsyncResult IPACTwareProjectNode.BeginSetChildAddress(string childsystemtag, object addressinfo, AsyncCallback callback, object state)
	{
		// Returns null instead of an IAsyncResult, and EndSetChildAddress always answers false, so
		// callers get no result object to wait on.
		return null;
	}

	bool IPACTwareProjectNode.EndSetChildAddress(IAsyncResult asyncResult)
	{
		return false;
	}

	private void ActionSetSortKey(object state)
	{
		// Leaves m_SortKey unchanged and reports false through SetSortKeyEvent and the completed
		// result.
		try
		{
			PWDebug.TraceIn();
			bool blRes = false;
			ActionParameterResult1<string> ap = (ActionParameterResult1<string>)state;
			AsyncResult<bool> result = (AsyncResult<bool>)ap.AsyncResult;
			Exception ex = null;
			EventHandler<PACTwareEventActionBaseArgs> d = m_SetSortKeyEvent;
			if (d != null)
			{
				d(this, new PACTwareEventActionBaseArgs(ap.InvokeId, blRes, ex));
			}
			if (ex != null)
			{
				result.SetAsCompleted(ex, false);
			}
			else
			{
				result.SetAsCompleted(blRes, false);
			}
			PWDebug.TraceOut();
		}
		catch (Exception ex)
		{
			PWDebug.ShowException(ex);
		}
	}

	IAsyncResult IPACTwareProjectNode.BeginSetSortKey(string invokeid, string sortkey, AsyncCallback callback, object state)
	{
		return AsyncResultFactory.StartAction(new ActionParameterResult1<string>(new AsyncResult<bool>(callback, state), invokeid, sortkey), ActionSetSortKey);
	}

	bool IPACTwareProjectNode.EndSetSortKey(IAsyncResult asyncResult)
	{
		return AsyncResultFactory.EndActionBool(asyncResult);
	}

	event EventHandler<PACTwareEventActionBaseArgs> IPACTwareProjectNode.SetSortKeyEvent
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

	private void ActionSetTagname(object state)
	{
		// Leaves m_Tagname unchanged and reports false through SetTagnameEvent and the completed
		// result.
		try
		{
			PWDebug.TraceIn();
			bool blRes = false;
			ActionParameterResult1<string> ap = (ActionParameterResult1<string>)state;
			AsyncResult<bool> result = (AsyncResult<bool>)ap.AsyncResult;
			Exception ex = null;
			EventHandler<PACTwareEventActionBaseArgs> d = m_SetTagnameEvent;
			if (d != null)
			{
				d(this, new PACTwareEventActionBaseArgs(ap.InvokeId, blRes, ex));
			}
			if (ex != null)
			{
				result.SetAsCompleted(ex, false);
			}
			else
			{
				result.SetAsCompleted(blRes, false);
			}
			PWDebug.TraceOut();
		}
		catch (Exception ex)
		{
			PWDebug.ShowException(ex);
		}
	}

	IAsyncResult IPACTwareProjectNode.BeginSetTagname(string invokeid, string tagname, AsyncCallback callback, object state)
	{
		return AsyncResultFactory.StartAction(new ActionParameterResult1<string>(new AsyncResult<bool>(callback, state), invokeid, tagname), ActionSetTagname);
	}

	bool IPACTwareProjectNode.EndSetTagname(IAsyncResult asyncResult)
	{
		return AsyncResultFactory.EndActionBool(asyncResult);
	}

	event EventHandler<PACTwareEventActionBaseArgs> IPACTwareProjectNode.SetTagnameEvent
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
		// Changes visibility only when the value differs, and raises VisibleEvent only in that
		// case. The request succeeds either way, so setting the current value returns true without
		// a VisibleEvent. The change state is not touched, but the new value is written at the
		// next save.
		try
		{
			PWDebug.TraceIn();
			bool blRes = false;
			ActionParameterResult1<bool> ap = (ActionParameterResult1<bool>)state;
			AsyncResult<bool> result = (AsyncResult<bool>)ap.AsyncResult;
			Exception ex = null;
			try
			{
				if (m_Visible != ap.Result1)
				{
					m_Visible = ap.Result1;
					EventHandler<PACTwareEventBaseArgs> dv = m_VisibleEvent;
					if (dv != null)
					{
						dv(this, new PACTwareEventBaseArgs());
					}
				}
				blRes = true;
			}
			catch (Exception e)
			{
				ex = e;
			}
			EventHandler<PACTwareEventActionBaseArgs> d = m_SetVisibleEvent;
			if (d != null)
			{
				d(this, new PACTwareEventActionBaseArgs(ap.InvokeId, blRes, ex));
			}
			if (ex != null)
			{
				result.SetAsCompleted(ex, false);
			}
			else
			{
				result.SetAsCompleted(blRes, false);
			}
			PWDebug.TraceOut();
		}
		catch (Exception ex)
		{
			PWDebug.ShowException(ex);
		}
	}

	IAsyncResult IPACTwareProjectNode.BeginSetVisible(string invokeid, bool visible, AsyncCallback callback, object state)
	{
		return AsyncResultFactory.StartAction(new ActionParameterResult1<bool>(new AsyncResult<bool>(callback, state), invokeid, visible), ActionSetVisible);
	}

	bool IPACTwareProjectNode.EndSetVisible(IAsyncResult asyncResult)
	{
		return AsyncResultFactory.EndActionBool(asyncResult);
	}

	event EventHandler<PACTwareEventActionBaseArgs> IPACTwareProjectNode.SetVisibleEvent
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

	string IPACTwareProjectNode.SortKey
	{
		get { return m_SortKey; }
	}

	event EventHandler<PACTwareEventBaseArgs> IPACTwareProjectNode.SortKeyEvent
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

	string IPACTwareProjectNode.Tagname
	{
		get { return m_Tagname; }
	}

	event EventHandler<PACTwareEventBaseArgs> IPACTwareProjectNode.TagnameEvent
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

	bool IPACTwareProjectNode.Visible
	{
		get { return m_Visible; }
	}

	event EventHandler<PACTwareEventBaseArgs> IPACTwareProjectNode.VisibleEvent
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

	private void PWDB_AddPersistentObject(IAsyncResult result)
	{
		// Completion callback for the database registration made in the constructor. It takes the
		// new item, labels it "CHANNEL" and adds an empty "Data" sub-item, which
		// PWDB_BeforeSaveEvent fills before each save.
		try
		{
			PWDebug.TraceIn();
			m_PersistentDataItem = m_PWDOInt.PWBO.Database.EndAddPersistentObject(result);
			m_PersistentDataItem.Value = "CHANNEL";
			m_PersistentDataItem.AddItem("Data", null);
			PWDebug.TraceOut();
		}
		catch (Exception ex)
		{
			PWDebug.ShowException(ex);
		}
	}

	private void PWDB_BeforeSaveEvent(object sender, PACTwareEventBaseArgs e)
	{
		// Serializes the node into the item's "Data" text right before the database saves. The
		// fixed fields go first, then each map entry as a numbered pair starting at 1 so that the
		// constructor's loop can read them back. Example: with entries a and b the writer emits
		// DataId1=a, Data1, DataId2=b, Data2. Nothing is written while no item is set.
		try
		{
			PWDebug.TraceIn();
			// Works on a local copy, so Dispose clearing the field cannot null the item between
			// the check and the write.
			IPACTwarePersistentDataItem pdi = m_PersistentDataItem;
			if (pdi != null)
			{
				using (MemoryStream stream = new MemoryStream())
				{
					using (PWDataWriter data = new PWDataWriter(stream, "CHANNEL", "50"))
					{
						int cnt = 0;
						data.AddData("Name", m_ChannelName);
						data.AddData("SingleChannel", m_SingleChannelFlag);
						data.AddData("Visible", m_Visible);
						data.AddData("ChangeDate", m_ChangeDate);
						data.AddData("CreationDate", m_CreationDate);
						data.AddData("Comment", m_Comment);
						lock (m_PersDataCol)
						{
							foreach (KeyValuePair<string, string> entry in m_PersDataCol)
							{
								data.AddData("DataId" + (cnt + 1).ToString(), entry.Key);
								data.AddData("Data" + (cnt + 1).ToString(), entry.Value);
								cnt++;
							}
						}
						// The writer is closed before the stream is read, so its finished output
						// is what gets stored as UTF-8 text.
						data.Close();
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

	private void PWDB_AfterSaveEvent(object sender, PACTwareEventActionProjectArgs e)
	{
		// Clears both flags first; otherwise SetChangeState would turn the requested OK back into
		// Changed. Example: after a comment edit the state is Changed, and once the save completes
		// it becomes OK and ChangeStateEvent fires.
		try
		{
			PWDebug.TraceIn();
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

	//INTERN INTERFACE FUNCTIONS

	private void ActionAddChildValid(object state)
	{
		try
		{
			// Accepts any catalogue node as a child and completes with true.
			PWDebug.TraceIn();
			ActionParameterResult1<IPACTwareCatalogueNode> ap = (ActionParameterResult1<IPACTwareCatalogueNode>)state;
			AsyncResult<bool> result = (AsyncResult<bool>)ap.AsyncResult;
			Exception ex = null;
			bool blRes = false;
			try
			{
				blRes = true;
			}
			catch (Exception e)
			{
				ex = e;
			}
			if (ex != null)
			{
				result.SetAsCompleted(ex, false);
			}
			else
			{
				result.SetAsCompleted(blRes, false);
			}
			PWDebug.TraceOut();
		}
		catch (Exception ex)
		{
			PWDebug.ShowException(ex);
		}
	}

	IAsyncResult IPACTwareProjectNodeInt.BeginAddChildValid(IPACTwareCatalogueNode node, AsyncCallback callback, object state)
	{
		return AsyncResultFactory.StartAction(new ActionParameterResult1<IPACTwareCatalogueNode>(new AsyncResult<bool>(callback, state), "", node), ActionAddChildValid);
	}

	bool IPACTwareProjectNodeInt.EndAddChildValid(IAsyncResult asyncResult)
	{
		return AsyncResultFactory.EndActionBool(asyncResult);
	}

	bool IPACTwareProjectNodeInt.CancelDownload(IAsyncResult asyncResult)
	{
		// No download is cancelled; the call returns false.
		bool blRes = false;
		try
		{
			PWDebug.TraceIn();
			PWDebug.TraceOut();
		}
		catch (Exception ex)
		{
			PWDebug.ShowException(ex);
		}
		return blRes;
	}

	bool IPACTwareProjectNodeInt.CancelUpload(IAsyncResult asyncResult)
	{
		// No upload is cancelled; the call returns false.
		bool blRes = false;
		try
		{
			PWDebug.TraceIn();
			PWDebug.TraceOut();
		}
		catch (Exception ex)
		{
			PWDebug.ShowException(ex);
		}
		return blRes;
	}

	private void ActionConnect(object state)
	{
		try
		{
			// Completes immediately with no error.
			PWDebug.TraceIn();
			AsyncResultNoResult result = (AsyncResultNoResult)((ActionParameter)state).AsyncResult;
			Exception ex = null;
			result.SetAsCompleted(ex, false);
			PWDebug.TraceOut();
		}
		catch (Exception ex)
		{
			PWDebug.ShowException(ex);
		}
	}

	IAsyncResult IPACTwareProjectNodeInt.BeginConnect(string invokeid, bool verbose, AsyncCallback callback, object state)
	{
		return AsyncResultFactory.StartAction(new ActionParameter(new AsyncResultNoResult(callback, state), ""), ActionConnect);
	}

	void IPACTwareProjectNodeInt.EndConnect(IAsyncResult asyncResult)
	{
		AsyncResultFactory.EndAction(asyncResult);
	}

	IPACTwareDeviceInt IPACTwareProjectNodeInt.DeviceObject
	{
		get { return m_PWDO; }
	}

	private void ActionDisconnect(object state)
	{
		try
		{
			// Completes immediately with no error, whatever the force flag.
			PWDebug.TraceIn();
			AsyncResultNoResult result = (AsyncResultNoResult)((ActionParameterResult1<bool>)state).AsyncResult;
			Exception ex = null;
			result.SetAsCompleted(ex, false);
			PWDebug.TraceOut();
		}
		catch (Exception ex)
		{
			PWDebug.ShowException(ex);
		}
	}

	IAsyncResult IPACTwareProjectNodeInt.BeginDisconnect(string invokeid, bool force, bool verbose, AsyncCallback callback, object state)
	{
		return AsyncResultFactory.StartAction(new ActionParameterResult1<bool>(new AsyncResult<Exception>(callback, state), "", force), ActionDisconnect);
	}

	void IPACTwareProjectNodeInt.EndDisconnect(IAsyncResult asyncResult)
	{
		AsyncResultFactory.EndAction(asyncResult);
	}

	private void ActionDownload(object state)
	{
		try
		{
			// Completes with false unless the result has already been completed.
			PWDebug.TraceIn();
			AsyncResult<bool> result = (AsyncResult<bool>)((ActionParameter)state).AsyncResult;
			Exception ex = null;
			bool blRes = false;
			if (!blRes && !result.IsCompleted)
			{
				if (ex != null)
				{
					result.SetAsCompleted(ex, false);
				}
				else
				{
					result.SetAsCompleted(blRes, false);
				}
			}
			PWDebug.TraceOut();
		}
		catch (Exception ex)
		{
			PWDebug.ShowException(ex);
		}
	}

	IAsyncResult IPACTwareProjectNodeInt.BeginDownload(AsyncCallback callback, object state)
	{
		return AsyncResultFactory.StartAction(new ActionParameter(new AsyncResult<bool>(callback, state), ""), ActionDownload);
	}

	bool IPACTwareProjectNodeInt.EndDownload(IAsyncResult asyncResult)
	{
		return AsyncResultFactory.EndActionBool(asyncResult);
	}

	bool IPACTwareProjectNodeInt.FunctionAvailable(PACTwareEnumNodeFunction typ)
	{
		// Only Name and Caption are reported as available; every other function gives false.
		bool blRes = false;
		try
		{
			PWDebug.TraceIn();
			switch (typ)
			{
				case PACTwareEnumNodeFunction.Name:
				case PACTwareEnumNodeFunction.Caption:
					blRes = true;
					break;
			}
			PWDebug.TraceOut();
		}
		catch (Exception ex)
		{
			PWDebug.ShowException(ex);
		}
		return blRes;
	}

	private void ActionGetPersistentDataInt(object state)
	{
		try
		{
			// Returns the item's Clone() rather than the item itself. With the reset flag, the
			// change flags and state are cleared directly, bypassing SetChangeState, so no
			// ChangeStateEvent is raised and ChangeDate is left as it is.
			PWDebug.TraceIn();
			ActionParameterResult1<bool> ap = (ActionParameterResult1<bool>)state;
			AsyncResult<IPACTwarePersistentDataItem> result = (AsyncResult<IPACTwarePersistentDataItem>)ap.AsyncResult;
			Exception ex = null;
			IPACTwarePersistentDataItem item = null;
			try
			{
				if(ap.Result1)
				{
					m_CommentChanged = false;
					m_PersistentDataChanged = false;
					m_ChangeState = PACTwareEnumNodeChangeState.OK;
				}
				item = m_PersistentDataItem.Clone();
			}
			catch(Exception e)
			{
				ex = e;
			}
			if(ex != null)
			{
				result.SetAsCompleted(ex, false);
			}
			else
			{
				result.SetAsCompleted(item, false);
			}
			PWDebug.TraceOut();
		}
		catch (Exception ex)
		{
			PWDebug.ShowException(ex);
		}
	}

	IAsyncResult IPACTwareProjectNodeInt.BeginGetPersistentData(bool resetchangedflag, AsyncCallback callback, object state)
	{
		// The resetchangedflag travels as Result1 of the action parameter and is read by the
		// action.
		return AsyncResultFactory.StartAction(new ActionParameterResult1<bool>(new AsyncResult<IPACTwarePersistentDataItem>(callback, state), "", resetchangedflag), ActionGetPersistentDataInt);
	}

	IPACTwarePersistentDataItem IPACTwareProjectNodeInt.EndGetPersistentData(IAsyncResult asyncResult)
	{
		return AsyncResultFactory.EndAction<IPACTwarePersistentDataItem>(asyncResult);
	}

	private void ActionGetWindowControl(object state)
	{
		try
		{
			PWDebug.TraceIn();
			ActionParameterResult2<PACTwareEnumUserinterfaceType, string> ap = (ActionParameterResult2<PACTwareEnumUserinterfaceType, string>)state;
			AsyncResult<IPACTwareControl> result = (AsyncResult<IPACTwareControl>)ap.AsyncResult;
			Exception ex = null;
			IPACTwareControl ui = null;
			if (ex != null)
			{
				result.SetAsCompleted(ex, false);
			}
			else
			{
				result.SetAsCompleted(ui, false);
			}
			PWDebug.TraceOut();
		}
		catch (Exception ex)
		{
			PWDebug.ShowException(ex);
		}
	}

	IAsyncResult IPACTwareProjectNodeInt.BeginGetWindowControl(PACTwareEnumUserinterfaceType uityp, string typinfo, AsyncCallback callback, object state)
	{
		// Unlike the other Begin methods, this one passes the UI kernel's GUIThreadInvoker to
		// StartAction; the action completes with a null control.
		return AsyncResultFactory.StartAction(new ActionParameterResult2<PACTwareEnumUserinterfaceType, string>(new AsyncResult<IPACTwareControl>(callback, state), "", uityp, typinfo), ActionGetWindowControl, m_PWDOInt.PWPOUiKernel.GUIThreadInvoker);
	}

	IPACTwareControl IPACTwareProjectNodeInt.EndGetWindowControl(IAsyncResult asyncResult)
	{
		return AsyncResultFactory.EndAction<IPACTwareControl>(asyncResult);
	}

	private void ActionOnAddChild(object state)
	{
		try
		{
			// Adds the node to the children under the list lock and reports true; a disposed node
			// adds nothing and reports false. Duplicates are not checked, so adding the same child
			// twice lists it twice.
			PWDebug.TraceIn();
			ActionParameterResult1<IPACTwareProjectNode> ap = (ActionParameterResult1<IPACTwareProjectNode>)state;
			AsyncResult<bool> result = (AsyncResult<bool>)ap.AsyncResult;
			Exception ex = null;
			bool blRes = false;
			try
			{
				if (!IsDisposed)
				{
					lock (m_ChildrenCol)
					{
						m_ChildrenCol.Add(ap.Result1);
					}
					blRes = true;
				}
			}
			catch (Exception e)
			{
				ex = e;
			}
			if (ex != null)
			{
				result.SetAsCompleted(ex, false);
			}
			else
			{
				result.SetAsCompleted(blRes, false);
			}
			PWDebug.TraceOut();
		}
		catch (Exception ex)
		{
			PWDebug.ShowException(ex);
		}
	}

	IAsyncResult IPACTwareProjectNodeInt.BeginOnAddChild(IPACTwareProjectNode node, AsyncCallback callback, object state)
	{
		return AsyncResultFactory.StartAction(new ActionParameterResult1<IPACTwareProjectNode>(new AsyncResult<bool>(callback, state), "", node), ActionOnAddChild);
	}

	void IPACTwareProjectNodeInt.EndOnAddChild(IAsyncResult asyncResult)
	{
		AsyncResultFactory.EndActionBool(asyncResult);
	}

	private void ActionOnRemoveChild(object state)
	{
		try
		{
			// Removes the first matching child under the lock. List.Remove ignores a node that is
			// not present, yet the result is still true; a disposed node reports false.
			PWDebug.TraceIn();
			ActionParameterResult1<IPACTwareProjectNode> ap = (ActionParameterResult1<IPACTwareProjectNode>)state;
			AsyncResult<bool> result = (AsyncResult<bool>)ap.AsyncResult;
			Exception ex = null;
			bool blres = false;
			try
			{
				if (!IsDisposed)
				{
					lock (m_ChildrenCol)
					{
						m_ChildrenCol.Remove(ap.Result1);
					}
					blres = true;
				}
			}
			catch (Exception e)
			{
				ex = e;
			}
			if (ex != null)
			{
				result.SetAsCompleted(ex, false);
			}
			else
			{
				result.SetAsCompleted(blres, false);
			}
			PWDebug.TraceOut();
		}
		catch (Exception ex)
		{
			PWDebug.ShowException(ex);
		}
	}

	IAsyncResult IPACTwareProjectNodeInt.BeginOnRemoveChild(IPACTwareProjectNode node, AsyncCallback callback, object state)
	{
		return AsyncResultFactory.StartAction(new ActionParameterResult1<IPACTwareProjectNode>(new AsyncResult<bool>(callback, state), "", node), ActionOnRemoveChild);
	}

	void IPACTwareProjectNodeInt.EndOnRemoveChild(IAsyncResult asyncResult)
	{
		AsyncResultFactory.EndActionBool(asyncResult);
	}

	private void ActionRemoveChildValid(object state)
	{
		try
		{
			// Allows the removal of any child and completes with true.
			PWDebug.TraceIn();
			ActionParameterResult1<IPACTwareProjectNode> ap = (ActionParameterResult1<IPACTwareProjectNode>)state;
			AsyncResult<bool> result = (AsyncResult<bool>)ap.AsyncResult;
			Exception ex = null;
			bool blRes = false;
			try
			{
				blRes = true;
			}
			catch (Exception e)
			{
				ex = e;
			}
			if (ex != null)
			{
				result.SetAsCompleted(ex, false);
			}
			else
			{
				result.SetAsCompleted(blRes, false);
			}
			PWDebug.TraceOut();
		}
		catch (Exception ex)
		{
			PWDebug.ShowException(ex);
		}
	}

	IAsyncResult IPACTwareProjectNodeInt.BeginRemoveChildValid(IPACTwareProjectNode node, AsyncCallback callback, object state)
	{
		return AsyncResultFactory.StartAction(new ActionParameterResult1<IPACTwareProjectNode>(new AsyncResult<bool>(callback, state), "", node), ActionRemoveChildValid);
	}

	bool IPACTwareProjectNodeInt.EndRemoveChildValid(IAsyncResult asyncResult)
	{
		return AsyncResultFactory.EndActionBool(asyncResult);
	}

	private void ActionStartApplication(object state)
	{
		try
		{
			// Starts nothing and completes with an empty reference id.
			PWDebug.TraceIn();
			ActionParameterResult2<PACTwareEnumUserinterfaceType, string> ap = (ActionParameterResult2<PACTwareEnumUserinterfaceType, string>)state;
			AsyncResult<string> result = (AsyncResult<string>)ap.AsyncResult;
			Exception ex = null;
			string refid = "";
			if (ex != null)
			{
				result.SetAsCompleted(ex, false);
			}
			else
			{
				result.SetAsCompleted(refid, false);
			}
			PWDebug.TraceOut();
		}
		catch (Exception ex)
		{
			PWDebug.ShowException(ex);
		}
	}

	IAsyncResult IPACTwareProjectNodeInt.BeginStartApplication(PACTwareEnumUserinterfaceType typ, string typinfo, AsyncCallback callback, object state)
	{
		return AsyncResultFactory.StartAction(new ActionParameterResult2<PACTwareEnumUserinterfaceType, string>(new AsyncResult<string>(callback, state), "", typ, typinfo), ActionStartApplication);
	}

	string IPACTwareProjectNodeInt.EndStartApplication(IAsyncResult asyncResult)
	{
		return AsyncResultFactory.EndActionString(asyncResult);
	}

	private void ActionTerminateApplication(object state)
	{
		try
		{
			// Completes with true for any reference id.
			PWDebug.TraceIn();
			AsyncResult<bool> result = (AsyncResult<bool>)((ActionParameter)state).AsyncResult;
			Exception ex = null;
			bool blRes = false;
			try
			{
				blRes = true;
			}
			catch (Exception e)
			{
				ex = e;
			}
			if (ex != null)
			{
				result.SetAsCompleted(ex, false);
			}
			else
			{
				result.SetAsCompleted(blRes, false);
			}
			PWDebug.TraceOut();
		}
		catch (Exception ex)
		{
			PWDebug.ShowException(ex);
		}
	}

	IAsyncResult IPACTwareProjectNodeInt.BeginTerminateApplication(string refid, AsyncCallback callback, object state)
	{
		return AsyncResultFactory.StartAction(new ActionParameterResult1<string>(new AsyncResult<bool>(callback, state), "", refid), ActionTerminateApplication);
	}

	bool IPACTwareProjectNodeInt.EndTerminateApplication(IAsyncResult asyncResult)
	{
		return AsyncResultFactory.EndActionBool(asyncResult);
	}

	private void ActionUpload(object state)
	{
		try
		{
			// Completes with false unless the result has already been completed.
			PWDebug.TraceIn();
			AsyncResult<bool> result = (AsyncResult<bool>)((ActionParameter)state).AsyncResult;
			Exception ex = null;
			bool blRes = false;
			if (!blRes && !result.IsCompleted)
			{
				if (ex != null)
				{
					result.SetAsCompleted(ex, false);
				}
				else
				{
					result.SetAsCompleted(blRes, false);
				}
			}
			PWDebug.TraceOut();
		}
		catch (Exception ex)
		{
			PWDebug.ShowException(ex);
		}
	}

	IAsyncResult IPACTwareProjectNodeInt.BeginUpload(AsyncCallback callback, object state)
	{
		return AsyncResultFactory.StartAction(new ActionParameter(new AsyncResult<bool>(callback, state), ""), ActionUpload);
	}

	bool IPACTwareProjectNodeInt.EndUpload(IAsyncResult asyncResult)
	{
		return AsyncResultFactory.EndActionBool(asyncResult);
	}

	//INTERNAL INTERFACE FUNCTIONS

	string Interfaces.IPropertySupport.Comment
	{
		get { return m_Comment; }
		// Only a real change marks the node; assigning the same text leaves the change state
		// alone.
		set
		{
			if (m_Comment != value)
			{
				m_Comment = value;
				((Interfaces.IPropertySupport)this).SetChangeFlag();
			}
		}
	}

	void PWDO_FDT.Interfaces.IPropertySupport.SetChangeFlag()
	{
		// The lock ensures that only the first caller after a save sees firstchange, so
		// SetChangeState runs once per change cycle. Passing the current state lets the now-set
		// m_CommentChanged force Changed: from OK the node becomes Changed, ChangeDate is stamped
		// and ChangeStateEvent fires. Further edits before the next save do nothing here.
		bool firstchange = false;
		lock (this)
		{
			if (!m_CommentChanged)
			{
				m_CommentChanged = true;
				firstchange = true;
			}
		}
		if (firstchange)
		{
			SetChangeState(m_ChangeState);
		}
	}
}
}
