/*
 * Works out a project node's bus address from its DTM proxy, keeps the node's change state and
 * caption current, finds DTM functions by id and handles window, parent, delete and tag-name
 * changes for the node. GetAddress picks the route by proxy kind. A version 1.2 proxy goes through
 * four address readers in a fixed order, and the first one that succeeds wins. A version 2 proxy
 * asks for address info under the protocol that links the node to its first parent. Proxy access
 * always goes through a disposable wrapper from GetProxyWrapper, and only when a DTM list item is
 * set. The vendor XSL transformer is loaded once per node and kept in fields for later calls.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Xsl;
using System.Xml.XPath;



using System.Xml.Serialization;

using PWUtil5;

using PWID;
using PWID.Classes;
using PWID.EventArgs;
using PWID.Intern.Interfaces;
using PWID.Enumerations;
using PWID.Interfaces;

using Fdt.Dtm.Functions;
using Fdt.Dtm.Network;

using OEMFDTContainer;
using OEMFDTContainer.Runtime;
using OEMFDTContainer.Runtime.Exceptions;
using OEMFDTContainer.Runtime.Xml;

using IDTMProxy = OEMFDTContainer.Runtime.IDTMProxy;
using IFDT12xDTMProxy = OEMFDTContainer.Runtime.IFDT12xDTMProxy;
using IFDT2DTMProxy = OEMFDTContainer.Runtime.IFDT2DTMProxy;
using IProxyBaseFunctions = OEMFDTContainer.Runtime.IProxyBaseFunctions;
using IDTMProxyBase = OEMFDTContainer.Runtime.IDTMProxyBase;

using PWDO_FDT.Interfaces;
using PWDO_FDT.Classes.Helpers;
using PWDO_FDT.Controls;




namespace PWDO_FDT.Classes
{
    public partial class clsProjectNode : clsPWBase, IPACTwareProjectNode2, IPACTwareProjectNodeDiagnosis2, IPACTwareProjectNodeInt, IPACTwareProjectNodeDiagnosisInt, IPACTwareControlInformation, IPACTwareControlInformation1, IPropertySupport
    {
        // Private members

        #region Private helper functions

        private bool GetAddressExtendedHART(IFDT12xDTMProxy fdt12proxy, out string address)
        {
            // Returns true only when a non-empty IP address was read; address starts as "" so
            // callers get an empty string on every failure path.
            bool retval = false;
            address = "";

            // Address Scan via Ethernet<-->Internal

            bool skipextendedhart = true;
            // The flag turns false when the node requires one of the two listed protocols. Only
            // then is the driver's extended HART variable read.
            foreach (PACTwareProtocol protocol in m_CatalogueNode.RequiredProtocols)
                if (string.Compare(protocol.Id, "74D29D22-F752-40EF-A747-ACA72C791155", true) == 0 ||
                    // Hilscher FDT 1.2 HART DTM
                    (string.Compare(protocol.Id, "D122D172-F0C7-4B03-965B-512CD4C0871E", true) == 0))
                    // PACTware block internal 
                {
                    skipextendedhart = false;
                    break;
                }

            // When no required protocol of the catalogue node matched either id, the DTM
            // parameters are not touched at all.
            if (!skipextendedhart) {
                clsXml xml = new clsXml();
                // The DTM's parameter document is handed to the XML helper so the XPath queries
                // below can run against it.
                xml.XmlStream = ((FDTXmlDocument)fdt12proxy.DTMParameters).FdtXml;
                // extended hart: scan connection via Ethernet
                XmlElement dtmvar = xml.GetFirstElement(
                    "x:FDT/x:DtmDevice/x:ExportedVariables/fdt:DtmVariables/fdt:DtmVariables[@name = \"FdtHartExtension\"]",
                    (XmlElement)null
                );
                // A null here means the DTM exports no FdtHartExtension variable group, and the
                // method returns false.
                if (dtmvar != null) {
                    XmlElement dtmprotocol = xml.GetFirstElement(
                        "fdt:DtmVariable[@name = \"activeProtocolId\"]/fdt:Value/fdt:Variant/fdt:EnumeratorVariable/fdt:Variable/fdt:EnumeratorEntry",
                        dtmvar
                    );
                    if (dtmprotocol != null) {
                        // The protocol the DTM reports as active must again be one of the same two
                        // ids; any other active protocol means the exported address is ignored.
                        string id = dtmprotocol.GetAttribute("name");
                        if ((string.Compare(id, "74D29D22-F752-40EF-A747-ACA72C791155", true) == 0) || // PACTware internal
                            ((string.Compare(id, "D122D172-F0C7-4B03-965B-512CD4C0871E", true) == 0)) // Hilscher HART DTM
                            ) {
                            // ExtendedHart-Ethernet
                            dtmprotocol = xml.GetFirstElement(
                                "fdt:DtmVariables[@name=\"HartDeviceAddress\"]", dtmvar
                            );
                            if (dtmprotocol != null) {
                                // ipAddress
                                XmlElement dtmitem = xml.GetFirstElement(
                                    "fdt:DtmVariable[@name=\"ipAddress\"]/fdt:Value/fdt:Variant/fdt:StringData", dtmprotocol
                                );
                                if (dtmitem != null) {
                                    address = dtmitem.GetAttribute("string");
                                    // An empty IP string gives false even if a port variable
                                    // exists.
                                    if (!String.IsNullOrEmpty(address)) {
                                        // port
                                        dtmitem = xml.GetFirstElement(
                                            "fdt:DtmVariable[@name =\"port\"]/fdt:Value/fdt:Variant/fdt:NumberData", dtmprotocol
                                        );
                                        // Without a port variable the address is the IP
                                        // address alone.
                                        if (dtmitem != null)
                                            address += ":" + dtmitem.GetAttribute("number");

                                        // Success needs only the IP address; the port part is
                                        // optional.
                                        retval = true;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return retval;
        }

        /// <summary>
        /// Reads the address by running each bus information XML through a vendor XSL file named in
        /// the registry. The result must contain an IdAddress element whose value attribute is the
        /// address. The decision whether such a file exists is made once and cached in
        /// m_XslAddressTransformerSupported, where null means not decided yet.
        /// </summary>
        private bool GetAddressXSLTransformed(IFDT12xDTMProxy fdt12proxy, out string address)
        {
            bool retval = false;

            address = "";

            // A RuntimeFrameException while enumerating bus addresses is swallowed; the method
            // then returns whatever retval and address held at that point.
            try {
                // Set only one bus at a time ! Try to get only one address
                foreach (BusAddress busaddress in fdt12proxy.BusAddress) {
                    // Bus entries without information XML are skipped without logging.
                    if (!String.IsNullOrEmpty(busaddress.BusInformationXml)) {
                        this.ShowData(0, "BusInformationXml: <" + busaddress.BusInformationXml + ">");
                        // Once an address is found, the remaining bus entries are still enumerated
                        // and logged but not transformed.
                        if (String.IsNullOrEmpty(address)) {
                            // Setting the flag to false before the lookup means a missing registry
                            // value or a failed load is never retried on later calls.
                            if (!m_XslAddressTransformerSupported.HasValue) {
                                // Determine if we should use an XSL Transform
                                m_XslAddressTransformerSupported = false;

                                // use registry key <LocalMachineRegistryPath + "TopologyScan", "FDT1.2AddressTransformations", <device protocol ID>>
                                // use protocol id of first parent if available

                                string protocolId = "";
                                // The protocol id comes from the first supported protocol of the
                                // first parent's catalogue object; without a parent no transform
                                // is looked up.
                                if ((m_ParentCol != null) && (m_ParentCol.Count > 0))
                                    if ((m_ParentCol[0].CatalogueObject != null) && (m_ParentCol[0].CatalogueObject.SupportedProtocols.Count > 0))
                                        protocolId = m_ParentCol[0].CatalogueObject.SupportedProtocols[0].Id;
                                if (!String.IsNullOrEmpty(protocolId)) {
                                    // The registry value is named by the protocol id and sits
                                    // under the key "FDT1.2AddressTransformations" below the
                                    // TopologyScan path; its default "" means no transform is
                                    // configured.
                                    String xslFilename = clsRegistry.GetRegValue(
                                        Microsoft.Win32.Registry.LocalMachine,
                                        m_PWDOInt.PWPOUiKernel.SystemInformation.LocalMachineRegistryPath + "TopologyScan",
                                        "FDT1.2AddressTransformations",
                                        protocolId,
                                        ""
                                        ).ToString();
                                    // Load file
                                    if (!String.IsNullOrEmpty(xslFilename)) {
                                        // A load failure is only logged; the supported flag stays
                                        // false.
                                        try {
                                            m_XslAddressTransformer = new XslCompiledTransform();
                                            m_XslAddressTransformer.Load(xslFilename);

                                            m_XslAddressTransformerFilename = xslFilename;
                                            m_XslAddressTransformerSupported = true;
                                        } catch (Exception exception) {
                                            PWDebug.ShowException(exception, "Load AddressTransformations XSL <" + xslFilename + ">");
                                        }
                                    }
                                }
                            }

                            // A transformer loaded on an earlier call is reused here without
                            // checking the registry again.
                            if (m_XslAddressTransformer != null) {
                                string transformed = "";

                                try {
                                    // XslCompiledTransform is thread-safe, can call simultaniously
                                    XmlReaderSettings readersettings = new XmlReaderSettings();
                                    // DTDs are ignored and no resolver is set, so the bus XML is
                                    // parsed without fetching external documents or entities.
                                    readersettings.DtdProcessing = DtdProcessing.Ignore;
                                    readersettings.XmlResolver = null;
                                    XPathDocument xpathdocument;
                                    using (XmlReader reader = XmlReader.Create(new StringReader(busaddress.BusInformationXml), readersettings)) {
                                        xpathdocument = new XPathDocument(reader);
                                    }
                                    StringBuilder result = new StringBuilder();

                                    using (StringWriter writer = new StringWriter(result)) {
                                        // No XSLT arguments are passed; the whole output text is
                                        // collected into result.
                                        m_XslAddressTransformer.Transform(xpathdocument, null, writer);
                                        transformed = result.ToString();
                                    }
                                } catch (Exception exception) {
                                    // Any transform error clears the transformer and the flag,
                                    // which turns this reader off for the rest of the node's life.
                                    PWDebug.ShowException(exception, "XslAddressTransformer failed");
                                    m_XslAddressTransformer = null;
                                    m_XslAddressTransformerSupported = false;
                                }

                                // An empty transform output yields no address from this bus entry.
                                if (!String.IsNullOrEmpty(transformed)) {
                                    clsXml xml = null;
                                    try {
                                        xml = new clsXml();
                                        xml.XmlStream = transformed;
                                    } catch (Exception exception) {
                                        // Output that is not valid XML also turns the transformer
                                        // off permanently.
                                        PWDebug.ShowException(exception, "XslAddressTransformer transformed xml invalid");
                                        m_XslAddressTransformer = null;
                                        m_XslAddressTransformerSupported = false;
                                    }

                                    if (xml != null) {
                                        // Vendors may use IdentificationElements : x:ScanIdentifications/x:ScanIdentification[@name = 'GenericBusScan']/x:IdAddress
                                        XmlElement xmlelement = xml.GetFirstElement(
                                            "x:FDT/x:ScanIdentifications/x:ScanIdentification/x:IdAddress", (XmlElement)null
                                        );
                                        if (xmlelement != null) {
                                            // The value attribute is matched by local name, so its
                                            // namespace prefix does not matter.
                                            foreach (XmlAttribute attribute in xmlelement.Attributes) {
                                                if (attribute.LocalName == "value") {
                                                    address = attribute.Value;
                                                    // The transformer file name is logged with the
                                                    // address so the converter that produced it can be
                                                    // seen.
                                                    this.ShowData(0, "Address: <" + address + "> (Vendor converter: <" + m_XslAddressTransformerFilename + ">");
                                                    retval = true;
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            } catch (RuntimeFrameException) {
            }

            // False when no bus entry produced a value attribute.
            return retval;
        }

        /// <summary>
        /// Reads the address with built-in rules from bus information XML whose root element has
        /// the local name UserDefinedBus. The root's child elements are examined in document order,
        /// and the first one that yields a non-empty address ends the search for that bus entry.
        /// </summary>
        private bool GetAddressInternalTransformed(IFDT12xDTMProxy fdt12proxy, out string address)
        {
            bool retval = false;

            address = "";

            try {
                // Set only one bus at a time ! Try to get only one address
                foreach (BusAddress busaddress in fdt12proxy.BusAddress) {
                    if (!String.IsNullOrEmpty(busaddress.BusInformationXml)) {
                        this.ShowData(0, "BusInformationXml: <" + busaddress.BusInformationXml + ">");
                        clsXml xml = null;
                        try {
                            xml = new clsXml();
                            // XML that fails to parse leaves xml null, and that bus entry is
                            // skipped.
                            xml.XmlStream = busaddress.BusInformationXml;
                        } catch {
                            // string not valid as xml?
                            xml = null;
                        }
                        if (xml != null && xml.DocumentElement.LocalName == "UserDefinedBus") {
                            foreach (XmlNode busnode in xml.DocumentElement.ChildNodes) {
                                if (busnode is XmlElement) {
                                    XmlElement xmlelement = null;
                                    switch (busnode.LocalName) {
                                        // The DeviceList rule looks only at the first Network
                                        // child element.
                                        case "DeviceList":
                                            // FDT GenericBusScanTypes 1.0
                                            foreach (XmlNode networknode in busnode.ChildNodes) {
                                                if (networknode.LocalName == "Network")
                                                {
                                                    xmlelement = networknode as XmlElement;
                                                    // A Network node that is not an element ends the
                                                    // search in this DeviceList.
                                                    if (xmlelement == null)
                                                        break;
                                                    if (xmlelement.HasAttribute("nameOfStation")) { // this the the device address ...
                                                        address = xmlelement.Attributes["nameOfStation"].Value;
                                                    }
                                                    if (String.IsNullOrEmpty(address))
                                                        if (xmlelement.HasAttribute("ipAddress")) { // this may be maintained from above
                                                            address = xmlelement.Attributes["ipAddress"].Value;
                                                        }
                                                    this.ShowData(0, "Address: <" + address + "> (Internal converter: <ipAddress>)");
                                                    // The address is logged even when it is still empty.
                                                    break;
                                                }
                                            }
                                            break;
                                        case "ListOfH1NmaVfds":
                                            // fsh:ListOfH1NmaVfds/fsh:H1NmaVfd/fftypes:nodeId
                                            xmlelement = (XmlElement)busnode;
                                            // The element is parsed again on its own so the query
                                            // can start at ListOfH1NmaVfds as the root; a missing
                                            // nodeId yields the default "".
                                            if (xmlelement.OuterXml != "") {
                                                clsXml vfdxml = new clsXml();
                                                vfdxml.XmlStream = xmlelement.OuterXml;
                                                address = vfdxml.GetInformation("x:ListOfH1NmaVfds/x:H1NmaVfd/fftypes:nodeId", (XmlElement)null, "");
                                                this.ShowData(0, "Address: <" + address + "> (Internal converter: <ListOfH1NmaVfds>)");
                                            }
                                            break;

                                        case "ModbusTCP":
                                            // x:ModbusTCP/@tcpAddress
                                            xmlelement = (XmlElement)busnode;
                                            // A ModbusTCP element without tcpAddress leaves the
                                            // address unchanged, and the next child is tried.
                                            if (xmlelement.HasAttribute("tcpAddress")) {
                                                address = xmlelement.Attributes["tcpAddress"].Value;
                                                this.ShowData(0, "Address: <" + address + "> (Internal converter: <ModbusTCP>)");
                                            }
                                            break;

                                        case "ModbusSerial":
                                            // x:ModbusSerial/@slaveAddress
                                            xmlelement = (XmlElement)busnode;
                                            // For serial Modbus the slave address alone is the
                                            // node's address.
                                            if (xmlelement.HasAttribute("slaveAddress")) {
                                                address = xmlelement.Attributes["slaveAddress"].Value;
                                                this.ShowData(0, "Address: <" + address + "> (Internal converter: <ModbusSerial>)");
                                            }
                                            break;

                                        case "VVODevice":
                                            // x:VVODevice/@address
                                            xmlelement = (XmlElement)busnode;
                                            // The address attribute is matched by local name, so a
                                            // prefixed attribute also counts.
                                            foreach (XmlAttribute attribute in xmlelement.Attributes) {
                                                if (attribute.LocalName == "address") {
                                                    address = attribute.Value;
                                                    this.ShowData(0, "Address: <" + address + "> (Internal converter: <VVODevice>)");
                                                    break;
                                                }
                                            }
                                            break;
                                    }

                                    // Only interpret the first node
                                    if (!String.IsNullOrEmpty(address)) {
                                        // Child elements with other names, or with no address, let
                                        // the loop go on to the next sibling.
                                        retval = true;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            } catch (RuntimeFrameException) {
            }

            return retval;
        }

        /// <summary>
        /// Falls back to the plain bus address string that the proxy gives for each bus entry, and
        /// takes the first non-empty one.
        /// </summary>
        private bool GetAddressCCTransformed(IFDT12xDTMProxy fdt12proxy, out string address)
        {
            bool retval = false;

            address = "";

            try {
                // Set only one bus at a time ! Try to get only one address
                foreach (BusAddress busaddress in fdt12proxy.BusAddress) {
                    // address is overwritten on each pass, so it holds only the entry being
                    // checked.
                    address = busaddress.BusAddressString;

                    if (!String.IsNullOrEmpty(address)) {
                        this.ShowData(0, "Address: <" + address + "> (CC)");
                        retval = true;
                        break;
                    }
                }
            } catch (RuntimeFrameException) {
            }

            return retval;
        }

        /// <summary>
        /// Returns the node's address as text, or "" when there is no DTM list item, no proxy, or
        /// no reader found anything. For version 1.2 proxies the readers run in a fixed order:
        /// vendor XSL transform, extended HART variables, built-in converters, then the plain bus
        /// address string.
        /// </summary>
        private string GetAddress()
        {
            StringBuilder address = new StringBuilder();

            if (m_CCDtmListItem != null) {
                // The wrapper is disposed as soon as the address has been read.
                using (clsCCProxyWrapper proxywrapper = GetProxyWrapper()) {
                    IDTMProxy dtmproxy = proxywrapper.GetProxy();
                    if (dtmproxy != null) {
                        IFDT12xDTMProxy fdt12proxy = dtmproxy as IFDT12xDTMProxy;
                        if (fdt12proxy != null) {
                            string fdt12address;
                            bool found;

                            // Get address from transformed bus
                            found = this.GetAddressXSLTransformed(fdt12proxy, out fdt12address);

                            // Get address from bus extended hart
                            if (!found)
                                found = this.GetAddressExtendedHART(fdt12proxy, out fdt12address);

                            // Get address from builtin address converters
                            if (!found)
                                found = this.GetAddressInternalTransformed(fdt12proxy, out fdt12address);

                            // Get address from bus address string
                            if (!found)
                                found = this.GetAddressCCTransformed(fdt12proxy, out fdt12address);

                            // found can be true while fdt12address is empty only in theory; the
                            // check keeps an empty result from being appended.
                            if (found && !String.IsNullOrEmpty(fdt12address))
                                address.Append(fdt12address);
                        }
                        else {
                            // A proxy of neither kind leaves the result empty.
                            IFDT2DTMProxy fdt2proxy = dtmproxy as IFDT2DTMProxy;
                            if (fdt2proxy != null) {
                                // Get parent connection protocol id
                                ReadOnlyCollection<IPACTwareProjectNode> parents = ((IPACTwareProjectNode)this).Parents;
                                if ((parents != null) && (parents.Count > 0)) {
                                    ReadOnlyCollection<PACTwareProtocol> parentsupportedprotocols = parents[0].CatalogueObject.SupportedProtocols;
                                    ReadOnlyCollection<PACTwareProtocol> childrenrequiredprotocols = m_CatalogueNode.RequiredProtocols;

                                    // Both protocol lists must be non-empty; otherwise no address
                                    // info is requested.
                                    if ((parentsupportedprotocols != null) && (parentsupportedprotocols.Count > 0) && (childrenrequiredprotocols != null) && (childrenrequiredprotocols.Count > 0)) {
                                        PACTwareProtocol parentsupportedprotocol = null;

                                        // The parent's protocol order decides which match wins.
                                        // Ids are compared with ==, so case must match, unlike the
                                        // comparisons in the extended HART reader.
                                        foreach (PACTwareProtocol parentprotocol in parentsupportedprotocols) {
                                            foreach (PACTwareProtocol childprotocol in childrenrequiredprotocols) {
                                                if (parentprotocol.Id == childprotocol.Id) {
                                                    parentsupportedprotocol = parentprotocol;
                                                    break;
                                                }
                                            }

                                            if (parentsupportedprotocol != null) {
                                                // We have a connection that matches the master / slave protocols of parent and child
                                                break;
                                            }
                                        }

                                        if (parentsupportedprotocol != null) {
                                            // The matched protocol id is parsed as a Guid to ask
                                            // the version 2 proxy for its address info.
                                            AddressInfo addressinfo = fdt2proxy.GetAddressInfo(new Guid(parentsupportedprotocol.Id));
                                            if (addressinfo != null) {
                                                // Several device addresses are joined with single
                                                // spaces. Example: "3" and "5" give "3 5".
                                                foreach (DeviceAddress deviceaddress in addressinfo.DeviceAddresses) {
                                                    if (address.Length != 0) {
                                                        address.Append(" ");
                                                    }
                                                    address.Append(deviceaddress.Address);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return address.ToString();
        }



        /// <summary>
        /// Raises the change-state event only when the stored state really changes. A pending
        /// comment or persistent-data change forces the state to Modified whatever was asked. So
        /// while m_PersistentDataChanged is true, this method cannot move the node to any other
        /// state.
        /// </summary>
        private void SetChangeState(PACTwareEnumNodeChangeState value)
        {
            if (m_CommentChanged | m_PersistentDataChanged)
                value = PACTwareEnumNodeChangeState.Modified;

            if (value != m_ChangeState) {
                m_ChangeState = value;
                // The change date is stamped only when the state changes into one of the two
                // modified states.
                if (value == PACTwareEnumNodeChangeState.Modified || value == PACTwareEnumNodeChangeState.PersistentModified) {
                    m_PersistentDataChanged = true;
                    m_ChangeDate = DateTime.Now;
                }
                else
                    m_PersistentDataChanged = false;

                // The delegate is copied to a local so that an unsubscribe between the null check
                // and the call cannot make the call fail.
                EventHandler<PACTwareEventBaseArgs> handler = m_ChangeStateEvent;
                if (handler != null)
                    handler(this, new PACTwareEventBaseArgs());
            }
        }

        /// <summary>
        /// Builds the caption from the tag name in angle brackets, then the catalogue name, then a
        /// load-error marker. Example: tag "TT101" and name "Sensor" give "&lt;TT101&gt;Sensor". An
        /// empty tag gives just "Sensor". The caption event fires only when the text changed and
        /// docallbacks is true.
        /// </summary>
        internal void UpdateCaption(bool docallbacks)
        {
            // Determine tagname and name
            // Tagname will have priority
            string newcaption = "";

            if (m_Tagname != "") {
                newcaption += ((newcaption != "") ? ", " : "") + m_Tagname;
            }

            if (newcaption != "") {
                newcaption = "<" + newcaption + ">";
            }

            if (m_CatalogueNode != null) {
                newcaption += m_CatalogueNode.Name;
            }

            // Mark as load failed ?
            if (m_CCProxyWrapper.ErrorOccured) {
                newcaption += "<LOAD ERROR>";
            }

            // Comparing with the stored caption keeps listeners from being notified about text
            // that did not change.
            if (newcaption != m_Caption) {
                m_Caption = newcaption;
                if (docallbacks) this.OnCaptionEvent();
            }
        }

        private void OnTagnameEvent()
        {
            // The copied delegate is used for the same reason as in SetChangeState.
            EventHandler<PACTwareEventBaseArgs> handler = m_TagnameEvent;
            if (handler != null)
                handler(this, new PACTwareEventBaseArgs());
        }

        private void OnCaptionEvent()
        {
            // Raised from UpdateCaption only when the caption text changed and callbacks were
            // requested.
            EventHandler<PACTwareEventBaseArgs> handler = m_CaptionEvent;
            if (handler != null)
                handler(this, new PACTwareEventBaseArgs());
        }

        internal void SetLoadExeption(Exception exception)
        {
            // Only stores the exception; nothing is reported here.
            m_LoadException = exception;
        }

        /// <summary>
        /// Depth-first search: groups are searched in order, and the first ExecutableFunction with
        /// a matching id is returned. Any other item type yields null.
        /// </summary>
        private FunctionItem GetFunctionItem(FunctionItem item, int functionid)
        {
            FunctionItem retval = null;

            if (item is FunctionGroup) {
                foreach (FunctionItem childitem in ((FunctionGroup)item).FunctionItems) {
                    retval = this.GetFunctionItem(childitem, functionid);
                    if (retval != null) {
                        break;
                    }
                }
            }
            else {
                if ((item is ExecutableFunction) && (((ExecutableFunction)item).FunctionId == functionid)) {
                    retval = item;
                }
            }

            return retval;
        }

        /// <summary>
        /// The function tree is read inside the wrapper's using block but searched after the
        /// wrapper is disposed. An error while reading it is logged at error level, and the result
        /// is then null.
        /// </summary>
        private FunctionItem GetFunctionItem(int functionid)
        {
            FunctionItem retval = null;
            FunctionInfo dtmfunctions = null;

            if (m_CCDtmListItem != null) {
                using (clsCCProxyWrapper proxywrapper = GetProxyWrapper()) {
                    IDTMProxy dtmproxy = proxywrapper.GetProxy();
                    if (dtmproxy != null) {
                        try {
                            dtmfunctions = dtmproxy.DTMFunctions;
                        } catch (Exception exception) {
                            this.ShowData((int)PACTwareEnumDebugOutputLevel.Error, "IDTMProxy.DTMFunctions Error: " + exception.Message);
                        }
                    }
                }

                // Look for function
                if ((dtmfunctions != null) && (dtmfunctions.FunctionItems != null)) {
                    foreach (FunctionItem item in dtmfunctions.FunctionItems) {
                        retval = this.GetFunctionItem(item, functionid);
                        if (retval != null) {
                            break;
                        }
                    }
                }
            }

            return retval;
        }

        /// <summary>
        /// Accepts two forms. "FUNCTIONID=42" takes the text after the 11-character prefix, "42",
        /// and looks that id up in the DTM's functions; a non-numeric tail returns null. Any other
        /// non-empty text is deserialized as a DocumentFunction. Null or empty input returns null.
        /// </summary>
        internal FunctionItem GetFunctionItem(string funcinfo)
        {
            FunctionItem retval = null;

            if (!String.IsNullOrEmpty(funcinfo)) {
                if (funcinfo.StartsWith("FUNCTIONID=")) {
                    int functionid;
                    if (Int32.TryParse(funcinfo.Substring(11), out functionid)) {
                        retval = this.GetFunctionItem(functionid);
                    }
                }
                else {
                    retval = clsFdtHelpers.Deserialize<DocumentFunction>(funcinfo);
                }
            }

            return retval;
        }

        /// <summary>
        /// Hands over the user control for a pending GetControl request and returns true. When no
        /// such request is pending, it does nothing and returns false. A null control means the
        /// active UI was activated instead of a new one opened. The lock is shared with
        /// OnOpenWindow so both see the mode consistently.
        /// </summary>
        internal bool SetGetWindowControlUserControl(ctrlFDTUserControl ctrl)
        {
            bool retval = false;

            lock (m_ControlItemLock) {
                if (m_ExecuteFunctionMode == enumExecuteFunctionMode.GetControl) {
                    if (ctrl != null) {
                        m_ExecuteFunctionMode = enumExecuteFunctionMode.UIOpened;
                    }
                    else {
                        m_ExecuteFunctionMode = enumExecuteFunctionMode.ActiveUIActivated;
                    }
                    m_ControlItemUserControl = ctrl;
                    retval = true;
                }
            }

            return retval;
        }

        /// <summary>
        /// The parent collection holds at most one entry; it is cleared first, so passing null
        /// leaves the node with no parent.
        /// </summary>
        internal void SetParentNode(IPACTwareProjectNode parentnode)
        {
            lock (m_ParentCol) {
                m_ParentCol.Clear();
                if (parentnode != null) m_ParentCol.Add(parentnode);
            }
        }

        internal void SetDTMListItem(IDTMListItem dtmlistitem, bool docallbacks)
        {
            // The item is stored even when null, but a null item leaves the system tag, icon and
            // caption as they were.
            m_CCDtmListItem = dtmlistitem;

            if (m_CCDtmListItem != null) {
                m_SystemTag = m_CCDtmListItem.DTMID;
                m_Icon = m_CCDtmListItem.DeviceIcon;
                this.UpdateCaption(docallbacks);
            }
        }

        /// <summary>
        /// Unloads every window whose source is this node and stops at the first window that
        /// refuses. The proxy is destroyed and the delete flag is set only when all windows
        /// unloaded. Windows unloaded before a refusal stay unloaded.
        /// </summary>
        internal bool PrepareDeleteNode()
        {
            bool retval = true;

            // Remove windows
            foreach (IPACTwareWindow window in m_PWDOInt.PWPOUiKernel.WindowCollection) {
                if (window.Source == this) {
                    retval = retval && AsyncActionHelper.UnloadWindow(window);
                    if (retval == false) break;
                }
            }

            if (retval) {
                m_CCProxyWrapper.DestroyProxy();
            }

            if (retval) {
                m_DeleteActive = true;
            }

            return retval;
        }

        internal void CancelDeleteNode()
        {
            // Only clears the flag; a proxy already destroyed by PrepareDeleteNode is not
            // recreated here.
            m_DeleteActive = false;
        }

        /// <summary>
        /// Completes a pending open-window request with either the window id or the exception. The
        /// request is taken and cleared under the lock, so it completes only once even if two calls
        /// race. Without a pending request, a GetControl wait is marked as served by an external
        /// UI.
        /// </summary>
        internal void OnOpenWindow(string id, Exception exception)
        {
            AsyncResult<string> asyncresult;

            lock (m_OpenWindowResultLockObject) {
                asyncresult = m_OpenWindowResult;
                m_OpenWindowResult = null;
            }

            if (asyncresult != null) {
                if (exception == null) {
                    // The result is completed outside the lock, so callbacks of the waiting side
                    // cannot deadlock on it.
                    asyncresult.SetAsCompleted(id, false);
                }
                else {
                    asyncresult.SetAsCompleted(exception, false);
                }
            }
            else {
                lock (m_ControlItemLock) {
                    if (m_ExecuteFunctionMode == enumExecuteFunctionMode.GetControl) {
                        m_ExecuteFunctionMode = enumExecuteFunctionMode.ExternalUIOpened;
                    }
                }
            }
        }

        /// <summary>
        /// Does nothing when the tag name is unchanged. Otherwise it stores the name and can also
        /// write it into the DTM. Then the caption is rebuilt with callbacks and the tag-name event
        /// is raised, even if the DTM write failed.
        /// </summary>
        internal void SetTagname(string tagname, bool dtmupdate)
        {
            if (m_Tagname != tagname) {
                m_Tagname = tagname;

                if (dtmupdate && m_CCDtmListItem != null) {
                    bool dochange = false;
                    // Only the call that raised the change-event block clears it again, so a
                    // nested call leaves an outer block in place.
                    lock (m_ChangeEventBlockedLockObject) {
                        if (!m_ChangeEventBlocked) {
                            m_ChangeEventBlocked = true;
                            dochange = true;
                        }
                    }

                    try {
                        using (clsCCProxyWrapper proxywrapper = this.GetProxyWrapper()) {
                            IDTMProxy dtmproxy = proxywrapper.GetProxy();
                            if (dtmproxy != null) {
                                dtmproxy.TAG = m_Tagname;
                            }
                        }
                    } catch (Exception exception) {
                        // A failed write is reported through the error handler's BeginAdd and does
                        // not stop the caption and event updates below.
                        m_PWDOInt.PWBO.ErrorHandler.BeginAdd(clsGuid.GetGuid(false), this, modMessage.GetMessage(m_PWDOInt.PWMainLanguage, enumMessage.UpdateTagNameFailed, exception.Message), null, null);
                    }

                    if (dochange) {
                        lock (m_ChangeEventBlockedLockObject) {
                            m_ChangeEventBlocked = false;
                        }
                    }
                }

                this.UpdateCaption(true);
                this.OnTagnameEvent();
            }
        }

        #endregion

        #region Internal properties

        /// <summary>
        /// The DTM list item set through SetDTMListItem; it may be null.
        /// </summary>
        internal IDTMListItem DTMListItem
        {
            get {
                return m_CCDtmListItem;
            }
        }

        /// <summary>
        /// The owning PWDO instance that is used for the kernel, the error handler and language
        /// lookups.
        /// </summary>
        internal clsPWDO PWDO
        {
            get {
                return m_PWDOInt;
            }
        }

        #endregion
    }

}
