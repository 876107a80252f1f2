// Example host: does the frame's part with the frame stand-in (FrameKernel) and takes each job of the plug-in one
// short step, printing what it returns. Windows are shown in frame windows and saved as PNG beside the program.
//   mono Host.exe                 all jobs; the project is saved to project.xml
//   mono Host.exe --load FILE     loads a saved project and prints its tree
using System;
using System.IO;
using System.IO.Compression;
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

static class Program
{
    /// <summary>
    /// The frame kernel that every job and helper works through. The using block in Main creates
    /// and disposes it, so the helpers are only valid inside that block.
    /// </summary>
    static FrameKernel Kernel;
    /// <summary>
    /// The device object loaded from PWDO_FDT.dll. The catalogue list, the exchange action and the
    /// device object's own menu are reached through it rather than through the kernel.
    /// </summary>
    static IPACTwareDeviceInt Device;
    /// <summary>
    /// Base directory of the program. The DLLs are loaded from it, and every file the run writes
    /// (screenshots, printout, project.xml, packages) lands in it.
    /// </summary>
    static string Dir = AppDomain.CurrentDomain.BaseDirectory;

    static int Main(string[] args)
    {
        Setup.Install(Dir);
        // Directory.Delete with recursive true removes the Fdt3/DTMs folder with all its content.
        // The Exists check keeps it from throwing when the folder is not there.
        if (Directory.Exists(Path.Combine(Dir, "Fdt3", "DTMs")))
            Directory.Delete(Path.Combine(Dir, "Fdt3", "DTMs"), true);
        // The scan DLL is registered before the kernel is created, so the registration exists when
        // the kernel and the device object start.
        StandInDiagnosisScan.Registration.Register(@"SOFTWARE\PACTware\PACTware 6.0\", Path.Combine(Dir, "StandInDiagnosisScan.dll"));
        // Disposing the kernel at the end of this block also covers the early return of the --load
        // path.
        using (Kernel = new FrameKernel(Dir))
        {
            Device = Kernel.LoadDeviceObject(Path.Combine(Dir, "PWDO_FDT.dll"));
            Console.WriteLine("Loaded device object: " + Device.GetType().FullName + " (" + Device.Id + ")");
            // Only exactly two arguments with "--load" first take the load path; any other
            // arguments, or none, run all jobs. Load returns 0, as does the full run.
            if (args.Length == 2 && args[0] == "--load")
                return Load(args[1]);
            // Step catches every exception, so a failing job is reported and the next one still
            // runs. Project finds its catalogue entries by name in Device.CatalogueNodes, so it
            // runs after the catalogue job.
            Step("Catalogue", Catalogue);
            Step("Project", Project);
            Step("Messages", () => Kernel.Messages.ToList().ForEach(m => Console.WriteLine("  " + m)));
        }
        return 0;
    }

    /// <summary>
    /// Prints the header, then runs the job. An exception is printed in full with its stack trace
    /// instead of ending the program, so the exit code stays 0 either way.
    /// </summary>
    static void Step(string name, Action step)
    {
        Console.WriteLine("== " + name);
        try { step(); }
        catch (Exception ex) { Console.WriteLine("  FAILED: " + ex); }
    }

    /// <summary>
    /// First throws when no entry has exactly this name; inside a job that ends the job through
    /// Step's catch.
    /// </summary>
    static IPACTwareCatalogueNode Entry(string name) => Device.CatalogueNodes.First(c => c.Name == name);
    static IPACTwareProjectNode Node(string id) => Kernel.Project.GetProjectNode(id);

    static void Catalogue()
    {
        foreach (IPACTwareCatalogueNode c in Kernel.UpdateCatalogue())
            Console.WriteLine("  " + c.Name + " | " + c.Vendor + " | DTM " + c.DTMVersion + " | protocols " +
                string.Join(", ", c.SupportedProtocols.Concat(c.RequiredProtocols).Select(p => p.Name)) + " | " + c.Description);
        // Opened with close false so the window is still there to be closed by its OK button
        // below. The cast to FrameWindow reaches the form behind the window interface.
        var info = (FrameWindow)Show(Entry("StandIn Pressure Transmitter"), PACTwareEnumUserinterfaceType.StatusDlg, "", "catalogue-entry.png", false);
        // Controls are touched only through Kernel.Gui.Invoke, on the thread that owns them.
        // Single throws unless exactly one button on the form has DialogResult.OK.
        Kernel.Gui.Invoke(() => Controls(info.Form).OfType<Button>().Single(b => b.DialogResult == DialogResult.OK).PerformClick());
        // WaitOne(5000) prints true when the window unloaded within five seconds and false
        // otherwise.
        Console.WriteLine("  closed the info screen with OK: " + info.UnloadedHandle.WaitOne(5000));
        // new CancellationToken(true) is already cancelled when the update starts. The printed
        // result shows whether the device object answered with null, and CatalogueNodes shows
        // which entries it kept.
        var result = Device.EndGetCatalogueNodes(Device.BeginGetCatalogueNodes(clsGuid.GetGuid(), new CancellationToken(true), null, null));
        Console.WriteLine("  cancelled update: " + (result == null ? "null" : result.Count + " entries") + ", list kept: " + Device.CatalogueNodes.Count + " entries");
    }

    static void Project()
    {
        // An empty parent id adds the communication DTM at the top of the tree; the returned id is
        // the handle for the next calls.
        string comm = Kernel.AddNode("", Entry("StandIn Communication DTM").Id);
        // The parent given is the communication DTM's node, not one of its channels. For a device
        // parent, CreateProjectNode picks the fitting channel itself.
        string dev = Kernel.AddNode(comm, Entry("StandIn Pressure Transmitter").Id);
        Tree("added a communication DTM and a device");
        // This add is expected to fail. Only its message is printed, so the rest of the job
        // continues.
        try { Kernel.AddNode(dev, Entry("StandIn Temperature Transmitter").Id); }
        catch (Exception ex) { Console.WriteLine("  add under the device: " + ex.Message); }

        // The null check skips menu entries without type info before EndsWith is called. Single
        // throws unless exactly one entry ends with "CHANNEL####".
        PACTwareMenuItem channels = Menu(Node(comm), PACTwareEnumMenuTyp.Device).Single(m => m.UiTypInfo != null && m.UiTypInfo.EndsWith("CHANNEL####"));
        // The node is cast to the internal interface to start the menu entry.
        var commint = (IPACTwareProjectNodeInt)Node(comm);
        commint.EndStartApplication(commint.BeginStartApplication(channels.UiTyp, channels.UiTypInfo, null, null));
        // Prints the Visible flag of each channel under the communication DTM after the menu entry
        // ran.
        Console.WriteLine("  menu entry " + channels.Caption + ": channels visible " + string.Join(", ", Node(comm).Children.Select(c => c.Visible)));

        IPACTwareProjectNode node = Node(dev);
        Console.WriteLine("  menu: " + string.Join(" | ", Menu(node, PACTwareEnumMenuTyp.Device).Select(m => m.Caption)));
        Console.WriteLine("  extended menu: " + string.Join(" | ", Menu(node, PACTwareEnumMenuTyp.DeviceExtended).Select(m => m.Caption)));
        // The first enabled Device menu entry that has a user interface is opened as the parameter
        // window.
        PACTwareMenuItem parameter = Menu(node, PACTwareEnumMenuTyp.Device).First(m => m.HasUserInterface && m.Enabled);
        IPACTwareWindow window = Show(node, parameter.UiTyp, parameter.UiTypInfo, "parameter-window.png", false);
        // Find with true searches all nested controls. The [0] index throws when the DTM window
        // has no txtTag box.
        Kernel.Gui.Invoke(() =>
        {
            Control dtmui = (Control)((FrameWindow)window).Control;
            dtmui.Controls.Find("txtTag", true)[0].Text = "PT-100A";
            Controls(dtmui).OfType<Button>().First(b => b.Text == "Apply").PerformClick();
        });
        // Shows whether Apply in the DTM's window reached the node's tag, caption and change
        // state.
        Console.WriteLine("  tag applied in the DTM window: node tag " + node.Tagname + ", caption " + node.Caption + ", " + node.ChangeState);
        Console.WriteLine("  closed the parameter window through the DTM: " + Kernel.CloseWindow(window));
        // UserTyp with empty type info opens the node's properties window.
        IPACTwareWindow props = Show(node, PACTwareEnumUserinterfaceType.UserTyp, "", "properties-window.png", false);
        Kernel.Gui.Invoke(() =>
        {
            // Focus comes before the text so the box is edited the way a user would. A read-only
            // box keeps its text.
            var box = (TextBox)((Control)((FrameWindow)props).Control).Controls.Find("txtDesc", true)[0];
            box.Focus();
            if (!box.ReadOnly) box.Text = "installed 2026";
        });
        Kernel.CloseWindow(props);
        // The comment is read after the window closed, so it shows what the node kept.
        Console.WriteLine("  comment kept on the node: " + node.Comment);

        // Online ends disconnected. Diagnosis needs this, because its first update is meant to run
        // offline and fail.
        Online(node);
        Print(node, "printout.html");
        // Scan gets the communication DTM's node, because the scan list is a window of that DTM.
        Scan(Node(comm));
        Diagnosis(node);

        string file = Path.Combine(Dir, "project.xml");
        // Saving comes before the exchange, so project.xml holds the pressure transmitter with the
        // data set downloaded by Online.
        Kernel.Save(file);
        Console.WriteLine("  saved the project to " + file + ", device now " + node.ChangeState);

        // The exchange returns the new node that took the old one's place; its catalogue name
        // shows in the tree title.
        IPACTwareProjectNode exchanged = Device.EndExchangeDevice(Device.BeginExchangeDevice(node, Entry("StandIn Temperature Transmitter"), null, null));
        Tree("exchanged the device for " + exchanged.CatalogueObject.Name);
        // Single throws unless the exchanged node has exactly one parent, the channel it sits
        // under.
        IPACTwareProjectNode channel = exchanged.Parents.Single();
        Console.WriteLine("  deleted the device: " + Kernel.RemoveNode(exchanged.Id));
        // The removal may show in the tree only later. SpinUntil polls for up to five seconds
        // until the channel no longer lists the id; its false result on timeout is ignored, so the
        // tree is printed either way.
        SpinWait.SpinUntil(() => !channel.Children.Any(c => c.Id == exchanged.Id), 5000);
        Tree("after deleting");
        // Install runs last, after the project part of this job.
        Install();
    }

    static void Online(IPACTwareProjectNode node)
    {
        // One cast gives download, upload, menu start and disconnect. dtm is the node's DTM
        // object, whose data set is set and read directly.
        var pn = (IPACTwareProjectNodeInt)node;
        var dtm = StandInDtm.Find(node.Id);
        // Downloads before connecting; the printed result shows what the node returns while
        // offline.
        Console.WriteLine("  download while offline: " + pn.EndDownload(pn.BeginDownload(null, null)));
        // Connects through the frame project with a fresh invoke id from clsGuid.GetGuid().
        Kernel.FrameProject.EndConnectNode(Kernel.FrameProject.BeginConnectNode(clsGuid.GetGuid(), node.Id, false, true, null, null));
        Console.WriteLine("  connected: " + node.OnlineState);
        dtm.SetValue("Damping", "2.5");
        // Trace: the data set holds Damping 2.5, the download sends it, and Bus reads the value
        // now in the device's parameters.
        Console.WriteLine("  download Damping=2.5: " + pn.EndDownload(pn.BeginDownload(null, null)) + ", device value " + Bus(node)["Damping"]);
        dtm.SetValue("Damping", "9");
        // The data set is changed to 9 first, so the upload's effect shows. After an upload that
        // reads the device, GetValue returns the device's 2.5 again.
        Console.WriteLine("  upload: " + pn.EndUpload(pn.BeginUpload(null, null)) + ", data set value back to " + dtm.GetValue("Damping"));
        // Single throws unless exactly one extended menu entry without a user interface has type
        // info starting with "FUNCTIONID=". It runs as a command, and its effect is read from the
        // device.
        PACTwareMenuItem command = Menu(node, PACTwareEnumMenuTyp.DeviceExtended).Single(m => !m.HasUserInterface && m.UiTypInfo.StartsWith("FUNCTIONID="));
        pn.EndStartApplication(pn.BeginStartApplication(command.UiTyp, command.UiTypInfo, null, null));
        Console.WriteLine("  menu entry " + command.Caption + ": device value Damping " + Bus(node)["Damping"]);
        // The tag is set while connected; the caption printed next shows whether the caption
        // follows the tag.
        node.EndSetTagname(node.BeginSetTagname(clsGuid.GetGuid(), "PT-4711", null, null));
        Console.WriteLine("  tag set, caption now: " + node.Caption);
        // Disconnect leaves the node offline for the diagnosis job.
        pn.EndDisconnect(pn.BeginDisconnect(clsGuid.GetGuid(), false, true, null, null));
        Console.WriteLine("  disconnected: " + node.OnlineState);
    }

    /// <summary>
    /// Reads the device's parameter dictionary behind the node's DTM. The cast throws for a DTM
    /// that is not a DeviceDtm, and the callers' indexer throws when the key is missing.
    /// </summary>
    static System.Collections.Generic.Dictionary<string, string> Bus(IPACTwareProjectNode node) =>
        ((DeviceDtm)StandInDtm.Find(node.Id)).FindDevice().Parameters;

    static void Print(IPACTwareProjectNode node, string name)
    {
        // The first Print menu entry whose type info starts with "REPORTID=" selects the report;
        // its type info is passed on unchanged.
        PACTwareMenuItem report = Menu(node, PACTwareEnumMenuTyp.Print).First(m => m.UiTypInfo.StartsWith("REPORTID="));
        // The print stream comes back as one string and is written to the file as it is.
        string doc = node.EndGetPrintStream(node.BeginGetPrintStream(clsGuid.GetGuid(), PACTwareEnumUserinterfaceType.XML, report.UiTypInfo, null, null));
        File.WriteAllText(Path.Combine(Dir, name), doc);
        Console.WriteLine("  printout (" + report.Caption + ") written to " + name + ", " + doc.Length + " characters");
    }

    static void Scan(IPACTwareProjectNode comm)
    {
        // The communication DTM is connected here and is not disconnected after the scan.
        Kernel.FrameProject.EndConnectNode(Kernel.FrameProject.BeginConnectNode(clsGuid.GetGuid(), comm.Id, false, true, null, null));
        Console.WriteLine("  communication DTM connected, channels " + string.Join(", ", comm.Children.Select(c => c.OnlineState)));
        // A null png name means no screenshot at opening. The screenshot is taken after the wait,
        // so it shows the filled lists.
        IPACTwareWindow window = Show(comm, PACTwareEnumUserinterfaceType.Rtf, "##SCANLIST##", null, false);
        // Three seconds give the scan time to fill the lists before they are read.
        Thread.Sleep(3000);
        Kernel.Gui.Invoke(() =>
        {
            // ListViews and TreeViews are searched through all nested controls, and each list row
            // is printed with all its columns.
            foreach (ListView list in Controls((Control)((FrameWindow)window).Control).OfType<ListView>())
                foreach (ListViewItem item in list.Items)
                    Console.WriteLine("  found: " + string.Join(" | ", item.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text)));
            foreach (TreeView tree in Controls((Control)((FrameWindow)window).Control).OfType<TreeView>())
                foreach (TreeNode n in tree.Nodes) Console.WriteLine("  tree: " + n.Text + " (" + n.Nodes.Count + " devices)");
        });
        Kernel.SaveScreenshot(window, Path.Combine(Dir, "scan-list.png"));
        Kernel.CloseWindow(window);
    }

    static void Diagnosis(IPACTwareProjectNode node)
    {
        // Expected to throw because the node is offline here; the message is printed and the job
        // goes on.
        try { Kernel.UpdateDiagnosis(node.Id); }
        catch (Exception ex) { Console.WriteLine("  diagnosis while offline: " + ex.Message); }
        Kernel.FrameProject.EndConnectNode(Kernel.FrameProject.BeginConnectNode(clsGuid.GetGuid(), node.Id, false, true, null, null));
        var update = (IPACTwareProjectNodeDiagnosisInt)node;
        PACTwareDiagnosisDataItem item = null;
        // Trace: the device status is set to OK, then to MaintenanceRequired, with an update after
        // each. The history gets both states, and item holds the last one.
        foreach (string status in new[] { "OK", "MaintenanceRequired" })
        {
            ((DeviceDtm)StandInDtm.Find(node.Id)).FindDevice().Status = status;
            item = update.EndUpdateDiagnosisData(update.BeginUpdateDiagnosisData(true, null, null));
        }
        // The history list is read through a second diagnosis interface of the same node.
        var diag = (IPACTwareProjectNodeDiagnosis2)node;
        Console.WriteLine("  diagnosis: " + item.State + ", history " + string.Join(", ", diag.HistoryList.Select(h => h.State)));
        ((IPACTwareProjectNodeInt)node).EndDisconnect(((IPACTwareProjectNodeInt)node).BeginDisconnect(clsGuid.GetGuid(), false, true, null, null));
    }

    static void Install()
    {
        // One package carries a manifest and one does not; each is installed through the device
        // object's menu.
        string good = Package("Flow", true), broken = Package("Broken", false);
        foreach (string file in new[] { good, broken })
        {
            // The menu action blocks this thread in EndExecuteMenu while its open-file dialog
            // waits, so a second thread finds and fills the dialog.
            var picker = new Thread(() => PickFile(file));
            picker.Start();
            // GetMenu()[0] is taken as the install entry. A null result prints failed, and an
            // exception is caught here, so the second package is still tried.
            try { Console.WriteLine("  install " + Path.GetFileName(file) + ": " + (Device.EndExecuteMenu(Device.BeginExecuteMenu(Device.GetMenu()[0].UiTypInfo, null, null)) == null ? "failed" : "done")); }
            catch (Exception ex) { Console.WriteLine("  install " + Path.GetFileName(file) + " failed: " + ex.Message); }
            // Join keeps the two installs apart: the next picker starts only after this one found
            // a dialog or gave up.
            picker.Join();
        }
        // Shows whether the package with the manifest added an entry to the catalogue.
        Console.WriteLine("  catalogue now: " + string.Join(", ", Device.CatalogueNodes.Select(c => c.Name)));
    }

    // A package made for the purpose: a zip holding the DTM's manifest (the broken one holds none).
    static string Package(string name, bool manifest)
    {
        string file = Path.Combine(Dir, name + ".dtmpkg");
        // ZipFile.Open in Create mode throws when the file already exists, so a package left from
        // an earlier run is deleted first. File.Delete does not throw when there is none.
        File.Delete(file);
        // Both packages hold the same text; only the entry name differs, so the broken one has
        // readme.txt and no manifest.xml. For name "Flow" the id is StandIn.Flow and the name
        // StandIn Flow Meter.
        using (ZipArchive zip = ZipFile.Open(file, ZipArchiveMode.Create))
        using (var w = new StreamWriter(zip.CreateEntry(manifest ? "manifest.xml" : "readme.txt").Open()))
            w.Write("<DtmType id=\"StandIn." + name + "\" name=\"StandIn " + name + " Meter\" vendor=\"StandIn Devices\" version=\"3.0.0\" fdtVersion=\"3.0\" deviceType=\"FM-300\"><Protocol use=\"required\" id=\"6f2b3a10-4c1d-4e8a-9b7e-2d5c8a1f0e31\" name=\"HART\"/></DtmType>");
        return file;
    }

    // The user picks the package in the open-file dialog the action shows.
    static void PickFile(string file)
    {
        // 200 tries with 50 ms pauses give the dialog about ten seconds to appear; after that the
        // picker returns without picking.
        for (int i = 0; i < 200; i++)
        {
            // Forms already handled are skipped, so a dialog of the first install that is still
            // open is not taken for the second.
            Form dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "DialogForm" && !Picked.Contains(f));
            if (dialog != null)
            {
                Picked.Add(dialog);
                // The dialog may still be setting itself up: the user reads it first.
                Thread.Sleep(500);
                // It opens in the folder it remembers, which may hold another package of that name or be gone (it then
                // refuses every path with a message box): the user goes to the package's folder, then types its full path.
                // The frame's GUI thread waits meanwhile: a long path scrolls the box, and Mono's X11 driver then waits for
                // an event that a second thread reading the display can take away for good.
                foreach (string text in new[] { Path.GetDirectoryName(file), file })
                    Kernel.Gui.Invoke(() => dialog.Invoke((Action)(() =>
                    {
                        // The file-name box is the editable drop-down combo box that is not the
                        // folder combo box. First throws when the dialog has none.
                        Controls(dialog).OfType<ComboBox>().First(c => c.DropDownStyle == ComboBoxStyle.DropDown && !(c.GetType().Name == "DirComboBox")).Text = text;
                        Controls(dialog).OfType<Button>().First(b => b.Text == "Open").PerformClick();
                    })));
                return;
            }
            Thread.Sleep(50);
        }
    }

    /// <summary>
    /// Dialogs PickFile has already handled. Only picker threads use it, one at a time, because
    /// Install joins each before starting the next.
    /// </summary>
    static readonly System.Collections.Generic.List<Form> Picked = new System.Collections.Generic.List<Form>();

    /// <summary>
    /// Depth-first, with each control followed by all its descendants. The enumeration is lazy, so
    /// it must run on the GUI thread like the controls themselves.
    /// </summary>
    static System.Collections.Generic.IEnumerable<Control> Controls(Control c) =>
        c.Controls.Cast<Control>().SelectMany(x => new[] { x }.Concat(Controls(x)));

    /// <summary>
    /// Runs a node's menu request to the end on the calling thread.
    /// </summary>
    static System.Collections.ObjectModel.ReadOnlyCollection<PACTwareMenuItem> Menu(IPACTwareProjectNode node, PACTwareEnumMenuTyp typ) =>
        node.EndGetMenu(node.BeginGetMenu(typ, null, null));

    /// <summary>
    /// Opens a window on a node or catalogue entry and prints its caption and control type. A
    /// screenshot is saved only when a png name is given, and the window is closed only when close
    /// is true, which no caller here passes.
    /// </summary>
    static IPACTwareWindow Show(IPACTwareDescriptor source, PACTwareEnumUserinterfaceType uityp, string typinfo, string png, bool close)
    {
        IPACTwareWindow window = Kernel.OpenWindow(source, uityp, typinfo);
        Console.WriteLine("  window '" + ((FrameWindow)window).Caption + "': " + ((FrameWindow)window).Control.GetType().Name);
        if (png != null)
            Kernel.SaveScreenshot(window, Path.Combine(Dir, png));
        if (close)
            Kernel.CloseWindow(window);
        return window;
    }

    static void Tree(string title)
    {
        Console.WriteLine("  project tree, " + title + ":");
        // Roots are the nodes without parents. PrintNode walks each one's children recursively,
        // two spaces deeper per level.
        foreach (IPACTwareProjectNode n in Kernel.Project.Collection.Where(n => n.Parents.Count == 0))
            PrintNode(n, "    ");
    }

    static void PrintNode(IPACTwareProjectNode n, string indent)
    {
        // The comment is printed only when it is not empty.
        Console.WriteLine(indent + n.Caption + " [tag " + n.Tagname + ", address " + n.Address + (n.Comment != "" ? ", comment " + n.Comment : "") + "]");
        foreach (IPACTwareProjectNode c in n.Children)
            PrintNode(c, indent + "  ");
    }

    static int Load(string file)
    {
        // The catalogue is updated before loading, because RestoreProjectNode looks each node's
        // catalogue entry up by id and stops with a message when it is missing.
        Kernel.UpdateCatalogue();
        Kernel.Load(file);
        Tree("loaded from " + file);
        foreach (IPACTwareProjectNode n in Kernel.Project.Collection.Where(n => n.CatalogueObject.Name == "StandIn Pressure Transmitter"))
        {
            // The object pointer of a pressure transmitter node is cast to its DTM, so the Damping
            // of the loaded data set can be read from it.
            var dtm = (StandInDtm)n.EndGetObjectPointer(n.BeginGetObjectPointer(clsGuid.GetGuid(), null, null));
            Console.WriteLine("  " + n.Caption + ": Damping " + dtm.GetValue("Damping"));
        }
        Console.WriteLine("  the pressure transmitter DTM is uninstalled, then the project loaded again:");
        // The DTM's file is removed before the catalogue update, so the second load meets nodes
        // whose catalogue entry is missing. File.Delete does not throw when the file is already
        // gone.
        File.Delete(Path.Combine(Dir, "Dtms", "StandInPressureTransmitter.xml"));
        Kernel.UpdateCatalogue();
        Kernel.Load(file);
        Tree("loaded without that DTM");
        // Prints the errors the kernel collected, including those of the second load.
        Kernel.ErrorMessages.ToList().ForEach(m => Console.WriteLine("  error: " + m));
        return 0;
    }
}
