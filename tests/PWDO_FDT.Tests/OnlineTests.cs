/*
 * Drives connection, data transfer, device commands and tagging of project nodes that TestFrame
 * adds under a communication DTM's channel. Each test casts the node to the internal interface for
 * the Begin/End calls. It then checks the effect on the DTM object that TestFrame.Dtm returns, on
 * the device that DTM finds, or on the node's online state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using PWID.Classes;
using PWID.Enumerations;
using PWID.Interfaces;
using PWID.Intern.Interfaces;
using PWUtil5;
using Xunit;

namespace PWDO_FDT.Tests
{
    public class OnlineTests
    {
        [Fact]
        public void ConnectAndDisconnectFollowTheDtm()
        {
            using (var frame = new TestFrame())
            {
                IPACTwareProjectNode node = frame.AddDevice();
                var events = new List<PACTwareEnumNodeOnlineState>();
                // The handler records the node's state at each event, so the array shows the order
                // of the states, not just the last one.
                node.OnlineStateEvent += (s, e) => events.Add(node.OnlineState);
                var pn = (IPACTwareProjectNodeInt)node;
                pn.EndConnect(pn.BeginConnect(clsGuid.GetGuid(), true, null, null));
                Assert.True(TestFrame.Dtm(node).IsOnline);
                pn.EndDisconnect(pn.BeginDisconnect(clsGuid.GetGuid(), false, true, null, null));
                Assert.Equal(new[] { PACTwareEnumNodeOnlineState.Online, PACTwareEnumNodeOnlineState.Offline }, events.ToArray());
            }
        }

        [Fact]
        public void ChannelsFollowTheirCommunicationDtm()
        {
            using (var frame = new TestFrame())
            {
                IPACTwareProjectNode comm = frame.Add(null, "Communication DTM");
                frame.Connect(comm);
                // Connecting only the communication DTM brings each of its channel children
                // online, and disconnecting it takes them all offline. The channels are never
                // addressed directly.
                Assert.All(comm.Children, c => Assert.Equal(PACTwareEnumNodeOnlineState.Online, c.OnlineState));
                var pn = (IPACTwareProjectNodeInt)comm;
                pn.EndDisconnect(pn.BeginDisconnect(clsGuid.GetGuid(), false, true, null, null));
                Assert.All(comm.Children, c => Assert.Equal(PACTwareEnumNodeOnlineState.Offline, c.OnlineState));
            }
        }

        [Fact]
        public void DownloadAndUploadMoveTheDataSet()
        {
            using (var frame = new TestFrame())
            {
                IPACTwareProjectNode node = frame.AddDevice();
                var pn = (IPACTwareProjectNodeInt)node;
                frame.Connect(node);
                var dtm = TestFrame.Dtm(node);
                // Damping is set to 2.5 in the DTM and downloaded to the device, then changed to 9
                // locally. The upload must bring 2.5 back from the device, overwriting the 9.
                dtm.SetValue("Damping", "2.5");
                Assert.True(pn.EndDownload(pn.BeginDownload(null, null)));
                Assert.Equal("2.5", dtm.FindDevice().Parameters["Damping"]);
                dtm.SetValue("Damping", "9");
                Assert.True(pn.EndUpload(pn.BeginUpload(null, null)));
                Assert.Equal("2.5", dtm.GetValue("Damping"));
            }
        }

        [Fact]
        public void SecondDownloadLeavesTheFirstAndDisconnectEndsAPendingOne()
        {
            using (var frame = new TestFrame())
            {
                var pn = (IPACTwareProjectNodeInt)frame.AddDevice();
                frame.Connect((IPACTwareProjectNode)pn);
                // Two downloads are started back to back. Both must complete within five seconds,
                // but only one of them is required to report success.
                IAsyncResult[] both = { pn.BeginDownload(null, null), pn.BeginDownload(null, null) };
                Assert.True(both.All(r => r.AsyncWaitHandle.WaitOne(5000)));
                Assert.Contains(both, r => pn.EndDownload(r));

                // The pause lets the third download start before the disconnect. The disconnect
                // must still let that download's wait handle signal within five seconds.
                IAsyncResult pending = pn.BeginDownload(null, null);
                Thread.Sleep(100);
                pn.EndDisconnect(pn.BeginDisconnect(clsGuid.GetGuid(), false, true, null, null));
                Assert.True(pending.AsyncWaitHandle.WaitOne(5000));
            }
        }

        [Fact]
        public void DownloadWhileOfflineFails()
        {
            using (var frame = new TestFrame())
            {
                var pn = (IPACTwareProjectNodeInt)frame.AddDevice();
                // Without Connect the node is offline, so the download reports false instead of
                // throwing.
                Assert.False(pn.EndDownload(pn.BeginDownload(null, null)));
            }
        }

        [Fact]
        public void CommandEntryRunsOnTheConnectedDeviceOnly()
        {
            using (var frame = new TestFrame())
            {
                IPACTwareProjectNode node = frame.AddDevice();
                var pn = (IPACTwareProjectNodeInt)node;
                PACTwareMenuItem reset = TestFrame.Menu(node, PACTwareEnumMenuTyp.DeviceExtended).Single(m => m.Caption == "Factory reset");
                // Before Connect the command throws with a message containing "not connected".
                // After Connect the same menu item sets the device's Damping from 2 to 1.
                Exception ex = Assert.ThrowsAny<Exception>(() => pn.EndStartApplication(pn.BeginStartApplication(reset.UiTyp, reset.UiTypInfo, null, null)));
                Assert.Contains("not connected", ex.Message);
                frame.Connect(node);
                Assert.Equal("2", TestFrame.Dtm(node).FindDevice().Parameters["Damping"]);
                pn.EndStartApplication(pn.BeginStartApplication(reset.UiTyp, reset.UiTypInfo, null, null));
                Assert.Equal("1", TestFrame.Dtm(node).FindDevice().Parameters["Damping"]);
            }
        }

        [Fact]
        public void TagGoesToTheDtmAndTheCaption()
        {
            using (var frame = new TestFrame())
            {
                IPACTwareProjectNode node = frame.AddDevice();
                // The tag is stored on the DTM and also placed in angle brackets ahead of the
                // catalogue name in the node's caption.
                Assert.True(node.EndSetTagname(node.BeginSetTagname(clsGuid.GetGuid(), "PT-4711", null, null)));
                Assert.Equal("PT-4711", TestFrame.Dtm(node).Tag);
                Assert.Equal("<PT-4711>StandIn Pressure Transmitter", node.Caption);
            }
        }
    }
}
