/*
 * Requests the print stream of a device node for the print menu item whose UiTypInfo starts with
 * REPORTID=. It does so once with the XSL template that TestFrame copies into its folder and once
 * without it.
 */
using System.Linq;
using PWID.Enumerations;
using PWID.Interfaces;
using PWUtil5;
using Xunit;

namespace PWDO_FDT.Tests
{
    public class PrintTests
    {
        [Fact]
        public void PrintoutHoldsTagAndParameters()
        {
            using (var frame = new TestFrame())
            {
                IPACTwareProjectNode node = frame.AddDevice();
                node.EndSetTagname(node.BeginSetTagname(clsGuid.GetGuid(), "PT-4711", null, null));
                TestFrame.Dtm(node).SetValue("Damping", "3.5");
                var report = TestFrame.Menu(node, PACTwareEnumMenuTyp.Print).Single(m => m.UiTypInfo.StartsWith("REPORTID="));
                string doc = node.EndGetPrintStream(node.BeginGetPrintStream(clsGuid.GetGuid(), PACTwareEnumUserinterfaceType.XML, report.UiTypInfo, null, null));
                // The caption appears HTML-escaped inside h1, and each parameter name and value
                // has its own table cell. This shows the output is markup built through the
                // template.
                Assert.Contains("<h1>&lt;PT-4711&gt;StandIn Pressure Transmitter</h1>", doc);
                Assert.Contains("<td>Damping</td>", doc);
                Assert.Contains("<td>3.5</td>", doc);
            }
        }

        [Fact]
        public void PrintoutWithoutTemplateIsEmpty()
        {
            // printTemplate: false deletes DTMSTYLE.XSL from the folder. The print stream then
            // comes back as an empty string rather than as an error.
            using (var frame = new TestFrame(printTemplate: false))
            {
                IPACTwareProjectNode node = frame.AddDevice();
                var report = TestFrame.Menu(node, PACTwareEnumMenuTyp.Print).Single(m => m.UiTypInfo.StartsWith("REPORTID="));
                Assert.Equal("", node.EndGetPrintStream(node.BeginGetPrintStream(clsGuid.GetGuid(), PACTwareEnumUserinterfaceType.XML, report.UiTypInfo, null, null)));
            }
        }
    }
}
