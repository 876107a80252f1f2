/*
 * Installs DTM packages through the device object's single menu entry. Install starts the menu
 * command while a helper thread answers the open-file dialog, and Package writes the zip that each
 * call installs. A package with a manifest must end with an empty result, a catalogue entry of FDT
 * version 3 and a folder named from vendor, name and version. A package without a manifest must
 * give null and a failure message.
 */
using System.IO;
using System.IO.Compression;
using System.Linq;
using PWID.Classes;
using Xunit;

namespace PWDO_FDT.Tests
{
    public class InstallTests
    {
        [Fact]
        public void InstalledPackageJoinsTheCatalogueAndABrokenOneFails()
        {
            using (var frame = new TestFrame())
            {
                PACTwareMenuItem install = frame.Device.GetMenu().Single();
                Assert.Equal("", Install(frame, install, Package("Flow", true)));
                Assert.Contains(frame.Device.CatalogueNodes, c => c.Name == "StandIn Flow Meter" && c.SpecVersion.StartsWith("3"));
                Assert.True(Directory.Exists(Path.Combine(TestFrame.Dir, "Fdt3", "DTMs", "StandIn Devices.StandIn Flow Meter.3.0.0")));
                // A package of many files: the installer's output is more than a pipe holds.
                Assert.Equal("", Install(frame, install, Package("Level", true, 1000)));

                Assert.Null(Install(frame, install, Package("Broken", false)));
                Assert.Contains(frame.Kernel.Messages, m => m.Text.StartsWith("Failed to install dtm <Broken.dtmpkg>"));
            }
        }

        static string Install(TestFrame frame, PACTwareMenuItem install, string file)
        {
            var picker = TestFrame.PickFile(file);
            System.IAsyncResult r = frame.Device.BeginExecuteMenu(install.UiTypInfo, null, null);
            // The command may take up to a minute, longer than the picker's own search of 400
            // tries at 50 ms. If no dialog appears, this shows up as a failed assertion rather
            // than a hang.
            Assert.True(r.AsyncWaitHandle.WaitOne(60000));
            string result = frame.Device.EndExecuteMenu(r);
            // Joining waits for the picker thread to finish before the next Install starts a new
            // one.
            picker.Join();
            return result;
        }

        // A package made for the purpose: a zip holding the DTM's manifest (the broken one holds none).
        static string Package(string name, bool manifest, int files = 0)
        {
            string file = Path.Combine(TestFrame.Dir, name + ".dtmpkg");
            // ZipArchiveMode.Create refuses a file that already exists, so any package left from
            // an earlier run is deleted first.
            File.Delete(file);
            using (ZipArchive zip = ZipFile.Open(file, ZipArchiveMode.Create))
            {
                // With files set to 1000, the zip holds a thousand empty entries ahead of the
                // manifest or readme.
                for (int i = 0; i < files; i++)
                    zip.CreateEntry("lib/file" + i + ".dll");
                using (var w = new StreamWriter(zip.CreateEntry(manifest ? "manifest.xml" : "readme.txt").Open()))
                    w.Write("<DtmType id=\"StandIn." + name + "\" name=\"StandIn " + name + " Meter\" vendor=\"StandIn Devices\" version=\"3.0.0\" fdtVersion=\"3.0\" deviceType=\"FM-300\"><Protocol use=\"required\" id=\"6f2b3a10-4c1d-4e8a-9b7e-2d5c8a1f0e31\" name=\"HART\"/></DtmType>");
            }
            return file;
        }
    }
}
