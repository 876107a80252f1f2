/*
 * Represents one catalogue entry, a device type offered by a DTM, and answers the host's questions
 * about it through several interfaces. Most data is read from the device-type entry given to the
 * constructor, or worked out lazily from it and cached in fields guarded by m_LockObject. Nodes
 * made without an entry act as generic nodes: most getters then return empty values. Asynchronous
 * requests follow one pattern: a Begin method passes a parameter bundle and a worker to
 * AsyncResultFactory.StartAction, the worker raises the matching event and completes the
 * AsyncResult, and the End method reads the result back. A key-to-string map and the visibility
 * flag can be saved to text and read back by the persisted-data constructor.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text;
using System.Threading;
using OEMFDTContainer.Runtime;
using PWDO_FDT.Classes.Helpers;
using PWID;
using PWID.Classes;
using PWID.Enumerations;
using PWID.EventArgs;
using PWID.Interfaces;
using PWID.Intern.Interfaces;
using PWUtil5;
using PWUtil5.Resources;

namespace PWDO_FDT.Classes
{
    /// <summary>
    /// One node per device type in the DTM catalogue, carrying a per-descriptor data map, a
    /// visibility flag and a changed flag that tells the host the node's saved form is out of date.
    /// </summary>
    public class clsCatalogueNode : clsPWBase, IPACTwareCatalogueNode, IPACTwareNodePersistentData, IPACTwareCatalogueNode2, IPACTwareCatalogueNodeInfo, IPACTwareCatalogueNodeInt, IPACTwareControlInformation
    {
        // Private
        private EventHandler<PACTwareEventBaseArgs> m_ChangedEvent;
        /// <summary>
        /// Backing delegates for the explicit interface events further down. Their add and remove
        /// accessors lock on m_LockObject, and each raiser copies the delegate to a local before
        /// the null check, so a handler removed on another thread cannot leave the check and the
        /// call looking at different values.
        /// </summary>
        private EventHandler<PACTwareEventActionPersistentDataArgs> m_GetPersistentDataEvent;
        private EventHandler<PACTwareEventActionBaseArgs> m_SetPersistentDataEvent;

        /// <summary>
        /// Guards event subscription and the lazily filled caches (type info provider, description,
        /// dataset formats, device variants, documents). m_PersDataCol is locked on itself instead.
        /// </summary>
        private readonly object m_LockObject = new object();
        private EventHandler<PACTwareEventActionBaseArgs> m_SetVisibleEvent;
        private EventHandler<PACTwareEventBaseArgs> m_VisibleEvent;

        private EventHandler<PACTwareEventActionIdentificationInformationArgs> m_GetIdentificationInformationEvent;

        private clsPWDO m_PWDO;
        /// <summary>
        /// The catalogue's device-type entry; null for nodes built by the name-and-vendor
        /// constructor, and most getters check for that and fall back to empty strings.
        /// </summary>
        private IDeviceTypeInfoEntry m_CCDeviceInfoEntry;
        private ITypeInfoProvider m_CCTypeInfoProvider;
        /// <summary>
        /// Set to true when the data map or visibility changes, and back to false once
        /// ActionGetPersistentDataInt has serialized the node; see SetChangeFlag.
        /// </summary>
        private bool m_Changed = false;
        /// <summary>
        /// Maps a descriptor Id to the text stored for it. Written by ActionSetPersistentData, read
        /// by ActionGetPersistentData and serialized by ActionGetPersistentDataInt.
        /// </summary>
        private Dictionary<string, string> m_PersDataCol = new Dictionary<string, string>();
        private bool m_Visible = true;
        private List<PACTwareProtocol> m_SupportedProtocollCol = new List<PACTwareProtocol>();
        private List<PACTwareProtocol> m_RequiredProtocollCol = new List<PACTwareProtocol>();
        private List<PACTwareClassification> m_ClassificationCol = new List<PACTwareClassification>();
        private string m_Id = "";
        /// <summary>
        /// For FDT 1 DTMs this is the DTM root path followed directly by the ProgId; otherwise just
        /// the root path. Used with m_Name as the lookup key for LastAdded.
        /// </summary>
        private string m_DTMId = "";
        /// <summary>
        /// Null means the description has not been computed yet; the Description getter fills it
        /// once and keeps it.
        /// </summary>
        private string m_Description = null;
        private string m_Name = "";
        private string m_Vendor = "";
        /// <summary>
        /// Stays empty unless the constructor finds a classification that lists this device type;
        /// see the classification loop there.
        /// </summary>
        private string m_ClassificationDomain = "";
        private PACTwareDatasetFormat m_CurrentDatasetFormat;
        private List<PACTwareDatasetFormat> m_DatasetFormatCol = null;
        private List<PACTwareDeviceVariant> m_DeviceVariantCol = null;
        private List<PACTwareDocument> m_DocumentCol = null;
        private clsDtmBehavior m_DtmBehavior = null;
        /// <summary>
        /// Null means upload/download support is not yet known; SetUploadDownloadFlag fills it at
        /// most once.
        /// </summary>
        private bool? m_UploadDownloadFlag = null;



        #region Constructor

        /// <summary>
        /// Builds a node from a catalogue device-type entry and copies the values it needs into
        /// fields. The devinfoentry argument must not be null, since its DTM, Vendor and protocol
        /// lists are read at once.
        /// </summary>
        public clsCatalogueNode(clsPWDO pwdo, IDeviceTypeInfoEntry devinfoentry, string id)
        {
            m_PWDO = pwdo;
            m_CCDeviceInfoEntry = devinfoentry;
            m_Id = id;
            // The as-cast yields null for DTMs that are not FDT 1, and then the ProgId is not
            // appended. For example a root path R and a ProgId P give a DTM id of RP, with no
            // separator added.
            IDtmInfoEntryFdt1 fdt1Entry = m_CCDeviceInfoEntry.DTM as IDtmInfoEntryFdt1;
            m_DTMId = m_CCDeviceInfoEntry.DTM.DtmRootPath;
            if (fdt1Entry != null)
                m_DTMId += fdt1Entry.ProgId;
            m_Name = m_CCDeviceInfoEntry.Name;
            m_Vendor = m_CCDeviceInfoEntry.Vendor.Name;
            // Protocol ids are stored as the string form of the entry's ProtocolId, which is the
            // same form later compared against request strings in
            // ActionGetIdentificationInformation.
            foreach (IProtocolEntry entry in m_CCDeviceInfoEntry.SupportedProtocols)
            {
                m_SupportedProtocollCol.Add(new PACTwareProtocol(entry.ProtocolId.ToString(), entry.Name));
            }
            foreach (IProtocolEntry entry in m_CCDeviceInfoEntry.RequiredProtocols)
            {
                m_RequiredProtocollCol.Add(new PACTwareProtocol(entry.ProtocolId.ToString(), entry.Name));
            }
            bool foundDeviceType = false;
            // Classifications and the domain are read only when the entry has a current dataset
            // format; without one, m_CurrentDatasetFormat stays null and the classification list
            // stays empty.
            if (m_CCDeviceInfoEntry.CurrentDataSetFormatInfo != null)
            {
                m_CurrentDatasetFormat = new PACTwareDatasetFormat(m_CCDeviceInfoEntry.CurrentDataSetFormatInfo.Id.ToString(), m_CCDeviceInfoEntry.CurrentDataSetFormatInfo.Description, true);
                // Every classification is added to the list, but the domain search runs only until
                // the first match: foundDeviceType stops later classifications from being
                // searched, while the break only leaves the inner loop over device types.
                foreach (IDeviceClassificationEntry classificationEntry in m_CCDeviceInfoEntry.Classifications)
                {
                    m_ClassificationCol.Add(new PACTwareClassification(classificationEntry.Classification));
                    if (foundDeviceType == false)
                    {
                        foreach (IDeviceTypeInfoEntry node in classificationEntry.DeviceTypes)
                        {
                            // Device types are matched by name, not by identity, so the first
                            // classification listing any type with the same name supplies the
                            // domain.
                            if (node.Name == m_CCDeviceInfoEntry.Name)
                            {
                                foundDeviceType = true;
                                // An exception while reading Domain is swallowed and the domain
                                // stays empty, but the type still counts as found, so no later
                                // classification is tried.
                                try
                                {
                                    m_ClassificationDomain = classificationEntry.Domain;
                                }
                                catch { }
                                break;
                            }
                        }
                    }
                }
            }
            // Runs after every field above is set, so GetDtmBehavior sees a fully filled node.
            m_DtmBehavior = pwdo.GetDtmBehavior(this);
        }



        /// <summary>
        /// Rebuilds a saved node: runs the main constructor first, then restores the data map and
        /// visibility written by ActionGetPersistentDataInt.
        /// </summary>
        public clsCatalogueNode(
            clsPWDO pwdo,
            IDeviceTypeInfoEntry devinfoentry,
            string id,
            PWDataReader datareader)
            : this(pwdo, devinfoentry, id)
        {
            // Reads numbered pairs starting at 1 (DataId1/Data1, DataId2/Data2, and so on) until
            // the reader reports that the next DataId key is missing. A gap in the numbering ends
            // the loop early, and a repeated data id makes Dictionary.Add throw out of the
            // constructor.
            lock (m_PersDataCol)
            {
                int pos = 1;
                string dataId = "";
                string data = "";
                while (datareader.GetValue(clsConsts.CCAT_DATAID + pos.ToString(), out dataId, ""))
                {
                    datareader.GetValue(clsConsts.CCAT_DATA + pos.ToString(), out data, "");
                    m_PersDataCol.Add(dataId, data);
                    pos++;
                }
            }
            // Nodes saved without a visibility value load as visible, because the default passed
            // is true.
            datareader.GetValue(clsConsts.CCAT_VISIBLE, out m_Visible, true);
        }


        /// <summary>
        /// Builds a generic node with only a name and a vendor. With no device-type entry,
        /// Available is false, TypeInfoProvider stays null and the protocol, classification and
        /// dataset lists stay empty.
        /// </summary>
        public clsCatalogueNode(clsPWDO pwdo, string name, string vendor)
        {
            m_PWDO = pwdo;
            m_DtmBehavior = pwdo.GetDtmBehavior(this);
            m_Name = name;
            m_Vendor = vendor;
        }
        #endregion


        #region Methods

        /// <summary>
        /// Drops references to the collections and to the owning object so they can be collected.
        /// It returns true when all assignments ran, and false if an exception was logged instead.
        /// </summary>
        protected override bool Dispose(bool disposing)
        {
            bool retval = false;
            try
            {
                PWDebug.TraceIn();
                // LOCAL
                m_DtmBehavior = null;
                m_PersDataCol = null;
                m_SupportedProtocollCol = null;
                m_RequiredProtocollCol = null;
                m_ClassificationCol = null;
                m_DatasetFormatCol = null;
                m_CurrentDatasetFormat = null;
                m_DeviceVariantCol = null;
                m_DocumentCol = null;
                m_DeviceIcon = null;
                // EXTERN
                m_PWDO = null;
                m_CCDeviceInfoEntry = null;
                retval = true;
                PWDebug.TraceOut();
            }
            catch (System.Exception e)
            {
                PWDebug.ShowException(e);
            }
            return retval;
        }



        /// <summary>
        /// Raises ChangedEvent only on a real transition. Setting true twice in a row raises one
        /// event, and setting false while already false raises none.
        /// </summary>
        private void SetChangeFlag(bool newflag)
        {
            if (newflag != m_Changed)
            {
                m_Changed = newflag;
                EventHandler<PACTwareEventBaseArgs> handler = m_ChangedEvent;
                if (handler != null)
                {
                    handler(this, new PACTwareEventBaseArgs());
                }
            }
        }


        /// <summary>
        /// Works out once whether the DTM behind this catalogue node supports upload and download.
        /// It searches the project for the first project node whose CatalogueObject is this node.
        /// If no project node refers to it, the flag stays null and the next call searches again.
        /// </summary>
        private void SetUploadDownloadFlag()
        {
            if(m_UploadDownloadFlag.HasValue == false)
            {
                clsProjectNode projNode = null;
                foreach (PWID.Interfaces.IPACTwareProjectNode node in m_PWDO.PWBO.Project.Collection)
                {
                    if(node.CatalogueObject == this)
                    {
                        projNode = node as clsProjectNode;
                        break;
                    }
                }
                if(projNode != null)
                {
                    try
                    {
                        // The proxy wrapper is disposed by the using block once the check is done,
                        // so the proxy is used only inside it.
                        using (clsCCProxyWrapper wrapper = projNode.GetProxyWrapper())
                        {
                            IDTMProxy insProxy = wrapper.GetProxy();
                            if(insProxy != null)
                            {
                                // FDT 1.2x DTMs count as supporting upload/download when their DTM
                                // object implements IDtmOnlineParameter. FDT 2 DTMs count when
                                // they expose a non-null OnlineOperations. Any other proxy type is
                                // assumed to support it.
                                if (insProxy is IFDT12xDTMProxy)
                                {
                                    IFDT12xDTMProxy proxy = insProxy as IFDT12xDTMProxy;
                                    m_UploadDownloadFlag = proxy.FDTDTM is Jigfdt.Fdt100.IDtmOnlineParameter;
                                }
                                else if(insProxy is IFDT2DTMProxy)
                                {
                                    IFDT2DTMProxy proxy = insProxy as IFDT2DTMProxy;
                                    m_UploadDownloadFlag = proxy.FDTDTM.OnlineOperations != null;
                                }
                                else
                                {
                                    m_UploadDownloadFlag = true;
                                    PWDebug.ShowData(this, (int)enumPWIDDebugArea.GUID_Interface, "SetUploadDownloadFlag unsupported fdtproxy");
                                }
                            }
                        }
                    }
                    catch (System.Exception ex)
                    {
                        m_UploadDownloadFlag = true;
                        PWDebug.ShowData(this, (int)enumPWIDDebugArea.GUID_Interface, "SetUploadDownloadFlag Exception: " + ex.Message);
                    }
                }
            }
        }
        #endregion

        #region Events
        // <inherited />
        private void ActionGetIdentificationInformation(object state)
        {
            try
            {
                PWDebug.TraceIn();
                ActionParameterResult1<string> param = (ActionParameterResult1<string>)state;
                AsyncResult<object> result = (AsyncResult<object>)param.AsyncResult;
                System.Exception exception = null;
                object retinfo = null;
                bool retresult = false;
                if(m_CCDeviceInfoEntry != null)
                {
                    try
                    {
                        // FDT 1 path: retinfo starts as an empty string and retresult as false.
                        // The first identification entry whose protocol id equals the requested
                        // string sets retresult to true, even when its FDTXmlType is empty and the
                        // returned XML therefore stays "". With no match, the caller gets "" and
                        // false.
                        if(m_CCDeviceInfoEntry.FdtVersion.Major == 1)
                        {
                            retinfo = "";
                            foreach (IDeviceIdentificationEntry entry in m_CCDeviceInfoEntry.DeviceIdentifications)
                            {
                                if(entry.ProtocolID.Value == param.Result1)
                                {
                                    if(string.IsNullOrEmpty(entry.FDTXmlType) == false)
                                    {
                                        retinfo = entry.FdtXml;
                                    }
                                    retresult = true;
                                    break;
                                }
                            }
                        }
                        else if(m_CCDeviceInfoEntry.FdtVersion.Major == 2)
                        {
                            BusProtocol protocol = null;
                            Guid protocolid = new Guid(param.Result1);
                            foreach (IProtocolEntry entry in m_CCDeviceInfoEntry.RequiredProtocols)
                            {
                                if(entry.ProtocolId == protocolid)
                                {
                                    protocol = new BusProtocol(protocolid, entry.Name);
                                    break;
                                }
                            }
                            // On the FDT 2 path the event reports success when data is returned.
                            if(protocol != null)
                            {
                                // The catalogue is cast to IDtmCatalogFdt2 here, so the owning
                                // object's catalogue must implement it whenever an FDT 2 entry is
                                // queried. The returned array is copied into a list and handed out
                                // read-only.
                                Fdt.Dtm.DeviceIdentInfo[] identInfos =((IDtmCatalogFdt2)m_PWDO.CCDtmCatalog).DeviceIdentInfoByProtocolQuery(m_CCDeviceInfoEntry.Id, protocol);
                                if(identInfos != null)
                                {
                                    List<Fdt.Dtm.DeviceIdentInfo> infocol = new List<Fdt.Dtm.DeviceIdentInfo>(identInfos);
                                    retinfo = infocol.AsReadOnly();
                                    retresult = true;
                                }
                            }
                        }
                    }
                    catch(System.Exception e)
                    {
                        exception = e;
                    }
                }
                else
                {
                    // Generic Node
                    retinfo = "";
                    retresult = true;
                }
                // The event is raised before the async result completes, so event handlers run
                // before anything waiting in EndGetIdentificationInformation can continue.
                EventHandler<PACTwareEventActionIdentificationInformationArgs> handler = m_GetIdentificationInformationEvent;
                if (handler != null)
                {
                    handler(this, new PACTwareEventActionIdentificationInformationArgs(param.InvokeId, retresult, exception, retinfo));
                }
                if (exception != null)
                {
                    result.SetAsCompleted(exception, false);
                }
                else
                {
                    result.SetAsCompleted(retinfo, false);
                }
                PWDebug.TraceOut();
            }
            catch (System.Exception e)
            {
                PWDebug.ShowException(e);
            }
        }


        /// <summary>
        /// Starts the identification lookup. The parameter bundle carries the
        /// AsyncResult&lt;object&gt;, the invoke id that is echoed in the event args, and the
        /// protocol id that ActionGetIdentificationInformation reads as Result1.
        /// </summary>
        IAsyncResult IPACTwareCatalogueNodeInfo.BeginGetIdentificationInformation(string invokeid, string protocollid, AsyncCallback callback, object state)
        {
            return AsyncResultFactory.StartAction(
               new ActionParameterResult1<string>(new AsyncResult<object>(callback, state), invokeid, protocollid),
               new WaitCallback(ActionGetIdentificationInformation));
        }


        /// <summary>
        /// Returns what the worker passed to SetAsCompleted: a string for FDT 1 and generic nodes,
        /// a read-only collection of DeviceIdentInfo for FDT 2, or null.
        /// </summary>
        object IPACTwareCatalogueNodeInfo.EndGetIdentificationInformation(IAsyncResult asyncResult)
        {
            return AsyncResultFactory.EndAction<object>(asyncResult);
        }


        event EventHandler<PACTwareEventActionIdentificationInformationArgs> IPACTwareCatalogueNodeInfo.GetIdentificationInformationEvent
        {
            add
            {
                lock (m_LockObject)
                {
                    m_GetIdentificationInformationEvent += value;
                }
            }
            remove
            {
                lock (m_LockObject)
                {
                    m_GetIdentificationInformationEvent -= value;
                }
            }
        }

        #endregion

        bool IPACTwareCatalogueNode.Changed { get { return m_Changed; } }

        event EventHandler<PACTwareEventBaseArgs> IPACTwareCatalogueNode.ChangedEvent
        {
            add
            {
                lock (m_LockObject)
                {
                    m_ChangedEvent += value;
                }
            }
            remove
            {
                lock (m_LockObject)
                {
                    m_ChangedEvent -= value;
                }
            }
        }

        internal IDeviceTypeInfoEntry DeviceInfoEntry
        {
            get
            {
                return m_CCDeviceInfoEntry;
            }
        }

        /// <summary>
        /// Creates the provider on first use from the runtime factory and keeps it. It stays null
        /// for generic nodes, and callers below test its concrete FDT 1, 2 or 3 interface to decide
        /// how to read type data.
        /// </summary>
        internal ITypeInfoProvider TypeInfoProvider
        {
            get
            {
                lock (m_LockObject)
                {
                    if ((m_CCTypeInfoProvider == null) && (m_CCDeviceInfoEntry != null))
                    {
                        m_CCTypeInfoProvider = m_PWDO.CCRuntimeFrame.RuntimeFactory.CreateTypeInfoProvider(m_CCDeviceInfoEntry);
                    }
                }
                return m_CCTypeInfoProvider;
            }
        }

        internal clsDtmBehavior DtmBehavior
        {
            get
            {
                return m_DtmBehavior;
            }
        }

        /// <summary>
        /// Computed once and cached. m_Description is set to "" before the lookup starts, so if the
        /// lookup throws, later calls return "" and do not try again.
        /// </summary>
        string IPACTwareCatalogueNode.Description
        {
            get
            {
                lock (m_LockObject)
                {
                    if (m_Description == null)
                    {
                        m_Description = "";
                        if (m_CCDeviceInfoEntry != null)
                        {
                            // TypeInfoProvider takes m_LockObject too; C# locks can be entered
                            // again by the thread that holds them, so this nested use does not
                            // block.
                            if (this.TypeInfoProvider is ITypeInfoProviderFdt1)
                            {
                                // For FDT 1 the description is the deviceTypeInformation value
                                // read from the entry's FDT XML. FDT 2 and FDT 3 take the
                                // descriptor string from their provider and leave "" when it is
                                // null.
                                clsXml xml = new clsXml();
                                xml.LoadXml((m_CCDeviceInfoEntry).FDTXml);
                                m_Description = xml.GetInformation("deviceTypeInformation");
                            }
                            else if (this.TypeInfoProvider is ITypeInfoProviderFdt2)
                            {
                                if ((this.TypeInfoProvider as ITypeInfoProviderFdt2).Fdt2TypeInfo != null)
                                {
                                    if ((this.TypeInfoProvider as ITypeInfoProviderFdt2).Fdt2TypeInfo.Descriptor != null)
                                    {
                                        m_Description = (this.TypeInfoProvider as ITypeInfoProviderFdt2).Fdt2TypeInfo.Descriptor;
                                    }
                                }
                            }
                            // FDT 3.0
                            else if (this.TypeInfoProvider is ITypeInfoProviderFdt3)
                            {
                                ITypeInfoProviderFdt3 fdt3 = (this.TypeInfoProvider as ITypeInfoProviderFdt3);
                                if (((ITypeInfoProvider)fdt3).Descriptor != null)
                                {
                                    m_Description = ((ITypeInfoProvider)fdt3).Descriptor;
                                }
                            }
                        }
                    }
                }

                return m_Description;
            }
        }

        /// <summary>
        /// Only FDT 1 providers have device bitmaps, and the offline-state bitmap is the one
        /// returned. Other FDT versions, generic nodes and any exception all give null.
        /// </summary>
        Bitmap IPACTwareCatalogueNode.DeviceBitmap
        {
            get
            {
                Bitmap retval = null;
                try
                {
                    ITypeInfoProviderFdt1 fdt1 = this.TypeInfoProvider as ITypeInfoProviderFdt1;
                    if (fdt1 != null)
                    {
                        retval = fdt1.DeviceBitmaps.GetBitmap(DTMDeviceState.Offline);
                    }
                    else
                    {
                        retval = null;
                    }
                }
                catch (System.Exception)
                {
                }
                return retval;
            }
        }


        IPACTwareDescriptor IPACTwareCatalogueNode.DeviceObject
        {
            get
            {
                return m_PWDO;
            }
        }

        /// <summary>
        /// Returns the entry's FDT XML, not a separate identifier, and "" for generic nodes.
        /// </summary>
        string IPACTwareCatalogueNode.DeviceTypeId
        {
            get
            {
                string retval = "";
                if (m_CCDeviceInfoEntry != null)
                {
                    retval = m_CCDeviceInfoEntry.FDTXml;
                }
                return retval;
            }
        }

        string IPACTwareCatalogueNode.DeviceTypeVersion
        {
            get
            {
                string retval = "";
                if (m_CCDeviceInfoEntry != null)
                {
                    retval = m_CCDeviceInfoEntry.Version;
                }
                return retval;
            }
        }

        string IPACTwareCatalogueNode.DeviceTypeVersionDate
        {
            get
            {
                string retval = "";
                if (m_CCDeviceInfoEntry != null)
                {
                    retval = m_CCDeviceInfoEntry.Date;
                }
                return retval;
            }
        }

        string IPACTwareCatalogueNode.DtmRootPath
        {
            get
            {
                string retval = "";
                if (m_CCDeviceInfoEntry != null)
                {
                    retval = m_CCDeviceInfoEntry.DTM.DtmRootPath;
                }
                return retval;
            }
        }


        string IPACTwareCatalogueNode.DTMId
        {
            get
            {
                return m_DTMId;
            }
        }


        string IPACTwareCatalogueNode.DTMVersion
        {
            get
            {
                string retval = "";
                if (m_CCDeviceInfoEntry != null)
                {
                    retval = m_CCDeviceInfoEntry.DTM.Version;
                }
                return retval;
            }
        }

        string IPACTwareCatalogueNode.DTMVersionDate
        {
            get
            {
                string retval = "";
                if (m_CCDeviceInfoEntry != null)
                {
                    retval = m_CCDeviceInfoEntry.DTM.Date;
                }
                return retval;
            }
        }

        /// <summary>
        /// Returns the FDT 1 DTM info XML. When that XML is non-empty and the entry's FDT major
        /// version is 1, it is wrapped in an XML declaration, an FDT root with the DTM information
        /// schemas and a DtmInfo element. Non-FDT 1 DTMs and generic nodes give "".
        /// </summary>
        string IPACTwareCatalogueNode.FDTDeviceType
        {
            get
            {
                string retval = "";
                if (m_CCDeviceInfoEntry != null)
                {
                    if (m_CCDeviceInfoEntry.DTM is IDtmInfoEntryFdt1)
                    {
                        retval = ((IDtmInfoEntryFdt1)m_CCDeviceInfoEntry.DTM).DtmInfoXml;
                        if ((string.IsNullOrEmpty(retval) == false) && (m_CCDeviceInfoEntry.FdtVersion.Major == 1))
                        {
                            retval =
                                "<?xml version=\"1.0\"?>\n" +
                                "<FDT xmlns=\"x-schema:DTMInformationSchema.xml\" xmlns:fdt=\"x-schema:FDTDataTypesSchema.xml\" xmlns:fdtappid=\"x-schema:FDTApplicationIdSchema.xml\">\n" +
                                "<DtmInfo>\n" +
                                retval +
                                "</DtmInfo>\n" +
                                "</FDT>";
                        }
                    }
                }
                return retval;
            }
        }

        /// <summary>
        /// Entries with no classifications are grouped under "FDT". Otherwise the first
        /// classification is turned into a display label by GetLabel with the "classificationId_"
        /// prefix. Generic nodes get "".
        /// </summary>
        string IPACTwareCatalogueNode.Group
        {
            get
            {
                string retval = "";
                if (m_CCDeviceInfoEntry != null)
                {
                    retval = "FDT";
                    if ((m_CCDeviceInfoEntry.Classifications != null) && (m_CCDeviceInfoEntry.Classifications.Length != 0))
                    {
                        retval = m_PWDO.GetLabel(m_CCDeviceInfoEntry.Classifications[0].Classification, true, "classificationId_");
                    }
                }
                return retval;
            }
        }

        #region IPACTwareCatalogueNode Member


        /// <summary>
        /// Cache for the Icon getter; once set, it is returned without asking the entry again.
        /// </summary>
        private Icon m_DeviceIcon;

        /// <summary>
        /// Prefers the entry's own icon and swallows any exception from reading it. The fallback
        /// depends on the protocol lists: supported and required protocols give DEVICE_BUS,
        /// supported protocols only give DEVICE, and no supported protocols give HOST. Generic
        /// nodes skip all of this and return null.
        /// </summary>
        Icon IPACTwareCatalogueNode.Icon
        {
            get
            {
                if((m_DeviceIcon == null) && (m_CCDeviceInfoEntry != null))
                {
                    try
                    {
                        m_DeviceIcon = m_CCDeviceInfoEntry.DeviceIcon;
                    }
                    catch(System.Exception)
                    {
                    }
                    if(m_DeviceIcon == null)
                    {
                        if (m_SupportedProtocollCol != null && m_SupportedProtocollCol.Count > 0)
                        {
                            if(m_RequiredProtocollCol != null && m_RequiredProtocollCol.Count > 0)
                            {
                                m_DeviceIcon = DtmIcons.GetIcon(enumDtmIconType.DEVICE_BUS);

                            }
                            else
                            {
                                m_DeviceIcon = DtmIcons.GetIcon(enumDtmIconType.DEVICE);
                            }
                        }
                        else
                        {
                            m_DeviceIcon = DtmIcons.GetIcon(enumDtmIconType.HOST);
                        }
                    }
                }
                return m_DeviceIcon;
            }
        }


        /// <summary>
        /// Worker for the public BeginGetPersistentData. It looks up the text stored under the
        /// descriptor's Id and returns "" when there is none. The event reports success only for
        /// non-empty text, so a key stored with "" and a missing key look the same to handlers.
        /// </summary>
        private void ActionGetPersistentData(object state)
        {
            try
            {
                PWDebug.TraceIn();
                ActionParameterResult1<IPACTwareDescriptor> param = (ActionParameterResult1<IPACTwareDescriptor>)state;
                AsyncResult<string> result = (AsyncResult<string>)param.AsyncResult;
                System.Exception exception = null;
                string retval = "";
                try
                {
                    lock (m_PersDataCol)
                    {
                        // TryGetValue sets retval to null when the key is missing, so it is reset
                        // to "" to keep the result non-null.
                        if (m_PersDataCol.TryGetValue(param.Result1.Id, out retval) == false)
                        {
                            retval = "";
                        }
                    }
                }
                catch (System.Exception e)
                {
                    exception = e;
                }
                EventHandler<PACTwareEventActionPersistentDataArgs> handler = m_GetPersistentDataEvent;
                if (handler != null)
                {
                    handler(this, new PACTwareEventActionPersistentDataArgs(param.InvokeId, (string.IsNullOrEmpty(retval) == false), exception, retval));
                }
                if (exception != null)
                {
                    result.SetAsCompleted(exception, false);
                }
                else
                {
                    result.SetAsCompleted(retval, false);
                }
                PWDebug.TraceOut();
            }
            catch (System.Exception e)
            {
                PWDebug.ShowException(e);
            }
        }



        // <inherited />
        IAsyncResult IPACTwareNodePersistentData.BeginGetPersistentData(string invokeid, IPACTwareDescriptor Descriptor, AsyncCallback callback, object state)
        {
            // Result1 of the bundle is the descriptor whose Id selects the entry in m_PersDataCol.
            return AsyncResultFactory.StartAction(
                new ActionParameterResult1<IPACTwareDescriptor>(new AsyncResult<string>(callback, state), invokeid, Descriptor),
                new WaitCallback(ActionGetPersistentData));
        }



        // <inherited />
        string IPACTwareNodePersistentData.EndGetPersistentData(IAsyncResult asyncResult)
        {
            return AsyncResultFactory.EndActionString(asyncResult);
        }
        event EventHandler<PACTwareEventActionPersistentDataArgs> IPACTwareNodePersistentData.GetPersistentDataEvent
        {
            add
            {
                lock (m_LockObject)
                {
                    m_GetPersistentDataEvent += value;
                }
            }
            remove
            {
                lock (m_LockObject)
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

        /// <summary>
        /// Delegates to the DTM behavior object, so this throws if read after Dispose has cleared
        /// m_DtmBehavior.
        /// </summary>
        bool IPACTwareCatalogueNode.PrivateNode
        {
            get
            {
                return m_DtmBehavior.PrivatNode;
            }
        }

        string IPACTwareCatalogueNode.ProgId
        {
            get
            {
                string retval = "";
                if (m_CCDeviceInfoEntry != null)
                {
                    IDtmInfoEntryFdt1 fdt1Entry = m_CCDeviceInfoEntry.DTM as IDtmInfoEntryFdt1;
                    if(fdt1Entry != null)
                    {
                        retval = fdt1Entry.ProgId;
                    }
                }
                return retval;
            }
        }

        System.Collections.ObjectModel.ReadOnlyCollection<PACTwareProtocol> IPACTwareCatalogueNode.RequiredProtocols
        {
            get
            {
                return m_RequiredProtocollCol.AsReadOnly();
            }
        }

        /// <summary>
        /// Worker for BeginSetPersistentData. It stores Result2 under the descriptor's Id,
        /// replacing any earlier value, then marks the node as changed.
        /// </summary>
        private void ActionSetPersistentData(object state)
        {
            try
            {
                PWDebug.TraceIn();
                bool retval = false;
                ActionParameterResult2<IPACTwareDescriptor, string> param = (ActionParameterResult2<IPACTwareDescriptor, string>)state;
                AsyncResult<bool> result = (AsyncResult<bool>)param.AsyncResult;
                System.Exception exception = null;

                try
                {
                    lock (m_PersDataCol)
                    {
                        // Dictionary.Add throws on an existing key, so the old entry is removed
                        // first. The pair of calls acts as an overwrite: setting key K to A and
                        // then to B leaves one entry K=B.
                        if (m_PersDataCol.ContainsKey(param.Result1.Id) == true)
                        {
                            m_PersDataCol.Remove(param.Result1.Id);
                        }
                        m_PersDataCol.Add(param.Result1.Id, param.Result2);
                    }
                    // SetChangeFlag runs outside the data lock, so ChangedEvent handlers do not
                    // run while m_PersDataCol is held. Any exception above skips it and leaves
                    // retval false.
                    SetChangeFlag(true);
                    retval = true;
                }
                catch (System.Exception e)
                {
                    exception = e;
                }
                EventHandler<PACTwareEventActionBaseArgs> handler = m_SetPersistentDataEvent;
                if (handler != null)
                {
                    handler(this, new PACTwareEventActionBaseArgs(param.InvokeId, retval, exception));
                }
                if (exception != null)
                {
                    result.SetAsCompleted(exception, false);
                }
                else
                {
                    result.SetAsCompleted(retval, false);
                }
                PWDebug.TraceOut();
            }
            catch (System.Exception e)
            {
                PWDebug.ShowException(e);
            }
        }



        // <inherited />
        IAsyncResult IPACTwareNodePersistentData.BeginSetPersistentData(string invokeid, IPACTwareDescriptor Descriptor, string data, AsyncCallback callback, object state)
        {
            // Result1 is the descriptor and Result2 the text to store; the invoke id is echoed in
            // SetPersistentDataEvent.
            return AsyncResultFactory.StartAction(
                new ActionParameterResult2<IPACTwareDescriptor, string>(new AsyncResult<bool>(callback, state), invokeid, Descriptor, data),
                new WaitCallback(ActionSetPersistentData));
        }


        // <inherited />
        bool IPACTwareNodePersistentData.EndSetPersistentData(IAsyncResult asyncResult)
        {
            return AsyncResultFactory.EndActionBool(asyncResult);
        }
        event EventHandler<PACTwareEventActionBaseArgs> IPACTwareNodePersistentData.SetPersistentDataEvent
        {
            add
            {
                lock (m_LockObject)
                {
                    m_SetPersistentDataEvent += value;
                }
            }
            remove
            {
                lock (m_LockObject)
                {
                    m_SetPersistentDataEvent -= value;
                }
            }
        }

        string IPACTwareCatalogueNode.SpecVersion
        {
            get
            {
                string retval = "";
                if(m_CCDeviceInfoEntry != null)
                {
                    retval = m_CCDeviceInfoEntry.FdtVersion.ToString();
                }
                return retval;
            }
        }

        System.Collections.ObjectModel.ReadOnlyCollection<PACTwareProtocol> IPACTwareCatalogueNode.SupportedProtocols
        {
            get
            {
                return m_SupportedProtocollCol.AsReadOnly();
            }
        }

        /// <summary>
        /// Answers whether the device type supports a use case. Upload and Download share one
        /// answer taken from SetUploadDownloadFlag and count as supported while that answer is
        /// still unknown. Frame communication, generic node and upload-after-topology-scan come
        /// from the DTM behavior. Every other use case counts as supported, and an exception gives
        /// false.
        /// </summary>
        bool IPACTwareCatalogueNode.UseCaseSupported(PACTwareEnumDeviceUseCase usecase)
        {
            bool retval = false;
            try
            {
                PWDebug.TraceIn();
                switch(usecase)
                {
                    case PACTwareEnumDeviceUseCase.Download:
                    case PACTwareEnumDeviceUseCase.Upload:
                        SetUploadDownloadFlag();
                        if (m_UploadDownloadFlag.HasValue == false)
                        {
                            retval = true;
                        }
                        else
                        {
                            retval = m_UploadDownloadFlag.Value;
                        }
                        break;
                    case PACTwareEnumDeviceUseCase.FrameCommunication:
                        retval = m_DtmBehavior.FrameCommunication;
                        break;

                    case PACTwareEnumDeviceUseCase.GenericNode:
                        retval = m_DtmBehavior.IsGeneric;
                        break;


                    case PACTwareEnumDeviceUseCase.UploadAfterTopologyScan:
                        retval = m_DtmBehavior.UploadAfterTopologyScanAdd;
                        break;

                    default:
                        retval = true;
                        break;
                }

                PWDebug.TraceOut();
            }
            catch (System.Exception e)
            {
                PWDebug.ShowException(e);
            }
            return retval;
        }

        string IPACTwareCatalogueNode.Vendor
        {
            get
            {
                return m_Vendor;
            }
        }

        #endregion

        #region IPACTwareCatalogueNode Member

        /// <summary>
        /// Worker for BeginSetVisible. A request for the current value changes nothing and raises
        /// no VisibleEvent, yet still reports success. A real change raises VisibleEvent before
        /// ChangedEvent, and then SetVisibleEvent fires with the invoke id.
        /// </summary>
        private void ActionSetVisible(object state)
        {
            try
            {
                PWDebug.TraceIn();
                bool retval = false;
                ActionParameterResult1<bool> param = (ActionParameterResult1<bool>)state;
                AsyncResult<bool> result = (AsyncResult<bool>)param.AsyncResult;
                System.Exception exception = null;
                try
                {
                    if (m_Visible != param.Result1)
                    {
                        m_Visible = param.Result1;
                        EventHandler<PACTwareEventBaseArgs> handler = m_VisibleEvent;
                        if (handler != null)
                        {
                            handler(this, new PACTwareEventBaseArgs());
                        }
                        SetChangeFlag(true);
                    }
                    retval = true;
                }
                catch (System.Exception e)
                {
                    exception = e;
                }
                EventHandler<PACTwareEventActionBaseArgs> setVisibleHandler = m_SetVisibleEvent;
                if (setVisibleHandler != null)
                {
                    setVisibleHandler(this, new PACTwareEventActionBaseArgs(param.InvokeId, retval, exception));
                }
                if (exception != null)
                {
                    result.SetAsCompleted(exception, false);
                }
                else
                {
                    result.SetAsCompleted(retval, false);
                }
                PWDebug.TraceOut();
            }
            catch (System.Exception e)
            {
                PWDebug.ShowException(e);
            }
        }


        // <inherited />
        IAsyncResult IPACTwareCatalogueNode.BeginSetVisible(string invokeid, bool visible, AsyncCallback callback, object state)
        {
            // Result1 of the bundle is the requested visibility.
            return AsyncResultFactory.StartAction(
                new ActionParameterResult1<bool>(new AsyncResult<bool>(callback, state), invokeid, visible),
                new WaitCallback(ActionSetVisible));
        }

        // <inherited />
        bool IPACTwareCatalogueNode.EndSetVisible(IAsyncResult asyncResult)
        {
            return AsyncResultFactory.EndActionBool(asyncResult);
        }
        event EventHandler<PACTwareEventActionBaseArgs> IPACTwareCatalogueNode.SetVisibleEvent
        {
            add
            {
                lock (m_LockObject)
                {
                    m_SetVisibleEvent += value;
                }
            }
            remove
            {
                lock (m_LockObject)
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
                lock (m_LockObject)
                {
                    m_VisibleEvent += value;
                }
            }
            remove
            {
                lock (m_LockObject)
                {
                    m_VisibleEvent -= value;
                }
            }
        }

        /// <summary>
        /// True only for nodes built from a catalogue device-type entry; generic nodes report
        /// false.
        /// </summary>
        public bool Available
        {
            get
            {
                return m_CCDeviceInfoEntry != null;
            }
        }

        /// <summary>
        /// Looked up on each read by the DTM id and name, so two nodes with equal values for both
        /// share one last-added date.
        /// </summary>
        public DateTime? LastAdded
        {
            get
            {
                return clsCatalogueNodeLastAccess.GetLastCatalogueNodeAddDate(m_PWDO, this.m_DTMId, m_Name);
            }
        }

        #endregion




        #region IPACTwareCatalogueNodeInfo Member

        string IPACTwareCatalogueNodeInfo.ClassificationDomain
        {
            get
            {
                return m_ClassificationDomain;
            }
        }

        System.Collections.ObjectModel.ReadOnlyCollection<PACTwareClassification> IPACTwareCatalogueNodeInfo.Classifications
        {
            get
            {
                return m_ClassificationCol.AsReadOnly();
            }
        }

        PACTwareDatasetFormat IPACTwareCatalogueNodeInfo.CurrentDatasetFormat
        {
            get
            {
                return m_CurrentDatasetFormat;
            }
        }

        /// <summary>
        /// Built once from the entry's supported dataset formats. A format counts as full support
        /// only when its SupportLevel is exactly "full". Generic nodes get an empty list that is
        /// cached like any other.
        /// </summary>
        System.Collections.ObjectModel.ReadOnlyCollection<PACTwareDatasetFormat> IPACTwareCatalogueNodeInfo.DataSetFormats
        {
            get
            {
                lock (m_LockObject)
                {
                    if (m_DatasetFormatCol == null)
                    {
                        m_DatasetFormatCol = new List<PACTwareDatasetFormat>();
                        if (m_CCDeviceInfoEntry != null)
                        {
                            foreach (ISupportedDataSetFormatEntry item in m_CCDeviceInfoEntry.SupportedDataSetFormatInfos)
                            {
                                m_DatasetFormatCol.Add(new PACTwareDatasetFormat(item.ID.ToString(), item.Description, item.SupportLevel == "full"));
                            }
                        }
                    }
                }
                return m_DatasetFormatCol.AsReadOnly();
            }
        }

        /// <summary>
        /// Variants come only from FDT 1 providers that expose 1.2x device type variants. Any other
        /// node caches an empty list, so later reads do not ask the provider again.
        /// </summary>
        System.Collections.ObjectModel.ReadOnlyCollection<PACTwareDeviceVariant> IPACTwareCatalogueNodeInfo.DeviceVariants
        {
            get
            {
                lock (m_LockObject)
                {
                    if (m_DeviceVariantCol == null)
                    {
                        ITypeInfoProviderFdt1 fdt1 = this.TypeInfoProvider as ITypeInfoProviderFdt1;
                        m_DeviceVariantCol = new List<PACTwareDeviceVariant>();
                        if((fdt1 != null) && (fdt1.Fdt12XDeviceTypeVariants != null))
                        {
                            foreach (IDeviceTypeVariantFdt1 item in fdt1.Fdt12XDeviceTypeVariants)
                            {
                                this.m_DeviceVariantCol.Add(new PACTwareDeviceVariant(
                                    item.Variant,
                                    item.VariantInfo,
                                    item.OrderCode));
                            }
                        }
                    }
                }
                return m_DeviceVariantCol.AsReadOnly();
            }
        }

        #endregion




        #region IPACTwareCatalogueNodeInfo Member

        /// <summary>
        /// Unlike the other cached lists, this one is rebuilt from the provider's help infos on
        /// every read. Each help entry becomes a user document whose LCID is converted to a 64-bit
        /// number. The two fields passed as "" are always empty.
        /// </summary>
        System.Collections.ObjectModel.ReadOnlyCollection<PACTwareDocument> IPACTwareCatalogueNodeInfo.Documents
        {
            get
            {
                lock (m_LockObject)
                {
                    this.m_DocumentCol = new List<PACTwareDocument>();
                    if ((m_CCDeviceInfoEntry != null) && (this.TypeInfoProvider != null))
                    {
                        foreach(IHelpInfo item in this.TypeInfoProvider.HelpInfos)
                        {
                            this.m_DocumentCol.Add(new PACTwareDocument(
                                item.Label,
                                item.Help,
                                PACTwareEnumDocumentClassification.User,
                                System.Convert.ToInt64(item.LCID),
                                item.FileUrl,
                                "",
                                "",
                                item.Parameters
                                ));
                        }
                    }
                }
                return m_DocumentCol.AsReadOnly();
            }
        }


        #endregion

        #region IPACTwareCatalogueNode2 Member

        /// <summary>
        /// Passed straight through from the DTM behavior object, so it is not available after
        /// Dispose.
        /// </summary>
        System.Collections.ObjectModel.ReadOnlyCollection<PACTwareProtocol> IPACTwareCatalogueNodeInfo.SupportedScanProtocols
        {
            get { return m_DtmBehavior.SupportedScanProtocols; }
        }


        #endregion



        /// <summary>
        /// The id given to the constructor; generic nodes keep the default empty string.
        /// </summary>
        protected override string IPACTwareDescriptor_id
        {
            get { return m_Id; }
        }

        protected override PACTwareEnumObjectTyp IPACTwareDescriptor_ObjectTyp
        {
            get { return PACTwareEnumObjectTyp.CatalogueNode; }
        }


        /// <summary>
        /// Returns the FDT 1 ProgId, the same value as the ProgId property, and "" for other DTMs
        /// and for generic nodes.
        /// </summary>
        protected override string IPACTwareInfomation_Name
        {
            get
            {
                string retval = "";
                if (m_CCDeviceInfoEntry != null)
                {
                    IDtmInfoEntryFdt1 fdt1Entry = m_CCDeviceInfoEntry.DTM as IDtmInfoEntryFdt1;
                    if (fdt1Entry != null)
                    {
                        retval = fdt1Entry.ProgId;
                    }
                }
                return retval;
            }
        }






        /// <summary>
        /// Worker for the internal BeginGetPersistentData. It writes version, name, device id, the
        /// numbered data pairs and visibility into a PWDataWriter over a memory stream and returns
        /// the bytes decoded as UTF-8 text. The persisted-data constructor reads this same layout
        /// back.
        /// </summary>
        private void ActionGetPersistentDataInt(object state)
        {
            try
            {
                PWDebug.TraceIn();
                ActionParameter param = (ActionParameter)state;
                AsyncResult<string> result = (AsyncResult<string>)param.AsyncResult;
                System.Exception exception = null;
                string retval = "";
                try
                {
                    MemoryStream stream = null;
                    PWDataWriter writer = null;
                    int datpos = 0;
                    stream = new MemoryStream();
                    writer = new PWDataWriter(stream, clsConsts.CNODETYPE_CATNODE, clsConsts.CAKTVERSION);

                    writer.AddData(clsConsts.CCAT_VERSION, clsConsts.CAKTVERSION);
                    writer.AddData(clsConsts.CCAT_NAME, m_Name);
                    writer.AddData(clsConsts.CCAT_DEVICEID, m_Id);
                    // Enumerates m_PersDataCol under the lock that ActionSetPersistentData takes
                    // on it. The counter datpos starts at 0 and is incremented first, so keys come
                    // out as DataId1, DataId2, and so on, which is what the reading constructor
                    // expects.
                    lock (m_PersDataCol)
                    {
                        foreach (KeyValuePair<string, string> kvp in m_PersDataCol)
                        {
                            datpos += 1;
                            writer.AddData(clsConsts.CCAT_DATAID + datpos.ToString(), kvp.Key);
                            writer.AddData(clsConsts.CCAT_DATA + datpos.ToString(), kvp.Value);
                        }
                    }
                    // Visibility is written last, after the data pairs; the reading constructor
                    // looks it up by key, not by position.
                    writer.AddData(clsConsts.CCAT_VISIBLE, m_Visible);

                    // MemoryStream.ToArray still returns the contents after Close, so the buffer
                    // is read after both streams are closed.
                    writer.Close();
                    stream.Close();
                    // The changed flag is cleared as soon as the data has been written, before the
                    // text is decoded. A write failure above skips this step, so the node stays
                    // marked as changed.
                    SetChangeFlag(false);

                    byte[] buffer = stream.ToArray();
                    retval = Encoding.UTF8.GetString(buffer);
                }
                catch (System.Exception e)
                {
                    exception = e;
                }
                if (exception != null)
                {
                    result.SetAsCompleted(exception, false);
                }
                else
                {
                    result.SetAsCompleted(retval, false);
                }
                PWDebug.TraceOut();
            }
            catch (System.Exception e)
            {
                PWDebug.ShowException(e);
            }
        }



        // <inherited />
        IAsyncResult IPACTwareCatalogueNodeInt.BeginGetPersistentData(AsyncCallback callback, object state)
        {
            // This request needs no arguments, so the bundle carries only the AsyncResult<string>
            // and an empty invoke id.
            return AsyncResultFactory.StartAction(
                new ActionParameter(new AsyncResult<string>(callback, state), ""),
                new WaitCallback(ActionGetPersistentDataInt));
        }



        // <inherited />
        string IPACTwareCatalogueNodeInt.EndGetPersistentData(IAsyncResult asyncResult)
        {
            return AsyncResultFactory.EndActionString(asyncResult);
        }


        #region IPACTwareControlInformation Member

        /// <summary>
        /// Worker for BeginGetUserInterfaceInfo. Only the StatusDlg type gets an answer: the WPF
        /// about control when the UI kernel supports WPF, otherwise the other about control. Every
        /// other type completes with null.
        /// </summary>
        private void ActionGetUserInterfaceInfo(object state)
        {
            try
            {
                PWDebug.TraceIn();
                ActionParameterResult2<PACTwareEnumUserinterfaceType, string> param = (ActionParameterResult2<PACTwareEnumUserinterfaceType, string>)state;
                AsyncResult<PWID.Classes.PACTwareUserInterfaceInformation> result = (AsyncResult<PWID.Classes.PACTwareUserInterfaceInformation>)param.AsyncResult;
                System.Exception exception = null;
                PWID.Classes.PACTwareUserInterfaceInformation retresult = null;
                try
                {
                    if (param.Result1 == PACTwareEnumUserinterfaceType.StatusDlg)
                    {
                        if (m_PWDO.PWPOUiKernel.WPFUiSupported)
                        {
                            retresult = new PWID.Classes.PACTwareUserInterfaceInformation("PWDO_FDT.Controls.ctrlWPFAboutCatalogueNode");
                        }
                        else
                        {
                            retresult = new PWID.Classes.PACTwareUserInterfaceInformation("PWDO_FDT.Controls.ctrlAboutCatalogueNode");
                        }
                    }
                }
                catch (System.Exception e)
                {
                    exception = e;
                }
                if (exception != null)
                {
                    result.SetAsCompleted(exception, false);
                }
                else
                {
                    result.SetAsCompleted(retresult, false);
                }
                PWDebug.TraceOut();
            }
            catch (System.Exception e)
            {
                PWDebug.ShowException(e);
            }
        }


        // <inherited />
        IAsyncResult IPACTwareControlInformation.BeginGetUserInterfaceInfo(PACTwareEnumUserinterfaceType typ, string typinfo, AsyncCallback callback, object state)
        {
            // The typinfo string travels as Result2 but ActionGetUserInterfaceInfo does not read
            // it; the invoke id is empty because this request raises no event.
            return AsyncResultFactory.StartAction(
                new ActionParameterResult2<PACTwareEnumUserinterfaceType, string>(new AsyncResult<PWID.Classes.PACTwareUserInterfaceInformation>(callback, state), "", typ, typinfo),
                new WaitCallback(ActionGetUserInterfaceInfo));
        }


        // <inherited />
        PWID.Classes.PACTwareUserInterfaceInformation IPACTwareControlInformation.EndGetUserInterfaceInfo(IAsyncResult asyncResult)
        {
            // Null means no control is offered for the requested interface type.
            return AsyncResultFactory.EndAction<PWID.Classes.PACTwareUserInterfaceInformation>(asyncResult);
        }


        #endregion
    }
}
