/*
 * Covers the scan list window of a communication DTM and the diagnosis of a device node. The scan
 * list's TreeView is only read through the frame's GUI thread, because that thread owns it.
 * Diagnosis is driven by setting the device's Status, calling the diagnosis Begin/End pair, and
 * then reading the state and its history.
 */
using System;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using FrameStandIn;
using PWDO_FDT.Controls;
using PWID.Enumerations;
using PWID.Interfaces;
using PWID.Intern.Interfaces;
using PWUtil5;
using Xunit;

namespace PWDO_FDT.Tests
{
    public class ScanTests
    {
        [Fact]
        public void ScanListShowsTheDevicesOnTheChannel()
        {
            using (var frame = new TestFrame())
            {
                IPACTwareProjectNode comm = frame.Add(null, "Communication DTM");
                // The "##SCANLIST##" info string opens the scan list, and afterwards the
                // communication DTM must be online.
                var window = (FrameWindow)frame.Kernel.OpenWindow(comm, PACTwareEnumUserinterfaceType.Rtf, "##SCANLIST##");
                var list = Assert.IsType<ctrlScanList>(window.Control);
                TreeView tree = frame.Kernel.Gui.Invoke(() => TestFrame.All(list).OfType<TreeView>().Single());
                // Polls up to 100 times at 50 ms, about five seconds, until the tree holds three
                // nodes.
                for (int i = 0; i < 100 && frame.Kernel.Gui.Invoke(() => tree.Nodes.Count) < 3; i++)
                    Thread.Sleep(50);
                Assert.Equal(3, frame.Kernel.Gui.Invoke(() => tree.Nodes.Count));
                Assert.Equal(PACTwareEnumNodeOnlineState.Online, comm.OnlineState);
            }
        }

        [Fact]
        public void DiagnosisReadsTheDeviceStateAndKeepsHistory()
        {
            using (var frame = new TestFrame())
            {
                IPACTwareProjectNode node = frame.AddDevice();
                var diag = (IPACTwareProjectNodeDiagnosisInt)node;
                // A diagnosis while offline throws, and the history's first entry must then be
                // ErrorDuringReadout.
                Assert.ThrowsAny<Exception>(() => diag.EndUpdateDiagnosisData(diag.BeginUpdateDiagnosisData(true, null, null)));
                frame.Connect(node);
                // Status goes OK, OK, Failure, yet the history holds a single OK. An unchanged
                // state therefore adds no new entry.
                foreach (string status in new[] { "OK", "OK", "Failure" })
                {
                    TestFrame.Dtm(node).FindDevice().Status = status;
                    diag.EndUpdateDiagnosisData(diag.BeginUpdateDiagnosisData(true, null, null));
                }
                var history = ((IPACTwareProjectNodeDiagnosis2)node).HistoryList.Select(h => h.State).ToArray();
                Assert.Equal(new[] { PACTwareEnumProjectNodeDiagnosisState.ebdpndsErrorDuringReadout, PACTwareEnumProjectNodeDiagnosisState.ebdpndsOK, PACTwareEnumProjectNodeDiagnosisState.ebdpndsFailure }, history);
                Assert.Equal(PACTwareEnumProjectNodeDiagnosisState.ebdpndsFailure, ((IPACTwareProjectNodeDiagnosis)node).State);
            }
        }

        [Fact]
        public void DiagnosisRequestWhileOneRunsLeavesTheRunningOne()
        {
            using (var frame = new TestFrame())
            {
                IPACTwareProjectNode node = frame.AddDevice();
                var diag = (IPACTwareProjectNodeDiagnosisInt)node;
                frame.Connect(node);
                // Two requests are started back to back. Both finish within five seconds, the
                // state is OK, and no ErrorDuringReadout entry appears.
                IAsyncResult[] both = { diag.BeginUpdateDiagnosisData(false, null, null), diag.BeginUpdateDiagnosisData(false, null, null) };
                Assert.True(both.All(r => r.AsyncWaitHandle.WaitOne(5000)));
                Assert.Equal(PACTwareEnumProjectNodeDiagnosisState.ebdpndsOK, ((IPACTwareProjectNodeDiagnosis)node).State);
                Assert.DoesNotContain(PACTwareEnumProjectNodeDiagnosisState.ebdpndsErrorDuringReadout, ((IPACTwareProjectNodeDiagnosis2)node).HistoryList.Select(h => h.State));
            }
        }
    }
}
