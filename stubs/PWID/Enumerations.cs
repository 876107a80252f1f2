// Stand-in for the frame's interface library (PWID): enumerations.
using System;

namespace PWID.Enumerations
{
    // Older (ebdsi...) and newer names for the same request share one value.
    public enum PACTwareEnumUserinterfaceType
    {
        Unknown = 0,
        ebdsiDefaultShow = 1,
        ebdsiApplication = 2,
        PAC_APPLICATION = ebdsiApplication,
        Properties = ebdsiApplication,
        ebdsiSecondairyInterface = 3,
        Rtf = ebdsiSecondairyInterface,
        FunctionId = ebdsiSecondairyInterface,
        Standard = ebdsiSecondairyInterface,
        UserTyp = 4,
        Dialog = 5,
        StatusDlg = 6,
        XML = 7,
        Cascading = 8,
        EnumUiAdjustment = 20,
        EnumUiAssetmanagement,
        EnumUiAuditTrail,
        EnumUiAutogeneratorn,
        EnumUiBackbone,
        EnumUiBasepar,
        EnumUiBasicvComparison,
        EnumUiExpertModecommissioning,
        EnumUiExpertModediagnostic,
        EnumUiExpertModeforcer,
        EnumUiIdentification,
        EnumUiMainOperationView,
        EnumUiOnlineComparison,
        EnumUiOnlineOnlyUpDownload,
        EnumUiUplDownlSimpl,
    }

    public enum PACTwareEnumWindowDisplayTyp
    {
        ebdwdtFormUnknown = 0,
    }

    // Message box buttons, icons and default button; the four spellings of each flag are aliases.
    [Flags]
    public enum PACTwareEnumMessageTypes
    {
        OK = 1,
        YesNo = 2,
        MB_YESNO = YesNo,
        PAC_YESNO = YesNo,
        Error = 4,
        PAC_IMAGE_ERROR = Error,
        Question = 8,
        MB_ICONQUESTION = Question,
        Warning = 16,
        Information = 32,
        DefaultNo = 64,
        MB_DEFBUTTON2 = DefaultNo,
        PACTware_MB_OK_Information = OK | Information,
        PACTware_MB_YESNO_Question = YesNo | Question,
    }

    public enum PACTwareEnumMessageReturn
    {
        OK = 1,
        Yes = 6,
        IDYES = Yes,
        PACTware_IDYES = Yes,
        PAC_RET_BTN_YES = Yes,
        No = 7,
    }

    public enum PACTwareEnumNodeOnlineState
    {
        Offline = 0,
        Connecting = 1,
        Online = 2,
        ebdosDevice = Online,
        OnlineProtected = 3,
        ebdosParameter = OnlineProtected,
        Disconnecting = 4,
    }

    public enum PACTwareEnumNodeChangeState
    {
        Unchanged = 0,
        OK = Unchanged,
        Synchron = Unchanged,
        New = 1,
        Modified = 2,
        Changed = Modified,
        PersistentModified = 3,
    }

    public enum PACTwareEnumDeviceChangeState
    {
    }

    public enum PACTwareEnumObjectTyp
    {
        CatalogueNode,
        EnumObjectTypProjectNode,
        Channelnode,
    }

    public enum PACTwareEnumProjectNodeTyp
    {
        ASSET,
        Channel,
    }

    public enum PACTwareEnumProjectNodeState
    {
        UNDEFINED,
        State_OK,
    }

    public enum PACTwareEnumProjectNodeDiagnosisSource
    {
        ebdpndsUnknownSource,
        Device,
        Instance,
        Protocol,
    }

    public enum PACTwareEnumProjectNodeDiagnosisState
    {
        Unknown = 0,
        UndefinedState = Unknown,
        ebdpndsErrorDuringReadout,
        ebdpndsScanNotSupported,
        // The device's own state (NE 107), as a diagnosis scan component reads it.
        ebdpndsOK,
        ebdpndsMaintenanceRequired,
        ebdpndsOffSpecification,
        ebdpndsCheckFunction,
        ebdpndsFailure,
    }

    public enum PACTwareEnumDeviceUseCase
    {
        Download,
        Upload,
        UploadAfterTopologyScan,
        FrameCommunication,
        CommunicationSupport,
        GenericNode,
    }

    public enum PACTwareEnumMenuTyp
    {
        Device,
        DeviceExtended,
        Print,
    }

    public enum PACTwareEnumDocumentClassification
    {
        User,
    }

    public enum PACTwareEnumDebugOutputLevel
    {
        Error = 1,
    }
}

namespace PWID.Intern.Enumerations
{
    // Functions the frame asks a project node about (IPACTwareProjectNodeInt.FunctionAvailable).
    public enum PACTwareEnumNodeFunction
    {
        Name,
        Caption,
        LoadIP,
        StoreIP,
    }
}
