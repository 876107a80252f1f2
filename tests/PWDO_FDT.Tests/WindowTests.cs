using System.Linq;
using System.Windows.Forms;
using DtmStandIn;
using FrameStandIn;
using PWDO_FDT.Controls;
using PWID.Classes;
using PWID.Enumerations;
using PWID.Interfaces;
using Xunit;

namespace PWDO_FDT.Tests
{
    public class WindowTests
    {
        [Fact]
        public void DeviceMenuOffersTheDtmFunctions()
        {
            using (var frame = new TestFrame())
            {
                PACTwareMenuItem[] menu = TestFrame.Menu(frame.AddDevice(), PACTwareEnumMenuTyp.Device);
                Assert.Equal(4, menu.Length);
                Assert.True(menu[0].HasUserInterface && menu[0].Enabled);
                Assert.Equal("1", menu[0].UiTypInfo);
                Assert.False(menu[3].Enabled);
            }
        }

        [Fact]
        public void ChannelEntryShowsAndHidesTheChannels()
        {
            using (var frame = new TestFrame())
            {
                IPACTwareProjectNode comm = frame.Add(null, "Communication DTM");
                var pn = (PWID.Intern.Interfaces.IPACTwareProjectNodeInt)comm;
                Assert.All(comm.Children, c => Assert.False(c.Visible));
                // Starting the same entry twice must first show and then hide every child. The
                // entry is looked up again on each pass.
                foreach (bool visible in new[] { true, false })
                {
                    PACTwareMenuItem entry = TestFrame.Menu(comm, PACTwareEnumMenuTyp.Device).Single(m => m.UiTypInfo != null && m.UiTypInfo.EndsWith("CHANNEL####"));
                    // The Begin/End pair is called back to back, so the start completes before
                    // visibility is checked.
                    pn.EndStartApplication(pn.BeginStartApplication(entry.UiTyp, entry.UiTypInfo, null, null));
                    Assert.All(comm.Children, c => Assert.Equal(visible, c.Visible));
                }
            }
        }

        [Fact]
        public void DtmWindowHostsTheDtmUiAndClosesThroughTheDtm()
        {
            using (var frame = new TestFrame())
            {
                IPACTwareProjectNode node = frame.AddDevice();
                PACTwareMenuItem parameter = TestFrame.Menu(node, PACTwareEnumMenuTyp.Device)[0];
                var window = (FrameWindow)frame.Kernel.OpenWindow(node, parameter.UiTyp, parameter.UiTypInfo);
                var host = Assert.IsType<ctrlFDTUserControl>(window.Control);
                DtmUserControl dtmui = frame.Kernel.Gui.Invoke(() => TestFrame.All(host).OfType<DtmUserControl>().Single());
                // Opening the window marks its menu entry as checked.
                Assert.True(TestFrame.Menu(node, PACTwareEnumMenuTyp.Device)[0].Checked);

                // The last TextBox receives the damping value and txtTag the tag, but neither is
                // applied yet.
                frame.Kernel.Gui.Invoke(() => { TestFrame.All(dtmui).OfType<TextBox>().Last().Text = "7"; dtmui.Controls.Find("txtTag", true)[0].Text = "PT-7"; });
                // The kernel refuses to close while the DTM UI holds unapplied edits.
                Assert.False(frame.Kernel.CloseWindow(window));
                frame.Kernel.Gui.Invoke(() => dtmui.Apply());
                Assert.True(frame.Kernel.CloseWindow(window));
                Assert.Equal("7", TestFrame.Dtm(node).GetValue("Damping"));
                // After the apply, the node caption is the tag in angle brackets followed by the
                // device name.
                Assert.Equal("<PT-7>StandIn Pressure Transmitter", node.Caption);
                Assert.Equal(PACTwareEnumNodeChangeState.Modified, node.ChangeState);
            }
        }

        [Fact]
        public void PropertiesScreenKeepsTheComment()
        {
            using (var frame = new TestFrame())
            {
                IPACTwareProjectNode node = frame.AddDevice();
                // UserTyp with empty info opens the properties screen rather than a DTM UI.
                var window = (FrameWindow)frame.Kernel.OpenWindow(node, PACTwareEnumUserinterfaceType.UserTyp, "");
                Assert.IsType<ctrlProperties>(window.Control);
                frame.Kernel.Gui.Invoke(() =>
                {
                    var box = (TextBox)((Control)window.Control).Controls.Find("txtDesc", true)[0];
                    Assert.False(box.ReadOnly);
                    box.Focus();
                    box.Text = "installed 2026";
                });
                // The edit marks the node Modified while the window is still open. The comment
                // itself is only checked after the close.
                Assert.Equal(PACTwareEnumNodeChangeState.Modified, node.ChangeState);
                Assert.True(frame.Kernel.CloseWindow(window));
                Assert.Equal("installed 2026", node.Comment);
            }
        }
    }
}
