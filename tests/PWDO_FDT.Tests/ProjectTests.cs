/*
 * Checks how project nodes are placed and managed. The tests add a device under a communication
 * DTM's channel and read each channel's initial visibility from registry settings. They also
 * refuse a device that has no fitting channel, remove a node from both the project and the frame
 * database, and exchange a device for another catalogue entry in place. Flatten walks the
 * persistent data tree so that the removal check covers items at every depth.
 */
using System;
using System.Linq;
using PWDO_FDT.Classes;
using PWDO_FDT.Classes.Helpers;
using PWID.Enumerations;
using PWID.Interfaces;
using PWUtil5;
using Xunit;

namespace PWDO_FDT.Tests
{
    public class ProjectTests
    {
        [Fact]
        public void DeviceGoesUnderTheCommunicationDtmsChannel()
        {
            using (var frame = new TestFrame())
            {
                IPACTwareProjectNode device = frame.AddDevice();
                IPACTwareProjectNode channel = device.Parents.Single();
                Assert.Equal(PACTwareEnumProjectNodeTyp.Channel, channel.NodeTyp);
                Assert.Equal("Channel 1", channel.Caption);
                Assert.Equal("StandIn Pressure Transmitter", device.Caption);
                Assert.Equal("1", device.Address);
                Assert.Contains(device, channel.Children);
                // Adding a node records a last-add date for its catalogue entry, looked up by DTM
                // id and name.
                Assert.NotNull(clsCatalogueNodeLastAccess.GetLastCatalogueNodeAddDate((clsPWDO)frame.Device, device.CatalogueObject.DTMId, device.CatalogueObject.Name));
            }
        }

        [Fact]
        public void ChannelsStartVisibleOnlyWhenTheDtmBehaviourSaysSo()
        {
            using (var frame = new TestFrame())
            using (var dokey = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(@"SOFTWARE\PACTware\PACTware 6.0\PWDO\{D9E8F758-745C-4729-B2A4-27BB838FA48D}"))
            {
                // The device object's own default is read from its key, yet for the channels of a device the DTM
                // behaviour decides (clsProjectNodeChannel's visibility rules).
                dokey.SetValue("ChannelVisibleOnCreation", "YES");
                try
                {
                    // The device object reads YES as true. Even so, the channels start hidden,
                    // because no DTM behaviour value has been written yet.
                    Assert.True(((clsPWDO)frame.Device).ChannelVisibleOnCreation);
                    Assert.All(frame.Add(null, "Communication DTM").Children, c => Assert.False(c.Visible));
                }
                finally
                {
                    dokey.DeleteValue("ChannelVisibleOnCreation");
                }
                // The behaviour counts where it is set: under the core path, else under the global one.
                string progid = frame.Entry("Communication DTM").ProgId;
                // Each path is tried on its own. The value is written, the catalogue updated and a
                // new communication DTM added, then the value is deleted in finally before the
                // next path. This keeps one path's setting from showing up in the other's check.
                foreach (string path in new[] { @"SOFTWARE\PACTware\PACTware 6.0\Core\DtmBehavior\", @"SOFTWARE\PACTware\PACTware 6.0\DtmBehavior\" })
                    using (var key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(path + progid))
                    {
                        key.SetValue("ChannelInitialVisible", "yes");
                        try
                        {
                            // The catalogue is updated after the value is written and before the
                            // node is added.
                            frame.Kernel.UpdateCatalogue();
                            Assert.All(frame.Add(null, "Communication DTM").Children, c => Assert.True(c.Visible));
                        }
                        finally
                        {
                            key.DeleteValue("ChannelInitialVisible");
                        }
                    }
            }
        }

        [Fact]
        public void DeviceWithoutFittingChannelIsRefused()
        {
            using (var frame = new TestFrame())
            {
                IPACTwareProjectNode device = frame.AddDevice();
                // A pressure transmitter offers no channel for a temperature transmitter. AddNode
                // therefore throws with the AddNodeNoCommunicationChannel message naming the
                // refused entry, and the device gains no child.
                Exception ex = Assert.ThrowsAny<Exception>(() => frame.Add(device, "Temperature Transmitter"));
                Assert.Equal(modMessage.GetMessage(((clsPWDO)frame.Device).PWMainLanguage, enumMessage.AddNodeNoCommunicationChannel, "StandIn Temperature Transmitter"), ex.Message);
                Assert.Empty(device.Children);
            }
        }

        [Fact]
        public void DeletedDeviceLeavesParentAndDatabase()
        {
            using (var frame = new TestFrame())
            {
                IPACTwareProjectNode device = frame.AddDevice();
                IPACTwareProjectNode channel = device.Parents.Single();
                Assert.True(frame.Kernel.RemoveNode(device.Id));
                // The channel's child list is polled for up to five seconds rather than checked
                // once.
                Assert.True(System.Threading.SpinWait.SpinUntil(() => channel.Children.Count == 0, 5000));
                Assert.Null(frame.Kernel.Project.GetProjectNode(device.Id));
                // Frame database items are named by node id, and Flatten visits each root item and
                // all of its descendants.
                Assert.DoesNotContain(frame.Kernel.FrameDatabase.Root.Items.SelectMany(Flatten), i => i.Name == device.Id);
            }
        }

        [Fact]
        public void ExchangedDeviceKeepsParentTagAndAddress()
        {
            using (var frame = new TestFrame())
            {
                IPACTwareProjectNode device = frame.AddDevice();
                device.EndSetTagname(device.BeginSetTagname(clsGuid.GetGuid(), "PT-1", null, null));
                IPACTwareProjectNode channel = device.Parents.Single();
                // The exchange returns a new node carrying the old tag, with address 1 on both its
                // DTM and the node. That node replaces the old one as the channel's only child.
                IPACTwareProjectNode exchanged = frame.Device.EndExchangeDevice(frame.Device.BeginExchangeDevice(device, frame.Entry("Temperature Transmitter"), null, null));
                Assert.Equal("StandIn Temperature Transmitter", exchanged.CatalogueObject.Name);
                Assert.Equal("PT-1", exchanged.Tagname);
                Assert.Equal("1", TestFrame.Dtm(exchanged).Address);
                Assert.Equal("1", exchanged.Address);
                Assert.Equal(new[] { exchanged }, channel.Children);
            }
        }

        /// <summary>
        /// Yields the item itself, then recurses depth first through its Items.
        /// </summary>
        static System.Collections.Generic.IEnumerable<IPACTwarePersistentDataItem> Flatten(IPACTwarePersistentDataItem i) =>
            new[] { i }.Concat(i.Items.SelectMany(Flatten));
    }
}
