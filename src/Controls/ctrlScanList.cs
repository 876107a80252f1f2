/*
 * Scans the bus below one channel of a project node and shows each device found as a node in a
 * tree, with a description/value list for the selected node. StartScan makes sure the node is
 * online, gets the device object, and starts either the FDT 1.x path (StartFDT12Scan) or the FDT 2
 * path (StartFDT2Scan). On both paths, every protocol that the channel's catalogue object supports
 * is queued, and only one request is outstanding at a time. Each completion callback stores its
 * result and starts the next request; after the last one it passes a copy of the results to an
 * Interpret method on the UI thread. m_LockObject guards the scan lists, the channel and the
 * pending request, which the UI thread and the callbacks share. Every tree node's Tag holds
 * strings of the form "name#FS#value", which treeScan_AfterSelect splits into the two list
 * columns.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Xsl;
using System.Xml.XPath;
using System.IO;
using PWUtil5;
using PWID.Enumerations;
using PWID.Interfaces;
using PWID.Classes;
using Jigfdt.Fdt100;
using Fdt;
using Fdt.Dtm;
using Fdt.Datatypes;
using Fdt.Communication;

namespace PWDO_FDT.Controls
{
/// <summary>
/// A user control that runs a topology scan and displays it. It receives FDT 1.x scan results
/// through IDtmEvents and IDtmScanEvents once it is registered as a callback observer. FDT 2
/// results arrive through async callbacks instead.
/// </summary>
public class ctrlScanList : PWUtil5.ctrlPWBase, IDtmEvents, IDtmScanEvents
{

#region Lokale Variable

    /// <summary>
    /// The request body for one FDT 1.2.1 scan. The %s placeholder is filled with the protocol id,
    /// without braces, by clsStringUtil.FillString when each protocol's request is built.
    /// </summary>
    const string CSCANREQUEST = "<?xml version=\"1.0\"?>\n<FDT xmlns=\"x-schema:FDTTopologyScanRequestSchema.xml\" xmlns:fdt=\"x-schema:FDTDataTypesSchema.xml\">\n<ScanMode scanMode=\"allAddresses\" "
        + "fdt:busCategory=\"%s\"/>\n</FDT>";
    /// <summary>
    /// A static cache from protocol id to XSL file path, shared by every instance of the control.
    /// An empty path is cached as well, so a failed lookup is not repeated for the same id.
    /// </summary>
    private static Dictionary<string, string> m_FDT121XSLTransformList = new Dictionary<string, string>();
    private readonly Dictionary<string, IAsyncResult> m_FDT2ScanResultList = new Dictionary<string, IAsyncResult>();
    /// <summary>
    /// The channel of the running FDT 2 scan. It is set under the lock and read back by StopScan,
    /// which needs it to cancel a pending request.
    /// </summary>
    private ICommunicationChannel m_Fdt2Channel = null;
    /// <summary>
    /// Guards the scan lists, m_Fdt2Channel, m_FDT2Result and m_FDT121ChannelScan between the UI
    /// thread and the scan callbacks.
    /// </summary>
    private readonly object m_LockObject = new object();

    /// <summary>
    /// The project node whose channels are scanned. It is set in OnInitialized and used by every
    /// scan and observer call.
    /// </summary>
    private IPACTwareProjectNode m_Source;
    private clsControlLanguageHelper m_Language;
    private clsLanguage m_MainLanguage;
    private IPACTwareUIKernel m_PWPO;

    /// <summary>
    /// A parser reused for the FDT 1.2 response. InterpretFdt12ScanResponse loads into it, and
    /// ShowElement/DisplayElement walk what it has loaded.
    /// </summary>
    private clsXml m_Xml;
    /// <summary>
    /// Set while OnInitialized fills the channel combo box, so that selecting the first item does
    /// not start a scan from cmbChannel_SelectedIndexChanged.
    /// </summary>
    private bool m_ChangeBlocked = false;
    /// <summary>
    /// The invoke id of the outstanding FDT 1.x request. Responses carrying any other id are
    /// ignored, and StopScan empties it so that late responses are dropped too.
    /// </summary>
    private string m_InvokeId = "";

    /// <summary>
    /// The localized "Channel" prefix, read by SetLanguage and used to build the combo box item
    /// texts.
    /// </summary>
    private string m_ChannelStr = "";

    /// <summary>
    /// One entry per protocol to scan. The value stays null until that protocol's transformed
    /// response arrives. Protocols are scanned in ElementAt order: index 0 first, then i+1 after
    /// each response.
    /// </summary>
    private Dictionary<PACTwareProtocol, string> m_Fdt121ScanList = new Dictionary<PACTwareProtocol, string>();
    /// <summary>
    /// The channel that receives the follow-up FDT 1.2.1 requests started from
    /// IDtmScanEvents.OnScanResponse.
    /// </summary>
    private IFdtChannelScan m_FDT121ChannelScan = null;

    /// <summary>
    /// The FDT 2 counterpart of m_Fdt121ScanList. A null value means the protocol is still pending;
    /// a finished protocol holds (true, devices found), and the device list may be null.
    /// </summary>
    private Dictionary<PACTwareProtocol, Tuple<bool, FdtList<DeviceScanInfo>>> m_Fdt2ScanList = new Dictionary<PACTwareProtocol, Tuple<bool, FdtList<DeviceScanInfo>>>();
    /// <summary>
    /// The async result of the pending FDT 2 request. Scanning_ScanRequestCallback ignores any
    /// result that is not this one, which discards completions after a stop or after a new start.
    /// </summary>
    private IAsyncResult m_FDT2Result = null;

    private IContainer components;

    public System.Windows.Forms.ToolTip ToolTip;
    public System.Windows.Forms.Label lblModuleDesc;
    public System.Windows.Forms.Label lblHelp;
    public System.Windows.Forms.Panel picHelp;
    public PictureBox picNoHtml;
    public Label lblModule;
    internal TabControl tabData;
    internal TabPage tabDataPage1;
    internal TabPage tabDataPage2;
    internal Button btCancel;
    public Label lblScan;
    internal Panel panelLeft;
    public TreeView treeScan;
    internal Splitter splitter;
    internal Panel pnlRight;
    public ctrlListView lsvScan;
    internal ColumnHeader colDescription;
    internal ColumnHeader colValue;
    public Label Label1;
    private Panel panelBottom;
    public Button btRefresh;
    private Panel panelChannel;
    public ComboBox cmbChannel;
    public Label lblChannel;

    /// <summary>
    /// Resolves the XSL file that turns an FDT 1.2.1 scan response for the given protocol into scan
    /// identifications. It first reads a registry value under the "TopologyScan" key of the local
    /// machine path, named by the protocol id without braces. If that value is empty, it takes the
    /// first *.xsl file in the XML schema directory named after the id. It returns "" when neither
    /// is found.
    /// </summary>
    private static string GetFDT121XslTransformationFile(string protid, IPACTwareSystemInformation pactware)
    {
        string transformFile = "";
        if (!m_FDT121XSLTransformList.ContainsKey(protid))
        {
            transformFile = clsRegistry.GetRegValue(Microsoft.Win32.Registry.LocalMachine, pactware.LocalMachineRegistryPath + "TopologyScan", "FDT1.2.1IdentTransformations", clsStringUtil.RemoveBraces(protid), "").ToString();
            // No registry entry exists, so the schema directory is searched instead. Both failure
            // cases are only traced, and the empty path is still cached below.
            if (transformFile == "")
            {

                String basePath = pactware.XMLSchemaPath + clsStringUtil.RemoveBraces(protid);
                if (Directory.Exists(basePath))
                {
                    string[] files = Directory.GetFiles(basePath, "*.xsl");
                    if (files.Length == 0)
                        PWDebug.ShowData(clsFdtBase.enumInterpretError.InterpretError, "No XSL Transformation found in directory (" + basePath + ")");
                    else
                        transformFile = files[0];
                }
                else
                    PWDebug.ShowData(clsFdtBase.enumInterpretError.InterpretError, "XSL Transformation Directory not found (" + basePath + ")");
            }
            else
                transformFile = transformFile.Replace(@"$(PACTwarePath)", pactware.Path);
            // The entry is added whether or not a file was found, so the debug message for a
            // missing transformation appears once per protocol id.
            m_FDT121XSLTransformList.Add(protid, transformFile);
        }
        else
            transformFile = m_FDT121XSLTransformList[protid];
        return transformFile;
    }

    /// <summary>
    /// Applies an XSL file to the XML text and returns the output. If xslfile is "", it returns ""
    /// and leaves errortext as "". If loading or transforming throws, it also returns "", and
    /// errortext then holds the exception message. Callers store the result as is, so a failed
    /// transformation becomes an empty string rather than null.
    /// </summary>
    public static string TransformXml(string xslfile, string srcxml, ref string errortext)
    {
        String stringData = "";

        errortext = "";
        if (xslfile != "")
        {
            try
            {
                XslCompiledTransform transform = new XslCompiledTransform();
                XmlReaderSettings readerSettings = new XmlReaderSettings();
                // DTDs in the response are skipped and no resolver is set, so reading the response
                // text does not fetch any external resources.
                readerSettings.DtdProcessing = DtdProcessing.Ignore;
                readerSettings.XmlResolver = null;
                XPathDocument navigatablexml = new XPathDocument(XmlReader.Create(new StringReader(srcxml), readerSettings));
                StringBuilder xml = new StringBuilder();
                TextWriter writer = new StringWriter(xml);
                // The stylesheet is loaded and compiled again on every call; only the file path is
                // cached by GetFDT121XslTransformationFile.
                transform.Load(xslfile);
                transform.Transform(navigatablexml, null, writer);
                stringData = xml.ToString();
                PWDebug.ShowData(clsFdtBase.enumInterpretError.InterpretTrace, " Transformed Response <" + stringData + ">");
            }
            catch (Exception ex)
            {
                errortext = ex.Message;
                PWDebug.ShowData(clsFdtBase.enumInterpretError.InterpretTrace, " Transform exception <" + ex.Message + ">");
            }
        }
        return stringData;
    }

#endregion

    /// <summary>
    /// Designer layout comes first, then the refresh button is wired here. Its Click handler is not
    /// set in InitializeComponent.
    /// </summary>
    public ctrlScanList()
            : base()
    {
        // Dieser Aufruf ist für den Windows Form-Designer erforderlich.
        InitializeComponent();
        btRefresh.Click += btRefresh_Click;
        m_Xml = new clsXml();
    }

    /// <summary>
    /// Reads the localized channel prefix, refreshes the control texts through m_Language, and sets
    /// the window caption. The caption text is looked up with the control's type name as the key
    /// and "Busteilnehmerliste" as the default.
    /// </summary>
    private void SetLanguage()
    {
        String strObject = "";
        strObject = this.GetType().ToString();
        m_ChannelStr = m_Language.GetString("Channel", "Kanal");
        m_Language.Update();

        Wnd.BeginSetCaption(clsGuid.GetGuid(false), m_MainLanguage.GetString(strObject, strObject, "Busteilnehmerliste"), null, null);
    }

    /// <summary>
    /// Startet den Scan
    /// </summary>
    private void StartScan()
    {
        // When the node is offline, the user is asked whether to connect. On Yes, EndConnectNode
        // is called right after BeginConnectNode, so the connection attempt finishes before the
        // state is checked again.
        if (m_Source.OnlineState != PACTwareEnumNodeOnlineState.Online && m_Source.OnlineState != PACTwareEnumNodeOnlineState.OnlineProtected)
        {
            if (modMessage.ShowMessage(m_MainLanguage, m_PWPO, enumMessage.NoConnection, PACTwareEnumMessageTypes.Information | PACTwareEnumMessageTypes.YesNo, m_Source.Caption) == PACTwareEnumMessageReturn.Yes)
            {
                {
                    IAsyncResult connectResult = m_PWPO.PACTwareKernel.Project.BeginConnectNode(clsGuid.GetGuid(false), m_Source.Id, false, true, null, null);
                    if (connectResult != null)
                        m_PWPO.PACTwareKernel.Project.EndConnectNode(connectResult);
                }
            }
        }

        // The online state is checked again, because the user may have declined or the connection
        // may have failed. In either case nothing is started and no warning is shown.
        if (m_Source.OnlineState == PACTwareEnumNodeOnlineState.Online || m_Source.OnlineState == PACTwareEnumNodeOnlineState.OnlineProtected)
        {
            bool bRet = false;
            object dtmObject = null;
            // Shows the busy panel with its cancel button and locks the refresh button and channel
            // selection. StopScan reverses this when the scan ends or fails.
            picHelp.Visible = true;
            lblHelp.Visible = false;
            btCancel.Visible = true;
            lblScan.Visible = true;

            btRefresh.Enabled = false;
            cmbChannel.Enabled = false;
            lsvScan.Items.Clear();
            treeScan.Nodes.Clear();
            // The device object pointer is needed only to start the scan. It is released right
            // after the start, and the results then arrive through the observer or the async
            // callbacks.
            var pointerResult = m_Source.BeginGetObjectPointer(clsGuid.GetGuid(false), null, null);
            if (pointerResult != null)
                dtmObject = m_Source.EndGetObjectPointer(pointerResult);

            if (dtmObject != null)
            {
                // DTM oder DTM 2
                if ((dtmObject as Jigfdt.Fdt100.IDtm != null) || (dtmObject as Jigfdt.Fdt100.IDtm2 != null))
                    bRet = StartFDT12Scan(dtmObject);
                else if (dtmObject as Fdt.Dtm.IDtm != null)
                    bRet = StartFDT2Scan(dtmObject);

                {
                    IAsyncResult releaseResult = m_Source.BeginReleaseObjectPointer(clsGuid.GetGuid(false), null, null);
                    if (releaseResult != null)
                        m_Source.EndReleaseObjectPointer(releaseResult);
                }
            }
            // Reached when no pointer was returned, the object type is unknown, or the start
            // method refused. The warning is shown and the UI is reset.
            if (bRet == false)
            {
                modMessage.ShowMessage(m_MainLanguage, m_PWPO, enumMessage.ScanRequestRejected, PACTwareEnumMessageTypes.Warning, "");
                StopScan();
            }
        }

    }

    /// <summary>
    /// Startet den DTM 1.2 spezifischen Scan
    /// </summary>
    /// <param name="obj"></param>
    /// <returns></returns>
    bool StartFDT12Scan(object obj)
    {
        // Starts an FDT 1.x scan on the channel whose path begins with the caption of the selected
        // child node. This control is registered as a callback observer first, so that responses
        // reach the IDtmEvents and IDtmScanEvents handlers. A channel with IFdtChannelScan gets
        // one request per supported protocol (FDT 1.2.1). Otherwise, an IFdtChannelSubTopology
        // channel gets a single request answered through IDtmEvents.OnScanResponse. If nothing was
        // started, the observer is removed again.
        bool bRet = false;

        IDtmChannel dtmChannel = null;
        if (obj as IDtmChannel != null)
        {
            var observerResult = m_Source.BeginAddObjectCallbackObserver(clsGuid.GetGuid(false), this, null, null);
            if (observerResult != null)
            {
                if (m_Source.EndAddObjectCallbackObserver(observerResult) == true)
                {
                    dtmChannel = obj as IDtmChannel;
                    IFdtChannelCollection channels = PWDO_FDT.Classes.modFdtCall.GetChannels(m_Source, dtmChannel);
                    if (channels != null)
                    {
                        // The combo box item data is the index into m_Source.Children set in
                        // OnInitialized. A value below 0 means no channel is selected and nothing
                        // is started.
                        int channelIdx = clsComboBox.GetComboItemData(cmbChannel);
                        if (channelIdx >= 0)
                        {
                            String selectedChannel = m_Source.Children[channelIdx].Caption;
                            IFdtChannel chanl = null;
                            // The channel collection is walked with 1-based indexes, from 1 to
                            // Count inclusive.
                            for (int lv = 1; lv <= channels.Count; lv++)
                            {
                                chanl = PWDO_FDT.Classes.modFdtCall.Item(m_Source, channels, lv);
                                string channelpath = chanl.GetChannelPath();
                                // Only the leading segment of the channel path, before the first
                                // "/", is compared with the selected child's caption.
                                string sChannel = clsStringUtil.NextString(ref channelpath, "/", true);
                                if (sChannel == selectedChannel)
                                    break;
                                // Reset at the end of each non-matching pass, so chanl is null
                                // after the loop when no channel matched.
                                chanl = null;
                            }
                            if (chanl != null)
                            {
                                if (chanl as IFdtChannelScan != null)
                                {
                                    m_Fdt121ScanList.Clear();
                                    lock (m_LockObject)
                                    {
                                        foreach (var item in m_Source.Children[channelIdx].CatalogueObject.SupportedProtocols)
                                        {
                                            // Every supported protocol is queued with a null
                                            // value, meaning pending. A protocol listed twice
                                            // keeps a single entry.
                                            m_Fdt121ScanList[item] = null;
                                        }

                                        if (m_Fdt121ScanList.Count > 0)
                                        {
                                            // Only the first protocol is requested here.
                                            // IDtmScanEvents.OnScanResponse requests the following
                                            // ones, each under a new invoke id.
                                            PACTwareProtocol protdesc = m_Fdt121ScanList.ElementAt(0).Key;
                                            string request = clsStringUtil.FillString(CSCANREQUEST, clsStringUtil.RemoveBraces(protdesc.Id));
                                            m_FDT121ChannelScan = chanl as IFdtChannelScan;
                                            m_InvokeId = clsGuid.GetGuid(true);
                                            // If the first request is refused, the list is
                                            // cleared. bRet then comes out false and the observer
                                            // is removed below.
                                            if (!PWDO_FDT.Classes.modFdtCall.ScanRequest(m_Source, m_FDT121ChannelScan, m_InvokeId, request))
                                            {
                                                m_FDT121ChannelScan = null;
                                                m_Fdt121ScanList.Clear();
                                                m_InvokeId = "";
                                            }
                                        }

                                        // True only when the list is non-empty, that is, when
                                        // protocols exist and the first request was accepted.
                                        bRet = m_Fdt121ScanList.Count > 0;
                                    }
                                }
                                else if (chanl as IFdtChannelSubTopology != null)
                                {
                                    // The FDT 1.2 path sends a single request without protocol
                                    // sequencing. The answer is matched by m_InvokeId in
                                    // IDtmEvents.OnScanResponse.
                                    m_InvokeId = clsGuid.GetGuid(true);
                                    bRet = PWDO_FDT.Classes.modFdtCall.ScanRequest(m_Source, chanl as IFdtChannelSubTopology, m_InvokeId);
                                }

                            }
                        }
                    }

                    if (bRet == false)
                    {
                        observerResult = m_Source.BeginRemoveObjectCallbackObserver(clsGuid.GetGuid(false), this, null, null);
                        if (observerResult != null)
                            m_Source.EndRemoveObjectCallbackObserver(observerResult);
                    }
                }
            }
        }
        return bRet;
    }

    /// <summary>
    /// Startet den DTM 2 spezifischen Scan.
    /// Die Protokollliste des Channels wird abgeariktet und der Scan gestartet.
    /// Solange nicht alle Abfragen abgearbeitet sind wird jeder weitere zwischengespeichert, wird eine Fehlschlages entsteht das entsprechend zwischengespeicherte Element.
    /// </summary>
    /// <param name="obj"></param>
    /// <returns></returns>
    bool StartFDT2Scan(object obj)
    {
        // Starts an FDT 2 scan on the communication channel whose key equals the selected child's
        // caption. Protocols are queued as in the FDT 1.2.1 path. Each request uses
        // ScanMode.ScanAllSlaves and passes the channel as async state, which
        // Scanning_ScanRequestCallback reads back to end the request and start the next one.
        // Returns false when there are no channels, no match, no supported protocols or no async
        // result.
        bool bRet = false;
        Fdt.Dtm.IDtm dtm = obj as Fdt.Dtm.IDtm;
        if (dtm.Channels != null)
        {
            int channelIdx = clsComboBox.GetComboItemData(cmbChannel);
            ICommunicationChannel selectedChannel = null;
            if (channelIdx >= 0)
            {
                string selectedStr = m_Source.Children[channelIdx].Caption;
                foreach (var item in dtm.Channels.CommunicationChannels)
                {
                    if (selectedStr == item.Key)
                    {
                        selectedChannel = item.Value;
                        break;
                    }
                }
                if(selectedChannel != null)
                {
                    // BeginScanRequest is called while the lock is held. A completion on another
                    // thread therefore waits in Scanning_ScanRequestCallback until m_FDT2Result is
                    // assigned, and only then compares it.
                    lock(m_LockObject)
                    {
                        m_Fdt2ScanList.Clear();
                        m_Fdt2Channel = selectedChannel;
                        foreach (var item in m_Source.Children[channelIdx].CatalogueObject.SupportedProtocols)
                        {
                            m_Fdt2ScanList[item] = null;
                        }
                        if(m_Fdt2ScanList.Count > 0)
                        {
                            var protid = m_Fdt2ScanList.ElementAt(0).Key;
                            // The protocol Id must be a string that the Guid constructor can
                            // parse; otherwise the constructor throws and StartScan's caller
                            // reports the exception.
                            m_FDT2Result = selectedChannel.Scanning.BeginScanRequest(new ScanRequest(new Guid(protid.Id), ScanMode.ScanAllSlaves), Scanning_ScanRequestProgressCallback, Scanning_ScanRequestCallback, selectedChannel);
                            if (m_FDT2Result == null)
                            {
                                m_Fdt2ScanList.Clear();
                                m_Fdt2Channel = null;
                            }
                        }
                        bRet = m_Fdt2ScanList.Count > 0;
                    }
                }
            }

        }
        return bRet;
    }

    /// <summary>
    /// Wird nach der Behandlung eines Scan Ergebnisses ausgeführt und setzt alles zurück.
    /// </summary>
    private void StopScan()
    {
        // Resets all scan state and restores the UI. It is called from the cancel button, after a
        // failed start, and at the start of each Interpret method. The pending FDT 2 request and
        // its channel are taken under the lock, and the cancel itself is issued after the lock is
        // released.
        ICommunicationChannel c_FDT2Channel = null;
        IAsyncResult c_FDT2Result = null;

        lock (m_LockObject)
        {
            c_FDT2Channel = m_Fdt2Channel;
            c_FDT2Result = m_FDT2Result;
            m_FDT2Result = null;
            m_Fdt2Channel = null;
            m_Fdt121ScanList.Clear();
            m_FDT121ChannelScan = null;
        }

        // A cancel is sent only for a pending FDT 2 request. The completion callback sets
        // m_FDT2Result to null once all protocols are done, so finished scans are not cancelled.
        if (c_FDT2Result != null)
            c_FDT2Channel.Scanning.CancelScanRequest(c_FDT2Result);
        // FDT 1.x requests are not cancelled. Clearing the invoke id and removing the observer
        // makes any later responses be ignored.
        m_InvokeId = "";

        var observerResult = m_Source.BeginRemoveObjectCallbackObserver(clsGuid.GetGuid(false), this, null, null);
        if (observerResult != null)
            m_Source.EndRemoveObjectCallbackObserver(observerResult);

        // Only the busy panel and the inputs are reset; the tree and list keep whatever the
        // Interpret methods fill in afterwards.
        picHelp.Visible = false;
        btRefresh.Enabled = true;
        cmbChannel.Enabled = true;
    }

    /// <summary>
    /// Interpretiert das DTM 1.2 spezifische Scan Ergebnis
    /// </summary>
    /// <param name="response"></param>
    private void InterpretFdt12ScanResponse(String response)
    {
        // Runs on the UI thread. It clears the display and stops the scan, then rebuilds the tree
        // from the x:TopologyScan element of the response. An empty response leaves the tree
        // empty.
        treeScan.Nodes.Clear();
        lsvScan.Items.Clear();
        StopScan();

        if (response != "")
        {
            XmlElement element = null;
            m_Xml.XmlStream = response;

            element = m_Xml.GetFirstElement("x:TopologyScan");
            if (element != null)
                ShowElement(null, element);
            // Selecting the first node triggers treeScan_AfterSelect, which fills the list with
            // that node's attributes.
            if (treeScan.Nodes.Count > 0)
                treeScan.SelectedNode = treeScan.Nodes[0];
        }
    }

    /// <summary>
    /// Internes Scan Detail Ergebnis Setzen nach Transformierung durch die Transformationsdatei.
    /// </summary>
    /// <param name="slist"></param>
    /// <param name="element"></param>
    /// <param name="idvaluesflag"></param>
    void SetData(List<string> slist, XmlElement element, bool idvaluesflag)
    {
        // Adds one "name#FS#value" entry for an element that has an ident:value attribute;
        // elements without one add nothing. The name is taken from ident:protocolSpecificName; if
        // that is "not applicable", ident:name is used instead. If the name is still empty, the
        // element's local name is used, except for IdValue entries. Example: protocolSpecificName
        // "not applicable", ident:name "Type" and ident:value "12" give "Type#FS#12". An IdValue
        // with no names gives "#FS#12".
        String name = "";
        if (element.HasAttribute("ident:protocolSpecificName"))
            name = element.Attributes["ident:protocolSpecificName"].Value;
        if (name == "not applicable")
            if (element.HasAttribute("ident:name"))
                name = element.Attributes["ident:name"].Value;
        if (String.IsNullOrEmpty(name))
            if (idvaluesflag == false)
                name = element.LocalName;
        if (element.HasAttribute("ident:value"))
        {
            slist.Add(name + "#FS#" + element.Attributes["ident:value"].Value);
        }
    }

    /// <summary>
    /// Interpretiert das DTM 1.2.1 spezifische Scan Ergebnis
    /// </summary>
    /// <param name="list"></param>
    private void InterpretFdt121ScanResponse(Dictionary<PACTwareProtocol, String> list)
    {
        // Builds the tree from the transformed FDT 1.2.1 responses, one per protocol. Entries that
        // are null or empty (a failed transformation) are skipped. A grouping node named after the
        // protocol is added only when more than one protocol has data; otherwise the ScanInfo
        // nodes sit at the root.
        treeScan.Nodes.Clear();
        lsvScan.Items.Clear();
        StopScan();

        int validcnt = 0;
        foreach (var item in list)
        {
            if (!String.IsNullOrEmpty(item.Value))
                ++validcnt;
        }

        if (validcnt > 0)
        {
            foreach (var itm in list)
            {
                if (!String.IsNullOrEmpty(itm.Value))
                {
                    XmlElement e = null;
                    TreeNode protocolnode = null;
                    if (validcnt > 1)
                    {
                        string name = itm.Key.Name;
                        if (String.IsNullOrEmpty(name))
                            name = "Protocol <" + itm.Key.Id + ">";
                        protocolnode = treeScan.Nodes.Add(name);
                    }
                    // ScanInfo numbering starts at 1 again for each protocol, and skipped
                    // identifications do not use up a number.
                    int iScanCount = 1;
                    // The prefix "x" is bound to the scan identification schema namespace, so that
                    // the "x:FDT/x:ScanIdentifications" path below can match the transformed
                    // output.
                    clsXml scanXml = new clsXml("x", "x-schema:DTMScanIdentSchema.xml");
                    XmlElement element = null;
                    scanXml.XmlStream = itm.Value;
                    element = scanXml.GetFirstElement("x:FDT/x:ScanIdentifications");
                    if (element != null)
                    {
                        e = null;
                        for (int i = 0; i < element.ChildNodes.Count; i++)
                        {
                            e = element.ChildNodes[i] as XmlElement;
                            if (e != null)
                            {
                                if (e.LocalName == "ScanIdentification")
                                {
                                    bool bUse = true;
                                    if (e.HasAttribute("configuredState"))
                                        switch (e.Attributes["configuredState"].Value)
                                        {
                                            // Devices that are configured but not physically
                                            // present, or present but not configured, are left out
                                            // of the tree.
                                            case "configuredAndNotPhysicallyAvailable": bUse = false; break;
                                            case "availableButNotConfigured": bUse = false; break;
                                        }

                                    if (bUse == true)
                                    {
                                        TreeNode scanInfoNode = null;
                                        List<string> sl = new List<string>();
                                        if (protocolnode == null)
                                            scanInfoNode = treeScan.Nodes.Add("ScanInfo " + (iScanCount++).ToString());
                                        else
                                            scanInfoNode = protocolnode.Nodes.Add("ScanInfo " + (iScanCount++).ToString());

                                        foreach (var childNode in e.ChildNodes)
                                        {
                                            var child = childNode as XmlElement;
                                            if (child != null)
                                            {
                                                // The entries inside IdValues are added with
                                                // idvaluesflag true, so they never fall back to the
                                                // element name. IdBusProtocol is skipped, and every
                                                // other child element is added through SetData with
                                                // the fallback.
                                                if (child.LocalName == "IdValues")
                                                {
                                                    XmlElement idValue = null;
                                                    foreach (var idNode in child.ChildNodes)
                                                    {
                                                        idValue = idNode as XmlElement;
                                                        if (idValue != null && idValue.LocalName == "IdValue")
                                                            SetData(sl, idValue, true);
                                                    }
                                                }
                                                else if (child.LocalName != "IdBusProtocol")
                                                    SetData(sl, child, false);
                                            }
                                        }
                                        scanInfoNode.Tag = sl;
                                    }
                                }
                            }
                        }
                    }
                    // Runs after each protocol and ends by selecting the first child of the first
                    // root node. Example: with protocols A and B, the roots are A and B and the
                    // selection is "ScanInfo 1" under A. With a single protocol, the root
                    // "ScanInfo 1" has no child and is selected itself.
                    if (treeScan.Nodes.Count > 0)
                    {
                        TreeNode nodeToSelect = treeScan.Nodes[0];
                        if (nodeToSelect.FirstNode != null)
                            nodeToSelect = nodeToSelect.FirstNode;
                        treeScan.ExpandAll();
                        treeScan.SelectedNode = nodeToSelect;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Interpretiert das DTM 2 spezifische Scan Ergebnis
    /// </summary>
    /// <param name="list"></param>
    private void InterpretFdt2ScanResponse(Dictionary<PACTwareProtocol, Tuple<bool, FdtList<DeviceScanInfo>>> list)
    {
        // Builds the tree from the FDT 2 results in the same shape as the FDT 1.2.1 view. Each
        // DeviceScanInfo becomes a "ScanInfo n" node, and the node's Tag lists the address, the
        // identification values and both property lists. A protocol whose device list is null, for
        // example because EndScanRequest threw, adds no nodes.
        treeScan.Nodes.Clear();
        lsvScan.Items.Clear();
        StopScan();

        int validcnt = 0;
        foreach (var item in list)
        {
            if (item.Value != null)
                ++validcnt;
        }


        if (validcnt > 0)
        {
            foreach (var itm in list)
            {
                if (itm.Value.Item2 != null)
                {
                    TreeNode protocolnode = null;
                    if (validcnt > 1)
                    {
                        string name = itm.Key.Name;
                        if (String.IsNullOrEmpty(name))
                            name = "Protocol <" + itm.Key.Id + ">";
                        protocolnode = treeScan.Nodes.Add(name);
                    }
                    int iScanCount = 1;

                    foreach (DeviceScanInfo scanDevices in itm.Value.Item2)
                    {
                        TreeNode scanInfoNode = null;
                        List<string> sl = new List<string>();
                        if (protocolnode == null)
                            scanInfoNode = treeScan.Nodes.Add("ScanInfo " + (iScanCount++).ToString());
                        else
                            scanInfoNode = protocolnode.Nodes.Add("ScanInfo " + (iScanCount++).ToString());

                        // The address is labelled with the fixed text "Address"; every other entry
                        // uses the value's protocol-specific name as its label.
                        if (scanDevices.Address != null)
                            sl.Add("Address#FS#" + scanDevices.Address.Address);
                        if (scanDevices.DeviceTypeId != null)
                            sl.Add(scanDevices.DeviceTypeId.ProtocolSpecificName + "#FS#" + scanDevices.DeviceTypeId.Value);
                        if (scanDevices.ManufacturerId != null)
                            sl.Add(scanDevices.ManufacturerId.ProtocolSpecificName + "#FS#" + scanDevices.ManufacturerId.Value);
                        if (scanDevices.SerialNumber != null)
                            sl.Add(scanDevices.SerialNumber.ProtocolSpecificName + "#FS#" + scanDevices.SerialNumber.Value);
                        if (scanDevices.HardwareRevision != null)
                            sl.Add(scanDevices.HardwareRevision.ProtocolSpecificName + "#FS#" + scanDevices.HardwareRevision.Value);
                        if (scanDevices.SoftwareRevision != null)
                            sl.Add(scanDevices.SoftwareRevision.ProtocolSpecificName + "#FS#" + scanDevices.SoftwareRevision.Value);
                        if (scanDevices.ProtocolSpecificProperties != null)
                        {
                            foreach (DeviceScanValue pspv in scanDevices.ProtocolSpecificProperties)
                            {
                                sl.Add(pspv.ProtocolSpecificName + "#FS#" + pspv.Value);
                            }
                        }
                        if (scanDevices.DeviceSpecificProperties != null)
                        {
                            foreach (DeviceScanValue dspv in scanDevices.DeviceSpecificProperties)
                            {
                                sl.Add(dspv.ProtocolSpecificName + "#FS#" + dspv.Value);
                            }
                        }
                        scanInfoNode.Tag = sl;
                    }

                    if (treeScan.Nodes.Count > 0)
                    {
                        TreeNode nodeToSelect = treeScan.Nodes[0];
                        if (nodeToSelect.FirstNode != null)
                            nodeToSelect = nodeToSelect.FirstNode;
                        treeScan.ExpandAll();
                        treeScan.SelectedNode = nodeToSelect;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Internes Scan Ergebnis Setzen.
    /// </summary>
    /// <param name="rnode"></param>
    /// <param name="relement"></param>
    private void ShowElement(TreeNode rnode, XmlElement relement)
    {
        // Walks the children of relement depth first. Each element gets a node under rnode (or at
        // the root when rnode is null) and is then recursed into. Elements named Schema are
        // skipped together with their whole subtree.
        var e = m_Xml.GetFirstChildElement(relement);
        while (e != null)
        {
            if (e.LocalName != "Schema")
            {
                TreeNode node = DisplayElement(rnode, e);
                ShowElement(node, e);
            }

            e = m_Xml.GetNextElement(e);
        }
    }

    /// <summary>
    /// Internes Scan Ergebnis Setzen.
    /// </summary>
    /// <param name="rnode"></param>
    /// <param name="relement"></param>
    /// <returns></returns>
    private TreeNode DisplayElement(TreeNode rnode, XmlElement relement)
    {
        // Adds a node for the element, labelled with its upper-cased name split at the namespace
        // colon. If the split leaves the name empty, the other part is used instead. Each
        // attribute becomes a "NAME#FS#value" entry in the node's Tag.
        TreeNode node = null;
        List<string> sl = new List<string>();
        string name = relement.Name.ToUpper();
        string prefix = clsStringUtil.NextString(ref name, ":");
        if (name == "")
            name = prefix;

        if (rnode == null)
            node = treeScan.Nodes.Add(name);
        else
            node = rnode.Nodes.Add(name);

        for (int i = 0; i <= relement.Attributes.Count - 1; i++)
        {
            var attribute = relement.Attributes.Item(i) as XmlAttribute;
            // An attribute whose value equals the element's namespace URI, such as its default
            // xmlns declaration, is not listed.
            if (attribute.Value != relement.NamespaceURI)
            {
                name = attribute.Name.ToUpper();
                prefix = clsStringUtil.NextString(ref name, ":");
                if (name == "")
                    name = prefix;
                sl.Add(name + "#FS#" + attribute.Value);
            }
        }
        node.Tag = sl;
        return node;
    }


#region Standard Dedi-Logic

    /// <summary>
    /// OnInitialized in der TableLogic, m_Initialized kann auf True gesetzt werden,
    /// wenn die Logic nicht mehr initialisiert werden soll.
    /// Abfolge von OnInitialized und OnLanguage ist unterschiedlich!
    /// </summary>
    /// <returns></returns>
    protected override bool OnInitialized()
    {
        // Resolves the project node and, through its PWDO, the main language and the UI kernel,
        // then applies the texts. It returns false if the base initialization fails or anything
        // throws.
        bool ret = false;
        try
        {
            PWDebug.TraceIn();
            if (base.OnInitialized())
            {
                PWDO_FDT.Classes.clsPWDO pwdo = null;
                m_Source = (IPACTwareProjectNode)Source;
                pwdo = ((PWDO_FDT.Classes.clsProjectNode)m_Source).PWDO;
                m_MainLanguage = pwdo.PWMainLanguage;
                m_PWPO = pwdo.PWPOUiKernel;
                m_Language = new PWUtil5.clsControlLanguageHelper(m_MainLanguage, this, null);
                SetLanguage();
                // The second tab page is created by the designer but removed here, so only the
                // source data page is shown.
                tabData.TabPages.Remove(tabDataPage2);
                m_ChangeBlocked = true;
                var src = Source as IPACTwareProjectNode;
                if (src != null)
                {
                    int idx = 0;
                    foreach (var item in src.Children)
                    {
                        // Item data is the child index, which the Start methods use to index
                        // m_Source.Children. Example: children "Bus A" and "Bus B" give "Kanal 1
                        // (Bus A)" with data 0 and "Kanal 2 (Bus B)" with data 1 when the default
                        // prefix is used.
                        clsComboBox.AddComboItem(cmbChannel, m_ChannelStr + " " + (idx + 1).ToString() + " (" + item.Caption + ")", idx);
                        ++idx;
                    }

                    if (idx > 0)
                    {
                        // Selects the first channel while m_ChangeBlocked is still true, so this
                        // selection does not start a scan.
                        clsComboBox.SetComboItemData(cmbChannel, 0, 0, true);
                    }
                    else
                        cmbChannel.Enabled = false;
                }
                else
                    cmbChannel.Enabled = false;
                m_ChangeBlocked = false;
                ret = true;
            }
            PWDebug.TraceOut();
        }
        catch (Exception ex)
        {
            PWDebug.ShowException(ex);
        }
        return ret;
    }

    /// <summary>
    /// Event wird aufgerufen, wenn die Sprache geändert wird.
    /// Abfolge von OnInitialized und OnLanguage ist unterschiedlich!
    /// </summary>
    protected override void OnLanguage()
    {
        // Switches the main language to the new LCID before SetLanguage reads the localized
        // strings again.
        try
        {
            PWDebug.TraceIn();
            base.OnLanguage();
            m_MainLanguage.SetLanguageLcid(Language, false);
            SetLanguage();
            PWDebug.TraceOut();
        }
        catch (Exception ex)
        {
            PWDebug.ShowException(ex);
        }
    }

    /// <summary>
    /// A scan is started as soon as the control loads. Exceptions from the start are only reported.
    /// </summary>
    protected override void OnLoad(EventArgs e)
    {
        base.OnLoad(e);
        try
        {
            PWDebug.TraceIn();
            StartScan();
            PWDebug.TraceOut();
        }
        catch (Exception ex)
        {
            PWDebug.ShowException(ex);
        }
    }

    protected override void OnResize(EventArgs e)
    {
        base.OnResize(e);
        if (btRefresh != null)
        {
            try
            {
                // Right-aligns the refresh button, using its Top as the margin: with a 619 wide
                // panel, an 80 wide button and Top 5, Left is 534. The busy panel is centred: with
                // a height of 419 and a panel height of 92, Top is 163. Layout exceptions are
                // ignored.
                btRefresh.Left = panelBottom.Width - btRefresh.Width - btRefresh.Top; //scale values
                picHelp.Top = (Height - picHelp.Height) / 2;
                picHelp.Left = (Width - picHelp.Width) / 2;
            }
            catch
            {
            }
        }
    }

#endregion

#region Eigene Events

    /// <summary>
    /// Starts a new scan of the selected channel; the Start methods clear earlier state themselves.
    /// </summary>
    private void btRefresh_Click(object sender, EventArgs e)
    {
        try
        {
            PWDebug.TraceIn();
            StartScan();
            PWDebug.TraceOut();
        }
        catch (Exception ex)
        {
            PWDebug.ShowException(ex);
        }
    }

    /// <summary>
    /// Stops the running scan; the tree keeps whatever was shown before.
    /// </summary>
    private void btCancel_Click(object sender, EventArgs e)
    {
        try
        {
            PWDebug.TraceIn();
            StopScan();
            PWDebug.TraceOut();
        }
        catch (Exception ex)
        {
            PWDebug.ShowException(ex);
        }
    }

#endregion

#region DTM 1.2 Events
    /// <summary>
    /// Scan Ergebnis
    /// </summary>
    /// <param name="invokeId"></param>
    /// <param name="response"></param>
    void IDtmEvents.OnScanResponse(string invokeId, string response)
    {
        // The FDT 1.2 result for the single IFdtChannelSubTopology request. It may arrive off the
        // UI thread, so after the invoke id matches, the observer is removed and the response is
        // marshalled with BeginInvoke.
        try
        {
            PWDebug.TraceIn();
            if (m_InvokeId == invokeId)
            {
                var observerResult = m_Source.BeginRemoveObjectCallbackObserver(clsGuid.GetGuid(false), this, null, null);
                if (observerResult != null)
                    m_Source.EndRemoveObjectCallbackObserver(observerResult);

                if (this.InvokeRequired)
                    this.BeginInvoke(new Action<string>(this.InterpretFdt12ScanResponse), response);
                else
                    InterpretFdt12ScanResponse(response);
            }
            PWDebug.TraceOut();
        }
        catch (Exception ex)
        {
            PWDebug.ShowException(ex);
        }
    }

    /// <summary>
    /// This and the following IDtmEvents members exist only to satisfy the interface and do nothing
    /// here.
    /// </summary>
    void IDtmEvents.OnApplicationClosed(string invokeId)
    {
    }

    void IDtmEvents.OnChannelFunctionChanged(string systemTag, string channelPath)
    {
    }

    void IDtmEvents.OnDownloadFinished(string invokeId, bool success)
    {
    }

    void IDtmEvents.OnErrorMessage(string systemTag, string errorMessage)
    {
    }

    void IDtmEvents.OnFunctionChanged(string systemTag)
    {
    }

    void IDtmEvents.OnInvokedFunctionFinished(string invokeId, bool success)
    {
    }

    void IDtmEvents.OnNavigation(string systemTag)
    {
    }

    void IDtmEvents.OnOnlineStateChanged(string systemTag, bool onlineState)
    {
    }

    void IDtmEvents.OnParameterChanged(string systemTag, string parameter)
    {
    }

    void IDtmEvents.OnPreparedToRelease(string systemTag)
    {
    }

    void IDtmEvents.OnPreparedToReleaseCommunication(string systemTag)
    {
    }

    void IDtmEvents.OnPrint(string systemTag, string functionCall)
    {
    }

    void IDtmEvents.OnProgress(string systemTag, string title, short percent, bool show)
    {
    }

    void IDtmEvents.OnUploadFinished(string invokeId, bool success)
    {
    }

#endregion
#region DTM 1.2.1 Events

    /// <summary>
    /// Handles one FDT 1.2.1 response. Under the lock, the first pending protocol is found and, if
    /// the response is final, its transformed result is stored. Then either the next protocol is
    /// requested under a new invoke id, or the finished list is copied for display. Example with
    /// protocols A and B: the first response fills A and requests B, and the second skips A, fills
    /// B and, as B is the last entry, copies both entries for display. The observer is removed and
    /// the display is marshalled after the lock is released.
    /// </summary>
    void IDtmScanEvents.OnScanResponse(string invokeId, string response)
    {
        Dictionary<PACTwareProtocol, String> c_Fdt121ScanList = null;
        lock (m_LockObject)
        {
            if (m_InvokeId == invokeId)
            {
                if (m_Fdt121ScanList.Count > 0)
                {
                    PACTwareProtocol nextToScan = null;

                    for (int i = 0; i < m_Fdt121ScanList.Count; i++)
                    {
                        var currentItem = m_Fdt121ScanList.ElementAt(i);
                        if (currentItem.Value == null)
                        {
                            bool validResponse = true;
                            // Result State holen und prüfen, es kann auch im Response Envelope statt einem DTM Ergebnis ein 
                            // Ergebnis "provisional" übertragen werden.
                            // Beispiel:
                            // <FDT RequestId="f0c2acec-2cc3-402d-a267-a7bf5f7c19e4" xmlns="x-schema:FDTResponseEnvelopeSchema.xml" resultState="provisional"
                            // xmlns:fdt="x-schema:FDTDataTypesSchema.xml"><BusRequested fdt:busCategory="e31agdc8-5f6c-43ba-b337-ed43ee046844" /></FDT>
                            var resp = new clsXml();
                            XmlElement element = null;
                            resp.XmlStream = response;
                            // A response envelope can carry resultState="provisional" instead of a
                            // device result, on its root as in the example or on a child. Such a
                            // response is skipped and the entry stays null, so the next response
                            // with the same invoke id is matched to the same protocol again.
                            if (resp.DocumentElement.GetAttribute("resultState") == "provisional")
                                validResponse = false;
                            // The first child element that carries resultState decides, and the
                            // loop stops there. A child marked provisional also marks the response
                            // as not final.
                            foreach (var e in resp.DocumentElement.ChildNodes)
                            {
                                element = e as XmlElement;
                                if (element != null)
                                {
                                    if (element.HasAttribute("resultState"))
                                    {
                                        if (element.Attributes["resultState"].Value == "provisional")
                                            validResponse = false;
                                        break;
                                    }
                                }
                            }
                            // Ungültige Ergebnisse werden überlesen
                            if (!validResponse)
                                break;

                            string errorText = "";
                            // The response is replaced by its transformed form for this protocol.
                            // A failed transformation stores "" rather than null, so the protocol
                            // still counts as answered.
                            response = TransformXml(GetFDT121XslTransformationFile(currentItem.Key.Id, m_PWPO.SystemInformation), response, ref errorText);
                            m_Fdt121ScanList[currentItem.Key] = response;


                            if (i < m_Fdt121ScanList.Count - 1)
                            {
                                nextToScan = m_Fdt121ScanList.ElementAt(i + 1).Key;
                                break;
                            }
                            else
                            {
                                // A copy is handed to the UI thread, because the shared list is
                                // cleared right after under the lock.
                                c_Fdt121ScanList = new Dictionary<PACTwareProtocol, string>(m_Fdt121ScanList);
                                m_FDT121ChannelScan = null;
                                m_Fdt121ScanList.Clear();
                                break;
                            }
                        }
                    }

                    if(nextToScan != null)
                    {
                        var request = clsStringUtil.FillString(CSCANREQUEST, clsStringUtil.RemoveBraces(nextToScan.Id));
                        m_InvokeId = clsGuid.GetGuid(true);
                        if (!PWDO_FDT.Classes.modFdtCall.ScanRequest(m_Source, m_FDT121ChannelScan, m_InvokeId, request))
                        {
                            // The next request was refused, so the scan ends here and only the
                            // protocols already answered are passed on for display.
                            c_Fdt121ScanList = new Dictionary<PACTwareProtocol, string>();
                            foreach (var item in m_Fdt121ScanList)
                            {
                                if (item.Value != null)
                                {
                                    c_Fdt121ScanList.Add(item.Key, item.Value);
                                }
                            }
                            m_FDT121ChannelScan = null;
                            m_Fdt121ScanList.Clear();
                            m_InvokeId = "";
                        }
                    }
                }
            }
        }
        if(c_Fdt121ScanList != null)
        {
            var observerResult = m_Source.BeginRemoveObjectCallbackObserver(clsGuid.GetGuid(false), this, null, null);
            if (observerResult != null)
                m_Source.EndRemoveObjectCallbackObserver(observerResult);

            if (this.InvokeRequired)
                this.BeginInvoke(new Action<Dictionary<PACTwareProtocol, string>>(this.InterpretFdt121ScanResponse), c_Fdt121ScanList);
            else
                InterpretFdt121ScanResponse(c_Fdt121ScanList);
        }

    }

    /// <summary>
    /// Hardware scan responses are not used by this control.
    /// </summary>
    void IDtmScanEvents.OnScanHardwareResponse(string invokeId, string response)
    {
    }

#endregion

#region FDT 2 Events

    /// <summary>
    /// Progress reports of FDT 2 scans are ignored.
    /// </summary>
    private void Scanning_ScanRequestProgressCallback(Fdt.ProgressInfo progressInfo, object asyncState)
    {
    }

    /// <summary>
    /// Completion of one FDT 2 scan request. Results that are not the pending m_FDT2Result are
    /// dropped. The devices found are stored on the first pending protocol, and any exception from
    /// EndScanRequest is stored as a null device list. Then the next protocol is requested on the
    /// same channel, or, after the last one, a copy of all results is passed to
    /// InterpretFdt2ScanResponse on the UI thread.
    /// </summary>
    private void Scanning_ScanRequestCallback(IAsyncResult result)
    {
        Dictionary<PACTwareProtocol, Tuple<bool, FdtList<DeviceScanInfo>>> c_Fdt2ScanList = null;
        lock (m_LockObject)
        {
            if (m_FDT2Result == result)
            {
                FdtList<DeviceScanInfo> foundInstances = null;
                // The channel comes back from the async state passed to BeginScanRequest. If it is
                // missing, no EndScanRequest call is made and the result is recorded as null.
                ICommunicationChannel commChannel = result.AsyncState as ICommunicationChannel;
                PACTwareProtocol nextToScan = null;
                if(commChannel != null)
                {
                    try
                    {
                        foundInstances = commChannel.Scanning.EndScanRequest(result);
                    }
                    catch(Exception)
                    {
                        //exception, error, no new instances...                        
                    }
                }
                for (int i = 0; i < m_Fdt2ScanList.Count; i++)
                {
                    var currentItem = m_Fdt2ScanList.ElementAt(i);
                    if (currentItem.Value == null)
                    {
                        m_Fdt2ScanList[currentItem.Key] = new Tuple<bool, FdtList<DeviceScanInfo>>(true, foundInstances);
                        if (i < m_Fdt2ScanList.Count - 1)
                        {
                            nextToScan = m_Fdt2ScanList.ElementAt(i + 1).Key;
                            break;
                        }
                        else
                        {
                            c_Fdt2ScanList = new Dictionary<PACTwareProtocol, Tuple<bool, FdtList<DeviceScanInfo>>>(m_Fdt2ScanList);
                            m_Fdt2Channel = null;
                            m_FDT2Result = null;
                            m_Fdt2ScanList.Clear();
                            break;
                        }
                    }
                }
                if(nextToScan != null)
                {
                    m_FDT2Result = commChannel.Scanning.BeginScanRequest(new ScanRequest(new Guid(nextToScan.Id), ScanMode.ScanAllSlaves), Scanning_ScanRequestProgressCallback, Scanning_ScanRequestCallback, commChannel);
                    if (m_FDT2Result == null)
                    {
                        // The next request could not be started, so only the completed protocols
                        // are shown and the shared state is cleared.
                        c_Fdt2ScanList = new Dictionary<PACTwareProtocol, Tuple<bool, FdtList<DeviceScanInfo>>>();
                        foreach (var item in m_Fdt2ScanList)
                        {
                            if (item.Value != null)
                            {
                                c_Fdt2ScanList.Add(item.Key, item.Value);
                            }
                        }
                        m_Fdt2ScanList.Clear();
                        m_Fdt2Channel = null;
                    }
                }
            }

        }

        // Marshalled outside the lock, so the UI thread's StopScan, which takes the lock, cannot
        // block on this callback.
        if(c_Fdt2ScanList != null)
        {
            if (this.InvokeRequired)
                this.BeginInvoke(new Action<Dictionary<PACTwareProtocol, Tuple<bool, FdtList<DeviceScanInfo>>>>(this.InterpretFdt2ScanResponse), c_Fdt2ScanList);
            else
                InterpretFdt2ScanResponse(c_Fdt2ScanList);
        }

    }
#endregion

    /// <summary>
    /// Fills the list with the selected node's entries, splitting each string at "#FS#" into the
    /// description and value columns. Protocol grouping nodes have no list in their Tag, so the
    /// list stays empty for them.
    /// </summary>
    private void treeScan_AfterSelect(object sender, TreeViewEventArgs e)
    {
        try
        {
            PWDebug.TraceIn();
            lsvScan.Items.Clear();
            if (treeScan.SelectedNode != null)
            {
                List<String> properties = treeScan.SelectedNode.Tag as List<String>;
                if (properties != null)
                {
                    for (int i = 0; i < properties.Count; i++)
                    {
                        string value = properties[i];
                        string s_Property = clsStringUtil.NextString(ref value, "#FS#");
                        var lvi = lsvScan.Items.Add(s_Property);
                        lvi.SubItems.Add(value);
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

    /// <summary>
    /// Changing the channel starts a new scan, unless OnInitialized is filling the combo box.
    /// </summary>
    private void cmbChannel_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {
            PWDebug.TraceIn();
            if (!m_ChangeBlocked)
                StartScan();
            PWDebug.TraceOut();
        }
        catch (Exception ex)
        {
            PWDebug.ShowException(ex);
        }
    }
    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// Designer layout. The busy panel picHelp floats over the tab control, starts hidden and is
    /// centred in OnResize. Its cancel button is wired here, while the refresh button is wired in
    /// the constructor.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough()]
    private void InitializeComponent()
    {
        this.components = new System.ComponentModel.Container();
        this.ToolTip = new System.Windows.Forms.ToolTip(this.components);
        this.picHelp = new System.Windows.Forms.Panel();
        this.btCancel = new System.Windows.Forms.Button();
        this.lblScan = new System.Windows.Forms.Label();
        this.lblHelp = new System.Windows.Forms.Label();
        this.picNoHtml = new System.Windows.Forms.PictureBox();
        this.tabData = new System.Windows.Forms.TabControl();
        this.tabDataPage1 = new System.Windows.Forms.TabPage();
        this.pnlRight = new System.Windows.Forms.Panel();
        this.lsvScan = new PWUtil5.ctrlListView();
        this.colDescription = new System.Windows.Forms.ColumnHeader();
        this.colValue = new System.Windows.Forms.ColumnHeader();
        this.splitter = new System.Windows.Forms.Splitter();
        this.panelLeft = new System.Windows.Forms.Panel();
        this.treeScan = new System.Windows.Forms.TreeView();
        this.tabDataPage2 = new System.Windows.Forms.TabPage();
        this.Label1 = new System.Windows.Forms.Label();
        this.panelBottom = new System.Windows.Forms.Panel();
        this.btRefresh = new System.Windows.Forms.Button();
        this.panelChannel = new System.Windows.Forms.Panel();
        this.cmbChannel = new System.Windows.Forms.ComboBox();
        this.lblChannel = new System.Windows.Forms.Label();
        this.picHelp.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.picNoHtml)).BeginInit();
        this.tabData.SuspendLayout();
        this.tabDataPage1.SuspendLayout();
        this.pnlRight.SuspendLayout();
        this.panelLeft.SuspendLayout();
        this.panelBottom.SuspendLayout();
        this.panelChannel.SuspendLayout();
        this.SuspendLayout();
        // 
        // picHelp
        // 
        this.picHelp.BackColor = System.Drawing.SystemColors.Info;
        this.picHelp.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
        this.picHelp.Controls.Add(this.btCancel);
        this.picHelp.Controls.Add(this.lblScan);
        this.picHelp.Controls.Add(this.lblHelp);
        this.picHelp.Cursor = System.Windows.Forms.Cursors.Default;
        this.picHelp.ForeColor = System.Drawing.SystemColors.ControlText;
        this.picHelp.Location = new System.Drawing.Point(157, 147);
        this.picHelp.Name = "picHelp";
        this.picHelp.RightToLeft = System.Windows.Forms.RightToLeft.No;
        this.picHelp.Size = new System.Drawing.Size(292, 92);
        this.picHelp.TabIndex = 12;
        this.picHelp.Visible = false;
        // 
        // btCancel
        // 
        this.btCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
        this.btCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
        this.btCancel.Location = new System.Drawing.Point(200, 58);
        this.btCancel.Name = "btCancel";
        this.btCancel.Size = new System.Drawing.Size(80, 22);
        this.btCancel.TabIndex = 14;
        this.btCancel.TabStop = false;
        this.btCancel.Text = "&Abbruch";
        this.btCancel.Visible = false;
        this.btCancel.Click += new System.EventHandler(this.btCancel_Click);
        // 
        // lblScan
        // 
        this.lblScan.BackColor = System.Drawing.Color.Transparent;
        this.lblScan.Cursor = System.Windows.Forms.Cursors.Default;
        this.lblScan.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(192)))));
        this.lblScan.Location = new System.Drawing.Point(18, 18);
        this.lblScan.Name = "lblScan";
        this.lblScan.RightToLeft = System.Windows.Forms.RightToLeft.No;
        this.lblScan.Size = new System.Drawing.Size(249, 28);
        this.lblScan.TabIndex = 15;
        this.lblScan.Text = "Scan aktiv. Bitte haben Sie einen Moment Geduld.";
        this.lblScan.TextAlign = System.Drawing.ContentAlignment.TopCenter;
        this.lblScan.UseMnemonic = false;
        this.lblScan.Visible = false;
        // 
        // lblHelp
        // 
        this.lblHelp.BackColor = System.Drawing.Color.Transparent;
        this.lblHelp.Cursor = System.Windows.Forms.Cursors.Default;
        this.lblHelp.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(192)))));
        this.lblHelp.Location = new System.Drawing.Point(20, 20);
        this.lblHelp.Name = "lblHelp";
        this.lblHelp.RightToLeft = System.Windows.Forms.RightToLeft.No;
        this.lblHelp.Size = new System.Drawing.Size(249, 28);
        this.lblHelp.TabIndex = 13;
        this.lblHelp.Text = "Um den Scanvorgang zu starten, drücken Sie <Aktualisieren>.";
        this.lblHelp.TextAlign = System.Drawing.ContentAlignment.TopCenter;
        // 
        // picNoHtml
        // 
        this.picNoHtml.BackColor = System.Drawing.SystemColors.Window;
        this.picNoHtml.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
        this.picNoHtml.Cursor = System.Windows.Forms.Cursors.Default;
        this.picNoHtml.ForeColor = System.Drawing.SystemColors.ControlText;
        this.picNoHtml.Location = new System.Drawing.Point(0, 0);
        this.picNoHtml.Name = "picNoHtml";
        this.picNoHtml.RightToLeft = System.Windows.Forms.RightToLeft.No;
        this.picNoHtml.Size = new System.Drawing.Size(133, 129);
        this.picNoHtml.TabIndex = 14;
        this.picNoHtml.TabStop = false;
        // 
        // tabData
        // 
        this.tabData.Controls.Add(tabDataPage1);
        this.tabData.Controls.Add(tabDataPage2);
        this.tabData.Dock = System.Windows.Forms.DockStyle.Fill;
        this.tabData.Location = new System.Drawing.Point(0, 32);
        this.tabData.Name = "tabData";
        this.tabData.SelectedIndex = 0;
        this.tabData.Size = new System.Drawing.Size(619, 355);
        this.tabData.TabIndex = 1;
        // 
        // tabDataPage1
        // 
        this.tabDataPage1.Controls.Add(this.pnlRight);
        this.tabDataPage1.Controls.Add(this.splitter);
        this.tabDataPage1.Controls.Add(this.panelLeft);
        this.tabDataPage1.Location = new System.Drawing.Point(4, 22);
        this.tabDataPage1.Name = "tabDataPage1";
        this.tabDataPage1.Size = new System.Drawing.Size(611, 329);
        this.tabDataPage1.TabIndex = 0;
        this.tabDataPage1.Text = "Quelldaten";
        // 
        // pnlRight
        // 
        this.pnlRight.Controls.Add(this.lsvScan);
        this.pnlRight.Dock = System.Windows.Forms.DockStyle.Fill;
        this.pnlRight.Location = new System.Drawing.Point(152, 0);
        this.pnlRight.Name = "pnlRight";
        this.pnlRight.Size = new System.Drawing.Size(459, 329);
        this.pnlRight.TabIndex = 13;
        // 
        // lsvScan
        // 
        this.lsvScan.BackColor = System.Drawing.SystemColors.Control;
        this.lsvScan.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.colDescription,
            this.colValue});
        this.lsvScan.Dock = System.Windows.Forms.DockStyle.Fill;
        this.lsvScan.Location = new System.Drawing.Point(0, 0);
        this.lsvScan.Name = "lsvScan";
        this.lsvScan.Size = new System.Drawing.Size(459, 329);
        this.lsvScan.TabIndex = 3;
        this.lsvScan.UseCompatibleStateImageBehavior = false;
        this.lsvScan.View = System.Windows.Forms.View.Details;
        // 
        // colDescription
        // 
        this.colDescription.Text = "Beschreibung";
        this.colDescription.Width = 171;
        // 
        // colValue
        // 
        this.colValue.Text = "Wert";
        this.colValue.Width = 284;
        // 
        // splitter
        // 
        this.splitter.Location = new System.Drawing.Point(148, 0);
        this.splitter.Name = "splitter";
        this.splitter.Size = new System.Drawing.Size(4, 329);
        this.splitter.TabIndex = 12;
        this.splitter.TabStop = false;
        // 
        // panelLeft
        // 
        this.panelLeft.Controls.Add(this.treeScan);
        this.panelLeft.Dock = System.Windows.Forms.DockStyle.Left;
        this.panelLeft.Location = new System.Drawing.Point(0, 0);
        this.panelLeft.Name = "panelLeft";
        this.panelLeft.Size = new System.Drawing.Size(148, 329);
        this.panelLeft.TabIndex = 11;
        // 
        // treeScan
        // 
        this.treeScan.Dock = System.Windows.Forms.DockStyle.Fill;
        this.treeScan.FullRowSelect = true;
        this.treeScan.HideSelection = false;
        this.treeScan.Location = new System.Drawing.Point(0, 0);
        this.treeScan.Name = "treeScan";
        this.treeScan.Size = new System.Drawing.Size(148, 329);
        this.treeScan.TabIndex = 2;
        this.treeScan.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeScan_AfterSelect);
        // 
        // tabDataPage2
        // 
        this.tabDataPage2.Location = new System.Drawing.Point(4, 22);
        this.tabDataPage2.Name = "tabDataPage2";
        this.tabDataPage2.Size = new System.Drawing.Size(600, 258);
        this.tabDataPage2.TabIndex = 1;
        this.tabDataPage2.Text = "Geräteliste";
        // 
        // Label1
        // 
        this.Label1.BackColor = System.Drawing.Color.Transparent;
        this.Label1.Cursor = System.Windows.Forms.Cursors.Default;
        this.Label1.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(192)))));
        this.Label1.Location = new System.Drawing.Point(0, 16);
        this.Label1.Name = "Label1";
        this.Label1.RightToLeft = System.Windows.Forms.RightToLeft.No;
        this.Label1.Size = new System.Drawing.Size(249, 41);
        this.Label1.TabIndex = 13;
        this.Label1.Text = "Um den Scanvorgang zu starten, drücken Sie <Aktualisieren>.";
        this.Label1.TextAlign = System.Drawing.ContentAlignment.TopCenter;
        // 
        // panelBottom
        // 
        this.panelBottom.Controls.Add(this.btRefresh);
        this.panelBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
        this.panelBottom.Location = new System.Drawing.Point(0, 387);
        this.panelBottom.Name = "panelBottom";
        this.panelBottom.Size = new System.Drawing.Size(619, 32);
        this.panelBottom.TabIndex = 13;
        // 
        // btRefresh
        // 
        this.btRefresh.BackColor = System.Drawing.SystemColors.Control;
        this.btRefresh.Cursor = System.Windows.Forms.Cursors.Default;
        this.btRefresh.FlatStyle = System.Windows.Forms.FlatStyle.System;
        this.btRefresh.ForeColor = System.Drawing.SystemColors.ControlText;
        this.btRefresh.Location = new System.Drawing.Point(531, 5);
        this.btRefresh.Name = "btRefresh";
        this.btRefresh.RightToLeft = System.Windows.Forms.RightToLeft.No;
        this.btRefresh.Size = new System.Drawing.Size(80, 22);
        this.btRefresh.TabIndex = 5;
        this.btRefresh.Text = "&Aktualisieren";
        this.btRefresh.UseVisualStyleBackColor = false;
        // 
        // panelChannel
        // 
        this.panelChannel.Controls.Add(this.cmbChannel);
        this.panelChannel.Controls.Add(this.lblChannel);
        this.panelChannel.Dock = System.Windows.Forms.DockStyle.Top;
        this.panelChannel.Location = new System.Drawing.Point(0, 0);
        this.panelChannel.Name = "panelChannel";
        this.panelChannel.Size = new System.Drawing.Size(619, 32);
        this.panelChannel.TabIndex = 15;
        // 
        // cmbChannel
        // 
        this.cmbChannel.BackColor = System.Drawing.SystemColors.Window;
        this.cmbChannel.Cursor = System.Windows.Forms.Cursors.Default;
        this.cmbChannel.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        this.cmbChannel.ForeColor = System.Drawing.SystemColors.WindowText;
        this.cmbChannel.Location = new System.Drawing.Point(82, 5);
        this.cmbChannel.Name = "cmbChannel";
        this.cmbChannel.RightToLeft = System.Windows.Forms.RightToLeft.No;
        this.cmbChannel.Size = new System.Drawing.Size(161, 21);
        this.cmbChannel.TabIndex = 5;
        this.cmbChannel.SelectedIndexChanged += new System.EventHandler(this.cmbChannel_SelectedIndexChanged);
        this.cmbChannel.Tag = "NOLANG";
        // 
        // lblChannel
        // 
        this.lblChannel.BackColor = System.Drawing.SystemColors.Control;
        this.lblChannel.Cursor = System.Windows.Forms.Cursors.Default;
        this.lblChannel.ForeColor = System.Drawing.SystemColors.ControlText;
        this.lblChannel.Location = new System.Drawing.Point(5, 8);
        this.lblChannel.Name = "lblChannel";
        this.lblChannel.RightToLeft = System.Windows.Forms.RightToLeft.No;
        this.lblChannel.Size = new System.Drawing.Size(129, 17);
        this.lblChannel.TabIndex = 6;
        this.lblChannel.Text = "Kanal";
        // 
        // ctrlScanList
        // 
        this.AutoScaleDimensions = new System.Drawing.SizeF(6.0F, 13.0F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.BackColor = System.Drawing.SystemColors.Control;
        this.Controls.Add(this.picHelp);
        this.Controls.Add(this.tabData);
        this.Controls.Add(this.panelChannel);
        this.Controls.Add(this.panelBottom);
        this.Cursor = System.Windows.Forms.Cursors.Default;
        this.Location = new System.Drawing.Point(0, 52);
        this.Name = "ctrlScanList";
        this.RightToLeft = System.Windows.Forms.RightToLeft.No;
        this.Size = new System.Drawing.Size(619, 419);
        this.picHelp.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)(this.picNoHtml)).EndInit();
        this.tabData.ResumeLayout(false);
        this.tabDataPage1.ResumeLayout(false);
        this.pnlRight.ResumeLayout(false);
        this.panelLeft.ResumeLayout(false);
        this.panelBottom.ResumeLayout(false);
        this.panelChannel.ResumeLayout(false);
        this.ResumeLayout(false);

    }
}
}
