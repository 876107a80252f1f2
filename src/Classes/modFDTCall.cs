using System;
using PWUtil5;
using PWID.Interfaces;
using Jigfdt.Fdt100;

namespace PWDO_FDT.Classes
{
    /// <summary>
    /// Thin wrappers around FDT interface calls. Each one traces entry and exit, turns exceptions
    /// into a neutral return value, and records the message in a shared static field.
    /// </summary>
    public class modFdtCall
    {
        #region Attributer
        /// <summary>
        /// One field shared by all calls and threads. It is cleared after each successful call, so
        /// it reflects only the most recent wrapper call.
        /// </summary>
        private static string m_LastError = "";
        #endregion
        #region CancelAction - IFdtChannelScan

        /// <summary>
        /// Stopt unbedingt und sofort die Aktion mit der &lt;invokeid&gt;. Das kann auch bedeuten,
        /// dass der zugrundeliegende Kommunikationskanal geschlossen oder die Verbindung
        /// hart unterbrochen wird.
        /// 
        /// HINWEIS: Diese Methode muss auch für ganz gewöhliche Kommunikationskanäle implementiert
        /// werden. Auch bei diesen Kommunikationskanälen muss es möglich sein, den
        /// zugrundeliegenden Hardwarekanal zu schließen oder die Verbindung unterbrechen.
        /// </summary>
        /// <param name="node">Descriptor vom aufrufenden Aufrufer</param>
        /// <param name="channel">interface-Pointer</param>
        /// <param name="invokeid">Identifikation des ausgelösten Start-Befehl</param>
        /// <returns>Informiert über erfolgreichen Stopp des Prozesses</returns>
        public static bool CancelAction(IPACTwareProjectNode node, object channel, string invokeid)
        {
            bool retval = false;
            PWDebug.TraceFdtIn("IFdtChannelScan->CancelAction",node);

            try
            {
                // The untyped channel must implement IFdtChannelScan; if it does not, the invalid
                // cast is caught and reported as false.
                retval = ((Jigfdt.Fdt100.IFdtChannelScan)channel).CancelAction(invokeid);
                m_LastError = "";
            }
            catch (Exception ex)
            {
                m_LastError = "Error in IFdtChannelScan->CancelAction(" + ex.Message + ")";
                PWDebug.ShowData(null, node, 1, m_LastError);
                retval = false;
            }
            PWDebug.TraceFdtOut("IFdtChannelScan->CancelAction RETURN: " + retval.ToString(), node);
            return retval;
        }
        #endregion
        
        #region ScanRequest - IFdtChannelScan

        /// <summary>
        /// Regt eine neue Ghost-Prüfung an
        /// </summary>
        /// <param name="channel">Channel-Referenz</param>
        /// <param name="invokeid">Aufruf-ID</param>
        /// <param name="request">XML-String mit dem Request (SCANREQUEST)</param>
        /// <returns>Erfolgsstatus des Aufrufes</returns>
        public static bool ScanRequest(IPACTwareProjectNode node, object channel, string invokeid, string request)
        {
            bool retval = false;
            PWDebug.TraceFdtIn("IFdtChannelScan->ScanRequest", node);
            PWDebug.ShowData(0, "ScanRequest: " + invokeid + " <" + request + ">");

            try
            {
                // The untyped channel must implement IFdtChannelScan. A failed cast ends up as
                // false with the error recorded.
                retval = ((Jigfdt.Fdt100.IFdtChannelScan)channel).ScanRequest(invokeid, request);
                m_LastError = "";
            }
            catch (Exception ex)
            {
                m_LastError = "Error in IFdtChannelScan->ScanRequest(" + ex.Message + ")";
                PWDebug.ShowData(null, node, 1, m_LastError);
                retval = false;
            }
            PWDebug.TraceFdtOut("IFdtChannelScan->ScanRequest RETURN: " + retval.ToString(), node);
            return retval;
        }
        #endregion
        
        #region ScanHardwareRequest - IDtmHardwareIdentification

        /// <summary>
        /// Regt eine neue Ghost-Prüfung an
        /// </summary>
        /// <param name="dtm">DTM-Referenz</param>
        /// <param name="invokeid">Aufruf-ID</param>
        /// <param name="request">XML-String mit dem Request (SCANREQUEST)</param>
        /// <returns>Erfolgsstatus des Aufrufes</returns>
        public static bool ScanHardwareRequest(IPACTwareProjectNode node, object dtm, string invokeid, string request)
        {
            bool retval = false;
            PWDebug.TraceFdtIn("IDtmHardwareIdentification->ScanHardwareRequest", node);
            PWDebug.ShowData(0, "ScanRequest: " + invokeid + " <" + request + ">");

            try
            {
                // The untyped dtm must implement IDtmHardwareIdentification, otherwise the call
                // returns false.
                retval = ((Jigfdt.Fdt100.IDtmHardwareIdentification)dtm).ScanHardwareRequest(invokeid, request);
                m_LastError = "";
            }
            catch (Exception ex)
            {
                m_LastError = "Error in IDtmHardwareIdentification->ScanHardwareRequest(" + ex.Message + ")";
                PWDebug.ShowData(null, node, 1, m_LastError);
                retval = false;
            }
            PWDebug.TraceFdtOut("IDtmHardwareIdentification->ScanHardwareRequest RETURN: " + retval.ToString(), node);
            return retval;
        }
        #endregion
        #region CancelAction - IFdtDeviceScan

        /// <summary>
        /// Stopt unbedingt und sofort die Aktion mit der &lt;invokeid&gt;. Das kann auch bedeuten,
        /// dass der zugrundeliegende Kommunikationskanal geschlossen oder die Verbindung
        /// hart unterbrochen wird.
        /// 
        /// HINWEIS: Diese Methode muss auch für ganz gewöhliche Kommunikationskanäle implementiert
        /// werden. Auch bei diesen Kommunikationskanälen muss es möglich sein, den
        /// zugrundeliegenden Hardwarekanal zu schließen oder die Verbindung unterbrechen.
        /// </summary>
        /// <param name="hardident">interface-Pointer</param>
        /// <param name="invokeid">Identifikation des ausgelösten Start-Befehl</param>
        /// <returns>Informiert über erfolgreichen Stopp des Prozesses</returns>
        public static bool CancelAction(IPACTwareProjectNode node, IDtmHardwareIdentification hardident, string invokeid)
        {
            bool retval = false;
            PWDebug.TraceFdtIn("IDtmHardwareIdentification->CancelAction", node);

            try
            {
                retval = hardident.CancelAction(invokeid);
                m_LastError = "";
            }
            catch (Exception ex)
            {
                m_LastError = "Error in IDtmHardwareIdentification->CancelAction(" + ex.Message + ")";
                PWDebug.ShowData(null, node, 1, m_LastError);
                retval = false;
            }
            PWDebug.TraceFdtOut("IDtmHardwareIdentification->CancelAction RETURN: " + retval.ToString(), node);
            return retval;
        }
        #endregion
        #region GetChannels - IDtmChannel

        /// <summary>
        /// Gibt Array mit allen Kommunikationskanälen (Channels) des Gerätes (Device) zurück.
        /// </summary>
        /// <param name="ch">IDtmChannel des aufrufenden Devices DTMS</param>
        /// <returns>IFdtChannelCollection mit der Liste der Kommunikationskanäle</returns>
        public static IFdtChannelCollection GetChannels(IPACTwareProjectNode node, IDtmChannel ch)
        {
            IFdtChannelCollection col = null;

            PWDebug.TraceFdtIn("IDtmChannel->GetChannels", node);

            try
            {
                col = ch.GetChannels();
                m_LastError = "";
            }
            catch (Exception ex)
            {
                m_LastError = "Error in IDtmChannel->GetChannels(" + ex.Message + ")";
                PWDebug.ShowData(null, node, 1, m_LastError);
                // Callers must handle null, both on an exception and when the DTM itself returns
                // null.
                col = null;
            }
            if (col != null) 
            {
                PWDebug.TraceFdtOut("IDtmChannel->GetChannels RETURN: " + col.ToString(), node);
            }
            else
            {
                PWDebug.TraceFdtOut("IDtmChannel->GetChannels RETURN: NULL", node);
            }
            
            return col;
        }

        /// <summary>
        /// Gibt den Kommunikationskanal mit dem (1-basierten) Index aus der Kanalliste zurück.
        /// </summary>
        public static IFdtChannel Item(IPACTwareProjectNode node, IFdtChannelCollection col, int index)
        {
            IFdtChannel retval = null;
            PWDebug.TraceFdtIn("IFdtChannelCollection->Item", node);
            try
            {
                retval = col.Item(index);
                m_LastError = "";
            }
            catch (Exception ex)
            {
                m_LastError = "Error in IFdtChannelCollection->Item(" + ex.Message + ")";
                PWDebug.ShowData(null, node, 1, m_LastError);
                retval = null;
            }
            PWDebug.TraceFdtOut("IFdtChannelCollection->Item RETURN: " + (retval == null ? "NULL" : retval.ToString()), node);
            return retval;
        }

        public static string GetChannelPath(IPACTwareProjectNode node, IFdtChannel chobj)
        {
            string retval = "";
            PWDebug.TraceFdtIn("IFdtChannel->GetChannelPath", node);
            try
            {
                retval = chobj.GetChannelPath();
                m_LastError = "";
            }
            catch (Exception ex)
            {
                m_LastError = "Error in IFdtChannel->GetChannelPath(" + ex.Message + ")";
                PWDebug.ShowData(null, node, 1, m_LastError);
                // Unlike the other string wrappers, a failure here returns null, not an empty
                // string. Callers must check for null.
                retval = null;
            }
            PWDebug.TraceFdtOut("IFdtChannel->GetChannelPath RETURN: " + (retval ?? "NULL"), node);
            return(retval);
        }
        #endregion

        # region Walk Over der Sub Busse
        /// <summary>
        /// Aufruf einer Topologieprüfung im Bereich der direkt unter dem Kanal hängenden Level-1-Devices und deren Subtopologie (alle Level).
        /// Hinweis: Nach dem scanRequest der CommChannelinfo.TopologyChanged Event auslösen !!
        /// Nur bei FDT1.2
        /// </summary>
        /// <param name="invokeid">ID dieses Topology Scan für die weitere Kommunikaion zwischen PACT und DTM</param>
        /// <param name="node">aufrufendes Device</param>
        /// <param name="topology">Interface zur Subtopologie</param>
        /// <returns></returns>
        public static bool ScanRequest(IPACTwareProjectNode node, IFdtChannelSubTopology topology, string invokeid)
        {
            bool retval = false;
            PWDebug.TraceFdtIn("IFdtChannelSubTopology->ScanRequest", node);
            try
            {
                retval = topology.ScanRequest(invokeid);
                m_LastError = "";
            }
            catch (Exception ex)
            {
                m_LastError = "Error in IFdtChannelSubTopology->ScanRequest(" + ex.Message + ")";
                PWDebug.ShowData(null, node, 1, m_LastError);
                retval = false;
            }
            PWDebug.TraceFdtOut("IFdtChannelSubTopology->ScanRequest RETURN: " + retval.ToString(), node);
            return retval;
        }

        /// <summary>
        /// Bei der Inbetriebnahme kann es nötig sein die Adressen der am Kanal hängenden 
        /// Level-1-Devices anzupassen.
        /// Nur bei FDT1.2 !!
        /// </summary>
        /// <param name="node"></param>
        /// <param name="topology"></param>
        /// <param name="devicelist"></param>
        /// <returns></returns>
        public static string SetChildrenAddresses(IPACTwareProjectNode node, IFdtChannelSubTopology2 topology, string devicelist)
        {
            string retval = "";
            PWDebug.TraceFdtIn("IFdtChannelSubTopology2->SetChildrenAddressesDEVICELIST: " + devicelist, node);

            try
            {
                // The DTM interface method is spelled SetChildrenAdresses; the wrapper name
                // differs from it.
                retval = topology.SetChildrenAdresses(devicelist);
                m_LastError = "";
                // A null answer is turned into an empty string so the trace line and callers never
                // meet null.
                if (retval == null)
                {
                    retval = "";
                }
            }
            catch (Exception ex)
            {
                m_LastError = "Error in IFdtChannelSubTopology2->SetChildrenAddresses(" + ex.Message + ")";
                PWDebug.ShowData(null, node, 1, m_LastError);
                retval = "";
            }

            PWDebug.TraceFdtOut("IFdtChannelSubTopology2->SetChildrenAddresses RETURN: " + retval.ToString(), node);
            return retval;
        }
        #endregion
        #region GetParameters / SetParameters - IDtmParameter

        /// <summary>
        /// Fordet vom DTM eine Parameterliste (XML) an
        /// </summary>
        /// <param name="node">Descriptor vom Aufrufer</param>
        /// <param name="pars">Parameter ParameterConnections</param>
        /// <param name="parameterpath">gewünschte Parameter - wenn Parameterpath="" alle Parameter</param>
        /// <returns></returns>
        public static string GetParameters(IPACTwareProjectNode node, IDtmParameter pars, string parameterpath)
        {
            string retval = "";
            PWDebug.TraceFdtIn("IDtmParameter->GetParameters", node);

            try
            {
                retval = pars.GetParameters(parameterpath) ?? "";
                m_LastError = "";
            }
            catch (Exception ex)
            {
                m_LastError = "Error in IDtmParameter->GetParameters(" + ex.Message + ")";
                PWDebug.ShowData(null, node, 1, m_LastError);
                // An empty string means either failure or no parameters. Only m_LastError tells
                // them apart.
                retval = "";
            }
            PWDebug.TraceFdtOut("IDtmParameter->GetParameters RETURN: " + retval.ToString(), node);
            return retval;
        }

        /// <summary>
        /// Sendet eine Parameterliste (XML) vom PC an das DTMDevice
        /// </summary>
        /// <param name="node">Descriptor vom Aufrufer</param>
        /// <param name="pars">Parameter ParameterConnections</param>
        /// <returns></returns>
        public static bool SetParameters(IPACTwareProjectNode node, IDtmParameter pars, string parameterpath, string xmldoc)
        {
            bool retval = false;
            PWDebug.TraceFdtIn("IDtmParameter->SetParameters", node);

            try
            {
                retval = pars.SetParameters(parameterpath, xmldoc);
                m_LastError = "";
            }
            catch (Exception ex)
            {
                m_LastError = "Error in IDtmParameter->SetParameters(" + ex.Message + ")";
                PWDebug.ShowData(null, node, 1, m_LastError);
                retval = false;
            }
            PWDebug.TraceFdtOut("IDtmParameter->SetParameters RETURN: " + retval.ToString(), node);
            return retval;
        }
        #endregion
    }
}
