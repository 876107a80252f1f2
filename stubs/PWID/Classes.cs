// Stand-in for the frame's interface library (PWID): data classes handed between frame and plug-in.
using System;
using System.Drawing;
using PWID.Enumerations;
using PWID.Interfaces;

namespace PWID.Classes
{
    public class PACTwareProtocol
    {
        public PACTwareProtocol(string id, string name)
        {
            Id = id;
            Name = name;
        }

        public string Id { get; }
        public string Name { get; }

        public override string ToString()
        {
            return Name;
        }
    }

    // One entry of a node's menu; Parent links an entry to the cascading entry it belongs to.
    public class PACTwareMenuItem
    {
        public PACTwareMenuItem(bool hasui, string caption, bool check, bool enabled, Icon icon, PACTwareMenuItem parent, PACTwareEnumUserinterfaceType uityp, string uitypinfo)
        {
            HasUserInterface = hasui;
            Caption = caption;
            Checked = check;
            Enabled = enabled;
            Icon = icon;
            Parent = parent;
            UiTyp = uityp;
            UiTypInfo = uitypinfo;
        }

        public bool HasUserInterface { get; }
        public string Caption { get; }
        public bool Checked { get; }
        public bool Enabled { get; }
        public Icon Icon { get; }
        public PACTwareMenuItem Parent { get; set; }
        public PACTwareEnumUserinterfaceType UiTyp { get; }
        public string UiTypInfo { get; }
    }

    // Which control shows a user interface, and the UI type/info to request it with.
    public class PACTwareUserInterfaceInformation
    {
        public PACTwareUserInterfaceInformation(string controlname)
            : this(controlname, PACTwareEnumWindowDisplayTyp.ebdwdtFormUnknown, PACTwareEnumUserinterfaceType.Unknown, "")
        {
        }

        public PACTwareUserInterfaceInformation(string controlname, PACTwareEnumWindowDisplayTyp displaytyp, PACTwareEnumUserinterfaceType uityp, string uitypinfo)
        {
            ControlName = controlname;
            DisplayTyp = displaytyp;
            UiTyp = uityp;
            UiTypInfo = uitypinfo;
        }

        public string ControlName { get; }
        public PACTwareEnumWindowDisplayTyp DisplayTyp { get; }
        public PACTwareEnumUserinterfaceType UiTyp { get; }
        public string UiTypInfo { get; }
    }

    public class PACTwareDiagnosisDataItem
    {
        public PACTwareDiagnosisDataItem(IPACTwareProjectNode node, PACTwareEnumProjectNodeDiagnosisState state, DateTime timestamp)
        {
            Node = node;
            State = state;
            TimeStamp = timestamp;
        }

        public IPACTwareProjectNode Node { get; }
        public PACTwareEnumProjectNodeDiagnosisState State { get; }
        public DateTime TimeStamp { get; }
    }

    public class PACTwareClassification
    {
        public PACTwareClassification(string classification)
        {
            Classification = classification;
        }

        public string Classification { get; }

        public override string ToString()
        {
            return Classification;
        }
    }

    public class PACTwareDatasetFormat
    {
        public PACTwareDatasetFormat(string id, string description, bool fullsupport)
        {
            Id = id;
            Description = description;
            FullSupport = fullsupport;
        }

        public string Id { get; }
        public string Description { get; }
        public bool FullSupport { get; }
    }

    public class PACTwareDeviceVariant
    {
        public PACTwareDeviceVariant(string name, string variantinfo, string ordercode)
        {
            Name = name;
            VariantInfo = variantinfo;
            OrderCode = ordercode;
        }

        public string Name { get; }
        public string VariantInfo { get; }
        public string OrderCode { get; }
    }

    public class PACTwareDocument
    {
        public PACTwareDocument(string label, string description, PACTwareEnumDocumentClassification classification, long lcid, string url, string mimetype, string version, string parameters)
        {
            Label = label;
            Description = description;
            Classification = classification;
            LCID = lcid;
            Url = url;
            MimeType = mimetype;
            Version = version;
            Parameters = parameters;
        }

        public string Label { get; }
        public string Description { get; }
        public PACTwareEnumDocumentClassification Classification { get; }
        public long LCID { get; }
        public string Url { get; }
        public string MimeType { get; }
        public string Version { get; }
        public string Parameters { get; }
    }
}
