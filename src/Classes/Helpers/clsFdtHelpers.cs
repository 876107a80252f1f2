/*
 * Converts between data-contract objects and XML text, and between the host's
 * PACTwareEnumUserinterfaceType values and FDT application ids. Deserialize and Serialize are
 * independent: they share no state and need no call order. GetFdtUserinterfaceType maps the host
 * enum to Fdt.ApplicationId. The two GetUserInterfaceType overloads map back from an ApplicationId
 * or from an application-id string. The enum mappings pair the same 15 values in both directions,
 * so for those values a round trip returns the starting value. Unmapped or null input falls back
 * to a default rather than throwing.
 */
using System;
using System.Text;
using System.IO;
using System.Runtime.Serialization;
using System.Xml;
using System.Globalization;
using Fdt;
using ApplicationId = Fdt.ApplicationId;

using PWID.Enumerations;
using PWUtil5;

namespace PWDO_FDT.Classes.Helpers
{
    static class clsFdtHelpers
    {
        /// <summary>
        /// Reads one object of type T from an XML string with DataContractSerializer. Any exception
        /// thrown by ReadObject is swallowed, so malformed XML or a contract mismatch yields null
        /// instead of an error, and callers must test the result for null.
        /// </summary>
        public static T Deserialize<T>(string xml) where T : class
        {
            // T is constrained to class, so this default is null and stays the result whenever
            // ReadObject fails.
            T toReturn = default(T);

            Type type = typeof(T);
            using (StringReader sreader = new StringReader(xml))
            using (XmlReader xmlReader = XmlReader.Create(sreader))
            {
                DataContractSerializer serializer = new DataContractSerializer(type);
                try
                {
                    // The cast checks that the deserialized root really is a T; a mismatch throws
                    // inside the try and also ends as null.
                    toReturn = (T)serializer.ReadObject(xmlReader);
                }
                catch (Exception)
                {
                }
            }
            return toReturn;
        }

        /// <summary>
        /// Writes obj to XML text with DataContractSerializer and returns the string; a null obj
        /// throws at GetType before anything is written.
        /// </summary>
        public static string Serialize(object obj)
        {
            StringBuilder sb = new StringBuilder();
            // Uses the runtime type of obj, not the declared type, so a derived object is written
            // under its own data contract.
            DataContractSerializer serializer = new DataContractSerializer(obj.GetType());
            using (StringWriter swriter = new StringWriter(sb, CultureInfo.InvariantCulture))
            using (XmlWriter xmlWriter = XmlWriter.Create(swriter))
            {
                if (xmlWriter != null) serializer.WriteObject(xmlWriter, obj);
            }
            // The string is read only after both writers are disposed, because disposing the
            // XmlWriter flushes its buffered output into sb; reading earlier can return incomplete
            // XML.
            return sb.ToString();
        }
        /// <summary>
        ///  conversion to simulate FDT1
        /// </summary>
        /// <param name="pwtyp"></param>
        /// <returns></returns>
        public static ApplicationId? GetFdtUserinterfaceType(PACTwareEnumUserinterfaceType pwtyp)
        {
            // Stays null for any host value not listed below, so callers get no application id for
            // those values rather than a guessed one.
            ApplicationId? applid = null;
            switch (pwtyp)
            {
                case PACTwareEnumUserinterfaceType.EnumUiAdjustment:
                    applid = ApplicationId.SetValue;
                    break;
                case PACTwareEnumUserinterfaceType.EnumUiAssetmanagement:
                    applid = ApplicationId.AssetManagement;
                    break;
                case PACTwareEnumUserinterfaceType.EnumUiAuditTrail:
                    applid = ApplicationId.AuditTrail;
                    break;
                case PACTwareEnumUserinterfaceType.EnumUiBasepar:
                    applid = ApplicationId.Calibration;
                    break;
                case PACTwareEnumUserinterfaceType.EnumUiExpertModecommissioning:
                    applid = ApplicationId.Configuration;
                    break;
                case PACTwareEnumUserinterfaceType.EnumUiExpertModediagnostic:
                    applid = ApplicationId.Diagnosis;
                    break;
                case PACTwareEnumUserinterfaceType.EnumUiExpertModeforcer:
                    applid = ApplicationId.Force;
                    break;
                case PACTwareEnumUserinterfaceType.EnumUiIdentification:
                    applid = ApplicationId.Identify;
                    break;
                case PACTwareEnumUserinterfaceType.EnumUiMainOperationView:
                    applid = ApplicationId.MainOperation;
                    break;
                case PACTwareEnumUserinterfaceType.EnumUiBackbone:
                    applid = ApplicationId.NetworkManagement;
                    break;
                case PACTwareEnumUserinterfaceType.EnumUiUplDownlSimpl:
                    applid = ApplicationId.Observe;
                    break;
                case PACTwareEnumUserinterfaceType.EnumUiBasicvComparison:
                    applid = ApplicationId.OfflineCompare;
                    break;
                case PACTwareEnumUserinterfaceType.EnumUiAutogeneratorn:
                    applid = ApplicationId.OfflineParameterize;
                    break;
                case PACTwareEnumUserinterfaceType.EnumUiOnlineComparison:
                    applid = ApplicationId.OnlineCompare;
                    break;
                case PACTwareEnumUserinterfaceType.EnumUiOnlineOnlyUpDownload:
                    applid = ApplicationId.OnlineParameterize;
                    break;
            }
            // Example: EnumUiBasepar returns ApplicationId.Calibration, and
            // GetUserInterfaceType(Calibration) returns EnumUiBasepar again.
            return applid;
        }
        /// <summary>
        /// conversion to PACTWare interface
        /// </summary>
        /// <param name="appid"></param>
        /// <returns></returns>
        public static PACTwareEnumUserinterfaceType GetUserInterfaceType(ApplicationId? appid)
        {
            // Default for a null id and for any id not listed. It equals the mapping of
            // OfflineParameterize, so from the result alone a caller cannot tell those cases
            // apart.
            PACTwareEnumUserinterfaceType enumVal = PACTwareEnumUserinterfaceType.EnumUiAutogeneratorn;
            if (appid != null)
            {
                // The null check above makes this cast to the non-nullable enum succeed.
                switch ((ApplicationId)appid)
                {
                    case ApplicationId.SetValue:
                        enumVal = PACTwareEnumUserinterfaceType.EnumUiAdjustment;
                        break;
                    case ApplicationId.AssetManagement:
                        enumVal = PACTwareEnumUserinterfaceType.EnumUiAssetmanagement;
                        break;
                    case ApplicationId.AuditTrail:
                        enumVal = PACTwareEnumUserinterfaceType.EnumUiAuditTrail;
                        break;
                    case ApplicationId.Calibration:
                        enumVal = PACTwareEnumUserinterfaceType.EnumUiBasepar;
                        break;
                    case ApplicationId.Configuration:
                        enumVal = PACTwareEnumUserinterfaceType.EnumUiExpertModecommissioning;
                        break;
                    case ApplicationId.Diagnosis:
                        enumVal = PACTwareEnumUserinterfaceType.EnumUiExpertModediagnostic;
                        break;
                    case ApplicationId.Force:
                        enumVal = PACTwareEnumUserinterfaceType.EnumUiExpertModeforcer;
                        break;
                    case ApplicationId.Identify:
                        enumVal = PACTwareEnumUserinterfaceType.EnumUiIdentification;
                        break;
                    case ApplicationId.MainOperation:
                        enumVal = PACTwareEnumUserinterfaceType.EnumUiMainOperationView;
                        break;
                    case ApplicationId.NetworkManagement:
                        enumVal = PACTwareEnumUserinterfaceType.EnumUiBackbone;
                        break;
                    case ApplicationId.Observe:
                        enumVal = PACTwareEnumUserinterfaceType.EnumUiUplDownlSimpl;
                        break;
                    case ApplicationId.OfflineCompare:
                        enumVal = PACTwareEnumUserinterfaceType.EnumUiBasicvComparison;
                        break;
                    case ApplicationId.OfflineParameterize:
                        enumVal = PACTwareEnumUserinterfaceType.EnumUiAutogeneratorn;
                        break;
                    case ApplicationId.OnlineCompare:
                        enumVal = PACTwareEnumUserinterfaceType.EnumUiOnlineComparison;
                        break;
                    case ApplicationId.OnlineParameterize:
                        enumVal = PACTwareEnumUserinterfaceType.EnumUiOnlineOnlyUpDownload;
                        break;
                }
            }
            return enumVal;
        }

        /// <summary>
        /// Maps an application-id string to the host enum. Each id is accepted with or without the
        /// "fdt" prefix, and the match is exact and case-sensitive.
        /// </summary>
        public static PACTwareEnumUserinterfaceType GetUserInterfaceType(string appid)
        {
            PACTwareEnumUserinterfaceType enumVal = PACTwareEnumUserinterfaceType.EnumUiAutogeneratorn;
            // A null appid matches no case and, like an unknown string, keeps the default.
            // Example: "fdtDiagnosis" and "Diagnosis" give EnumUiExpertModediagnostic, but
            // "diagnosis" gives EnumUiAutogeneratorn.
            switch (appid)
            {
                // The set-value id is spelled "AdjustSetValue" here, not the enum member name
                // SetValue.
                case "fdtAdjustSetValue":
                case "AdjustSetValue":
                    enumVal = PACTwareEnumUserinterfaceType.EnumUiAdjustment;
                    break;
                case "fdtAssetManagement":
                case "AssetManagement":
                    enumVal = PACTwareEnumUserinterfaceType.EnumUiAssetmanagement;
                    break;
                case "fdtAuditTrail":
                case "AuditTrail":
                    enumVal = PACTwareEnumUserinterfaceType.EnumUiAuditTrail;
                    break;
                case "fdtCalibration":
                case "Calibration":
                    enumVal = PACTwareEnumUserinterfaceType.EnumUiBasepar;
                    break;
                case "fdtConfiguration":
                case "Configuration":
                    enumVal = PACTwareEnumUserinterfaceType.EnumUiExpertModecommissioning;
                    break;
                case "fdtDiagnosis":
                case "Diagnosis":
                    enumVal = PACTwareEnumUserinterfaceType.EnumUiExpertModediagnostic;
                    break;
                case "fdtForce":
                case "Force":
                    enumVal = PACTwareEnumUserinterfaceType.EnumUiExpertModeforcer;
                    break;
                case "fdtIdentify":
                case "Identify":
                    enumVal = PACTwareEnumUserinterfaceType.EnumUiIdentification;
                    break;
                case "fdtMainOperation":
                case "MainOperation":
                    enumVal = PACTwareEnumUserinterfaceType.EnumUiMainOperationView;
                    break;
                case "fdtNetworkManagement":
                case "NetworkManagement":
                    enumVal = PACTwareEnumUserinterfaceType.EnumUiBackbone;
                    break;
                case "fdtObserve":
                case "Observe":
                    enumVal = PACTwareEnumUserinterfaceType.EnumUiUplDownlSimpl;
                    break;
                case "fdtOfflineCompare":
                case "OfflineCompare":
                    enumVal = PACTwareEnumUserinterfaceType.EnumUiBasicvComparison;
                    break;
                case "fdtOfflineParameterize":
                case "OfflineParameterize":
                    enumVal = PACTwareEnumUserinterfaceType.EnumUiAutogeneratorn;
                    break;
                case "fdtOnlineCompare":
                case "OnlineCompare":
                    enumVal = PACTwareEnumUserinterfaceType.EnumUiOnlineComparison;
                    break;
                case "fdtOnlineParameterize":
                case "OnlineParameterize":
                    enumVal = PACTwareEnumUserinterfaceType.EnumUiOnlineOnlyUpDownload;
                    break;

            }
            return enumVal;
        }
    }
}
