// Stand-in for the FDT 3 DTM package installer the plug-in starts (clsActionInstallFDT3Dtm): unpacks .dtmpkg files.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Xml.Linq;

namespace DtmInstallerStandIn
{
    // Usage: PACTwareDtmInstaller <file.dtmpkg> [-y] -nugetsrc:<fdt3 folder>
    // A package is a zip holding a manifest: a DtmType description (format: stubs/Dtms/README-format.md), manifest.xml
    // or another .xml at its root. It is unpacked into <nugetsrc>\DTMs\<vendor>.<name>.<version>\, where the runtime
    // catalogue lists it as an FDT 3 DTM. Exit codes as the plug-in reads them.
    public static class Program
    {
        public const int Ok = 0, NoArgs = -1, NoPackage = -2, PathNotFound = -3,
            BaseNotCreated = -5, NoDeployPath = -6, AlreadyInstalled = -7, DeployNotCreated = -8,
            NoManifest = -9, InstallFailed = -12;
        public const string ManifestName = "manifest.xml";

        public static int Main(string[] args)
        {
            if (args == null || args.Length == 0)
                return Fail(NoArgs, "No arguments. Usage: PACTwareDtmInstaller <file.dtmpkg> [-y] -nugetsrc:<folder>");
            string package = null, baseDir = null;
            foreach (string a in args)
            {
                if (a.StartsWith("-nugetsrc:", StringComparison.OrdinalIgnoreCase))
                    baseDir = LocalPath(a.Substring(10));
                else if (!a.StartsWith("-") && package == null)
                    package = LocalPath(a);   // other switches (-y): nothing is ever asked
            }
            if (string.IsNullOrEmpty(package))
                return Fail(NoPackage, "No DTM package file given.");
            if (!File.Exists(package))
                return Fail(PathNotFound, "Not found: " + package);
            if (string.IsNullOrEmpty(baseDir))
                return Fail(NoDeployPath, "No FDT 3 folder given (-nugetsrc).");

            string dtmsDir = Path.Combine(baseDir, "DTMs");
            try { Directory.CreateDirectory(dtmsDir); }
            catch (Exception ex) { return Fail(BaseNotCreated, "Cannot create " + dtmsDir + ": " + ex.Message); }
            return Install(package, dtmsDir);
        }

        // Installs one package; the target folder is removed again when unpacking fails.
        public static int Install(string file, string dtmsDir)
        {
            ZipArchive zip;
            try { zip = ZipFile.OpenRead(file); }
            catch (Exception ex) { return Fail(InstallFailed, "Not a DTM package: " + file + ": " + ex.Message); }
            using (zip)
            {
                XElement manifest = FindManifest(zip);
                if (manifest == null)
                    return Fail(NoManifest, "No DTM manifest (a DtmType description) in " + file);

                string[] parts = { Attr(manifest, "vendor", ""), Attr(manifest, "name", Attr(manifest, "id", "")), Attr(manifest, "version", "1.0.0") };
                string folderName = string.Join(".", parts);
                if (parts.Any(string.IsNullOrEmpty) || folderName.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0 || folderName.IndexOf('\\') >= 0)
                    return Fail(NoDeployPath, "Manifest lacks a valid vendor, name or version: " + folderName);
                string target = Path.Combine(dtmsDir, folderName);
                if (Directory.Exists(target))
                    return Fail(AlreadyInstalled, "Already installed: " + target);
                try { Directory.CreateDirectory(target); }
                catch (Exception ex) { return Fail(DeployNotCreated, "Cannot create " + target + ": " + ex.Message); }

                try
                {
                    string root = Path.GetFullPath(target) + Path.DirectorySeparatorChar;
                    foreach (ZipArchiveEntry entry in zip.Entries)
                    {
                        string rel = EntryPath(entry);
                        if (rel.Length == 0)
                            continue;
                        string dest = Path.GetFullPath(Path.Combine(target, rel.Replace('/', Path.DirectorySeparatorChar)));
                        if (!dest.StartsWith(root, StringComparison.Ordinal))
                            throw new IOException("Entry outside the package folder: " + entry.FullName);
                        if (entry.FullName.EndsWith("/") || entry.FullName.EndsWith("\\"))
                        {
                            Directory.CreateDirectory(dest);
                            continue;
                        }
                        Directory.CreateDirectory(Path.GetDirectoryName(dest));
                        entry.ExtractToFile(dest, false);
                        Console.WriteLine("Extracted " + dest);
                    }
                }
                catch (Exception ex)
                {
                    try { Directory.Delete(target, true); } catch (Exception) { }
                    return Fail(InstallFailed, "Install of " + file + " failed: " + ex.Message);
                }
                Console.WriteLine("Installed " + Path.GetFileName(file) + " to " + target);
                return Ok;
            }
        }

        // The manifest: manifest.xml at the package root, else the first root-level .xml whose root is a DtmType with an id.
        private static XElement FindManifest(ZipArchive zip)
        {
            IEnumerable<ZipArchiveEntry> xmls = zip.Entries
                .Where(e => EntryPath(e).IndexOf('/') < 0 && EntryPath(e).EndsWith(".xml", StringComparison.OrdinalIgnoreCase))
                .OrderBy(e => string.Equals(EntryPath(e), ManifestName, StringComparison.OrdinalIgnoreCase) ? 0 : 1)
                .ThenBy(e => EntryPath(e), StringComparer.OrdinalIgnoreCase);
            foreach (ZipArchiveEntry entry in xmls)
            {
                try
                {
                    using (Stream s = entry.Open())
                    {
                        XElement root = XDocument.Load(s).Root;
                        if (root != null && root.Name.LocalName == "DtmType" && Attr(root, "id", "").Length > 0)
                            return root;
                    }
                }
                catch (System.Xml.XmlException) { }
            }
            return null;
        }

        private static string Attr(XElement element, string name, string defaultValue)
        {
            XAttribute a = element.Attribute(name);
            return a == null ? defaultValue : a.Value.Trim();
        }

        private static string EntryPath(ZipArchiveEntry e)
        {
            return e.FullName.Replace('\\', '/').Trim('/');
        }

        // Windows paths (C:\x\y) come through as they are; on other systems the backslashes become separators.
        private static string LocalPath(string p)
        {
            p = p.Trim().Trim('"');
            if (Path.DirectorySeparatorChar != '\\')
                p = p.Replace('\\', Path.DirectorySeparatorChar);
            return p.Length > 1 ? p.TrimEnd(Path.DirectorySeparatorChar) : p;
        }

        private static int Fail(int code, string message)
        {
            Console.Error.WriteLine("Error " + code + ": " + message);
            return code;
        }
    }
}
