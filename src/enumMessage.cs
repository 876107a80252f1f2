namespace PWDO_FDT
{
    /// <summary>
    /// Message keys; their names are likely used to look up localized texts.
    /// </summary>
    internal enum enumMessage
    {
        DeleteDtmFailed,
        DtmNotInstalled,
        CatalogueEntryNotFound,
        InvalidProjectFile,
        UpdateTagNameFailed,
        CancelScanDtms,
        CloseUIFailed,
        NoConnection,
        ScanRequestRejected,
        MoveDtmFailed,
        UserInterfaceRequestTimeout,
        AddNodeNoCommunicationChannel,
    }
}
