// Stand-in for the FDT container runtime (OEMFDTContainer.Runtime): catalogue entries read from DTM description files
// (<Path>\Dtms\*.xml for FDT 1.2 stand-in DTMs, manifests under <Path>\Fdt3\DTMs\<package>\ for FDT 3 DTMs; format in stubs/Dtms/README-format.md).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using Fdt;

namespace OEMFDTContainer.Runtime
{
    internal class VendorEntry : IVendorEntry
    {
        public string Name { get; set; }
    }

    internal class ProtocolEntry : IProtocolEntry
    {
        public Guid ProtocolId { get; set; }
        public string Name { get; set; }
    }

    internal class DataSetFormatEntry : IDataSetFormatEntry, ISupportedDataSetFormatEntry
    {
        public Guid Id { get; set; }
        public Guid ID { get { return Id; } }
        public string Description { get; set; }
        public string SupportLevel { get { return "full"; } }
    }

    internal class ClassificationEntry : IDeviceClassificationEntry
    {
        public string Classification { get; set; }
        public string Domain { get; set; }
        public IDeviceTypeInfoEntry[] DeviceTypes { get; set; }
    }

    internal class IdentificationEntry : IDeviceIdentificationEntry
    {
        public SimpleIdentAttribute ProtocolID { get; set; }
        public string FDTXmlType { get; set; }
        public string FdtXml { get; set; }
    }

    internal class DtmInfoEntry : IDtmInfoEntryFdt1
    {
        public string DtmRootPath { get; set; }
        public string Version { get; set; }
        public string Date { get; set; }
        public string ProgId { get; set; }
        public string DtmInfoXml { get; set; }
    }

    internal class DtmInfoEntryFdt3 : IDtmInfoEntry
    {
        public string DtmRootPath { get; set; }
        public string Version { get; set; }
        public string Date { get; set; }
    }

    // One DTM type from a description file (root element DtmType). The DTM implementation reads its
    // channels and parameters from Document.
    public class DescriptionEntry : IDeviceTypeInfoEntry
    {
        private DescriptionEntry() { }

        public string Id { get; private set; }
        public string Name { get; private set; }
        public IVendorEntry Vendor { get; private set; }
        public string Version { get; private set; }
        public string Date { get; private set; }
        public Version FdtVersion { get; private set; }
        public string FDTXml { get; private set; }
        public Icon DeviceIcon { get { return null; } }
        public IDtmInfoEntry DTM { get; private set; }
        public IProtocolEntry[] SupportedProtocols { get; private set; }
        public IProtocolEntry[] RequiredProtocols { get; private set; }
        public IDataSetFormatEntry CurrentDataSetFormatInfo { get; private set; }
        public ISupportedDataSetFormatEntry[] SupportedDataSetFormatInfos { get; private set; }
        public IDeviceClassificationEntry[] Classifications { get; private set; }
        public IDeviceIdentificationEntry[] DeviceIdentifications { get; private set; }

        public string ImplementationType { get; private set; }
        public string DeviceType { get; private set; }
        public string Description { get; private set; }
        public XmlElement Document { get; private set; }

        // All description files of a folder (pattern *.xml, files without a DtmType root are skipped).
        public static List<DescriptionEntry> ReadFolder(string folder, bool fdt3)
        {
            List<DescriptionEntry> result = new List<DescriptionEntry>();
            if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder))
                return result;
            string[] files = Directory.GetFiles(folder, "*.xml");
            Array.Sort(files, StringComparer.OrdinalIgnoreCase);
            foreach (string file in files)
            {
                DescriptionEntry entry = Read(file, fdt3);
                if (entry != null)
                    result.Add(entry);
            }
            return result;
        }

        public static DescriptionEntry Read(string file, bool fdt3)
        {
            XmlDocument doc = new XmlDocument();
            try { doc.Load(file); }
            catch (XmlException) { return null; }
            XmlElement root = doc.DocumentElement;
            if (root == null || root.LocalName != "DtmType" || root.GetAttribute("id").Length == 0)
                return null;
            DescriptionEntry e = new DescriptionEntry();
            e.Document = root;
            e.Id = root.GetAttribute("id");
            e.Name = Attr(root, "name", e.Id);
            e.Vendor = new VendorEntry { Name = Attr(root, "vendor", "") };
            e.Version = Attr(root, "version", "1.0.0");
            e.Date = Attr(root, "date", "");
            e.FdtVersion = new Version(Attr(root, "fdtVersion", fdt3 ? "3.0" : "1.2"));
            e.ImplementationType = Attr(root, "class", "DtmStandIn.DeviceDtm");
            e.DeviceType = Attr(root, "deviceType", e.Id);
            e.Description = Attr(root, "description", "");
            e.FDTXml = "<fdt:DtmDeviceType xmlns:fdt=\"x-schema:FDTDataTypesSchema.xml\"><deviceTypeInformation>" + Escape(e.Description.Length > 0 ? e.Description : e.Name) + "</deviceTypeInformation></fdt:DtmDeviceType>";
            string folder = Path.GetDirectoryName(file) + Path.DirectorySeparatorChar;
            if (e.FdtVersion.Major == 1)
                e.DTM = new DtmInfoEntry
                {
                    DtmRootPath = folder,
                    Version = e.Version,
                    Date = e.Date,
                    ProgId = Attr(root, "progId", e.Id),
                    DtmInfoXml = "<fdt:VersionInformation name=\"" + Escape(e.Name) + "\" vendor=\"" + Escape(e.Vendor.Name) + "\" version=\"" + Escape(e.Version) + "\" date=\"" + Escape(e.Date) + "\"/>\n"
                        + "<DtmDeviceType id=\"" + Escape(e.Id) + "\" name=\"" + Escape(e.Name) + "\"/>\n"
                };
            else
                e.DTM = new DtmInfoEntryFdt3 { DtmRootPath = folder, Version = e.Version, Date = e.Date };

            List<IProtocolEntry> supported = new List<IProtocolEntry>();
            List<IProtocolEntry> required = new List<IProtocolEntry>();
            List<IDeviceIdentificationEntry> idents = new List<IDeviceIdentificationEntry>();
            foreach (XmlElement p in root.SelectNodes("Protocol"))
            {
                ProtocolEntry pe = new ProtocolEntry { ProtocolId = new Guid(p.GetAttribute("id")), Name = p.GetAttribute("name") };
                if (p.GetAttribute("use") == "supported")
                    supported.Add(pe);
                else
                {
                    required.Add(pe);
                    idents.Add(new IdentificationEntry
                    {
                        ProtocolID = new SimpleIdentAttribute(pe.Name, pe.ProtocolId.ToString()),
                        FDTXmlType = "DeviceIdentification",
                        FdtXml = "<DeviceIdentification protocol=\"" + Escape(pe.Name) + "\" manufacturer=\"" + Escape(e.Vendor.Name) + "\" deviceType=\"" + Escape(e.DeviceType) + "\"/>"
                    });
                }
            }
            e.SupportedProtocols = supported.ToArray();
            e.RequiredProtocols = required.ToArray();
            e.DeviceIdentifications = idents.ToArray();

            DataSetFormatEntry format = new DataSetFormatEntry { Id = StableGuid(e.Id), Description = e.Name + " data set" };
            e.CurrentDataSetFormatInfo = format;
            e.SupportedDataSetFormatInfos = new ISupportedDataSetFormatEntry[] { format };
            string classification = Attr(root, "classification", "");
            e.Classifications = classification.Length == 0 ? new IDeviceClassificationEntry[0] : new IDeviceClassificationEntry[]
            {
                new ClassificationEntry { Classification = classification, Domain = Attr(root, "domain", ""), DeviceTypes = new IDeviceTypeInfoEntry[] { e } }
            };
            return e;
        }

        public static string Attr(XmlElement element, string name, string defaultValue)
        {
            return element.HasAttribute(name) ? element.GetAttribute(name) : defaultValue;
        }

        public static string Escape(string text)
        {
            return System.Security.SecurityElement.Escape(text ?? "");
        }

        private static Guid StableGuid(string text)
        {
            using (MD5 md5 = MD5.Create())
                return new Guid(md5.ComputeHash(Encoding.UTF8.GetBytes(text)));
        }
    }
}
