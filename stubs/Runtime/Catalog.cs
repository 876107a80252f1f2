// Stand-in for the FDT container runtime (OEMFDTContainer.Runtime): DTM catalogue, catalogue entries, type info providers.
using System;
using System.Collections.Generic;
using System.Drawing;

namespace OEMFDTContainer.Runtime
{
    public interface IVendorEntry
    {
        string Name { get; }
    }

    public interface IProtocolEntry
    {
        Guid ProtocolId { get; }
        string Name { get; }
    }

    public interface IDataSetFormatEntry
    {
        Guid Id { get; }
        string Description { get; }
    }

    public interface ISupportedDataSetFormatEntry
    {
        Guid ID { get; }
        string Description { get; }
        string SupportLevel { get; }
    }

    public interface IDeviceIdentificationEntry
    {
        Fdt.SimpleIdentAttribute ProtocolID { get; }
        string FDTXmlType { get; }
        string FdtXml { get; }
    }

    public interface IDeviceClassificationEntry
    {
        string Classification { get; }
        string Domain { get; }
        IDeviceTypeInfoEntry[] DeviceTypes { get; }
    }

    public interface IDtmInfoEntry
    {
        string DtmRootPath { get; }
        string Version { get; }
        string Date { get; }
    }

    public interface IDtmInfoEntryFdt1 : IDtmInfoEntry
    {
        string ProgId { get; }
        string DtmInfoXml { get; }
    }

    public interface IDeviceTypeInfoEntry
    {
        string Id { get; }
        string Name { get; }
        IVendorEntry Vendor { get; }
        string Version { get; }
        string Date { get; }
        Version FdtVersion { get; }
        string FDTXml { get; }
        Icon DeviceIcon { get; }
        IDtmInfoEntry DTM { get; }
        IProtocolEntry[] SupportedProtocols { get; }
        IProtocolEntry[] RequiredProtocols { get; }
        IDataSetFormatEntry CurrentDataSetFormatInfo { get; }
        ISupportedDataSetFormatEntry[] SupportedDataSetFormatInfos { get; }
        IDeviceClassificationEntry[] Classifications { get; }
        IDeviceIdentificationEntry[] DeviceIdentifications { get; }
    }

    public enum DTMDeviceState
    {
        Offline = 0,
        Online = 1
    }

    public interface IDeviceBitmaps
    {
        Bitmap GetBitmap(DTMDeviceState state);
    }

    public interface IHelpInfo
    {
        string Label { get; }
        string Help { get; }
        string LCID { get; }
        string FileUrl { get; }
        string Parameters { get; }
    }

    public interface IDeviceTypeVariantFdt1
    {
        string Variant { get; }
        string VariantInfo { get; }
        string OrderCode { get; }
    }

    public class DtmTypeInfo
    {
        public string Descriptor { get; set; }
    }

    public interface ITypeInfoProvider
    {
        string Descriptor { get; }
        IHelpInfo[] HelpInfos { get; }
    }

    public interface ITypeInfoProviderFdt1 : ITypeInfoProvider
    {
        IDeviceBitmaps DeviceBitmaps { get; }
        IDeviceTypeVariantFdt1[] Fdt12XDeviceTypeVariants { get; }
    }

    public interface ITypeInfoProviderFdt2 : ITypeInfoProvider
    {
        DtmTypeInfo Fdt2TypeInfo { get; }
    }

    public interface ITypeInfoProviderFdt3 : ITypeInfoProvider
    {
    }

    // Type information of one catalogue entry; the texts come from the entry itself (FDT 1.x entries
    // also give a device bitmap, FDT 3 entries only the descriptor).
    public class TypeInfoProvider : ITypeInfoProviderFdt3
    {
        protected readonly IDeviceTypeInfoEntry m_Entry;

        public TypeInfoProvider(IDeviceTypeInfoEntry entry)
        {
            m_Entry = entry;
        }

        public string Descriptor
        {
            get
            {
                DescriptionEntry d = m_Entry as DescriptionEntry;
                return d != null && d.Description.Length > 0 ? d.Description : (m_Entry == null ? null : m_Entry.Name);
            }
        }

        public IHelpInfo[] HelpInfos
        {
            get { return new IHelpInfo[0]; }
        }
    }

    public class TypeInfoProviderFdt1 : TypeInfoProvider, ITypeInfoProviderFdt1, IDeviceBitmaps
    {
        public TypeInfoProviderFdt1(IDeviceTypeInfoEntry entry) : base(entry) { }

        public IDeviceBitmaps DeviceBitmaps
        {
            get { return this; }
        }

        public IDeviceTypeVariantFdt1[] Fdt12XDeviceTypeVariants
        {
            get { return new IDeviceTypeVariantFdt1[0]; }
        }

        // A plain 16x16 picture: grey offline, green online.
        public Bitmap GetBitmap(DTMDeviceState state)
        {
            Bitmap bmp = new Bitmap(16, 16);
            using (Graphics g = Graphics.FromImage(bmp))
            {
                g.Clear(Color.Transparent);
                g.FillRectangle(state == DTMDeviceState.Online ? Brushes.ForestGreen : Brushes.Gray, 2, 2, 12, 12);
            }
            return bmp;
        }
    }

    public class ProgressEventArgs : System.EventArgs
    {
        public ProgressEventArgs(float progress, string message)
        {
            Progress = progress;
            Message = message;
        }

        public float Progress { get; private set; }
        public string Message { get; private set; }
    }

    public delegate void DtmCatalogUpdatedHandler(object sender, string resultMessage);

    public class DtmCatalogEvents
    {
        public event DtmCatalogUpdatedHandler Updated;
        public event EventHandler<ProgressEventArgs> Progress;

        internal void RaiseProgress(object sender, float progress, string message)
        {
            EventHandler<ProgressEventArgs> handler = Progress;
            if (handler != null)
                handler(sender, new ProgressEventArgs(progress, message));
        }

        internal void RaiseUpdated(object sender, string resultMessage)
        {
            DtmCatalogUpdatedHandler handler = Updated;
            if (handler != null)
                handler(sender, resultMessage);
        }
    }

    public interface IDtmCatalog
    {
        DtmCatalogEvents Events { get; }
        IDeviceTypeInfoEntry[] DeviceTypes { get; }
        void Update();
        void StopUpdate();
        void Save();
    }

    public interface IDtmCatalogFdt2
    {
        Fdt.Dtm.DeviceIdentInfo[] DeviceIdentInfoByProtocolQuery(string deviceTypeId, BusProtocol protocol);
    }

    // The DTM catalogue: the list of installed DTM types. Update re-reads the list from its
    // source and reports progress and the end through Events.
    public class DtmCatalog : IDtmCatalog, IDtmCatalogFdt2
    {
        private readonly object m_Lock = new object();
        private readonly DtmCatalogEvents m_Events = new DtmCatalogEvents();
        private readonly Func<IEnumerable<IDeviceTypeInfoEntry>> m_Source;
        private readonly string m_CatalogFile;
        private List<IDeviceTypeInfoEntry> m_Entries = new List<IDeviceTypeInfoEntry>();
        private volatile bool m_StopRequested;

        // source lists the installed DTM types; catalogFile (may be null) keeps the ids of the
        // catalogue as of the last Save, so a new instance starts with those types.
        public DtmCatalog(Func<IEnumerable<IDeviceTypeInfoEntry>> source, string catalogFile)
        {
            m_Source = source;
            m_CatalogFile = catalogFile;
            if (!string.IsNullOrEmpty(catalogFile) && System.IO.File.Exists(catalogFile) && source != null)
            {
                HashSet<string> saved = new HashSet<string>();
                foreach (string line in System.IO.File.ReadAllLines(catalogFile))
                    saved.Add(line.Split('\t')[0]);
                foreach (IDeviceTypeInfoEntry entry in source())
                    if (saved.Contains(entry.Id))
                        m_Entries.Add(entry);
            }
        }

        public DtmCatalogEvents Events
        {
            get { return m_Events; }
        }

        public IDeviceTypeInfoEntry[] DeviceTypes
        {
            get { lock (m_Lock) { return m_Entries.ToArray(); } }
        }

        public void Update()
        {
            m_StopRequested = false;
            List<IDeviceTypeInfoEntry> found = new List<IDeviceTypeInfoEntry>();
            if (m_Source != null)
                found.AddRange(m_Source());
            for (int i = 0; i < found.Count; i++)
            {
                if (m_StopRequested)
                    return;
                m_Events.RaiseProgress(this, 100f * (i + 1) / found.Count, found[i].Name);
            }
            if (m_StopRequested)
                return;
            lock (m_Lock) { m_Entries = found; }
            m_Events.RaiseUpdated(this, found.Count + " DTM types found");
        }

        public void StopUpdate()
        {
            m_StopRequested = true;
        }

        public void Save()
        {
            if (string.IsNullOrEmpty(m_CatalogFile))
                return;
            List<string> lines = new List<string>();
            foreach (IDeviceTypeInfoEntry entry in DeviceTypes)
                lines.Add(entry.Id + "\t" + entry.Name);
            System.IO.File.WriteAllLines(m_CatalogFile, lines.ToArray());
        }

        // One ident info per device identification the type declares for the protocol.
        public Fdt.Dtm.DeviceIdentInfo[] DeviceIdentInfoByProtocolQuery(string deviceTypeId, BusProtocol protocol)
        {
            List<Fdt.Dtm.DeviceIdentInfo> result = new List<Fdt.Dtm.DeviceIdentInfo>();
            foreach (IDeviceTypeInfoEntry entry in DeviceTypes)
            {
                if (entry.Id != deviceTypeId || entry.DeviceIdentifications == null)
                    continue;
                foreach (IDeviceIdentificationEntry ident in entry.DeviceIdentifications)
                {
                    Guid id;
                    if (ident.ProtocolID != null && Guid.TryParse(ident.ProtocolID.Value, out id) && id == protocol.ProtocolId)
                        result.Add(new Fdt.Dtm.DeviceIdentInfo { ProtocolId = id });
                }
            }
            return result.ToArray();
        }
    }
}
