// Stand-in for the FDT 3 data types library: DTM interface, states, data access and network data (Fdt.Dtm, Fdt.Dtm.DataAccess, Fdt.Dtm.Network, Fdt.Interfaces).
using System;
using System.Collections.Generic;

namespace Fdt.Dtm
{
    using Fdt.Interfaces;
    using Fdt.Interfaces.Channels;

    /// <summary>
    /// Declares only channels and online operations in this stub, whereas the FDT 3 DTM interface
    /// has further members.
    /// </summary>
    public interface IDtm
    {
        IChannelCollection Channels { get; }
        IOnlineOperations OnlineOperations { get; }
    }

    public enum OnlineState
    {
        NotConnectedStandby,
        Connecting,
        ConnectedCheckingDevice,
        ConnectedOnline,
        Disconnecting,
        NotConnectedDisturbed,
        NotConnectedInactive,
    }

    public class DeviceIdentInfo
    {
        public Guid ProtocolId { get; set; }
    }
}

namespace Fdt.Dtm.DataAccess
{
    public enum DataSource
    {
        InstanceDataSet,
        InstanceDatasetLocked,
        Device,
        DeviceLocked,
        Both,
        BothLocked,
    }

    public enum ParametersSummaryState
    {
        Okay,
        Modified,
        Invalid,
        Uncertain,
    }

    public enum ModificationInDtm
    {
        No,
        Yes,
        DownloadToDevice,
        UploadedModifiedFromDevice,
    }

    public enum ModificationInDevice
    {
        No,
        Yes,
    }
}

namespace Fdt.Dtm.Network
{
    public class BusAddress
    {
        public BusAddress(string busAddressString, string busInformationXml)
        {
            BusAddressString = busAddressString;
            BusInformationXml = busInformationXml;
        }

        public string BusAddressString { get; private set; }
        public string BusInformationXml { get; private set; }
    }

    public class DeviceAddress
    {
        /// <summary>
        /// Address has no public setter or constructor here, so it always reads null in this stub,
        /// whereas the library's device address carries its address.
        /// </summary>
        public string Address { get; private set; }
    }

    public class AddressInfo
    {
        public Guid ProtocolId { get; private set; }
        public FdtList<DeviceAddress> DeviceAddresses { get; private set; }
    }
}

namespace Fdt.Interfaces
{
    /// <summary>
    /// Declares no members in this stub, whereas the library's online operations interface has
    /// members of its own.
    /// </summary>
    public interface IOnlineOperations { }
}

namespace Fdt.Interfaces.Channels
{
    using Fdt.Communication;

    public interface IChannelCollection
    {
        IDictionary<string, ICommunicationChannel> CommunicationChannels { get; }
    }
}
