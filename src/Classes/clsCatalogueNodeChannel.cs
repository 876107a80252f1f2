/*
 * Presents one communication channel of a device as a catalogue node. It reports a fixed name,
 * vendor and icon, and returns empty strings for most descriptor properties. Visibility and
 * per-descriptor persistent data are served through Begin/End asynchronous pairs: each Begin
 * method packs its arguments into an action-parameter object and hands it, with an Action* worker,
 * to AsyncResultFactory.StartAction. The worker updates state, raises the matching action event,
 * then completes the AsyncResult that the End method reads. Storing data or changing visibility
 * marks the node changed through SetChangeFlag, and the supported protocol list is refreshed from
 * the device once, then cached.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using PWID.Interfaces;
using PWID.Intern.Interfaces;
using PWID.EventArgs;
using PWUtil5;
using PWID.Classes;
using System.Collections.ObjectModel;
using PWID.Enumerations;
using OEMFDTContainer.Runtime;

namespace PWDO_FDT.Classes
{
    public class clsCatalogueNodeChannel : clsPWBase, IPACTwareCatalogueNode, IPACTwareNodePersistentData
    {
        #region Komponeten

        #endregion

        #region Attribute

        /// <summary>
        /// Shared by every instance; the Icon property returns this one object for all channel
        /// nodes.
        /// </summary>
        private static readonly Icon m_Icon = DtmIcons.GetIcon(enumDtmIconType.Communication);

        /// <summary>
        /// Backing delegates for the explicitly implemented events. The add/remove accessors lock
        /// on the instance, and every raiser copies the field to a local first so a concurrent
        /// unsubscribe cannot leave it null between the check and the call.
        /// </summary>
        private EventHandler<PACTwareEventBaseArgs> m_ChangedEvent;
        private EventHandler<PACTwareEventActionBaseArgs> m_SetVisibleEvent;      
        private EventHandler<PACTwareEventActionPersistentDataArgs> m_GetPersistentDataEvent;
        private EventHandler<PACTwareEventActionBaseArgs> m_SetPersistentDataEvent;
        private EventHandler<PACTwareEventBaseArgs> m_VisibleEvent;

        /// <summary>
        /// Exposed as DeviceObject and cleared on Dispose.
        /// </summary>
        private IPACTwareDeviceInt m_PWDO;
        /// <summary>
        /// Source for the one-time protocol refresh in SupportedProtocols, which sets it to null
        /// once a refresh finishes, so the device is opened at most once after that point.
        /// </summary>
        private clsProjectNode m_ProjectNode;

        private bool m_Visible = true;
        /// <summary>
        /// Persistent data keyed by descriptor Id; both the get and set workers lock on this
        /// dictionary itself while touching it.
        /// </summary>
        private Dictionary<string, string> m_PersDataCol;
        private string m_Name = "";
        /// <summary>
        /// Only written by SetChangeFlag, so ChangedEvent fires only on real transitions.
        /// </summary>
        private bool m_Changed;
        private string m_Vendor = "";

        /// <summary>
        /// Seeded from the constructor argument and replaced as a whole when SupportedProtocols
        /// finds the matching channel on the device.
        /// </summary>
        private List<PACTwareProtocol> m_SupportedProtocollCol;
        /// <summary>
        /// Nothing adds to this list here, so RequiredProtocols reports an empty collection.
        /// </summary>
        private List<PACTwareProtocol> m_RequiredProtocollCol;

        #endregion

        #region Konst

        /// <summary>
        /// Creates the collections up front so the public constructor, which chains here through
        /// this(), can append to them.
        /// </summary>
        private clsCatalogueNodeChannel()
        {
                m_PersDataCol = new Dictionary<string, string>();                               
                m_RequiredProtocollCol = new List<PACTwareProtocol>();
                m_SupportedProtocollCol = new List<PACTwareProtocol>();
        }

        public clsCatalogueNodeChannel(IPACTwareDeviceInt pwdo, clsProjectNode prjnode, string name, string vendor, ReadOnlyCollection<PACTwareProtocol> suppprotcol)
            : this()
        {
            m_PWDO = pwdo; 
            m_ProjectNode = prjnode;
            m_Name = name;
            m_Vendor = vendor;
            // AddRange copies the elements, so later changes to the caller's underlying list are
            // not seen; a null collection throws ArgumentNullException.
            m_SupportedProtocollCol.AddRange(suppprotcol);
        }

        #endregion

        #region IClsPWBase
        /// <summary>
        /// Drops the references to the device object, project node and collections and reports
        /// true; an exception is shown and reported as false.
        /// </summary>
        protected override bool Dispose(bool disposing)
        {
            bool ret = false;

            try
            {
                PWDebug.TraceIn();

                m_PWDO = null;
                m_ProjectNode = null;
                m_PersDataCol = null;
                m_SupportedProtocollCol = null;
               
                ret = true;

                PWDebug.TraceOut();
            }
            catch (Exception ex)
            {
                PWDebug.ShowException(ex);
            }

            return ret;
        }

        #endregion

        #region Interface Member

        //IPACTwareCatalogueNode
        #region Attribute
        private void SetChangeFlag(bool newflag)
        {
            // Only a transition raises ChangedEvent: the first SetChangeFlag(true) fires it, and
            // further calls with true stay silent.
            if (newflag != m_Changed)
            {
                m_Changed = newflag;

                EventHandler<PACTwareEventBaseArgs> chevent = m_ChangedEvent;
                if (chevent != null)
                {
                    chevent(this, new PACTwareEventBaseArgs());
                }
            }
        }

        bool IPACTwareCatalogueNode.Changed
        {
            get
            {
                return m_Changed;
            }
        }

        event EventHandler<PACTwareEventBaseArgs> IPACTwareCatalogueNode.ChangedEvent
        {
            add
            {
                lock (this)
                {
                    m_ChangedEvent += value;
                }
            }
            remove
            {
                lock (this)
                {
                    m_ChangedEvent -= value;
                }
            }
        }

        string IPACTwareCatalogueNode.Description
        {
            get
            {
                return "";
            }
        }

        Bitmap IPACTwareCatalogueNode.DeviceBitmap
        {
            get
            {
                return null;
            }
        }

        IPACTwareDescriptor IPACTwareCatalogueNode.DeviceObject
        {
            get
            {
                return m_PWDO;
            }
        }

        string IPACTwareCatalogueNode.DeviceTypeId
        {
            get
            {
                return "";
            }
        }

        string IPACTwareCatalogueNode.DeviceTypeVersion
        {
            get
            {
                return "";
            }
        }

        string IPACTwareCatalogueNode.DeviceTypeVersionDate
        {
            get
            {
                return "";
            }
        }

        string IPACTwareCatalogueNode.DtmRootPath
        {
            get
            {
                return "";                
            }
        }

        string IPACTwareCatalogueNode.DTMId
        {
            get
            {
                // Taken from the inherited descriptor id rather than from a stored value.
                return this.IPACTwareDescriptor_id;
            }
        }

        string IPACTwareCatalogueNode.DTMVersion
        {
            get
            {
                return "";
            }
        }

        string IPACTwareCatalogueNode.DTMVersionDate
        {
            get
            {
                return "";
            }
        }

        string IPACTwareCatalogueNode.FDTDeviceType
        {
            get
            {
                return "";
            }
        }

        string IPACTwareCatalogueNode.Group
        {
            get
            {
                return "";
            }
        }

        Icon IPACTwareCatalogueNode.Icon
        {
            get
            {
                return m_Icon;
            }
        }

        /// <summary>
        /// Worker run by AsyncResultFactory.StartAction for BeginGetPersistentData. It looks up the
        /// descriptor's Id under the dictionary lock, raises GetPersistentDataEvent, and completes
        /// the AsyncResult&lt;string&gt; with either the data or the caught exception for
        /// EndGetPersistentData.
        /// </summary>
        private void ActionGetPersistentData(object state)
        {
            try
            {
                PWDebug.TraceIn();

                ActionParameterResult1<IPACTwareDescriptor> ar = (ActionParameterResult1<IPACTwareDescriptor>)state;
                AsyncResult<string> asyncResult = (AsyncResult<string>)ar.AsyncResult;
                Exception err = null;

                string data = "";
                try
                {
                    lock (m_PersDataCol)
                    {
                        // A missing key is not an error: with no entry for Id "A", data stays "",
                        // the event reports success false, and the async result still completes
                        // with "".
                        if(!m_PersDataCol.TryGetValue(ar.Result1.Id, out data))
                            data = "";
                    }
                }
                catch (Exception ex)
                {                    
                    err = ex;
                }

                EventHandler<PACTwareEventActionPersistentDataArgs> handler = m_GetPersistentDataEvent;
                if (handler != null)
                {
                    handler(this, new PACTwareEventActionPersistentDataArgs(ar.InvokeId, !string.IsNullOrEmpty(data), err, data));
                }
                // Completion is signalled after the event, so GetPersistentDataEvent handlers have
                // run before the result is marked complete.
                if (err != null)
                    asyncResult.SetAsCompleted(err, false);
                else
                    asyncResult.SetAsCompleted(data, false);
                PWDebug.TraceOut();
            }
            catch (Exception ex)
            {
                PWDebug.ShowException(ex);
            }
        }

        IAsyncResult IPACTwareNodePersistentData.BeginGetPersistentData(string invokeid, IPACTwareDescriptor Descriptor, AsyncCallback callback, object state)
        {
            // The AsyncResult<string> created here is what the worker casts back from
            // ar.AsyncResult; if the types diverge, that cast throws inside the worker's outer try
            // and the result is never completed.
            return AsyncResultFactory.StartAction(new ActionParameterResult1<IPACTwareDescriptor>(new AsyncResult<string>(callback, state), invokeid, Descriptor), ActionGetPersistentData);
        }

        string IPACTwareNodePersistentData.EndGetPersistentData(IAsyncResult asyncResult)
        {
            // Paired with the string result that BeginGetPersistentData creates.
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

        string IPACTwareCatalogueNode.Name
        {
            get
            {
                return m_Name;
            }
        }

        bool IPACTwareCatalogueNode.PrivateNode
        {
            get
            {
                return true;
            }
        }

        string IPACTwareCatalogueNode.ProgId
        {
            get
            {
                return "";
            }
        }

        ReadOnlyCollection<PACTwareProtocol> IPACTwareCatalogueNode.RequiredProtocols
        {
            get
            {
                // AsReadOnly wraps the live list, so callers get a view rather than a snapshot.
                return m_RequiredProtocollCol.AsReadOnly();
            }
        }

        /// <summary>
        /// Worker for BeginSetPersistentData: stores the string for the descriptor Id, marks the
        /// node changed, then raises SetPersistentDataEvent and completes the
        /// AsyncResult&lt;bool&gt; with true or with the caught exception.
        /// </summary>
        private void ActionSetPersistentData(object state)
        {
            try
            {
                PWDebug.TraceIn();

                bool success = false;
                ActionParameterResult2<IPACTwareDescriptor, string> ar = (ActionParameterResult2<IPACTwareDescriptor, string>)state;
                AsyncResult<bool> asyncResult = (AsyncResult<bool>)ar.AsyncResult;
                Exception err = null;

                try
                {
                    // The read in ActionGetPersistentData takes the same lock.
                    lock (m_PersDataCol)
                    {
                        // The existing entry is removed first because Dictionary.Add throws on a
                        // duplicate key; storing for Id "A" twice keeps only the second value.
                        if (m_PersDataCol.ContainsKey(ar.Result1.Id))
                            m_PersDataCol.Remove(ar.Result1.Id);
                        m_PersDataCol.Add(ar.Result1.Id, ar.Result2);
                    }

                    // Runs after the dictionary lock is released, so ChangedEvent handlers are
                    // never called while that lock is held.
                    SetChangeFlag(true);
                    success = true;
                }
                catch (Exception ex)
                {
                    err = ex;
                }

                EventHandler<PACTwareEventActionBaseArgs> handler = m_SetPersistentDataEvent;
                if (handler != null)
                {
                    handler(this, new PACTwareEventActionBaseArgs(ar.InvokeId, success, err));
                }
                if (err != null)
                    asyncResult.SetAsCompleted(err, false);
                else
                    asyncResult.SetAsCompleted(success, false);
                PWDebug.TraceOut();
            }
            catch (Exception ex)
            {
                PWDebug.ShowException(ex);
            }
        }

        IAsyncResult IPACTwareNodePersistentData.BeginSetPersistentData(string invokeid, IPACTwareDescriptor Descriptor, string data, AsyncCallback callback, object state)
        {
            // The descriptor and the data travel as Result1 and Result2 of the parameter object,
            // matching the cast in ActionSetPersistentData.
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

        string IPACTwareCatalogueNode.SpecVersion
        {
            get
            {
                return "";
            }
        }

        ReadOnlyCollection<PACTwareProtocol> IPACTwareCatalogueNode.SupportedProtocols
        {
            get
            {
                // Locks the instance, the same object the event accessors use, so two concurrent
                // reads cannot both open the device.
                lock (this)
                {
                    // A refresh happens only while a project node with a device list item is
                    // present; otherwise the stored list is returned unchanged.
                    if ((m_ProjectNode != null) && (m_ProjectNode.DTMListItem != null))
                    {
                        // The proxy is disposed when the using block ends, including when
                        // enumerating the channel infos throws.
                        using (IDTMProxy dtm = m_ProjectNode.DTMListItem.OpenDTM())
                        {
                            foreach (CommChannelInfo info in dtm.CommChannelInfos)
                            {
                                // Channels are matched by comparing their Id with this node's
                                // name; only a match replaces the list, so with no match the
                                // previous protocols stay in place.
                                if (info.Id == m_Name)
                                {
                                    m_SupportedProtocollCol = new List<PACTwareProtocol>();

                                    foreach (BusProtocol protocol in info.SupportedProtocols)
                                    {
                                        // The protocol id is kept in its string form alongside the
                                        // protocol name.
                                        m_SupportedProtocollCol.Add(new PACTwareProtocol(protocol.ProtocolId.ToString(), protocol.ProtocolName));
                                    }
                                }
                            }
                        }

                        // Clearing the project node makes later reads skip the device and return
                        // the cached list; this line is reached only when the block above did not
                        // throw.
                        m_ProjectNode = null;
                    }
                }

                return m_SupportedProtocollCol.AsReadOnly();
            }
        }

        bool IPACTwareCatalogueNode.UseCaseSupported(PACTwareEnumDeviceUseCase usecase)
        {
            return false;
        }

        string IPACTwareCatalogueNode.Vendor
        {
            get
            {
                return m_Vendor;
            }
        }

        /// <summary>
        /// Worker for BeginSetVisible: when the requested value differs, it stores it, raises
        /// VisibleEvent and marks the node changed; an unchanged value still counts as success.
        /// SetVisibleEvent and completion of the AsyncResult&lt;bool&gt; follow, in the same
        /// pattern as the persistent-data workers.
        /// </summary>
        private void ActionSetVisible(object state)
        {
            try
            {
                PWDebug.TraceIn();

                bool success = false;
                ActionParameterResult1<bool> ar = (ActionParameterResult1<bool>)state;
                AsyncResult<bool> asyncResult = (AsyncResult<bool>)ar.AsyncResult;
                Exception err = null;

                EventHandler<PACTwareEventBaseArgs> handler;

                try
                {
                    // Example: with Visible already true, a request for true gives success true
                    // without VisibleEvent and without touching the change flag.
                    if (m_Visible != ar.Result1)
                    {
                        m_Visible = ar.Result1;

                        handler = m_VisibleEvent;
                        if (handler != null)
                        {
                            handler(this, new PACTwareEventBaseArgs());
                        }

                        // VisibleEvent handlers run before this call, so at that point they still
                        // see the previous Changed value.
                        SetChangeFlag(true);
                    }

                    success = true;
                }
                catch (Exception ex)
                {
                    err = ex;
                }

                EventHandler<PACTwareEventActionBaseArgs> setvisiblehandler = m_SetVisibleEvent;
                if (setvisiblehandler != null)
                {
                    setvisiblehandler(this, new PACTwareEventActionBaseArgs(ar.InvokeId, success, err));
                }
                if (err != null)
                    asyncResult.SetAsCompleted(err, false);
                else
                    asyncResult.SetAsCompleted(success, false);
                PWDebug.TraceOut();
            }
            catch (Exception ex)
            {
                PWDebug.ShowException(ex);
            }
        }

        IAsyncResult IPACTwareCatalogueNode.BeginSetVisible(string invokeid, bool visible, AsyncCallback callback, object state)
        {
            // The AsyncResult<bool> created here must match the cast in ActionSetVisible and the
            // bool read in EndSetVisible.
            return AsyncResultFactory.StartAction(new ActionParameterResult1<bool>(new AsyncResult<bool>(callback, state), invokeid, visible), ActionSetVisible);
        }

        bool IPACTwareCatalogueNode.EndSetVisible(IAsyncResult asyncResult)
        {
            return AsyncResultFactory.EndActionBool(asyncResult);            
        }

        event EventHandler<PACTwareEventActionBaseArgs> IPACTwareCatalogueNode.SetVisibleEvent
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

        bool IPACTwareCatalogueNode.Visible
        {
            get
            {
                return m_Visible;
            }
        }

        event EventHandler<PACTwareEventBaseArgs> IPACTwareCatalogueNode.VisibleEvent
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

        #endregion
    }
}
