/*
 * Part of a project tree node that ties a catalogue entry and a device object to a DTM list item,
 * restores its caption, tag, address, comment and free key/value pairs from a stored dataset, and
 * registers itself with the project database. The constructor either reads the stored dataset or,
 * when none is given, marks the node as new and has the database add it under its parent or under
 * the device object. Dispose undoes the database registration and tells the parent. For diagnosis,
 * a scan component is chosen in a fixed order (device, FDT instance, protocol) by matching
 * registry entries and is loaded by reflection; UpdateDiagnosisState records state changes in a
 * history list. The FDT helpers find the DTM's default function through a proxy wrapper, trying
 * the FDT 1.2.1 XML attribute first, then the proxy property, then a standard function.
 */
using Fdt.Interfaces.Channels;
using Fdt.Datatypes;
using Fdt.Dtm.Functions;
using Fdt.Interfaces;
using Jigfdt.Fdt100;
using OEMFDTContainer.Runtime;
using PWID;
using PWID.Classes;
using PWID.Enumerations;
using PWID.EventArgs;
using PWID.Interfaces;
using PWID.Intern.Interfaces;
using PWUtil5;
using PWUtil5.Resources;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Text;
using System.Xml;
using System.Xml.Xsl;

namespace PWDO_FDT.Classes {
    /// <summary>
    /// ProjectNode
    /// </summary>
    public partial class clsProjectNode : clsPWBase, IPACTwareProjectNode2, IPACTwareProjectNode, IPACTwareDescriptor, IPACTwareNodePersistentData, IPACTwareProjectNodeDiagnosis2, IPACTwareProjectNodeDiagnosis, IPACTwareProjectNodeDiagnosisInt, IPACTwareProjectNodeInt, IPACTwareControlInformation, IPACTwareControlInformation1, PWDO_FDT.Interfaces.IPropertySupport {
        #region PRIVATE MEMBERS .............................................................................
        /// Startup management
        private AsyncResult<string> m_OpenWindowResult = null;
        /// <summary>
        /// Lock object paired with the open-window result above.
        /// </summary>
        private object m_OpenWindowResultLockObject = new object();

        /// FDT conversion
        private OEMFDTContainer.Runtime.IDTMListItem m_CCDtmListItem;

        // Project node members
        private IPACTwareCatalogueNode m_CatalogueNode;
        /// <summary>
        /// The same device object is held twice: as the interface passed in, and as the concrete
        /// clsPWDO cast that gives access to PWBO.Database and PWPOUiKernel.
        /// </summary>
        private IPACTwareDeviceInt m_PWDO;
        private clsPWDO m_PWDOInt;
        /// <summary>
        /// Free key/value pairs restored from the numbered DataIdN/DataN entries of the stored
        /// dataset; the constructor fills it under a lock on the dictionary itself.
        /// </summary>
        private Dictionary<string, string> m_PersDataCol;
        /// <summary>
        /// Holds at most the single parent passed to the constructor; diagnosis and Dispose treat
        /// index 0 as the parent.
        /// </summary>
        private List<IPACTwareProjectNode> m_ParentCol;
        private List<IPACTwareProjectNode> m_ChildrenCol;
        private bool m_ChildrenFilled=false;
        private bool m_ChildrenVisible=false;
        private DateTime m_ChangeDate = DateTime.Now;
        private DateTime m_CreationDate = DateTime.Now;
        /// <summary>
        /// A node starts Offline.
        /// </summary>
        private PWID.Enumerations.PACTwareEnumNodeOnlineState m_OnlineState = PWID.Enumerations.PACTwareEnumNodeOnlineState.Offline;
        /// <summary>
        /// Set to Synchron after a valid stored dataset is read and to New when no dataset is
        /// given; if the stored dataset is invalid it keeps its default value.
        /// </summary>
        private PWID.Enumerations.PACTwareEnumNodeChangeState m_ChangeState;
        /// <summary>
        /// True for new nodes so their first save writes them; false after a successful load.
        /// </summary>
        private bool m_PersistentDataChanged=false;
        private bool m_CommentChanged=false;
        private PWID.Enumerations.PACTwareEnumDeviceChangeState m_DeviceChangeState;
        private string m_Caption = "";
        private string m_Tagname = "";
        private string m_Comment = "";
        private string m_SystemTag = "";
        private string m_Address = "";
        private string m_SortKey = "";
        private List<PACTwareProtocol> m_SupportedProtocollCol;
        private List<PACTwareProtocol> m_RequiredProtocollCol;
        private Icon m_Icon;
        private string m_DeviceName = "";
        private int m_ObjectPointerReferenceCount = 0;

        // Persistency
        private PACTwareDatasetFormat m_PersistentDatasetFormat;
        /// <summary>
        /// Stored dataset the node was loaded from; its Name replaces the default system tag.
        /// </summary>
        private IPACTwarePersistentDataItem m_PersistentDataItem;

        private bool m_DeleteActive = false;

        // Progress Window
        private string m_ProgressWndId = "";
        /// <summary>
        /// Guards m_ProgressWndId, which is empty when no progress window is open.
        /// </summary>
        private object m_ProgressWndLockObject = new object();

        // Download / Upload
        private AsyncResult<System.Boolean> m_DownloadResult;
        private AsyncResult<System.Boolean> m_UploadResult;

        // Control Item
        private enumExecuteFunctionMode m_ExecuteFunctionMode;
        private PWDO_FDT.Controls.ctrlFDTUserControl m_ControlItemUserControl;
        private object m_ControlItemLock = new Object();

        // Diagnosis
        private PWID.Enumerations.PACTwareEnumProjectNodeDiagnosisState m_DiagnosisState = PWID.Enumerations.PACTwareEnumProjectNodeDiagnosisState.Unknown;
        /// <summary>
        /// DateTime.MinValue means no diagnosis state has been recorded yet.
        /// </summary>
        private System.DateTime m_DiagnosisTimeStamp = DateTime.MinValue;
        /// <summary>
        /// Diagnosis history; UpdateDiagnosisState appends an entry only when the state differs
        /// from the last one, and the list is locked on itself.
        /// </summary>
        private List<PACTwareDiagnosisDataItem> m_DiagnosisHistoryList = new List<PACTwareDiagnosisDataItem>();
        /// <summary>
        /// Created lazily by GetScanComponent, cached afterwards, and disposed in Dispose.
        /// </summary>
        private DiagnosisScan.DiagnosisScanComponentBase m_DiagnosisScanComponent = null;
        private AsyncResult<PACTwareDiagnosisDataItem> m_DiagnosisScanResult;
        private AsyncResult<DiagnosisScan.DiagnosisDataItem> m_DiagnosisUpdateResult;
        /// <summary>
        /// Static, so every node shares it; it is opened on the first registry lookup and then kept
        /// open.
        /// </summary>
        private static Microsoft.Win32.RegistryKey m_RegDiagnosisUpdate = null;
        /// <summary>
        /// Records which of the three lookups in GetScanComponent supplied the component.
        /// </summary>
        private PWID.Enumerations.PACTwareEnumProjectNodeDiagnosisSource m_DiagnosisSource;

        // Events
        private EventHandler<PACTwareEventProjectNodeArgs> m_HistoryListClearedEvent;
        private EventHandler<PACTwareEventProjectNodeArgs> m_HistoryListAddedEvent;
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
        /// Created in the constructor with this node; GetProxyWrapper falls back to a new wrapper
        /// built with null once this field has been cleared.
        /// </summary>
        private clsCCProxyWrapper m_CCProxyWrapper;
        private object m_ChangeEventBlockedLockObject = new object();
        private bool m_ChangeEventBlocked;
        private bool m_RefreshChangeEvent = false;

        private Exception m_LoadException;

        // channel clipboard
        private const string CCHANNEL_HIDE = "####HIDECHANNEL####";
        /// <summary>
        /// Fixed marker strings for channel clipboard handling.
        /// </summary>
        private const string CCHANNEL_SHOW = "####SHOWCHANNEL####";

        // diagnosis scan list
        private const string CSCANLIST = "##SCANLIST##";

        /// <summary>
        /// Null until it is known whether an XSL address transformer is available; true or false
        /// after that.
        /// </summary>
        private bool ? m_XslAddressTransformerSupported = null;
        private string m_XslAddressTransformerFilename = "";
        private XslCompiledTransform m_XslAddressTransformer = null;
        #endregion

        #region PUBLIC FUNCTIONS .............................................................................


        /// <summary>
        /// Assigned at the end of the constructor and wraps DiagnosisDataUpdated.
        /// </summary>
        private AsyncCallback m_DiagnosisDataUpdated;
        /// <summary>
        /// ProjectNode konstruktor
        /// </summary>
        /// <param name="cataloguenode"></param>
        /// <param name="parentprojectnode"></param>
        /// <param name="pwdo"></param>
        /// <param name="dtmitem"></param>
        /// <param name="persistentdata"></param>
        internal clsProjectNode(IPACTwareCatalogueNode cataloguenode, IPACTwareProjectNode parentprojectnode, IPACTwareDeviceInt pwdo, OEMFDTContainer.Runtime.IDTMListItem dtmitem, IPACTwarePersistentDataItem persistentdata) {
            // The default system tag is the base id; a stored dataset replaces it with its own
            // name further down.
            m_SystemTag = base.IPACTwareDescriptor_id;
            m_CCProxyWrapper = new clsCCProxyWrapper(this);

            m_CatalogueNode = cataloguenode;
            m_PWDO = pwdo;
            // The cast requires pwdo to be a clsPWDO; any other implementation throws
            // InvalidCastException here.
            m_PWDOInt = (clsPWDO)pwdo;

            m_DeviceName = cataloguenode.Name;

            #region Initialize Persistent Data

            m_PersDataCol = new Dictionary<string, string>();

            m_ParentCol = new List<IPACTwareProjectNode>();
            // A null parent makes this a top-level node with an empty parent list.
            if (parentprojectnode != null) {
                m_ParentCol.Add(parentprojectnode);
            }
            m_ChildrenCol = new List<IPACTwareProjectNode>();

            m_SupportedProtocollCol = new List<PWID.Classes.PACTwareProtocol>();
            m_RequiredProtocollCol = new List<PWID.Classes.PACTwareProtocol>();

            if (persistentdata != null) {
                m_PersistentDataItem = persistentdata;
                m_SystemTag = m_PersistentDataItem.Name;

                // The stored "Data" item holds the dataset as a string; it is encoded as UTF-8
                // into a memory stream so PWDataReader can parse it.
                using (MemoryStream ms = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(m_PersistentDataItem.GetItem("Data").Value as string))) {
                    using (PWDataReader reader = new PWDataReader(ms, true)) {
                        // If the dataset is not valid, every field keeps its initializer value and
                        // m_ChangeState stays at its default.
                        if (reader.IsValid() == true) {
                            // Each GetValue call falls back to the given default when the key is
                            // missing, so an older dataset without a Comment key still loads.
                            reader.GetValue("CreationDate", out m_CreationDate, DateTime.Now);
                            reader.GetValue("ChangeDate", out m_ChangeDate, DateTime.Now);
                            reader.GetValue("Caption", out m_Caption, "");
                            reader.GetValue("Tagname", out m_Tagname, "");
                            reader.GetValue("Address", out m_Address, "");

                            m_ChangeState = PWID.Enumerations.PACTwareEnumNodeChangeState.Synchron;
                            m_PersistentDataChanged = false;

                            reader.GetValue("Comment", out m_Comment, "");

                            lock (m_PersDataCol) {
                                // Reads numbered pairs until the first missing or empty id: with
                                // DataId1=A, Data1=x, DataId2=B, Data2=y and no DataId3, the
                                // dictionary ends with {A:x, B:y}. A repeated id makes
                                // Dictionary.Add throw ArgumentException.
                                int i = 1;
                                string sKey = "";
                                string sValue = "";

                                m_PersDataCol.Clear();
                                do {
                                    reader.GetValue("DataId" + i.ToString(), out sKey, "");
                                    if (!string.IsNullOrEmpty(sKey)) {
                                        reader.GetValue("Data" + i.ToString(), out sValue, "");
                                        m_PersDataCol.Add(sKey, sValue);
                                        i++;
                                    }
                                } while (!string.IsNullOrEmpty(sKey));
                            }
                        }
                        ms.Close();
                    }
                }
            }
            else {
                // A node created without a dataset is marked New and changed, with its change date
                // set to now.
                m_ChangeState = PWID.Enumerations.PACTwareEnumNodeChangeState.New;
                m_PersistentDataChanged = true;
                m_ChangeDate = DateTime.Now;
            }

            #endregion


            // Subscribes to the database save events; Dispose removes both handlers.
            m_PWDOInt.PWBO.Database.BeforeSaveEvent += new EventHandler<PWID.EventArgs.PACTwareEventBaseArgs>(PWDB_BeforeSaveEvent);
            m_PWDOInt.PWBO.Database.AfterSaveEvent += new EventHandler<PWID.EventArgs.PACTwareEventActionProjectArgs>(PWDB_AfterSaveEvent);

            // The DTM item is bound before the node is added to the database and before its
            // address is computed.
            SetDTMListItem(dtmitem, false);

            if (persistentdata == null) {
                // A new node is registered under its parent node, or under the device object
                // itself when it has no parent. Begin and End are called back to back, so the add
                // finishes before the constructor goes on.
                IAsyncResult result = m_PWDOInt.PWBO.Database.BeginAddPersistentObject(this, parentprojectnode != null ? (IPACTwareDescriptor)parentprojectnode : m_PWDO, new AsyncCallback(PWDB_AddPersistentObject), null);
                if (result != null) {
                    m_PWDOInt.PWBO.Database.EndAddPersistentObject(result);
                }
            }

            // The address is computed only for new nodes that have a DTM item; loaded nodes keep
            // their stored address. With no DTM item, a load-error marker is appended to the
            // caption.
            if (dtmitem != null) {
                if (persistentdata == null) {
                    m_Address = GetAddress();
                }
            }
            else {
                m_Caption += " [LOAD ERROR]";
            }

            // If no icon has been set by this point, the catalogue icon is used.
            if (m_Icon == null) {
                m_Icon = cataloguenode.Icon;
            }

            m_DiagnosisDataUpdated = new AsyncCallback(DiagnosisDataUpdated);
        }


        /// <summary>
        /// Destructor
        /// </summary>
        /// <param name="disposing"></param>
        /// <returns></returns>
        protected override bool Dispose(bool disposing) {
            // Returns true only when the whole sequence runs without an exception; an exception is
            // shown and swallowed, and false is returned.
            bool ret = false;
            try {
                PWDebug.TraceIn();

                // Database and parent cleanup happen only when disposing is true, while the
                // references below are cleared on both paths.
                if (disposing) {
                    if (m_CCProxyWrapper != null) {
                        m_CCProxyWrapper.DestroyClass();
                    }

                    if (m_DiagnosisScanComponent != null) {
                        m_DiagnosisScanComponent.Dispose();
                    }


                    // The parent at index 0 is told to remove this child through an asynchronous
                    // Begin call with no callback, and nothing waits for the result.
                    if (m_ParentCol != null && m_ParentCol.Count > 0) {
                        var pn = m_ParentCol[0] as IPACTwareProjectNodeInt;
                        if (pn != null) {
                            pn.BeginOnRemoveChild(this, null, null);
                        }
                    }

                    if (m_PWDOInt != null && m_PWDOInt.PWBO != null && m_PWDOInt.PWBO.Database != null) {
                        IPACTwareDatabase db = m_PWDOInt.PWBO.Database;
                        IAsyncResult result = null;

                        // Removing a newly created delegate works because delegate equality
                        // compares the target and the method, which match the handlers added in
                        // the constructor.
                        db.BeforeSaveEvent -= new EventHandler<PWID.EventArgs.PACTwareEventBaseArgs>(PWDB_BeforeSaveEvent);
                        db.AfterSaveEvent -= new EventHandler<PWID.EventArgs.PACTwareEventActionProjectArgs>(PWDB_AfterSaveEvent);
                        // Unlike the parent notification, removal from the database is waited for
                        // with End.
                        result = db.BeginRemovePersistentObject(this, null, null);
                        if (result != null) {
                            db.EndRemovePersistentObject(result);
                        }
                    }
                }

                // These references are cleared whether or not disposing is true.
                m_PersDataCol = null;
                m_ParentCol = null;
                m_ChildrenCol = null;
                m_PersistentDataItem = null;
                m_CCProxyWrapper = null;
                m_SupportedProtocollCol = null;
                m_RequiredProtocollCol = null;
                m_CatalogueNode = null;
                m_PWDO = null;
                m_PWDOInt = null;
                m_Icon = null;
                m_DiagnosisScanComponent = null;

                ret = true;
                PWDebug.TraceOut();
            }
            catch (Exception Ex) {
                PWDebug.ShowException(Ex);
            }
            return ret;
        }
        #endregion

        #region PRIVATE FUNCTIONS .............................................................................

        #region Diagnosis ..............................................................
        /// <summary>
        /// Die Diagnoseklasse ermitteln
        /// </summary>
        /// <returns></returns>
        private DiagnosisScan.DiagnosisScanComponentBase GetScanComponent() {
            // The lookup runs only while no component is cached. If all three sources return null,
            // the field stays null and the search repeats on the next call. An exception is
            // logged, and whatever is cached so far is returned.
            if (m_DiagnosisScanComponent == null) {
                try {
                    m_DiagnosisScanComponent = GetDeviceScanComponent();
                    if (m_DiagnosisScanComponent != null) {
                        // Provide diagnosis over the device
                        m_DiagnosisSource = PWID.Enumerations.PACTwareEnumProjectNodeDiagnosisSource.Device;
                    }
                    else {
                        m_DiagnosisScanComponent = GetFdtScanComponent();
                        if (m_DiagnosisScanComponent != null) {
                            // Provide diagnosis over the device FDT instance
                            m_DiagnosisSource = PWID.Enumerations.PACTwareEnumProjectNodeDiagnosisSource.Instance;
                        }
                        else {
                            m_DiagnosisScanComponent = GetProtocolScanComponent();
                            if (m_DiagnosisScanComponent != null) {
                                // Provide diagnosis over communication with the device
                                m_DiagnosisSource = PWID.Enumerations.PACTwareEnumProjectNodeDiagnosisSource.Protocol;
                            }
                        }
                    }
                }
                catch (Exception ex) {
                    PWDebug.ShowData(this, (int)PWID.Enumerations.PACTwareEnumDebugOutputLevel.Error, "GetScanComponent Exception: " + ex.Message);
                }
            }

            return m_DiagnosisScanComponent;
        }


        /// <summary>
        /// Ermittlung der DiagnosisScanComponent über die FDT Schnittstelle
        /// </summary>
        /// 
        /// <returns></returns>
        private DiagnosisScan.DiagnosisScanComponentBase GetFdtScanComponent() {
            DiagnosisScan.DiagnosisScanComponentBase scanComp = null;

            // The wrapper is disposed when the block ends; when m_CCProxyWrapper is null,
            // GetProxyWrapper supplies a temporary one.
            using (clsCCProxyWrapper proxywrapper = GetProxyWrapper()) {
                OEMFDTContainer.Runtime.IDTMProxy proxy = proxywrapper.GetProxy();
                if (proxy != null) {
                    // An FDT 1.2.x DTM qualifies only if it implements IDtmSingleDeviceDataAccess,
                    // and an FDT 2 DTM only if it exposes OnlineOperations. Each then looks up its
                    // own FDTTYPE registry value.
                    if (proxy is OEMFDTContainer.Runtime.IFDT12xDTMProxy) {
                        if (((OEMFDTContainer.Runtime.IFDT12xDTMProxy)proxy).FDTDTM is IDtmSingleDeviceDataAccess) {
                            scanComp = GetScanComponentByRegistryEntry("FDT_1_2_1", "FDTTYPE");
                        }
                    }
                    else if (proxy is OEMFDTContainer.Runtime.IFDT2DTMProxy) {
                        var fdt2px = (OEMFDTContainer.Runtime.IFDT2DTMProxy)proxy;
                        if (fdt2px.FDTDTM != null && fdt2px.FDTDTM.OnlineOperations != null) {
                            scanComp = GetScanComponentByRegistryEntry("FDT_2_0", "FDTTYPE");
                        }
                    }
                }
            }

            return scanComp;
        }


        /// <summary>
        /// Ermittlung der DiagnosisScanComponent anhand des Gerätetyps
        /// </summary>
        /// <returns></returns>
        private DiagnosisScan.DiagnosisScanComponentBase GetDeviceScanComponent() {
            DiagnosisScan.DiagnosisScanComponentBase scanComp = null;

            if (m_CatalogueNode != null) {
                // Matches the catalogue ProgId against the DEVICE value of the registered
                // components.
                scanComp = GetScanComponentByRegistryEntry(m_CatalogueNode.ProgId, "DEVICE");
            }

            return scanComp;
        }


        /// <summary>
        /// Ermittlung der DiagnosisScanComponent anhand des Protokolls
        /// </summary>
        /// <returns></returns>
        private DiagnosisScan.DiagnosisScanComponentBase GetProtocolScanComponent() {
            DiagnosisScan.DiagnosisScanComponentBase diagnosisScanComponent = null;
            IPACTwareProjectNode parentNode = null;
            IPACTwareProjectNode parentGateway = null;

            // Index 0 is the parent; after Dispose the list is null.
            if (m_ParentCol.Count > 0) {
                parentNode = m_ParentCol[0];
            }

            // A gateway is found only when the direct parent is a channel node; it is that
            // channel's first parent.
            if ((parentNode != null) && (parentNode is clsProjectNodeChannel) && (parentNode.Parents != null) && (parentNode.Parents.Count > 0)) {
                parentGateway = parentNode.Parents[0];
            }

            // A gateway that does not support CommunicationSupport is dropped, so no protocol
            // lookup happens.
            if ((parentGateway != null) && (!parentGateway.CatalogueObject.UseCaseSupported(PACTwareEnumDeviceUseCase.CommunicationSupport))) {
                parentGateway = null;
            }

            if (parentGateway != null) {
                // The supported protocols are read from the channel parent's catalogue object; the
                // gateway is used only for the check above.
                IPACTwareCatalogueNode gatewayCatalogueNode = parentNode.CatalogueObject;
                if (gatewayCatalogueNode != null) {
                    var requiredProtocols = m_CatalogueNode.RequiredProtocols;
                    var supportedProtocols = gatewayCatalogueNode.SupportedProtocols;

                    foreach (PWID.Classes.PACTwareProtocol requiredProtocol in requiredProtocols) {
                        foreach (PWID.Classes.PACTwareProtocol supportedProtocol in supportedProtocols) {
                            // Ids are compared case-insensitively, so "HART" matches "hart". The
                            // matching id is then looked up under the PROT value.
                            if (requiredProtocol.Id.ToUpper() == supportedProtocol.Id.ToUpper()) {
                                diagnosisScanComponent = GetScanComponentByRegistryEntry(requiredProtocol.Id, "PROT");
                                if (diagnosisScanComponent != null) {
                                    // The first required protocol that finds a component ends
                                    // both loops.
                                    break;
                                }
                            }
                        }

                        if (diagnosisScanComponent != null) {
                            break;
                        }
                    }
                }
            }

            return diagnosisScanComponent;
        }


        /// <summary>
        /// Instanziieren der DiagnosisScanComponent über Registry
        /// </summary>
        private DiagnosisScan.DiagnosisScanComponentBase GetScanComponentByRegistryEntry(string identifier, string componentType) {
            DiagnosisScan.DiagnosisScanComponentBase scanComp = null;

            // Opened once, under HKLM, at the application's local-machine path plus
            // "DiagnosisScan".
            if (m_RegDiagnosisUpdate == null) {
                string regPath;

                regPath = System.IO.Path.Combine(m_PWDOInt.PWPOUiKernel.SystemInformation.LocalMachineRegistryPath, "DiagnosisScan");

                m_RegDiagnosisUpdate = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(regPath);
            }

            // Each subkey describes one component, and its "Supported" subkey holds values named
            // DEVICE, FDTTYPE or PROT. The first component that matches and loads to a non-null
            // instance wins; a match that loads null lets the search go on.
            foreach (string sk in m_RegDiagnosisUpdate.GetSubKeyNames()) {
                using (Microsoft.Win32.RegistryKey regKey = m_RegDiagnosisUpdate.OpenSubKey(sk))
                using (Microsoft.Win32.RegistryKey subRegKey = regKey.OpenSubKey("Supported")) {
                    foreach (string vn in subRegKey.GetValueNames()) {
                        // The value name must equal componentType and its string data must equal
                        // identifier, ignoring case; for example FDTTYPE = "fdt_2_0" matches
                        // identifier "FDT_2_0".
                        if (vn == componentType && (subRegKey.GetValue(componentType) as string).ToUpper() == identifier.ToUpper()) {
                            scanComp = LoadScanComponent(regKey);
                            if (scanComp != null) {
                                break;
                            }
                        }
                    }
                }

                if (scanComp != null) {
                    break;
                }
            }

            return scanComp;
        }


        /// <summary>
        /// Instanziieren der DiagnosisScanComponent
        /// </summary>
        /// <param name="scanComponentRegKey"></param>
        /// <returns></returns>
        private DiagnosisScan.DiagnosisScanComponentBase LoadScanComponent(Microsoft.Win32.RegistryKey scanComponentRegKey) {
            // The Path value may contain the $(PACTwarePath) placeholder, which is replaced with
            // the installation path. The type name is the assembly's simple name, a dot and the
            // Object value: assembly Scan.Lib with Object Comp gives "Scan.Lib.Comp".
            Assembly scanComponentAssembly = Assembly.LoadFrom(scanComponentRegKey.GetValue("Path").ToString().Replace("$(PACTwarePath)", m_PWDOInt.PWPOUiKernel.SystemInformation.Path));
            string objectName = scanComponentAssembly.GetName().Name + "." + scanComponentRegKey.GetValue("Object").ToString();

            // The constructor receives this node as its only argument. The result is null if the
            // type is not found or is not a DiagnosisScanComponentBase.
            return (scanComponentAssembly.CreateInstance(objectName, false, BindingFlags.CreateInstance, null, new object[] { this }, null, null) as DiagnosisScan.DiagnosisScanComponentBase);
        }


        /// <summary>
        /// Status Diagnose updaten
        /// </summary>
        /// <param name="state">Diagnosestatus</param>
        /// <param name="timestamp">Zeitstempel</param>
        private void UpdateDiagnosisState(bool? cyclicupdate, PWID.Enumerations.PACTwareEnumProjectNodeDiagnosisState state, System.DateTime timestamp) {
            // Current state and timestamp are always updated, outside the lock and whether or not
            // history is kept.
            m_DiagnosisState = state;
            m_DiagnosisTimeStamp = timestamp;
            bool historyupdated = false;

            lock (m_DiagnosisHistoryList) {
                // A null cyclicupdate means history is kept only if it has already started. The
                // first null call on an empty list adds nothing, and once a cyclic call has added
                // an entry, null calls keep appending changes.
                if (cyclicupdate == null) {
                    cyclicupdate = (m_DiagnosisHistoryList.Count > 0);
                }

                if (cyclicupdate == true) {
                    // Add to History List
                    if ((m_DiagnosisHistoryList.Count == 0) || (m_DiagnosisHistoryList[m_DiagnosisHistoryList.Count - 1].State != state)) {
                        m_DiagnosisHistoryList.Add(new PACTwareDiagnosisDataItem(this, state, timestamp));
                        historyupdated = true;
                    }
                }
            }

            // The event fires outside the lock, through a local copy, so an unsubscription between
            // the check and the call cannot leave a null handler.
            if (historyupdated) {
                EventHandler<PACTwareEventProjectNodeArgs> te = m_HistoryListAddedEvent;
                if (te != null) {
                    te(this, new PACTwareEventProjectNodeArgs(this));
                }
            }
        }
        #endregion Diagnosis


        #region FDT .............................................................
        internal clsCCProxyWrapper GetProxyWrapper() {
            return (m_CCProxyWrapper != null ? m_CCProxyWrapper : new clsCCProxyWrapper(null));
        }

        /// <summary>
        /// Get the default function id of connected dtm
        /// </summary>
        /// <returns></returns>
        private int? GetDefaultFunctionId() {
            // Tries the defaultFunctionId attribute of the FDT 1.2.x XML root first, then
            // proxy.DefaultFunctionId, then the standard function from DTMFunctions. Returns null
            // when there is no DTM item, no proxy, no id, or an id that is not an integer ("12"
            // gives 12, while "abc" and "99999999999" give null because conversion errors are
            // swallowed).
            int? ret = null;

            if (m_CCDtmListItem != null) {
                using (clsCCProxyWrapper proxywrapper = GetProxyWrapper()) {
                    OEMFDTContainer.Runtime.IDTMProxy proxy = proxywrapper.GetProxy();
                    if (proxy != null) {
                        string defaultFunctionId = "";

                        #region FDT-1.2.1

                        if (proxy is OEMFDTContainer.Runtime.IFDT12xDTMProxy) {
                            OEMFDTContainer.Runtime.IFDT12xDTMProxy fdtproxy = proxy as OEMFDTContainer.Runtime.IFDT12xDTMProxy;

                            PWUtil5.clsXml xml = new PWUtil5.clsXml();
                            XmlElement el = null;

                            xml.XmlStream = fdtproxy.FDTXmlFunctions;
                            el = xml.SelectSingleNode("x:FDT") as XmlElement;
                            if ((el != null) && el.HasAttribute("defaultFunctionId")) {
                                defaultFunctionId = el.Attributes["defaultFunctionId"].Value.ToString();
                            }
                        }

                        #endregion

                        #region DefaultFunctionId

                        if ((defaultFunctionId == "") && (!string.IsNullOrEmpty(proxy.DefaultFunctionId))) {
                            defaultFunctionId = proxy.DefaultFunctionId;
                        }

                        #endregion

                        #region Standard Functions

                        if (defaultFunctionId == "") {
                            FunctionInfo functions = null;

                            // DTMFunctions can throw; the error is logged and the node is treated
                            // as having no functions.
                            try {
                                functions = proxy.DTMFunctions;
                            }
                            catch (Exception ex) {
                                PWDebug.ShowData(this, (int)PWID.Enumerations.PACTwareEnumDebugOutputLevel.Error, "IDTMProxy.DTMFunctions Error: " + ex.Message);
                            }

                            if (functions != null) {
                                FunctionItem def = GetStandardFunction(functions);
                                if (def != null) {
                                    if (def is CommandFunction) {
                                        // Only command and UI functions carry an id here; any
                                        // other standard function type leaves the id empty.
                                        defaultFunctionId = ((CommandFunction)def).FunctionId.ToString();
                                    }
                                    else if (def is UiFunction) {
                                        defaultFunctionId = ((UiFunction)def).FunctionId.ToString();
                                    }
                                }
                            }
                        }

                        #endregion

                        if (defaultFunctionId != "") {
                            try {
                                ret = Convert.ToInt32(defaultFunctionId);
                            }
                            catch {
                            }
                        }
                    }
                }
            }

            return ret;
        }


        /// <summary>
        /// Get default control infos
        /// </summary>
        /// <param name="uityp"></param>
        /// <param name="uitypinfo"></param>
        /// <returns></returns>
        private bool GetDefaultFunctionInfo(out PWID.Enumerations.PACTwareEnumUserinterfaceType uityp, out string uitypinfo) {
            // Unlike GetDefaultFunctionId, an FDT 1.2.x proxy only uses proxy.DefaultFunctionId
            // when the XML root has a defaultFunctionId attribute, and the text returned is the
            // proxy's id, not the attribute's. Other proxy types go straight to the proxy id. The
            // info has the form "FUNCTIONID=5".
            bool ret = false;

            uityp = PWID.Enumerations.PACTwareEnumUserinterfaceType.Unknown;
            uitypinfo = "";

            if (m_CCDtmListItem != null) {
                using (clsCCProxyWrapper proxywrapper = GetProxyWrapper()) {
                    OEMFDTContainer.Runtime.IDTMProxy proxy = proxywrapper.GetProxy();
                    if (proxy != null) {

                        #region FDT-1.2.1

                        if (proxy is OEMFDTContainer.Runtime.IFDT12xDTMProxy) {
                            OEMFDTContainer.Runtime.IFDT12xDTMProxy fdtproxy = proxy as OEMFDTContainer.Runtime.IFDT12xDTMProxy;

                            PWUtil5.clsXml xml = new PWUtil5.clsXml();
                            XmlElement el = null;

                            xml.XmlStream = fdtproxy.FDTXmlFunctions;
                            el = xml.SelectSingleNode("x:FDT") as XmlElement;
                            if (el != null) {
                                ret = el.HasAttribute("defaultFunctionId");
                            }
                        }
                        else {
                            ret = true;
                        }

                        #endregion

                        #region DefaultFunctionId

                        if (ret) {
                            ret = !string.IsNullOrEmpty(proxy.DefaultFunctionId);

                            if (ret) {
                                uityp = PWID.Enumerations.PACTwareEnumUserinterfaceType.FunctionId;
                                uitypinfo = "FUNCTIONID=" + proxy.DefaultFunctionId;
                            }
                        }

                        #endregion

                        #region Standard Functions

                        // This fallback runs when neither the attribute check nor the proxy id
                        // succeeded.
                        if (!ret) {
                            FunctionInfo functions = null;

                            try {
                                functions = proxy.DTMFunctions;
                            }
                            catch (Exception ex) {
                                PWDebug.ShowData(this, (int)PWID.Enumerations.PACTwareEnumDebugOutputLevel.Error, "IDTMProxy.DTMFunctions Error: " + ex.Message);
                            }

                            if (functions != null) {
                                FunctionItem def = GetStandardFunction(functions);
                                if (def != null) {
                                    // A standard function that is neither a command nor a UI
                                    // function still returns true, with uitypinfo left empty.
                                    ret = true;
                                    uityp = PWID.Enumerations.PACTwareEnumUserinterfaceType.FunctionId;
                                    if (def is CommandFunction) {
                                        uitypinfo = "FUNCTIONID=" + ((CommandFunction)def).FunctionId.ToString();
                                    }
                                    else if (def is UiFunction) {
                                        uitypinfo = "FUNCTIONID=" + ((UiFunction)def).FunctionId.ToString();
                                    }
                                }
                            }
                        }

                        #endregion
                    }
                }
            }

            return ret;
        }
        #endregion



        /// <summary>
        /// Copies srcitem's name and value under dstitem and then copies its children recursively
        /// under the new item, so the whole subtree is duplicated and the recursion is as deep as
        /// the tree.
        /// </summary>
        private void AddPersistentItem(IPACTwarePersistentDataItem dstitem, IPACTwarePersistentDataItem srcitem) {
            IPACTwarePersistentDataItem di;

            di = dstitem.AddItem(srcitem.Name, srcitem.Value);
            foreach (IPACTwarePersistentDataItem item in srcitem.Items) {
                AddPersistentItem(di, item);
            }
        }

        /// <summary>
        /// The window is looked up under the lock, and an id whose window no longer exists is
        /// simply cleared. An open window is asked to unload outside the lock, using a fresh GUID
        /// and without waiting, and its id is cleared.
        /// </summary>
        private void CloseProgressWindow() {
            IPACTwareWindow pspWindow = null;

            lock (m_ProgressWndLockObject) {
                if (m_ProgressWndId != "") {
                    pspWindow = m_PWDOInt.PWPOUiKernel.GetWindow(m_ProgressWndId);
                    if (pspWindow == null) {
                        m_ProgressWndId = "";
                    }
                }
            }

            if (pspWindow != null) {
                pspWindow.BeginUnload(PWUtil5.clsGuid.GetGuid(false), null, null);
                m_ProgressWndId = "";
            }
        }
        #endregion
    }
}
