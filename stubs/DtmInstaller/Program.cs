// Stand-in for the FDT 3 DTM package installer the plug-in starts (clsActionInstallFDT3Dtm): unpacks .dtmpkg files.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Xml.Linq;

namespace DtmInstallerStandIn
{
    // Usage: PACTwareDtmInstaller <file.dtmpkg | folder> [-y] [-nugetsrc:<fdt3 folder>]
    // A package is a zip holding a manifest (manifest.xml at its root) with Vendor, Name and Version;
    // it is unpacked into <nugetsrc>\DTMs\<Vendor>.<Name>.<Version>\. Exit codes as the plug-in reads them.
    public static class Program
    {
        public const int Ok = 0, NoArgs = -1, NoPackage = -2, PathNotFound = -3, NoPackageInFolder = -4,
            BaseNotCreated = -5, NoDeployPath = -6, AlreadyInstalled = -7, DeployNotCreated = -8,
            NoManifest = -9, InstallFailed = -12;
        public const string ManifestName = "manifest.xml";

        public static int Main(string[] args)
        {
            if (args == null || args.Length == 0)
                return Fail(NoArgs, "No arguments. Usage: PACTwareDtmInstaller <file.dtmpkg|folder> [-y] [-nugetsrc:<folder>]");
            string package = null, baseDir = null;
            foreach (string a in args)
            {
                if (a.StartsWith("-nugetsrc:", StringComparison.OrdinalIgnoreCase))
                    baseDir = LocalPath(a.Substring(10));
                else if (!a.StartsWith("-") && package == null)
                    package = LocalPath(a);   // other switches (-y): nothing is ever asked
            }
            if (string.IsNullOrEmpty(package))
                return Fail(NoPackage, "No DTM package file or folder given.");

            List<string> files = new List<string>();
            if (File.Exists(package))
                files.Add(package);
            else if (Directory.Exists(package))
            {
                files.AddRange(Directory.GetFiles(package, "*.dtmpkg").OrderBy(f => f, StringComparer.OrdinalIgnoreCase));
                if (files.Count == 0)
                    return Fail(NoPackageInFolder, "No .dtmpkg file in " + package);
            }
            else
                return Fail(PathNotFound, "Not found: " + package);

            if (string.IsNullOrEmpty(baseDir))
                baseDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "FDT3");
            string dtmsDir = Path.Combine(baseDir, "DTMs");
            try { Directory.CreateDirectory(dtmsDir); }
            catch (Exception ex) { return Fail(BaseNotCreated, "Cannot create " + dtmsDir + ": " + ex.Message); }

            foreach (string file in files)
            {
                int rc = Install(file, dtmsDir);
                if (rc != Ok)
                    return rc;
            }
            return Ok;
        }

        // Installs one package; the target folder is removed again when unpacking fails.
        public static int Install(string file, string dtmsDir)
        {
            ZipArchive zip;
            try { zip = ZipFile.OpenRead(file); }
            catch (Exception ex) { return Fail(InstallFailed, "Not a DTM package: " + file + ": " + ex.Message); }
            using (zip)
            {
                ZipArchiveEntry manifestEntry = zip.Entries.FirstOrDefault(e => string.Equals(EntryPath(e), ManifestName, StringComparison.OrdinalIgnoreCase));
                if (manifestEntry == null)
                    return Fail(NoManifest, "No " + ManifestName + " in " + file);
                XElement manifest;
                try
                {
                    using (Stream s = manifestEntry.Open())
                        manifest = XDocument.Load(s).Root;
                }
                catch (Exception ex) { return Fail(NoManifest, "Manifest unreadable: " + ex.Message); }

                string folderName = string.Join(".", new[] { "Vendor", "Name", "Version" }.Select(n => Value(manifest, n)));
                if (folderName.Split('.').Any(string.IsNullOrEmpty) || folderName.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
                    return Fail(NoDeployPath, "Manifest lacks a valid Vendor, Name or Version: " + folderName);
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

        // Attribute or child element of the manifest root, the name matched without case.
        private static string Value(XElement root, string name)
        {
            XAttribute a = root.Attributes().FirstOrDefault(x => string.Equals(x.Name.LocalName, name, StringComparison.OrdinalIgnoreCase));
            if (a != null)
                return a.Value.Trim();
            XElement e = root.Elements().FirstOrDefault(x => string.Equals(x.Name.LocalName, name, StringComparison.OrdinalIgnoreCase));
            return e == null ? null : e.Value.Trim();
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
