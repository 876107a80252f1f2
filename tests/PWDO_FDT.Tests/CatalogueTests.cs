/*
 * Checks the device object's catalogue through a TestFrame, which installs the DTMs into its own
 * folder, loads the plug-in and updates the catalogue before each test. The tests find entries by
 * name with TestFrame.Entry and check their fields and their persistent record. They also open an
 * entry's info window and drive the asynchronous Begin/End pairs for the catalogue update and for
 * visibility, passing each Begin result straight to its End call.
 */
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using PWID.Enumerations;
using PWID.Interfaces;
using PWID.Intern.Interfaces;
using PWUtil5;
using Xunit;

namespace PWDO_FDT.Tests
{
    public class CatalogueTests
    {
        [Fact]
        public void UpdateListsTheInstalledDtmsWithTheirData()
        {
            using (var frame = new TestFrame())
            {
                IPACTwareCatalogueNode entry = frame.Entry("Pressure Transmitter");
                // Three entries are expected after the constructor's update. The tests across
                // these files name Pressure Transmitter, Communication DTM and Temperature
                // Transmitter.
                Assert.Equal(3, frame.Device.CatalogueNodes.Count);
                Assert.Equal("StandIn Devices", entry.Vendor);
                Assert.Equal("2.1.0", entry.DTMVersion);
                Assert.Equal("HART pressure transmitter", entry.Description);
                Assert.Equal("HART", entry.RequiredProtocols.Single().Name);
                Assert.Equal("HART", frame.Entry("Communication DTM").SupportedProtocols.Single().Name);

                var record = (IPACTwareCatalogueNodeInt)entry;
                // The persistent record is UTF-8 text that PWDataReader parses. Reading DeviceId
                // back with an empty default ties the record to the entry's Id.
                using (var reader = new PWDataReader(new MemoryStream(Encoding.UTF8.GetBytes(record.EndGetPersistentData(record.BeginGetPersistentData(null, null)))), true))
                {
                    Assert.True(reader.IsValid());
                    reader.GetValue("DeviceId", out string id, "");
                    Assert.Equal(entry.Id, id);
                }
            }
        }

        [Fact]
        public void InfoScreenShowsTheEntry()
        {
            using (var frame = new TestFrame())
            {
                IPACTwareWindow window = frame.Kernel.OpenWindow(frame.Entry("Pressure Transmitter"), PACTwareEnumUserinterfaceType.StatusDlg, "");
                var control = Assert.IsType<PWDO_FDT.Controls.ctrlAboutCatalogueNode>(((FrameStandIn.FrameWindow)window).Control);
                Assert.Contains(TestFrame.All(control), c => c.Text == "StandIn Pressure Transmitter");
                // The click is sent through the frame's GUI thread because the WinForms control
                // belongs to that thread. OK closes the window, and UnloadedHandle must then
                // signal within five seconds.
                frame.Kernel.Gui.Invoke(() => TestFrame.All(control).OfType<Button>().Single(b => b.DialogResult == DialogResult.OK).PerformClick());
                Assert.True(((FrameStandIn.FrameWindow)window).UnloadedHandle.WaitOne(5000));
            }
        }

        [Fact]
        public void CancelledUpdateGivesNullAndKeepsTheList()
        {
            using (var frame = new TestFrame())
            {
                var before = frame.Device.CatalogueNodes;
                // The token is created already cancelled, so the update stops before replacing
                // anything. End returns null, and the first entry is still the same object, not
                // merely an equal one.
                var result = frame.Device.BeginGetCatalogueNodes(clsGuid.GetGuid(), new CancellationToken(true), null, null);
                Assert.Null(frame.Device.EndGetCatalogueNodes(result));
                Assert.Same(before[0], frame.Device.CatalogueNodes[0]);
            }
        }

        [Fact]
        public void SetVisibleReportsTheCallersInvokeId()
        {
            using (var frame = new TestFrame())
            {
                IPACTwareCatalogueNode entry = frame.Entry("Pressure Transmitter");
                string invokeId = null;
                // The handler captures the invoke id carried by the event, which shows that the
                // caller's id passed to BeginSetVisible reaches the event unchanged.
                entry.SetVisibleEvent += (s, e) => invokeId = e.InvokeId;
                Assert.True(entry.EndSetVisible(entry.BeginSetVisible("show-1", true, null, null)));
                Assert.Equal("show-1", invokeId);
            }
        }
    }
}
