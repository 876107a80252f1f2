// Stand-in for the FDT container runtime (OEMFDTContainer.Runtime): the runtime frame that owns the DTM catalogue, creates and loads DTM instances and holds the frame's FDT container.
using System;
using System.Collections.Generic;
using System.IO;
using PWID.Interfaces;

namespace OEMFDTContainer.Runtime
{
    public interface IRuntimeFactory
    {
        ITypeInfoProvider CreateTypeInfoProvider(IDeviceTypeInfoEntry entry);
    }

    public interface IRuntimeFrame
    {
        IRuntimeFactory RuntimeFactory { get; }
        IDtmCatalog DtmCatalog { get; }
        Jigfdt.Fdt100.IFdtContainer FdtContainer { get; }
        void SetFdtContainer(Jigfdt.Fdt100.IFdtContainer container);
        IDTMListItem CreateDtm(IDeviceTypeInfoEntry entry);
        IDTMListItem LoadDtm(IDeviceTypeInfoEntry entry, string systemTag, string data);
    }

    public class RuntimeFactory : IRuntimeFactory
    {
        public ITypeInfoProvider CreateTypeInfoProvider(IDeviceTypeInfoEntry entry)
        {
            return new TypeInfoProvider(entry);
        }
    }

    // The runtime's own FDT container: schema path and data set locks of the DTM instances.
    public class RuntimeFdtContainer : Jigfdt.Fdt100.IFdtContainer
    {
        private readonly string m_SchemaPath;
        private readonly HashSet<string> m_Locked = new HashSet<string>();

        public RuntimeFdtContainer(string schemaPath)
        {
            m_SchemaPath = schemaPath;
        }

        public string GetXmlSchemaPath()
        {
            return m_SchemaPath;
        }

        public bool LockDataSet(string systemTag)
        {
            lock (m_Locked) { return m_Locked.Add(systemTag); }
        }

        public bool UnlockDataSet(string systemTag)
        {
            lock (m_Locked) { return m_Locked.Remove(systemTag); }
        }

        public bool SaveRequest(string systemTag)
        {
            lock (m_Locked) { return !m_Locked.Contains(systemTag); }
        }
    }

    // DTM instances are opened through the open function; without one a DTM counts as not installed.
    public class DtmRuntimeFrame : IRuntimeFrame
    {
        private readonly IRuntimeFactory m_Factory = new RuntimeFactory();
        private readonly IDtmCatalog m_Catalog;
        private readonly Jigfdt.Fdt100.IFdtContainer m_OwnContainer;
        private readonly Func<DtmListItem, IDTMProxy> m_Open;

        public DtmRuntimeFrame(IDtmCatalog catalog, Jigfdt.Fdt100.IFdtContainer ownContainer, Func<DtmListItem, IDTMProxy> open)
        {
            m_Catalog = catalog;
            m_OwnContainer = ownContainer;
            m_Open = open;
        }

        public IRuntimeFactory RuntimeFactory
        {
            get { return m_Factory; }
        }

        public IDtmCatalog DtmCatalog
        {
            get { return m_Catalog; }
        }

        public Jigfdt.Fdt100.IFdtContainer FdtContainer
        {
            get { return m_OwnContainer; }
        }

        // The frame's container, which the DTMs call back.
        public Jigfdt.Fdt100.IFdtContainer FrameContainer { get; private set; }

        public void SetFdtContainer(Jigfdt.Fdt100.IFdtContainer container)
        {
            FrameContainer = container;
        }

        public IDTMListItem CreateDtm(IDeviceTypeInfoEntry entry)
        {
            return LoadDtm(entry, Guid.NewGuid().ToString("B").ToUpperInvariant(), null);
        }

        public IDTMListItem LoadDtm(IDeviceTypeInfoEntry entry, string systemTag, string data)
        {
            return new DtmListItem(systemTag, entry, data, m_Open);
        }
    }

    public static class RuntimeFrameFactory
    {
        public static IRuntimeFrame CreateRuntimeFrame(IPACTwareSystemInformation systemInformation)
        {
            string catalogFile = Path.Combine(systemInformation.CommonAppSettingsPath ?? "", "DtmCatalog.txt");
            IDtmCatalog catalog = new DtmCatalog(() => new IDeviceTypeInfoEntry[0], catalogFile);
            return new DtmRuntimeFrame(catalog, new RuntimeFdtContainer(systemInformation.XMLSchemaPath), null);
        }
    }

    // Start-up of the FDT 3 part of the runtime; done once per process.
    public static class RuntimeFrameFdt3Initializer
    {
        private static readonly object s_Lock = new object();

        public static bool Initialized { get; private set; }

        public static void Initialize(bool reinitialize)
        {
            lock (s_Lock)
            {
                if (Initialized && !reinitialize)
                    return;
                Initialized = true;
            }
        }
    }
}
