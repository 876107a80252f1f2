// Stand-in for the FDT 3 data types library: communication channels and scan data (Fdt.Communication, Fdt.Datatypes).
using System;

namespace Fdt.Communication
{
    using Fdt.Datatypes;

    public class CommunicationError { }

    public enum ScanMode
    {
        ScanAllSlaves,
    }

    public class ScanRequest
    {
        public ScanRequest(Guid protocolId, ScanMode mode)
        {
            ProtocolId = protocolId;
            Mode = mode;
        }

        public Guid ProtocolId { get; private set; }
        public ScanMode Mode { get; private set; }
    }

    public interface IScanning
    {
        IAsyncResult BeginScanRequest(ScanRequest request, ProgressCallback progressCallback, AsyncCallback callback, object asyncState);
        FdtList<DeviceScanInfo> EndScanRequest(IAsyncResult asyncResult);
        void CancelScanRequest(IAsyncResult asyncResult);
    }

    public interface ICommunicationChannel
    {
        IScanning Scanning { get; }
    }

    public enum SetDeviceAddressMethod
    {
        SetByDeviceInfo,
    }

    public class DeviceAddressInfo { }
}

namespace Fdt.Datatypes
{
    using Fdt.Dtm.Network;

    public class DeviceScanValue
    {
        /// <summary>
        /// With private setters and no constructor, both values stay null in this stub, whereas the
        /// library's scan value is built carrying its name and value.
        /// </summary>
        public string ProtocolSpecificName { get; private set; }
        public string Value { get; private set; }
    }

    public class DeviceScanInfo
    {
        public DeviceAddress Address { get; set; }
        public DeviceScanValue DeviceTypeId { get; set; }
        public DeviceScanValue ManufacturerId { get; set; }
        public DeviceScanValue SerialNumber { get; set; }
        public DeviceScanValue HardwareRevision { get; set; }
        public DeviceScanValue SoftwareRevision { get; set; }
        public FdtList<DeviceScanValue> ProtocolSpecificProperties { get; set; } = new FdtList<DeviceScanValue>();
        public FdtList<DeviceScanValue> DeviceSpecificProperties { get; set; } = new FdtList<DeviceScanValue>();
    }
}
