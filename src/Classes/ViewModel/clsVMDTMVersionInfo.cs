/*
 * Gathers display strings about a DTM catalogue entry, and optionally a project instance, for an
 * info view. The constructor does every lookup once. It formats the device variants and reads
 * device-type information from the type XML when the provider implements ITypeInfoProviderFdt1,
 * falling back to the description. It then resolves the DTM component and file, either from a
 * DtmConfiguration.manifest under Common Program Files\FDT\DTMs when there is no ProgId, or from
 * the registry via the ProgId. The properties return these cached strings or read straight from
 * the catalogue node.
 */
using PWID.Classes;
using PWID.Interfaces;
using PWUtil5;
using System;
using System.IO;
using System.Reflection;
using System.Xml;

namespace PWDO_FDT.Classes.ViewModel
{
    class clsVMDTMVersionInfo : PWUtil.WPF.Classes.ViewModel.clsVMBase
    {
        IPACTwareCatalogueNode m_CatalogueNode;
        /// <summary>
        /// This is null when only a catalogue entry is shown; Device then uses the catalogue name.
        /// </summary>
        IPACTwareProjectNode m_ProjectNode;

        /// <summary>
        /// These start empty, so any value that cannot be resolved shows as an empty string.
        /// </summary>
        private string m_DeviceVariants = "";
        private string m_DeviceInfo = "";
        private string m_DTMComponent = "";
        private string m_DTMFile = "";

        public clsVMDTMVersionInfo(IPACTwareCatalogueNode catnode, IPACTwareProjectNode projnod = null)
        {
            this.m_CatalogueNode = catnode;
            this.m_ProjectNode = projnod;

            var info = catnode as IPACTwareCatalogueNodeInfo;
            if (info != null)
            {
                this.m_DeviceVariants = "";
                // Each variant becomes one line, "- Name (OrderCode)", with the parentheses left
                // out when the order code is empty. For example, X with code 123 and Y with none
                // give "- X (123)\n- Y".
                foreach (var variant in info.DeviceVariants)
                {
                    if (!string.IsNullOrEmpty(this.m_DeviceVariants))
                    {
                        this.m_DeviceVariants += "\n";
                    }
                    this.m_DeviceVariants += "- " + variant.Name;
                    if (!string.IsNullOrEmpty(variant.OrderCode))
                    {
                        this.m_DeviceVariants += " (" + variant.OrderCode + ")";
                    }
                }
            }

            if (catnode is clsCatalogueNode && (catnode as clsCatalogueNode).TypeInfoProvider is OEMFDTContainer.Runtime.ITypeInfoProviderFdt1)
            {
                var xml = new clsXml();
                xml.XmlStream = catnode.DeviceTypeId;
                // Line endings are normalised to CRLF. Every LF first becomes CRLF, then the
                // doubled CR this makes in existing CRLF text collapses back, so "a\r\nb" becomes
                // "a\r\r\nb" and then "a\r\nb".
                m_DeviceInfo = xml.GetInformation("fdt:DtmDeviceType/deviceTypeInformation", null, "").Replace("\n", "\r\n").Replace("\r\r", "\r");
            }
            // The description is also used when the XML path yields an empty string.
            if (string.IsNullOrEmpty(m_DeviceInfo))
            {
                m_DeviceInfo = catnode.Description;
            }
            if (string.IsNullOrEmpty(catnode.ProgId))
            {
                // Without a ProgId, the DtmRootPath itself is shown as the component and names the
                // folder searched below.
                m_DTMComponent = catnode.DtmRootPath;
                var path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles), "FDT\\DTMs\\" + catnode.DtmRootPath);
                var manifestfile = Path.Combine(path, "DtmConfiguration.manifest");
                if (File.Exists(manifestfile))
                {
                    // Any failure reading or parsing the manifest is swallowed, and DTMFile stays
                    // empty because it is assigned only at the end.
                    try
                    {
                        var xml = new clsXml();
                        XmlElement assemblyNameElement = null;
                        xml.XmlStream = File.ReadAllText(manifestfile);
                        assemblyNameElement = xml.GetFirstElement("//x:DtmConfigurationManifest/x:DtmDeviceModel/x:AssemblyName", null);
                        if (assemblyNameElement != null)
                        {
                            var assemblyName = new AssemblyName(assemblyNameElement.InnerText);
                            // Only the simple name from the assembly name is kept and ".dll" is
                            // appended. For example, "Foo, Culture=neutral" gives path\Foo.dll.
                            m_DTMFile = Path.Combine(path, assemblyName.Name) + ".dll";
                        }
                    }
                    catch
                    {
                    }
                }
            }
            else
            {
                this.m_DTMComponent = catnode.ProgId;
                // The CLSID is looked up under the ProgId in HKEY_CLASSES_ROOT. If it is empty,
                // DTMFile stays empty.
                var clsid = Convert.ToString(clsRegistry.GetRegValue(Microsoft.Win32.Registry.ClassesRoot, catnode.ProgId, "Clsid", "", ""));
                if (!string.IsNullOrEmpty(clsid))
                {
                    m_DTMFile = Convert.ToString(clsRegistry.GetRegValue(Microsoft.Win32.Registry.ClassesRoot, @"CLSID\" + clsid, "InprocServer32", "CodeBase", ""));
                    // When the CodeBase value is empty, the file falls back to InprocServer32's
                    // default value.
                    if (string.IsNullOrEmpty(m_DTMFile))
                    {
                        m_DTMFile = Convert.ToString(clsRegistry.GetRegValue(Microsoft.Win32.Registry.ClassesRoot, @"CLSID\" + clsid, "InprocServer32", "", ""));
                    }
                }
            }
        }

        public string Device
        {
            // The project instance's device name is preferred when a project node was given.
            get { return this.m_ProjectNode == null ? this.m_CatalogueNode.Name : this.m_ProjectNode.DeviceName; }
        }
        public string DeviceInfo
        {
            get { return this.m_DeviceInfo; }
        }
        public string DeviceVariants
        {
            get { return this.m_DeviceVariants; }
        }
        public string DeviceVendor
        {
            // This returns the same Vendor as DTMVendor.
            get { return this.m_CatalogueNode.Vendor; }
        }
        public string DeviceVersion
        {
            get { return this.m_CatalogueNode.DeviceTypeVersionDisplayString(); }
        }
        public string DTM
        {
            get { return this.m_CatalogueNode.Name; }
        }
        public string DTMComponent
        {
            get { return this.m_DTMComponent; }
        }
        public string DTMFile
        {
            get { return this.m_DTMFile; }
        }
        public string DTMVendor
        {
            get { return this.m_CatalogueNode.Vendor; }
        }
        public string DTMVersion
        {
            get { return this.m_CatalogueNode.DTMVersionDisplayString(); }
        }
        public string DTMFDTVersion
        {
            get { return this.m_CatalogueNode.SpecVersion; }
        }
    }
}
