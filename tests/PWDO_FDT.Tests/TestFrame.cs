using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using DtmStandIn;
using FrameStandIn;
using PWID.Classes;
using PWID.Enumerations;
using PWID.Interfaces;
using PWID.Intern.Interfaces;
using PWUtil5;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PWDO_FDT.Tests
{
    /// <summary>
    /// A frame in a fresh folder of its own: the stand-in DTMs installed, the plug-in loaded through its factory and the
    /// catalogue updated, as the frame and its installation do it.
    /// </summary>
    public sealed class TestFrame : IDisposable
    {
        public static readonly string Bin = Path.GetDirectoryName(new Uri(typeof(TestFrame).Assembly.CodeBase).LocalPath);
        // One folder a process, as a frame has one installation; each frame installs the DTMs anew.
        public static readonly string Dir = Path.Combine(Path.GetTempPath(), "pwdo-" + Guid.NewGuid().ToString("N"));
        public readonly FrameKernel Kernel;
        public readonly IPACTwareDeviceInt Device;

        public TestFrame(bool updateCatalogue = true, bool printTemplate = true)
        {
            Setup.Install(Dir);
            string fdt3 = Path.Combine(Dir, "Fdt3", "DTMs");
            if (Directory.Exists(fdt3))
                Directory.Delete(fdt3, true);
            Directory.CreateDirectory(Path.Combine(Dir, "XSL"));
            if (printTemplate)
                File.Copy(Path.Combine(Bin, "XSL", "DTMSTYLE.XSL"), Path.Combine(Dir, "XSL", "DTMSTYLE.XSL"), true);
            else
                File.Delete(Path.Combine(Dir, "XSL", "DTMSTYLE.XSL"));
            Directory.CreateDirectory(Path.Combine(Dir, "Fdt3", "DtmInstaller"));
            File.Copy(Path.Combine(Bin, "PACTwareDtmInstaller.exe"), Path.Combine(Dir, "Fdt3", "DtmInstaller", "PACTwareDtmInstaller.exe"), true);
            StandInDiagnosisScan.Registration.Register(@"SOFTWARE\PACTware\PACTware 6.0\", Path.Combine(Bin, "StandInDiagnosisScan.dll"));
            Kernel = new FrameKernel(Dir);
            Device = Kernel.LoadDeviceObject(typeof(PWDO_FDT.Classes.clsPWDO).Assembly.Location);
            if (updateCatalogue)
                Kernel.UpdateCatalogue();
        }

        public IPACTwareCatalogueNode Entry(string name) => Device.CatalogueNodes.First(c => c.Name == "StandIn " + name);

        public IPACTwareProjectNode Add(IPACTwareProjectNode parent, string name) =>
            Kernel.Project.GetProjectNode(Kernel.AddNode(parent == null ? "" : parent.Id, Entry(name).Id));

        /// <summary>A communication DTM with a pressure transmitter under its channel.</summary>
        public IPACTwareProjectNode AddDevice() => Add(Add(null, "Communication DTM"), "Pressure Transmitter");

        public void Connect(IPACTwareProjectNode node) =>
            Kernel.FrameProject.EndConnectNode(Kernel.FrameProject.BeginConnectNode(clsGuid.GetGuid(), node.Id, false, true, null, null));

        public static DeviceDtm Dtm(IPACTwareProjectNode node) =>
            (DeviceDtm)node.EndGetObjectPointer(node.BeginGetObjectPointer(clsGuid.GetGuid(), null, null));

        public static PACTwareMenuItem[] Menu(IPACTwareProjectNode node, PACTwareEnumMenuTyp typ) =>
            node.EndGetMenu(node.BeginGetMenu(typ, null, null)).ToArray();

        /// <summary>The user picks a file in the open-file dialog that appears next.</summary>
        public static Thread PickFile(string file)
        {
            var t = new Thread(() =>
            {
                for (int i = 0; i < 400; i++, Thread.Sleep(50))
                {
                    Form dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "DialogForm" && !Picked.Contains(f));
                    if (dialog == null) continue;
                    Picked.Add(dialog);
                    // The dialog may still be setting itself up: the user reads it first.
                    Thread.Sleep(500);
                    // It opens in the folder it remembers, which may hold another package of that name or be gone (it then
                    // refuses every path with a message box): the user goes to the package's folder, then types its full path.
                    // The frame's GUI thread waits meanwhile: a long path scrolls the box, and Mono's X11 driver then waits for
                    // an event that a second thread reading the display can take away for good.
                    foreach (string text in new[] { Path.GetDirectoryName(file), file })
                        FrameGuiThread.Shared.Invoke(() => dialog.Invoke((Action)(() =>
                        {
                            All(dialog).OfType<ComboBox>().First(c => c.DropDownStyle == ComboBoxStyle.DropDown && c.GetType() == typeof(ComboBox)).Text = text;
                            All(dialog).OfType<Button>().First(b => b.Text == "Open").PerformClick();
                        })));
                    return;
                }
            });
            t.Start();
            return t;
        }

        private static readonly System.Collections.Generic.List<Form> Picked = new System.Collections.Generic.List<Form>();

        public static System.Collections.Generic.IEnumerable<Control> All(Control c) =>
            c.Controls.Cast<Control>().SelectMany(x => new[] { x }.Concat(All(x)));

        public void Dispose()
        {
            Kernel.Dispose();
        }
    }
}
