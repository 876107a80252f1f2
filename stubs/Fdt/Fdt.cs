// Stand-in for the FDT 3 data types library: base data types (Fdt namespace).
using System;
using System.Collections.Generic;

namespace Fdt
{
    public class FdtList<T> : List<T> { }

    public enum ApplicationId
    {
        AssetManagement,
        AuditTrail,
        Calibration,
        Configuration,
        DeviceConfiguration,
        Diagnosis,
        Factory,
        Force,
        Hosting,
        Identify,
        MainOperation,
        NetworkManagement,
        Observe,
        OfflineCompare,
        OfflineParameterize,
        OnlineCompare,
        OnlineParameterize,
        ParameterConfiguration,
        SetValue,
    }

    public class ProgressInfo
    {
        /// <summary>
        /// Neither value can be set in this stub, so progress always reads 0 percent with a null
        /// message, whereas the library's progress info carries the reported values.
        /// </summary>
        public int PercentComplete { get; private set; }
        public string Message { get; private set; }
    }

    public delegate void ProgressCallback(ProgressInfo progressInfo, object asyncState);

    public class BusCategory
    {
        public Guid ProtocolId { get; private set; }
    }

    public class SimpleIdentAttribute
    {
        public SimpleIdentAttribute(string protocolSpecificName, string value)
        {
            ProtocolSpecificName = protocolSpecificName;
            Value = value;
        }

        public string ProtocolSpecificName { get; private set; }
        public string Value { get; private set; }
    }

    public interface ICustomIdentAttributes { }

    public interface IGeneralDeviceIdentificationInfo
    {
        SimpleIdentAttribute ProtocolID { get; set; }
        SimpleIdentAttribute IdAddress { get; set; }
        SimpleIdentAttribute IdBusProtocoll { get; set; }
        SimpleIdentAttribute IdBusProtocolVersion { get; set; }
        SimpleIdentAttribute IdManufacturer { get; set; }
        SimpleIdentAttribute IdType { get; set; }
        SimpleIdentAttribute IdSoftwareRevision { get; set; }
        SimpleIdentAttribute IdDeviceTag { get; set; }
        SimpleIdentAttribute IdHardwareRevision { get; set; }
        SimpleIdentAttribute IdSerialNumber { get; set; }
        SimpleIdentAttribute IdSupportLevel { get; set; }
        ICustomIdentAttributes IdValues { get; set; }
    }
}
