namespace PWDO_FDT
{
    /// <summary>
    /// Message keys; modMessage looks each name up in the "Errors" section of the language.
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
