// Stand-in for the FDT 1.2 interface library (Jigfdt.Fdt100): plain .NET interfaces, XML documents passed as strings.
namespace Jigfdt.Fdt100
{
    /// <summary>
    /// Declares no members in this stub, whereas the FDT 1.2 DTM interface has methods of its own
    /// that a DTM implements.
    /// </summary>
    public interface IDtm { }

    public interface IDtm2 { }

    /// <summary>
    /// Declares no members in this stub, whereas the FDT 1.2 BTM interface has methods of its own.
    /// </summary>
    public interface IBtm { }

    public interface IDtmOnlineParameter { }

    public interface IDtmSingleDeviceDataAccess { }

    public interface IDtmDocumentation
    {
        string GetDocumentation(string functionCall);
    }

    public interface IDtmParameter
    {
        string GetParameters(string parameterPath);
        bool SetParameters(string parameterPath, string xmlDocument);
    }

    public interface IDtmHardwareIdentification
    {
        bool ScanHardwareRequest(string invokeId, string request);
        bool CancelAction(string invokeId);
    }

    public interface IDtmChannel
    {
        IFdtChannelCollection GetChannels();
    }

    // 1-based collection of channels, as in FDT 1.2.
    public interface IFdtChannelCollection
    {
        int Count { get; }
        IFdtChannel Item(int index);
    }

    public interface IFdtChannel
    {
        string GetChannelPath();
    }

    public interface IFdtChannelScan
    {
        bool ScanRequest(string invokeId, string request);
        bool CancelAction(string invokeId);
    }

    public interface IFdtChannelSubTopology
    {
        bool ScanRequest(string invokeId);
    }

    public interface IFdtChannelSubTopology2
    {
        string SetChildrenAdresses(string deviceList);
    }

    public interface IFdtContainer
    {
        string GetXmlSchemaPath();
        bool LockDataSet(string systemTag);
        bool SaveRequest(string systemTag);
        bool UnlockDataSet(string systemTag);
    }

    public interface IDtmEvents
    {
        void OnApplicationClosed(string invokeId);
        void OnChannelFunctionChanged(string systemTag, string channelPath);
        void OnDownloadFinished(string invokeId, bool success);
        void OnErrorMessage(string systemTag, string errorMessage);
        void OnFunctionChanged(string systemTag);
        void OnInvokedFunctionFinished(string invokeId, bool success);
        void OnNavigation(string systemTag);
        void OnOnlineStateChanged(string systemTag, bool onlineState);
        void OnParameterChanged(string systemTag, string parameter);
        void OnPreparedToRelease(string systemTag);
        void OnPreparedToReleaseCommunication(string systemTag);
        void OnPrint(string systemTag, string functionCall);
        void OnProgress(string systemTag, string title, short percent, bool show);
        void OnScanResponse(string invokeId, string response);
        void OnUploadFinished(string invokeId, bool success);
    }

    public interface IDtmEvents2
    {
        void OnStateChanged(string systemTag, string xmlDocument);
    }

    public interface IDtmScanEvents
    {
        void OnScanHardwareResponse(string invokeId, string response);
        void OnScanResponse(string invokeId, string response);
    }

    public interface IDtmAuditTrailEvents
    {
        void OnAuditTrailEvent(string systemTag, string logEntry);
        bool OnEndTransaction(string systemTag);
        bool OnStartTransaction(string systemTag);
    }

    public interface IDtmRedundancyEvents
    {
        bool OnAddedRedundantChild(string systemTag, string channelPath);
        bool OnRemovedRedundantChild(string systemTag, string channelPath);
    }

    public interface IDtmSingleDeviceDataAccessEvents
    {
        void OnDeviceItemListChanged(string systemTag);
        void OnItemListResponse(string invokeId, string response);
        void OnReadResponse(string invokeId, string response);
        void OnWriteResponse(string invokeId, string response);
    }

    public interface IDtmSingleInstanceDataAccessEvents
    {
        void OnInstanceItemListChanged(string systemTag);
    }

    public interface IFdtActiveX
    {
        bool CloseActiveXControlRequest(string invokeId);
        bool OpenActiveXControlRequest(string systemTag, string functionCall);
    }

    public interface IFdtActiveX2
    {
        bool CloseChannelActiveXControlRequest(string invokeId);
        bool OpenChannelActiveXControlRequest(string channelPath, string functionCall);
        bool OpenDialogActiveXControlRequest(string systemTag, string functionCall);
        bool OpenDialogChannelActiveXControlRequest(string channelPath, string functionCall);
    }

    public interface IFdtDialog
    {
        string UserDialog(string systemTag, string userMessage);
    }

    public interface IFdtTopology
    {
        string CreateChild(string deviceType, string channelPath);
        bool DeleteChild(string systemTag, string channelPath);
        string GetChildNodes(string systemTag, string channelPath);
        IDtm GetDtmForSystemTag(string systemTag);
        string GetDtmInfoList();
        string GetParentNodes(string systemTag);
        bool MoveChild(string systemTag, string destinationChannelPath);
        bool ReleaseDtmForSystemTag(string systemTag);
    }

    public interface IFdtBtmTopology
    {
        string CreateChild(string deviceType, string channelPath);
        bool DeleteChild(string systemTag, string channelPath);
        string GetChildNodes(string systemTag, string channelPath);
        IBtm GetBtmForSystemTag(string systemTag);
        string GetBtmInfoList();
        string GetParentNodes(string systemTag);
        bool MoveChild(string systemTag, string destinationChannelPath);
        bool ReleaseBtmForSystemTag(string systemTag);
    }

    public interface IFdtBulkData
    {
        string GetInstanceRelatedPath(string systemTag);
        string GetProjectRelatedPath(string systemTag);
    }
}
