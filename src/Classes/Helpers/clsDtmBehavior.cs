/*
 * Reads per-DTM behavior settings from the local-machine registry for one DTM ProgId and exposes
 * them as properties. GetBehavior looks up a named value under the DtmBehavior key of the core
 * path, falling back to the global path. Each property reads its setting on first access and
 * caches the parsed answer in a field whose zero value means not yet read. Most settings are
 * yes/no flags with a default. ChannelInitialVisible has four outcomes, and FrameCommunication can
 * also require a minimum FDT version taken from the DTM's device-info XML. SupportedScanProtocols
 * parses a semicolon list. Because answers are cached, registry changes after the first read are
 * not seen by the same instance.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Globalization;
using PWUtil5;
using PWID.Interfaces;
using PWID.Classes;

namespace PWDO_FDT.Classes.Helpers
{
    /// <summary>
    /// Implementierung der Behaviors für einen DTM
    /// </summary>
    /// <remarks>Siehe auch "MI-Information 74720018, 1.3.0 21.06.2012, Behaviors für CDTM mit PW - Produktpflege-Infoseite" und "MI-Information 74720015, 1.2.0, 09.07.2012, Angepasste Behaviors für CDTM"</remarks> 
    internal class clsDtmBehavior : PWUtil5.clsBase
    {
        /// <summary>
        /// Pfad in der Registry für die Behavior-Informationen
        /// </summary>
        private const string CREG_DTMBEHAVIOR = @"DtmBehavior\";
        #region DTM-Behavoirs
        /// <summary>
        /// NotInitialized is 0, so every cached flag of a new instance starts as unread without any
        /// explicit setup.
        /// </summary>
        private enum enumYesNo
        {
            NotInitialized = 0,
            Yes = 1,
            No = 2
        } 

        private enumYesNo m_ClipboardValidateAdd;
        private enumYesNo m_FrameCommunication;

        /// <summary>
        /// Cache form of ChannelInitialVisible. NotInitialized marks unread, and the other four
        /// states map onto the public enumYesNoDynamic values.
        /// </summary>
        private enum enumYesNoDynamicInt
        {
            NotInitialized = 0,
            Yes = 1,
            No = 2,
            Dynamic = 3,
            NotSet = 4
        }
        private enumYesNoDynamicInt m_ChannelInitialVisible;
        private enumYesNo m_IsGeneric;
        private enumYesNo m_UploadAfterTopologyScanAdd;
        private enumYesNo m_ScanList;
        private enumYesNo m_PrivateNode;
        #endregion
        #region Member
        private string m_FdtDeviceInfo = "";
        private string m_DtmProgId = "";
        private string m_PACTwareLocalMachineRegistryCorePath = "";
        private string m_PACTwareLocalMachineRegistryPath = "";
        #endregion

        /// <summary>
        /// Only copies the registry paths, ProgId and device info. No registry access happens until
        /// a property is first read.
        /// </summary>
        public clsDtmBehavior(string dtmprogid, string fdtdeviceinfo, IPACTwareSystemInformation pactware)
        {
            m_PACTwareLocalMachineRegistryCorePath = pactware.LocalMachineRegistryCorePath;
            m_PACTwareLocalMachineRegistryPath = pactware.LocalMachineRegistryPath;
            m_FdtDeviceInfo = fdtdeviceinfo;
            m_DtmProgId = dtmprogid;
        }

        /// <summary>
        /// Reads a behavior for this DTM's ProgId from the core path first. The global path is
        /// read only when the core path has no value.
        /// </summary>
        private string GetBehavior(string setting, string defvalue)
        {
            // Werte von Registry holen
            string retval = "";
            // Filled by reference from the core lookup. When it comes back true, the global
            // lookup's result, default included, replaces the core one.
            bool isempty = false;
            // erst lokal
            retval = clsRegistry.GetRegValue(Microsoft.Win32.Registry.LocalMachine, m_PACTwareLocalMachineRegistryCorePath + CREG_DTMBEHAVIOR, m_DtmProgId, setting, defvalue, ref isempty).ToString();
            // dann Global
            if (isempty) {
                retval = clsRegistry.GetRegValue(Microsoft.Win32.Registry.LocalMachine, m_PACTwareLocalMachineRegistryPath + CREG_DTMBEHAVIOR, m_DtmProgId, setting, defvalue, ref isempty).ToString();
            }
            return retval;   
        }

        // DTM-Behavior: PrivateNode
        public bool PrivatNode {
            get {
                if (m_PrivateNode == enumYesNo.NotInitialized) {
                    // Only the text "yes", in any letter case, turns the flag on. A missing, empty
                    // or misspelled value gives false. The same rule holds for the other yes/no
                    // flags below except ScanList.
                    if ((GetBehavior("PrivateNode", "no").ToLower(CultureInfo.InvariantCulture) == "yes")) {
                        m_PrivateNode = enumYesNo.Yes;
                    } else {
                        m_PrivateNode = enumYesNo.No;
                    }
                }
                return (m_PrivateNode == enumYesNo.Yes);
            }
        }

        // DTM-Behavior: UploadAfterTopologyScanAdd
        public bool UploadAfterTopologyScanAdd {
            get {
                if (m_UploadAfterTopologyScanAdd == enumYesNo.NotInitialized) {
                    // Default: false
                    if ((GetBehavior("UploadAfterTopologyScanAdd", "no").ToLower(CultureInfo.InvariantCulture) == "yes")) {
                        m_UploadAfterTopologyScanAdd = enumYesNo.Yes;
                    } else {
                        m_UploadAfterTopologyScanAdd = enumYesNo.No;
                    }
                }
                return (m_UploadAfterTopologyScanAdd == enumYesNo.Yes);
            }
        }

        // DTM-Behavior: IsGeneric
        public bool IsGeneric {
            get {
                if (m_IsGeneric == enumYesNo.NotInitialized) {
                    // Default: false
                    if ((GetBehavior("IsGeneric", "no").ToLower(CultureInfo.InvariantCulture) == "yes")) {
                        m_IsGeneric = enumYesNo.Yes;
                    } else {
                        m_IsGeneric = enumYesNo.No;
                    }
                }
                return (m_IsGeneric == enumYesNo.Yes);
            }
        }

        // DTM-Behavior: ClipboardValidateAdd
        public bool ClipboardValidateAdd {
            get {
                // Default: false
                if (m_ClipboardValidateAdd == enumYesNo.NotInitialized) {
                    if ((GetBehavior("ClipboardValidateAdd", "no").ToLower(CultureInfo.InvariantCulture) == "yes")) {
                        m_ClipboardValidateAdd = enumYesNo.Yes;
                    } else {
                        m_ClipboardValidateAdd = enumYesNo.No;
                    }
                }
                return (m_ClipboardValidateAdd == enumYesNo.Yes);
            }
        }

        // DTM-Behavior: ScanList
        public bool ScanList {
            get {
                // Default: true
                if (m_ScanList == enumYesNo.NotInitialized) {
                    // The reverse of the other flags: only "no", in any case, disables scanning,
                    // so a missing or unknown value leaves it true.
                    if ((GetBehavior("ScanList", "yes").ToLower(CultureInfo.InvariantCulture) == "no")) {
                        m_ScanList = enumYesNo.No;
                    } else {
                        m_ScanList = enumYesNo.Yes;
                    }
                }
                return (m_ScanList == enumYesNo.Yes);
            }
        }

        // DTM-Behavior: FrameCommunication
        public bool FrameCommunication {
            get {
                // Default: false
                if (m_FrameCommunication == enumYesNo.NotInitialized) {
                    // When the flag reads yes and FrameCommunicationMinVersion is non-empty, the
                    // answer depends on the device's FDT version. With no minimum given, the flag
                    // is simply Yes.
                    if ((GetBehavior("FrameCommunication", "no").ToLower(CultureInfo.InvariantCulture) == "yes")) {
                        // prüfen auf Fdt-Mindestversion
                        string mininfo = null;
                        mininfo = GetBehavior("FrameCommunicationMinVersion", "");
                        if (!String.IsNullOrEmpty(mininfo)) {
                            // dann muss eine Mindestversion angegeben sein, wenn nicht gesetzt wird, dass er, wenn er true ist, false ist.
                            m_FrameCommunication = enumYesNo.No;

                            // Versionsnummer
                            string fdtdevinfoVersion = "";
                            // Without device-info text the version stays empty, so the flag keeps
                            // the No set just above.
                            if (!string.IsNullOrEmpty(m_FdtDeviceInfo)) {
                                clsXml xml = new clsXml();
                                string xpath = "";
                                xml.XmlStream = m_FdtDeviceInfo;
                                // A BtmInfo element, when present, supplies the version. Otherwise
                                // the version is read from DtmInfo.
                                if (xml.GetFirstElement("x:FDT/x:BtmInfo", null) != null) {
                                    xpath = "x:FDT/x:BtmInfo/";
                                } else {
                                    xpath = "x:FDT/x:DtmInfo/";
                                }
                                fdtdevinfoVersion = xml.GetInformation(xpath + "fdt:VersionInformation/version", null, "");
                            }

                            if (!String.IsNullOrEmpty(fdtdevinfoVersion)) {
                                // seltsamerweise sind die einzelnen Abschnitte dreistellig aufgefüllt, daher mit 1000 multiplizieren!
                                int ffactor = 0;
                                int mfactor = 0;
                                // erst Fdt prüfen
                                for (int i = 0; i <= 3; i++) {
                                    // ist zwar blöd, aber da einzelne Teile fehlen können, wird bei Fehlern mit Exception gearbeitet und zusätzlich die Ergebnisse geprüft.
                                    try {
                                        ffactor = ffactor * 1000 + Convert.ToInt32(PWUtil5.clsStringUtil.NextString(ref fdtdevinfoVersion, "."));
                                    } catch {
                                        ffactor = -1;
                                        break;
                                    }
                                }
                                // wenn noch nachträglich irgend was ist, dann wurde nur ein Teil übergeben, dann den ganzen Faktor verwerfen
                                if (!string.IsNullOrEmpty(fdtdevinfoVersion)) {
                                    ffactor = -1;
                                }

                                // jetzt die Syntax immer wieder verwerfen (Punkte rausnehmen) und prüfen das es auch keine Fehler gab.
                                if (ffactor > 0) {
                                    // The minimum is parsed the same way, but only when the device
                                    // version parsed to a positive value. A device version of all
                                    // zeros is therefore treated like an invalid one.
                                    for (int i = 0; i <= 3; i++) {
                                        try {
                                            mfactor = mfactor * 1000 + Convert.ToInt32(PWUtil5.clsStringUtil.NextString(ref mininfo, "."));
                                        } catch {
                                            mfactor = -1;
                                            break;
                                        }
                                    }
                                    // wenn noch nachträglich irgend was ist, dann wurde nur ein Teil übergeben, dann den ganzen Faktor verwerfen
                                    if (!string.IsNullOrEmpty(mininfo)) {
                                        mfactor = -1;
                                    }
                                    if (mfactor > 0 && ffactor >= mfactor) {
                                        m_FrameCommunication = enumYesNo.Yes;
                                    }
                                }
                            }
                        } else {
                            m_FrameCommunication = enumYesNo.Yes;
                        }
                    } else {
                        m_FrameCommunication = enumYesNo.No;
                    }
                }
                return (m_FrameCommunication == enumYesNo.Yes);
            }
        }

        // DTM-Behavior: ChannelInitialVisible
        public enumYesNoDynamic ChannelInitialVisible {
            get {
                enumYesNoDynamic retval = enumYesNoDynamic.Yes;
                if (m_ChannelInitialVisible == enumYesNoDynamicInt.NotInitialized) {
                    // The registry text is mapped into the cache once. "yes", "dynamic" and empty
                    // text each get their own state, and any other text becomes No.
                    switch (GetBehavior("ChannelInitialVisible", "").ToLower(CultureInfo.InvariantCulture)) {
                        case "yes":
                            m_ChannelInitialVisible = enumYesNoDynamicInt.Yes;
                            break;
                        case "dynamic":
                            m_ChannelInitialVisible = enumYesNoDynamicInt.Dynamic;
                            break;
                        case "":
                            m_ChannelInitialVisible = enumYesNoDynamicInt.NotSet;
                            break;
                        default:
                            m_ChannelInitialVisible = enumYesNoDynamicInt.No;
                            break;
                    }
                }
                // Translates the cached state to the public enum on every read. NotInitialized
                // cannot reach this point, so the default branch covers only No.
                switch (m_ChannelInitialVisible) {
                    case enumYesNoDynamicInt.Dynamic:
                        retval = enumYesNoDynamic.Dynamic;
                        break;
                    case enumYesNoDynamicInt.Yes:
                        retval = enumYesNoDynamic.Yes;
                        break;
                    case enumYesNoDynamicInt.NotSet:
                        retval = enumYesNoDynamic.NotSet;
                        break;
                    default:
                        retval = enumYesNoDynamic.No;
                        break;
                }
                return retval;
            }
        }

        // DTM-Behavior: SupportedScanProtocols
        private ReadOnlyCollection<PACTwareProtocol> m_SupportedScanProtocols;
        /// <summary>
        /// A separate flag is needed because the cached collection stays null for an empty setting
        /// or a list without entries, so null cannot mark the value as unread.
        /// </summary>
        private bool m_SupportedScanProtocolsInitialized = false;
        public ReadOnlyCollection<PACTwareProtocol> SupportedScanProtocols {
            get {
                if (!m_SupportedScanProtocolsInitialized) {
                    // Set before reading so the registry is consulted only once, even when the
                    // result stays null.
                    m_SupportedScanProtocolsInitialized = true;
                    String supscanprot = GetBehavior("SupportedTopologyScanProtocols", "").ToLower(CultureInfo.InvariantCulture);
                    if (supscanprot != "") {
                        // The keyword onlyfirst, in any case, gives an empty collection, which is
                        // distinct from the null returned when nothing is set.
                        if (supscanprot == "onlyfirst") {
                            m_SupportedScanProtocols = new ReadOnlyCollection<PACTwareProtocol>(new List<PACTwareProtocol>());
                        } else {
                            List<PACTwareProtocol> scanprotlist = new List<PACTwareProtocol>();
                            // The setting is split on semicolons and empty entries are skipped.
                            // Each remaining entry becomes a protocol whose id and name are both
                            // the lowercased entry. For example, "HART;;Profibus" gives hart and
                            // profibus.
                            foreach (string s in supscanprot.Split(';')) {
                                if (s != "") {
                                    scanprotlist.Add(new PACTwareProtocol(s, s));
                                }
                            }
                            // A value made only of semicolons leaves the property null, the same
                            // as an unset value.
                            if (scanprotlist.Count != 0) {
                                m_SupportedScanProtocols = scanprotlist.AsReadOnly();
                            }
                        }
                    }
                }
                return m_SupportedScanProtocols;
            }
        }

    }
}
